/*
 * Drives the quest screen's HUD: it builds the back, politic, auto-skip and full-auto-skip
 * buttons, fills the progress bar and item and deck panels, and sends the player to other scenes.
 * Awake attaches the raid boss list. Start creates the buttons and leaves them disabled.
 * setup(sectionId) then loads the quest progress from QuestDataCache, enables the skip toggles and
 * asks the server for raid boss entries. The skip toggles and Script.Layouter's isAutoSkip_,
 * isFullAutoSkip_ and isClickEnable_ flags are kept in step through the toggle callbacks and the
 * caution window result. Each transition clears parts of the shared QuestDataCache before the
 * scene changes.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// クエストのHUD制御クラス
/// </summary>
public class QuestHUDController : MonoBehaviour {
	public static readonly string actionPointMenuName_g = "actionpoint";
	public static readonly string optionMenuName_g = "OptionMenus";
	public static readonly string resourceMenuName_g = "Resources";
	public static readonly string userStatusMenuName_g = "UserStatus";
	private static readonly string cautionWindowAssetName_g = "caution";
	private static readonly string[] menuNames_g = new string[] {
		actionPointMenuName_g,
		optionMenuName_g,
		resourceMenuName_g,
		userStatusMenuName_g
	};

	private Dictionary<string, GameObject> menuCollections_ = new Dictionary<string, GameObject>();

	/// <summary>
	/// スキップボタンの State の値
	/// </summary>
	public enum AutoStateFormat {
		/// <summary>
		/// The 0 and 1 here match the raw ints this class passes to ToggleButton.State and gets
		/// back in the skip callbacks, which use literals rather than this enum.
		/// </summary>
		off = 0,
		on = 1,
	}


	/// <summary>
	/// 低画質用スキップボタンのスプライト幅
	/// </summary>
	private const int SkipSizeWLow_g = 111;

	/// <summary>
	/// 低画質用スキップボタンのスプライト高さ
	/// </summary>
	private const int SkipSizeHLow_g = 78;

	/// <summary>
	/// 標準画質用スキップボタンのスプライト幅
	/// </summary>
	private const int SkipSizeWMid_g = 127;

	/// <summary>
	/// 標準画質用スキップボタンのスプライト高さ
	/// </summary>
	private const int SkipSizeHMid_g = 89;


	////////////////////////////////////////////////////////////////////////////////
	// from HUD
	////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// 進行具合を上げるバー
	/// </summary>
	public QuestAdvanceRatio advanceRatio_;

	/// <summary>
	/// アイテムの状態をセットする
	/// </summary>
	public QuestShowItemBinder itemBinder_;

	/// <summary>
	/// Deckの編成
	/// </summary>
	public QuestDeckConstructor deckConstructor_;

	/// <summary>
	/// ポリティックボタンゲームオブジェクト本体
	/// </summary>
	private UIButton backPoliticButton_;

	/// <summary>
	/// バックボタンゲームオブジェクト本体
	/// </summary>
	private UIButton backButton_;

	/// <summary>
	/// デッキボタンゲームオブジェクト本体
	/// </summary>
	public UIButton deckButton_;

	/// <summary>
	/// レイドバトルボタン
	/// </summary>
	public UIButton raidBossButton_;
	/// <summary>
	/// Set only by setActiveRaidBossButton, so setVisibleStatus keeps the raid button shown even
	/// when raidBossList_ reports no entries.
	/// </summary>
	private bool isMetRaidBoss_ = false;

	/// <summary>
	/// アイテム確認ボタン
	/// </summary>
	public UIButton itemButton_;

	/// <summary>
	/// クエスト分岐ボタン
	/// </summary>
	public UIButton questButton_;

	/// <summary>
	/// オートスキップボタン
	/// </summary>
	public ToggleButton autoSkip_;

	/// <summary>
	/// オール・オートスキップボタン
	/// </summary>
	public ToggleButton fullAutoSkip_;

	/// <summary>
	/// セットアップ済みか
	/// </summary>
	private bool isSetup_;

	/// <summary>
	/// スキップボタンのスプライト幅
	/// </summary>
	private int skipSizeW_;

	/// <summary>
	/// スキップボタンのスプライト高さ
	/// </summary>
	private int skipSizeH_;


	////////////////////////////////////////////////////////////////////////////////
	// from FullAuttoSkip
	////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// 警告ウィンドウのプレハブ
	/// </summary>
	public GameObject cautionPrefab_;

	
	
	/// <summary>
	/// Added in Awake and filled by the raid boss request that setup queues; its IsEnable decides
	/// whether the raid button appears.
	/// </summary>
	private PoliticRaidBossList raidBossList_;
	
	/// <summary>
	/// Values of 0 or less give entry 0, 1 to 10 index the table directly, and anything above 10
	/// falls back to decimal digits; for example 7 gives 七 and 12 gives "12".
	/// </summary>
	private static string getChineseNumeral( int num ) {
		if ( 0 >= num ) {
			return QuestHUDStringTable.numberStrings_g[ 0 ];
		} else if( 10 < num ) {
			return num.ToString();
		} else {
			return QuestHUDStringTable.numberStrings_g[ num ];
		}
	}
	/// <summary>
	/// Builds a tens-and-units form from gnmNumberStrings_g: 23 gives tens 2 and digit 3, so 貳 + 拾
	/// + 參. A tens digit of 1 drops the prefix (15 gives 拾伍), a zero unit is omitted (20 gives 貳拾),
	/// values of 0 or less give 零, and values above 99 all give 九拾九.
	/// </summary>
	public static string getGnmChineseNumeral( int num ) {
		if ( 0 >= num ) {
			return QuestHUDStringTable.gnmNumberStrings_g[ 0 ];
		} else if( 99 <num ) {
			return QuestHUDStringTable.number9_g + QuestHUDStringTable.gnmNumber10_g + QuestHUDStringTable.number9_g;
		} else {
			string ret = string.Empty;
			int tens = num / 10;
			int digit = num % 10;
			if ( 0<tens ) {
				if ( 1<tens ) {
					ret = QuestHUDStringTable.gnmNumberStrings_g[ tens ];
				}
				ret += QuestHUDStringTable.gnmNumber10_g;
			}
			if ( 0<digit ) {
				ret += QuestHUDStringTable.gnmNumberStrings_g[ digit ];
			}
			return ret;
		}
	}
	
	void Awake() {
		// The raid boss list lives on this same GameObject, and it must exist before setup's
		// server callback writes into it.
		raidBossList_ = this.gameObject.AddComponent<PoliticRaidBossList>();
	}
	
	/// <summary>
	/// 警告ウィンドウの操作結果を受け取る
	/// </summary>
	void onCautionResult( WindowController.WindowResult result ) {
		// Only OK turns full auto skip on. Any other result sets the toggle back to off, so the
		// toggle cannot stay on without the Layouter flag.
		if ( WindowController.WindowResultId.ok == result.id ) {
			Script.Layouter.isFullAutoSkip_ = true;
			ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		} else {
			fullAutoSkip_.setState( 0 );
		}
		// Clicks were disabled in fullAutoSkipCallbackInside when the caution window opened, and
		// they are enabled again whatever the answer.
		Script.Layouter.isClickEnable_ = true;
	}

	/// <summary>
	/// Turning the toggle off clears the flag at once. Turning it on only opens the caution window,
	/// and isFullAutoSkip_ is set later in onCautionResult after OK. The sound plays in both
	/// branches.
	/// </summary>
	private void fullAutoSkipCallbackInside( int state ) {
		if ( 0 == state ) {
			Script.Layouter.isFullAutoSkip_ = false;
		} else {
			// The two skip toggles exclude each other, and the autoSkip_ callback set in Start
			// mirrors this.
			autoSkip_.State = 0;
			// Stays false until onCautionResult runs, so taps do not reach the script while the
			// window is open.
			Script.Layouter.isClickEnable_ = false;
			ServiceLocator<WindowController>.Instance.setMaskCamera( WindowController.WindowMaskCamera.uiCamera );
			// The toggle's state is passed to the caution window in its parameters.
			Hashtable param = new Hashtable() { {"state", state} };
			ServiceLocator<WindowController>.Instance.create( cautionWindowAssetName_g, cautionWindowAssetName_g, param, true, false, false, onCautionResult );
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
	}
	
	void Start() {
		GameObject backButtonObject = GlobalButton.CreateBackButton( this.transform, this, "onPushBackButton" );
		GlobalButton.LayoutRightBottom( backButtonObject );
		backButton_ = GlobalButton.GetButton( backButtonObject );
		GameObject politicButtonObject = GlobalButton.CreatePoliticButton( this.transform, this, "onPushBackPoliticButton" );
		GlobalButton.LayoutLeftTop( politicButtonObject, Camera.main );
		this.backPoliticButton_ = GlobalButton.GetButton( politicButtonObject );
		
		// Low layout and every other layout differ both in the politic button offset and in the
		// skip sprite size used further down.
		if( ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low )
		{
			GlobalButton.SetPos( politicButtonObject, new Vector3( 0.0f, -62.0f, 400.0f ) );
			skipSizeW_ = SkipSizeWLow_g;
			skipSizeH_ = SkipSizeHLow_g;
		}
		else
		{
			GlobalButton.SetPos( politicButtonObject, new Vector3( -4.0f, -58.0f, 400.0f ) );
			skipSizeW_ = SkipSizeWMid_g;
			skipSizeH_ = SkipSizeHMid_g;
		}
		
		// HudCollectionの初期化が終わっていないのでバックボタンのポジションを再設定
		Vector3 backPos = backButton_.transform.localPosition;
		backPos.z = 400f;
		backButton_.transform.localPosition = backPos;
		
		// ボタンは初期化するまで無効
		setValidButtons( false );
		
		// 自動オートスキップボタンを生成
		var prefab = SceneResources.load<GameObject>( "autoSkip" );
		GameObject skipAuto = Instantiate( prefab ) as GameObject;
		// The toggles are parented to this object's parent, not to this object, so
		// setVisibleStatus's renderer loop over this transform does not reach them.
		skipAuto.transform.parent = this.transform.parent;
		this.autoSkip_ = skipAuto.GetComponent<ToggleButton>();
		//スプライト解像度の関係でサイズ変更
		if( ServiceLocator<Configs>.Instance.Layout != Configs.LayoutType.Low )
		{
			// Only for non-Low layouts: each child holding a UIButton is moved and resized to the
			// mid-quality size of 127 by 89 chosen above. Low keeps the prefab's own layout.
			foreach( Transform child in this.autoSkip_.transform )
			{
				UIButton button = child.GetComponent<UIButton>();
				if( null != button )
				{
					child.transform.localPosition = new Vector3( -284.0f, -3.0f, -1.0f );
					child.GetComponent<SpriteRoot>().SetSize( skipSizeW_, skipSizeH_ );
				}
			}
		}
		this.autoSkip_.setCallback(
			delegate( int state ) {
				// Mirrors fullAutoSkipCallbackInside: turning auto skip on forces full auto skip
				// off, so at most one of the two is on at a time.
				if ( 0 == state ) {
					Script.Layouter.isAutoSkip_ = false;
				} else {
					fullAutoSkip_.State = 0;
					Script.Layouter.isAutoSkip_ = true;
				}
				ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
			}
		);
		// Both toggles stay invalid until setup enables them.
		this.autoSkip_.Valid = false;
		
		
		// オールオートスキップボタンを生成
		prefab = SceneResources.load<GameObject>( "fullAutoSkip" );
		GameObject skipFull = Instantiate( prefab ) as GameObject;
		skipFull.transform.parent = this.transform.parent;
		this.fullAutoSkip_ = skipFull.GetComponent<ToggleButton>();
		//スプライト解像度の関係でサイズ変更
		if( ServiceLocator<Configs>.Instance.Layout != Configs.LayoutType.Low )
		{
			foreach( Transform child in this.fullAutoSkip_.transform )
			{
				UIButton button = child.GetComponent<UIButton>();
				if( null != button )
				{
					child.transform.localPosition = new Vector3( -150.0f, -3.0f, -1.0f );
					child.GetComponent<SpriteRoot>().SetSize( skipSizeW_, skipSizeH_ );
				}
			}
		}
		this.fullAutoSkip_.setCallback(
			delegate( int state ) {
				fullAutoSkipCallbackInside( state );
			}
		);
		this.fullAutoSkip_.Valid = false;
		
		// 警告ウィンドウ
		this.cautionPrefab_ = SceneResources.load<GameObject>( cautionWindowAssetName_g );
		
		
		// Hidden until setup's server reply reports raid bosses or setActiveRaidBossButton is
		// called.
		raidBossButton_.active = false;
		isMetRaidBoss_ = false;
	}
	
	
	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="sectionId">進行中の数値</param>
	public void setup( int sectionId ) {
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		QuestDataCache.ProgressParameter param = cache.QuestParameter;
		QuestIndexTableAccessor table = Singleton<QuestIndexTableAccessor>.Instance;
		string chapter = table.getChapterTitle( (QuestIndexTableAccessor.Type)param.type_, param.questId_, param.chapterId_ );
		
		// ストーリーの場合のみアイテム表示
		if ( "story" == param.getType() ) {
			this.itemBinder_.setup();
		} else {
			this.itemBinder_.gameObject.SetActiveRecursively( false );
		}
		
		if( null != this.deckConstructor_ )
		{
			this.deckConstructor_.setup();
		}

		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		if( null != this.advanceRatio_ )
		{
			this.advanceRatio_.MaxValue = table.getAreaStep( (QuestIndexTableAccessor.Type)param.type_, param.questId_, param.chapterId_, param.areaId_ );
			this.advanceRatio_.CurrentValue = param.step_;
			// Walks back from sectionId toward 1 and takes the first non-empty battle rule. With
			// sectionId 5 and rules only from section 3, sections 5 and 4 are skipped and 3 is
			// used.
			int i = sectionId;
			for ( ; 0 < i; i-- ) {
				string rule = Singleton<QuestAreaTableAccessor>.Instance.getBattleRule( (QuestIndexTableAccessor.Type)param.type_, param.questId_, param.chapterId_, param.areaId_, i );
				if ( string.Empty != rule ) {
					this.advanceRatio_.CurrentRuleId = rule;
					break;
				}
			}
			// Reached only when no section had a rule, including a sectionId of 0 or less where
			// the loop never runs, because break leaves i at 1 or more.
			if ( 1 > i ) {
				this.advanceRatio_.CurrentRuleId = "none";
			}
			this.advanceRatio_.CurrentCost = QuestStoryAreaConfirm.getCostPoint( sectionId );
			this.advanceRatio_.apply();
			this.advanceRatio_.process();
		}
		
		this.autoSkip_.Valid = true;
		// The Layouter flags outlive this HUD, so the toggles are restored from them rather than
		// from their own defaults.
		this.autoSkip_.State = ( Script.Layouter.isAutoSkip_ ) ? ( 1 ) : ( 0 );
		
		this.fullAutoSkip_.Valid = true;
		// With the callback detached, this assignment cannot reach fullAutoSkipCallbackInside, so
		// restoring an on state does not open the caution window again. The same handler is
		// attached right after.
		this.fullAutoSkip_.setCallback( null );
		this.fullAutoSkip_.State = ( Script.Layouter.isFullAutoSkip_ ) ? ( 1 ) : ( 0 );
		this.fullAutoSkip_.setCallback(
			delegate( int state ) {
				fullAutoSkipCallbackInside( state );
			}
		);
		
		// The reply only ever shows the raid button. It never hides it, and it also passes the
		// list's state to LauncherManager.IsRaidBoss.
		ServiceLocator<RpcQueue>.Instance.reliable( delegate( System.Object sender ){
			WebApiClient client = (WebApiClient)sender;
			client.getRaidBossEntries(
				delegate( System.Object result ) 
				{
					raidBossList_.createBossList( ( Hashtable )result );
					if( raidBossList_.IsEnable ) {
						raidBossButton_.active = true;
					}
					ServiceLocator<LauncherManager>.Instance.IsRaidBoss = raidBossList_.IsEnable;
				}
			);
		});
		
		this.isSetup_ = true;
	}
	
	/// <summary>
	/// オートスキップ中に画面をタップしたら解除する
	/// </summary>
	void Update() {
		
		// Does nothing before setup or while neither skip mode is on, as reported by
		// isAutoSkipAll.
		if ( ( false == this.isSetup_ ) || ( false == Script.Layouter.isAutoSkipAll() ) ) {
			return;
		}
		
		// A press that hits no UI element turns both toggles off, and a press on a HUD button
		// leaves skipping alone.
		if ( Input.GetMouseButtonDown( 0 ) && !UIManager.instance.DidAnyPointerHitUI()
		   ) {
			this.autoSkip_.State = 0;
			this.fullAutoSkip_.State = 0;
		}
	}
	
	/// <summary>
	/// 進行度の設定
	/// </summary>
	/// <param name="step">Step.</param>
	/// <param name="point">AP</param>
	/// <param name="sectionId">現在の部屋ID</param>
	public void setStep( int step, double point, int sectionId ) {
		// Without a progress bar nothing is updated, including the action point.
		if( null == this.advanceRatio_ ) {
			return;
		}
		
		this.advanceRatio_.CurrentValue = step;
		
		// A negative point leaves the stored mission action point unchanged.
		if( 0.0f <= point ) {
			Singleton<UserStatus>.Instance.setActionPoint( UserStatus.missionActionPointkeyName_g, point );
		}
		
		// A sectionId of 0 updates only the step and the points. The rule and cost stay as they
		// were.
		if ( 0 == sectionId ) {
			return;
		}

		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		QuestDataCache.ProgressParameter param = cache.QuestParameter;
		string rule = Singleton<QuestAreaTableAccessor>.Instance.getBattleRule( (QuestIndexTableAccessor.Type)param.type_, param.questId_, param.chapterId_, param.areaId_, sectionId );
		// An empty rule keeps the previous rule instead of clearing it.
		if ( string.Empty != rule ) {
			this.advanceRatio_.CurrentRuleId = rule;
		}
		int cost = Singleton<QuestAreaTableAccessor>.Instance.getCost( (QuestIndexTableAccessor.Type)param.type_, param.questId_, param.chapterId_, param.areaId_, sectionId );
		// A cost of -1 or lower keeps the previous cost. Otherwise the cache's extra step cost is
		// added, so a table cost of 3 with an extra 2 shows 5.
		if ( -1 < cost ) {
			cost += cache.getAddStepCost();
			this.advanceRatio_.CurrentCost = cost;
		}
	}

	/// <summary>
	/// 表示するかどうかを設定する
	/// </summary>
	public void setVisibleStatus( bool visible ) {
		GloabalObjectRead objectRead = ServiceLocator<GloabalObjectRead>.Instance;
		objectRead.setStatusVisible( true );
		
		// Passing true also collects renderers on inactive children, so objects activated later
		// keep the visibility chosen here.
		MeshRenderer[] renderers = this.transform.GetComponentsInChildren<MeshRenderer>( true );
		foreach ( MeshRenderer meshRenderer in renderers ) {
			meshRenderer.enabled = visible;
		}
		
		this.backButton_.active = visible;
		this.backPoliticButton_.active = visible;
		this.deckButton_.active = visible;
		if ( visible ) {
			// When shown, the raid button appears only if one was met in this quest or the server
			// list is enabled. Hiding the HUD always hides it.
			if ( this.isMetRaidBoss_ || true == raidBossList_.IsEnable ) {
				this.raidBossButton_.active = true;
			} else {
				this.raidBossButton_.active = false;
			}
		} else {
			this.raidBossButton_.active = false;
		}
	}
	
	/// <summary>
	/// 無効化にする
	/// </summary>
	public void setValidButtons( bool valid ) {
		// questButton_ is not part of this set and keeps its own enabled state.
		this.backButton_.controlIsEnabled = valid;
		this.backPoliticButton_.controlIsEnabled = valid;
		this.itemButton_.controlIsEnabled = valid;
		this.deckButton_.controlIsEnabled = valid;
		this.raidBossButton_.controlIsEnabled = valid;
	}
	
	public UIButton QuestButton
	{
		get
		{
			return this.questButton_;
		}
	}

	/// <summary>
	/// Button事前処理
	/// </summary>
	public void onPushBackButton() {
		// Presses while the button is disabled, for example between Start and whatever re-enables
		// it, are ignored without a sound.
		if ( false == this.backButton_.controlIsEnabled ) {
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		this.transitionQuestSelect();
	}
	
	/// <summary>
	/// Button事前処理
	/// </summary>
	public void onPushBackPoliticButton() {
		if ( false == this.backPoliticButton_.controlIsEnabled ) {
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		this.transitionPolitic();
	}
	
	
	/// <summary>
	/// Button事前処理
	/// </summary>
	public void onPushDeckButton() {
		if ( false == this.deckButton_.controlIsEnabled ) {
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		this.transitionDeck();
	}
	
	public void onPushRaidBossButton() {
		if ( false == this.raidBossButton_.controlIsEnabled ) {
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		this.transitionRaidBossList();
	}
	
	
	/// <summary>
	/// クエスト選択画面へ
	/// </summary>
	public void transitionQuestSelect() {
		// Drops this chapter's cached data and flags, clears the script, character, item and
		// background asset caches, then fades the BGM and switches to questSelect over 0.5
		// seconds. Unlike transitionDeck and transitionRaidBossList, it leaves Layouter's skip
		// flags as they are.
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		QuestDataCache.ProgressParameter param = cache.QuestParameter;
		cache.uncacheChapterData( param.questId_, param.chapterId_ );
		cache.uncacheCompleteFlags();
		cache.uncacheQuestRewardOpenFlags( param.questId_ );
		cache.QuestProgressParameter = null;
		cache.IsPlaying = true;
		cache.PlayerAvatarName = string.Empty;
		
		// Quest終了処理
		cache.clearScriptCache();
		cache.clearCCHAssetCache();
		cache.clearItemAssetCache();
		cache.clearBGAssetCache();
		
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW( 0.5f );
		ServiceLocator<StreamingSceneChanger>.Instance.process( "questSelect", 0.5f, null );
	}
	
	/// <summary>
	/// マイページへ
	/// </summary>
	public void transitionPolitic () {
		OnLauncher();
	}
	
	/// <summary>
	/// ランチャーへ戻る。
	/// </summary>
	private void OnLauncher()
	{
		Hashtable setting = new Hashtable();
		// The settings carry this GameObject's name and the name of the TerminateScene method
		// below.
		setting.Add( "Script", this.name );
		setting.Add( "Message", "TerminateScene" );
		ServiceLocator<WindowController>.Instance.create( "Launcher", string.Empty, setting, true, false, false, null );
	}
	
	public void TerminateScene()
	{
		Debug.Log( "quest is TerminateScene" );
		var cache = Singleton<QuestDataCache>.Instance;
		// Clears the cache's contents before dropping the singleton, then resets both skip flags.
		cache.clear();
		Singleton<QuestDataCache>.clear();
		
		Script.Layouter.isAutoSkip_ = false;
		Script.Layouter.isFullAutoSkip_ = false;
	}
	
	/// <summary>
	/// デッキ画面へ
	/// </summary>
	public void transitionDeck() {
		// Clears the cached deck, character and last execution data and this chapter's data, and
		// turns both skip modes off. It then stores the deck shortcut in LauncherManager before
		// the scene change.
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		cache.LastExecuteData = null;
		cache.Decks = null;
		cache.Characters = null;
		cache.PlayerAvatarName = string.Empty;
		QuestDataCache.ProgressParameter param = cache.QuestParameter;
		cache.uncacheChapterData( param.questId_, param.chapterId_ );
		
		Script.Layouter.isAutoSkip_ = false;
		Script.Layouter.isFullAutoSkip_ = false;
		
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW( 0.5f );
		ServiceLocator<LauncherManager>.Instance.SetShortCut( LauncherManager.ShortCut.deck );
		ServiceLocator<StreamingSceneChanger>.Instance.process( "deck", 0.5f, null );
	}
	
	/// <summary>
	/// レイドボス画面へ
	/// </summary>
	public void transitionRaidBossList () {
		// Same cleanup as transitionDeck, with the raidboss shortcut and the raidBoss scene
		// instead.
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		cache.LastExecuteData = null;
		cache.Decks = null;
		cache.Characters = null;
		cache.PlayerAvatarName = string.Empty;
		QuestDataCache.ProgressParameter param = cache.QuestParameter;
		cache.uncacheChapterData( param.questId_, param.chapterId_ );
		
		Script.Layouter.isAutoSkip_ = false;
		Script.Layouter.isFullAutoSkip_ = false;
		
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW( 0.5f );
		ServiceLocator<LauncherManager>.Instance.SetShortCut( LauncherManager.ShortCut.raidboss );
		ServiceLocator<StreamingSceneChanger>.Instance.process( "raidBoss", 0.5f, null );
	}
	
	/// <summary>
	/// クエストポイント回復アイテム表示
	/// </summary>
	public void openQuestPointSimpleInventory( SimpleInventory.CallbackVoid callback ) {
		
		// Each call makes a new GameObject carrying a SimpleInventory. The item keys and the title
		// message key are fixed, and the callback goes straight to SimpleInventory.setup.
		SimpleInventory inventory = new GameObject().AddComponent<SimpleInventory>();
		List<string> keys = new List<string>() { 
			"item07_0010001",
			"item07_0010002",
			"item07_0010007",
			"item07_0010008",
		};
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		inventory.setup( messageTable.getMessage( "SYSTEM_MSG_SIMPLEINVENTORY_QUEST_TITLE" ), keys, callback );
	}
	
	/// <summary>
	/// バトルポイント回復アイテム表示
	/// </summary>
	public void openBattlePointSimpleInventory( SimpleInventory.CallbackVoid callback ) {
		
		SimpleInventory inventory = new GameObject().AddComponent<SimpleInventory>();
		// Shares its last two item keys with the quest point list.
		List<string> keys = new List<string>() { 
			"item07_0010003",
			"item07_0010004",
			"item07_0010007",
			"item07_0010008",
		};
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		inventory.setup( messageTable.getMessage( "SYSTEM_MSG_SIMPLEINVENTORY_BATTLE_TITLE" ), keys, callback );
	}

	/// <summary>
	/// 宝箱の鍵アイテム表示
	/// </summary>
	public void openTreasureBoxKeySimpleInventory( string keyItemId, SimpleInventory.Callback callback ) {
		
		SimpleInventory inventory = new GameObject().AddComponent<SimpleInventory>();
		// Shows only the one key item named by the caller, and takes the Callback form rather than
		// CallbackVoid.
		List<string> keys = new List<string>() { 
			keyItemId,
		};
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		inventory.setup( messageTable.getMessage( "SYSTEM_MSG_SIMPLEINVENTORY_KEY_TITLE" ), keys, callback );
	}

	/// <summary>
	/// アイテムボタンコールバック
	/// </summary>
	public void onPushItemButton() {
	}
	
	public void setActiveRaidBossButton() {
		raidBossButton_.active = true;
		ServiceLocator<LauncherManager>.Instance.IsRaidBoss = raidBossButton_.active;
		// Remembered so that setVisibleStatus shows the raid button again after the HUD is hidden
		// and shown.
		isMetRaidBoss_ = true;
	}
}
