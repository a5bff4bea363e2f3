/*
 * Shows the prompt asking whether to keep editing storage or leave. Its continue button gives the
 * ok result and its other button gives close, so DeckStorage.endCall either stays in the mode or
 * reverts the moves.
 */
using UnityEngine;

public class DeckStorageEscapeWindow : WindowBase
{
	public UIButton toMakeButton_;		// Move the card to make confirm not moved
	public UIButton toStorageButton_;	// Continue
	public SpriteText text_;

	public override bool setup (WindowController.WindowParameter parameter)
	{
		text_.Text = Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_STORAGE_CONTINUE");

		toMakeButton_.SetValueChangedDelegate(
			delegate(IUIObject obj){
				result_.id = WindowController.WindowResultId.close;
				StartCoroutine("close",0f);
			}
		);
		toStorageButton_.SetValueChangedDelegate(
			delegate(IUIObject obj){
				result_.id = WindowController.WindowResultId.ok;
				StartCoroutine("close",0f);
			}
		);

		return base.setup (parameter);
	}
}
