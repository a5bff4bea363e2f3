/*
 * Two state machines send the politic map into the gigantic raid boss scene. The cannon machine's
 * constructor runs checkPhase, which weighs battle action points against getFireCannonBattlePoint
 * and reads GiganticRaidBossDataCache to pick either a script or one of three error dialogs. After
 * the script, a nonzero selection reruns those checks in checkPhase3; then checkFreezing waits for
 * the map to allow a change, and changeScene writes the building to caches and starts the scene.
 * The points dialog leads to checkPhase2. The first-time machine steps a first-select mission
 * through PoliticMissionManager, with a timeout, before the same scene change.
 */
using System.Collections;
using UnityEngine;

public class PoliticFSMGiganticRaidBossCannon : PoliticFSMBase
{
	/// <summary>
	/// StatusView.Instance is cached once and may be null; the lock helpers check it before use.
	/// </summary>
	private StatusView statusView_;

	private PoliticOperator operator_;

	private bool isQuit_;

	private bool isWindowClosed_;

	private PoliticFSMGiganticRaidBossCannon(PoliticMap map) : base(map)
	{
		this.statusView_ = StatusView.Instance;
		this.operator_ = map.Operator;
		this.checkPhase();
	}

	public static PoliticFSMGiganticRaidBossCannon create(PoliticMap map)
	{
		return new PoliticFSMGiganticRaidBossCannon(map);
	}

	private void checkPhase()
	{
		FSMBase.State nextState = new FSMBase.State(this.scriptWait);
		// Precedence follows assignment order: the boss checks run after the points check and
		// overwrite its result. Example: short points with a boss cache that is not open gives
		// errorMenuNotExist. Short points with the boss open and not first time gives errorMenuBP.
		// All checks passing leaves scriptWait.
		if (Singleton<UserStatus>.Instance.getActionPointValue(UserStatus.battleActionPointkeyName_g) < Singleton<DefinesTableAccessor>.Instance.getFireCannonBattlePoint())
		{
			nextState = new FSMBase.State(this.errorMenuBP);
		}
		// An invalid cache singleton is treated the same as a closed boss.
		if (Singleton<GiganticRaidBossDataCache>.Valid)
		{
			GiganticRaidBossDataCache bossCache = Singleton<GiganticRaidBossDataCache>.Instance;
			if (!bossCache.IsOpen)
			{
				nextState = new FSMBase.State(this.errorMenuNotExist);
			}
			else if (bossCache.IsFirstTime)
			{
				nextState = new FSMBase.State(this.errorMenuNotReady);
			}
		}
		else
		{
			nextState = new FSMBase.State(this.errorMenuNotExist);
		}
		base.transition(nextState);
	}

	private void checkPhase2()
	{
		// This runs the same checks as checkPhase, except that short points lead to returnProduct.
		// Closing the points dialog with points still short therefore ends the flow instead of
		// reopening the dialog.
		FSMBase.State nextState = new FSMBase.State(this.scriptWait);
		if (Singleton<UserStatus>.Instance.getActionPointValue(UserStatus.battleActionPointkeyName_g) < Singleton<DefinesTableAccessor>.Instance.getFireCannonBattlePoint())
		{
			nextState = new FSMBase.State(this.returnProduct);
		}
		if (Singleton<GiganticRaidBossDataCache>.Valid)
		{
			GiganticRaidBossDataCache bossCache = Singleton<GiganticRaidBossDataCache>.Instance;
			if (!bossCache.IsOpen)
			{
				nextState = new FSMBase.State(this.errorMenuNotExist);
			}
			else if (bossCache.IsFirstTime)
			{
				nextState = new FSMBase.State(this.errorMenuNotReady);
			}
		}
		else
		{
			nextState = new FSMBase.State(this.errorMenuNotExist);
		}
		base.transition(nextState);
	}

	private void checkPhase3()
	{
		// The checks are repeated after the script, so the scene change starts only if points and
		// boss state still pass at that time; the passing target here is checkFreezing.
		FSMBase.State nextState = new FSMBase.State(this.checkFreezing);
		if (Singleton<UserStatus>.Instance.getActionPointValue(UserStatus.battleActionPointkeyName_g) < Singleton<DefinesTableAccessor>.Instance.getFireCannonBattlePoint())
		{
			nextState = new FSMBase.State(this.errorMenuBP);
		}
		if (Singleton<GiganticRaidBossDataCache>.Valid)
		{
			GiganticRaidBossDataCache bossCache = Singleton<GiganticRaidBossDataCache>.Instance;
			if (!bossCache.IsOpen)
			{
				nextState = new FSMBase.State(this.errorMenuNotExist);
			}
			else if (bossCache.IsFirstTime)
			{
				nextState = new FSMBase.State(this.errorMenuNotReady);
			}
		}
		else
		{
			nextState = new FSMBase.State(this.errorMenuNotExist);
		}
		base.transition(nextState);
	}

