/*
 * Acts as the scene's central map component. Awake creates helper components for input, buildings,
 * grid fields and people, caches the master-data table singletons, and wires each helper back to
 * this map. reset rebuilds the map from server hashtables. It places buildings that sit on
 * occupied grids and puts undeployed ones into the inventory. The background model's completion
 * delegate then marks the map ready and requests BGM. Update retries that BGM request each frame,
 * drives the FSM updater and recomputes a shared icon rotation. Other classes reach the map
 * through the static Instance, which falls back to finding the scene object named map.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

public class PoliticMap : MonoBehaviour {
	public enum MenuMode {
		normal,
		create,
		move,
		delete,
		zoom,
		cancel,
		select,
		productSelect,
	}

	public enum ObjMode {
		normal,
		selectBuilding,
		selectGrid,
		setBuilding,
	}

	public PoliticMapCamera mapCamera_;

	private PoliticFSMUpdater		updater_;
	private PoliticOperator			operator_;
	private PoliticFields			fields_;
	private PoliticBuildingList		buildingList_;
	private PoliticBuildingInventory buildingInventory_;

	// マスターデータテーブル
	private BuildingEventTableAccessor buildingEventTable_;
	private BuildingsTableAccessor	buildingTable_;
	private ProductsTableAccessor	productTable_;
	private LevelUpTableAccessor	levelUpTable_;
	private DraftTableAccessor		draftTable_;
	private ShopItemTableAccessor	shopItemTable_;
	private NavigatorVoiceTableAccessor naviTable_;
	private ErrantryTableAccessor	errantryTable_;
	private Pbsm1SettingTableAccessor pbsm1Setting_;

	private PoliticUserInfo			userInfo_;
	private PoliticMapInfo			mapInfo_;
	private MaterialLibrary			materialLibrary_;

	// キャッシュ
	private PoliticPeopleManager	peopleManager_;
	private PoliticFileManager		fileManager_;

	private PoliticBgModel			bgModel_;

	private bool					requestBgm_ = false;
	private bool					isReady_ = false;
	/// <summary>
	/// Cached map set in Awake and cleared by OnDestroy or releaseInstance. When the cache is
	/// empty, Instance looks up the GameObject named map and returns null if it is absent, so
	/// callers must handle null.
	/// </summary>
	private static PoliticMap instance_ = null;
	public static PoliticMap Instance {
		get {
			if( null == instance_ ) {
				GameObject mapObject = GameObject.Find("map");
				if( null == mapObject ) {
					return null;
				}
				instance_ = mapObject.GetComponent<PoliticMap>();
			}
			return instance_;
		}
	}
	public static void releaseInstance() { instance_ = null; }

	/// <summary>
	/// gridMaxW_ and gridMaxH_ size the field allocation once in Awake. gridActiveW_ and
	/// gridActiveH_ are the playable area, overwritten later by reset or resizeMap.
	/// </summary>
	public int gridMaxW_ = 50;
	public int gridMaxH_ = 50;
	public int gridActiveW_ = 30;
	public int gridActiveH_ = 30;
	// オブジェクトのzRotation値
	private static Quaternion iconRot_;
	/// <summary>
	/// Called every frame from Update so the shared rotation follows both time and the camera's
	/// current angles.
	/// </summary>
	private void updateIconZRot()
	{
		// Rad2Deg times a cosine makes the z angle swing between plus and minus 57.3 times
		// rotateRate_ degrees; for example, rotateRate_ 0.1 swings about 5.7 degrees each way.
		float degree = Mathf.Rad2Deg * Mathf.Cos(Time.time * PoliticBuilding.animRate_) * PoliticBuilding.rotateRate_;
		// Copies the camera's x and y Euler angles so icons face the camera, with only z
		// oscillating. Because the value is static, every reader of iconRot sees the same angle
		// within a frame.
		iconRot_ = Quaternion.Euler(mapCamera_.transform.eulerAngles.x, mapCamera_.transform.eulerAngles.y, degree);
	}

	public static Quaternion iconRot{
		get{
			return iconRot_;
		}
	}

	void Awake() {
		// Set first so Instance returns this object immediately, without a scene lookup, while the
		// helpers below are built.
		instance_ = this;

		requestBgm_ = false;
		isReady_ = false;

		// クラスインスタンス
		updater_ = new PoliticFSMUpdater(this);
		// The operator, building list, fields and people manager are parented under the map, so
		// they are destroyed with it. The file manager is created without a parent.
		operator_ = new GameObject(typeof(PoliticOperator).Name).AddComponent<PoliticOperator>();
		operator_.transform.parent = transform;
		buildingList_ = new GameObject(typeof(PoliticBuildingList).Name).AddComponent<PoliticBuildingList>();
		buildingList_.transform.parent = transform;
		fileManager_ = new GameObject(typeof(PoliticFileManager).Name).AddComponent<PoliticFileManager>();

		// マスターデータ用テーブル設定
		buildingTable_ = Singleton<BuildingsTableAccessor>.Instance;
		levelUpTable_ = Singleton<LevelUpTableAccessor>.Instance;
		productTable_ = Singleton<ProductsTableAccessor>.Instance;
		draftTable_ = Singleton<DraftTableAccessor>.Instance;
		shopItemTable_ = Singleton<ShopItemTableAccessor>.Instance;
		naviTable_ = Singleton<NavigatorVoiceTableAccessor>.Instance;
		buildingEventTable_ = Singleton<BuildingEventTableAccessor>.Instance;
		errantryTable_ = Singleton<ErrantryTableAccessor>.Instance;
        pbsm1Setting_ = new Pbsm1SettingTableAccessor();

		// その他
		fields_ = new GameObject(typeof(PoliticFields).Name).AddComponent<PoliticFields>();
		fields_.transform.parent = transform;
		materialLibrary_ = new MaterialLibrary();
		buildingInventory_ = ServiceLocator<PoliticBuildingInventory>.Instance;
		
		peopleManager_ = new GameObject(typeof(PoliticPeopleManager).Name).AddComponent<PoliticPeopleManager>();
		peopleManager_.transform.parent = transform;

		// Back-references and setup calls run only after every helper exists. Fields are allocated
		// at the maximum grid size here and resized to the active size in reset.
		fields_.Map = this;
		buildingList_.Map = this;
		operator_.setup(this);
		fields_.setup(gridMaxW_, gridMaxH_);
		peopleManager_.setup(this);

		// マップモデル用のクラス設定
		bgModel_ = GameObject.Find("bgMap").GetComponent<PoliticBgModel>();
		
		// ユーザー設定
		userInfo_ = new PoliticUserInfo();
		mapInfo_ = new PoliticMapInfo();
        // Resets a static flag on PoliticBuilding, because static state is not cleared when a new
        // map is created.
        PoliticBuilding.isContinueLevelup_ = false;
	}

	public Pbsm1SettingTableAccessor GetPbsm1SettingTableAccessor
	{
		get
		{
            return pbsm1Setting_;
		}
	}

	void OnDestroy() {
		instance_ = null;
	}

	void Update() {
		// The BGM request set by reset is retried every frame until startBgm returns true.
		if( requestBgm_ ) {
			if( startBgm() ) {
				requestBgm_ = false;
			}
		}

		updater_.update();
		updateIconZRot();
	}
	
	/// <summary>
	/// Drops the user info and readiness, so IsReady stays false until a later reset's background
	/// delegate runs. mapInfo_ and the grid dimensions are left unchanged.
	/// </summary>
	public void clear() {
		requestBgm_ = false;
		isReady_ = false;
		userInfo_ = null;
		
		buildingList_.clear();

		fields_.clear();
		buildingInventory_.clear();
		
		bgModel_.clear();
	}
	
	/**
	* マップ再構築
	* 		主に施設情報（作成、削除、移動）を再構築するのに使用する。
	* 		注意：PoliticFieldsで管理しているグリッド状態は初期化しない（手動）
	**/
	public void reset(
		Hashtable map_parameter,
		Hashtable buildingList,
		Hashtable mapTasks,
		Hashtable events,
		PoliticUserInfo userInfo,
		PoliticMapInfo mapInfo,
		Callback callback
		)
	{
		// Without a size entry the whole rebuild is skipped: user and map info stay as before and
		// the callback is never invoked.
		if (!map_parameter.ContainsKey ("size")) {
			return;	
		}
		
		// ユーザー情報
		userInfo_ = userInfo;
		
		// マップ情報
		mapInfo_ = mapInfo;
		
		// マップサイズ取得
		Hashtable size = (Hashtable)map_parameter["size"];
		// The sizes are boxed doubles, so they must be unboxed as double before the int cast; for
		// example, 30.0 becomes 30 active columns.
		double width = (double)size["width"];
		double height = (double)size["height"];
		gridActiveW_ = (int)width;
		gridActiveH_ = (int)height;
		
		// マップモデル構築
		bgModel_.setup( userInfo_, mapInfo, delegate(){
			callback();
			requestBgm_ = true;
			isReady_ = true;
		});
		
		// グリッド情報構築
		fields_.resize(gridActiveW_, gridActiveH_);
		fields_.IsForceErase = false;
		
		// 配置建造物取得
		Hashtable occupiedGridList = (Hashtable)map_parameter["occupiedGrids"];
		// Captures each run of digits in a grid key; the first two runs become the grid x and y.
		Regex reg = new Regex ("([0-9]+)");
		
		// 生産情報
		Hashtable producings = (Hashtable)mapTasks["producings"];
		
		// 個別建造物情報
		Hashtable buildings = (Hashtable)mapTasks["buildings"];
		
		// Direct loading is turned off while placed buildings are created. All queued model loads
		// are then started together and direct loading is switched back on.
		PoliticBuildingModel.isDirectLoading = false;
		
		foreach (DictionaryEntry i in occupiedGridList) {
			string buildingId = i.Value.ToString();
			string mapKey = (string)i.Key;
			
			// buildings.json
			Hashtable mapTaskData = (Hashtable)buildings[buildingId];
			
			// 位置情報
			MatchCollection matches = reg.Matches (mapKey);
			// For a key like 12_7 this gives (12, 7). A key with fewer than two digit runs makes
			// the index throw.
			Vector2 gp = new Vector2(int.Parse(matches [0].ToString ()), int.Parse(matches [1].ToString ()));
			
			// 生産物
			Hashtable producingItem = null;
			// Producing and event data are optional per building and stay null when absent; the
			// events table itself may also be null.
			if( producings.Contains(buildingId) ) {
				producingItem = (Hashtable)producings[buildingId];
			}

			// イベント情報
			Hashtable eventCondition = null;
			if( events != null && events.ContainsKey(buildingId) ) {
				eventCondition = (Hashtable)events[buildingId];
			}

			PoliticBuildingParameter param = new PoliticBuildingParameter(buildingId,(Hashtable)buildingList[buildingId],mapTaskData,producingItem, eventCondition);
			// Only buildings marked as placed are created. Any with a connect chip type get their
			// model hidden right after creation.
			if( param.IsPlaced ) {
				PoliticBuilding b = buildingList_.createBuilding(null, param, gp, false );
				if( null == b ) {
					Debug.LogError("error: create error buildingid: "+buildingId);
				}else if( b.ConnectChipType != BuildingsTableAccessor.ConnectChipType.none ) {
					b.Model.IsVisible = false;
				}
			}
		}
		PoliticBuildingModel.startLoadingRequestAll();
		PoliticBuildingModel.isDirectLoading = true;
			
		// Second pass over every owned building: those whose deployedMapKey is none go into the
		// inventory instead of onto the grid.
		foreach (DictionaryEntry i in buildingList) {
			string buildingId = i.Key.ToString ();
			Hashtable inv = (Hashtable)i.Value;
			string currentPos = (string)inv ["deployedMapKey"];
			if (currentPos != "none") {
				continue;
			}
			
			PoliticBuildingParameter param = new PoliticBuildingParameter(buildingId,inv);
			buildingInventory_.putIn(param);
		}
		
		// ----- サーバー結果反映 終-----
		
		if (fields_ != null) fields_.resetGridTexture();

		// グリッドに反映
		Fields.refreshMesh ();

		// Updates the camera's colour filter for the new user entry and makes the camera clear
		// only depth.
		mapCamera_.resetFilter();
		mapCamera_.GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
	}
	
	public void resetUserInfo() {
		userInfo_ = new PoliticUserInfo(Singleton<UserStatus>.Instance);
	}
	
	public void resizeMap(int width,int height) {
		gridActiveW_ = width;
		gridActiveH_ = height;
		fields_.resize(gridActiveW_, gridActiveH_);
	}
	
	private bool startBgm() {
		bool isStart = false;
		// On another user's map the BGM starts at once. On the player's own map it waits until the
		// mission manager exists and reports ready.
		if( userInfo_ != null && userInfo_.IsOthers ) {
			isStart = true;
		}else if( null != PoliticMissionManager.Instance && PoliticMissionManager.Instance.IsReady ) {
			isStart = true;
		}
		if( !isStart ) {
			return false;
		}
		
		var	bgmName = UserStatus.PlayerEntry.getDefaultPoliticBgmName(EthnicType.Human);
		
		// An outbreak building selects the invade track instead of the entry's default.
		if (BuildingList.IsExistOutBreakBuilding()) {
			bgmName = "music_invade";
		}else{
			bgmName = UserInfo.Entry.DefaultPoliticBgmName;	
		}

		if (userInfo_ != null) {
			// On the player's own map, a locked raid boss button with an open raid cache overrides
			// both earlier choices.
			if ( !userInfo_.IsOthers &&
				 Operator.ButtonManager.getLockStatus (PoliticButtonManager.ButtonType.giganticRaidBoss) &&
				 Singleton<GiganticRaidBossDataCache>.Valid &&
				 Singleton<GiganticRaidBossDataCache>.Instance.IsOpen) {
					bgmName = "music_bizarre";
			}
		}

		var soundPlayer = ServiceLocator<SoundPlayer>.Instance;
		soundPlayer.bgmPlayStream(bgmName, 0f);
		
		return true;
	}
	
	private void stopBgm() {
		var soundPlayer = ServiceLocator<SoundPlayer>.Instance;
		soundPlayer.bgmStopWWW(0);
	}
	
	// プロパティ
	public new PoliticUserInfo UserInfo{ get{ return userInfo_; } }
	public PoliticMapInfo MapInfo{ get{ return mapInfo_; } }
	public PoliticMapCamera Camera{ get{ return mapCamera_; } }
	public Camera RenderCamera{ get{ return mapCamera_.GetComponent<Camera>(); } }
	public PoliticFields Fields{ get{ return fields_; } }
	public PoliticBuildingList BuildingList{ get{ return buildingList_; } }
	public BuildingsTableAccessor BuildingTable{ get{ return buildingTable_; } }
	public ProductsTableAccessor ProductTable{ get{ return productTable_; } }
	public LevelUpTableAccessor LevelUpTable{ get{ return levelUpTable_; } }
	public DraftTableAccessor DraftTable{ get{ return draftTable_; } }
	public NavigatorVoiceTableAccessor NaviVoiceTable{ get{ return naviTable_; } }
	public MaterialLibrary MaterialLibrary{ get{ return materialLibrary_; } }
	public PoliticOperator Operator{ get{ return operator_; } }
	public PoliticBuildingInventory Inventory{ get{ return buildingInventory_; } }
	public PoliticFSMUpdater FSMUpdater{ get{ return updater_; } }
	public PoliticFileManager FileManager{ get{ return fileManager_; } }
	public bool IsReady{ get{ return isReady_; } }

}
