/*
 * Runs the sea trade command menu for one building. Setup reads the map, building, friends and
 * fleet data from the window parameters and writes the fleet's bonuses into the info tape. It then
 * clones six trade entries from the menu0 template, starting each with the time and gold reduction
 * rates. decideWaterTrade takes a mode: 0 opens the friend-selection window with the same map,
 * building, trade, friends and gold rate; 1 asks to cancel and then calls the cancel API; 2 hands
 * the mission to the reward state. The static checks compare a trade's intelligence and costs with
 * the player's current values, and calcGold applies the gold reduction.
 */
using System;
using UnityEngine;
using System.Collections;

//海上輸送のコマンドメニュー画面
public class PoliticWaterTradeWindow : WindowBase
{
	UnityEngine.Transform baseBg_;
	/// <summary>
	/// Number of trade entries cloned from the template.
	/// </summary>
	const int displayMax_ = 6;
	/// <summary>
	/// Horizontal step between entries: x = -450 + 180 * i, so the entries sit from -450 through
	/// 450.
	/// </summary>
	const int offsetX_ = 180;
	/// <summary>
	/// Width of one entry, used with the list's itemSpacing to decide whether six entries need
	/// scrolling.
	/// </summary>
	const int ItemWidth_g = 155;
	const int InfoTapeLow_g = -206;
	const int InfoTapeMid_g = -219;

	UserStatus userStatus_;
	PoliticMessageTableAccessor msgTable_;
	PoliticDeckTableAccessor deckTable_;
	WaterBorneTradeTableAccessor wbTradeTable_;
	ItemsTableAccessor itemTable_;


	bool isQuit_;
	int knowledge_;
	/// <summary>
	/// isWaitingStart_ blocks repeated start requests and isWaitingCall_ repeated cancel requests
	/// until each reply arrives; setup resets both.
	/// </summary>
	bool isWaitingStart_ = false;
	bool isWaitingCall_ = false;

	int mapId_;
	string buildingId_;
	/// <summary>
	/// Fleet bonuses read in setup, each 0 when absent; they are percentages, shown with a % sign
	/// and divided by 100 in calcGold.
	/// </summary>
	double timeCrunchRate_;
	double goldSavingRate_;
	double successRate_;
	Hashtable friendHash_;

	public PoliticWaterTradeWindow ()
	{
	}

	/// <summary>
	/// Each of these getters returns 0.0 when its key is missing, so a missing entry reads as no
	/// bonus.
	/// </summary>
	double getTimeCrunchRate (Hashtable hash)
	{
		double result = 0.0;
		if (hash.ContainsKey ("decrement")) {
			result = (double)hash ["decrement"];
		}
		return result;
	}

	double getGoldSavingRate (Hashtable hash)
	{
		double result = 0.0;
		if (hash.ContainsKey ("item11_0000101")) {
			result = (double)hash ["item11_0000101"];
		}
		return result;
	}

	double getSuccessRate (Hashtable hash)
	{
		double result = 0.0;
		if (hash.ContainsKey ("gain")) {
			result = (double)hash ["gain"];
		}
		return result;
	}

