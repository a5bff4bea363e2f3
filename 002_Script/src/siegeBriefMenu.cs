/*
 * Drives the siege briefing top menu as a frame-by-frame phase machine. Update waits for the event
 * information overlay, asks the server for the briefing, then builds the day results, both country
 * panels, the background effect and the buttons, and idles. Button callbacks never set the phase
 * themselves: they disable the buttons and raise requestGoAhead_, requestGoBack_ or
 * requestGoDeck_, which the idle phase turns into a phase. Server replies and dialog callbacks
 * arrive asynchronously and write phase_ directly, so Update parks in a wait phase while they are
 * pending. Going ahead first checks that every siege deck has a first character and then enters,
 * unless desc_ already reports an entry.
 */
using System.Collections;
using UnityEngine;

/**
 * SIEGE_039
 * 出陣 > トップメニュー
 */
public class siegeBriefMenu : MonoBehaviour
{
	private const string defaultSE = "se005";

	/// <summary>
	/// States of the menu, each handled by one case in Update; the *Wait phases and wait do nothing
	/// and leave the next change to an asynchronous callback.
	/// </summary>
	private enum Phase
	{
		info = 0,
		init,
		initWait,

		setup,

		idle,
		checkDeck,
		checkDeckWait,
		warning,
		warningWait,
		goEnter,
		goAhead,
		goBack,
		goDeck,
		wait,
	}

	/// <summary>
	/// Attacker and defender country panels and the day result panel, created in setup and
	/// destroyed in OnDestroy.
	/// </summary>
	private GameObject attack_;
	private GameObject diffence_;
	private GameObject dayInfo_;
	private GameObject effect_;
	private siegeBriefBg bg_;
	private siegeBriefMenuDesc desc_;

	/// <summary>
	/// Mirrors the last setButtonStatus call; every button callback returns early while it is
	/// false, so only one request can be pending at a time.
	/// </summary>
	private bool isEnableButton_;
	/// <summary>
	/// Raised by button callbacks and consumed by the idle phase in Update.
	/// </summary>
	private bool requestGoBack_;
	private bool requestGoAhead_;
	private bool requestGoDeck_;

	private Phase phase_;
	private const int playerDeckIndex_ = 0;

	private SoundPlayer soundPlayer_;

	// SE005_17
	enum RankingButtonKind
	{
		Normal,
		Blue,
		Red,
		Num
	};

	/// <summary>
	/// Prefabs indexed by RankingButtonKind (Normal, Blue, Red), plus the text prefab; all four are
	/// loaded on the first intantiateRankingButton call.
	/// </summary>
	private GameObject[] prefabRedRanking_;
	private GameObject prefabFont18_;
	/// <summary>
	/// Non-null while the ranking sub panel is open; it keeps viewRankingButton and
	/// hideRankingButton from opening or closing the panel twice.
	/// </summary>
	private MakeMiscComponent.SubPanel subpanel_ = null;
	/// <summary>
	/// Parent of the six sub panel buttons; it sits at MakeMiscComponent.invisibleScreenPos_ while
	/// the panel is closed.
	/// </summary>
	private GameObject rankingButtonRoot_;

