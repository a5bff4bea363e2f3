/*
 * Base command whose run does nothing; run is virtual so derived types can supply behaviour.
 */
using UnityEngine;


public class BattleCommand
{
    public BattleCommand()
    {
    }

	public virtual void run()
	{
		
	}

}