	public override bool setup (WindowController.WindowParameter parameter)
	{
		// テーブル参照
		userStatus_ = Singleton<UserStatus>.Instance;
		msgTable_ = Singleton<PoliticMessageTableAccessor>.Instance;
		deckTable_ = Singleton<PoliticDeckTableAccessor>.Instance;
		wbTradeTable_ = Singleton<WaterBorneTradeTableAccessor>.Instance;
		itemTable_ = Singleton<ItemsTableAccessor>.Instance;

		// パラメータから、必要な情報を収集
		if (parameter.hash.ContainsKey ("sheet")) {	//テーブルシート名
			string tableSheetName = (string)parameter.hash ["sheet"];
			// A given sheet name reloads the shared trade table before any of its rows are read.
			wbTradeTable_.setup (tableSheetName);
		}
		
		// The map id is 2 unless the parameters give one.
		mapId_ = 2;
		if (parameter.hash.ContainsKey ("mapId")) {
			mapId_ = (int)parameter.hash ["mapId"];
		}
		
		buildingId_ = string.Empty;
		if (parameter.hash.ContainsKey ("buildingId")) {
			buildingId_ = (string)parameter.hash ["buildingId"];
		}

		friendHash_ = null;
		if (parameter.hash.ContainsKey ("friends")) {
			friendHash_ = (Hashtable)parameter.hash["friends"];
		}
		UnityEngine.Transform info = base.transform.Find ("playerInfo");
		UnityEngine.Transform bg = base.transform.Find ("bgTape");
		UnityEngine.Transform menuTemplate = bg.Find ("menu0");

		// knowledge_ is the deck's total intelligence for this map, shown after the player info
		// label.
		knowledge_ = deckTable_.calcParamIntAll (mapId_);
		SpriteText text = info.GetComponent<SpriteText> ();
		text.Text = msgTable_.getMessage ("POLITIC_MSG_WATER_PLINFO") + knowledge_.ToString ();

		string effectStr = string.Empty;
		//fleetにデータが入っているか確認
		if (parameter.hash.ContainsKey ("fleet")) {
			
			Hashtable fleet = (Hashtable)parameter.hash ["fleet"];
			Hashtable fleetEffects;
			fleetEffects = (Hashtable)fleet ["fleetEffects"];

			// id counts the effects already written: a line break follows the second, two spaces
			// separate effects on a line, and the fifth starts on a new line through
			// Environment.NewLine.
			int id = 0;
			//名前と項目がseparate
			if (fleetEffects.ContainsKey ("timeCrunch")) {
				Hashtable timeCrunch = (Hashtable)fleetEffects ["timeCrunch"];
				timeCrunchRate_ = getTimeCrunchRate (timeCrunch);	//decrementの名前が変わるたびに修正する必要性
				if (timeCrunchRate_ != 0.0) {
					effectStr = effectStr + msgTable_.getMessage ("POLITIC_MSG_INFO_TIME_CRUNCH");
					// Rates are rounded to one decimal: 12.34 becomes round(123.4) / 10 = 12.3.
					float roundStrTime = Mathf.Round ((float)timeCrunchRate_ * 10) / 10;
					effectStr = effectStr + " " + roundStrTime.ToString () + "%";
					id++;
					if (id == 2) {
						effectStr = effectStr + "\n";
					} 
				}
			}
			if (fleetEffects.ContainsKey ("increaseReward")) {
				Hashtable increaseReward = (Hashtable)fleetEffects ["increaseReward"];
				//名前と項目がいっしょ
				foreach (DictionaryEntry entry in increaseReward) {
					if (id == 4) {
						effectStr = effectStr + Environment.NewLine;
					} else if (id != 0) {
						effectStr = effectStr + "  ";
					}
					string itemId = (string)entry.Key;
					string name = itemTable_.getName (itemId);
					double increase = (double)entry.Value;
					effectStr = effectStr + string.Format (msgTable_.getMessage ("POLITIC_MSG_INFO_INCREASE_REWARD"), name);
					float roundStr = Mathf.Round ((float)increase * 10) / 10;
					effectStr = effectStr + " " + roundStr.ToString () + "%";
					id++;
					if (id == 2) {
						effectStr = effectStr + "\n";
					} 
				}
			}

			if (fleetEffects.ContainsKey ("successRate")) {
				Hashtable successRate = (Hashtable)fleetEffects ["successRate"];
				successRate_ = getSuccessRate (successRate);

				if (successRate_ != 0.0) {
					if (id == 4) {
						effectStr = effectStr + Environment.NewLine;
					} else if (id != 0) {
						effectStr = effectStr + "  ";
					}
					effectStr = effectStr + msgTable_.getMessage ("POLITIC_MSG_INFO_SUCCESS_RATE");
					float roundStrSuccess = Mathf.Round ((float)successRate_ * 10) / 10;
					effectStr = effectStr + " " + roundStrSuccess.ToString () + "%";
					id++;
					if (id == 2) {
						effectStr = effectStr + "\n";
					}
				}
				
			}
			if (fleetEffects.ContainsKey ("successRateForFriend")) {
				Hashtable successRateForFriend = (Hashtable)fleetEffects ["successRateForFriend"];
				// This overwrites successRate_, so when both success entries exist the field keeps
				// the friend rate.
				successRate_ = getSuccessRate (successRateForFriend);

				if (successRate_ != 0.0) {
					if (id == 4) {
						effectStr = effectStr + Environment.NewLine;
					} else if (id != 0) {
						effectStr = effectStr + "  ";
					}
					effectStr = effectStr + msgTable_.getMessage ("POLITIC_MSG_INFO_FRIEND_SUCCESS_RATE");
					float roundStrSuccess = Mathf.Round ((float)successRate_ * 10) / 10;
					effectStr = effectStr + " " + roundStrSuccess.ToString () + "%";
					id++;
				}
				
			}
			if (fleetEffects.ContainsKey ("costSavings")) {
				Hashtable costSavings = (Hashtable)fleetEffects ["costSavings"];
				// goldSavingRate_ is passed on to the entries, to payOutCosts and to the
				// friend-selection window.
				goldSavingRate_ = getGoldSavingRate (costSavings);
				if (goldSavingRate_ != 0.0) {
					if (id == 4) {
						effectStr = effectStr + Environment.NewLine;
					} else if (id != 0) {
						effectStr = effectStr + "  ";
					}
					effectStr = effectStr + msgTable_.getMessage ("POLITIC_MSG_INFO_GOLD_SAVING");
					float roundStrGold = Mathf.Round ((float)goldSavingRate_ * 10) / 10;
					effectStr = effectStr + " " + roundStrGold.ToString () + "%";
					id++;
					if (id == 2) {
						effectStr = effectStr + "\n";
					} 
				}
			}
				
			// When no nonzero effect was written, the tape shows the no-effect message instead.
			if (id == 0) {
				effectStr = msgTable_.getMessage ("POLITIC_MSG_INFO_NO_EFFECT");
			}

			UnityEngine.Transform child = base.transform.Find ("infoTape/title");
			SpriteText title = child.GetComponent<SpriteText> ();
			title.Text = msgTable_.getMessage ("POLITIC_MSG_INFO_FLEET");


			UnityEngine.Transform infotape = base.transform.Find ("infoTape/fleetInfo0");
			SpriteText tape = infotape.GetComponent<SpriteText> ();
			tape.Text = effectStr;
		}

		// Each entry's startup receives this table of map and building.
		Hashtable param = new Hashtable ();
		param.Add ("mapId", mapId_);
		param.Add ("buildingId", buildingId_);	//win01ではpoliticWaterTradeからentryに変更するのでそれに合わせる→そちらでも格納することにする
		Hashtable hash = param;

		//スクロールリストの取得
		UIScrollList scrollList = bg.GetComponent<UIScrollList> ();
		// The list's viewable width follows the screen width, and ClearList drops old items before
		// the clones are added.
		scrollList.viewableArea.x = ServiceLocator<Configs> .Instance.ScreenWidth;
		scrollList.extraEndSpacing = 0.0f;
		scrollList.UpdateCamera ();
		scrollList.ClearList (true);

		for (int i = 0; i < displayMax_; i++) {
			GameObject skeleton = menuTemplate.gameObject;
			GameObject baseBg = Instantiate (skeleton) as GameObject;
			baseBg.transform.parent = bg;
			baseBg.transform.localPosition = new Vector3 (-450 + offsetX_ * i, 0, -5);
			baseBg.name = "menu_" + i.ToString ();
			PoliticWaterTradeInfo tradeInfo = baseBg.GetComponent<PoliticWaterTradeInfo> ();
			if (null == tradeInfo) {
				continue;
			}
			// Entry i receives its index plus the time and gold rates, which stay 0 when no fleet
			// was passed.
			tradeInfo.startup (i, hash, timeCrunchRate_, goldSavingRate_);	//仮パラメータ

			//項目が少ない時はスクロールリストに入れない
			if (ServiceLocator<Configs> .Instance.ScreenWidth < (ItemWidth_g + scrollList.itemSpacing) * 6) {
				// Entries join the scroll list only when six of them, each ItemWidth_g plus
				// spacing, are wider than the screen. For example, spacing 5 gives 960, so an
				// 800-wide screen scrolls, while a 1024-wide one keeps the entries as fixed
				// children.
				scrollList.AddItem (baseBg);
			}
			// The y is set to 16 after the optional AddItem, for scrolled and fixed entries alike.
			Vector3 vec = baseBg.transform.localPosition;
			vec.y = 16f;
			baseBg.transform.localPosition = vec;
		}
		scrollList.LateUpdate ();

		// The template is destroyed once all clones exist, so it does not show as a seventh entry.
		Destroy (menuTemplate.gameObject);

		//情報テープウインドウ
		UnityEngine.Transform infoTape = base.transform.Find ("infoTape");
		// The back button calls onClose by name.
		GameObject backObj = GlobalButton.CreateBackButton (base.transform, this, "onClose");
		GlobalButton.LayoutRightBottom (backObj);

		// The low layout uses a smaller back button offset and places the info tape at y -206;
		// other layouts use -219.
		if (ServiceLocator<Configs> .Instance.Layout == Configs.LayoutType.Low) {
			GlobalButton.SetPos (backObj, new Vector3 (4, -3, -2));
			infoTape.localPosition = new Vector3 (0, InfoTapeLow_g, -1);
		} else {
			GlobalButton.SetPos (backObj, new Vector3 (7, -7, -2));
			infoTape.localPosition = new Vector3 (0, InfoTapeMid_g, -1);
		}

		//	スクリーンサイズに応じたサイズ変更
		UnityEngine.Transform bgtape = transform.FindChild ("bgTape");
		if (bgtape) {
			bgtape.GetComponent<SimpleSprite> ().SetSize (ServiceLocator<Configs> .Instance.ScreenWidth * 1.5f, ServiceLocator<Configs> .Instance.ScreenHeight * 1.5f);
		}

		// Update reads the scroll list through baseBg_, which is set here at the end of setup.
		baseBg_ = bg;
		isWaitingStart_ = isWaitingCall_ = false;

		return false;	//スタックしない
	}


