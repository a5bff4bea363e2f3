/*
 * Start launches three endless coroutines. One asks the AssetCache service to flush bundle unloads
 * every 10 seconds, and one calls GC.Collect(0) at once and then every 600 seconds. The third
 * gates Resources.UnloadUnusedAssets: unloadUnusedAssets starts an unload only if forced, or if no
 * request was made this cycle, unloading is not disabled and any disable timer has run out.
 * gcUnloadUnusedAssets waits for that operation to finish and then 10 more seconds before it
 * allows the next request.
 */
using UnityEngine;
using System.Collections;

/**
 * GarbageCollector class
 */
public class RegularGarbageCollector : MonoBehaviour 
{
	public RegularGarbageCollector() {}

	// Use this for initialization
	void Start () 
	{
		StartCoroutine ("unloadBundle");
		StartCoroutine ("gcCollect");
		StartCoroutine ("gcUnloadUnusedAssets");
	}


	void OnDestroy() 
	{
	}

	/**
	 *  10秒間隔ほど Bundle を Unload する
	  */
	private IEnumerator unloadBundle() 
	{
		while ( true ) 
		{
			yield return new WaitForSeconds(10.0f);
			ServiceLocator< AssetCache >.Instance.unloadFlush();
		}
	}

	/**
	 *  10分ほど間隔で .NET の m_gc->Collect() を呼び出す
	 */
	private IEnumerator gcCollect() 
	{
		while ( true ) {
			// Collects generation 0 only.
			System.GC.Collect( 0 );
			yield return new WaitForSeconds(600.0f);
		}
	}
	  
	private IEnumerator gcUnloadUnusedAssets() 
	{
		resourceUnloadOperation_ = null;
		bDisableUnloadUnusedAssets_ = false;
		disableElapsedTime_g = Time.realtimeSinceStartup;
		
		while ( true ) 
		{
			bUnloadUnusedAssets_ = false;

			while ( null == resourceUnloadOperation_ )
			{
				yield return null;
			}
			
			while ( !resourceUnloadOperation_.isDone )
			{
				yield return null;
			}
			
			resourceUnloadOperation_ = null;

			yield return new WaitForSeconds(10.0f);
		}
	}

	/**
	 *  10秒ほどごとに Resources.UnloadUnusedAssets() を呼び出す
	 */
	public AsyncOperation unloadUnusedAssets( bool bForce = false )
	{
		AsyncOperation ret = null;
		// Before the time set by disableTimerUnloadUnusedAssets, an unforced request does nothing
		// and returns the current operation, which may be null.
		if ( bForce || ( !bUnloadUnusedAssets_ && !bDisableUnloadUnusedAssets_ && !(disableElapsedTime_g > Time.realtimeSinceStartup) ) ) 
		{

			if ( null == resourceUnloadOperation_ || resourceUnloadOperation_.isDone )
			{
				resourceUnloadOperation_= Resources.UnloadUnusedAssets();
			}
			bUnloadUnusedAssets_ = true;
		}
		ret = resourceUnloadOperation_;
		return ret;
	}

	public void disableTimerUnloadUnusedAssets( float afterSecound )
	{
		float calcSec = Time.realtimeSinceStartup + afterSecound;
		// The block can only be extended, e.g. a 5-second request made while 30 seconds remain is
		// ignored.
		if( disableElapsedTime_g < calcSec ){
			disableElapsedTime_g = calcSec;
		}
	}

	public bool disableUnloadUnusedAssets( bool bDisable )
	{
		bool bRet = bDisableUnloadUnusedAssets_;
		bDisableUnloadUnusedAssets_ = bDisable;
		return bRet;
	}


	private bool bUnloadUnusedAssets_;
	private bool bDisableUnloadUnusedAssets_;
	private AsyncOperation resourceUnloadOperation_;
	float disableElapsedTime_g;
}
