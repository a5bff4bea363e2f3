/*
 * Shows a paged history screen on the mypage with three categories: visit history, koban (credit)
 * history and help. init selects the friend category and queues a visit-log request through
 * RpcQueue. Each response callback turns the returned Hashtable into a sorted list, resets
 * pageObj_ to that list's count and the layout's page size, and calls update. update destroys the
 * current rows through term, refreshes the paging buttons and label, then creates one
 * mypageRecordItem prefab per entry of the current category on the current page. setup must run
 * before init, because it creates the lists, loads the prefab and picks the layout constants.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * マイページ：記録画面.
 */
public class mypageRecord : mypageTask {
	/** アイテム表示基準点. */
	const float itemBasexLow_g = -246.0f;
	/// <summary>
	/// Low-layout rows start at x -246 and mid/high-layout rows at -291; SetupSp copies one of
	/// these sets into the instance fields below.
	/// </summary>
	const float itemBasexMid_g = -291.0f;
	const float itemBaseyLow_g = 136.0f;
	const float itemBaseyMid_g = 136.0f;
	/** アイテムY軸幅(0は無効). */
	const float itemOffsetyLow_g = 70.0f;
	/// <summary>
	/// Row idx is placed at itemBasey - itemOffsety * idx, so with 136 and 70 the rows fall at y
	/// 136, 66, -4 and -74, plus -144 for the fifth row in the mid layout.
	/// </summary>
	const float itemOffsetyMid_g = 70.0f;
	/** 一画面の最大表示アイテム数. */
	const int maxDispItemsLow_g = 4;
	/// <summary>
	/// This is the page size passed to every pageObj_.init call: four rows on the low layout, five
	/// otherwise.
	/// </summary>
	const int maxDispItemsMid_g = 5;

	/** アイテム表示基準点. */
	float itemBasex_g;
	/// <summary>
	/// SetupSp fills these from the Low or Mid constants according to the configured layout, and
	/// update reads them for every row position.
	/// </summary>
	float itemBasey_g;
	/** アイテムY軸幅(0は無効). */
	float itemOffsety_g;
	/** 一画面の最大表示アイテム数. */
	int maxDispItems_g;

	/** カテゴリフレンドボタン. */
	public UIButton friendButton_g;
	/** カテゴリごばんボタン. */
	public UIButton kobanButton_g;
	/** カテゴリヘルプボタン. */
	public UIButton helpButton_g;
	/** カテゴリ選択マーカー. */
	public PackedSprite categorySelect_g;
	/** アイテム格納親オブジェクト. */
	public Transform parentItem_g;
	/** 説明テキスト. */
	public SpriteText descText_g;
	/** ヘッダーテキスト. */
	public SpriteText headerMesssageText_g;
	/// <summary>
	/// This is the heading over the date column; onFriend and onKoban switch its message key.
	/// </summary>
	public SpriteText headerDateText_g;
	/** ページ移動／戻るボタン. */
	public UIButton prevButton_g;
	/// <summary>
	/// updatePage enables or disables prev together with top, and next together with bottom.
	/// </summary>
	public UIButton nextButton_g;
	/** ページ先頭／末尾ボタン. */
	public UIButton topButton_g;
	public UIButton bottomButton_g;
	/** ページ番号. */
	public SpriteText pageText_g;

	/** mypageRecordItem prefab. */
	GameObject prefabObj_;
	/** 表示リスト. */
	List<mypageRecordItem> dispList_;
	/** ページ. */
	PageObject pageObj_;
	/** カテゴリ. */
	RecordCategory category_;
	/** 訪問リスト. */
	List<mypageRecordVisit> visitlist_;
	/** 小判履歴リスト. */
	List<mypageRecordKoban> kobanlist_;
	/** おてつだい履歴リスト. */
	List<mypageRecordHelp> helplist_;
	/// <summary>
	/// Each flag is set inside its RPC callback once that log has arrived; onKoban and onHelp send
	/// a request only while the matching flag is still false.
	/// </summary>
	bool visitflag;
	bool kobanflag;
	bool helpflag;

	public enum RecordCategory : int {
		friend,
		koban,
		help,
	}

	/**
	 * 訪問履歴.
	 */
	public class mypageRecordVisit {
		/// <summary>
		/// index is the numeric key of the entry in the server Hashtable and is used for ordering;
		/// the other fields are copied from the entry's value.
		/// </summary>
		public int index;
		public string playerId;
		public string userName;
		public string date;
		public bool isFriend;

