/*
 * Keeps four boolean layers for each ButtonType and ANDs them in getStatus into one enabled state
 * per button: a base switch, an unlock flag, a character-appearance lock and a system-availability
 * flag. It pushes that state to the launcher and to the PoliticButton and StatusView components it
 * finds in setup. Update retries setup every frame until those objects exist, then re-applies
 * every button only after a setter has set isUpdate_. On other frames it rechecks only the battle
 * button, which the turf war cache can also disable. Setters therefore take effect on the next
 * frame. Unlock state converts to and from flagBtnUnlock bits through two static tables.
 */
using UnityEngine;
using System.Collections.Generic;


public class PoliticButtonManager : MonoBehaviour {
	/// <summary>
	/// max is a count marker rather than a button, so a new button added before it grows every
	/// per-button array automatically.
	/// </summary>
	public const int ButtonTotal_ = (int)ButtonType.max;
	/// <summary>
	/// Stays null until setup succeeds, and update() checks it before each use.
	/// </summary>
	private StatusView statusView_;
	private UserStatus userStatus_;
	private PoliticButton button_;
	/// <summary>
	/// Dirty flag that every setter raises; Update clears it and runs a full update() pass.
	/// </summary>
	private bool isUpdate_;
	private static bool isEnableVsBattle_ = true;
	public enum ButtonType {
		build,
		collect,
		harvest,
		quest,
		shop,
		inventry,
		move,
		battle,
		deck,
		kuji,
		produce,
		mypage,
		shopRecommendation,
		turfWar,
		strategy,
		friend,
		messageBoard,
		auction,
		nationalPolitic,
		errantry,
		presentBox,
		boosterShop,
		mailBox,
		siege,

		changeMap,
		screenShot,		// M0022: スクリーンショットボタン
		waterMap,
		giganticRaidBoss,	//巨獣討伐

		lesson,

		max,
	}

	private enum Phase {
		init,
		main,
	}

	// ボタン設定時に引く用
	protected bool[] buttonStatus_ = new bool[ButtonTotal_];
	// ロック状態ですー
	private bool[] lockStatus_ = new bool[ButtonTotal_];
	// キャラの登場時はロック
	private bool[] charaOverStatus_ = new bool[ButtonTotal_];
	// わかっていないものを埋めるためのステータスですー
	private bool[] systemStatus_ = new bool[ButtonTotal_];

	/// <summary>
	/// Name that PoliticButton uses for each button handled by update()'s default branch; a button
	/// with no entry there, such as friend, only reaches the launcher. checkBattle also reads the
	/// battle entry here, and boosterShop maps to "booster".
	/// </summary>
	protected static Dictionary<ButtonType, string> index2NameTable_ = new Dictionary<ButtonType, string> {
		{ ButtonType.build, "build" },
		{ ButtonType.collect, "collect" },
		{ ButtonType.harvest, "harvest" },
		{ ButtonType.quest, "quest" },
		{ ButtonType.shop, "shop" },
		{ ButtonType.inventry, "inventry" },
		{ ButtonType.move, "move" },
		{ ButtonType.battle, "battle" },
		{ ButtonType.deck, "deck" },
		{ ButtonType.kuji, "kuji" },
		{ ButtonType.produce, "produce" },
		{ ButtonType.boosterShop, "booster" },
		{ ButtonType.mailBox, "mailBox" },
		{ ButtonType.lesson, "lesson" },
	};

	private Phase phase_ = Phase.init;

