/*
 * Drives the comment-writing state of the board. The lower board holds the text form and the upper
 * board holds the confirm button and a warning line. The constructor shows both and enters
 * trBuilder, which reloads the saved comment into the form, sizes and shows the warning, and moves
 * to trObserveInput. On each Execute tick that state trims the input to the form's limits, plays
 * an input sound and enables confirm only for non-blank text. reqWriteConfirm replaces pictorial
 * symbols and bad words: if anything changed it saves the text and re-enters trBuilder with a
 * warning; otherwise it requests a session and switches to ConfirmComment.
 */
using UnityEngine;
using System;
using System.Text;

/// <summary>
/// 下画面のBoardSpUnderWriteCommentを操作するような
/// </summary>
public class BoardFSMWriteComment : BoardFSMBase
{
	private BoardSpUnderWriteComment underBoard_;
	private BoardSpTopViewComment topBoard_;
	/// <summary>
	/// Form text as it stood on the previous tick, passed to the limit check as the old value.
	/// </summary>
	private StringBuilder writeString_ = new StringBuilder();
	private BoardHeader header_;

	/// <summary>
	/// Last state sent to the confirm button, so the button is updated only when it changes.
	/// </summary>
	private bool bPostEnable_;
	/// <summary>
	/// Warning shown by trBuilder; None at construction and kept across resume.
	/// </summary>
	private BoardMessage.Code errMessage_;

	public BoardFSMWriteComment(BoardControl boardcontrol)
		: base(boardcontrol)
	{
		BControl.visibleBoard(BoardFSMUpdater.Mode.WriteComment);
		topBoard_ = BControl.ControlObject(BoardControl.DisplayBoard.UpperBoard).GetComponent<BoardSpTopViewComment>();
		topBoard_.setBtnActiveWriteConfirm(true);
		topBoard_.setBtnStatusWriteConfirm(false);
		underBoard_ = BControl.ControlObject(BoardControl.DisplayBoard.CurrentBoard).GetComponent<BoardSpUnderWriteComment>();
		underBoard_.Visible = true;

		errMessage_ = BoardMessage.Code.None;

		// ヘッダの初期化
		header_ = BControl.ControlObject(BoardControl.DisplayBoard.HeaderBoard).GetComponent<BoardHeader>();
		header_.setButtonAllEnable(false);

		transition( new State( trBuilder ) );
	}

	private void Start()
	{
	}
	private void Update()
	{
	}

	public static BoardFSMWriteComment create(BoardControl boardcontrol)
	{
		return new BoardFSMWriteComment(boardcontrol);
	}

	//============================================================ 共通処理

	public override void reqHeadBack() { reqCancel(); }

	//============================================================ 書き込み画面

	public override void reqCancel()
	{
		BControl.Sound.sePlay( BoardSound.SE.cancel );
		BControl.FSMUpdater.changeMode( BoardFSMUpdater.Mode.ViewComment );
	}
	public override void reqWriteConfirm()
	{
		bool bChangeComment = false;
		var body = BControl.Body;
		string inputComment = underBoard_.getFormComment();
		// 注意語句チェック
		if(body.hasPictorialSymbol(inputComment))
		{
			// 絵文字が含まれてる
			inputComment = body.replacePictorialSymbolWord(inputComment);
			errMessage_ = BoardMessage.Code.PictorialSymbolWord;
			bChangeComment = true;
		}
		// If both checks hit, the bad-word check runs on the already replaced text and NGWord
		// overwrites the pictorial-symbol code.
		if(body.hasBadWord(inputComment))
		{
			// 不適切語句変更
			inputComment = body.replaceWord(inputComment);
			errMessage_ = BoardMessage.Code.NGWord;
			bChangeComment = true;
		}
		// Saved on both paths: trBuilder reloads it into the form, and the confirm screen reads it
		// from Body.
		body.settingPostComment_.comment_ = inputComment;
		BControl.Sound.sePlay( BoardSound.SE.ok_a );
		if(bChangeComment)
		{
			// Changed text goes back to the form with the warning, so the user has to press
			// confirm again.
			transition( new State( trBuilder ) );
		}
		else
		{
			// tokenを発行
			body.reqWebBbsSession(null);// 内容は見ない
			// Clears the warning before leaving for the confirm screen.
			topBoard_.setErrorMessage(string.Empty, BoardSpTopViewComment.ErrStrPos.ButtonRightHand);
			BControl.FSMUpdater.changeMode( BoardFSMUpdater.Mode.ConfirmComment );
		}
	}

