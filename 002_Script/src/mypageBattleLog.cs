/*
 * Drives the my-page battle log screen. It builds one log updater per category, shows the selected
 * category's log one page at a time, and wires the paging, category and return-report buttons.
 * setup must run first, because init and every handler read the dictionaries, prefab and layout
 * values it fills. init picks the starting category and starts all updaters, but hands the load
 * callback only to the updater for that category. loadCallback and each category handler then copy
 * that updater's list into list_, reset pageObj_ and call update, which rebuilds one
 * mypageBattleLogItem per row of the current page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class mypageBattleLog : mypageTask
{
	/// <summary>
	/// In the Low layout the first row sits at (28, 107), each later row sits 70 lower, and a page
	/// holds four rows.
	/// </summary>
	const float itemBasexLow_g		=  28.0f;
	const float itemBaseyLow_g		= 107.0f;
	const float itemOffsetyLow_g	=  70.0f;
	const int	maxDispItemsLow_g	=	4;

	/// <summary>
	/// In every other layout the first row sits at (-17, 141), each later row sits 75 lower, and a
	/// page holds five rows.
	/// </summary>
	const float itemBasexMid_g		= -17.0f;
	const float itemBaseyMid_g		= 141.0f;
	const float itemOffsetyMid_g	=  75.0f;
	const int	maxDispItemsMid_g	=	5;

	/// <summary>
	/// These hold the active layout values, copied from one of the two constant sets by SetupSp;
	/// they stay zero until setup runs.
	/// </summary>
	private float	itemBasex_g;
	private float	itemBasey_g;
	private float	itemOffsety_g;
	private	int		maxDispItems_g;

	public  Transform		parentItem_g			= null;
	public  SpriteText		pageText_g				= null;
	public  UIButton		prevButton_g			= null;
	public  UIButton		nextButton_g			= null;
	public  UIButton		topButton_g				= null;
	public  UIButton		bottomButton_g			= null;

	// 共通ヘッダー
	public  GameObject				headerBattle_g				= null;
	public	GameObject				headerTenkawakeme_g			= null;
	/// <summary>
	/// Maps each category to the header shown above its rows. Several categories share one header
	/// object, so hiding walks every entry, and showing one category's header can show another's.
	/// </summary>
	private Dictionary<BattleLogCategory, GameObject>	headers_ = null;

	// カテゴリ
	public  UIRadioBtn		categoryBattleButton_g							= null;
	public  UIRadioBtn		categoryBattleDefenseButton_g					= null;
	public  UIRadioBtn		categoryTenkawakemeButton_g						= null;
	public  UIRadioBtn		categoryTenkawakemeDefenseButton_g				= null;
	public  UIRadioBtn		categorySiegeAttackButton_g						= null;
	public	UIRadioBtn		categorySiegeDefenseButton_g					= null;
	public  UIRadioBtn		categoryStrategyAttackButton_g					= null;
	public  UIRadioBtn		categoryStrategyDefenseButton_g					= null;
	/// <summary>
	/// Holds the radio button for each category; setCategory uses it to mark the selection and init
	/// uses it to hide or show categories.
	/// </summary>
	private Dictionary<BattleLogCategory, UIRadioBtn>	categoryButtons_ = null;
	public	SpriteText		message_g				= null;

	// マクタァラ帰還報告アイコン
	public UIButton			turfwarLastlogButton_g	= null;

	private GameObject prefabObj_;
	private List<mypageBattleLogItem> dispList_;	//アイテム表示用

	/// <summary>
	/// Holds the rows of the current category and is replaced by the updater's list whenever a
	/// category is loaded or switched; update indexes it with the page's item numbers.
	/// </summary>
	private List<mypageBattleLogObj> list_;			// バトルログリスト
	private	List<mypageBattleLogObj> filter_;		// バトルログ抽出
	private	List<mypageBattleLogObj> sort_;			// バトルログソート

	/// <summary>
	/// Holds the paging state over list_; it is re-initialised with the row count and
	/// maxDispItems_g every time list_ is replaced.
	/// </summary>
	private	PageObject pageObj_;

	private BattleLogCategory category_;	// 現在カテゴリ

	/// <summary>
	/// Holds one updater per category; the attack and defense pair of each kind share an updater
	/// class, and each is constructed with its own category.
	/// </summary>
	private Dictionary<BattleLogCategory, mypageBattleLogUpdate> updates_ = null;

	/// <summary>
	/// The values are fixed at 0 to 7; this class and the item class look categories up in
	/// dictionaries keyed by them.
	/// </summary>
	public enum BattleLogCategory
	{
		battleAttack			= 0,
		battleDefense			= 1,
		tenkawakemeAttack		= 2,
		tenkawakemeDefense		= 3,
		siegeAttack				= 4,
		siegeDefense			= 5,
		strategyAttack			= 6,
		strategyDefense			= 7,
	}

	public class mypageBattleLogObj
	{
		public int no;						//戦闘No
		public string battleType;	//戦闘タイプ
		public string type;				//攻撃タイプ
		public string date;				//戦闘日付
		public string winner;			//勝敗
		public string rival;			//相手側
		public string rivalId;		//相手側ID
		public string country;		//国
		public string field;			//マクタァラ地方名
		public string[] decision;	//宣言
		public bool isBot;
		public bool bDetails;			//詳細を見れるかどうか

		/// <summary>
		/// Reads every field through HashAccessor, and reads field only when battleType equals
		/// "TurfWar", leaving it empty otherwise. The decision table is indexed directly, so
		/// getHash must return a table; a missing "1st" to "5th" entry leaves a null slot in the
		/// five-slot array.
		/// </summary>
		public mypageBattleLogObj(int no, Hashtable hash, bool details)
		{
			decision = new string[5];
			this.no			= no;
			HashAccessor ha	= new HashAccessor (hash);

			battleType	= ha.getString("battleType");
			type		= ha.getString("type");
			date		= ha.getString("date");
			winner		= ha.getString("winner");
			rival		= ha.getString("rival");
			rivalId		= ha.getString("rivalId");
			country		= ha.getString("country");
			isBot		= ha.getBool("isBot");
			if (battleType == "TurfWar")
			{
				field = ha.getString("field");
			}
			else
			{
				field = string.Empty;
			}

			Hashtable h = ha.getHash("decision");

			decision[0]	= (string)h["1st"];
			decision[1]	= (string)h["2nd"];
			decision[2]	= (string)h["3rd"];
			decision[3]	= (string)h["4th"];
			decision[4]	= (string)h["5th"];

			bDetails	= details;

		}
	}


	public override void setup(mypage _mypage)
	{
		base.setup(_mypage);

		// リソースのロード
		prefabObj_		= SceneResources.load<GameObject>("mypageBattleLogItem");

		// リストの生成
		dispList_		= new List<mypageBattleLogItem>();
		// These lists are created empty here, and list_ is later replaced wholesale by an
		// updater's list rather than filled.
		list_			= new List<mypageBattleLogObj>();
		filter_			= new List<mypageBattleLogObj>();
		sort_			= new List<mypageBattleLogObj>();

		pageObj_		= new PageObject(1, 1);

		// This must run before any pageObj_.init call, since that call takes maxDispItems_g as the
		// page size.
		SetupSp();

		// カテゴリボタンを登録
		categoryButtons_ = new Dictionary<BattleLogCategory, UIRadioBtn>
		{
			{ BattleLogCategory.battleAttack, categoryBattleButton_g },
			{ BattleLogCategory.battleDefense, categoryBattleDefenseButton_g },
			{ BattleLogCategory.tenkawakemeAttack, categoryTenkawakemeButton_g },
			{ BattleLogCategory.tenkawakemeDefense, categoryTenkawakemeDefenseButton_g },
			{ BattleLogCategory.siegeAttack, categorySiegeAttackButton_g },
			{ BattleLogCategory.siegeDefense, categorySiegeDefenseButton_g },
			{ BattleLogCategory.strategyAttack, categoryStrategyAttackButton_g },
			{ BattleLogCategory.strategyDefense, categoryStrategyDefenseButton_g },
		};

		// カテゴリ別ヘッダー
		headers_ = new Dictionary<BattleLogCategory, GameObject>
		{
			{ BattleLogCategory.battleAttack,			headerBattle_g },
			{ BattleLogCategory.battleDefense,			headerBattle_g },
			{ BattleLogCategory.tenkawakemeAttack,		headerTenkawakeme_g },
			{ BattleLogCategory.tenkawakemeDefense,		headerTenkawakeme_g },
			{ BattleLogCategory.siegeAttack,			headerTenkawakeme_g },
			{ BattleLogCategory.siegeDefense,			headerTenkawakeme_g },
			{ BattleLogCategory.strategyAttack,			headerBattle_g },
			{ BattleLogCategory.strategyDefense,		headerBattle_g },
		};

		// 取得処理
		updates_ = new Dictionary<BattleLogCategory, mypageBattleLogUpdate>
		{
			{ BattleLogCategory.battleAttack,			new mypageBattleLogUpdateVs(BattleLogCategory.battleAttack) },
			{ BattleLogCategory.battleDefense,			new mypageBattleLogUpdateVs(BattleLogCategory.battleDefense) },
			{ BattleLogCategory.tenkawakemeAttack,		new mypageBattleLogUpdateTurfWar(BattleLogCategory.tenkawakemeAttack) },
			{ BattleLogCategory.tenkawakemeDefense,		new mypageBattleLogUpdateTurfWar(BattleLogCategory.tenkawakemeDefense) },
			{ BattleLogCategory.siegeAttack,			new mypageBattleLogUpdateSiege(BattleLogCategory.siegeAttack) },
			{ BattleLogCategory.siegeDefense,			new mypageBattleLogUpdateSiege(BattleLogCategory.siegeDefense) },
			{ BattleLogCategory.strategyAttack,			new mypageBattleLogUpdateStrategy(BattleLogCategory.strategyAttack) },
			{ BattleLogCategory.strategyDefense,		new mypageBattleLogUpdateStrategy(BattleLogCategory.strategyDefense) },
		};
	}

	/// <summary>
	/// Chooses the row layout from the configured layout type: Low gets the Low constants, and
	/// every other type gets the Mid constants.
	/// </summary>
	private void SetupSp()
	{
		if (Configs.LayoutType.Low == ServiceLocator<Configs>.Instance.Layout)
		{
			itemBasex_g		= itemBasexLow_g;
			itemBasey_g		= itemBaseyLow_g;
			itemOffsety_g	= itemOffsetyLow_g;
			maxDispItems_g	= maxDispItemsLow_g;
		}
		else
		{
			itemBasex_g		= itemBasexMid_g;
			itemBasey_g		= itemBaseyMid_g;
			itemOffsety_g	= itemOffsetyMid_g;
			maxDispItems_g	= maxDispItemsMid_g;
		}
	}

	/// <summary>
	/// Precondition: key is empty or one of the eight keys below; any other key makes the
	/// dictionary indexer throw KeyNotFoundException. This method always returns false.
	/// </summary>
	public override bool init(string key)
	{
		// 初期カテゴリ
		Dictionary<string, BattleLogCategory> categoryMap = new Dictionary<string, BattleLogCategory>
		{
			{ "vsAttack",			BattleLogCategory.battleAttack },
			{ "vsDefense",			BattleLogCategory.battleDefense },
			{ "turfwarAttack",		BattleLogCategory.tenkawakemeAttack },
			{ "turfwarDefense",		BattleLogCategory.tenkawakemeDefense },
			{ "siegeAttack",		BattleLogCategory.siegeAttack },
			{ "siegeDefense",		BattleLogCategory.siegeDefense },
			{ "strategyAttack",		BattleLogCategory.strategyAttack },
			{ "strategyDefense",	BattleLogCategory.strategyDefense },
		};

		// An empty key selects battleAttack and is then rewritten to "vsAttack", so base.init
		// never receives an empty key.
		BattleLogCategory firstCategory = (key == string.Empty ? BattleLogCategory.battleAttack : categoryMap[key]);

		if (key == string.Empty)
		{
			key = "vsAttack";
		}

		base.init(key);

		mypage_.avatarMoveOut();

		base.gameObject.SetActiveRecursively(true);

		// ヘッダー全て非表示
		foreach (KeyValuePair<BattleLogCategory, GameObject> header in headers_)
		{
			// The headers stay hidden until update finds at least one row to show.
			header.Value.SetActiveRecursively(false);
		}

		// カテゴリ
		setCategory(firstCategory);

		// ローディング開始
		IsLoading = true;

		// 全ての更新リクエスト
		foreach (KeyValuePair<BattleLogCategory, mypageBattleLogUpdate> update in updates_)
		{
			// Every updater is started, but only the one for the starting category receives
			// loadCallback; the others receive null, and their lists are read directly when the
			// user switches category.
			update.Value.init(this, (firstCategory == update.Key ? new Action<bool>(loadCallback) : null));
		}

		// マクタァラ帰還報告アイコンを非表示(有効になるには報告完了を受け取った時)
		turfwarLastlogButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);

		// 篭城戦のカテゴリの表示ステータス
		categoryButtons_[BattleLogCategory.siegeAttack].gameObject.SetActiveRecursively(false);
		categoryButtons_[BattleLogCategory.siegeDefense].gameObject.SetActiveRecursively(false);

		// 征討戦の戦略情報ボタンの表示非表示設定
		bool isShowStrategyCategory = false;
		// The strategy categories are shown only when the strategy cache exists, is not on its
		// first time and its war has not ended; otherwise isShowStrategyCategory stays false and
		// both buttons are hidden.
		if (Singleton<StrategyDataCache>.Valid)
		{
			StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
			if (!cache.IsFirstTime && !cache.IsEndOfWar)
			{
				isShowStrategyCategory = true;
			}
		}
		categoryButtons_[BattleLogCategory.strategyAttack].gameObject.SetActiveRecursively(isShowStrategyCategory);
		categoryButtons_[BattleLogCategory.strategyDefense].gameObject.SetActiveRecursively(isShowStrategyCategory);

		return false;
	}

	// 取得コールバック
	private void loadCallback(bool flg)
	{
		// Loading is cleared on both outcomes; on failure, list_ and the paging stay as they were
		// and nothing is redrawn.
		IsLoading = false;

		if (flg)
		{
			// category_ is read when the callback fires, so the list shown is that of whichever
			// category is current at that moment.
			list_ = updates_[category_].GetList;

			// ページ初期化
			pageObj_.init(list_.Count, maxDispItems_g);

			update();
		}
	}
	
	/// <summary>
	/// Does a linear search that stops at the first match: it returns true when no appears anywhere
	/// in details, and false for an empty list.
	/// </summary>
	public bool checkDetails(List<int> details, int no)
	{
		bool result = false;

		for(int i=0; i<details.Count; i++)
		{
			if(details[i] == no)
			{
				result = true;
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// Redraws the current page: it destroys the old items, refreshes the paging buttons and text,
	/// then builds items for BeginItemNo through EndItemNo inclusive, which must be valid indexes
	/// into list_.
	/// </summary>
	private void update()
	{
		// 作成済みのアイテムを破棄(内部でdispList_をクリアします)
		this.term();

		dispList_.Clear();

		// ヘッダー全て非表示
		foreach (KeyValuePair<BattleLogCategory, GameObject> header in headers_)
		{
			header.Value.SetActiveRecursively(false);
		}

		// ぺージの更新
		updatePage();

		// 表示位置のインデックス
		int cnt=0;
		// 1ページに表示する戦闘ログをリストに追加
		for(int i=pageObj_.BeginItemNo; i<=pageObj_.EndItemNo; i++)
		{
			// アイテム生成
			GameObject itemObj = (GameObject)Instantiate(prefabObj_);

			// 親と位置の設定
			itemObj.transform.parent		= parentItem_g;
			// Rows stack downward from the base point; in the Low layout, cnt 0 to 3 gives y =
			// 107, 37, -33 and -103.
			itemObj.transform.localPosition	= new Vector3(itemBasex_g, itemBasey_g-itemOffsety_g*cnt, -0.1f);

			mypageBattleLogItem item = itemObj.GetComponent<mypageBattleLogItem>();

			item.setup(list_[i], category_);

			dispList_.Add(item);

			cnt++;
		}

		// The current category's header appears only when the page has at least one row.
		if(0 < dispList_.Count)
		{
			headers_[category_].SetActiveRecursively(true);
		}
		else
		{
			headers_[category_].SetActiveRecursively(false);
		}

		// マクタァラ帰還報告アイコンの有効状態を設定
		bool isValidLastLog = updates_[category_].IsEnableLastLog;
		// The enabled state comes from the current updater, while setCategory decides whether the
		// icon is visible at all.
		turfwarLastlogButton_g.SetControlState(isValidLastLog ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
	}

	// ページの更新
	private void updatePage()
	{
		// Prev and top share one state, and next and bottom share another; each pair follows
		// pageObj_.
		if(pageObj_.isPrev() == true)
		{
			prevButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			topButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		else
		{
			prevButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			topButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}

		if(pageObj_.isNext() == true)
		{
			nextButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			bottomButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		else
		{
			nextButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			bottomButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}

		// テキストの更新
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		// The label reads the current page, the SYSTEM_MSG_SLASH message, then the page count, so
		// page 2 of 5 renders as "2", the slash text, then "5".
		pageText_g.Text = pageObj_.NowPageNo.ToString() + messageTable.getMessage("SYSTEM_MSG_SLASH") + pageObj_.MaxPageNum.ToString();
	}

	// バトルログの破棄
	public override void term()
	{
		// Destroys the GameObject of every displayed item and empties dispList_; update calls this
		// before building a new page.
		for(int i=0; i<dispList_.Count; i++)
		{
			Destroy(dispList_[i].gameObject);
		}

		dispList_.Clear();
	}

	// 1ページ戻る
	private void onPrev()
	{
		// The sound and redraw happen only when pageObj_.prev returns true; otherwise the press
		// has no effect.
		if(pageObj_.prev() == true)
		{
			Debug.Log("onPrev");
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			update();
		}
	}

	// 一つ後ろページ
	private void onNext()
	{
		if(pageObj_.next() == true)
		{
			Debug.Log("onNext");
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			update();
		}
	}

	// 最初のページ
	private void onTop()
	{
		// jump(1) here and jump(MaxPageNum) in onBottom follow the same rule: the page is redrawn
		// only on a true result.
		if(pageObj_.jump(1) == true)
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			update();
		}
	}

	// 最後のページ
	private void onBottom()
	{
		if(pageObj_.jump(pageObj_.MaxPageNum) == true)
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			update();
		}
	}

	// 通常戦闘の攻撃選択
	private void onBattle()
	{
		// Reselecting the current category is ignored. Otherwise the category is set, list_ is
		// taken from its updater, paging is reset to that count and the page is redrawn. The other
		// seven category handlers follow the same steps for their own category.
		if(category_ != BattleLogCategory.battleAttack)
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			setCategory(BattleLogCategory.battleAttack);
			list_ = updates_[category_].GetList;
			pageObj_.init(list_.Count, maxDispItems_g);
			update();
		}
	}
	
	// 通常戦闘の防御選択
	private void onBattleDefense()
	{
		if(category_ != BattleLogCategory.battleDefense)
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			setCategory(BattleLogCategory.battleDefense);
			list_ = updates_[category_].GetList;
			pageObj_.init(list_.Count, maxDispItems_g);
			update();
		}
	}

	// マクタァラの攻撃選択
	private void onTenkawakeme()
	{
		if(category_ != BattleLogCategory.tenkawakemeAttack)
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			setCategory(BattleLogCategory.tenkawakemeAttack);
			list_ = updates_[category_].GetList;
			pageObj_.init(list_.Count, maxDispItems_g);
			update();
		}
	}

	// マクタァラの防御選択
	private void onTenkawakemeDefense()
	{
		if(category_ != BattleLogCategory.tenkawakemeDefense)
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			setCategory(BattleLogCategory.tenkawakemeDefense);
			list_ = updates_[category_].GetList;
			pageObj_.init(list_.Count, maxDispItems_g);
			update();
		}
	}

	// 篭城戦の攻撃選択
	private void onSiegeAttack()
	{
		if(category_ != BattleLogCategory.siegeAttack)
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			setCategory(BattleLogCategory.siegeAttack);
			list_ = updates_[category_].GetList;
			pageObj_.init(list_.Count, maxDispItems_g);
			update();
		}
	}

	// 篭城戦の防御選択
	private void onSiegeDefense()
	{
		if(category_ != BattleLogCategory.siegeDefense)
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			setCategory(BattleLogCategory.siegeDefense);
			list_ = updates_[category_].GetList;
			pageObj_.init(list_.Count, maxDispItems_g);
			update();
		}
	}

	// 征討戦の攻撃選択
	private void onStrategyAttack()
	{
		if (category_ != BattleLogCategory.strategyAttack)
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			setCategory(BattleLogCategory.strategyAttack);
			list_ = updates_[category_].GetList;
			pageObj_.init(list_.Count, maxDispItems_g);
			update();
		}
	}

	// 征討戦の防御選択
	private void onStrategyDefense()
	{
		if (category_ != BattleLogCategory.strategyDefense)
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			setCategory(BattleLogCategory.strategyDefense);
			list_ = updates_[category_].GetList;
			pageObj_.init(list_.Count, maxDispItems_g);
			update();
		}
	}

	// マクタァラ・篭城戦帰還報告オープン
	private void onOpenTurfwarLastLog()
	{
		// Only the tenkawakeme and siege categories open a report, and the other categories do
		// nothing. Each press creates a new GameObject carrying the matching renderer, whose end
		// callback only logs.
		switch (category_)
		{
		case BattleLogCategory.tenkawakemeAttack:
		case BattleLogCategory.tenkawakemeDefense:
		{
			var renderer = new GameObject("TurfWarResultRenderer").AddComponent<TurfWarResultRenderer>();
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			renderer.openLog(delegate { Debug.Log("end callback"); });
			break;
		}
		case BattleLogCategory.siegeAttack:
		case BattleLogCategory.siegeDefense:
		{
			var renderer = new GameObject("SiegeResultRenderer").AddComponent<SiegeResultRenderer>();
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			renderer.openLog(delegate { Debug.Log("end callback"); });
			break;
		}
		default:
			break;
		}
	}

	private void setCategory(BattleLogCategory category)
	{
		// Stores the category, selects its radio button, sets the description text, and shows the
		// return-report icon only for the tenkawakeme and siege categories.
		category_ = category;

		// Value is written only when it is not already true.
		if (categoryButtons_[category_].Value != true)
		{
			categoryButtons_[category_].Value = true;
		}

		// テキスト変更
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		// The siege categories reuse the tenkawakeme description keys.
		Dictionary<BattleLogCategory, string> text2category = new Dictionary<BattleLogCategory, string>
		{
			{ BattleLogCategory.battleAttack,			"MYPAGE_MSG_BATTLELOG_ATTACK_DESC" },
			{ BattleLogCategory.battleDefense,			"MYPAGE_MSG_BATTLELOG_DEFENSE_DESC" },
			{ BattleLogCategory.tenkawakemeAttack,		"MYPAGE_MSG_BATTLELOG_TURFWAR_ATTACK_DESC" },
			{ BattleLogCategory.tenkawakemeDefense,		"MYPAGE_MSG_BATTLELOG_TURFWAR_DEFENSE_DESC" },
			{ BattleLogCategory.siegeAttack,			"MYPAGE_MSG_BATTLELOG_TURFWAR_ATTACK_DESC" },
			{ BattleLogCategory.siegeDefense,			"MYPAGE_MSG_BATTLELOG_TURFWAR_DEFENSE_DESC" },
			{ BattleLogCategory.strategyAttack,			"MYPAGE_MSG_BATTLELOG_STRATEGY_ATTACK_DESC" },
			{ BattleLogCategory.strategyDefense,		"MYPAGE_MSG_BATTLELOG_STRATEGY_DEFENSE_DESC" }
		};

		// For battleDefense, tenkawakemeDefense and siegeDefense, only the text before the first
		// newline is shown, so those messages must contain a newline or Substring receives -1 and
		// throws. strategyDefense shows its full text.
		if (category == BattleLogCategory.battleDefense || category == BattleLogCategory.tenkawakemeDefense || category == BattleLogCategory.siegeDefense)
		{
			string categoryMessage = messageTable.getMessage(text2category[category_]);
			message_g.Text = categoryMessage.Substring(0, categoryMessage.IndexOf("\n"));
		}
		else
		{
			message_g.Text = messageTable.getMessage(text2category[category_]);
		}

		// マクタァラ帰還報告アイコンの有効状態を設定
		Dictionary<BattleLogCategory, bool> turfwarIconVisibleState = new Dictionary<BattleLogCategory, bool>
		{
			{ BattleLogCategory.battleAttack,			false },
			{ BattleLogCategory.battleDefense,			false },
			{ BattleLogCategory.tenkawakemeAttack,		true },
			{ BattleLogCategory.tenkawakemeDefense,		true },
			{ BattleLogCategory.siegeAttack,			true },
			{ BattleLogCategory.siegeDefense,			true },
			{ BattleLogCategory.strategyAttack,			false },
			{ BattleLogCategory.strategyDefense,		false }
		};
		// This sets visibility only; update decides whether the visible icon is enabled.
		turfwarLastlogButton_g.gameObject.SetActiveRecursively(turfwarIconVisibleState[category_]);
	}
}
