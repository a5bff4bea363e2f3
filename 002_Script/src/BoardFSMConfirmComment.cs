/*
 * Confirmation screen for a drafted comment: it shows the text held in Body.settingPostComment_
 * and lets the user post it or go back to editing. The constructor and resume bind the boards,
 * then enter trBuilder, which loads the draft and moves to trObserveInput to enable the buttons.
 * Yes runs trPostComment, which trims and posts the draft; on success the draft is cleared and OK
 * leads to the comment view. Back and No return to WriteComment with the draft kept.
 */
using UnityEngine;

public class BoardFSMConfirmComment : BoardFSMBase {
    private BoardSpUnderConfirmComment underBoard_;
    private BoardSpTopViewComment topBoard_;
    private BoardHeader header_;



    public BoardFSMConfirmComment(BoardControl boardcontrol)
        : base(boardcontrol)
	{
		BControl.visibleBoard(BoardFSMUpdater.Mode.ConfirmComment);

        // The upper board holds the yes/no and thread-action buttons; the lower board shows the
        // comment text.
        topBoard_ = BControl.ControlObject(BoardControl.DisplayBoard.UpperBoard).GetComponent<BoardSpTopViewComment>();
		underBoard_ = BControl.ControlObject(BoardControl.DisplayBoard.CurrentBoard).GetComponent<BoardSpUnderConfirmComment>();
		underBoard_.Visible = true;
        header_ = BControl.ControlObject(BoardControl.DisplayBoard.HeaderBoard).GetComponent<BoardHeader>();

        // The header stays disabled until trObserveInput enables it, so no header button works
        // while the screen is being built.
        topBoard_.setBtnActiveYes(true);
        header_.setButtonAllEnable(false);

        transition(trBuilder);
    }

	private void Start() {
    }
	
	private void Update() {
    }

	public static BoardFSMConfirmComment create(BoardControl boardcontrol) {
		return new BoardFSMConfirmComment(boardcontrol);
	}

    public override void reqHeadBack() {
        reqBack();
    }

	public override void reqBack() {
		BControl.Sound.sePlay(BoardSound.SE.cancel);
		// The draft in settingPostComment_ is left untouched, so the editor reopens with the same
		// text.
		BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.WriteComment);
	}

	public override void reqYes() {
        BControl.Sound.sePlay(BoardSound.SE.ok_a);
		transition(trPostComment);
	}

	public override void reqNo() {
        BControl.Sound.sePlay(BoardSound.SE.cancel);
		BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.WriteComment);
	}

    public override void resume() {
        // Repeats the constructor's setup so that returning to this screen reloads the draft and
        // restarts input observation.
        topBoard_.setBtnActiveYes(true);
        header_.setButtonAllEnable(false);
        transition(trBuilder);
    }

    protected override void onGUI(bool bEnable) {
        // Both boards follow GUI toggling; header buttons are switched separately in
        // trObserveInput.
        underBoard_.GUIOn = bEnable;
        topBoard_.GUIOn = bEnable;
    }

    private int trBuilder(int signal) {
        BoardBody Body = BControl.Body;
        switch (signal) {
        case Signal.Enter:
            underBoard_.setComment(Body.settingPostComment_.comment_);
            transitionObserveInput();
            break;
        case Signal.Execute:
            break;
        case Signal.Exit:
            break;
        }
        return 0;
    }

    private int trPostComment(int signal) {
        switch (signal) {
        case Signal.Enter:
            BoardBody Body = BControl.Body;
            // Trailing whitespace is removed and written back into the draft before it is sent.
            Body.settingPostComment_.comment_ = Body.settingPostComment_.comment_.TrimEnd();
            sendWebCnt();
            Body.reqWebPostComment(Body.settingPostComment_, (result) => {
                HashAccessor respons = (HashAccessor)BControl.Body.getHashAccessor(result);
                if (respons != null) {
                    // Stores the new comment's id from the reply's "id" field and clears the draft
                    // so the editor starts empty next time.
                    Body.CurrentCommentId = respons.getInt("id");
                    Body.settingPostComment_.comment_ = string.Empty;
                    var mesBox = createDialogWindowCS(BoardMessage.getMessage(BoardMessage.Code.PostCommentSuccess));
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

	protected override int trObserveInput(int signal) {
		BoardBody Body = BControl.Body;
		switch (signal) {
		case Signal.Enter:
			topBoard_.setBtnStatusYes(true);
			topBoard_.setBtnStatusNo(true);
			// Thread delete and open/close buttons follow the user's board roles; player
			// inspection is offered only when the user does not own the thread, and guild
			// subscription follows a static flag.
			topBoard_.setBtnStatusDeleteThread(BControl.Body.checkBbsRole(BoardBody.ControlKind.THREAD_DELETE));
			topBoard_.setBtnStatusOpenCloseThread(Body.checkBbsRole(BoardBody.ControlKind.THREAD_OPENCLOSE));
			topBoard_.setBtnStatusInspectPlayer(!Body.IsCurrentThreadOwner());
			topBoard_.setBtnStatusGuildSubscription(BoardBody.IsGuildSubscription);
			header_.setButtonAllEnable(true);
			break;
		case Signal.Execute:
			break;
		case Signal.Exit:
			// Exit disables every button that Enter enabled, so nothing is clickable while a
			// request or dialog state runs.
			topBoard_.setBtnStatusYes(false);
			topBoard_.setBtnStatusNo(false);
			topBoard_.setBtnStatusDeleteThread(false);
			topBoard_.setBtnStatusOpenCloseThread(false);
			topBoard_.setBtnStatusInspectPlayer(false);
			topBoard_.setBtnStatusGuildSubscription(false);
			header_.setButtonAllEnable(false);
			break;
		}
		return 0;
	}
}
