using NoahUnity;
using UnibillHandler;
using UnityEngine;
using Pelberix.Debugging;

public class HTMLTreasureMediatorBase : HTMLCore
{
	protected bool bDebug;
	public void setDebug(bool isDebug)
	{
		bDebug = isDebug;
	}
}
