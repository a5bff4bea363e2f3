/*
 * Pauses and resumes the scene by switching behaviours off and on, and stops it by deactivating
 * root objects. pause sets time scale to 0, disables every found MonoBehaviour except a root-level
 * RenderingSnapshotWorker, re-enables ServiceLocatorRoot instances and remembers the rest. play
 * frees unused assets, collects garbage, re-enables remembered behaviours that still exist and
 * restores time scale 1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ServiceLocatorRoot : MonoBehaviour {
	private HashSet<MonoBehaviour> pauseObjectsList_;

	public void pause()
	{
		pauseObjectsList_ = new HashSet<MonoBehaviour>();
		
		Time.timeScale = 0;
		
		MonoBehaviour[] behaviours =
			(FindObjectsOfType(typeof(MonoBehaviour))) as MonoBehaviour[];
		
		foreach(var behaviour in behaviours)
		{
			if("RenderingSnapshotWorker" == behaviour.name &&
				null == behaviour.transform.parent)
			{
				continue;
			}
			
			behaviour.enabled = false;
			pauseObjectsList_.Add(behaviour);
		}
		
		var list = (FindObjectsOfType(typeof(ServiceLocatorRoot))) as ServiceLocatorRoot[];
		foreach(var root in list)
		{
			root.enabled = true;
			
			if(pauseObjectsList_.Contains(root))
				pauseObjectsList_.Remove(root);
		}
	}
	
	public void play()
	{
		if(null == pauseObjectsList_)
			return;
		
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		
		foreach(var behaviour in pauseObjectsList_)
		{
			if(null != behaviour)
				behaviour.enabled = true;
		}
		
		pauseObjectsList_.Clear();
		pauseObjectsList_ = null;
		
		Time.timeScale = 1f;
	}
	
	public void stop()
	{
		var gameObjects = FindObjectsOfType(typeof(GameObject));
		foreach(GameObject go in gameObjects)
		{
			if(null != go.transform.parent)
				continue;
			
			if(null != go.GetComponent<ServiceLocatorRoot>() ||
				null != go.GetComponent<EZAnimator>() ||
				null != go.GetComponent<SpriteAnimationPump>())
				continue;
			
			go.SetActiveRecursively(false);
			// The root stays active while all its descendants are switched off.
			go.active = true;
		}
	}
}
