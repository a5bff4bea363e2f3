/*
 * Draws a pulsing server-communication icon in the lower-left corner while assets load or a Web
 * API call runs, plus debug text in debug mode. It is a plain class, so its owner must call
 * update() to poll Loader and WebApiClient, then call onGUI() from a GUI pass to draw. The busy
 * flags link the two calls: count_ drives the pulse and the dot animation, and countDown_ keeps
 * the icon up after activity ends.
 */
using UnityEngine;

//------------------------------------------------------------------------------
//
// サーバ通信中アイコンの表示
//
//------------------------------------------------------------------------------
public class UnderCommIcon
{
	private Texture textureComm_;
	// アイコン
	private Rect CommuIconRect_ = new Rect(0,0,133,95);

	//
	private int count_;
	/// <summary>
	/// Number of OnGUI calls the icon stays visible after activity ends; it starts at the default
	/// 0.
	/// </summary>
	private int countDown_;

	//
	private bool bLoading_;
	private bool bWebAPI_;
	/// <summary>
	/// Set through setSceneChange; while true, the idle early return is skipped, but countDown_ is
	/// not refilled.
	/// </summary>
	private bool bSceneChange_;

	private Color halfWhite_;

	//==========================================================================
	// コンストラクタ
	public UnderCommIcon()
	{
		// Runs the setup here because Unity only calls Start on components.
		Start();
	}

	//==========================================================================
	// 初期化
	void Start()
	{
		count_ = 0;
		bSceneChange_ = false;
		bLoading_ = false;
		bWebAPI_ = false;
		halfWhite_ = new Color(1,1,1,0.25f);

		Configs config = ServiceLocator<Configs>.Instance;
		string lang = config.Language + "/Loading/";
		textureComm_ = Resources.Load(lang + "server_comu") as Texture2D;
	}

	//==========================================================================
	// Update
	void Update()
	{
		bLoading_ = Loader.IsSomethingLoading;
		bWebAPI_ = ServiceLocator<WebApiClient>.Instance.IsRunning;
	}

	//==========================================================================
	// OnGUI
	void OnGUI()
	{
		VersionGUI();

		int retry = ServiceLocator<Loader>.Instance.getRetryCount();

		if(!bLoading_ && !bWebAPI_ && !bSceneChange_)
		{
			// A pending retry keeps the method running past this point, so the debug retry line
			// can still appear.
			if(countDown_ == 0 && retry == 0) {
				// Loading中ではない=再生時間をリセット(オーバーフロー対応)
				count_ = 0;
				// 通信中アイコン非表示
				return;
			}
		} else if(bLoading_ || bWebAPI_) {
			// 通信終了後もしばらく表示を続ける
			countDown_ = 30;
		}

		// ダウンロード中(再生経過時間)
		count_ ++;

		GUILayout.BeginArea(new Rect(0, Screen.height - 160, 272, 192));

		// The colour fades between white and quarter-opacity white following the absolute sine of
		// count_ in degrees, so one pulse takes 180 calls; at count_ 90 the icon is at its
		// faintest.
		if(bLoading_ || bWebAPI_ || countDown_ > 0) {
			// Loading中(両方)
			GUI.color = Color.Lerp(Color.white,
								   halfWhite_,
								   Mathf.Abs(Mathf.Sin((count_ % 360) * Mathf.Deg2Rad)));

			// 通信中アイコン表示
			float scale = (Screen.height / 640f) / 2f;
			// The scale is half of the screen height divided by 640, so on a screen 1280 pixels
			// high the icon is drawn at its full 133 by 95 size.
			GUI.DrawTexture (new Rect(0,0,CommuIconRect_.width * scale, CommuIconRect_.height * scale), textureComm_);
			GUI.color = Color.white;
			countDown_ --;
		} else {
			// Loading中ではない
			// 通信中アイコン非表示
		}

		GUILayout.EndArea();

		Configs config = ServiceLocator<Configs>.Instance;
		if(config.IsDebugMode)
		{
			// デバッグ情報
			string dotsString = string.Empty;
			// Gives 0 to 3 dots, changing every 32 counts; for example, count_ 100 gives 100 >> 5
			// = 3, so three dots.
			int i = (count_ >> 5) & 0x03;
			while(i -- > 0) {
				dotsString += ".";
			}

			// Copies the shared label style and zeroes its spacing so the labels stack tightly;
			// the original style is put back once the area is closed.
			GUIStyle skinBackup = GUI.skin.label;
			GUI.skin.label = new GUIStyle(skinBackup);
			GUI.skin.label.margin = new RectOffset(0,0,0,0);
			GUI.skin.label.padding = new RectOffset(0,0,0,0);
			GUI.skin.label.border = new RectOffset(0,0,0,0);

			GUILayout.BeginArea(new Rect(0, Screen.height - 160 + 48, 96, 108));
			if(bLoading_) {
				GUILayout.Label("   Loader" + dotsString);
			} else {
				GUILayout.Label(" ");
			}
			if(bWebAPI_) {
				GUILayout.Label("   WebAPI" + dotsString);
			} else {
				GUILayout.Label(" ");
			}
			if(retry > 0) {
				GUILayout.Label("   Retry = " + retry.ToString());
			}
			GUILayout.EndArea();
			GUI.skin.label = skinBackup;
		}
	}

	//==========================================================================
	public void	setSceneChange(bool bChange)
	{
		bSceneChange_ = bChange;
	}

	//==========================================================================
	// OnGUI
	public void onGUI()
	{
		OnGUI();
	}

	//==========================================================================
	// Update
	public void update()
	{
		Update();
	}

	//==========================================================================
	// バージョン表示
	void	VersionGUI()
	{
		Configs config = ServiceLocator<Configs>.Instance;

		if(config.IsDebugMode) {
			GUI.color = Color.white;

			GUILayout.BeginArea(new Rect(0, Screen.height - 16, 256, 16));
			GUILayout.Label("Rev." + config.RevisionSpNo);

			GUILayout.EndArea();
		}
	}
}