	public void Awake()
	{
		init();
	}
	public void Update()
	{
		switch(phase_)
		{
		case Phase.init:
			// update() runs on every init frame even while setup fails, so changes from setters
			// still reach the launcher before the UI objects exist.
			if(setup())
			{
				phase_ = Phase.main;
			}
			isUpdate_ = false;
			update();
			break;
		case Phase.main:
			if(isUpdate_)
			{
				isUpdate_ = false;
				update();
			}
			else
			{
				// On idle frames only battle is rechecked, with caching, because the turf war
				// status can change without any setter being called.
				checkBattle(true);
			}
			break;
		default:
			break;
		}
	}
	/// <summary>
	/// Defaults: each base switch is on, and each character lock is released. Only presentBox and
	/// lesson start unlocked. Only shopRecommendation is system-enabled, so any other button stays
	/// off until setSystemStatus or setSystemStatusAll enables it.
	/// </summary>
	void init()
	{
		for(int i=0; i<ButtonTotal_; i++)
		{
			buttonStatus_[i] = true;
		}
		for(int i=0; i<ButtonTotal_; i++)
		{
			lockStatus_[i] = false;
		}
		// プレゼントボックスとレッスン
		lockStatus_[(int)ButtonType.presentBox] = true;
		lockStatus_[(int)ButtonType.lesson] = true;
		for(int i=0; i<ButtonTotal_; i++)
		{
			charaOverStatus_[i] = true;
		}
		for(int i=0; i<ButtonTotal_; i++)
		{
			systemStatus_[i] = false;
		}
		systemStatus_[(int)ButtonType.shopRecommendation] = true;
		isUpdate_ = true;
	}
	/// <summary>
	/// Returns false at the first missing object, so Update calls it again on the next frame; the
	/// container-specific layout below runs only on the successful call.
	/// </summary>
	bool setup()
	{
		GameObject buttonObject = global::Politic.PoliticButton;
		if(null == buttonObject)
		{
			return false;
		}
		button_ = buttonObject.GetComponent<PoliticButton>();
		if(null == button_)
		{
			return false;
		}
		GameObject statusObject = ServiceLocator<GloabalObjectRead>.Instance.StatusObject.gameObject;
		if(null == statusObject)
		{
			return false;
		}
		statusView_ = statusObject.GetComponent<StatusView>();
		if(null == statusView_)
		{
			return false;
		}
		userStatus_ = Singleton<UserStatus>.Instance;
		if( null == userStatus_ ) {
			return false;
		}

		if(ServiceLocator<Configs>.Instance.Container == Configs.ContainerType.ymbga && null != button_)
		{
			button_.setButtonHide("snapShot",true);
			button_.setButtonPosition("mainMap", new Vector3(-100,106,1));
			button_.setButtonPosition("subMap", new Vector3(-100,106,1));
		}

		return true;
	}
	/// <summary>
	/// Sends the combined state of each button to the launcher by index, then routes it to the
	/// matching UI. Event buttons use fixed slots 0 to 3: turfWar, strategy, siege and
	/// giganticRaidBoss.
	/// </summary>
	void update()
	{
		for(int i=0; i<ButtonTotal_; i++)
		{
			ButtonType button = (ButtonType)i;
			bool status = getStatus(button);
			ServiceLocator<LauncherManager>.Instance.SetStatus(i, status);
			switch(button)
			{
			case ButtonType.mypage:
				if(null != statusView_)
				{
					statusView_.enableGotoMypage(status);
				}
				break;
				
			case ButtonType.shopRecommendation:
				break;
				
			case ButtonType.battle:
				// Calls checkBattle with caching off so the battle button and stateCache_ are
				// refreshed even when the value looks unchanged.
				checkBattle(false);
				break;

			case ButtonType.turfWar:
				if(null != button_)
				{
					button_.eventButtonController_.setValid(status, 0);
				}
				break;
			case ButtonType.strategy:
				if(null != button_)
				{
					button_.eventButtonController_.setValid(status, 1);
				}
				break;

			case ButtonType.errantry:
				break;
			case ButtonType.siege:
				if(null != button_)
				{
					button_.eventButtonController_.setValid(status, 2);
				}
				break;
			case ButtonType.changeMap:
				if(null != button_)
				{
					setChangeMapButton(status);
				}
				break;
			case ButtonType.screenShot:
				if(null != button_)
				{
					button_.changeButtonStatus("snapShot", status);
				}
				break;
			case ButtonType.waterMap:
				break;

			case ButtonType.giganticRaidBoss:
				if(null != button_)
				{
					button_.eventButtonController_.setValid(status, 3);
				}
				break;

			default:
				if(null != button_ && index2NameTable_.ContainsKey((ButtonType)i))
				{
					button_.changeButtonStatus( index2NameTable_[(ButtonType)i], status);
				}
				break;
			}
		}
	}

	//! ランチャーの選択肢への設定
	// 反映を切り分けたりする用ですー
	public void SyncLauncherStatus() {
		for(int i=0; i<ButtonTotal_; i++)
		{
			ButtonType button = (ButtonType)i;
			bool status = getLockStatus(button);
			ServiceLocator<LauncherManager>.Instance.SetStatus(i, status);
		}
	}