	private int returnProduct(int signal)
	{
		switch (signal)
		{
		case FSMBase.Signal.Enter:
			// The mode changes on Enter, and Execute has nothing to do.
			this.operator_.lockOperate();
			this.Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
			break;
		case FSMBase.Signal.Execute:
			break;
		case FSMBase.Signal.Exit:
			this.operator_.unlockOperate();
			break;
		}
		return 0;
	}

	private int scriptWait(int signal)
	{
		switch (signal)
		{
		case FSMBase.Signal.Enter:
		{
			this.operator_.lockOperate();
			string scriptCode = "scr2_000018_01";
			// A selected building with this exact type id gets the alternative script, and any
			// other type keeps the default.
			if (this.operator_.SelectBuilding.BuildingTypeId == "building200_800_01_01_1_1")
			{
				scriptCode = "scr2_000018_02";
			}
			this.isQuit_ = false;
			this.startScript(scriptCode, null, delegate
			{
				this.isQuit_ = true;
			});
			Debug.Log("script started! mission:" + scriptCode);
			break;
		}
		case FSMBase.Signal.Execute:
			if (this.isQuit_)
			{
				// SelectId is read only after the script quits: 0 returns to Product mode, and
				// anything else rechecks through checkPhase3.
				if (this.command_.SelectId == 0)
				{
					this.Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
				}
				else
				{
					this.checkPhase3();
				}
			}
			break;
		case FSMBase.Signal.Exit:
			this.endScript();
			this.operator_.unlockOperate();
			break;
		}
		return 0;
	}

	private int checkFreezing(int signal)
	{
		switch (signal)
		{
		case FSMBase.Signal.Enter:
			this.operator_.lockOperate();
			break;
		case FSMBase.Signal.Execute:
			if (this.IsEnableChangeMap())
			{
				// Resources are erased only after IsEnableChangeMap passes, right before
				// changeScene.
				this.eraseResourceObject();
				base.transition(new FSMBase.State(this.changeScene));
			}
			break;
		case FSMBase.Signal.Exit:
			this.operator_.unlockOperate();
			break;
		}
		return 0;
	}

	private int changeScene(int signal)
	{
		switch (signal)
		{
		case FSMBase.Signal.Enter:
			this.operator_.lockOperate();
			ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.25f);
			// The category, building id and building type id are written before the scene change
			// starts.
			Singleton<BattleCategory>.Instance.category = BattleCategory.Category.Gigantic;
			Singleton<BattleGiganticRaidBossCache>.Instance.buildingId = this.operator_.SelectBuilding.BuildingId;
			ServiceLocator<WebApiClient>.Instance.BuildingTypeId = this.operator_.SelectBuilding.BuildingTypeId;
			ServiceLocator<StreamingSceneChanger>.Instance.process("giganticRaidBoss", string.Empty, 0.25f);
			break;
		case FSMBase.Signal.Execute:
			break;
		case FSMBase.Signal.Exit:
			this.operator_.unlockOperate();
			break;
		}
		return 0;
	}

	private int errorMenuNotExist(int signal)
	{
		switch (signal)
		{
		case FSMBase.Signal.Enter:
		{
			this.operator_.lockOperate();
			Hashtable messageHash = new Hashtable
			{
				{
					"DialogCode",
					"POLITIC_MSG_CANNON_WARNING_NOT_EXIST"
				}
			};
			this.isWindowClosed_ = false;
			// The dialog result is ignored; any close sets the flag, and the next Execute returns
			// to Product mode.
			ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, messageHash, true, false, false, delegate(WindowController.WindowResult result)
			{
				this.isWindowClosed_ = true;
			});
			break;
		}
		case FSMBase.Signal.Execute:
			if (this.isWindowClosed_)
			{
				this.Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
			}
			break;
		case FSMBase.Signal.Exit:
			this.operator_.unlockOperate();
			break;
		}
		return 0;
	}

	private int errorMenuNotReady(int signal)
	{
		switch (signal)
		{
		case FSMBase.Signal.Enter:
		{
			this.operator_.lockOperate();
			Hashtable messageHash = new Hashtable
			{
				{
					"DialogCode",
					"POLITIC_MSG_CANNON_WARNING_NOT_READY"
				}
			};
			this.isWindowClosed_ = false;
			ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, messageHash, true, false, false, delegate(WindowController.WindowResult result)
			{
				this.isWindowClosed_ = true;
			});
			break;
		}
		case FSMBase.Signal.Execute:
			if (this.isWindowClosed_)
			{
				this.Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
			}
			break;
		case FSMBase.Signal.Exit:
			this.operator_.unlockOperate();
			break;
		}
		return 0;
	}

	private int errorMenuBP(int signal)
	{
		switch (signal)
		{
		case FSMBase.Signal.Enter:
		{
			this.operator_.lockOperate();
			// The status view stays locked while the dialog and the inventory are open, and Exit
			// unlocks it.
			this.lockStatusButton();
			Hashtable messageHash = new Hashtable
			{
				{
					"DialogCode",
					"SYSTEM_MSG_ERROR_LACK_OF_BP"
				}
			};
			this.isWindowClosed_ = false;
			ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.a, messageHash, true, false, false, delegate(WindowController.WindowResult result)
			{
				// OK opens the action-point inventory, and the flag is set only when that
				// inventory closes; any other result sets it at once. Either way, checkPhase2 then
				// rechecks the points.
				if (result.id == WindowController.WindowResultId.ok)
				{
					PoliticMenuWindow.openInventryBP(delegate
					{
						this.isWindowClosed_ = true;
					});
				}
				else
				{
					this.isWindowClosed_ = true;
				}
			});
			break;
		}
		case FSMBase.Signal.Execute:
			if (this.isWindowClosed_)
			{
				this.checkPhase2();
			}
			break;
		case FSMBase.Signal.Exit:
			this.unlockStatusButton();
			this.operator_.unlockOperate();
			break;
		}
		return 0;
	}

	private void lockStatusButton()
	{
		if (null != this.statusView_)
		{
			this.statusView_.IsLocked = true;
		}
	}

	private void unlockStatusButton()
	{
		if (null != this.statusView_)
		{
			this.statusView_.IsLocked = false;
		}
	}
}
public class PoliticFSMGiganticRaidBossFirst : PoliticFSMBase
{
	private PoliticOperator operator_;

