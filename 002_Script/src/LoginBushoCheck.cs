using UnityEngine;

/// <summary>
/// Observer of the commander check screen in the login flow: its buttons either confirm the
/// commander or go back to the country select, and the login flow polls the two flags.
/// </summary>
public class LoginBushoCheck : LoginObserver
{
	private bool bDecided_ = false;
	private bool bCanceled_ = false;

	public bool isDecided() { return bDecided_; }
	public bool isCanceled() { return bCanceled_; }

	// ボタン入力: 決定.
	private void onDecide()
	{
		// Only the first press of either button counts.
		if( bDecided_ || bCanceled_ ) {
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay( LoginDefine.se_decide );
		bDecided_ = true;
	}

	// ボタン入力: 戻る.
	private void onCancel()
	{
		if( bDecided_ || bCanceled_ ) {
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay( LoginDefine.se_cancel );
		bCanceled_ = true;
	}
}
