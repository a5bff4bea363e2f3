/*
 * Drives one row of the waterborne trade list. startup reads the trade table row at the given
 * index, fills the title, the required time and three info panels (start, cancel, receive), then
 * checkStatus picks which panel to show. Once startup has found the panels, Update calls
 * checkStatus every frame, so costs, remaining time and progress stay current. Only a trade whose
 * id equals this row's tradeId_ shows the cancel or receive panel; otherwise the start panel
 * shows, and checkCosts enables its start button only when action points, the resource cost and
 * deck intelligence all suffice.
 */
using System;
using System.Collections;
using UnityEngine;
/**
 * 水引き交易情報。
 */
public class PoliticWaterTradeInfo : MonoBehaviour
{
	public const string errantryMsgNeed_g				= "POLITIC_MSG_NEED";
	public const string errantryMsgHour_g				= "POLITIC_MSG_HOUR";
	public const string errantryMsgMin_g				= "POLITIC_MSG_MINUTE";
	public const string errantryMsgSec_g				= "POLITIC_MSG_SEC";
	public const string errantryMsgNeedPoliticPoint_g	= "POLITIC_MSG_NEED_POLITIC_POINT";
	public const string errantryMsgNeedResource_g		= "POLITIC_MSG_NEED_RESOURCE";
	public const string errantryMsgNeedKnowledge_g		= "POLITIC_MSG_NEED_KNOWLEDGE";
	public const string errantryMsgPlace0_g			= "POLITIC_MSG_PLACE0";
	public const string errantryMsgPlace1_g			= "POLITIC_MSG_PLACE1";
	public const string errantryMsgPlace2_g			= "POLITIC_MSG_PLACE2";
	public const string errantryMsgPlace3_g			= "POLITIC_MSG_PLACE3";

	/// <summary>
	/// Colour text put before the time label when a time reduction applies; its values match
	/// gainColor_.
	/// </summary>
	const string gainMessageColor_ = "RGBA(0.2, 0.8, 0.5, 1.0 )";

	const int infoStart_	= 0;
	const int infoCancel_	= 1;
	const int infoRecieve_	= 2;
	const int infoMax_		= 3;

	/// <summary>
	/// Colour given to the start panel's resource value when a gold saving rate is set and the cost
	/// is affordable.
	/// </summary>
	Color gainColor_ = new Color(0.2f, 0.8f, 0.5f, 1.0f);

	// 遠征先画像アイコン
	public AsyncLoadSprite	icon_;

	UserStatus	userStatus_;
	/// <summary>
	/// Trade found for this row's building in startup; when null, checkStatus goes straight to
	/// checkCosts.
	/// </summary>
	PoliticWaterTradeProgressStatus trade_;
	WaterBorneTradeTableAccessor	wbTradeTable_	= null;
	PoliticDeckTableAccessor		deckTable_		= null;
	PoliticMissionManager			missionMan_		= null;

	// 情報欄の交易消耗品の見出しスプライト
	SpriteText[] ppoint_		= new SpriteText[(int)InfoType.max];
	SpriteText[] resource_		= new SpriteText[(int)InfoType.max];
	SpriteText[] knowledge_		= new SpriteText[(int)InfoType.max];
	// 情報欄の参照
	Transform[]	info_			= new Transform[(int)InfoType.max];

	/// <summary>
	/// Passed to the deck table to sum intelligence in checkCosts; 0 when the startup parameter has
	/// no mapId.
	/// </summary>
	int				mapId_;
	string			buildingId_;							// 街ID。
	int				placeId_;								// 水引き交易テーブルの行番号。
	string			tradeId_;								// 水引き交易テーブルのID。

	/// <summary>
	/// Panel indices; they follow the child names info0, info1 and info2 found in startup, so
	/// reordering them would swap panels.
	/// </summary>
	enum InfoType
	{
		start	= 0,
		cancel	= 1,
		recieve	= 2,
		max,
	}