	void Update ()
	{
		// Each frame the scroll list updates the clipping of its items.
		UIScrollList list = baseBg_.GetComponent<UIScrollList> ();
		list.UpdateClipItems ();
	}

	//ウィンドウを閉じる
	void closeWindow ()
	{
		try {
			StartCoroutine ("close", 0.0f);
		} catch {

		} finally {
		}
	}

	void onClose ()
	{
		// The back button ends the window here with the result set to close.
		result_.id = WindowController.WindowResultId.close;
		closeWindow ();
	}

	/// <summary>
	/// mode picks the action for tradeId: 0 opens friend selection, 1 asks to cancel, 2 opens the
	/// reward; any other value is only logged.
	/// </summary>
	public void decideWaterTrade (int mode, string tradeId)
	{
		//方向チェック
		switch (mode) {
		case 0:
			{
				//プレイヤー選択windowへ遷移
				createPlayerWindow (tradeId);
				break;
			}
		case 1:
			{
				//キャンセル、返金
				base.transform.localPosition = new Vector3 (0, 0, 3000);
				// The window is moved to z 3000 while the dialog is open. Yes calls the cancel
				// API; any other answer closes this window with the result set to cancel.
				createCancelWindow (delegate(WindowController.WindowResult result) {
					if (result.id == WindowController.WindowResultId.ok) {
						//返金
						callWaterTrade ();
					} else {
						result_.id = WindowController.WindowResultId.cancel;
						closeWindow ();
					}
				});
				
				break;
			}
		case 2:
			{
				// The reward state reads the mission from this static field, so it is set before
				// the mode change.
				PoliticFSMWaterTradeReward.ProgressStatus_g = PoliticMissionManager.Instance.MissionList.searchWaterTrade (buildingId_);
				PoliticMap.Instance.FSMUpdater.changeMode (PoliticFSMUpdater.Mode.WaterTradeReward);	
				result_.id = WindowController.WindowResultId.ok;
				closeWindow ();
				break;
			}
		default:
			{
				Debug.LogError ("mode error!! mode: " + mode);
				break;
			}
		}
	}