		/// <summary>
		/// Reads the keys playerId, username, date and friend. date stays the server's string and
		/// is displayed unchanged.
		/// </summary>
		public void init(int index, Hashtable hash) {
			HashAccessor data = new HashAccessor(hash);
			this.index = index;
			playerId = data.getString("playerId");
			userName = data.getString("username");
			date = data.getString("date");
			isFriend = data.getBool("friend");
		}
	}

	/**
	 * 小判履歴.
	 */
	public class mypageRecordKoban {
		/// <summary>
		/// access selects the message branch in setKobanString, and reason is the lookup key into
		/// the matching item table.
		/// </summary>
		public int index;
		public string access;
		public string reason;
		public int quantity;
		public int creditAmount;
		/// <summary>
		/// This epoch value comes from createdTime and is converted to text only when its row is
		/// drawn.
		/// </summary>
		public double date;

		public void init(int index, Hashtable hash) {
			HashAccessor data = new HashAccessor(hash);
			this.index = index;
			access = data.getString("access");
			reason = data.getString("reason");
			quantity = data.getInt("quantity");
			creditAmount = data.getInt("creditAmount");
			date = data.getDouble("createdTime");
		}
	}

	/**
	 * おてつだい履歴.
	 */
	public class mypageRecordHelp {
	}

	/**
	 * 初期化.
	 */
	public override void setup(mypage _mypage) {
		// The prefab is loaded once and reused by every update. The lists created below are empty
		// until a response arrives, so update and the handlers never read null lists.
		base.setup(_mypage);
		prefabObj_ = SceneResources.load<GameObject>("mypageRecordItem");
		dispList_ = new List<mypageRecordItem>();

		MessageTableAccessor msgAccessor = Singleton<MessageTableAccessor>.Instance;
		descText_g.Text = msgAccessor.getMessage("MYPAGE_MSG_RECORD_DESC");
		headerMesssageText_g.Text = msgAccessor.getMessage("MYPAGE_MSG_CONTENT");
		headerDateText_g.Text = msgAccessor.getMessage("MYPAGE_MSG_VISIT_DATE");

		visitlist_ = new List<mypageRecordVisit>();
		kobanlist_ = new List<mypageRecordKoban>();
		helplist_ = new List<mypageRecordHelp>();

		// This call must come before any paging because it sets maxDispItems_g.
		SetupSp();

		// The page object exists from setup onward so updatePage and the handlers can use it; the
		// reset methods and category handlers reinitialize it with a list count and
		// maxDispItems_g.
		pageObj_ = new PageObject(1, 1);
	}

	/**
	 * スマートフォン用初期化.
	 */
	private void SetupSp()
	{
		// LOWか
		if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
		{
			//中央寄せ
			itemBasex_g = itemBasexLow_g;
			itemBasey_g = itemBaseyLow_g;
			itemOffsety_g = itemOffsetyLow_g;
			maxDispItems_g = maxDispItemsLow_g;
		}
		else	//中、高
		{
			//画面比率調整
			itemBasex_g = itemBasexMid_g;
			itemBasey_g = itemBaseyMid_g;
			itemOffsety_g = itemOffsetyMid_g;
			maxDispItems_g = maxDispItemsMid_g;
			
			//ベースオブジェクトの作成
			EZScreenPlacement placement = (
				new GameObject()).AddComponent<EZScreenPlacement>();
			// On mid/high layouts, a new anchor object aligned to the screen's horizontal center
			// and top edge is parented under this screen.
			placement.transform.parent = this.gameObject.transform;
			
			//左右中央・画面上端を基準に
			placement.ignoreZ = true;
			placement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_CENTER;
			placement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
			placement.PositionOnScreen();
			
			//子のオブジェクトへ
			descText_g.transform.parent = placement.transform;
			// descText_g is reparented to the anchor, so this position is measured from the
			// screen's top center rather than from the panel.
			descText_g.transform.localPosition = new Vector3(0, -67, -1);
		}
	}

	/**
	 * Call only Client Browzer Test
	 */
	private void InitCBT(){
		// Disables the help category button each time the screen opens.
		helpButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
	}
	
	/**
	 * 開始.
	 * Load後に一度だけ呼ばれる。
	 */
	public override bool init(string key) {
		base.init(key);
		// Hides the avatar while the record screen is open.
		mypage_.enableAvatar(false);
		gameObject.SetActiveRecursively(true);

		InitCBT();
		// friend is the starting category, and the visit request that follows fills its list when
		// the response arrives.
		setCategory(RecordCategory.friend, friendButton_g);
		getVisitFriendLogs();
		return false;
	}

