/*
 * Gives HTMLCore subclasses a debug flag set through setDebug.
 */
using NoahUnity;
using UnityEngine;

public class HTMLTreasureMediatorBase : HTMLCore
{
	protected bool bDebug;
	public void setDebug(bool isDebug)
	{
		bDebug = isDebug;
	}
}
