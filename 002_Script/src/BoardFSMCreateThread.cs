/*
 * Thread creation form. Each tick it limits and tracks the typed name and description, and enables
 * the confirm button only when both hold visible text. Confirming checks both fields for pictorial
 * symbols and bad words. Any hit stores the replaced text and rebuilds the form with an error
 * message; a clean result stores the text in Body.settingCreateThread_ and moves to the
 * ConfirmThread mode. Cancel and header back return to the thread list.
 */
using System.Text;
using UnityEngine;

public class BoardFSMCreateThread : BoardFSMBase {
    private BoardHeader header_;
    private BoardCreateThread board_;
    /// <summary>
    /// Message code set by reqWriteConfirm. Only the constructor sets it to None, and trBuilder
    /// shows it every time that state is entered.
    /// </summary>
    private BoardMessage.Code errMessage_;
    /// <summary>
    /// Cached state of the confirm button, so setBtnStatusWriteConfirm is called only when the
    /// state changes.
    /// </summary>
    private bool bWriteEnable_;

    /// <summary>
    /// Form text as of the previous tick. trObserveInput passes these buffers to the limit check
    /// and compares against them to choose the typing sound.
    /// </summary>
    private StringBuilder nameString_ = new StringBuilder();
    private StringBuilder explainString_ = new StringBuilder();

    public BoardFSMCreateThread(BoardControl boardcontrol)
        : base(boardcontrol)
    {
        BControl.visibleBoard(BoardFSMUpdater.Mode.CreateThread);
        board_ = BControl.ControlObject(BoardControl.DisplayBoard.CurrentBoard).GetComponent<BoardCreateThread>();
        board_.setBtnStatusWriteConfirm(false);
        errMessage_ = BoardMessage.Code.None;

        header_ = BControl.ControlObject(BoardControl.DisplayBoard.HeaderBoard).GetComponent<BoardHeader>();
        header_.setButtonAllEnable(false);

        transition(trBuilder);
    }

    public static BoardFSMCreateThread create(BoardControl boardcontrol) {
        return new BoardFSMCreateThread(boardcontrol);
    }

    public override void reqHeadBack() {
        reqCancel();
    }

    public override void reqCancel() {
        BControl.Sound.sePlay(BoardSound.SE.cancel);
        BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.ViewThread);
    }

    public override void reqWriteConfirm() {
        bool bError = false;
        BoardBody Body = BControl.Body;

        //名称
        string formName = board_.getFormName();
        // Pictorial symbols are checked before bad words, and the name before the description.
        // Each hit replaces the text and overwrites errMessage_, so the last check that fires
        // picks the message: a symbol in the name plus a bad word in the description shows NGWord.
        if (Body.hasPictorialSymbol(formName)) {
            formName = Body.replacePictorialSymbolWord(formName);
            errMessage_ = BoardMessage.Code.PictorialSymbolWord;
            bError = true;
        }
        if (Body.hasBadWord(formName)) {
            formName = Body.replaceWord(formName);
            errMessage_ = BoardMessage.Code.NGWord;
            bError = true;
        }
        // The replaced text is stored even on error, so trBuilder shows the cleaned text back to
        // the user.
        Body.settingCreateThread_.name_ = formName;

        //説明
        string formExplain = board_.getFormExplain();
        if (Body.hasPictorialSymbol(formExplain))
        {
            formExplain = Body.replacePictorialSymbolWord(formExplain);
            errMessage_ = BoardMessage.Code.PictorialSymbolWord;
            bError = true;
        }
        if (Body.hasBadWord(formExplain)) {
            formExplain = Body.replaceWord(formExplain);
            errMessage_ = BoardMessage.Code.NGWord;
            bError = true;
        }
        Body.settingCreateThread_.description_ = formExplain;

        BControl.Sound.sePlay(BoardSound.SE.ok_a);

        // Any hit keeps the user on this screen, rebuilding the forms with the message instead of
        // moving on to confirmation.
        if (bError) {
            transition(trBuilder);
            return;
        }
        Body.reqWebBbsSession(null);
        BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.ConfirmThread);
    }

    public override void resume() {
        board_.setBtnStatusWriteConfirm(false);
        header_.setButtonAllEnable(false);
        transition(trBuilder);
    }

    protected override void onGUI(bool bEnable) {
        board_.GUIOn = bEnable;
    }

    private int trBuilder(int signal) {
        BoardBody Body = BControl.Body;
        switch (signal) {
        case Signal.Enter:
            // Enter fills the forms from the draft and shows errMessage_; the move to input
            // observation waits for the first Execute.
            board_.Visible = true;
            board_.setFormName(Body.settingCreateThread_.name_);
            board_.setFormExplain(Body.settingCreateThread_.description_);
            board_.setErrorMessage(BoardMessage.getMessage(errMessage_));
            break;
        case Signal.Execute:
            transitionObserveInput();
            break;
        case Signal.Exit:
            break;
        }
        return 0;
    }

    protected override int trObserveInput(int signal) {
        switch (signal) {
        case Signal.Enter:
            header_.setButtonAllEnable(true);
            // The cache and the button are both set to off, so the first Execute enables the
            // button only if both fields already qualify.
            bWriteEnable_ = false;
            board_.setBtnStatusWriteConfirm(false);
            // Seeds the previous-text buffers with the current form text, so the first tick
            // compares against what is already shown.
            nameString_.Length = 0;
            nameString_.Append(board_.getFormName());
            explainString_.Length = 0;
            explainString_.Append(board_.getFormExplain());
            break;
        case Signal.Execute:
            {
                string name;
                string explain;

                BoardTextField TextFieldName = board_.FormName;
                name = board_.getFormName();
                var oldName = nameString_.ToString();
                // oldName is read before this call so the sound compares the text against the
                // previous tick. The name passes the field's own single-line flag, while the
                // description below always passes true.
                name = BoardBody.cutLimitInputFormCompareUpdate(name, nameString_, TextFieldName.TextFieldStyle, TextFieldName.boardInputMax, 1, TextFieldName.TextFieldWidth, !TextFieldName.isMultiLine_);
                board_.setFormName(name);
                BControl.Sound.sePlay(BoardBody.inputCharPlaySE(name, oldName));

                BoardTextField TextFieldExplain = board_.FormExplain;
                explain = board_.getFormExplain();
                var oldExplain = explainString_.ToString();
                explain = BoardBody.cutLimitInputFormCompareUpdate(explain, explainString_, TextFieldExplain.TextFieldStyle, TextFieldExplain.boardInputMax, 1, TextFieldExplain.TextFieldWidth, true);
                board_.setFormExplain(explain);
                BControl.Sound.sePlay(BoardBody.inputCharPlaySE(explain, oldExplain));

                // Confirm is enabled only when both fields contain a non-whitespace character: "
                // " trims to "" and keeps it off. The XOR updates the button only when the result
                // differs from the cached value.
                bool bEnable = name.TrimStart().Length > 0 && explain.TrimStart().Length > 0;
                if (bEnable ^ bWriteEnable_) {
                    board_.setBtnStatusWriteConfirm(bEnable);
                    bWriteEnable_ = bEnable;
                }
            }
            break;
        case Signal.Exit:
            // Only the header is disabled here; the confirm button keeps its state until the next
            // Enter resets it.
            header_.setButtonAllEnable(false);
            break;
        }
        return 0;
    }
}