	/// <summary>
	/// Percentages set by startup: the time rate shortens the shown time, and the gold rate is
	/// passed to PoliticWaterTradeWindow.calcGold for gold costs.
	/// </summary>
	double			timeCrunchRate_		= 0.0;
	double			goldSavingRate_		= 0.0;

	/// <summary>
	/// Caches the singletons; deckTable_ and missionMan_ are set only here, so startup and
	/// checkCosts rely on Awake having run first.
	/// </summary>
	private void Awake()
	{
		userStatus_		= Singleton<UserStatus>.Instance;
		wbTradeTable_	= Singleton<WaterBorneTradeTableAccessor>.Instance;
		deckTable_		= Singleton<PoliticDeckTableAccessor>.Instance;
		missionMan_		= PoliticMissionManager.Instance;
	}

	void Update()
	{
		if (userStatus_ == null || wbTradeTable_ == null) {
			return;
		}

		// An index past the table end has no trade data, so such rows keep the placeholders from
		// initInfoData.
		if (wbTradeTable_.Count <= placeId_) {
			return;
		}

		// info_ is filled only by startup, so nothing is refreshed before it has run.
		if (null == info_[(int)InfoType.start] || null == info_[(int)InfoType.cancel] || null == info_[(int)InfoType.recieve]) {
			return;
		}

		// Running every frame is what keeps the cancel panel's countdown and progress bar and the
		// cost colours current.
		checkStatus();
	}