	/// <summary>
	/// Resets the flags and phase and instantiates the info, attacker info and defender info
	/// prefabs under this object, before Start and the first Update.
	/// </summary>
	void Awake()
	{
		soundPlayer_ = ServiceLocator<SoundPlayer>.Instance;
		
		desc_ = new siegeBriefMenuDesc();

		isEnableButton_ = true;
		requestGoBack_ = requestGoAhead_ = requestGoDeck_ = false;
		phase_ = Phase.info;

		Vector3 pos;
		Configs.LayoutType layout = ServiceLocator<Configs>.Instance.Layout;

		GameObject infoPrefab = SceneResources.load<GameObject>("info");
		GameObject infoObj = Instantiate(infoPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		infoObj.transform.parent = this.transform;

		infoPrefab = SceneResources.load<GameObject>("infoAttacker");
		infoObj = Instantiate(infoPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		infoObj.transform.parent = this.transform;

		infoPrefab = SceneResources.load<GameObject>("infoDefence");
		// The loaded prefab is renamed so that its clone is called "infoDiffence(Clone)", which is
		// the path setup looks up to show the player side marker for the defender.
		infoPrefab.name = "infoDiffence";
		infoObj = Instantiate(infoPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		infoObj.transform.parent = this.transform;
	}

	// Use this for initialization
	void Start()
	{
		// StatusObject may be null; the my page link and the timer are turned off only when it
		// exists.
		GlobalCamera camera = ServiceLocator<GloabalObjectRead>.Instance.StatusObject;
		if (camera != null) {
			StatusView status = camera.GetComponent<StatusView>();
			status.enableGotoMypage(false);
			status.setTimerView(false);		// 攻防タイマーが常時稼働しているので時間非表示
		}
	}

	void OnDestroy()
	{
		if (null != attack_) {
			Destroy(attack_) ; attack_ = null ;
		}
		if (null != diffence_) {
			Destroy(diffence_) ; diffence_ = null ;
		}
		if (null != dayInfo_) {
			Destroy(dayInfo_) ; dayInfo_ = null ;
		}
	}

	// Update is called once per frame
	void Update()
	{
		// 出陣中以外になっていたら戻る. programmerミス対策
		if (Phase.info != phase_ && Phase.wait != phase_) {
			// Skipping info and wait keeps this check from cutting into the opening event
			// information or a scene change already started. Any other phase, including the waits
			// for the deck check and the warning window, is sent to goBack.
			if (!Singleton<SiegeBriefDataCache>.Valid || !Singleton<SiegeBriefDataCache>.Instance.IsOpen) {
				phase_ = Phase.goBack;
			}
		}

		switch (phase_) {
			// Waits frame by frame until StatusView exists. The event information callback then
			// picks init or goBack by the same cache check, and wait holds the phase until that
			// callback fires.
			case Phase.info:
				if (null != StatusView.Instance) {
					StatusView.Instance.setupEventInformation(delegate{
						if (Singleton<SiegeBriefDataCache>.Valid && Singleton<SiegeBriefDataCache>.Instance.IsOpen) {
							phase_ = Phase.init;
						} else {
							phase_ = Phase.goBack;
						}
					});
					phase_ = Phase.wait;
				}
				break;

			case Phase.init:
				// init only queues the request; its reply sets setup, so wait holds until then.
				init();
				phase_ = Phase.wait;
				break;
			case Phase.setup:
				// A false result leaves the phase at setup, so setup is called again on the next
				// frame.
				if (setup()) {
					ServiceLocator<Fader>.Instance.play(0.0f, 0.5f);		// フェード.
					soundPlayer_.bgmPlayStream("music_operation", 0.0f);
					phase_ = Phase.idle;
				}
				break;
			// The checks run in this order, so when several flags are set in one frame the last
			// match wins: ahead over back over deck. The deck branch also drops a pending back
			// request.
			case Phase.idle:
				if (requestGoDeck_) {
					requestGoBack_ = false;
					phase_ = Phase.goDeck;
				}
				if (requestGoBack_) {
					requestGoBack_ = false;
					phase_ = Phase.goBack;
				}
				if (requestGoAhead_) {
					requestGoAhead_ = false;
					// When desc_.IsEntry is true, the deck check and the siegeEnter request are
					// skipped and the scene goes straight to vsSetting_Siege.
					if (!desc_.IsEntry) {
						phase_ = Phase.checkDeck;
					} else {
						phase_ = Phase.goAhead;
					}
				}
				break;

			case Phase.checkDeck:
				// siegeDeck's reply moves the phase to goEnter or warning; checkDeckWait does
				// nothing until then.
				siegeDeck();
				phase_ = Phase.checkDeckWait;
				break;
			case Phase.checkDeckWait:
				break;

			case Phase.warning:
				// The window's close callback re-enables the buttons and returns to idle, so the
				// player can press decide again.
				createWaringWindow();
				phase_ = Phase.warningWait;
				break;
			case Phase.warningWait:
				// windows側操作待ち
				break;

			case Phase.goEnter:
				// siegeEnter's reply replaces wait with goAhead.
				siegeEnter();
				phase_ = Phase.wait;
                break;
			case Phase.goAhead:
				changeScene("vsSetting_Siege");
				phase_ = Phase.wait;
				break;
			case Phase.goBack:
				changeScene("politic");
				phase_ = Phase.wait;
				break;
			case Phase.goDeck:
				// The deck shortcut is recorded with the launcher manager before leaving for the
				// deck scene.
				ServiceLocator<LauncherManager>.Instance.SetShortCut(LauncherManager.ShortCut.deck);
				changeScene("deck");
				phase_ = Phase.wait;
				break;

			case Phase.wait:
				break;
		}
	}

	///////////////////////////////////////////////////////////
	// 最初に開いた時にRPC関数.
	private void init()
	{
		// Queues the briefing request. The reply Hashtable is parsed into desc_, and setup later
		// reads Day, Stage, Winner, Attacker, Defender and Role from it.
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
			WebApiClient webapi = (WebApiClient)sender;

			webapi.siegeBrief(delegate(object result) {
				desc_.setup( (Hashtable)result );
				phase_ = Phase.setup;
			});
		});
	}

	/// <summary>
	/// Builds the day panel from desc_: the current day index, the stage name, then three day
	/// slots. Slot i shows name frame i and, as its result, "fighting" when i equals desc_.Day,
	/// else desc_.Winner[i]. With Day 1, slot 0 shows Winner[0], slot 1 shows fighting and slot 2
	/// shows Winner[2]. Missing children or sprites are skipped, and the method always returns
	/// true.
	/// </summary>
	private bool setupDayInfo()
	{
		GameObject dayInfoPrefab = SceneResources.load<GameObject>("infoDay");
		dayInfo_ = Instantiate(dayInfoPrefab, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
		dayInfo_.transform.parent = this.transform;

		string childPath = "";
		Transform ct;
		PackedSprite sp;

		// 攻防日を取得.
		ct = dayInfo_.transform.FindChild("dayIndex");
		if (null != ct) {
			sp = ct.GetComponent<PackedSprite>();
			if (null != sp) {
				sp.PlayAnim(desc_.Day);
			}
		}
		ct = dayInfo_.transform.FindChild("dayName");
		if (null != ct) {
			sp = ct.GetComponent<PackedSprite>();
			if (null != sp) {
				sp.PlayAnim(desc_.Stage);
			}
		}

		for (int i = 0; i < 3; ++i) {
			childPath = string.Format("day{0}/dayName", i);
			ct = dayInfo_.transform.FindChild(childPath);
			if (null != ct) {
				sp = ct.GetComponent<PackedSprite>();
				if (null != sp) {
					sp.PlayAnim(i);
				}
			}
			childPath = string.Format("day{0}/dayResult", i);
			ct = dayInfo_.transform.FindChild(childPath);
			if (null != ct) {
				sp = ct.GetComponent<PackedSprite>();
				if (null != sp) {
					if (desc_.Day == i) {
						sp.PlayAnim("fighting");
					} else {
						sp.PlayAnim(desc_.Winner[i]);
					}
				}
			}
		}

		return true;
	}

	/**
	 * 必要な情報を集めて表示を構築.
	 */
	private bool setup()
	{
		if (!setupDayInfo()) {
			return false;
		}

		Vector3 pos;
		Configs config = ServiceLocator<Configs>.Instance;
		Configs.LayoutType layout = config.Layout;

		// bg is a child already present under this object; its texture is chosen by stage name.
		bg_ = transform.FindChild("bg").GetComponent<siegeBriefBg>();
		if (null == bg_) {
			return false;
		}
		bg_.requestLoadTexture(desc_.Stage);

		// 攻防ステージによって変わる.
		GameObject effectPrefab = SceneResources.load<GameObject>("eff_Siege_Back_Fire_Root");
		if (null == effectPrefab) {
			return false;
		}
		effect_ = Instantiate(effectPrefab) as GameObject;
		effect_.transform.parent = transform;
		// The effect is raised by half the difference between 720 and the screen height and pushed
		// back to z 200; a height of 640 gives y = (720 - 640) / 2 = 40.
		effect_.transform.localPosition = new Vector3(0.0f, (float)((720 - ServiceLocator<Configs>.Instance.ScreenHeight) / 2), 200.0f);


		////////////////////
		// 右側の勢力: 攻撃側.
		GameObject infoPrefab = SceneResources.load<GameObject>("country");
		if (null == infoPrefab) {
			return false;
		}

		// The Low layout pulls the attacker panel in to x 230 instead of 300; the defender below
		// mirrors it at -230 or -300.
		switch (layout) {
			case Configs.LayoutType.Low: pos = new Vector3( 230.0f, 0.0f, 0.0f ) ; break ;
			default:									pos = new Vector3( 300.0f, 0.0f, 0.0f ) ; break ;
		}

		attack_ = Instantiate(infoPrefab, pos, Quaternion.identity) as GameObject;
		attack_.transform.parent = this.transform;
		attack_.name = "attacker";
		siegeBriefCountryInfo infoAttacker = attack_.GetComponent<siegeBriefCountryInfo>();
		// Attacker holds the main country at index 0 and the sub country at index 1; the defender
		// has a single country and an empty sub id.
		infoAttacker.countryId_ = desc_.Attacker[0];
		infoAttacker.subContryId_ = desc_.Attacker[1];
		infoAttacker.setup(infoAttacker.countryId_, infoAttacker.subContryId_);
		// 味方を表示するならこっち.
		if ("attacker" == desc_.Role) {
			Transform c = transform.FindChild("infoAttacker(Clone)/playerSide");
			if (null != c) {
				PackedSprite sp = c.GetComponent<PackedSprite>();
				sp.hideAtStart = false;
				sp.Hide(false);
				sp.enabled = true;
				sp.Setup(sp.width, sp.height);
			}
		}
		////////////////////

		////////////////////
		// 左側の勢力: 防衛側.
		switch (layout) {
			case Configs.LayoutType.Low: pos = new Vector3( -230.0f, 0.0f, 0.0f ) ; break ;
			default:									pos = new Vector3( -300.0f, 0.0f, 0.0f ) ; break ;
		}

		diffence_ = Instantiate(infoPrefab, pos, Quaternion.identity) as GameObject;
		diffence_.transform.parent = this.transform;
		diffence_.name = "diffence";
		siegeBriefCountryInfo infoDiffence = diffence_.GetComponent<siegeBriefCountryInfo>();
		infoDiffence.countryId_ = desc_.Defender;
		infoDiffence.subContryId_ = string.Empty;
		infoDiffence.setup(infoDiffence.countryId_, infoDiffence.subContryId_);
		// 味方を表示するならこっち.
		if ("defender" == desc_.Role) {
			Transform c = transform.FindChild("infoDiffence(Clone)/playerSide");
			if (null != c) {
				PackedSprite sp = c.GetComponent<PackedSprite>();
				sp.hideAtStart = false;
				sp.Hide(false);
				sp.enabled = true;
				sp.Setup(sp.width, sp.height);
			}
		}
		////////////////////

		Transform buttonRoot = transform.FindChild("button");

		////////////////////
		GameObject buttonObject = GlobalButton.CreateNonLayoutDecideButton(buttonRoot, this, "callbackButtonDecide");
		GlobalButton.GetButton(buttonObject).SetAnchor(SpriteRoot.ANCHOR_METHOD.BOTTOM_CENTER);
		buttonObject.name = "ButtonDecide";

		GameObject placement = MakeMiscComponent.makeEZScreenPlacement(buttonObject.transform, buttonObject.name + "_placement");
		EZScreenPlacement ez = placement.GetComponent<EZScreenPlacement>();
		ez.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_CENTER;
		ez.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_BOTTOM;
		ez.renderCamera = Camera.mainCamera;
		ez.PositionOnScreen();
		
		// ボタン
		buttonObject = GlobalButton.CreateBackButton(buttonRoot, this, "callbackButtonCancel");
		buttonObject.name = "ButtonCancel";
		GlobalButton.LayoutRightBottom(buttonObject);
		////////////////////

		///////////////
		// SE005_17
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;

		// 別階層に移動
		rankingButtonRoot_ = new GameObject("rankingButtonRoot");
		rankingButtonRoot_.transform.position = MakeMiscComponent.invisibleScreenPos_;
		rankingButtonRoot_.transform.parent = buttonRoot.parent;
		Transform subButtonRoot = rankingButtonRoot_.transform;



		// This button stays in the "button" group, 120 units below the top edge and pinned to the
		// screen right; pressing it calls viewRankingButton.
		UIButton viewRankingButton = intantiateRankingButton(RankingButtonKind.Normal, "RankingButtonDisp", buttonRoot, "viewRankingButton");
		viewRankingButton.transform.localPosition = new Vector3(0, (float)(ServiceLocator<Configs>.Instance.ScreenHeight / 2 - 120), 0);
		viewRankingButton.Text = messageTable.getMessage("SP_MSG_SIEGE_RANKING");
		viewRankingButton.SetAnchor(SpriteRoot.ANCHOR_METHOD.MIDDLE_RIGHT);
		viewRankingButton.spriteText.transform.localPosition = new Vector3(-viewRankingButton.width / 2, 0, -1);
		placement = MakeMiscComponent.makeEZScreenPlacement(viewRankingButton.transform, viewRankingButton.name + "_placement");
		ez = placement.GetComponent<EZScreenPlacement>();
		ez.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_RIGHT;
		ez.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.NONE;
		ez.renderCamera = Camera.mainCamera;
		ez.PositionOnScreen();

		// The six sub panel buttons form a grid. Column x -280 is blue defender, 0 is normal and
		// 280 is red attacker; row y 60 holds the rankings and row y -60 holds the rewards and the
		// vs list.
		UIButton totalRankingButton = intantiateRankingButton(RankingButtonKind.Normal, "RankingButtonTotal", subButtonRoot, "callbackButtonTotalRanking");
		totalRankingButton.transform.localPosition = new Vector3(0, 60, 0);
		totalRankingButton.Text = messageTable.getMessage("SIEGE_MSG_TOTAL_RANKING");

		UIButton attackButton = intantiateRankingButton(RankingButtonKind.Red, "RankingButtonAttack", subButtonRoot, "callbackButtonAttackRanking");
		attackButton.transform.localPosition = new Vector3(280, 60, 0);
		attackButton.Text = messageTable.getMessage("SIEGE_MSG_ATTACK_RANKING");

		UIButton attackRewardButton = intantiateRankingButton(RankingButtonKind.Red, "RewardButtonAttack", subButtonRoot, "callbackButtonAttackReward");
		attackRewardButton.transform.localPosition = new Vector3(280, -60, 0);
		attackRewardButton.Text = messageTable.getMessage("SIEGE_MSG_ATTACK_REWARD");

		UIButton diffenceButton = intantiateRankingButton(RankingButtonKind.Blue, "RankingButtonDiffence", subButtonRoot, "callbackButtonDiffenceRanking");
		diffenceButton.transform.localPosition = new Vector3(-280, 60, 0);
		diffenceButton.Text = messageTable.getMessage("SIEGE_MSG_DIFFENCE_RANKING");

		UIButton diffenceRewardButton = intantiateRankingButton(RankingButtonKind.Blue, "RewardButtonDiffence", subButtonRoot, "callbackButtonDiffenceReward");
		diffenceRewardButton.transform.localPosition = new Vector3(-280, -60, 0);
		diffenceRewardButton.Text = messageTable.getMessage("SIEGE_MSG_DIFFENCE_REWARD");

		UIButton vsListButton = intantiateRankingButton(RankingButtonKind.Normal, "ButtonVsList", subButtonRoot, "callbackButtonVsList");
		vsListButton.transform.localPosition = new Vector3(0, -60, 0);
		vsListButton.Text = messageTable.getMessage("SIEGE_MSG_VS_LIST");

		// The deck button comes from its own prefab, sits at the same height as the ranking
		// button, is pinned to the screen left and calls callbackButtonDeck.
		buttonObject = Instantiate(SceneResources.load<GameObject>("ButtonDeck")) as GameObject;
		buttonObject.transform.localPosition = new Vector3(0, (float)(ServiceLocator<Configs>.Instance.ScreenHeight / 2 - 120), 0 );
		buttonObject.transform.parent = buttonRoot;
		UIButton deckButton = buttonObject.GetComponent<UIButton>();
		deckButton.SetAnchor(SpriteRoot.ANCHOR_METHOD.MIDDLE_LEFT);
		placement = MakeMiscComponent.makeEZScreenPlacement(buttonObject.transform, buttonObject.name + "_placement");
		ez = placement.GetComponent<EZScreenPlacement>();
		ez.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT;
		ez.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.NONE;
		ez.renderCamera = Camera.mainCamera;
		ez.PositionOnScreen();
		deckButton.scriptWithMethodToInvoke = this;
		deckButton.methodToInvoke = "callbackButtonDeck";
		////////////////////
		
		return true;
	}

	/// <summary>
	/// Sets every UIButton under "button" to NORMAL or DISABLED and records the state in
	/// isEnableButton_, which the callbacks test.
	/// </summary>
	private void setButtonStatus(bool status)
	{
		UIButton.CONTROL_STATE st = (status) ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED;
		Transform root = transform.FindChild("button");
		UIButton[] b = root.GetComponentsInChildren<UIButton>();
		foreach (UIButton i in b) {
			i.SetControlState(st);
		}

		isEnableButton_ = status;
	}

	////////////////////////////////////////////////////////////////////
	private void siegeDeck()
	{
		// Fetches the player's decks and looks only at the "siege" table, where slot "0" of each
		// deck's "ids" must hold a character. A single deck whose slot "0" is "empty" or an empty
		// string sends the phase to warning; otherwise it goes to goEnter. With no siege decks the
		// loop never runs and entry goes ahead.
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
			WebApiClient webapi = (WebApiClient)sender;

			webapi.getDecks(delegate(object result) {
				Hashtable res = (Hashtable)result;
				Hashtable siegeDecks = (Hashtable)res["siege"];// デッキを取得
				bool enableEntry = true;// デッキにキャラを入れてるか調べる

				foreach (Hashtable dataTmp in siegeDecks.Values) {
					Hashtable cids = (Hashtable)dataTmp["ids"];
					string id = cids["0"].ToString();
					if ("empty" == id || string.Empty == id) {

						enableEntry = false;// 足りないのが居たら駄目
						break;
					}
				}

				if (enableEntry) {
					phase_ = Phase.goEnter;
				} else {
					phase_ = Phase.warning;
				}
			});
		});
	}