	/// <summary>
	/// With three or more open maps, a single changeMap button replaces mainMap and subMap.
	/// Otherwise, once map user info is loaded, map 0 shows subMap and any other map shows mainMap.
	/// Before that, both get the status but neither is shown or hidden here.
	/// </summary>
	void setChangeMapButton(bool status)
	{
		if(PoliticMissionManager.OpenMapCount >= 3)
		{
			button_.SetActiveRecursively ("changeMap", true);
			button_.changeButtonStatus("changeMap", status);

			button_.SetActiveRecursively ("mainMap", false);
			button_.SetActiveRecursively ("subMap", false);
		}
		else
		{
			PoliticMap politicMapInstance = PoliticMap.Instance;
			if (null != politicMapInstance && politicMapInstance.UserInfo != null && politicMapInstance.UserInfo.Exp != null)
			{
				button_.SetActiveRecursively ("changeMap", false);

				if(politicMapInstance.MapInfo.MapId == 0)
				{
					button_.SetActiveRecursively ("mainMap", false);
					button_.SetActiveRecursively ("subMap", true);
					button_.changeButtonStatus("subMap", status);
				}
				else
				{
					button_.SetActiveRecursively ("mainMap", true);
					button_.changeButtonStatus("mainMap", status);
					button_.SetActiveRecursively ("subMap", false);
				}
			}
			else
			{
				button_.SetActiveRecursively ("changeMap", false);
				button_.changeButtonStatus("mainMap", status);
				button_.changeButtonStatus("subMap", status);
			}
		}
	}
	
	/// <summary>
	/// 天下統一ボタンの特殊事情。
	/// 動的に有効・無効を切り分けたりするので、checkCacheがfalseで呼ばないと、
	/// マップ切り替えしても更新されないです。
	/// </summary>
	void checkBattle(bool checkCache) {
		if (!IsEnableCheckVsBattle) {
			return;
		}
		ButtonType button = ButtonType.battle;
		bool status = getStatus(button);
		// An open turf war forces battle off whatever the four layers say.
		if (Singleton<TurfWarBriefCache>.Valid && Singleton<TurfWarBriefCache>.Instance.Status == "open") {
			status = false;
		}

		// Example: stateCache_ is true and a turf war opens, so status becomes false, which
		// differs from the cache. The button and launcher are updated and the cache becomes false,
		// and later frames return here until the state flips again.
		if (checkCache && status == stateCache_) {
			return;
		}

		if (null != button_ ) {
			button_.changeButtonStatus( index2NameTable_[button], status);
			ServiceLocator<LauncherManager>.Instance.SetStatus((int)button, status);
			// The cache changes only when button_ exists, so calls made before setup keep
			// retrying.
			stateCache_ = status;
		}
	}

	private bool stateCache_ = true;
	void checkScreenShot()
	{
		if (!lockStatus_[(int)ButtonType.screenShot] && (10 <= userStatus_.getLevelValue()))
		{   // 10Lv以上ならパス
			lockStatus_[(int)ButtonType.screenShot] = true;
		}
	}

	// 大元のフラグをいじるときに使うー
	// 切り替え用の層
	// つまり、未知のキャラにOFF依存関係とか
	public bool getButtonStatus(ButtonType button)
	{ return buttonStatus_[(int)button]; }
	/// <summary>
	/// Like each setter here, it only writes the array and raises isUpdate_; nothing visible
	/// changes until the next Update.
	/// </summary>
	public bool setButtonStatus(ButtonType button, bool status)
	{ buttonStatus_[(int)button] = status; isUpdate_ = true; return true; }
	public bool setButtonStatusAll(bool status)
	{
		for(int i=0; i<ButtonTotal_; i++)
		{
			buttonStatus_[i] = status;
		}
		isUpdate_ = true;
		return true;
	}
	// フラグであるロックの情報を見ます
	public bool getLockStatus(ButtonType button)
	{ return lockStatus_[(int)button]; }