	/**
	 * 初期設定。
	 */
	public bool startup(
		int index,
		Hashtable parameter,
		double timeCrunchRate,
		double goldSavingRate
	) {
		// Returns false without touching the UI when any needed table is missing.
		userStatus_	= Singleton<UserStatus>.Instance;
		if (userStatus_ == null) {
			return false;
		}
		wbTradeTable_ = Singleton<WaterBorneTradeTableAccessor>.Instance;
		if (wbTradeTable_ == null) {
			return false;
		}
		PoliticMessageTableAccessor errantryMessageTable	= Singleton<PoliticMessageTableAccessor>.Instance;
		if (errantryMessageTable == null) {
			return false;
		}

		// 時間短縮比率。
		timeCrunchRate_ = timeCrunchRate;
		goldSavingRate_ = goldSavingRate;

		// マップのID。
		mapId_ = 0;
		if (parameter.ContainsKey("mapId")) {
			// The value is unboxed directly, so the parameter must hold an int under mapId.
			mapId_ = (int)parameter["mapId"];
		}

		// 街ID。
		string buildingId = string.Empty;
		if( parameter.ContainsKey("buildingId") ) {
			buildingId = (string)parameter["buildingId"];
		}

		// 情報欄の参照。
		for (int infoItr = 0; infoItr < (int)InfoType.max; infoItr ++) {
			// Children are expected to be named info0, info1 and info2, in InfoType order.
			info_[infoItr] = transform.FindChild("info" + infoItr.ToString());
		}

		// 現在の交易の状況を得る。
		trade_ = missionMan_.MissionList.searchWaterTrade(buildingId);

		// 水引き交易テーブルの行。
		placeId_ = index;
		// An out-of-range index fills placeholders and still counts as success; tradeId_ is not
		// set in that case.
		if (placeId_ >= wbTradeTable_.Count) {
			initInfoData();
			return true;
		}
		tradeId_ = wbTradeTable_.searchKey(placeId_);

		// 水引き交易テーブルの項目。
		string	placeImageId	= wbTradeTable_.getImageId			(tradeId_);
		string	placeName		= wbTradeTable_.getName				(tradeId_);
		int		needKnowledge	= wbTradeTable_.getLeastTotalIntelligence(tradeId_);	// 利用キャラの必要知力合計値。
		int		remainTime		= wbTradeTable_.getDueInterval		(tradeId_);				// 交易が終了するまでの時間。秒単位。

		// 交易にかかるコストを精査する。
		ArrayList costTypes = wbTradeTable_.getCostTypes(tradeId_);
		ArrayList costValues = wbTradeTable_.getCostAmounts(tradeId_);
		string resourceKey = null;
		int resourceValue = 0;
		int needPpoint = 0;
		// Only the first cost entry that maps to a resource is kept; the loop goes on so an
		// action-point cost listed after it is still read into needPpoint.
		for (int costIt = 0; costIt < costTypes.Count; ++costIt) {
			string itemId		= (string)costTypes[costIt];
			string resource		= userStatus_.convItemIdToResourceKey(itemId);
			string actionKey	= userStatus_.convItemIdToActionKey(itemId);

			// A resource is taken only while none has been found yet; a later resource entry falls
			// through to the action key check instead.
			if (resource != "none" && resourceKey == null) {
				resourceKey		= resource;
				// Costs are boxed doubles truncated to int, e.g. 120.9 becomes 120.
				resourceValue	= (int)(double)costValues[costIt];
				continue;
			}
			if( actionKey != "none" ) {
				needPpoint = (int)(double)costValues[costIt];
			}
		}
		// 消費リソースが見つからなければエラー。
		if (resourceKey == null) {
			Debug.LogError("Errantry Table need Resource Error!");
			return false;
		}

		// 交易先見出し。
		SpriteText spriteText = transform.FindChild("placeTitle").GetComponent<SpriteText>();
		if (null != spriteText) {
			spriteText.Text = placeName;
		}

		// 必要時間。
		// 時間短縮分を加味して計算する。
		SpriteText needTime = transform.FindChild("placeClock").GetComponent<SpriteText>();
		// Example: remainTime 7200 s with a rate of 25 gives 7200*75/100 = 5400 s, that is 1 h 30
		// min 0 s.
		int crunchValue		= (int)(remainTime * (100.0 - timeCrunchRate) / 100.0);
		int needHour		= (crunchValue / 3600);						// 時間。
		int needMinutes	= (crunchValue % 3600) / 60;						// 分。
		int needSecond	= (crunchValue % 3600) % 60;						// 秒。
		string needTimeMessage = string.Empty;

		// The colour prefix is added only when a reduction applies, so unreduced times keep the
		// label's own colour.
		if (timeCrunchRate_ != 0.0) {
			needTimeMessage = gainMessageColor_;
		}

		if (null != needTime) {
			// Seconds only choose the format: 7200 s gives the need and hour messages around 2,
			// while 5400 s adds 30 and the minute message.
			if (needMinutes == 0 && needSecond == 0) {
				needTimeMessage += errantryMessageTable.getMessage(errantryMsgNeed_g)
								+ needHour.ToString("###")
								+ errantryMessageTable.getMessage(errantryMsgHour_g);
			}else{
				needTimeMessage += errantryMessageTable.getMessage(errantryMsgNeed_g)
								+ needHour.ToString("###")
								+ errantryMessageTable.getMessage(errantryMsgHour_g)
								+ needMinutes.ToString()
								+ errantryMessageTable.getMessage(errantryMsgMin_g);
			}
			needTime.Text = needTimeMessage;
		}

		// 情報欄の設定。
		for (int infoIt = 0; infoIt < (int)InfoType.max; ++ infoIt) {
			// Every panel gets the same titles and values; the value labels are kept per panel so
			// checkCosts can recolour the start panel's ones.
			SpriteText[] infoTexts = info_[infoIt].GetComponentsInChildren<SpriteText>();

			for (int textIt = 0; textIt < infoTexts.Length; ++ textIt) {
				switch (infoTexts[textIt].gameObject.name) {
				case "resourceTitle":
						infoTexts[textIt].Text = errantryMessageTable.getMessage(errantryMsgNeedResource_g);
						break;
				case "resourceValue":
						// The gold saving rate applies only when the resource is gold; other
						// resources pass 0.0.
						infoTexts[textIt].Text = PoliticWaterTradeWindow.calcGold(resourceValue, (resourceKey == UserStatus.resourcesGoldKeyName_g) ? goldSavingRate_ : 0.0).ToString();
						resource_[infoIt] = infoTexts[textIt];
						break;

				case "ppointTitle":
						infoTexts[textIt].Text = errantryMessageTable.getMessage(errantryMsgNeedPoliticPoint_g);
						break;
				case "ppointValue":
						infoTexts[textIt].Text = needPpoint.ToString();
						ppoint_[infoIt] = infoTexts[textIt];
						break;

				case "knowledgeTitle":
						infoTexts[textIt].Text = errantryMessageTable.getMessage(errantryMsgNeedKnowledge_g);
						break;
				case "konwledgeValue":
						infoTexts[textIt].Text = needKnowledge.ToString();
						knowledge_[infoIt] = infoTexts[textIt];
						break;

				case "remainTitle":
						break;
				case "remainCount":
						break;

				default:
						// Any other label name is only logged and does not stop startup.
						Debug.LogError("Not Found string :" + infoTexts[textIt].gameObject.name);
						break;
				}
			}
		}

		// 交易にかかる消耗品アイコン。
		PackedSprite[] packedSprites = GetComponentsInChildren<PackedSprite>();
		for (int imgIt = 0; imgIt < packedSprites.Length; ++ imgIt) {
			if ("smallIcon" == packedSprites[imgIt].gameObject.name) {
				// The resource key doubles as the animation name of each smallIcon sprite.
				packedSprites[imgIt].PlayAnim(resourceKey);
			}
		}

		// 画像読み込み
		icon_.load(AssetPathConverter.convertUnity3dUrl(placeImageId), placeImageId + "_01",
			() => {
			});

		// Sets the initial panel right away instead of waiting for the next Update.
		checkStatus();

		return true;
	}