	////////////////////////////////////////////////////////////////////
	// 実際にリクエスト.
	private void siegeEnter()
	{
		// 攻防に出陣するかどうか
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
			WebApiClient webapi = (WebApiClient)sender;

			// The reply content is not read; any reply moves on to goAhead.
			webapi.siegeEnter(delegate(object result) {
				phase_ = Phase.goAhead;
			});
		});
	}

	////////////////////////////////////////////////////////////////////
	// 出陣するキャラクター揃ってませんよー
	private void createWaringWindow()
	{
		// The dialog text comes from the SIEGE_MSG_DECK_DIALOG code.
		Hashtable contents = new Hashtable()
		{
			{"DialogCode", "SIEGE_MSG_DECK_DIALOG"}
		};

		WindowController windowCtrl = ServiceLocator<WindowController>.Instance;
		windowCtrl.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, contents, true,
				false, false,
				delegate(WindowController.WindowResult result) {
					// リリース後.
					setButtonStatus(true);
					phase_ = Phase.idle;
				});
	}

	private void changeScene(string sceneName)
	{
		// Closes the ranking, reward and vs HTML views that may be open, fades the BGM out over
		// 0.25 s and starts the scene change with the same 0.25.
		HTMLRanking.close();
		HTMLReward.close();
		HTMLSiege.close();

		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.25f);
		ServiceLocator<StreamingSceneChanger>.Instance.process(sceneName, 0.25f);
	}


	/// <summary>
	/// Instantiates the prefab for kind, names it and parents it at the parent's origin, and wires
	/// its press to methodToInvoke on this component by name. A new text object is then added as
	/// the button's child and made its spriteText, so the Text the caller sets afterwards draws
	/// through it.
	/// </summary>
	private UIButton intantiateRankingButton(RankingButtonKind kind, string name, Transform parent, string methodToInvoke)
	{
		// The array is built once, and its order must match RankingButtonKind because kind is cast
		// to an index; Num has no slot here.
		if (prefabRedRanking_ == null)
		{
			prefabRedRanking_ = new GameObject[3];
			prefabRedRanking_[0] = SceneResources.load<GameObject>("btnRanking");
			prefabRedRanking_[1] = SceneResources.load<GameObject>("btnBlueRanking");
			prefabRedRanking_[2] = SceneResources.load<GameObject>("btnRedRanking");
			prefabFont18_ = SceneResources.load<GameObject>("font18");
		}

		GameObject p2 = prefabRedRanking_[(int)kind];
		GameObject buttonObj = Instantiate(p2, Vector3.zero, Quaternion.identity) as GameObject;
		UIButton button = buttonObj.GetComponent<UIButton>();

		button.gameObject.name = name;
		button.transform.parent = parent;
		button.transform.localPosition = Vector3.zero;

		button.scriptWithMethodToInvoke = this;
		button.methodToInvoke = methodToInvoke;

		button.SetCamera(Camera.mainCamera);

			// どうもテキストの描画順がボタンの前だと出して引っ込めてを繰り返すとテクスチャ異常が出るのと
			// 出したときにテキストの次に描画するオブジェクトがいないとテクスチャ異常が出るので
			// ボタンの後にテキストを追加する
		p2 = Instantiate(prefabFont18_, Vector3.zero, Quaternion.identity) as GameObject;
		p2.transform.parent = button.transform;
		p2.transform.localPosition = Vector3.zero;
		button.spriteText = p2.GetComponent<SpriteText>();

		return button;
	}

	/// <summary>
	/// Opens the sub panel by moving its root on screen at z -5 and wrapping it in a SubPanel whose
	/// close calls hideRankingButton. The status and option overlays are hidden while it is open.
	/// Unlike the other callbacks, it does not check isEnableButton_.
	/// </summary>
	public void viewRankingButton()
	{
		if (subpanel_ == null)
		{
			soundPlayer_.sePlay(defaultSE);
			rankingButtonRoot_.transform.position = new Vector3(0, 0, -5);
			subpanel_ = new MakeMiscComponent.SubPanel(rankingButtonRoot_, this, "hideRankingButton", null);

			ServiceLocator<GloabalObjectRead>.Instance.setStatusVisible(false);
			ServiceLocator<GloabalObjectRead>.Instance.setOptionVisible(false);
		}
	}
	
	public void hideRankingButton()
	{
		// Undoes viewRankingButton: releases the SubPanel, sends the root back to the hidden
		// position and shows the status and option overlays again.
		if (subpanel_ != null)
		{
			soundPlayer_.sePlay("se078");
			subpanel_.release();
			subpanel_ = null;

			rankingButtonRoot_.transform.position = MakeMiscComponent.invisibleScreenPos_;

			ServiceLocator<GloabalObjectRead>.Instance.setStatusVisible(true);
			ServiceLocator<GloabalObjectRead>.Instance.setOptionVisible(true);
		}
	}


	////////////////////
	// 決定ボタン
	private void callbackButtonDecide()
	{
		// The sound comes before the check, so it plays even while the buttons are disabled; every
		// callback below does the same.
		soundPlayer_.sePlay("se080");
		if (!isEnableButton_) {
			return;
		}

		Debug.Log("SIEGE: PUSH DECIDE");
		// The buttons stay disabled through the scene change; on the decide path only the warning
		// window turns them back on.
		setButtonStatus(false);
		requestGoAhead_ = true;
	}

	////////////////////
	// 戻るボタン
	private void callbackButtonCancel()
	{
		soundPlayer_.sePlay(defaultSE);
		if (!isEnableButton_) {
			return;
		}
		
		Debug.Log("SIEGE: PUSH CANCEL");
		setButtonStatus(false);
		// 戻る画面決定
		requestGoBack_ = true;
	}

	////////////////////
	// HTMLランキングボタン : 勢力戦総合ランキング
	private void callbackButtonTotalRanking()
	{
		soundPlayer_.sePlay(defaultSE);
		if (!isEnableButton_) {
			return;
		}
		Debug.Log("SIEGE: PUSH TOTAL RANKING");
		setButtonStatus(false);
		// The buttons stay disabled while the HTML ranking is open; its close callback re-enables
		// them whatever status it passes.
		HTMLRanking.callHTML_Siege(
				HTMLRanking.Siege.Both,
				delegate(bool status) {
					setButtonStatus(true);
				} );
	}

	////////////////////
	// HTMLランキングボタン : 勢力戦ランキング(攻)
	private void callbackButtonAttackRanking()
	{
		soundPlayer_.sePlay(defaultSE);
		if (!isEnableButton_) {
			return;
		}
		Debug.Log("SIEGE: PUSH ATTACK RANKING");
		setButtonStatus(false);
		// Same pattern as the total ranking, for the attacker side.
		HTMLRanking.callHTML_Siege(
				HTMLRanking.Siege.Attacker,
				delegate(bool status) {
					setButtonStatus(true);
				} );
	}

	////////////////////
	// HTMLランキングボタン : 勢力戦ランキング(防)
	private void callbackButtonDiffenceRanking()
	{
		soundPlayer_.sePlay(defaultSE);
		if (!isEnableButton_) {
			return;
		}
		Debug.Log("SIEGE: PUSH CANCEL RANKING");
		setButtonStatus(false);
		// Same pattern, for the defender side.
		HTMLRanking.callHTML_Siege(
				HTMLRanking.Siege.Defender,
				delegate(bool status) {
					setButtonStatus(true);
				} );

	}

	////////////////////
	// HTMLランキングボタン : 勢力戦報酬(攻)
	private void callbackButtonAttackReward()
	{
		soundPlayer_.sePlay(defaultSE);
		if (!isEnableButton_) {
			return;
		}
		Debug.Log("SIEGE: PUSH Attack Reward");
		setButtonStatus(false);
		// Same pattern, with the attacker personal reward table.
		HTMLReward.callHTML(
				RankingRewardTableAccessor.Category.SiegeAttacker_Personal,
				delegate(bool status) {
					setButtonStatus(true);
				} );
	}

	////////////////////
	// HTMLランキングボタン : 勢力戦報酬(防)
	private void callbackButtonDiffenceReward()
	{
		soundPlayer_.sePlay(defaultSE);
		if (!isEnableButton_) {
			return;
		}
		Debug.Log("SIEGE: PUSH Diffence Reward");
		setButtonStatus(false);
		// Same pattern, with the defender personal reward table.
		HTMLReward.callHTML(
				RankingRewardTableAccessor.Category.SiegeDefender_Personal,
				delegate(bool status) {
					setButtonStatus(true);
				} );

	}

	////////////////////
	// HTMLランキングボタン : vs情報.
	private void callbackButtonVsList()
	{
		soundPlayer_.sePlay(defaultSE);
		if (!isEnableButton_) {
			return;
		}
		Debug.Log("SIEGE: PUSH VS List");
		setButtonStatus(false);
		// Same pattern, for the vs list page.
		HTMLSiege.callHTML(
				delegate(bool status) {
					setButtonStatus(true);
				} );
	}

	private void callbackButtonDeck()
	{
		soundPlayer_.sePlay(defaultSE);
		if (!isEnableButton_) {
			return;
		}
		Debug.Log("SIEGE: PUSH DECK");
		setButtonStatus(false);
		// The idle phase consumes this flag and leaves for the deck scene with the deck shortcut.
		requestGoDeck_ = true;
	}
}