	/**
	 * 訪問履歴を取得する.
	 */
	private void getVisitFriendLogs() {
		// IsLoading stays true from the queued request until the callback runs; the callback then
		// rebuilds visitlist_, repages and redraws.
		IsLoading = true;
		// The queue passes the client as object, so it is cast to WebApiClient before the API
		// call.
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
			WebApiClient WebApi = (WebApiClient)sender;	// ダウンキャスト

			WebApi.getVisitFriendLogs(delegate(object result) {
				IsLoading = false;
				visitflag = true;
				Hashtable resultHash = (Hashtable)result;
				resetVisitItems(resultHash);
				update();
			});
		});
	}

	/**
	 * 小判履歴を取得する.
	 */
	private void getKobanLogs() {
		IsLoading = true;
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
			WebApiClient WebApi = (WebApiClient)sender;	// ダウンキャスト

			// The arguments 0 and -1 are passed to getCreditLogs unchanged; the entries come back
			// under the logs key of the result.
			WebApi.getCreditLogs(0, -1, delegate(object result) {
				IsLoading = false;
				kobanflag = true;
				Hashtable resultHash = (Hashtable)result;
				Hashtable logHash = (Hashtable)resultHash["logs"];
				resetKobanItems(logHash);
				update();
			});
		});
	}

	/**
	 * おてつだい履歴を取得する.
	 */
	private void getHelpLogs() {
		IsLoading = true;
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
			WebApiClient WebApi = (WebApiClient)sender;	// ダウンキャスト

			WebApi.getVisitFriendLogs(delegate(object result) {
				IsLoading = false;
				helpflag = true;
				Hashtable resultHash = (Hashtable)result;
				resetHelpItems(resultHash);
				update();
			});
		});
	}

	/**
	 * 訪問アイテムの再構築.
	 */
	private void resetVisitItems(Hashtable visitHash) {
		// Each entry key is parsed as an int index, and its value is read as that record's
		// Hashtable; a non-numeric key makes int.Parse throw.
		visitlist_.Clear();
		foreach(DictionaryEntry entry in visitHash) {
			Hashtable hash = (Hashtable)entry.Value;
			mypageRecordVisit visit = new mypageRecordVisit();
			visit.init(int.Parse(entry.Key.ToString()), hash);
			visitlist_.Add(visit);
		}
		// Hashtable enumeration order is not defined, so the list is sorted by parsed key; keys
		// "2", "0" and "1" become rows in the order 0, 1, 2.
		visitlist_.Sort(delegate(mypageRecordVisit l, mypageRecordVisit r) {
			return l.index - r.index;
		});
		// Paging is rebuilt from this list's size and the layout's page size.
		pageObj_.init(visitlist_.Count, maxDispItems_g);
	}

	/**
	 * 小判アイテムの再構築.
	 */
	private void resetKobanItems(Hashtable kobanHash) {
		kobanlist_.Clear();
		foreach(DictionaryEntry entry in kobanHash) {
			Hashtable hash = (Hashtable)entry.Value;
			mypageRecordKoban koban = new mypageRecordKoban();
			koban.init(int.Parse(entry.Key.ToString()), hash);
			kobanlist_.Add(koban);
		}
		kobanlist_.Sort(delegate(mypageRecordKoban l, mypageRecordKoban r) {
			return l.index - r.index;
		});
		pageObj_.init(kobanlist_.Count, maxDispItems_g);
	}

	/**
	 * おてつだいアイテムの再構築.
	 */
	private void resetHelpItems(Hashtable helpHash) {
		// おてつだい機能未実装
		helplist_.Clear();
		pageObj_.init(helplist_.Count, maxDispItems_g);
	}

	/**
	 * 更新.
	 */
	private void update() {

		// 破棄
		term();
		dispList_.Clear();

		// ページ
		updatePage();

		// アイテム
		MessageTableAccessor accessor = Singleton<MessageTableAccessor>.Instance;
		string message = string.Empty;
		string date = string.Empty;
		// idx counts only the rows created on this page, so it sets each row's vertical slot
		// regardless of the absolute item number i.
		int idx = 0;
		// The range is walked inclusively, and each case checks i against its own list's count, so
		// item numbers past that list produce no row.
		for(int i = pageObj_.BeginItemNo; i <= pageObj_.EndItemNo; ++i) {
			switch(category_) {
			case RecordCategory.friend:
				if(i < visitlist_.Count) {
					GameObject itemObj = (GameObject)Instantiate(prefabObj_);
					itemObj.transform.parent = parentItem_g;
					// For example, the third row (idx 2) sits at y 136 - 70 * 2 = -4; every row
					// uses the same z of -0.1.
					itemObj.transform.localPosition = new Vector3(itemBasex_g,
					                                          itemBasey_g - itemOffsety_g * idx,
					                                          -0.1f);
					mypageRecordItem item = itemObj.GetComponent<mypageRecordItem>();
					mypageRecordVisit visit = visitlist_[i];
					// The row text is the visitor's user name followed by the visit message from
					// the table.
					message = visit.userName + accessor.getMessage("MYPAGE_MSG_VISIT_MESSAGE");
					date = visit.date;
					item.init(date, message);
					dispList_.Add(item);
					++idx;
				}
				break;
			case RecordCategory.koban:
				if(i < kobanlist_.Count) {
					GameObject itemObj = (GameObject)Instantiate(prefabObj_);
					itemObj.transform.parent = parentItem_g;
					itemObj.transform.localPosition = new Vector3(itemBasex_g,
					                                          itemBasey_g - itemOffsety_g * idx,
					                                          -0.1f);
					mypageRecordItem item = itemObj.GetComponent<mypageRecordItem>();
					mypageRecordKoban koban = kobanlist_[i];
					message = setKobanString(koban);
					// The epoch value is formatted as year/month/day with a 24-hour time.
					date = TimeFuncs.convEpochToDateStr(koban.date, "yyyy/M/d HH:mm:ss");
					item.init(date, message);
					dispList_.Add(item);
					++idx;
				}
				break;
			// The help category draws no rows.
			case RecordCategory.help:
				break;
			}
		}
	}

	/// <summary>
	/// Enables the paging buttons in pairs from isPrev and isNext. The label is the current page,
	/// the table's slash text and the page count, for example 2, slash text, 3.
	/// </summary>
	void updatePage() {
		if(pageObj_.isPrev()) {
			prevButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			topButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		else {
			prevButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			topButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		if(pageObj_.isNext()) {
			nextButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			bottomButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		else {
			nextButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			bottomButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		MessageTableAccessor accessor = Singleton<MessageTableAccessor>.Instance;
		pageText_g.Text = pageObj_.NowPageNo.ToString() + accessor.getMessage("SYSTEM_MSG_SLASH") + pageObj_.MaxPageNum.ToString();
	}

	/**
	 * ページ前移動ボタン押下.
	 */
	void onPrev() {
		// The sound and redraw happen only when PageObject reports that the move succeeded.
		if(pageObj_.prev()) {
			Debug.Log("onPrev");
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			update();
		}
	}

	/**
	 * ページ後移動ボタン押下.
	 */
	void onNext() {
		if(pageObj_.next()) {
			Debug.Log("onNext");
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			update();
		}
	}

	/**
	 * ページ先頭へ移動ボタン押下.
	 */
	void onTop() {
		// Jumps to page 1 and redraws only if jump returns true; onBottom does the same with
		// MaxPageNum.
		if(pageObj_.jump(1)) {
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			update();
		}
	}
	
	/**
	 * ページ末尾へ移動ボタン押下.
	 */
	void onBottom() {
		if(pageObj_.jump(pageObj_.MaxPageNum)) {
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			update();
		}
	}
	
	/**
	 * 終了.
	 */
	public override void term() {
		// Destroys every row GameObject that update created and empties the list; update calls
		// this first on each redraw.
		for(int i = 0; i < dispList_.Count; ++i) {
			Destroy(dispList_[i].gameObject);
		}
		dispList_.Clear();
	}

	/** カテゴリフレンドボタン押下. */
	void onFriend() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		// Restores the friend description and date heading that onKoban and setKobanString
		// replace, then repages from the cached visit list without sending a new request.
		setCategory(RecordCategory.friend, friendButton_g);

		MessageTableAccessor accessor = Singleton<MessageTableAccessor>.Instance;
		descText_g.Text = accessor.getMessage("MYPAGE_MSG_RECORD_DESC");
		headerDateText_g.Text = accessor.getMessage("MYPAGE_MSG_VISIT_DATE");

		pageObj_.init(visitlist_.Count, maxDispItems_g);

		update();
	}

	/** カテゴリこばんボタン押下. */
	void onKoban() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		setCategory(RecordCategory.koban, kobanButton_g);

		MessageTableAccessor accessor = Singleton<MessageTableAccessor>.Instance;
		descText_g.Text = accessor.getMessage("MYPAGE_MSG_REWARD_CREDIT_DESC");
		headerDateText_g.Text = accessor.getMessage("MYPAGE_MSG_DATE");

		// The request is sent only while kobanflag is false. The page is reset from the current
		// kobanlist_ and redrawn right away, and the callback redraws again when the logs arrive.
		if(! kobanflag){
			getKobanLogs();
		}
		pageObj_.init(kobanlist_.Count, maxDispItems_g);
		
		update();
	}

	/** カテゴリヘルプボタン押下. */
	void onHelp() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		setCategory(RecordCategory.help, helpButton_g);

		if(! helpflag){
			getHelpLogs();
		}
		
		update();
	}

	/** カテゴリ設定. */
	void setCategory(RecordCategory category, UIButton button) {
		// カテゴリボタン設定
		enableCategoryButtonAll(true);
		// Shows each category button again and hides the selected one, so the marker moved to its
		// position appears in its place. For an int-based enum, GetHashCode returns the value, so
		// friend, koban and help play animations 0, 1 and 2.
		enableCategoryButton(button, false);
		// 選択中カテゴリ設定
		category_ = category;
		// 選択位置移動
		categorySelect_g.transform.localPosition = button.transform.localPosition;
		// 選択アクション
		categorySelect_g.PlayAnim(category.GetHashCode());
	}

	/** カテゴリをすべて活性・非活性. */
	void enableCategoryButtonAll(bool flg) {
		// Uses the GameObject.active property, which changes only the object itself.
		friendButton_g.gameObject.active = flg;
		kobanButton_g.gameObject.active = flg;
	}

	/** カテゴリボタンの活性・非活性. */
	void enableCategoryButton(UIButton button, bool flg) {
		button.gameObject.active = flg;
	}

	/**
	* 文言作成
	**/
	private string setKobanString(mypageRecordKoban koban) {
		// The access field chooses the branch, and reason is the key into the item tables. An
		// access value with no case returns an empty message. Each call also resets descText_g to
		// the koban description.
		string message = string.Empty;
		MessageTableAccessor accessor = Singleton<MessageTableAccessor>.Instance;
		descText_g.Text = accessor.getMessage("MYPAGE_MSG_REWARD_CREDIT_DESC");
		
		switch(koban.access) {
		case "charge":
			// A charge whose reason is buy uses the purchase message; any other charge reason uses
			// the support message.
			if(koban.reason == "buy")
				message = koban.creditAmount.ToString() + accessor.getMessage("SYSTEM_MSG_COIN") + accessor.getMessage("MYPAGE_MSG_REWARD_BUY");
			else
				message = koban.creditAmount.ToString() + accessor.getMessage("SYSTEM_MSG_COIN") + accessor.getMessage("MYPAGE_MSG_REWARD_GET_SUPPORT");
			break;
		case "buyShopItem":
			// The message joins the item name, quantity, count text, amount, coin text and used
			// text, with no separators.
			message = Singleton<ShopItemTableAccessor>.Instance.getName(koban.reason) + koban.quantity.ToString() + accessor.getMessage("MYPAGE_MSG_REWARD_BUY_TO_COUNT") + koban.creditAmount.ToString() + accessor.getMessage("SYSTEM_MSG_COIN") + accessor.getMessage("MYPAGE_MSG_REWARD_USED");
			break;
		case "accelerateProduceTask":
			// A positive table time is divided by 60 with integer division, and the number shown
			// is creditAmount times the result; for example, time 1800 and amount 3 give 30 * 3 =
			// 90.
			int timeval = Singleton<AccelerateProduceTableAccessor>.Instance.getTime(koban.reason);
			if(timeval > 0) {	// 1以上の時だけ60で割る
					timeval = timeval / 60;
			}
			message = (koban.creditAmount * timeval).ToString() + accessor.getMessage("MYPAGE_MSG_REWARD_BUY_TO_ACCELERATE") + koban.creditAmount.ToString() + accessor.getMessage("SYSTEM_MSG_COIN") + accessor.getMessage("MYPAGE_MSG_REWARD_USED");
			break;
		case "boosterPack":
			message = accessor.getMessage("MYPAGE_MSG_REWARD_BOOSTERPACK") + accessor.getMessage("MYPAGE_MSG_REWARD_PARENT_RIGHT")
					+ Singleton<BoosterPackTableAccessor>.Instance.getPackName(koban.reason) + accessor.getMessage("MYPAGE_MSG_REWARD_PARENT_LEFT") + koban.quantity.ToString() + accessor.getMessage("MYPAGE_MSG_REWARD_BUY_TO_COUNT") + koban.creditAmount.ToString() + accessor.getMessage("SYSTEM_MSG_COIN") + accessor.getMessage("MYPAGE_MSG_REWARD_USED");
			break;

		case "buyVoice":
			message = accessor.getMessage("MYPAGE_MSG_REWARD_VOICEACTOR") + accessor.getMessage("MYPAGE_MSG_REWARD_PARENT_RIGHT")
					+ Singleton<VoiceTableAccessor>.Instance.getActorName(koban.reason) + accessor.getMessage("MYPAGE_MSG_REWARD_PARENT_LEFT") + accessor.getMessage("MYPAGE_MSG_REWARD_BUY_TO") + koban.creditAmount.ToString() + accessor.getMessage("SYSTEM_MSG_COIN") + accessor.getMessage("MYPAGE_MSG_REWARD_USED");
			break;
		case "enlargeCharacterLimit":
			message = accessor.getMessage("MYPAGE_MSG_REWARD_BUSHO_FRAME") + accessor.getMessage("MYPAGE_MSG_REWARD_PARENT_RIGHT")
					+ Singleton<EnlargeCharacterLimitTableAccessor>.Instance.getName(koban.reason) + accessor.getMessage("MYPAGE_MSG_REWARD_PARENT_LEFT") + accessor.getMessage("MYPAGE_MSG_REWARD_BUY_TO") + koban.creditAmount.ToString() + accessor.getMessage("SYSTEM_MSG_COIN") + accessor.getMessage("MYPAGE_MSG_REWARD_USED");
			break;
		case "buyBackgroundItem":
			ShopItemBgTableAccessor acc = Singleton<ShopItemBgTableAccessor>.Instance;
			// Background items whose table category is near use the forward label; any other
			// category uses the back label.
			string posname = (acc.getCategory(koban.reason) == "near") ? accessor.getMessage("MYPAGE_MSG_REWARD_BG_FORWARD") : accessor.getMessage("MYPAGE_MSG_REWARD_BG_BACK");
			string itemname = acc.getName(koban.reason);
			message = posname + accessor.getMessage("MYPAGE_MSG_REWARD_PARENT_RIGHT") + itemname + accessor.getMessage("MYPAGE_MSG_REWARD_PARENT_LEFT") + accessor.getMessage("MYPAGE_MSG_REWARD_BUY_TO") + koban.creditAmount.ToString() + accessor.getMessage("SYSTEM_MSG_COIN") + accessor.getMessage("MYPAGE_MSG_REWARD_USED");
			break;

		case "migrate":	// お引越し
			string messagetemp = accessor.getMessage("MYPAGE_MSG_REWARD_MIGRATE");
			// The message is formatted only when the table returns a non-empty template, with the
			// credit amount as {0}; otherwise it stays empty.
			if(messagetemp != string.Empty) {
					message = string.Format(messagetemp, koban.creditAmount);
			}
			break;
		case "extendCharacterStore":
			// Uses the same table lookup and wording as enlargeCharacterLimit.
			message = accessor.getMessage("MYPAGE_MSG_REWARD_BUSHO_FRAME") + accessor.getMessage("MYPAGE_MSG_REWARD_PARENT_RIGHT")
					+ Singleton<EnlargeCharacterLimitTableAccessor>.Instance.getName(koban.reason) + accessor.getMessage("MYPAGE_MSG_REWARD_PARENT_LEFT") + accessor.getMessage("MYPAGE_MSG_REWARD_BUY_TO") + koban.creditAmount.ToString() + accessor.getMessage("SYSTEM_MSG_COIN") + accessor.getMessage("MYPAGE_MSG_REWARD_USED");
			break;
		case "hireNavigator":
			// The reason is mapped to a navigator id through the items table, and the template
			// receives the navigator name as {0} and the credit amount as {1}.
			string navigatorId = Singleton<ItemsTableAccessor>.Instance.getParameterId(koban.reason);
			string navigatorName = Singleton<NavigatorTableAccessor>.Instance.getName(navigatorId);
			message = string.Format( accessor.getMessage("MYPAGE_MSG_REWARD_HIRENAVIGATOR"), navigatorName , koban.creditAmount);
			break;
		}

		return message;
	}
}
