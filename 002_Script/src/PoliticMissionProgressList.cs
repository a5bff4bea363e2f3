/*
 * Tracks the politic-map missions and the icons that show them: regular missions, decree (edict)
 * missions, errantry returns, water trades and the raid boss. Update drives a phase machine. It
 * waits until setup() has supplied a mission table and the map is ready. phaseInit then queues
 * server requests that rebuild statusList_, checkList_ and the story-quest state, and the trophy
 * and verify phases follow. In the main phase, each frame updates the tracked missions, wakes at
 * most one new one through a coroutine slicer, syncs the special icons and sends changed states
 * back. statusList_, checkList_ and iconList_ are shared by all these steps, and
 * sortMission/updateMission lay out the icons with prev/next paging buttons.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PoliticMissionProgressList :
	MonoBehaviour
{
	#region -- CONST --
	/// <summary>
	/// Step added to the layout index for each icon updateMission places. It is also the index the
	/// mission list starts at when any special icon is shown.
	/// </summary>
	private const int			offset_					= 1;				// ポジションOffset
	#endregion


	#region -- Serialize --
	/// <summary>
	/// The serialized value is overwritten in Awake by getMissionOpenLimit(). It caps checkList_
	/// and checkEdictList_ in every wake-up and restore path.
	/// </summary>
	[SerializeField] private int		listMax_			= 101;				// 有効ミッション最大数


	/// <summary>
	/// Added as a component in Awake and filled by the getRaidBossEntries response. Its IsEnable
	/// decides in checkRaidBoss whether raidBossIcon_ exists.
	/// </summary>
	private PoliticRaidBossList			raidBossList_;							// ボス情報List
	private GameObject					raidBossIcon_		= null;				// ボス情報アイコン

	/// <summary>
	/// Shown one at a time with waterTradeIcon_: checkErrantry does nothing while a water-trade
	/// icon exists, and checkWaterTrade does nothing while this one exists.
	/// </summary>
	private PoliticErrantryIcon			errantryIcon_		= null;				// 行脚アイコン
	/// <summary>
	/// Holds a single decree icon. createEdictIcon replaces it, and phaseMain destroys it when any
	/// decree completes or times out.
	/// </summary>
	private GameObject					edictIcon_			= null;				// 勅諚アイコン
	private EdictMissionTableAccessor	edictTable_			= null;				// 勅諚テーブル

	private PoliticWaterTradeIcon		waterTradeIcon_		= null;				// 水路交易アイコン
	private WaterBorneTradeTableAccessor waterTable_=null;						// 水路交易テーブル
	#endregion


	#region -- Member --
	/// <summary>
	/// restoreMissions looks this code up in checkList_ and passes its first condition value to
	/// unlockButton as a flagBtnUnlock.
	/// </summary>
	private static string				systemMissionId_	= "po_mission_00000";

	/// <summary>
	/// setup() fills this and the next three tables. The static boot checks read userStatus_ and
	/// defineTable_ through their list parameter.
	/// </summary>
	protected UserStatus				userStatus_			= null;				// プレイヤー情報
	protected PoliticMissionTableAccessor	missionTable_	= null;				// ミッションテーブル
	protected DefinesTableAccessor		defineTable_		= null;				// 定義テーブル
	protected PoliticDeckTableAccessor	deckTable_			= null;				// デッキテーブルス
	#endregion


	/// <summary>
	/// Flow is init, then wait while phaseInit's requests run, then trophy, then verify, then main.
	/// Verify may pass through wait again while an unlock is sent.
	/// </summary>
	enum Phase {
		init,
		wait,
		trophy,
		verify,
		main,
	}

	private Phase						phase_				= Phase.init;		// 更新処理フェーズ
	/// <summary>
	/// While false, Update does nothing at all. The IsEnable setter also re-lays out the icons with
	/// the new value.
	/// </summary>
	private bool						isEnable_			= true;				// ミッション有効か
	/// <summary>
	/// Set only when phaseVerify moves to main; readable through IsReady.
	/// </summary>
	private bool						isReady_			= false;			// 初期化完了したか
	private PoliticMissionProgressStatus	lastStatus_;							// 前回取得したステータス（キャッシュ用）

	private GameObject					trophyWindow		= null;				// トロフィーウィンドウ
	private PoliticMap					map_;									// マップ
	/// <summary>
	/// Raised by any change to tracked missions or special icons. phaseMain consumes it by calling
	/// sortMission at most once per frame.
	/// </summary>
	private bool						isSort_				= false;			// ミッションの表示順変更フラグ

	/// <summary>
	/// Filled by resetList from the server snapshot. phaseMain marks a mission closed here when it
	/// completes, so it is neither woken again nor reported as locked.
	/// </summary>
	private Dictionary<string, PoMissionStatus>	statusList_	= new Dictionary<string, PoMissionStatus>();	// ミッション一覧（人類対策状況で検索する用）
	/// <summary>
	/// Missions currently tracked. Wake-up and restore add to it; phaseMain removes completed
	/// entries while iterating backwards.
	/// </summary>
	private List<PoliticMissionProgressStatus>	checkList_	= new List<PoliticMissionProgressStatus>();		// ミッション進行管理一覧（起動チェック用）
	private List<PoliticEdictProgressStatus>	checkEdictList_	= new List<PoliticEdictProgressStatus>();	// 勅諚進行管理一覧（起動チェック用）
	/// <summary>
	/// Keyed by mission code and holding only missions whose condition table asks for an icon.
	/// calcMissionCount therefore counts only these for paging.
	/// </summary>
	private Dictionary<string,GameObject>	iconList_	= new Dictionary<string, GameObject>();			// ミッションアイコン一覧

	/// <summary>
	/// Assigned basePrevPos_ in createListIcon. After that, updateListIcon places both paging
	/// buttons relative to this one origin.
	/// </summary>
	private Vector3						basePos_			= new Vector3();	// 基準ポジション
	#region -- Mission表示用 --
	/// <summary>
	/// Start chooses the Low or Mid pair of positions from the configured layout.
	/// </summary>
	private static Vector3				BasePrevPosLow_g	= new Vector3(  53f,  65f, 0f);	// Missionicon [ < ]ボタン基準位置(Low)
	private static Vector3				BasePrevPosMid_g	= new Vector3(  58f,  66f, 0f);	// Missionicon [ < ]ボタン基準位置(Mid)
	private static Vector3				BaseNextPosLow_g	= new Vector3(  53f,-168f, 0f);	// Missionicon [ > ]ボタン基準位置(Low)
	private static Vector3				BaseNextPosMid_g	= new Vector3(  58f,-304f, 0f);	// Missionicon [ > ]ボタン基準位置(Mid)
	private Vector3						basePrevPos_		= new Vector3();	// Missionicon [ < ]ボタン基準位置
	private Vector3						baseNextPos_		= new Vector3();	// Missionicon [ > ]ボタン基準位置
	/// <summary>
	/// Vertical spacing per layout index: 92 for the Low layout, 105 otherwise.
	/// </summary>
	private float						iconOffset_			= 0f;				// アイコンOffset位置
	/// <summary>
	/// Element 0 is the prev button and element 1 the next button.
	/// </summary>
	private GameObject[]				buttonList_			= new GameObject[ 2 ];	// Missionicon [ < ][ > ]ボタン有効無効チェック用

	/// <summary>
	/// Rebuilt by sortMission and ordered by the icons' own default comparison. updateMission hands
	/// out indices in this order.
	/// </summary>
	private List<PoliticMissionIconBase>	sortIconList_	= new List<PoliticMissionIconBase>();	// Mission起動順池
	#endregion


	/// <summary>
	/// quest_, chapter_ and area_ come from the "current" entry of the quest-progress response.
	/// IsClearStoryQuest compares them in that order.
	/// </summary>
	private int							quest_				= 0;				// 銀河戦史クエスト
	private int							chapter_			= 0;				// 銀河戦史クエストチャプター
	private int							area_				= 0;				// 銀河戦史クエストシーン
	/// <summary>
	/// Keyed by quest index, caching the chapter count that IsPreviousStoryQuestCleared reads for
	/// each earlier quest.
	/// </summary>
	private Dictionary<int, int>	storyQuestChapterCountCache_ = new Dictionary<int, int>();	// 銀河戦史のクエストごとのチャプター数

	/// <summary>
	/// Set by the last callback of phaseInit's chain, just before the phase moves to trophy.
	/// </summary>
	private Hashtable					storyQuestComleteFlags_;				// 銀河戦史進捗情報

	/// <summary>
	/// Parallel lists: entry i of requestStatusList_ is the requested state string for mission code
	/// i in missionList_.
	/// </summary>
	private ArrayList					missionList_		= new ArrayList();
	private ArrayList					requestStatusList_		= new ArrayList();

	/// <summary>
	/// Parallel decree lists, built the same way by makeUpdateEdictStatusList and copied before
	/// sending.
	/// </summary>
	private ArrayList					edictMissionList_		= new ArrayList();	// 勅諚
	private ArrayList					edictStatusList_		= new ArrayList();	// 勅諚


	#region for Errantry
	/// <summary>
	/// In init, checkErrantry searches for a finished travel. In main, it waits until that travel
	/// is no longer finished, then returns to init.
	/// </summary>
	enum ErrantryPhase {
		init,
		main,
		end,
	}
	private ErrantryPhase	errantryPhase_			= ErrantryPhase.init;	// 更新処理フェーズ
	/// <summary>
	/// Map index whose finished travel the errantry icon is showing, set when checkErrantry creates
	/// the icon.
	/// </summary>
	private int		nowErrantryId_	= -1;	// 完了チェック中のマップID
	#endregion


	#region for WaterTrade
	enum WaterTradePhase {
		init,
		main,
		end,
	}
	private WaterTradePhase	waterTradePhase_	= WaterTradePhase.init;	// 更新処理フェーズ
	/// <summary>
	/// Keyed by building ID. updateWaterTradeList rebuilds it from the server; sendWaterTrade adds
	/// to it; cancel and receive remove from it. Dictionary.Add throws when the building ID is
	/// already present.
	/// </summary>
	private Dictionary<string, PoliticWaterTradeProgressStatus> checkWaterTradeList_ = new Dictionary<string, PoliticWaterTradeProgressStatus>();		// 水上交易進行管理一覧（起動チェック用）
	/// <summary>
	/// Building whose finished trade the icon shows. receiveWaterTrade empties it, which tells
	/// checkWaterTrade to remove the icon.
	/// </summary>
	private string		nowWaterTradeId_	= string.Empty;		// 完了チェック中の建物ID
	#endregion



	/// <summary>
	/// Reads the mission limit and creates the raid boss list component before any request callback
	/// can use it.
	/// </summary>
	void Awake()
	{
		defineTable_ = Singleton<DefinesTableAccessor>.Instance;
		listMax_ = defineTable_.getMissionOpenLimit();
		map_ = PoliticMap.Instance;
		raidBossList_ = gameObject.AddComponent<PoliticRaidBossList>();
		phase_ = Phase.init;
		isEnable_ = true;
		isReady_ = false;
		isSort_ = false;
	}


	void Start()
	{
		// Creating the iterator runs none of wakeupMissionSlicer's body. The body only starts on
		// the first MoveNext in wakeupMissionProcess.
		wakeupMissionCoroutineHandle_ = wakeupMissionSlicer();

		// Chooses the paging-button origins and icon spacing for the active layout.
		if ( Configs.LayoutType.Low == ServiceLocator<Configs>.Instance.Layout ) {
			basePrevPos_	= BasePrevPosLow_g;
			baseNextPos_	= BaseNextPosLow_g;
			iconOffset_ = 92;
		} else {
			basePrevPos_	= BasePrevPosMid_g;
			baseNextPos_	= BaseNextPosMid_g;
			iconOffset_ = 105;
		}
	}

	void OnDestroy()
	{
		// Destroys the paging buttons and the icons this component created when the object goes
		// away.
		release();
	}

	/// <summary>
	/// Each frame runs the current phase. init polls until setup() has been called, controllers are
	/// enabled and the map is ready. Only main does per-frame mission work and server sends.
	/// </summary>
	public void Update() {
		if ( !isEnable_ ) {
			return;
		}

		switch ( phase_ ) {
			case Phase.init:
				if ( null == missionTable_ ) {
					break;
				}
				if ( !Politic.EnableControllers ) {
					break;
				}
				if ( !map_.IsReady ) {
					break;
				}
				phaseInit();
				break;

			case Phase.wait:
				break;

			case Phase.trophy:
				// trophy waits for the trophy window to report complete before verifying unlocks.
				if ( TrophyWindow.Status.complete == trophyWindow.GetComponent<TrophyWindow>().IsWindowStatus ) {
					phase_ = Phase.verify;
				}
				break;

			case Phase.verify:
				phaseVerify();
				break;

			case Phase.main:
				phaseMain();
				// State changes raised by phaseMain's updates are sent in the same frame, regular
				// missions first, then decrees.
				makeUpdateStatusList();
				makeUpdateEdictStatusList();
				break;
		}
	}

	/// <summary>
	/// Entry point that must run before anything happens, because Update stays in init while
	/// missionTable_ is null. It clears the mission state and icons, restarts from init, and
	/// ensures the paging buttons and trophy window exist. It switches to the shop when the web
	/// client reports the shop open.
	/// </summary>
	public void	setup(PoliticMissionManager manager, PoliticMissionTableAccessor missionTable) {
		missionTable_ = missionTable;
		edictTable_ = Singleton<EdictMissionTableAccessor>.Instance;
		userStatus_ = Singleton<UserStatus>.Instance;
		defineTable_ = Singleton<DefinesTableAccessor>.Instance;
		deckTable_ = Singleton<PoliticDeckTableAccessor>.Instance;
		clearList();

		phase_ = Phase.init;
		raidBossIcon_ = null;
		errantryIcon_ = null;

		createListIcon();

		// The trophy window is created and loaded only once across repeated setup calls.
		if ( null == trophyWindow ) {
			// トロフィー受取ウィンドウ
			trophyWindow = (GameObject)GameObject.Instantiate( SceneResources.load<GameObject>( "trophyWindow" ) );
			trophyWindow.GetComponent<TrophyWindow>().load();
		}

		var	webApi = ServiceLocator<WebApiClient>.Instance;
		if ( webApi.isOpenShop ) {
			var	configs = Politic.PoliticButton.GetComponent<PoliticButton>();
			if ( null != configs ) {
				configs.goShop();
			}
		}
	}



	/// <summary>
	/// Destroys the paging buttons, the decree, errantry and raid boss icons, and the mission icons
	/// in iconList_.
	/// </summary>
	private void release() {
		destroyListIcon();

		if ( null != edictIcon_ ) {
			Destroy( edictIcon_ );
			edictIcon_ = null;
		}

		if ( null != errantryIcon_ ) {
			Destroy( errantryIcon_.gameObject );
			errantryIcon_ = null;
		}

		if ( null != raidBossIcon_ ) {
			Destroy( raidBossIcon_ );
			raidBossIcon_ = null;
		}

		foreach( GameObject mission in iconList_.Values ) {
			Destroy( mission );
		}
		iconList_.Clear();
	}



	/// <summary>
	/// Queues one reliable action on the RPC queue. Build counts, raid boss, errantry and
	/// water-trade requests are independent. Mission data goes through a strict chain: states, then
	/// missions in progress, then decrees in progress, then story progress, then story complete
	/// flags. Only the last callback moves the phase to trophy.
	/// </summary>
	void phaseInit() {
		ServiceLocator<RpcQueue>.Instance.reliable(( object sender ) => {
			var api = (WebApiClient)sender;










			api.getBuildCounts( ( object result ) => {
				if ( null != result ) {
					UserStatus	user = userStatus_;
					Hashtable	hash = (Hashtable)result;
					if ( !hash.ContainsKey( "type" ) ) {
						return;
					}
					Hashtable	typeHash = (Hashtable)hash[ "type" ];
					foreach ( string key in typeHash.Keys ) {
						// Counts arrive as doubles and are truncated to int.
						user.setBuildingCount( key, (int)(double)typeHash[ key ] );
					}
				}
			} );





			api.getRaidBossEntries( ( object result ) => {
				raidBossList_.createBossList( (Hashtable)result );
				ServiceLocator<LauncherManager>.Instance.IsRaidBoss = raidBossList_.IsEnable;
			} );


			api.getStatusAllErrantry( ( object result ) => {
				Hashtable	hash = (Hashtable)result;
				userStatus_.updateErrantry( hash);

				deckTable_.update( hash );	// 行脚中もデッキを置いておく
			} );

			api.getStatusAllWaterTrade( ( object result ) => {
				updateWaterTradeList( (Hashtable)result );
			} );

			api.getStatesFromAllPoliticMissions( ( object flagList ) => {
				Hashtable	hash = (Hashtable)flagList;
				// statusList_ must hold the server states before wake-up checks consult
				// IsLockedMission later.
				resetList( hash );

				api.getPoliticMissionsInProgress( ( object result ) => {
					Hashtable	progressHash = (Hashtable)result;
					if ( progressHash.ContainsKey( "missions" ) ) {
						restoreMissions( (Hashtable)progressHash[ "missions" ] );
					}

					api.getEdictMissionsInProgress( ( object result2 ) => {
						Hashtable	edictHash = (Hashtable)result2;
						if ( edictHash.ContainsKey( "missions" ) ) {
							restoreEdictMissions( (Hashtable)edictHash[ "missions" ] );
						}

						api.getQuestProgress( ( object questInfo ) => {
							restoreStoryQuestInfo( (Hashtable)questInfo );

							api.getQuestCompleteFlags( "story", ( object completeFlags ) => {
								storyQuestComleteFlags_ = (Hashtable)completeFlags;

								phase_ = Phase.trophy;
							});

						} );		// story_quest
					} );
				} );
			} );
		} );
		// Moving to wait at once stops Update from calling phaseInit again while the requests are
		// outstanding.
		phase_ = Phase.wait;
	}


	/// <summary>
	/// Unlocks derived from mission states are merged into the buttons already unlocked. Example:
	/// buttons 0x5, missions 0x3 give 0x7, which differs, so the unlock is sent. Missions 0x1 give
	/// 0x5, which matches, so the code goes straight to main. Either way it does one full
	/// wakeupMission pass before main.
	/// </summary>
	void phaseVerify() {
		flagBtnUnlock nowFlag = map_.Operator.ButtonManager.calcNowUnlock();
		flagBtnUnlock nextFlag = calcNowUnlocks();
		// ボタン開放OFF無効
		nextFlag |= nowFlag;
		if ( nowFlag == nextFlag ) {
			if ( wakeupMission() ) {
				isSort_	= true;
			}
			isReady_ = true;
			phase_ = Phase.main;
		} else {
			Debug.Log( "change status: 0x" + ((int)nowFlag).ToString( "X" ) + " to " + ((int)nextFlag).ToString( "X" ) );
			// Waits in wait until the unlock operation calls back, then finishes as the equal
			// branch does.
			PoliticMissionProgressStatus.sendUnlockOperation( nextFlag, delegate() {
				if ( wakeupMission() ) {
					isSort_	= true;
				}
				isReady_ = true;
				phase_ = Phase.main;
			} );
			phase_ = Phase.wait;
		}
	}


	/// <summary>
	/// Runs once per main-phase frame: updates tracked missions and decrees, drops finished ones,
	/// wakes at most one new mission, syncs special icons, and re-sorts only if something changed.
	/// </summary>
	void phaseMain() {
		// Iterating backwards lets checkList_.Remove run inside the loop without skipping the next
		// entry.
		for ( int i = checkList_.Count-1; i >= 0; --i ) {
			PoliticMissionProgressStatus	one = checkList_[ i ];
			if ( one.update() ) {
				isSort_ = true;
			}

			if ( one.IsComplete ) {
				// Marking the mission closed keeps it from being woken again and makes
				// IsCompleteMission true for clear_mission checks.
				statusList_[ one.MissionCode ] = PoMissionStatus.closed;
				GameObject	iconObject;
				if ( iconList_.TryGetValue( one.MissionCode, out iconObject ) ) {
					iconList_.Remove( one.MissionCode );
					Destroy( iconObject );
				}
				checkList_.Remove( one );
				isSort_ = true;
			}
		}


		for ( int i = checkEdictList_.Count-1; i >= 0; --i ) {
			PoliticEdictProgressStatus	one = checkEdictList_[ i ];
			if ( one.update() ) {
				isSort_ = true;
			}

			// Any decree finishing or timing out destroys the one shared decree icon.
			if ( one.IsComplete || one.IsTimeOver ) {
				Destroy( edictIcon_ );
				edictIcon_ = null;
				checkEdictList_.Remove( one );
				isSort_ = true;
			}
		}




		// ミッション開放
		if ( wakeupMissionProcess() ) {
			isSort_ = true;
		}

			// 行脚完了チェック
		if ( checkErrantry() ) {
			isSort_ = true;
		} else {
			if ( checkWaterTrade() ) {
				isSort_ = true;
			}
		}

		if ( checkRaidBoss() ) {
			isSort_ = true;
		}

		// ミッションの整列
		if ( isSort_ ) {
			sortMission();
			isSort_ = false;
		}
	}


	/// <summary>
	/// Returns true only when the errantry icon was created or removed this call. In init it takes
	/// the first map index, from 0, whose travel is finished. In main it keeps the icon until that
	/// travel is no longer finished.
	/// </summary>
	bool checkErrantry() {
		if ( !PoliticMissionIconBase.IsEnable || null != waterTradeIcon_ ) {
			return false;
		}

		bool	isCreate = false;
		bool	isEnable = false;
		int		errantryId = -1;
		switch ( errantryPhase_ ) {
		case ErrantryPhase.init:
			// 行脚中の探索
			for ( int index = 0; index < UserStatus.defaultMapCount_g; ++index ) {
				UserStatus.Travel	travel	= userStatus_.getTravel( index );
				if ( !travel.IsFinished ) {
					continue;
				}

				// 見つかった
				nowErrantryId_ = index;
				errantryIcon_ = PoliticErrantryIcon.createIcon( nowErrantryId_,	// マップID
																delegate() {	// ワープ完了時のコールバック
																} );
				isCreate = true;
				errantryPhase_ = ErrantryPhase.main;

				break;
			}
			break;

		case ErrantryPhase.main:
			{
				UserStatus.Travel	travel	= userStatus_.getTravel( nowErrantryId_ );
				if ( !travel.IsFinished ) {
					Destroy( errantryIcon_.gameObject );
					errantryIcon_ = null;
					isEnable = true;
					errantryPhase_ = ErrantryPhase.init;
				}
			}
			break;
		default:
			break;
		}

		return isCreate || isEnable;
	}


	/// <summary>
	/// Rebuilds checkWaterTradeList_ from the per-map response. Map keys must parse as integers.
	/// deck and totalInteligence are declared outside the loop, so a map lacking them reuses the
	/// previous map's values. Each building under "trade" gets a status carrying its map's deck and
	/// intelligence, and the matching map building is flagged as trading.
	/// </summary>
	void updateWaterTradeList( Hashtable hash ) {

		Hashtable	deck			= new Hashtable();
		int			totalInteligence	= 0;

		checkWaterTradeList_.Clear();

		foreach ( DictionaryEntry map in hash ) {
			// マップID
			int		mapId = int.Parse( (string)map.Key );
			Hashtable	mapHash = (Hashtable)map.Value;
			if ( mapHash.ContainsKey( "politicDeck" ) ) {
				deck = (Hashtable)mapHash[ "politicDeck" ];
			}
			if ( mapHash.ContainsKey( "totalIntelligence" ) ) {
				totalInteligence = (int)(double)mapHash[ "totalIntelligence" ];
			}

			if ( !mapHash.ContainsKey( "trade" ) ) {
				continue;
			}
			Hashtable	trade = (Hashtable)mapHash[ "trade" ];

			// 建物ID
			foreach ( DictionaryEntry building in trade ) {
				string	buildingId = (string)building.Key;
				Hashtable	buildingHash = new Hashtable();
				buildingHash.Add( "buildingId", buildingId );
				buildingHash.Add( "param", (Hashtable)building.Value );
				buildingHash.Add( "deck", deck );
				buildingHash.Add( "totalInteligence", totalInteligence );
				buildingHash.Add( "mapId", mapId );

				PoliticWaterTradeProgressStatus	flow = new PoliticWaterTradeProgressStatus( buildingHash );
				checkWaterTradeList_.Add( buildingId, flow );
				PoliticBuilding	tradeBuilding = map_.BuildingList.getBuilding( buildingId );
				if ( null != tradeBuilding ) {
					tradeBuilding.buildingParameter.setWaterTrade();
				}
			}
		}
	}
	/// <summary>
	/// Starts tracking a trade sent from the client with no deck, zero intelligence and map ID 2.
	/// It marks the building and sends the fleet visual. A building ID already tracked makes Add
	/// throw.
	/// </summary>
	public void sendWaterTrade(	string buildingId, Hashtable hash ) {
		Hashtable	healthHash = new Hashtable();
		healthHash.Add( "buildingId", buildingId );
		healthHash.Add( "param", hash );
		healthHash.Add( "deck", null );
		healthHash.Add( "totalInteligence", 0 );
		healthHash.Add( "mapId", 2 );

		PoliticWaterTradeProgressStatus	flow = new PoliticWaterTradeProgressStatus( healthHash );
		checkWaterTradeList_.Add( buildingId, flow );
		PoliticBuilding	tradeBuilding = map_.BuildingList.getBuilding( buildingId );
		if ( null != tradeBuilding ) {
			tradeBuilding.setWaterTrade();
		}
		map_.BuildingList.sendWaterTradingFleet( hash );
	}


	/// <summary>
	/// Stops tracking the trade, clears the building's trade state, and returns the fleet only when
	/// hash is given. nowWaterTradeId_ is left as it is.
	/// </summary>
	public void cancelWaterTrade( string buildingId, Hashtable hash ) {
		if ( checkWaterTradeList_.ContainsKey( buildingId ) ) {
			checkWaterTradeList_.Remove( buildingId );
		}

		// 建物パラメータの処理
		PoliticBuilding	building = map_.BuildingList.getBuilding( buildingId );
		if ( null != building ) {
			building.clearWaterTrade();
		}

		// 持ち帰る
		if ( null != hash ) {
			map_.BuildingList.cancelWaterTradingFleet( hash );
		}
	}


	/// <summary>
	/// Emptying nowWaterTradeId_ here is what lets checkWaterTrade remove the icon on a later
	/// frame. Unlike cancelWaterTrade, hash is used without a null check.
	/// </summary>
	public void	receiveWaterTrade( string buildingId, Hashtable hash ) {
		// リストから削除
		if ( checkWaterTradeList_.ContainsKey( buildingId ) ) {
			checkWaterTradeList_.Remove( buildingId );
			nowWaterTradeId_ = string.Empty;
		}

		// 建物パラメータの処理
		PoliticBuilding	building = map_.BuildingList.getBuilding( buildingId );
		if ( null != building ) {
			building.clearWaterTrade();
			if ( hash.ContainsKey( "durability" ) ) {
				// Durability arrives as a double and is truncated to int.
				building.buildingParameter.durabilityCount_  = (int)(double)hash[ "durability" ];
			}
		}

		// インベントリへ収納
		map_.Inventory.getOut( buildingId );

		// 持ち帰る
		map_.BuildingList.recieveWaterTradingFleet( hash );
	}

	/// <summary>
	/// Mirrors checkErrantry for trades. In init it takes the first finished trade in dictionary
	/// enumeration order. In main it keeps the icon until receiveWaterTrade empties
	/// nowWaterTradeId_. Returns true only on a create or remove.
	/// </summary>
	bool checkWaterTrade() {
		if ( !PoliticMissionIconBase.IsEnable || null != errantryIcon_ ) {
			return false;
		}

		bool	isCreate = false;
		bool	isEnable = false;
		int		errantryId = -1;
		switch ( waterTradePhase_ ) {
		case WaterTradePhase.init:
			// 交易中の探索
			foreach ( KeyValuePair<string, PoliticWaterTradeProgressStatus> flow in checkWaterTradeList_ ) {
				string	key = flow.Key;
				PoliticWaterTradeProgressStatus	status = flow.Value;

				if ( !status.IsFinished ) {
					continue;
				}

				// 見つかった
				nowWaterTradeId_ = key;
				waterTradeIcon_ = PoliticWaterTradeIcon.createIcon( status,
																delegate() {	// ワープ完了時のコールバック
																} );
				isCreate = true;
				waterTradePhase_ = WaterTradePhase.main;

				break;
			}
			break;

		case WaterTradePhase.main:
			{
				if ( string.Empty == nowWaterTradeId_ ) {
					Destroy( waterTradeIcon_.gameObject );
					waterTradeIcon_ = null;
					isEnable = true;
					waterTradePhase_ = WaterTradePhase.init;
				}
				break;
			}
		default:
			break;
		}

		return isCreate || isEnable;
	}


	/// <summary>
	/// Returns null when the building has no tracked trade.
	/// </summary>
	public PoliticWaterTradeProgressStatus searchWaterTrade( string buildingId ) {
		PoliticWaterTradeProgressStatus	waterTrade = null;
		if ( checkWaterTradeList_.ContainsKey( buildingId ) ) {
			waterTrade = checkWaterTradeList_[ buildingId ];
		}
		return waterTrade;
	}


	/// <summary>
	/// Keeps raidBossIcon_ in step with raidBossList_.IsEnable and returns true only when it
	/// created or destroyed the icon.
	/// </summary>
	bool checkRaidBoss() {
		if ( !PoliticMissionIconBase.IsEnable ) {
			return false;
		}

		bool Enable	= raidBossList_.IsEnable;
		bool isEnable = false;
		if ( null == raidBossIcon_ ) {
			if ( Enable ) {
				raidBossIcon_ = PoliticRaidBossIcon.createIcon( delegate() {	// ワープ完了時のコールバック
																				} );
				isEnable = true;
			}
		} else {
			if ( !Enable ) {
				Destroy( raidBossIcon_ );
				raidBossIcon_ = null;
				isEnable = true;
			}
		}

		return isEnable;
	}


	/// <summary>
	/// Counts tracked missions that have an icon, the number the paging buttons work with.
	/// </summary>
	int calcMissionCount() {
		int count = 0;
		for ( int index = 0; index < checkList_.Count; ++index ) {
			if ( !iconList_.ContainsKey( checkList_[ index ].MissionCode ) ) {
				continue;
			}
			++count;
		}
		return count;
	}

	/// <summary>
	/// Special icons take the first slots in the order raid boss, errantry or water trade, decree,
	/// each advancing index by offset_. After that, any non-zero index is reset to offset_.
	/// Example: raid boss and decree give 2, which becomes 1. Example: no special icon keeps 0. The
	/// paging buttons and the sorted mission icons then start from that index.
	/// </summary>
	void updateMission( bool status ) {
		int index = 0;
		if ( null != raidBossIcon_ ) {
			PoliticRaidBossIcon	icon = raidBossIcon_.GetComponent<PoliticRaidBossIcon>();
			if ( null != icon ) {
				icon.setIndexSp( index, index, index, status );
			}
			index += offset_;
		}
		if ( null != errantryIcon_ ) {
			errantryIcon_.setIndexSp( index, index, index, status );
			index += offset_;
		} else if ( null != waterTradeIcon_ ) {
			waterTradeIcon_.setIndexSp( index, index, index, status );
			index += offset_;
		}
		if ( null != edictIcon_ ) {
			PoliticEdictIcon	icon = edictIcon_.GetComponent<PoliticEdictIcon>();
			if ( null != icon ) {
				icon.setIndexSp( index, index, index, status );
			}
			index += offset_;
		}

		if ( 0 < index ) {
			index = offset_;
		}
		updateListIcon( index );

		int		baseIndex = index;
		for ( int i = 0; i < sortIconList_.Count; ++i ) {
			sortIconList_[ i ].setIndex( index, baseIndex, sortIconList_.Count, status );
			index += offset_;
		}
	}

	/// <summary>
	/// Rebuilds sortIconList_ from iconList_, skipping objects without a PoliticMissionIconBase,
	/// sorts it, and re-lays out with the current enable flag.
	/// </summary>
	void sortMission() {
		sortIconList_.Clear();
		foreach ( GameObject obj in iconList_.Values ) {
			PoliticMissionIconBase	icon = obj.GetComponent<PoliticMissionIconBase>();
			if ( null == icon ) {
				continue;
			}
			sortIconList_.Add( icon );
		}
		sortIconList_.Sort();

		updateMission( isEnable_ );
	}

	/// <summary>
	/// Clears server states, tracked missions and mission icons. Decree tracking is left untouched.
	/// </summary>
	void clearList() {
		statusList_.Clear();
		checkList_.Clear();
		foreach( GameObject mission in iconList_.Values ) {
			Destroy( mission );
		}
		iconList_.Clear();
	}

	/// <summary>
	/// The "states" table maps numeric mission indexes, as strings, to status letters. Each index
	/// goes through index2Key and each letter through typeTable. Indexes with no mission code are
	/// skipped.
	/// </summary>
	void resetList( Hashtable statusList ) {
		Hashtable	hash = (Hashtable)statusList[ "states" ];
		foreach ( string key in hash.Keys ) {
			int indexKey	= int.Parse( key );
			string	id = missionTable_.index2Key( indexKey );
			if ( null != id ) {
				statusList_.Add( id, (PoMissionStatus)(int)typeTable[ hash[ key ] ] );
			}
		}
	}

	public PoliticMissionProgressStatus getProgressStatus( string missionCode ) {
		// A cache of one entry for repeated lookups of the same code. Removing a mission from
		// checkList_ does not clear it, so it is used only while checkList_ still holds it.
		if ( null != lastStatus_ && lastStatus_.MissionCode == missionCode && checkList_.Contains( lastStatus_ ) ) {
			return lastStatus_;
		}

		foreach ( PoliticMissionProgressStatus one in checkList_ ) {
			if ( one.MissionCode == missionCode ) {
				lastStatus_ = one;
				return one;
			}
		}
		return null;
	}

	/// <summary>
	/// Linear search of tracked decrees; null when none matches.
	/// </summary>
	public PoliticEdictProgressStatus getEdictProgressStatus( string missionCode ) {
		foreach ( PoliticEdictProgressStatus one in checkEdictList_ ) {
			if ( one.MissionCode == missionCode ) {
				return one;
			}
		}
		return null;
	}

	/// <summary>
	/// Regular missions are searched before decrees, so a code present in both returns the regular
	/// mission.
	/// </summary>
	public PoliticMissionProgressStatusBase getProgressStatusBase( string missionCode ) {
		foreach ( PoliticMissionProgressStatus one in checkList_ ) {
			if ( one.MissionCode == missionCode ) {
				return one;
			}
		}
		foreach ( PoliticEdictProgressStatus one in checkEdictList_ ) {
			if ( one.MissionCode == missionCode ) {
				return one;
			}
		}
		return null;
	}


	#region check function
	/// <summary>
	/// Signature of a boot check. wakeupMission and the slicer run it to decide whether a locked
	/// mission becomes tracked.
	/// </summary>
	delegate bool CheckFunc( PoliticMissionProgressList list, PoliticMissionTableOne missionHash );

	/// <summary>
	/// Maps the server's one-letter status codes to PoMissionStatus for resetList.
	/// </summary>
	static Hashtable				typeTable = new Hashtable() {
		{ "L", PoMissionStatus.locked },
		{ "O", PoMissionStatus.opened },
		{ "A", PoMissionStatus.accepted },
		{ "F", PoMissionStatus.finished },
		{ "C", PoMissionStatus.closed },
	};

	/// <summary>
	/// Indexed by each mission's BootCheckFunc. A mission whose function name is missing here is
	/// skipped by every wake-up pass.
	/// </summary>
	static Dictionary<string, CheckFunc>	bootList_	= new Dictionary<string, CheckFunc>() {
		{ "none",					new CheckFunc( checkNone ) },
		{ "disable",				new CheckFunc( checkDisable ) },
		{ "clear_mission",			new CheckFunc( checkClearMission ) },
		{ "player_level",			new CheckFunc( checkPlayerLevel ) },
		{ "total_politic_point",	new CheckFunc( checkTotalPoliticPoint ) },
		{ "total_mission_point",	new CheckFunc( checkTotalMissionPoint ) },
		{ "player_level_open_submap",	new CheckFunc( checkPlayerLevelOpenMap ) },
		{ "event_first_select",			new CheckFunc( checkEventFirstSelect ) },
	};

	static bool checkNone( PoliticMissionProgressList list, PoliticMissionTableOne missionHash ) {
		return true;
	}

	static bool checkDisable( PoliticMissionProgressList list, PoliticMissionTableOne missionHash ) {
		return false;
	}

	/// <summary>
	/// True when every ID in BootCheckData is closed in statusList_; an empty list gives true.
	/// </summary>
	static bool checkClearMission( PoliticMissionProgressList list, PoliticMissionTableOne missionHash ) {
		ArrayList	clearIds = missionHash.BootCheckData;
		bool		isAllClear = true;
		foreach ( string id in clearIds ) {
			if ( !list.IsCompleteMission( id ) ) {
				isAllClear = false;
				break;
			}
		}
		return isAllClear;
	}

	/// <summary>
	/// BootCheckData[0] is the minimum level. Passes when the player has reached it and it is below
	/// the level limit. Example: minimum 10, level 12, limit 50 passes. Minimum 50 with limit 50
	/// fails.
	/// </summary>
	static bool checkPlayerLevel( PoliticMissionProgressList list, PoliticMissionTableOne missionHash ) {
		UserStatus	user = list.userStatus_;
		if ( null == user ) {
			return false;
		}
		DefinesTableAccessor	defines = list.defineTable_;
		if ( null == defines ) {
			return false;
		}

		int		levelMin = int.Parse( (string)missionHash.BootCheckData[ 0 ] );
		if ( levelMin > user.Exp.level_ ) {
			return false;
		}
		int		levelMax = defines.getlevelLimit();
		if ( levelMin >= levelMax ) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// The total must exceed the threshold by at least one. Example: threshold 100 needs
	/// totalPoint_ of 101 or more.
	/// </summary>
	static bool checkTotalPoliticPoint( PoliticMissionProgressList list, PoliticMissionTableOne missionHash ) {
		UserStatus	user = list.userStatus_;
		if ( null == user ) {
			return false;
		}
		if ( user.Exp.level_ < 6 ) {	// UIが見えるのはLv6以上
			return false;
		}

		UserStatus.ActionPoint	totalPoint = user.getActionPoint( UserStatus.politicActionPointkeyName_g );
		int		pointMin = int.Parse( (string)missionHash.BootCheckData[ 0 ] );
		bool	isHit = false;
		if ( ( pointMin + 1 ) <= totalPoint.totalPoint_ ) {
			isHit = true;
		}

		return isHit;
	}

	/// <summary>
	/// Same threshold rule as checkTotalPoliticPoint but on mission points, with no level gate.
	/// </summary>
	static bool checkTotalMissionPoint( PoliticMissionProgressList list, PoliticMissionTableOne missionHash ) {
		UserStatus	user = list.userStatus_;
		if ( null == user ) {
			return false;
		}

		UserStatus.ActionPoint	totalPoint = user.getActionPoint( UserStatus.missionActionPointkeyName_g );
		int		pointMin = int.Parse( (string)missionHash.BootCheckData[ 0 ] );
		bool	isHit = false;
		if ( ( pointMin + 1 ) <= totalPoint.totalPoint_ ) {
			isHit = true;
		}

		return isHit;
	}


	/// <summary>
	/// Runs the level check only once the sub-map is open.
	/// </summary>
	static bool checkPlayerLevelOpenMap( PoliticMissionProgressList list, PoliticMissionTableOne missionHash ) {
		if ( !PoliticMissionManager.IsOpenSubMap ) {
			return false;
		}
		return checkPlayerLevel( list, missionHash );
	}

	/// <summary>
	/// True once selectEventFirstTime has recorded this mission's ID.
	/// </summary>
	static bool checkEventFirstSelect( PoliticMissionProgressList list, PoliticMissionTableOne missionHash ) {
		return firstSelectEventList_.Contains( missionHash.Id );
	}

	/// <summary>
	/// Static, so shared by all instances. Nothing in this class removes entries.
	/// </summary>
	static List<string>		firstSelectEventList_	= new List<string>();
	/// <summary>
	/// Records the code for checkEventFirstSelect; always returns true.
	/// </summary>
	public bool selectEventFirstTime( string missionCode ) {
		firstSelectEventList_.Add( missionCode );
		return true;
	}
	#endregion


	/// <summary>
	/// Synchronous full pass used by phaseVerify. It tracks each locked, untracked mission whose
	/// boot check passes, creates its icon, and stops once checkList_ reaches listMax_. missionIds_
	/// is shared with calcNowUnlocks and the slicer and is only filled while null.
	/// </summary>
	private bool wakeupMission() {
		if ( checkList_.Count >= listMax_ ) {
			return false;
		}
		if ( 0 == missionTable_.Count ) {
			return false;
		}
		if ( null == missionIds_ ) {
			missionIds_ = missionTable_.Keys;
		}

		bool	isCreate = false;
		foreach ( string missionCode in missionIds_ ) {
			if ( !IsLockedMission( missionCode ) ) {
				continue;
			}
			if ( IsCheckingMission( missionCode ) ) {
				continue;
			}
			PoliticMissionTableOne missionHash = missionTable_.getParam( missionCode );
			string	funcName = missionHash.BootCheckFunc;
			if ( !bootList_.ContainsKey( funcName ) ) {
				continue;
			}

			bool	ret = bootList_[ funcName ].Invoke( this, missionHash );
			if ( ret ) {
				// チェック中のミッションに加える
				PoliticMissionProgressStatus	missionProgress = new PoliticMissionProgressStatus( missionCode, missionHash, null );
				checkList_.Add( missionProgress );

				// アイコン作る

				createIcon( missionProgress );
				isCreate = true;

				if ( checkList_.Count >= listMax_ ) {
					return isCreate;
				}
			}
		}

		return isCreate;
	}


	private IEnumerator	wakeupMissionCoroutineHandle_;
	private bool wakeupMissionProcess() {
		// The slicer loops forever, so MoveNext's result is not needed. Only Current matters.
		wakeupMissionCoroutineHandle_.MoveNext();

		// A null Current means the slicer paused without finding a mission this frame.
		PoliticMissionProgressStatus	progress = wakeupMissionCoroutineHandle_.Current as PoliticMissionProgressStatus;
		if ( progress == null ) {
			return false;
		}

		 // チェック中のミッションに加える
		checkList_.Add( progress );
		createIcon( progress );

		return true;
	}


	/// <summary>
	/// Spreads the wake-up scan over frames, yielding either null (pause) or one new status for
	/// wakeupMissionProcess to add. It waits while the table is empty or checkList_ is full. It
	/// pauses after the count passes 10, so at most 11 codes are checked per step. Yielding a new
	/// status does not reset the count.
	/// </summary>
	IEnumerator wakeupMissionSlicer() {
		// Counted across passes, so a table of fewer than 11 missions still yields.
		int		checkCount = 0;
		while ( true ) {
			while ( 0 == missionTable_.Count ) {
				yield return null;
			}

			if ( null == missionIds_ ) {
				missionIds_ = missionTable_.Keys;
			}

			foreach ( string missionCode in missionIds_ ) {
				// ミッションが上限を超えてないか
				while ( checkList_.Count >= listMax_ ) {
					yield return null;
				}

				// チェック回数が上限チェック
				if ( 10 < checkCount ) {
					checkCount = 0;
					yield return null;
				}

				if ( !IsLockedMission( missionCode ) ) {
					++checkCount;
					continue;
				}
				if ( IsCheckingMission( missionCode ) ) {
					++checkCount;
					continue;
				}
				PoliticMissionTableOne missionHash = missionTable_.getParam( missionCode );
				string	funcName = missionHash.BootCheckFunc;
				if ( !bootList_.ContainsKey( funcName ) ) {
					++checkCount;
					continue;
				}

				bool	ret = bootList_[ funcName ].Invoke( this, missionHash );
				if ( ret ) {
					// チェック中のミッションに加える
					yield return new PoliticMissionProgressStatus( missionCode, missionHash, null );
				}
				++checkCount;
			}
		}
	}


	/// <summary>
	/// Public entry that takes a server response holding "missions". It creates decrees up to
	/// listMax_, and updates already-tracked ones in place without counting them as created. It
	/// re-sorts only if something was created.
	/// </summary>
	public bool wakeupEdictMissions( Hashtable hash ) {
		if ( checkEdictList_.Count >= listMax_ ) {
			return false;
		}

		Hashtable	missions = (Hashtable)hash[ "missions" ];
		if ( null == missions ) {
			return false;
		}

		bool	isCreate = false;
		foreach ( DictionaryEntry mission in missions ) {
			string	missionCode = (string)mission.Key;
			Hashtable	missionHash = (Hashtable)mission.Value;

			if ( createEdictMissionOne( missionCode, missionHash ) ) {
				isCreate = true;
			}

			if ( checkEdictList_.Count >= listMax_ ) {
				break;
			}
		}

		if ( isCreate ) {
			sortMission();
		}

		return isCreate;
	}


	/// <summary>
	/// Updates an already-tracked mission in place. Otherwise it creates one, with its icon, only
	/// when there is room and the table knows the code.
	/// </summary>
	bool restoreMissionOne( string missionCode, Hashtable progressHash ) {
		if ( 0 == missionTable_.Count ) {
			return false;
		}

		foreach ( PoliticMissionProgressStatus one in checkList_ ) {
			if ( one.MissionCode == missionCode ) {
				one.setup( progressHash );
				return true;
			}
		}

		if ( checkList_.Count >= listMax_ ) {
			return false;
		}

		PoliticMissionTableOne missionHash = missionTable_.getParam( missionCode );
		if ( null == missionHash ) {
			return false;
		}

		{
			PoliticMissionProgressStatus	missionProgress = new PoliticMissionProgressStatus( missionCode, missionHash, progressHash );

			checkList_.Add( missionProgress );
			createIcon( missionProgress );
		}

		return true;
	}


	/// <summary>
	/// Replaces the tracked missions with the server's in-progress set, then unlocks the button
	/// held by the system mission, if present, and re-sorts.
	/// </summary>
	bool restoreMissions( Hashtable list ) {
		checkList_.Clear();
		foreach ( string key in list.Keys ) {
			Hashtable	progress = (Hashtable)list[ key ];
			restoreMissionOne( key, progress );
		}
		PoliticMissionProgressStatus	systemMission = getProgressStatus( systemMissionId_ );
		if ( null != systemMission ) {
			PoliticButtonManager		manager = PoliticOperator.Instance.ButtonManager;
			manager.unlockButton( (flagBtnUnlock)systemMission.getValueCondition( 0 ) );
		}
		sortMission();

		return true;
	}


	/// <summary>
	/// A tracked mission's live status takes precedence over the server snapshot; unknown codes
	/// give none.
	/// </summary>
	public PoMissionStatus getMissionStatus( string missionCode ) {
		foreach ( PoliticMissionProgressStatus one in checkList_ ) {
			if ( one.MissionCode == missionCode ) {
				return one.NowStatus;
			}
		}
		if ( statusList_.ContainsKey( missionCode ) ) {
			return statusList_[ missionCode ];
		}

		return PoMissionStatus.none;
	}


	/// <summary>
	/// Returns false for an existing decree, which is only updated, so wakeupEdictMissions counts
	/// just real creations. New decrees start in the opened status.
	/// </summary>
	bool createEdictMissionOne( string missionCode, Hashtable progressHash ) {
		foreach ( PoliticEdictProgressStatus one in checkEdictList_ ) {
			if ( one.MissionCode == missionCode ) {
				one.setup( progressHash );
				return false;
			}
		}
		if ( checkEdictList_.Count >= listMax_ ) {
			return false;
		}
		Debug.Log( "create edict mission: " + missionCode );

		EdictMissionTableOne missionHash = edictTable_.getParam( missionCode );
		PoliticEdictProgressStatus	missionProgress = new PoliticEdictProgressStatus( missionCode, missionHash, progressHash, PoMissionStatus.opened );

		checkEdictList_.Add( missionProgress );
		createEdictIcon( missionProgress );

		return true;
	}

	/// <summary>
	/// Restore variant: an existing decree counts as success, and new ones take their status from
	/// the constructor without an explicit opened state.
	/// </summary>
	bool restoreEdictMissionOne( string missionCode, Hashtable progressHash ) {
		foreach ( PoliticEdictProgressStatus one in checkEdictList_ ) {
			if ( one.MissionCode == missionCode ) {
				one.setup( progressHash );
				return true;
			}
		}
		if ( checkEdictList_.Count >= listMax_ ) {
			return false;
		}
		Debug.Log( "create edict mission: " + missionCode );

		EdictMissionTableOne missionHash = edictTable_.getParam( missionCode );
		PoliticEdictProgressStatus	missionProgress = new PoliticEdictProgressStatus( missionCode, missionHash, progressHash );

		checkEdictList_.Add( missionProgress );
		createEdictIcon( missionProgress );

		return true;
	}

	/// <summary>
	/// The old decree icon is destroyed first. Each restored decree then replaces the icon in turn,
	/// so the last one created is left shown.
	/// </summary>
	bool restoreEdictMissions( Hashtable list ) {
		if ( null != edictIcon_ ) {
			Destroy( edictIcon_ );
			edictIcon_ = null;
		}

		checkEdictList_.Clear();
		foreach ( string key in list.Keys ) {
			Hashtable	progress = (Hashtable)list[ key ];
			restoreEdictMissionOne( key, progress );
		}

		sortMission();

		return true;
	}


	/// <summary>
	/// True when the code is already in checkList_, so wake-up passes do not track it twice.
	/// </summary>
	bool IsCheckingMission( string missionCode ) {
		foreach ( PoliticMissionProgressStatus one in checkList_ ) {
			if ( one.MissionCode == missionCode ) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Because an absent code counts as locked, a mission missing from the server states is still a
	/// wake-up candidate.
	/// </summary>
	public bool IsLockedMission( string missionCode ) {
		if ( !statusList_.ContainsKey( missionCode ) ) {
			// データ未受信は非表示
			return true;
		}
		return ( PoMissionStatus.locked == statusList_[ missionCode ] );
	}

	/// <summary>
	/// True only for a code whose server or completion status is closed.
	/// </summary>
	public bool IsCompleteMission( string missionCode ) {
		if ( !statusList_.ContainsKey( missionCode ) ) {
			return false;
		}
		return ( PoMissionStatus.closed == statusList_[ missionCode ] );
	}


	/// <summary>
	/// Blocks new regular-mission sends while set. It is set before queueing and cleared inside the
	/// queued action right after changePoliticMissionState is called.
	/// </summary>
	bool LockFlag = false;
	/// <summary>
	/// Collects tracked missions flagged IsUpdate into the parallel lists and clears their flags.
	/// It plays the finish sound when any requests finished. It sends the batch, and the response
	/// hands each code's entry and reward to its tracked status. It returns without sending when
	/// nothing changed.
	/// </summary>
	void makeUpdateStatusList() {
		// 通信中判定
		if ( LockFlag ) {
			return;
		}

		bool	isFinish = false;

		missionList_.Clear();
		requestStatusList_.Clear();
		for ( int i = 0; i < checkList_.Count; ++i ) {
			PoliticMissionProgressStatus	missionProgress = checkList_[ i ];
			if ( missionProgress.IsUpdate ) {
				Debug.Log( missionProgress.MissionCode + ":" + missionProgress.getPoMissionString(  missionProgress.RequestStatus ) );
				missionList_.Add( missionProgress.MissionCode );
				requestStatusList_.Add( missionProgress.getPoMissionString(  missionProgress.RequestStatus ) );
				missionProgress.IsUpdate = false;
				if ( PoMissionStatus.finished == missionProgress.RequestStatus ) {
					isFinish = true;
				}
			}
		}

		if ( 0 == missionList_.Count ) {
			return;
		}

		if ( isFinish ) {
			ServiceLocator<SoundPlayer>.Instance.sePlay( "se025" );
		}
		LockFlag = true;

		ServiceLocator<RpcQueue>.Instance.reliable(( object sender ) => {
			var api = (WebApiClient)sender;
			api.changePoliticMissionState( missionList_, requestStatusList_, ( object result ) => {
				Hashtable	hash = (Hashtable)result;

				// The response is keyed by mission code; codes no longer tracked are ignored.
				Hashtable	missions = (Hashtable)hash[ "mission" ];
				Hashtable	toInbox	= hash.ContainsKey( "toInbox" ) ? (Hashtable)hash[ "toInbox" ] : null;
				foreach ( string missionCode in missions.Keys ) {
					Hashtable	unit = (Hashtable)missions[ missionCode ];
					Hashtable	rewardHash = (Hashtable)unit[ "reward" ];
					PoliticMissionProgressStatus	unitProgress = getProgressStatus( missionCode );
					if ( null != unitProgress ) {
						unitProgress.callbackChangeStatus( unit, rewardHash, toInbox );
					}
				}
			} );

			LockFlag = false;
		});
	}


	/// <summary>
	/// Decree version of makeUpdateStatusList, without the send lock. A jump from opened straight
	/// to finished is sent as two entries, for example code E1 becomes [E1, E1] with [accepted,
	/// finished].
	/// </summary>
	void makeUpdateEdictStatusList() {
		bool	isFinish = false;

		edictMissionList_.Clear();
		edictStatusList_.Clear();
		for ( int i = 0; i < checkEdictList_.Count; ++i ) {
			PoliticEdictProgressStatus	missionProgress = checkEdictList_[ i ];
			if ( !missionProgress.IsUpdate ) {
				continue;
			}

			Debug.Log( missionProgress.MissionCode + ":" + missionProgress.getPoMissionString(  missionProgress.RequestStatus ) );
			if ( ( PoMissionStatus.opened == missionProgress.NowStatus ) && ( PoMissionStatus.finished == missionProgress.RequestStatus ) ) {
				// openedからfinishedにするときは一段階飛ばしが来るので
				edictMissionList_.Add( missionProgress.MissionCode );
				edictStatusList_.Add( missionProgress.getPoMissionString( PoMissionStatus.accepted ) );
				edictMissionList_.Add( missionProgress.MissionCode );
				edictStatusList_.Add( missionProgress.getPoMissionString( PoMissionStatus.finished ) );
			} else {
				edictMissionList_.Add( missionProgress.MissionCode );
				edictStatusList_.Add( missionProgress.getPoMissionString( missionProgress.RequestStatus ) );
			}
			missionProgress.IsUpdate = false;
			if ( PoMissionStatus.finished == missionProgress.RequestStatus ) {
				isFinish = true;
			}
		}

		if ( 0 == edictMissionList_.Count ) {
			return;
		}

		if ( isFinish ) {
			ServiceLocator<SoundPlayer>.Instance.sePlay( "se025" );
		}

		// Copies are sent so that later frames clearing the field lists cannot change a batch that
		// is still queued.
		ArrayList	sendMissions = new ArrayList( edictMissionList_ );
		ArrayList	sendStatuses = new ArrayList( edictStatusList_ );
		ServiceLocator<RpcQueue>.Instance.reliable(( object sender ) => {
			var api = (WebApiClient)sender;
			api.changeEdictMissionState( sendMissions, sendStatuses, delegate( object result ) {
				Hashtable	hash = (Hashtable)result;

				Hashtable	missions = (Hashtable)hash[ "mission" ];

				#region ditail
				Hashtable	toInbox	= hash.ContainsKey( "toInbox" ) ? (Hashtable)hash[ "toInbox" ] : null;
				foreach ( string missionCode in missions.Keys ) {
					Hashtable	unit = (Hashtable)missions[ missionCode ];
					Hashtable	rewardHash = (Hashtable)unit[ "reward" ];
					PoliticEdictProgressStatus	unitProgress = getEdictProgressStatus( missionCode );
					if ( null != unitProgress ) {
						unitProgress.callbackChangeStatus( unit, rewardHash, toInbox );
					}
				}
				#endregion
			} );
		});
	}

	/// <summary>
	/// Returns null and creates nothing when the condition table says no icon. Such missions are
	/// still tracked but never counted for paging. A code already in iconList_ makes Add throw.
	/// </summary>
	GameObject	createIcon( PoliticMissionProgressStatus status ) {
		if ( !status.conditionTable.IsCreateIcon ) {
			return null;
		}
		GameObject	missionObj = new GameObject( status.MissionCode );
		PoliticMissionIcon	missionIcon = missionObj.AddComponent<PoliticMissionIcon>();
		missionIcon.setupFile( status );
		iconList_.Add( status.MissionCode, missionObj );

		return missionObj;
	}

	/// <summary>
	/// Each new decree icon replaces edictIcon_ and destroys the previous object.
	/// </summary>
	GameObject	createEdictIcon( PoliticEdictProgressStatus status ) {
		if ( null != edictIcon_ ) {
			Destroy( edictIcon_ );
		}
		GameObject	missionObj = new GameObject( status.MissionCode );
		PoliticEdictIcon	missionIcon = missionObj.AddComponent<PoliticEdictIcon>();
		missionIcon.setupFile( status );

		edictIcon_ = missionObj;
		return missionObj;
	}


	#region story_quest
	/// <summary>
	/// Keeps the previous quest position when "story" or "current" is absent. Values arrive as
	/// doubles.
	/// </summary>
	void restoreStoryQuestInfo( Hashtable questHash ) {
		if ( !questHash.ContainsKey( "story" ) ) {
			return;
		}
		Hashtable	story = (Hashtable)questHash[ "story" ];
		if ( story.ContainsKey( "current" ) ) {
			Hashtable	current = (Hashtable)story[ "current" ];
			this.quest_ = (int)((double)current[ "quest" ]);
			this.chapter_ = (int)((double)current[ "chapter" ]);
			this.area_ = (int)((double)current[ "area" ]);
		}
	}

	/// <summary>
	/// Compares the stored position (quest, chapter, area) with the given one in that order; true
	/// only when the stored one is strictly ahead. Example: at (2,3,1), (2,3,0) and (1,9,9) are
	/// cleared, and (2,3,1) is not.
	/// </summary>
	public bool IsClearStoryQuest( int quest, int chapter, int area ) {
		if ( this.quest_ > quest ) {
			return true;
		}
		if ( this.quest_ < quest ) {
			return false;
		}
		if ( this.chapter_ > chapter ) {
			return true;
		}
		if ( this.chapter_ < chapter ) {
			return false;
		}
		if ( this.area_ > area ) {
			return true;
		}
		return false;
	}


	///
	/// 直前のクエスト&チャプターまでをクリアしていればtrue
	///
	public bool IsPreviousStoryQuestCleared( int quest, int chapter ) {
		var tableAccessor = Singleton<QuestIndexTableAccessor>.Instance;

		// Checks the given chapter, then steps to each earlier quest and checks only its last
		// chapter, down to quest 0. Example: (2,3) checks (2,3), then (1, chapter count of quest
		// 1), then (0, chapter count of quest 0). Any uncleared step returns false.
		while ( quest >= 0 ) {
			if ( !IsClearStoryQuestByCompleteFlags( quest, chapter ) ) {
				return false;
			}

			int	count = 5;

			// 前のクエストのチャプター数をキャッシュ
			int cacheQuestIndex = quest - 1;
			if ( storyQuestChapterCountCache_.ContainsKey( cacheQuestIndex ) ) {
				count = storyQuestChapterCountCache_[ cacheQuestIndex ];

			} else {
				count = tableAccessor.getChapterCount( QuestIndexTableAccessor.Type.Story, cacheQuestIndex );
				storyQuestChapterCountCache_[ cacheQuestIndex ] = count;
			}

			chapter = count;
			--quest;
		}

		return true;
	}


	/// <summary>
	/// Looks up the quest's name and the key "chapter" plus the number; a flag above zero means
	/// cleared. A missing quest or chapter gives false.
	/// </summary>
	public bool IsClearStoryQuestByCompleteFlags( int quest, int chapter ) {

		var dataCache = Singleton<QuestDataCache>.Instance;

		string questName = dataCache.getQuestName( QuestIndexTableAccessor.Type.Story, quest );

		string chapterKey = "chapter" + chapter;

		if ( storyQuestComleteFlags_ == null )
			UnityEngine.Debug.LogError("storyQuestComleteFlags_ is null!");

		if ( storyQuestComleteFlags_.ContainsKey( questName ) ) {
			var flags = (Hashtable)storyQuestComleteFlags_[ questName ];

			if ( flags.ContainsKey( chapterKey ) ) {
				return (double)flags[ chapterKey ] > 0;
			}
		}

		return false;
	}

	#endregion




	public bool IsReady {
		get {
			return isReady_;
		}
	}


	/// <summary>
	/// Creates each paging button once under MissionIconBase, starting inactive. The buttons call
	/// pushPrevButton and pushNextButton by method-name string, so renaming those methods breaks
	/// them.
	/// </summary>
	void createListIcon() {
		GameObject	parent	 = GameObject.Find( "MissionIconBase" );

		if ( null == buttonList_[ 0 ] ) {
			GameObject	prevPrefab	= SceneResources.load<GameObject>( "MissionBtnPrev" );
			buttonList_[ 0 ]	= GameObject.Instantiate( prevPrefab ) as GameObject;
			buttonList_[ 0 ].transform.parent = parent.transform;
			buttonList_[ 0 ].transform.localPosition = basePos_ = basePrevPos_;
			UIButton	prevButton = buttonList_[ 0 ].GetComponent<UIButton>();
			if ( null != prevButton ) {
				prevButton.scriptWithMethodToInvoke	= this;
				prevButton.methodToInvoke				= "pushPrevButton";
			}

			buttonList_[ 0 ].SetActiveRecursively( false );
		}

		if ( null == buttonList_[ 1 ] ) {
			GameObject	nextPrefab	= SceneResources.load<GameObject>( "MissionBtnNext" );
			buttonList_[ 1 ] = GameObject.Instantiate( nextPrefab ) as GameObject;
			buttonList_[ 1 ].transform.parent = parent.transform;
			buttonList_[ 1 ].transform.localPosition = baseNextPos_;
			UIButton	nextButton = buttonList_[ 1 ].GetComponent<UIButton>();
			if ( null != nextButton ) {
				nextButton.scriptWithMethodToInvoke	= this;
				nextButton.methodToInvoke				= "pushNextButton";
			}
			buttonList_[ 1 ].SetActiveRecursively( false );
		}
	}

	void destroyListIcon() {
		for ( int i = 0; i < 2; ++i ) {
			if ( null != buttonList_[ i ] ) {
				Destroy( buttonList_[ i ] );
				buttonList_[ i ] = null;
			}
		}
	}

	/// <summary>
	/// Hides both buttons when disabled or when every iconed mission fits. Otherwise prev sits at
	/// basePos_.y - iconOffset_ * startIndex and next half a slot below the last visible row.
	/// Example: Low layout with origin y 65, start 1 and a display maximum of 4 puts prev at -27
	/// and next at 65 - 92 * 5.5 = -441.
	/// </summary>
	void updateListIcon( int startIndex ) {
		if ( null == buttonList_[ 0 ] || null == buttonList_[ 1 ] ) {
			return;
		}
		int		missionCount = calcMissionCount();
		int		displayMission = PoliticMissionIconBase.displayMissionMax_;

		if ( !IsEnable || ( missionCount <= displayMission ) ) {
			buttonList_[ 0 ].SetActiveRecursively( false );
			buttonList_[ 1 ].SetActiveRecursively( false );
			return;
		}

		buttonList_[ 0 ].SetActiveRecursively( true );
		buttonList_[ 0 ].transform.localPosition = new Vector3( basePos_.x, basePos_.y - iconOffset_ * startIndex, basePos_.z );
		UIButton	prevButton = buttonList_[ 0 ].GetComponent<UIButton>();
		if ( null != prevButton ) {
			// Prev is disabled on the first page.
			if ( 0 == PoliticMissionIconBase.OffsetIndex ) {
				prevButton.controlIsEnabled = false;
			} else {
				prevButton.controlIsEnabled = true;
			}
		}

		buttonList_[ 1 ].SetActiveRecursively( true );
		buttonList_[ 1 ].transform.localPosition = new Vector3( basePos_.x, basePos_.y - iconOffset_ * ( startIndex + displayMission + 0.5f ), basePos_.z );
		UIButton	nextButton = buttonList_[ 1 ].GetComponent<UIButton>();
		if ( null != nextButton ) {
			// Next is disabled once no further mission lies beyond the view. Example: 7 iconed
			// missions with 4 shown disables it at offset 3.
			if ( PoliticMissionIconBase.OffsetIndex >= ( missionCount - displayMission) ) {
				nextButton.controlIsEnabled = false;
			} else {
				nextButton.controlIsEnabled = true;
			}
		}
	}

	/// <summary>
	/// Steps the shared page offset back by one, floored at 0, and re-lays out only when it
	/// changed.
	/// </summary>
	public void pushPrevButton() {
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" ); 

		int		nowIndex = PoliticMissionIconBase.offsetIndex_;
		nowIndex -= 1;
		if ( 0 > nowIndex ) {
			nowIndex = 0;
		}
		if ( nowIndex != PoliticMissionIconBase.offsetIndex_ ) {
			PoliticMissionIconBase.offsetIndex_ = nowIndex;
			updateMission( isEnable_ );
		}
	}

	/// <summary>
	/// Steps the shared page offset forward. When fewer than displayMissionMax_ missions would
	/// remain, the index becomes missionCount - displayMission - 1, floored at 0. Example: 7
	/// missions, 4 shown, offset 2 moves to 3.
	/// </summary>
	public void pushNextButton() {
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" ); 

		int		missionCount = calcMissionCount();
		int		displayMission = PoliticMissionIconBase.displayMissionMax_;
		int		nowIndex = PoliticMissionIconBase.offsetIndex_;
		nowIndex += 1;
		if ( (missionCount - nowIndex) < displayMission ) {
			nowIndex = missionCount - displayMission - 1;
			if ( 0 > nowIndex ) {
				nowIndex = 0;
			}
		}

		if ( nowIndex != PoliticMissionIconBase.offsetIndex_ ) {
			PoliticMissionIconBase.offsetIndex_ = nowIndex;
			updateMission( isEnable_ );
		}
	}


	/// <summary>
	/// Mission codes cached on first use by calcNowUnlocks, wakeupMission or the slicer, whichever
	/// runs first.
	/// </summary>
	private string[]	missionIds_ = null;
	/// <summary>
	/// Always includes presentBox. Accepted and finished missions add their accept unlocks; closed
	/// and end add both accept and clear unlocks. Other statuses add nothing. getMissionStatus is
	/// used, so live tracked statuses win over the server snapshot.
	/// </summary>
	public flagBtnUnlock calcNowUnlocks() {
		if ( null == missionIds_ ) {
			missionIds_ = missionTable_.KeysCache;
		}

		flagBtnUnlock	nowFlag = flagBtnUnlock.presentBox;
		foreach ( string missionCode in missionIds_ ) {
			Hashtable	table = missionTable_.get( missionCode );
			PoliticMissionTableOne	missionData = new PoliticMissionTableOne( table );
			switch ( getMissionStatus( missionData.Id ) ) {
			case PoMissionStatus.accepted: {
					nowFlag |= missionData.AcceptUnlocksFlag;
				}
				break;

			case PoMissionStatus.closed: {
					nowFlag |= missionData.AcceptUnlocksFlag;
					nowFlag |= missionData.ClearUnlocksFlag;
				}
				break;

			case PoMissionStatus.finished: {
					nowFlag |= missionData.AcceptUnlocksFlag;
				}
				break;

			case PoMissionStatus.end: {
					nowFlag |= missionData.AcceptUnlocksFlag;
					nowFlag |= missionData.ClearUnlocksFlag;
				}
				break;

			default:
				break;
			}
		}

		return nowFlag;
	}

	/// <summary>
	/// Setting re-lays out immediately with the new value, and updateListIcon hides the paging
	/// buttons while disabled.
	/// </summary>
	public bool IsEnable {
		set {
			isEnable_ = value;
			updateMission( isEnable_ );
		}

		get {
			return isEnable_;
		}
	}


	/// <summary>
	/// True while at least one decree is tracked.
	/// </summary>
	public bool IsExistEdict {
		get {
			return ( 0 < checkEdictList_.Count ) ? true : false;
		}
	}
}
