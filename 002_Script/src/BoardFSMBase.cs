/*
 * Base state machine for the bulletin-board screens. It holds the BoardControl, counts web
 * requests still in flight, and supplies shared states and error handling that each screen
 * subclass reuses or overrides. A state is a method that takes a signal (Enter, Execute or Exit)
 * and is entered through transition. The thread delete, open and close flows each run a confirm
 * state and then an execute state: the execute state sends the request and, on reply, shows a
 * result dialog whose OK button changes the screen mode. Every dialog created here turns the GUI
 * off through GUICallback, and each button callback turns it back on before moving on.
 */
using UnityEngine;

public class BoardFSMBase : FSMBase {
    private BoardControl control_;
    /// <summary>
    /// Number of web requests sent but not yet answered. sendWebCnt raises it just before each
    /// request, and recvWebCnt lowers it as the last step of that request's reply callback, so
    /// WebCnt reads 0 when no reply is pending.
    /// </summary>
    private int reqWebCount_;

    private static readonly string FriendObjectName = "friendWindowControll";

    public BoardFSMBase(BoardControl boardcontrol) {
        control_ = boardcontrol;
        reqWebCount_ = 0;
    }

    /// <summary>
    /// Leaves control_ null, so outside code can only build an instance through the public
    /// constructor that takes a BoardControl.
    /// </summary>
    private BoardFSMBase() {
    }

    /// <summary>
    /// Idle state that does no work and returns the signal it was given, whereas the other states
    /// here return 0.
    /// </summary>
    protected int trIdle(int signal) {
        return signal;
    }
    protected void transitionIdle() {
        transition(trIdle);
    }

    protected void transitionObserveInput() {
        // Every flow in this class ends here. trObserveInput is virtual, so the delegate created
        // from it runs the subclass's override, which enables that screen's buttons.
        transition(trObserveInput);
    }

    protected void sendWebCnt() {
        ++reqWebCount_;
    }
    protected void recvWebCnt() {
        --reqWebCount_;
    }

    public int WebCnt() {
        return reqWebCount_;
    }


    public BoardControl BControl {
        get { return control_; }
    }

    //----------------------
    // メッセージボックス制御
    //----------------------
    protected MessageWindow createDialogWindowBS(string message)
    {
        // Board-scene message window. The GUI is switched off as soon as the window exists so the
        // board cannot be used behind it; callers must switch it back on in the window's button
        // callbacks.
        GameObject mesBox = ServiceLocator<WindowController>.Instance.createMessageWindowBS(message, true, false, true, null);
        GUICallback(false);
        return mesBox.GetComponent<MessageWindow>();
    }
    //CastleScene用
    protected MessageWindow createDialogWindowCS(string message)
    {
        // Same as createDialogWindowBS but built through createMessageWindowCS. In this class the
        // result and error dialogs use this variant, and the confirmation dialogs use the BS one.
        GameObject mesBox = ServiceLocator<WindowController>.Instance.createMessageWindowCS(message, true, false, true, null);
        GUICallback(false);
        return mesBox.GetComponent<MessageWindow>();
    }

