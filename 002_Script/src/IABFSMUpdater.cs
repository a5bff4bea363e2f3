/*
 * Drives the installer's screen flow as a small state machine. Each Mode maps to a factory that
 * builds a fresh IABFSMBase state bound to the shared IABControl. start must run first to create
 * the Idle state. After that, update forwards each tick to the current state, and changeMode exits
 * the old state, records LastMode and builds the new one. WaitStart shows its GUI when it is
 * built, and once SceneStarter reports that the asynchronous table load has finished, it switches
 * to Confirm and starts a fade.
 */
using System.Collections.Generic;

public class IABFSMUpdater
{
	public enum Mode
	{
		Idle,
		WaitStart,
		Confirm,
		Install,
		/// <summary>
		/// Num has no factory entry, so passing it to changeMode or create throws
		/// KeyNotFoundException.
		/// </summary>
		Num,
	}

	private class Idle : IABFSMBase
	{
		public Idle(IABControl control)
			: base(control)
		{
		}

		public static IABFSMBase create(IABControl control)
		{
			return new Idle(control);
		}
	}

	private class WaitStart : IABFSMBase
	{
		public WaitStart(IABControl control )
			:base( control)
		{
			Control.visibleGui(Mode.WaitStart);
			// Hands trWait to the base class's transition, so the signals below are handled by
			// trWait.
			transition(trWait);
		}

		public static IABFSMBase create(IABControl control)
		{
			return new WaitStart(control);
		}

		int trWait( int signal )
		{
			switch (signal)
			{
			case FSMBase.Signal.Exit:
				break;
			
			case FSMBase.Signal.Execute:
				// This check runs on every Execute signal, and nothing changes until the table
				// init has finished, so WaitStart can stay here over many frames.
				if ( SceneStarter.IsEndASyncTableInit())
				{
					// Switching from inside this handler exits this very state and replaces it, so
					// the fade starts after the Confirm state already exists.
					Control.FSMUpdater.changeMode(IABFSMUpdater.Mode.Confirm );

					ServiceLocator<Fader>.Instance.play(0.0f,0.5f);
				}
				break;

			case FSMBase.Signal.Enter:
				break;
			}
			return 0;
		}
	}
	
	private delegate IABFSMBase CreateInstance( IABControl control );

	private readonly Dictionary<Mode, CreateInstance> factoryState_;

	private IABControl control_;
	
	private IABFSMBase currentState_;

	public Mode LastMode
	{ 
		get;
		set;
	}

	public Mode CurrentMode
	{ 
		get;
		set;
	}

	public IABFSMUpdater(IABControl control)
	{
		factoryState_ = new Dictionary<Mode, CreateInstance>(){
			{Mode.Idle		,new CreateInstance(Idle.create)		},
			{Mode.WaitStart	,new CreateInstance(WaitStart.create)	},
			{Mode.Confirm	,new CreateInstance(IABFSMConfirm.create)	},
			{Mode.Install	,new CreateInstance(IABFSMInstall.create)	},
			
		};
		control_ = control;
	}
	
	private IABFSMUpdater()
	{
		factoryState_ = new Dictionary<Mode, CreateInstance>(){
			{Mode.Idle		,new CreateInstance(Idle.create)		},
			{Mode.WaitStart	,new CreateInstance(WaitStart.create)	},
			{Mode.Confirm	,new CreateInstance(IABFSMConfirm.create)	},
			{Mode.Install	,new CreateInstance(IABFSMInstall.create)	},
			
		};
	}

	public IABFSMBase CurrentState
	{
		get
		{
			return currentState_;
		}
	}

	/// <summary>
	/// Needs start to have run, because currentState_ is used here without a null check. The state
	/// is rebuilt even when mode equals CurrentMode.
	/// </summary>
	public void changeMode(Mode mode)
	{		
		currentState_.exit();
		LastMode = CurrentMode;
		CurrentMode = mode;
		
		currentState_ = create(mode);		
	}
	
	public void start()
	{
		currentState_ = create(Mode.Idle);
		CurrentMode = LastMode = Mode.Idle;
	}
	
	public void update()
	{
		if (null != currentState_)
		{
			currentState_.update();
		}
	}
	
	private IABFSMBase create(Mode mode)
	{
		return factoryState_[mode](control_);
	}
}
