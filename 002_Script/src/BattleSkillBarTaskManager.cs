/*
 * Keeps six task queues, one per channel. Each frame runs the front task of each queue and removes
 * it once it is done, so effects on one channel play in turn while different channels run side by
 * side.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleSkillBarTaskManager : MonoBehaviour
{

	List<List<BattleTask>> tasks = new List<List<BattleTask>>();

	public void push( int id, BattleTask task )
	{
		// Ids of 6 and above are dropped; the queues only exist after Awake.
		if ( id >= 6 )
			return;

		tasks[id].Add( task );
	}


	// Use this for initialization
	void Awake()
	{
		for ( int i = 0; i < 6; ++i ) {
			tasks.Add( new List<BattleTask>() );
		}
	}

	// Update is called once per frame
	void Update()
	{
		for ( int k = 0; k < 6; k++ ) {
			List<BattleTask> taskList = tasks[k];
			while ( taskList.Count > 0 ) {
				BattleTask task = taskList[0];
				if ( task.update() == false ) {
					break;
				}

				taskList.Remove( task );
			}
		}
	}
}
