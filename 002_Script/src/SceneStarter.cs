/*
 * Per-scene bootstrap component. In Awake it starts the one-time loading of the game's data
 * tables, refreshes the scene camera and runs the app boot step; in Start it sets up the shared
 * global camera objects unless that is disabled. Table loading is split: setupTablesImpl runs the
 * first group of table singletons on the main thread and hands the rest to a Loom background
 * thread. Static fields make this work happen once per process, however many scenes start.
 * IsEndASyncTableInit reports when the background work has finished, and the completion flag is
 * set back on the main thread.
 */
using UnityEngine;
using System.Collections;

public class SceneStarter : MonoBehaviour {
	public bool isWindowCameraOnly_ = false;
	// sceneがstartする前にscene上のgameobjectの処理をしたい時、スクリプトの実行順を変更しても内部で勝手に変えられてしまうので(裏で指定しているforce order のせい)  コールバックを作る
	public delegate void UpdateCameraCallBack();
	/// <summary>
	/// Invoked after each getSceneCamera call in both Awake and Start, so subscribers run twice per
	/// scene start.
	/// </summary>
	public UpdateCameraCallBack updateCameraCallBack_;

	public bool isAttentionMsg_ = false;

	/// <summary>
	/// Checked in Start; SceneStarterSetup sets it from its own Awake on the same GameObject.
	/// </summary>
	private bool bDisableGlobalCamera_ = false;
	public bool IsDisableGlobalCamera { get { return bDisableGlobalCamera_; } set { bDisableGlobalCamera_ = value; } }


	/// <summary>
	/// Set by the first pass through setupTablesImpl that reaches the background hand-off; any
	/// later call then returns immediately.
	/// </summary>
	static bool isASyncTableInit_g = false;
	/// <summary>
	/// Written only from the main-thread queue, after the background loop and its extra tables are
	/// done.
	/// </summary>
	static bool isASyncTableEnd_g = false;
	public static bool IsEndASyncTableInit() {
		return isASyncTableEnd_g;
	}
	public static void clearASyncTableThread() {
		Loom.Destroy();
	}

	/// <summary>
	/// Index of the next table group in actionList to run, shared by the main-thread step and the
	/// background loop; after a full run it equals the group count, 6.
	/// </summary>
	static int isInitializeTables_g = 0;

	void Awake()
	{
		setupTables();

		ServiceLocator<FullScreenChanger>.Instance.getSceneCamera();
		if( null != updateCameraCallBack_ ) {
			updateCameraCallBack_();
		}

		AppBootup.init();
	}

	void Start () {
		if( false == bDisableGlobalCamera_ ) {
			if( isWindowCameraOnly_ ) {
				ServiceLocator<GloabalObjectRead>.Instance.setupWindowCamera();
			} else {
				ServiceLocator<GloabalObjectRead>.Instance.setup();
			}
		}
		
		ServiceLocator<FullScreenChanger>.Instance.getSceneCamera();
		if( null != updateCameraCallBack_ ) {
			updateCameraCallBack_();
		}
		
		RegularGarbageCollector collector = ServiceLocator<RegularGarbageCollector>.Instance;
		Debug.Log( collector.name );

		if( false == bDisableGlobalCamera_ ) {
			WindowController controller = ServiceLocator<WindowController>.Instance;
			Debug.Log( controller.name );
		}
	}
	
	public static void setupTables()
	{
		OneTimeCoroutineCaller co = new GameObject("tableSetup").AddComponent<OneTimeCoroutineCaller>();
		co.call( setupTablesImpl );
	}

