using UnityEngine;

public class BattleTaskBase
{
	private string name;

	public BattleTaskBase( string name )
	{
		this.name = name;
	}

#if DEBUG
	public void createDebugGameObj()
	{
	}
#else
	public void createDebugGameObj()
	{
	}
#endif

	public virtual bool update()
	{
		return true;
	}

	public string getName()
	{
		return name;
	}
}