    protected MessageWindow createErrorDialog(BoardBody.BbsErrorReason reason){
        // Maps a failure reason to a message and an OK handler. Each handler re-enables the GUI
        // and picks the mode to return to, and subclasses may override any of them.
        MessageWindow messageWindow = null;
        switch (reason){
        case BoardBody.BbsErrorReason.BBS_NOT_FOUND:
            messageWindow = createDialogWindowCS(BoardMessage.getMessage(BoardMessage.Code.BBSNotFound));
            messageWindow.OkButtonCallback = onErrorBBSNotFound;
            break;
        case BoardBody.BbsErrorReason.BBS_ALREADY_EXISTS:
            messageWindow = createDialogWindowCS(BoardMessage.getMessage(BoardMessage.Code.BBSAlreadyExist));
            messageWindow.OkButtonCallback = onErrorAlreadyExists;
            break;
        case BoardBody.BbsErrorReason.THREAD_NOT_FOUND:
            messageWindow = createDialogWindowCS(BoardMessage.getMessage(BoardMessage.Code.ThreadNotFound));
            messageWindow.OkButtonCallback = onErrorThreadNotFound;
            break;
        case BoardBody.BbsErrorReason.COMMENT_NOT_FOUND:
            messageWindow = createDialogWindowCS(BoardMessage.getMessage(BoardMessage.Code.CommentNotFound));
            messageWindow.OkButtonCallback = onErrorCommentNotFound;
            break;
        case BoardBody.BbsErrorReason.COMMENT_POST_FAILED:
            messageWindow = createDialogWindowCS(BoardMessage.getMessage(BoardMessage.Code.CommentWriteFailure));
            messageWindow.OkButtonCallback = onErrorPostFailed;
            break;
        case BoardBody.BbsErrorReason.BBS_ALREADY_CLOSE:
            messageWindow = createDialogWindowCS(BoardMessage.getMessage(BoardMessage.Code.BBSAlreadyClose));
            messageWindow.OkButtonCallback = onErrorBBSAlreadyClose;
            break;
        case BoardBody.BbsErrorReason.THREAD_ALREADY_CLOSE:
            messageWindow = createDialogWindowCS(BoardMessage.getMessage(BoardMessage.Code.ThreadAlreadyClose));
            messageWindow.OkButtonCallback = onErrorThreadAlreadyClose;
            break;
        case BoardBody.BbsErrorReason.BBS_ALREADY_OPEN:
            messageWindow = createDialogWindowCS(BoardMessage.getMessage(BoardMessage.Code.BBSAlreadyOpen));
            messageWindow.OkButtonCallback = onErrorBBSAlreadyOpen;
            break;
        case BoardBody.BbsErrorReason.THREAD_ALREADY_OPEN:
            messageWindow = createDialogWindowCS(BoardMessage.getMessage(BoardMessage.Code.ThreadAlreadyOpen));
            messageWindow.OkButtonCallback = onErrorThreadAlreadyOpen;
            break;
        default:
            // Unlisted reasons show the generic message, then a space and the numeric code
            // right-aligned in five characters; for example, reason 12 appends "    12".
            messageWindow = createDialogWindowCS(BoardMessage.getMessage(BoardMessage.Code.ErrorUnknown) + string.Format(" {0,5}", (int)reason));
            messageWindow.OkButtonCallback = onErrorUnknown;
            break;
        }
        return messageWindow;
    }

