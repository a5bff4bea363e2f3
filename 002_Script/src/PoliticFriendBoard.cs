/*
 * Drives the board of friend and menu buttons on the politic map. While the debug-menu information
 * flag is on, Update polls the user's social counts every frame and shows or hides a badge beside
 * the friend, inbox and mail buttons. The button handlers check that no streamed scene change is
 * running and that the map camera is not mid-swipe, and most of them play a sound effect. They
 * then either open a window (friend list, present box, mail box) or hand off to endScene, which
 * streams to another scene. on_ is shared state: it is set when the friend list or mail box is
 * opened, and while it is set, gotoMessageBoard and repeat opens return early.
 */
using System.Collections;
using UnityEngine;

public class PoliticFriendBoard : MonoBehaviour
{
	private PoliticMap map_;

	public UIButton	auction			= null;
	public UIButton nationalPolitics 	= null;
	
	public UIButton	inboxButton_			= null;
	public UIButton	friendButton_			= null;
	public UIButton	mailBoxButton_			= null;
	public UIButton	snapshotButton_			= null;

	public GameObject friendOfferUpdate_		= null;
	public GameObject inboxParcelUpdate_		= null;
	public GameObject unreadMailUpdate_			= null;

	private PoliticMissionManager missionManager_ = null;
	private PackedSprite friendOfferUpdatePs_	= null;
	private PackedSprite inboxParcelUpdatePs_	= null;
	private PackedSprite unreadMailUpdatePs_	= null;
	/// <summary>
	/// -1 means no count has been seen yet. With the button enabled, the first poll finds any
	/// non-negative count unequal to -1 and sets the badge.
	/// </summary>
	private int unreadMailCount_				= -1;
	private int friendOfferCount_				= -1;
	private int inboxParcelCount_				= -1;

	public bool On {
		get { return on_;  }
		set { on_ = value; }
	}
	/// <summary>
	/// The friend window's close callbacks reset this to false, which lets the board reopen it.
	/// </summary>
	private bool on_ = false;
	
	/// <summary>
	/// Caches each badge's PackedSprite and hides all three badges, so a badge appears only after
	/// onSocialUpdate sees a positive count. The three badge objects must be assigned, since they
	/// are used without null checks.
	/// </summary>
	private void Awake()
	{
		if(Politic.MissionCamera) {
			missionManager_ = Politic.MissionCamera.GetComponent<PoliticMissionManager>();
		}
		friendOfferUpdatePs_ 	= friendOfferUpdate_.GetComponent<PackedSprite>();
		inboxParcelUpdatePs_ 	= inboxParcelUpdate_.GetComponent<PackedSprite>();
		unreadMailUpdatePs_		= unreadMailUpdate_.GetComponent<PackedSprite>();

		friendOfferUpdate_.active	= false;
		inboxParcelUpdate_.active	= false;
		unreadMailUpdate_.active	= false;
		
		// ymbga用
		if( ServiceLocator<Configs>.Instance.Container == Configs.ContainerType.ymbga &&
			null != snapshotButton_ ) {
			// Nulling the field after Destroy makes later null checks treat the snapshot button as
			// absent.
			Destroy(snapshotButton_.gameObject);
			snapshotButton_ = null;		
		}
	}

