/*
 * Caches one player's quest state in memory: decks, deck characters, avatar, per-type progress,
 * and per-type complete flags, chapter data and reward flags fetched from the server through the
 * reliable RpcQueue, plus asset cache references for items, scripts, avatar images and
 * backgrounds. setup starts the process coroutine, which loads missing decks and avatar, then
 * characters, then progress, then chapter data and reward flags for the current position, and
 * finally invokes the setup callback. currentQuestType_ selects which per-type dictionary most
 * getters and cache methods use, and QuestParameter holds the position those lookups read. The
 * cache methods call back at once when data is already stored, otherwise after the server answers;
 * uncache and clear methods drop entries so the next call fetches again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestDataCache 
{
	public delegate void Callback();
	public delegate void Callback2(bool isFirstTime);

	public int lastEventId_ { get; set; }
	public string friendId_ { get; set; }
	/// <summary>
	/// Key of the active deck inside Decks; getAttackCharactorIds and getPartyCharactor read entry
	/// "0" under it.
	/// </summary>
	public static readonly string activeDeckName_g = "quest";

	public enum QuestType
	{
		Invalid,
		Story,
		Random,
		Event,
		Random2,
		Event2,
		Event3,
	}
	/// <summary>
	/// Indexed by the quest type's int value, so the order must follow QuestType with Invalid at 0;
	/// these strings are the type names sent to the server.
	/// </summary>
	private static readonly string[] typeNames_g = new string[]
	{
		"invalid",
		"story",
		"random",
		"event",
		"random2",
		"event2",
		"event3",
	};

	/// <summary>
	/// Position within a quest type; every field starts at -1, which marks it as not loaded.
	/// </summary>
	public class ProgressParameter
	{
		public int type_ = -1;
		public int questId_ = -1;
		public int chapterId_ = -1;
		public int areaId_ = -1;
		public int step_ = -1;

		public ProgressParameter()
		{
		}

		public bool IsValid
		{
			get
			{
				// Only the step decides validity, so step 0 counts as valid while the default -1
				// does not.
				return 0 <= step_;
			}
		}

		public string getType()
		{
			// A negative type gives an empty string instead of indexing the name table out of
			// range.
			if (type_ < 0) return string.Empty;
			return typeNames_g[type_];
		}

		public QuestType getQuestType()
		{
			return (QuestType)type_;
		}
	}
	
	private bool isRunning_ = false;
	private Callback callback_;
	private static readonly string progressStoryKeyName_g = "story";
	private static readonly string progressEventKeyName_g = "event";
	private static readonly string progressRandomKeyName_g = "random";
	private static readonly string progressRandom2KeyName_g = "random2";
	private static readonly string progressEvent2KeyName_g = "event2";
	private static readonly string progressEvent3KeyName_g = "event3";
	private static readonly string progressLastKeyName_g = "last";
	private static readonly string progressCurrentKeyName_g = "current";

	/// <summary>
	/// Order must match the types array in setQuestParameter, which pairs the two by index; this
	/// order differs from typeNames_g.
	/// </summary>
	private static readonly string[] progressKeyNames_g = new string[]
	{
		progressStoryKeyName_g,
		progressRandomKeyName_g,
		progressEventKeyName_g,
		progressRandom2KeyName_g,
		progressEvent2KeyName_g,
		progressEvent3KeyName_g,
	};

	public class DeckParameter
	{
		public int atkPoint_;
		public int defPoint_;
		public int intPoint_;

		public DeckParameter()
		{
		}
	}

	private AssetCache.Cache bgCache_ = null;
	private Hashtable deckTable_ = null;
	private Hashtable characters_ = null;
	private DeckParameter deckParameter_ = new DeckParameter();
	private Hashtable lastExecuteData_ = null;
	private Hashtable avatar_;
	private int encountId_ = 0;
	private Hashtable playerAvatorParam_;
	/// <summary>
	/// Last reported progress per quest type, filled by setQuestParameter; a missing key means no
	/// progress for that type.
	/// </summary>
	private Dictionary<QuestIndexTableAccessor.Type, ProgressParameter> questParameter_
		= new Dictionary<QuestIndexTableAccessor.Type, ProgressParameter>();

	/// <summary>
	/// Story "current" position from the server, used by openQuest to gate event and random quests.
	/// </summary>
	private ProgressParameter storyProgressFrontParameter_ = new ProgressParameter();
	private QuestIndexTableAccessor.Type currentQuestType_ = QuestIndexTableAccessor.Type.Story;

	/// <summary>
	/// Not filled in the constructor: a key exists only once cacheCompleteFlags has stored that
	/// type, so its presence doubles as the cached test.
	/// </summary>
	private Dictionary<QuestIndexTableAccessor.Type, Hashtable> completeFlags_
		= new Dictionary<QuestIndexTableAccessor.Type, Hashtable>();
	/// <summary>
	/// Chapter tables per type keyed by getChapterDataKey; the constructor creates an inner table
	/// for all six playable types.
	/// </summary>
	private Dictionary<QuestIndexTableAccessor.Type, Dictionary<string, Hashtable>> chapterData_
		= new Dictionary<QuestIndexTableAccessor.Type, Dictionary<string, Hashtable>>();
	private Dictionary<QuestIndexTableAccessor.Type, Dictionary<int, Hashtable>> questRewardFlags_
		= new Dictionary<QuestIndexTableAccessor.Type, Dictionary<int, Hashtable>>();
	private Dictionary<string, AssetCache.Cache> scriptCache_
		= new Dictionary<string, AssetCache.Cache>();

	private CharacterTableAccessor.SexType avatarSexType_ = CharacterTableAccessor.SexType.UNKNOWN;
	private ProgressParameter currentProgressParameter_ = new ProgressParameter();
	private string playerAvatarName_ = string.Empty;
	private string playerAvatarNamePlateName_ = string.Empty;
	private string playerAvatorBaseName_ = string.Empty;

	private Dictionary<string, AssetCache.Cache> itemAssetCache_
		= new Dictionary<string, AssetCache.Cache>();
	private Dictionary<string, AssetCache.Cache> cchAssetCache_
		= new Dictionary<string, AssetCache.Cache>();

	/// <summary>
	/// Null table and 0 until a caller sets a raid boss.
	/// </summary>
	private KeyValuePair<Hashtable, int> raidBossEntry_ = new KeyValuePair<Hashtable, int>(null, 0);
	private string raidBossId_ = string.Empty;

	public class RandomQuestInfo
	{
		public int score_ = -1;
		public int ranking_ = -1;

		public RandomQuestInfo()
		{
		}
	}
	private RandomQuestInfo randomQuestInfo_ = new RandomQuestInfo();

	/// <summary>
	/// Runs when the garbage collector finalizes the object, so the moment these static skip flags
	/// are reset is not predictable.
	/// </summary>
	~QuestDataCache()
	{
		Script.Layouter.isAutoSkip_ = false;
		Script.Layouter.isFullAutoSkip_ = false;
	}

	public QuestDataCache()
	{
		// Pre-creating the inner tables lets indexers such as chapterData_[currentQuestType_] work
		// for any playable type; Invalid has no entry and would throw KeyNotFoundException.
		chapterData_.Add(QuestIndexTableAccessor.Type.Story, new Dictionary<string, Hashtable>());
		chapterData_.Add(QuestIndexTableAccessor.Type.Random, new Dictionary<string, Hashtable>());
		chapterData_.Add(QuestIndexTableAccessor.Type.Event, new Dictionary<string, Hashtable>());
		chapterData_.Add(QuestIndexTableAccessor.Type.Random2, new Dictionary<string, Hashtable>());
		chapterData_.Add(QuestIndexTableAccessor.Type.Event2, new Dictionary<string, Hashtable>());
		chapterData_.Add(QuestIndexTableAccessor.Type.Event3, new Dictionary<string, Hashtable>());

		questRewardFlags_.Add(QuestIndexTableAccessor.Type.Story, new Dictionary<int, Hashtable>());
		questRewardFlags_.Add(QuestIndexTableAccessor.Type.Random, new Dictionary<int, Hashtable>());
		questRewardFlags_.Add(QuestIndexTableAccessor.Type.Event, new Dictionary<int, Hashtable>());
		questRewardFlags_.Add(QuestIndexTableAccessor.Type.Random2, new Dictionary<int, Hashtable>());
		questRewardFlags_.Add(QuestIndexTableAccessor.Type.Event2, new Dictionary<int, Hashtable>());
		questRewardFlags_.Add(QuestIndexTableAccessor.Type.Event3, new Dictionary<int, Hashtable>());

		questParameter_.Clear();
		IsPlaying = false;
		lastEventId_ = 0;
	}

	/// <summary>
	/// Stores the callback and launches process on a new GameObject's OneTimeCoroutineCaller;
	/// isRunning stays true until process finishes just before invoking the callback.
	/// </summary>
	public void setup(Callback callback)
	{
		callback_ = callback;
		isRunning_ = true;
		GameObject callerObject = new GameObject();
		OneTimeCoroutineCaller caller = callerObject.AddComponent<OneTimeCoroutineCaller>();
		caller.call(new OneTimeCoroutineCaller.Callback(process));
	}

	public bool isRunning
	{
		get { return isRunning_; }
	}

	public Hashtable Decks
	{
		get { return deckTable_; }
		set
		{
			deckTable_ = value;
		}
	}
	
	public Hashtable Characters
	{
		get { return characters_; }
		set
		{
			characters_ = value;
		}
	}

	public CharacterTableAccessor.SexType AvatarSexType
	{
		get { return avatarSexType_; }
	}

	public bool IsPlaying { get; set; }

	public string PlayerAvatarName
	{
		get { return playerAvatarName_; }
		set { playerAvatarName_ = value; }
	}

	public string PlayerAvatarNamePlateName
	{
		get { return playerAvatarNamePlateName_; }
		set { playerAvatarNamePlateName_ = value; }
	}

	public Hashtable LastExecuteData
	{
		get
		{
			return lastExecuteData_;
		}
		set
		{
			lastExecuteData_ = value;
		}
	}

	public int lastStepCount { get; set; }

	/// <summary>
	/// Changing the type also swaps QuestParameter to the stored progress for that type, or to an
	/// invalid parameter when none was loaded.
	/// </summary>
	public QuestIndexTableAccessor.Type CurrentQuestType
	{
		get { return currentQuestType_; }
		set
		{
			currentQuestType_ = value;
			// Falls back to a fresh invalid parameter so later readers never get null.
			QuestParameter = QuestProgressParameter ?? new ProgressParameter();
		}
	}

	public Hashtable ChapterData
	{
		get
		{
			// Looks up the table of the current type but builds the key from QuestParameter;
			// returns null when the position is invalid or the chapter has not been cached.
			var chapterTable = chapterData_[currentQuestType_];
			ProgressParameter param = QuestParameter;
			if (!param.IsValid) return null;
			string key = getChapterDataKey(param.questId_, param.chapterId_);
			if (!chapterTable.ContainsKey(key)) return null;
			return chapterTable[key];
		}
	}

	private string getQuestDataKey(QuestIndexTableAccessor.Type type, int questId)
	{
		return "quest_" + ((int)type).ToString() + "_" + questId.ToString("D4");
	}

	/// <summary>
	/// Returns null unless QuestParameter is valid, even when flags for the given type and quest
	/// are cached.
	/// </summary>
	public Hashtable getQuestRewardOpenFlags(QuestIndexTableAccessor.Type type, int questId)
	{
		var flags = questRewardFlags_[type];
		ProgressParameter param = QuestParameter;
		if (!param.IsValid) return null;
		if (!flags.ContainsKey(questId)) return null;
		return flags[questId];
	}

	public Hashtable QuestRewardOpenFlags
	{
		get
		{
			ProgressParameter param = QuestParameter;
			if (!param.IsValid) return null;
			return getQuestRewardOpenFlags(currentQuestType_, param.questId_);
		}
	}

	public ProgressParameter QuestProgressParameter
	{
		get
		{
			// Returns null when setQuestParameter stored nothing for the current type.
			return questParameter_.ContainsKey(currentQuestType_) ?
				questParameter_[currentQuestType_] : null;
		}
		set
		{
			if (value == null)
			{
				// Assigning null removes the current type's entry instead of storing null.
				questParameter_.Remove(currentQuestType_);
				return;
			}
			questParameter_[currentQuestType_] = value;
		}
	}

	public ProgressParameter getProgressParameter(QuestIndexTableAccessor.Type type)
	{
		ProgressParameter ret;
		// TryGetValue leaves ret null when the type has no progress.
		questParameter_.TryGetValue(type, out ret);
		return ret;
	}

	public ProgressParameter QuestParameter
	{
		get
		{
			return currentProgressParameter_;
		}
		set
		{
			currentProgressParameter_ = value;
		}
	}

	public ProgressParameter StoryFrontParameter
	{
		get
		{
			return storyProgressFrontParameter_;
		}
		set
		{
			storyProgressFrontParameter_ = value;
		}
	}

	public string getQuestName(QuestIndexTableAccessor.Type type, int questId)
	{
		// The quest id is zero-padded to four digits; for example a type value of 3 and quest 7
		// give "quest_3_0007".
		return string.Format("quest_{0}_{1:D4}", (int)type, questId);
	}

	public Hashtable getCompleteFlags(QuestIndexTableAccessor.Type type, int questId)
	{
		// Throws KeyNotFoundException if complete flags for this type were never cached; returns
		// null only when that quest has no entry.
		var completeFlags = completeFlags_[type];
		string questName = getQuestName(type, questId);
		if (!completeFlags.ContainsKey(questName)) return null;
		return (Hashtable)completeFlags[questName];
	}

	public Hashtable getCompleteFlags(QuestIndexTableAccessor.Type type)
	{
		return completeFlags_[type];
	}

	public Hashtable CompleteFlags
	{
		get
		{
			// Requires cacheCompleteFlags for the current type first, for the same reason.
			return completeFlags_[currentQuestType_];
		}
	}

	public DeckParameter CurrentDeckParameter
	{
		get { return deckParameter_; }
		private set { deckParameter_ = value; }
	}

	public int EncountId
	{
		get { return encountId_; }
		set { encountId_ = value; }
	}

	public KeyValuePair<Hashtable, int> RaidBossEntry
	{
		get { return raidBossEntry_; }
		set { raidBossEntry_ = value; }
	}

	public string RaidBossId
	{
		get { return raidBossId_; }
		set { raidBossId_ = value; }
	}

	public enum CompleteType
	{
		none = 0,
		area = 1,
		chapter = 2,
		quest = 3,
	}

	private CompleteType areaCompleteType_;
	public CompleteType AreaCompleteType
	{
		get { return areaCompleteType_; }
		set { areaCompleteType_ = value; }
	}

	/// <summary>
	/// Requires cached chapter data for the current position; with area 2 it reads
	/// chapterData["area2"] and then item1 to item4.
	/// </summary>
	public bool[] getAreaItemOpenFlag()
	{
		ProgressParameter param = QuestParameter;
		if (!param.IsValid) return null;
		Hashtable chapterData = ChapterData;
		bool[] ret = new bool[4];
		Hashtable area = (Hashtable)chapterData["area" + param.areaId_];
		for (int i = 0; i < 4; ++i)
		{
			ret[i] = false;
			string name = "item" + (i + 1);
			if (!area.ContainsKey(name)) continue;
			Hashtable item = (Hashtable)area[name];
			// Server numbers arrive as double; any nonzero "open" marks the item slot as open, and
			// missing items stay false.
			if (((double)item["open"]) != 0)
			{
				ret[i] = true;
			}
		}

		return ret;
	}

	public int getAreaStep()
	{
		ProgressParameter param = QuestParameter;
		// Returns 0 when no position is loaded; otherwise chapter data must already be cached.
		if (!param.IsValid) return 0;

		Hashtable chapterData = ChapterData;
		Hashtable area = (Hashtable)chapterData["area" + param.areaId_];
		return (int)((double)area["step"]);
	}

	public void cacheCompleteFlags(Callback2 callback)
	{
		cacheCompleteFlags(currentQuestType_, callback);
	}

	private void openQuest(QuestIndexTableAccessor.Type questType, Callback2 callback)
	{
		// Gates the server's open call on story progress: event types need a story quest id other
		// than 0, and random types need story quest above 1 or chapter 2 or more.
		ProgressParameter storyParam = StoryFrontParameter;
		if (questType == QuestIndexTableAccessor.Type.Event
			|| questType == QuestIndexTableAccessor.Type.Event2
			|| questType == QuestIndexTableAccessor.Type.Event3)
		{
			if (storyParam.questId_ == 0)
			{
				callback(false);
				return;
			}
		}
		else if (questType == QuestIndexTableAccessor.Type.Random
			|| questType == QuestIndexTableAccessor.Type.Random2)
		{
			// For example story quest 1 chapter 1 skips the open call, while quest 1 chapter 2
			// proceeds.
			if (storyParam.questId_ <= 1 && storyParam.chapterId_ < 2)
			{
				callback(false);
				return;
			}
		}

		// Stays true if the server reply has no "addWork" key.
		bool isFirstTime = true;
		ServiceLocator<RpcQueue>.Instance.reliable(sender => {
			
			var rpc = (WebApiClient)sender;
			var configs = ServiceLocator<Configs>.Instance;
			if (configs.IsDebugMode)
			{
				rpc.debug_openQuest(typeNames_g[(int)questType], result =>
				{
					var retObject = (Hashtable)result;
					if (retObject.ContainsKey("addWork"))
					{
						isFirstTime = (bool)retObject["addWork"];
					}

					callback(isFirstTime);
				});
			}
			else
			{
				rpc.openQuest(typeNames_g[(int)questType], result =>
				{
					var retObject = (Hashtable)result;
					if (retObject.ContainsKey("addWork"))
					{
						isFirstTime = (bool)retObject["addWork"];
					}

					callback(isFirstTime);
				});
			}
		});
	}

	/// <summary>
	/// When openQuest skips the server call it still invokes this lambda with false, so complete
	/// flags are fetched either way; the debug flag in Configs selects the debug request.
	/// </summary>
	public void cacheCompleteFlags(QuestIndexTableAccessor.Type questType, Callback2 callback)
	{
		if (completeFlags_.ContainsKey(questType))
		{
			// Already cached types report false without contacting the server.
			callback(false);
			return;
		}

		openQuest(questType, isFirstTime =>
		{
			ServiceLocator<RpcQueue>.Instance.reliable(sender => {
				var rpc = (WebApiClient)sender;

				var configs = ServiceLocator<Configs>.Instance;
				if (configs.debugGetQuestCompleteFlags)
				{
					rpc.debug_getQuestCompleteFlags(typeNames_g[(int)questType], result =>
					{
						completeFlags_.Add(questType, (Hashtable)result);
						callback(isFirstTime);
					});
				}
				else
				{
					rpc.getQuestCompleteFlags(typeNames_g[(int)questType], result =>
					{
						completeFlags_.Add(questType, (Hashtable)result);
						callback(isFirstTime);
					});
				}
			});
		});
	}

	public void uncacheCompleteFlags()
	{
		uncacheCompleteFlags(currentQuestType_);
	}

	/// <summary>
	/// Removing the type makes the next cacheCompleteFlags call open the quest and fetch flags
	/// again.
	/// </summary>
	public void uncacheCompleteFlags(QuestIndexTableAccessor.Type questType)
	{
		if (!completeFlags_.ContainsKey(questType))
		{
			return;
		}
		completeFlags_.Remove(questType);
	}

	public void cacheQuestRewardOpenFlags(int questId, Callback callback)
	{
		// The table is captured now, so the reply goes into the type current at call time; the
		// type name sent is read when the queued request runs.
		var rewordFlags = questRewardFlags_[currentQuestType_];

		if (rewordFlags.ContainsKey(questId))
		{
			callback();
			return;
		}

		ServiceLocator<RpcQueue>.Instance.reliable(sender => {
			var rpc = (WebApiClient)sender;

			rpc.getQuestRewardOpenFlags(typeNames_g[(int)currentQuestType_], questId,
				result =>
				{
					rewordFlags.Add(questId, (Hashtable)result);
					callback();
				});
		});
	}

	public void uncacheQuestRewardOpenFlags(int questId)
	{
		var rewordFlags = questRewardFlags_[currentQuestType_];
		if (rewordFlags.ContainsKey(questId))
		{
			rewordFlags.Remove(questId);
		}
	}

	/// <summary>
	/// Combines ids without padding; quest 3 chapter 2 gives "3_2".
	/// </summary>
	private string getChapterDataKey(int questId, int chapterId)
	{
		return questId.ToString() + "_" + chapterId.ToString();
	}

	/// <summary>
	/// Uses the current quest type; the callback runs immediately if the key is already cached,
	/// otherwise after the server reply is stored.
	/// </summary>
	public void cacheChapterData(int questId, int chapterId, Callback callback)
	{
		var chapterTable = chapterData_[currentQuestType_];

		string key = getChapterDataKey(questId, chapterId);
		if (chapterTable.ContainsKey(key))
		{
			callback();
			return;
		}

		ServiceLocator<RpcQueue>.Instance.reliable(sender => {
		var rpc = (WebApiClient)sender;
							
		rpc.getQuestChapterData(typeNames_g[(int)currentQuestType_], questId, chapterId,
			result =>{
				chapterTable.Add(key, (Hashtable)result);
				callback();
			});
		});
	}

	public void uncacheChapterData(int questId, int chapterId)
	{
		var chapterTable = chapterData_[currentQuestType_];

		string key = getChapterDataKey(questId, chapterId);
		if (chapterTable.ContainsKey(key))
		{
			chapterTable.Remove(key);
		}
	}

	/// <summary>
	/// Requests are queued and their callbacks only assign captured locals, so each while loop
	/// polls every frame until those locals are set.
	/// </summary>
	private IEnumerator process()
	{
		var decks = Decks;
		// Read before progress is loaded; if QuestParameter is still invalid here, both stay null
		// and are requested later from the fresh position.
		var chapter = ChapterData;
		var reward = QuestRewardOpenFlags;
		PlayerDeckCache playerDeckCache = Singleton<PlayerDeckCache>.Instance;

		if (null == decks)
		{
			ServiceLocator<RpcQueue>.Instance.reliable(sender =>{
				var rpc = (WebApiClient)sender;
			
				rpc.getDecks(result =>
				{
					decks = (Hashtable)result;
				});
			});

		}

		if (string.Empty == playerAvatarName_)
		{
			ServiceLocator<RpcQueue>.Instance.reliable(sender =>{
				var rpc = (WebApiClient)sender;

				rpc.getAvatarCharacters(new ArrayList(), result =>
				{
					var table = (Hashtable)result;
					avatar_ = table;
				
					// Each entry overwrites the avatar fields, so with several entries the last
					// one enumerated wins.
					foreach(DictionaryEntry avatar in table)
					{
						Hashtable avatorTable = (Hashtable)avatar.Value;
						string avatorBaseName = getCharacterName(avatorTable);
						playerAvatorBaseName_ = avatorBaseName;
						getCharacterNameToImageName(avatorBaseName, ref playerAvatarName_, ref playerAvatarNamePlateName_);

						string baseID = (string) avatorTable["baseId"];
						avatarSexType_ = Singleton<CharacterTableAccessor>.Instance.getGender(baseID);
						playerAvatorParam_ = avatorTable;
					}
				});
			});
		}

		while (null == decks || string.Empty == playerAvatarName_) yield return 0;

		var chara = Characters;
		// Decks must be stored before getAttackCharactorIds, which reads the Decks property rather
		// than the local.
		Decks = decks;

		if (null == chara)
		{
			ArrayList ids = getAttackCharactorIds();
			ServiceLocator<RpcQueue>.Instance.reliable(sender =>{
				var rpc = (WebApiClient)sender;

				rpc.getSelectCharacters(ids, result =>
				{
					chara = (Hashtable)result;
				});
			});
		}

		while (null == chara) yield return 0;

		playerDeckCache.Decks = decks;
		playerDeckCache.Characters = chara;
		Characters = chara;

		// Needs Characters set just above, since it iterates that table.
		calcDeckParameter();

		if (null == QuestProgressParameter)
		{
			Hashtable progress = null;

			ServiceLocator<RpcQueue>.Instance.reliable(sender =>{
				var rpc = (WebApiClient)sender;
				
				rpc.getQuestProgress(result =>
				{
					progress = (Hashtable)result;
				});
			});

			while (null == progress) yield return 0;

			// setQuestParameter also refreshes QuestParameter when it is invalid, which the
			// chapter and reward steps below depend on.
			setQuestParameter(progress);
		}

		// Each requested cache raises needCount and its callback raises cacheCount; the wait below
		// ends when both match, including when a callback ran synchronously because data was
		// already cached.
		int needCount = 0;
		int cacheCount = 0;

		if (null == chapter)
		{
			ProgressParameter param = QuestParameter;
			if (param.IsValid)
			{
				cacheChapterData(param.questId_, param.chapterId_,
					() =>
					{
						++cacheCount;
					});
				++needCount;
			}
		}

		// 必ず最後に。重要。
		if (null == reward)
		{
			ProgressParameter param = QuestParameter;
			if (param.IsValid)
			{
				cacheQuestRewardOpenFlags(param.questId_, 
					() =>
					{
						++cacheCount;
					});
				++needCount;
			}
		}

		while (cacheCount != needCount) yield return 0;

		// Runs only after every load above, just before isRunning drops and the setup callback
		// fires.
		EmergencyQuestChecker.updateCheck();
		isRunning_ = false;

		callback_();
	}

	public static string getCharacterName(Hashtable table)
	{
		string baseId = (string) table["baseId"];
		// The grade is converted to a reincarnation level and mapped to 1..5: level 4 gives 2.5,
		// truncated to 2, so the suffix is "_02_3_01"; level 0 clamps up to 1 and level 9 gives 5.
		float lv = CharacterStatus.toReincarnationGrade((int) (double) table["grade"]);
		lv = Mathf.Clamp(lv * 0.5f + 0.5f, 1.0f, 5.0f);
		string name = Singleton<CharacterTableAccessor>.Instance.getImageName(baseId);
		return name + "_" + ((int)lv).ToString("D2") + "_3_01";
	}

	/// <summary>
	/// Each output is written only when its ref argument is non-null, replacing "chara" with "cch"
	/// or "cna" in the base name.
	/// </summary>
	public static void getCharacterNameToImageName(string charaName, ref string cchName, ref string cnaName)
	{
		if (cchName != null)
		{
			cchName = charaName.Replace("chara", "cch");
		}
		if (cnaName != null)
		{
			cnaName = charaName.Replace("chara", "cna");
		}
	}

	/// <summary>
	/// Collects numeric entries of the active deck's first slot; values that are not doubles are
	/// skipped.
	/// </summary>
	public ArrayList getAttackCharactorIds()
	{
		int deckIndex = 0;
		Hashtable deck = (Hashtable)((Hashtable)Decks[activeDeckName_g])[deckIndex.ToString()];
		Hashtable ids = (Hashtable) deck["ids"];
		ArrayList ret = new ArrayList();
		foreach(DictionaryEntry id in ids)
		{
			if (typeof(double) != id.Value.GetType()) continue;
			int charaId = (int)((double) id.Value);

			ret.Add(charaId);
		}

		return ret;
	}

	/// <summary>
	/// Sums atk, def and int over all loaded characters; entries without "atk" are skipped, and def
	/// and int are then assumed present. A new DeckParameter replaces the old one.
	/// </summary>
	private void calcDeckParameter()
	{
		int atkPoint = 0;
		int defPoint = 0;
		int intPoint = 0;

		Hashtable characters = Characters;

		foreach(DictionaryEntry characterData in characters)
		{
			Hashtable character = (Hashtable) characterData.Value;

			if (!character.ContainsKey("atk"))
			{
				continue;
			}

			atkPoint += (int)((double)character["atk"]);
			defPoint += (int)((double)character["def"]);
			intPoint += (int)((double)character["int"]);
		}

		DeckParameter parameter = new DeckParameter();

		parameter.atkPoint_ = atkPoint;
		parameter.defPoint_ = defPoint;
		parameter.intPoint_ = intPoint;

		CurrentDeckParameter = parameter;
	}

	public Hashtable getPartyCharactor()
	{
		Hashtable characters = Characters;
		int deckIndex = 0;
		Hashtable deck = (Hashtable)((Hashtable)Decks[activeDeckName_g])[deckIndex.ToString()];
		List<int> ids = new List<int>();

		Hashtable attcknIds = (Hashtable) deck["ids"];
		// Both negative ids map to the avatar, giving it two draws; with three deck members the
		// list holds five ids and the avatar is picked 2 times in 5.
		ids.Add(-1); //Avatar
		ids.Add(-2); //Player
		foreach (DictionaryEntry id in attcknIds)
		{
			if (typeof(double) != id.Value.GetType()) continue;
			ids.Add((int) (double) id.Value);
		}

		// Unity's integer Random.Range excludes the maximum, so every index from 0 to Count-1 can
		// be drawn.
		int charaId = ids[Random.Range(0, ids.Count)];
		if (charaId < 0)
		{
			return playerAvatorParam_;
		}

		return (Hashtable) characters[charaId.ToString()];
	}

	public void setQuestParameter(Hashtable tables)
	{
		// An empty server reply keeps all previously stored progress.
		if (0 == tables.Count)
		{
			return;
		}

		// Types missing from the reply or lacking a "last" entry end up with no progress after
		// this clear.
		questParameter_.Clear();

		QuestIndexTableAccessor.Type[] types = new QuestIndexTableAccessor.Type[]
		{
			QuestIndexTableAccessor.Type.Story,
			QuestIndexTableAccessor.Type.Random,
			QuestIndexTableAccessor.Type.Event,
			QuestIndexTableAccessor.Type.Random2,
			QuestIndexTableAccessor.Type.Event2,
			QuestIndexTableAccessor.Type.Event3,
		};

		for(int i = 0; i < progressKeyNames_g.Length; i++)
		{
			var key = progressKeyNames_g[i];

			if (!tables.ContainsKey(key))
			{
				continue;
			}
			var target = (Hashtable)tables[key];

			if (!target.ContainsKey(progressLastKeyName_g))
			{
				continue;
			}

			var last = new HashAccessor((Hashtable)target[progressLastKeyName_g]);

			ProgressParameter param = new ProgressParameter();
			param.type_ = (int)types[i];
			param.questId_ = last.getInt("quest");
			param.chapterId_ = last.getInt("chapter");
			param.areaId_ = last.getInt("area");
			param.step_ = last.getInt("step");

			// Story keeps "last" as its progress and also reads "current" into
			// StoryFrontParameter.
			if (types[i] == QuestIndexTableAccessor.Type.Story)
			{
				var questTable = Singleton<QuestIndexTableAccessor>.Instance;
				if (! questTable.isClientEnable(types[i], param.questId_, param.chapterId_))
				{
					// A last position the client cannot use falls back to quest 1, chapter 1, area
					// 1, step 0.
					param.questId_ = 1;
					param.chapterId_ = 1;
					param.areaId_ = 1;
					param.step_ = 0;
				}
				questParameter_.Add(types[i], param);

				last = new HashAccessor((Hashtable)target[progressCurrentKeyName_g]);
				param = new ProgressParameter();
				param.type_ = (int)types[i];
				param.questId_ = last.getInt("quest");
				param.chapterId_ = last.getInt("chapter");
				param.areaId_ = last.getInt("area");
				param.step_ = last.getInt("step");

				if (! questTable.isClientEnable(types[i], param.questId_, param.chapterId_))
				{
					// An unusable front position steps back to the final area of the previous
					// quest: for quest 5 it takes quest 4's chapter count as its last chapter,
					// that chapter's area count as its last area, and that area's step.
					int chapterId = questTable.getChapterCount(types[i], param.questId_ - 1);
					int areaId = questTable.getAreaCount(types[i], param.questId_ - 1, chapterId);
					int step = questTable.getAreaStep(types[i], param.questId_ - 1, chapterId, areaId);

					param.questId_ = param.questId_ - 1;
					param.chapterId_ = chapterId;
					param.areaId_ = areaId;
					param.step_ = step;
				}
				
				StoryFrontParameter = param;
			}
			else
			{
				questParameter_.Add(types[i], param);
			}
		}

		ProgressParameter curParam = QuestParameter;
		// A position already valid is kept; otherwise it becomes the current type's new progress
		// or a fresh invalid one.
		if (!curParam.IsValid)
		{
			QuestParameter = QuestProgressParameter ?? new ProgressParameter();
		}
	}

	// Item用AssetCache処理
	public void clearItemAssetCache()
	{
		// Releases every held reference before emptying the table.
		foreach(var data in itemAssetCache_)
		{
			data.Value.release();
		} 
		itemAssetCache_.Clear();
	}

	public void saveItemAssetCache()
	{
		// Drops the references from the previous area before taking those for the current one.
		clearItemAssetCache();

		AssetCache assetCache = ServiceLocator<AssetCache>.Instance;
		ProgressParameter param = QuestParameter;

		var questTable = Singleton<QuestAreaTableAccessor>.Instance;
		// The shown items come from the current QuestParameter's type, quest, chapter and area.
		ArrayList itemIds = questTable.getShowItems(
			(QuestIndexTableAccessor.Type)param.type_, param.questId_, param.chapterId_, param.areaId_);

		var itemTbl = Singleton<ItemsTableAccessor>.Instance;
		foreach(string id in itemIds)
		{
			bool isAllSearch = false;
			string iconName = itemTbl.getIconName(id);
			string fileName = AssetPathConverter.convertUnity3dUrl(iconName);

			AssetCache.Cache cache = assetCache.findCache(string.Empty, fileName, ref isAllSearch);
			if (null == cache) continue;
			// A reference is added only when findCache reports isAllSearch false.
			if (!isAllSearch)
			{
				cache.addRef();
			}
			
			itemAssetCache_.Add(id, cache);			
		}
	}

	// Script用AssetCache処理
	public void cacheScript(string scriptName)
	{
		// Keyed by full path, so repeat calls for one script add a single reference, which
		// clearScriptCache releases.
		if (string.Empty == scriptName) { return; }

		string fileName = Script.StanderdLibrary.getScriptFullPathName(scriptName);
		if (scriptCache_.ContainsKey(fileName)) { return; }
		
		bool isAllSearch = false;
		AssetCache.Cache cache = ServiceLocator<AssetCache>.Instance.findCache(string.Empty, fileName, ref isAllSearch);
		if (null == cache) { return; }
		
		cache.addRef();
		scriptCache_.Add(fileName, cache);
	}

	public void clearScriptCache()
	{
		var it = scriptCache_.GetEnumerator();
		while(it.MoveNext())
		{
			it.Current.Value.release();
		}
		scriptCache_.Clear();
	}


	// CCH用AssetCache処理
	public void clearCCHAssetCache()
	{
		var it = cchAssetCache_.GetEnumerator();
		while(it.MoveNext())
		{
			it.Current.Value.release();
		}
		cchAssetCache_.Clear();
	}

	public void saveCCHAssetCache(string targetName)
	{
		clearCCHAssetCache();

		AssetCache assetCache = ServiceLocator<AssetCache>.Instance;

		ArrayList charaNames = new ArrayList();

		// Empty names are skipped; the avatar image and the target are looked up by their
		// converted asset paths.
		if (string.Empty != PlayerAvatarName)
		{
			charaNames.Add(PlayerAvatarName);
		}

		if (string.Empty != targetName)
		{
			charaNames.Add(targetName);
		}

		foreach(string name in charaNames)
		{
			bool isAllSearch = false;
			string fileName = AssetPathConverter.convertUnity3dUrl(name);

			AssetCache.Cache cache = assetCache.findCache(string.Empty, fileName, ref isAllSearch);
			if (null == cache) continue;
			if (!isAllSearch)
			{
				cache.addRef();
			}
			
			cchAssetCache_.Add(name, cache);
		}
	}

	// BG用AssetCache処理
	public void clearBGAssetCache()
	{
		if (null != bgCache_)
		{
			bgCache_.release();
			bgCache_ = null;
		}
	}

	/// <summary>
	/// A cache reported with isAllSearch true is not kept, so clearBGAssetCache never releases it.
	/// </summary>
	public void saveBgAssetCache(string bgName)
	{
		clearBGAssetCache();

		string fileName = AssetPathConverter.convertUnity3dUrl(bgName);
		bool isAllSearch = false;
		AssetCache assetCache = ServiceLocator<AssetCache>.Instance;
		// Searched within the Layouter file group, unlike the other lookups, which pass an empty
		// group.
		AssetCache.Cache cache =assetCache.findCache(Script.Layouter.fileGroupName_g, fileName, ref isAllSearch);
		if (null == cache || isAllSearch) return;
		cache.addRef();
		bgCache_ = cache;
	}

	// Caches
	public void clear()
	{
		// Releases the three table singletons first, then every asset reference held here.
		clearTables();
		clearItemAssetCache();
		clearBGAssetCache();
		clearCCHAssetCache();
		clearScriptCache();
	}

	public void clearTables()
	{
		// Each singleton is released and cleared only if it currently exists.
		if (Singleton<QuestAreaTableAccessor>.Valid)
		{
			Singleton<QuestAreaTableAccessor>.Instance.release();
			Singleton<QuestAreaTableAccessor>.clear();
		}
		if (Singleton<QuestBannerTableAccessor>.Valid)
		{
			Singleton<QuestBannerTableAccessor>.Instance.release();
			Singleton<QuestBannerTableAccessor>.clear();
		}
		if(Singleton<QuestIndexTableAccessor>.Valid)
		{
			Singleton<QuestIndexTableAccessor>.Instance.release();
			Singleton<QuestIndexTableAccessor>.clear();
		}
	}

	public RandomQuestInfo CurrentRandomQuestInfo
	{
		get { return randomQuestInfo_; }
		private set { randomQuestInfo_ = value; }
	}

	/// <summary>
	/// Always asks the server and replaces the stored info with a new object; score and rank arrive
	/// as doubles.
	/// </summary>
	public void cacheRandomQuestInfo(Callback callback)
	{
		ServiceLocator<RpcQueue>.Instance.reliable(sender =>{
			var rpc = (WebApiClient)sender;

			rpc.getRandomQuestRanking(result =>
			{
				var retObject = (Hashtable)result;
				RandomQuestInfo info = new RandomQuestInfo();
				info.score_ = (int)((double)retObject["score"]);
				info.ranking_ = (int)((double)retObject["rank"]);

				CurrentRandomQuestInfo = info;
				
				callback();
			});
		});
	}

	/// <summary>
	/// Only the two random types read a correction from the event coefficient table, truncated to
	/// int; all other types cost 0.
	/// </summary>
	public int getAddStepCost()
	{
		int ret = 0;
		switch (currentQuestType_)
		{
		case QuestIndexTableAccessor.Type.Random:
			ret = (int) Singleton<EventCoefTableAccessor>.Instance.getValue("random_cost_correction");
			break;
		case QuestIndexTableAccessor.Type.Random2:
			ret = (int) Singleton<EventCoefTableAccessor>.Instance.getValue("random2_cost_correction");
			break;
		}

		return ret;
	}
}
