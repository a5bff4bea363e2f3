/*
 * Drives the boot scene. Awake prepares services, the clock and the disk cache, and then makes the
 * external "start" call. setHost, given a host name, starts the chain setup, network check,
 * _ReleaseCheck, then _setup. _ReleaseCheck creates a temporary PublicReleaseCheck child, waits
 * for it, stores its answer in Configs and destroys it. _setup then fetches the server revisions
 * through RpcQueue, stores them in Configs and asks SceneChanger for the title scene. Update fills
 * the progress bar from cacheRate_ in Setup mode, and from TableResources once mode_ reaches
 * TableLoad, the state that setupTable sets when the version file becomes valid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ロード
/// </summary>
public class TableLoad : MonoBehaviour
{
	/// <summary>
	/// TableLoadの簡易ステートマシン.
	/// </summary>
	private enum Mode
	{
		/// <summary>
		/// Setup has the value 0, so a new component, whose mode_ defaults to 0, starts in Setup.
		/// </summary>
		Setup = 0,
		ReleaseCheck,
		VersionFileLoad,
		TableLoad,
	}
	
	public UIProgressBar progressBar_;
	
	private Mode mode_;
	
	private AppVersionCheck appVersionCheck_;
	private PublicReleaseCheck publicReleaseCheck_;
	
	private bool bJump_;

	GUISkin skin_;
	AudioClip clickSe_;
	
	private float cacheRate_;

	private int CacheWaitSecond_;

	/// <summary>
	/// An orthographic size is half the visible height in world units, so half the screen height
	/// gives one world unit per pixel. For example, a 1920-pixel-high screen yields 960.
	/// </summary>
	private readonly float defaultOrthoSize = Screen.height * 0.5f;	//ortho +1 == screen height = 1920pixel;

	/// <summary>
	/// コンストラクタです.
	/// </summary>
	public TableLoad()
	{
	}

	private void externalCall(string functionName, string argv)
	{
		AppWrapper.ExternalCall(functionName, new object[]{argv});
	}

	// ■ System Events.

	/// <summary>
	/// アプリケーション最初の処理.
	/// </summary>
	void Awake()
	{
		// A value of -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen on while
		// loading.
		Screen.sleepTimeout = -1;
		Debug.Log(System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));

		AppBootup.init();


		// 時間を合わせる.
		System.DateTime now = System.DateTime.Now.ToUniversalTime();
		// Whole seconds since the Unix epoch in UTC. For example, one day past the epoch gives
		// 86400, which ClockTimer receives as the current time.
		System.TimeSpan sa = now - new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
		ServiceLocator<ClockTimer>.Instance.setTime((long)sa.TotalSeconds);

		Caching.maximumAvailableDiskSpace = Configs.availableDiskSpace();
		if( Caching.ready) {
			Debug.Log( "Cache " + Caching.ready );
		}

		// Each service is fetched here, before any loading begins. The Debug.Log calls only print
		// their names.
		GameRestarter gameJumper = ServiceLocator<GameRestarter>.Instance;
		Debug.Log(gameJumper.name);
		RetryErrorNotifier retryDialog = ServiceLocator<RetryErrorNotifier>.Instance;
		Debug.Log(retryDialog.name);
		MaintenanceNotify maintenanceDialog = ServiceLocator<MaintenanceNotify>.Instance;
		Debug.Log(maintenanceDialog.name);
		Configs config = ServiceLocator<Configs>.Instance;
		Debug.Log(config.name);

		externalCall("start", "");

	}

	/// <summary>
	/// サーバーホスト設定.
	/// </summary>
	public void setHost(string hostName)
	{
		Configs config = ServiceLocator<Configs>.Instance;

		// An empty host keeps the host already in Configs, and starts the chain only when Configs
		// reports a local host setting. Otherwise nothing happens.
		if (string.Empty == hostName) {
			if (config.IsLocalHostSetting) {
				setup();
			}
			return;
		}

		config.setup(hostName);
		mode_ = Mode.Setup;
		setup();
	}


	// ■ Functions.

	/// <summary>
	/// 起動時処理（リビジョン取得）.
	/// </summary>
	IEnumerator _setup()
	{
		// サーバーとの通信設定.
		Hashtable result = null;
		// The request runs through RpcQueue.reliable, which the inline comment says repeats it.
		// The responder only stores the response, and the loop below polls for it.
		RpcQueue.Function func = (object sender) =>
		{
			WebApiClient web = (WebApiClient)sender;
			web.getRevisions(new WebApiClient.Responder((object res) => { result = (Hashtable)res; } ));
		};
		ServiceLocator<RpcQueue>.Instance.reliable(func);	// 繰り返しリクエスト.

		// The coroutine waits here, one frame at a time, until the responder has stored a
		// response.
		while (result == null) {
			yield return null;
		}
		
		Configs config = ServiceLocator<Configs>.Instance;
		
		// The JSON decoder yields numbers as double, so each value is unboxed as a double before
		// the int cast. A response that lacks one of these keys throws here.
		config.ServerRevisionNo = (int)(double)result["server"];
		config.ClientRevisionNo = (int)(double)result["unity"];
		config.TableRevisionNo  = (int)(double)result["table"];

		Debug.Log("ServerRevisionNo = " + config.ServerRevisionNo);
		Debug.Log("ClientRevisionNo = " + config.ClientRevisionNo);
		Debug.Log("TableRevisionNo  = " + config.TableRevisionNo);
		Debug.Log("host = " + config.HostName);
		Debug.Log("Web = " + config.ServerBase);
		Debug.Log("Asset  = " + config.DownloadsBase);

		nextSceneChange();
	}

	void setup()
	{
		// The release check starts only after LoginGamePortal invokes notiferNetwork as its
		// callback.
		LoginGamePortal.checkNetwork(notiferNetwork);
	}

	void notiferNetwork()
	{
		ReleaseCheck();
	}
	
	/// <summary>
	/// Update
	/// </summary>
	void Update()
	{
		if (!updateOther()) {
			return;
		}
		
		if (!ServiceLocator<TableResources>.Valid) {
			return;
		}
		
		float progress = ServiceLocator<TableResources>.Instance.Progress;
		// The bar shows the mean of the table progress and cacheRate_. For example, 0.5 and 0.2
		// give 0.35.
		progressBar_.Value = (progress + cacheRate_)/2.0f;

		//インジケータ更新
		if(progress >= 1){
			progressBar_.Value = 1;
			// This runs on every Update in which progress is at 1, not only once.
			nextSceneChange();
		}
	}

	/// <summary>
	/// 外部会計処理.
	/// </summary>
	IEnumerator _ReleaseCheck()
	{
		// オブジェクト作成.
		var obj = new GameObject("ReleaseCheck");
		publicReleaseCheck_ = obj.AddComponent<PublicReleaseCheck>();
		publicReleaseCheck_.transform.parent = transform;
		
		//緊急用のリリースファイルチェックを行います.
		yield return null;
		// The frame waited above lets the new component's Start launch its download. This loop
		// then polls until that download ends or is skipped.
		while(publicReleaseCheck_.IsLoadEnd == false){
			yield return null;
		}
		ServiceLocator<Configs>.Instance.IsPublicReleaseVersion = publicReleaseCheck_.checkRevision();
		
		// Unloaded with true before the object is destroyed, so the bundle and everything loaded
		// from it is freed. The component's own OnDestroy then finds nothing left to unload.
		publicReleaseCheck_.release(true);
		Destroy(publicReleaseCheck_.gameObject);
		
		yield return null;
		// Started only after the release flag is stored, so _setup and the title scene see
		// IsPublicReleaseVersion already set.
		StartCoroutine("_setup");	//完了後に継続.
	}
	
	/// <summary>
	/// 外部会計のチェックを行います.
	/// </summary>
	void ReleaseCheck()
	{
		StartCoroutine("_ReleaseCheck");
	}

	/// <summary>
	/// ゲーム開始時処理.
	/// </summary>
	void Start() 
	{		
		//orthographicの解像度を修正
		var cameraObject   = GameObject.Find("MainCamera");
		var mainCamera     = cameraObject.GetComponent<Camera>();
		mainCamera.orthographicSize = defaultOrthoSize;

		//アイコンの表示
		GameObject icon   = transform.FindChild("icon").gameObject;
		icon.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// テーブルのロードを開始.
	/// </summary>
	private void setupTable()
	{
		TableResources tableResources = ServiceLocator<TableResources>.Instance;
		ServiceLocator<TableResources>.Instance.startLoadTable();
		mode_ = Mode.TableLoad;
		Debug.Log(tableResources.name);
	}
	
	/// <summary>
	/// 次のシーンに移る（タイトルシーンへ）.
	/// </summary>
	private void nextSceneChange()
	{
		// タイトルシーンへ.
		ServiceLocator<SceneChanger>.Instance.process("title", 0.0f);
	}

	/// <summary>
	/// 処理更新.
	/// </summary>
	private bool updateOther()
	{
		bool isNext = false;

		// The ReleaseCheck state has no case, so like any unlisted state it returns false and
		// leaves the bar untouched.
		switch (mode_)
		{
			case Mode.Setup:
				progressBar_.Value = cacheRate_/2.0f;
				break;
			case Mode.VersionFileLoad:
				// 必要な個所に操作を移行（TableLoadのUpdate関数内に処理を集める.）.
				updateVersionFileLoad();
				break;
			case Mode.TableLoad:
				// Only this state lets Update go on to read TableResources.
				isNext = true;
				break;
		}

		return isNext;
	}
	
	/// <summary>
	/// VersionFile読み込みのセットアップ.
	/// </summary>
	private void setupVersionFileLoad()
	{
		Singleton<AssetsFileVersion>.Instance.setup();
		mode_ = Mode.VersionFileLoad;
	}
	
	/// <summary>
	/// VersionFile読み込み更新.
	/// </summary>
	private void updateVersionFileLoad()
	{
		// Polled every frame in VersionFileLoad mode. When AssetsFileVersion becomes valid,
		// setupTable changes the mode, so table loading starts once.
		if (Singleton<AssetsFileVersion>.Instance.IsValid)
		{
			setupTable();
		}
	}
	
	void OnGUI()
	{
	}
}
