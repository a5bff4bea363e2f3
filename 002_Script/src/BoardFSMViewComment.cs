/*
 * Shows one thread: the upper board holds the thread header and its action buttons, and the lower
 * board holds the comments with a page bar. The constructor and resume() turn the controls off and
 * enter trBuilderTop, which fetches the thread info. If the thread has comments, trBuilderUnder
 * then fetches them one request at a time, from the newest id down to 1, and appends each one; a
 * comment reported as not found becomes an already-deleted placeholder. trObserveInput then
 * enables buttons according to thread state, board state and roles. Deleting goes through a
 * confirm dialog, then a delete request, then a full rebuild from trBuilderTop, with
 * reqCommentId_, threadCommentNum_ and commentMethod_ shared between the steps.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

////////////////////////////////////////////////////////////////////////////////
public class BoardFSMViewComment : BoardFSMBase
{
    /// <summary>
    /// Indexed by the int value of commentMethod_ to choose the adjust_ setting sent with each
    /// comment request. It has seven entries, so the enum value used must be below 7.
    /// </summary>
    private static readonly string[] commentMethod = new string[]{ String.Empty, String.Empty,
        String.Empty, String.Empty, String.Empty,
        String.Empty,String.Empty };
    public BoardFSMViewComment( BoardControl boardcontrol ) : base( boardcontrol )
    {
        BoardBody b = BControl.Body;
        BControl.visibleBoard( BoardFSMUpdater.Mode.ViewComment );
                
        topBoard_   = BControl.ControlObject( BoardControl.DisplayBoard.UpperBoard ).GetComponent<BoardSpTopViewComment>();
        // The thread header stays hidden until trBuilderTop's reply arrives, and the write,
        // inspect and page-bar controls stay off until trObserveInput enables them.
        topBoard_.Visible = false;
        underBoard_ = BControl.ControlObject( BoardControl.DisplayBoard.CurrentBoard ).GetComponent<BoardSpUnderViewComment>();

        topBoard_.setErrorMessage( String.Empty, BoardSpTopViewComment.ErrStrPos.ButtonRightHand );
        topBoard_.setBtnStatusWriteComment( false );
        topBoard_.setBtnStatusInspectPlayer( false );
        underBoard_.setPageBarStatus( false );

        header_ = BControl.ControlObject( BoardControl.DisplayBoard.HeaderBoard ).GetComponent<BoardHeader>();

        header_.setButtonAllEnable( false );

        // The comment text held in BoardBody is cleared each time the view is built.
        b.settingPostComment_.comment_ = string.Empty;
        
        transition( trBuilderTop );
    }

    void Start(){
    }

    void Update(){
    }

    public static BoardFSMViewComment create( BoardControl boardcontrol )
    {
        return new BoardFSMViewComment( boardcontrol );
    }



    #region virtual methods
    //ヘッダーから戻る
    public override void reqHeadBack()
    {
        // Leaving from the header is handled exactly like the back button, returning to ViewThread
        // mode.
        reqBack();
    }

    //スレッド遷移
    public override void reqBack()
    {
        BControl.Sound.sePlay( BoardSound.SE.cancel );
        BControl.FSMUpdater.changeMode( BoardFSMUpdater.Mode.ViewThread );
    }

    //書き込み削除
    public override void reqDeleteComment( int itemNo )
    {
        BControl.Sound.sePlay( BoardSound.SE.ok_a );
        BoardBody b = BControl.Body;
        // Item numbers equal comment ids. The id is kept in CurrentCommentId across the confirm
        // dialog, and trDeleteComment's success handler copies it into reqCommentId_.
        b.CurrentCommentId = itemNo;
        transition(trDeleteCommentConfirm);
    }

    public override void reqInspectCommentPlayerInfo( int itemNo ){
        BControl.Sound.sePlay( BoardSound.SE.ok_a );
        // commentsPlayerId_ is indexed from 0 while item numbers start at 1, so item 1 reads slot
        // 0. An empty id leaves nothing to inspect, and only the sound plays.
        string id = commentsPlayerId_[itemNo-1];
        if( id.Length > 0 ){
            reqInspectFriendInfo(id);
        }
    }

    //コメント投稿へ遷移
    public override void reqWriteComment()
    {
        BControl.Sound.sePlay( BoardSound.SE.ok_a );
        BControl.FSMUpdater.changeMode( BoardFSMUpdater.Mode.WriteComment );
    }

    //=====================================
    //コメントを見る
    //@param id 表示対象のコメントのインデックス
    //=====================================
    public override void reqPageBarClickItem( int itemNo )
    {
        BControl.Sound.sePlay( BoardSound.SE.Default );
        // Page-bar items are 0-based and comments 1-based, so item 0 jumps to comment 1.
        underBoard_.jumpComment( itemNo+1 );
    }
    
    //=====================================
    //コメントを閲覧するためのスクロール
    //@param itemNo  表示対象のコメントのインデックス
    //@param desc    スクロールが発生した原因
    //=====================================
    public override void reqPageBarChangeItem( int itemNo, BoardPageBar.ChangeItemDesc desc )
    {
        // Uses the same offset as reqPageBarClickItem, so scrolling the bar moves the list to the
        // matching comment.
        underBoard_.jumpComment( itemNo+1 );
        BControl.Sound.sePlay( BoardSound.SE.Default );
    }
    
    //=====================================
    //コメント情報をページ単位で遷移する
    //@param pageNo    書き換え後のページのインデックス
    //@param desc      ページの遷移の原因
    //=====================================
    public override void reqPageBarChangePage( int PageNo, BoardPageBar.ChangeItemDesc desc )
    {
        // Only plays the sound; the page number and its cause are not used.
        BControl.Sound.sePlay( BoardSound.SE.Default );
    }


    //リジューム
    public override void resume()
    {
        // Rebuilds the whole view as the constructor does, reusing the board components fetched
        // there.
        BoardBody b = BControl.Body;
        topBoard_.setBtnStatusWriteComment( false );
        topBoard_.setBtnStatusInspectPlayer( false );
        underBoard_.setPageBarStatus( false );

        header_.setButtonAllEnable( false );

        b.settingPostComment_.comment_ = string.Empty;

        transition( trBuilderTop );
    }

    #endregion
    
    #region private

    /// <summary>
    /// Sets flags in commentEnable_ (slot id-1) for ids within ten of id. Ids listed in
    /// before_comment_ids and after_comment_ids, plus id itself, become true; other ids in the
    /// window become false; ids below first_comment_id are then forced false. Example: id 5, before
    /// {3}, after {7} and last id 20 give the window 1..15, with 3, 5 and 7 true and 1, 2, 4, 6 and
    /// 8..15 false. commentEnable_ must reach the window's top id, and ids outside the window are
    /// left unchanged.
    /// </summary>
    private void updateDisableComment(int id, object oaccessor)
    {
        HashAccessor accessor = ( HashAccessor )oaccessor;
        Hashtable hashBefore = accessor.getHash( "before_comment_ids" );

        ArrayList  excludeIndex = new ArrayList();

        foreach( DictionaryEntry de in hashBefore ){
            // Only numeric entries are taken, each a double cast to an int id.
            if( de.Value.GetType() != typeof( double ) ){
                continue;
            }

            int idx = ( int )( ( double )de.Value );
            excludeIndex.Add(idx);
        }

        excludeIndex.Add(id);

        Hashtable hashAfter = accessor.getHash("after_comment_ids");
        foreach (DictionaryEntry de in hashAfter)
        {
            if (de.Value.GetType() != typeof(double))
            {
                continue;
            }

            int idx = (int)((double)de.Value);
            excludeIndex.Add(idx);
        }

        // Ascending order lets the walk below cover the window in one pass, moving ptr forward as
        // sIndex rises.
        excludeIndex.Sort();

        // The window is clamped to 1..last_comment_id, e.g. id 3 gives 1..13 and id 38 gives
        // 28..40 when the last id is 40.
        int sIndex = id - 10;
        if (sIndex < 1)
        {
            sIndex = 1;
        }

        int fIndex = id + 10;
        int lastId = accessor.getInt("last_comment_id");

        if (fIndex > lastId)
        {
            fIndex = lastId;
        }

        int ptr = 0;
        while (sIndex <= fIndex)
        {
            int current;
            if (ptr < excludeIndex.Count)
            {
                current = (int)excludeIndex[ptr];
            }
            else
            {
                // Once the list is used up, fIndex+1 acts as a stop value so the loop disables
                // every remaining id in the window.
                current = fIndex+1;
            }

            // Ids below the current listed id are disabled. A listed id already passed, such as a
            // duplicate or one below the window, leaves sIndex unchanged, and only ptr moves on.
            for (; sIndex < current && sIndex <= fIndex; ++sIndex)
            {
                commentEnable_[sIndex - 1] = false;
            }

            if (sIndex == current)
            {
                commentEnable_[sIndex - 1] = true;
                ++sIndex;
            }

            ptr++;
        }

        // Ids before the thread's first comment are disabled even if the walk above enabled them.
        int firsetId = accessor.getInt("first_comment_id");
        for (sIndex = 1; sIndex < firsetId; ++sIndex)
        {
            commentEnable_[sIndex - 1] = false;
        }
        
    }
 
    //====================================
    //GUIのイベント受付のオン・オフ
    //====================================
    //@param : bEnable GUIのイベント受付を可能にするかどうか
    protected override void onGUI( bool bEnable )
    {
        underBoard_.GUIOn  = bEnable;
        topBoard_.GUIOn = bEnable;

    }

    #region transition fanctions

    //最初のコメントを書きこむ
    private int trBuilderTop( int signal ){
        BoardBody b = BControl.Body;
        switch( signal ){
        case FSMBase.Signal.Enter:
            sendWebCnt();
            // The thread info is requested once, and all further work happens in the reply
            // callback.
            b.reqWebInfoThread( b.settingInfoThread_,
                delegate(object result)
                {
                    HashAccessor accessor = ( HashAccessor )b.getHashAccessor( result );
                    if( accessor != null ){
                        HashAccessor info = new HashAccessor( accessor.getHash( "thread" ) );
                        // Guild mode is set only when the current board is the GuildCollection
                        // category.
                        topBoard_.IsGuildMode = b.CurrentBoardType==BoardHeader.Category.GuildCollection;
                        topBoard_.Visible = true;
                        
                        int    id   = info.getInt   ( "id" );
                        string name = BoardBody.getHashString( info, "name");
                        string description = BoardBody.getHashString( info, "description" );
                        
                        string playerId = info.getString( "player_id" );
                        b.CurrentThreadOwnerId = playerId;
                        
                        string username = BoardBody.getHashString( info, "username" );
                        string modified = info.getString( "modified" );
                                                                        
                        int    status      = info.getInt   ( "status" );

                        // Each of these strings drops its first character before display, e.g. a
                        // 5-character name keeps its last 4.
                        name = name.Substring( 1, name.Length - 1 );
                        description = description.Substring( 1, description.Length-1 );
                        username = username.Substring( 1, username.Length-1 );

                        // Count and status are stored in BoardBody before the button setup below
                        // reads thread state.
                        b.CurrentThreadCommentNum = info.getInt("num_of_comment");
                        b.CurrentThreadStatus = status;
                        
                        topBoard_.changeBtnCloseMode( b.IsOpenCurrentThread );
                        topBoard_.setThreadItem( id, name, username, modified, description, playerId, status == 10 );
                        topBoard_.setBtnActiveDeleteThread( b.checkBbsRole( BoardBody.ControlKind.THREAD_DELETE ) );
                        topBoard_.setBtnActiveOpenCloseThread( b.checkBbsRole( BoardBody.ControlKind.THREAD_OPENCLOSE ) );
                        
                        // All action buttons stay off while comments load; trObserveInput enables
                        // them afterwards.
                        topBoard_.setBtnStatusInspectPlayer( false );
                        topBoard_.setBtnStatusOpenCloseThread(false);
                        topBoard_.setBtnStatusDeleteThread( false );
                        topBoard_.setBtnStatusGuildSubscription( false );


                        
                        if (b.CurrentThreadCommentNum > 0)
                        {
                            // OnJump keeps trBuilderUnder from moving the page bar on each loaded
                            // comment. setCommentNum runs before the next line overwrites
                            // CurrentCommentId, so its initial item is the comment selected before
                            // this rebuild, 0-based. Loading starts at the newest id, which equals
                            // the comment count.
                            commentMethod_ = BoardPageBar.ChangeItemDesc.OnJump;
                            underBoard_.setCommentNum(b.CurrentThreadCommentNum, b.CurrentCommentId - 1);
                            reqCommentId_ = b.CurrentCommentId = b.CurrentThreadCommentNum;
                            transition( trBuilderUnder );
                        }
                        else
                        {
                            // With no comments the lower board is cleared and shown at once, and
                            // input is enabled without passing through trBuilderUnder.
                            underBoard_.Visible = true;
                            underBoard_.setCommentNum(0, -1);
                            underBoard_.setCommentItem( 0, string.Empty, string.Empty, string.Empty, string.Empty, false, false, false );
                            underBoard_.clearItem();
                            transitionObserveInput();
                        }

                        // Runs after either branch. The player-id table is sized to the comment
                        // count (null when zero), and threadCommentNum_ drops to 0 so the first
                        // loaded comment resizes the page bar.
                        initUserInfo(b.CurrentThreadCommentNum);
                        threadCommentNum_   = 0;
                        commentEnable_ = null;
                    }else{
                        // On failure only an error dialog is shown, and the state stays in
                        // trBuilderTop.
                        createErrorDialog(b.LastError);
                    }
                    recvWebCnt();
                } );
            break;
        case FSMBase.Signal.Execute:
            break;
        case FSMBase.Signal.Exit:
            break;
        }
        return 0;
    }
    
    //コメントを書きこむ
    private int trBuilderUnder( int signal ){
        BoardBody b = BControl.Body;
        switch( signal ){
        case FSMBase.Signal.Enter:
            underBoard_.clearItem();
            underBoard_.startAppend();
            break;
        case FSMBase.Signal.Execute:
            // Execute keeps at most one request pending: while a reply is outstanding it does
            // nothing, and each reply lowers reqCommentId_ so the next Execute asks again. With 3
            // comments, CurrentCommentId is 3, then 2, then 1 before the successive requests.
            if (WebCnt() > 0)
            {
                break;
            }

            sendWebCnt();
            b.settingInfoComment_.adjust_ = commentMethod[(int)commentMethod_];
            b.reqWebInfoComment(b.settingInfoComment_,
                delegate(object result)
                {
                    HashAccessor accessor = (HashAccessor)BControl.Body.getHashAccessor(result);
                    if (accessor != null)
                    {
                        // The first reply, for the newest comment, makes the lower board visible.
                        if (reqCommentId_ == b.CurrentThreadCommentNum)
                        {
                            underBoard_.Visible = true;
                        }

                        HashAccessor info = new HashAccessor(accessor.getHash("comment"));
                        int id = info.getInt("id");
                        b.CurrentCommentId = id;
                        // The comment id serves as its item number on the lower board and as its
                        // 1-based slot in commentsPlayerId_.
                        int itemNo = id ;
                        string content = BoardBody.getHashString(info, "comment");
                        string playerId = info.getString("player_id");
                        b.CurrentCommentPlayerId = playerId;
                        string username = BoardBody.getHashString( info, "username" );
                        string created = info.getString("created");

                        content = content.Substring(1, content.Length - 1);
                        username = username.Substring(1, username.Length - 1);

                        // The page-bar size is the larger of the server's last id and the thread's
                        // comment count. setCommentNum is called again only when that size grows,
                        // e.g. from 0 to 12 on the first reply.
                        int lastId = accessor.getInt("last_comment_id");
                        if (b.CurrentThreadCommentNum > lastId)
                        {
                            lastId = b.CurrentThreadCommentNum;
                        }
                        
                        if (threadCommentNum_ < lastId)
                        {
                            threadCommentNum_ = lastId;
                            underBoard_.setCommentNum(threadCommentNum_, itemNo - 1);
                        }

                        // For any cause other than OnJump, the bar is moved to this comment while
                        // briefly enabled, then set back to its previous status.
                        if (commentMethod_ != BoardPageBar.ChangeItemDesc.OnJump)
                        {
                            bool bPageBarState = underBoard_.setPageBarStatus( true );
                            underBoard_.setCurrentItem(itemNo-1);
                            underBoard_.setPageBarStatus( bPageBarState );
                        }
                        // Board and thread status are refreshed from every reply, so
                        // trObserveInput sees the latest values.
                        b.CurrentBoardStatus = accessor.getInt("bbsStatus");
                        b.CurrentThreadStatus = accessor.getInt("threadStatus");
                        underBoard_.setCommentItem( itemNo, username, created, content, playerId, false, b.checkBbsRole( BoardBody.ControlKind.COMMENT_DELETE ), b.IsCurrentCommentPlayer() );

                        // When reqCommentId_ reaches 1 the append is closed and input enabled;
                        // otherwise reqCommentId_ is lowered and stored as the next comment to
                        // fetch.
                        if (reqCommentId_ == 1)
                        {
                            underBoard_.endAppend();
                            transitionObserveInput();
                        }
                        else
                        {
                            b.CurrentCommentId = --reqCommentId_;
                        }
                        addUserInfo(itemNo, playerId);
                    }
                    else if (b.LastError != BoardBody.BbsErrorReason.COMMENT_NOT_FOUND)
                    {
                        underBoard_.endAppend();
                        createErrorDialog(b.LastError);
                    }
                    else
                    {
                        if (reqCommentId_ == b.CurrentThreadCommentNum)
                        {
                            underBoard_.Visible = true;
                        }

                        if (threadCommentNum_ < b.CurrentThreadCommentNum)
                        {
                            threadCommentNum_ = b.CurrentThreadCommentNum;
                            underBoard_.setCommentNum(threadCommentNum_, b.CurrentCommentId - 1);
                        }

                        // Before bDeleteComment_ is set, CurrentCommentId is reset to
                        // reqCommentId_; after that, the value left by the previous decrement is
                        // used.
                        if (!bDeleteComment_)
                        {
                            b.CurrentCommentId = reqCommentId_;
                        }

                        if (commentMethod_ != BoardPageBar.ChangeItemDesc.OnJump)
                        {
                            bool bPageBarState = underBoard_.setPageBarStatus( true );
                            underBoard_.setCurrentItem(b.CurrentCommentId - 1);
                            underBoard_.setPageBarStatus( bPageBarState );
                        }


                        // TrimStart with an empty char array removes leading white space from the
                        // message.
                        underBoard_.setCommentItem(b.CurrentCommentId, string.Empty, string.Empty,
                            BoardMessage.getMessage(BoardMessage.Code.CommentAlreadyDeleted).TrimStart(new char[] { }), 
                            string.Empty, true, false, false);
                        b.CurrentCommentPlayerId = string.Empty;
                        bDeleteComment_ = true;
                        if (reqCommentId_ == 1)
                        {
                            underBoard_.endAppend();
                            transitionObserveInput();
                        }
                        else
                        {
                            b.CurrentCommentId = --reqCommentId_;
                        }
                    }
                    recvWebCnt();
                } );
            break;
        case FSMBase.Signal.Exit:
            // Leaving the state by any route closes the append begun at Enter.
            underBoard_.endAppend();
            break;
        }
        return 0;
    }
    
    //=====================================
    //プレイヤ情報をコメントに付加する
    //@param id コメントのインデックス
    //@param playerId プレイヤのID
    //=====================================
    private void addUserInfo( int id , string playerId )
    {
        // id is 1-based, so comment 1 goes in slot 0, and id must not exceed the count given to
        // initUserInfo.
        commentsPlayerId_[id-1] = playerId;
    }
        
    //=====================================
    //プレイヤ情報をコメントに付加するための管理データの初期化
    //@param commentNum コメントの数
    //=====================================
    private void initUserInfo( int commentNum )
    {
        if( commentNum > 0 ){
            commentsPlayerId_   = new string[ commentNum ];
        }else{
            commentsPlayerId_ = null;
        }
    }
 
    
    //コメントを追加する
    private void addComment( HashAccessor hacc )
    {
        // Parses and shows one comment hash the same way as the success branch of trBuilderUnder,
        // including dropping the first character of content and username.
        BoardBody b = BControl.Body;
        int    id       = hacc.getInt   ( "id" );
        b.CurrentCommentId = id;
        int    itemNo    = id ;
        string content  = BoardBody.getHashString( hacc, "comment" );
        string playerId = b.CurrentCommentPlayerId = hacc.getString( "player_id" );
        string username = BoardBody.getHashString( hacc, "username" );
        string created  = hacc.getString( "created" );

        content = content.Substring( 1, content.Length-1 );
        username = username.Substring( 1, username.Length-1 );

        underBoard_.setCommentItem( itemNo, username, created, content, playerId, false, b.checkBbsRole( BoardBody.ControlKind.COMMENT_DELETE ), b.IsCurrentCommentPlayer() );
        addUserInfo( itemNo, playerId );
    }
    
    #endregion
    #region comment delete transition

    //コメント削除確認
    private int trDeleteCommentConfirm( int signal ){
        switch( signal ){
        case FSMBase.Signal.Enter:
            // OK moves on to trDeleteComment and Cancel returns to trObserveInput; both first
            // re-enable the GUI.
            MessageWindow msgWindow = createDialogWindowBS(BoardMessage.getMessage(BoardMessage.Code.ConfirmDeleteComment));
            msgWindow.OkButtonCallback = delegate()
                              {
                                  GUICallback( true );
                                  transition(trDeleteComment);
                              };
                              
            msgWindow.CancelButtonCallback = delegate()
                              {
                                  GUICallback( true );
                                  transitionObserveInput();
                              };
            break;
        case FSMBase.Signal.Execute:
            break;
        case FSMBase.Signal.Exit:
            break;
        }
        
        return 0;
    }

    //コメント削除
    private int trDeleteComment( int signal ){
        BoardBody b = BControl.Body;

        switch( signal ){
        case FSMBase.Signal.Enter:
            // On success, the user's OK restarts trBuilderTop with OnJump and with reqCommentId_
            // taken from CurrentCommentId, so the whole thread reloads.
            sendWebCnt();
            b.reqWebDeleteComment( b.settingDeleteComment_,
                delegate(object result)
                {
                    HashAccessor accessor = ( HashAccessor )BControl.Body.getHashAccessor( result );
                    if (accessor != null)
                    {
                        MessageWindow msgWindow = createDialogWindowCS(BoardMessage.getMessage(BoardMessage.Code.DeleteComment));
                        msgWindow.OkButtonCallback = delegate()
                                          {
                                              GUICallback( true );
                                              b.CurrentCommentPlayerId = string.Empty;
                                              commentMethod_ = BoardPageBar.ChangeItemDesc.OnJump;
                                              reqCommentId_ = b.CurrentCommentId;
                                              transition( trBuilderTop );
                                              
                                          };
                    }
                    else
                    {

                        MessageWindow msgWindow = createErrorDialog(b.LastError);

                        // For the three errors handled here, OK rebuilds the view from
                        // trBuilderTop, and the closed-thread and closed-board cases replace the
                        // dialog text first. Other errors get no OK callback in this code.
                        switch (b.LastError)
                        {
                            case BoardBody.BbsErrorReason.COMMENT_NOT_FOUND:
                                msgWindow.OkButtonCallback = delegate()
                                                  {
                                                      // A missing comment sets the selected id to -1 and
                                                      // rebuilds with OnFirstItem, so trBuilderUnder moves
                                                      // the page bar on every loaded comment.
                                                      b.CurrentCommentId = -1;
                                                      commentMethod_ = BoardPageBar.ChangeItemDesc.OnFirstItem;
                                                      GUICallback( true );
                                                      transition( trBuilderTop );
                                                  };
                                break;
                            case BoardBody.BbsErrorReason.THREAD_ALREADY_CLOSE:
                                msgWindow.message_g.Text = BoardMessage.getMessage(BoardMessage.Code.ThreadClosedFailDelete);
                                msgWindow.OkButtonCallback = delegate()
                                                  {
                                                      GUICallback( true );
                                                      transition( trBuilderTop );
                                                  };
                                break;
                            case BoardBody.BbsErrorReason.BBS_ALREADY_CLOSE:
                                msgWindow.message_g.Text = BoardMessage.getMessage(BoardMessage.Code.BBSClosedFailDelete);
                                msgWindow.OkButtonCallback = delegate()
                                                  {
                                                      GUICallback( true );
                                                      transition( trBuilderTop );
                                                  };
                                break;
                            default:
                                break;
                        }
                    }
                    recvWebCnt();
                } );
            break;

        case FSMBase.Signal.Execute:
            break;
        case FSMBase.Signal.Exit:
            break;
        }
        return 0;
    }

    #endregion
    #endregion
    #region override functions
    protected override int trObserveInput( int signal ){
        BoardBody b = BControl.Body;
        switch( signal ){
        case FSMBase.Signal.Enter:

            // Writing is offered only while threadCommentNum_, the page-bar size from loading or 0
            // for an empty thread, is below 999.
            bool enable = threadCommentNum_ < 999;
            
            BoardMessage.Code msg;
            BoardSpTopViewComment.ErrStrPos errPos = BoardSpTopViewComment.ErrStrPos.ButtonCenter;
            // One message is shown, checked in this order: closed thread (ThreadClosed if the
            // board is open, BBSClosed if not), missing COMMENT_POST role, full thread. Every
            // message sits at ButtonCenter; with no message, errPos is None.
            if (!b.IsOpenCurrentThread)
            {
                if (b.IsOpenCurrentBoard)
                {
                    msg = BoardMessage.Code.ThreadClosed;
                }
                else
                {
                    msg = BoardMessage.Code.BBSClosed;
                }
            }
            else if (!b.checkBbsRole(BoardBody.ControlKind.COMMENT_POST))
            {
                msg = BoardMessage.Code.CautionWAccessLevel;
            }
            else if (!enable)
            {
                msg = BoardMessage.Code.ThreadCommentFull;
            }
            else
            {
                msg= BoardMessage.Code.None;
                errPos = BoardSpTopViewComment.ErrStrPos.None;
            }
            topBoard_.setErrorMessage( BoardMessage.getMessage( msg ), errPos);
            // Both flags follow the same case: with no message the write button is enabled and
            // active, and with any message it is disabled and inactive.
            topBoard_.setBtnStatusWriteComment(msg == BoardMessage.Code.None);
            topBoard_.setBtnActiveWriteComment(errPos != BoardSpTopViewComment.ErrStrPos.ButtonCenter);
            underBoard_.setPageBarStatus( true );
            topBoard_.setBtnStatusDeleteThread( BControl.Body.checkBbsRole( BoardBody.ControlKind.THREAD_DELETE ) );
            topBoard_.setBtnStatusOpenCloseThread(b.checkBbsRole( BoardBody.ControlKind.THREAD_OPENCLOSE ) );
            topBoard_.setBtnStatusInspectPlayer( !b.IsCurrentThreadOwner() );
            topBoard_.setBtnStatusGuildSubscription( BoardBody.IsGuildSubscription );
            header_.setButtonAllEnable( true );
            break;
        case FSMBase.Signal.Execute:
            break;
        case FSMBase.Signal.Exit:
            // Every control turned on at Enter is turned off again, so none stays live during the
            // delete dialogs or a rebuild.
            topBoard_.setBtnStatusWriteComment( false );
            underBoard_.setPageBarStatus( false );
            topBoard_.setBtnStatusDeleteThread( false );
            topBoard_.setBtnStatusOpenCloseThread( false );
            topBoard_.setBtnStatusInspectPlayer( false );
            topBoard_.setBtnStatusGuildSubscription( false );
            header_.setButtonAllEnable( false );
            break;
        }
        
        return 0;
    }
    #endregion
    //////////////////////////////////////////////////////////////////////////////
    //非公開なメンバ変数
    private class GreaterCompare : IComparer<int>
    {
        public GreaterCompare()
        {
            
        }

        /// <summary>
        /// Returns d - s, which puts larger values first: Compare(3, 5) is 2, so 3 sorts after 5.
        /// </summary>
        public int Compare( int s, int d )
        {
            return d - s;
        }
    }
    private BoardSpTopViewComment     topBoard_   = null; //!< 上画面
    private BoardSpUnderViewComment   underBoard_ = null; //!< 下画面

    private BoardHeader               header_     = null; //!< ヘッダー

    /// <summary>
    /// Largest page-bar size set so far; -1 before the first build and 0 at the start of each load.
    /// </summary>
    private int  threadCommentNum_ = -1;

    /// <summary>
    /// Set once a requested comment turns out to be missing, which changes how trBuilderUnder keeps
    /// CurrentCommentId.
    /// </summary>
    private bool  bDeleteComment_;
    /// <summary>
    /// Per-id enabled flags written by updateDisableComment (slot id-1); trBuilderTop sets it to
    /// null.
    /// </summary>
    private bool[] commentEnable_;
    /// <summary>
    /// Next comment id to load, counting down from the thread's comment count to 1.
    /// </summary>
    private int reqCommentId_ = 0;
    /// <summary>
    /// Cause used for the current load: OnJump leaves the page bar in place, and other values move
    /// it to each loaded comment.
    /// </summary>
    private BoardPageBar.ChangeItemDesc commentMethod_;
    /// <summary>
    /// Player id per comment (slot id-1), filled as comments load and read by
    /// reqInspectCommentPlayerInfo.
    /// </summary>
    private string[] commentsPlayerId_ = null;
}
