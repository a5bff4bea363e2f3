/*
 * Holds the debug flag that HTMLTitle passes to each title mediator through setDebug.
 */
using UnityEngine;

public class HTMLTitleMediatorBase : MonoBehaviour
{
	protected bool bDebug = false;
	public void setDebug(bool isDebug)
	{
		bDebug = isDebug;
	}
}
