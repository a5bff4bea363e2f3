/*
 * Keeps a debug flag and a show-current flag that setCurrent can only switch on.
 */
using UnityEngine;

public class HTMLRewardMediatorBase : HTMLCore
{
	protected bool bDebug;
	
    protected bool bShowCurrent;
	
	public void setDebug(bool isDebug)
	{
		bDebug = isDebug;
	}

    public void setCurrent()
    {
        bShowCurrent = true;
    }
}
