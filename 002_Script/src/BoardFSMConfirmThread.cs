/*
 * Confirmation screen for a new thread. It shows the name and description held in
 * Body.settingCreateThread_ and either creates the thread or returns to the creation form. The
 * constructor and resume disable the buttons and enter trBuilder, which fills the board and moves
 * to trObserveInput to enable them. Yes runs trCommitThreadInfo, which trims and sends the draft;
 * on success the new thread's id is kept, the draft is cleared, and OK opens its comment view.
 */
using UnityEngine;

public class BoardFSMConfirmThread : BoardFSMBase {
    private BoardHeader header_;
    private BoardConfirmThread board_;

    public BoardFSMConfirmThread(BoardControl boardcontrol)
        : base(boardcontrol)
    {
        BControl.visibleBoard(BoardFSMUpdater.Mode.ConfirmThread);

        board_ = BControl.ControlObject(BoardControl.DisplayBoard.CurrentBoard).GetComponent<BoardConfirmThread>();
        // Yes and No stay off until trObserveInput enables them, so neither can be pressed before
        // the text is shown.
        board_.setBtnStatusYes(false);
        board_.setBtnStatusNo(false);

        header_ = BControl.ControlObject(BoardControl.DisplayBoard.HeaderBoard).GetComponent<BoardHeader>();
        header_.setButtonAllEnable(false);

        transition(trBuilder);

    }

    private void Start() {
    }

    private void Update() {
    }

    public static BoardFSMConfirmThread create(BoardControl boardcontrol) {
        return new BoardFSMConfirmThread(boardcontrol);
    }

    public override void reqHeadBack()
    {
        reqBack();
    }

    public override void reqBack() {
        BControl.Sound.sePlay(BoardSound.SE.cancel);
        // Back leaves settingCreateThread_ as it is, so the creation screen refills its forms from
        // the same draft.
        BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.CreateThread);
    }

    public override void reqYes() {
        BControl.Sound.sePlay(BoardSound.SE.ok_a);
        transition(trCommitThreadInfo);
    }

    public override void reqNo() {
        BControl.Sound.sePlay(BoardSound.SE.cancel);
        BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.CreateThread);
    }

    public override void resume() {
        // Repeats the constructor's setup so re-entering the screen redisplays the draft with
        // buttons off until input observation starts.
        board_.setBtnStatusYes(false);
        board_.setBtnStatusNo(false);
        header_.setButtonAllEnable(false);
        transition(trBuilder);
    }

    protected override void onGUI(bool bEnable) {
        // Only the confirm board follows GUI toggling; the header is switched in trObserveInput.
        board_.GUIOn = bEnable;
    }

    private int trBuilder(int signal) {
        switch (signal) {
        case Signal.Enter:
            BoardBody Body = BControl.Body;
            // Shows the board and copies the draft's name and description into it before input is
            // allowed.
            board_.Visible = true;
            board_.setName(Body.settingCreateThread_.name_);
            board_.setExplain(Body.settingCreateThread_.description_);
            transitionObserveInput();
            break;
        case Signal.Execute:
            break;
        case Signal.Exit:
            break;
        }
        return 0;
    }

    private int trCommitThreadInfo(int signal) {
        switch (signal) {
        case Signal.Enter:
            BoardBody Body = BControl.Body;
            // Trailing whitespace is trimmed from both fields and written back into the draft
            // before sending.
            Body.settingCreateThread_.description_ = Body.settingCreateThread_.description_.TrimEnd();
            Body.settingCreateThread_.name_ = Body.settingCreateThread_.name_.TrimEnd();
            sendWebCnt();
            Body.reqWebCreateThread(Body.settingCreateThread_, (result) => {
                HashAccessor respons = (HashAccessor)BControl.Body.getHashAccessor(result);
                if (respons != null) {
                    // Keeps the new thread's id from the reply's "id" field and clears the draft
                    // so the creation form starts empty next time.
                    Body.CurrentThreadId = respons.getInt("id");
                    Body.settingCreateThread_.name_ = string.Empty;
                    Body.settingCreateThread_.description_ = string.Empty;
                    var mesBox = createDialogWindowCS(BoardMessage.getMessage(BoardMessage.Code.MakeThreadSuccess));
                    mesBox.OkButtonCallback = () =>
                    {
                        GUICallback(true);
                        BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.ViewComment);
                    };
                }
                else {
                    // Failure leaves the draft intact; the error dialog's handler chooses where to
                    // go next.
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
        switch (signal) {
        case Signal.Enter:
            board_.setBtnStatusYes(true);
            board_.setBtnStatusNo(true);
            // Exit reverses exactly what Enter enables, keeping buttons off while the request
            // state runs.
            header_.setButtonAllEnable(true);
            break;
        case Signal.Execute:
            break;
        case Signal.Exit:
            board_.setBtnStatusYes(false);
            board_.setBtnStatusNo(false);
            header_.setButtonAllEnable(false);
            break;
        }
        return 0;
    }
}