	/// <summary>
	/// True means unlocked. For changeMap and waterMap, the value is also copied to the open-map
	/// flags of PoliticMissionManager and LauncherManager.
	/// </summary>
	private bool setLockStatus(ButtonType button, bool status)
	{
		if(button == ButtonType.changeMap)
		{
			PoliticMissionManager.IsOpenSubMap = status;
			ServiceLocator<LauncherManager>.Instance.IsOpenSubMap = status;
		}
		if(button == ButtonType.waterMap)
		{
			PoliticMissionManager.IsOpenWaterMap = status;
			ServiceLocator<LauncherManager>.Instance.IsOpenWaterMap = status;
		}

		lockStatus_[(int)button] = status;
		isUpdate_ = true;
		return true;
	}
	/// <summary>
	/// Unlike setLockStatus, this does not copy the changeMap or waterMap values to the mission
	/// manager or launcher.
	/// </summary>
	public bool setLockStatusAll(bool status)
	{
		for(int i=0; i<ButtonTotal_; i++)
		{
			lockStatus_[i] = status;
		}
		isUpdate_ = true;
		return true;
	}

	//! 現在のアンロック状態を返却
	public flagBtnUnlock calcNowUnlock()
	{
		flagBtnUnlock result = flagBtnUnlock.none;
		foreach( var iter in unlockList_.Keys )
		{
			if( getLockStatus(iter) )
			{
				result |= unlockList_[iter];
			}
		}
		return result;
	}

	//! 指定されたフラグ状態をアンロック
	public void unlockButton(flagBtnUnlock flag)
	{
		foreach( var iter in buttonList_.Keys )
		{
			if( (flag&iter) != 0 )
			{
				setLockStatus( buttonList_[iter], true );
			}
		}
	}

	public bool IsEnableErrantry {
		// Reads only the unlock layer, not the combined state.
		get { return lockStatus_[(int)ButtonType.errantry]; }
	}

	public static bool IsEnableCheckVsBattle {
		get { return isEnableVsBattle_; }
		set { }
	}

	//! システム系のステータスを返却
	public bool getSystemStatus(ButtonType button)
	{
		// オーションの状態は国政のものですー
		if( button == ButtonType.auction )
		{
			button = ButtonType.nationalPolitic;
		}
		return systemStatus_[(int)button];
	}
	//! システム系のステータスを設定
	public bool setSystemStatus(ButtonType button, bool status)
	{ systemStatus_[(int)button] = status; isUpdate_ = true; return true; }
	//! システム系のステータスを全部設定
	public bool setSystemStatusAll(bool status)
	{
		for(int i=0; i<ButtonTotal_; i++)
		{
			systemStatus_[i] = status;
		}
		// shopRecommendation stays system-enabled even when everything else is switched off.
		systemStatus_[(int)ButtonType.shopRecommendation] = true;
		isUpdate_ = true;
		return true;
	}

	public void EnableAll(bool status)
	{
		// Uses Unity's object truth test, so this does nothing before setup has found the button
		// component.
		if( button_ )
		{
			button_.EnableMenuButton(status);
		}
	}
	
	/// <summary>
	/// A button is enabled only when all four layers are true. For example, base on, unlocked and
	/// character lock released but system off gives false. Auction always takes the nationalPolitic
	/// slots, so its own slots never affect the result.
	/// </summary>
	private bool getStatus(int index) {
		// ガチガチに紐付いてるので直書きですー
		if( index == (int)ButtonType.auction ) {
			index = (int)ButtonType.nationalPolitic;
		}

		bool status = buttonStatus_[index];
		status = lockStatus_[index] ? status : false;
		status = systemStatus_[index] ? status : false;
		status = charaOverStatus_[index] ? status : false;
		
		return status;
	}
	public bool getStatus(ButtonType button) { return getStatus((int)button); }
	
	/// <summary>
	/// Only mypage and presentBox are held off, through the character layer, so their other layers
	/// are kept for when unlockButtonCharacterOver restores them.
	/// </summary>
	public void lockButtonCharacterOver() {
		charaOverStatus_[(int)ButtonType.mypage] =
			charaOverStatus_[(int)ButtonType.presentBox] = false;
		
		isUpdate_ = true;
	}
	public void unlockButtonCharacterOver() {
		charaOverStatus_[(int)ButtonType.mypage] =
			charaOverStatus_[(int)ButtonType.presentBox] = true;
		
		isUpdate_ = true;
	}

