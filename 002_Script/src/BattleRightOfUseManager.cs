/*
 * Keeps one counter per name: getRightOfUse returns 0 the first time a name is seen and then 1, 2,
 * 3 on later calls, while getCurrentId reads the last value without advancing it, or -1 for an
 * unseen name.
 */
using System.Collections.Generic;

using UnityEngine;

public class BattleRightOfUseManager : MonoBehaviour
{
	private Dictionary<string, int> idMap = new Dictionary<string, int>();
	// Use this for initialization
	void Start()
	{
		
	}

	// Update is called once per frame
	void Update()
	{
	}

	public int getRightOfUse( string name )
	{
		if ( !idMap.ContainsKey( name ) ) {
			idMap[name] = 0;
			return 0;
		}

		idMap[name]++;

		return idMap[name];
	}

	public int getCurrentId( string name )
	{
		if ( !idMap.ContainsKey( name ) ) {
			return -1;
		}

		return idMap[name];

	}
}
