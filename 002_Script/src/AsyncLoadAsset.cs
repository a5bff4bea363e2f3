/*
 * Loads one asset of type T from a bundle, trying three sources in turn. extractCache serves it
 * when AssetCache has the bundle and AssetLibrary<T> still holds the asset. Otherwise the Loader
 * service fetches the bundle, and extractAssetLoad attaches to an in-flight AsyncLoadAssetHolder
 * for the same file and asset. Failing that, a queued callback creates a holder GameObject,
 * registers it and starts its coroutine. The caller's callback is combined after setAssetCallback,
 * so asset_ and isLoaded_ are set before the caller runs.
 */
using UnityEngine;

public class AsyncLoadAsset<T>
	where T : UnityEngine.Object
{
	T asset_;
	string fileName_ = string.Empty;
	string assetName_ = string.Empty;
	string groupName_ = string.Empty;
	bool isAsync_;
	bool isLoaded_;

	/// <summary>
	/// -1 means no request; loadHandle_ is returned by Loader and reset once a holder is created or
	/// the request is cancelled.
	/// </summary>
	int loadHandle_ = -1;
	int assetLoadHandle_ = -1;

	/// <summary>
	/// Held weakly and checked with IsAlive before cancel uses it.
	/// </summary>
	System.WeakReference holder_;

	/// <summary>
	/// One library per T, shared through Singleton.
	/// </summary>
	static AssetLibrary<T> AssetLibrary{ get { return Singleton<AssetLibrary<T>>.Instance; } }
	static AssetLibrary<AsyncLoadAssetHolder> HolderLibrary{ get { return Singleton<AssetLibrary<AsyncLoadAssetHolder>>.Instance; } }

	public T Asset { get { return asset_; } }
	public string FileName{ get{ return fileName_; } }
	public string AssetName { get { return assetName_; } }
	public string GroupName { get { return groupName_; } }

	public void load(string fileName, string assetName, string groupName, bool isAsync, AsyncLoadAssetHolder.Callback in_callback)
	{
		// Cancels any earlier request and unloads an earlier bundle if it was loaded, so an
		// instance can be reused.
		this.clear();

		var callback = new AsyncLoadAssetHolder.Callback(this.setAssetCallback);
		callback = (AsyncLoadAssetHolder.Callback)System.Delegate.Combine(callback, in_callback);

		this.fileName_ = fileName;
		this.assetName_ = assetName;
		this.groupName_ = groupName;
		this.isLoaded_ = false;
		this.isAsync_ = isAsync;

		// On a cache hit the callback runs synchronously, before load returns.
		if (this.extractCache(this.fileName_, this.assetName_, this.groupName_, callback)) return;
		
		var loader = ServiceLocator<Loader>.Instance;
		this.loadHandle_ = loader.load(this.groupName_, this.fileName_, (name, result)=>{

			// A null bundle returns without invoking the callback, so the caller's callback never
			// fires.
			if (null == result) return;

			if (this.extractAssetLoad(fileName, assetName, groupName, callback)) return;

			var queue = ServiceLocator<CallbackQueue>.Instance;
			queue.add(()=>{

				// This runs later; if cancel reset loadHandle_ to -1 in the meantime, no holder is
				// created.
				if (-1 >= this.loadHandle_) return;

				var holderObject = new GameObject();
				AsyncLoadAssetHolder holder = holderObject.AddComponent<AsyncLoadAssetHolder>();
				// Registered before the coroutine starts, so other loads of the same file and
				// asset can find it through extractAssetLoad.
				HolderLibrary.add( createKey( this.fileName_, this.assetName_ ), holder );
				holder.Param = new AsyncLoadAssetHolder.Parameter(this.assetName_, result, typeof(T), isAsync);
				this.assetLoadHandle_ = holder.Param.addCallback((asset)=>{
					// asset_ is set by setAssetCallback only in callback below, after this check,
					// so the check reads the delivered asset instead.
					if ( null != asset ) {
						AssetLibrary.add( createKey( fileName, assetName ), asset as T );
					}
					callback( asset );
				});
				holder.call();
				this.holder_ = new System.WeakReference(holder);
				// Cleared after the holder starts, so a later cancel goes through the holder
				// instead of Loader.
				this.loadHandle_ = -1;
		});

		});
	}

	/// <summary>
	/// Cancels a pending bundle request, removes this object's callback from a live holder, and
	/// clears assetName_; asset_ and isLoaded_ are kept.
	/// </summary>
	public void cancel()
	{
		if( -1 < loadHandle_ ){
			ServiceLocator<Loader>.Instance.cancelRequest( groupName_, fileName_, loadHandle_ );
			loadHandle_ = -1;
		}

		if ( null != holder_ && holder_.IsAlive ){
			((AsyncLoadAssetHolder)holder_.Target).cancal( assetLoadHandle_ );
			holder_ = null;
		}
		assetLoadHandle_ = -1;

		assetName_ = string.Empty;
	}
	
	/// <summary>
	/// Passes fileName as the asset name to findCache. As in AssetCache.addRef, the count is bumped
	/// only on an exact key match. Returns false if the bundle is not cached or the asset has been
	/// collected.
	/// </summary>
	bool extractCache(string fileName, string assetName, string groupName, AsyncLoadAssetHolder.Callback callback)
	{
		AssetCache cache = ServiceLocator<AssetCache>.Instance;
		bool isAllSearch = false;
		AssetCache.Cache aCache = cache.findCache(groupName, fileName, ref isAllSearch);
		if ( null == aCache) return false;

		var result = AssetLibrary.find(createKey(fileName, assetName));
		if (null == result) return false;

		this.asset_ = result;
		Debug.Log("fname = " + fileName + " ref = " + aCache.RefCount);

		if( !isAllSearch )
		{
			aCache.addRef();
		}

		callback(asset_);

		return true;
	}

	/// <summary>
	/// Holders whose IsValid is false have finished loading and are skipped, so this load goes on
	/// to create its own holder.
	/// </summary>
	bool extractAssetLoad(string fileName, string assetName, string groupName, AsyncLoadAssetHolder.Callback callback)
	{
		var assetHolers = HolderLibrary;
		var assetHoler = assetHolers.find(createKey(fileName, assetName));
		if (null == assetHoler) return false;
		if (!assetHoler.IsValid) return false;

		var param = assetHoler.Param;
		this.assetLoadHandle_ = param.addCallback(callback);
		this.holder_ = new System.WeakReference(assetHoler);
		return true;
		
	}

	


	/// <summary>
	/// The key is fileName followed directly by assetName, with no separator.
	/// </summary>
	string createKey(string fileName, string assetName)
	{
		return fileName + assetName;
	}
	
	/// <summary>
	/// Calls Loader.unload only when setAssetCallback has marked the asset loaded.
	/// </summary>
	public void clear()
	{
		this.cancel();

		if (this.isLoaded_)
		{
			ServiceLocator<Loader>.Instance.unload(this.groupName_, this.fileName_);
		}
		this.isLoaded_ = false;
		asset_ = null;
		fileName_ = assetName_ = groupName_ = string.Empty;
	}


	/// <summary>
	/// Runs first in the combined delegate; the holder reference is dropped because the holder has
	/// finished.
	/// </summary>
	void setAssetCallback(Object asset)
	{
		asset_ = (T)asset;
		holder_ = null;
		isLoaded_ = true;
	}
}
