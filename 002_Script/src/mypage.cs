/*
 * Runs the my-page scene, a set of task screens built from prefabs, one of which is active at a
 * time. Start lays out the back and politic buttons, the header and the country-select panel, then
 * builds one task per prefab slot and picks the first task from the sub-scene name or the previous
 * scene. changeTask is the single switch point: it terms the old task, inits the new one and
 * repositions or hides the shared buttons. The back button returns to the menu task, or, once
 * already there or after a direct jump, leaves through a shortcut scene change or the Launcher
 * window, with on_ blocking a second open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class mypage : MonoBehaviour
{
	/// <summary>
	/// Header heights in pixels for the Low layout and for every other layout, applied in SetupSp.
	/// </summary>
	private const int HeaderHeightLow_g = 60;
	private const int HeaderHeightMid_g = 90;

	private const int buttonHeight = 50;

	public mypageAvatar avatar_g;
	private UIButton backButton_g;
	private UIButton politicButton_g;
	public GameObject countrySelect_g;
	// メニューから始まる
	bool isMenu_ = false;
	// マイページ本体のオブジェクト配列
	private List<mypageTask> list_;
	// 新しく加わるオブジェクト
	private mypageTask active_;
	// 政治ボタンのレイアウト
	private GameObject politicButtonLayout_;
	private DebugMenuVisibleChecker dmvChecker;
	// タスクタイプの変換テーブル
	private Dictionary<string, int> taskTable_ = new Dictionary<string, int>();
	// マイページを抜けた後のシーン名
	private string backSceneName_ = string.Empty;

	public mypageTask ActiveTask
	{
		get{ return active_; }
	}

	public GameObject CountrySelect
	{
		get{ return countrySelect_g; }
	}

	// プレハブ名
	string[] prefabName_ =
	{
		"mypageMenu",
		"mypageProfile",
		"mypageCollection",
		"mypageLibrary",
		"mypageRanking",
		"mypageBattleLog",
		"mypageRecord",
		"mypageRasetsu",
		string.Empty,
		string.Empty,
		"mypageSerialCode",
		"mypageInvitationCode"
	};

	//---------------------------------------------------------------------------
	/// Awake
	//---------------------------------------------------------------------------
	void Awake()
	{
		// Resets the jump flags and fills taskTable_ before Start reads it; Clear is needed
		// because Dictionary.Add throws on a duplicate key.
		isMenu_     = false;
		directJump_ = false;
		list_ = new List<mypageTask>();
		taskTable_.Clear();
		setTaskTable( mypageMenu.Menu.none );
		setTaskTable( mypageMenu.Menu.profile );
		setTaskTable( mypageMenu.Menu.collection );
		setTaskTable( mypageMenu.Menu.library );
		setTaskTable( mypageMenu.Menu.ranking );
		setTaskTable( mypageMenu.Menu.battleLog );
		setTaskTable( mypageMenu.Menu.rasetsu );
		setTaskTable( mypageMenu.Menu.post );
		setTaskTable( mypageMenu.Menu.loginStamp );
		setTaskTable( mypageMenu.Menu.serialcode );
		setTaskTable( mypageMenu.Menu.invitation );
		setTaskTable( mypageMenu.Menu.navigator );
	}

	//---------------------------------------------------------------------------
	/// 文字列変換
	//---------------------------------------------------------------------------
	private void setTaskTable( mypageMenu.Menu menu )
	{
		// Stores the number GetHashCode gives for the enum value, which changeTask later uses
		// directly as the list_ index.
		taskTable_.Add( menu.ToString(), menu.GetHashCode() );
	}

	//---------------------------------------------------------------------------
	/// 初期化処理
	//---------------------------------------------------------------------------
	private void startExec()
	{
		// Picks the first task and decides where the scene exits to; it needs createTask to have
		// run so active_ exists for changeTask to term.
		StreamingSceneChanger scene = ServiceLocator<StreamingSceneChanger>.Instance;

		int taskType = 0;
		string param = scene.SubSceneName;
		if ( taskTable_.ContainsKey( param ) )
		{
			taskType = taskTable_[param];
			// Any known sub-scene except profile counts as a direct jump, so the back button will
			// leave the scene instead of going to the menu. For example, SubSceneName "ranking"
			// opens ranking with directJump_ true.
			if ( param != "profile" )
			{
				directJump_ = true;
			}
		}
		// The sub-scene name only selects the task; the key passed to init is set only by the two
		// battle-log cases below.
		param = string.Empty;

		// Returning from a battle forces the battle log, keyed by the cached replay type.
		if ( scene.PrevSceneName == "vsBattle" )
		{
			taskType = taskTable_["battleLog"];
			param = Singleton<BattleReplaySettingCache>.Instance.type.ToString();
		}
		else if ( scene.PrevSceneName == "strategy" && ServiceLocator<LauncherManager>.Instance.IsShortCut() )
		{
			taskType = taskTable_["battleLog"];
			param = BattleReplaySettingCache.Type.strategyDefense.ToString();
		}
		changeTask( taskType, param );
		if ( taskType == 0 )
		{
			enablePoliticButton( false );
		}

		BattleReplaySettingCache setting = Singleton<BattleReplaySettingCache>.Instance;
		if ( scene.PrevSceneName == "vsBattle" )
		{
			// After a replay, the cached exit scene from before the battle is kept, so the exit
			// goes back there and not to vsBattle.
			backSceneName_ = setting.backSceneName;
		}
		else if(scene.PrevSceneName=="migrationLogin")
		{
			backSceneName_="politic";
		}
		else
		{
			// Any other previous scene becomes the exit and is also written to the cache, so a
			// later replay can restore it.
			setting.backSceneName = backSceneName_ = scene.PrevSceneName;
		}
		// Prevents an exit into nothing or back into this same scene.
		if ( backSceneName_ == string.Empty || backSceneName_ == "mypage" )
		{
			backSceneName_ = "politic";
		}

		Debug.Log("BACKSCENE: " + backSceneName_);
	}

	//---------------------------------------------------------------------------
	/// マイページの親メニューを経由せずに指定タスクへ飛ぶ
	//---------------------------------------------------------------------------
	public void GotoTask( mypageMenu.Menu type )
	{
		// Passing none returns to the parent menu, so the back button behaves normally again.
		if ( type == mypageMenu.Menu.none )
		{
			directJump_ = false;
		}
		else
		{
			directJump_ = true;
		}
		changeTask( (int)type );
	}

	//---------------------------------------------------------------------------
	/// タブ行動
	//---------------------------------------------------------------------------
	private void createTask()
	{
		// Each prefab is loaded, instantiated, parented under this object at z -0.5 and given this
		// page through setup; the menu in slot 0 starts as active_.
		list_.Clear();
		// 親メニュー作成
		for ( int i = 0; i < prefabName_.Length; ++i )
		{
			string prefab = prefabName_[i];
			if ( prefab != string.Empty )
			{
				GameObject taskObj = Instantiate( SceneResources.load<GameObject>( prefab ) ) as GameObject;
				mypageTask task = taskObj.GetComponent<mypageTask>();
				task.transform.parent = transform;
				task.transform.localPosition = new Vector3( 0.0f, 0.0f, -0.5f );
				task.setup( this );
				list_.Add( task );
			}
			else
			{
				list_.Add( null );
			}
		}
		active_ = list_[0];
	}
	//---------------------------------------------------------------------------
	/// 開始
	//---------------------------------------------------------------------------
	void Start()
	{
		// The order matters: SetupSp creates the buttons that changeTask toggles, and createTask
		// must run before startExec calls changeTask.
		Fader fade = ServiceLocator<Fader>.Instance;
		fade.play (0f, 0.5f);
		
		SetupSp();
		
		startBgm();
		createTask();
		startExec();

		//戻るボタン整理
		StatusView status = StatusView.Instance;
		// StatusView may be absent; when present, its my-page shortcut and timer are hidden while
		// this scene is open.
		if ( status != null )
		{
			status.enableGotoMypage( false );
			status.setTimerView( false );
		}
	}

	private void SetupSp()
	{
		// 戻るボタン追加
		GameObject backObj = GlobalButton.CreateBackButton(transform.FindChild("common"), this, "onBack");
		backButton_g = GlobalButton.GetButton( backObj );
		GlobalButton.LayoutRightBottom( backObj );
		Vector3 v;
		v = backButton_g.transform.localPosition;
		// z -3 puts the back button in front of the task objects placed at z -0.5.
		v.z = -3.0f;
		backButton_g.transform.localPosition = v;
		
		// 政治ボタン追加
		politicButtonLayout_ = GlobalButton.CreatePoliticButton(transform.FindChild("common"), this, "onPolitic");
		politicButton_g = GlobalButton.GetButton( politicButtonLayout_ );
		GlobalButton.LayoutRightTop( politicButtonLayout_ );

		// ヘッダーのリサイズ
		GameObject headerObj = transform.FindChild("common/headerLayout/header").gameObject;
		PackedSprite header = headerObj.GetComponent<PackedSprite>();
		// The header spans the full screen width.
		header.width = ServiceLocator<Configs>.Instance.ScreenWidth;
		if ( ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low )
		{
			header.height = HeaderHeightLow_g;
		}
		else
		{
			header.height = HeaderHeightMid_g;
		}
		
		// 国選択メニューのリサイズ
		PackedSprite countryMenu = countrySelect_g.transform.FindChild("body").GetComponent<PackedSprite>();
		// The country panel fills the screen below the header and is moved down by half the header
		// height; in a Mid layout that is height screen-90 at y -45.
		countryMenu.SetSize( ServiceLocator<Configs>.Instance.ScreenWidth, ServiceLocator<Configs>.Instance.ScreenHeight-header.height );
		v = countryMenu.transform.localPosition;
		v.x = 0.0f;
		v.y = -header.height*0.5f;
		countryMenu.transform.localPosition = v;

		Camera maingCamera = ( (GloabalObjectRead)ServiceLocator<GloabalObjectRead>.Instance).StatusObject.GetComponent<Camera>();
		// Draws the main camera right after the status object's camera.
		Camera.main.depth = maingCamera.depth + 1.0f;
	}

	/// <summary>
	/// Makes Update set the window mask camera once, on the first frame.
	/// </summary>
	bool isTimeInvisible = true;

	void Update()
	{
		if ( isTimeInvisible )
		{
			ServiceLocator<WindowController>.Instance.setMaskCamera( WindowController.WindowMaskCamera.mainCamera );
			isTimeInvisible = false;
		}
	}

	//---------------------------------------------------------------------------
	///	BGM再生
	//---------------------------------------------------------------------------
	void startBgm()
	{
		ServiceLocator<SoundPlayer>.Instance.bgmPlayStream( "music_utility" , 1.0f );
	}

	//---------------------------------------------------------------------------
	/// BGM停止
	//---------------------------------------------------------------------------
	void stopBgm()
	{
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW( 1.0f );
	}
	
	//---------------------------------------------------------------------------
	/// 政治ボタン
	//---------------------------------------------------------------------------
	void onPolitic()
	{
		// on_ blocks a second Launcher window while one is already open.
		if ( on_ ) return;
		on_ = true;
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		OnLauncher();
	}
	
	void onBackScene()
	{
		stopBgm();
		string sceneName = backSceneName_;
		// These two scenes are never reopened on exit; politic is used instead.
		if ( "navigatorChange" == sceneName || "lesson" == sceneName ) sceneName = "politic";

		// 遷移
		
		ServiceLocator<StreamingSceneChanger>.Instance.process( sceneName , 0.25f );
	}

	/// <summary>
	/// Set while a Launcher window is open; cleared when it returns ok or on any changeTask.
	/// </summary>
	public bool on_ = false;

	void OnLauncher()
	{
		Hashtable call = new Hashtable();
		
		// Hands the Launcher this GameObject's name and the TerminateScene method name.
		call.Add( "Script" , name );
		call.Add( "Message" , "TerminateScene" );
		ServiceLocator<WindowController>.Instance.create( "Launcher", string.Empty, call, true, false, false,
			( WindowController.WindowResult result ) =>
		{
			// On any other result on_ stays set, so politic and back clicks stay blocked.
			if ( result.id == WindowController.WindowResultId.ok )
			{
				on_ = false;
			}
		});
	}

	public void TerminateScene()
	{
		Debug.Log("mypage is TerminateScene");
		stopBgm();
		
		// ドリンク屋さんやラッキー宝箱を取得するためのフラグを戻しておく
		ServiceLocator<WebApiClient>.Instance.isOpenShop = false;
	}

	/// <summary>
	/// Set when the current task was reached without the parent menu; onBack then leaves the scene.
	/// </summary>
	bool directJump_ = false;
	//---------------------------------------------------------------------------
	/// 戻るボタン
	//---------------------------------------------------------------------------
	void onBack()
	{
		bool isOpenShop	=	ServiceLocator<WebApiClient>.Instance.isOpenShop;			//	ドリンク屋へ遷移するときはtrueとなっている
		
		// Here the back button leaves the scene; otherwise it only returns to the parent menu.
		if( isMenu_ || directJump_ || isOpenShop )
		{
			// A launcher shortcut exits straight to backSceneName_ without opening the Launcher
			// window.
			if ( ServiceLocator<LauncherManager>.Instance.IsShortCut() )
			{
				ServiceLocator<SoundPlayer>.Instance.sePlay( "se078" );
				ServiceLocator<LauncherManager>.Instance.ClearShortCut( LauncherManager.ShortCut.mypage );
				onBackScene();
			}
			else
			{
				if ( on_ ) return;
				on_ = true;
				ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
				OnLauncher();
			}
		}
		else
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay( "se078" );
			changeTask( (int)mypageMenu.Menu.none );
			enablePoliticButton( false );
		}
	}
	
	//---------------------------------------------------------------------------
	/// ボタン押下
	//---------------------------------------------------------------------------
	private void changeTask( int index )
	{
		changeTask( index, string.Empty );
	}

	//---------------------------------------------------------------------------
	/// ボタン押下
	//---------------------------------------------------------------------------
	private void changeTask( int index, string key )
	{
		// Everything goes back to defaults first: all tasks hidden, shared buttons, header and
		// avatar shown, country panel hidden. The new task is then inited and the index-specific
		// tweaks come after that.
		enableMenuTaskAll( false );
		enableBackButton( true );
		enablePoliticButton( true );
		enableHeader( true );
		enableAvatar( true );
		enableCountrySelect( false );
		active_.term();
		// index must point to a slot that holds a prefab; empty slots in list_ are null.
		active_ = list_[index];
		// The value init returns records whether the new task counts as the menu, which onBack
		// checks.
		isMenu_ = active_.init( key );
		// In a non-Low layout the battle log moves the politic button to x -142; in every other
		// case the position depends only on the layout.
		if ( index == (int)mypageMenu.Menu.battleLog )
		{
			if ( ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low )
			{
				GlobalButton.SetPos( politicButtonLayout_, new Vector3( 0.0f, 3f, -3.0f ) );
			}
			else
			{
				GlobalButton.SetPos( politicButtonLayout_, new Vector3( -142.0f, 5.0f, -3.0f ) );
			}
		}
		else
		{
			if ( ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low )
			{
				GlobalButton.SetPos( politicButtonLayout_, new Vector3( 0.0f, 3f, -3.0f ) );
			}
			else
			{
				GlobalButton.SetPos( politicButtonLayout_, new Vector3( 5.0f, 5.0f, -3.0f ) );
			}
			// The parent menu never shows the politic button.
			if ( index == 0 )
			{
				enablePoliticButton( false );
			}
		}
		on_ = false;
	}

	//---------------------------------------------------------------------------
	/// 各タスク表示
	//---------------------------------------------------------------------------
	private void enableMenuTaskAll( bool flg )
	{
		for ( int i=0; i<list_.Count; ++i )
		{
			mypageTask task = list_[i];
			// Skips the null entries left for empty prefab slots.
			if ( task != null )
			{
				task.gameObject.SetActiveRecursively( flg );
			}
		}
	}

	//---------------------------------------------------------------------------
	/// 各タスク表示
	//---------------------------------------------------------------------------
	private void enableMenuTask( GameObject obj, bool flg )
	{
		obj.SetActiveRecursively( flg );
	}

	//---------------------------------------------------------------------------
	/// 戻るボタンの表示
	//---------------------------------------------------------------------------
	public void enableBackButton( bool flg )
	{
		backButton_g.gameObject.SetActiveRecursively( flg );
	}

	//---------------------------------------------------------------------------
	/// 政治ボタンの表示
	//---------------------------------------------------------------------------
	public void enablePoliticButton( bool flg )
	{
		politicButton_g.gameObject.SetActiveRecursively( flg );
	}

	//---------------------------------------------------------------------------
	/// アバターの表示
	//---------------------------------------------------------------------------
	public void enableAvatar( bool flg )
	{
		avatar_g.gameObject.SetActiveRecursively( flg );
	}

	//---------------------------------------------------------------------------
	/// 国選択メニューの表示
	//---------------------------------------------------------------------------
	void enableCountrySelect( bool flg )
	{
		countrySelect_g.SetActiveRecursively( flg );
	}

	//---------------------------------------------------------------------------
	/// ヘッダーの表示
	//---------------------------------------------------------------------------
	public void enableHeader( bool flg )
	{
	}
	
	public void avatarMoveIn()
	{
	}

	public void avatarMoveOut()
	{
	}

	public void setBackButtonCallback( MonoBehaviour script, string callbackName )
	{
		// Passing null restores the page's own onBack handler.
		if ( script == null )
		{
			backButton_g.scriptWithMethodToInvoke = this;
			backButton_g.methodToInvoke = "onBack";
		}
		else
		{
			backButton_g.scriptWithMethodToInvoke = script;
			backButton_g.methodToInvoke = callbackName;
		}
	}

	// 指定タイプのコレクションをランダムに加える
	void debugAddColections(string type, TableAccessorCore table)
	{
		// For every table entry, one random count from 1 to 9 is built per item, keyed "1", "2"
		// and so on, then sent with the entry key through a reliable RPC.
		string[] _keys =  table.Keys;
		foreach (string key in _keys)
		{
			Hashtable addItems = new Hashtable();
			
			Hashtable item = table.get(key);
			ArrayList items = (ArrayList)item["items"];
			for(int i =0; i < items.Count ; i++)
			{
				addItems.Add((i+1).ToString(), Random.Range(1,10));
			}
			// 処理の流れ
			// web api を noncritical でキューイング
			// レスポンスでサーバから送られてきた追加判定を元にコレクション取得処理をnoncritical でリクエストを投げる。
			// →リクエストに失敗してもリトライは行われない。
			// →(ここが重要)web api のリクエストの方は失敗したらリトライしてくれるので、サーバ側の判定テーブルが更新された時点でリトライされる。
			//   再リクエスト時に更新テーブルを見るので、リトライ回数に制限がなくなる。つまり、何度でも追加判定が失敗しない限りリトライされる。
			string localKey = string.Copy(key);
			// The queued call captures type, localKey and addItems; its response callback does
			// nothing.
			ServiceLocator<RpcQueue>.Instance.reliable( ( object sender ) =>
				{
					WebApiClient wacl = (WebApiClient)sender;
					wacl.addCollections(type, localKey, addItems, (object res) =>
					                    {
					})				;
				});
		}
	}

	public void onCountryName(bool flg)
	{
		
	}

}
