/*
 * Four state machines on the politic map each play one scripted event around an outbreak battle,
 * then hand the map back to its Product mode. Each is made through its static create, whose
 * constructor makes scriptWait the first state. scriptWait locks the operator on Enter, starts a
 * script, and on each Execute polls the flag set by the script's quit callback. Only the entry
 * machine can leave the map: on a nonzero selection it waits in checkFreezing until the map may
 * change, and changeScene stores the selected building's id in BattleOutBreakCache and starts the
 * battle scene. The reward machine reads that cached id to pick its script.
 */
using UnityEngine;

public class PoliticFSMEventBattleEntry : PoliticFSMBase
{
	private PoliticOperator operator_;

	private bool isQuit_;

	private PoliticFSMEventBattleEntry(PoliticMap map) : base(map)
	{
		this.operator_ = map.Operator;
		base.transition(new FSMBase.State(this.scriptWait));
	}

	public static PoliticFSMEventBattleEntry create(PoliticMap map)
	{
		return new PoliticFSMEventBattleEntry(map);
	}

	private int scriptWait(int signal)
	{
		switch (signal)
		{
		case FSMBase.Signal.Enter:
		{
			// Locking here is paired with unlockOperate on Exit, so map input stays off while the
			// script runs.
			this.operator_.lockOperate();
			string scriptCode = "scr2_000008_02";
			// A selected building in the occupation category gets the alternative script, and any
			// other building keeps the default code.
			if (this.operator_.SelectBuilding.IsCategoryOccupation)
			{
				scriptCode = "scr2_000009_02";
			}
			// Only the script's quit callback sets this back to true, and the Execute poll waits on it.
			this.isQuit_ = false;
			this.startScript(scriptCode, null, delegate
			{
				this.isQuit_ = true;
			});
			Debug.Log("script started! file:" + scriptCode);
			break;
		}
		case FSMBase.Signal.Execute:
			if (this.isQuit_)
			{
				// SelectId is read only after the script has quit: 0 returns to Product mode
				// without a battle, and any other value goes on toward the battle scene.
				if (this.command_.SelectId == 0)
				{
					this.Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
				}
				else
				{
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
			// IsEnableChangeMap is polled every Execute, and resources are erased only once it
			// passes, immediately before entering changeScene.
			if (this.IsEnableChangeMap())
			{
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
			// The battle category and the building id go into their caches before the scene change
			// is started; the reward machine reads the same BattleOutBreakCache id.
			ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0f);
			Singleton<BattleCategory>.Instance.category = BattleCategory.Category.OutBreak;
			BattleOutBreakCache.setbuildingId(this.operator_.SelectBuilding.buildingParameter.id_);
			ServiceLocator<StreamingSceneChanger>.Instance.process("vsBattle", 0.5f);
			break;
		// changeScene does not lock the operator and has nothing to poll once the scene change has
		// been started.
		case FSMBase.Signal.Exit:
			break;
		}
		return 0;
	}
}
public class PoliticFSMEventBattleFirst : PoliticFSMBase
{
	private PoliticOperator operator_;

	private bool isQuit_;

	private PoliticFSMEventBattleFirst(PoliticMap map) : base(map)
	{
		this.operator_ = map.Operator;
		base.transition(new FSMBase.State(this.scriptWait));
	}

	public static PoliticFSMEventBattleFirst create(PoliticMap map)
	{
		return new PoliticFSMEventBattleFirst(map);
	}

	private int scriptWait(int signal)
	{
		switch (signal)
		{
		case FSMBase.Signal.Enter:
		{
			this.operator_.lockOperate();
			// Unlike the other three machines, this one always plays the same script and always
			// returns to Product mode once the script quits.
			string scriptCode = "scr2_000008_01";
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
				this.Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
			}
			break;
		case FSMBase.Signal.Exit:
			this.endScript();
			this.operator_.unlockOperate();
			break;
		}
		return 0;
	}
}
public class PoliticFSMEventBattleResolve : PoliticFSMBase
{
	private PoliticOperator operator_;

	private bool isQuit_;

	private PoliticFSMEventBattleResolve(PoliticMap map) : base(map)
	{
		this.operator_ = map.Operator;
		base.transition(new FSMBase.State(this.scriptWait));
	}

	public static PoliticFSMEventBattleResolve create(PoliticMap map)
	{
		return new PoliticFSMEventBattleResolve(map);
	}

	private int scriptWait(int signal)
	{
		switch (signal)
		{
		case FSMBase.Signal.Enter:
		{
			this.operator_.lockOperate();
			string scriptCode = "scr2_000008_04";
			// This uses the same selection rule as the entry machine, with its own pair of codes,
			// and quitting always returns to Product mode.
			if (this.operator_.SelectBuilding.IsCategoryOccupation)
			{
				scriptCode = "scr2_000009_04";
			}
			this.isQuit_ = false;
			this.startScript(scriptCode, null, delegate
			{
				this.isQuit_ = true;
			});
			Debug.Log("OutBreakResolve started! :" + scriptCode);
			break;
		}
		case FSMBase.Signal.Execute:
			if (this.isQuit_)
			{
				this.Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
			}
			break;
		case FSMBase.Signal.Exit:
			this.endScript();
			this.operator_.unlockOperate();
			break;
		}
		return 0;
	}
}
public class PoliticFSMEventBattleReward : PoliticFSMBase
{
	private PoliticOperator operator_;

	private bool isQuit_;

	private PoliticFSMEventBattleReward(PoliticMap map) : base(map)
	{
		this.operator_ = map.Operator;
		base.transition(new FSMBase.State(this.scriptWait));
	}

	public static PoliticFSMEventBattleReward create(PoliticMap map)
	{
		return new PoliticFSMEventBattleReward(map);
	}

	private int scriptWait(int signal)
	{
		switch (signal)
		{
		case FSMBase.Signal.Enter:
		{
			this.operator_.lockOperate();
			string scriptCode = "scr2_000008_03";
			// The building is looked up from the id held in BattleOutBreakCache (the entry
			// machine's changeScene writes it), not from the operator's selection. If the lookup
			// yields null, the default code is kept.
			PoliticBuilding building = this.Map.BuildingList.getBuilding(BattleOutBreakCache.getbuildingId());
			if (null != building && building.IsCategoryOccupation)
			{
				scriptCode = "scr2_000009_03";
			}
			this.isQuit_ = false;
			this.startScript(scriptCode, null, delegate
			{
				this.isQuit_ = true;
			});
			Debug.Log("script started! file:" + scriptCode);
			break;
		}
		case FSMBase.Signal.Execute:
			if (this.isQuit_)
			{
				this.Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
			}
			break;
		case FSMBase.Signal.Exit:
			this.endScript();
			this.operator_.unlockOperate();
			break;
		}
		return 0;
	}
}
