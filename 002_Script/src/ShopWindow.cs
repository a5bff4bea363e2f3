/*
 * Runs the shop window: one PageObject holds the paging state, and one of three ShopUpdate
 * strategies (build, support, national power), held in shopUpdate_, fills the current page and
 * returns how many item objects it made. Awake creates the strategies, and setup must run next
 * because it creates pageObj_, prepares drafts and inventory, resets to the build strategy, wires
 * the back button and spawns the MinoOyaji character with a greeting voice. Paging, sorting and
 * jumping broadcast deleteItem to clear the old item objects, then let the strategy repopulate.
 * Closing plays a farewell voice chosen by minoCloseType_g before the close coroutine starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopWindow : WindowBase
{
	public SpriteText pageText_g;
	public UIButton sortButton_g;

	private GameObject closeButton_g;
	public ShopCategory category_g;
	public UIButton nextButton_g;
	public UIButton prevButton_g;
	public UIButton topButton_g;
	public UIButton bottomButton_g;
	public SpriteText buildingCount_g;

	/// <summary>
	/// Paging state shared with every strategy. It stays null until setup runs, so update, jump and
	/// the page buttons depend on setup having run first.
	/// </summary>
	private PageObject pageObj_ = null;
	private ShopUpdateBuild shopUpdateBuild_ = null;
	private ShopUpdateSupport shopUpdateSupport_ = null;
	private ShopUpdateNationalPower shopUpdateNationalPower_ = null;
	/// <summary>
	/// The active strategy, always one of the three objects built in Awake. changeCategory swaps
	/// it, and setup resets it to the build strategy.
	/// </summary>
	private ShopUpdate shopUpdate_ = null;
	//項目数
	private int itemCnt_ = 0;

	/// <summary>
	/// Zero offset passed to every strategy update call; nothing in this class changes it.
	/// </summary>
	private Vector2 	offset_ = new Vector2(0, 0);
	/// <summary>
	/// Null until createMinoOyaji runs in setup, yet closeWindow and absoluteKill read its
	/// component.
	/// </summary>
	private GameObject minoOyaji_ = null;

	/// <summary>
	/// Index from 0 to voiceMax_g - 1 into minoVoice_; plus one, it also becomes the suffix of the
	/// voice asset URL.
	/// </summary>
	public int voiceRand_g;
	/// <summary>
	/// Chooses the farewell voice in closeWindow. createMinoOyaji sets it to minoCloseNone, and
	/// minoOyajiVoice changes it for the Calling and Attack scenes.
	/// </summary>
	private minoCloseType_ minoCloseType_g;

	/// <summary>
	/// Each strategy gets a reference to this window, and build is the default until setup or
	/// changeCategory picks again.
	/// </summary>
	void Awake()
	{
		shopUpdateBuild_ = new ShopUpdateBuild(this);
		shopUpdateSupport_ = new ShopUpdateSupport(this);
		shopUpdateNationalPower_ = new ShopUpdateNationalPower(this);
		shopUpdate_ = shopUpdateBuild_;
		itemCnt_ = 0;
		//ミノおやじページを表示する一番最初に挨拶セリフボイス再生するための処理
		//ウィンドウを閉じずにページ移動時にボイスを再生しないように
		ServiceLocator<WebApiClient>.Instance.isOpenShop=false;
	}

	//キャラクタ追加
	public const int voiceMax_g = 4;

	/// <summary>
	/// Needs at least voiceMax_g entries, because Random.Range with int bounds excludes the upper
	/// bound and so yields 0 to 3.
	/// </summary>
	private static string[] minoVoice_ = new string[] {
		"vse038_5_020101",
		"vse038_5_020102",
		"vse038_5_020103",
		"vse038_5_020104",
	};
	/// <summary>
	/// The character is parented under the window camera, so the position below is in that camera's
	/// local space. When the strategy reports a new item, NormalGreeting plays; otherwise
	/// FirstGreeting plays.
	/// </summary>
	private void createMinoOyaji()
	{
		
		minoOyaji_ =  (GameObject)Instantiate(SceneResources.load<GameObject>("MinoOyaji"));
		GameObject frontCameraObj = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.gameObject;
		minoOyaji_.transform.parent = frontCameraObj.transform;
		Vector3 pos = new Vector3(-418, -16, 3000.05f);
		minoOyaji_.transform.localPosition = pos;
		minoOyaji_.GetComponent<MinoOyaji>().ParentWindow=this.transform;
		
		//声のキャラ選択
		voiceRand_g =  Random.Range(0, voiceMax_g);
		if(shopUpdate_.IsNewItem())
		{//NEWアイテムの有無で挨拶を切り替える
			minoOyajiVoice(NavigatorVoiceTableAccessor.VoiceScene.NormalGreeting);
		}
		else
		{
			minoOyajiVoice(NavigatorVoiceTableAccessor.VoiceScene.FirstGreeting);
		}
		minoCloseType_g = minoCloseType_.minoCloseNone;
	}

	/// <summary>
	/// Snapshot of the recommendation setting, taken in setup.
	/// </summary>
	public bool EnableRecommendedFlag { get; set ; }

	/// <summary>
	/// Order matters here: pageObj_ must exist before the strategy's init receives it, and the
	/// strategy must be initialised before createMinoOyaji asks it for new items. Returns true in
	/// every case.
	/// </summary>
	public override bool setup(WindowController.WindowParameter winParam)
	{
		pageObj_ = ServiceLocator<PageController>.Instance.Create(0, 1);

		//建築ドラフトをあらかじめ下げておく
		Hashtable draftList = (Hashtable)winParam.hash["DraftList"];
		ServiceLocator<BuildingDrafts>.Instance.init(draftList);

		ServiceLocator<PoliticItemInventory>.Instance.setup();
		//オススメ表示のFlagを保持
		EnableRecommendedFlag = PoliticOperator.Instance.IsEnableShopRecommendation;

		settingWindow(winParam.id);

		// Forces the draft category on every setup, whatever category was active before.
		shopUpdate_ = shopUpdateBuild_;
		shopUpdate_.init(pageObj_, winParam.hash);

		// The button calls onClose by its name as a string, so renaming onClose breaks the back
		// button with no compiler error.
		GameObject backObj = GlobalButton.CreateBackButton(this.transform, this, "onClose");
		closeButton_g = GlobalButton.GetButton(backObj).gameObject;
		GlobalButton.LayoutRightBottom(backObj);
		
		//SEを鳴らす
		ServiceLocator<SoundPlayer>.Instance.sePlay("se002");
		createMinoOyaji();

		PoliticMap politicMap = PoliticMap.Instance;
		//ボタンに対応していない場合にボタンを処理しない
		if(!politicMap.Operator.ButtonManager.getLockStatus(PoliticButtonManager.ButtonType.mypage))
		{
			string[] buttonNames = new string[]{ "IjyuButton_kari", "KinkeiButton_kari" ,"KosyouButton_kari"};
			for(int i = 0; i < 3 ; i++)
			{
				Transform buttonTransform = this.transform.FindChild(buttonNames[i]);
				UIButton button         = buttonTransform.GetComponent<UIButton>();
				UIButton button2        = button.GetComponent<UIButton>();
				button2.SetControlState(UIButton.CONTROL_STATE.DISABLED);//ボタンを無効にする
			}
		}

		return true;
	}

	/// <summary>
	/// Points every EZScreenPlacement child at the window camera so their screen anchoring uses
	/// that camera rather than another one.
	/// </summary>
	void Start()
	{
		Camera cam = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera;
		// シーン上のEZ UIを取得しX軸,Y軸の基準をセットしたカメラにする.
		EZScreenPlacement[] screenPlacements = GetComponentsInChildren<EZScreenPlacement>();
		// EZScreenPlacement をカメラで初期化
		foreach ( EZScreenPlacement sp in screenPlacements ) {
			sp.SetCamera( cam );
		}
	}
	
	private void settingWindow(string id)
	{
	}
	
	/// <summary>
	/// Redraws the current page number through jump, passing the strategy's recommendedUpdate_
	/// flag.
	/// </summary>
	public void update()
	{
		jump(pageObj_.NowPageNo, shopUpdate_.recommendedUpdate_);
	}
	
	/// <summary>
	/// For count 12 and max 30, the label reads the message text followed by "12 / 30".
	/// </summary>
	private void updateBuildCount(int count, int max)
	{
		buildingCount_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_BUILDINGS_COUNT") + count.ToString() + " / " + max.ToString();
	}
	
	/// <summary>
	/// Button states are set first, then the strategy rebuilds the page and the returned count goes
	/// into itemCnt_. The support item fetch starts only when the build strategy is active and
	/// recommendedUpdate is true.
	/// </summary>
	private void updatePage(int now, int max, bool recommendedUpdate)
	{
		_updatePage(now, max);
		itemCnt_ = shopUpdate_.update(pageObj_, offset_, recommendedUpdate);
		UserStatus userStatus = Singleton<UserStatus>.Instance;
		int count = userStatus.TotalBuildingCount;
		int maxBuildingCount = userStatus.MaxBuildingCount;
		updateBuildCount( count, maxBuildingCount);

		//支援施設のアイテム取得
		if(shopUpdate_ == shopUpdateBuild_ && recommendedUpdate)
		{
			// Started by name, so the string must match the coroutine method below.
			StartCoroutine("updateSupportItem");
		}
	}

	/// <summary>
	/// Yields one frame at a time until the inventory reports IsSetup (setup started it), then lets
	/// the build strategy load support items.
	/// </summary>
	public IEnumerator updateSupportItem()
	{
		while(!ServiceLocator<PoliticItemInventory>.Instance.IsSetup)
		{
			yield return 0;
		}
		shopUpdateBuild_.updateSupportItem();
	}

	/// <summary>
	/// On page 1 of 3, for example, prev and top are disabled while next and bottom are enabled.
	/// </summary>
	private void _updatePage(int now, int max)
	{
		pageText_g.Text = now.ToString() + " / " + max.ToString();
		if(!pageObj_.isPrev())
		{
			prevButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			topButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		else
		{
			prevButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			topButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		
		if(!pageObj_.isNext())
		{
			nextButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			bottomButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		else
		{
			nextButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			bottomButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
	}
	
	/// <summary>
	/// Refreshes the current page without moving it. Unlike updatePage, it skips the building count
	/// and the support item fetch.
	/// </summary>
	public void update(bool recommendedUpdate)
	{
		if(itemCnt_ > 0)
		{
			gameObject.BroadcastMessage("deleteItem", recommendedUpdate);
		}
		itemCnt_ = shopUpdate_.update(pageObj_, offset_, recommendedUpdate);
		_updatePage(pageObj_.NowPageNo, pageObj_.MaxPageNum);
	}
	
	/// <summary>
	/// When next() fails, as on the last page, no sound plays and nothing is redrawn. Old items are
	/// deleted only if the last update created any.
	/// </summary>
	private void onNextPageButtonClicked()
	{
		//ボタンSE 鳴らしたい場合はこれ使って
		if(pageObj_.next())
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			if(itemCnt_ > 0){
				gameObject.BroadcastMessage("deleteItem", false);
			}
				updatePage(pageObj_.NowPageNo, pageObj_.MaxPageNum, false);
		}
	}
	
	private void onPrevPageButtonClicked()
	{
		//ボタンSE 鳴らしたい場合はこれ使って
		if(pageObj_.prev())
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			if(itemCnt_ > 0){
				gameObject.BroadcastMessage("deleteItem", false);
			}
				updatePage(pageObj_.NowPageNo, pageObj_.MaxPageNum, false);
		}
	}
	
	/// <summary>
	/// Uses the same pattern as the next and prev buttons, with the target page set to 1.
	/// </summary>
	private void onTopPageButtonClicked()
	{
		if(pageObj_.jump(1))
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			if(itemCnt_ > 0){
				gameObject.BroadcastMessage("deleteItem", false);
			}
				updatePage(pageObj_.NowPageNo, pageObj_.MaxPageNum, false);
		}
	}
	
	/// <summary>
	/// Jumps to the last page. MaxPageNum is read before the jump, so it is the count at click
	/// time.
	/// </summary>
	private void onBottomPageButtonClicked()
	{
		if(pageObj_.jump(pageObj_.MaxPageNum))
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			if(itemCnt_ > 0){
				gameObject.BroadcastMessage("deleteItem", false);
			}
				updatePage(pageObj_.NowPageNo, pageObj_.MaxPageNum, false);
		}
	}
	
	/// <summary>
	/// Clears old items when the page moved, or when there are no pages left but items remain (for
	/// example, a list that shrank to empty). updatePage runs in every case, so a failed jump still
	/// redraws the current page.
	/// </summary>
	public void jump(int no, bool recommendedUpdate)
	{
		if(pageObj_.jump(no))
		{
			if(itemCnt_ > 0){
				gameObject.BroadcastMessage("deleteItem", recommendedUpdate);
				itemCnt_ = 0;
			}
		}
		else if(pageObj_.MaxPageNum == 0 &&
			itemCnt_ > 0)
		{
			gameObject.BroadcastMessage("deleteItem", recommendedUpdate);
			itemCnt_ = 0;
		}
		
		updatePage(pageObj_.NowPageNo, pageObj_.MaxPageNum, recommendedUpdate);
	}
	
	/// <summary>
	/// The old strategy's onClose runs before the swap. An id outside the three cases keeps the
	/// current strategy but still re-inits it, with a null hash rather than the window parameters.
	/// No page redraw happens here.
	/// </summary>
	private void changeCategory(ShopCategory.ShopCategoryID id)
	{
		Debug.Log("ShopWindow::changeCategory() : " + id);
		if(shopUpdate_ != null)
			shopUpdate_.onClose();
		//ボタンSE 鳴らしたい場合はこれ使って
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		
		GameObject backObj = null;
		switch(id)
		{
		case ShopCategory.ShopCategoryID.draft:
			shopUpdate_ = shopUpdateBuild_;
			break;
		case ShopCategory.ShopCategoryID.support:
			shopUpdate_ = shopUpdateSupport_;
			break;
		case ShopCategory.ShopCategoryID.national_power:
			shopUpdate_ = shopUpdateNationalPower_;
			break;
		}
		
		if(backObj == null)
		{
			shopUpdate_.init(pageObj_, null);
		}
	}
	
	private void changeClassify(ShopClassify.ShopClassifyId id)
	{
		//ボタンSE 鳴らしたい場合はこれ使って
		ServiceLocator<SoundPlayer>.Instance.sePlay("se020");
		shopUpdate_.changeClassify(pageObj_, id);
	}
	
	/// <summary>
	/// Sorting resets the view to page 1, but only when setSort reports a change.
	/// </summary>
	public void onSortButtonClicked(ShopUpdate.ShopSortType sortType)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		if(shopUpdate_.setSort(sortType))
		{
			jump(1, shopUpdate_.recommendedUpdate_);
		}
	}
	
	/*
	* ウィンドウを閉じる
	*/
	private void onClose()
	{
		// The strategy is closed before the result is set and the window is closed.
		if(shopUpdate_ != null)
			shopUpdate_.onClose();
		result_.id = WindowController.WindowResultId.close;
		closeWindow();
	}
	
	public void onSelectedItemFunc(ShopItemObject itemObj)
	{
		// The chosen item's id is returned as the result name with an ok result.
		result_.id = WindowController.WindowResultId.ok;
		result_.name = itemObj.ShopItemId;
		closeWindow();
	}
	
	public void onNavigatorChange()
	{
		// Ignored while a scene change is already running, so repeated taps cannot start a second
		// transition.
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning){
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		ServiceLocator<WindowController>.Instance.removeAll();
		ServiceLocator<StreamingSceneChanger>.Instance.process("navigatorChange", 0.5f,null);
		//WindowResultを持っていなため別機構を使い判定
		ServiceLocator<WebApiClient>.Instance.isOpenShop=true;
	}
	
	public void onEmigrate()
	{
		// Same guard as onNavigatorChange.
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
		{
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		//引越し画面へ行けるショートカットのため戻れる
		ServiceLocator<LauncherManager>.Instance.SetShortCut(LauncherManager.ShortCut.mypage);
		ServiceLocator<WindowController>.Instance.removeAll();
		endScene("mypage", "profile", "05_emigrate", false);
		//WindowResultを持っていなため別機構を使い判定
		ServiceLocator<WebApiClient>.Instance.isOpenShop=true;
	}
	
	public void onCastleTown()
	{
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
		{
			return;
		}
		
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		//城下町のショートカットのため戻れる
		ServiceLocator<LauncherManager>.Instance.SetShortCut(LauncherManager.ShortCut.mypage);
		ServiceLocator<WindowController>.Instance.removeAll();
		endScene("mypage", "profile", "02_castleTown", false);
		//WindowResultを持っていなため別機構を使い判定
		ServiceLocator<WebApiClient>.Instance.isOpenShop=true;
	}
	
	/// <summary>
	/// シーンを終了させる。
	/// </summary>
	/// <param name="nextSceneName">移動するシーン</param>
	/// <param name="subSceneName">移動するサブシーン</param>
	/// <param name="categoryName">移動するカテゴリ</param>
	/// <param name="stopBGM">true:BGM停止)</param>
	private void endScene(string nextSceneName, string subSceneName, string categoryName, bool stopBGM)
	{
		// When PoliticOperator.IsOperated is true, endScene returns at once and no scene change
		// starts.
		if(PoliticOperator.IsOperated)
		{
			return;
		}
		
		GameObject map = GameObject.Find("map");
		if(null != map)
		{
			PoliticMap politicMap = map.GetComponent<PoliticMap>();
			if(null != politicMap)
			{
				// Any building still reporting a freezing state blocks the scene change.
				int freezingCount = politicMap.BuildingList.getFreezingBuildingCount();
				if(0 != freezingCount)
				{
					return; //アニメ中は移動しない
				}
			}
		}
		StatusView statusView = (ServiceLocator<GloabalObjectRead>.Instance.StatusObject).GetComponent<StatusView>();
		statusView.setTimerView(false);
		
		PoliticGainResourceObject[] gainResource = FindObjectsOfType(typeof(PoliticGainResourceObject)) as PoliticGainResourceObject[];
		foreach(PoliticGainResourceObject gainEffect in gainResource)
		{
			Destroy(gainEffect.gameObject); //リソース取得演出非表示
		}
		
		if(stopBGM)
		{
			ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.25f);
		}
		
		ServiceLocator<StreamingSceneChanger>.Instance.process(nextSceneName, subSceneName, categoryName, 0.25f, null);
	}
	
	/// <summary>
	/// Buy is set by the Calling scene and BuyToBuild by the Attack scene.
	/// </summary>
	private enum minoCloseType_
	{
		minoCloseNone,
		minoCloseBuy,
		minoCloseBuyToBuild,
	}
	
	/*
	* ウィンドウを閉じる
	*/
	public void closeWindow()
	{
		// Only None and Buy play a farewell voice, so BuyToBuild closes silently.
		switch(minoCloseType_g)
		{
		case minoCloseType_.minoCloseBuy:
			minoOyajiVoice(NavigatorVoiceTableAccessor.VoiceScene.TenkaStart);
			break;
		case minoCloseType_.minoCloseNone:
			minoOyajiVoice(NavigatorVoiceTableAccessor.VoiceScene.GenkiStart);
			break;
		}

		MinoOyaji MO = minoOyaji_.GetComponent<MinoOyaji>();
		MO.term();

		// Starts the close coroutine by name with a zero argument, after the character has been
		// told to term.
		StartCoroutine("close", 0.0f);
	}
	
	/// <summary>
	/// The result carries the build type and amount, and the close sound effect is switched off
	/// before closing.
	/// </summary>
	public void buyToBuild(string buildTypeId, int amount)
	{
		result_.id = WindowController.WindowResultId.buyToBuild;
		result_.name = buildTypeId;
		result_.num = amount;
		IsCloseSePlay = false;
		closeWindow();
	}
	
	private void onikujiCallback(WindowController.WindowResult result)
	{
	}
	
	private void tacticsCallback(WindowController.WindowResult result)
	{
	}
	
	//ミノおやじを画面から消す[ウィンドウ削除の際に挟みこむ]
	public override void absoluteKill()
	{
		// The character is ended before the base kill removes the window.
		MinoOyaji MO = minoOyaji_.GetComponent<MinoOyaji>();
		MO.term();
		base.absoluteKill();
	}
	
	public void minoOyajiVoice(NavigatorVoiceTableAccessor.VoiceScene scene)
	{
		//ボイス再生なしなら無視する
		Configs conf = ServiceLocator<Configs>.Instance;
		// Returning here also skips the close-type update below, so with voice off minoCloseType_g
		// stays as set in createMinoOyaji.
		if(conf.VoiceSetting == Configs.SwitchType.Off)
		{
			return;	
		}
		
		if(scene == NavigatorVoiceTableAccessor.VoiceScene.Calling)
		{
			minoCloseType_g = minoCloseType_.minoCloseBuy;
		}
		else if(scene == NavigatorVoiceTableAccessor.VoiceScene.Attack)
		{
			minoCloseType_g = minoCloseType_.minoCloseBuyToBuild;
		}
		ArrayList voiceFileNames = Singleton<NavigatorVoiceTableAccessor>.Instance.getVoiceFileNames(minoVoice_[voiceRand_g],scene);
		if(voiceFileNames==null){return;}
		int index = 0;
		string fileName = voiceFileNames[index].ToString();
		// Drops the last seven characters of the first file name and appends voiceRand_g + 1. With
		// voiceRand_g = 2, for example, a 20-character name keeps its first 13 characters plus
		// "3".
		string url = fileName.Remove(fileName.Length-7,7)+(voiceRand_g+1).ToString();
		url = AssetPathConverter.convertUnity3dUrl(url);
		// The load is asynchronous. A null clip is ignored; otherwise the clip plays at volume 1.0
		// when it arrives.
		ServiceLocator<AsyncAssetLoader>.Instance.load(url, fileName, "", (AudioClip result) => {
			if(result == null){
				return;
			}
			ServiceLocator<SoundPlayer>.Instance.voicePlay(result, 1.0f);
		});
	}
}