	//! パックと依存関係のあるボタンのみ扱います
	private static Dictionary<ButtonType, flagBtnUnlock> unlockList_ = new Dictionary<ButtonType, flagBtnUnlock>()
	{
		{ ButtonType.battle,				flagBtnUnlock.battle			},
		{ ButtonType.build,					flagBtnUnlock.construction		},
		{ ButtonType.deck,					flagBtnUnlock.deck				},
		{ ButtonType.harvest,				flagBtnUnlock.harvest			},
		{ ButtonType.inventry,				flagBtnUnlock.inventory			},
		{ ButtonType.collect,				flagBtnUnlock.putin				},
		{ ButtonType.quest,					flagBtnUnlock.quest				},
		{ ButtonType.move,					flagBtnUnlock.move				},
		{ ButtonType.shop,					flagBtnUnlock.shop				},
		{ ButtonType.mypage,				flagBtnUnlock.mypage			},
		{ ButtonType.shopRecommendation,	flagBtnUnlock.recommendation	},
		{ ButtonType.kuji,					flagBtnUnlock.kuji				},
		{ ButtonType.produce,				flagBtnUnlock.produce			},
		{ ButtonType.turfWar,				flagBtnUnlock.turfWar			},
		{ ButtonType.strategy,				flagBtnUnlock.strategy			},
		{ ButtonType.friend,				flagBtnUnlock.friend			},
		{ ButtonType.messageBoard,			flagBtnUnlock.messageBoard		},
		{ ButtonType.auction,				flagBtnUnlock.auction			},
		{ ButtonType.nationalPolitic,		flagBtnUnlock.nationalPolitic	},
		{ ButtonType.errantry,				flagBtnUnlock.errantry			},
		{ ButtonType.presentBox,			flagBtnUnlock.presentBox		},
		{ ButtonType.boosterShop,			flagBtnUnlock.boosterShop		},
		{ ButtonType.mailBox,				flagBtnUnlock.mailBox			},
		{ ButtonType.siege,					flagBtnUnlock.siege				},
		{ ButtonType.changeMap,				flagBtnUnlock.changeMap			},
		{ ButtonType.screenShot,			flagBtnUnlock.screenShot		},
		{ ButtonType.waterMap,				flagBtnUnlock.waterMap			},
		{ ButtonType.giganticRaidBoss,		flagBtnUnlock.giganticRaidBoss	},
	};
	private static Dictionary<flagBtnUnlock, ButtonType> buttonList_ = new Dictionary<flagBtnUnlock, ButtonType>()
	{
		{ flagBtnUnlock.battle,				ButtonType.battle				},
		{ flagBtnUnlock.construction,		ButtonType.build				},
		{ flagBtnUnlock.deck,				ButtonType.deck					},
		{ flagBtnUnlock.harvest,			ButtonType.harvest				},
		{ flagBtnUnlock.inventory,			ButtonType.inventry				},
		{ flagBtnUnlock.putin,				ButtonType.collect				},
		{ flagBtnUnlock.quest,				ButtonType.quest				},
		{ flagBtnUnlock.move,				ButtonType.move					},
		{ flagBtnUnlock.shop,				ButtonType.shop					},
		{ flagBtnUnlock.mypage,				ButtonType.mypage				},
		{ flagBtnUnlock.recommendation,		ButtonType.shopRecommendation	},
		{ flagBtnUnlock.kuji,				ButtonType.kuji					},
		{ flagBtnUnlock.produce,			ButtonType.produce				},
		{ flagBtnUnlock.turfWar,			ButtonType.turfWar				},
		{ flagBtnUnlock.strategy,			ButtonType.strategy				},
		{ flagBtnUnlock.friend,				ButtonType.friend				},
		{ flagBtnUnlock.messageBoard,		ButtonType.messageBoard			},
		{ flagBtnUnlock.auction,			ButtonType.auction				},
		{ flagBtnUnlock.nationalPolitic,	ButtonType.nationalPolitic		},
		{ flagBtnUnlock.errantry,			ButtonType.errantry				},
		{ flagBtnUnlock.presentBox,			ButtonType.presentBox			},
		{ flagBtnUnlock.boosterShop,		ButtonType.boosterShop			},
		{ flagBtnUnlock.mailBox,			ButtonType.mailBox				},
		{ flagBtnUnlock.siege,				ButtonType.siege				},
		{ flagBtnUnlock.changeMap,			ButtonType.changeMap			},
		{ flagBtnUnlock.screenShot,			ButtonType.screenShot			},
		{ flagBtnUnlock.waterMap,			ButtonType.waterMap				},
		{ flagBtnUnlock.giganticRaidBoss,	ButtonType.giganticRaidBoss		},
	};
}