	//プレイヤー選択画面
	void createPlayerWindow (string tradeId)
	{
		// The keys added here are the ones the friend-selection window's setup reads.
		ServiceLocator<WindowController> .Instance.setMaskCamera (WindowController.WindowMaskCamera.uiCamera);
		
		Hashtable hash;
		Hashtable parameter = new Hashtable();
		parameter.Add ("mapId", mapId_);
		parameter.Add ("buildingId", buildingId_);	//winではこっちです
		parameter.Add ("tradeId", tradeId);
		parameter.Add ("friends", friendHash_);
		parameter.Add ("goldSavingRate", goldSavingRate_);
		hash = parameter;

		// Whatever result the friend-selection window returns, this window then closes without its
		// close sound.
		ServiceLocator<WindowController> .Instance.create ("PoliticWaterTradePlayerWindow", "WaterTradePlayerWindow", hash, true, false, false, delegate(WindowController.WindowResult result) {
			IsCloseSePlay = false;
			closeWindow ();
		});
	}



	//通商コストの使用
	public void payOutCosts (string tradeId)
	{
		// Uses the same deduction as the friend-selection window: action points for action keys,
		// otherwise resources, with only the gold item reduced by goldSavingRate_; ids matching
		// neither are logged.
		ArrayList types = wbTradeTable_.getCostTypes (tradeId);
		ArrayList amounts = wbTradeTable_.getCostAmounts (tradeId);
		
		for (int i = 0; i < types.Count; i++) {
			string type = (string)types [i];
			if (string.Empty == type) {
				continue;
			}
			
			string actKey = userStatus_.convItemIdToActionKey (type);
			string resKey = userStatus_.convItemIdToResourceKey (type);
			
			if (actKey != "none") {	//行動力の場合
				userStatus_.addActionPoint (actKey, -(int)(double)amounts [i]);
			} else if (resKey != "none") {

				//金塊軽減率に適用するのはゴールドだけ
				int cost = PoliticWaterTradeWindow.calcGold ((double)amounts [i], (type == "item11_0000101") ? goldSavingRate_ : 0.0);
				userStatus_.addResourceValue (resKey, -cost);
			} else {
				Debug.LogError ("water borne table error! :" + type);
			}
		}
	}
	