	/**
	 * 状態を調べる。
	 */
	public void checkStatus()
	{
		// No trade or an idle trade shows costs, a finished trade the receive panel and a
		// travelling trade the cancel panel; checkFinished and checkCancel still fall back to the
		// start panel when the trade belongs to another row.
		if (trade_ == null) {
			checkCosts();
		} else {
			if (trade_.IsFinished) {
				checkFinished();
			} else if (trade_.IsTravel) {
				checkCancel();
			} else {
				checkCosts();
			}
		}
	}

	/**
	 * 情報欄の初期化。
	 */
	public void initInfoData()
	{
		// Placeholder text for rows whose index lies past the table end.
		string defaultString = "---";

		info_[(int)InfoType.start].gameObject.SetActiveRecursively(true);
		info_[(int)InfoType.cancel].gameObject.SetActiveRecursively(false);
		info_[(int)InfoType.recieve].gameObject.SetActiveRecursively(false);
		// Each visibility switch in this class pairs SetActiveRecursively with the z shift of
		// enableObject.
		enableObject(info_[(int)InfoType.start].gameObject, true);
		enableObject(info_[(int)InfoType.cancel].gameObject, false);
		enableObject(info_[(int)InfoType.recieve].gameObject, false);

		// 交易所見出し。
		SpriteText spriteText = transform.FindChild("placeTitle").GetComponent<SpriteText>();
		if (null != spriteText) {
			spriteText.Text = defaultString;
		}

		// 必要時間。
		SpriteText needTime = transform.FindChild("placeClock").GetComponent<SpriteText>();
		needTime.Text = defaultString;

		// 開始ボタン
		UIButton startButton = info_[(int)InfoType.start].FindChild("startButton").GetComponent<UIButton>();
		// The state is set only when it differs, so calls repeated each frame leave the button
		// untouched.
		if (UIButton.CONTROL_STATE.DISABLE != startButton.controlState) {
			startButton.SetControlState(UIButton.CONTROL_STATE.DISABLE);
		}

		PoliticMessageTableAccessor errantryMessageTable	= Singleton<PoliticMessageTableAccessor>.Instance;
		// Without the message table, the panel labels keep their previous text; only visibility,
		// title, time and button were reset.
		if (errantryMessageTable == null) {
			return;
		}

		// 情報欄の設定。
		for (int infoIt = 0; infoIt < (int)InfoType.max; ++ infoIt) {
			SpriteText[] infoTexts = info_[infoIt].GetComponentsInChildren<SpriteText>();
			for (int textIt = 0; textIt < infoTexts.Length; ++ textIt) {
				switch (infoTexts[textIt].gameObject.name) {
				case "resourceTitle":
						infoTexts[textIt].Text = errantryMessageTable.getMessage(errantryMsgNeedResource_g);
						break;
				case "resourceValue":
						infoTexts[textIt].Text = defaultString;
						resource_[infoIt] = infoTexts[textIt];
						break;

				case "ppointTitle":
						infoTexts[textIt].Text = errantryMessageTable.getMessage(errantryMsgNeedPoliticPoint_g);
						break;
				case "ppointValue":
						infoTexts[textIt].Text = defaultString;
						ppoint_[infoIt] = infoTexts[textIt];
						break;

				case "knowledgeTitle":
						infoTexts[textIt].Text = errantryMessageTable.getMessage(errantryMsgNeedKnowledge_g);
						break;
				case "konwledgeValue":
						infoTexts[textIt].Text = defaultString;
						knowledge_[infoIt] = infoTexts[textIt];
						break;

				case "remainTitle":
						break;
				case "remainCount":
						break;

				default:
						Debug.LogError("Not Found string :" + infoTexts[textIt].gameObject.name);
						break;
				}
			}
		}
	}
	
