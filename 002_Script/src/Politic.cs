/*
 * Runs the politic screen's scene object: it caches its cameras, queues the map and avatar
 * requests in Awake, and steps a phase machine in Update from init through login or menu to setup
 * and main. Update waits until Start's mission-state response sets checkTyutorial_, or until the
 * starter has already run, and then waits for the player entry before it picks a path. setup loads
 * either the own map or a ranking friend's map; the own map is rebuilt through gridMap_.reset once
 * both map and avatar data have arrived. Static fields share cameras, the button and flags with
 * other screens, and OnDestroy clears the cameras and button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 政治画面クラス
/// </summary>
public class Politic : MonoBehaviour
{
	/// <summary>
	/// void型を返しobject 一つをパラメータとして持っているRankingデリゲート
	/// </summary>
	public delegate void RewardCallback(object result);

	/// <summary>
	/// Update's screen states: init picks a path once the player entry is ready, login and menu
	/// wait for the FSM, setup runs once, and main idles.
	/// </summary>
	private enum Phase
	{
		init,
		login,
		menu,
		setup,
		main,
	}

	/// <summary>
	/// Static so other screens can set it through IsEventBattleFirst; Awake resets it for each new
	/// screen.
	/// </summary>
	static private bool isEventBattleFirst_ = false;
	/// <summary>
	/// Static target state for controllers_. Update applies it whenever the first controller's
	/// enabled flag differs from it.
	/// </summary>
	static private bool enableControllers_ = false;
	public MonoBehaviour[] controllers_;
	public PoliticMap gridMap_;
	public PoliticAvatorCache avator_;

	/// <summary>
	/// True from the moment sendRequestGetMapData queues its two RPCs until processResetMap
	/// consumes their results. It blocks duplicate requests and sends resetMap to the coroutine.
	/// </summary>
	private bool isRequestMapData_ = false;
	private Hashtable mapDataHash_ = null;
	private Hashtable avatorDataHash_ = null;

	static GameObject button_;

	static LauncherManager launcher_ = null;
	bool checkTyutorial_ = false;
	Phase phase_ = Phase.init;

	static private Camera UiCamera_;
	static private Camera mapCamera_;
	static private Camera missionCamera_;

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		ServiceLocator<Fader>.Instance.play(1.0f, 0.0f);

		avator_ = new PoliticAvatorCache();

		isEventBattleFirst_ = false;

		Script.Layouter.isAutoSkip_ = false;
		Script.Layouter.isFullAutoSkip_ = false;

		// Child objects with exactly these names must exist under this object.
		UiCamera_ = transform.FindChild("UICamera").camera;
		mapCamera_ = transform.FindChild("MapCameraRoot").FindChild("MapCamera").camera;
		missionCamera_ = transform.FindChild("MissionCamera").camera;

		ServiceLocator<GestureEvent>.Instance.AddRayCamera(UiCamera_);
		ServiceLocator<GestureEvent>.Instance.AddRayCamera(missionCamera_);

		launcher_ = ServiceLocator<LauncherManager>.Instance;
		// The map request is queued here, before Update reaches setup, so the data may already be
		// waiting when resetMap runs.
		clearQuestDataCache();
		sendRequestGetMapData();
		Singleton<PoliticMessageTableAccessor>.Instance.setup();
	}

	void OnDestroy()
	{
		ServiceLocator<GestureEvent>.Instance.RemoveAllRayCamera();

		PoliticMap.releaseInstance();
		PoliticWaitingIcon.release();

		UiCamera_ = null;
		mapCamera_ = null;
		missionCamera_ = null;
		button_ = null;

		Singleton<NavigatorMessageTableAccessor>.Instance.clear();
		Singleton<PoliticMessageTableAccessor>.Instance.clear();
		PoliticBuildingModel.clearCache();
	}

	/// <summary>
	///  フレーム更新
	/// </summary>
	void Update()
	{
		// Nothing runs until Start's mission-state response sets checkTyutorial_, unless the
		// starter was already set up on an earlier visit.
		if (!ServiceLocator<LauncherManager>.Instance.IsSetupStarter && !checkTyutorial_)
			return;

		switch (phase_)
		{
			case Phase.init:
				{
					UserStatus user = Singleton<UserStatus>.Instance;
					if (null == user || !user.IsReadyPlayerEntry)
						break;

					gridMap_.resetUserInfo();
					// A player who still needs the login stamp goes through Login mode first.
					gridMap_.FSMUpdater.IsLogin = user.IsNeedLoginStamp ? false : true;

					if (gridMap_.FSMUpdater.IsLogin)
					{
						// Only a finished tutorial whose starter has not yet run shows the menu
						// starter; every other logged-in case goes straight to setup.
						if (ServiceLocator<LauncherManager>.Instance.IsFinishTyutorial && !ServiceLocator<LauncherManager>.Instance.IsSetupStarter)
						{
							enableControllers_ = true;
							gridMap_.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.MenuStarter);
							phase_ = Phase.menu;
						}
						else
						{
							phase_ = Phase.setup;
						}
					}
					else
					{
						GloabalObjectRead gor = ServiceLocator<GloabalObjectRead>.Instance;
						gor.setStatusVisible(true);
						gor.setOptionVisible(true);
						enableControllers_ = true;
						ServiceLocator<GloabalObjectRead>.Instance.VisibleStatusObject(false);
						gridMap_.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Login);
						phase_ = Phase.login;
					}

					// Each orthographic size is half the screen height, which makes one world unit
					// equal one pixel on both UI cameras.
					UiCamera_.orthographicSize = Screen.height * 0.5f;
					missionCamera_.orthographicSize = Screen.height * 0.5f;
				}
				break;

			case Phase.login:
				if (gridMap_.FSMUpdater.IsLogin)
				{
					ServiceLocator<GloabalObjectRead>.Instance.VisibleStatusObject(true);
					if (ServiceLocator<LauncherManager>.Instance.IsFinishTyutorial)
					{
						phase_ = Phase.menu;
					}
					else
					{
						enableControllers_ = false;
						phase_ = Phase.setup;
					}
				}
				break;

			case Phase.menu:
				if (gridMap_.FSMUpdater.IsEndMenuStarter)
				{
					enableControllers_ = false;
					phase_ = Phase.setup;
				}
				break;

			case Phase.setup:
				// Marking the starter as set up lets later visits pass the gate at the top of
				// Update without waiting for Start's response.
				ServiceLocator<LauncherManager>.Instance.IsSetupStarter = true;
				setup();
				phase_ = Phase.main;
				break;

			case Phase.main:
				break;

			default:
				break;
		}

		// Only the first controller is compared, so all controllers_ must share one state and the
		// array must not be empty.
		if (controllers_[0].enabled != enableControllers_)
		{
			EnableControllersDirect(enableControllers_);
		}
	}

	/// <summary>
	/// Plays the player-select voice only when the previous scene is one of the four named quest or
	/// versus scenes.
	/// </summary>
	private void checkPlayNavigatorVoice()
	{
		string prevSceneName = ServiceLocator<StreamingSceneChanger>.Instance.PrevSceneName;
		if ("questSelect" == prevSceneName ||
			"quest" == prevSceneName ||
			"vsSetting" == prevSceneName ||
			"vsBattle" == prevSceneName)
		{
			// プレイヤー選択に戻った
			PoliticScriptCommand.playNavigatorVoice(NavigatorVoiceTableAccessor.VoiceScene.PlayerSelect);
		}
	}

	/// <summary>
	/// Splits the map response into its map, buildings, tasks and building events tables, clears
	/// the building model cache and rebuilds the grid. Controllers are enabled at once, and
	/// callback runs when the grid reports completion.
	/// </summary>
	private void createMap(Hashtable hash, Callback callback)
	{
		Hashtable mapHash = (Hashtable)hash["map"];
		Hashtable buildingsHash = (Hashtable)hash["buildings"];
		Hashtable tasksHash = (Hashtable)hash["tasks"];
		Hashtable eventsHash = (Hashtable)hash["buildingEvents"];

		PoliticUserInfo uInfo = new PoliticUserInfo(Singleton<UserStatus>.Instance);
		PoliticMapInfo mInfo = new PoliticMapInfo(hash);

		PoliticBuildingModel.clearCache();
		gridMap_.reset(mapHash,
			buildingsHash,
			tasksHash,
			eventsHash,
			uInfo,
			mInfo, delegate()
			{
				callback();
			});

		EnableControllers = true;
	}

	/// <summary>
	/// A null response leaves the map unbuilt, and callback never runs.
	/// </summary>
	private void resetMap(Hashtable hash, Callback callback)
	{
		if (null == hash)
		{
			return;
		}

		UserStatus us = Singleton<UserStatus>.Instance;
		if (null != us)
		{
			// マップアクセスのタイミングで保持する情報を更新する
			us.updateMapEntry(hash);
			us.updateActionPointTotal(hash);
			us.updateLimits(hash);

			// ナビ情報を更新する
			if (hash.ContainsKey("navigators"))
			{
				Hashtable navigators = (Hashtable)hash["navigators"];
				us.updateNavigators(navigators);

				// 装備しているナビたちのメッセージをセットアップ
				Singleton<NavigatorMessageTableAccessor>.Instance.setup();

				if (navigators.ContainsKey("expiredNavigators"))
				{
					Hashtable hLeaseOverNavs = (Hashtable)navigators["expiredNavigators"];
					PoliticFSMNavigatorLeaseOver.update(hLeaseOverNavs);
				}
			}

			// 一定のタイミングでオープンするバトルイベントがあるならば叩く
			bool isEventOpen = us.checkOpenEvent();
			// When an event opens, the map build waits for the extra event RPC. Its result updates
			// mission points before the grid is built and patches building events after it,
			// because the buildings must exist on the grid to receive them.
			if (true == isEventOpen)
			{
				RpcQueue rpc = ServiceLocator<RpcQueue>.Instance;
				rpc.reliable(delegate(object sender)
				{
					WebApiClient webApi = (WebApiClient)sender;
					webApi.raiseBuildingEventOfBattle(delegate(object result)
					{
						Hashtable hashTemp = (Hashtable)result;

						updatePoliticPoint(hashTemp);

						createMap(hash, delegate()
						{
							updatePoliticBuildingEvents(hashTemp);
							callback();
						});
					});
				});
				// Returns so the map is not built a second time below.
				return;
			}
		}

		createMap(hash, callback);
	}

	/// <summary>
	/// Waits frame by frame until both RPC results from sendRequestGetMapData have arrived.
	/// </summary>
	private IEnumerator processResetMap(Callback callback)
	{
		while (null == mapDataHash_)
		{
			yield return 0;
		}
		while (null == avatorDataHash_)
		{
			yield return 0;
		}

		resetMap(mapDataHash_, callback);
		yield return 0;

		foreach (Hashtable avatorHash in avatorDataHash_.Values)
		{
			avator_.setup(avatorHash);
		}
		// Clearing the results and the request flag makes a later resetMap fetch fresh data
		// directly.
		mapDataHash_ = null;
		avatorDataHash_ = null;
		isRequestMapData_ = false;
	}

	private void sendRequestGetMapData()
	{
		if (!ServiceLocator<WebApiClient>.Valid)
		{
			return;
		}

		// Without a token nothing is queued, and the flag stays false, so resetMap later fetches
		// the data itself.
		if (ServiceLocator<WebApiClient>.Instance.Token == string.Empty)
		{
			return;
		}

		//マップデータ：タイトルシーンからRPCを積んでもらって、人を選んだ時点でRPCを積んでもらっても、
		//WebApiClient.Waitのフレーム数比較かなにかで処理されない場合がある
		if (isRequestMapData_)
		{
			return;
		}
		isRequestMapData_ = true;

		RpcQueue rpc = ServiceLocator<RpcQueue>.Instance;
		rpc.reliable(delegate(object sender)
		{
			WebApiClient webApi = (WebApiClient)sender;
			webApi.getMapData(delegate(object result)
			{
				mapDataHash_ = (Hashtable)result;
			});
		});

		rpc.reliable(delegate(object sender)
		{
			WebApiClient webApi = (WebApiClient)sender;
			webApi.getAvatarCharacters(new ArrayList(), delegate(object result)
			{
				avatorDataHash_ = (Hashtable)result;
			});
		});
	}

	/// <summary>
	/// Rebuilds the own map. It uses the results requested in Awake when they are pending, and
	/// otherwise queues fresh map and avatar requests whose results are applied independently of
	/// each other.
	/// </summary>
	public void resetMap(Callback callback)
	{
		gridMap_.clear();

		if (isRequestMapData_)
		{
			// Started by name so that callback can be passed as the single coroutine argument.
			StartCoroutine("processResetMap", callback);
			return;
		}

		RpcQueue rpc = ServiceLocator<RpcQueue>.Instance;
		rpc.reliable(delegate(object sender)
		{
			WebApiClient webApi = (WebApiClient)sender;
			webApi.getMapData(delegate(object result)
			{
				Hashtable hash = (Hashtable)result;
				resetMap(hash, callback);
			});
		});
		rpc.reliable(delegate(object sender)
		{
			WebApiClient webApi = (WebApiClient)sender;
			webApi.getAvatarCharacters(new ArrayList(), delegate(object result)
			{
				Hashtable avatorCharaList = (Hashtable)result;
				foreach (Hashtable avatorHash in avatorCharaList.Values)
				{
					avator_.setup(avatorHash);
				}
			});
		});
	}

	/// <summary>
	/// フレンドマップを読み込む
	/// </summary>
	/// <param name="info">ユーザー情報</param>
	/// <param name="mapId">マップID</param>
	/// <param name="callback">コールバックメソッド</param>
	public void resetFriendMap(PoliticUserInfo info, int mapId, RewardCallback callback)
	{
		gridMap_.clear();

		RpcQueue rpc = ServiceLocator<RpcQueue>.Instance;
		rpc.reliable(delegate(object sender)
		{
			WebApiClient webApi = (WebApiClient)sender;
			webApi.getFriendMapData(info.PlayerId, mapId, delegate(object result)
			{
				// The counts arrive as doubles and are stored on the friend info before the visit
				// call.
				info.produceCnt_ = (int)(double)((Hashtable)result)["completecount"];
				info.accelerateCnt_ = (int)(double)((Hashtable)result)["acceleratecount"];

				// The visit RPC is issued from inside the map data callback, so the visit always
				// follows a successful map fetch.
				webApi.visitFriendMap(info.PlayerId, delegate(object result4)
				{
					info.Navi.updateFriendMap((Hashtable)result4);

					//　本来optionalなはずのもののチームID
					//　常時呼ばれるAPI以外から、武装陣地情報をゲットすると遅延がおきがちなので、ここで取得しています。
					var friendInfo = (Hashtable)((Hashtable)result)["friendInfo"];
					if (friendInfo != null)
					{
						var turfWar = (Hashtable)friendInfo["turfWar"];
						if (turfWar != null)
						{
							info.TeamId = (string)turfWar["team"];
						}
					}

					//mapMasterData
					Hashtable map = null;
					Hashtable build = null;
					Hashtable task = null;
					Hashtable events = null;

					if (result != null)		//API未対応の間はnullを対策
					{
						Hashtable data = (Hashtable)result;
						map = (Hashtable)data["map"];
						build = (Hashtable)data["buildings"];
						task = (Hashtable)data["tasks"];
					}


					PoliticMapInfo mInfo = new PoliticMapInfo((Hashtable)result);
					// events is still null here, and callback receives the visit result rather
					// than the map data.
					gridMap_.reset(map, build, task, events, info, mInfo, delegate()
					{
						callback(result4);
						EnableControllers = true;
					});
				});
			});
		});
	}

	/// <summary>
	/// ランキングアクセス時のマップリセット
	/// </summary>
	static private string rankingFriendId_ = string.Empty;
	/// <summary>
	/// Loads the profile of the friend in rankingFriendId_ and hands the switch to ChangeFriendMap
	/// mode with its transition skipped. The id is then cleared, so the next setupMap loads the own
	/// map.
	/// </summary>
	public void resetMapRanking(Callback callback)
	{
		gridMap_.clear();

		RpcQueue rpc = ServiceLocator<RpcQueue>.Instance;
		rpc.reliable(delegate(object sender)
		{
			WebApiClient webApi = (WebApiClient)sender;
			webApi.getFriendProfile(rankingFriendId_, false, delegate(object result)
			{
				EnableControllers = true;

				Hashtable hash = (Hashtable)result;
				PoliticFSMChangeFriendMap.UserInfo = new PoliticUserInfo(rankingFriendId_, hash);

				//	ランキングアクセス時マップIDは、-1(指定なし)でアクセスする
				//	初期値は-1であるが、自分のマップから一度先頭・フレンドマップへ遷移しているため、
				//	初期値のままでは正常に振る舞わない。
				PoliticFSMChangeFriendMap.RequestMapNo = -1;


				gridMap_.FSMUpdater.IsSkip = true;
				gridMap_.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.ChangeFriendMap);
				callback();
				rankingFriendId_ = string.Empty;
			});

			// The avatar request is issued inside the same queued RPC as the profile request.
			webApi.getAvatarCharacters(new ArrayList(), delegate(object result)
			{
				Hashtable avatorCharaList = (Hashtable)result;
				foreach (Hashtable avatorHash in avatorCharaList.Values)
				{
					avator_.setup(avatorHash);
				}
			});
		});
	}

	public void setupMap(Callback callback)
	{
		// Points the full-screen changer and the window masks at this scene's UI camera before any
		// map is loaded.
		ServiceLocator<FullScreenChanger>.Instance.UICamera = UiCamera_;

		ServiceLocator<WindowController>.Instance.setMaskCamera(WindowController.WindowMaskCamera.uiCamera);

		if (null != StatusView.Instance)
		{
			// When a status view exists, the map load waits until its event information is set up;
			// the callback is copied into a local for the delegate.
			Callback func = callback;
			StatusView.Instance.setupEventInformation(delegate()
			{
				// A non-empty RankingFriendId set by another screen selects the ranking path.
				if (string.Empty == Politic.rankingFriendId_)
				{
					resetMap(func);
				}
				else
				{
					resetMapRanking(func);
				}
			});
		}
		else
		{
			if (string.Empty == Politic.rankingFriendId_)
			{
				resetMap(callback);
			}
			else
			{
				resetMapRanking(callback);
			}
		}

		ServiceLocator<PoliticShopSaleManager>.Instance.setup();
	}

	/// <summary>
	/// 政治画面のセットアップ
	/// </summary>
	public void setup()
	{
		setupMap(delegate()
		{
			ServiceLocator<Fader>.Instance.play(0.0f, 0.5f);

			GloabalObjectRead gor = ServiceLocator<GloabalObjectRead>.Instance;
			gor.setStatusVisible(true);
			gor.setOptionVisible(true);
		});
	}

	void Start()
	{
		// Instantiates the Buttons prefab under the UI camera at a fixed local offset.
		button_ = (GameObject)Object.Instantiate(
			SceneResources.load<GameObject>("Buttons"));
		button_.transform.parent = UiCamera_.transform;
		button_.transform.localPosition = new Vector3(432f, 210f, 10);
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			WebApiClient webApi = (WebApiClient)sender;
			webApi.getStatesFromAllPoliticMissions(delegate(object result)
			{
				Hashtable hashPoMissions = (Hashtable)((Hashtable)result)["states"];
				HashAccessor accessor = new HashAccessor(hashPoMissions);
				// Compares the state stored under key "13" with the closed status string, and a
				// match marks the tutorial finished. checkTyutorial_ is set in either case, which
				// opens the gate in Update.
				if (accessor.getString("13") == PoliticMissionProgressStatusBase.getPoMissionShortString(PoMissionStatus.closed))
				{
					ServiceLocator<LauncherManager>.Instance.IsFinishTyutorial = true;
				}
				checkTyutorial_ = true;
			});
		});
	}

	/// <summary>
	/// 活動画面中ならTrue返す
	/// </summary>
	public bool IsMenuStarter()
	{
		return phase_ == Phase.menu ? true : false;
	}

	public static bool EnableControllers
	{
		get { return enableControllers_; }
		set { enableControllers_ = value; }
	}

	public static Camera UICamera
	{
		get { return UiCamera_; }
	}

	public static Camera MissionCamera
	{
		get { return missionCamera_; }
	}

	/// <summary>
	/// Finds the scene object named politic on each call and returns null when there is none.
	/// </summary>
	public static Politic Instance
	{
		get
		{
			GameObject politicObject = GameObject.Find("politic");
			return null == politicObject ? null : politicObject.GetComponent<Politic>();
		}
	}

	public static GameObject PoliticButton
	{
		get { return button_; }
	}

	public static string RankingFriendId
	{
		get { return rankingFriendId_; }
		set { rankingFriendId_ = value; }
	}

	/// <summary>
	/// バトル画面で発見したら即時表示しなくて良いと設定する
	/// </summary>
	public static bool IsEventBattleFirst
	{
		get { return isEventBattleFirst_; }
		set { isEventBattleFirst_ = value; }
	}

	/// <summary>
	/// マップ座標をUI座標に変換する
	/// </summary>
	public static Vector3 getMapPosToUIPos(Vector3 mapPos, float depth)
	{
		// Projects a map-camera world point into screen space, replaces its depth, and unprojects
		// it with the UI camera, so depth is the distance in front of the UI camera.
		Vector3 screenPos = mapCamera_.WorldToScreenPoint(mapPos);
		screenPos.z = depth;
		return UiCamera_.ScreenToWorldPoint(screenPos);
	}

	public PoliticAvatorCache MyAvator
	{
		get { return avator_; }
	}

	/// <summary>
	/// ポイントを更新する
	/// バトルIDの取得で使用する
	/// </summary>
	/// <param name="result">結果ハッシュ</param>
	private void updatePoliticPoint(Hashtable result)
	{
		UserStatus us = Singleton<UserStatus>.Instance;
		UserStatus.ActionPoint mpPoint = us.getActionPoint(UserStatus.missionActionPointkeyName_g);

		// Each field is updated only when it is present, so a partial result keeps the other
		// values.
		if (result.ContainsKey("missionPoint"))
		{
			mpPoint.totalPoint_ = (double)result["missionPoint"];
		}

		if (result.ContainsKey("nextTriggerMissionPoint"))
		{
			// The next-trigger value is the threshold, kept apart from the mission point.
			mpPoint.triggerPoint_ = (double)result["nextTriggerMissionPoint"];
		}

		// RPCで取れたイベントビルディングの情報を画面に反映する
		if (result.ContainsKey("buildingEvents"))
		{
			Hashtable eventHash = (Hashtable)result["buildingEvents"];
			// Any non-empty event set sets the static event-battle flag.
			if (eventHash.Count > 0)
			{
				isEventBattleFirst_ = true;
			}
		}
	}

	/// <summary>
	/// ビルディングのイベント情報を更新する
	/// </summary>
	/// <param name="result">結果ハッシュ</param>
	private void updatePoliticBuildingEvents(Hashtable result)
	{
		Hashtable eventHash = (Hashtable)result["buildingEvents"];
		foreach (DictionaryEntry kkkvvv in eventHash)
		{
			// Event keys are building ids, and events for buildings that are not on the grid are
			// ignored.
			PoliticBuilding building = gridMap_.BuildingList.getBuilding((string)kkkvvv.Key);
			if (null == building)
			{
				continue;
			}
			building.buildingParameter.updateEvent((Hashtable)kkkvvv.Value);
			building.calcNowIcon();
		}
	}

	/// <summary>
	/// クエストデータキャッシュのクリア
	/// </summary>
	private void clearQuestDataCache()
	{
		if (Singleton<QuestDataCache>.Valid)
		{
			QuestDataCache qc = Singleton<QuestDataCache>.Instance;
			qc.clear();
			// The cached quest data is cleared before the singleton itself is cleared.
			Singleton<QuestDataCache>.clear();
		}
	}

	/// <summary>
	/// 活性性を強制的に設定する
	/// </summary>
	/// <param name="bEnable"></param>
	private void EnableControllersDirect(bool bEnable)
	{
		foreach (MonoBehaviour m in controllers_)
		{
			m.enabled = bEnable;
		}
	}

	/// <summary>
	/// BGMを停止させる
	/// </summary>
	public void stopBgm()
	{
		//ロビー311画面にそのまま落ちていくから、BGM変更させる
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.0f);
	}
}
