/*
 * Title step that reports completion as soon as it is played, so the sequencer moves straight to
 * the next step.
 */
using UnityEngine;

public class TitleTransitionMovie : TitleTransition
{
	private Callback callback_ = null;
	public MoviePlayer moviePlayer_ = null;
	
	public override void play( Callback callback )
	{
		callback();
	}
	
	protected void onFinish()
	{
		if( callback_ != null ) {
			callback_();
			callback_ = null;
		}

		UIManager.instance.UnlockInput();

		phase_ = onFadeOut;
	}
}
