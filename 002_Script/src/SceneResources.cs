/*
 * Prepares a scene's assets before its objects run. Awake resolves the bundle file lists for the
 * current layout, deactivates the active children, logs in if needed and calls loading. loading
 * loads the resident global bundles once into a static ResidentAsset. It then loads the scene
 * bundles, reusing a ResidentAsset cached by file-list key unless the device is low-performance.
 * When loading finishes, the server time is fetched and the children are reactivated. The static
 * load methods later search the scene bundles, then the global ones, then Resources.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

//! シーンの管理.
public class SceneResources : MonoBehaviour {
	
	//! 一時的な時間計測クラス
	class StopWatch {
		public long startTime_;

		/// <summary>
		/// DateTime ticks are 100-nanosecond units, so the difference converts straight into a
		/// TimeSpan.
		/// </summary>
		public void start() {
			startTime_ = System.DateTime.Now.Ticks;
		}

		public void stop() {

			long endTick = System.DateTime.Now.Ticks - startTime_;
			TimeSpan ts = new TimeSpan(endTick);
			Debug.LogWarning(string.Format("SceneResources setup = {0:N2} seconds",
				ts.TotalSeconds));
		}
	}

	//! 解像度別に入れ替わるアセットバンドル用ファイルの情報.
	[System.Serializable]
	public class LayoutFileName {
		
		public string hi;
		public string mid;
		public string low;
		
		public LayoutFileName() {
			
			low = mid = hi = null;
		}
		
		public LayoutFileName(string alow, string amid, string ahi) {
			hi = ahi;
			mid = amid;
			low = alow;
		}
	}
	
	//! 解像度別アセットバンドル設定 Global
	static readonly LayoutFileName assetGlobalLayoutFileName_g =
		new LayoutFileName("globalAssetsLow.unity3d", "globalAssetsMid.unity3d", "globalAssetsMid.unity3d");
	
	//! 解像度別アセットバンドル設定 Script
	static readonly LayoutFileName assetScriptLayoutFileName_g = 
		new LayoutFileName("scriptAssetsLow.unity3d", "scriptAssetsMid.unity3d", "scriptAssetsMid.unity3d");
	
	//! 解像度別アセットバンドル設定 SE
	static readonly LayoutFileName assetDummyLayoutFileName_g = new LayoutFileName();
	
	//! 解像度別アセットバンドル設定.
	static public readonly LayoutFileName[] residentLayoutFileNames_g = new LayoutFileName[] {
		assetGlobalLayoutFileName_g
		,assetDummyLayoutFileName_g
		,assetScriptLayoutFileName_g};

	static ResidentAsset globalAsset_ = null;
	static ResidentAsset localAsset_ = null;
	
	// ローカルのアセットをキーイング.
	static Dictionary<string, ResidentAsset> localAssetCache_ = new Dictionary<string, ResidentAsset>();

	// 静的ロードで参照するアセットファイルリスト.
	static string[] assetFileName_g;

	public const string globalAssetGroupName_g = "GlobalAsset";
	public const string globalAssetFileName_g = "globalAssets.unity3d";

	public const string seAssetFileName_g = "assets/se/se00001.unity3d";
	/// <summary>
	/// An instance field that changeGlobalAssets rebuilds in Awake, starting from these three base
	/// names.
	/// </summary>
	string[] globalAssetsFileList_g = new string[] { globalAssetFileName_g, seAssetFileName_g, scriptAssetFileName_g };

	public const string scriptAssetFileName_g = "scriptAssets.unity3d";
	
	public const string sceneFilePathName_g = "assets/scene/";

	public bool isAutoLogin_ = true;
    public bool isDebugLogin_ = false;
	public bool isGlobalAssetLoad_ = true;

	public string assetGroupName_ = "SceneResources";
	
	//! 一シーンで扱うアセットファイルリスト.
	public string[] assetFileName_ = new string[]{ "SceneResources.unity3d"};
	
	//! 一シーンで扱うアセットファイルリスト.
	public LayoutFileName[] assetResoLayoutFileName_ = new LayoutFileName[0];
	
	//! 常駐アセットのロード完了.
	public static bool isGlobalDataLoaded {
		get {
			if (null == globalAsset_) {
				return false;
			}
			return globalAsset_.IsValid;
		}
	}
	
	/*! Awake.
	 * 
	 */
	void Awake() {
		FileDataBase fileStats = Singleton<FileDataBase>.Instance;
        //! 解像度別に入れ替わるアセットバンドル用ファイルを入れ替える.	
		changeGlobalAssets();
		
		// ファイル名にpathを付ける
		for ( int i = 0 ; i < assetFileName_.Length ; ++i ) {
			// The prefix is kept only when FileDataBase knows the full path, e.g.
			// "SceneResources.unity3d" becomes "assets/scene/SceneResources.unity3d" only if that
			// path exists.
			string unity3dFile = sceneFilePathName_g  + assetFileName_[i];
			
			if (!fileStats.isExist(unity3dFile)) {
				continue;
			}
			
			// 相対パスの場合はフルパスに書き換える.
			assetFileName_[i] = unity3dFile;
		}
		
		List<GameObject> activeObjects = new List<GameObject>();
		
		// 対象のactiveを一時的にFalseに.
		Transform[] childTransforms = GetComponentsInChildren<Transform>();
		foreach (Transform childTransform in childTransforms) {
			if (!childTransform.gameObject.active)
				continue;
				
			childTransform.gameObject.active = false;
			activeObjects.Add(childTransform.gameObject);
		}
		
		// 元に戻す.
		Callback resoreTree = delegate {
			foreach( GameObject activeObject in activeObjects) {
				if (null != activeObject) {
					activeObject.active = true;
				}
			}
		};
		
		// サーバー時間と同期.
		Callback syncTime= delegate {
			// Queued as a reliable request. The children come back only inside the server's reply,
			// after the clock is set from its "now" field, which arrives as a double.
			ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
				WebApiClient webApiClient = (WebApiClient)sender;
				webApiClient.getServerTime(delegate(object result) {
					Hashtable table = (Hashtable)result;
					ServiceLocator<ClockTimer>.Instance.setTime((long)(double)table["now"]);
					resoreTree();
				});
			});
		};
	    
		// loading repeats the auto-login check itself, so whatever devLogin reports, it logs in
		// again until the session is valid.
		if (isAutoLogin_ && !ServiceLocator<SessionKeeper>.Instance.IsValid) {
			string accountId = ServiceLocator<Configs>.Instance.AccountId;
			ServiceLocator<SessionKeeper>.Instance.devLogin(accountId, delegate(bool isSucceeded) {
				loading(syncTime);
			});
		} else {
	        // This is reached only when auto login is off or the session is already valid, so
	        // debug login happens only with auto login off.
	        if( isDebugLogin_ && !ServiceLocator<SessionKeeper>.Instance.IsValid ) {
	            ServiceLocator<SessionKeeper>.Instance.debugLogin( delegate(bool isSucceeded) {
	                loading(syncTime);
	            });
	        }
	        else {
	            loading( syncTime );
	        }
	    }
	}
	//! 解像度別に入れ替わるアセットバンドル用ファイルを入れ替える.	
	void changeGlobalAssets() {
		FileDataBase fileStats = Singleton<FileDataBase>.Instance;
		
		string[] layoutGlobalAssetsFileName = new string[globalAssetsFileList_g.Length];
		// 自動振り分け.
		Configs.LayoutType layout = ServiceLocator<Configs>.Instance.Layout;
		int count = 0;
		for (int i = 0 ; i < residentLayoutFileNames_g.Length ; ++i) {
			string fileName = null;
			LayoutFileName layoutFileName = residentLayoutFileNames_g[i]; 
			switch(layout)
			{
			case Configs.LayoutType.Low:
				fileName = layoutFileName.low;
				break;
			case Configs.LayoutType.Mid:
				fileName = layoutFileName.mid;
				break;
			case Configs.LayoutType.Hi:
				fileName = layoutFileName.hi;
				break;
			default:
				break;
			}
			
			if (fileName != null) {
				++count;
			}
			
			layoutGlobalAssetsFileName[i] = fileName;
		}
		
		// For Low, the base names [global, SE, script] pair with [globalAssetsLow, null,
		// scriptAssetsLow], so count is 2. The result then holds five entries: global,
		// globalAssetsLow, SE, script, scriptAssetsLow. A layout that matches no case leaves all
		// three null and adds nothing.
		int totalCount = globalAssetsFileList_g.Length + count;
		// 足す.
		string[] globalAssetsFileList = new string[totalCount];
			
		int listIdx = 0;
		for (int i = 0 ; i < globalAssetsFileList_g.Length ; ++i) {
			string filePath = sceneFilePathName_g + globalAssetsFileList_g[i];
			
			// As in Awake, a name gets the scene path prefix only when that path exists.
			if (!fileStats.isExist(filePath)) {
				globalAssetsFileList[listIdx++] = globalAssetsFileList_g[i];
			} else {
				globalAssetsFileList[listIdx++] = filePath;
			}
			
			filePath = layoutGlobalAssetsFileName[i];
			if (null != filePath) {
				filePath = sceneFilePathName_g + filePath;
				
				if (!fileStats.isExist(filePath)) {
					globalAssetsFileList[listIdx++] = layoutGlobalAssetsFileName[i];
				} else {
					globalAssetsFileList[listIdx++] = filePath;
				}
			}
		}
		globalAssetsFileList_g = globalAssetsFileList;
		
		// Scene layout files are appended after assetFileName_; unlike the global list, a layout
		// that matches no case falls back to the low name here.
		if (assetResoLayoutFileName_.Length > 0) {
			int totalAssetLen  = assetFileName_.Length + assetResoLayoutFileName_.Length;
			string[] sceneAssetFileList = new string[totalAssetLen];
			System.Array.Copy(assetFileName_, sceneAssetFileList, assetFileName_.Length);
			for (int i = 0 ; i < assetResoLayoutFileName_.Length ; ++i) {
				
				string fileName = string.Empty;
				switch(layout)
				{
				case Configs.LayoutType.Low:
					fileName = assetResoLayoutFileName_[i].low;
					break;
				case Configs.LayoutType.Mid:
					fileName = assetResoLayoutFileName_[i].mid;
					break;
				case Configs.LayoutType.Hi:
					fileName = assetResoLayoutFileName_[i].hi;
					break;
				default:
					fileName = assetResoLayoutFileName_[i].low;
					break;
				}
				
				sceneAssetFileList[assetFileName_.Length + i] = fileName;
			}
			assetFileName_ = sceneAssetFileList;
		}
	}
	

	
	//! ロード.
	void loading(Callback callback) {
		
		if (isAutoLogin_
			&& !ServiceLocator<SessionKeeper>.Instance.IsValid) {
			string accountId = ServiceLocator<Configs>.Instance.AccountId;
			ServiceLocator<SessionKeeper>.Instance.devLogin(accountId, delegate(bool isSucceeded) {
				loading(callback);
			});
			return;
		}
		
		// 常駐型のアセットの取得.
		if (null == globalAsset_
		    && isGlobalAssetLoad_) {

			// The global bundles load only once: after OnDestroy clears globalAsset_, the same
			// service instance is taken again and IsValid skips the reload.
			globalAsset_ = ServiceLocator<ResidentAsset>.Instance;
			if (!globalAsset_.IsValid) {
				// This empty callback is not awaited, yet the scene load below still waits for it,
				// because ResidentAsset polls the shared Loader's IsLoading.
				globalAsset_.load(globalAssetGroupName_g, globalAssetsFileList_g, delegate() {});
				UnityEngine.Random.seed = (int)CRC32.Compute(ServiceLocator<WebApiClient>.Instance.Token);

				//! フェード等のシェーダーを先行してキャッシュ.
				Shader shader = null;
				// Shader.Find yields null for a shader that is not available, and only the shaders
				// it finds are added to the Loader's list.
				shader = Shader.Find("Custom/Flat UI/Colored (Alpha) VColor"); if(null!= shader) ServiceLocator<Loader>.Instance.cachedShaderList.Add(shader);
				shader = Shader.Find("Custom/Flat UI/Colored (Alpha) Gray"); if(null!= shader) ServiceLocator<Loader>.Instance.cachedShaderList.Add(shader);
				shader = Shader.Find("Unlit/Transparent Vertex Colored"); if(null!= shader) ServiceLocator<Loader>.Instance.cachedShaderList.Add(shader);
				shader = Shader.Find("New Unlit/Colored Blended Gray"); if(null!= shader) ServiceLocator<Loader>.Instance.cachedShaderList.Add(shader);
				shader = Shader.Find("Simple Fade (Add)"); if(null!= shader) ServiceLocator<Loader>.Instance.cachedShaderList.Add(shader);
				shader = Shader.Find("Simple Fade"); if(null!= shader) ServiceLocator<Loader>.Instance.cachedShaderList.Add(shader);
				shader = Shader.Find("Transparent/VertexLit"); if(null!= shader) ServiceLocator<Loader>.Instance.cachedShaderList.Add(shader);
			}
		}
		
		// ローカルのアセット.
		if (null == assetFileName_) {
			return;
		}

		if (null == localAsset_) {
			localAsset_ = getLocalAssetCache();
		}
		
		// staticのロード用にファイル名を保持.
		SceneResources.assetFileName_g = assetFileName_;
			
		gameObject.active = true;
				
		// A cached ResidentAsset already holds loaded bundles, so the callback runs at once.
		if (null == localAsset_) {
			// GameObject の作成.
			localAsset_ = new GameObject(Application.loadedLevelName+ "_Asset").AddComponent<ResidentAsset>();
		}else{
			// すでにあるものを返す
			callback();
			return;
		}
		
		// アセットをロード.
		localAsset_.load(assetGroupName_, assetFileName_, delegate() {
			callback();
			addLocalAssetCache(localAsset_);
		});
	}
	
	//! キーをファイル名から生成する
	string getLocalAssetCacheKey() {
		// string.Empty  のような空っぽは何もない事にすると処理が速い.
		if (assetFileName_ == null) return null;
		if (assetFileName_.Length == 0) return null;
		string pathName = string.Empty;
		foreach (string file in assetFileName_) {
			pathName += file;
		}
		// The key is the lowercase hex CRC32 of the names joined in order, so the same files in
		// another order give another key.
		return CRC32.Compute(pathName).ToString("x");
	}

	ResidentAsset getLocalAssetCache() {
		Configs config = ServiceLocator<Configs>.Instance;

		//ローエンドの時には常に再生成
		if (config.Performance == Configs.PerformanceType.Low) return null;

		string key = getLocalAssetCacheKey();

		if (key == null) return null;

		ResidentAsset ret;
		if (!localAssetCache_.TryGetValue(key, out ret)) {
			return null;
		}

		return ret;
	}

	void addLocalAssetCache(ResidentAsset cache) {
		Configs config = ServiceLocator<Configs>.Instance;

		//親の階層をAssetマネージャにして再利用時にすぐに見つかるようにしておく
		cache.transform.parent = this.transform;

		//ローエンドの時には保持しない
		if (config.Performance == Configs.PerformanceType.Low) return;

		string key = getLocalAssetCacheKey();

		if (key == null) return;

		//もしすでに保存してあるならそのまま
		if (localAssetCache_.ContainsKey(key)) return;

		// Only a newly keyed object is kept across scene loads, moved under the service root and
		// renamed after its key. On low-performance devices, or when the key already exists, it
		// stays under this object.
		DontDestroyOnLoad(localAsset_.gameObject);
		//親の階層を変えて参照されないようにする
		cache.transform.parent = ServiceLocator<ServiceLocatorRoot>.Instance.transform;
		//名前を変えておく
		cache.gameObject.name = key + "Assets";
		localAssetCache_.Add(key, localAsset_);
	}

	void releaseLocalAsset() {
		if (null == localAsset_) return;

		Configs config = ServiceLocator<Configs>.Instance;

		//ローエンドの時だけ明示的に消す
		if (config.Performance == Configs.PerformanceType.Low) {
			UnityEngine.Object.Destroy(localAsset_.gameObject);
		}

		// Outside low performance, the object stays alive for reuse through localAssetCache_. Only
		// the static reference is cleared, so the next scene looks it up again.
		localAsset_ = null;
	}

	void OnDestroy() {

		// 常駐側は単純に開放.
		globalAsset_ = null;
		
		releaseLocalAsset();
	}
	
	//! タイプ指定.
	static public T load<T>(string bundleName, string filename) where T : UnityEngine.Object {
		return (T)load(bundleName, filename, typeof(T));
	}
	
	//! タイプ指定.
	static public T load<T>(string filename) where T : UnityEngine.Object {
		return (T)load(filename, typeof(T));
	}
		
	//! 主にスクリプトからの呼び出して階層を意識したくない物に使用.
	static public UnityEngine.Object load(string bundleName, string filename, System.Type type) {
		
		// Scene assets come first and global assets are the fallback. Without localAsset_ only
		// the global assets are searched.
		if (null == localAsset_) {
			return (null != globalAsset_) ? globalAsset_.load(bundleName, filename, type) : null;
		}
		UnityEngine.Object asset = localAsset_.load(bundleName, filename, type);		
		if ( (null == asset) && (null != globalAsset_)) {
			asset = globalAsset_.load(bundleName, filename, type);
		}

		return asset;
	}
	
	static UnityEngine.Object load(ResidentAsset residentAsset, string bundleName, string filename, System.Type type) {
		return residentAsset.load(bundleName, filename, type);
	}
	
	static UnityEngine.Object loadGlobal(string filename, System.Type type) {
		UnityEngine.Object asset;
		
		// Searches every global bundle by file name before falling back to Resources.Load.
		if (globalAsset_ != null) {
			asset = globalAsset_.load(filename, type);			
			if (null != asset) return asset;
		}
		return Resources.Load(filename, type);
	}

	static public UnityEngine.Object load(string filename, System.Type type) {
		
		// Before any scene has loaded nothing is found, not even in Resources. An empty list
		// searches only the global bundles and Resources.
		if (assetFileName_g == null) {
			return null;
		}
		
		if (assetFileName_g.Length == 0){
			return loadGlobal(filename, type);
		}
		
		for (int iLoop = 0 ; iLoop < assetFileName_g.Length ; ++iLoop) {
			string assetFileName_ = assetFileName_g[iLoop];
			// Bundles are keyed by bare file name, e.g. "assets/scene/SceneResources.unity3d"
			// becomes "SceneResources.unity3d". Each bundle is tried in the scene bundles first,
			// then in the global ones.
			string bundleName = Path.GetFileName(assetFileName_);
			
			UnityEngine.Object bundleAsset = load(bundleName , filename, type);
			if (null != bundleAsset) return bundleAsset;
		}
		
		// Assetに無いのであれば Resourceも見てほしい
		UnityEngine.Object asset = loadGlobal(filename, type);

		if (null != asset) return asset;
		
		return null;

	}
	
	delegate void Callback();

}
