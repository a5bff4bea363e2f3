/*
 * Keeps one current HTMLToppageMediator on its own GameObject and forwards calls to it. callHTML
 * removes the old mediator, then registers the page type and callback on a new one, which opens
 * that page on its next Update. The other methods do nothing, or return -1, when no mediator
 * exists.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;



public class HTMLToppage {

	public delegate void Callback(string result);

	public enum Type {
		None = -1,
		Top ,
		Login ,
		Login2,
		PlayWithGameID,
		InAppPurchase,
		Info,
		TermsOfUse,
		PleaseReboot,
		Onitomo,
		IdLink,
		Caution,
		InnerInfo,
		IdLink2,
		IdLink3,
		InnerInfo2,
		Present
	}
	
	private static HTMLToppageMediator mediator;

	private static bool bDebug = false;
	public static void callHTML(Type type, Callback callback, bool isUseSE) 
	{
		if(ServiceLocator<FullScreenChanger>.Instance.isFullScreen)
			ServiceLocator<GloabalObjectRead>.Instance.optionObj.fullScreen();

		
		// Clearing first leaves the static field pointing at a single mediator, so the old page
		// and callback don't linger.
		DestroyHTML();
		GameObject mediatorObject = new GameObject("__HTMLToppageMediatorObject__");
		mediator = mediatorObject.AddComponent<HTMLToppageMediator>();
		mediator.register(type,callback);
		mediator.setDebug(bDebug);

		if (isUseSE)
		{
			mediator.SettingSE();
		}
	}

	public static void setDebugMode(bool isDebug)
	{
		bDebug = isDebug;
	}

	public static void DestroyHTML()
	{
		if (mediator != null)
		{
			UnityEngine.Object.Destroy(mediator.gameObject);
			mediator = null;
		}
	}

	public static void JumpHTML(string url)
	{
		if (mediator != null)
		{
			mediator.jumpHTML(url);
		}
	}

	public static int getHtmlType()
	{
		if (mediator != null)
		{
			return mediator.currentType;
		}
		return -1;
	}

	public static void ResetExecuting()
	{
		if (mediator != null)
		{
			// Lets CloseFrame, onLoginPortal and onIdLink run again after their guard was set.
			mediator.executing_ = false;
		}
	}

	public static void OpenCogIdLink()
	{
		if (mediator != null)
		{
			mediator.onIdLink("0,0");
		}
	}

	public static void OnLogin(string param)
	{
		if (mediator != null)
		{
			mediator.onLogin(param);
		}
	}
}