	/**
	 * 使用できない場合の表示。
	 */
	public void checkDisable()
	{
		// Shows the start panel with its start button disabled, whatever the costs or trade state.
		info_[(int)InfoType.start].gameObject.SetActiveRecursively(true);
		info_[(int)InfoType.cancel].gameObject.SetActiveRecursively(false);
		info_[(int)InfoType.recieve].gameObject.SetActiveRecursively(false);
		enableObject(info_[(int)InfoType.start].gameObject, true);
		enableObject(info_[(int)InfoType.cancel].gameObject, false);
		enableObject(info_[(int)InfoType.recieve].gameObject, false);

		// 開始ボタン
		UIButton startButton = info_[(int)InfoType.start].FindChild("startButton").GetComponent<UIButton>();
		if (UIButton.CONTROL_STATE.DISABLE != startButton.controlState) {
			startButton.SetControlState(UIButton.CONTROL_STATE.DISABLE);
		}
	}

	public void checkFinished()
	{
		// A finished trade of another row leaves this row on the start panel with its start button
		// disabled.
		if (trade_.TradeId != tradeId_) {
			info_[(int)InfoType.start].gameObject.SetActiveRecursively(true);
			info_[(int)InfoType.cancel].gameObject.SetActiveRecursively(false);
			info_[(int)InfoType.recieve].gameObject.SetActiveRecursively(false);
			enableObject(info_[(int)InfoType.start].gameObject, true);
			enableObject(info_[(int)InfoType.cancel].gameObject, false);
			enableObject(info_[(int)InfoType.recieve].gameObject, false);

			// 開始ボタン
			UIButton startButton = info_[(int)InfoType.start].FindChild("startButton").GetComponent<UIButton>();
			if (UIButton.CONTROL_STATE.DISABLE != startButton.controlState) {
				startButton.SetControlState(UIButton.CONTROL_STATE.DISABLE);
			}

		} else {
			info_[(int)InfoType.start].gameObject.SetActiveRecursively(false);
			info_[(int)InfoType.cancel].gameObject.SetActiveRecursively(false);
			info_[(int)InfoType.recieve].gameObject.SetActiveRecursively(true);
			enableObject(info_[(int)InfoType.start].gameObject, false);
			enableObject(info_[(int)InfoType.cancel].gameObject, false);
			enableObject(info_[(int)InfoType.recieve].gameObject, true);

			// 受領ボタン
			UIButton recvButton = info_[(int)InfoType.recieve].FindChild("startButton").GetComponent<UIButton>();
			if (UIButton.CONTROL_STATE.DISABLE == recvButton.controlState) {
				recvButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			}
		}
	}

