/*
 * Loads battle textures asynchronously and hands them out by key. asyncLoad queues one Requester
 * per distinct, non-empty entry, each started 0.05 s after the previous one. Update ticks the
 * requesters; once its delay runs out, each starts one server load whose callback stores the
 * texture in texMap_. requestTexture answers from texMap_ at once or, while bLoadEnded is false,
 * parks an Observer that Update calls back when the key appears. Cached render textures are
 * released when the component is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleTextureManager : MonoBehaviour
{
	private class TextureCache
	{
		public Texture texture_;
		public bool isRenderTexture_;
		
		public TextureCache(Texture tex, bool isRenderTexture)
		{
			texture_ = tex;
			isRenderTexture_ = isRenderTexture;
		}
	}
	
	private bool bLoadEnded = false;
	private Dictionary<string, TextureCache> texMap_ = new Dictionary<string, TextureCache>();
	private List<Requester> requesters = new List<Requester>();
	/// <summary>
	/// Delay step between queued requests: the first entry starts at 0 s, the second after 0.05 s
	/// and the third after 0.10 s.
	/// </summary>
	private static float loadingLagTime_g = 0.05f; // テクスチャの連続ロード時に間隔をあけて生成する
	/// <summary>
	/// Counts requests still pending; a request leaves the list only after its load callback has
	/// set it finished.
	/// </summary>
	public int requestCount { get { return requesters.Count; } }
	
	private int debugId = 4;
	
	void Awake() {}
	void Start() {}
	
	void OnDestroy()
	{
		// Only entries flagged as render textures are released. Loaded textures take that flag
		// from useSnapshot, and addTexture takes it from the actual texture type.
		foreach (var data in texMap_)
		{
			var texCache = data.Value;
			if (!texCache.isRenderTexture_)
			{
				// 通常テクスチャなので、自分で削除する必要はない、resourceManagerが管理している
				continue;
			}
			
			RenderTexture rt = texCache.texture_ as RenderTexture;
			
			if (null != rt)
			{
				rt.Release();	// とりあえず、ここでリリースしておきたい。というかリソースマネージャーが管理して欲しいよ
			}
		}
		
		texMap_.Clear();
	}
	
	void Update()
	{
		// The index advances only when nothing was removed, so the entry that shifts into the
		// freed slot is not skipped.
		for (int i = 0; i < requesters.Count;)
		{
			bool bFinish = requesters[i].update();
			if (bFinish)
			{
				requesters.Remove(requesters[i]);
			}
			else
			{
				++i;
			}
		}
		
		
		// ロード終了を通知
		for (int i = 0; i < observers.Count;)
		{
			if (texMap_.ContainsKey(observers[i].cardName))
			{
				BattleDebug.Log("Success to attach [" + observers[i].cardName + "] textrue.", debugId);
				observers[i].callback(texMap_[observers[i].cardName].texture_);
				observers.Remove(observers[i]);
			}
			else
			{
				++i;
			}
		}
	}
	
	/// <summary>
	/// One pending texture load. It counts its delay down each frame, starts the load once, and
	/// reports finished after the load callback sets bEnd.
	/// </summary>
	public class Requester
	{
		private float time;
		private BattleTextureInfo info;
		private BattleTextureManager texManager;
		private bool bEnd;
		private bool bRequesting = false;
		
		public Requester(BattleTextureManager texManager, BattleTextureInfo info, float time)
		{
			this.info = info;
			this.time = time;
			this.texManager = texManager;
		}
		
		public bool update()
		{
			// タイマーはテクスチャ読み込みから
			if ((time <= 0.0f) && !bRequesting)	// bRequesting == false
			{
				bRequesting = true;
				
				string cardBundleName = info.assetBandleName;
				string cardName = info.imageName;
				int sizeW = info.texSizeW;
				int sizeH = info.texSizeH;
				
				cardName = info.imageName;	// 元データから名前取得
				BattleDebug.Log("texture key[" + info.cardKeyName + "] is loading [" + cardName + "] in " + cardBundleName, 4);
				
				FilterMode filterMode = info.filterMode;
				
				bool useSnapshot = info.useSnapshot;
				BattleTextureCreator texCreator = new BattleTextureCreator();
				texCreator.createTexFromServer(cardName, cardBundleName, info.groupName, sizeW, sizeH, info.cardTypeName, useSnapshot, info.grade, (Texture tex) =>
				{
					BattleDebug.Log(" --- finish texture loading [" + cardName +  "]", 4);
					
					if (null != tex)
					{
						tex.filterMode = filterMode;
						// The snapshot flag marks this entry as a render texture so that OnDestroy
						// releases it.
						texManager.texMap_.Add(info.cardKeyName, new TextureCache(tex, useSnapshot));
					}
					else
					{
						List<Observer> waiting = texManager.observers.FindAll(o => o.cardName == info.cardKeyName);
						texManager.observers.RemoveAll(o => o.cardName == info.cardKeyName);
						foreach (Observer o in waiting)
						{
							o.callback(null);
						}
					}
					
					// A null texture still ends the request, and observers waiting for that key are
					// called back with null.
					info.isFinishLoading = true;
					bEnd = true;
				});
			}
			
			// まだクエストが残っている場合は、終了しない
			time -= Time.deltaTime;
			return bEnd;
		}
	}
	
	/// <summary>
	/// Returns the queued entries marked preload. Entries with a repeated cardKeyName, or with a
	/// cardId of "empty" or empty, are skipped and add no delay.
	/// </summary>
	public List<BattleTextureInfo> asyncLoad(List<BattleTextureInfo> infos)
	{
		List<BattleTextureInfo> preloadList = new List<BattleTextureInfo>();
		float lagCounter = 0.0f;
		
		// Serves only as a set of keys queued in this call; keys from earlier calls or already
		// cached are not checked.
		Dictionary<string, string> infoMap = new Dictionary<string, string>();
		foreach(BattleTextureInfo info in infos)
		{
			if (infoMap.ContainsKey(info.cardKeyName))
			{
				continue;	// 重複回避コード
			}
			
			if ((info.cardId == "empty") || (info.cardId == string.Empty))
			{
				continue;	// 空ステータスは、テクスチャロードの必要がない
			}
			
			requesters.Add(new Requester(this, info, lagCounter));
			lagCounter += loadingLagTime_g;	// 読み込み間隔を開ける処理
			infoMap.Add(info.cardKeyName, info.cardKeyName);
			
			if (info.preload)
			{
				preloadList.Add(info);
			}
		}
		
		return preloadList;	// 通常ロードで読み込むもの返す
	}
	
	/*
	 *  callback: void func(Texture texture)
	 */
	public void asyncLoadIcon(string iconName, Callback callback)
	{
		string iconFileGroup = string.Empty;
		ServiceLocator<AsyncAssetLoader>.Instance.load(iconFileGroup, iconName, string.Empty, (Texture2D tex) =>
		{
			callback(tex);
		});
	}

	/*
	 *  callback: void func(Texture texture)
	 */
	public delegate void Callback(Texture tex);
	
	/// <summary>
	/// Calls back at once with the cached texture. If the key is missing, it calls back with null
	/// when loading is marked ended; otherwise the callback is deferred to Update.
	/// </summary>
	public void requestTexture(string keyName, Callback callback)
	{
		if (!texMap_.ContainsKey(keyName))
		{
			if (bLoadEnded == false)
			{
				BattleDebug.Log("Now request texture [" + keyName + "] is loading, and not yet finished. After loading, callback will be called.", debugId);
				observers.Add(new Observer(keyName, callback));	// ロード終了時に、コールバックを登録しコールバックする
				return;
			}
			
			BattleDebug.LogWarning(keyName + " texture was not requested.", debugId);
			callback(null);
			return;
		}
		
		callback(texMap_[keyName].texture_);
	}
	
	/*
	 *  3Dオブジェクト生成終了後に、外部のテクスチャをセットする使用
	 *  戻り値は、成功・失敗
	 */
	public bool addTexture(string keyName, Texture tex)
	{
		if (texMap_.ContainsKey(keyName))
		{
			return false;
		}
		
		// The render-texture flag comes from the actual type, so such textures are released in
		// OnDestroy.
		TextureCache texCache = new TextureCache(tex, (null == (tex as RenderTexture)) ? false : true);
		texMap_.Add(keyName, texCache);
		
		return true;
	}
	
	public class Observer
	{
		public string cardName;
		public Callback callback;
		public Observer(string cardName, Callback callback)
		{
			this.cardName = cardName;
			this.callback = callback;
		}
	}

	// 未ロードテクスチャを要求したときなどに使用
	private List<Observer> observers = new List<Observer>();
}