	// Use this for initialization
	void Start()
	{
		if(null != auction) {
			// The auction button starts disabled. setActiveFriendBoards skips it, so toggling the
			// board never re-enables it.
			auction.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		// Taken in Start, so it may be null. The handlers test map_ before they read its camera or
		// operator.
		map_ = PoliticMap.Instance;
	}

	//////////////////////////////////////////////////////////////////////////////////////
	// 友達構築
	private void onSocialUpdate()
	{
		UserStatus user = Singleton<UserStatus>.Instance;
		UserStatus.SocialInformation social = user.SocialInfo;

		// フレンドオファーの更新通知.
		if(friendButton_.controlIsEnabled && friendOfferCount_ != social.FriendOfferCount) {
			friendOfferCount_ = social.FriendOfferCount;
			if(friendOfferCount_ > 0) {
				friendOfferUpdate_.active = true;
			} else {
				friendOfferUpdate_.active = false;
			}
		}
		// A disabled button hides its badge and resets the count to -1. Once the button is
		// re-enabled, the next poll re-evaluates the badge even if the count has not changed.
		if(!friendButton_.controlIsEnabled) {
			friendOfferUpdate_.active = false;
			friendOfferCount_ = -1;
		}
				
		// インボックスの更新通知.
		if(inboxButton_.controlIsEnabled && inboxParcelCount_ != social.InboxParcelCount) {
			inboxParcelCount_ = social.InboxParcelCount;
			if(inboxParcelCount_ > 0) {
				inboxParcelUpdate_.active = true;
			} else {
				inboxParcelUpdate_.active = false;
			}
		}
		if(!inboxButton_.controlIsEnabled) {
			inboxParcelUpdate_.active = false;
			inboxParcelCount_ = -1;
		}
		
		// メールボックスの更新通知.
		if(mailBoxButton_.controlIsEnabled && unreadMailCount_ != social.UnreadMailCount) {
			unreadMailCount_ = social.UnreadMailCount;
			if(unreadMailCount_ > 0) {
				unreadMailUpdate_.active = true;
			} else {
				unreadMailUpdate_.active = false;
			}
		}
		if(!mailBoxButton_.controlIsEnabled) {
			unreadMailUpdate_.active = false;
			unreadMailCount_ = -1;
		}

		//カラー更新
		Color color = new Color(1.0f, 1.0f, 1.0f, Launcher.BringRate);
		if(friendOfferUpdate_.active && friendOfferUpdatePs_) {
			friendOfferUpdatePs_.SetColor(color);
		}
		if(inboxParcelUpdate_.active && inboxParcelUpdatePs_) {
			inboxParcelUpdatePs_.SetColor(color);
		}
		if(unreadMailUpdate_.active && unreadMailUpdatePs_) {
			unreadMailUpdatePs_.SetColor(color);
		}
	}
	
	// 送信用
	private void onInboxlUpdate(Hashtable result)
	{
		if(!result.ContainsKey("inboxParcel")) {
			return;
		}
	}
	private void onFriendUpdate(Hashtable result)
	{
		if(!result.ContainsKey("friendOffer")) {
			return;
		}
	}

	/////////////////////////////////////////

	private void Update()
	{
		// XOR is true only when the cached flag differs from the debug menu, so the render camera
		// is toggled once per change rather than every frame.
		if(isEnableInfo ^ GlobalDebugMenu.IsEnableInformation) {
			isEnableInfo = GlobalDebugMenu.IsEnableInformation;
			GetComponent<EZScreenPlacement>().RenderCamera.enabled = isEnableInfo;
		}
		
		if(isEnableInfo) {
			onSocialUpdate();
		}
	}
	/// <summary>
	/// Starts true, so if the debug flag is off on the first frame, the camera is switched off at
	/// once.
	/// </summary>
	private bool isEnableInfo = true;
	
	/// <summary>
	/// ボタン有効無効制御.
	/// </summary>
	public void setButtonEnable(string name, bool enable)
	{
		// If the named child is missing or has no UIButton, the call does nothing. The two methods
		// below follow the same rule.
		Transform node = transform.FindChild(name);
		if(null == node) {
			return;
		}
		UIButton button = node.GetComponent<UIButton>();
		if(null == button) {
			return;
		}
	
		if(enable) {
			button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		} else {
			button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
	}	
	
	/// <summary>
	/// ボタン表示制御.
	/// </summary>
	public void setButtonHide(string name, bool hide)
	{
		Transform node = transform.FindChild(name);
		if(null == node) {
			return;
		}
		UIButton button = node.GetComponent<UIButton>();
		if(null == button) {
			return;
		}
		button.Hide(hide);
	}	

	/// <summary>
	/// ボタン座標設定.
	/// </summary>
	public void setButtonPosition(string name, Vector3 pos)
	{
		Transform node = transform.FindChild(name);
		if(null == node) {
			return;
		}
		UIButton button = node.GetComponent<UIButton>();
		if(null == button) {
			return;
		}
		// The position is local, so pos is relative to the button's parent.
		button.gameObject.transform.localPosition = pos;
	}


	/// <summary>
	/// ボード内ボタン有効無効
	/// </summary>
	public void setActiveFriendBoards(bool active)
	{
		UIButton.CONTROL_STATE state;
		if(active) {
			state = UIButton.CONTROL_STATE.NORMAL;
		} else {
			state = UIButton.CONTROL_STATE.DISABLED;
		}

		// This collects UIButtons on this object and its active children, skipping the auction
		// button.
		UIButton[] buttons = transform.GetComponentsInChildren<UIButton>();
		foreach(UIButton button in buttons) {
			if(button == auction) {
				continue;
			}
			button.SetControlState(state);
		}
	}

	public void gotoAuction()
	{
		if(PoliticOperator.IsOperated) {
			return;
		}
	}
	
	public void gotoKokugi()
	{
		// These two guards recur in every navigation handler: do nothing while a scene stream runs
		// or while the map is being swiped.
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) {
			return;
		}
		if(map_ && map_.Camera.IsSwipe) {
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		// true stops the background music during the transition to the next scene.
		endScene("kokugi", string.Empty, true);
	}

	public void gotoMessageBoard()
	{
		// 援軍あり
		if(on_) {
			return;
		}
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) {
			return;
		}
		if(map_ && map_.Camera.IsSwipe) {
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		// These checks repeat the ones inside endScene. That way the status view below is left
		// untouched whenever endScene would refuse. The sound has already played by this point,
		// even if the method then returns.
		if(PoliticOperator.IsOperated) {
			return;
		}
		if(null != PoliticMap.Instance && PoliticMap.Instance.BuildingList.getFreezingBuildingCount() != 0) {
			return;
		}
		endScene("board", string.Empty, false);

		if(ServiceLocator<GloabalObjectRead>.Instance.StatusObject) {
			StatusView status = ServiceLocator<GloabalObjectRead>.Instance.StatusObject.GetComponent<StatusView>();
			status.setTimerView(false);
			// Besides hiding the timer as endScene does, this also turns off the link back to
			// mypage while the board scene loads.
			status.enableGotoMypage(false);
		}
	}
	
	public void gotoFriendList()
	{
		if(PoliticOperator.IsOperated) {
			return;
		}
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) {
			return;
		}
		if(map_ && map_.Camera.IsSwipe) {
			return;
		}
		if(map_) {
			// Map operation stays locked while the window is open. Each close callback below
			// unlocks it and clears on_.
			map_.Operator.lockOperate();
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay("se095");

		// すでに開いていた時には開かない
		if(on_) {
			return;
		}
		on_ = true;
		
		// 援軍チュートリアルの時にフレンドボタンを押したらメッセージ表示.
		if(PoliticMissionManager.Instance) {
			PoMissionStatus missionStatus = PoliticMissionManager.Instance.getMissionStatus(PoliticMissionManager.friendTutorialCode_g);
			// While the friend tutorial mission is accepted, a mission message window is shown in
			// place of the friend list.
			if(missionStatus == PoMissionStatus.accepted) {
				ServiceLocator<WindowController>.Instance.create("FriendMissionWindow", "test", null, true, false, false, delegate(WindowController.WindowResult result) {
					if(map_) {
						map_.Operator.unlockOperate();
					}
					Debug.Log("close search send window");
					on_ = false;
				});
			} else {
				// Each open creates a fresh host GameObject for the window controller.
				GameObject controllerObject = new GameObject("friendWindowControll");
				FriendWindowControll controll = controllerObject.AddComponent<FriendWindowControll>();
				controll.startFriendWindow(string.Empty, delegate() {
					if(map_) {
						map_.Operator.unlockOperate();
					}
					Debug.Log ("end FriendWindow");
					on_ = false;
				});
			}
		} else {
			GameObject controllerObject = new GameObject("friendWindowControll");
			FriendWindowControll controll = controllerObject.AddComponent<FriendWindowControll>();
			controll.startFriendWindow(string.Empty, delegate() {
				if(map_) {
					map_.Operator.unlockOperate();
				}
				Debug.Log ("end FriendWindow");
				on_ = false;
			});
		}
	}

	public void gotoNationalPolitics()
	{
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) {
			return;
		}
		if(map_ && map_.Camera.IsSwipe) {
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		endScene("mightOfNation", string.Empty, true);
	}

	public void gotoCollection()
	{
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) {
			return;
		}
		if(map_ && map_.Camera.IsSwipe) {
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		// The second argument picks the sub scene inside mypage. Here it is collection, and the
		// handlers below use ranking and battleLog.
		endScene("mypage", "collection", true);
	}
	
	public void gotoRenking()
	{
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) {
			return;
		}
		if(map_ && map_.Camera.IsSwipe) {
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		endScene("mypage", "ranking", true);
	}

	public void gotoBattleHistory()
	{
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) {
			return;
		}
		if(map_ && map_.Camera.IsSwipe) {
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		endScene("mypage", "battleLog", true);
	}
	
	/// <summary>
	/// 贈り物BOXを開く
	/// </summary>
	public void openPresentBox()
	{
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) {
			return;
		}
		if(map_ && map_.Camera.IsSwipe) {
			return;
		}
		// Launcher.On works as a busy flag. It is set before the inbox opens and cleared in the
		// close callback, so a second press is ignored while the inbox is open.
		if(ServiceLocator<LauncherManager>.Instance.Launcher.On) {
			return;
		}

		// ランチャーを開いて「閉じる動作が終了するまでの間は閉じるアニメが始まらない」ことに対処するためランチャーマネージャ自体を使って前面ＯＮ
		ServiceLocator<LauncherManager>.Instance.Launcher.On = true;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		GameObject inboxObject = new GameObject("inbox");
		InboxReader reader = inboxObject.AddComponent<InboxReader>();
		// On close, if the player is in a scene other than politic and the inbox worker is dirty,
		// a message is shown and then the current scene is force-reloaded over 0.25 s. In that
		// case the worker is cleared whether or not it was dirty.
		reader.open("inbox_frame", delegate () {
			Debug.Log("inbox close");
			ServiceLocator<LauncherManager>.Instance.Launcher.On = false;

			string currentScene = ServiceLocator<StreamingSceneChanger>.Instance.SceneName;
			if( currentScene != string.Empty &&
				currentScene != "politic") {
				if(ServiceLocator<InboxResolveWorker>.Instance.Dirty) {
					ServiceLocator<WindowController>.Instance.createMessageWindowCS(Singleton<MessageTableAccessor>.Instance.getMessage("SP_MSG_MENU_PRESENTBOX"), true, false, false, (res)=>{
						ServiceLocator<StreamingSceneChanger>.Instance.processForce(currentScene, 0.25f, null);
					});
				}
				ServiceLocator<InboxResolveWorker>.clear();
			}
		});
	}
	
	/// <summary>
	/// メールBOXを開く.
	/// </summary>
	public void openMailBox()
	{
		// The sound plays before the guards, so it sounds even when the press is ignored.
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) {
			return;
		}
		if(map_ && map_.Camera.IsSwipe) {
			return;
		}
		// Without a map nothing happens. With a map, the map's state machine is switched to
		// mail-box mode and on_ blocks repeat opens.
		if(null != map_) {
			if(on_) {
				return;
			}
			on_ = true;
			map_.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.MailBox);
		}
	}

	/// <summary>
	/// Refuses while the map operator is busy or any building is freezing. Otherwise it hides the
	/// status timer, removes the gain effects, optionally stops the music over 0.25 s, marks the
	/// launcher as closing, and streams to the next scene over 0.25 s.
	/// </summary>
	private void endScene(string nextSceneName, string subSceneName, bool stopBGM)
	{
		if(PoliticOperator.IsOperated) {
			return;
		}

		PoliticMap map = PoliticMap.Instance;
		if(null != map) {
			int freeze = map.BuildingList.getFreezingBuildingCount();
			if(freeze != 0) {
				return;
			}
		}
		
		if(ServiceLocator<GloabalObjectRead>.Instance.StatusObject) {
			StatusView status = ServiceLocator<GloabalObjectRead>.Instance.StatusObject.GetComponent<StatusView>();
			status.setTimerView(false);
		}

		// ゲインエフェクトを削除する.
		PoliticGainResourceObject[] resources = FindObjectsOfType(typeof(PoliticGainResourceObject)) as PoliticGainResourceObject[];
		foreach(PoliticGainResourceObject it in resources) {
			Destroy(it.gameObject);
		}
		
		if(stopBGM) {
			ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.25f);
		}
		ServiceLocator<LauncherManager>.Instance.IsClose = true;
		ServiceLocator<StreamingSceneChanger>.Instance.process(nextSceneName, subSceneName, 0.25f, null);
	}
}
