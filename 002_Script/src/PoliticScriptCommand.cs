/*
 * Exposes the political mode's game logic to a text-mode script by binding named functions into a
 * Script.Environment, then unbinding them by those same names in clear(). The bound commands cover
 * several areas: entry, reward and edict menus, the level-up sequence, navigator and character
 * messages and voices, reinforcement and water-trade results, outbreak-monster lookups, building
 * demolition, the login bonus menu and camera shake. The coroutines hide the script's message
 * window while a menu is up and wait for a static quit flag owned by that menu. They then destroy
 * what they created, restore the window, and raise this class's own quit flag for the script to
 * poll. Three of these flags are static and so are shared by every instance, while the level-up
 * flags belong to one instance. Constructor parameters fix the map id, building id and result
 * table that the deck and result lookups read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Script;

/// <summary>
/// 政治モードのテキストモード命令コマンド
/// </summary>
public class PoliticScriptCommand
{
	/// <summary>
	/// メニューパネルの位置
	/// </summary>
	static private Vector3	menuPanelPos_s = new Vector3(-120, -30, 100);

	/// <summary>
	/// ユーザーデータ
	/// </summary>
	private PoliticMissionManager			manager_;
	/// <summary>
	/// 配置キャラデータ
	/// </summary>
	private PoliticDeckTableAccessor		deckTable_;
	/// <summary>
	/// メッセージデータ
	/// </summary>
	private PoliticMessageTableAccessor		messTable_;
	/// <summary>
	/// Navigator message table; it supplies the keyed and login navigator lines and the level-up
	/// message codes.
	/// </summary>
	private NavigatorMessageTableAccessor	poMessTable_;
	/// <summary>
	/// キャラテーブルアクセス
	/// </summary>
	private CharacterTableAccessor			charaTable_;

	/// <summary>
	/// ゲームスクリプトコマンド登録用
	/// </summary>
	private	GameScriptCommand	gameScriptCommand_;

	/// <summary>
	/// text_mode情報
	/// </summary>
	private ScriptPlayer player_;

	/// <summary>
	/// text_mode環境変数
	/// </summary>
	private Script.Environment	env_;

	/// <summary>
	/// 既存コマンド一覧
	/// </summary>
	private List<string>	functionList_ = new List<string>();

	/// <summary>
	/// 現在建造物ID
	/// </summary>
	private string			buildingId_ = string.Empty;

	/// <summary>
	/// エンター終了フラグ
	/// </summary>
	static private bool		isQuitEnterMenu_ = false;

	/// <summary>
	/// リザルト終了フラグ
	/// </summary>
	static private bool		isQuitRewardMenu_ = false;

	/// <summary>
	/// EDICTエンター終了フラグ
	/// </summary>
	static private bool		isQuitEdictEnterMenu_ = false;

	/// <summary>
	/// ファイルロード
	/// </summary>
	private Hashtable	fileList_ = new Hashtable();

	/// <summary>
	/// 生成オブジェクトリスト
	/// </summary>
	private List<GameObject>	objectList_ = new List<GameObject>();

	/// <summary>
	/// 現在マップID
	/// </summary>
	private int				mapId_ = 0;

	/// <summary>
	/// まとめ結果
	/// </summary>
	private Hashtable		resultHash_ = null;

	/// <summary>
	/// 選択ID
	/// </summary>
	private int				selectId_ = -1;

	/// <summary>
	/// レベルアップ終了フラグ
	/// </summary>
	private bool			isQuitLevelup_ = false;

	/// <summary>
	/// ウェイトタイマー
	/// </summary>
	private float			waitTimer_ = 0.0f;

	/// <summary>
	/// ウェイトフラグ
	/// </summary>	
	private bool			isWait_ = false;

	/// <summary>
	/// ウェイト終了フラグ
	/// </summary>
	private bool			isWaitEnd_ = false;

	/// <summary>
	/// リザルトメニューオブジェクト
	/// </summary>
	private GameObject		rewardMenu_ = null;

	/// <summary>
	/// ログインメッセージのコードテーブル
	/// </summary>
	public struct LoginMessageTopData {
		/// <summary>
		/// The hour at which this row's code prefix begins to apply. loginCodeTable_ lists rows in
		/// falling minHour_ order, and getLoginNavigatorMessage takes the first row whose minHour_
		/// is at or below the current hour, so the order of those rows sets which prefix wins.
		/// </summary>
		public int		minHour_;
		public string	code_;

		public LoginMessageTopData(int minHour, string code) {
			minHour_ = minHour;
			code_ = code;
		}
	}

	/// <summary>
	/// 前回取得で使用したランダムインデックス番号
	/// </summary>
	private int				lastLoginRandomIndex_ = -1;

	/// <summary>
	/// ログインメッセージのコードテーブル
	/// </summary>
	private static LoginMessageTopData[]	loginCodeTable_ = {
		new LoginMessageTopData(21, "LOGIN_000008_"),
		new LoginMessageTopData(19, "LOGIN_000007_"),
		new LoginMessageTopData(17, "LOGIN_000006_"),
		new LoginMessageTopData(14, "LOGIN_000005_"),
		new LoginMessageTopData(10, "LOGIN_000004_"),
		new LoginMessageTopData( 6, "LOGIN_000003_"),
		new LoginMessageTopData( 4, "LOGIN_000002_"),
		new LoginMessageTopData( 0, "LOGIN_000001_"),
	};

	/// <summary>
	/// オブジェクトオフセット
	/// </summary>
	private static Vector3	missionOffset_ = new Vector3(20000f,20000f,20000f);
	
	/// <summary>
	/// ロードリスト
	/// </summary>
	private struct FileParam
	{
		/// <summary>
		/// Chooses which key loadFile stores the loaded asset under, and whether createMenu
		/// instantiates it; none is skipped at load time and texture is loaded but never
		/// instantiated.
		/// </summary>
		public enum ObjectType
		{
			none,
			texture,
			prefab,
		}

		/// <summary>
		/// Not read anywhere in this class; loading and creation are keyed only by resourceName_.
		/// </summary>
		public int			index_;
		public ObjectType	objType_;
		public string		resourceName_; 

		public FileParam(int index, ObjectType objType, string resourceName)
		{
			index_ = index;
			objType_ = objType;
			resourceName_ = resourceName;
		}
	}

	/// <summary>
	/// The entry menu's prefab; loadFile skips it if fileList_ already holds the same name, and
	/// destroyMenu empties fileList_, so each menu display reloads it.
	/// </summary>
	private static FileParam[] loadEnterMenuList_ = {
		new FileParam(3, FileParam.ObjectType.prefab,	"MissionEnterMenu")
	};
	
	/// <summary>
	/// One object for createMenu to spawn: the fileList_ key of a loaded prefab and an offset that
	/// is added to missionOffset_.
	/// </summary>
	private struct CreateMenuParam
	{
		public string	resourceName_;
		public Vector3	pos_;

		public CreateMenuParam(string resourceName, Vector3 pos)
		{
			resourceName_ = resourceName;
			pos_ = pos;
		}
	}

	/// <summary>
	/// Spawn offset of the entry menu; with missionOffset_ the clone first appears at (19900,
	/// 19970, 20200) in world space, until loadDrawEnterMenu reparents it and moves it to
	/// menuPanelPos_s.
	/// </summary>
	static private CreateMenuParam[] createEnterMenuList_ = {
		new CreateMenuParam("MissionEnterMenu", new Vector3(-100, -30, 200))
		};
	
	/// <summary>
	/// Same shape as the entry-menu lists, but for the edict prefab looked up by
	/// loadDrawEdictEnterMenu.
	/// </summary>
	static private FileParam[] loadEdictEnterMenuList_ = {
		new FileParam(3, FileParam.ObjectType.prefab,	"EdictEnterMenu")
	};
	
	/// <summary>
	/// The edict menu spawns at the same offset as the entry menu and is also moved to
	/// menuPanelPos_s afterwards.
	/// </summary>
	static private CreateMenuParam[] createEdictEnterMenuList_ = {
		new CreateMenuParam("EdictEnterMenu", new Vector3(-100, -30, 200))
	};

	//!< voice用audio
	private static AudioSource audioSource_ = null;
	//!< voice取得用flag
	private static bool requestVoice_ = false;
	
	//!< 援軍スキップボタンオブジェクト
	public GameObject errantrySkipButton_;

	//!< 援軍スキップフラグ
	private static bool isErrantrySkip_g = false;
	//!< ウィンドウクローズフラグ
	private bool	isWindowClosed_;

	//!< ナビボイス辞書
	static private Dictionary<string, NavigatorVoiceTableAccessor.VoiceScene> naviVoice = new Dictionary<string, NavigatorVoiceTableAccessor.VoiceScene>(){
		{"FirstGreeting",	NavigatorVoiceTableAccessor.VoiceScene.FirstGreeting},
		{"NormalGreeting",	NavigatorVoiceTableAccessor.VoiceScene.NormalGreeting},
		{"TenkaStart",		NavigatorVoiceTableAccessor.VoiceScene.TenkaStart},
		{"GenkiStart",		NavigatorVoiceTableAccessor.VoiceScene.GenkiStart},
		{"EventStart",		NavigatorVoiceTableAccessor.VoiceScene.EventStart},
		{"Attack",			NavigatorVoiceTableAccessor.VoiceScene.Attack},
		{"Calling",			NavigatorVoiceTableAccessor.VoiceScene.Calling},
		{"Wish",			NavigatorVoiceTableAccessor.VoiceScene.Wish},
		{"Wish2",			NavigatorVoiceTableAccessor.VoiceScene.Wish2},
		{"ItemUse",			NavigatorVoiceTableAccessor.VoiceScene.ItemUse},
		{"Select",			NavigatorVoiceTableAccessor.VoiceScene.Select},
		{"Confirm",			NavigatorVoiceTableAccessor.VoiceScene.Confirm},
		{"HarvestAll",		NavigatorVoiceTableAccessor.VoiceScene.HarvestAll},
		{"BuildingStart",	NavigatorVoiceTableAccessor.VoiceScene.BuildingStart},
		{"OptionSelect",	NavigatorVoiceTableAccessor.VoiceScene.OptionSelect},
		{"PlayerSelect",	NavigatorVoiceTableAccessor.VoiceScene.PlayerSelect},
		{"kuziSelect",		NavigatorVoiceTableAccessor.VoiceScene.kuziSelect},
		{"Exile",			NavigatorVoiceTableAccessor.VoiceScene.Exile},
		{"NoActionPoint",	NavigatorVoiceTableAccessor.VoiceScene.NoActionPoint},
		{"FriendMap",		NavigatorVoiceTableAccessor.VoiceScene.FriendMap},
		{"Report",			NavigatorVoiceTableAccessor.VoiceScene.Report},
		{"Acknowledge",		NavigatorVoiceTableAccessor.VoiceScene.Acknowledge},
		{"Admiration",		NavigatorVoiceTableAccessor.VoiceScene.Admiration},
		{"Assent",			NavigatorVoiceTableAccessor.VoiceScene.Assent},
		{"Apologize",		NavigatorVoiceTableAccessor.VoiceScene.Apologize},
		{"Remonstrate",		NavigatorVoiceTableAccessor.VoiceScene.Remonstrate},
		{"Blessing",		NavigatorVoiceTableAccessor.VoiceScene.Blessing},
		{"Sad",				NavigatorVoiceTableAccessor.VoiceScene.Sad},
		{"Angry",			NavigatorVoiceTableAccessor.VoiceScene.Angry},
		{"Celebrate",		NavigatorVoiceTableAccessor.VoiceScene.Celebrate},
	};

	//!< messageNameのパス
	static readonly string messageNameNodeName_g = "messageLayout/messageName";

	// name
	bool lastDispName_;
	/// <summary>
	/// The message-name visibility last passed to setVisibleMessageName; each call copies it into
	/// lastDispName_ before overwriting it, which is what lets the menu coroutines restore the
	/// state that held before they hid the name.
	/// </summary>
	bool flagDispName_;

	/// <summary>
	/// Set by createLoginBounusMenu and read by the stamp coroutine and the stamp message; it is
	/// reset to null before each creation, so a failed creation leaves both of those with nothing
	/// to act on.
	/// </summary>
	private LoginBounusMenu bounusMenu_ = null;
	private GameObject bg_ = null;

	/// <summary>
	/// Builds the command set for one script run. When env is null nothing is bound, env_ stays
	/// null, and clear() only resets the skip flag.
	/// </summary>
	public PoliticScriptCommand(ScriptPlayer player, Script.Environment env, System.Collections.Hashtable parameter)
	{
		// set env
		if(env != null)
		{
			// Binding happens before the table singletons are fetched; the bound delegates are
			// only invoked later by the script, so they still see the fields set below.
			bindFunctions(env);
		}

		// Setting the property and not the field also turns off Script.Layouter.isAutoSkip_, so a
		// skip left on by an earlier run does not carry over.
		IsErrantrySkip = false;

		// set globals
		player_ = player;

		// Each table accessor is taken from its singleton once and cached; the deck and message
		// lookups later treat a null cache as "return empty".
		manager_ = PoliticMissionManager.Instance;
		deckTable_ = Singleton<PoliticDeckTableAccessor>.Instance;
		charaTable_ = Singleton<CharacterTableAccessor>.Instance;
		messTable_ = Singleton<PoliticMessageTableAccessor>.Instance;
		poMessTable_ = Singleton<NavigatorMessageTableAccessor>.Instance;
		selectId_ = -1;
		// レベルアップメッセージ用ランダム番号初期化
		lastLoginRandomIndex_ = -1;

		// initial data
		mapId_ = 0;
		resultHash_ = null;

		// syle parameter
		if(parameter != null)
		{
			// Only the keys present are applied. mapId must be stored as a boxed int and
			// buildingId as a string, or the casts throw; results must be a Hashtable that itself
			// holds a "results" table.
			if(parameter.ContainsKey("buildingId"))
			{
				buildingId_ = (string)parameter["buildingId"];
			}
			if(parameter.ContainsKey("mapId"))
			{
				mapId_ = (int)parameter["mapId"];
			}
			if(parameter.ContainsKey("results"))
			{
				resultHash_ = (Hashtable)parameter["results"];
			}
		}
	}

	/// <summary>
	/// 現在のテキストモードにバインド
	/// </summary>
	private void bindFunctions(Script.Environment env)
	{
		// env_ is kept so clear() can reach the same function table later; its non-null value also
		// marks that binding took place.
		env_ = env;
		Script.Functions func = env_.Funcstion;

		// Every bind result is added to functionList_, and clear() unbinds exactly those names, so
		// any command added here is unbound automatically.
		functionList_.Add(func.bind("politic_waitEnterMenu",			new Script.Functions.Proxy14<IEnumerator, string, string, string, string>.Function(waitEnterMenu)));
		functionList_.Add(func.bind("politic_isQuitEnterMenu",			new Script.Functions.Proxy10<bool>.Function(isQuitEnterMenu)));
		functionList_.Add(func.bind("politic_waitRewardMenu",			new Script.Functions.Proxy11<IEnumerator, string>.Function(waitRewardMenu)));
		functionList_.Add(func.bind("politic_isQuitRewardMenu",			new Script.Functions.Proxy10<bool>.Function(isQuitRewardMenu)));
		functionList_.Add(func.bind("politic_startLevelup",				new Script.Functions.Proxy10<IEnumerator>.Function(startLevelup)));
		functionList_.Add(func.bind("politic_endLevelup",				new Script.Functions.Proxy10<IEnumerator>.Function(endLevelup)));
		functionList_.Add(func.bind("politic_isQuitLevelup",			new Script.Functions.Proxy10<bool>.Function(isQuitLevelup)));
		functionList_.Add(func.bind("politic_getMyNavigatorSex",		new Script.Functions.Proxy10<string>.Function(getMyNavigatorSex)));
		functionList_.Add(func.bind("politic_getNavigatorMessage",		new Script.Functions.Proxy11<string, string>.Function(getNavigatorMessage)));
		functionList_.Add(func.bind("politic_getGlobalMessage",			new Script.Functions.Proxy11<string, string>.Function(getGlobalMessage)));
		functionList_.Add(func.bind("politic_drawNavigatorMessage",		new Script.Functions.Proxy11<IEnumerator, string>.Function(drawNavigatorMessage)));
		functionList_.Add(func.bind("politic_drawLoginNavigatorMessage",new Script.Functions.Proxy13<IEnumerator, int, int, int>.Function(drawLoginNavigatorMessage)));
		functionList_.Add(func.bind("politic_drawLoginStampNavigatorMessage",new Script.Functions.Proxy11<IEnumerator, string>.Function(drawLoginStampNavigatorMessage)));
		functionList_.Add(func.bind("politic_playNavigatorVoice",		new Script.Functions.Proxy11<bool, string>.Function(playNavigatorVoice)));
		functionList_.Add(func.bind("politic_getMyTeam",				new Script.Functions.Proxy10<string>.Function(getMyTeam)));
		functionList_.Add(func.bind("politic_getMyTeamIndex",			new Script.Functions.Proxy10<int>.Function(getMyTeamIndex)));
		functionList_.Add(func.bind("politic_getCurrentMapNavigator",	new Script.Functions.Proxy10<string>.Function(getCurrentMapNavigator)));
		functionList_.Add(func.bind("politic_waitFriendMapReward",		new Script.Functions.Proxy11<IEnumerator, string>.Function(waitFriendMapReward)));
		
		// These three are static methods of another class, bound straight through without an
		// instance of this one.
		functionList_.Add(func.bind("politic_getResolveBuildingPoint",		new Script.Functions.Proxy10<string>.Function(PoliticFSMObstruction.getResolveBuildingPoint)));
		functionList_.Add(func.bind("politic_getResolveBuildingResource",	new Script.Functions.Proxy10<string>.Function(PoliticFSMObstruction.getResolveBuildingResource)));
		functionList_.Add(func.bind("politic_checkResolveBuilding",			new Script.Functions.Proxy10<int>.Function(PoliticFSMObstruction.checkResolveBuilding)));
		functionList_.Add(func.bind("politic_executeResolveBuilding",		new Script.Functions.Proxy10<IEnumerator>.Function(executeResolveBuilding)));

		functionList_.Add(func.bind("politic_checkExistDeckCharacter",				new Script.Functions.Proxy11<int, int>.Function(checkExistDeckCharacter)));
		functionList_.Add(func.bind("politic_getDeckCharacter",						new Script.Functions.Proxy11<string, int>.Function(getDeckCharacter)));
		functionList_.Add(func.bind("politic_getResultDeckCharacter",				new Script.Functions.Proxy11<string, int>.Function(getResultDeckCharacter)));
		functionList_.Add(func.bind("politic_drawResultDeckCharacter",				new Script.Functions.Proxy11<IEnumerator, int>.Function(drawResultDeckCharacter)));

		functionList_.Add(func.bind("politic_waitErrantryReward",					new Script.Functions.Proxy11<IEnumerator, string>.Function(waitErrantryReward)));
		functionList_.Add(func.bind("politic_createErrantrySkipButton",				new Script.Functions.Proxy10<bool>.Function(createErrantrySkipButton)));
		functionList_.Add(func.bind("politic_removeErrantrySkipButton",				new Script.Functions.Proxy10<bool>.Function(removeErrantrySkipButton)));
		functionList_.Add(func.bind("politic_getSkipErrantry",						new Script.Functions.Proxy10<int>.Function(getSkipErrantry)));
		functionList_.Add(func.bind("politic_setSkipErrantry",						new Script.Functions.Proxy11<int,int>.Function(setSkipErrantry)));

		// for 水中
		functionList_.Add(func.bind("politic_checkExistWaterDeckCharacter",			new Script.Functions.Proxy11<int, int>.Function(checkExistDeckCharacter)));
		// The water-trade names bind the same methods as the reinforcement ones, so both share
		// mapId_, resultHash_ and the single static skip flag; which result table is used depends
		// only on whether resultHash_ has "errantryId" or "tradeId".
		functionList_.Add(func.bind("politic_getWaterDeckCharacter",					new Script.Functions.Proxy11<string, int>.Function(getDeckCharacter)));
		functionList_.Add(func.bind("politic_getResultDeckCharacter",					new Script.Functions.Proxy11<string, int>.Function(getResultDeckCharacter)));
		functionList_.Add(func.bind("politic_drawResultWaterDeckCharacter",				new Script.Functions.Proxy11<IEnumerator, int>.Function(drawResultDeckCharacter)));
		functionList_.Add(func.bind("politic_waitWaterTradeReward",						new Script.Functions.Proxy11<IEnumerator, string>.Function(waitErrantryReward)));
		functionList_.Add(func.bind("politic_createWaterTradeSkipButton",				new Script.Functions.Proxy10<bool>.Function(createErrantrySkipButton)));
		functionList_.Add(func.bind("politic_removeWaterTradeSkipButton",				new Script.Functions.Proxy10<bool>.Function(removeErrantrySkipButton)));
		functionList_.Add(func.bind("politic_getSkipWaterTrade",						new Script.Functions.Proxy10<int>.Function(getSkipErrantry)));
		functionList_.Add(func.bind("politic_setSkipWaterTrade",						new Script.Functions.Proxy11<int,int>.Function(setSkipErrantry)));

		functionList_.Add(func.bind("politic_getOutBreakMonsterName",					new Script.Functions.Proxy10<string>.Function(getOutBreakMonsterName)));
		functionList_.Add(func.bind("politic_getOutBreakMonsterFile",					new Script.Functions.Proxy10<string>.Function(getOutBreakMonsterFile)));
		functionList_.Add(func.bind("politic_getOutBreakRemainCount",					new Script.Functions.Proxy10<int>.Function(getOutBreakRemainCount)));
		functionList_.Add(func.bind("politic_isWinOutBreakBattle",						new Script.Functions.Proxy10<int>.Function(isWinOutBreakBattle)));
		functionList_.Add(func.bind("politic_playOutBreakMonsterVoice",					new Script.Functions.Proxy11<bool, string>.Function(playOutBreakMonsterVoice)));

		functionList_.Add(func.bind("politic_pushSelectAnswer",							new Script.Functions.Proxy11<int, int>.Function(pushSelectAnswer)));

		functionList_.Add(func.bind("politic_getMyAvator",								new Script.Functions.Proxy10<string>.Function(getMyAvatorImageFile)));
		functionList_.Add(func.bind("politic_playMyAvatorVoiceFileRandom",				new Script.Functions.Proxy11<bool,string>.Function(playMyAvatorVoiceFileRandom)));

		functionList_.Add(func.bind("politic_getCharacterImage",						new Script.Functions.Proxy13<string, string, int, string>.Function(getCharacterImage)));
		functionList_.Add(func.bind("politic_playCharacterVoiceFileRandom",				new Script.Functions.Proxy12<bool, string, string>.Function(playCharacterVoiceFileRandom)));

		functionList_.Add(func.bind("politic_waitEdictEnterMenu",						new Script.Functions.Proxy14<IEnumerator, string, string, string, string>.Function(waitEdictEnterMenu)));
		functionList_.Add(func.bind("politic_waitResourceEdictEnterMenu",				new Script.Functions.Proxy11<IEnumerator, string>.Function(waitResourceEdictEnterMenu)));
		functionList_.Add(func.bind("politic_checkObstructPoliticPoint",				new Script.Functions.Proxy10<IEnumerator>.Function(checkObstructPoliticPoint)));

		functionList_.Add(func.bind("politic_setMessageName",							new Script.Functions.Proxy01<string>.Function(setMessageName)));
		functionList_.Add(func.bind("politic_setVisibleMessageName",					new Script.Functions.Proxy01<bool>.Function(setVisibleMessageName)));

		functionList_.Add(func.bind("politic_createLoginBounusMenu",					new Script.Functions.Proxy10<bool>.Function(createLoginBounusMenu)));
		functionList_.Add(func.bind("politic_stampLoginBounusMenu",						new Script.Functions.Proxy10<IEnumerator>.Function(stampLoginBounusMenu)));
		functionList_.Add(func.bind("politic_stampLoginNoticeMenu",						new Script.Functions.Proxy10<IEnumerator>.Function(stampLoginNoticeMenu)));
		functionList_.Add(func.bind("politic_deleteLoginBounusMenu",					new Script.Functions.Proxy10<bool>.Function(deleteLoginBounusMenu)));

		functionList_.Add(func.bind("politic_drawLeveupMessage",						new Script.Functions.Proxy10<IEnumerator>.Function(drawLevelupMessage)));

		functionList_.Add(func.bind("politic_playShake",								new Script.Functions.Proxy03<int, int, float>.Function(playShake)));

		// ゲームスクリプトコマンド登録
		gameScriptCommand_	= new GameScriptCommand(env);
	}

	/// <summary>
	/// バインド解除
	/// </summary>
	public void clear()
	{
		// Unbinding runs only once per binding: env_ and functionList_ are cleared afterwards, so
		// a second call only resets the skip flag.
		if(env_ != null)
		{
			Script.Functions func = env_.Funcstion;
			foreach(string name in functionList_)
			{
				func.unbind(name);
			}
			env_ = null;
			functionList_.Clear();

			gameScriptCommand_.clear();
		}

		// 援軍スキップを解除
		IsErrantrySkip = false;
	}

	/// <summary>
	/// イベントワークの初期化
	/// </summary>
	public void initWork()
	{
		// The three menu quit flags are static, so this resets them for every instance and not
		// just this one; the level-up flag is the only one per instance.
		isQuitEdictEnterMenu_ = isQuitRewardMenu_ = isQuitEnterMenu_ = isQuitLevelup_ = false;
	}

	/// <summary>
	/// エンターメニュー表示
	/// </summary>
	public IEnumerator waitEnterMenu(string msg0, string msg1, string msg2, string msg3)
	{
		// msg0 is the title and msg1 to msg3 fill the three plates handed to the menu's setup.
		string[]	messages = new string[]{ msg1, msg2, msg3 };
		isQuitEnterMenu_ = false;

		// ユーザーメッセージ停止
		if(player_.Layouter != null)
		{
			// Hiding the name also stores its current visibility in lastDispName_, which the
			// restore step below uses.
			player_.Layouter.setVisibleMessage(false);
			setVisibleMessageName(false);
		}

		loadDrawEnterMenu(msg0, messages);

		// Polls once a frame for the menu component's own static quit flag; this coroutine does
		// not set or reset that flag.
		while(!PoliticMissionEnterMenu.isQuit_)
		{
			yield return 0;
		}

		// ユーザーメッセージ再生
		if(player_.Layouter != null)
		{
			player_.Layouter.setVisibleMessage(true);
			// lastDispName_ holds the visibility from before the hide call. For example, if the
			// name was shown, hiding stores true, and this call shows it again.
			setVisibleMessageName(lastDispName_);
		}

		// 本リソースを削除
		destroyMenu();

		// Set after destroyMenu, because destroyMenu resets all three menu quit flags to false;
		// reversing the two steps would leave the script waiting on false.
		isQuitEnterMenu_ = true;
		yield break;
	}

	/// <summary>
	/// エンターメニュー終了判定
	/// </summary>
	public bool isQuitEnterMenu()
	{
		return isQuitEnterMenu_;
	}

	/// <summary>
	/// Static access to the same shared flag the bound isQuitEnterMenu returns, for code outside
	/// the script.
	/// </summary>
	public static bool IsQuitEnterMenu
	{
		get { return isQuitEnterMenu_; }
		set { isQuitEnterMenu_ = value; }
	}

	/// <summary>
	/// リザルトメニュー表示
	/// </summary>
	public IEnumerator waitRewardMenu(string msg0)
	{
		// Unlike the entry menu, this one is created by RewardMenu.create4Mission and kept in
		// rewardMenu_, so it is destroyed directly and not through destroyMenu.
		isQuitRewardMenu_ = false;

		// ユーザーメッセージ停止
		if(player_.Layouter != null)
		{
			player_.Layouter.setVisibleMessage(false);
			setVisibleMessageName(false);
		}

		// Also calls startReward on the current mission status before building the menu.
		rewardMenu_ = loadDrawRewardMenu(msg0);

		// Waits on RewardMenu's static quit flag, the same flag that the friend-map and
		// reinforcement reward coroutines poll.
		while(!RewardMenu.isQuit_)
		{
			yield return 0;
		}

		// ユーザーメッセージ再生
		if(player_.Layouter != null)
		{
			player_.Layouter.setVisibleMessage(true);
			setVisibleMessageName(lastDispName_);
		}

		// 本リソースを削除
		UnityEngine.Object.Destroy(rewardMenu_);

		// Set directly, since nothing between here and the destroy resets the shared flags.
		isQuitRewardMenu_ = true;
		yield break;
	}

	/// <summary>
	/// リザルトメニュー終了判定
	/// </summary>
	public bool isQuitRewardMenu()
	{
		return isQuitRewardMenu_;
	}

	public static bool IsQuitRewardMenu
	{
		get { return isQuitRewardMenu_; }
		set { isQuitRewardMenu_ = value; }
	}

	/// <summary>
	/// エンターメニュー表示
	/// </summary>
	public IEnumerator waitEdictEnterMenu(string msg0, string msg1, string msg2, string msg3)
	{
		// ersatzとコードが被らなければ使える
		string		missionCode = manager_.CurrentStatus.MissionCode;
		// The edict variant ignores msg1 to msg3 and builds the plate texts from the mission's
		// cost table; when the mission code has no edict row, it logs and ends before hiding
		// anything.
		EdictMissionTableOne	mData = Singleton<EdictMissionTableAccessor>.Instance.getParam(missionCode);
		if(mData == null)
		{
			Debug.LogError("EdictMissionCode Error!");
			yield break;
		}
		
		string		baseMess = messTable_.getMessage("POLITIC_MSG_EDICT_MENU_RESOURCE_BASE");
		string		message1 = string.Empty;
		string		message2 = string.Empty;
		string		message3 = string.Empty;
		// The array holds copies of the empty strings, so slots past the cost count stay empty.
		// With only three slots, the loop below relies on a mission having at most three cost
		// types.
		string[]	messages = { message1, message2, message3 };

		System.Collections.ArrayList		typeList = mData.CostTypes;
		System.Collections.ArrayList		amountList = mData.CostAmounts;
		ItemsTableAccessor		itemTable = Singleton<ItemsTableAccessor>.Instance;
		// CostTypes and CostAmounts are parallel lists: entry i of each describes one cost.
		for(int i = 0; i < typeList.Count; ++i)
		{
			string itemName = itemTable.getName((string)typeList[i]);
			// Amounts come boxed as double and are truncated to int before formatting, so 2.0
			// prints as "2"; {0} in the base message receives the item name and {1} the amount.
			messages[i] = string.Format(baseMess, itemName, ((int)((double)amountList[i])).ToString());
		}
		
		// Cleared only after the cost texts are built, so an early exit on a missing mission
		// leaves the flag as it was.
		isQuitEdictEnterMenu_ = false;

		// ユーザーメッセージ停止
		if(player_.Layouter != null)
		{
			player_.Layouter.setVisibleMessage(false);
			setVisibleMessageName(false);
		}
		
		loadDrawEdictEnterMenu(msg0, messages);

		while(!PoliticEdictEnterMenu.isQuit_)
		{
			yield return 0;
		}

		// ユーザーメッセージ再生
		if(player_.Layouter != null)
		{
			player_.Layouter.setVisibleMessage(true);
			setVisibleMessageName(lastDispName_);
		}

		// 本リソースを削除
		destroyMenu();

		isQuitEdictEnterMenu_ = true;
		yield break;
	}

	/// <summary>
	/// エンターメニュー表示
	/// </summary>
	public IEnumerator waitResourceEdictEnterMenu(string msg0)
	{
		string		missionCode = manager_.CurrentStatus.MissionCode;
		// Same steps as waitEdictEnterMenu with the title alone as input; the plate texts again
		// come from the edict cost table.
		EdictMissionTableOne	mData = Singleton<EdictMissionTableAccessor>.Instance.getParam(missionCode);
		if(mData == null)
		{
			Debug.LogError("EdictMissionCode Error!");
			yield break;
		}

		string		baseMess = messTable_.getMessage("POLITIC_MSG_EDICT_MENU_RESOURCE_BASE");
		string		message1 = string.Empty;
		string		message2 = string.Empty;
		string		message3 = string.Empty;
		string[]	messages = { message1, message2, message3 };
		
		System.Collections.ArrayList		typeList = mData.CostTypes;
		System.Collections.ArrayList		amountList = mData.CostAmounts;
		ItemsTableAccessor		itemTable = Singleton<ItemsTableAccessor>.Instance;
		for(int i = 0; i < typeList.Count; ++i)
		{
			string itemName = itemTable.getName((string)typeList[i]);
			messages[i] = string.Format(baseMess, itemName, ((int)((double)amountList[i])).ToString());
		}
		
		isQuitEdictEnterMenu_ = false;
		
		// ユーザーメッセージ停止
		if(player_.Layouter != null)
		{
			player_.Layouter.setVisibleMessage(false);
			setVisibleMessageName(false);
		}
		
		loadDrawEdictEnterMenu(msg0, messages);
		
		while(!PoliticEdictEnterMenu.isQuit_)
		{
			yield return 0;
		}
		
		// ユーザーメッセージ再生
		if(player_.Layouter != null)
		{
			player_.Layouter.setVisibleMessage(true);
			setVisibleMessageName(lastDispName_);
		}
		
		// 本リソースを削除
		destroyMenu();
		
		isQuitEdictEnterMenu_ = true;
		yield break;
	}

	/// <summary>
	/// EDICTエンターメニュー終了判定
	/// </summary>
	public bool isQuitEdictEnterMenu()
	{
		return isQuitEdictEnterMenu_;
	}

	/// <summary>
	/// Static access to the shared edict flag, matching IsQuitEnterMenu and IsQuitRewardMenu.
	/// </summary>
	public static bool IsQuitEdictEnterMenu
	{
		get { return isQuitEdictEnterMenu_; }
		set { isQuitEdictEnterMenu_ = value; }
	}

	/// <summary>
	/// 魔獣襲撃報酬メニュー
	/// </summary>
	public IEnumerator waitFriendMapReward(string msg0)
	{
		// Each exit path, early or normal, calls finish(), so the menu's static state is closed
		// out even when nothing is shown.
		if(PoliticFriendMapRewardMenu.response_ == null)
		{
			PoliticFriendMapRewardMenu.finish();
			yield break;
		}

		PoliticFriendMapRewardMenu	menu = new PoliticFriendMapRewardMenu();
		if(menu == null)
		{
			PoliticFriendMapRewardMenu.finish();
			yield break;
		}
		// When calcReward returns false, the menu is not shown and the coroutine ends without
		// hiding the message window.
		bool isFirst = menu.calcReward();
		if(!isFirst)
		{
			PoliticFriendMapRewardMenu.finish();
			yield break;
		}

		// ユーザーメッセージ停止
		if(player_ != null && player_.Layouter != null)
		{
			player_.Layouter.setVisibleMessage(false);
			setVisibleMessageName(false);
		}

		// Unlike the guarded hide above, parenting reads player_.Layouter without a null check, so
		// this step needs a layouter.
		GameObject rewardMenu = menu.createRewardMenu(msg0);
		rewardMenu.transform.parent = player_.Layouter.LayoutTree.transform;
		rewardMenu.transform.localPosition = menuPanelPos_s;

		while(!RewardMenu.isQuit_)
		{
			yield return 0;
		}

		// 本リソースを削除
		UnityEngine.Object.Destroy(rewardMenu);

		// ユーザーメッセージ再生
		if(player_ != null && player_.Layouter != null)
		{
			player_.Layouter.setVisibleMessage(true);
			setVisibleMessageName(lastDispName_);
		}

		// Called after the window and name are restored, as the last step of the normal path.
		PoliticFriendMapRewardMenu.finish();

		yield break;
	}

	/// <summary>
	/// 援軍リザルトメニュー
	/// </summary>
	public IEnumerator waitErrantryReward(string msg0)
	{
		// Same shape as waitFriendMapReward, except that calcReward's result is not checked, so
		// the menu is shown whenever a response exists.
		if(PoliticErrantryRewardMenu.response_ == null)
		{
			PoliticErrantryRewardMenu.finish();
			yield break;
		}

		PoliticErrantryRewardMenu	menu = new PoliticErrantryRewardMenu();
		if(menu == null)
		{
			PoliticErrantryRewardMenu.finish();
			yield break;
		}
		// The reward must be calculated before createRewardMenu builds the panel from it.
		menu.calcReward();

		// ユーザーメッセージ停止
		if(player_ != null && player_.Layouter != null)
		{
			player_.Layouter.setVisibleMessage(false);
			setVisibleMessageName(false);
		}

		GameObject rewardMenu = menu.createRewardMenu(msg0);
		rewardMenu.transform.parent = player_.Layouter.LayoutTree.transform;
		rewardMenu.transform.localPosition = menuPanelPos_s;

		while(!RewardMenu.isQuit_)
		{
			yield return 0;
		}

		// 本リソースを削除
		UnityEngine.Object.Destroy(rewardMenu);

		// ユーザーメッセージ再生
		if(player_ != null && player_.Layouter != null)
		{
			player_.Layouter.setVisibleMessage(true);
			setVisibleMessageName(lastDispName_);
		}

		PoliticErrantryRewardMenu.finish();

		yield break;
	}

	/// <summary>
	/// レベルアップ開始
	/// </summary>
	public IEnumerator startLevelup()
	{
		// Resets the four per-instance level-up fields, so a new level-up does not see the last
		// one's completion.
		waitTimer_		= 0.0f;
		isWait_			= false;
		isWaitEnd_		= false;
		isQuitLevelup_	= false;

		GloabalObjectRead	global = ServiceLocator<GloabalObjectRead>.Instance;
		GameObject globalCamera = global.StatusObject.gameObject;
		StatusView	view = globalCamera.GetComponent<StatusView>();
		// The first callback is polled by the status view: it adds each frame's delta time, marks
		// isWait_ once the total reaches one second, and returns whether endLevelup has asked the
		// view to finish. The second callback marks the whole sequence as done.
		view.startLevelup(
			() =>	// wait
			{
				waitTimer_ += Time.deltaTime;
				if(waitTimer_ >= 1.0f)
				{
					isWait_ = true;
				}
				return isWaitEnd_;
			},
			() =>	//終了
			{
				isQuitLevelup_ = true;
				return;
			}
		);

		// 終了モーション待ち
		while(!isWait_)
		{
			// Returns to the script after about one second of polls, while the view keeps running
			// until endLevelup sets isWaitEnd_.
			yield return 0;
		}

		yield break;
	}

	/// <summary>
	/// レベルアップ終了
	/// </summary>
	public IEnumerator endLevelup()
	{
		// Must follow startLevelup; without it the first callback keeps returning false, and
		// isQuitLevelup_ never becomes true.
		isWaitEnd_ = true;

		// 終了モーション待ち
		while(!isQuitLevelup_)
		{
			yield return 0;
		}

		yield break;
	}

	/// <summary>
	/// レベルアップ終了チェック
	/// </summary>
	public bool isQuitLevelup()
	{
		return isQuitLevelup_;
	}

	/// <summary>
	/// Read-only and per instance, unlike the static menu quit properties.
	/// </summary>
	public bool IsQuitLevelup
	{
		get { return isQuitLevelup_; }
	}

	/// <summary>
	/// 自分で設定している性別取得
	/// </summary>
	private string getMyNavigatorSex()
	{
		UserStatus	status = Singleton<UserStatus>.Instance;
		if(status == null)
		{
			return null;
		}

		// The sex type comes from the navigator table row for the user's active navigator.
		string navigator = status.Navi.activeNavigator_;
		return Singleton<NavigatorTableAccessor>.Instance.getSexType(navigator);
	}

	/// <summary>
	/// おまかせメッセージ取得
	/// </summary>
	private string getNavigatorMessage(string messageCode)
	{
		// A null code is treated as "no message" instead of being passed to the table.
		if(poMessTable_ == null)
		{
			Debug.Log("PoliticMissionMessageTable NOT EXIST!");
			return null;
		}

		if(messageCode == null)
		{
			return null;
		}

		return poMessTable_.getNavigatorMessgae(messageCode);
	}

	/// <summary>
	/// 汎用メッセージ取得
	/// </summary>
	private string getGlobalMessage(string messageCode)
	{
		if(messTable_ == null)
		{
			Debug.Log("MessageTable NOT EXIST!");
			return null;
		}

		if(messageCode == null)
		{
			return null;
		}

		return messTable_.getMessage(messageCode);
	}

	/// <summary>
	/// ナビゲーターメッセージ描画
	/// </summary>
	private IEnumerator drawNavigatorMessage(string messageCode)
	{
		// Both failures are logged and end the coroutine without drawing anything.
		string message = getNavigatorMessage(messageCode);
		if(message == null)
		{
			Debug.LogError("NOT EXIST MESSAGE CODE" + messageCode);
			yield break;
		}

		if(player_.Layouter == null)
		{
			Debug.LogError("NOT EXIST SCRIPT_PLAYER");
			yield break;
		}

		// The layouter's render enumerator is advanced by hand, one step per frame, so the script
		// waits until the full message has been drawn.
		IEnumerator e = player_.Layouter.renderMessage(message);
		while(e.MoveNext())
		{
			yield return null;
		}
	}

	/// <summary>
	/// ログインでのお任せメッセージ取得
	/// </summary>
	private string getLoginNavigatorMessage(int hour, int messageId, int random_max)
	{
		// Builds a key from an hour-band prefix, a two-digit message id and a two-digit variant
		// number, and looks it up in the navigator table.
		if(poMessTable_ == null)
		{
			Debug.Log("PoliticMissionMessageTable NOT EXIST!");
			return null;
		}

		if(0 > messageId)
		{
			return null;
		}

		// A negative hour means "use the clock's current hour".
		int	curHour = (hour < 0 ? ServiceLocator<ClockTimer>.Instance.Hour : hour);

		int		randomIndex = 1;
		// A positive random_max draws a new variant and stores it. Zero or a negative value reuses
		// the last drawn variant, so a later call can fetch the matching line of the same set; if
		// nothing was drawn yet, variant 1 is used.
		if(random_max >= 1)
		{
			// The int overload of Random.Range excludes its upper bound, so random_max 4 yields 1,
			// 2 or 3, and random_max 1 always yields 1.
			randomIndex = UnityEngine.Random.Range(1, random_max);
			lastLoginRandomIndex_ = randomIndex;
		}
		else
		{
			// random_maxが負の値の場合は前回と同じ番号を取得しに来ていると判断する
			randomIndex = lastLoginRandomIndex_;
			if(randomIndex < 1)
			{
				// ここに来ることはないはず
				randomIndex = 1;
			}
		}

		string	messageHeadCode = null;
		// The table's last row starts at hour 0, so any hour of zero or above finds a prefix.
		for(int i = 0 ; i < loginCodeTable_.Length ; i++)
		{
			if(loginCodeTable_[i].minHour_ <= curHour)
			{
				// Example: hour 15, messageId 3, variant 2 first matches the row starting at 14
				// and gives "LOGIN_000005_03_02".
				messageHeadCode = loginCodeTable_[i].code_ + messageId.ToString("D2") + "_" + randomIndex.ToString("D2");
				break;
			}
		}

		string loginMessage = poMessTable_.getNavigatorMessgae(messageHeadCode);

		return loginMessage;
	}

	/// <summary>
	/// ログインでのナビゲーターメッセージ描画
	/// </summary>
	private IEnumerator drawLoginNavigatorMessage(int hour, int messageId, int randomMax)
	{
		// A null message ends the coroutine silently, without the error log used by
		// drawNavigatorMessage.
		string message = getLoginNavigatorMessage(hour, messageId, randomMax);
		if(message == null)
		{
			yield break;
		}

		IEnumerator e = player_.Layouter.renderMessage(message);
		while(e.MoveNext())
		{
			yield return null;
		}
	}

	/// <summary>
	/// レベルアップメッセージ描画
	/// </summary>
	private IEnumerator drawLevelupMessage()
	{
		// Reads the navigator messages registered for the level before the current one, i.e. the
		// level just left.
		int oldlevel = Singleton<UserStatus>.Instance.Exp.level_ - 1;
		System.Collections.ArrayList messageList = Singleton<PlayerLevelTableAccessor>.Instance.getNaviMessage(oldlevel);

		// Codes with no message are skipped, and each found message is fully drawn before the next
		// begins.
		for(int i=0; i<messageList.Count; i++)
		{
			string messageId = (string)messageList[i];

			string message = getNavigatorMessage(messageId);
			if(message == null)
			{
				continue;
			}

			IEnumerator e = player_.Layouter.renderMessage(message);
			while(e.MoveNext())
			{
				yield return null;
			}
		}

		yield break;
	}

	/// <summary>
	/// ログインスタンプでのナビゲーターメッセージ描画
	/// </summary>
	private IEnumerator drawLoginStampNavigatorMessage(string messageId)
	{
		// Without a bonus menu the item reads as an empty name with count 0.
		string itemName = string.Empty;
		int itemCount = 0;
		if(null != bounusMenu_) {
			itemName = bounusMenu_.TodayItemName;
			itemCount = bounusMenu_.TodayItemCount;
		}

		string baseMessage = poMessTable_.getNavigatorMessgae(messageId);
		// The navigator line's {0} receives the item text, e.g. "Potion x 3 " with the trailing
		// space included.
		string message = string.Format(baseMessage, itemName + " x " + itemCount.ToString() + " ");

		if(message == null)
		{
			yield break;
		}
		
		IEnumerator e = player_.Layouter.renderMessage(message);
		while(e.MoveNext())
		{
			yield return null;
		}
	}

	/// <summary>
	/// リソース読み込み
	/// </summary>
	private void loadFile(FileParam[] paramList)
	{
		// Each entry is stored as a small table holding its type and the loaded asset under
		// "texture" or "prefab", keyed by resource name; createMenu reads it back the same way.
		for(int i = 0; i < paramList.Length; ++i)
		{
			FileParam paramOne = paramList[i];
			System.Collections.Hashtable one = new System.Collections.Hashtable();
			// まだ存在していない場合のみ読む
			if(fileList_.ContainsKey(paramOne.resourceName_))
			{
				// A name already cached is not reloaded, so loading the same list twice leaves one
				// entry.
				continue;
			}

			switch(paramOne.objType_)
			{
			case FileParam.ObjectType.none:
				break;
			case FileParam.ObjectType.texture:
				one["type"] = paramOne.objType_;
				one["texture"] = SceneResources.load<Texture2D>(paramOne.resourceName_);
				fileList_[paramOne.resourceName_] = one;
				break;
			case FileParam.ObjectType.prefab:
				one["type"] = paramOne.objType_;
				one["prefab"] = SceneResources.load<GameObject>(paramOne.resourceName_);
				fileList_[paramOne.resourceName_] = one;
				break;
			default:
				break;
			}
		}
	}

	/// <summary>
	/// リソースを削除
	/// </summary>
	private void removeFile(FileParam[] paramList)
	{
		// Removes only the named entries; names not in the cache are ignored.
		for(int i = 0; i < paramList.Length; ++i)
		{
			FileParam paramOne = paramList[i];
			if(fileList_.ContainsKey(paramOne.resourceName_))
			{
				fileList_.Remove(paramOne.resourceName_);
			}
		}
	}

	// 削除
	private void removeFileAll()
	{
		// Empties the whole cache, so the next loadFile call loads every entry again.
		fileList_.Clear();
	}

	private void removeFileAll(FileParam[] paramList)
	{
		for(int i = 0; i < paramList.Length; ++i)
		{
			FileParam paramOne = paramList[i];
			if(fileList_.ContainsKey(paramOne.resourceName_))
			{
				fileList_.Remove(paramOne.resourceName_);
			}
		}
	}

	/// <summary>
	/// ゲームオブジェクトを作成
	/// </summary>
	private void createMenu(CreateMenuParam[] paramList)
	{
		// Names missing from the cache are logged and skipped, so createMenu must follow loadFile
		// for the same names.
		foreach(CreateMenuParam paramOne in paramList)
		{
			if(!fileList_.ContainsKey(paramOne.resourceName_))
			{
				Debug.LogWarning("file not found :  " + paramOne.resourceName_);
				continue;
			}

			Hashtable resource = (Hashtable)fileList_[paramOne.resourceName_];
			switch((FileParam.ObjectType)resource["type"])
			{
			case FileParam.ObjectType.texture:
				break;
			case FileParam.ObjectType.prefab:
				// Each clone is added to objectList_, which destroyMenu walks to destroy every
				// spawned menu.
				Vector3 spawnPos = missionOffset_ + paramOne.pos_;
				GameObject go = (GameObject)GameObject.Instantiate((GameObject)resource["prefab"], spawnPos, Quaternion.identity);
				objectList_.Add(go);
				break;
			default:
				break;
			}
		}
	}

	/// <summary>
	/// メニューオブジェクトを削除
	/// </summary>
	public void destroyMenu()
	{
		// Destroys every object spawned through createMenu, then drops the cached prefabs.
		foreach(GameObject go in objectList_)
		{
			UnityEngine.Object.Destroy(go);
		}		
		removeFileAll();

		// Resets all three shared menu quit flags, which is why callers set their own flag only
		// after this call.
		isQuitEdictEnterMenu_ = isQuitRewardMenu_ = isQuitEnterMenu_ = false;
	}

	/// <summary>
	/// 魔獣襲撃メニュー表示
	/// </summary>
	public void loadDrawEnterMenu(string titleMessage, string[] plateMessage)
	{
		// 生成しているので後で削除する
		// リソースロード
		loadFile(loadEnterMenuList_);

		// ゲームオブジェクト作成
		createMenu(createEnterMenuList_);

		// Unity names an instantiated object after its prefab with "(Clone)" added, which is how
		// the freshly spawned menu is found here.
		PoliticMissionEnterMenu menu = GameObject.Find("MissionEnterMenu(Clone)").GetComponent<PoliticMissionEnterMenu>();
		if(null == menu)
		{
			return;
		}
		
		// Reparenting into the layout tree and setting the local position moves the menu from its
		// spawn point to menuPanelPos_s inside the message layout.
		menu.transform.parent = player_.Layouter.LayoutTree.transform;
		menu.transform.localPosition = menuPanelPos_s;

		menu.setup(manager_.CurrentStatus.MissionCode, titleMessage, plateMessage);
	}
	
	/// <summary>
	/// EDICT魔獣襲撃メニュー表示
	/// </summary>
	public void loadDrawEdictEnterMenu(string titleMessage, string[] plateMessage)
	{
		// 生成しているので後で削除する
		// リソースロード
		loadFile(loadEdictEnterMenuList_);
		
		// ゲームオブジェクト作成
		createMenu(createEdictEnterMenuList_);
		// The edict prefab is found by its clone name, the same way as in loadDrawEnterMenu.
		PoliticEdictEnterMenu menu = GameObject.Find("EdictEnterMenu(Clone)").GetComponent<PoliticEdictEnterMenu>();
		if(null == menu)
		{
			return;
		}
		
		menu.transform.parent = player_.Layouter.LayoutTree.transform;
		menu.transform.localPosition = menuPanelPos_s;
		
		menu.setup(manager_.CurrentStatus.MissionCode, titleMessage, plateMessage);
	}

	/// <summary>
	/// リザルトメニュー表示
	/// </summary>
	private GameObject loadDrawRewardMenu(string titleMessage)
	{
		// startReward runs before create4Mission, and the menu is built for the current mission
		// code.
		manager_.CurrentStatus.startReward();
		GameObject rewardMenu;
		// The completion callback is empty; waitRewardMenu instead polls RewardMenu.isQuit_ to
		// learn when the menu is done.
		rewardMenu = RewardMenu.create4Mission(titleMessage, manager_.CurrentStatus.MissionCode, () => {});
		rewardMenu.transform.parent = player_.Layouter.LayoutTree.transform;
		rewardMenu.transform.localPosition = menuPanelPos_s;
		return rewardMenu;
	}

	/// <summary>
	/// 勢力タグ
	/// </summary>
	private string getMyTeam()
	{
		// With no cached turf-war data the team defaults to "east".
		TurfWarBriefCache	cache = Singleton<TurfWarBriefCache>.Instance;
		if(cache != null) {
			return cache.Team;
		}
		else {
			return "east";
		}
	}

	/// <summary>
	/// Maps the team to an index for the script: "west" gives 1, and "east" or any other value
	/// gives 0.
	/// </summary>
	private int getMyTeamIndex()
	{
		string team = "east";
		TurfWarBriefCache	cache = Singleton<TurfWarBriefCache>.Instance;
		if(cache != null) {
			team = cache.Team;
		}

		if("west" == team) {
			return 1;
		}
		else {
			return 0;
		}
	}

	// ナビゲーターボイス
	public static bool playNavigatorVoice(NavigatorVoiceTableAccessor.VoiceScene voiceSceneId)
	{
		// Returns false without loading when voices are off, when no map, user info or navigator
		// is present, or when a table is missing.
		Configs	config = ServiceLocator<Configs>.Instance;
		if(config.VoiceSetting == Configs.SwitchType.Off)
		{
			return false;
		}

		// マップの設定を取得
		PoliticMap map = PoliticMap.Instance;
		if(null == map)
		{
			return false;
		}
		PoliticUserInfo info = map.UserInfo;
		if(info == null || info.Navi == null)
		{
			return false;
		}

		NavigatorTableAccessor table = Singleton<NavigatorTableAccessor>.Instance;
		if(table == null)
		{
			return false;
		}

		NavigatorVoiceTableAccessor voiceTable = Singleton<NavigatorVoiceTableAccessor>.Instance;
		if(voiceTable == null)
		{
			return false;
		}

		// ナビの台詞識別コードを取得
		string naviVoiceCode = table.getVoiceId(info.Navi.activeNavigator_);
		// ナビの台詞識別コード＋場面識別コードから汎用のナビ台詞ファイル名の配列を取得
		string	file = null;
		// The file is picked from the navigator's voice code and the scene before the busy checks
		// below, so a rejected call still makes that pick.
		file = voiceTable.getVoiceFileNamesRandam(naviVoiceCode, voiceSceneId);

		// すでに再生中の物がないか確認
		if(audioSource_ && audioSource_.isPlaying)
		{
			// Only one navigator voice plays at a time: a clip still playing on the last returned
			// source blocks a new one.
			return false;
		}

		// 既に処理中でないか確認
		if(requestVoice_)
		{
			return false;
		}
		// 処理中フラグを立てる
		requestVoice_ = true;
		// requestVoice_ stays set until the load callback runs, so calls that arrive during the
		// load are refused. The true return means the load was requested, not that the clip has
		// played.
		ServiceLocator<AsyncAssetLoader>.Instance.load(
			AssetPathConverter.convertUnity3dUrl(naviVoiceCode),
			file,
			"navigatorVoice",
			(AudioClip result) => {
				audioSource_ = ServiceLocator<SoundPlayer>.Instance.voicePlay( result, 1.0f );
				requestVoice_ = false;
				return ;
			});

		return true;
	}
	// ナビ台詞取得コード文字列版
	public static bool playNavigatorVoice(string sceneCode)
	{
		// Scene names missing from naviVoice return false without any other check.
		if(!naviVoice.ContainsKey(sceneCode))
		{
			return false;
		}
		NavigatorVoiceTableAccessor.VoiceScene	voiceSceneId = naviVoice[sceneCode];
		return playNavigatorVoice(voiceSceneId);
	}

	/// <summary>
	/// マップ上に表示するナビゲーターの物を取得
	/// </summary> 
	private string getCurrentMapNavigator()
	{
		// Reads the map's user info directly, without the null checks used by playNavigatorVoice,
		// so this needs a loaded map.
		NavigatorTableAccessor table = Singleton<NavigatorTableAccessor>.Instance;
		UserStatus.Navigators navi = PoliticMap.Instance.UserInfo.Navi;

		string NaviActive = navi.activeNavigator_;
		string ColorActive = navi.activeColorId_;

		return table.getImage(NaviActive, ColorActive);
	}

	/// <summary>
	/// 建造物解体メニュー表示待ち受け
	/// 右上被って困るエラーなので簡易版で対応
	/// </summary>
	private IEnumerator waitResolveBuildingMenu()
	{
		// Shows a warning dialog and waits for it; on OK it then opens the cost-empty window for
		// the "pp" source.
		bool isResult = false;
		WindowController.WindowResult windowResult = default(WindowController.WindowResult);

		Hashtable messageHash = new Hashtable();
		messageHash["DialogCode"] = "POLITIC_PUTIN_MSG_WARING_COMPLETE";
		// The dialog is created before the sound effect plays; its callback stores the result and
		// ends the wait.
		ServiceLocator<WindowController>.Instance.createMessageWindow(
			MessageWindow.MessageWindowSize.s,
			MessageWindow.MessageWindowType.a,
			messageHash, false, false, false,
			delegate(WindowController.WindowResult result){
				windowResult = result;
				isResult = true;
			});
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		while(!isResult)
		{
			yield return 0;
		}

		// ここで操作
		if(windowResult.id == WindowController.WindowResultId.ok)
		{
			Debug.Log("ok");
		}
		else
		{
			Debug.Log("cancel");
			yield break;
		}

		// The cost-empty window is opened, and the coroutine yields at most one frame before it
		// ends, without waiting for that window to close.
		isResult = false;
		string errorSource		= "pp";// モード文字列要素
		PoliticCostEmptyMsg.ErrorType	errorType	= PoliticCostEmptyMsg.ErrorType.Building;// エラーの具象要素

		PoliticCostEmptyMsg.costEmptyWindowFromResourceName(
			errorSource,
			errorType,
			delegate(WindowController.WindowResult result){
							isResult = true;
				});
		if(!isResult)
		{
			yield return 0;
		}
		isResult = false;

		yield break;
	}

	/// <summary>
	/// 指定番号のキャラの情報を返す
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	private int checkExistDeckCharacter(int index)
	{
		// Returns 1 or 0 so the script can branch; the slot is checked in the deck for mapId_.
		if(deckTable_ == null)
		{
			return 0;
		}
		return deckTable_.isEnable(mapId_, index.ToString()) ? 1 : 0;
	}
	/// <summary>
	/// An empty string, not null, is returned for a missing table or an unused slot, so the script
	/// always receives text.
	/// </summary>
	private string getDeckCharacter(int index)
	{
		if(deckTable_ == null)
		{
			return string.Empty;
		}
		if(!deckTable_.isEnable(mapId_, index.ToString()))
		{
			return string.Empty;
		}
		return deckTable_.getImageName(mapId_, index.ToString());
	}
	// 指定番号の援軍結果
	private string getResultDeckCharacter(int index)
	{
		// Expects resultHash_["results"] to map the slot index, as a string, to a table holding
		// "resultId".
		if(deckTable_ == null || messTable_ == null || resultHash_ == null)
		{
			return string.Empty;
		}
		// With the table present, a missing index key gives a null result table, so only slots
		// that appear in the results can be asked for.
		Hashtable		results = (Hashtable)resultHash_["results"];
		Hashtable		result = (Hashtable)results[index.ToString()];
		string			resultId = (string)result["resultId"];
		string			messageId = null;

		if(resultHash_.ContainsKey("errantryId"))
		{
			// 援軍
			string errantryId = (string)resultHash_["errantryId"];
			// Reinforcement results use one result table for the whole run, while water-trade
			// results fetch a table per slot index.
			ErrantryResultTableAccessor resultTable = Singleton<ErrantryTableAccessor>.Instance.getResult(errantryId);
			messageId = resultTable.getMessageId(resultId);
		}
		else if(resultHash_.ContainsKey("tradeId"))
		{
			// 水中用
			string tradeId = (string)resultHash_["tradeId"];
			// A missing water-trade table is logged and yields an empty string.
			WaterBorneTradeResultTableAccessor	resultTable = Singleton<WaterBorneTradeTableAccessor>.Instance.getResult(tradeId, index);
			if(resultTable == null)
			{
				Debug.LogError("WaterBorneTradeResultTableAccessor init error!! " + tradeId);
				return string.Empty;
			}
			messageId = resultTable.getMessageId(resultId);
		}

		string name = deckTable_.getName(mapId_, index.ToString());
		// The text is the deck character's name followed by the message; with neither id key
		// present, messageId stays null when passed to getMessage.
		return name + messTable_.getMessage(messageId);
	}

	// 指定番号の援軍結果ボイスファイル名
	private string getResultDeckCharacterVoice(int index)
	{
		// Picks the result the same way as getResultDeckCharacter, then chooses a random voice for
		// the character's voice id.
		if(deckTable_ == null || messTable_ == null || resultHash_ == null)
		{
			return null;
		}
		Hashtable		results = (Hashtable)resultHash_["results"];
		Hashtable		result = (Hashtable)results[index.ToString()];
		string			resultId = (string)result["resultId"];
		bool			isSuccess = false;
		
		// 援軍の場合
		if(resultHash_.ContainsKey("errantryId"))
		{
			string errantryId = (string)resultHash_["errantryId"];
			ErrantryResultTableAccessor resultTable = Singleton<ErrantryTableAccessor>.Instance.getResult(errantryId);
			isSuccess = resultTable.isSucess(resultId);
		}
		else if(resultHash_.ContainsKey("tradeId"))
		{
			string tradeId = (string)resultHash_["tradeId"];
			WaterBorneTradeResultTableAccessor	resultTable = Singleton<WaterBorneTradeTableAccessor>.Instance.getResult(tradeId, index);
			isSuccess = resultTable.isSucess(resultId);
		}
		string		voiceId = deckTable_.getVoiceId(mapId_, index.ToString());
		VoiceTableAccessor				voiceTable = Singleton<VoiceTableAccessor>.Instance;
		// Failure is the default scene; a successful result switches to Delight.
		VoiceTableAccessor.VoiceScene	scene = VoiceTableAccessor.VoiceScene.ErrantryFailed;
		if(isSuccess)
		{
			scene = VoiceTableAccessor.VoiceScene.Delight;
		}
		return voiceTable.getVoiceFileNamesRandam(voiceId, scene);
	}

	/// <summary>
	/// 指定番号の援軍結果ボイス再生
	/// </summary>
	private void playResultDeckCharacterVoice(int index)
	{
		// Does nothing when voices are off or when no voice file name is found.
		Configs	config = ServiceLocator<Configs>.Instance;
		if(config.VoiceSetting == Configs.SwitchType.Off)
		{
			return;
		}

		// まずはボイスを取得して流しておく
		string voiceFileName = getResultDeckCharacterVoice(index);
		if(voiceFileName == null)
		{
			return;
		}
		ServiceLocator<AsyncAssetLoader>.Instance.load(
			AssetPathConverter.convertUnity3dUrl(voiceFileName),
			voiceFileName,
			"Mission Place",
			(AudioClip result) => {
				ServiceLocator<SoundPlayer>.Instance.voicePlay( result, 1.0f );
				return ;
			});
	}

	/// <summary>
	/// 指定番号の援軍結果描画
	/// </summary>
	private IEnumerator drawResultDeckCharacter(int index)
	{
		// The voice load is requested before the message is drawn, so it can start while the text
		// renders.
		string message = getResultDeckCharacter(index);
		if(message == null)
		{
			yield break;
		}
		playResultDeckCharacterVoice(index);

		IEnumerator e = player_.Layouter.renderMessage(message);
		while(e.MoveNext())
		{
			yield return null;
		}
	}

	/// <summary>
	/// 援軍スキップボタンを表示します
	/// </summary>
	private bool createErrantrySkipButton()
	{
		// Each call instantiates a new button and resets the skip flag; a button kept from an
		// earlier call is overwritten without being destroyed.
		isErrantrySkip_g = false;
		GameObject	skipButtonPrefab = SceneResources.load<GameObject>("PoliticErrantrySkipButton");
		errantrySkipButton_ = GameObject.Instantiate(skipButtonPrefab) as GameObject;

		// プレハブ配置
		GameObject win = GameObject.Find("talk_layout(Clone)");
		// When the talk layout is found, the button goes under its "errantrySkipLayout" child at
		// (0, -68, 0) local; otherwise it stays at the prefab's default position.
		if(null != win)
		{
			// 背景裏すれすれまで近づけておく
			errantrySkipButton_.transform.parent = win.transform.FindChild("errantrySkipLayout");
			errantrySkipButton_.transform.localPosition = new Vector3(0, -68, 0);	// layoutまで移動しているので0
		}

		UIButton				button	= errantrySkipButton_.GetComponent<UIButton>();
		// The UIButton invokes callbackErrantrySkip on the scene's PoliticButton component when
		// pressed.
		PoliticButton			sceneBtnScript	= Politic.PoliticButton.GetComponent<PoliticButton>();

		if(null != button){
			button.scriptWithMethodToInvoke	= sceneBtnScript;
			button.methodToInvoke			= "callbackErrantrySkip";
		}

		// 接続の仕方がイケテナイので、通す
		return true;
	}
	/// <summary>
	/// 援軍スキップボタンを削除します
	/// </summary>
	private bool removeErrantrySkipButton()
	{
		// Destroys the button if present and also clears the skip flag, which turns off the
		// layouter's auto skip.
		if(null != errantrySkipButton_)
		{
			// 画面上から削除
			GameObject.Destroy(errantrySkipButton_);
			errantrySkipButton_ = null;
		}
		IsErrantrySkip = false;
		return true;
	}
	/// <summary>
	/// The only place the skip flag is written from outside the script commands; every write also
	/// goes to Script.Layouter.isAutoSkip_, so reinforcement skip and layouter auto skip always
	/// change together.
	/// </summary>
	public static bool IsErrantrySkip
	{
		get { return isErrantrySkip_g; }
		set {
			isErrantrySkip_g = value;
			// Assigning here is what makes the message layouter advance on its own while skipping
			// is on.
			Script.Layouter.isAutoSkip_ = value;
		}
	}
	private int getSkipErrantry()
	{
		return (IsErrantrySkip ? 1 : 0);
	}
	/// <summary>
	/// Only 1 turns skipping on; 0, 2 or any other value turns it off. The return value is always
	/// 0.
	/// </summary>
	private int setSkipErrantry(int status)
	{
		IsErrantrySkip = (1 == status ? true : false);
		return 0;
	}

	/// <summary>
	/// 今戦った魔獣襲撃の結果は勝ったのか？
	/// </summary>
	/// <returns></returns>
	private int isWinOutBreakBattle()
	{
		// Returns the winner state as 1 or 0 so the script can branch on an integer.
		if(BattleOutBreakCache.getWinner())
		{
			return 1; // 勝ち
		}
		else
		{
			return 0; // 負け
		}
	}

	/// <summary>
	/// Returns 0 when there is no map, no building for the cached id, or the building has no event.
	/// </summary>
	private int getOutBreakRemainCount()
	{
		PoliticMap map = PoliticMap.Instance;
		if(null == map)
		{
			return 0;
		}
		// This looks up the building whose id is held in the battle cache, whereas
		// getOutBreakMonsterCode uses the operator's selected building.
		PoliticBuilding building = map.BuildingList.getBuilding(BattleOutBreakCache.getbuildingId());
		if(null == building)
		{
			return 0;
		}
		if(true != building.IsEvent)
		{
			return 0;
		}
		// リスト上書きでCOUNT正常
		return building.buildingParameter.eventRemain_;
	}

	/// <summary>
	/// Finds the monster code of the current wave from the selected event building's remaining
	/// count.
	/// </summary>
	private string getOutBreakMonsterCode()
	{
		PoliticMap map = PoliticMap.Instance;
		if(null == map)
		{
			return null;
		}
		PoliticBuilding building = map.Operator.SelectBuilding;
		if(null == building)
		{
			return null;
		}
		if(true != building.IsEvent)
		{
			return null;
		}
		
		BuildingEventTableAccessor event_t = Singleton<BuildingEventTableAccessor>.Instance;
		if(event_t == null)
		{
			return null;
		}
		
		// 下を逆からみて、足りてない物を判定しenemyIdを取得
		System.Collections.ArrayList typeList = event_t.getCostTypes(building.buildingParameter.eventId_);
		// Cost types and amounts are parallel lists for the event id, with amounts stored as
		// doubles.
		System.Collections.ArrayList amountList = event_t.getCostAmounts(building.buildingParameter.eventId_);
		
		// Walks the amounts from last to first, adding each to sum, and stops at the first index
		// whose amount plus the later ones reaches eventRemain_.
		int idx = 0;
		int sum = 0;
		// Example: amounts [3, 5, 2] with eventRemain_ 6 stops at index 1 (5 + 2 = 7 ≥ 6); with 8
		// it stops at index 0 (3 + 7 = 10 ≥ 8).
		for(idx = amountList.Count-1; 0 <= idx; --idx)
		{
			if((int)((double)amountList[idx])+sum >= building.buildingParameter.eventRemain_)
			{
				break;
			}
			sum += (int)((double)amountList[idx]);
		}
		
		// The loop runs out and leaves idx at -1 when the remaining count exceeds the total of all
		// amounts; for [3, 5, 2] that is any value above 10.
		if(0 > idx)
		{
			// おかしい
			return null;
		}

		return (string)typeList[idx];
	}

	/// <summary>
	/// Returns null when there is no current monster code or no monster table.
	/// </summary>
	private string getOutBreakMonsterName()
	{
		string code = getOutBreakMonsterCode();
		if(code == null)
		{
			return null;
		}
		MonsterTableAccessor monster_t = Singleton<MonsterTableAccessor>.Instance;
		if(monster_t == null)
		{
			return null;
		}
		
		// コードから名前を取得
		return monster_t.getName(code);
	}

	/// <summary>
	/// Same lookup as getOutBreakMonsterName, but returns an image asset name built from the code
	/// and the fixed grade and suffix.
	/// </summary>
	private string getOutBreakMonsterFile()
	{
		string code = getOutBreakMonsterCode();
		if(code == null)
		{
			return null;
		}
		MonsterTableAccessor monster_t = Singleton<MonsterTableAccessor>.Instance;
		if(monster_t == null)
		{
			return null;
		}
		
		// コードからイメージファイルを取得
		return monster_t.getImageName(code, 1, "_3_01");
	}

	// 魔獣襲撃ボイス
	// 魔獣IDとシーンIDから台詞ファイル名を取得して実行する
	// 取得に失敗した場合falseを返す
	private bool playOutBreakMonsterVoice(string sceneCode)
	{
		// Returns false before loading when voices are off or no monster or table is found.
		Configs	config = ServiceLocator<Configs>.Instance;
		if(config.VoiceSetting == Configs.SwitchType.Off)
		{
			return false;
		}

		string monsterId = getOutBreakMonsterCode();
		if(monsterId == null)
		{
			return false;
		}
		MonsterTableAccessor table = Singleton<MonsterTableAccessor>.Instance;
		if(table == null)
		{
			return false;
		}
		string	file = null;
		file = table.getVoiceFileNameRandom(monsterId, sceneCode);

		// The file is loaded without the busy checks of playNavigatorVoice, so monster voices can
		// overlap.
		ServiceLocator<AsyncAssetLoader>.Instance.load(
			AssetPathConverter.convertUnity3dUrl(file),
			file,
			"OutBreak Monster Voice",
			(AudioClip result) => {
				ServiceLocator<SoundPlayer>.Instance.voicePlay( result, 1.0f );
				return ;
			});
		return true;
	}

	/// <summary>
	/// 選択肢パラメータ設定
	/// </summary>
	private int pushSelectAnswer(int status)
	{
		// Stores the choice and echoes it back; other code reads it through SelectId, and the
		// constructor starts it at -1.
		selectId_ = status;
		return selectId_;
	}

	/// <summary>
	/// 選択パラメータを返す
	/// </summary>
	public int SelectId
	{
		get { return selectId_; }
	}

	/// <summary>
	/// 建造物消す処理
	/// </summary>
	private static void payOutResolveBuilding(PoliticBuilding building)
	{
		// Deducts the event's costs from the user status on the client.
		if(null == building)
		{
			return;
		}
		
		BuildingEventTableAccessor	buildingEventTable = Singleton<BuildingEventTableAccessor>.Instance;
		UserStatus					status = Singleton<UserStatus>.Instance;
		string						eventId = building.buildingParameter.eventId_;
		if(buildingEventTable == null || eventId == null || status == null)
		{
			return;
		}
		
		// Cost values are unboxed as int, so they must be stored as boxed ints in the cost table.
		Hashtable	cost = buildingEventTable.getCost(eventId);
		foreach(DictionaryEntry entry in cost)
		{
			string	itemId = (string)entry.Key;
			int		amount = (int)entry.Value;
			// An item that maps to an action key reduces that action point; otherwise it is tried
			// as a resource. Items that map to neither are left alone.
			string	apKey = status.convItemIdToActionKey(itemId);
			if("none" != apKey)
			{
				status.addActionPoint(apKey, -amount);
				continue;
			}
			
			string	resourceKey = status.convItemIdToResourceKey(itemId);
			if("none" != resourceKey)
			{
				status.addResourceValue(resourceKey, -amount);
				continue;
			}
		}
	}

	/// <summary>
	/// 解体処理
	/// </summary>
	public static IEnumerator executeResolveBuilding()
	{
		// Sends the demolition request for the operator's selected building and applies the reply
		// locally.
		Debug.Log("resolve start!");

		PoliticMap			map			= PoliticMap.Instance;
		// The building and its id are captured before the request, so the reply acts on this
		// building even if the selection changes meanwhile.
		PoliticBuilding		selectBuilding	= PoliticOperator.Instance.SelectBuilding;
		string				buildingId		= selectBuilding.buildingParameter.id_;
		bool				isQuit			= false;
		
		// 解体処理
		ServiceLocator<RpcQueue>.Instance.reliable((object sender) => {
			// The request is queued; the reply callback runs later, when the server answers.
			WebApiClient	client = (WebApiClient)sender;
			client.resolveBuilding(
				buildingId,
				(object result) => {
					// The cost is paid locally whenever the reply arrives, whether the building is
					// demolished or only changes level.
					payOutResolveBuilding(selectBuilding);
					
					Hashtable		resultHash = (Hashtable)result;
					// A reply with no "demolished" key counts as demolished.
					bool demolished = true;	// デフォルトは解体成功

					// レスポンスが収穫の時とchange_levelにも対応
					if(resultHash.ContainsKey("demolished"))
					{
						demolished = (bool)resultHash["demolished"];
					}
					if(demolished)	// 解体成功の場合
					{
						// The building's grid cells are cleared before it leaves the building
						// list.
						map.Fields.setChip(null, selectBuilding.GridPosition, selectBuilding.GridSize,	true);
						map.BuildingList.remove(selectBuilding);
					}
					else	// レベル変更成功の場合
					{
						// When not demolished, the reply table is passed to the building so it can
						// update itself.
						selectBuilding.resolve(resultHash);
					}

					// 操作対象外し
					map.Operator.SelectBuilding = map.Operator.PointingBuilding = null;
					
					// 終了
					isQuit = true;
				}
			);
		});

		// 終了判定
		if(!isQuit)
		{
			// Yields once if the reply has not arrived yet, then ends.
			yield return 0;
		}

		yield break;
	}

	/// <summary>
	/// アバター画像ファイル名を返す
	/// </summary>
	private string getMyAvatorImageFile()
	{
		// Returns null when there is no avatar cache.
		PoliticAvatorCache	cache = Politic.Instance.avator_;
		if(null == cache)
		{
			return null;
		}
		
		return cache.ImageName;
	}
	
	/// <summary>
	/// 汎用プレイヤーボイス
	/// </summary>
	private string getMyAvatorVoiceFileRandom(string scene)
	{
		// The voice is chosen at random for the avatar's voice id and the given scene name.
		PoliticAvatorCache	cache = Politic.Instance.avator_;
		if(null == cache)
		{
			return null;
		}
		string				voiceId	= cache.VoiceId;
		
		VoiceTableAccessor	table	= Singleton<VoiceTableAccessor>.Instance;
		return table.getVoiceFileNamesRandam(voiceId, scene);
	}

	/// <summary>
	/// アバターランダムボイスファイル名で再生し、文字列を返す
	/// </summary>
	private bool playMyAvatorVoiceFileRandom(string scene)
	{
		// True means a load was requested; the clip plays in the loader's callback.
		Configs	config = ServiceLocator<Configs>.Instance;
		if(config.VoiceSetting == Configs.SwitchType.Off)
		{
			return false;
		}

		string		file = getMyAvatorVoiceFileRandom(scene);

		// まずはボイスを取得して流しておく
		ServiceLocator<AsyncAssetLoader>.Instance.load(
			AssetPathConverter.convertUnity3dUrl(file),
			file,
			"Mission Place",
			(AudioClip result) => {
				ServiceLocator<SoundPlayer>.Instance.voicePlay( result, 1.0f );
				return ;
			});

		return true;
	}

	/// <summary>
	/// 指定キャラコードと服コードで画像ファイルを取得する
	/// </summary>
	private string getCharacterImage(string charaId, int grade, string imageType)
	{
		// Unknown character ids return null without reaching the image lookup.
		if(!charaTable_.ContainsKey(charaId))
		{
			return null;
		}

		return (charaTable_.getImageAssetName(charaId, grade, imageType));
	}

	/// <summary>
	/// 指定キャラコードで汎用ランダム再生、現在は服考慮はしていない
	/// </summary>
	private string getCharacterVoiceFileRandom(string charaCode, string scene)
	{
		// Uses the character's default voice id, whatever costume the character has.
		string		voiceId	= charaTable_.getDefaultVoice(charaCode);
		
		// ボイスファイル取得
		VoiceTableAccessor	table	= Singleton<VoiceTableAccessor>.Instance;
		return table.getVoiceFileNamesRandam(voiceId, scene);
	}
	
	/// <summary>
	/// キャラボイスファイル名で再生し、文字列を返す
	/// </summary>
	private bool playCharacterVoiceFileRandom(string charaCode, string scene)
	{
		// Returns false only when voices are off; otherwise it requests the load and returns true.
		Configs	config = ServiceLocator<Configs>.Instance;
		if(config.VoiceSetting == Configs.SwitchType.Off)
		{
			return false;
		}

		string		file = getCharacterVoiceFileRandom(charaCode, scene);

		// まずはボイスを取得して流しておく
		ServiceLocator<AsyncAssetLoader>.Instance.load(
			AssetPathConverter.convertUnity3dUrl(file),
			file,
			"Mission Place",
			(AudioClip result) => {
				ServiceLocator<SoundPlayer>.Instance.voicePlay( result, 1.0f );
				return ;
			});

		return true;
	}

	/// <summary>
	/// 建造物の影の場合に政治ポイントを消費するかどうかをチェックし、
	/// 足りない時にPP増加画面に飛ばす
	/// </summary>
	private IEnumerator checkObstructPoliticPoint()
	{
		// Only a result of 2 from the demolition check leads to the lack-of-PP dialog; any other
		// value ends at once.
		int ret = PoliticFSMObstruction.checkResolveBuilding();

		// Only a result of 2 continues past here.
		if(2 != ret)
		{
			yield break;
		}

		// ユーザーメッセージ停止
		if(player_.Layouter != null)
		{
			player_.Layouter.setVisibleMessage(false);
			setVisibleMessageName(false);
		}

		Hashtable messageHash = new Hashtable();
		messageHash.Add("DialogCode", "SYSTEM_MSG_ERROR_LACK_OF_PP");
		// Cleared before the window opens, so the wait below holds until one of the callback paths
		// sets it.
		isWindowClosed_ = false;
		ServiceLocator<WindowController>.Instance.createMessageWindow(
			MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.a,
			messageHash, true, false, false,
			(WindowController.WindowResult result) =>
			{
				// OK opens the PP purchase screen, and the wait ends only when that screen closes;
				// any other result ends the wait at once.
				if(result.id == WindowController.WindowResultId.ok)
				{
					// PP購入画面へブリッジ
					PoliticMenuWindow.openInventryPP(() =>
					{
						isWindowClosed_ = true;
					});
				}
				else
				{
					isWindowClosed_ = true;
				}
			});

		while(!isWindowClosed_)
		{
			yield return 0;
		}

		// ユーザーメッセージ再生
		if(player_.Layouter != null)
		{
			player_.Layouter.setVisibleMessage(true);
			setVisibleMessageName(lastDispName_);
		}

		yield break;
	}
#region ユーザ名出力
	// メッセージウインドウネーム非表示設定
	private void setVisibleMessageName(bool visible)
	{
		// Returns without change, and without updating lastDispName_, when the layout has no
		// message-name node.
		Transform	nameNode = player_.Layouter.findNode(messageNameNodeName_g);
		if(null== nameNode)
		{
			return;
		}
		// The old visibility is saved before the new one is applied; this is the value the menu
		// coroutines restore after they hide the name.
		lastDispName_ = flagDispName_;	// 状態を保存
		flagDispName_ = visible;
		if(flagDispName_)
		{
			// Showing reactivates the node tree and unhides the sprite only when it is hidden, so
			// Hide(false) is not called twice.
			nameNode.gameObject.SetActiveRecursively(true);
		// ボタンは楽観的ロックがあるので、重複させたくない
			PackedSprite	sprite	= nameNode.gameObject.GetComponent<PackedSprite>();
			// The IsHidden check means Hide(false) runs only on a sprite that is actually hidden.
			if(null != sprite && sprite.IsHidden())
			{
				sprite.Hide(false);
			}
		}
		else
		{
			nameNode.gameObject.SetActiveRecursively(false);
		}
	}
	// メッセージウインドウネーム文字列設定
	private void setMessageName(string name)
	{
		// Does nothing when the name node or its "text" child with a SpriteText is missing.
		Transform	nameNode = player_.Layouter.findNode(messageNameNodeName_g);
		if(null== nameNode)
		{
			return;
		}
		// The name text lives on the node's "text" child, not on the node itself.
		Transform	textObj = nameNode.Find("text");
		if(null != textObj)
		{
			SpriteText	nameText = textObj.gameObject.GetComponent<SpriteText>();
			if(null != nameText)
			{
				nameText.Text = name;
			}
		}
	}

	/// <summary>
	/// 初ログイン時メニュー生成
	/// </summary>
	private bool createLoginBounusMenu()
	{
		// bg
		GameObject bgPrefab = SceneResources.load<GameObject>("LoginBG");
		// The background sits at z 480 in the layout tree and is sized to the screen width and
		// height from Configs.
		bg_ = GameObject.Instantiate(bgPrefab) as GameObject;
		if(null != bg_)
		{
			// configから画面サイズ取得しセット
			bg_.transform.parent = player_.Layouter.LayoutTree.transform;
			bg_.transform.localPosition = new Vector3(0, 0, 480);
			PackedSprite sprite = bg_.GetComponent<PackedSprite>();
			// Sized to the full screen from the Configs values.
			sprite.SetSize(ServiceLocator<Configs>.Instance.ScreenWidth, ServiceLocator<Configs>.Instance.ScreenHeight);
		}

		// Cleared before the menu is created, so a failed create leaves no menu from an earlier
		// call.
		bounusMenu_ = null;
		// メニュー生成
		GameObject menu = LoginBounusMenu.create(false);
		if(null == menu)
		{
			return false;
		}
		menu.transform.parent = player_.Layouter.LayoutTree.transform;

		// The object named "chara1_C" is pushed to local z 1000.
		GameObject objInitialized = GameObject.Find("chara1_C").gameObject;
		if(null != objInitialized){
			Vector3 pos_z = objInitialized.transform.localPosition;
			pos_z.z = 1000;
			objInitialized.transform.localPosition = pos_z;
		}

		menu.transform.localPosition = new Vector3(0, 16, 200);

		// The component is kept so the stamp coroutine and the stamp message can read today's
		// item.
		bounusMenu_ = menu.GetComponent<LoginBounusMenu>();

		return true;
	}

	/// <summary>
	/// 初ログイン時受け取り
	/// </summary>
	private IEnumerator stampLoginBounusMenu()
	{
		// Without a menu the coroutine ends at once.
		if(null == bounusMenu_)
		{
			yield break;
		}

		// Sends the stamp request, then waits each frame until the menu reports the stamp is
		// finished.
		bounusMenu_.requestStampTodayBounus();
		while(!bounusMenu_.IsFinishedStamp)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// 初ログイン時　受け取り後
	/// </summary>
	private IEnumerator stampLoginNoticeMenu()
	{
		// Ends at once without doing anything.
		yield break;
	}

	/// <summary>
	/// 初ログイン時メニュー破棄
	/// </summary>
	private bool deleteLoginBounusMenu()
	{
		// Destroys the menu and background if present; the fields keep their references, and the
		// method always returns true.
		if(null != bounusMenu_)
		{
			GameObject.Destroy(bounusMenu_.gameObject);
		}
		if(null != bg_)
		{
			GameObject.Destroy(bg_);
		}

		return true;
	}

	/// <summary>
	/// グローバルカメラを揺らす
	/// </summary>
	private void playShake(int x, int y, float sec)
	{
		// Returns without shaking when there is no layouter, camera or matching node.
		Script.Layouter layouter = player_.Layouter;
		if(null == layouter)
		{
			return;
		}
		
		// The first Camera under the layout tree is used, and its node is found again by name
		// through the layouter.
		Camera camera = layouter.LayoutTree.transform.GetComponentInChildren<Camera>();
		if(null == camera)
		{
			return;
		}
		
		// The camera is found again as a layouter node by its name.
		Transform node = layouter.findNode(camera.name);
		if(null == node)
		{
			return;
		}
		
		GameObject nodeObject = node.gameObject;

		// Any running ShakePosition on the node is stopped first, so a new shake replaces the old
		// one.
		iTween.Stop(nodeObject, "ShakePosition");

		// x and y are the shake amounts; while the layouter is skipping, the time becomes 0 so the
		// shake ends at once.
		Hashtable hash = iTween.Hash(
			"x", x,
			"y", y,
			"time", Script.Layouter.IsSkip ? 0.0f : sec);
		iTween.ShakePosition(nodeObject, hash);
	}
#endregion ユーザ名出力
}
