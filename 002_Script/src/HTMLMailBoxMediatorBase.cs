/*
 * Declares two HTMLCore subclasses, each holding a debug flag set through setDebug, for mail
 * mediators.
 */
using UnityEngine;

// メールシステム　for htmlAPI
public class HTMLMailMediatorBase : HTMLCore {
	protected bool bDebug;
	
	public void setDebug(bool isDebug) {
		bDebug = isDebug;
	}
}

public class HTMLMailBoxMediatorBase : HTMLCore {
	protected bool bDebug;
	
	public void setDebug(bool isDebug) {
		bDebug = isDebug;
	}
}
