/*
 * Queues load requests by asset type and starts them on the next Update. Each load overload hands
 * its arguments to one Impl<T>, which wraps the work in a closure stored under a CRC32 id; the id
 * is added to queueIdList_ and returned to the caller. Update offers each queued id to every Impl,
 * and the Impl holding it runs the closure. That closure creates an AsyncLoadAsset<T> and tracks
 * it in loadList_ until its callback fires, then clears it. cancel removes a pending closure or
 * cancels a running load. operators_ is filled in Awake, so Update depends on Awake having run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Object = UnityEngine.Object;

public class AsyncAssetLoader : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Wraps the Object[] from loading a whole bundle so it fits the single-Object callback; the
	/// indexer returns null for a null array or an index past the end.
	/// </summary>
	public class ObjectArray : Object
	{
		public Object[] array_;
		public ObjectArray(Object[] ary)
		{
			array_ = ary;
		}

		public Object this[int index]
		{
			get
			{
				if (null == array_) return null;
				if (index < array_.Length)
				{
					return array_[index];
				}

				return null;
			}
		}
	}

	/// <summary>
	/// Non-generic, so Update can hold all six typed loaders in one array.
	/// </summary>
	interface ImplBase
	{
		bool request(uint key);
		bool cancel(uint key);
	}

	public class Impl<T> : ImplBase where T : Object
	{
		public delegate void LoadQueue();
		public delegate void Callback( T asset );

		/// <summary>
		/// Closures not yet started, by id; loadList_ holds loads already started until their
		/// callback runs.
		/// </summary>
		Dictionary<uint, LoadQueue> queueList_ = new Dictionary<uint, LoadQueue>();


		Dictionary<uint, AsyncLoadAsset<T>> loadList_ = new Dictionary<uint, AsyncLoadAsset<T>>();

		public uint load(
			string fileName, string assetName, string groupName, 
			bool isAsync, 
			Callback callback)
		{
			// Including counter_g gives repeated requests for the same file, asset, group and type
			// different ids; the counter is static and shared by every Impl type.
			var hashSource = counter_g.ToString() + fileName + assetName + groupName + typeof(T).Name;
			counter_g ++;
			var hash = CRC32.Compute(hashSource);

			// Creating the AsyncLoadAsset is deferred until request runs this closure from Update.
			LoadQueue queue = new LoadQueue( ()=>{
				
				var asset = new AsyncLoadAsset<T>();
				loadList_.Add( hash, asset );
				// Once the result is delivered, the loader is cleared and forgotten, so loadList_
				// only holds loads still in progress.
				asset.load( fileName, assetName, groupName, isAsync, (result)=>{
					callback( (T)result );
					asset.clear();
					this.loadList_.Remove( hash );
				});
				
			});

			queueList_.Add( hash, queue );

			return hash;
		}

		public void clear()
		{
			queueList_.Clear();
			loadList_.Clear();
		}


		/// <summary>
		/// Returns true if either a pending closure or a running load was removed.
		/// </summary>
		public bool cancel(uint key)
		{
			bool result = queueList_.Remove(key);

			AsyncLoadAsset<T> impl;
			if (loadList_.TryGetValue(key, out impl))
			{
				impl.cancel();
				result |= loadList_.Remove(key);
			}
			return result;
		}

		/// <summary>
		/// Runs and removes the closure; returns false when this Impl does not hold the id, so the
		/// caller can try the next one.
		/// </summary>
		public bool request(uint key)
		{
			LoadQueue queue;
			if (!queueList_.TryGetValue(key, out queue)) return false;
						
			queue();
			queueList_.Remove(key);
			return true;
		}
	}


	ImplBase[] operators_;
	List<uint> queueIdList_ = new List<uint>();

	static uint counter_g = 0;

	Impl<Texture2D> textureLoader_ = new Impl<Texture2D>();
	Impl<GameObject> gameObjectLoader_ = new Impl<GameObject>();
	Impl<AudioClip> soundLoader_ = new Impl<AudioClip>();
	Impl<TextAsset> textLoader_ = new Impl<TextAsset>();
	Impl<Object> objctLoader_ = new Impl<Object>();
	Impl<ObjectArray> objctsLoader_ = new Impl<ObjectArray>();

	/// <summary>
	/// Order does not matter to Update, which offers each id to all of them.
	/// </summary>
	void Awake()
	{
		operators_ = new ImplBase[]{
			textureLoader_,
			gameObjectLoader_,
			soundLoader_,
			textLoader_,
			objctLoader_,
			objctsLoader_
		};
	}

	/// <summary>
	/// The load overloads pass isAsync false, so the holder loads synchronously; the loadAsync
	/// overloads pass true.
	/// </summary>
	public uint load(string fileName, string assetName, string groupName, Impl<Texture2D>.Callback callback)
	{
		uint hash = textureLoader_.load(fileName, assetName, groupName, false, callback);
		queueIdList_.Add(hash);
		return hash;
	}

	public uint load(string fileName, string assetName, string groupName, Impl<GameObject>.Callback callback)
	{
		uint hash = gameObjectLoader_.load(fileName, assetName, groupName, false, callback);
		queueIdList_.Add(hash);
		return hash;
	}

	public uint load(string fileName, string assetName, string groupName, Impl<AudioClip>.Callback callback)
	{
		uint hash = soundLoader_.load(fileName, assetName, groupName, false, callback);
		queueIdList_.Add(hash);
		return hash;
	}

	public uint load(string fileName, string assetName, string groupName, Impl<TextAsset>.Callback callback)
	{
		uint hash = textLoader_.load(fileName, assetName, groupName, false, callback);
		queueIdList_.Add(hash);
		return hash;
	}

	public uint loadObject(string fileName, string assetName, string groupName, Impl<Object>.Callback callback)
	{
		uint hash = objctLoader_.load(fileName, assetName, groupName, false, callback);
		queueIdList_.Add(hash);
		return hash;
	}

	/// <summary>
	/// Whole-bundle load with an empty asset name; there is no async variant.
	/// </summary>
	public uint load(string fileName, string groupName, Impl<ObjectArray>.Callback callback)
	{
		uint hash = objctsLoader_.load(fileName, string.Empty, groupName, false, callback);
		queueIdList_.Add(hash);
		return hash;
	}

	public uint loadAsync(string fileName, string assetName, string groupName, Impl<Texture2D>.Callback callback)
	{
		uint hash = textureLoader_.load(fileName, assetName, groupName, true, callback);
		queueIdList_.Add(hash);
		return hash;
	}

	public uint loadAsync(string fileName, string assetName, string groupName, Impl<GameObject>.Callback callback)
	{
		uint hash = gameObjectLoader_.load(fileName, assetName, groupName, true, callback);
		queueIdList_.Add(hash);
		return hash;
	}

	public uint loadAsync(string fileName, string assetName, string groupName, Impl<AudioClip>.Callback callback)
	{
		uint hash = soundLoader_.load(fileName, assetName, groupName, true, callback);
		queueIdList_.Add(hash);
		return hash;
	}

	public uint loadAsync(string fileName, string assetName, string groupName, Impl<TextAsset>.Callback callback)
	{
		uint hash = textLoader_.load(fileName, assetName, groupName, true, callback);
		queueIdList_.Add(hash);
		return hash;
	}

	public uint loadObjectAsync(string fileName, string assetName, string groupName, Impl<Object>.Callback callback)
	{
		uint hash = objctLoader_.load(fileName, assetName, groupName, true, callback);
		queueIdList_.Add(hash);
		return hash;
	}

	/// <summary>
	/// Chooses the Impl by comparing T with each listed type; a T matching none of them does
	/// nothing.
	/// </summary>
	public void cancel<T>(uint hash)
	{
		if (typeof(Texture2D) == typeof(T))
		{
			textureLoader_.cancel(hash);
		}
		else if (typeof(GameObject) == typeof(T))
		{
			gameObjectLoader_.cancel(hash);
		}
		else if (typeof(AudioClip) == typeof(T))
		{
			soundLoader_.cancel(hash);
		}
		else if (typeof(TextAsset) == typeof(T))
		{
			textLoader_.cancel(hash);
		}
		else if (typeof(ObjectArray) == typeof(T))
		{
			objctsLoader_.cancel(hash);
		}
	}

	/// <summary>
	/// Each id queued since the last frame is offered to every Impl, then the list is cleared, so
	/// requests start in the order they were made.
	/// </summary>
	void Update()
	{
		if( queueIdList_.Count == 0 ){
			return;
		}

		for (int i = 0; i < queueIdList_.Count; ++i)
		{
			var key = queueIdList_[i];
			foreach (var impl in operators_)
			{
				if (!impl.request(key)) continue;
			}
		}
		queueIdList_.Clear();
	}
	
	/// <summary>
	/// Drops pending closures and forgets running loads without calling cancel on them.
	/// </summary>
	public void clear()
	{
		this.textureLoader_.clear();
		this.gameObjectLoader_.clear();
		this.soundLoader_.clear();
		this.textLoader_.clear();
		this.objctLoader_.clear();
		this.objctsLoader_.clear();
		this.queueIdList_.Clear();
	}

	/// <summary>
	/// True only while ids wait for the next Update; loads already started are not counted.
	/// </summary>
	public bool IsLoading
	{
		get
		{
			return 0 < queueIdList_.Count;
		}
	}
}
