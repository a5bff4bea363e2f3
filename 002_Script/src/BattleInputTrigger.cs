/*
 * Fires a battle trigger when any registered input button is pressed down this frame. innerExecute
 * checks the names in list order and returns on the first hit.
 */
using System.Collections.Generic;

using UnityEngine;

public class BattleInputTrigger : BattleTrigger
{
	private List<string> judgeKeys = new List<string>();
	/// <summary>
	/// No key name is added here, so innerExecute always returns false.
	/// </summary>
	public BattleInputTrigger(BattleEnv env):base(env)
	{
	}
	
	public BattleInputTrigger(BattleEnv env, string keyName) : base(env)
	{
		this.addJudgeKeyName(keyName);
	}
	
	override protected bool innerExecute()
	{
		foreach(string keyName in judgeKeys)
		{
			if(Input.GetButtonDown(keyName))
			{
				BattleDebug.Log("detection key down");
				return true;
			}
		}
		
		return false;
	}


	private void addJudgeKeyName(string keyName)
	{
		judgeKeys.Add(keyName);
	}
}
