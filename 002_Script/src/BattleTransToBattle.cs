/*
 * Every frame in which the scene changer is idle, starts a change to "vsBattle".
 */
using UnityEngine;

public class BattleTransToBattle : MonoBehaviour {	
	void Update()
	{
		if (!ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
		{
			ServiceLocator<StreamingSceneChanger>.Instance.process("vsBattle", 0.5f, null);
		}
	}
}
