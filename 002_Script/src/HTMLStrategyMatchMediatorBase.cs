/*
 * Extends HTMLCore with a protected debug flag that setDebug sets.
 */
using UnityEngine;

public class HTMLStrategyMatchMediatorBase : HTMLCore
{
    protected bool bDebug = false;

    public HTMLStrategyMatchMediatorBase()
	{
	}

    public void setDebug(bool isDebug)
    {
        bDebug = isDebug;
    }
}
