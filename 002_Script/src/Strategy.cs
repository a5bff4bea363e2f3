/*
 * Sets up the strategy map scene by driving the map, state, HUD and people manager that the scene
 * assigns to its fields. Start runs the onSetup coroutine. It fades in the HUD, registers the HUD
 * camera and snaps screen-placed HUD elements. It then either fetches event data first, when the
 * shared StrategyDataCache is not yet valid, or goes straight to setup. setup starts onPreSetup,
 * which polls until the strategy status response arrives. On the first run only, it also loads the
 * deck character and the background model, and on every run it calls resetAllData before the
 * caller's callback. Instance finds and caches the component at "/root/strategy", and OnDestroy
 * clears that cache.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 戦場マップを管理する管理者クラス
/// </summary>
public class Strategy : MonoBehaviour 
{
	public delegate void Callback();
	public StrategyMapCamera mapCamera_;
	public Camera hudCamera_;
	public StrategyMap map_;
	public StrategyStateController state_;
	public StrategyHUDController hudController_;
	public StrategyPeopleManager peopleManager_;
	public StrategyCommandButtonReceiver cmdButtonReceiver_;
	private bool isSetup_;

	/// <summary>
	/// Filled lazily by Instance and cleared in OnDestroy, so a reloaded scene looks the object up
	/// again.
	/// </summary>
	private static Strategy instance_g = null;
	/// <summary>
	/// Y positions saved by EnableUserStatusColl(false), so that a later call with true can put the
	/// two HUD objects back.
	/// </summary>
	private static float userStatusY_;
	private static float actionPointY_;

	public string testBattlefield_ = string.Empty;

	/// <summary>
	/// Team colours keyed by the same "a", "b" and "none" strings the battlefield data uses for
	/// occupation.
	/// </summary>
	public static Dictionary<string, Color> occupiedColors_g = new Dictionary<string, Color>
	{
		{"a", new Color(98f/255f, 135f/255f, 164f/255f, 1f)},
		{"b", new Color(193f/255f, 103f/255f, 103f/255f, 1f)},
		{"none", Color.white}
	};

	void Awake()
	{
		ServiceLocator<Fader>.Instance.play(1f, 0f);
	}
	
	void Start()
	{ 
		StartCoroutine("onSetup");
	}

	// 自身のインスタンス
	public static Strategy Instance
	{
		get
		{
			if (null == instance_g)
			{
				// When the object is missing, null is returned and nothing is cached, so the next
				// access searches again.
				GameObject go = GameObject.Find("/root/strategy");
				if (null == go)
				{
					return null;
				}
				instance_g = go.GetComponent<Strategy>();
			}
			return instance_g;
		} 
	}

	void OnDestroy()
	{
		PoliticWaitingIcon.release ();
		instance_g = null;
	}

	/// <summary>
	/// Hides the two status objects by moving them to y = 10000 and restores them by putting back
	/// the saved y. A true call restores whatever the most recent false call saved, so two false
	/// calls in a row save 10000 itself.
	/// </summary>
	public static void EnableUserStatusColl( bool enable )
	{
		GlobalCamera globalCamera = ServiceLocator<GloabalObjectRead>.Instance.StatusObject;
		Transform userStatus = globalCamera.transform.FindChild( "UserStatus" );
		Transform actionPoint = globalCamera.transform.FindChild( "actionpoint" );

		Vector3 us = userStatus.localPosition;
		Vector3 ap = actionPoint.localPosition;
		if( enable )
		{
			us.y = userStatusY_;
			ap.y = actionPointY_;
		}
		else
		{
			userStatusY_ = userStatus.localPosition.y;
			actionPointY_ = actionPoint.localPosition.y;

			us.y = 10000;
			ap.y = 10000;
		}
		userStatus.localPosition = us;
		actionPoint.localPosition = ap;
	}

	// セットアップ
	IEnumerator onSetup()
	{
		if( PoliticMapFade.Instance == null )
		{
			// Only a single end of frame is waited, and the next line uses PoliticMapFade.Instance
			// directly.
			yield return new WaitForEndOfFrame();
		}

		PoliticMapFade.Instance.FadeOut(0,delegate(){});

		StatusView.Instance.setTimerView( false );
		StatusView.Instance.enableGotoMypage( false );

		//マルチレイヤーUnderHUD
		UIManager.instance.AddCamera( hudCamera_, -1, 10000f, UIManager.instance.uiCameras.Length );

		ServiceLocator<Fader>.Instance.play(0f, 0.25f);
		// For an orthographic camera the size is half the visible height, so a 1080-pixel screen
		// gives 540 and one world unit equals one pixel.
		hudCamera_.orthographicSize = UnityEngine.Screen.height * 0.5f;

		// EZScreenPlacementは、FixedUpdate で毎フレーム PositionOnScreen するので放置してると端数が出る
		// その為にスクリーンサイズ変更時　もしくは　Awake で Play されてから、一回PositionOnScreen して調整する
		EZScreenPlacement[] ezScrs = hudController_.GetComponentsInChildren<EZScreenPlacement>();
		foreach( EZScreenPlacement ezScr in ezScrs )
		{
			ezScr.PositionOnScreen();
		}

		// Without cached data, event statuses are fetched and the cache is filled from their
		// "strategy" entry before entryDebug decides how to continue.
		if (!Singleton<StrategyDataCache>.Valid)
		{
			Debug.LogWarning ("Debug Strategy Entry Mode!!");

			ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
			{
				WebApiClient webApiClient = (WebApiClient) sender;
				webApiClient.getEventStatuses(delegate(object result)
				{
					Hashtable results = (Hashtable) result;
					Singleton<StrategyDataCache>.Instance.setup((Hashtable)results["strategy"],()=>{entryDebug();});
				});
			});
		}
		else
		{
			setup(()=>{Debug.Log ("Strategy Start"); PoliticMapFade.Instance.FadeIn(0.125f,delegate(){});});
		}
	}

	void entryDebug()
	{
		// A player who is not new goes straight to setup, while a first-time player is entered
		// into a fixed battlefield before setup runs.
		if (!Singleton<StrategyDataCache>.Instance.IsFirstTime)
		{
			setup(()=>{Debug.Log ("Strategy Start"); PoliticMapFade.Instance.FadeIn(0.125f,delegate(){});});
			return;
		}

		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			WebApiClient webApiClient = (WebApiClient) sender;
			webApiClient.entryStrategy("battlefield_0000101", 0, delegate(object result)
			{
				setup(()=>{Debug.Log ("Strategy Start"); PoliticMapFade.Instance.FadeIn(0.125f,delegate(){});});
			});
		});
	}


	public void setup(Callback callback)
	{
		// The callback travels as the coroutine's single argument, so the map fades in only after
		// onPreSetup finishes.
		StartCoroutine("onPreSetup", callback);
	}
	

	public IEnumerator onPreSetup(Callback callback)
	{
		// Assigned by the RPC callback, which the loop below polls one frame at a time.
		Hashtable result = null;
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			WebApiClient webApiClient = (WebApiClient) sender;
			webApiClient.getStrategyStatus(delegate(object res)
			{
				result = (Hashtable) res;
			});
		});

		while( result == null )
		{
			yield return null;
		}

		// The deck character and background model load only once per component, and later setup
		// calls only refresh the data.
		if (!isSetup_)
		{
			bool isSetupDeck = false;
			bool isBackraundModelLoad = false;
			// Both loads start together, and each sets its own flag when done, so the loop waits
			// for whichever finishes last.
			setupDeck(()=>{isSetupDeck = true;});
			loadBackGraundModel(result,()=>{isBackraundModelLoad = true;});

			while (!isSetupDeck || !isBackraundModelLoad)
			{
				yield return null;
			}

			isSetup_ = true;
		}
		// Runs on every setup call, after the one-time loads, so the scene parts are rebuilt from
		// the latest status.
		resetAllData(result);



		
		callback();
	}


	public void loadBackGraundModel(Hashtable result, Callback callback)
	{
		Hashtable battlefield = (Hashtable)result["battlefield"];
		StrategyBattleFieldCatalogueTableAccessor catalog = Singleton<StrategyBattleFieldCatalogueTableAccessor>.Instance;
		// The battlefield id from the status response is turned into an asset name through the
		// catalogue table before loading.
		map_.iconField_.laodBackGraundModel(catalog.getAssetName((string)battlefield["id"]),()=>{callback();});
	}

	void setupDeck(Callback callback)
	{
		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
		// A character already cached skips both network requests.
		if (cache.CharacterParamerter != null)
		{
			callback();
			return;
		}

		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			WebApiClient webApiClient = (WebApiClient) sender;
			webApiClient.getDecks(delegate(object result)
			{
				// The chain is getDecks, then a random character id from the decks, then that
				// character's parameters.
				setupDeckCharacter(getDeckToCharaLottery((Hashtable)result),callback);
			});
		});
	}


	void setupDeckCharacter(int id, Callback callback)
	{
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			WebApiClient webApiClient = (WebApiClient) sender;
			webApiClient.getSelectCharacters(new ArrayList(){id}, delegate(object result)
			{
				StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
				Hashtable results = (Hashtable)result;
				// The response is keyed by the requested id as a string, such as "42" for id 42.
				cache.CharacterParamerter = (Hashtable)results[id.ToString()];
				callback();
			});
		});
	}

	/// <summary>
	/// Collects the numeric ids from strategy decks "0" and "1" and returns one at random. It
	/// returns 0 when the "strategy" key is absent or no id is numeric. With ids 3, 7 and 7,
	/// Range(0, 3) yields 0 to 2, so 7 comes back two times in three.
	/// </summary>
	int getDeckToCharaLottery(Hashtable deck)
	{
		if (!deck.ContainsKey("strategy"))
		{
			return 0;
		}

		List<int> idList = new List<int>();
		Hashtable strategy = (Hashtable)deck["strategy"];
		Hashtable[] idTables = new Hashtable[2]
		{
			(Hashtable)((Hashtable)strategy["0"])["ids"],
			(Hashtable)((Hashtable)strategy["1"])["ids"]
		};
		foreach (Hashtable idTable in idTables)
		{
			foreach (DictionaryEntry ent in idTable)
			{
				// JSON numbers arrive as double, so entries of any other type are skipped.
				if (typeof(double) != ent.Value.GetType())
				{
					continue;
				}
				int  characterId = (int)(double)ent.Value;
				idList.Add(characterId);
			}
		}
		
		if (idList.Count == 0)
		{
			return 0;
		}
		
		return idList[UnityEngine.Random.Range(0, idList.Count)];		
	}

	void resetAllData(Hashtable updateData)
	{
		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
		// A non-empty testBattlefield_ overwrites the battlefield id inside the response before it
		// is cached, so layout and map use that battlefield.
		if (testBattlefield_ != string.Empty)
		{
			Hashtable battlefield = (Hashtable)updateData["battlefield"];
			battlefield["id"] = testBattlefield_;
		}

		// 初回ログインデータ関連
		cache.IsFirstTime = false;
		// Assigned before BattlefieldData and SelfData are read below.
		cache.UpdateData = updateData;

		// 戦場に関わる物を作成
		string battlefieldKey = (string)cache.BattlefieldData["id"];
		string layoutName = Singleton<StrategyBattleFieldCatalogueTableAccessor>.Instance.getLayoutName(battlefieldKey);

		
		// プレイヤー依存のデータ
		Hashtable selfData = cache.SelfData;
		string selfTeam = (string)selfData["team"];
		

		// 戦場系データのみのレイアウトテーブルの初期化
		StrategyLayoutTableAccessor rayout =Singleton<StrategyLayoutTableAccessor>.Instance;
		// The layout table is prepared before the map and other parts are set up.
		rayout.setup(layoutName);

		// シーンパーツの初期化
		map_.setup(10, 10);
		// The state controller is told which team the player is on, taken from the self data's
		// "team" entry.
		state_.setup(selfTeam);
		hudController_.setup();
		peopleManager_.setup(this);

	}

	void Update()
	{
	}
}