	//通商開始完成wondowの生成
	void createStartWindow ()
	{
		PoliticMessageTableAccessor msgTable = Singleton<PoliticMessageTableAccessor> .Instance;
		string message = msgTable.getMessage ("POLITIC_MSG_START_WATERTRADE");
		
		ServiceLocator<WindowController> .Instance.createInstantWindowDirect (message, null);
	}

	//通商開始
	private void startWaterTrade (string tradeId)
	{
		// Sends the trade without friends; the costs are deducted and the mission stored only when
		// the reply arrives.
		if (isWaitingStart_) {
			return;
		}
		isWaitingStart_ = true;
		Debug.Log ("start waterborne trade WEB API");
		RpcQueue rpcQueue = ServiceLocator<RpcQueue>.Instance;
		rpcQueue.reliable (delegate(object sender) {
			WebApiClient webApi = (WebApiClient)sender;
			webApi.sendWaterTrade (mapId_, buildingId_ ,tradeId, delegate(object result) {
				isWaitingStart_ = false;
				this.payOutCosts (tradeId);	//支払い
				//APIから帰ってきた送信データをここで更新しだす
				Hashtable mission = (Hashtable)result;
				//ミッションに送信データ格納する
				PoliticMissionManager.Instance.MissionList.sendWaterTrade (buildingId_, mission);
				createStartWindow ();
				result_.id = WindowController.WindowResultId.ok;
				this.closeWindow ();
			});
		});
	}
	
