using UnityEngine;

/// <summary>
/// One step of the title sequence run by TitleTransitionSequencer. play() shows the step and fades
/// the screen in; phase_ runs every frame, onRunning until the step moves to onFadeOut, which waits
/// for the fade to end and hands control back through the callback.
/// </summary>
public class TitleTransition : MonoBehaviour
{
	public delegate void Callback();
	protected delegate void Phase();

	/// <summary>
	/// GameObject name of the step to go to next; empty goes to the next index.
	/// </summary>
	public string nextTransitionName_ = string.Empty;

	/// <summary>
	/// Idle seconds after which the step moves on by itself; a negative value never does.
	/// </summary>
	public float intervalTime_ = -1.0f;

	protected Phase phase_ = null;
	protected bool isSkippable_ = true;
	protected float epelapsedTime_ = 0.0f;
	private Callback callback_ = null;

	void Update()
	{
		if( phase_ != null ) {
			phase_();
		}
	}

	public virtual void play( Callback callback )
	{
		callback_ = callback;
		epelapsedTime_ = 0.0f;
		gameObject.SetActiveRecursively( true );
		init();
		ServiceLocator<Fader>.Instance.play( 0.0f, -0.5f );
		phase_ = onRunning;
	}

	public virtual void init()
	{
	}

	/// <summary>
	/// A tap, or the idle time, fades the screen out and ends the step.
	/// </summary>
	protected virtual void onRunning()
	{
		if( ServiceLocator<Fader>.Instance.IsRunning ) {
			return;
		}
		if( ( isSkippable_ && isClick() ) || ( 0 <= intervalTime_ && intervalTime_ < epelapsedTime_ ) ) {
			ServiceLocator<Fader>.Instance.play( 1.0f, 0.5f );
			phase_ = onFadeOut;
			return;
		}
		epelapsedTime_ += Time.deltaTime;
	}

	/// <summary>
	/// Waits for the fade, then calls the callback once.
	/// </summary>
	protected void onFadeOut()
	{
		if( ServiceLocator<Fader>.Instance.IsRunning ) {
			return;
		}
		phase_ = null;
		Callback callback = callback_;
		callback_ = null;
		if( callback != null ) {
			callback();
		}
	}

	/// <summary>
	/// True on the frame a tap that hit no UI control is released.
	/// </summary>
	protected bool isClick()
	{
		return Input.GetMouseButtonUp( 0 ) && !UIManager.instance.DidAnyPointerHitUI();
	}
}