	private bool isQuit_;

	/// <summary>
	/// This is public and static, so the mission code can be read without an instance; the
	/// constructor and scriptWait both look this mission up.
	/// </summary>
	public static string missionCode_ = "po_mission_00478";

	private string scriptCode_ = "scr2_000017_02";

	/// <summary>
	/// These seconds are compared against Time.time in the opened branch of scriptWait.
	/// </summary>
	private float timeoutSec = 10f;

	private PoliticFSMGiganticRaidBossFirst(PoliticMap map) : base(map)
	{
		this.operator_ = map.Operator;
		PoliticMissionProgressStatus progressStatus = PoliticMissionManager.Instance.getProgressStatus(PoliticFSMGiganticRaidBossFirst.missionCode_);
		PoliticMissionManager missionManager = PoliticMissionManager.Instance;
		string bootCheckFunc = missionManager.MissionTable.getBootCheckFunc(PoliticFSMGiganticRaidBossFirst.missionCode_);
		// Only a mission with no progress status, not completed, and whose boot check function is
		// event_first_select is set up here. selectEventFirstTime's result sets the sequence to
		// opened on success and to init otherwise.
		if (progressStatus == null && !missionManager.MissionList.IsCompleteMission(PoliticFSMGiganticRaidBossFirst.missionCode_) && "event_first_select" == bootCheckFunc)
		{
			if (missionManager.selectEventFirstTime(PoliticFSMGiganticRaidBossFirst.missionCode_))
			{
				missionManager.FirstSelectEventSeq = PoliticMissionManager.FirstSelectMissionSequence.opened;
			}
			else
			{
				missionManager.FirstSelectEventSeq = PoliticMissionManager.FirstSelectMissionSequence.init;
			}
		}
		base.transition(new FSMBase.State(this.scriptWait));
	}

	public static PoliticFSMGiganticRaidBossFirst create(PoliticMap map)
	{
		return new PoliticFSMGiganticRaidBossFirst(map);
	}

	~PoliticFSMGiganticRaidBossFirst()
	{
	}

