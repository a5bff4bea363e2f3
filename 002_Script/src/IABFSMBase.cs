/*
 * Base for the install screen states. It keeps the IABControl they act on and offers shared idle
 * and input-waiting handlers. Its input hooks do nothing unless overridden, and its helpers open
 * message windows through WindowController.
 */
using UnityEngine;

/// <summary>
/// Resource install state base.
/// </summary>
[AddComponentMenu("Game/Common/FSM/IABControl")]
public class IABFSMBase : FSMBase
{
	private IABControl control_;
	
	public IABFSMBase( IABControl control ) : base()
	{
		control_ = control;
	}
	
	/// <summary>
	/// Prevents building a state without a control.
	/// </summary>
	private IABFSMBase(){}
	protected int trIdle( int signal )
	{
		// Hands the signal back unchanged, unlike the other handlers here, which return 0.
		return signal;
	}
	
	protected void transitionIdle()
	{
		transition( new State( trIdle ) );
	}
	
	protected void transitionObserveInput()
	{
		transition( new State( trObserveInput ) );
	}
	
	public virtual void reqYes(){}
	public virtual void reqNo(){}
	public virtual void reqCancel(){}
	public virtual void OnDialogLeftButton(){}
	public virtual void OnDialogRightButton(){}
	
	public IABControl Control { get { return control_; } }
	
	protected MessageWindow createDialogWindowBS( string message )
	{
		GameObject dialog = ServiceLocator<WindowController>.Instance.createMessageWindowBS( message, true, false, true, null );
		return dialog.GetComponent<MessageWindow>();
	}
	
	protected MessageWindow createDialogWindowAL( string message )
	{
		GameObject dialog = ServiceLocator<WindowController>.Instance.createMessageWindowAL( message, true, false, true, null );
		return dialog.GetComponent<MessageWindow>();
	}
	
	protected virtual int trObserveInput( int signal )
	{
		switch ( signal )
		{
		case FSMBase.Signal.Exit:
			break;

		case FSMBase.Signal.Execute:
			break;
		}
		return 0;
	}
}
