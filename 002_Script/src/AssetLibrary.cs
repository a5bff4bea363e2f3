/*
 * Maps string keys to weakly held objects of type T, so an entry never keeps its object alive.
 * Keys are the CRC32 of the lowercased string, so lookups ignore case. Every find or add first
 * calls cleanup, which sweeps dead references on every 1024th call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AssetLibrary<T>
{
	Dictionary<uint, WeakReference> library_;
	uint counter_;
	/// <summary>
	/// Sweep interval measured in find/add calls.
	/// </summary>
	const uint gcTiming_ = 1024;
	public AssetLibrary()
	{
		library_ = new Dictionary<uint, WeakReference>();
		this.clear();
	}

	/// <summary>
	/// Returns default(T) when the key is missing or its object has been collected; a dead entry is
	/// removed on the spot.
	/// </summary>
	public T find(string key)
	{
		this.cleanup();

		var hash = createKey(key);
		WeakReference val;
		if (!library_.TryGetValue(hash, out val)) return default(T);
		if (!val.IsAlive)
		{
			library_.Remove(hash);
			return default(T);
		}

		return (T)val.Target;
	}

	/// <summary>
	/// If a live entry already exists, it returns that object and ignores the argument, so callers
	/// should use the return value. A dead entry is replaced.
	/// </summary>
	public T add(string key, T asset)
	{
		this.cleanup();
		var hash = createKey(key);
		WeakReference val;
		if (!library_.TryGetValue(hash, out val))
		{
			library_.Add(hash, new WeakReference(asset));
			return asset;
		}
		else if (val.IsAlive)
		{
			return (T)val.Target;
		}
		
		library_[hash] = new WeakReference(asset);
		return asset;

	}

	public void clear()
	{
		counter_ = 0;
		library_.Clear();
	}

	/// <summary>
	/// counter_ counts calls, and a sweep runs when it is a multiple of 1024, e.g. the 1024th and
	/// 2048th calls. Dead keys are collected first and then removed.
	/// </summary>
	void cleanup()
	{
		++counter_;
		if (counter_ % gcTiming_ != 0) return;

		List<uint> deleteTargets = new List<uint>();

		foreach (KeyValuePair<uint, WeakReference> value in library_)
		{
			var val = value.Value;
			if (val.IsAlive) continue;

			deleteTargets.Add(value.Key);
		}

		foreach (var key in deleteTargets)
		{
			library_.Remove(key);
		}
	}
	

	uint createKey(string key)
	{
		return CRC32.Compute(key.ToLower());
	}
	
}