	/// <summary>
	/// 状態を再開
	/// </summary>
	public override void resume()
	{
		topBoard_.setBtnActiveWriteConfirm(true);
		topBoard_.setBtnStatusWriteConfirm(false);
		header_.setButtonAllEnable(false);
		// errMessage_ is not reset here, so a warning from before the pause is shown again.
		transition( new State( trBuilder ) );
	}
	protected override void onGUI(bool bEnable)
	{
		underBoard_.GUIOn = bEnable;
		topBoard_.GUIOn = bEnable;
	}

	//============================================================ ビルダ状態

	private int trBuilder( int signal )
	{
		BoardBody body = BControl.Body;
		switch( signal )
		{
		// 初期処理
		case Signal.Enter:
			{
				underBoard_.setFormComment(body.settingPostComment_.comment_);

				int fontSize;
				switch(errMessage_)
				{
				case BoardMessage.Code.PictorialSymbolWord:
					// Font size 14 for the pictorial-symbol warning, 16 for NG words and 18 for
					// everything else, including None.
					fontSize = 14;break;
				case BoardMessage.Code.NGWord:
					fontSize = 16;break;
				default:
					fontSize = 18;break;
				}
				topBoard_.setErrorMessageSize(fontSize);
				topBoard_.setErrorMessage(BoardMessage.getMessage(errMessage_), BoardSpTopViewComment.ErrStrPos.ButtonRightHand);

				transitionObserveInput();
			}
			break;
		case Signal.Exit:
			break;
		case Signal.Execute:
			break;
		}

		return 0;
	}

	//============================================================ 入力受付状態

	protected override int trObserveInput( int signal )
	{
		BoardBody body = BControl.Body;
		switch( signal )
		{
		// 初期処理
		case Signal.Enter:
			// Starts false with the button off, so the first tick with text enables it.
			bPostEnable_ = false;
			topBoard_.setBtnStatusWriteConfirm(false);
			topBoard_.setBtnStatusDeleteThread(BControl.Body.checkBbsRole(BoardBody.ControlKind.THREAD_DELETE));
			topBoard_.setBtnStatusOpenCloseThread(body.checkBbsRole(BoardBody.ControlKind.THREAD_OPENCLOSE));
			topBoard_.setBtnStatusInspectPlayer(!body.IsCurrentThreadOwner());
			topBoard_.setBtnStatusGuildSubscription(BoardBody.IsGuildSubscription);
			header_.setButtonAllEnable(true);
			writeString_.Length = 0;
			// Seeds the previous-text buffer with whatever the form already holds.
			writeString_.Append(underBoard_.getFormComment());
			break;
		case Signal.Execute:
			{
			string ilast, fTemp;
			var form = underBoard_.FormComment;
			fTemp = underBoard_.getFormComment();
			ilast = writeString_.ToString();
			// The limits passed are the form's max input, 10 and the field width, plus a
			// single-line flag that is the inverse of isMultiLine_; the returned text replaces the
			// form contents.
			fTemp = BoardBody.cutLimitInputFormCompareUpdate(fTemp, writeString_, form.TextFieldStyle
				, form.boardInputMax, 10, form.TextFieldWidth, !(form.isMultiLine_));
			underBoard_.setFormComment(fTemp);
			// ilast holds the text before the limit call, so the sound choice compares old and new
			// input.
			BControl.Sound.sePlay(BoardBody.inputCharPlaySE(fTemp, ilast));

			// TrimStart with an empty array strips leading whitespace, so "   " counts as empty
			// and keeps confirm disabled.
			bool bNextPostEnable = (fTemp.TrimStart(new char[]{}).Length > 0) ? true : false;
			if(bNextPostEnable ^ bPostEnable_)
			{
				// 更新
				topBoard_.setBtnStatusWriteConfirm(bNextPostEnable);
				bPostEnable_ = bNextPostEnable;
			}
			}
			break;
		case Signal.Exit:
			// Every upper-board button and the header are turned off until a state enables them
			// again.
			topBoard_.setBtnStatusWriteConfirm(false);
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
