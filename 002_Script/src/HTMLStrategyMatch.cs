/*
 * Opens the strategy-match web page in two steps. Each call method spawns an HTMLOpener object.
 * Only when that opener fires its callback is a mediator object named
 * __HTMLStrategyMatchMediatorObject__ created and given the caller's callback and a debug flag.
 * The plain and _History variants differ only in which mediator component they add, and the Debug
 * variants force the flag to true. The static bDebug is read inside the lambda, so a setDebugMode
 * call made after callHTML but before the opener fires still takes effect.
 */
using UnityEngine;

public class HTMLStrategyMatch
{
	static bool			bDebug = false;

	public delegate void Callback(bool isError);
	
	public static void callHTML( Callback callback ) 
	{
		var helper = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
		helper.setCallback(
			()=>{

				var mediatorObject = new GameObject("__HTMLStrategyMatchMediatorObject__");
				HTMLStrategyMatchMediator mediator = mediatorObject.AddComponent<HTMLStrategyMatchMediator>();
				mediator.register(callback);
				mediator.setDebug(bDebug);
			});
	}

	public static void callHTMLDebug( Callback callback ) 
	{
		var helper = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
		helper.setCallback(
			()=>{
				var mediatorObject = new GameObject("__HTMLStrategyMatchMediatorObject__");
				HTMLStrategyMatchMediator mediator = mediatorObject.AddComponent<HTMLStrategyMatchMediator>();
				mediator.register(callback);
				mediator.setDebug(true);
			});
	}
	
	public static void callHTML_History( Callback callback ) 
	{
		var helper = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
		helper.setCallback(
			()=>{
				var mediatorObject = new GameObject("__HTMLStrategyMatchMediatorObject__");
				HTMLStrategyMatchMediator_History mediator = mediatorObject.AddComponent<HTMLStrategyMatchMediator_History>();
				mediator.register(callback);
				mediator.setDebug(bDebug);
			});
	}
	
	public static void callHTML_HistoryDebug( Callback callback ) 
	{
		var helper = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
		helper.setCallback(
			()=>{
				var mediatorObject = new GameObject("__HTMLStrategyMatchMediatorObject__");
				HTMLStrategyMatchMediator_History mediator = mediatorObject.AddComponent<HTMLStrategyMatchMediator_History>();
				mediator.register(callback);
				mediator.setDebug(true);
			});
	}

	public static void close()
	{
		// GameObject.Find returns only one active object, so if two mediators are open only one is
		// destroyed. Destroying it directly also skips the mediator's closeFrame, so the
		// registered callback is not invoked on this path.
		GameObject globalhelper = GameObject.Find("__HTMLStrategyMatchMediatorObject__");
		if (globalhelper != null){
			Object.Destroy(globalhelper);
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