	//通商キャンセル
	private void callWaterTrade ()
	{
		// Blocks repeated cancel requests until the reply arrives; the reply Hashtable then
		// updates the mission list for buildingId_.
		if (isWaitingCall_) {
			return;
		}
		isWaitingCall_ = true;
		Debug.Log ("cancel waterborne trade WEB API");
		RpcQueue rpcQueue = ServiceLocator<RpcQueue>.Instance;
		rpcQueue.reliable (delegate(object sender) {
			WebApiClient webApi = (WebApiClient)sender;
			webApi.callWaterTrade (mapId_, buildingId_, delegate(object result) {
				isWaitingCall_ = false;
				PoliticMissionManager missionMgr = PoliticMissionManager.Instance;
				missionMgr.MissionList.cancelWaterTrade (buildingId_, (Hashtable)result);
				result_.id = WindowController.WindowResultId.ok;
				this.closeWindow ();
			});
		});
	}
	
	//はいいいえ選択画面
	void createCancelWindow (WindowController.WindowResultCallback callback)
	{
		Hashtable hash = new Hashtable ();
		// The dialog text is chosen by message code; a small yes/no window is created, and its
		// answer goes to callback.
		hash ["DialogCode"] = "POLITIC_MSG_CANCEL_WATERTRADE";
		
		ServiceLocator<WindowController> .Instance.createMessageWindow (
			MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.a, hash,
			true, false, false, callback);
	}

//	テーブル値計算
	public static bool checkCosts (int mapId, string tradeId, WaterBorneTradeTableAccessor wbTradeTable, UserStatus userStatus, PoliticDeckTableAccessor deckTable)
	{
		//インテリジェンスチェック
		if (deckTable.calcParamIntAll (mapId) < wbTradeTable.getLeastTotalIntelligence (tradeId)) {
			// Too little total intelligence fails the trade before any cost is checked.
			return false;
		}

		bool result = true;
	
		ArrayList types = wbTradeTable.getCostTypes (tradeId);
		ArrayList amounts = wbTradeTable.getCostAmounts (tradeId);
		
		// Every cost is checked even after one has failed; a cost fails when its table amount
		// exceeds the current action points or resource. Gold is compared at its full table
		// amount, without calcGold's reduction.
		for (int i = 0; i < types.Count; i++) {
			string type = (string)types [i];

			if (string.Empty == type) {
				continue;
			}
			
			string actKey = userStatus.convItemIdToActionKey (type);
			string resKey = userStatus.convItemIdToResourceKey (type);
			int amount = (int)(double)amounts [i];

			if (actKey != "none") {	//行動力の場合
				int value = userStatus.getActionPointValue (actKey);
				if (amount > value) {
					result = false;
				}
			} else if (resKey != "none") {
				int value = userStatus.getResourceValue (resKey);
				if (amount > value) {
					result = false;
				}
			} else {
				Debug.LogError ("waterborne trade table error! :" + type);
			}
		}
	
		return result;
	}


	/// <summary>
	/// Returns true as soon as any row of the trade table passes checkCosts for mapId, and false
	/// for an empty table.
	/// </summary>
	public static bool allcheckCosts (int mapId)
	{
		WaterBorneTradeTableAccessor wbTradeTable = Singleton<WaterBorneTradeTableAccessor> .Instance;
		UserStatus userStatus = Singleton<UserStatus> .Instance;
		PoliticDeckTableAccessor deckTable = Singleton<PoliticDeckTableAccessor> .Instance;

		for (int i = 0; i < wbTradeTable.Count; i++) {
			string tradeId = wbTradeTable.searchKey (i);
			if (checkCosts (mapId, tradeId, wbTradeTable, userStatus, deckTable)) {
				return true;	//どれかあればtrue;
			}
		}
		return false;
	}

//金塊軽減処理
	public static int calcGold (double defaultGold, double gainRate)
	{
		// The rate is a percentage, and the cast to int truncates: 1000 at 15 gives 850, while 999
		// at 15 gives 849.15 and so 849. A rate of 0 returns the amount unchanged.
		double result = defaultGold;
		if (gainRate != 0.0) {
			result -= defaultGold * gainRate / 100;
		}
		return (int)result;
	}
}