    //返ってくる値によって、エラー処理
    protected virtual void onErrorBBSNotFound() {
        // If the board being shown is not the Country board, this falls back to Country's thread
        // list. If it already is Country, there is nothing left to fall back to, so it leaves the
        // board scene. onErrorUnknown and onErrorAlreadyExists both end here too.
        BoardBody Body = BControl.Body;
        GUICallback(true);
        if (Body.CurrentBoardType != BoardHeader.Category.Country) {
            Body.CurrentBoardType = BoardHeader.Category.Country;
            BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.ViewThread);
        } else {
            BControl.reqBackScene();
        }
    }

    protected virtual void onErrorAlreadyExists() {
        onErrorUnknown();
    }

    protected virtual void onErrorThreadNotFound() {
        // Undoes the GUI disable made when the error dialog was created. Every error handler does
        // this before changing mode.
        GUICallback(true);
        BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.ViewThread);
    }

    protected virtual void onErrorCommentNotFound() {
        // Comment-level failures, and failures on an already open or closed thread, return to the
        // comment view rather than the thread list.
        GUICallback(true);
        BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.ViewComment);
    }

    protected virtual void onErrorPostFailed() {
        GUICallback(true);
        BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.ViewComment);
    }
    
    protected virtual void onErrorBBSAlreadyClose() {
        GUICallback(true);
        BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.ViewThread);
    }

    protected virtual void onErrorThreadAlreadyClose() {
        GUICallback(true);
        BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.ViewComment);
    }

    protected virtual void onErrorBBSAlreadyOpen() {
        GUICallback(true);
        BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.ViewThread);
    }

    protected virtual void onErrorThreadAlreadyOpen() {
        GUICallback(true);
        BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.ViewComment);
    }

    protected virtual void onErrorUnknown() {
        onErrorBBSNotFound();
    }

    //GUIを一時的にできなくするコールバック
    protected void GUICallback(bool bEnable) {
        // Forwards to the overridable onGUI. The base onGUI is empty, so a screen without an
        // override ignores GUI toggling.
        onGUI(bEnable);
    }

    protected virtual void onGUI(bool bEnable) {
    }

    public virtual void enableGUI(bool bEnable) {
        // Public entry so code outside the state machine can toggle this screen's GUI.
        GUICallback(bEnable);
    }

    //プレイヤーのより詳しい情報を見る
    protected void reqInspectFriendInfo(string playerId)
    {
        // Pauses the board before opening the friend window; trInspectFriendInfo resumes it once
        // that window has gone.
        BControl.pauseBoardControl();

        // The object's name is the marker trInspectFriendInfo searches the scene for, so it has to
        // stay equal to FriendObjectName.
        GameObject friendPanelObject = new GameObject(FriendObjectName);

        FriendWindowControll friend = friendPanelObject.AddComponent<FriendWindowControll>();
        friend.startFriendWindow(playerId);

        // Reset so the wait state first waits for the window to appear and only then watches for
        // it to disappear.
        bFriendExist_ = false;

        transition(trInspectFriendInfo);

    }

    //ギルドを加入申請する
	protected void reqSubscriptionGuild(string guildId) {
		// Enters trSubscriptionGuild, which blocks the GUI for one Execute tick and then returns
		// to input observation.
		transition(trSubscriptionGuild);
	}


    //スレッド削除(確認部分)
    protected virtual int trDeleteThreadConfirm(int signal) {
        // Only Enter does work: it opens the confirm dialog. OK moves to trDeleteThread and Cancel
        // returns to input observation; until a button is pressed the state sits idle.
        switch (signal) {
        case Signal.Enter:
            var mesBox = createDialogWindowBS(BoardMessage.getMessage(BoardMessage.Code.ConfirmDeleteThread));
            mesBox.OkButtonCallback = () => {
                GUICallback(true);
                transition(trDeleteThread);
            };
            mesBox.CancelButtonCallback = () => {
                GUICallback(true);
                transitionObserveInput();
            };
            break;
        case Signal.Execute:
            break;
        case Signal.Exit:
            break;
        }
        return 0;
    }

    //スレッド削除(実行部分)
    protected virtual int trDeleteThread(int signal) {
        BoardBody Body = BControl.Body;
        switch (signal) {
        case Signal.Enter:
            // Counted before the request so WebCnt is nonzero while waiting. The reply callback
            // lowers it only after its dialog has been created.
            sendWebCnt();
            Body.reqWebDeleteThread(Body.settingDeleteThread_, (result) => {
                // A non-null hash from the reply counts as success; otherwise Body.LastError
                // supplies the reason passed to createErrorDialog.
                HashAccessor respons = (HashAccessor)BControl.Body.getHashAccessor(result);
                if (respons != null) {
                    var mesBox = createDialogWindowCS(BoardMessage.getMessage(BoardMessage.Code.DeleteThread));
                    mesBox.OkButtonCallback = () =>
                    {
                        GUICallback(true);
                        // The deleted thread no longer exists, so success returns to the thread
                        // list, while opening and closing a thread return to its comment view.
                        BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.ViewThread);
                    };
                }
                else {
                    createErrorDialog(Body.LastError);
                }
                recvWebCnt();
            });
            break;
        case Signal.Execute:
            break;
        case Signal.Exit:
            break;
        }
        return 0;
    }

    //スレッド開放(確認部分)
    protected virtual int trOpenThreadConfirm(int signal) {
        switch (signal) {
        case Signal.Enter:
            // Same confirm pattern as deletion, leading to trOpenThread on OK.
            var mesBox = createDialogWindowBS(BoardMessage.getMessage(BoardMessage.Code.ConfirmOpenThread));
            mesBox.OkButtonCallback = () =>
            {
                GUICallback(true);
                transition(trOpenThread);
            };
            mesBox.CancelButtonCallback = () =>
            {
                GUICallback(true);
                transitionObserveInput();
            };

            break;
        case Signal.Execute:
            break;
        case Signal.Exit:
            break;
        }
        return 0;
    }

    //スレッド開放(実行部分)
    protected virtual int trOpenThread(int signal) {
        BoardBody Body = BControl.Body;
        switch (signal) {
        case Signal.Enter:
            sendWebCnt();
            // Same request and reply pattern as trDeleteThread, using settingOpenThread_.
            Body.reqWebOpenThread(Body.settingOpenThread_, (result) => {
                HashAccessor respons = (HashAccessor)BControl.Body.getHashAccessor(result);
                if (respons != null) {
                    var mesBox = createDialogWindowCS(BoardMessage.getMessage(BoardMessage.Code.OpenThread));
                    mesBox.OkButtonCallback = () =>
                    {
                        GUICallback(true);
                        BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.ViewComment);
                    };
                }
                else {
                    createErrorDialog(Body.LastError);
                }
                recvWebCnt();
            });
            break;
        case Signal.Execute:
            break;
        case Signal.Exit:
            break;
        }
        return 0;
    }

    //スレッド閉鎖(確認部分)
    protected virtual int trCloseThreadConfirm(int signal) {
        switch (signal) {
        case Signal.Enter:
            // Same confirm pattern as deletion, leading to trCloseThread on OK.
            var mesBox = createDialogWindowBS(BoardMessage.getMessage(BoardMessage.Code.ConfirmCloseThread));
            mesBox.OkButtonCallback = () =>
            {
                GUICallback(true);
                transition(trCloseThread);
            };
            mesBox.CancelButtonCallback = () =>
            {
                GUICallback(true);
                transitionObserveInput();
            };
            break;
        case Signal.Execute:
            break;
        case Signal.Exit:
            break;
        }
        return 0;
    }

    //スレッド閉鎖(実行部分)
    protected virtual int trCloseThread(int signal) {
        BoardBody Body = BControl.Body;
        switch (signal) {
        case Signal.Enter:
            sendWebCnt();
            // Same request and reply pattern as trDeleteThread, using settingCloseThread_.
            Body.reqWebCloseThread(Body.settingCloseThread_, (result) => {
                HashAccessor respons = (HashAccessor)BControl.Body.getHashAccessor(result);
                if (respons != null) {
                    var mesBox = createDialogWindowCS(BoardMessage.getMessage(BoardMessage.Code.CloseThread));
                    mesBox.OkButtonCallback = () =>
                    {
                        GUICallback(true);
                        BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.ViewComment);
                    };
                }
                else {
					createErrorDialog(Body.LastError);
                }
                recvWebCnt();
            });
            break;
        case Signal.Execute:
            break;
        case Signal.Exit:
            break;
        }
        return 0;
    }

    //プレイヤー情報を見る
	private bool bFriendExist_;
    /// <summary>
    /// Waits out the friend window. On each Execute it scans every scene GameObject for
    /// FriendObjectName. The first tick that finds it sets bFriendExist_; after that, the first
    /// tick that does not find it resumes the board and returns to input observation. If the window
    /// never appears, the state keeps waiting. Enter disables the GUI and Exit re-enables it.
    /// </summary>
    protected virtual int trInspectFriendInfo(int signal) {
        switch (signal) {
        case Signal.Enter:
            onGUI(false);
            break;
        case Signal.Execute:
		    bool IsFriendExist = false;
			object[] objs = GameObject.FindSceneObjectsOfType (typeof(GameObject));
			foreach (object o in objs) {
				GameObject go = (GameObject)o;
				if (go.name == FriendObjectName) {
					IsFriendExist = true;
				}
			}

			if(bFriendExist_)
			{
				if(!IsFriendExist)
				{
			        BControl.resumeBoardControl();
			        transitionObserveInput();
				}
			}
			else if(IsFriendExist)
			{
				bFriendExist_ = true;
			}


            break;
        case Signal.Exit:
            onGUI(true);
            break;
        }
        return 0;
    }

    //ギルドに加入申請する
    protected virtual int trSubscriptionGuild(int signal) {
        // Blocks the GUI on Enter and leaves on the first Execute, so Exit re-enables it straight
        // away.
        switch (signal) {
        case Signal.Enter:
            onGUI(false);
            break;
        case Signal.Execute:
            transitionObserveInput();
            break;
        case Signal.Exit:
            onGUI(true);
            break;
        }
        return 0;
    }

    /// <summary>
    /// The default has no behaviour. Subclasses override it to turn their buttons on at Enter and
    /// off at Exit.
    /// </summary>
    protected virtual int trObserveInput(int signal) {
        switch (signal) {
        case Signal.Enter:
            break;
        case Signal.Execute:
            break;
        case Signal.Exit:
            break;
        }
        return 0;
    }


    //-------ここからコールバックの処理--------
    public virtual void reqCategory(BoardHeader.Category ctg) {

    }

    public virtual void reqHeadBack() {
        // Header back goes to the menu mode with the cancel sound; several subclasses override
        // this to act like their own back or cancel.
        BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.SelectMenu);
        BControl.Sound.sePlay(BoardSound.SE.cancel);
    }

    public virtual void reqCastleTown()
    {
        BControl.onCastleTown();
    }

    public virtual void reqBack() {

    }

    public virtual void reqCancel() {

    }

    //掲示板切り替えで、掲示板の始めへ移る
    public virtual void reqPageBarChangePage(int PageNo, BoardPageBar.ChangeItemDesc desc) {

    }

    //掲示板切り替えで、移動する
    public virtual void reqPageBarChangeItem(int itemNo, BoardPageBar.ChangeItemDesc desc) {

    }

    //掲示板切り替えでクリック
    public virtual void reqPageBarClickItem(int itemNo) {

    }



    public virtual void reqThreadItem(int localItemNo) {
    }


    public virtual void reqClickButtonMakeThread() {
    }


    public virtual void reqWriteConfirm() {
    }

    public virtual void reqYes() {
    }

    public virtual void reqNo() {
    }

    public virtual void reqDeleteThread() {
        // Plays the confirm sound and starts the confirm step. Nothing is sent to the server until
        // the dialog's OK is pressed.
        BControl.Sound.sePlay(BoardSound.SE.ok_a);
        transition(trDeleteThreadConfirm);
    }

    public virtual void reqOpenThread() {
        BControl.Sound.sePlay(BoardSound.SE.ok_a);
        transition(trOpenThreadConfirm);
    }

    public virtual void reqCloseThread() {
        BControl.Sound.sePlay(BoardSound.SE.ok_a);
        transition(trCloseThreadConfirm);
    }

    //友達申請する
    public virtual void reqRequestFriendThreadOwner() {

    }

    //ミッシーつける
    public virtual void reqMissyoThreadOwner() {

    }

    //コメント削除(最後尾の名前で検討)
    public virtual void reqDeleteComment() {

    }

    //コメント削除(リストでの位置取得)
    public virtual void reqDeleteComment(int itemNo) {

    }


    //スレッド作成者の情報を見る
    public virtual void reqInspectThreadOwnerInfo() {
        // Inspects the current thread's owner through the friend-window flow, which pauses the
        // board until that window closes.
        BControl.Sound.sePlay(BoardSound.SE.ok_a);
        BoardBody Body = BControl.Body;
        reqInspectFriendInfo(Body.CurrentThreadOwnerId);
    }

    //ギルド申請
    public virtual void reqSubscriptionGuild() {
        BControl.Sound.sePlay(BoardSound.SE.ok_a);
        // Goes through the same guild-subscription state as reqSubscriptionGuild(string).
        reqSubscriptionGuild(string.Empty);
    }

    //コメントのプレイヤー情報を見る(最後尾の名前で検討)
    public virtual void reqInspectCommentPlayerInfo() {

    }

    //コメントのプレイヤー情報を見る(リストでの位置)
    public virtual void reqInspectCommentPlayerInfo(int itemNo) {

    }

    public virtual void reqWriteComment()
    {

    }

    //ソート
    public virtual void reqSortButton(BoardBody.SortKind skind) { }
    public virtual void startSortButton() { }
    public virtual void reqSortButton(int id) { }

    public virtual void resume() {

    }
}
