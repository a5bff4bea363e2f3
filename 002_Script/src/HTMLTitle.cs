/*
 * Opens the title web page by spawning an HTMLOpener. When the opener fires, it creates a
 * __HTMLTitleMediatorObject__ carrying the caller's callback and the static debug flag, and close
 * finds that object by name.
 */
using UnityEngine;

public class HTMLTitle
{
	public delegate void Callback(bool isError);
	
	static bool			bDebug = false;

	public static void callHTML( Callback callback ) 
	{
		var helper = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
		helper.setCallback(
			()=>{
				var mediatorObject = new GameObject("__HTMLTitleMediatorObject__");
				HTMLTitleMediator mediator = mediatorObject.AddComponent<HTMLTitleMediator>();
				mediator.register(callback);
				mediator.setDebug(bDebug);
			});
	}

	/// <summary>
	/// Unlike the strategy close, this runs the mediator's closeFrame, so the callback fires; the
	/// page is told to close even if the component is missing.
	/// </summary>
	public static void close()
	{
		GameObject globalhelper = GameObject.Find("__HTMLTitleMediatorObject__");
		if (globalhelper != null){
			var mediator = globalhelper.GetComponent<HTMLTitleMediator>();
			if (mediator != null){
				mediator.closeFrame(string.Empty);
			}
			AppWrapper.ExternalCall("closeFrame", string.Empty);
		}
	}

	public static void setDebugMode(bool isDebug)
	{
		bDebug = isDebug;
	}

	public static bool getDebugMode()
	{
		return bDebug;
	}
	
}
