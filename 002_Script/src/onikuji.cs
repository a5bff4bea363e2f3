/*
 * Runs a lottery draw scene. Start asks the work object to load soul data, and callbackLoadSoul
 * then builds the master menu, loads the effect prefabs, fades in and refreshes the UI. Choosing a
 * menu type creates a slave menu and sets the shared static onikujiWork.Mode_ to sel. A lot button
 * calls initLot, which asks work to execute the draw; work then calls back startEffect. The first
 * prize plays the long effect and later prizes play the short one, each run by coroutines.
 * terminateLotPlay steps playIndex_ up and playCnt_ down until it reaches zero, then termLot
 * restores sel mode. The on_ flag, shared by every handler, blocks input while a window, a draw or
 * a back transition is active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class onikuji : MonoBehaviour {
	//
	// inspector 設定
	//

	const int NotesYLow_g = 85;
	const int NotesYMid_g = 120;

	/// <summary>
	/// Layout-specific positions applied in SetupSp: the Low values when the Configs layout is Low,
	/// the Mid values for any other layout.
	/// </summary>
	static Vector3 BaseBushoNumLow_g = new Vector3(4.0f, -88.0f, 0f);
	static Vector3 SoulLimitMsgLow_g = new Vector3(0.0f, 74.0f, -6.0f);
	static Vector3 ItemListLow_g     = new Vector3(114f, -20.0f, 0);
	static Vector3 BaseBushoNumMid_g = new Vector3(4.0f, -122.0f, 0f);
	static Vector3 SoulLimitMsgMid_g = new Vector3(0.0f, 106.0f, -6.0f);
	static Vector3 ItemListMid_g     = new Vector3(122f, -20.0f, 0);
	//
	// ゲーム内部仕様
	//
	const int lot100Count_ = 100;
	
	//
	// inspector 設定
	//
	// シーンでSPで利用するボタン
	private UIButton backSceneButton_g      = null;
	private UIButton deckButton_g           = null;
	private UIButton menuItemListButton_g   = null;
	private UIButton menuLot1Button_g        = null;
	private UIButton menuLot5Button_g        = null;
	private UIButton menuLot100Button_g        = null;
	private SpriteText lot1_g = null;
	private SpriteText lot5_g = null;
	private SpriteText lot100_g = null;
	private SpriteText lot1Price_g = null;
	private SpriteText lot5Price_g = null;
	private SpriteText lot100Price_g = null;
	//
	// ゲーム状態管理
	//
	public onikujiWork work;
	
	//
	// ゲームオーバーレイ
	//
	UnityEngine.GameObject prefabMenu01_   = null;
	onikujiMaster          master_         = null;
	onikujiSlave           activeMenu_     = null;
	UnityEngine.GameObject effOnikuji3D_   = null;
	UnityEngine.GameObject effOnikuji2D_   = null;
	UnityEngine.GameObject effOnikuji2D_if_Chara_   = null;
	UnityEngine.GameObject effOnikuji2D_if_Card_    = null;
	UnityEngine.GameObject effOnikujiWaku_  = null;
	UnityEngine.GameObject effOnikujiBushouParam_      = null;
	UnityEngine.GameObject effOnikujiCardParam_        = null;
	
	UnityEngine.GameObject effOnikuji3D_Short_        = null;
	UnityEngine.GameObject effOnikuji2D_Short_        = null;
	UnityEngine.GameObject effOnikuji2D_if_Chara_Short_ = null;
	UnityEngine.GameObject effOnikuji2D_if_Card_Short_  = null;
	UnityEngine.GameObject effOnikuji_Count_Num_         = null;

	//
	// 抽選母体
	//
	bool isPlay_            = false;
	/// <summary>
	/// Draws still to play. initLot sets it and terminateLotPlay decrements it, ending the run when
	/// it reaches zero; startEffect opens a result window only when it is above 1.
	/// </summary>
	int playCnt_            = 0;
	/// <summary>
	/// Index of the prize being shown, passed to work.getPrize. It starts at 0 and rises as
	/// playCnt_ falls, so a 10-draw run shows prizes 0 through 9.
	/// </summary>
	int playIndex_            = 0;
	/// <summary>
	/// False during the first four seconds of the long effect. shortCut uses it to choose between
	/// jumping to the short effect and ending the current draw.
	/// </summary>
	bool isShortcut_          = false;
	/// <summary>
	/// Count for the middle lot button, recomputed by updateInfo and read again by onLot5, so both
	/// use the same value.
	/// </summary>
	int drawCnt_            = 0;
	/// <summary>
	/// Exists only for multi-draw runs; terminateLotPlay closes it at the end and skip drops the
	/// reference.
	/// </summary>
	OnikujiResultWindow resWindow_ = null;

	//
	// 初期化
	//
	void Start()
	{
		// エフェクトが使うワーク設定
		work.onikuji = this;

		// ゲーム一時停止に使うボタンの初期化
		colliderButton_.gameObject.active = false;

		// プレハブ格納
		prefabMenu01_ = SceneResources.load<GameObject>("Onikuji_Menu_01");
		effOnikuji_Count_Num_     = SceneResources.load<GameObject>("Eff_Onikuji_CountNum_01");

		// 抽選母体の初期化
		isPlay_            = false;
		isShortcut_          = false;

		//
		// 抽選データ初期化と魂情報 load
		//
		work.init();
		// Setup continues in callbackLoadSoul; its loaded argument is not examined there.
		work.loadSoul( callbackLoadSoul );

		//
		// ステータス表示
		//
		StatusView status = StatusView.Instance;
		// StatusView.Instance may be null in this scene, so the status bar is only adjusted when
		// one exists.
		if (null != status) {
			status.enableGotoMypage(false);
			status.setTimerView(false);
		}
		
		//
		// シーンにアタッチしているSPボタンの設定
		//
		SetupSp();
		
	}
	//
	// シーンで利用するSPボタンの初期設定
	//
	void SetupSp()
	{
		// [戻る]ボタンを作成
		UnityEngine.GameObject backSceneButton = GlobalButton.CreateBackButton(transform, this, "onBackScene");
		backSceneButton_g = GlobalButton.GetButton(backSceneButton);

		// [戻る]ボタンを右下に配置
		GlobalButton.LayoutRightBottom(backSceneButton);

		// スロット用ボタン類の作成
		GameObject buttonLayout = (GameObject)Object.Instantiate(SceneResources.load<GameObject>("ButtonLayout"));
		// Every UIButton in the layout sends its invoke to this component, so the method names set
		// on those buttons are looked up here.
		buttonLayout.transform.parent = transform;
		UIButton[] buttons = buttonLayout.GetComponentsInChildren<UIButton>();
		foreach (UIButton button in buttons) {
			button.scriptWithMethodToInvoke = this;
		}
		// These paths must match the ButtonLayout hierarchy. A missing child makes FindChild
		// return null, and the chained GetComponent call then throws.
		deckButton_g = buttonLayout.transform.FindChild("deckButtonLayout/deckButton").GetComponent<UIButton>();
		menuItemListButton_g   = buttonLayout.transform.FindChild("itemListButtonLayout/itemListButton").GetComponent<UIButton>();
		menuLot1Button_g   = buttonLayout.transform.FindChild("lotButtonLayout/lot1Button").GetComponent<UIButton>();
		menuLot5Button_g = buttonLayout.transform.FindChild("lotButtonLayout/lot5Button").GetComponent<UIButton>();
		menuLot100Button_g = buttonLayout.transform.FindChild("lotButtonLayout/lot100Button").GetComponent<UIButton>();
		lot1_g = menuLot1Button_g.transform.FindChild("lot1").GetComponent<SpriteText>();
		lot1Price_g = menuLot1Button_g.transform.FindChild("lot1_price").GetComponent<SpriteText>();
		lot5_g = menuLot5Button_g.transform.FindChild("lot5").GetComponent<SpriteText>();
		lot5Price_g = menuLot5Button_g.transform.FindChild("lot5_price").GetComponent<SpriteText>();
		lot100_g = menuLot100Button_g.transform.FindChild("lot100").GetComponent<SpriteText>();
		lot100Price_g = menuLot100Button_g.transform.FindChild("lot100_price").GetComponent<SpriteText>();
		// The layout type decides every position below; the notes keep x = -164 and only their y
		// changes (85 for Low, 120 otherwise).
		if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low){
			menuItemListButton_g.transform.localPosition = ItemListLow_g;
			numBusho_.transform.localPosition = BaseBushoNumLow_g;
			soulLimitMessage_.transform.localPosition = SoulLimitMsgLow_g;
			notesBase_.transform.localPosition = new Vector3(-164f, NotesYLow_g, -6.0f);
		}else{
			menuItemListButton_g.transform.localPosition = ItemListMid_g;
			numBusho_.transform.localPosition = BaseBushoNumMid_g;
			soulLimitMessage_.transform.localPosition = SoulLimitMsgMid_g;
			notesBase_.transform.localPosition = new Vector3(-164f, NotesYMid_g, -6.0f);
		}

		SpriteText notesText = notesBase_.transform.FindChild("notesText").GetComponent<SpriteText>();
		notesText.Text = Singleton<MessageTableAccessor>.Instance.getMessage("SP_MSG_ONI_NOTES");
		// The notes text is filled here and the whole notes object is then deactivated.
		notesBase_.SetActiveRecursively(false);

		// Shifts the counter prefab once here, before startEffect instantiates it.
		AdjustEffCountNum(effOnikuji_Count_Num_);

		// シーン遷移系のボタンは抽選準備が完了するまで触れないようにする
		//   RESポーンス解析完了したタイミングで有効化
		enableSceneButtonAll(false);

		// シーン遷移系以外のボタンも抽選準備が完了するまで触れないようにする
		// ゲーム開始フェードインした後の挙動
		numBusho_.SetActiveRecursively(false);

	}

	void OnDestroy()
	{
	}

	//
	// 魂情報の読み込み完了
	//
	private void callbackLoadSoul(bool loaded) {
		Debug.Log("@ onikuji::callbackLoadSoul");
		//
		GameObject masterObject = (GameObject)Instantiate(prefabMenu01_);
		masterObject.transform.parent = transform;
		master_ = masterObject.GetComponent<onikujiMaster>();

		master_.init(this, work);

		// おみくじメニュー
		menuHash_ = new Dictionary<onikujiWork.OnikujiType, GameObject>();
		// Each menuResource_ entry maps one menu type to a prefab. A duplicate type makes
		// Dictionary.Add throw, and a type left out makes createMenu's lookup throw.
		for (int i = 0; i < menuResource_.Length; i++) {
			menuHash_.Add(menuResource_[i].type_, SceneResources.load<GameObject>(menuResource_[i].resourceName_));
		}

		activeMenu_     = null;

		// エフェクト類の読み込み
		effOnikuji3D_   = SceneResources.load<GameObject>( "Eff_Onikuji_3D" );
		effOnikuji2D_   = SceneResources.load<GameObject>( "Eff_Onikuji_2D" );
		effOnikujiWaku_  = SceneResources.load<GameObject>( "Eff_Onikuji_Waku" );
		effOnikuji3D_Short_   = SceneResources.load<GameObject>( "Eff_Onikuji_3D_Short" );
		effOnikuji2D_Short_   = SceneResources.load<GameObject>( "Eff_Onikuji_2D_Short" );
		effOnikuji2D_if_Chara_ = SceneResources.load<GameObject>( "Eff_Onikuji_2D_if_Chara" );
		effOnikuji2D_if_Card_  = SceneResources.load<GameObject>( "Eff_Onikuji_2D_if_Card" );
		effOnikuji2D_if_Card_Short_  = SceneResources.load<GameObject>( "Eff_Onikuji_2D_if_Card_Short" );
		effOnikuji2D_if_Chara_Short_ = SceneResources.load<GameObject>( "Eff_Onikuji_2D_if_Chara_Short" );
		effOnikujiCardParam_ = SceneResources.load<GameObject>( "Eff_Onikuji_CardParam" );
		effOnikujiBushouParam_     = SceneResources.load<GameObject>( "Eff_Onikuji_BushoParam" );
		// Scales the card prefabs against a 720-pixel reference height. For example, ScreenHeight
		// 1080 gives 0.667 and ScreenHeight 720 gives 1.
		float scale = 720.0f / (float)ServiceLocator<Configs>.Instance.ScreenHeight;
		effOnikuji2D_if_Card_.transform.localScale = new Vector3(scale, scale, 1f);
		effOnikuji2D_if_Card_Short_.transform.localScale  = new Vector3(scale, scale, 1f);
		effOnikujiCardParam_.transform.localScale = new Vector3(scale, scale, 1f);
		
		// シーン開始をフェードインします
		ServiceLocator<Fader>.Instance.play(0.0f, 0.5f);

		// BGM 再生開始
		startBgm();
		// First UI refresh. At this point master_ exists, so updateInfo can call master_.update in
		// menu mode.
		update();
	}
	
	void createMenu(onikujiWork.OnikujiType type) {
		// The prefab comes from menuHash_, which callbackLoadSoul fills; this must not run before
		// that callback.
		activeMenu_ = ((GameObject)Instantiate(menuHash_[type])).GetComponent<onikujiSlave>();
		Vector3 menuPos = activeMenu_.transform.localPosition;
		menuPos.x += 0.1f; // ワークフレームのビルドインオブジェクトとの差別化
		activeMenu_.transform.localPosition = menuPos;
		activeMenu_.init(type, work);
	}

	/// <summary>
	/// Unity per-frame hook. Its only work is to release the input lock that onBackButton set, one
	/// frame later.
	/// </summary>
	void Update () {
		// バックボタン処理
		if (onBackButton_ == true) {
			// Clearing on_ here reopens handlers that onBackButton locked, so a second back press
			// can't act in the same frame.
			on_ = false;
			onBackButton_ = false;
		}
		// 抽選の実行
		if (!isPlay_) {
			return;
		}
	}

	private void startBgm() {
		ServiceLocator<SoundPlayer>.Instance.bgmPlayStream("music_utility", 1f);
	}
	private void stopBgm() {
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(1f);
	}
	/// <summary>
	/// Back handler in menu mode. With a launcher shortcut set it returns to the previous scene;
	/// otherwise it opens the Launcher window.
	/// </summary>
	private void onBackScene() {
		if (on_) return;
		if (ServiceLocator<LauncherManager>.Instance.IsShortCut()) {
			// ショートカット機能
			ServiceLocator<SoundPlayer>.Instance.sePlay( "se078");
			ServiceLocator<LauncherManager>.Instance.ClearShortCut(LauncherManager.ShortCut.onikuji);

			// BGM 再生停止
			stopBgm();
			// 前のシーンへ遷移します
			StreamingSceneChanger ssc = ServiceLocator<StreamingSceneChanger>.Instance;
			string prevScene_name = ssc.PrevSceneName;
			// Falls back to "politic" when the previous scene is empty, this scene or deck, so
			// back never returns here or to deck.
			if (prevScene_name == string.Empty || prevScene_name=="onikuji" || prevScene_name=="deck") {
				prevScene_name = "politic";
			}
			Debug.Log("@ onBackScene : goto (" + prevScene_name + ")");
			ServiceLocator<StreamingSceneChanger>.Instance.process(prevScene_name, 0.25f, null);

		} else {
			// Buttons and on_ stay locked while the Launcher window is open.
			EnableButtonAll(false);
			// サウンドの再生
			ServiceLocator<SoundPlayer>.Instance.sePlay( "se005");
			OnLauncher();
		}
	}

	private void OnLauncher()
	{
		Hashtable args = new Hashtable();
		args.Add("Script", name);
		args.Add("Message", "TerminateScene");
		ServiceLocator<WindowController>.Instance.create(
			"Launcher",
			string.Empty,
			args,
			true,
			false,
			false,
			delegate(WindowController.WindowResult result)
			{
				// Buttons are re-enabled only on an ok result.
				if (result.id == WindowController.WindowResultId.ok) {
					EnableButtonAll(true);
				}
			}
			);
	}

	/// <summary>
	/// Receives the "TerminateScene" message named in OnLauncher's arguments; it only logs.
	/// </summary>
	public void TerminateScene()
	{
		Debug.Log("onikuji is TerminateScene");
	}

	private void onDeck() {
		if (on_) return;
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005");

		// BGM 再生停止
		stopBgm();
		// Records deck as the shortcut before leaving, so LauncherManager holds it when the deck
		// scene runs.
		ServiceLocator<LauncherManager>.Instance.SetShortCut(LauncherManager.ShortCut.deck);
		ServiceLocator<StreamingSceneChanger>.Instance.process("deck", 0.25f, null);
	}
	#region onikuji_menu
	/// <summary>
	/// Central refresh, called after every mode change. It sets which buttons show, rewrites the
	/// lot labels and fits the cameras.
	/// </summary>
	void update() {
		setSceneButton();
		updateInfo();
		// 画面解像度に対するカメラサイズの均等化
		float ratio = (float)Screen.width / (float)Screen.height;
		// Width/height ratio picks the ortho size. 1920x1080 (1.78) gives 360, 960x640 (exactly
		// 1.5) gives 375 and 1024x768 (1.33) gives 420.
		if (ratio > 1.5) {
			AdjustResolution(360f);
		} else if (ratio == 1.5f) {
			AdjustResolution(375f);
		} else {
			AdjustResolution(420f);
		}

		// 武将数を表示
		numBusho_.SetActiveRecursively(true);
	}
	void updateInfo() {

		// Every label is blanked first, so in menu mode the lot buttons show no text.
		lot1_g.Text = string.Empty;
		lot5_g.Text = string.Empty;
		lot100_g.Text = string.Empty;
		lot1Price_g.Text = string.Empty;
		lot5Price_g.Text =string.Empty;
		lot100Price_g.Text =string.Empty;
		if (onikujiWork.Mode_ == onikujiWork.OnikujiMode.sel) {

			MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;

			// 1連抽選
			lot1_g.color = lot1Price_g.color = (work.isLot(onikujiWork.Type_, 1)) ? work.enableLot_g : work.disableLot_g;
			// work.isLot decides both the label colour and whether the button responds, for the
			// current type and count.
			menuLot1Button_g.controlIsEnabled        = (work.isLot(onikujiWork.Type_, 1))     ? true : false;
			lot1_g.Text = messageTable.getMessage("ONIKUJI_MSG_LOT_1");
			lot1Price_g.Text = master_.getLotPriceText(1);

			// Example: getMaxDraw 5 keeps 5 and uses message "ONIKUJI_MSG_LOT_5". Values 0, 1 or
			// 30 fall outside 2..10 and become 10.
			drawCnt_ = work.getMaxDraw(onikujiWork.Type_);
			if(drawCnt_ > 10 || drawCnt_<2){
				drawCnt_ = 10 ;
			}

			lot5_g.color = lot5Price_g.color = (work.isLot(onikujiWork.Type_, drawCnt_))    ? work.enableLot_g : work.disableLot_g;
			menuLot5Button_g.controlIsEnabled      = (work.isLot(onikujiWork.Type_, drawCnt_))   ? true : false;
			lot5_g.Text = messageTable.getMessage("ONIKUJI_MSG_LOT_" + drawCnt_.ToString());
			lot5Price_g.Text = master_.getLotPriceText(drawCnt_);

			// The 100-draw label is greyed unless isLot allows 100 draws and enable100Lot_ is set.
			lot100_g.color = lot100Price_g.color = (work.isLot(onikujiWork.Type_, lot100Count_)) && (enable100Lot_) ? work.enableLot_g : work.disableLot_g;
			lot100_g.Text = messageTable.getMessage("ONIKUJI_MSG_LOT_100");
			lot100Price_g.Text = master_.getLotPriceText(lot100Count_);

			// activeMenu_ is set by createMenu before Mode_ becomes sel, so it is non-null on this
			// path.
			activeMenu_.update();
		} else if (onikujiWork.Mode_ == onikujiWork.OnikujiMode.menu) {
			master_.update();
		}
	}

	public void onMenuSelect(onikujiWork.OnikujiType type) {
		// Mode_ is changed before update so setSceneButton shows the sel-mode buttons.
		onikujiWork.Mode_ = onikujiWork.OnikujiMode.sel;

		// メニュー選択SEの再生
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se105");

		Debug.Log("@@ onMenuSelect");
		createMenu(type);
		// The master's UI camera is unregistered while a slave menu is open; clearActiveMenu
		// registers it again.
		master_.unregistUICamera();
		update();
	}

	void clearActiveMenu() {
		// The object is deactivated first because Destroy only takes effect at the end of the
		// frame.
		activeMenu_.gameObject.SetActiveRecursively(false);
		Destroy(activeMenu_.gameObject);
		activeMenu_  = null;
		onikujiWork.Mode_ = onikujiWork.OnikujiMode.menu;
		master_.registUICamera();
	}
	void setSceneButton() {
		// シーン遷移系ボタン
		enableSceneButtonAll(false);
		switch (onikujiWork.Mode_) {
		case onikujiWork.OnikujiMode.menu:
			enableSceneButton(backSceneButton_g, true );
			// In menu mode the back button leaves the scene; in sel mode it calls onBackButton,
			// which returns to the menu.
			setBackButtonCallback("onBackScene");
			enableSceneButton(deckButton_g, true);

			break;
		case onikujiWork.OnikujiMode.sel:
			enableSceneButton(backSceneButton_g, true );
			setBackButtonCallback("onBackButton");
			enableSceneButton(deckButton_g, true);

			enableSceneButton(menuItemListButton_g, true );
			
			enableSceneButton(menuLot1Button_g, true);
			enableSceneButton(menuLot5Button_g, true);
			break;
		case onikujiWork.OnikujiMode.lot1: // fall-thru
		case onikujiWork.OnikujiMode.lot5: // fall-thru
		case onikujiWork.OnikujiMode.lot100:
			break;
		}
	}

	void setBackButtonCallback(string callback) {
		backSceneButton_g.methodToInvoke = callback;
	}
	
	/// <summary>
	/// Back, deck and item list toggle only their own object; the lot buttons toggle recursively so
	/// their SpriteText children follow.
	/// </summary>
	void enableSceneButtonAll(bool visible) {
		backSceneButton_g.gameObject.active = visible;
		deckButton_g.gameObject.active = visible;
		menuItemListButton_g.gameObject.active     = visible;

		menuLot1Button_g.gameObject.SetActiveRecursively(visible);
		menuLot5Button_g.gameObject.SetActiveRecursively(visible);
		menuLot100Button_g.gameObject.SetActiveRecursively(visible);

	}

	public void EnableButtonAll(bool enable) {
		// on_ is the inverse of enable. Disabling all buttons therefore also makes every handler
		// that checks on_ return at once.
		on_ = !enable;
		backSceneButton_g.controlIsEnabled      = enable;
		deckButton_g.controlIsEnabled           = enable;
		menuItemListButton_g.controlIsEnabled     = enable;
		menuLot1Button_g.controlIsEnabled        = enable;
		menuLot5Button_g.controlIsEnabled        = enable;
	}

	void enableSceneButton(UIButton button, bool visible) {
		button.gameObject.active = visible;
		button.gameObject.SetActiveRecursively(visible);
	}

	private bool onBackButton_ = false;

	/// <summary>
	/// on_ is set before the mode check, so input stays locked until the next Update even when
	/// nothing else happens.
	/// </summary>
	void onBackButton() {
		if (on_) return;
		on_ = true;
		onBackButton_ = true;

		if (onikujiWork.Mode_ != onikujiWork.OnikujiMode.sel) {
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005");

		// Order matters: the slave menu is terminated, the soul label is moved back by
		// MenuOffsetX, then clearActiveMenu sets menu mode so update shows the master.
		activeMenu_.term();
		Vector3 labelPos = master_.soul_limit_normal_g.transform.localPosition;
		labelPos.x -= onikujiSlave.MenuOffsetX;
		master_.soul_limit_normal_g.transform.localPosition = labelPos;
		clearActiveMenu();
		master_.soul_limit_normal_g.gameObject.SetActiveRecursively(false);
		master_.setMenuText(true);
		update();
	}
	private void onItemListButton() {
		if (on_) return;
		EnableButtonAll(false);
		Debug.Log("@@ onItemListButton");
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005");
		// work.htmlType_ is indexed by the current type. The callback re-enables buttons whatever
		// flag it receives.
		HTMLOnikuzi.callHTML(work.htmlType_[onikujiWork.Type_], itemListButtonCallback);
	}
	
	void itemListButtonCallback(bool flg) {
		EnableButtonAll(true);
	}

	private void onLot1() {
		if (on_) return;
		if (onikujiWork.Mode_ != onikujiWork.OnikujiMode.sel) {
			return;
		}
		// Repeats the isLot check from updateInfo, so a press can't start a draw work does not
		// allow.
		if (!work.isLot(onikujiWork.Type_, 1)) {
			return;
		}

		ServiceLocator<SoundPlayer>.Instance.sePlay("se105");
		onikujiWork.Mode_ = onikujiWork.OnikujiMode.lot1;
		initLot(1);
	}

	void onLot5() {
		if (on_) return;
		if (onikujiWork.Mode_ != onikujiWork.OnikujiMode.sel) {
			return;
		}
		// drawCnt_ is the value updateInfo last computed, matching the label on the button.
		if (!work.isLot(onikujiWork.Type_, drawCnt_)) {
			return;
		}

		ServiceLocator<SoundPlayer>.Instance.sePlay("se105");
		onikujiWork.Mode_ = onikujiWork.OnikujiMode.lot5;
		initLot(drawCnt_);
	}
	void onLot100() {
		if (onikujiWork.Mode_ != onikujiWork.OnikujiMode.sel) {
			return;
		}
		if (!work.isLot(onikujiWork.Type_, lot100Count_)) {
			return;
		}
		// enable100Lot_ is initialised true and is not changed in this class.
		if (!enable100Lot_) {
			return;
		}

		ServiceLocator<SoundPlayer>.Instance.sePlay("se105");
		onikujiWork.Mode_ = onikujiWork.OnikujiMode.lot100;
		initLot(lot100Count_);
	}

	void execLot(int cnt) {
		// Casts Type_ to the OnikujiLot enum and passes its name as the lot type string; work
		// calls startEffect once the draw is ready.
		string type = ((onikujiWork.OnikujiLot)onikujiWork.Type_).ToString();
		work.executeLot(type, cnt, new System.Action<int>(startEffect));
	}

	void initLot(int cnt) {
		EnableButtonAll(false);
		// playCnt_ and playIndex_ must be set before execLot, because startEffect reads playCnt_
		// to decide on a result window.
		playCnt_  = cnt;
		playIndex_  = 0;

		menuLot1Button_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		menuLot5Button_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		menuLot100Button_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		execLot(cnt);
	}

	void termLot() {

		// Reverses initLot: buttons unlocked, tap collider hidden, sel mode restored, then a
		// refresh and an asset cache flush.
		EnableButtonAll(true);
		colliderButton_.gameObject.active = false;
		onikujiWork.Mode_ = onikujiWork.OnikujiMode.sel;

		menuLot1Button_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		menuLot5Button_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		menuLot100Button_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		update();
		ServiceLocator<AssetCache>.Instance.unloadFlush();
	}
	#endregion

	#region onikuji_animation
	void startEffect(int no) {
		update();
		// The counter is created on first use and reused for later draws and runs.
		if (effCounter_ == null) {
			GameObject effCount = (GameObject)Instantiate(effOnikuji_Count_Num_);
			effCounter_ = effCount.GetComponent<onikujiCountNum>();
			effCounter_.gameObject.SetActiveRecursively(false);
		}
		isShortcut_ = false;

		// ゲーム一時停止ボタンを有効化
		colliderButton_.gameObject.active = true;
		(colliderButton_.collider as BoxCollider).size = new Vector3(Screen.width, Screen.height, 1);

		// イベント開始
		startLotLongPrize(work.getPrize(0));
		if (playCnt_ > 1) {
			resWindow_ = work.createResultWindow();
			resWindow_.setSkipFunc(new OnikujiResultWindow.SkipFunc(skip));
		}
	}
	void setLotCount() {
		if (playCnt_ < 1) {
			return;
		}
		string lotNo;
		// Shown number is 1-based. Counts under 10 get an "a" prefix, so index 2 gives "a3" and
		// index 11 gives "12".
		int cnt = playIndex_ + 1;
		if (cnt < 10) {
			lotNo = "a" + cnt.ToString();
		} else {
			lotNo = cnt.ToString();
		}
		effCounter_.gameObject.SetActiveRecursively(true);
		effCounter_.init(lotNo);
	}
	void terminateLotPlay() {
		ServiceLocator<SoundPlayer>.Instance.seStopAll();
		master_.updateBushouNum();
		// Example: a 5-draw run reaches here with index 0 and count 5, moving to index 1 and count
		// 4. After the fifth prize the count is 0 and the run ends.
		playIndex_++;
		playCnt_--;
		if (playCnt_ > 0) {
			startLotShortPrize(work.getPrize(playIndex_));
		} else {
			if (resWindow_ != null) {
				resWindow_.closeWindow();
				resWindow_ = null;
			}
			termLot();
		}
	}

	/// <summary>
	/// Null checks make this callable whenever effects may already be gone. A character effect is
	/// released before it is destroyed.
	/// </summary>
	void destroyEffect() {
		if (eff3D_ != null) {
			Destroy(eff3D_);
			eff3D_ = null;
		}
		if (eff2D_ != null) {
			Destroy(eff2D_);
			eff2D_ = null;
		}
		if (effWaku_ != null) {
			Destroy(effWaku_);
			effWaku_ = null;
		}
		if (effMain_ != null) {
			onikujiChara oc = effMain_.GetComponent<onikujiChara>();
			if (oc != null) {
				oc.release();
			}
			Destroy(effMain_);
			effMain_ = null;
		}
		if (effParam_ != null) {
			Destroy(effParam_);
			effParam_ = null;
		}
	}
	
	void startLotLongPrize(onikujiWork.PrizeData prizeData) {
		visibleParam_ = false;
		// 結果データの解析
		// マスク、背景、抽選演出、パラメータの生成
		eff3D_ = (GameObject)Instantiate(effOnikuji3D_);
		eff2D_ = (GameObject)Instantiate(effOnikuji2D_);
		effWaku_  = (GameObject)Instantiate(effOnikujiWaku_);

		// 100連発のときは 別演算
		if (onikujiWork.Mode_ == onikujiWork.OnikujiMode.lot100) {
			effMain_ = null;
			effParam_ = null;
			colliderButton_.gameObject.active = false;
			StartCoroutine("Long100Effect");

			return;
		}

		// 抽選演出、結果パラの生成
		if (prizeData.charaIndex < 0) {
			GameObject effChara = (GameObject)Instantiate(effOnikuji2D_if_Card_);
			// 来たパラメータによって指定する
			effChara.GetComponent<onikujiCard>().init(prizeData.id, null);
			effMain_ = effChara;
			GameObject effParams = (GameObject)Instantiate(effOnikujiCardParam_);
			effParams.GetComponent<onikujiParamCard>().init(prizeData);
			effParam_ = effParams;
		} else {
			GameObject effChara = (GameObject)Instantiate(effOnikuji2D_if_Chara_);
			// 武将id
			onikujiWork.CharaData charaData = work.getChara(prizeData.charaIndex);
			effChara.GetComponent<onikujiChara>().init(charaData.baseId, delegate(Texture2D tex) {
					effParam_.GetComponent<onikujiParam>().setNameTexture(tex);
				});
			effMain_ = effChara;

			GameObject effParams = (GameObject)Instantiate(effOnikujiBushouParam_);
			effParams.GetComponent<onikujiParam>().init(charaData);
			effParam_ = effParams;
		}
		// Parameters stay hidden until waitParamEffect shows them.
		effParam_.SetActiveRecursively(false);

		setLotCount();
		StartCoroutine("LongEffect");
	}

	void startLotShortPrize(onikujiWork.PrizeData prizeData) {
		// マスク、背景、抽選演出、パラメータの生成
		eff3D_ = (GameObject)Instantiate(effOnikuji3D_Short_);
		eff2D_ = (GameObject)Instantiate(effOnikuji2D_Short_);
		effWaku_    = (GameObject)Instantiate(effOnikujiWaku_);
		// 抽選演出、結果パラの生成
		if (prizeData.charaIndex < 0) {
			GameObject effChara = (GameObject)Instantiate(effOnikuji2D_if_Card_Short_);
			// 来たパラメータによって指定する
			effChara.GetComponent<onikujiCard>().init(prizeData.id, null);
			effMain_ = effChara;

			GameObject effParams = (GameObject)Instantiate(effOnikujiCardParam_);
			effParams.GetComponent<onikujiParamCard>().init(prizeData);
			effParam_ = effParams;
		} else {
			GameObject effChara = (GameObject)Instantiate(effOnikuji2D_if_Chara_Short_);
			// 武将id
			onikujiWork.CharaData charaData = work.getChara(prizeData.charaIndex);
			effChara.GetComponent<onikujiChara>().init(charaData.baseId, delegate(Texture2D tex) {
					effParam_.GetComponent<onikujiParam>().setNameTexture(tex);
				});
			effMain_ = effChara;

			GameObject effParams = (GameObject)Instantiate(effOnikujiBushouParam_);
			effParams.GetComponent<onikujiParam>().init(charaData);
			effParam_ = effParams;
		}
		effParam_.SetActiveRecursively(false);

		setLotCount();
		StartCoroutine("ShortEffect");

	}
	
	IEnumerator waitParamEffect() {
		// Polls once per frame until visibleParam_ is set.
		while (!visibleParam_) {
			yield return null;
		}
		// Only the long 3D effect's clone name matches here, so the short 3D effect stays until
		// destroyEffect.
		if(eff3D_.name=="Eff_Onikuji_3D(Clone)" && eff3D_ != null) {
			Destroy(eff3D_);
			eff3D_ = null;
		}

		yield return new WaitForSeconds(0.6f);
		effParam_.SetActiveRecursively(true);
	}

	/// <summary>
	/// Timeline: counter shown, parameters reveal at 4.6 s (4 s plus 0.6 s), and the draw ends at 7
	/// s.
	/// </summary>
	IEnumerator LongEffect() {
		effCounter_.gameObject.SetActiveRecursively(true);
		yield return new WaitForSeconds(4.0f);
		visibleParam_ = true;
		isShortcut_ = true;
		StartCoroutine("waitParamEffect");

		yield return new WaitForSeconds(3.0f);
		StopCoroutine("waitParamEffect");

		destroyEffect();
		terminateLotPlay();
	}

	/// <summary>
	/// Timeline: parameters reveal at 0.6 s and the draw ends at 3 s.
	/// </summary>
	IEnumerator ShortEffect() {
		effCounter_.gameObject.SetActiveRecursively(true);
		visibleParam_ = true;
		StartCoroutine("waitParamEffect");

		yield return new WaitForSeconds(3.0f);
		StopCoroutine("waitParamEffect");

		destroyEffect();
		terminateLotPlay();
	}

	/// <summary>
	/// Before isShortcut_ is set, it replaces the long effect with the short version of prize 0.
	/// After that, it ends the current draw once its parameters are visible.
	/// </summary>
	public void shortCut() {
		if (isShortcut_) {
			if (effParam_ != null && effParam_.active) {
				StopCoroutine("LongEffect");
				StopCoroutine("ShortEffect");
				StopCoroutine("waitParamEffect");
				destroyEffect();
				terminateLotPlay();
			}
		} else {
			if (!isShortcut_) {
				StopCoroutine("LongEffect");
				StopCoroutine("waitParamEffect");
				destroyEffect();
				startLotShortPrize(work.getPrize(0));
				isShortcut_ = true;
			}
		}
		new WaitForEndOfFrame();
	}

	/// <summary>
	/// Stops every effect coroutine by name and ends the run immediately, skipping the remaining
	/// prizes.
	/// </summary>
	public void skip() {
		// コルーチンをすべて止める
		StopCoroutine("LongEffect");
		StopCoroutine("ShortEffect");
		StopCoroutine("Long100Effect");
		StopCoroutine("waitParamEffect");
		// 生成物をすべて消す
		destroyEffect();
		// 再生中のSEを止める
		ServiceLocator<SoundPlayer>.Instance.seStopAll();
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		resWindow_ = null;
		master_.updateBushouNum();
		termLot();
	}

	/// <summary>
	/// 画面解像度に対するカメラサイズの均等化
	/// </summary>
	void  AdjustResolution(float orthoSize)
	{
		// GlobalCamera、WinCamera、MainCamera 以外の OrthoGraphic カメラのサイズを変更する
		Camera[] cameras = FindObjectsOfType(typeof(Camera)) as Camera[];
		
		// Only orthographic cameras are resized, and those named GlobalCamera, WinCamera or
		// MainCamera are left unchanged.
		foreach(Camera sceneCamera in cameras)
		{
			if(sceneCamera.isOrthoGraphic
				&&(sceneCamera.name != "GlobalCamera")
				&&(sceneCamera.name != "WinCamera")
				&&(sceneCamera.name != "MainCamera"))
			{
				sceneCamera.orthographicSize = orthoSize;

			}
		}
	}

	// 抽選数表示の解像度調整
	public static void AdjustEffCountNum(GameObject countObject) {
		// Gap from 16:9. 1920x1080 gives 0 (no move), 1024x768 gives 0.444 (x decreases by about
		// 102), and screens wider than 16:9 give a negative gap and no move.
		float aspectGap = 1.7777778f - (float)Screen.width/(float)Screen.height;
		if (0 < aspectGap) {
			Vector3 pos = countObject.transform.localPosition;
			pos.x -= aspectGap * 230.0f;
			countObject.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// For 100 draws: counter hidden, a 4-second wait, then the result window switches to results
	/// and skip ends the run. resWindow_ exists because playCnt_ is 100.
	/// </summary>
	IEnumerator Long100Effect() {
		effCounter_.gameObject.SetActiveRecursively(false);
		yield return new WaitForSeconds(4.0f);
		visibleParam_ = false;
		isShortcut_ = true;

		resWindow_.toResult();

		skip();
	}
	#endregion
	#region onikuji_member
	/// <summary>
	/// Serializable so menuResource_ can be filled in the inspector, one entry per menu type.
	/// </summary>
	[System.Serializable]
	public class resorceTable {
		public onikujiWork.OnikujiType type_;
		public string                  resourceName_;
		
	}
	public resorceTable[]  menuResource_;

	/// <summary>
	/// Built in callbackLoadSoul from menuResource_ and read by createMenu.
	/// </summary>
	Dictionary<onikujiWork.OnikujiType, GameObject> menuHash_ = null;

	GameObject eff3D_     = null;
	GameObject eff2D_     = null;
	GameObject effMain_   = null;
	GameObject effParam_  = null;
	GameObject effWaku_   = null;
	/// <summary>
	/// Effect instances for the current draw; destroyEffect clears them.
	/// </summary>
	onikujiCountNum effCounter_ = null;

	/// <summary>
	/// Inspector references. SetupSp repositions numBusho_, soulLimitMessage_ and notesBase_ for
	/// the layout.
	/// </summary>
	public UIButton   colliderButton_      = null;
	public GameObject numBusho_            = null;
	public SpriteText soulLimitMessage_    = null;
	public GameObject notesBase_    = null;
	
	/// <summary>
	/// Input lock read by the handlers; EnableButtonAll and onBackButton set it, and Update
	/// releases the back lock.
	/// </summary>
	bool on_ = false;
	/// <summary>
	/// Set by LongEffect and ShortEffect to let waitParamEffect reveal the parameters.
	/// </summary>
	bool visibleParam_ = false;
	bool enable100Lot_ = true;
	#endregion

}
