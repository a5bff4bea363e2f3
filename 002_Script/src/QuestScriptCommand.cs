/*
 * Runs the quest screen's script commands: the constructor registers "quest_" functions and
 * constants in a Script.Environment, reads saved progress from the QuestDataCache singleton, works
 * out the current section and in-section step, and replays the last step response if one was
 * cached. Scripts then drive play through the bound methods. startQuest builds the letter-box
 * layout and decides whether a boss, obstacle or punish script resumes. stepNext calls the server,
 * and processStepEvent turns the response into the target, reward and inbox fields through a
 * per-event-type callback table. Getters, reward popups, action-point checks and scene transitions
 * then read those fields. clear unbinds every registered name.
 */
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#region -- QuestScriptCommand --
/// <summary>
/// QuestScriptファイルの実行時の命令セットの実装
/// </summary>
public class QuestScriptCommand
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public QuestScriptCommand(Script.Environment env, QuestHUDController hud)
	{
		// Assigned first because the item-gain popup built further down is parented under this
		// controller's transform.
		hudController_ = hud;

		// Registers the script functions and the script variables, and stores env in env_; the
		// returned names are kept so clear can unbind them later.
		bindFunctions(env);

		QuestDataCache questDataCache = Singleton<QuestDataCache>.Instance;
		// Marks a quest as in progress in the shared cache for as long as this command set exists.
		questDataCache.IsPlaying = true;

		QuestDataCache.ProgressParameter param = questDataCache.QuestParameter;
		// Starts from the area-wide step saved in the cache; everything below derives the section
		// position from this value.
		param.step_ = questDataCache.getAreaStep();

		QuestAreaTableAccessor areaTable = Singleton<QuestAreaTableAccessor>.Instance;
		QuestIndexTableAccessor indexTable = Singleton<QuestIndexTableAccessor>.Instance;

		// Total step count of the area; checkAreaComplite and checkQuestActionPoint skip their
		// completion test when this is -1 or lower.
		areaStepCount_ = indexTable.getAreaStep((QuestIndexTableAccessor.Type)param.type_, param.questId_,
			param.chapterId_, param.areaId_);
		// Starts as the area-wide step; getSectionId rewrites it by ref, and updateStep later
		// treats it as the offset inside sectionId_.
		sectionStep_ = param.step_;
		// Reads only areaStepCount_ and param.step_, so it can flag area, chapter or quest
		// completion before the section lookup; for example, a saved step of 12 in a 12-step area
		// counts as complete.
		checkAreaComplite();

		// The ref argument turns the area-wide step into the position within the returned section.
		sectionId_ = areaTable.getSectionId((QuestIndexTableAccessor.Type)param.type_, param.questId_,
			param.chapterId_, param.areaId_, ref sectionStep_);

		// updateEvent indexes this table directly with the server's event type, so a type that is
		// not listed throws KeyNotFoundException; enemy and boss share one parser, and none,
		// story, item and raid set nothing.
		eventFunctions_ = new Dictionary<QuestAreaTableAccessor.EventType, EventCallback>() {
			{QuestAreaTableAccessor.EventType.none,			onEventNop},
			{QuestAreaTableAccessor.EventType.story,		onEventNop},
			{QuestAreaTableAccessor.EventType.item,			onEventNop},
			{QuestAreaTableAccessor.EventType.character,	onEventCharactor},
			{QuestAreaTableAccessor.EventType.friend,		onEventFriend},
			{QuestAreaTableAccessor.EventType.raid,			onEventNop},
			{QuestAreaTableAccessor.EventType.enemy,		onEventEnemy},
			{QuestAreaTableAccessor.EventType.boss,			onEventEnemy},
			{QuestAreaTableAccessor.EventType.raidBoss,		onEventRaidBoss},
			{QuestAreaTableAccessor.EventType.treasureBox,	onEventTreasureBox},
			{QuestAreaTableAccessor.EventType.obstacle,		onEventObstacle},
			{QuestAreaTableAccessor.EventType.grade,		onEventGrade},
			{QuestAreaTableAccessor.EventType.playerBattle,	onEventPlayerBattle},
		};

		// The previous step response, stored by processStepEvent; it is replayed in recovery mode
		// so the target, reward and inbox fields are restored without advancing the step again.
		Hashtable executeResult = Singleton<QuestDataCache>.Instance.LastExecuteData;
		if (null != executeResult)
		{
			// Must run after eventFunctions_ is built, because updateEvent dispatches through that
			// table.
			processStepEvent(executeResult, true);
		}
		// The shared game command set binds into the same environment; clear releases it together
		// with these bindings.
		gameCommand_ = new GameScriptCommand(env);

		// 取得アイテム用のポップアップ生成
		questItemGainPopup_ = new GameObject().AddComponent<QuestItemGainPopup>();
		// The popup keeps a reference to this object and stays hidden until playItemGainDemo
		// activates it for a reward list.
		questItemGainPopup_.setup(this);
		questItemGainPopup_.transform.parent = hudController_.transform;
		// Placed at the HUD origin with a z offset of 500 in local space.
		questItemGainPopup_.transform.localPosition = new Vector3(0.0f, 0.0f, 500.0f);
		questItemGainPopup_.gameObject.SetActiveRecursively(false);


		// Party character data read by getPartyAvatorName and loadPartyAvatorVoice; it may be
		// null, and the voice loader checks for that.
		partyChara_ = questDataCache.getPartyCharactor();
	}

	#region -- type --
	/// <summary>
	/// 完了通知
	/// </summary>
	private delegate void CheckDelegate();

	/// <summary>
	/// イベント別パース処理
	/// </summary>
	private delegate void EventCallback(Hashtable table);

	/// <summary>
	/// 宝箱種別
	/// </summary>
	public enum TreasureBoxType : int
	{
		/// <summary>
		/// Returned by getTreasureBoxType when the event's key item id matches none of the three
		/// known keys; the three valid values are exported to scripts in bind.
		/// </summary>
		Invalid = -1,
		Bronze = 0,
		Silver = 1,
		Gold = 2,
	}
	#endregion -- type --

	#region -- const --
	/// <summary>
	/// レターボックスマスククローンAssetName
	/// </summary>
	private static readonly string letterBoxMaskAssetName_g = "letterBoxMask";

	/// <summary>
	/// プレイヤーキャラクターNodeName
	/// </summary>
	private static readonly string playerNodeName_g = "player";

	/// <summary>
	/// メッセージ名前などNodeName
	/// </summary>
	private static readonly string messageNameNodeName_g = "messageLayout/messageName";

	/// <summary>
	/// 画像名接尾辞
	/// </summary>
	private static readonly string imageNameSufix_g = "_3_01";
	#endregion -- const --

	#region -- field --
	/// <summary>
	/// スクリプト環境
	/// </summary>
	private Script.Environment env_;

	/// <summary>
	/// レイアウター
	/// </summary>
	private Script.Layouter layouter_;

	/// <summary>
	/// HUD
	/// </summary>
	private QuestHUDController hudController_;

	/// <summary>
	/// 現在のセクションID
	/// </summary>
	private int sectionId_;

	/// <summary>
	/// セクション内のステップ
	/// </summary>
	private int sectionStep_;

	/// <summary>
	/// エリアのステップ数
	/// </summary>
	private int areaStepCount_;

	/// <summary>
	/// パーティーキャラクター情報
	/// </summary>
	private Hashtable partyChara_;

	/// <summary>
	/// パーティーキャラクターの音声
	/// </summary>
	private AudioClip partyCharaVoice_;

	/// <summary>
	/// セクション境界か
	/// </summary>
	private bool isSectionBorder_;

	/// <summary>
	/// ステップ実行回数
	/// </summary>
	private int stepCount_;

	/// <summary>
	/// 直前のイベント種別
	/// </summary>
	private int lastEventId_;

	/// <summary>
	/// スキップ戦闘の勝利判定
	/// </summary>
	private bool isSkipBattleWin_;

	/// <summary>
	/// 共通命令セット
	/// </summary>
	private GameScriptCommand gameCommand_;

	/// <summary>
	/// 遷移効果
	/// </summary>
	private QuestTransitionEffect transitionEffect_;

	/// <summary>
	/// 取得アイテム用ポップアップ
	/// </summary>
	private QuestItemGainPopup questItemGainPopup_;

	/// <summary>
	/// キャラクター取得時の音声
	/// </summary>
	private AudioClip getCharaVoice_;

	/// <summary>
	/// レイドボス取得時の音声
	/// </summary>
	private AudioClip raidBossVoice_;

	/// <summary>
	/// Questキャラクターの音声
	/// </summary>
	private AudioClip questCharaVoice_;

	/// <summary>
	/// イベント別パース処理テーブル
	/// </summary>
	private Dictionary<QuestAreaTableAccessor.EventType, EventCallback> eventFunctions_;

	/// <summary>
	/// バインドした命令名
	/// </summary>
	private List<string> functionList_ = new List<string>();

	/// <summary>
	/// 報酬情報
	/// </summary>
	private Hashtable rewardInfo_ = new Hashtable();

	/// <summary>
	/// エリア報酬情報
	/// </summary>
	private Hashtable areaRewardInfo_ = new Hashtable();

	/// <summary>
	/// チャプター報酬情報
	/// </summary>
	private Hashtable chapterRewardInfo_ = new Hashtable();

	/// <summary>
	/// アイテム受け取りBOX送りハッシュ
	/// </summary>
	private Hashtable toInboxHash_ = new Hashtable();

	/// <summary>
	/// エリア報酬の受け取りBOX送りハッシュ
	/// </summary>
	private Hashtable areaToInboxHash_ = new Hashtable();

	/// <summary>
	/// チャプター報酬の受け取りBOX送りハッシュ
	/// </summary>
	private Hashtable chapterToInboxHash_ = new Hashtable();

	/// <summary>
	/// ボーナス報酬の受け取りBOX送りハッシュ
	/// </summary>
	private Hashtable bonusToInboxHash_ = new Hashtable();

	/// <summary>
	/// ボーナス報酬情報
	/// </summary>
	private Hashtable completeRewardInfo_ = new Hashtable();
	#endregion -- field --

	#region -- function-type --
	/// <summary>
	/// 実装する命令セットを定義
	/// </summary>
	private void bindFunctions(Script.Environment env)
	{
		// Every entry below is addressed by scripts through the string name given here.
		Script.Functions functions = env.Funcstion;
		// Kept so that clear can drop the reference; the bound delegates themselves capture this
		// instance.
		env_ = env;


		// bind returns the registered name, and functionList_ collects each one so clear can
		// remove exactly this set and no other.
		functionList_.Add(functions.bind<IEnumerator>(				"quest_start",					startQuest));
		// The two uint arguments are layout entity ids of the tile being left and the tile being
		// entered; 0 for the first one means no animated move.
		functionList_.Add(functions.bind<IEnumerator, uint, uint>(	"quest_stepNext",				stepNext));
		functionList_.Add(functions.bind<int>(						"quest_getLastEventId",			getLastEventId));

		functionList_.Add(functions.bind<string>(					"quest_getMyAvatorName",		getMyAvatorName));
		functionList_.Add(functions.bind<string>(					"quest_getMyAvatorPlateName",	getMyAvatorPlateName));
		functionList_.Add(functions.bind<string>(					"quest_getBGImageName",			getBGImageName));
		functionList_.Add(functions.bind<string>(					"quest_getBGMName",				getBGMName));
		functionList_.Add(functions.bind<string>(					"quest_getNextBGImageName",		getNextBGImageName));
		
		functionList_.Add(functions.bind<string>(					"quest_getTargetCharacterName",		getTargetCharacterName));
		functionList_.Add(functions.bind<string>(					"quest_getTargetName",				getTargetName));
		functionList_.Add(functions.bind<string>(					"quest_getTargetMessage",			getTargetMessage));

		functionList_.Add(functions.bind<string>(					"quest_getStartScriptName",		getStartScriptName));
		functionList_.Add(functions.bind<string>(					"quest_getEndScriptName",		getEndScriptName));
		functionList_.Add(functions.bind<string>(					"quest_getPunishScriptName",	getPunishScriptName));
		
		functionList_.Add(functions.bind<int>(						"quest_getAreaCompleteType",	getAreaCompleteType));

		functionList_.Add(functions.bind<IEnumerator>(				"quest_processQuestResult",		processQuestResult));
		functionList_.Add(functions.bind<IEnumerator>(				"quest_processOpenQuest",		processOpenQuest));
		
		functionList_.Add(functions.bind<IEnumerator>(				"quest_transitionQuestSelect",	transitionQuestSelect));
		functionList_.Add(functions.bind<IEnumerator>(				"quest_transitionBattle",		transitionBattle));
		functionList_.Add(functions.bind<IEnumerator>(				"quest_transitionDeck",			transitionDeck));
		functionList_.Add(functions.bind<IEnumerator>(				"quest_transitionRaidBoss",		transitionRaidBoss));
		functionList_.Add(functions.bind<IEnumerator, int>(			"quest_transitionRaidBossByLevel",	transitionRaidBossByLevel));
		functionList_.Add(functions.bind<IEnumerator>(				"quest_transitionRaidBossList",	transitionRaidBossList));
		
		functionList_.Add(functions.bind<bool>(						"quest_isSkipBattleWin",		isSkipBattleWin));
		functionList_.Add(functions.bind<IEnumerator>(				"quest_skipBattleScene",		skipBattleScene));


		functionList_.Add(functions.bind<IEnumerator>(				"quest_checkQuestActionPoint",	checkQuestActionPoint));
		functionList_.Add(functions.bind<IEnumerator>(				"quest_checkBattleActionPoint",	checkBattleActionPoint));
		functionList_.Add(functions.bind<IEnumerator, int>(			"quest_checkBattleActionPointByLevel", checkBattleActionPointByLevel));
		functionList_.Add(functions.bind<IEnumerator>(				"quest_checkTreasureBoxKeyCount", checkTreasureBoxKeyCount));
		
		functionList_.Add(functions.bind<bool>(						"quest_setVisibleStatus",		setVisibleStatus));
		functionList_.Add(functions.bind<bool>(						"quest_setValidButtons",		setValidButtons));
		functionList_.Add(functions.bind<IEnumerator>(				"quest_playItemGainDemo",		playItemGainDemo));
		functionList_.Add(functions.bind<bool>(						"quest_hasReward",				hasReward));
		functionList_.Add(functions.bind<IEnumerator>(				"quest_playItemGainResult",		playItemGainResult));
		// Functions with no arguments and no return value are wrapped explicitly in a
		// Proxy00.Function delegate instead of the generic bind form.
		functionList_.Add(functions.bind("quest_playEventNotice", new Script.Functions.Proxy00.Function(playEventNotice)));
		functionList_.Add(functions.bind<IEnumerator>(				"quest_QuestButtonWait",		playQuestButtonWait));
		
		functionList_.Add(functions.bind<string>(					"quest_getPartyAvatorName",		getPartyAvatorName));
		functionList_.Add(functions.bind<int>(						"quest_loadPartyAvatorVoice",	loadPartyAvatorVoice));
		functionList_.Add(functions.bind<IEnumerator>(				"quest_playPartyAvatorVoice",	playPartyAvatorVoice));
		
		functionList_.Add(functions.bind<uint, string, string>(		"quest_loadMonster",			loadMonster));
		functionList_.Add(functions.bind<int>(						"quest_getEthnic",				getEthnic));
		functionList_.Add(functions.bind<int>(						"quest_getAvatarSex",			getAvatarSex));
		functionList_.Add(functions.bind<int, int, float>(			"quest_playShake",				playShake));
		functionList_.Add(functions.bind("quest_playGetCharacterVoice", new Script.Functions.Proxy00.Function(playGetCharacterVoice)));
		functionList_.Add(functions.bind("quest_playRaidBossVoice", new Script.Functions.Proxy00.Function(playRaidBossVoice)));
		functionList_.Add(functions.bind<string>(					"quest_getRaidBossMessage",		getRaidBossMessage));
		functionList_.Add(functions.bind<IEnumerator>(				"quest_openFriendWindow",		openFriendWindow));
		
		functionList_.Add(functions.bind<uint, string>(				"quest_changeNode",				changeNode));
		functionList_.Add(functions.bind<string>(					"quest_setMessageName",			setMessageName));
		functionList_.Add(functions.bind<bool>(						"quest_setVisibleMessageName",	setVisibleMessageName));
		functionList_.Add(functions.bind<IEnumerator, float>(		"quest_waitSecSkip",			waitSecSkip));

		functionList_.Add(functions.bind<uint, string, string, int>("quest_loadQuestChara",			loadQuestChara));
		functionList_.Add(functions.bind<string, int>(				"quest_loadQuestCharacterVoice", loadQuestCharacterVoice));
		functionList_.Add(functions.bind<IEnumerator>(				"quest_playQuestCharacterVoice", playQuestCharacterVoice));
		
		functionList_.Add(functions.bind<int>(						"quest_getTreasureBoxType",		getTreasureBoxType));
		functionList_.Add(functions.bind<int>(						"quest_getTreasureBoxKeyCount",	getTreasureBoxKeyCount));
		functionList_.Add(functions.bind<int>(						"quest_getTreasureBoxKeyCost",	getTreasureBoxKeyCost));
		functionList_.Add(functions.bind<IEnumerator, bool>(		"quest_openTreasureBox",		openTreasureBox));
		functionList_.Add(functions.bind<IEnumerator>(				"quest_treasureBoxRewardInfo",	treasureBoxRewardInfo));
		functionList_.Add(functions.bind<bool>(						"quest_setFullAutoSkip",		setFullAutoSkip));
		functionList_.Add(functions.bind<IEnumerator>(				"quest_clearObstacle",			clearObstacle));

		functionList_.Add(functions.bind("quest_setActiveRaidBossButton", new Script.Functions.Proxy00.Function(setActiveRaidBossButton)));

		// Variables are registered after the functions, so a script can refer to both once the
		// constructor has finished.
		bind(env);
	}

	/// <summary>
	/// Script内で使用する変数のバインドを行う
	/// </summary>
	private void bind(Script.Environment env)
	{
		// Scripts read these names as plain integer constants; this class never reads them back.
		Script.Variables variables = env.Variable;

		// スクリプト内使用変数の実装
		variables["TreasureBox_Bronze"] = (int)TreasureBoxType.Bronze;
		// The values match the TreasureBoxType enum, so scripts can compare them with the result
		// of quest_getTreasureBoxType.
		variables["TreasureBox_Silver"] = (int)TreasureBoxType.Silver;
		variables["TreasureBox_Gold"] = (int)TreasureBoxType.Gold;
		
		// Numbered voice constants from 1 to 12. The voice loaders below take an int and cast it
		// to their own VoiceScene enums.
		variables["QuestVoice_Hail"] = 1;
		variables["QuestVoice_Laugh"] = 2;
		variables["QuestVoice_Groan"] = 3;
		variables["QuestVoice_Chagrin"] = 4;
		variables["QuestVoice_Cry"] = 5;
		variables["QuestVoice_Surprise"] = 6;
		variables["QuestVoice_Scream"] = 7;
		variables["QuestVoice_Sigh"] = 8;
		variables["QuestVoice_Please"] = 9;
		variables["QuestVoice_Thanks"] = 10;
		variables["QuestVoice_Anger"] = 11;
		variables["QuestVoice_Ridicule"] = 12;
	}

	public void clear()
	{
		// Unbinds through the singleton environment's function table, which is the table these
		// names were registered in when the constructor received that same environment.
		Script.Functions functions = Singleton<Script.Environment>.Instance.Funcstion;
		foreach (string name in functionList_)
		{
			// Names are removed one by one in registration order; the list is then emptied, so a
			// later clear unbinds nothing from this list.
			functions.unbind(name);
		}
		env_ = null;
		functionList_.Clear();
		// Lets the shared command set remove its own bindings before the reference is dropped.
		gameCommand_.clear();
		gameCommand_ = null;
	}
	#endregion -- function-type --

	/// <summary>
	/// ボスリカバリー拒否条件判定
	/// </summary>
	private bool isBossRecover(Hashtable encountWork)
	{
		// An empty server response means there is nothing to resume.
		if(0 == encountWork.Count)
		{
			return false;
		}

		QuestDataCache questDataCache = Singleton<QuestDataCache>.Instance;
		QuestDataCache.ProgressParameter param = questDataCache.QuestParameter;

		// The per-type record is keyed by the quest type string, such as "story", taken from the
		// current progress parameter.
		if(!encountWork.ContainsKey(param.getType()))
		{
			return false;
		}
		Hashtable questData = (Hashtable)encountWork[param.getType()];
		if(0 == questData.Count)
		{
			return false;
		}
		// A non-empty "entry" table blocks boss recovery even when the quest position matches.
		if(encountWork.ContainsKey("entry")
		&& 0 < ((Hashtable)encountWork["entry"]).Count)
		{
			return false;
		}
		
		string questId = (string)questData["questId"];
		// The quest number is parsed from the characters after the first eight of the id string;
		// int.Parse throws if those characters are not digits.
		int questNo = int.Parse(questId.Substring(8));
		// Numbers arrive as boxed doubles, so each is unboxed as double and then truncated to int,
		// e.g. 3.0 becomes 3.
		int chapterNo = (int)(double)questData["chapter"];
		int areaNo = (int)(double)questData["area"];
		int stepNo = (int)(double)questData["step"];
		
		// Recovery applies only when quest, chapter, area and step all equal the cached progress,
		// so a record from another step is ignored.
		if(true
		&& (questNo == param.questId_)
		&& (chapterNo == param.chapterId_)
		&& (areaNo == param.areaId_)
		&& (stepNo == param.step_))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 障害物リカバリー判定
	/// </summary>
	private bool isObstacleRecover(Hashtable encountWorks)
	{
		// Same position test as isBossRecover, but reading the record under "obstacle" and without
		// the "entry" check.
		if(0 == encountWorks.Count)
		{
			return false;
		}
		
		if(!encountWorks.ContainsKey("obstacle"))
		{
			return false;
		}
		Hashtable obstacle = (Hashtable)encountWorks["obstacle"];
		if(0 == obstacle.Count)
		{
			return false;
		}
		
		QuestDataCache questDataCache = Singleton<QuestDataCache>.Instance;
		QuestDataCache.ProgressParameter param = questDataCache.QuestParameter;
		
		if(!obstacle.ContainsKey(param.getType()))
		{
			return false;
		}
		// The obstacle table is keyed by quest type string, like the boss record.
		Hashtable questData = (Hashtable)obstacle[param.getType()];
		if(0 == questData.Count)
		{
			return false;
		}
		
		string questId = (string)questData["questId"];
		// Parsed the same way as in isBossRecover: digits after the first eight characters of the
		// id.
		int questNo = int.Parse(questId.Substring(8));
		int chapterNo = (int)(double)questData["chapter"];
		int areaNo = (int)(double)questData["area"];
		int stepNo = (int)(double)questData["step"];
		
		if(true
		&& (questNo == param.questId_)
		&& (chapterNo == param.chapterId_)
		&& (areaNo == param.areaId_)
		&& (stepNo == param.step_))
		{
			return true;
		}
		return false;
	}

	#region -- impl --
	/// <summary>
	/// クエストを開始する
	/// </summary>
	private IEnumerator startQuest()
	{
		// Without a layouter the quest cannot be laid out, so the coroutine ends without doing
		// anything.
		if(null == layouter_)
		{
			yield break;
		}
		GameObject root = layouter_.LayoutTree;
		if(null == root)
		{
			yield break;
		}

		// The letter-box mask is also the marker that setup already ran under this root, so a
		// second quest_start call ends here.
		if(null != root.transform.FindChild(letterBoxMaskAssetName_g))
		{
			yield break;
		}

		// Frees unused assets before the quest's own assets are loaded.
		ServiceLocator<AssetCache>.Instance.unloadFlushForce(false); // 使って無いアイテムを削除

		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		QuestDataCache.ProgressParameter param = cache.QuestParameter;
		QuestAreaTableAccessor areaTable = Singleton<QuestAreaTableAccessor>.Instance;

		// Clears the cached background assets before the new background is chosen.
		cache.clearBGAssetCache();

		// これからの処理で使用するスクリプトをあらかじめキャッシュしておく
		cache.cacheScript(Quest.scriptName_g);
		

		// リカバリー判定
		//	ボスリカバリー
		//	障害物リカバリー

		bool	isRecover = false;

		//	ボスリカバリー判定
		ArrayList eventParam = areaTable.getBossEventParameter(
			(QuestIndexTableAccessor.Type)param.type_, param.questId_, param.chapterId_, param.areaId_, sectionId_);
		// A boss parameter exists only when the current section holds a boss, so the server is
		// asked about resumable encounters only then.
		if(null != eventParam)
		{
			Hashtable encountWork = null;
			// The request goes through the reliable RPC queue; the callback fills encountWork, and
			// the loop below polls once per frame until it is set.
			ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
			{
				WebApiClient client = (WebApiClient)sender;
				client.getQuestEncount(delegate(object result)
				{
					encountWork = (Hashtable)result;
				});
			});
			while(null == encountWork)
			{
				yield return null;
			}

			// True only when the server's encounter record points at exactly the current quest
			// position.
			bool isBossRecoverResult = this.isBossRecover(encountWork);
			if(isBossRecoverResult)
			{
				// Index 3 of the boss parameter list holds the monster id used for the image and
				// name lookups.
				string monsterId = (string)eventParam[3];
				MonsterTableAccessor monsterTable = Singleton<MonsterTableAccessor>.Instance;
				string imageName = monsterTable.getImageName(monsterId, 1, imageNameSufix_g);
				string cnaName = string.Empty;

				// Cuts the character name out of the monster image name into targetCharacterName_;
				// the second output is not used here.
				QuestDataCache.getCharacterNameToImageName(imageName, ref targetCharacterName_, ref cnaName);

				// Restores the state a boss step would have left, so scripts see a boss event
				// without another step call.
				lastEventId_ = (int)QuestAreaTableAccessor.EventType.boss;
				// The next background is cached once; the following getBGImageName call returns it
				// and then clears it.
				bgNameCache_ = getNextBGImageName();
				targetName_ = monsterTable.getName(monsterId);

				// 勝敗判定
				if(!Singleton<BattleQuestResult>.Instance.isAttackerWin())
				{
					// 敗北
					Script.Layouter.isAutoSkip_ = false;
					// After a lost battle both auto-skip modes are switched off, so the resumed
					// quest waits for the player.
					Script.Layouter.isFullAutoSkip_ = false;
				}
				// Prevents the obstacle and punish checks below from running once a boss recovery
				// is found.
				isRecover = true;
			}
		}

		//	障害物リカバリー判定
		eventParam = areaTable.getObstacleEventParameter(
			(QuestIndexTableAccessor.Type)param.type_, param.questId_, param.chapterId_, param.areaId_, sectionId_);
		// Obstacle recovery is checked only when no boss recovery happened and the section has an
		// obstacle event.
		if((false == isRecover) && (null != eventParam))
		{
			Hashtable encountWorks = null;
			ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
			{
				WebApiClient client = (WebApiClient)sender;
				// Unlike the boss query, this request is scoped by quest type and quest id.
				client.getQuestEncountWorks(param.getType(), param.questId_, delegate(object result)
				{
					encountWorks = (Hashtable)result;
				});
			});
			while(null == encountWorks)
			{
				yield return null;
			}
			
			bool isObstacleRecoverResult = this.isObstacleRecover(encountWorks);
			if(isObstacleRecoverResult)
			{
				lastEventId_ = (int)QuestAreaTableAccessor.EventType.obstacle;
				// As in the boss case, the next background is cached for one read.
				bgNameCache_ = getNextBGImageName();
				
				Hashtable obstacleTable = (Hashtable)encountWorks["obstacle"];
				Hashtable info = (Hashtable)obstacleTable[param.getType()];
				
				// Fills the key count, the key cost and the obstacle message from the server
				// record, the same way a live obstacle step does.
				setEventObstacleData(info);

				isRecover = true;
			}
		}

		// The punish script is looked up only when neither recovery applied.
		if(false == isRecover)
		{
			Hashtable punishTable = null;
			// A separate finish flag is used because the response itself may be null, which a null
			// check could not tell apart from "still waiting".
			bool isApiFinish = false;
			ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
			{
				WebApiClient client = (WebApiClient)sender;

				client.getQuestBossPunish(param.getType(), param.questId_, param.chapterId_, param.areaId_, param.step_,
				delegate(object res)
				{
					punishTable = (Hashtable)res;
					isApiFinish = true;
				});
			});
			while(false == isApiFinish)
			{
				yield return null;
			}
			// おしおきスクリプトがあるかチェック
			if(null != punishTable
			&& 0 < punishTable.Count)
			{
				punishScriptName_ = (string)punishTable["script"];
				// A missing script or "none" is stored as an empty string, which
				// getPunishScriptName then hands to scripts.
				if(null == punishScriptName_
				|| "none" == punishScriptName_)
				{
					punishScriptName_ = string.Empty;
				}
				else
				{
					isRecover = true;
				}
			}
		}

		//  レジューム用にクエスト画面での「戻る」無効
		hudController_.setup(sectionId_);

		// レターボックスマスク読み込み
		GameObject letterBoxMask = UnityEngine.Object.Instantiate(SceneResources.load<GameObject>(letterBoxMaskAssetName_g)) as GameObject;
		// Parenting the mask under the root also makes the early-return check at the top find it
		// on later calls.
		letterBoxMask.transform.parent = root.transform;
		letterBoxMask.transform.localPosition = Vector3.zero;
		Camera currentCamera = null;
		// Uses the first direct child of the root that carries a Camera; deeper cameras are not
		// searched.
		foreach(Transform child in root.transform)
		{
			currentCamera = child.gameObject.GetComponent<Camera>();
			if(currentCamera)
			{
				break;
			}
		}
		// Without a camera the mask bars are left with their default placement and size.
		if(currentCamera)
		{
			EZScreenPlacement upPlacement = letterBoxMask.transform.FindChild("upLayout").GetComponent<EZScreenPlacement>();
			upPlacement.SetCamera(currentCamera);
			PackedSprite psUp = upPlacement.transform.FindChild("up").GetComponent<PackedSprite>();
			// Stretches the top bar to the configured screen width while keeping its height; the
			// bottom bar gets the same treatment.
			psUp.SetSize(ServiceLocator<Configs>.Instance.ScreenWidth, psUp.height);

			EZScreenPlacement downPlacement = letterBoxMask.transform.FindChild("downLayout").GetComponent<EZScreenPlacement>();
			downPlacement.SetCamera(currentCamera);
			PackedSprite psDown = downPlacement.transform.FindChild("down").GetComponent<PackedSprite>();
			psDown.SetSize(ServiceLocator<Configs>.Instance.ScreenWidth, psDown.height);
		}

		// 遷移効果用のレイアウト登録
		transitionEffect_ = new GameObject().AddComponent<QuestTransitionEffect>();
		// The transition effect lives under the layout root; stepNext plays and stops it around
		// each step move.
		transitionEffect_.transform.parent   = root.transform;
		transitionEffect_.transform.localPosition = new Vector3(0.0f, 0.0f, 360.0f);

		//	現在のクエストステップを近い場所に配置する
		hudController_.setStep(param.step_, -1.0, sectionId_);

		// クエスト画面で使用する「素材画像」「探索画像」のキャッシュ削除
		cache.clearCCHAssetCache();
	}
	
	/// <summary>
	/// ステップイベント情報（都度、取得先条件）
	/// </summary>
	private string targetCharacterName_ = string.Empty;
	
	/// <summary>
	/// ステップイベント情報（リンク先クエスト名）
	/// </summary>
	private string targetName_ = string.Empty;

	/// <summary>
	/// ステップイベント情報（リンク先プレイヤーID）
	/// </summary>
	private string targetPlayerId_ = string.Empty;
	
	/// <summary>
	/// ステップイベント情報（メッセージ）
	/// </summary>
	private string targetMessage_ = string.Empty;
	
	/// <summary>
	/// キャッシュ用背景キャラクター名
	/// </summary>
	private String bgNameCache_ = String.Empty;

	/// <summary>
	/// 直前に再生したスクリプト名
	/// </summary>
	private string lastScriptName_ = string.Empty;

	/// <summary>
	/// イベント用レベル
	/// </summary>
	private int targetLevel_ = 1;

	/// <summary>
	/// 宝箱を開けるのに必要なキー数
	/// </summary>
	private int treasureBoxKeyCount_;

	/// <summary>
	/// イベント用宝箱鍵アイテムID
	/// </summary>
	private string treasureBoxKeyId_ = string.Empty;
	
	/// <summary>
	/// イベント用宝箱鍵コスト
	/// </summary>
	private int treasureBoxKeyCost_ = 1;

	/// <summary>
	/// イベント用宝箱報酬ID
	/// </summary>
	private int treasureId_ = -1;

	/// <summary>
	/// イベント用報酬ID
	/// </summary>
	private string rewardId_ = string.Empty;
	
	/// <summary>
	/// 罰ゲームスクリプト
	/// </summary>
	private string punishScriptName_ = string.Empty;

	#region Responder
	/// <summary>
	/// ステップイベント情報ハッシュなどをテーブル、オブジェクトに各部反映しておく
	/// </summary>
	/// <param name="table">変更先ハッシュ</param>
	/// <param name="isRecoveryMode">リカバリーモードならtrue</param>
	private string processStepEvent(Hashtable table, bool isRecoveryMode)
	{
		// 初期化
		targetCharacterName_ = string.Empty;
		// Clears the previous step's target before any event parser runs, so an event that sets
		// nothing leaves these empty.
		targetName_ = string.Empty;
		// Clearing the reward tables first means a response without bonus or reward data does not
		// keep the previous step's rewards.
		chapterRewardInfo_ = areaRewardInfo_ = completeRewardInfo_ = rewardInfo_ = null;
		
		// Saved so that a new QuestScriptCommand can replay this response in recovery mode.
		Singleton<QuestDataCache>.Instance.LastExecuteData = table;
		
		// 報酬情報ハッシュの書き出し
		rewardInfo_ = (Hashtable)table["rewardInfo"];

		// アイテム受け取りBOX送りハッシュ
		toInboxHash_ = areaToInboxHash_ = chapterToInboxHash_ = bonusToInboxHash_ = null;
		// toInbox is optional; when present, only its "reward" and "bonus" sub-tables are used.
		if(table.ContainsKey("toInbox"))	// 安全策
		{
			Hashtable toInboxHash = (Hashtable)table["toInbox"];
			if(toInboxHash.ContainsKey("reward"))
			{
				this.toInboxHash_ = (Hashtable)toInboxHash["reward"];
			}
			if(toInboxHash.ContainsKey("bonus"))
			{
				this.bonusToInboxHash_ = (Hashtable)toInboxHash["bonus"];
			}
		}

		// Bonus rewards are stored in completeRewardInfo_, which playItemGainDemo later shows
		// through playItemGainResult.
		if(table.ContainsKey("bonusInfo"))
		{
			this.completeRewardInfo_ = (Hashtable)table["bonusInfo"];
		}

		// In recovery mode the saved step position is already current, so step and section
		// counters are not advanced a second time.
		if(!isRecoveryMode)
		{
			// ステップ系情報ハッシュの読出
			HashAccessor executeInfo = new HashAccessor((Hashtable)table["executeInfo"]);
			updateStep(executeInfo);
		}

		// イベント系情報ハッシュの読出
		HashAccessor eventInfo = new HashAccessor((Hashtable)table["eventInfo"]);
		// Stored before updateEvent runs, so the event parsers and the check below see the new
		// type.
		lastEventId_ = eventInfo.getInt("eventType");
		// Runs the type's parser and returns the event script name, with "none" turned into an
		// empty string.
		string eventScriptName = updateEvent(eventInfo);
		
		// ステップ情報読み込み後検査
		if(eventScriptName != string.Empty)
		{
			// 必要な情報が取得できたかチェック
			switch((QuestAreaTableAccessor.EventType)lastEventId_)
			{
			case QuestAreaTableAccessor.EventType.character:
			case QuestAreaTableAccessor.EventType.friend:
			case QuestAreaTableAccessor.EventType.enemy:
			case QuestAreaTableAccessor.EventType.boss:
			case QuestAreaTableAccessor.EventType.raidBoss:
			case QuestAreaTableAccessor.EventType.playerBattle:
				// For these types a script that will run needs a character name to show; a missing
				// name is logged and the editor is paused with Debug.Break.
				if(targetCharacterName_ == string.Empty)
				{
					Debug.LogError("need reward or monster: not found targetName, EventType:" + lastEventId_);
					Debug.Break();
				}
				break;
			default:
				break;
			}
		}
		
		// An empty result means the step has no event script.
		return eventScriptName;
	}

	/// <summary>
	/// 空実装
	/// </summary>
	private void onEventNop(Hashtable table)
	{
	}

	/// <summary>
	/// キャラクタ取得時のパース
	/// </summary>
	private void onEventCharactor(Hashtable table)
	{
		// Reset so a reward list without any character item leaves no stale name.
		targetCharacterName_ = string.Empty;

		// Without reward info there is nothing to derive a character from, so the target stays
		// empty.
		if(null == rewardInfo_)
		{
			return;
		}
		
		ItemsTableAccessor	itemsTable = Singleton<ItemsTableAccessor>.Instance;
		CharacterTableAccessor	characterTable = Singleton<CharacterTableAccessor>.Instance;
		
		// Scans the reward items; the first one whose category is "character" supplies the target,
		// and the loop ends after it.
		foreach(DictionaryEntry kv in rewardInfo_)
		{
			string itemId = (string)kv.Key;
			
			string category = itemsTable.getCategory(itemId);
			if(category != "character")
			{
				continue;
			}
			
			// For a character item, the parameter id is the character id used by the character
			// table.
			string characterId = itemsTable.getParameterId(itemId);
			
			// characterId から charaName 取得
			// imageName のみのテーブルから取得のためこの実装しか無い
			string imageName = characterTable.getImageName(characterId, 1, imageNameSufix_g);
			
			// imageName から characterName 切り出し
			string cnaName = string.Empty;
			// The character name is cut out of the image name, because this is the only source of
			// it.
			QuestDataCache.getCharacterNameToImageName(imageName, ref targetCharacterName_, ref cnaName);

			targetName_ = characterTable.getName(characterId);

			// Cleared before the voice setting check, so with voices off playGetCharacterVoice
			// finds nothing to play.
			getCharaVoice_ = null;

			Configs config = ServiceLocator<Configs>.Instance;
			if(Configs.SwitchType.Off == config.VoiceSetting)
			{
				break;
			}
			string defVoice = characterTable.getDefaultVoice(characterId);
			VoiceTableAccessor.VoiceScene voiceScene = VoiceTableAccessor.VoiceScene.Appearance;
			ArrayList voices = Singleton<VoiceTableAccessor>.Instance.getVoiceFileNames(defVoice, voiceScene);
			// A character without voice files for the appearance scene gets no voice.
			if (voices == null){break;}

			Debug.Log("voice id : " + defVoice + " type:" + voiceScene.ToString());
			
			// Random.Range with int bounds excludes the upper bound, so with 3 files the index is
			// 0, 1 or 2.
			int index = UnityEngine.Random.Range(0, voices.Count);
			string path = (string)voices[index];

			// The clip arrives asynchronously; until the callback runs, getCharaVoice_ stays null
			// and playGetCharacterVoice plays nothing.
			ServiceLocator<AsyncAssetLoader>.Instance.load(AssetPathConverter.convertUnity3dUrl(path), path, "quest", delegate(AudioClip result)
			{
				getCharaVoice_ = result;
			});
			break;
		}
	}

	/// <summary>
	/// フレンド取得時のパース
	/// </summary>
	private void onEventFriend(Hashtable table)
	{
		// Reads the friend record from the step response; an empty record leaves the target empty,
		// which processStepEvent's check then reports.
		Hashtable friendInfo = (Hashtable)table["friendInfo"];
		if(0 == friendInfo.Count)
		{
			return;
		}
		
		// The character name derived from the friend record is converted the same way as image
		// names from the tables.
		string characterName = QuestDataCache.getCharacterName(friendInfo);
		string cnaName = string.Empty;
		QuestDataCache.getCharacterNameToImageName(characterName, ref this.targetCharacterName_, ref cnaName);
		
		this.targetName_ = (string)friendInfo["name"];

		// Read by openFriendWindow. processStepEvent does not reset it, so it holds the last
		// friend's id until another friend event replaces it.
		this.targetPlayerId_ = (string)friendInfo["playerId"];

		this.targetMessage_ = (string)friendInfo["message"];
	}
	
	/// <summary>
	/// PvP取得時のパース
	/// </summary>
	private void onEventPlayerBattle(Hashtable table)
	{
		// Player-battle events carry their opponent in encountInfo instead of friendInfo.
		Hashtable encountInfo = (Hashtable)table["encountInfo"];

		string characterName = QuestDataCache.getCharacterName(encountInfo);
		string cnaName = string.Empty;
		QuestDataCache questDataCache = Singleton<QuestDataCache>.Instance;
		QuestDataCache.getCharacterNameToImageName(characterName, ref targetCharacterName_, ref cnaName);
		// Copies the event type and the opponent's player id into the shared cache so they remain
		// available after this step.
		questDataCache.lastEventId_ = lastEventId_;
		questDataCache.friendId_ = (string)encountInfo["playerId"];
		
		targetName_ = (string)encountInfo["name"];
		// Shown to scripts through quest_getTargetMessage.
		targetMessage_ = (string)encountInfo["message"];
	}
	
	/// <summary>
	/// 敵取得時のパース
	/// </summary>
	private void onEventEnemy(Hashtable table)
	{
		Hashtable encountInfo = (Hashtable)table["encountInfo"];
		
		// The monster id keys the image and name lookups in the monster table.
		string monsterId = (string)encountInfo["monsterId"];
		
		MonsterTableAccessor monsterTable = Singleton<MonsterTableAccessor>.Instance;
		
		// characterId から charaName 取得
		// imageName のみのテーブルから取得のためこの実装しか無い
		string imageName = Singleton<MonsterTableAccessor>.Instance.getImageName(monsterId, 1, imageNameSufix_g);
		
		// imageName から characterName 切り出し
		string cnaName = string.Empty;
		
		QuestDataCache questDataCache = Singleton<QuestDataCache>.Instance;
		
		// Fills targetCharacterName_ from the monster image name.
		QuestDataCache.getCharacterNameToImageName(imageName, ref targetCharacterName_, ref cnaName);
		
		// Stored for skipBattleScene, which sends it with the skipped battle request.
		questDataCache.EncountId = (int)(double)encountInfo["encountId"];

		targetName_ = monsterTable.getName(monsterId);
	}

	/// <summary>
	/// レイドボス取得時のパース
	/// </summary>
	private void onEventRaidBoss(Hashtable table)
	{
		Hashtable encountInfo = (Hashtable)table["encountInfo"];
		
		// Raid bosses are looked up in their own table rather than the monster table.
		string monsterId = (string)encountInfo["monsterId"];
		
		RaidBossTableAccessor	raidBossTable = Singleton<RaidBossTableAccessor>.Instance;
		string imageName = raidBossTable.getImageName(monsterId, 1, imageNameSufix_g);
		
		// imageName から characterName 切り出し
		string cnaName = string.Empty;
		
		QuestDataCache questDataCache = Singleton<QuestDataCache>.Instance;
		QuestDataCache.getCharacterNameToImageName(imageName, ref targetCharacterName_, ref cnaName);

		int pointCost = Singleton<RaidBossTableAccessor>.Instance.getPlayerPointCost(monsterId);
		// Pairs the server's entry table with the normal point cost; checkBattleActionPoint and
		// the raid transitions read this pair.
		questDataCache.RaidBossEntry = new KeyValuePair<Hashtable, int>((Hashtable)encountInfo["entry"], pointCost);
		questDataCache.RaidBossId = monsterId;

		targetName_ = raidBossTable.getName(monsterId);

		// Read by getRaidBossMessage together with targetName_.
		targetLevel_ = (int)(double)encountInfo["monsterLevel"];

		// Cleared before the voice setting check so a previous boss's clip cannot be replayed.
		raidBossVoice_ = null;
		Configs config = ServiceLocator<Configs>.Instance;
		if(Configs.SwitchType.Off == config.VoiceSetting)
		{
			return;
		}
		string defVoice = raidBossTable.getVoiceName(monsterId);
		VoiceTableAccessor.VoiceScene voiceScene = VoiceTableAccessor.VoiceScene.RaidBossEncount;
		ArrayList voices = Singleton<VoiceTableAccessor>.Instance.getVoiceFileNames(defVoice, voiceScene);
		if (voices != null)
		{
			// Picks one of the encounter voices at random; the upper bound of Random.Range is
			// exclusive.
			int index = UnityEngine.Random.Range(0, voices.Count);
			string path = (string)voices[index];
			
			// Loaded under the "raidboss" group; playRaidBossVoice stays silent until this
			// callback has set the clip.
			ServiceLocator<AsyncAssetLoader>.Instance.load(AssetPathConverter.convertUnity3dUrl(path), path, "raidboss", delegate(AudioClip result)
			{
				raidBossVoice_ = result;
			});
		}
		Debug.Log("onEventRaidBoss()");
	}
	
	/// <summary>
	/// 宝箱取得時のパース
	/// </summary>
	private void onEventTreasureBox(Hashtable table)
	{
		Hashtable treasureInfo = (Hashtable)table["treasureInfo"];
		// The owned key count and the required key count are checked by checkTreasureBoxKeyCount;
		// with 2 owned and 3 required, the player is shown the missing-key dialog.
		this.treasureBoxKeyId_			= (string)treasureInfo["keyItemId"];
		this.treasureBoxKeyCount_		= (int)(double)treasureInfo["haveCount"];
		this.treasureBoxKeyCost_			= (int)(double)treasureInfo["keyItemCount"];

		// treasureId_ and the key fields are sent back in openTreasureBox; rewardId_ opens the
		// reward info page.
		this.treasureId_				= (int)(double)treasureInfo["treasureId"];
		this.rewardId_					= (string)treasureInfo["rewardId"];
	}

	/// <summary>
	/// 障害物アイテム名取得
	/// </summary>
	private string getObstacleItemName(string category, string type)
	{
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;

		string	itemName = string.Empty;
		
		// Category and type pick a message key or a potion name; any other combination returns an
		// empty name.
		switch(category)
		{
		case "resource":
			switch(type)
			{
			case "gold":
				itemName = messageTable.getMessage("SYSTEM_MSG_GOLD");
				break;
			case "food":
				itemName = messageTable.getMessage("SYSTEM_MSG_FOOD");
				break;
			case "wood":
				itemName = messageTable.getMessage("SYSTEM_MSG_WOOD");
				break;
			case "iron":
				itemName = messageTable.getMessage("SYSTEM_MSG_IRON");
				break;
			default:
				break;
			}
			break;
		case "potion":
			PotionTableAccessor potionTable = Singleton<PotionTableAccessor>.Instance;
			// Potion names come from the potion table, keyed by the type string.
			itemName = potionTable.getName(type);
			break;
		case "soul":
			switch(type)
			{
			case "purple":
				itemName = messageTable.getMessage("ONIKUJI_MSG_SOUL_PURPLE");
				break;
			case "red":
				itemName = messageTable.getMessage("ONIKUJI_MSG_SOUL_RED");
				break;
			case "green":
				itemName = messageTable.getMessage("ONIKUJI_MSG_SOUL_GREEN");
				break;
			case "blue":
				itemName = messageTable.getMessage("ONIKUJI_MSG_SOUL_BLUE");
				break;
			case "yellow":
				itemName = messageTable.getMessage("ONIKUJI_MSG_SOUL_YELLOW");
				break;
			case "black":
				itemName = messageTable.getMessage("ONIKUJI_MSG_SOUL_BLACK");
				break;
			case "white":
				itemName = messageTable.getMessage("ONIKUJI_MSG_SOUL_WHITE");
				break;
			default:
				break;
			}
			break;
		default:
			break;
		}
		
		// Returns an empty string when nothing matched, so the formatted message then shows no
		// item name.
		return itemName;
	}

	/// <summary>
	/// イベント障害物情報取得
	/// </summary>
	private void setEventObstacleData(Hashtable table)
	{
		// Obstacles reuse the treasure-box key fields for owned and required amounts, so
		// checkTreasureBoxKeyCount and the key getters also serve obstacles.
		treasureBoxKeyCount_			= (int)(double)table["amount"];
		treasureBoxKeyCost_			= (int)(double)table["needAmount"];
		string	category = (string)table["category"];
		string	type = (string)table["type"];
		
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;

		string	itemName = this.getObstacleItemName(category, type);
		// The format arguments are, in order, the item name, the required amount and the owned
		// amount.
		targetMessage_ = string.Format(messageTable.getMessage("QUEST_MSG_OBSTACLE_MAIN"), itemName, treasureBoxKeyCost_, treasureBoxKeyCount_);
	}

	/// <summary>
	/// グレード障害物情報取得
	/// </summary>
	private void setEventGradeData(Hashtable table)
	{
		// Grades also reuse the key fields for owned and required amounts.
		treasureBoxKeyCount_			= (int)(double)table["amount"];
		treasureBoxKeyCost_				= (int)(double)table["needAmount"];
		string	category = (string)table["category"];
		int		type = (int)(double)table["type"];
		
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		
		// The grade type is 1-based in blocks of ten: type 23 gives group (23-1)/10 = 2 and
		// message key QUEST_MSG_GRADE_2.
		string	gradeName = messageTable.getMessage("QUEST_MSG_GRADE_" + (((type - 1) / 10).ToString()));
		// The level within the group: type 23 gives (22 % 10) + 1 = 3, and type 10 gives level 10
		// of group 0.
		int		gradeLv = (((type - 1) % 10) + 1);
		
		// Format arguments are grade name, grade level, required amount and owned amount.
		targetMessage_ = string.Format(
			messageTable.getMessage("QUEST_MSG_OBSTACLE_GRADE"), 
			gradeName, gradeLv, treasureBoxKeyCost_, treasureBoxKeyCount_);
	}

	/// <summary>
	/// 障害物の場合のパース
	/// </summary>
	private void onEventObstacle(Hashtable table)
	{
		Hashtable obstacleInfo = (Hashtable)table["obstacleInfo"];
		// A missing or empty obstacle record leaves the key fields and the message from the
		// previous event.
		if(null == obstacleInfo
		|| (0 == obstacleInfo.Count))
		{
			return;
		}
		
		this.setEventObstacleData(obstacleInfo);
	}
	
	/// <summary>
	/// グレードの場合のパース
	/// </summary>
	private void onEventGrade(Hashtable table)
	{
		Hashtable obstacleInfo = (Hashtable)table["obstacleInfo"];
		// Same guard as onEventObstacle; grade data is only parsed when the record has entries.
		if(null == obstacleInfo
		|| (0 == obstacleInfo.Count))
		{
			return;
		}
		
		this.setEventGradeData(obstacleInfo);
	}

	/// <summary>
	/// 取得中のクエストイベント種別の取得
	/// </summary>
	/// <returns>クエストイベント種別</returns>
	private int getLastEventId()
	{
		return lastEventId_;
	}

	/// <summary>
	/// 取得済のイベント情報により再生対象イベント名の取得
	/// </summary>
	private string updateEvent(HashAccessor info)
	{
		// The event type number from the server is cast straight to the enum without a range
		// check.
		QuestAreaTableAccessor.EventType eventType = (QuestAreaTableAccessor.EventType)info.getInt("eventType");

		QuestDataCache questDataCache = Singleton<QuestDataCache>.Instance;
		// The shared cache gets the same event type, so other screens can read it.
		questDataCache.lastEventId_ = info.getInt("eventType");

		// Runs the per-type parser with the whole event hash; it fills the target fields that the
		// getters expose.
		this.eventFunctions_[eventType](info.Hashtable);

		string eventName = info.getString("eventScript");
		// "none" and an empty name both mean no event script.
		if(string.Empty == eventName
		|| "none" == eventName)
		{
			eventName = string.Empty;
		}

		return eventName;
	}

	/// <summary>
	/// 現在のステップ位置をパラメータクラスへ反映
	/// </summary>
	private void updateStep(HashAccessor info)
	{
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		QuestDataCache.ProgressParameter param = cache.QuestParameter;

		// The previous step is kept so the section offset can be moved by the difference.
		int beforeStep = param.step_; // 遷移バリデーション用に以前のステップを保存
		param.step_ = info.getInt("step");
		// Reset on every update; it becomes true only when this update rolls into a new section or
		// checkAreaComplite marks the area done.
		this.isSectionBorder_ = false;

		QuestAreaTableAccessor areaTable = Singleton<QuestAreaTableAccessor>.Instance;
		// The step count of the section being left is fetched before sectionId_ may advance.
		int nextSectionStepCount = areaTable.getStepCount((QuestIndexTableAccessor.Type)param.type_, param.questId_, param.chapterId_, param.areaId_, sectionId_);
		if (beforeStep != param.step_)
		{
			// The offset moves by the step difference, e.g. from step 5 to step 6 it moves by 1.
			int incrimentalStep = param.step_ - beforeStep;
			sectionStep_ += incrimentalStep;
			// Only one section boundary is crossed per update. If the section has 4 steps and
			// sectionStep_ reaches 4, it becomes 0 and sectionId_ advances by one. A step count of
			// 0 or less never rolls the section over.
			if (sectionStep_ >= nextSectionStepCount && nextSectionStepCount > 0)
			{
				// Keeps the remainder, so an offset of 5 in a 4-step section becomes 1 in the next
				// section.
				sectionStep_ -= nextSectionStepCount;
				sectionId_++;
				isSectionBorder_ = true;
			}
			// Completion is rechecked only when the step actually changed.
			checkAreaComplite();
		}

		// Negative mission points are shown as 0 on the HUD.
		double missionPoint = info.get<double>("missionPoint");
		// The server time from the response sets the shared clock.
		ServiceLocator<ClockTimer>.Instance.Sec = info.getLong("now");

		hudController_.setStep(param.step_, missionPoint < 0.0 ? 0.0 : missionPoint, sectionId_);
	}

	/// <summary>
	/// 指定したエンティティに対してステップ遷移アニメーションを再生する
	/// </summary>
	/// <param name="prevId">遷移元エンティティId</param>
	/// <param name="nextId">遷移先エンティティId</param>
	private void playTransitionEffect(uint prevId, uint nextId)
	{
		// An id of 0 means there is no tile being left, so no animation is played.
		if(prevId == 0)
		{
			return;
		}

		// Missing entities or entities that are not sprites end the method without hiding
		// anything, so stepNext's later setVisible(nextId, true) has nothing to undo.
		EffectiveEntity prevEntity = layouter_.getEntity(prevId);
		if(null == prevEntity)
		{
			return;
		}
		EffectiveSprite prev = prevEntity.Entity as EffectiveSprite;
		if(null == prev)
		{
			return;
		}

		EffectiveEntity nextEntity = layouter_.getEntity(nextId);
		if(null == nextEntity)
		{
			return;
		}
		EffectiveSprite next = nextEntity.Entity as EffectiveSprite;
		if(null == next)
		{
			return;
		}

		// The player node is handed to the effect together with both tile images.
		Transform player = layouter_.findNode(playerNodeName_g);

		// Both real tiles are hidden while the effect draws their images; stepNext makes nextId
		// visible again when the effect stops.
		layouter_.setVisible(prevId, false);
		layouter_.setVisible(nextId, false);
		transitionEffect_.play(prev.Image, next.Image, player.gameObject);
	}

	/// <summary>
	/// イベント通知演出を再生するイベントか判定する
	/// </summary>
	/// <param name="eventId">クエストイベント情報ID</param>
	/// <returns>再生するならtrue</returns>
	private bool isPlayEventNoticeEffect(int eventId)
	{
		// Only the combat encounters enemy, boss and raid boss get the notice effect.
		switch((QuestAreaTableAccessor.EventType)eventId)
		{
		case QuestAreaTableAccessor.EventType.enemy:
		case QuestAreaTableAccessor.EventType.boss:
		case QuestAreaTableAccessor.EventType.raidBoss:
			return true;
		default:
			break;
		}
		return false;
	}

	/// <summary>
	/// ステップ移動実行
	/// </summary>
	/// <param name="prevId">遷移元エンティティId</param>
	/// <param name="nextId">遷移先エンティティId</param>
	private IEnumerator stepNext(uint prevId, uint nextId)
	{
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;

		// Keeps the previous step's script cached, so the asset unloading below does not remove
		// it.
		cache.cacheScript(lastScriptName_); // 直前に取得したスクリプトをキャッシュに維持
		string bgImageName = getNextBGImageName();
		// The next background is computed from the section position before this step's response
		// updates it, and is kept out of the unload.
		cache.saveBgAssetCache(bgImageName); // 背景アセットをアンキャッシュの対象から外す

		// ステップお見合いページ移動用の遅延ロード
		Hashtable res = null;
		// The step request is queued first, so the transition effect and sound below play while
		// the server answers.
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			// クエストステップ遷移運営API実行
			WebApiClient client = (WebApiClient)sender;
			QuestDataCache.ProgressParameter param = Singleton<QuestDataCache>.Instance.QuestParameter;
			client.executeQuest(param.getType(), param.questId_, param.chapterId_, 
				param.areaId_,
				delegate(object result)
			{
				res = (Hashtable)result;
				// Counts completed step calls; transitionBattle and the other transitions run
				// their own stepNext(0, 0) only while this is 0.
				++stepCount_;
			});
		});

		// With a previous tile the move animation and ground sound start at once; for stepNext(0,
		// 0) both are skipped.
		if(prevId != 0)
		{
			playTransitionEffect(prevId, nextId);
			playQuestButtonSE();
		}

		// Drops unused assets while waiting for the response.
		ServiceLocator<AssetCache>.Instance.unloadFlush(); // 使って無いアイテムを削除

		//遅延ロード済みのスクリプトをパース
		while(res == null)
		{
			yield return null;
		}

		// api結果反映
		string eventScriptName = processStepEvent(res, false);

		// The notice effect plays only for an animated move into a combat event that has a script.
		if(prevId != 0 && isPlayEventNoticeEffect(getLastEventId()) && eventScriptName != string.Empty)
		{
			playEventNotice();
		}

		if(prevId != 0)
		{
			// BGM is compared by id; the same id keeps playing without a restart.
			string currentBGMName = ServiceLocator<SoundPlayer>.Instance.BgmId;
			string nextBGMName = getBGMName();
			Debug.Log("BGM:" + currentBGMName + " -> " + nextBGMName);
			if(currentBGMName != nextBGMName)
			{
				// An empty BGM name for the new step fades the music out over 0.5 seconds; any
				// other name is streamed in with the same fade.
				if(nextBGMName == string.Empty)
				{
					ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.5f);
				}
				else
				{
					ServiceLocator<SoundPlayer>.Instance.bgmPlayStream(nextBGMName, 0.5f);
				}
			}
		}

		// 遷移効果の終了待ち
		if(prevId != 0)
		{
			// The stop callback may never arrive, so the wait below also ends after 5 real
			// seconds.
			bool isStop = false;
			float started = Time.realtimeSinceStartup;
			transitionEffect_.stop(delegate()
			{
				// Sets the flag and shows the new tile as soon as the effect reports that it
				// stopped.
				isStop = true;
				layouter_.setVisible(nextId, true);
			});

			while(false == isStop
			&& (Time.realtimeSinceStartup < (started + 5.0f)))
			{
				yield return null;
			}
			// Shown here as well, so the new tile is visible even when the wait ended on the 5
			// second limit.
			layouter_.setVisible(nextId, true);
			// 終了前にエフェクト参照を解除しておく
			transitionEffect_.clear();
		}

		// 直前に取得したスクリプトを記憶する
		lastScriptName_ = eventScriptName;

		// The last yielded value is the event script name; callers such as transitionBattle drive
		// this coroutine and ignore it.
		yield return eventScriptName;
	}
	#endregion -- Responder --

	/// <summary>
	/// アバター名を取得
	/// </summary>
	/// <returns>アバター名</returns>
	private string getMyAvatorName()
	{
		// The avatar name is read from the shared quest cache; transitionRaidBoss clears it to an
		// empty string.
		return Singleton<QuestDataCache>.Instance.PlayerAvatarName;
	}

	/// <summary>
	/// アバター牢名を取得
	/// </summary>
	/// <returns>アバター牢名</returns>
	private string getMyAvatorPlateName()
	{
		return Singleton<QuestDataCache>.Instance.PlayerAvatarNamePlateName;
	}

	/// <summary>
	/// 取得済のイベント情報により取得先条件名を取得
	/// </summary>
	/// <returns>取得先条件名</returns>
	private string getTargetCharacterName()
	{
		// Set by the event parsers and by boss recovery in startQuest.
		return targetCharacterName_;
	}
	
	/// <summary>
	/// 取得済のイベント情報によりリンク先プレイヤー名を取得
	/// </summary>
	/// <returns>クエスト名</returns>
	private string getTargetName()
	{
		return targetName_;
	}

	/// <summary>
	/// BG用キャラクター名を取得
	/// </summary>
	/// <returns>BG用キャラクター名</returns>
	private string getBGImageName()
	{
		// A one-shot override: the cached name is returned once and then cleared, so the next call
		// falls back to the table lookup.
		if(string.Empty != bgNameCache_)
		{
			string bgName = bgNameCache_;
			bgNameCache_ = string.Empty;
			return bgName;
		}

		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		QuestDataCache.ProgressParameter param = cache.QuestParameter;
		QuestAreaTableAccessor areaTable = Singleton<QuestAreaTableAccessor>.Instance;

		// Looks up the section that holds step_ - 1; with step_ 5 the background belongs to the
		// section of step 4.
		int sectionStep = param.step_ - 1;

		int sectionId = areaTable.getSectionId((QuestIndexTableAccessor.Type)param.type_, param.questId_, param.chapterId_, 
			param.areaId_, ref sectionStep);
		
		// Only the section id from the lookup is used; the rewritten sectionStep is discarded.
		return areaTable.getBgImage((QuestIndexTableAccessor.Type)param.type_, 
			param.questId_, param.chapterId_, param.areaId_, sectionId);
	}

	/// <summary>
	/// BGM名を取得
	/// </summary>
	/// <returns>BGM名</returns>
	private string getBGMName()
	{
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		QuestDataCache.ProgressParameter param = cache.QuestParameter;
		QuestAreaTableAccessor areaTable = Singleton<QuestAreaTableAccessor>.Instance;

		// Same section lookup as getBGImageName, based on step_ - 1.
		int sectionStep = param.step_ - 1;

		int sectionId = areaTable.getSectionId((QuestIndexTableAccessor.Type)param.type_, param.questId_, param.chapterId_,
		                                       param.areaId_, ref sectionStep);

		// At step 0 the area's entry BGM is used instead of the section's regular BGM.
		if (param.step_ == 0)
		{
			return areaTable.getInBgm((QuestIndexTableAccessor.Type)param.type_,
				param.questId_, param.chapterId_, param.areaId_, sectionId);
		}

		return areaTable.getBgm((QuestIndexTableAccessor.Type)param.type_, 
			param.questId_, param.chapterId_, param.areaId_, sectionId);
	}

	/// <summary>
	/// 濾過前BG用キャラクター名を取得
	/// </summary>
	/// <returns>BG用キャラクター名</returns>
	private string getNextBGImageName()
	{
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		QuestDataCache.ProgressParameter param = cache.QuestParameter;
		QuestAreaTableAccessor areaTable = Singleton<QuestAreaTableAccessor>.Instance;

		// Starts from the current section and moves one section forward when the offset has
		// reached its step count.
		int backGroundSectionId = sectionId_;
		int sectionStepCount = areaTable.getStepCount((QuestIndexTableAccessor.Type)param.type_, param.questId_, param.chapterId_, param.areaId_, backGroundSectionId);
		int nextSectionStepCount = sectionStep_;
		// With a 4-step section and sectionStep_ 4, the next section's background is returned; a
		// count of 0 or less never moves forward.
		if (nextSectionStepCount >= sectionStepCount && sectionStepCount > 0)
		{
			backGroundSectionId++;
		}
		return areaTable.getBgImage((QuestIndexTableAccessor.Type)param.type_, 
			param.questId_, param.chapterId_, param.areaId_, backGroundSectionId);
	}
	
	/// <summary>
	/// 開始スクリプト名を取得
	/// </summary>
	/// <returns>スクリプト名</returns>
	private string getStartScriptName()
	{
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		QuestDataCache.ProgressParameter param = cache.QuestParameter;

		// A start script exists only at step 0; any later step returns an empty name.
		if(0 != param.step_)
		{
			return string.Empty;
		}
		

		QuestAreaTableAccessor areaTable = Singleton<QuestAreaTableAccessor>.Instance;

		string startScriptName = areaTable.getStartScript((QuestIndexTableAccessor.Type)param.type_, param.questId_,
			param.chapterId_, param.areaId_);

		// The table value "none" is turned into an empty name for scripts.
		if("none" == startScriptName)
		{
			return string.Empty;
		}
		
		return startScriptName;
	}
	
	/// <summary>
	/// 完了スクリプト名を取得
	/// </summary>
	/// <returns>スクリプト名</returns>
	private string getEndScriptName()
	{
		// With no completion recorded there is no end script.
		if((int)QuestDataCache.CompleteType.none == getAreaCompleteType())
		{
			return string.Empty;
		}

		QuestDataCache	questDataCache = Singleton<QuestDataCache>.Instance;

		QuestDataCache.ProgressParameter param = Singleton<QuestDataCache>.Instance.QuestParameter;

		QuestAreaTableAccessor areaTable = Singleton<QuestAreaTableAccessor>.Instance;

		string endScriptName = areaTable.getEndScript((QuestIndexTableAccessor.Type)param.type_, param.questId_, param.chapterId_, param.areaId_);
		// As with the start script, "none" becomes an empty name.
		if("none" == endScriptName)
		{
			return string.Empty;
		}
		
		return endScriptName;
	}

	/// <summary>
	/// 罰ゲームスクリプト名を取得
	/// </summary>
	/// <returns>スクリプト名</returns>
	private string getPunishScriptName()
	{
		// One-shot: the name is handed out once and cleared, so a second call returns an empty
		// string until startQuest sets it again.
		string punishScriptName = punishScriptName_;
		punishScriptName_ = string.Empty;
		return punishScriptName;
	}
	
	/// <summary>
	/// エリアクリア時の報酬を取得
	/// </summary>
	private IEnumerator processQuestResult()
	{
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		QuestDataCache.ProgressParameter param = cache.QuestParameter;

		// Nothing is requested unless checkAreaComplite has recorded a completion.
		if(QuestDataCache.CompleteType.none == cache.AreaCompleteType)
		{
			yield break;
		}
		
		// All reward and inbox tables are cleared before the request, so an answer without rewards
		// leaves them null for hasReward.
		chapterToInboxHash_ = areaToInboxHash_ = toInboxHash_ = null;
		rewardInfo_ = completeRewardInfo_ = areaRewardInfo_ = chapterRewardInfo_ = null;

		// クエスト作成系を実行
		Hashtable res = null;
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			WebApiClient client = (WebApiClient)sender;
			client.checkCompleteQuest(param.getType(), param.questId_, param.chapterId_, 
			                          param.areaId_, delegate(object result)
			{
				res = (Hashtable)result;
			});
		});

		// 受け取り
		while(null == res)
		{
			yield return null;
		}
		// Without a "reward" key the tables stay null and the step is not reset.
		if(!res.ContainsKey("reward"))
		{
			yield break;
		}

		// Marks the progress as finished by setting the step to -1 once rewards are known.
		cache.QuestParameter.step_ = -1;
		Singleton<UserStatus>.Instance.EmergencyQuestTimes = null;

		Hashtable reward = (Hashtable)res["reward"];
		// Area, chapter and quest rewards go into separate tables so playItemGainResult can show
		// them as separate popups.
		this.areaRewardInfo_ = (Hashtable)reward["area"];
		this.chapterRewardInfo_ = (Hashtable)reward["chapter"];
		this.rewardInfo_ = (Hashtable)reward["quest"];
		// The inbox tables are optional; missing keys leave them null.
		if(!res.ContainsKey("toInbox"))
		{
			yield break;
		}
		Hashtable toInbox = (Hashtable)res["toInbox"];
		if(toInbox.ContainsKey("area"))
		{
			areaToInboxHash_ = (Hashtable)toInbox["area"];
		}
		if(toInbox.ContainsKey("chapter"))
		{
			chapterToInboxHash_ = (Hashtable)toInbox["chapter"];
		}
		if(toInbox.ContainsKey("quest"))
		{
			toInboxHash_ = (Hashtable)toInbox["quest"];
		}
	}

	/// <summary>
	/// 初出クエストなら追加報酬があるので判定してポップアップ
	/// </summary>
	public IEnumerator processOpenQuest()
	{
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		QuestDataCache.ProgressParameter param = cache.QuestParameter;

		// Only two specific story clears trigger open attempts: area 10 and area 1 of quest 1,
		// chapter 1.
		if(("story" == param.getType())
		&& (1 == param.questId_)
		&& (1 == param.chapterId_)
		&& (10 == param.areaId_))
		{
			// ストーリー1-1-10クリアでランダムクエストに報酬があるかもしれないので取得を試す
			IEnumerator e = openQuest(QuestIndexTableAccessor.Type.Random);
			// The inner coroutine is stepped by hand, yielding null each frame, so its yielded
			// values are discarded.
			while(e.MoveNext())
			{
				yield return null;
			}
			// random2
			e = openQuest(QuestIndexTableAccessor.Type.Random2);
			while(e.MoveNext())
			{
				yield return null;
			}
		}
		else if(("story" == param.getType())
		&& (1 == param.questId_)
		&& (1 == param.chapterId_)
		&& (1 == param.areaId_))
		{
			// ストーリー1-1-1クリアでイベントクエストに報酬があるかもしれないので取得を試す
			IEnumerator e = openQuest(QuestIndexTableAccessor.Type.Event);
			while(e.MoveNext())
			{
				yield return null;
			}
			// event2
			e = openQuest(QuestIndexTableAccessor.Type.Event2);
			while(e.MoveNext())
			{
				yield return null;
			}
			// event3
			e = openQuest(QuestIndexTableAccessor.Type.Event3);
			while(e.MoveNext())
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// クエストを開く（開いていなかったら）
	/// </summary>
	private IEnumerator openQuest(QuestIndexTableAccessor.Type type)
	{
		// Maps each supported quest type to the name the server expects; other types end the
		// coroutine at once.
		Dictionary<QuestIndexTableAccessor.Type, string> questTypeNameTable = new Dictionary<QuestIndexTableAccessor.Type, string>() {
			{QuestIndexTableAccessor.Type.Story,				"story"},
			{QuestIndexTableAccessor.Type.Event,				"event"},
			{QuestIndexTableAccessor.Type.Random,				"random"},
			{QuestIndexTableAccessor.Type.Random2,				"random2"},
			{QuestIndexTableAccessor.Type.Event2,				"event2"},
			{QuestIndexTableAccessor.Type.Event3,				"event3"},
		};
		if(false == questTypeNameTable.ContainsKey(type))
		{
			yield break;
		}
		
		// 実行して追加報酬をとる
		bool isFirstTime = true;
		bool isOpenQuest = false;
		string questName = questTypeNameTable[type];
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			WebApiClient client = (WebApiClient)sender;
			client.openQuest(questName, delegate(object result)
			{
				// Set before the response is read, so the wait below ends even when the response
				// has no "addWork" key.
				isOpenQuest = true;
				
				Hashtable res = (Hashtable)result;
				if(QuestIndexTableAccessor.Type.Random == type
				|| QuestIndexTableAccessor.Type.Random2 == type)
				{
					if(res.ContainsKey("addWork"))
					{
						isFirstTime = (bool)res["addWork"];
					}
				}
			});
		});
		while(false == isOpenQuest)
		{
			yield return null;
		}
		if(!isFirstTime)
		{
			yield break;
		}
		
		// Only Event and Random have a dialog message; the other types skip the dialog but still
		// uncache their flags.
		Dictionary<QuestIndexTableAccessor.Type, string> questDialogMsgTable = new Dictionary<QuestIndexTableAccessor.Type, string>() {
			{QuestIndexTableAccessor.Type.Story,				string.Empty},
			{QuestIndexTableAccessor.Type.Event,				"QUEST_MSG_OPEN_EVENT_QUEST"},
			{QuestIndexTableAccessor.Type.Random,				"QUEST_MSG_OPEN_RANDOM_QUEST"},
			{QuestIndexTableAccessor.Type.Random2,				string.Empty},
			{QuestIndexTableAccessor.Type.Event2,				string.Empty},
			{QuestIndexTableAccessor.Type.Event3,				string.Empty},
		};
		if(string.Empty != questDialogMsgTable[type])
		{
			// 開放通知ダイアログ
			bool isCloseDialog = false;
			Hashtable messageHash = new Hashtable();
			messageHash.Add("DialogCode", questDialogMsgTable[type]);
			ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c,
			   messageHash, true, false, false, delegate(WindowController.WindowResult result)
			{
				isCloseDialog = true;
			});
			// Waits until the player closes the open notice; the window result itself is not
			// inspected.
			while(!isCloseDialog)
			{
				yield return null;
			}
			
		}
		// Drops cached completion flags for this type so they are read again later.
		Singleton<QuestDataCache>.Instance.uncacheCompleteFlags(type);

		// Adds a short pause of half a second after the open step.
		IEnumerator wait = waitSec(0.5f);
		while(wait.MoveNext())
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// 報酬ハッシュを統合する
	/// </summary>
	private void margeCompleteReward(string tableName, Hashtable src, ref Hashtable dst)
	{
		// Merges the named sub-table of src into dst and does nothing when src lacks that name.
		if(!src.ContainsKey(tableName))
		{
			return;
		}
		
		Hashtable reward = (Hashtable)src[tableName];
		foreach(DictionaryEntry kv in reward)
		{
			if(dst.ContainsKey(kv.Key))
			{
				// Counts are added as doubles: dst {a: 2} merged with {a: 3, b: 1} gives {a: 5, b:
				// 1}.
				dst[kv.Key] = (double)dst[kv.Key] + (double)kv.Value;
			}
			else
			{
				dst.Add(kv.Key, kv.Value);
			}
		}
		
		return;
	}

	/// <summary>
	/// エリアクリア情報の取得
	/// </summary>
	private int getAreaCompleteType()
	{
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		// Returned as int so scripts can compare it with the CompleteType values.
		return (int)cache.AreaCompleteType;
	}

	/// <summary>
	/// 報酬の有無を取得
	/// </summary>
	private bool hasReward()
	{
		// Adds the item counts of all four reward tables, each truncated to int; a total of 2 from
		// quest rewards plus 1 from a bonus gives 3 and returns true.
		int rewardItem = 0;
		if(null != rewardInfo_)
		{
			foreach(DictionaryEntry reward in rewardInfo_)
			{
				rewardItem += (int)(double)reward.Value;
			}
		}

		if(null != completeRewardInfo_)
		{
			foreach(DictionaryEntry reward in completeRewardInfo_)
			{
				rewardItem += (int)(double)reward.Value;
			}
		}

		if(null != areaRewardInfo_)
		{
			foreach(DictionaryEntry reward in areaRewardInfo_)
			{
				rewardItem += (int)(double)reward.Value;
			}
		}

		if(null != chapterRewardInfo_)
		{
			foreach(DictionaryEntry reward in chapterRewardInfo_)
			{
				rewardItem += (int)(double)reward.Value;
			}
		}

		// True only when the summed count is above zero, so tables holding only zero counts report
		// no reward.
		return (0 < rewardItem);
	}

	/// <summary>
	/// 取得報酬の取得演出と結果をまとめて行う
	/// </summary>
	private IEnumerator playItemGainDemo()
	{
		IEnumerator e;

		// First shows each step reward item in the gain popup.
		e = playItemGainDemo(rewardInfo_);
		while(e.MoveNext())
		{
			yield return null;
		}

		// Then moves the bonus table and its inbox list into the fields that playItemGainResult
		// reads, so the bonus is shown in the result popup.
		rewardInfo_ = completeRewardInfo_;
		toInboxHash_ = bonusToInboxHash_;
		e = playItemGainResult();
		while(e.MoveNext())
		{
			yield return null;
		}

		// Clears everything afterwards, so a second call shows nothing.
		toInboxHash_ = bonusToInboxHash_ = null;
		completeRewardInfo_ = null;
		rewardInfo_ = null;
	}

	/// <summary>
	/// 取得報酬の取得演出
	/// </summary>
	private IEnumerator playItemGainDemo(Hashtable rewardInfo)
	{
		// A null or empty reward table shows no popup and does not activate the popup object.
		if(null == rewardInfo)
		{
			yield break;
		}
		if(0 == rewardInfo.Count)
		{
			yield break;
		}

		// The popup object stays active for the whole reward list and is hidden again at the end.
		questItemGainPopup_.gameObject.SetActiveRecursively(true);

		ItemsTableAccessor itemTable = Singleton<ItemsTableAccessor>.Instance;
		foreach(DictionaryEntry reward in rewardInfo)
		{
			string itemId = (string)reward.Key;
			int itemCount = (int)(double)reward.Value;
			// Entries with an empty id, the id "none" or a count of 0 or less are skipped.
			if(string.Empty == itemId
			|| "none" == itemId
			|| 0 >= itemCount)
			{
				continue;
			}
			
			// アイテム受け取りBOX送り判定
			bool isToInbox = false;
			// Only character items listed in the inbox table are adjusted; other items in that
			// table keep their full count and are not marked as sent to the inbox.
			if((null != toInboxHash_)
			&& toInboxHash_.ContainsKey(itemId))
			{
				string	category = itemTable.getCategory(itemId);
				if("character" == category)
				{
					// 送られた報酬個数を差し引き、0以下なら受け取りBOX送りとする
					itemCount = Mathf.Max(0, itemCount - (int)(double)toInboxHash_[itemId]);
					isToInbox = (0 >= itemCount);
				}
			}
			
			// Each item's popup animation finishes before the next item starts.
			IEnumerator e = questItemGainPopup_.play(itemId, itemCount, isToInbox);
			while(e.MoveNext())
			{
				yield return null;
			}
		}

		questItemGainPopup_.gameObject.SetActiveRecursively(false);
		yield break;
	}

	/// <summary>
	/// reward情報Hashの妥当性を判定する
	/// </summary>
	/// <returns>妥当性判定の結果</returns>
	private bool isRewardHashExist(Hashtable rewardInfo)
	{
		// Null and empty tables both count as no reward.
		return ((null != rewardInfo) && (0 < rewardInfo.Count));
	}
	
	/// <summary>
	/// reward情報から指定したアイテムを取得する
	/// </summary>
	/// <param name="rewardInfo">reward情報</param>
	/// <param name="key">アイテムキー</param>
	/// <returns>取得したアイテム数</returns>
	private int getRewardIdCount(Hashtable rewardInfo, object key)
	{
		// An empty table or a missing key gives 0; present counts are truncated to int.
		if(!isRewardHashExist(rewardInfo))
		{
			return 0;
		}
		if(rewardInfo.ContainsKey(key))
		{
			return (int)(double)rewardInfo[key];
		}
		return 0;
	}

	/// <summary>
	/// 報酬情報ポップアップを表示する
	/// </summary>
	private IEnumerator playItemGainResult()
	{
		IEnumerator e;
		
		// When area or chapter rewards exist, the area, chapter and quest rewards are shown as
		// separate popups in that order; otherwise only rewardInfo_ is shown.
		if(isRewardHashExist(areaRewardInfo_)
		|| isRewardHashExist(chapterRewardInfo_))
		{
			Hashtable toInboxHash = new Hashtable();

			int getCount = 0;

			if(isRewardHashExist(areaRewardInfo_))
			{
				e = playItemGainResult(areaRewardInfo_, areaToInboxHash_);
				while(e.MoveNext())
				{
					yield return null;
				}
				// Each table and its inbox list are cleared after its popup closes, so a later
				// call does not show it again.
				areaRewardInfo_ = null;
				areaToInboxHash_ = null;
			}
			
			if(isRewardHashExist(chapterRewardInfo_))
			{
				e = playItemGainResult(chapterRewardInfo_, chapterToInboxHash_);
				while(e.MoveNext())
				{
					yield return null;
				}
				chapterToInboxHash_ = null;
				chapterRewardInfo_ = null;
			}

			// Quest rewards follow area and chapter rewards and use toInboxHash_.
			if(isRewardHashExist(rewardInfo_))
			{
				e = playItemGainResult(rewardInfo_, toInboxHash_);
				while(e.MoveNext())
				{
					yield return null;
				}
				toInboxHash_ = null;
				rewardInfo_ = null;
				}
		}
		else
		{
			// Without area or chapter rewards, rewardInfo_ is shown alone; the inner method
			// returns at once when it is empty.
			e = playItemGainResult(rewardInfo_, toInboxHash_);
			while(e.MoveNext())
			{
				yield return null;
			}
			rewardInfo_ = null;
			toInboxHash_ = null;

		}
	}

	/// <summary>
	/// 報酬情報ポップアップを表示する
	/// </summary>
	private IEnumerator playItemGainResult(Hashtable rewardInfo, Hashtable toInboxHash)
	{
		// Nothing is shown for a null or empty table.
		if(!isRewardHashExist(rewardInfo))
		{
			yield break;
		}

		bool isQuit = false;

		ServiceLocator<SoundPlayer>.Instance.sePlay("se028");
		
		string msg = Singleton<MessageTableAccessor>.Instance.getMessage("QUEST_MSG_RESULT_TITLE_NAME");
		// The menu's close callback ends the wait below, and the menu object is destroyed
		// afterwards.
		GameObject go = RewardMenu.create(msg, rewardInfo, toInboxHash, delegate()
		{
			isQuit = true;
		});
		// Parented to the HUD at a fixed local position.
		go.transform.parent = hudController_.transform;
		go.transform.localPosition = new Vector3(0.0f, -30.0f, 150.0f);
		// In full auto mode the menu is closed automatically: wait for its main phase, press the
		// button for 0.3 seconds, release it for 0.15 seconds, then trigger the reward button.
		if(Script.Layouter.isFullAutoSkip_)
		{
			RewardMenu rewardMenu = go.GetComponent<RewardMenu>();
			if(null != rewardMenu)
			{
				// Waits until the menu reaches its main phase before pressing anything.
				while(RewardMenu.Phase.main != rewardMenu.RewardMenuPhase)
				{
					yield return null;
				}
				IEnumerator e = waitSec(0.3f);
				while(e.MoveNext())
				{
					yield return null;
				}
				UIButton button = go.GetComponentInChildren<UIButton>();
				if(null != button)
				{
					button.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
					e = waitSec(0.3f);
					while(e.MoveNext())
					{
						yield return null;
					}
					button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
					e = waitSec(0.15f);
					while(e.MoveNext())
					{
						yield return null;
					}
				}
				else
				{
					// Without a button, 0.3 seconds pass before the menu's reward action is
					// triggered.
					e = waitSec(0.3f);
					while(e.MoveNext())
					{
						yield return null;
					}
				}
				rewardMenu.eventRewardButton();
			}
		}
		// Both modes still wait for the close callback, so the destroy below comes only after the
		// menu reports it is done.
		while(!isQuit)
		{
			yield return null;
		}
		
		UnityEngine.Object.Destroy(go);
		yield break;
	}
	
	/// <summary>
	/// イベント通知を演出する
	/// </summary>
	private void playEventNotice()
	{
		// Each call creates a new effect instance under the HUD; it is destroyed by the animation
		// callback rather than by this method.
		GameObject effect = UnityEngine.Object.Instantiate(SceneResources.load<GameObject>("eff1_100005_01")) as GameObject;
		ModelEffectModifier mod = effect.AddComponent<ModelEffectModifier>();
		mod.setup(effect);
		effect.transform.parent = hudController_.transform;
		effect.transform.localPosition = new Vector3(0.0f, 0.0f, 900.0f);
		// The callback on the "one" animation destroys the effect instance.
		AnimationCallback.add(effect, "one", -1, () =>{
			UnityEngine.Object.Destroy(effect);
		});

		// The notice sound plays at once, alongside the effect.
		ServiceLocator<SoundPlayer>.Instance.sePlay("se035");
	}

	/// <summary>
	/// クエストの受注画面へ遷移する
	/// </summary>
	private IEnumerator transitionQuestSelect()
	{
		// The HUD controller performs the screen change; this coroutine never completes.
		hudController_.transitionQuestSelect();
		while(true)
		{
			yield return null; // 画面遷移したらそのままバトルが始まるので無限ループの保険
		}
	}

	/// <summary>
	/// 指定秒数待つ
	/// </summary>
	private IEnumerator waitSec(float sec)
	{
		// Uses real time since startup, so the wait is not stretched or shortened by
		// Time.timeScale.
		float started = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup < (started + sec))
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// 戦闘シーンへ遷移する
	/// </summary>
	private IEnumerator transitionBattle()
	{
		// -----------------------------------------------
		// ２回目以降のバトルへ遷移する場合は遅延がたりないので
		// ステップを遷移しておく
		// -----------------------------------------------
		if(0 == stepCount_)
		{
			// Before any step result exists in this object, a step without animation (ids 0) is
			// run first to fetch the encounter data needed below.
			IEnumerator e = stepNext(0, 0);
			while(e.MoveNext())
			{
				yield return null;
			}
		}

		// 次の画面で使用する敵キャラクター切抜き画像のキャッシュを設定しておく
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		// The target's cut-out image is kept out of the cache clearing, so the battle scene can
		// use it.
		cache.saveCCHAssetCache(targetCharacterName_);

		int lastEventId = getLastEventId();
		// Clears the saved step response, so a new QuestScriptCommand does not replay this
		// encounter.
		cache.LastExecuteData = null; // ボス直接挑戦のリカバリー対策

		string bgImageName = string.Empty;
		// A boss fight uses the next section's background and the Boss category; every other event
		// uses the current background and the Enemy category.
		if(QuestAreaTableAccessor.EventType.boss == (QuestAreaTableAccessor.EventType)lastEventId_)
		{
			// ボスバトルのBGは塗ったマスではないので1マス加算
			bgImageName = getNextBGImageName();
			Singleton<BattleCategory>.Instance.category = BattleCategory.Category.Boss;
		}
		else
		{
			bgImageName = getBGImageName();
			Singleton<BattleCategory>.Instance.category = BattleCategory.Category.Enemy;
		}
		// Keeps the chosen background cached and passes its name to the battle scene.
		cache.saveBgAssetCache(bgImageName); // BG対策
		BattleBGNameCache.setName(bgImageName);

		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.5f);
		// Starts the change to the battle scene; the loop below runs until that scene replaces
		// this one.
		ServiceLocator<StreamingSceneChanger>.Instance.process("vsBattle", 0.5f);
		while(true)
		{
			yield return null; // 画面遷移したらそのままバトルが始まるので無限ループの保険
		}
	}

	/// <summary>
	/// レベルアップ可能な間、レベルアップ演出を繰り返す
	/// </summary>
	private void checkUserLevelUp(CheckDelegate onFinished)
	{
		// Recurses through the level-up callback until no further level-up is possible, then calls
		// onFinished once.
		StatusView statusView = StatusView.Instance;
		if(null != statusView && statusView.canLevelup)
		{
			statusView.startLevelup(false, delegate()
			{
				// Each finished level-up animation checks again, so several pending levels play
				// one after another.
				checkUserLevelUp(onFinished);
			});
		}
		else
		{
			onFinished();
		}
	}

	/// <summary>
	/// 戦闘スキップ
	/// </summary>
	private IEnumerator skipBattleScene()
	{
		//次ステップの情報取得
		if(0 == stepCount_)
		{
			// As in transitionBattle, a step without animation runs first when no step result
			// exists yet.
			IEnumerator e = stepNext(0, 0);
			while(e.MoveNext())
			{
				yield return null;
			}
		}


		//処理完了フラグ
		bool isComplete = false;
		
		//操作しているデッキを取得
		Hashtable deckIndex = new Hashtable() { { "attacker", Singleton<vsSettingCache>.Instance.UseDeckNumber }, { "defender", 0 } };
		
		//現在のクエスト情報を取得
		QuestDataCache questDataCache = Singleton<QuestDataCache>.Instance;
		string	type = questDataCache.QuestParameter.getType();
		// The encounter id set by onEventEnemy identifies which battle the server runs.
		int		encountId = questDataCache.EncountId;

		Debug.Log(" type = " + type + ", encountId = " + encountId);
		
		// Monster の戦闘を行う
		Hashtable feed = null;
		bool isExecuteBattleComplete = false;
		// The battle request is queued and runs while the skip effect below plays.
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			BattleApiClient battleClient = new BattleApiClient();
			Debug.Log("Call 'executeBattleQuest' API");
			//戦闘実行
			battleClient.executeBattleQuest((WebApiClient)sender, deckIndex, type, encountId, delegate(object result)
			{
				BattleDebug.Log("Callback 'executeBattleQuest' API");
				//戦闘結果を保存
				feed = (result == null) ? null : (Hashtable)result;
				
				isExecuteBattleComplete = true;
			});
		});
		
		// スキップ戦闘のエフェクトを流す. (Hash値の受け取りとは別に行う.)
		float effectPlaySpeedWhenSkipMode = 3.0f;	//スキップモードの際のエフェクト再生速度
		GameObject battleEffect = UnityEngine.Object.Instantiate(SceneResources.load<GameObject>("eff_Round_SkipBattle")) as GameObject;
		// The effect is given 1.25 seconds; in either auto mode its particles run three times
		// faster and the wait becomes 1.25 / 3, about 0.42 seconds.
		float battleEffectDuration = 1.25f;	//エフェクトの再生時間
		if(Script.Layouter.isAutoSkip_ ||
		   Script.Layouter.isFullAutoSkip_)
		{
			if(null != battleEffect)
			{
				ParticleSystem battleEffectParticleSystem = battleEffect.GetComponent<ParticleSystem>();
				if(null != battleEffectParticleSystem)
				{
					// Both the root particle system and every child system get the faster playback
					// speed.
					battleEffectParticleSystem.playbackSpeed = effectPlaySpeedWhenSkipMode;
				}

				ParticleSystem[] particleSystems = battleEffect.GetComponentsInChildren<ParticleSystem>();
				foreach(ParticleSystem ps in particleSystems)
				{
					ps.playbackSpeed = effectPlaySpeedWhenSkipMode;
				}
			}
			battleEffectDuration = battleEffectDuration/effectPlaySpeedWhenSkipMode;
		}
		
		float battleEffectStartTime = Time.time;
		// Waits on scaled Time.time, unlike waitSec, which uses real time.
		while(Time.time - battleEffectStartTime < battleEffectDuration)
		{
			yield return null;
		}
		// The effect is removed before waiting for the battle result, which may arrive later.
		UnityEngine.Object.Destroy(battleEffect);

		//戦闘結果待ち
		while(!isExecuteBattleComplete)
		{
			yield return null;
		}

		//battle-log情報取得
		BattleLogManager.Information	information = new BattleLogManager.Information();
		BattleLogManager.Result	battleResult = new BattleLogManager.Result();
		
		Hashtable log = HashAccessFuncs.getHash(feed, "log");
		// Only "attacker" counts as a win; any other winner value, or none, is treated as a loss.
		string winner = HashAccessFuncs.getStr(log, "winner");
		
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		
		string msg = string.Empty;
		if("attacker" == winner)
		{
			// 勝利判定演出
			msg = msgTable.getMessage("VS_MSG_SKIP_BATTLE_REWARD_WIN");
			isSkipBattleWin_ = true;
		}
		else
		{
			msg = msgTable.getMessage("VS_MSG_SKIP_BATTLE_REWARD_LOSE");
			isSkipBattleWin_ = false;
		}

		information.setup(HashAccessFuncs.getHash(feed, "information"));
		Hashtable resultHash = HashAccessFuncs.getHash(feed, "result");
		// Optional result sections are copied into the result hash under the names
		// battleResult.setup reads.
		if(feed.ContainsKey("additionalResult"))
		{
			resultHash["additional"] = HashAccessFuncs.getHash(feed, "additionalResult");
		}
		if(feed.ContainsKey("commandResult"))
		{
			resultHash["commandResult"] = HashAccessFuncs.getHash(feed, "commandResult");
		}
		battleResult.setup(resultHash, information);
		
		// battle-result処理
		BattleLogManager.ConsumptionResources resources = information.attacker.resources;
		// When the feed carries valid resource data, each resource amount is written straight into
		// UserStatus.
		if(resources.bValidate)
		{
			foreach(string key in resources.amounts.Keys)
			{
				BattleLogManager.ConsumptionResources.Amount amount = resources.amounts[key];
				UserStatus userStatus = Singleton<UserStatus>.Instance;
				userStatus.setResourceValue(key, amount.amount);
			}
		}

		// Win/Loseエフェクトを表示する
		GameObject decisionEffect = null;
		// The result effect runs for 1.65 seconds, or 0.55 seconds in either auto mode.
		float decisionEffectDuration = 1.65f;//エフェクトの再生時間
		if(isSkipBattleWin_)
		{
			decisionEffect = UnityEngine.Object.Instantiate(SceneResources.load<GameObject>("eff_Round_Result_Win")) as GameObject;
		}else{
			decisionEffect = UnityEngine.Object.Instantiate(SceneResources.load<GameObject>("eff_Round_Result_Lose")) as GameObject;
		}
		if(Script.Layouter.isAutoSkip_ ||
		   Script.Layouter.isFullAutoSkip_)
		{
			if(null != decisionEffect)
			{
				ParticleSystem decisionEffectParticleSystem = decisionEffect.GetComponent<ParticleSystem>();
				if(null != decisionEffectParticleSystem)
				{
					decisionEffectParticleSystem.playbackSpeed = effectPlaySpeedWhenSkipMode;
				}
				
				ParticleSystem[] particleSystems = decisionEffect.GetComponentsInChildren<ParticleSystem>();
				foreach(ParticleSystem ps in particleSystems)
				{
					ps.playbackSpeed = effectPlaySpeedWhenSkipMode;
				}
			}
			decisionEffectDuration = decisionEffectDuration/effectPlaySpeedWhenSkipMode;
		}
		
		float decisionEffectStartTime = Time.time;
		while(Time.time - decisionEffectStartTime < decisionEffectDuration)
		{
			// In manual mode a click ends the result effect early once a third of its time has
			// passed, e.g. after 0.55 of 1.65 seconds.
			if(Time.time - decisionEffectStartTime > decisionEffectDuration/3.0f && !Script.Layouter.isAutoSkip_ && !Script.Layouter.isFullAutoSkip_)
			{
				if(Input.GetMouseButtonDown(0))
				{
					break;
				}
			}
			yield return null;
		}
		UnityEngine.Object.Destroy(decisionEffect);

		// 報酬ポップアップ
		Hashtable rewardHash = battleResult.getRewardHash();
		Hashtable bonusRewardHash = battleResult.getBonusRewardHash();
		ItemsTableAccessor itemTable = Singleton<ItemsTableAccessor>.Instance;
		Hashtable mergedRewardHash = new Hashtable();
		if(null != mergedRewardHash)
		{
			if(null != rewardHash)
			{
				foreach(string rewardKey in rewardHash.Keys)
				{
					// Reward counts arrive as doubles and are stored as ints in the merged table.
					mergedRewardHash[rewardKey] = (int)(double)rewardHash[rewardKey];
				}
			}
			if(null != bonusRewardHash)
			{
				foreach(string bonusKey in bonusRewardHash.Keys)
				{
					if(mergedRewardHash.ContainsKey(bonusKey))
					{
						// A bonus for an item already in the rewards is added to it: a reward of 2
						// and a bonus of 1 give 3.
						mergedRewardHash[bonusKey] = (int)mergedRewardHash[bonusKey] + (int)(double)bonusRewardHash[bonusKey];
					}
					else
					{
						mergedRewardHash[bonusKey] = (int)(double)bonusRewardHash[bonusKey];
					}
				}
			}
		}

		// The reward window opens only when the merged table has entries; otherwise the coroutine
		// finishes without processing any rewards.
		if(0 < mergedRewardHash.Count)
		{
			// Rewards go into the inventory only when the window closes; the callback then
			// processes normal, bonus and addition rewards with their inbox lists.
			GameObject rewardMenuObject = ServiceLocator<WindowController>.Instance.createSkipBattleRewardMenuWindow(msg, delegate(WindowController.WindowResult winResult)
			{
				//アイテム処理
				RewardProcessor.processAll(rewardHash, battleResult.getRewardToInboxHash());
				RewardProcessor.processAll(bonusRewardHash, battleResult.getBonusToInboxHash());
				RewardProcessor.processAll(battleResult.getAdditionRewardHash(), battleResult.getAdditionToInboxHash());
				
				// レベルアップ処理
				StatusView statusView = StatusView.Instance;
				
				if(null != statusView && statusView.canLevelup)
				{
					// The level-up sequence is started with an empty completion callback, so
					// completion is marked without waiting for it.
					checkUserLevelUp(delegate()
					{
					});
				}

				isComplete = true;
			});

			if(null != rewardMenuObject){
				rewardMenuObject.transform.localPosition = new Vector3(0.0f, 0.0f, rewardMenuObject.transform.localPosition.z);
				
				SkipBattleRewardMenuWindow rewardMenu = rewardMenuObject.GetComponent<SkipBattleRewardMenuWindow>();
				// The window shows the merged counts, while processing uses the separate reward
				// and bonus tables.
				rewardMenu.setReward(mergedRewardHash);

				if(Script.Layouter.isAutoSkip_ ||
				   Script.Layouter.isFullAutoSkip_)
				{
					// In either auto mode the window closes by itself after 0.75 seconds.
					rewardMenu.setAutoClose(true, 0.75f);
				}
			}
		}
		else
		{
			isComplete = true;
		}

		// 先遅延があるのでロック中は待つ
		while(!isComplete)
		{
			yield return null;
		}

		// Resets the event type, so scripts reading quest_getLastEventId no longer see the battle
		// event.
		lastEventId_				= 0;
	}
	
	/// <summary>
	/// スキップ戦闘の勝利判定を取得する
	/// </summary>
	/// <returns>true: win, false: lose.</returns>
	private bool isSkipBattleWin()
	{
		return isSkipBattleWin_;
	}

	/// <summary>
	/// デッキ画面へ遷移する
	/// </summary>
	private IEnumerator transitionDeck()
	{
		// The HUD performs the change to the deck screen; the loop keeps the coroutine waiting
		// until the scene is replaced.
		hudController_.transitionDeck();
		while(true)
		{
			yield return null; // 画面遷移までの無限ループの保険
		}
	}

	/// <summary>
	/// レイドボス戦闘へ遷移する
	/// </summary>
	private IEnumerator transitionRaidBoss()
	{
		// As in the other transitions, a step without animation runs first when no step result
		// exists yet.
		if(0 == stepCount_)
		{
			IEnumerator e = stepNext(0, 0);
			while(e.MoveNext())
			{
				yield return null;
			}
		}

		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		Singleton<BattleCategory>.Instance.category = BattleCategory.Category.Akirasetsu;
		KeyValuePair<Hashtable, int> entry = cache.RaidBossEntry;
		// The raid entry and its normal point cost from onEventRaidBoss are passed on at the
		// normal attack level.
		BattleRaidBossCache.setEntry(entry.Key, entry.Value, RaidBoss.AttackLevel.normal);

		// クエストのキャッシュを破棄しておく
		cache.LastExecuteData = null;
		// Drops cached quest data before leaving the quest scene.
		cache.Decks = null;
		cache.Characters = null;
		cache.PlayerAvatarName = string.Empty;
		QuestDataCache.ProgressParameter param = cache.QuestParameter;
		cache.uncacheChapterData(param.questId_, param.chapterId_);

		// Both auto-skip modes are switched off before the battle scene starts.
		Script.Layouter.isAutoSkip_ = false;
		Script.Layouter.isFullAutoSkip_ = false;

		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.25f);
		// Sets the launcher shortcut to raid boss before the scene change.
		ServiceLocator<LauncherManager>.Instance.SetShortCut(LauncherManager.ShortCut.raidboss);
		ServiceLocator<StreamingSceneChanger>.Instance.process("vsBattle", 0.25f);
		while(true)
		{
			yield return null; // 画面遷移までの無限ループの保険
		}
	}

	/// <summary>
	/// 攻撃レベルを指定してレイドボス戦闘へ遷移する
	/// </summary>
	private IEnumerator transitionRaidBossByLevel(int attackLevel)
	{
		if(0 == stepCount_)
		{
			IEnumerator e = stepNext(0, 0);
			while(e.MoveNext())
			{
				yield return null;
			}
		}

		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		Singleton<BattleCategory>.Instance.category = BattleCategory.Category.Akirasetsu;
		KeyValuePair<Hashtable, int> entry = cache.RaidBossEntry;

		int cost = 0;
		// The hard level uses the table's hard cost; any other level uses the normal cost stored
		// with the entry.
		if(RaidBoss.AttackLevel.hard == (RaidBoss.AttackLevel)attackLevel)
		{
			cost = Singleton<RaidBossTableAccessor>.Instance.getPlayerPointCostHard(cache.RaidBossId);
		}
		else
		{
			cost = entry.Value;
		}
		// The given level is passed on as an AttackLevel, together with the chosen cost.
		BattleRaidBossCache.setEntry(entry.Key, cost, (RaidBoss.AttackLevel)attackLevel);

		// クエストのキャッシュを破棄しておく
		cache.LastExecuteData = null;
		cache.Decks = null;
		cache.Characters = null;
		cache.PlayerAvatarName = string.Empty;
		QuestDataCache.ProgressParameter param = cache.QuestParameter;
		cache.uncacheChapterData(param.questId_, param.chapterId_);

		Script.Layouter.isAutoSkip_ = false;
		Script.Layouter.isFullAutoSkip_ = false;

		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.25f);
		ServiceLocator<StreamingSceneChanger>.Instance.process("vsBattle", 0.25f);
		while(true)
		{
			yield return null; // 画面遷移までの無限ループの保険
		}
	}

	/// <summary>
	/// レイドボス一覧へ遷移する
	/// </summary>
	private IEnumerator transitionRaidBossList()
	{
		if(0 == stepCount_)
		{
			IEnumerator e = stepNext(0, 0);
			while(e.MoveNext())
			{
				yield return null;
			}
		}

		// The HUD is told about the change first, then the raid boss list scene is loaded.
		hudController_.transitionRaidBossList();
		ServiceLocator<LauncherManager>.Instance.SetShortCut(LauncherManager.ShortCut.raidboss);
		ServiceLocator<StreamingSceneChanger>.Instance.process("raidBoss", 0.25f);
		while(true)
		{
			yield return null; // 画面遷移までの無限ループの保険
		}
	}

	/// <summary>
	/// ステータス表示の切り替え
	/// </summary>
	public void setVisibleStatus(bool visible)
	{
		// Both HUD setters do nothing when no HUD controller was given.
		if(null != hudController_)
		{
			hudController_.setVisibleStatus(visible);
		}
	}

	/// <summary>
	/// ボタンの有効無効の切り替え
	/// </summary>
	public void setValidButtons(bool valid)
	{
		if(null != hudController_)
		{
			hudController_.setValidButtons(valid);
		}
	}

	/// <summary>
	/// クエスト行動ポイントの確認
	/// </summary>
	private IEnumerator checkQuestActionPoint()
	{
		QuestAreaTableAccessor areaTable = Singleton<QuestAreaTableAccessor>.Instance;
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		QuestDataCache.ProgressParameter param = cache.QuestParameter;

		// エリアクリア済みなら確認不要
		if(-1 < areaStepCount_ && areaStepCount_ <= param.step_)
		{
			// The last yielded bool is the result; once the area is complete, moving on costs
			// nothing and the result is true.
			yield return true;
			yield break;
		}

		// The cost is the area's base cost plus the extra step cost from the cache: 5 + 2 = 7
		// against 6 points is short.
		int cost = areaTable.getCost((QuestIndexTableAccessor.Type)param.type_, param.questId_, param.chapterId_, param.areaId_);
		cost += cache.getAddStepCost();
		int actionPoint = Singleton<UserStatus>.Instance.getActionPointValue(UserStatus.missionActionPointkeyName_g);
		if(actionPoint >= cost)
		{
			yield return true;
			yield break;
		}

		// A shortage always switches off normal auto skip.
		hudController_.autoSkip_.State = (int)QuestHUDController.AutoStateFormat.off;
		if(Script.Layouter.isFullAutoSkip_)
		{
			// フルオート中は回復薬を自動使用する
			int potionAmount = 0;
			bool isAmountCheck = false;
			// In full auto mode the owned count of one specific potion is fetched instead of
			// showing the dialog.
			ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
			{
				WebApiClient client = (WebApiClient)sender;
				client.getPotions(delegate(object result)
				{
					Hashtable res = (Hashtable)result;
					Hashtable potions = (Hashtable)res["potions"];
					if(potions.ContainsKey("potion0000102"))
					{
						Hashtable potion = (Hashtable)potions["potion0000102"];
						potionAmount = (int)(double)potion["amount"];
					}
					isAmountCheck = true;
				});
			});
			while(!isAmountCheck)
			{
				yield return null;
			}

			// With none of that potion, full auto is switched off too and the shortage dialog is
			// shown; the result is then false.
			if(0 == potionAmount)
			{
				hudController_.fullAutoSkip_.State = (int)QuestHUDController.AutoStateFormat.off;
				IEnumerator e = buyQuestActionPoint();
				while(e.MoveNext())
				{
					yield return null;
				}
			}
			else
			{
				ItemsTableAccessor itemTable = Singleton<ItemsTableAccessor>.Instance;
				string potionId = itemTable.getParameterId("item07_0010002");
				bool isFinishUsePotion = false;
				// Uses one potion through the predicable queue and applies the reward data
				// converted from the API result before reporting true.
				ServiceLocator<RpcQueue>.Instance.predicable(delegate(object sender)
				{
					WebApiClient client = (WebApiClient)sender;
					client.usePotion(potionId, 1, delegate(object result)
					{
						RewardProcessor.processAll(SimpleInventoryDialog.convertRewardByUsePotionsAPIResult((Hashtable)result), null);
						isFinishUsePotion = true;
					});
				});
				while(!isFinishUsePotion)
				{
					yield return null;
				}
				yield return true;
				yield break;
			}
		}
		else
		{
			// Outside full auto the dialog is shown and the result is false, whatever the player
			// did in the inventory screen.
			IEnumerator e = buyQuestActionPoint();
			while(e.MoveNext())
			{
				yield return null;
			}
		}

		yield return false;
	}

	/// <summary>
	/// クエスト行動ポイント不足ダイアログを表示し回復画面を開く
	/// </summary>
	private IEnumerator buyQuestActionPoint()
	{
		Hashtable messageHash = new Hashtable();
		messageHash.Add("DialogCode", "SYSTEM_MSG_ERROR_LACK_OF_MP");
		bool isWindowClosed = false;
		ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.a,
			messageHash, true, false, false, delegate(WindowController.WindowResult result)
		{
			// OK opens the point inventory, and the wait ends when it closes; any other button
			// ends the wait at once.
			if(WindowController.WindowResultId.ok == result.id)
			{
				hudController_.openQuestPointSimpleInventory(delegate()
				{
					isWindowClosed = true;
				});
			}
			else
			{
				isWindowClosed = true;
			}
		});
		while(!isWindowClosed)
		{
			yield return null;
		}
	}

	/// <summary>
	/// バトル行動ポイントの確認
	/// </summary>
	private IEnumerator checkBattleActionPoint()
	{
		KeyValuePair<Hashtable, int> entry = Singleton<QuestDataCache>.Instance.RaidBossEntry;
		// The cost is the normal point cost stored with the raid entry by onEventRaidBoss.
		int cost = entry.Value;
		int actionPoint = Singleton<UserStatus>.Instance.getActionPointValue(UserStatus.battleActionPointkeyName_g);
		if(actionPoint >= cost)
		{
			yield return true;
			yield break;
		}

		// A shortage switches off auto skip and shows the battle-point dialog; the result is false
		// after it closes.
		hudController_.autoSkip_.State = (int)QuestHUDController.AutoStateFormat.off;

		IEnumerator e = buyBattleActionPoint();
		while(e.MoveNext())
		{
			yield return null;
		}
		yield return false;
	}

	/// <summary>
	/// 攻撃レベルを指定してバトル行動ポイントの確認
	/// </summary>
	private IEnumerator checkBattleActionPointByLevel(int attackLevel)
	{
		string raidBossId = Singleton<QuestDataCache>.Instance.RaidBossId;
		int cost = 0;
		// Levels other than normal and hard keep a cost of 0, so the check passes.
		switch((RaidBoss.AttackLevel)attackLevel)
		{
		case RaidBoss.AttackLevel.normal:
			cost = Singleton<RaidBossTableAccessor>.Instance.getPlayerPointCost(raidBossId);
			break;
		case RaidBoss.AttackLevel.hard:
			cost = Singleton<RaidBossTableAccessor>.Instance.getPlayerPointCostHard(raidBossId);
			break;
		}

		int actionPoint = Singleton<UserStatus>.Instance.getActionPointValue(UserStatus.battleActionPointkeyName_g);
		if(actionPoint >= cost)
		{
			yield return true;
			yield break;
		}

		hudController_.autoSkip_.State = (int)QuestHUDController.AutoStateFormat.off;

		IEnumerator e = buyBattleActionPoint();
		while(e.MoveNext())
		{
			yield return null;
		}
		yield return false;
	}

	/// <summary>
	/// バトル行動ポイント不足ダイアログを表示し回復画面を開く
	/// </summary>
	private IEnumerator buyBattleActionPoint()
	{
		Hashtable messageHash = new Hashtable();
		messageHash.Add("DialogCode", "SYSTEM_MSG_ERROR_LACK_OF_BP");
		bool isWindowClosed = false;
		ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.a,
			messageHash, true, false, false, delegate(WindowController.WindowResult result)
		{
			if(WindowController.WindowResultId.ok == result.id)
			{
				hudController_.openBattlePointSimpleInventory(delegate()
				{
					isWindowClosed = true;
				});
			}
			else
			{
				isWindowClosed = true;
			}
		});
		while(!isWindowClosed)
		{
			yield return null;
		}
	}

	/// <summary>
	/// 宝箱鍵の保持数の確認
	/// </summary>
	private IEnumerator checkTreasureBoxKeyCount()
	{
		// Enough keys (or obstacle amount) gives true without any dialog.
		if(treasureBoxKeyCost_ <= treasureBoxKeyCount_)
		{
			yield return true;
			yield break;
		}

		hudController_.autoSkip_.State = (int)QuestHUDController.AutoStateFormat.off;

		Hashtable messageHash = new Hashtable();
		messageHash.Add("DialogCode", "SYSTEM_MSG_ERROR_LACK_OF_KEY");
		bool isWindowClosed = false;
		bool isUseKey = false;
		ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.a,
			messageHash, true, false, false, delegate(WindowController.WindowResult result)
		{
			if(WindowController.WindowResultId.ok == result.id)
			{
				// The inventory callback records whether a real item was used and updates the
				// owned count from the returned list.
				hudController_.openTreasureBoxKeySimpleInventory(treasureBoxKeyId_, delegate(string useItemId, bool isUse, Hashtable itemList)
				{
					if(isUse && "none" != useItemId)
					{
						isUseKey = true;
					}
					if(null != itemList
					&& 0 < itemList.Count
					&& null != itemList[treasureBoxKeyId_]
					&& (object)string.Empty != itemList[treasureBoxKeyId_])
					{
						treasureBoxKeyCount_ = (int)(double)itemList[treasureBoxKeyId_];
					}
					isWindowClosed = true;
				});
			}
			else
			{
				isWindowClosed = true;
			}
		});
		while(!isWindowClosed)
		{
			yield return null;
		}
		// The result is true only when a key item was used in the inventory; a count that now
		// suffices without use still returns false.
		yield return isUseKey;
	}
	
	/// <summary>
	/// 宝箱鍵の保持数取得
	/// </summary>
	private int getTreasureBoxKeyCount()
	{
		return treasureBoxKeyCount_;
	}

	/// <summary>
	/// 宝箱鍵の必要数取得
	/// </summary>
	private int getTreasureBoxKeyCost()
	{
		return treasureBoxKeyCost_;
	}

	/// <summary>
	/// 見合いアバター名を取得
	/// </summary>
	/// <returns>見合いアバター名</returns>
	private string getPartyAvatorName()
	{
		// Converts the party character into the same character name form that the image lookups
		// produce.
		string charaName = QuestDataCache.getCharacterName(partyChara_);

		string characterName = string.Empty;
		string cnaName = string.Empty;
		QuestDataCache.getCharacterNameToImageName(charaName, ref characterName, ref cnaName);
		return characterName;
	}

	/// <summary>
	/// 見合いアバターの音声の読込
	/// </summary>
	/// <param name="type">再生タイミング</param>
	private void loadPartyAvatorVoice(int type)
	{
		// These early returns happen before partyCharaVoice_ is reset, so an earlier clip remains
		// playable.
		if(null == partyChara_)
		{
			return;
		}
		if(!partyChara_.ContainsKey("voice"))
		{
			return;
		}

		// Reset only after the voice entry is known to exist; with voices switched off the clip
		// stays null.
		partyCharaVoice_ = null;
		Configs config = ServiceLocator<Configs>.Instance;
		if(Configs.SwitchType.Off == config.VoiceSetting)
		{
			return;
		}
		
		string voiceName = (string)partyChara_["voice"];
		// The int from the script is cast directly to the voice scene enum.
		ArrayList voices = Singleton<VoiceTableAccessor>.Instance.getVoiceFileNames(
			voiceName, (VoiceTableAccessor.VoiceScene)type);

		if(null == voices)
		{
			return;
		}
		
		// Picks one file at random; the upper bound is exclusive.
		int index = UnityEngine.Random.Range(0, voices.Count);
		string path = (string)voices[index];
		
		// Loaded asynchronously; playPartyAvatorVoice plays nothing until the callback has set the
		// clip.
		ServiceLocator<AsyncAssetLoader>.Instance.loadAsync(
			AssetPathConverter.convertUnity3dUrl(path), path, "quest", delegate(AudioClip result)
		{
			partyCharaVoice_ = result;
		});
	}

	/// <summary>
	/// 見合いアバターの音声の再生
	/// </summary>
	private IEnumerator playPartyAvatorVoice()
	{
		if(null == partyCharaVoice_)
		{
			yield break;
		}

		// Plays the clip and waits its length, which the player can cut short through waitSecSkip.
		ServiceLocator<SoundPlayer>.Instance.voicePlay(partyCharaVoice_, 1.0f);
		IEnumerator e = waitSecSkip(partyCharaVoice_.length);
		while(e.MoveNext())
		{
			yield return null;
		}
	}

	/// <summary>
	/// Monster読み込み
	/// </summary>
	private uint loadMonster(string nodeName, string id)
	{
		if(null == layouter_)
		{
			return 0;
		}

		// The monster image name is turned into a character name before the layouter loads it; the
		// returned entity id is 0 without a layouter.
		string imageName = Singleton<MonsterTableAccessor>.Instance.getImageName(id, 1, imageNameSufix_g);
		string charaName = string.Empty;
		string cnaName = string.Empty;
		QuestDataCache.getCharacterNameToImageName(imageName, ref charaName, ref cnaName);

		return layouter_.loadChara(nodeName, charaName);
	}

	/// <summary>
	/// 民族の取得
	/// </summary>
	private int getEthnic()
	{
		return (int)Singleton<UserStatus>.Instance.Entry.ethnic_;
	}

	/// <summary>
	/// アバター性別の取得
	/// </summary>
	private int getAvatarSex()
	{
		return (int)Singleton<QuestDataCache>.Instance.AvatarSexType;
	}

	/// <summary>
	/// 画面揺れの実行
	/// </summary>
	private void playShake(int x, int y, float sec)
	{
		if(null == layouter_)
		{
			return;
		}

		// Uses the first camera found under the layout tree and shakes the layout node with that
		// camera's name.
		Camera cam = layouter_.LayoutTree.transform.GetComponentInChildren<Camera>();
		if(null == cam)
		{
			return;
		}

		Transform layout = layouter_.findNode(cam.name);
		if(null == layout)
		{
			return;
		}

		GameObject go = layout.gameObject;
		// Any running shake on the node is stopped first, so shakes do not stack.
		iTween.Stop(go, "ShakePosition");
		// In skip mode the shake time is 0.
		Hashtable iTweenHash = iTween.Hash("x", x, "y", y, "time", Script.Layouter.IsSkip ? 0.0f : sec);
		iTween.ShakePosition(go, iTweenHash);
	}

	/// <summary>
	/// キャラクター取得時の音声の再生
	/// </summary>
	private void playGetCharacterVoice()
	{
		if(null == getCharaVoice_)
		{
			return;
		}

		// Plays at full volume; nothing happens while the clip is still loading or was never
		// loaded.
		ServiceLocator<SoundPlayer>.Instance.voicePlay(getCharaVoice_, 1.0f);
	}

	/// <summary>
	/// レイドボス取得時の音声の再生
	/// </summary>
	private void playRaidBossVoice()
	{
		if(null == raidBossVoice_)
		{
			return;
		}

		// Same as the character voice: silent until the raid boss clip has arrived.
		ServiceLocator<SoundPlayer>.Instance.voicePlay(raidBossVoice_, 1.0f);
	}

	/// <summary>
	/// ボスレイドメッセージ取得
	/// </summary>
	/// <returns>ボスレイドメッセージ</returns>
	private string getRaidBossMessage()
	{
		string msg = Singleton<MessageTableAccessor>.Instance.getMessage("QUEST_MSG_RAIDBOSS_ENCOUNTER");
		// The message is formatted with the boss name and level from onEventRaidBoss.
		return string.Format(msg, targetName_, targetLevel_);
	}

	/// <summary>
	/// フレンドウインドウを開く
	/// </summary>
	private IEnumerator openFriendWindow()
	{
		// Without a friend player id from onEventFriend, no window is opened.
		if(string.Empty == targetPlayerId_)
		{
			yield break;
		}
		
		// フレンド招待確認を表示する
		bool isWindowClose = false;
		// A new GameObject hosts the friend window controller; its close callback ends the wait.
		FriendWindowControll fWindowControll = new GameObject("friendWindowControll").AddComponent<FriendWindowControll>();
		fWindowControll.startFriendWindow(
			targetPlayerId_ , delegate()
		{
				isWindowClose = true;	
		});
		while(!isWindowClose)
		{
			yield return null;
		}
		// A short quarter-second pause follows the window close.
		IEnumerator e = waitSec(0.25f);
		while(e.MoveNext())
		{
			yield return null;
		}
	}

	/// <summary>
	/// ステップイベント情報（メッセージ）
	/// </summary>
	private string getTargetMessage()
	{
		return targetMessage_;
	}

	/// <summary>
	/// ノードの変更
	/// </summary>
	private void changeNode(uint id, string nodeName)
	{
		// Unknown entities, empty node names and missing nodes leave the entity where it is.
		EffectiveEntity entity = layouter_.getEntity(id);
		if(null == entity)
		{
			return;
		}
		if(string.Empty == nodeName)
		{
			return;
		}

		Transform node = layouter_.findNode(nodeName);
		if(null == node)
		{
			return;
		}

		// Reparents the entity under the named node.
		entity.transform.parent = node;
		EffectiveSprite eSprite = entity.Entity as EffectiveSprite;
		if(null != eSprite)
		{
			// The sprite animation's start and target positions are both set to the node's world
			// position.
			eSprite.Animation.orignalPosition_ = eSprite.Animation.targetPosition_ = node.position;
		}
	}
	
	/// <summary>
	/// 名前の更新
	/// </summary>
	private void setMessageName(string name)
	{
		// Looks for the name plate node and writes into its "text" child's SpriteText when both
		// exist.
		Transform msgName = layouter_.findNode(messageNameNodeName_g);
		if(null == msgName)
		{
			return;
		}
		
		Transform textNode = msgName.Find("text");
		if(null != textNode)
		{
			SpriteText nameText = textNode.gameObject.GetComponent<SpriteText>();
			if(null != nameText)
			{
				nameText.Text = name;
			}
		}
	}

	/// <summary>
	/// 名前の表示制御
	/// </summary>
	private void setVisibleMessageName(bool visible)
	{
		// A missing name node makes both show and hide do nothing.
		Transform msgName = layouter_.findNode(messageNameNodeName_g);
		if(null == msgName)
		{
			return;
		}

		if(visible)
		{
			msgName.gameObject.SetActiveRecursively(true);
			PackedSprite nameSprite = msgName.gameObject.GetComponent<PackedSprite>();
			// Activating the object does not unhide a hidden PackedSprite, so it is unhidden
			// explicitly.
			if(null != nameSprite && nameSprite.IsHidden())
			{
				nameSprite.Hide(false);
			}
		}
		else
		{
			msgName.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// スキップ処理に対応した指定秒数待つ
	/// </summary>
	private IEnumerator waitSecSkip(float sec)
	{
		bool isInput = false;
		float started = Time.realtimeSinceStartup;
		while(!isInput
		&& (Time.realtimeSinceStartup < (started + sec)))
		{
			// Input is sampled once per frame; a key or button release ends the wait on the next
			// loop check, and the existing comment gives the reason for using key release.
			isInput = Input.GetKeyUp(KeyCode.Space); // Enterのようなキーに登録されているボタンが同時に押されると再生できない対策
			isInput |= Input.GetKeyUp(KeyCode.Return);
			isInput |= Input.GetMouseButtonUp(0);
			yield return null;
		}
	}

	/// <summary>
	/// Quest Characterの読み込み
	/// </summary>
	/// <param name="nodeName">ノード名</param>
	/// <param name="characterId">キャラID</param>
	/// <param name="type">モーションタイプ</param>
	private uint loadQuestChara(string nodeName, string characterId, int type)
	{
		if(null == layouter_)
		{
			return 0;
		}
		
		// The motion type chooses the image, and the layouter loads it at the named node,
		// returning the entity id.
		string imageName = Singleton<QuestCharacterTableAccessor>.Instance.getImageName(characterId, type);
		return layouter_.loadChara(nodeName, imageName);
	}
	
	/// <summary>
	/// Questキャラクターの音声読込
	/// </summary>
	private void loadQuestCharacterVoice(string characterId, int type)
	{
		// Cleared first, so a character without a voice, or voices switched off, cannot replay an
		// older clip.
		questCharaVoice_ = null;
		Configs config = ServiceLocator<Configs>.Instance;
		if(Configs.SwitchType.Off == config.VoiceSetting)
		{
			return;
		}
		
		string voiceName = Singleton<QuestCharacterTableAccessor>.Instance.getVoiceFileName(
			characterId, (QuestCharacterTableAccessor.VoiceScene)type);
		// A null file name means this character has no voice for that scene.
		if(null == voiceName)
		{
			return;
		}
		
		// Loaded under the "questCharacter" group; playQuestCharacterVoice checks for the clip
		// after loading finishes.
		ServiceLocator<AsyncAssetLoader>.Instance.loadAsync(
			AssetPathConverter.convertUnity3dUrl(voiceName), voiceName, "questCharacter", delegate(AudioClip result)
		{
			questCharaVoice_ = result;
		});
	}
	
	/// <summary>
	/// Questキャラクターの音声再生
	/// </summary>
	private IEnumerator playQuestCharacterVoice()
	{
		// Skip mode plays no voice.
		if(Script.Layouter.IsSkip)
		{
			yield break;
		}
		
		// Waits while Loader reports loading before checking whether the clip arrived.
		while(Loader.IsSomethingLoading)
		{
			yield return null;
		}
		
		if(null == questCharaVoice_)
		{
			yield break;
		}
		
		// Starts the voice and returns at once without waiting for its length.
		ServiceLocator<SoundPlayer>.Instance.voicePlay(questCharaVoice_, 1.0f);
	}

	/// <summary>
	/// 宝箱種別取得
	/// </summary>
	/// <returns>treasureId</returns>
	private int getTreasureBoxType()
	{
		TreasureBoxType type;
		// Each of the three key item ids maps to one box type; any other id, including an empty
		// one, gives Invalid (-1).
		switch(this.treasureBoxKeyId_)
		{
		case "item07_0080001":	// 銅の鍵
			type = TreasureBoxType.Bronze;
			break;
		case "item07_0080002":	// 銀の鍵
			type = TreasureBoxType.Silver;
			break;
		case "item07_0080003":	// 金の鍵
			type = TreasureBoxType.Gold;
			break;
		default:
			type = TreasureBoxType.Invalid;
			break;
		}
		return (int)type;
	}

	/// <summary>
	/// 宝箱を開く(GetTreasure)
	/// </summary>
	private IEnumerator openTreasureBox(bool isUseKey)
	{
		Hashtable res = null;
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			WebApiClient client = (WebApiClient)sender;
			// Sends whether a key is used, together with the box id, key id and key cost from
			// onEventTreasureBox.
			client.openTreasureBox(isUseKey, treasureId_, treasureBoxKeyId_, treasureBoxKeyCost_, delegate(object result)
			{
				res = (Hashtable)result;
			});
		});
		while(null == res)
		{
			yield return null;
		}
		
		// A box that did not open yields false and leaves the reward fields untouched.
		bool isOpen = (bool)res["open"];
		if(!isOpen)
		{
			yield return false;
			yield break;
		}
		
		// 開けられた場合のみ報酬を受け取る
		rewardInfo_ = (Hashtable)res["reward"];
		
		// アイテム受け取りBOX送りハッシュ
		toInboxHash_ = null;
		// Unlike processStepEvent, the whole toInbox table is used directly as the inbox list.
		if(res.ContainsKey("toInbox"))	// 安全策
		{
			toInboxHash_ = (Hashtable)res["toInbox"];
		}

		// 成功した場合のみ鍵を消費したことをレスポンス
		yield return true;
	}
	
	/// <summary>
	/// 宝箱用報酬情報ページを開く
	/// </summary>
	private IEnumerator treasureBoxRewardInfo()
	{
		// Without a reward id there is no page to show.
		if(null == rewardId_
		|| string.Empty == rewardId_)
		{
			yield break;
		}
		
		bool isEnd = false;
		// The page callback's error flag is not inspected; either outcome ends the wait.
		HTMLTreasure.callHTML(rewardId_, delegate(bool isError)
		{
			isEnd = true;
		});
		while(!isEnd)
		{
			yield return null;
		}
		
		yield return null;
	}

	/// <summary>
	/// フルオート状態を設定する
	/// </summary>
	private void setFullAutoSkip(bool value)
	{
		// Sets the HUD's full auto toggle state to on or off.
		hudController_.fullAutoSkip_.State = value ? (int)QuestHUDController.AutoStateFormat.on
			: (int)QuestHUDController.AutoStateFormat.off;
	}

	/// <summary>
	/// 障害物破壊
	/// </summary>
	private IEnumerator clearObstacle()
	{
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		QuestDataCache.ProgressParameter param = cache.QuestParameter;

		Hashtable res = null;
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			WebApiClient client = (WebApiClient)sender; 
			client.clearObstacle(param.getType(), param.questId_, param.chapterId_, param.areaId_, delegate(object result)
			{
				res = (Hashtable)result;
			});
		});
		while(null == res)
		{
			yield return null;
		}

		// A failed clear switches off both auto modes and yields false.
		bool isSuccess = (bool)res["isSuccess"];
		if(!isSuccess)
		{
			hudController_.autoSkip_.State = (int)QuestHUDController.AutoStateFormat.off;
			hudController_.fullAutoSkip_.State = (int)QuestHUDController.AutoStateFormat.off;
			yield return false;
			yield break;
		}

		//自然に解消
		lastEventId_ = 0;
		chapterRewardInfo_ = areaRewardInfo_ = completeRewardInfo_ = rewardInfo_ = null;
		chapterToInboxHash_ = areaToInboxHash_ = bonusToInboxHash_ = toInboxHash_ = null;

		// 報酬とアイテム受け取りBOX送りハッシュ
		if(res.ContainsKey("reward"))
		{
			rewardInfo_ = (Hashtable)res["reward"];
		}
		if(res.ContainsKey("toInbox"))	// 安全策
		{
			toInboxHash_ = (Hashtable)res["toInbox"];
		}

		// The "uses" table names what was consumed and how much; it is turned into a negative
		// inventory change.
		Hashtable uses = (Hashtable)res["uses"];
		string itemId = string.Empty;
		int costAmount = 0;
		switch((string)uses["category"])
		{
		case "resource":
			// For resources the first key found in the order gold, food, wood, iron is used:
			// {category: "resource", gold: 300} gives the gold item and -300.
			if(uses.ContainsKey("gold"))
			{
				itemId = "item11_0000101";
				costAmount = -(int)(double)uses["gold"];
			}
			else if(uses.ContainsKey("food"))
			{
				itemId = "item11_0000301";
				costAmount = -(int)(double)uses["food"];
			}
			else if(uses.ContainsKey("wood"))
			{
				itemId = "item11_0000201";
				costAmount = -(int)(double)uses["wood"];
			}
			else if(uses.ContainsKey("iron"))
			{
				itemId = "item11_0000401";
				costAmount = -(int)(double)uses["iron"];
			}
			break;
		case "potion":
			PotionTableAccessor potionTable = Singleton<PotionTableAccessor>.Instance;
			// For potions the first non-category key is used; with several potion keys, which one
			// comes first depends on Hashtable order.
			foreach(DictionaryEntry kv in uses)
			{
				string key = (string)kv.Key;
				if("category" == key)
				{
					continue;
				}
				itemId = potionTable.getItemId(key);
				costAmount = -(int)(double)kv.Value;
				break;
			}
			break;
		case "soul":
			if(uses.ContainsKey("purple"))
			{
				itemId = "item11_0001101";
				costAmount = -(int)(double)uses["purple"];
			}
			else if(uses.ContainsKey("red"))
			{
				itemId = "item11_0001201";
				costAmount = -(int)(double)uses["red"];
			}
			else if(uses.ContainsKey("green"))
			{
				itemId = "item11_0001501";
				costAmount = -(int)(double)uses["green"];
			}
			else if(uses.ContainsKey("blue"))
			{
				itemId = "item11_0001301";
				costAmount = -(int)(double)uses["blue"];
			}
			else if(uses.ContainsKey("yellow"))
			{
				itemId = "item11_0001401";
				costAmount = -(int)(double)uses["yellow"];
			}
			else if(uses.ContainsKey("black"))
			{
				itemId = "item11_0001601";
				costAmount = -(int)(double)uses["black"];
			}
			else if(uses.ContainsKey("white"))
			{
				itemId = "item11_0001701";
				costAmount = -(int)(double)uses["white"];
			}
			break;
		}

		// Inventory is changed only when an item was identified and the amount is not 0.
		if(string.Empty != itemId
		&& 0 != costAmount)
		{
			// The negative amount deducts the consumed items locally.
			RewardProcessor.process(itemId, costAmount);
		}

		yield return true;
	}

	/// <summary>
	/// レイドボスボタンを有効にする
	/// </summary>
	private void setActiveRaidBossButton()
	{
		hudController_.setActiveRaidBossButton();
	}

	/// <summary>
	/// ヒエラルキーの取得
	/// </summary>
	public Script.Layouter Layouter
	{
		// Must be set before startQuest, which ends early without it; stepNext, changeNode and the
		// message-name commands use it directly.
		get	{ return layouter_; }
		set	{ layouter_ = value; }
	}
	
	/// <summary>
	/// upヒエラルキーの取得
	/// </summary>
	public QuestHUDController HUDController
	{
		// Read-only access to the HUD controller given to the constructor.
		get	{ return hudController_; }
	}

	/// <summary>
	/// クリア済みのチャプターかを判定する
	/// </summary>
	bool isCompletedChapter()
	{
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		// Without chapter data the chapter counts as not completed.
		Hashtable chapter = cache.ChapterData;
		if(null == chapter)
		{
			return false;
		}
		// Any non-zero "complete" value means the chapter is already completed.
		return !(0 == (int)(double)chapter["complete"]);
	}

	/// <summary>
	/// エリアクリアのチェック
	/// </summary>
	private void checkAreaComplite()
	{
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		QuestDataCache.ProgressParameter param = cache.QuestParameter;
		QuestIndexTableAccessor indexTable = Singleton<QuestIndexTableAccessor>.Instance;

		// The area counts as complete once the step reaches the area's step count, unless that
		// count is -1 or lower.
		if(-1 < areaStepCount_ && areaStepCount_ <= param.step_)
		{
			// エリアクリアとみなす
			isSectionBorder_ = true;
			cache.AreaCompleteType = QuestDataCache.CompleteType.area;
			// In an already completed chapter, completion stays at area level and no chapter or
			// quest completion is reported again.
			if(isCompletedChapter())
			{
				return;
			}

			int areaCount = indexTable.getAreaCount((QuestIndexTableAccessor.Type)param.type_, param.questId_, param.chapterId_);
			int chapterCount = indexTable.getChapterCount((QuestIndexTableAccessor.Type)param.type_, param.questId_);
			
			// The last area of its chapter raises completion to chapter: with 10 areas, area 10
			// gives chapter.
			if(param.areaId_ == areaCount)
			{
				// チャプタークリアとみなす
				cache.AreaCompleteType = QuestDataCache.CompleteType.chapter;
			}
			// The last area of the last chapter raises it to quest: chapter 3 of 3 and area 10 of
			// 10 gives quest.
			if(param.chapterId_ == chapterCount
			&& param.areaId_ == areaCount)
			{
				// クエストクリアとみなす
				cache.AreaCompleteType = QuestDataCache.CompleteType.quest;
			}
		}
	}

	/// <summary>
	/// クエスト初期ボタン再生
	/// </summary>
	private void playQuestButtonSE()
	{
		QuestDataCache.ProgressParameter param = Singleton<QuestDataCache>.Instance.QuestParameter;

		QuestAreaTableAccessor areaTable = Singleton<QuestAreaTableAccessor>.Instance;

		// The ground material of the current section selects the sound row.
		int materialId = areaTable.getGroundMaterial((QuestIndexTableAccessor.Type)param.type_, param.questId_,
			param.chapterId_, param.areaId_, sectionId_);

		// (1.木板 ／ 2.草原 ／ 3.土 ／ 4.雪)以外の場合は再生しない
		if(materialId < 1 || 4 < materialId)
		{
			return;
		}

		//QUEST初期:「se100」、直進:「se101」、歩く:「se102」
		string[,] sesheet = new string[,]{
				{"se100", "se101", "se102"},
				{"se251", "se252", "se253"},
				{"se254", "se255", "se256"},
				{"se257", "se258", "se259"},
		};

		// Picks column 0, 1 or 2 at random; material 2 uses row 1, so one of se251, se252 or se253
		// plays.
		int column = UnityEngine.Random.Range(0, sesheet.GetLength(1));
		
		//前ページの指定から、各シートを参照し効果音再生
		ServiceLocator<SoundPlayer>.Instance.sePlay(sesheet[materialId - 1, column]);
	}

	/// <summary>
	/// クエストボタンの押下待ち
	/// </summary>
	private IEnumerator playQuestButtonWait()
	{
		// Shows the quest button and waits for it to be clicked, for skip mode, or for a click
		// outside other UI.
		UIButton	button = hudController_.QuestButton;
		button.gameObject.SetActiveRecursively(true);
		bool isClick = false;

		// The click receiver is the child named "rceiver"; its mediator sets isClick through the
		// callback.
		ScriptButtonEventMediator eventMediator = button.transform.FindChild("rceiver").gameObject.GetComponent<ScriptButtonEventMediator>();
		eventMediator.setup(delegate(object res){isClick = true;}, isClick);

		while(!isClick)
		{
			bool isInput = false;
			if(Input.GetMouseButtonDown(0))
			{
				isInput = true;
			}
			
			// In skip mode the button shows its pressed state for one frame and the wait ends.
			if(Script.Layouter.IsSkip)
			{
				button.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
				yield return null;
				break;
			}

			// A mouse press also counts when script clicks are enabled and the pointer did not hit
			// any UI element.
			if(Script.Layouter.isClickEnable_
			&& !UIManager.instance.DidAnyPointerHitUI() && isInput)
			{
				button.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
				yield return null;
				break;
			}
			yield return null;
		}

		// The button is hidden and returned to its normal state whichever way the wait ended.
		button.gameObject.SetActiveRecursively(false);
		button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
	}
	#endregion -- impl --
}
#endregion -- QuestScriptCommand --
