/*
 * Runs queued tasks one after another. Each update steps the front task, drops it once it reports
 * done, and moves on to the next task in the same frame; it returns true only when the queue is
 * empty.
 */
using System.Collections.Generic;

public class BattleSequenceTask : BattleTaskBase
{
	protected BattleEnv env;
	private List<BattleTaskBase> sequenceList = new List<BattleTaskBase>();

	public BattleSequenceTask( BattleEnv env, string name ): base( name )
	{
		this.env = env;
	}

	public override bool update()
	{
		while ( sequenceList.Count != 0 ) {
			if ( sequenceList[0].update() == false ) {
				return false;
			}

			sequenceList.Remove( sequenceList[0] );
		}

		return true;
	}

	public void push( BattleTaskBase task )
	{
		sequenceList.Add( task );
	}
}
