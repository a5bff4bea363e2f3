/*
 * Keeps reference-counted AssetBundles keyed by "group:file" and unloads them once their counts
 * fall to zero or below. load either bumps an existing entry through addRef or adds a new Cache
 * whose count starts at 1. unload decrements a count, while unloadGroup and unloadAll zero counts
 * and raise a flag. Update consumes that flag on the next frame by calling the parameterless
 * unloadFlushForce, which unloads and removes every entry at or below zero. findCache tries the
 * exact key first, then scans for any group whose file part matches, and reports that fallback
 * through isAllSearch. Quitting the application zeroes all counts and flushes at once.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class AssetCache : MonoBehaviour
{
	/// <summary>
	/// One loaded bundle plus its reference count; the constructor sets the count to 1, so whoever
	/// creates it already holds the first reference.
	/// </summary>
	public class Cache
	{
		public uint uniqueId_;
		/// <summary>
		/// Shared by all Cache instances; each constructor takes the current value and then
		/// increments it, so ids follow creation order 0, 1, 2 and so on.
		/// </summary>
		static uint uniqueIdCounter_g = (uint)0;
		public AssetBundle asset_;
		bool unloadAllLoadedObjects_;
		int refCount_;

		/// <summary>
		/// Set by unloadGroup so that a later flush also unloads loaded objects, even when the
		/// flush caller passes false.
		/// </summary>
		public bool unloadAllLoadedObject { set { unloadAllLoadedObjects_ = value; } }
		public int RefCount{ get{ return refCount_; } }

		public Cache (AssetBundle value){
			asset_ = value;
			refCount_ = 1;
			uniqueId_ = uniqueIdCounter_g++;
		}

		public void addRef(){
			refCount_++;
		}

		public void release(){
			refCount_--;
		}

		public void releaseAll(){
			refCount_ = 0;
		}

		/// <summary>
		/// The effective flag is the argument OR the stored flag: an argument of false with a
		/// stored true still unloads objects. The stored flag is reset only when a bundle was
		/// actually unloaded, and asset_ is nulled either way.
		/// </summary>
		public void clear( bool bUnloadAllLoadedObjects = false){
			bool unloadAllLoadedObjects = bUnloadAllLoadedObjects;
			if( unloadAllLoadedObjects_ ){
				unloadAllLoadedObjects = unloadAllLoadedObjects_;
			}
			if( null != asset_ ){
				asset_.Unload( unloadAllLoadedObjects );
				unloadAllLoadedObjects_ = false;
			}

			asset_ = null;
		}
	}
	bool isUnloadFlush_;

	Dictionary< string, Cache > cache_ = new Dictionary<string, Cache>();
	
	/// <summary>
	/// For example ("ui", "icon") gives "ui:icon"; an empty asset name gives "ui:", which
	/// unloadGroup uses as a prefix.
	/// </summary>
	string getKeyName( string groupName, string assetName ){
		return groupName + ":" + assetName;
	}

	/// <summary>
	/// Returns false when nothing is found, so load knows to create an entry. A hit from the
	/// fallback scan does not bump the count, but it is still stored under this key, so one Cache
	/// object can then be reachable from two keys.
	/// </summary>
	public bool addRef(string groupName, string assetName){
		bool isAllSearch = false;
		Cache result = findCache( groupName, assetName, ref isAllSearch );
		if ( null == result ){
			return false;
		}

		if ( !isAllSearch ){
			result.addRef();
		}

		string key = getKeyName( groupName, assetName );

		//Overwrite at all time in search
		if ( cache_.ContainsKey( key ) ){
			cache_[key] = result;
		}else{
			cache_.Add( key, result );
		}

		return true;
	}

	/// <summary>
	/// A null bundle is ignored. The path is stripped to its file name, so "a/b/c.unity3d" and
	/// "c.unity3d" share a key. If addRef finds an entry, the bundle passed in here is not stored.
	/// </summary>
	public void load(string groupName, string assetName, AssetBundle value) {
		if ( null == value) return;

		string fileName = Path.GetFileName( assetName );

		if( addRef( groupName, fileName ) ){
			return;
		}

		string key = getKeyName( groupName, fileName );

		// Add cannot collide, because addRef returned false, which means the exact key is absent.
		cache_.Add( key, new Cache( value ) );
	}

	/// <summary>
	/// Only decrements the count; the bundle stays loaded until a flush sees its count at or below
	/// zero. An empty name is ignored and a missing key is only logged.
	/// </summary>
	public void unload(string groupName, string assetName){
		if ( string.Empty == assetName){
			return;
		}

		string fileName = Path.GetFileName( assetName );

		string key = getKeyName( groupName, fileName );

		Cache foundCache = null;
		if (!cache_.TryGetValue(key, out foundCache))
		{
			Debug.Log("Cache not found: "+key);
			return;
		}

		foundCache.release();
	}

	/// <summary>
	/// Matches on the "group:" prefix, so the colon keeps "ui" from matching "uiExtra:…". The flag
	/// is raised only if at least one entry matched, and the real unload waits for Update.
	/// </summary>
	public void unloadGroup(string groupName, bool bUnloadAllLoadedObjects = false){
		var key = getKeyName( groupName, string.Empty );

		foreach ( var entry in cache_){
			if ( !entry.Key.ToString().StartsWith( key ) ) continue;

			Cache cache = entry.Value;
			cache.releaseAll();
			cache.unloadAllLoadedObject = bUnloadAllLoadedObjects;
			isUnloadFlush_ = true;
		}
	}

	// for all
	public void unloadAll(){
		
		// Zeroes every count; the unload itself happens on the next Update.
		foreach ( var entry in cache_){
			Cache cache = entry.Value;
			cache.releaseAll();
		}
		isUnloadFlush_ = true;
	}
	

	/// <summary>
	/// Flushes directly instead of waiting for Update.
	/// </summary>
	void OnApplicationQuit(){
		unloadAll();
		unloadFlushForce();
	}

	void Update()
	{
		// Runs at most one flush per frame, after unloadGroup, unloadAll or unloadFlush has raised
		// the flag.
		if ( isUnloadFlush_ ){
			unloadFlushForce();
			isUnloadFlush_ = false;
		}
	}

	// Unload Flush for All
	public void unloadFlush()
	{
		isUnloadFlush_ = true;
	}

	/// <summary>
	/// By default this decrements first, so an entry with count 1 is unloaded and removed by a
	/// single call. With bReleaseCount false, it removes the entry only if its count is already
	/// zero or below.
	/// </summary>
	public void unloadFlushForce(string groupName, string assetName, bool bUnloadAllLoadedObjects = false, bool bReleaseCount = true){
		if ( string.Empty == assetName){
			return;
		}

		string fileName = Path.GetFileName( assetName );

		string key = getKeyName( groupName, fileName );

		Cache searchCache = null;
		if ( ! cache_.TryGetValue(key, out searchCache ))
		{
			Debug.Log("Cache not found: "+key);
			return;
		}
		if( bReleaseCount ){
			searchCache.release();
		}

		if ( 0 >= searchCache.RefCount ){
			searchCache.clear( bUnloadAllLoadedObjects );
			cache_.Remove( key );
		}
	}

	/// <summary>
	/// Keys are collected first and removed after the loop, because removing from a Dictionary
	/// while enumerating it throws.
	/// </summary>
	public void unloadFlushForce( bool bUnloadAllLoadedObjects = false){
		List<string> deleteNames = new List<string>();

		foreach ( var entry in cache_){
			Cache cache = entry.Value;
			if ( 0 >= cache.RefCount){
				cache.clear( bUnloadAllLoadedObjects );
				deleteNames.Add( entry.Key );
			}
		}

		foreach ( var deleteName in deleteNames){
			cache_.Remove( deleteName );
		}
	}

	public void dump(){
		Debug.Log("Cache Dump: size = " + cache_.Count );
		foreach ( var entry in cache_){
			Cache cache = entry.Value;
			Debug.Log("name: " + entry.Key + " refCount = " + cache.RefCount );
		}
	}

	/// <summary>
	/// Reads without changing any reference count; returns null when neither search finds the
	/// bundle.
	/// </summary>
	public AssetBundle getCache( string groupName, string assetName ){
		bool isAllSearch = false;
		var cache = findCache( groupName, assetName, ref isAllSearch );
		if( null != cache ) return cache.asset_;

		return null;
	}

	/// <summary>
	/// isAllSearch is only ever set to true, never reset, so callers must pass it in as false. For
	/// example, with "ui:icon" cached, asking for ("other", "icon") falls back to the scan and
	/// returns that entry with isAllSearch true.
	/// </summary>
	public Cache findCache( string groupName, string assetName, ref bool isAllSearch ){
		string fileName = Path.GetFileName( assetName );
		string key = getKeyName( groupName, fileName );

		Cache result = null;
		if ( cache_.TryGetValue( key, out result) ){
			return result;
		}

		//Second search assetName
		isAllSearch = true;
		foreach ( var entry in cache_){
			var name = entry.Key;
			var split = name.Split( ':' );
			// Keys without a colon are skipped; the fallback compares the text after the colon
			// with the raw assetName, not the stripped file name.
			if ( 2 > split.Length ) continue;
			if ( split [1] == assetName ){
				return entry.Value;
			}
		}
		
		return null;
	}
}