	public void checkCancel()
	{
		// While another row's trade travels, this row shows a start panel that can't be pressed.
		if (trade_.TradeId != tradeId_) {
			info_[(int)InfoType.start].gameObject.SetActiveRecursively(true);
			info_[(int)InfoType.cancel].gameObject.SetActiveRecursively(false);
			info_[(int)InfoType.recieve].gameObject.SetActiveRecursively(false);
			enableObject(info_[(int)InfoType.start].gameObject, true);
			enableObject(info_[(int)InfoType.cancel].gameObject, false);
			enableObject(info_[(int)InfoType.recieve].gameObject, false);

			// 開始ボタン
			UIButton startButton = info_[(int)InfoType.start].FindChild("startButton").GetComponent<UIButton>();
			if (UIButton.CONTROL_STATE.DISABLE != startButton.controlState) {
				startButton.SetControlState(UIButton.CONTROL_STATE.DISABLE);
			}

		} else {
			info_[(int)InfoType.start].gameObject.SetActiveRecursively(false);
			info_[(int)InfoType.cancel].gameObject.SetActiveRecursively(true);
			info_[(int)InfoType.recieve].gameObject.SetActiveRecursively(false);
			enableObject(info_[(int)InfoType.start].gameObject, false);
			enableObject(info_[(int)InfoType.cancel].gameObject, true);
			enableObject(info_[(int)InfoType.recieve].gameObject, false);

			// 終了時刻。
			SpriteText spriteText = info_[(int)InfoType.cancel].FindChild("remainCount").GetComponent<SpriteText>();
			if (null != spriteText) {
				// RestTime is in seconds; TimeSpan formats it as hh:mm:ss, e.g. 5400 gives
				// 01:30:00.
				spriteText.Text = TimeSpan.FromSeconds(trade_.RestTime).ToString();
			}

			// 進捗。
			UIProgressBar progress = info_[(int)InfoType.cancel].FindChild("progressBar").GetComponent<UIProgressBar>();
			if (null != progress) {
				// Fraction elapsed against the table's unreduced due interval, e.g. due 3600 and
				// RestTime 900 give 0.75.
				progress.Value = 1.0f - (float)trade_.RestTime / (float)wbTradeTable_.getDueInterval(tradeId_);
			}

			// 早送りボタン。
			UIButton hurry = info_[(int)InfoType.cancel].FindChild("shortcutButton").GetComponent<UIButton>();
			// The hurry button is kept disabled in every case here.
			if (UIButton.CONTROL_STATE.DISABLE != hurry.controlState) {
				hurry.SetControlState(UIButton.CONTROL_STATE.DISABLE);
			}

			// 取消ボタン
			UIButton cancelButton = info_[(int)InfoType.cancel].FindChild("startButton").GetComponent<UIButton>();
			if (UIButton.CONTROL_STATE.DISABLE == cancelButton.controlState) {
				cancelButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			}
		}
	}

