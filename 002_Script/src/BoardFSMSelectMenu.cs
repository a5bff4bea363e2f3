/*
 * Drives the board's category selection menu as one state of the board state machine. The
 * constructor shows the header with its buttons off, hides the menu and enters trBuilder, which
 * requests the board list and records in BoardBody, for each category, whether the player has a
 * role there. trWebViewWaitStart then polls until the web view is ready, enables each category
 * button that has a role, and hands over to trObserveInput, which keeps the header buttons on
 * until the state is left. Choosing a category stores it and switches the updater to ViewThread,
 * while going back from the header leaves the scene.
 */
using UnityEngine;
using System.Collections;

////////////////////////////////////////////////////////////////////////////////
public class BoardFSMSelectMenu : BoardFSMBase
{
    //コンストラクタ
    public BoardFSMSelectMenu(BoardControl boardcontrol ) : base( boardcontrol )
    {
        BoardBody b = BControl.Body;
        
        BControl.visibleBoard( BoardFSMUpdater.Mode.SelectMenu );
        
        // The menu stays hidden until the board list arrives, and header buttons stay off until
        // trObserveInput is entered, so no input is taken while loading.
        board_ = BControl.ControlObject( BoardControl.DisplayBoard.CurrentBoard ).GetComponent<BoardSelectMenu>();
        board_.Visible = false;
        
        header_ = BControl.ControlObject( BoardControl.DisplayBoard.HeaderBoard ).GetComponent<BoardHeader>();
        header_.setButtonAllEnable(false);
        header_.Visible = true;
        header_.changeVisibleBoardTitle = true;
        header_.visibleCastleTown = false;
        
        // Category.Num is the current board type until reqCategory stores a real category.
        b.CurrentBoardType = BoardHeader.Category.Num;
        
        transition( trBuilder );
    }
    void Start()
    {
    }

    void Update()
    {
    }

    public static BoardFSMSelectMenu create( BoardControl boardcontrol)
    {
        return new BoardFSMSelectMenu( boardcontrol );
    }

    #region virtual methods
    //カテゴリ変更
    public override void reqCategory(BoardHeader.Category ctg)
    {
        // The category is stored before changeMode so the state created inside changeMode can read
        // it. changeMode has already exited this state when the sound plays.
        BControl.Body.CurrentBoardType = ctg;

        BControl.FSMUpdater.changeMode( BoardFSMUpdater.Mode.ViewThread );
        
        BControl.Sound.sePlay( BoardSound.SE.ok_a );
    }
    //ヘッダーから戻る
    public override void reqHeadBack()
    {
        BControl.Sound.sePlay( BoardSound.SE.cancel );
        BControl.reqBackScene();
    }
    //リジューム
    public override void resume()
    {
        header_.setButtonAllEnable(false);
        transition( trBuilder );
    }
    
    #region GUI enable
    //====================================
    //GUIのイベント受付のオン・オフ
    //====================================
    //@param : bEnable GUIのイベント受付を可能にするかどうか
    protected override void onGUI( bool bEnable )
    {
        board_.GUIOn = bEnable;
    }
    #endregion
    
    #endregion


    #region transition functions

    //掲示板を構築するのに必要なデータを取得します
    private int trBuilder( int signal ){
        BoardBody b = BControl.Body;
        
        switch( signal ){
        case FSMBase.Signal.Enter :
            sendWebCnt();
            b.reqWebGetBbsList(
                delegate(object result) {
                    // A null accessor means the request failed: the dialog's OK re-enables the GUI
                    // and leaves the scene instead of showing the menu.
                    HashAccessor accessor = ( HashAccessor )b.getHashAccessor( result );
                    if( accessor != null ){
                        // Clears the role for category values 8 down to 0 (i starts at 9 and i-- >
                        // 0 stops after 0), so categories missing from the reply end up with no
                        // role.
                        int i = 9;
                        while( i-- > 0 ){
                            b.setBbsRole( ( BoardHeader.Category )i, false );
                        }
                        Hashtable list = accessor.getHash( "bbs_lists" );
                        foreach( DictionaryEntry de in list ){
                            // Only numeric entries count, each a category number held as a double,
                            // e.g. 3.0 becomes category 3 and gets a role.
                            if( de.Value.GetType() != typeof( double ) ){
                                continue;
                            }
                            BoardHeader.Category category = ( BoardHeader.Category )( ( int )( ( double )de.Value ) );
                            b.setBbsRole( category, true );
                        }
                        board_.Visible = true;
                        // Buttons are shown but all disabled here, because trWebViewWaitStart
                        // enables them only once the web view is ready.
                        i = 9;
                        while( i-- > 0 ){
                            board_.setBtnCategoryStatus( ( BoardHeader.Category )i, false );
                        }

                        transition( trWebViewWaitStart );
                    }else{
                        MessageWindow msgWindow = createDialogWindowCS(BoardMessage.getMessage(BoardMessage.Code.ErrorUnknown));
                        msgWindow.OkButtonCallback = delegate()
                                          {
                                              GUICallback( true );
                                              BControl.reqBackScene();
                                          };
                    }
                    // Runs on success and on failure, matching the sendWebCnt made at Enter.
                    recvWebCnt();
                }
            );
            break;
        case FSMBase.Signal.Execute :
            break;
        case FSMBase.Signal.Exit :
            break;
        }
        return 0;
    }

    protected override int trObserveInput( int signal ){
 
        switch( signal ){
        case FSMBase.Signal.Enter :
            header_.setButtonAllEnable(true);
            break;
        case FSMBase.Signal.Execute :
            break;
        case FSMBase.Signal.Exit :
            header_.setButtonAllEnable(false);
            break;
        }
        
        return 0;
    }
    
    protected int trWebViewWaitStart( int signal )
    {
        switch( signal ){
        case FSMBase.Signal.Enter :
            break;
        case FSMBase.Signal.Execute :
            // Checked on every Execute, so the state waits here until the web view is ready. Each
            // category button is then enabled exactly when BoardBody holds a role for it.
            if (BControl.boardDisplay_.IsWebViewReady)
            {
                BoardBody b    = BControl.Body;
                board_.Visible = true;
                int i = 9;
                while (i-- > 0)
                {
                    board_.setBtnCategoryStatus((BoardHeader.Category)i, b.getBbsRole((BoardHeader.Category)i));
                }
                transitionObserveInput();
            }

            break;
        case FSMBase.Signal.Exit :
            break;
        }
        return 0;
    }
    #endregion

    //////////////////////////////////////////////////////////////////////////////
    //非公開なメンバ変数

    private BoardHeader       header_     = null; //!< ヘッダー
    private BoardSelectMenu board_ = null;
}
