/*
 * Shares one Material per key, where the key is a CRC32 of the material name without "
 * (Instance)", its shader name and its main texture name. find returns the live material already
 * stored under that key, or otherwise stores and returns the material passed in. Entries are weak
 * references, so the library does not keep materials alive. Every 1024th find first sweeps out
 * dead entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/**
 * マテリアルの管理クラス
 */
public class MaterialLibrary
{
	/**
	 * オブジェクト名をキーとして登録されたマテリアルを検索する
	 */
	public Material find( Material mtl )
	{
		cleanup();

		uint key = createKey( mtl );

		WeakReference wr;
		if( !materials_.TryGetValue( key, out wr ) )
		{
			materials_.Add( key, new WeakReference( mtl, false ) );
			return mtl;
		}else
		{
			if( wr.IsAlive ) 
			{
				return (Material)wr.Target;
			}else
			{
				// A collected entry is replaced, so the caller's material becomes the shared one
				// for this key.
				materials_[ key ] = new WeakReference( mtl, false );
				return mtl;
			}
		}
	}

	/**
	 *　クリア
	 */
	public void clear()
	{
		counter_ = 0;
		materials_.Clear();
	}



	/**
	 *　不要メモリの開放
	 */
	private void cleanup()
	{
		// The sweep runs only when the incremented counter is a multiple of gcTiming_, e.g. on
		// calls 1024, 2048 and so on.
		if( 0 != ( ++counter_ % gcTiming_ ) ) return;

		// Dead keys are gathered first because removing from a dictionary while enumerating it
		// throws.
		List<uint> list     = new List<uint>();
		foreach( KeyValuePair<uint,WeakReference> pairs in materials_ )
		{
			WeakReference wr = pairs.Value;
			if( !wr.IsAlive )
			{
				list.Add( pairs.Key );
			}
		}
		
		foreach( uint key in list )
		{
			materials_.Remove( key );
		}
	}

	public static uint createKey( Material mtl )
	{
		string name = mtl.name.Replace( " (Instance)", string.Empty );
		string tex  = mtl.mainTexture == null ? string.Empty : mtl.mainTexture.name;
		
		//key名を作成
		string key  = name + ":" + mtl.shader.name + ":" + tex;
		return CRC32.Compute( key );
	}



	Dictionary<uint,WeakReference> materials_;
	uint counter_ = 0;
	uint gcTiming_ = 1024;



	public MaterialLibrary()
	{
		materials_ = new Dictionary<uint,WeakReference>();
		clear();
	}
}