	private int scriptWait(int signal)
	{
		// Progress, boot function and sequence are re-read on every signal, so each Execute sees
		// changes made by the mission manager.
		PoliticMissionProgressStatus progressStatus = PoliticMissionManager.Instance.getProgressStatus(PoliticFSMGiganticRaidBossFirst.missionCode_);
		PoliticMissionManager missionManager = PoliticMissionManager.Instance;
		string bootCheckFunc = missionManager.MissionTable.getBootCheckFunc(PoliticFSMGiganticRaidBossFirst.missionCode_);
		PoliticMissionManager.FirstSelectMissionSequence firstSelectEventSeq = missionManager.FirstSelectEventSeq;
		switch (signal)
		{
		case FSMBase.Signal.Enter:
			this.operator_.lockOperate();
			// The script starts unless the mission uses event_first_select and either has progress
			// or has a sequence other than init. When the script does not start, isQuit_ keeps its
			// current value.
			if ("event_first_select" != bootCheckFunc || (progressStatus == null && firstSelectEventSeq == PoliticMissionManager.FirstSelectMissionSequence.init))
			{
				this.isQuit_ = false;
				this.startScript(this.scriptCode_, null, delegate
				{
					this.isQuit_ = true;
				});
			}
			break;
		case FSMBase.Signal.Execute:
			// For other boot functions, only the script's quit matters.
			if ("event_first_select" != bootCheckFunc)
			{
				if (this.isQuit_)
				{
					base.transition(new FSMBase.State(this.checkFreezing));
				}
			}
			else if (progressStatus == null)
			{
				// With no progress yet, either init with a quit script, or complete (which ends
				// the script), leaves for checkFreezing.
				if (this.isQuit_ && firstSelectEventSeq == PoliticMissionManager.FirstSelectMissionSequence.init)
				{
					base.transition(new FSMBase.State(this.checkFreezing));
				}
				else if (firstSelectEventSeq == PoliticMissionManager.FirstSelectMissionSequence.complete)
				{
					this.endScript();
					base.transition(new FSMBase.State(this.checkFreezing));
				}
				else if (firstSelectEventSeq == PoliticMissionManager.FirstSelectMissionSequence.opened)
				{
					// Example: opened at 3.0 s and now at 13.5 s gives 10.5 > 10, so the script is
					// ended and the state moves on. At exactly 10 s it keeps waiting.
					float openTime = missionManager.FirstSelectMissionOpenTime;
					float time = Time.time;
					if (time - openTime > this.timeoutSec)
					{
						this.endScript();
						base.transition(new FSMBase.State(this.checkFreezing));
					}
				}
			}
			else if (progressStatus.NowStatus == PoMissionStatus.opened && firstSelectEventSeq != PoliticMissionManager.FirstSelectMissionSequence.finished)
			{
				// A failed request leaves the sequence unchanged, so the request is repeated on
				// the next Execute; success marks the sequence finished.
				if (missionManager.requestStartMission(progressStatus))
				{
					missionManager.FirstSelectEventSeq = PoliticMissionManager.FirstSelectMissionSequence.finished;
				}
			}
			else if (progressStatus.NowStatus == PoMissionStatus.finished && firstSelectEventSeq != PoliticMissionManager.FirstSelectMissionSequence.complete)
			{
				// The same retry rule applies here, and success marks the sequence complete.
				if (missionManager.requestStartMission(progressStatus))
				{
					missionManager.FirstSelectEventSeq = PoliticMissionManager.FirstSelectMissionSequence.complete;
				}
			}
			else if (progressStatus.NowStatus == PoMissionStatus.closed || progressStatus.NowStatus == PoMissionStatus.end)
			{
				// A closed or ended mission leaves only once the sequence is complete; any other
				// sequence keeps waiting.
				if (firstSelectEventSeq == PoliticMissionManager.FirstSelectMissionSequence.complete)
				{
					this.endScript();
					base.transition(new FSMBase.State(this.checkFreezing));
				}
			}
			break;
		case FSMBase.Signal.Exit:
			this.endScript();
			this.operator_.unlockOperate();
			break;
		}
		return 0;
	}

	private int checkFreezing(int signal)
	{
		switch (signal)
		{
		case FSMBase.Signal.Enter:
			this.operator_.lockOperate();
			break;
		case FSMBase.Signal.Execute:
			if (this.IsEnableChangeMap())
			{
				base.transition(new FSMBase.State(this.changeScene));
			}
			break;
		case FSMBase.Signal.Exit:
			this.operator_.unlockOperate();
			break;
		}
		return 0;
	}

	private int changeScene(int signal)
	{
		switch (signal)
		{
		case FSMBase.Signal.Enter:
			this.operator_.lockOperate();
			ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.25f);
			// Only the scene name and fade time are passed, and no battle category or building id
			// is written here.
			ServiceLocator<StreamingSceneChanger>.Instance.process("giganticRaidBoss", 0.25f);
			break;
		case FSMBase.Signal.Execute:
			break;
		case FSMBase.Signal.Exit:
			this.operator_.unlockOperate();
			break;
		}
		return 0;
	}
}
