/*
 * Queues asset-bundle downloads by group and name, runs up to ten at once as coroutines, and hands
 * each finished AssetBundle to every callback registered for it. load first tries the AssetCache,
 * then joins a request that is already queued or in flight, and only otherwise enqueues a new
 * LoadQueue. Update dequeues entries and starts process, which records the entry in loadingTable_,
 * builds the hashed URL and drives sendRequest through retries, timeouts and offline waits. On
 * success the bundle is added to the cache once per registered callback before the callbacks run.
 * Cancelling removes callbacks or marks entries invalid, and downloads abandoned mid-flight are
 * parked in cancelList_ for periodic disposal.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Loader : MonoBehaviour
{
	public delegate void CallbackWWW( string name, AssetBundle result );
    public delegate void Callback(string name, UnityEngine.Object result); 

    /// <summary>
    /// One request for a group/name pair, shared by every caller that asks for it while it is
    /// queued or loading. refCount counts live callbacks; removing the last one clears isValid_, so
    /// Update skips the entry or process discards its result.
    /// </summary>
    private class LoadQueue
    {
        public LoadQueue(string groupName, string name, string url, bool isCacheDownLoad, bool bErrorCallback = false)
        {
            init(groupName, name, url, isCacheDownLoad, 0, bErrorCallback);
        }
        public LoadQueue(string groupName, string name, string url, bool isCacheDownLoad, int version, bool bErrorCallback = false)
        {
            init(groupName, name, url, isCacheDownLoad, version, bErrorCallback);
        }
        public void init(string groupName, string name, string url, bool isCacheDownLoad, int version, bool bErrorCallback)
        {
            groupName_ = groupName;
            name_ = name;
            url_ = url;
            refCount = 0;
            isValid_ = true;
            isCacheDownLoad_ = isCacheDownLoad;
            isErrorCallback_ = bErrorCallback;
            tempTime_ = 0f;
            progress_ = 0f;
            version_ = version;
        }

        /// <summary>
        /// Shared by all entries, so callback ids are unique across the whole loader; ids start at
        /// 1, so 0 and -1 never name a callback.
        /// </summary>
        private static int uniqueId_g = 0;

        public int addCallback(CallbackWWW callback)
        {
            int retId = ++uniqueId_g;
            // When the increment overflows to a negative value, numbering restarts at 1.
            if (retId <= 0)
            {
                retId = uniqueId_g = 1;
            }
            // Adding a callback revives an entry that an earlier cancel had invalidated.
            isValid_ = true;
            callbackList_.Add(retId, callback);
            ++refCount;
            return retId;
        }

        public bool removeCallback(int id)
        {
            if (callbackList_.ContainsKey(id))
            {
                callbackList_.Remove(id);
                --refCount;
                if (refCount == 0)
                {
                    isValid_ = false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every registered callback receives the same bundle, or null on the error-callback path;
        /// an exception from one skips the rest, and process catches it.
        /// </summary>
        public void callback( string name, AssetBundle value )
        {
            foreach (var entry in callbackList_)
            {
                entry.Value( name, value );
			}
		}

        public int version_;
        public bool isValid_;
        public string groupName_;
        public string name_;
        public string url_;
        public bool isCacheDownLoad_;
        public bool isErrorCallback_;
        public float tempTime_;
        public float progress_;

        public Dictionary<int, CallbackWWW> callbackList_ = new Dictionary<int, CallbackWWW>();
        public int refCount = 0;
    }

    /// <summary>
    /// Number of process coroutines counted as running; Update starts new ones only while this is
    /// below loadLimit_g.
    /// </summary>
    public int loadCount_;
    /// <summary>
    /// Size of cancelList_ as last seen by processCancelRequest.
    /// </summary>
    public int cancelCount_;
    // shaders found ahead (fades etc.), kept referenced while the loader lives
    public List<Shader> cachedShaderList = new List<Shader>();

    /// <summary>
    /// FIFO of LoadQueue entries not yet started; it may hold invalidated entries, which Update
    /// drops when it dequeues them.
    /// </summary>
    private Queue queue_ = new Queue();
    /// <summary>
    /// In-flight entries keyed by getLoadingTableKey, e.g. group "ui" and name "a.unity3d" give
    /// "ui:a.unity3d".
    /// </summary>
    private Hashtable loadingTable_ = new Hashtable();
    /// <summary>
    /// Downloads abandoned before finishing; processCancelRequest disposes each one once it is
    /// done.
    /// </summary>
    private List<WWW> cancelList_ = new List<WWW>();
    private AssetCache assetCache_;
    /// <summary>
    /// Set by stopAllRequest; while true, process discards any result it receives.
    /// </summary>
    private bool isDispose_;

    private const int loadLimit_g = 10;
    public const int retryCount_g = 10;
    private const string wwwFileIdentifier_g = "http:";
    private const string localFileidentifier_g = "file:";

    /// <summary>
    /// For http or https URLs, keeps scheme and host, replaces the file base name with its MD5 hash
    /// and appends an r query of version*10 + layout, e.g. version 3 and layout 1 give "?r=31".
    /// Other paths only get the base name hashed, with backslashes turned into slashes. The Uri
    /// constructor throws if path is not absolute.
    /// </summary>
    public static string getHashFilePath(string path, bool addNowTime = false)
    {
        Configs configs = ServiceLocator<Configs>.Instance;
        int layout = (int)configs.Layout;
        string retPath = String.Empty;
        Uri url = new Uri(path);
        if (url.Scheme.StartsWith("http"))
        {
            retPath = url.GetLeftPart(UriPartial.Authority);

            string FileDirectory = System.IO.Path.GetDirectoryName(url.LocalPath);
            string FileBaseName = System.IO.Path.GetFileNameWithoutExtension(url.LocalPath);
            string FileExtention = System.IO.Path.GetExtension(url.LocalPath);

			int r;
			// The version lookup uses the part of the path after "/<language>/"; if that segment
			// is missing, or a timestamp is requested, the version is 0.
			string key = "/" + configs.Language + "/";
			int index = path.IndexOf( key );
			if( addNowTime || 0 > index )
			{
				r = 0;
			}
			else
			{
				string localPath = path.Substring( index + key.Length );
				r = getFileVersion( localPath );
			}

            retPath = retPath + FileDirectory + "/" + MD5.Compute( FileBaseName ) + FileExtention + "?r=" + ( r * 10 + layout ).ToString();

            // Appends the ClockTimer seconds as a yyyyMMddHHmmss stamp counted from the Unix epoch
            // plus nine hours, so requests made in different seconds get different URLs.
            if (addNowTime)
            {
                ClockTimer clockTimer = ServiceLocator<ClockTimer>.Instance;
                DateTime baseDate = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                baseDate = baseDate.AddHours(9);
                DateTime timeStamp = baseDate.AddSeconds(clockTimer.Sec);
                string timeStampText = timeStamp.ToString("yyyyMMddHHmmss");
                retPath = retPath + "&t=" + timeStampText;
            }
            // Debug mode appends the unhashed base name so the file can be recognised in the URL.
            if( configs.IsDebugMode )
            {
                retPath = retPath + "&" + FileBaseName;
            }
        }
        else
        {
            string FileDirectory = System.IO.Path.GetDirectoryName(path);
            FileDirectory = FileDirectory.Replace("\\", "/");
            string FileBaseName = System.IO.Path.GetFileNameWithoutExtension(path);
            string FileExtention = System.IO.Path.GetExtension(path);
            retPath = FileDirectory + "/" + MD5.Compute(FileBaseName) + FileExtention;
        }
        return retPath;
    }

    void Awake()
    {
        assetCache_ = ServiceLocator<AssetCache>.Instance;
    }

	void Start()
	{
        StartCoroutine( "processCancelRequest" );
	}

	/// <summary>
	/// Uses a local file URL under a tmp folder two levels above Application.dataPath when
	/// FileDataBase lists the name, otherwise the regular download base URL.
	/// </summary>
	public static string getDebugBaseUrl( string name )
	{
        Configs configs = ServiceLocator<Configs>.Instance;
        string baseUrl;
        string cachefilename = Configs.Platform + "/" + configs.Language + "/" + name;
        if (Singleton<FileDataBase>.Instance.isExist(name))
        {
            // DLCachesに欲しいファイルが特別に存在していたらそこから読み込む
            baseUrl = "file://" + Application.dataPath + "/../../tmp/";
        }
        else
        {
            baseUrl = "http://" + configs.DownloadsBase +
                "/client/" + Configs.Platform + "/" + configs.Language + "/";
        }
		return baseUrl;
	}

	public static string getBaseUrl( string name )
	{
		Configs configs = ServiceLocator<Configs>.Instance;
        string baseUrl = String.Empty;
        baseUrl = "http://" + configs.DownloadsBase + 
            "/client/" + Configs.Platform + "/" + configs.Language + "/";
		return baseUrl;
	}

    private WebApiClient.DisconnectNotifer retryNotifer_ = null;
    public void setDisconnectNotifer( WebApiClient.DisconnectNotifer notifer )
    {
        retryNotifer_ = notifer;
    }

    /// <summary>
    /// True while one retryNotification is running the notifier; other callers poll it instead of
    /// starting a second run.
    /// </summary>
    private bool isDuringRetryNotification_ = false;

    public delegate void ErrorNotifer( string api, string error );
    /// <summary>
    /// Defaults to logging the error; addErrorNotifer adds handlers to this multicast delegate, so
    /// the logger keeps running alongside them.
    /// </summary>
    private ErrorNotifer errorNotifer_ = new ErrorNotifer( Loader.onError );

    private static void onError( string api, string error )
    {
        Debug.LogError( "ERROR: " + error );
    }

    public void addErrorNotifer( ErrorNotifer errorNotifer )
    {
        errorNotifer_ += errorNotifer;
    }

    /// <summary>
    /// Returns 0 when the version table is invalid or does not list the name; a negative table
    /// entry falls back to RevisionSpNo.
    /// </summary>
    private static int getAssetFileVersion(string name)
    {
        AssetsFileVersion assetsFileVersion = Singleton<AssetsFileVersion>.Instance;
        int version = 0;
        if (assetsFileVersion.IsValid && assetsFileVersion.isExist( name ))
        {
            version = assetsFileVersion.getVersion( name );
            if (version < 0)
            {
                version = ServiceLocator<Configs>.Instance.RevisionSpNo;
            }
        }
        return version;
    }

    /// <summary>
    /// FileDataBase entries use RevisionSpNo, except the title scene, which takes the larger of
    /// that and its asset version, e.g. RevisionSpNo 5 and asset version 7 give 7. Names not in
    /// FileDataBase use getAssetFileVersion.
    /// </summary>
    private static int getFileVersion( string name )
    {
        int version = 0;
        if (Singleton<FileDataBase>.Instance.isExist( name ))
        {
            version = ServiceLocator<Configs>.Instance.RevisionSpNo;
            // タイトルだけ特別仕様. 起動後DLになった際にアプリのバージョンとなる為
            if( name == "assets/scene/title.unity3d" )
            {
                int titleVer = getAssetFileVersion( name );
                if( titleVer > version )
                {
                    version = titleVer;
                }
            }
        }
        else
        {
            version = getAssetFileVersion(name);
        }
        return version;
    }

    /// <summary>
    /// FileDataBase entries always use the versioned cache download; other names use it only when
    /// the AssetsFileVersion table is valid.
    /// </summary>
    public int load(string groupName, string name, CallbackWWW callback)
	{
        bool isCacheDownLoad;
        int version = getFileVersion(name);
        if (Singleton<FileDataBase>.Instance.isExist( name ))
        {
            isCacheDownLoad = true;
        }
        else
        {
            isCacheDownLoad = Singleton<AssetsFileVersion>.Instance.IsValid;
        }
        return load( groupName, name, isCacheDownLoad, version, callback );
	}

    // バージョン指定ロード
    public int load(string groupName, string name, bool isCacheDownLoad, int version, CallbackWWW callback, bool bErrorCallback = false)
    {
        // Returns -1 for an empty name, a bare ".unity3d" or a URL that is neither http: nor
        // file:, and Debug.Break pauses the editor in the first two cases. Otherwise it returns 0
        // when served from cache, with the callback already called, or a callback id for
        // cancelRequest.
        string baseUrl = Loader.getBaseUrl( name );
        string url = baseUrl + name;
        if (name == String.Empty || name == ".unity3d")
        {
            Debug.Break();
            return -1;
        }

        if (!url.StartsWith(wwwFileIdentifier_g) && !url.StartsWith(localFileidentifier_g))
        {
            Debug.Log("ERROR: not file path:" + name);
            return -1;
        }

        // extractCache may call the callback synchronously, before load returns.
        int retId = extractCache(groupName, name, callback);
        if (retId >= 0)
        {
            return retId;
        }
        LoadQueue queue = new LoadQueue(groupName, name, url, isCacheDownLoad, version, bErrorCallback);
        queue_.Enqueue(queue);

        retId = queue.addCallback(callback);
        return retId;
    }

	/// <summary>
	/// Zeroes the stall timer of every in-flight entry, so each restarts its timeout count from
	/// now; process calls this after a timeout, before the retry notification.
	/// </summary>
	private void resetTimeOutCount()
	{
		foreach ( DictionaryEntry kvp in loadingTable_ )
		{
			LoadQueue queue = kvp.Value as LoadQueue;
			queue.tempTime_ = 0f;
		}		
	}

    // アセットがキャッシュに残っていればキャッシュを流用する
    private int extractCache(string groupName, string name, CallbackWWW callback)
    {
        // アセットキャッシュに存在しているならそれをつかう
        AssetBundle asset = assetCache_.getCache(groupName, name);
        // On a cache hit the cache gets one more reference for this caller and the callback runs
        // at once. The 0 returned matches no callback id, so cancelRequest with it finds nothing.
        if (null != asset)
        {
            // もらったアセットの数だけcacheの参照を+1する。
            // 先のload時点で格納時に+1してるので、ここで与えるデータのぶん+1する。
            assetCache_.load(groupName, name, asset);
            
            // もらったアセットの読込み終わっていて欲しいアセットなので
            // アセットを貰った物に設定してコールバックを呼ぶ
            callback(name, asset);
            return 0;
        }

        // ロード待ちに居る可能性もある
        foreach( LoadQueue queue in queue_ )
        {
            // Only the first valid queued entry with the same group and name is joined; invalid
            // ones are passed over, so a fresh request gets queued instead.
            if (queue.groupName_ != groupName || queue.name_ != name)
            {
                continue;
            }
            // loadリクエストはすでにキューされている。ロード待ち
            // 遅延実行中に破棄されている場合（その場合もう使われない予定）
            if (!queue.isValid_)
            {
                // レアケースだがロード待ち中に破棄されている状態では
                // ちゃんとロードされないので、新しく通常通りのロードを繰り返す
                continue;
            }

            // 登録して、＋deleteされないようにコールバックを拡張しておく。
            return queue.addCallback( callback );
        }

        // まさに今読み込んでいるアセットに含まれている可能性もある
        string loadingTableKey = getLoadingTableKey( groupName, name );
        // Joining an in-flight entry raises its refCount, so process also adds a cache reference
        // for this caller when the bundle arrives.
        if (loadingTable_.Contains( loadingTableKey ))
        {
            // 今さに読込みに成功した"かもしれない"んで登録しておく
            // ここで成功したらload中で普通に参照が与えられるのでここでは++しない
            LoadQueue queue = (LoadQueue)loadingTable_[ loadingTableKey ];
            return queue.addCallback( callback );
        }
        // -1 tells load to enqueue a new request.
        return -1;
    }

    // ロードしたけど、もういらんよと。少なくともクラウド提供には軽くて
    // メモリ消費量の大きいバンドルなんで軽く手放せるように提供したい。
    public void unload(string groupName, string name)
    {
        assetCache_.unload( groupName, name );
    }

    public void unload(string groupName)
    {
        assetCache_.unloadGroup( groupName, true );
    }

    /// <summary>
    /// Makes up to retryCount_g attempts; process reads the last yielded value through Current.
    /// That value is the WWW (finished, still failing after all retries, or taken once the entry
    /// was invalidated), or null after a timeout. Before each retry it waits, running the
    /// disconnect notification, while the device is offline or a forced disconnect is set.
    /// </summary>
    private IEnumerator sendRequest( string url, string realUrl, LoadQueue queue )
    {
        Configs configs = ServiceLocator<Configs>.Instance;
        float timeOut = configs.downloadTimeOut_;
        WWW www = null;
        int retryCount = 0;
        while (retryCount < retryCount_g)
        {
            if (0 < retryCount)
            {
                while (Application.internetReachability == NetworkReachability.NotReachable
                    || ServiceLocator<Configs>.Instance.isForceDisconnect_)
                {
                    IEnumerator wait = retryNotification( true );
                    while (wait.MoveNext())
                    {
                        yield return null;
                    }
                    yield return null;
                }
            }
            if (www != null)
            {
                www.Dispose();
            }
            www = null;
            if (queue.isCacheDownLoad_)
            {
                if (configs.IsLocalHostSetting)
                {
                    www = new WWW(realUrl);
                }
                else
                {
                    // Versioned cache download; a different version_ downloads the bundle again
                    // instead of reusing the cached copy.
                    www = WWW.LoadFromCacheOrDownload(realUrl, queue.version_);
                }
            }
            else
            {
                www = new WWW(realUrl);
            }

            float tempProgress = 0f;
            queue.tempTime_ = 0f;
            queue.progress_ = 0f;
            // tempTime_ grows only on frames where progress has not changed and is not reset when
            // progress moves, so timeOut limits the total stalled time of one attempt. Example:
            // with timeOut 10, a 6 s stall, then progress, then another stall times out 4 s into
            // the second stall.
            while (false == www.isDone && null == www.error && queue.tempTime_ < timeOut)
            {
                // プログレスの変化が遅延者の時間は監視を無効化する
                if (tempProgress == www.progress)
                {
                    queue.tempTime_ += Time.deltaTime;
                }
                else
                {
                    tempProgress = queue.progress_ = www.progress;
                }
                yield return null;
            }
            // A timeout ends the whole request with null as the last yielded value and no further
            // retries; process then shows the retry notification and calls sendRequest again.
            if (queue.tempTime_ >= timeOut)
            {
                www = null;
                yield return null;
                yield break;
            }
            // Success, or an invalidated entry, ends the loop; an error otherwise goes on to the
            // next attempt.
            if (!queue.isValid_ || null == www.error)
            {
                break;
            }

            Debug.LogError("ERROR: retry " + www.error + " url = " + url + " real = " + realUrl +
                " count:" + retryCount.ToString());
            // Counted across all loads until resetRetryCount.
            ++bRetryCount_;
            yield return new WaitForSeconds(0.25f);
            ++retryCount;
        }
        yield return www;
    }

    /// <summary>
    /// Runs retryNotifer_ to completion, one run at a time: a second caller only waits until the
    /// running one finishes. Without a notifier it returns at once.
    /// </summary>
    private IEnumerator retryNotification(bool isDisconnect)
    {
        if (retryNotifer_ == null)
        {
            yield break;
        }
        if (isDuringRetryNotification_)
        {
            while (isDuringRetryNotification_)
            {
                yield return null;
            }
            yield break;
        }
        isDuringRetryNotification_ = true;
        IEnumerator it = retryNotifer_(isDisconnect);
        while (it.MoveNext())
        {
            yield return null;
        }
        isDuringRetryNotification_ = false;
    }

	private IEnumerator process( LoadQueue queue )
	{
		string groupName = queue.groupName_;
        string name = queue.name_;
		string url = queue.url_;

		// Recording the entry here lets extractCache join it and cancelRequest reach it while it
		// downloads.
		string loadingTableKey = getLoadingTableKey( groupName, name );
		if( !loadingTable_.Contains( loadingTableKey ) )
		{
			loadingTable_.Add( loadingTableKey, queue );
		}

		++loadCount_;

        // Holds back the download until the network is reachable and no forced disconnect is set.
        bool isDisconnect = Application.internetReachability == NetworkReachability.NotReachable
            || ServiceLocator<Configs>.Instance.isForceDisconnect_;
        while (isDisconnect)
        {
            IEnumerator wait = retryNotification(true);
            while (wait.MoveNext())
            {
                yield return null;
            }
            yield return null;
            isDisconnect = Application.internetReachability == NetworkReachability.NotReachable
                || ServiceLocator<Configs>.Instance.isForceDisconnect_;
        }

        Configs configs = ServiceLocator<Configs>.Instance;

		bool isCacheDownload = queue.isCacheDownLoad_;
        if (configs.IsLocalHostSetting)
        {
            isCacheDownload = false; // ローカルホスト設定時はキャッシュはDLしない
        }
		// Non-cache downloads get a timestamped URL; the local-host setting turns cache
		// downloading off.
		string realUrl = getHashFilePath( url, false == isCacheDownload );

		WWW www = null;
		// Calls sendRequest again after every timeout; only success or an error that outlasts all
		// retries leaves this loop.
		while( null == www )
		{
            IEnumerator request = sendRequest( url, realUrl, queue );
            while (request.MoveNext())
            {
                yield return null;
            }
            www = request.Current as WWW;
            if (null == www)
            {
                resetTimeOutCount();
                IEnumerator wait = retryNotification(false);
                while (wait.MoveNext())
                {
                    yield return null;
                }
            }
		}
		loadingTable_.Remove( loadingTableKey );

		if( false == isDispose_ && null != www.error )
		{
			Debug.LogError( "ERROR: " + www.error +  " url = " + url );
			Debug.LogError( "RealURL = " + realUrl );

			// When the error indicates maintenance, waits until MaintenanceNotify is free and runs
			// its check. The coroutine continues only once the check reports no maintenance; a
			// maintenance result goes to errorNotifer_ as a 403 message.
			if( MaintenanceNotify.checkMaintenance( www.error, true ) )
			{
				// 堅実に
				while( ServiceLocator<MaintenanceNotify>.Instance.IsBusy )
				{
					yield return null;
				}

				bool bCheck = false;
				ServiceLocator<MaintenanceNotify>.Instance.checkMaintenance( String.Empty , 
					(bool bMaintenance, string error ) => {
						if( bMaintenance )
						{
                            errorNotifer_( String.Empty, "403 (" + www.error + ")" );
						}
						else
						{
							bCheck = true;
						}
					});
				while( false == bCheck )
				{
					yield return null;
				}
			}

			www.Dispose();
			www = null;
			// Clears the FileDataBase load lock so Update can dispatch again; loadCount_ is
			// clamped so it never drops below 0.
			lockTryLoad( queue.name_, false );
			loadCount_ = Math.Max( 0, loadCount_ - 1 );

			if( configs.IsDebugMode && !queue.isErrorCallback_ )
			{
				Debug.Break();
			}

            // Only requests made with bErrorCallback get a null callback on failure; others end
            // without one.
            if (queue.isErrorCallback_)
            {
                queue.callback(name, null);
            }
			yield break;
		}

        // When disposing or fully cancelled, the result is dropped; an unfinished WWW goes to
        // processCancelRequest instead of being disposed here.
        if (isDispose_ || !queue.isValid_)
        {
            if (!www.isDone)
            {
                cancelList_.Add(www);
            }
            else
            {
                www.Dispose();
                www = null;
            }
            lockTryLoad(queue.name_, false);
            loadCount_ = Math.Max( 0, loadCount_ - 1 );
            yield break;
        }

		AssetBundle bundle = www.assetBundle;
		www.Dispose();
		www = null;
		lockTryLoad( queue.name_, false );

		// もし受け取ったアセットが有効なアセットなら受け取る
		if (queue.isValid_ && null != bundle)
		{
			// One cache reference per live callback, e.g. three joined callers give three
			// references.
			for( int i = 0; i < queue.refCount; ++i )
			{
				// cacheにアセットをセット
				assetCache_.load( groupName, name, bundle );
			}

            // Callback exceptions are swallowed, so loadCount_ is still decremented below.
            try
            {
                // アセットを貰った物に設定してコールバックを呼ぶ
                queue.callback(name, bundle);
            }
            catch
            {
            }
		}
		else if( null != bundle )
		{
			// キャッシュせずにここで棄却
			bundle.Unload( true );
		}

		loadCount_ = Math.Max( 0, loadCount_ - 1 );
	}

	void Update()
	{
        // Starts at most loadLimit_g - loadCount_ entries per frame, e.g. 7 running and 5 queued
        // start 3. Starting a FileDataBase file sets the lock and halts dispatch until that file's
        // process clears it, so such files load one at a time. Invalid entries are dropped but
        // still use up one of the frame's slots.
        if (loadCount_ >= loadLimit_g)
        {
            return;
        }

        if (queue_.Count == 0)
        {
            return;
        }

        if (IslockLoad())
        {
            return;
        }

        int count = loadLimit_g - loadCount_;
        count = count > queue_.Count ? queue_.Count : count;

        for( int i = 0; i < count; ++i )
		{
			LoadQueue queue = (LoadQueue)queue_.Dequeue();
            if (!queue.isValid_)
            {
                continue;
            }
            lockTryLoad(queue.name_, true);
            StartCoroutine("process", queue);
			if( IslockLoad() )
			{
				break;
			}
		}
	}

    /// <summary>
    /// Sum of progress over in-flight entries, so it can exceed 1; e.g. two loads at 0.5 and 1.0
    /// give 1.5.
    /// </summary>
    public float loadingPercent()
    {
        float score = 0f;
        foreach (DictionaryEntry kvp in loadingTable_)
        {
            LoadQueue queue = kvp.Value as LoadQueue;
            score += queue.progress_;
        }
        return score;
    }

    // 通信成立までの再接続回数
    public int getRetryCount()
    {
        return bRetryCount_;
    }

    public void resetRetryCount()
    {
        bRetryCount_ = 0;
    }

    private int bRetryCount_ = 0;

    private bool bLoadAssetBundle_ = false;

    /// <summary>
    /// Only names listed in FileDataBase change the lock; other names leave it as it is.
    /// </summary>
    private void lockTryLoad( string name, bool bLock )
    {
        if ( Singleton<FileDataBase>.Instance.isExist( name ) )
        {
            bLoadAssetBundle_ = bLock;
        }
    }

    private bool IslockLoad()
	{
        return bLoadAssetBundle_;
	}

	/// <summary>
	/// Every 10 seconds, drains cancelList_ by disposing one finished WWW per frame. It yields
	/// extra frames once more than ten unfinished ones are passed in a scan, and keeps polling
	/// until the list is empty.
	/// </summary>
	private IEnumerator processCancelRequest()
	{
		while( true )
		{
			yield return new WaitForSeconds( 10f );
			cancelCount_ = cancelList_.Count;
			int count = 0;
			while( 0 < cancelList_.Count )
			{
				WWW eraseTarget = null;
				foreach( WWW www in cancelList_ )
				{
					if( false == www.isDone )
					{
						++count;
						if( 10 < count )
						{
							yield return null;
						}
						continue;
					}
					eraseTarget = www;
					break;
				}
				if( null != eraseTarget )
				{
					cancelList_.Remove( eraseTarget );
					eraseTarget.Dispose();
					eraseTarget = null;
					cancelCount_ = cancelList_.Count;
				}
				count = 0;
				yield return null;
			}
		}
	}

	/// <summary>
	/// Removes the callback from the first queued entry with this group and name and returns, even
	/// if the id was not there; only when none is queued does it try the in-flight entry. Removing
	/// the last callback invalidates the entry.
	/// </summary>
	public void cancelRequest(string groupName, string name, int id)
	{
        foreach ( LoadQueue queue in queue_ )
        {
			if (queue.groupName_ != groupName || queue.name_ != name)
                continue;


            queue.removeCallback( id );
            return;
		}

		string loadingTableKey = getLoadingTableKey(groupName, name);
		if( loadingTable_.Contains( loadingTableKey ) )
		{
			LoadQueue queue = (LoadQueue)loadingTable_[ loadingTableKey ];
            queue.removeCallback( id );
		}
    }

	/// <summary>
	/// Invalidates every queued entry of the group and every in-flight entry whose key starts with
	/// "group:", whatever callbacks they hold.
	/// </summary>
	public void cancelRequest(string groupName)
	{
		// ロード待ちに居る可能性もある
		foreach( LoadQueue queue in queue_ )
		{
			if( queue.groupName_ != groupName )
				continue;
			
			queue.isValid_ = false;
		}

		string loadingTableKey = getLoadingTableKey( groupName, String.Empty );
		foreach( DictionaryEntry kvp in loadingTable_ )
		{
			if( false == kvp.Key.ToString().StartsWith( loadingTableKey ) )
				continue;

			LoadQueue queue = kvp.Value as LoadQueue;
			queue.isValid_ = false;
		}
	}

    /// <summary>
    /// Drops queued requests and keeps isDispose_ set until every running process has finished, so
    /// their results are discarded instead of delivered.
    /// </summary>
    public IEnumerator stopAllRequest()
    {
        queue_.Clear();
        isDispose_ = true;
        while (0 < loadCount_)
        {
            yield return null;
        }
        isDispose_ = false;
    }

	/// <summary>
	/// StopAllCoroutines also stops processCancelRequest, so it is restarted after the counters,
	/// table and lock are reset; WWW objects already in cancelList_ are kept.
	/// </summary>
	public void cancelAllRequest()
	{
        StopAllCoroutines();
		queue_.Clear();
        loadCount_ = 0;
        loadingTable_.Clear();
        bLoadAssetBundle_ = false;
        StartCoroutine( "processCancelRequest" );
    }

	private string getLoadingTableKey( string groupName, string name )
	{
		return groupName + ':' + name;
	}
    public bool IsLoading
    {
        get
        {
            // Queued entries count too, including invalidated ones not yet dequeued.
            return 0 < loadCount_ + queue_.Count;
        }
    }

	public static bool IsSomethingLoading
	{
		get
		{
			// True while this loader, AsyncLoadAssetHolder, AsyncAssetLoader or CallbackQueue has
			// pending work.
			if( ServiceLocator<Loader>.Instance.IsLoading ||
				AsyncLoadAssetHolder.IsLoading ||
				ServiceLocator<AsyncAssetLoader>.Instance.IsLoading ||
				ServiceLocator<CallbackQueue>.Instance.Count > 0 )
			{
				return true;
			}
			return false;
		}
	}
}
