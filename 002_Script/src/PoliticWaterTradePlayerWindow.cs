/*
 * Shows the deck choice for a sea trade with friends. Setup reads the map, building, trade, friend
 * table and gold savings rate from the window parameters. It then picks up to four random friends
 * into playList_ and clones the PlayerInfoBase_ template into one own-profile card and four friend
 * cards. The shuffle handler redraws playList_ and rebuilds the friend cards. Starting the trade
 * sends playList_ to the server; the costs are deducted, the mission recorded and the window
 * closed only in the reply callback. Closing through the mask destroys every card before the
 * window closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//海上輸送のデッキ選択
public class PoliticWaterTradePlayerWindow : WindowBase
{
	/// <summary>
	/// User ids of the friends picked by shuffleFriend, at most four, in slot order;
	/// createFriendInfo and decideWaterTrade both read it.
	/// </summary>
	List<string> playList_ = new List<string> ();
	/// <summary>
	/// Friend cards currently on screen, kept so destroyFriendInfo can remove them before a
	/// reshuffle or on close.
	/// </summary>
	List<PoliticWaterTradePlayerInfo> list_ = new List<PoliticWaterTradePlayerInfo> ();

	public PoliticWaterTradePlayerWindow ()
	{
	}

	public UIButton shuffle_;
	UIButton start_;

	public GameObject PlayerInfoBase_;

	/// <summary>
	/// Y of the lower guide text: InfoYLow_g on the low layout, InfoYMid_g otherwise, stored in
	/// infoY_ by setup.
	/// </summary>
	const int InfoYLow_g = 232;
	const int InfoYMid_g = 274;
	WaterBorneTradeTableAccessor wbTradeTable_;
	PoliticMessageTableAccessor msgTable_;
	UserStatus userStatus_;

	//受け渡される情報
	int mapId_;
	string buildingId_;
	string tradeId_;
	/// <summary>
	/// Friend data keyed by user id; each value is the Hashtable handed to a card's startup. Setup
	/// puts an empty table here when no friends are passed.
	/// </summary>
	Hashtable friendsHash_;
	/// <summary>
	/// Percentage taken off the gold cost in payOutCosts, passed in by the command window.
	/// </summary>
	double goldSavingRate_;

	int infoY_;

	PoliticWaterTradePlayerInfo myInfo_;

	/// <summary>
	/// Order matters: shuffleFriend must fill playList_ before createFriendInfo reads it, and list_
	/// is cleared first so old card references are dropped.
	/// </summary>
	public override bool setup (WindowController.WindowParameter parameter)
	{
		// テーブル参照
		wbTradeTable_ = Singleton<WaterBorneTradeTableAccessor>.Instance;
		msgTable_ = Singleton<PoliticMessageTableAccessor>.Instance;
		userStatus_ = Singleton<UserStatus>.Instance;
		// パラメータから、必要な情報を収集
		mapId_ = 0;
		if (parameter.hash.ContainsKey ("mapId")) {
			mapId_ = (int)parameter.hash ["mapId"];
		}
		
		buildingId_ = null;
		if (parameter.hash.ContainsKey ("buildingId")) {
			buildingId_ = (string)parameter.hash ["buildingId"];
		}

		tradeId_ = null;
		if (parameter.hash.ContainsKey ("tradeId")) {
			tradeId_ = (string)parameter.hash ["tradeId"];
		}

		if (parameter.hash.ContainsKey ("friends")) {
			friendsHash_ = (Hashtable)parameter.hash ["friends"];
		} else {
			friendsHash_ = new Hashtable();
		}

		goldSavingRate_ = 0.0;
		if (parameter.hash.ContainsKey ("goldSavingRate")) {
			goldSavingRate_ = (double)parameter.hash ["goldSavingRate"];
		}

		shuffleFriend ();
		list_.Clear ();
		createMyInfo (parameter.hash);
		createFriendInfo (parameter.hash);

		// プレイヤー選択画面の見本を、プレファブから取得して非アクティブにする
		// 　プレファブをそのまま使うと弄った時にプレファブ自体を壊してしまうので、
		// 　必ずインスタンスを作って使う
		PlayerInfoBase_.SetActiveRecursively (false);

		//マスク処理で閉じる処理に入るコールバック
		setMaskCollisionCallback (new WindowMaskPanel.MaskCollisionCallback (onClose));

		//スタートボタンの取得とセットアップ
		string path = "start";
		// The start button is a fresh instance of the loaded skeleton, parented to this window;
		// scriptWithMethodToInvoke points its press at this component.
		UIButton skeleton = SceneResources.load<UIButton> (path);
		start_ = (UIButton) UIButton.Instantiate (skeleton);
		start_.transform.parent = this.transform;
		start_.scriptWithMethodToInvoke = this;

		shuffle_.transform.FindChild ("text").GetComponent<SpriteText> ().Text = msgTable_.getMessage ("SP_MSG_POLITIC_WATERERRANTRY_FRIEND");

		//低解像度のみイレギュラー対応
		if (ServiceLocator<Configs> .Instance.Layout == Configs.LayoutType.Low) {
			// The low layout puts shuffle and start side by side at x -120 and 120, y -136;
			// otherwise only start moves, centered at y -216, and shuffle keeps its prefab
			// position.
			infoY_ = InfoYLow_g;
			shuffle_.transform.localPosition = new Vector3 (-120, -136, -10);
			start_.transform.localPosition = new Vector3 (120, -136, -10);
		} else {
			infoY_ = InfoYMid_g;
			start_.transform.localPosition = new Vector3 (0, -216, -10);
		}

		//フレンドが四人以下の場合はシャッフルボタンを無効化
		if (friendsHash_.Count <= 4) {
			// With four or fewer friends, shuffleFriend already picks every one of them, so a
			// reshuffle could only change their order; the button is disabled and its label
			// greyed.
			shuffle_.SetControlState (UIButton.CONTROL_STATE.DISABLED);
			shuffle_.transform.FindChild ("text").GetComponent<SpriteText> ().Color = Color.gray;
		}

		//下部案内表示
		GameObject fontPrefab;
		if (ServiceLocator<Configs> .Instance.Layout == Configs.LayoutType.Low) {
			// The guide text uses font18 on the low layout and font24 otherwise; if the prefab
			// does not load, the guide is skipped.
			fontPrefab = SceneResources.load<GameObject> ("font18");
		} else {
			fontPrefab = SceneResources.load<GameObject> ("font24");
		}

		if (null != fontPrefab) {
			GameObject civilizationInfomation = Instantiate (fontPrefab) as GameObject;
			civilizationInfomation.transform.parent = this.gameObject.transform;
			civilizationInfomation.transform.localPosition = new Vector3 (0, (float)infoY_, -2);

			SpriteText text = civilizationInfomation.GetComponent<SpriteText> ();
			if (null != text) {
				// テキストの表示
				text.Text = msgTable_.getMessage ("POLITIC_MSG_INFO_SELECT_FRIEND");
				// テキストの表示位置の設定。
				text.Anchor = SpriteText.Anchor_Pos.Upper_Center;
				text.SetAlignment (SpriteText.Alignment_Type.Left);
			}
		}

		//画面下部ヘルプ
		GameObject helpBase = SceneResources.load<GameObject> ("font18");
		if (null != helpBase) {
			GameObject helpText = Instantiate (helpBase) as GameObject;

			// A new empty object pinned to the screen's bottom center carries the help text.
			EZScreenPlacement script = new GameObject ().AddComponent<EZScreenPlacement> ();
			script.transform.parent = this.gameObject.transform;
			script.ignoreZ = true;
			script.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_CENTER;
			script.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_BOTTOM;
			script.PositionOnScreen ();

			helpText.transform.parent = script.transform;
			// Subtracting the main camera's x and y cancels the camera offset within the placement
			// object, and +32 lifts the text above the bottom edge.
			helpText.transform.localPosition = new Vector3 (-Camera.main.transform.position.x, - Camera.main.transform.position.y + 32, -1f);

			SpriteText text = helpText.GetComponent<SpriteText> ();
			if (null != text) {
				// テキストの表示
				text.Text = msgTable_.getMessage ("POLITIC_MSG_MENU_HELP_INFO");
				// テキストの表示位置の設定。
				text.Anchor = SpriteText.Anchor_Pos.Middle_Center;
			}
		}

		//	スクリーンサイズに応じたサイズ変更
		Transform child = transform.FindChild ("bgTape");
		// The background is sized to 1.5 times the screen width and height, so it extends past the
		// screen edges.
		child.GetComponent<SimpleSprite> ().SetSize (ServiceLocator<Configs> .Instance.ScreenWidth * 1.5f, ServiceLocator<Configs> .Instance.ScreenHeight * 1.5f);

		return false;
	}

	//自分の情報
	void createMyInfo (Hashtable hash)
	{
		// The own card is placed at x 316, to the right of the friend cards, whose x runs from
		// -334 to 134.
		GameObject infoObject = Instantiate (PlayerInfoBase_) as GameObject;
		infoObject.name = "myPlayerInfo";
		myInfo_ = infoObject.GetComponent<PoliticWaterTradePlayerInfo> ();
		if (null != myInfo_) {
			myInfo_.transform.parent = this.transform;
			myInfo_.transform.localPosition = new Vector3 (316f, 10f, -10f);
			myInfo_.startupMyProfile ();
		}
	}

	void destroyMyInfo ()
	{
		// Clearing myInfo_ makes a second call do nothing.
		if (null != myInfo_) {
			Destroy (myInfo_.gameObject);
			myInfo_ = null;
		}
	}

	//フレンドの中からランダムで４人をトップ画面に参加させる　③
	void shuffleFriend ()
	{
		// Keys are copied to a list so each picked id can be removed, which keeps a friend from
		// being drawn twice.
		List<string> keyList = new List<string> ();
		foreach (DictionaryEntry entry in friendsHash_) {
			keyList.Add ((string)entry.Key);
		}
	
		int playCount = keyList.Count < 4? keyList.Count: 4;
		playList_.Clear ();
		for (int i = 0; i < playCount; i++) {
			// Random.value lies in 0..1 inclusive, so index spans 0..Count-1. Example: with 6 keys
			// and value 0.37, round(5 * 0.37) = round(1.85) = 2; that id is then removed, leaving
			// 5 keys for the next draw.
			int index = (int)Mathf.Round ((keyList.Count - 1) * UnityEngine.Random.value);
			string userId = keyList [index];
			playList_.Add (userId);
			keyList.Remove (userId);
		}
	}

	//フレンドデッキ
	void createFriendInfo (Hashtable hash)
	{
		// Four cards are always built; a slot past the end of playList_ passes a null user id and
		// a null friend table to startup.
		for (int i = 0; i < 4; i++) {
			GameObject infoObject = Instantiate (PlayerInfoBase_) as GameObject;
			infoObject.name = "FriendProfile" + (i + 1).ToString ();
			// Setup deactivates the template, so clones made on a reshuffle would stay hidden
			// without this call.
			infoObject.SetActiveRecursively (true);
			PoliticWaterTradePlayerInfo script = infoObject.GetComponent<PoliticWaterTradePlayerInfo> ();
			if (null == script) {
				continue;
			}
			string userId = null;
			Hashtable friend = null;
			if (i < playList_.Count) {
				userId = playList_ [i];
				friend = (Hashtable)friendsHash_ [userId];
			}
			script.startup (i + 1, userId, friend);

			// そのうえで座標を設定し
			script.transform.parent = this.transform;
			// Slot i sits at x = -334 + 156 * i, giving -334, -178, -22 and 134.
			script.transform.localPosition = new Vector3 (-334f + 156 * i, 10f, -10f);
			list_.Add (script);
		}
	}

	void destroyFriendInfo ()
	{
		// Destroy removes the objects at the end of the frame; clearing list_ drops the references
		// so createFriendInfo starts from an empty list.
		foreach (PoliticWaterTradePlayerInfo script in list_) {
			Destroy (script.gameObject);
		}
		list_.Clear ();

	}
	//フレンドをシャッフルする　④
	void onShaffle ()
	{
		Debug.Log ("put shaffle button!!");

		//SE追加
		ServiceLocator<SoundPlayer> .Instance.sePlay ("se005");

		// A new draw comes first, then the old cards are destroyed and new ones are built from the
		// fresh playList_.
		shuffleFriend ();
		destroyFriendInfo ();
		createFriendInfo (null);
	}
	
	void createStartWindow ()
	{
		PoliticMessageTableAccessor msgTable = Singleton<PoliticMessageTableAccessor> .Instance;
		string message = msgTable.getMessage ("POLITIC_MSG_START_WATERTRADE");
		
		ServiceLocator<WindowController> .Instance.createInstantWindowDirect (message, null);
	}

	//通商コストの消費
	public void payOutCosts (string tradeId)
	{
		// types and amounts are parallel lists from the trade table; entry i of each describes one
		// cost.
		ArrayList types = wbTradeTable_.getCostTypes (tradeId);
		ArrayList amounts = wbTradeTable_.getCostAmounts (tradeId);
		
		for (int i = 0; i < types.Count; i++) {
			string type = (string)types [i];
			if (string.Empty == type) {
				continue;
			}
			
			string actKey = userStatus_.convItemIdToActionKey (type);
			string resKey = userStatus_.convItemIdToResourceKey (type);
			
			// An id that maps to an action key is charged as action points; otherwise a resource
			// key is tried, and an id matching neither is only logged.
			if (actKey != "none") {	//行動力
				userStatus_.addActionPoint (actKey, -(int)(double)amounts [i]);

			} else if (resKey != "none") {
				// Only that item id gets goldSavingRate_ taken off through calcGold; for example,
				// 1000 at 15 percent deducts 850.
				int cost = PoliticWaterTradeWindow.calcGold ((double)amounts [i], (type == "item11_0000101") ? goldSavingRate_ : 0.0);	//ゴールドの場合は軽減機能対応
				userStatus_.addResourceValue (resKey, -cost);
				
			} else {
				Debug.LogError ("water borne table error! :" + type);
			}
		}
	}

	/// <summary>
	/// True from sending the start request until its reply arrives; presses in between are ignored.
	/// </summary>
	bool isWaitingStart_ = false;
	//通商開始
	private void decideWaterTrade ()
	{
		if (isWaitingStart_) {
			return;
		}
		isWaitingStart_ = true;
		Debug.Log ("start waterborne trade WEB API");

		//フレンドIDをArrayListに格納
		ArrayList friendList = new ArrayList ();
		// The API takes an ArrayList, so playList_ is copied in slot order.
		for (int i = 0; i < playList_.Count; i++) {
			friendList.Add (playList_ [i]);
		}

		RpcQueue rpcQueue = ServiceLocator<RpcQueue>.Instance;
		rpcQueue.reliable (delegate(object sender) {
			WebApiClient webApi = (WebApiClient)sender;

			// Costs are deducted only inside the reply callback, so nothing is charged before the
			// reply arrives.
			webApi.sendWaterTradeWithFriends (mapId_, buildingId_, tradeId_, friendList, delegate(object result) {
				isWaitingStart_ = false;

				payOutCosts (tradeId_);	//支払い
				Hashtable mission = (Hashtable)result;
				// The reply Hashtable is stored as the mission for buildingId_; then the start
				// notice is shown and the result is set to ok before closing.
				PoliticMissionManager.Instance.MissionList.sendWaterTrade (buildingId_, mission);	//記録

				createStartWindow ();
				result_.id = WindowController.WindowResultId.ok;

				//SE追加
				ServiceLocator<SoundPlayer> .Instance.sePlay ("se079");

				closeWindow ();
			});
		});
	}
	
	//ウィンドウを閉じる
	void closeWindow ()
	{
		try {
			// Closing runs the close coroutine by name with a 0 delay; any exception from starting
			// it is caught and ignored.
			StartCoroutine ("close", 0.0f);
		} catch {

		} finally {
		}
	}
	
	//マスクコリジョンからウィンドウ閉じる
	void onClose ()
	{
		// Runs when the mask outside the window is hit. The result is set to close, and all cards
		// are destroyed before the window closes.
		result_.id = WindowController.WindowResultId.close;
		destroyMyInfo ();
		destroyFriendInfo ();
		closeWindow ();
	}
}
