/*
 * Plays an intro script and then moves to the siegeBrief scene, coordinating with a first-select
 * mission tracked by PoliticMissionManager. If that mission has no progress status, is not
 * complete, and has the boot check function "event_first_select", the constructor sets the
 * manager's sequence to opened or init. scriptWait either waits for the script to end or follows
 * the mission status and sequence, asking the manager to start the mission. When a finishing
 * condition is met it goes to checkFreezing, which waits for IsEnableChangeMap before changeScene.
 */
using UnityEngine;

public class PoliticFSMSiegeFirst : PoliticFSMBase
{
	private PoliticOperator operator_ = null;
	private bool isQuit_ = false;
	/// <summary>
	/// scriptCode_ names the script started in scriptWait; timeoutSec bounds how long the opened
	/// sequence is waited on.
	/// </summary>
	private string scriptCode_ = "scr2_000014_01";
	private float timeoutSec = 10.0f;	//タイムアウト(10秒)
	public static string missionCode_ = "po_mission_00279";

	private PoliticFSMSiegeFirst( PoliticMap map ) : base( map )
	{
		operator_ = map.Operator;

		PoliticMissionProgressStatus status = PoliticMissionManager.Instance.getProgressStatus( missionCode_ );
        PoliticMissionManager missionManager = PoliticMissionManager.Instance;
		string missionFunction = missionManager.MissionTable.getBootCheckFunc( missionCode_ );

		if (status == null && !missionManager.MissionList.IsCompleteMission(missionCode_) && "event_first_select" == missionFunction)
		{
			// A successful selectEventFirstTime sets the sequence to opened; a failed one sets it
			// to init.
			if ( missionManager.selectEventFirstTime( missionCode_ ) )
			{
				missionManager.FirstSelectEventSeq = PoliticMissionManager.FirstSelectMissionSequence.opened;
			}
			else
			{
				missionManager.FirstSelectEventSeq = PoliticMissionManager.FirstSelectMissionSequence.init;
			}
		}

		transition( new FSMBase.State( scriptWait ) );
	}


	public static PoliticFSMSiegeFirst create( PoliticMap map )
	{
		return new PoliticFSMSiegeFirst( map );
	}


	~PoliticFSMSiegeFirst()
	{
	}


	// --- ステート ---
	private int scriptWait( int signal )
	{
		// Status, function and sequence are read again on every signal, so Execute sees changes
		// the manager makes between frames.
		PoliticMissionProgressStatus status = PoliticMissionManager.Instance.getProgressStatus( missionCode_ );
        PoliticMissionManager missionManager = PoliticMissionManager.Instance;
		string missionFunction = missionManager.MissionTable.getBootCheckFunc( missionCode_ );
		PoliticMissionManager.FirstSelectMissionSequence seq = missionManager.FirstSelectEventSeq;

		switch( signal )
		{
			case FSMBase.Signal.Enter:
			// スクリプト開始
			operator_.lockOperate();
			// The script starts only for a mission that is not first-select, or for one with no
			// status and an init sequence. Otherwise no script runs and isQuit_ keeps its value.
			if ("event_first_select" != missionFunction || (null == status && PoliticMissionManager.FirstSelectMissionSequence.init == seq))
			{
				isQuit_ = false;
				startScript( scriptCode_, null,
				delegate()
				{
					isQuit_ = true;
				});
			}
			break;


			case FSMBase.Signal.Execute:
			if ("event_first_select" != missionFunction)
			{
				if (isQuit_)
				{
					transition( new FSMBase.State( checkFreezing ) );
				}
			}
			else if (null == status)
			{
				if (isQuit_ && PoliticMissionManager.FirstSelectMissionSequence.init == seq )
				{
					transition( new FSMBase.State( checkFreezing ) );
				}
				else if(seq == PoliticMissionManager.FirstSelectMissionSequence.complete)
				{
					endScript();
					transition( new FSMBase.State( checkFreezing ) );
				}
				else if(seq == PoliticMissionManager.FirstSelectMissionSequence.opened)
				{
					float opentime = missionManager.FirstSelectMissionOpenTime;
					
					float nowtime = Time.time;
					
					if (nowtime - opentime > timeoutSec)
					{
						endScript();
						transition( new FSMBase.State( checkFreezing ) );
					}
				}
			}
			else if (PoMissionStatus.opened == status.NowStatus && PoliticMissionManager.FirstSelectMissionSequence.finished != seq)
			{
				// Once the request succeeds the sequence becomes finished, so the request is not
				// repeated on later frames.
				if ( missionManager.requestStartMission( status ) )
				{
					missionManager.FirstSelectEventSeq = PoliticMissionManager.FirstSelectMissionSequence.finished;
				}
			}
			else if (PoMissionStatus.finished == status.NowStatus && PoliticMissionManager.FirstSelectMissionSequence.complete != seq)
			{
				// Same pattern for a finished status, where success moves the sequence to
				// complete.
				if ( missionManager.requestStartMission( status ) )
				{
					missionManager.FirstSelectEventSeq = PoliticMissionManager.FirstSelectMissionSequence.complete;
				}
			}
			else if ( PoMissionStatus.closed == status.NowStatus || PoMissionStatus.end == status.NowStatus )
			{
				if(seq == PoliticMissionManager.FirstSelectMissionSequence.complete)
				{
					endScript();
					transition( new FSMBase.State( checkFreezing ) );
				}
			}
			break;


			case FSMBase.Signal.Exit:
			// Ending the script here covers every way out of this state.
			endScript();
			operator_.unlockOperate();
			break;
		}

		return 0;
	}

	private int checkFreezing( int signal )
	{
		switch( signal )
		{
			case FSMBase.Signal.Enter:
			operator_.lockOperate();
			break;


			case FSMBase.Signal.Execute:
			// Stays locked until IsEnableChangeMap allows leaving the map.
			if( IsEnableChangeMap() )
			{
				transition( new FSMBase.State( changeScene ) );
			}
			break;
		
		
			case FSMBase.Signal.Exit:
			operator_.unlockOperate();
			break;
		}

		return 0;
	}
	
	private int changeScene( int signal )
	{
		switch( signal )
		{
			case FSMBase.Signal.Enter:
			operator_.lockOperate();
			
			// Stops the BGM and starts the streamed change to siegeBrief, both over 0.25; Execute
			// takes no action afterward.
			ServiceLocator< SoundPlayer >.Instance.bgmStopWWW( 0.25F );
			ServiceLocator< StreamingSceneChanger >.Instance.process( 
				"siegeBrief", 
				0.25f, 
				null
			);
			break;
			
			case FSMBase.Signal.Execute:
			break;


			case FSMBase.Signal.Exit:
			operator_.unlockOperate();
			break;
		}

		return 0;
	}
}
