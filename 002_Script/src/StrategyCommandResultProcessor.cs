/*
 * Applies a server result for a strategy command to the cached player and cell data. process first
 * copies the execution, rival and alive flags, then returns false if the player is dead or the
 * command was not executed. Otherwise it runs the handler chosen by cmdId, which mostly plays a
 * sound effect. processCommonUpdate then copies the shared fields, updates resources and sends the
 * HUD the new command name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public static class StrategyCommandResultProcessor
{
	private delegate void Callback(Strategy strategy, int cmdId, object result);

	// Commandの並びは必ずStrategyCommandButtonReceiver.Commandの定義と一致すること
	private static List<Callback> callback_ = new List<Callback>()
	{
		{ new Callback(processCancel) },
		{ new Callback(processMarch) },
		{ new Callback(processRush) },
		{ new Callback(processBattle) },
		{ new Callback(processTraining) },
		{ new Callback(processRecruit) },
		{ new Callback(processCastellation) },
		{ new Callback(processResupply) },
		{ new Callback(processForcedMarch) },
		{ new Callback(processAmbush) },
		{ new Callback(processSiege) },
		{ new Callback(processRefuge) },
		{ new Callback(processDisconcertion) },
		{ new Callback(processEmploy) },
		{ new Callback(processIdle) },
		{ new Callback(processChangeBase) },
		{ new Callback(processAssault) },
		{ new Callback(processStrategize) },
		{ new Callback(processRevenge) },
		{ new Callback(processInformation) },

	};

	/// <summary>
	/// Runs before the dead and failed checks, so the cache records isExecuted, isAlive and rivalId
	/// even for a rejected command. rivalId falls back to "none" when absent; isExecuted and
	/// playerCounts are left untouched when absent.
	/// </summary>
	private static void setExecuted(object result)
	{
		Hashtable selfData = Singleton<StrategyDataCache>.Instance.SelfData;
		Hashtable resultHash = (Hashtable)result;

		if (resultHash.ContainsKey("isExecuted"))
		{
			if(!selfData.ContainsKey("isExecuted"))
			{
				selfData.Add("isExecuted",resultHash["isExecuted"]);
			}
			else
			{
				selfData["isExecuted"] = resultHash["isExecuted"];
			}
		}
		if (resultHash.ContainsKey("rivalId"))
		{
			selfData["rivalId"] = resultHash["rivalId"];
		}
		else
		{
			selfData["rivalId"] = "none";
		}
		selfData["isAlive"] = resultHash["isAlive"];

		Hashtable cellData = Singleton<StrategyDataCache>.Instance.CellData;
		if (resultHash.ContainsKey("playerCounts"))
		{
			cellData["playerCounts"] = resultHash["playerCounts"];
		}

	}

	/// <summary>
	/// Returns false without running any handler when the player is dead or the command failed, and
	/// true only after the handler and the common update have run. cmdId must be 0 to 19 to match
	/// callback_, or the list index throws.
	/// </summary>
	public static bool process(Strategy strategy, int cmdId, object result)
	{
		setExecuted(result);

		if (isDead(strategy, result) || isCommandFailed(strategy, result))
		{
			return false;
		}

		callback_[cmdId](strategy, cmdId, result);

		processCommonUpdate(strategy, cmdId, result);

		return true;
	}
	
	public static bool isDead(Strategy strategy, object result)
	{
		Hashtable resultHash = (Hashtable)result;
		// result must carry a boolean isAlive; a missing key unboxes null and throws
		// NullReferenceException.
		bool isAlive = (bool)resultHash["isAlive"];
		return (!isAlive);
	}
	
	public static bool isCommandFailed(Strategy strategy, object result)
	{
		Hashtable resultHash = (Hashtable)result;
		// The same rule applies to isExecuted; false means the command was rejected.
		bool isExecuted = (bool)resultHash["isExecuted"];
		return (!isExecuted);
	}
	
	private static string getCommandText(int cmdId)
	{
		// Example: cmdId 5 gives "conscript", which is stored as the current command and sent to
		// the HUD.
		return StrategyCommandButtonReceiver.cmdNameAry_g[cmdId];
	}
	
	private static void useResource(object  result)
	{
		Hashtable resultHash = (Hashtable)result;
		// resources must be present, because the foreach runs over it and only UserStatus is
		// checked for null.
		Hashtable resources = (Hashtable)resultHash["resources"];
		UserStatus userStatus = Singleton<UserStatus>.Instance;
		if(userStatus == null)
		{
			return;
		}
		foreach(DictionaryEntry pair in resources)
		{
			//名前、アマウント
			string resourceName = (string)pair.Key;	
			Hashtable resource = (Hashtable)pair.Value;
			// Amounts arrive boxed as double and are truncated toward zero (12.9 becomes 12)
			// before being passed to setResourceValue under their resource name.
			int amount = (int)((double)resource["amount"]);
			userStatus.setResourceValue(resourceName, amount);
		}
	}
	
	private static bool processCommonUpdate(Strategy strategy, int cmdId, object result)
	{
		// Fields missing from the result are stored as null, since Hashtable indexing returns null
		// for absent keys.
		string cmdStr = getCommandText(cmdId);
		Hashtable resultHash = (Hashtable)result;
		
		Hashtable	selfData = Singleton<StrategyDataCache>.Instance.SelfData;
		selfData["isAlive"] = resultHash["isAlive"];
		selfData["isExecuted"] = resultHash["isExecuted"];
		selfData["nextOperableTime"] = resultHash["nextOperableTime"];
		selfData["operatedTime"] = resultHash["operatedTime"];
		selfData["proficiency"] = resultHash["proficiency"];
		selfData["currentForceSize"] = resultHash["currentForceSize"];

		selfData["command"] = cmdStr;
		
		Hashtable	cellData = Singleton<StrategyDataCache>.Instance.CellData;
		cellData["aroundEffect"] = resultHash["aroundEffect"];
		
		useResource(result);
	
		// The HUD gets the command name with an empty completion callback, so nothing here waits
		// on its update.
		strategy.hudController_.updateCommand(cmdStr, () => { });

		return true;
	}
	
	/// <summary>
	/// Cancel, battle and idle do nothing beyond the common update; the other handlers play a
	/// command sound effect.
	/// </summary>
	private static void processCancel(Strategy strategy, int cmdId, object result)
	{
		Hashtable resultHash = (Hashtable)result;
	}

	private static void processMarch(Strategy strategy, int cmdId, object result)
	{
		Hashtable resultHash = (Hashtable)result;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se300");

		Hashtable selfData = Singleton<StrategyDataCache>.Instance.SelfData;
		// March also records the new position and base. The route is copied only when the result
		// carries one; otherwise the older cached route is kept.
		selfData["position"] = resultHash["position"];
		selfData["base"] = resultHash["base"];

		if (resultHash.ContainsKey("route"))
		{
			selfData["route"] = resultHash["route"];
		}

		// position must be a string here, or the cast throws InvalidCastException.
		string destination = (string)resultHash["position"];

		Regex r = new Regex("([0-9]+)");

		MatchCollection mc = r.Matches(destination);

	}

	private static void processRush(Strategy strategy, int cmdId, object result)
	{
		Hashtable resultHash = (Hashtable)result;
		ServiceLocator<SoundPlayer>.Instance.sePlay("dgs_cmd_totsugeki");
	}

	private static void processBattle(Strategy strategy, int cmdId, object result)
	{
		Hashtable resultHash = (Hashtable)result;
	}

	private static void processTraining(Strategy strategy, int cmdId, object result)
	{
		Hashtable resultHash = (Hashtable)result;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se302");
	}

	private static void processRecruit(Strategy strategy, int cmdId, object result)
	{
		Hashtable resultHash = (Hashtable)result;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se303");
	}
	
	private static void processCastellation(Strategy strategy, int cmdId, object result)
	{
		Hashtable resultHash = (Hashtable)result;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se313");
	}
	
	private static void processResupply(Strategy strategy, int cmdId, object result)
	{
		Hashtable resultHash = (Hashtable)result;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se304");
	}

	private static void processForcedMarch(Strategy strategy, int cmdId, object result)
	{
		Hashtable resultHash = (Hashtable)result;
		ServiceLocator<SoundPlayer>.Instance.sePlay("dgs_cmd_shingun");
	}

	private static void processAmbush(Strategy strategy, int cmdId, object result)
	{
		Hashtable resultHash = (Hashtable)result;
		ServiceLocator<SoundPlayer>.Instance.sePlay("dgs_cmd_shingun");
	}

	private static void processSiege(Strategy strategy, int cmdId, object result)
	{
		Hashtable resultHash = (Hashtable)result;
		ServiceLocator<SoundPlayer>.Instance.sePlay("dgs_cmd_fukuhei");
	}

	private static void processRefuge(Strategy strategy, int cmdId, object result)
	{
		Hashtable resultHash = (Hashtable)result;
		ServiceLocator<SoundPlayer>.Instance.sePlay("dgs_cmd_renpei");
	}

	private static void processDisconcertion(Strategy strategy, int cmdId, object result)
	{
		Hashtable resultHash = (Hashtable)result;
		ServiceLocator<SoundPlayer>.Instance.sePlay("dgs_cmd_hojyu");
	}

	private static void processEmploy(Strategy strategy, int cmdId, object result)
	{
		Hashtable resultHash = (Hashtable)result;
		ServiceLocator<SoundPlayer>.Instance.sePlay("dgs_cmd_hojyu");
	}


	private static void processIdle(Strategy strategy, int cmdId, object result)
	{
		Hashtable resultHash = (Hashtable)result;
	}

	private static void processChangeBase(Strategy strategy, int cmdId, object result)
	{
		Hashtable resultHash = (Hashtable)result;
		ServiceLocator<SoundPlayer>.Instance.sePlay("dgs_cmd_hojyu");
	}

	private static void processAssault(Strategy strategy, int cmdId, object result)
	{
		Hashtable resultHash = (Hashtable)result;
		ServiceLocator<SoundPlayer>.Instance.sePlay("dgs_cmd_hojyu");
	}

	/// <summary>
	/// Strategize and revenge share one sound effect, as do several other handlers. cmdId still
	/// distinguishes them in the common update.
	/// </summary>
	private static void processStrategize(Strategy strategy, int cmdId, object result)
	{
		Hashtable resultHash = (Hashtable)result;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se314");
	}

	private static void processRevenge(Strategy strategy, int cmdId, object result)
	{
		Hashtable resultHash = (Hashtable)result;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se314");
	}

	private static void processInformation(Strategy strategy, int cmdId, object result)
	{
		Hashtable resultHash = (Hashtable)result;
		ServiceLocator<SoundPlayer>.Instance.sePlay("dgs_cmd_hojyu");
	}
}