	public static IEnumerator setupTablesImpl()
	{
		if( true == isASyncTableInit_g ) {
			yield break;
		}

		ArrayList actionList	= new ArrayList
		{
			new System.Action( () => {
#region avoid teatured_app txt thread problem
				SingletonClassCollection.registConstraintType( typeof( TableAccessor ) );
				SingletonClassCollection.registConstraintType( typeof( TableAccessorCore ) );
				SingletonClassCollection.registConstraintType( typeof( ItemsTableAccessor ) );
				SingletonClassCollection.registConstraintType( typeof( MessageTableAccessor ) );
				SingletonClassCollection.registConstraintType( typeof( QuestAreaTableAccessor ) );
				DefinesTableAccessor definesTable = Singleton<DefinesTableAccessor>.Instance;	// kind of common parameter

				MessageTableAccessor message = Singleton<MessageTableAccessor>.Instance;		// for preload message text files.
				VoiceTableAccessor	voice = Singleton<VoiceTableAccessor>.Instance;		// for preload voice text files.
#endregion
			}),
			new System.Action( () => {
				MonsterTableAccessor monster = Singleton<MonsterTableAccessor>.Instance;
			}),
			new System.Action( () => {
				MusicTableAccessor music = Singleton<MusicTableAccessor>.Instance;
				SoundEffectTableAccessor sound = Singleton<SoundEffectTableAccessor>.Instance;
				DraftTableAccessor draft = Singleton<DraftTableAccessor>.Instance;
				EventCoefTableAccessor eventCoef = Singleton<EventCoefTableAccessor>.Instance;
				ItemIdToShopIdTableAccessor itemIdToShopId = Singleton<ItemIdToShopIdTableAccessor>.Instance;
				BuildingsTableAccessor building = Singleton<BuildingsTableAccessor>.Instance;
				LevelUpTableAccessor	level = LevelUpTableAccessor.Instance;
			}),
			new System.Action( () => {
				CharacterTableAccessor character = Singleton<CharacterTableAccessor>.Instance;
				CharacterGradeTableAccessor charaGrade = Singleton<CharacterGradeTableAccessor>.Instance;
				CharacterLavelTableAccessor charaLevel = Singleton<CharacterLavelTableAccessor>.Instance;
			}), 
			new System.Action( () => {
				NavigatorTableAccessor navigator = Singleton<NavigatorTableAccessor>.Instance;
				PlayerLevelTableAccessor playerLevel = Singleton<PlayerLevelTableAccessor>.Instance;
				ProductsTableAccessor products = Singleton<ProductsTableAccessor>.Instance;
				ShopItemCountryTableAccessor shopItemCountry = Singleton<ShopItemCountryTableAccessor>.Instance;
				ShopItemTableAccessor shopItem = Singleton<ShopItemTableAccessor>.Instance;
				SkillLevelTableAccessor skillLevel = Singleton<SkillLevelTableAccessor>.Instance;
			}), 
			new System.Action( () => {
				PotionTableAccessor potionLevel = Singleton<PotionTableAccessor>.Instance;
				ArtifactSeriesTableAccessor artifact = Singleton<ArtifactSeriesTableAccessor>.Instance;
				JewelSeriesTableAccessor jewel = Singleton<JewelSeriesTableAccessor>.Instance;
				SkillTableAccessor skill = Singleton<SkillTableAccessor>.Instance;
				TacticsTableAccessor tactics = TacticsTableAccessor.Instance;
				TurfWarBattleFieldCatalogTableAccessor turfwar = Singleton<TurfWarBattleFieldCatalogTableAccessor>.Instance;

			}), 
		};

		// Stops here once the index has passed the end of the list, so no group runs twice.
		if( isInitializeTables_g >= actionList.Count )
		{
			yield break;
		}
		
		((System.Action)actionList[isInitializeTables_g])();
		// The first call runs group 0 on the main thread before any thread starts, and the index
		// moves to 1 so the background loop continues from group 1.
		isInitializeTables_g++;

		if( false == isASyncTableInit_g )
		{
			//child thread pattern
			isASyncTableInit_g = true;
			// The background delegate touches the Items and Reward tables first, then runs groups
			// 1 to 5 in order, then three more tables, and only after all of that queues the end
			// flag.
			Loom.RunAsync(
				() =>
				{
					ItemsTableAccessor items = Singleton<ItemsTableAccessor>.Instance;			// not thread safe
					RewardTableAccessor reward = Singleton<RewardTableAccessor>.Instance;

					while(isInitializeTables_g < actionList.Count )
					{
						((System.Action)actionList[isInitializeTables_g])();
						isInitializeTables_g++;
					}
					
					
					NavigatorVoiceTableAccessor naviVoice = Singleton<NavigatorVoiceTableAccessor>.Instance;
					BuildingEventTableAccessor buildingEvent = Singleton<BuildingEventTableAccessor>.Instance;
					ErrantryTableAccessor errant = Singleton<ErrantryTableAccessor>.Instance;

					Loom.QueueOnMainThread(()=>
					{
						isASyncTableEnd_g = true;
					});
				}
			);
		}
	}
}
