/*
 * Null-tolerant wrapper that activates or deactivates a GameObject together with all its children.
 */
using UnityEngine;

public static class GameObjectUtil 
{	
	public static void SetActiveRecursively( GameObject go, bool isActive )
	{
		if ( null == go )
		{
			return;
		}
		
		go.SetActiveRecursively( isActive );
	}
}
