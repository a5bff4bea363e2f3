/*
 * Drives a screen where the player picks a colour variant of one navigator, rents it or sets it
 * active, and previews its voice. setup must run first; Start then adds the voice player and
 * requests the colour details, either from a built-in table in debug mode or from the server. The
 * response fills detailList, one Detail per colour, and one window is built for each Detail that
 * passes the table check. Selection and purchase go through confirmation windows. A cancel
 * restores the previous selection from the pre/cur id pairs, and a confirmed choice is passed to
 * callback as a Hashtable.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

public class NavigatorChangeSelect : MonoBehaviour {
	public delegate void Callback(
		Hashtable hash  // Send parameter
	);
	
	/// <summary>
	/// Vertical message offsets for the low layout. Other layouts use the Mid value of zero.
	/// </summary>
	private const int WindowMsgOffset1Low_g = 30;
	private const int WindowMsgOffset2Low_g = 20;
	private const int WindowMsgOffsetMid_g  =  0;
	public GameObject naviLTNode;
	public NavigatorChangeBustUpFader naviBustUpFader;

	public SpriteText voiceActorText;
	public SpriteText naviInformation;
	public SpriteText naviEffect;
	public UIButton testVoiceBtn;

	/// <summary>
	/// Passed as adjY to createMessageWindow, for confirmation windows and result windows
	/// respectively.
	/// </summary>
	protected int windowMsgOffset1_ = 0;
	protected int windowMsgOffset2_ = 0;
	public SpriteText voiceTestText_;
	protected UIButton backButton_;
	/// <summary>
	/// Guards onReturn against a second press. It is cleared again when a confirmation window
	/// closes.
	/// </summary>
	protected bool on_ = false;

	public Callback callback;
	/// <summary>
	/// One entry per colour, indexed by window position. The index is also used as the colour id
	/// for textures and selection.
	/// </summary>
	protected List<Detail> detailList = new List<Detail>();
	protected string navigatorId = string.Empty;
	private BattleVoiceManager voiceManager;
	/// <summary>
	/// The cur/pre pairs hold the applied colour and the highlighted window. onCancel copies pre
	/// back into cur.
	/// </summary>
	protected int curSelectColorId = 0;
	protected int preSelectColorId = 0;
	protected int curSelectWindowId = 0;
	protected int preSelectWindowId = 0;
	private bool bRental = false;
	private NavigatorChangeEnv env;

	/// <summary>
	/// World x and z given to each confirmation window in createMessageWindow.
	/// </summary>
	protected float confirmWnd_X = 106f;
	protected float confirmWnd_Z = -100f;

	/// <summary>
	/// Server state for one colour: the key ("color1"…), its 1-based number, the status string, the
	/// expiry epoch and the window built for it.
	/// </summary>
	protected class Detail {
		public string colorId;
		public int colorIndex;
		public string status;
		public long expireAt;
		public NavigatorChangeNVWindow window;
	}

	/// <summary>
	/// firstId below zero means no colour is applied. curSelectColorId keeps the negative value,
	/// while the window ids are clamped to 0 so a window is always highlighted.
	/// </summary>
	public void setup(
		NavigatorChangeEnv env,
		string navigatorId,
		int firstId
	) {
		SetupSp();
		this.env = env;
		this.navigatorId = navigatorId;
		this.curSelectColorId = firstId;
		this.curSelectWindowId = this.preSelectWindowId = (firstId < 0) ? 0 : firstId;
		// Usage type "rental" turns on price display in resettingNavigatorWindow.
		this.bRental = Singleton<NavigatorTableAccessor>.Instance.getUsageType(navigatorId) == "rental";
		if (naviInformation != null) {
			naviInformation.Text = string.Empty;
		}
		naviEffect.Text = string.Empty;
	}

	void SetupSp() {
		// BackBtn
		GameObject backBtnObj = GlobalButton.CreateBackButton(this.transform, this, "onReturn");
		GlobalButton.LayoutRightBottom(backBtnObj);
		backButton_ = GlobalButton.GetButton(backBtnObj);
		// The back button stays disabled until callbackSetting has the colour data, so the screen
		// cannot be left half-built.
		backButton_.controlIsEnabled = false;
		GameObject politicBtn = GlobalButton.CreatePoliticButton(this.transform, this, "onReturnPolitic");
		GlobalButton.LayoutRightTop(politicBtn);
		
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
			windowMsgOffset1_ = WindowMsgOffset1Low_g;
			windowMsgOffset2_ = WindowMsgOffset2Low_g;
		} else {
			windowMsgOffset1_ = WindowMsgOffsetMid_g;
			windowMsgOffset2_ = WindowMsgOffsetMid_g;
		}

		
		MessageTableAccessor messageDB = Singleton<MessageTableAccessor> .Instance;
		voiceTestText_.Text = messageDB.getMessage("SP_MSG_MYPAGE_PLAY_VOICE");

		on_ = false;
	}
	public bool On {
		set { on_ = value; }
		get { return on_; }
	}

	/// <summary>
	/// Runs once, after the first detail response. It builds Details, then windows (which can prune
	/// detailList), then fills labels and the bust-up image for the clamped first selection.
	/// </summary>
	private void callbackSetting(Hashtable inHash) {
		// 「戻る」ボタンを選択できるようにする.
		backButton_.controlIsEnabled = true;
		
		bool isExistSetting = this.createNavigatorDetails(inHash, true);

		createNavigatorWindows(inHash);
		this.resettingNavigatorWindow(true);
		
		int selNum = this.curSelectColorId < 0 ? 0 : this.curSelectColorId;

		changeNaviInformation(selNum);
		NavigatorChangeTexLoader.load(this.navigatorId, selNum, NavigatorChangeTexLoader.Type.BustUp, delegate(Texture2D tex) {
			naviBustUpFader.init(tex);
		});

		MessageTableAccessor messageDB = Singleton<MessageTableAccessor>.Instance;
		
		// ウィンドウ下部ボイス
		string voiceId 		= Singleton<NavigatorTableAccessor> .Instance.getVoiceId(this.navigatorId);
		string voiceActor 	= Singleton<NavigatorVoiceTableAccessor> .Instance.getVoiceActorName(voiceId);
		string voiceActorJp = messageDB.getMessage(voiceActor);
		string naviVAText 	= string.Format(Singleton<MessageTableAccessor> .Instance.getMessage("NAVIGATORCHANGE_MSG_VOICEACTOR"), voiceActorJp);
		this.voiceActorText.Text = naviVAText;

		// フレーバーテキスト
		this.naviEffect.Text = Singleton<NavigatorTableAccessor>.Instance.getFlavorText(this.navigatorId);
	}

	/// <summary>
	/// Reads keys "color1" to "color9" from navigatorDetails, keeping each present key in numeric
	/// order. With isReset false, the Detail at the same list position is reused so its window
	/// survives a refresh. Returns whether any status is "active".
	/// </summary>
	protected bool createNavigatorDetails(Hashtable inHash, bool isReset) {

		bool isExistSetting = false;

		List<Detail> newDetailList = new List<Detail>();
		Hashtable navigatorDetails = HashAccessFuncs.getHash(inHash, "navigatorDetails");
		
		// If "color2" is missing, "color3" takes list index 1 and reuses the Detail that was
		// previously at index 1.
		for (int i = 1; i < 10; i++) {
			if( navigatorDetails.ContainsKey("color"+i) ) {

				Detail d = getDetail(isReset, i-1);
				d.colorId = "color"+i;
				d.colorIndex = i;

				Hashtable dHash = HashAccessFuncs.getHash(navigatorDetails,d.colorId);
				d.status = HashAccessFuncs.getStr(dHash,"status");
				d.expireAt = HashAccessFuncs.getInt(dHash,"expireAt");

				if (d.status == "active") {
					isExistSetting = true;
				}

				newDetailList.Add(d);
			}
		}
		detailList = newDetailList;
		return isExistSetting;
	}

	/// <summary>
	/// An index past the current list gives a fresh Detail with no window. onDecide removes those
	/// before resettingNavigatorWindow dereferences d.window.
	/// </summary>
	Detail getDetail(bool isNew, int id) {
		if (isNew) {
			return new Detail();
		} else {
			if (id >= detailList.Count) {
				return new Detail();
			} else {
				return detailList[id];
			}
		}
	}
	

	/// <summary>
	/// Creates one window per leading valid Detail under naviLTNode and centres the row in a
	/// five-slot strip. The first loop counts every valid colour.
	/// </summary>
	private void createNavigatorWindows(Hashtable inHash) {
		NavigatorTableAccessor navigatorTableAccessor = Singleton<NavigatorTableAccessor>.Instance;

		//Navigator色選択部分
		GameObject nvWindowPrefab = SceneResources.load<GameObject>("NavigatorWindow");
		if (nvWindowPrefab != null) {
			float adj1X = 0.0f;
			float slotWidth = 110.0f;
			Vector3 startPos = naviLTNode.transform.localPosition;
			float adj2X = 0.0f;

			int createNum = 0;
			for (int i = 0; i < detailList.Count; i++) {
				Detail d = detailList[i];
				if( !navigatorTableAccessor.isValidate(this.navigatorId,d.colorIndex) ) {
					continue;
				}
				createNum++;
			}
			// Example: with 3 valid colours, (5-3)*110*0.5 = 55*2 = 110, so windows sit at x =
			// 110, 220 and 330.
			adj2X = (5 - createNum) * slotWidth * 0.5f;

			int setCount = 0;
			int selNum = this.curSelectColorId < 0 ? 0 : this.curSelectColorId;
			List<Detail> valiDetalList = new List<Detail>();
			for (int i = 0; i < detailList.Count; i++) {
				Detail d = detailList[i];
				if( !navigatorTableAccessor.isValidate(this.navigatorId,d.colorIndex) ) {
					// Stops at the first colour that fails isValidate, so later colours get no
					// window and are dropped from detailList below.
					break;
				}
				setCount++;
				valiDetalList.Add(d);

				GameObject nvWindow = (GameObject)Instantiate(nvWindowPrefab);
				nvWindow.transform.parent = naviLTNode.transform;
				nvWindow.transform.localPosition = new Vector3(adj2X + adj1X + i * slotWidth, 10f, 0f);
				d.window = nvWindow.GetComponent<NavigatorChangeNVWindow>();
			}
			detailList = valiDetalList;
		}
	}

	/// <summary>
	/// Reapplies status, index, callbacks and (for rentals) prices to every existing window. It is
	/// called after the first build and after each refresh or cancel.
	/// </summary>
	protected void resettingNavigatorWindow(bool reloadTexture) {
		bool isExistSetting = isExistSettingNavigator();

		int current_credit = Singleton<UserStatus>.Instance.getResourceValue(UserStatus.resourcesCreditKeyName_g);
		int needed_credit = Singleton<NavigatorTableAccessor>.Instance.getCredit(this.navigatorId);

		for (int i = 0; i < detailList.Count; i++) {
			Detail d = detailList[i];
			NavigatorChangeNVWindow w = d.window;
			// A window is marked as set when it is active, or when it is the first one and no
			// colour is active.
			bool isExistSettingW = (d.status == "active" || (i == 0 && !isExistSetting));
			bool isActive = (d.status == "active");
			bool isHire = (d.status == "hirable");
			w.setup(reloadTexture, i, this.navigatorId, isExistSettingW, isActive, isHire);
			w.Navigator = this;
			if (this.bRental) {
				// Rental 版価格表示
				if (d.status == "activatable" || d.status == "active") {
					w.setPrice(0, true);
				} else if (d.status == "hirable") {
					// Example: 50 credits against a cost of 100 shows the price with the buy
					// button disabled. At 100 credits or more, buying is enabled.
					if (current_credit < needed_credit) {
						w.setPrice(needed_credit, false);
						w.setBtnActivity(false);
					} else {
						w.setPrice(needed_credit, true);
						w.setBtnActivity(true);
					}
				}
			}
			w.callbackPush = onPushSettingBtn;
			w.callbackPushBuy = onPushBuyBtn;
			w.callbackClickWindow = onClickWindow;
		}
	}

	private bool isExistSettingNavigator() {
		foreach (Detail d in detailList) {
			if (d.status == "active") {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Must run before cur ids change so that undoSetting can restore them.
	/// </summary>
	private void backupCurrentSetting()
	{
		this.preSelectColorId = this.curSelectColorId;
		this.preSelectWindowId = this.curSelectWindowId;
	}
	private void undoSetting()
	{
		this.curSelectColorId = this.preSelectColorId;
		this.curSelectWindowId = this.preSelectWindowId;
	}
	private void changeNavigatorBustup(int id)
	{
		NavigatorChangeTexLoader.load(this.navigatorId, id, NavigatorChangeTexLoader.Type.BustUp, delegate(Texture2D tex) {
			naviBustUpFader.setNewTex(tex);
		});
	}
	/// <summary>
	/// Highlights only window id, then updates the text and image to match. The previous state is
	/// kept for a later cancel.
	/// </summary>
	private void changeSelectColor(int id)
	{
		this.backupCurrentSetting();
		
		this.curSelectColorId = id;
		for (int i = 0; i < detailList.Count; i++) {
			detailList[i].window.enable(i == id);
		}
		this.changeNaviInformation(id);
		this.changeNavigatorBustup(id);
	}
	
	private void onPushSettingBtn(int id) {
		
		backButton_.controlIsEnabled = false;

		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginDefine.se_click);
		this.changeSelectColor(id);

		// onSelect is virtual. Its No path calls onSelectCancel, which rolls back the change made
		// above.
		this.onSelect(id, this.onSelectCancel);
	}

	private void onPushBuyBtn(int id) {

		backButton_.controlIsEnabled = false;

		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginDefine.se_click);
		this.changeSelectColor(id);

		// The base onBuy cancels immediately. NavigatorChangeSelectRental overrides it with the
		// rental confirmation.
		this.onBuy(this.navigatorId, id, this.onBuyCancel);
	}

	/// <summary>
	/// Changes only the previewed window, not the applied colour, so no confirmation is shown.
	/// </summary>
	private void onClickWindow(int id) {

		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginDefine.se_click);
		
		this.preSelectWindowId = this.curSelectWindowId;
		this.curSelectWindowId = id;
		for (int i = 0; i < detailList.Count; i++)
		{
			detailList[i].window.popupWindowColor(i == id);
		}
		this.changeNaviInformation(id);
		this.changeNavigatorBustup(id);
	}
	
	/// <summary>
	/// Does nothing when the label is absent or id is beyond the list. Statuses other than the
	/// three handled ones leave the previous text in place.
	/// </summary>
	protected void changeNaviInformation(int id) {
		if (this.naviInformation != null) {
			if( id >= this.detailList.Count ) {
				return;
			}
			Detail d = this.detailList[id];

			MessageTableAccessor messageDB = Singleton<MessageTableAccessor>.Instance;
			if (d.status == "active" || d.status == "activatable") {
				string expTimeStr = TimeFuncs.convEpochToDateStr(d.expireAt, "yyyy/M/d HH:mm");
				this.naviInformation.Text = string.Format(messageDB.getMessage("NAVIGATORCHANGE_MSG_INFORMATION"), expTimeStr);
			} else if (d.status == "hirable") {
				this.naviInformation.Text = messageDB.getMessage("NAVIGATORCHANGE_MSG_HIRABLE");	
			}
		}
	}

	/// <summary>
	/// Shared by both cancel paths. It restores ids, rebuilds window state without reloading
	/// textures, then sets highlight flags. An index of -1 skips its popup update.
	/// </summary>
	private void onCancel() {
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginDefine.se_cancel);
		this.undoSetting();
		this.resettingNavigatorWindow(false);
		if (this.curSelectColorId >= 0) {
			this.detailList[this.curSelectColorId].window.popupWindowColor(false);
		}
		if (this.curSelectWindowId >= 0) {
			this.detailList[this.curSelectWindowId].window.popupWindowColor(true);
		}
		this.changeNavigatorBustup(this.curSelectWindowId);
	}

	private void onSelectCancel(Hashtable hash) {
		this.onCancel();
	}

	private void onBuyCancel(Hashtable hash) {
		this.onCancel();
	}

	/// <summary>
	/// Delivers a Hashtable of the form {navigatorId, navigatorDetails: {colorN: {status,
	/// expireAt}}} to cb. In debug mode this is synchronous. Otherwise it arrives when the queued
	/// RPC returns.
	/// </summary>
	protected void getNavigatorDetails(Callback cb) {
		if (env.isDebugMode()) {
			Hashtable res = new Hashtable();
			
			string usageType = Singleton<NavigatorTableAccessor>.Instance.getUsageType(navigatorId);
			if (usageType == "rental") {
				// status のバリエーションを網羅したデータを生成したいところ☆（＾ｑ＾）
				res["color1"] = new Hashtable() { {"status","hirable"}, {"expireAt", 22222222} };
				res["color2"] = new Hashtable() { {"status","activatable"}, {"expireAt", 44444444} };
				res["color3"] = new Hashtable() { {"status","active"}, {"expireAt", 33333333} };
			} else if (usageType == "default") {
				res["color1"] = new Hashtable() { {"status","activatable"}, {"expireAt", 0} };
				res["color2"] = new Hashtable() { {"status","activatable"}, {"expireAt", 0} };
				res["color3"] = new Hashtable() { {"status","active"}, {"expireAt", 0} };
				res["color4"] = new Hashtable() { {"status","activatable"}, {"expireAt", 0} };
				res["color5"] = new Hashtable() { {"status","activatable"}, {"expireAt", 0} };
			}
			
			Hashtable responder = new Hashtable();
			responder["navigatorId"] = navigatorId;
			responder["navigatorDetails"] = res;
			
			cb(responder);

		} else {

			ServiceLocator<RpcQueue>.Instance.reliable(
				delegate(object sender)
				{
					WebApiClient webApiClient = (WebApiClient)sender;
					webApiClient.getNavigatorDetails(navigatorId, delegate(object result)
					{
						// Becomes null if the result is not a Hashtable, and cb receives that
						// null.
						Hashtable responder = result as Hashtable;
						cb(responder);
					});
				}
			);
		}
		
	}

	void Start() {
		// The voice player is created here, so playVoice is only usable after Start.
		voiceManager = base.gameObject.AddComponent<BattleVoiceManager>();
		this.getNavigatorDetails(callbackSetting);
	}

	private bool hadBoughtNavigator(string naviId, int colorId)
	{
		NavigatorTableAccessor navigatorTableAccessor = Singleton<NavigatorTableAccessor> .Instance;
		string usageType = navigatorTableAccessor.getUsageType(naviId);
		if (usageType != "rental")
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	BattleVoiceManager.Voice curVoice = null;
	private int curVoiceNumber = 0;
	private float voiceWaitTime = 0.0f;

	/// <summary>
	/// If the cached voice has ended, it is loaded again and played once loaded, and curVoice is
	/// swapped in the callback. If it is loaded but idle, it is replayed. Returns false only when
	/// it is already playing.
	/// </summary>
	public bool playVoice(string keyName, string voiceId, int index, NavigatorVoiceTableAccessor.VoiceScene voiceScene) {
		curVoice = voiceManager.getVoice(keyName);
		if (curVoice.isEnd()) {
			voiceManager.load(keyName, voiceId, index, voiceScene, delegate(BattleVoiceManager.Voice vo) {
				vo.play();
				curVoice = vo;
			});
			return true;
		} else {
			if (!curVoice.isPlaying()) {
				curVoice.play();
				return true;
			}
		}
		return false;
	}

	private void onTestVoice() {
		Configs config = ServiceLocator<Configs> .Instance;
		Configs.SwitchType vsi = config.VoiceSetting;
		// With voice turned off, only a warning window is shown and nothing plays.
		if (vsi == Configs.SwitchType.Off) {
			MessageTableAccessor messageDB = Singleton<MessageTableAccessor> .Instance;
			string msg = string.Format(messageDB.getMessage("SP_MSG_VOICE_OFF_WARNING"));
			ServiceLocator<WindowController>.Instance.createMessageWindowCS(msg, true, false, false, delegate(WindowController.WindowResult result) {
			});
			return;
		}

		this.testVoiceBtn.controlIsEnabled = false;
		this.voiceTestText_.SetColor(Color.gray);
		NavigatorTableAccessor accessor = Singleton<NavigatorTableAccessor> .Instance;
		string voiceId = accessor.getVoiceId(navigatorId);
		NavigatorVoiceTableAccessor.VoiceScene[] scene = new NavigatorVoiceTableAccessor.VoiceScene[2] {
			NavigatorVoiceTableAccessor.VoiceScene.FirstGreeting,
			NavigatorVoiceTableAccessor.VoiceScene.NormalGreeting
		};
		// Keeps the button disabled for 1.3 seconds in Update, so it is not re-enabled before
		// asynchronous loading has started playback.
		this.voiceWaitTime = 1.3f;
		// Alternates between greetings: the first press plays FirstGreeting, the second
		// NormalGreeting, and so on.
		this.playVoice(voiceId, voiceId, 0, scene[curVoiceNumber % 2]);
		
		this.curVoiceNumber++;
	}

	static WindowController.WindowResultCallback cvq;
	/// <summary>
	/// Builds a small message window from the VCMessageWindow prefab. It pins the window at
	/// confirmWnd_X/Z, offsets the text by adjX/adjY and returns it so the caller can attach button
	/// callbacks.
	/// </summary>
	protected MessageWindow createMessageWindow( MessageWindow.MessageWindowType type, string msg, float adjX, float adjY ) {
		
		GameObject msgWndPrfb = SceneResources.load<GameObject> ("VCMessageWindow");
		GameObject msgWndObj = (GameObject)Instantiate(msgWndPrfb);
		
		MessageWindow window = msgWndObj.GetComponent<MessageWindow>();
		
		// ＭＳＧウィンドウが使用するパラメータを作成（＾ｑ＾）
		WindowController.WindowParameter wp = new WindowController.WindowParameter();
		wp.hash = new Hashtable()
		{
			{ "MessageWindowSize", MessageWindow.MessageWindowSize.s },
			{ "MessageWindowType", type },
			{ "DirectMessage", msg},
		};

		window.setup(wp);
		
		Vector3 windowPos = msgWndObj.transform.position;
		windowPos.z = this.confirmWnd_Z;
		windowPos.x = this.confirmWnd_X;
		msgWndObj.transform.position = windowPos;
		
		window.messageLocate( new Vector2( adjX, adjY));
		
		return window;
	}

	protected virtual void onSelect( int id, Callback cancelCallback ) {
		MessageWindow msgWindow = createMessageWindow(
			MessageWindow.MessageWindowType.a,
			Singleton<MessageTableAccessor> .Instance.getMessage("NAVIGATORCHANGE_MSG_CONFIRM_NORMAL"),
			0.0f,
			windowMsgOffset1_
			);

		// Yes asks the server to activate the colour key of window id, then continues in onDecide
		// once the response arrives.
		msgWindow.YesButtonCallback = delegate() {

			ServiceLocator<RpcQueue>.Instance.reliable(
				delegate(object sender)
				{
					WebApiClient webApiClient = (WebApiClient)sender;
					webApiClient.activateNavigator( navigatorId, detailList[id].colorId, delegate(object res)
					{
						this.onDecide();
					});
				}
			);

		};
		msgWindow.NoButtonCallback = delegate() {
			cancelCallback(new Hashtable());
			backButton_.controlIsEnabled = true;
			on_ = false;
			voiceActorText.SetColor(Color.white);
		};
	}

	protected virtual void onBuy( string navigatorId, int id, Callback cancelCallback ) {
		cancelCallback(new Hashtable());
	}

	/// <summary>
	/// Starts a detail refresh and shows the success window straight away. The refresh callback can
	/// run before or after OK is pressed.
	/// </summary>
	protected virtual void onDecide() {
		this.getNavigatorDetails(
			delegate(Hashtable hash) {
				backButton_.controlIsEnabled = false;
				this.createNavigatorDetails(hash, false);
				// Drops Details created for colours that had no window at build time.
				this.detailList.RemoveAll(d => d.window == null);
				this.resettingNavigatorWindow(false);
			}
		);

		MessageWindow msgWindow = createMessageWindow(
			MessageWindow.MessageWindowType.c,
			Singleton<MessageTableAccessor> .Instance.getMessage("NAVIGATORCHANGE_MSG_DECIDE_OK"),
			0.0f,
			windowMsgOffset2_
			);
		
		// OK reports the chosen navigator and colour to callback, then unlocks the screen.
		msgWindow.OkButtonCallback = delegate() {
			
			Destroy( msgWindow.gameObject);
			
			Hashtable hash;
			hash = new Hashtable();
			hash.Add("selectNavigatorId", this.navigatorId);
			hash.Add("selectColorId", this.curSelectColorId);
			
			this.callback(hash);

			backButton_.controlIsEnabled = true;
			on_ = false;
			voiceActorText.SetColor(Color.white);
		};
	}

	/// <summary>
	/// The on_ flag makes a repeated press send "return" only once until something clears it.
	/// </summary>
	private void onReturn() {
		if(on_) return;
		on_ = true;
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginDefine.se_cancel);

		Hashtable hash;
		hash = new Hashtable();
		hash.Add("message", "return");

		this.callback(hash);
	}

	private void onReturnPolitic() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("005");
		OnLauncher();
	}

	/// <summary>
	/// Opens the "Launcher" window, passing this object's name and the message "TerminateScene",
	/// which matches the public method below.
	/// </summary>
	private void OnLauncher() {
		Hashtable hash = new Hashtable();

		hash.Add("Script", base.name);
		hash.Add("Message", "TerminateScene");

		ServiceLocator<WindowController>.Instance.create("Launcher", string.Empty, hash, true, false, false, null);
	}

	public void	TerminateScene() {
		UnityEngine.Debug.Log("navigatorChange is TerminateScene");
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.5f);
		ServiceLocator<WebApiClient>.Instance.isOpenShop = false;
	}

	/// <summary>
	/// Each frame, enables the test button once the wait has elapsed and no voice is playing. It is
	/// always enabled before any voice exists, and its label is greyed whenever it is disabled.
	/// </summary>
	void Update() {
		if (testVoiceBtn != null) {
			if (curVoice != null) {
				if (this.voiceWaitTime <= 0.0f) {
					this.testVoiceBtn.controlIsEnabled = !curVoice.isPlaying();
				}
				this.voiceWaitTime -= Time.deltaTime;
			} else {
				this.testVoiceBtn.controlIsEnabled = true;
			}
			
			if (testVoiceBtn.controlIsEnabled) {
				this.voiceTestText_.SetColor(Color.white);
			} else {
				this.voiceTestText_.SetColor(Color.gray);
			}
		}
	}

}
