/*
 * Shows the install confirmation with sizes and times taken from IABControl, then waits a fixed
 * number of frames before moving to the input-waiting state. reqYes switches to Install mode, and
 * reqNo goes straight to the game scene.
 */
using UnityEngine;

/// <summary>
/// Install confirmation state.
/// </summary>
[AddComponentMenu("Game/Common/FSM/IABGUIConfirm")]
public class IABFSMConfirm : IABFSMBase
{
	IABGUIConfirm gui_;
	private int waitcnt_;
	
	/// <summary>
	/// Create
	/// </summary>
	public IABFSMConfirm( IABControl control ) : base( control )
	{
		// Makes the confirm GUI current but keeps it hidden until trBuilder's Enter.
		Control.visibleGui( IABFSMUpdater.Mode.Confirm );
		gui_ = Control.ControlObject( IABControl.DisplayIAB.Current ).GetComponent<IABGUIConfirm>();
		gui_.Visible = false;
		
		transition( new State( trBuilder ) );
	}
	
	private void Start()
	{
	}
	
	/// <summary>
	/// Update
	/// </summary>
	private void Update()
	{
	}
	
	public static IABFSMConfirm create( IABControl control )
	{
		return new IABFSMConfirm( control );
	}
	
	/// <summary>
	/// OK key
	/// </summary>
	public override void reqYes()
	{
		Control.sePlay( IABControl.SoundCode.Ok, 1f, false );
		Control.FSMUpdater.changeMode( IABFSMUpdater.Mode.Install );
	}
	
	/// <summary>
	/// Cancel key
	/// </summary>
	public override void reqNo()
	{
		Control.sePlay( IABControl.SoundCode.Cancel, 1f, false );
		// nextScene records the current revision, so the install is not offered again.
		Control.nextScene();
		transitionIdle();
	}
	
	private int	trBuilder( int signal )
	{
		switch ( signal )
		{
		case FSMBase.Signal.Enter:
			gui_.Visible = true;
			
			gui_.setMessage( Control.downloadMSize, Control.unpackedMSize, Control.timeInstall3G, Control.timeInstallLTE, Control.timeInstallWifi );
			
			// Execute decrements until the count drops below 0, so starting from 100 the 102nd
			// Execute moves on.
			waitcnt_ = 100;
			break;
			
		case FSMBase.Signal.Execute:
			if ( waitcnt_ < 0 ) { transitionObserveInput(); }
			else { --waitcnt_; }
			break;
			
		case FSMBase.Signal.Exit:
			break;
		}
		return 0;
	}
	
	protected override int trObserveInput( int signal )
	{
		switch ( signal )
		{
		case FSMBase.Signal.Enter:
			break;
			
		case FSMBase.Signal.Execute:
			break;
			
		case FSMBase.Signal.Exit:
			break;
		}
		
		return 0;
	}
}