	/// <summary>
	/// Checks each cost entry of this row against the user's current stock and turns the start
	/// button on only if all checks and the intelligence check pass; it ends by showing the start
	/// panel.
	/// </summary>
	public void checkCosts()
	{
		bool enable = true;

		ArrayList costTypes		= wbTradeTable_.getCostTypes(tradeId_);
		ArrayList costValues	= wbTradeTable_.getCostAmounts(tradeId_);

		// 消耗リソース。
		if (null != resource_[(int)InfoType.start]) {
			// Reset to white first so a shortfall that has since been covered loses its red.
			resource_[(int)InfoType.start].Color = Color.white;

			for (int needIt = 0; needIt < costTypes.Count; ++needIt) {
				string needCode = (string)costTypes[needIt];
				// Empty codes are skipped; an entry is tried as action points first, then as a
				// resource, and anything else is logged.
				if( String.Empty == needCode ) {
					continue;
				}
				string ppointKey = userStatus_.convItemIdToActionKey(needCode);
				string resourceKey = userStatus_.convItemIdToResourceKey(needCode);
				if (ppointKey != "none") {
					if ((int)(double)costValues[needIt] > userStatus_.getActionPointValue(ppointKey)) {
						ppoint_[(int)InfoType.start].Color = Color.red;
						enable = false;
					}
				} else if (resourceKey != "none") {
					// The same calcGold cost shown by startup is compared, so the check matches
					// the displayed value.
					int costGold = PoliticWaterTradeWindow.calcGold((double)costValues[needIt], (resourceKey == UserStatus.resourcesGoldKeyName_g) ? goldSavingRate_ : 0.0);
					if (costGold > userStatus_.getResourceValue(resourceKey)) {
						resource_[(int)InfoType.start].Color = Color.red;
						enable = false;
					} else if( 0.0 != goldSavingRate_ ) {
						resource_[(int)InfoType.start].Color = gainColor_;
					}
				} else {
					Debug.LogError("waterborne trade table error! :" + needCode);
				}
			}
		}

		// 知識
		if (null != knowledge_[(int)InfoType.start]) {
			knowledge_[(int)InfoType.start].Color = Color.white;
			// The deck's summed intelligence for mapId_ must reach the row's least total
			// intelligence; an equal sum is enough.
			if (deckTable_.calcParamIntAll(mapId_) < wbTradeTable_.getLeastTotalIntelligence(tradeId_)) {
				knowledge_[(int)InfoType.start].Color = Color.red;
				enable = false;
			}
		}

		// 開始ボタン
		UIButton startButton = info_[(int)InfoType.start].FindChild("startButton").GetComponent<UIButton>();
		if ( enable ) {
			if (UIButton.CONTROL_STATE.DISABLE == startButton.controlState) {
				startButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			}
		} else {
			if (UIButton.CONTROL_STATE.DISABLE != startButton.controlState) {
				startButton.SetControlState(UIButton.CONTROL_STATE.DISABLE);
			}
		}

		// The start panel is shown unconditionally after the checks.
		info_[(int)InfoType.start].gameObject.SetActiveRecursively(true);
		info_[(int)InfoType.cancel].gameObject.SetActiveRecursively(false);
		info_[(int)InfoType.recieve].gameObject.SetActiveRecursively(false);
		enableObject(info_[(int)InfoType.start].gameObject, true);
		enableObject(info_[(int)InfoType.cancel].gameObject, false);
		enableObject(info_[(int)InfoType.recieve].gameObject, false);
	}

	/// <summary>
	/// Example: a finished trade with this tradeId_ gives 2, a travelling one gives 1, and any
	/// other case, including another row's trade, gives 0.
	/// </summary>
	int calcMode()
	{
		int mode = (int)InfoType.start;
		if( trade_ != null && trade_.TradeId == tradeId_ ) {
			if (trade_.IsFinished) {
				mode = (int)InfoType.recieve;
			} else if (trade_.IsTravel) {
				mode = (int)InfoType.cancel;
			}
		}
		return mode;
	}

	/**
	 * 水引き交易場所の決定。
	 */
	public void decideWaterTrade()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// The window is found by its instantiated object name, so it must be open under exactly
		// that name.
		GameObject parent = GameObject.Find("PoliticWaterTradeEntryWindow(Clone)");
		PoliticWaterTradeWindow window = parent.GetComponent<PoliticWaterTradeWindow>();

		Debug.Log("push button: " + tradeId_);

		// Passes the panel index from calcMode together with this row's trade id.
		window.decideWaterTrade(calcMode(), tradeId_);
	}

	/// <summary>
	/// Hides by moving the object 10000 units back in z and shows by moving it forward; the -5000
	/// threshold makes repeated calls harmless, e.g. z 0 hidden becomes -10000, hidden again stays
	/// -10000, shown becomes 0.
	/// </summary>
	private void enableObject(GameObject obj, bool flg)
	{
		Vector3 position = obj.transform.localPosition;

		if (flg) {
			if (position.z <= -5000.0f) {
				position.z += 10000.0f;
			}
		} else {
			if (position.z >= -5000.0f) {
				position.z -= 10000.0f;
			}
		}

		obj.transform.localPosition = position;
	}
}
