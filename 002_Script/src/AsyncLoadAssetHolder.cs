/*
 * A MonoBehaviour on a temporary GameObject that loads one asset from an AssetBundle in a
 * coroutine and hands it to every registered callback. Parameter carries the bundle, name, type,
 * async flag and a pool of callbacks keyed by int handles; cancal removes one of them. loadAsset
 * uses LoadAll for ObjectArray, LoadAsync polled each frame when async, and Load otherwise. It
 * then marks itself invalid, invokes the callbacks and destroys its GameObject. loadCounter_g
 * counts live holders: Awake increments it, OnDestroy decrements it once, and IsLoading reads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AsyncLoadAssetHolder : MonoBehaviour
{
	
	public static int loadCounter_g = 0;
	public static void ResetProfile()
	{
	}

	
	public delegate void Callback( UnityEngine.Object asset );
	public class Parameter
	{
		Dictionary<int, Callback> callbackPool_ = new Dictionary<int, Callback>();
		public Parameter(string name, AssetBundle bundle, Type type, bool isAsync)
		{
			this.Name = name;
			this.AssetBundle = bundle;
			this.AssetType = type;
			this.IsAsyncLoad = isAsync;
		}

		public AssetBundle AssetBundle { get; set; }
		public string Name { get; set; }
		public Type AssetType { get; set; }
		public bool IsAsyncLoad { get; set; }

		static int uniqueIdCount_g = 0;
		/// <summary>
		/// Handles are shared by all Parameters and start at 1; on reaching int.MaxValue the
		/// counter restarts at 1, so 0 and int.MaxValue are never handed out.
		/// </summary>
		public int addCallback(Callback callback)
		{
			uniqueIdCount_g ++;
			if ( uniqueIdCount_g == int.MaxValue ){
				uniqueIdCount_g = 1;
			}
			callbackPool_.Add(uniqueIdCount_g, callback);
			return uniqueIdCount_g;
		}

		public void removeCallback(int handle)
		{
			if ( !callbackPool_.ContainsKey( handle ) ) return;
			callbackPool_.Remove(handle);
		}

		/// <summary>
		/// Each callback runs in its own try, so one that throws does not stop the rest.
		/// </summary>
		public void Callback(UnityEngine.Object asset)
		{
			foreach (var item in this.callbackPool_)
			{
				try
				{
					item.Value(asset);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		public int RequestCount
		{
			get
			{
				return this.callbackPool_.Count;
			}
		}
	}

	bool releaseCount_ = false;

	#region UnityMethods
	void Awake()
	{
		releaseCount_ = false;
		loadCounter_g++;
		IsValid = true;
	}

	private Parameter parameter_;
	public Parameter Param
	{
		get
		{
			return parameter_;
		}
		set
		{
			parameter_ = value;
		}
	}

	/// <summary>
	/// If you call to "StopCoroutine", "Callback" does not work just because it is called in loadAsset, the handle declares it and is considered the cancellation mechanism executes it.
	/// </summary>
	/// <param name="handle">Handle.</param>
	public void cancal( int handle ){
		parameter_.removeCallback( handle );
	}

	public bool IsValid
	{
		get;
		private set;
	}

	public void call()
	{
		StartCoroutine("loadAsset");
	}

	IEnumerator loadAsset()
	{
		UnityEngine.Object asset = null;

		if (typeof(AsyncAssetLoader.ObjectArray) == parameter_.AssetType)
		{
			UnityEngine.Object[] ary = parameter_.AssetBundle.LoadAll();
			asset = new AsyncAssetLoader.ObjectArray(ary);
		}
		else if (parameter_.IsAsyncLoad)
		{
			AssetBundleRequest request = parameter_.AssetBundle.LoadAsync(parameter_.Name, parameter_.AssetType);
			while (!request.isDone)
			{
				// Stops waiting once every callback has been removed, so a fully cancelled load
				// finishes early and destroys its holder.
				if( 0 == parameter_.RequestCount ){
					break;
				}
				yield return new WaitForEndOfFrame();
			}

			asset = request.asset;
		}
		else
		{
			asset = parameter_.AssetBundle.Load(parameter_.Name, parameter_.AssetType);
		}

		// Cleared before the callbacks run, so extractAssetLoad stops attaching new callbacks from
		// this point on.
		this.IsValid = false;

		try{
			// Exceptions reaching here are logged so the holder is always destroyed.
			parameter_.Callback(asset);
		}catch(Exception e){
			Debug.LogException(e);
		}

		// Destroying the GameObject triggers OnDestroy, which decrements the live-holder count.
		Destroy(this.gameObject);

		yield break;
	}
	
	
	/// <summary>
	/// Ends the action in this. StopAllCoroutines method destroying execution.
	/// </summary>
	void OnDestroy()
	{
		this.releaseRefCount();
		this.StopAllCoroutines();
	}

	/// <summary>
	/// releaseCount_ ensures the count drops only once per holder.
	/// </summary>
	void releaseRefCount()
	{
		if (!releaseCount_)
		{
			--loadCounter_g;
			releaseCount_ = true;
		}
	}

	public void clear()
	{
		this.StopAllCoroutines();
		DestroyObject(this.gameObject);
	}

	#endregion

	/// <summary>
	/// True while any holder is between Awake and OnDestroy.
	/// </summary>
	public static bool IsLoading{ get { return 0 == loadCounter_g ? false : true; } }
}
