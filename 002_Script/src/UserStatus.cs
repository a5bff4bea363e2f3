/*
 * Keeps the local player's state in memory and refreshes it from server answers given as
 * Hashtables, where numbers are read only when boxed as double and text only when it is a string.
 * Each update method reads just the keys present and leaves the rest as they were. Changes go
 * through setters that store the value and then fire the registered ValueCallbacks: change
 * callbacks get (old, new), update callbacks get (current, maximum or needed exp). Each slot holds
 * one callback, so registering again replaces the earlier one. The action point and resource
 * tables are filled in the constructor from the key lists, so those keys always resolve.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The local player's status as last read from the server: profile, experience, action points,
/// resources, possession counts and limits, maps, travels and social counters. Views register
/// callbacks and are told of each change.
/// </summary>
public class UserStatus
{
	/// <summary>
	/// value0 and value1 differ by callback: change callbacks receive the old and new value, update
	/// callbacks the current value and its maximum (or the exp needed to level up).
	/// </summary>
	public delegate void ValueCallback(double value0, double value1);

	// 行動力のキー
	public const string politicActionPointkeyName_g = "politicPoint";
	public const string missionActionPointkeyName_g = "missionPoint";
	public const string battleActionPointkeyName_g = "battlePoint";
	/// <summary>
	/// The constructor creates one ActionPoint per name here, and updateActionPoint reads the
	/// server table in this order, so a key added here is both stored and parsed.
	/// </summary>
	public static readonly string[] actionPointKeyNames_g = {
		politicActionPointkeyName_g, missionActionPointkeyName_g, battleActionPointkeyName_g,
	};

	// 資源のキー
	public const string resourcesGoldKeyName_g = "gold";
	public const string resourcesFoodKeyName_g = "food";
	public const string resourcesWoodKeyName_g = "wood";
	public const string resourcesIronKeyName_g = "iron";
	public const string resourcesStoneKeyName_g = "stone";
	public const string resourcesCreditKeyName_g = "credit";
	/// <summary>
	/// Credit is a resource key with no entry in resourceItems_g; credit items are matched by
	/// prefix in convItemIdToResourceKey.
	/// </summary>
	private static readonly string[] resourceKeyNames_g = {
		resourcesGoldKeyName_g, resourcesFoodKeyName_g, resourcesWoodKeyName_g,
		resourcesIronKeyName_g, resourcesStoneKeyName_g, resourcesCreditKeyName_g,
	};

	// 所持上限のキー
	public const string characterLimitKeyName_g = "character";
	/// <summary>
	/// The building and equip limits are read only through MaxBuildingCount and MaxEquipCount,
	/// which look them up in limits_ on each call.
	/// </summary>
	private const string buildingLimitKeyName_g = "building";
	private const string equipLimitKeyName_g = "equip";

	/// <summary>マップ数(本拠地, 副マップ, 水上マップ)</summary>
	public const int defaultMapCount_g = 3;

	// 資源・行動力アイテムとキーの対応
	private static readonly Dictionary<string, string> resourceItems_g = new Dictionary<string, string>() {
		{"item11_0000101", resourcesGoldKeyName_g},
		{"item11_0000201", resourcesWoodKeyName_g},
		{"item11_0000301", resourcesFoodKeyName_g},
		{"item11_0000401", resourcesIronKeyName_g},
	};
	/// <summary>
	/// Item IDs not listed here map to "none" in convItemIdToActionKey.
	/// </summary>
	private static readonly Dictionary<string, string> actionItems_g = new Dictionary<string, string>() {
		{"item11_0000701", politicActionPointkeyName_g},
		{"item11_0000702", missionActionPointkeyName_g},
		{"item11_0000703", battleActionPointkeyName_g},
	};
	/// <summary>
	/// Any item ID starting with this prefix counts as credit, checked only after the exact
	/// resourceItems_g lookup fails.
	/// </summary>
	private const string creditItemPrefix_g = "item11_00008";

	/// <summary>
	/// The static update methods below reach the shared instance through this property.
	/// </summary>
	public static UserStatus Instance {
		get { return Singleton<UserStatus>.Instance; }
	}

	//--------------------------------------------------
	// 内部クラス

	public class PlayerEntry
	{
		/// <summary>
		/// getDefaultPoliticBgmName uses the indexer, so every EthnicType passed in must have an
		/// entry here or the lookup throws KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<EthnicType, string> bgmTable_g = new Dictionary<EthnicType, string>() {
			{ EthnicType.Human, "music_map_hum" },
			{ EthnicType.Oni, "music_map_oni" },
			{ EthnicType.Evil, "music_map_gen" },
		};

		public string playerId_ = string.Empty;
		public string userName_ = string.Empty;
		public string country_ = string.Empty;
		public EthnicType ethnic_ = EthnicType.Human;

		public string PlayerId { get { return playerId_; } }

		/// <summary>種族名("human", "oni", "evil")</summary>
		public string Ethnic { get { return ethnic_.ToString().ToLower(); } }

		public string DefaultPoliticBgmName { get { return getDefaultPoliticBgmName(ethnic_); } }

		public static string getDefaultPoliticBgmName(EthnicType ethnic)
		{
			return bgmTable_g[ethnic];
		}
	}

	public class ExperienceEntry
	{
		/// <summary>
		/// level_ starts at 1; levelMax_ of 0 means no cap, as checkLevelup reads it.
		/// </summary>
		public int level_ = 1;
		public double exp_ = 0;
		public int levelMax_ = 0;

		public int LevelMax { get { return levelMax_; } set { levelMax_ = value; } }
	}

	public class Navigators
	{
		public string activeNavigator_ = string.Empty;
		public string activeColorId_ = string.Empty;

		/// <summary>
		/// Reads the active navigator and colour from hash, or from its "navigators" entry.
		/// </summary>
		public void update(Hashtable hash)
		{
			// A null table changes nothing.
			if (hash == null) {
				return;
			}
			// Accepts either the navigator table itself or a parent holding it under "navigators";
			// if that entry exists but is not a Hashtable, nothing is changed.
			if (hash.ContainsKey("navigators")) {
				hash = hash["navigators"] as Hashtable;
				if (hash == null) {
					return;
				}
			}
			// A missing or non-string ID keeps the previous value.
			if (hash["activeNavigatorId"] is string) {
				activeNavigator_ = (string)hash["activeNavigatorId"];
			}
			if (hash["activeColorId"] is string) {
				activeColorId_ = (string)hash["activeColorId"];
			}
		}

		/// <summary>
		/// Parses exactly as update does and writes into this same instance.
		/// </summary>
		public void updateFriendMap(Hashtable hash)
		{
			update(hash);
		}
	}

	public class ActionPoint
	{
		/// <summary>
		/// point_ is the current value, maxPoint_ is what the update callback receives as its
		/// second value, and totalPoint_ and triggerPoint_ are filled only for politic and mission
		/// points by updateActionPointTotal.
		/// </summary>
		public double point_;
		public double maxPoint_;
		public long confirmTime_;
		public double totalPoint_;
		public double triggerPoint_;
		public ValueCallback changeCallback_;
		public ValueCallback updateCallback_;
	}

	public class Resource
	{
		public int amount_;
		/// <summary>
		/// -1 until updateResources sets a maximum, so an update callback fired before that
		/// receives -1 as the max.
		/// </summary>
		public int max_ = -1;
		public ValueCallback changeCallback_;
		public ValueCallback updateCallback_;
	}

	/// <summary>
	/// 行脚の状態(マップ毎). Travelling while PlaceId is set; finished once the due time passed.
	/// </summary>
	public class Travel
	{
		protected string placeId_;
		protected string buildingId_;
		protected long dueTime_;

		public bool IsFinished {
			// No place means not finished, whatever the due time is.
			get { return !string.IsNullOrEmpty(placeId_) && ServiceLocator<ClockTimer>.Instance.Sec >= dueTime_; }
		}

		public void init()
		{
			placeId_ = null;
			buildingId_ = null;
			dueTime_ = 0;
		}

		public void setup(Hashtable hash)
		{
			// Resetting first means a null table, such as a map missing from updateErrantry's
			// input, clears the travel.
			init();
			if (hash == null) {
				return;
			}
			placeId_ = hash["errantryId"] as string;
			buildingId_ = hash["buildingId"] as string;
			// A due time that is not a double leaves 0; a fractional one is truncated to whole
			// seconds.
			if (hash["dueTime"] is double) {
				dueTime_ = (long)(double)hash["dueTime"];
			}
		}
	}

	public class TravelCommerce : Travel
	{
		public string PlaceId { get { return placeId_; } }
		public string BuildingId { get { return buildingId_; } }
		public bool IsTravel { get { return !string.IsNullOrEmpty(placeId_); } }

		public long RestTime {
			get {
				// Clamped at zero: with dueTime_ 1000, Sec 940 gives 60 and Sec 1030 gives 0.
				long rest = dueTime_ - ServiceLocator<ClockTimer>.Instance.Sec;
				return rest > 0 ? rest : 0;
			}
		}
	}

	public class MapEntry
	{
		public string name = string.Empty;
		public string nearGround_ = string.Empty;
		public string farGround_ = string.Empty;
		/// <summary>
		/// Written only by updateMapKokudaka; it is separate from the player-wide kokudaka_.
		/// </summary>
		public int kokudaka_;
	}

	public class Dedication
	{
		public int point_;
		public int limit_;
	}

	public class SocialInformation
	{
		public int FriendOfferCount { get; set; }
		public int InboxParcelCount { get; set; }
		public int UnreadMailCount { get; set; }
	}

	//--------------------------------------------------
	// 状態

	private PlayerEntry entry_ = new PlayerEntry();
	private ExperienceEntry exp_ = new ExperienceEntry();
	private Navigators navi_ = new Navigators();
	private Dictionary<string, ActionPoint> actionPoints_ = new Dictionary<string, ActionPoint>();
	private Dictionary<string, Resource> resources_ = new Dictionary<string, Resource>();
	private Dictionary<string, int> limits_ = new Dictionary<string, int>();
	private Dictionary<string, int> buildingCounts_ = new Dictionary<string, int>();
	private Dictionary<string, int> draftAmounts_ = new Dictionary<string, int>();
	/// <summary>
	/// Both arrays have defaultMapCount_g slots, filled by the constructor, so any mapId passed to
	/// the map and travel accessors must be 0 to 2.
	/// </summary>
	private TravelCommerce[] travels_ = new TravelCommerce[defaultMapCount_g];
	private MapEntry[] maps_ = new MapEntry[defaultMapCount_g];
	private Dedication dedication_ = new Dedication();
	private SocialInformation social_ = new SocialInformation();
	private Hashtable potions_ = new Hashtable();
	/// <summary>
	/// 0 means no stamp time is known; updateLoginStamp sets it.
	/// </summary>
	private long nextStampTime_ = 0;
	/// <summary>
	/// 0 means no battle event is pending; checkOpenEvent resets it to 0 once reported.
	/// </summary>
	private long eventOfBattleTime_ = 0;
	/// <summary>
	/// updateMapEntry only stores values within 0 to 2, so CurrentMapName stays inside maps_.
	/// </summary>
	private int currentMapId_ = 0;
	private int kokudaka_;
	private int nowCharacterCount_;
	private int maxCharacterCount_;
	private int nowEquipCount_;

	/// <summary>
	/// One listener per slot; a setter call replaces the previous one and null removes it.
	/// </summary>
	private ValueCallback expChangeCallback_;
	private ValueCallback expEntryUpdateCallback_;
	private ValueCallback levelChangeCallback_;
	private ValueCallback levelMaxChangeCallback_;
	private ValueCallback kokudakaCallback_;
	private ValueCallback characterCountChangeCallback_;
	private ValueCallback equipCountChangeCallback_;

	/// <summary>
	/// Because every key in both lists gets an entry here, the direct indexers in
	/// updateActionPoint, updateActionPointTotal and updateResources find their entries.
	/// </summary>
	public UserStatus()
	{
		foreach (string key in actionPointKeyNames_g) {
			actionPoints_[key] = new ActionPoint();
		}
		foreach (string key in resourceKeyNames_g) {
			resources_[key] = new Resource();
		}
		for (int i = 0; i < defaultMapCount_g; ++i) {
			travels_[i] = new TravelCommerce();
			maps_[i] = new MapEntry();
		}
	}

	public PlayerEntry Entry { get { return entry_; } }
	public ExperienceEntry Exp { get { return exp_; } }
	public Navigators Navi { get { return navi_; } }
	public Dedication DedicationInfo { get { return dedication_; } }
	public SocialInformation SocialInfo { get { return social_; } }

	/// <summary>プレイヤー情報を受け取ったか</summary>
	public bool IsReadyPlayerEntry { get; private set; }
	public int Kokudaka { get { return kokudaka_; } }
	public int ErrantryTimes { get; set; }
	public Hashtable EmergencyQuestTimes { get; set; }
	public string MyProfileComment { get; set; }
	public string CurrentCastleBuildingTypeId { get; set; }
	public int TotalBuildingCount { get; private set; }
	public int NowCharacterCount { get { return nowCharacterCount_; } }
	public int MaxCharacterCount { get { return maxCharacterCount_; } }
	public int NowEquipCount { get { return nowEquipCount_; } }
	/// <summary>
	/// 0 until updateLimits supplies an "equip" entry.
	/// </summary>
	public int MaxEquipCount { get { return getLimitCount(equipLimitKeyName_g); } }
	public int MaxBuildingCount { get { return getLimitCount(buildingLimitKeyName_g); } }

	/// <summary>ログインスタンプを押せる時刻になったか</summary>
	public bool IsNeedLoginStamp {
		// Requires a known time: with nextStampTime_ 0 this stays false.
		get { return 0 != nextStampTime_ && ServiceLocator<ClockTimer>.Instance.Sec >= nextStampTime_; }
	}

	public string CurrentMapName {
		get { return maps_[currentMapId_].name; }
	}

	/// <summary>
	/// Only a boxed double converts; null, strings and other numeric types give 0, and fractions
	/// are truncated toward zero, so 2.9 gives 2 and -2.9 gives -2.
	/// </summary>
	private static int toInt(object value)
	{
		return (value is double) ? (int)(double)value : 0;
	}

	/// <summary>
	/// A null callback is skipped, so the update methods can fire before any view registers.
	/// </summary>
	private static void call(ValueCallback callback, double value0, double value1)
	{
		if (callback != null) {
			callback(value0, value1);
		}
	}

	//--------------------------------------------------
	// プレイヤー・経験値

	public void updatePlayerEntry(Hashtable entity)
	{
		// TitleRestoreUserData passes the unwrapped "entity" table, or null when the answer was
		// not a table; null leaves everything, IsReadyPlayerEntry included, unchanged.
		if (entity == null) {
			return;
		}
		if (entity["playerId"] is string) { entry_.playerId_ = (string)entity["playerId"]; }
		if (entity["username"] is string) { entry_.userName_ = (string)entity["username"]; }
		// The ethnic type is recomputed only when a country string arrives; otherwise the previous
		// one stays.
		if (entity["country"] is string) {
			entry_.country_ = (string)entity["country"];
			entry_.ethnic_ = Singleton<CountrySettingAccessor>.Instance.getEthnicType(entry_.country_);
		}
		if (entity["profileComment"] is string) { MyProfileComment = (string)entity["profileComment"]; }
		// A present key with a non-number value sets the count to 0.
		if (entity.ContainsKey("friendOfferCount")) { social_.FriendOfferCount = toInt(entity["friendOfferCount"]); }
		if (entity.ContainsKey("inboxParcelCount")) { social_.InboxParcelCount = toInt(entity["inboxParcelCount"]); }
		if (entity.ContainsKey("unreadMailCount")) { social_.UnreadMailCount = toInt(entity["unreadMailCount"]); }
		IsReadyPlayerEntry = true;
	}

	public void updateExpEntry(Hashtable entity)
	{
		if (entity == null) {
			return;
		}
		// The cap is applied first, then the level, then the exp, so the level callbacks fire with
		// the new cap stored and the exp callbacks use the new level's need.
		if (entity.ContainsKey("levelMax")) {
			int old = exp_.levelMax_;
			exp_.levelMax_ = toInt(entity["levelMax"]);
			call(levelMaxChangeCallback_, old, exp_.levelMax_);
		}
		// A present "level" that is not a number sets the level to 0.
		if (entity.ContainsKey("level")) {
			setLevel(toInt(entity["level"]));
		}
		if (entity["exp"] is double) {
			setExpValue((double)entity["exp"]);
		}
	}

	/// <summary>
	/// Callbacks fire even when the level does not change.
	/// </summary>
	private void setLevel(int level)
	{
		int old = exp_.level_;
		exp_.level_ = level;
		call(levelChangeCallback_, old, level);
		call(expEntryUpdateCallback_, exp_.exp_, getNeedExp());
	}

	/// <summary>現レベルから上がるのに要る経験値</summary>
	private int getNeedExp()
	{
		// The need comes from the level table for the current level, so it changes when setLevel
		// runs.
		return Singleton<PlayerLevelTableAccessor>.Instance.getNeedLevelUpExp(exp_.level_);
	}

	public int getLevelValue()
	{
		return exp_.level_;
	}

	public void setExpValue(double exp)
	{
		double old = exp_.exp_;
		exp_.exp_ = exp;
		call(expChangeCallback_, old, exp);
		call(expEntryUpdateCallback_, exp, getNeedExp());
	}

	/// <summary>
	/// Only adds; raising the level is left to callers that check checkLevelup.
	/// </summary>
	public void addExpValue(int exp)
	{
		setExpValue(exp_.exp_ + exp);
	}

	/// <summary>
	/// The exp reached the next level's need and the level is below the cap (0 = no cap).
	/// </summary>
	public bool checkLevelup()
	{
		// A need of zero or less is treated as having no next level.
		int need = getNeedExp();
		if (need <= 0) {
			return false;
		}
		// With level 5 needing 300 exp and exp 320, this returns true under a cap of 10 but false
		// under a cap of 5.
		if (0 < exp_.levelMax_ && exp_.level_ >= exp_.levelMax_) {
			return false;
		}
		return exp_.exp_ >= need;
	}

	public void setExpChangeCallback(ValueCallback callback) { expChangeCallback_ = callback; }
	public void setExpEntryUpdateCallback(ValueCallback callback) { expEntryUpdateCallback_ = callback; }
	public void setLevelChangeCallback(ValueCallback callback) { levelChangeCallback_ = callback; }
	public void setLevelMaxChangeCallback(ValueCallback callback) { levelMaxChangeCallback_ = callback; }
	public void setKokudakaCallback(ValueCallback callback) { kokudakaCallback_ = callback; }

	public static void updateKokudaka(Hashtable hash)
	{
		// Without the key the value is kept and no callback fires.
		if (hash == null || !hash.ContainsKey("kokudaka")) {
			return;
		}
		UserStatus self = Instance;
		int old = self.kokudaka_;
		self.kokudaka_ = toInt(hash["kokudaka"]);
		call(self.kokudakaCallback_, old, self.kokudaka_);
	}

	public static void updateErrantryTimes(Hashtable hash)
	{
		if (hash != null && hash.ContainsKey("errantryTimes")) {
			Instance.ErrantryTimes = toInt(hash["errantryTimes"]);
		}
	}

	public void updateNavigators(Hashtable navigators)
	{
		navi_.update(navigators);
	}

	//--------------------------------------------------
	// 行動力

	public ActionPoint getActionPoint(string key)
	{
		ActionPoint point;
		// Unknown keys give null; getActionPointValue turns that into 0 and setActionPoint ignores
		// it.
		return actionPoints_.TryGetValue(key, out point) ? point : null;
	}

	public int getActionPointValue(string key)
	{
		ActionPoint point = getActionPoint(key);
		// The cast truncates, so 12.7 points read as 12.
		return null == point ? 0 : (int)point.point_;
	}

	public void setActionPoint(string key, double value)
	{
		ActionPoint point = getActionPoint(key);
		if (null == point) {
			return;
		}
		double old = point.point_;
		point.point_ = value;
		// The change callback fires before the update callback.
		call(point.changeCallback_, old, value);
		call(point.updateCallback_, value, point.maxPoint_);
	}

	public void addActionPoint(string key, int value)
	{
		// Built on the truncated value, so 12.7 points plus 3 become 15.
		setActionPoint(key, getActionPointValue(key) + value);
	}

	/// <summary>
	/// actionPoints: { key: { "point", "maxPoint", "confirmTime" } }.
	/// </summary>
	public void updateActionPoint(Hashtable actionPoints)
	{
		if (actionPoints == null) {
			return;
		}
		// Only the known keys are read; other keys in the input are ignored and absent ones keep
		// their values.
		foreach (string key in actionPointKeyNames_g) {
			Hashtable hash = actionPoints[key] as Hashtable;
			if (hash == null) {
				continue;
			}
			ActionPoint point = actionPoints_[key];
			// maxPoint is stored before point so that setActionPoint's update callback receives
			// the new maximum.
			if (hash.ContainsKey("maxPoint")) { point.maxPoint_ = toInt(hash["maxPoint"]); }
			if (hash["confirmTime"] is double) { point.confirmTime_ = (long)(double)hash["confirmTime"]; }
			if (hash["point"] is double) { setActionPoint(key, (double)hash["point"]); }
		}
	}

	/// <summary>
	/// Reads the accumulated points and next trigger points of politic and mission points.
	/// </summary>
	public void updateActionPointTotal(Hashtable hash)
	{
		if (hash == null) {
			return;
		}
		// Battle points have no total or trigger values here.
		ActionPoint politic = actionPoints_[politicActionPointkeyName_g];
		ActionPoint mission = actionPoints_[missionActionPointkeyName_g];
		if (hash["politicPoint"] is double) { politic.totalPoint_ = (double)hash["politicPoint"]; }
		if (hash["nextTriggerPoliticPoint"] is double) { politic.triggerPoint_ = (double)hash["nextTriggerPoliticPoint"]; }
		if (hash["missionPoint"] is double) { mission.totalPoint_ = (double)hash["missionPoint"]; }
		if (hash["nextTriggerMissionPoint"] is double) { mission.triggerPoint_ = (double)hash["nextTriggerMissionPoint"]; }
	}

	public void setActionPointChangeCallback(string key, ValueCallback callback)
	{
		// The key must be one of actionPointKeyNames_g, since an unknown key gives null and the
		// assignment then throws NullReferenceException.
		getActionPoint(key).changeCallback_ = callback;
	}

	public void setActionPointUpdateCallback(string key, ValueCallback callback)
	{
		getActionPoint(key).updateCallback_ = callback;
	}

	//--------------------------------------------------
	// 資源

	public Resource getResource(string key)
	{
		Resource resource;
		return resources_.TryGetValue(key, out resource) ? resource : null;
	}

	/// <summary>
	/// Returns a new dictionary of the current amounts; changing it does not touch the stored
	/// resources.
	/// </summary>
	public Dictionary<string, int> getResource()
	{
		Dictionary<string, int> ret = new Dictionary<string, int>();
		foreach (KeyValuePair<string, Resource> pair in resources_) {
			ret.Add(pair.Key, pair.Value.amount_);
		}
		return ret;
	}

	public int getResourceValue(string key)
	{
		Resource resource = getResource(key);
		return null == resource ? 0 : resource.amount_;
	}

	public void setResourceValue(string key, int value)
	{
		Resource resource = getResource(key);
		if (null == resource) {
			return;
		}
		int old = resource.amount_;
		resource.amount_ = value;
		call(resource.changeCallback_, old, value);
		// The second value is max_, which stays -1 until updateResources has set it.
		call(resource.updateCallback_, value, resource.max_);
	}

	// False when no resource has that key.
	public bool addResourceValue(string key, int value)
	{
		if (null == getResource(key)) {
			return false;
		}
		// The sum is stored as is, with no clamp to max_ or at zero.
		setResourceValue(key, getResourceValue(key) + value);
		return true;
	}

	/// <summary>
	/// resources: { key: { "amount", "max" } }; without "max" the level table's maximum is used.
	/// </summary>
	public void updateResources(Hashtable hash)
	{
		if (hash == null) {
			return;
		}
		foreach (string key in resourceKeyNames_g) {
			Hashtable one = hash[key] as Hashtable;
			if (one == null) {
				continue;
			}
			Resource resource = resources_[key];
			// The maximum is set before the amount so the update callback gets it. Without "max"
			// it comes from the table for the current level, so an exp update applied earlier
			// changes it. A missing "amount" stores 0.
			resource.max_ = one.ContainsKey("max") ? toInt(one["max"])
				: Singleton<PlayerLevelTableAccessor>.Instance.getMaxResource(exp_.level_, key);
			setResourceValue(key, toInt(one["amount"]));
		}
	}

	public void setResourcesChangeCallback(string key, ValueCallback callback)
	{
		// As with action points, the key must exist or the assignment throws
		// NullReferenceException.
		getResource(key).changeCallback_ = callback;
	}

	public void setResourcesUpdateCallback(string key, ValueCallback callback)
	{
		getResource(key).updateCallback_ = callback;
	}

	/// <summary>
	/// 資源アイテムのIDを資源のキーに変換する. Other items give "none".
	/// </summary>
	public string convItemIdToResourceKey(string itemId)
	{
		// A null ID returns null, while convItemIdToActionKey returns "none" for null.
		if (itemId == null) {
			return null;
		}
		string key;
		if (resourceItems_g.TryGetValue(itemId, out key)) {
			return key;
		}
		return itemId.StartsWith(creditItemPrefix_g) ? resourcesCreditKeyName_g : "none";
	}

	/// <summary>
	/// 行動力アイテムのIDを行動力のキーに変換する. Other items give "none".
	/// </summary>
	public string convItemIdToActionKey(string itemId)
	{
		string key;
		if (itemId != null && actionItems_g.TryGetValue(itemId, out key)) {
			return key;
		}
		return "none";
	}

	/// <summary>
	/// 割引後の価格(rate は百分率).
	/// </summary>
	public int calcPrice(int price, int rate)
	{
		// Integer division truncates: price 250 at rate 15 gives 21250 / 100 = 212; rate 100 gives
		// 0. price * (100 - rate) must fit in an int.
		return price * (100 - rate) / 100;
	}

	/// <summary>
	/// Production amount at a building level: countMin at level 1 rising evenly to countMax at the
	/// grade's top level (grade * 10).
	/// </summary>
	public int calcAmount(int grade, int level, int countMin, int countMax)
	{
		// A grade below 1 counts as 1, so the top level is at least 10 and the divisor top - 1 is
		// never zero.
		int top = Math.Max(grade, 1) * 10;
		// The level is clamped to 1..top. Grade 2, level 11, countMin 100, countMax 290: top is
		// 20, step is 10, result is 100 + 190 * 10 / 19 = 200.
		int step = Math.Min(Math.Max(level, 1), top) - 1;
		return countMin + (countMax - countMin) * step / (top - 1);
	}

	public BuildingFilter getFilter(BuildingCategory category)
	{
		return BuildingsTableAccessor.getFilterType(category);
	}

	public ItemFilter getFilter(ItemCategory category)
	{
		ItemFilter filter;
		// The item category is matched to an ItemFilter member of the same name (case-sensitive);
		// categories without one give ItemFilter.none.
		return Enum.TryParse(category.ToString(), out filter) ? filter : ItemFilter.none;
	}

	//--------------------------------------------------
	// 所持数・上限

	public int getLimitCount(string key)
	{
		int count;
		// A limit the server never sent reads as 0.
		return limits_.TryGetValue(key, out count) ? count : 0;
	}

	/// <summary>
	/// limits: { "character", "building", "equip", ... }.
	/// </summary>
	public void updateLimits(Hashtable hash)
	{
		// Expects the parent table holding "limits"; without it nothing changes.
		Hashtable limits = (hash == null) ? null : hash["limits"] as Hashtable;
		if (limits == null) {
			return;
		}
		// Merges: keys absent from the new table keep their old limits.
		foreach (DictionaryEntry pair in limits) {
			limits_[(string)pair.Key] = toInt(pair.Value);
		}
		// Only the character limit is mirrored into maxCharacterCount_ and announced; building and
		// equip limits are read on demand.
		if (limits_.ContainsKey(characterLimitKeyName_g)) {
			maxCharacterCount_ = limits_[characterLimitKeyName_g];
			call(characterCountChangeCallback_, nowCharacterCount_, maxCharacterCount_);
		}
	}

	/// <summary>
	/// Reads "characterCount" and the raised limit under "possessionLimits" / "character" / "result".
	/// </summary>
	public void updateCharacterCount(Hashtable hash)
	{
		if (hash == null) {
			return;
		}
		if (hash.ContainsKey("characterCount")) {
			nowCharacterCount_ = toInt(hash["characterCount"]);
		}
		Hashtable possession = hash["possessionLimits"] as Hashtable;
		Hashtable character = (possession == null) ? null : possession["character"] as Hashtable;
		// The raised limit is written back to limits_ so that getLimitCount and MaxCharacterCount
		// agree.
		if (character != null && character.ContainsKey("result")) {
			maxCharacterCount_ = toInt(character["result"]);
			limits_[characterLimitKeyName_g] = maxCharacterCount_;
		}
		// Fires even when neither value changed.
		call(characterCountChangeCallback_, nowCharacterCount_, maxCharacterCount_);
	}

	public void addCharacterCount(int count)
	{
		// A local adjustment with no check against the limit.
		nowCharacterCount_ += count;
		call(characterCountChangeCallback_, nowCharacterCount_, maxCharacterCount_);
	}

	/// <summary>
	/// Takes the server's absolute count through updateCharacterCount; nothing is added.
	/// </summary>
	public void addCharacterCount(Hashtable hash)
	{
		updateCharacterCount(hash);
	}

	public void updateEquipCount(Hashtable hash)
	{
		if (hash == null || !hash.ContainsKey("equipCount")) {
			return;
		}
		nowEquipCount_ = toInt(hash["equipCount"]);
		// The max is read from limits_ on each call, so it reflects the latest updateLimits.
		call(equipCountChangeCallback_, nowEquipCount_, MaxEquipCount);
	}

	public void addEquipCount(int count)
	{
		nowEquipCount_ += count;
		call(equipCountChangeCallback_, nowEquipCount_, MaxEquipCount);
	}

	/// <summary>
	/// Like the character overload, this sets the server's count rather than adding to it.
	/// </summary>
	public void addEquipCount(Hashtable hash)
	{
		updateEquipCount(hash);
	}

	public void setCharacterCountChangeCallback(ValueCallback callback) { characterCountChangeCallback_ = callback; }
	public void setEquipCountChangeCallback(ValueCallback callback) { equipCountChangeCallback_ = callback; }

	/// <summary>総建造数("buildingCount")</summary>
	public void setTotalBuildingCount(Hashtable hash)
	{
		if (hash != null && hash.ContainsKey("buildingCount")) {
			TotalBuildingCount = toInt(hash["buildingCount"]);
		}
	}

	/// <summary>建物種類毎の数</summary>
	public int getBuildingCount(string buildingTypeId)
	{
		int count;
		return buildingCounts_.TryGetValue(buildingTypeId, out count) ? count : 0;
	}

	public void setBuildingCount(string buildingTypeId, int count)
	{
		// Overwrites the count for that type; addBuildingCount builds on it.
		buildingCounts_[buildingTypeId] = count;
	}

	public void addBuildingCount(string buildingTypeId, int count)
	{
		setBuildingCount(buildingTypeId, getBuildingCount(buildingTypeId) + count);
	}

	/// <summary>所持図面 { draftId: amount }</summary>
	public void setDraftInfo(Hashtable hash)
	{
		// Cleared first, so the table is replaced rather than merged, and null leaves no drafts.
		draftAmounts_.Clear();
		if (hash == null) {
			return;
		}
		foreach (DictionaryEntry pair in hash) {
			draftAmounts_[(string)pair.Key] = toInt(pair.Value);
		}
	}

	public int getDraftAmount(string draftId)
	{
		int amount;
		return draftAmounts_.TryGetValue(draftId, out amount) ? amount : 0;
	}

	/// <summary>納品ポイント("dedication": { "point", "limit" })</summary>
	public void updateDedication(Hashtable hash)
	{
		Hashtable dedication = (hash == null) ? null : hash["dedication"] as Hashtable;
		if (dedication == null) {
			return;
		}
		// A missing "point" or "limit" stores 0.
		dedication_.point_ = toInt(dedication["point"]);
		dedication_.limit_ = toInt(dedication["limit"]);
	}

	public void updatePotions(Hashtable hash)
	{
		if (hash != null && hash["potions"] is Hashtable) {
			potions_ = (Hashtable)hash["potions"];
		}
	}

	//--------------------------------------------------
	// ログインスタンプ

	/// <summary>
	/// "nextStampDate" is server seconds or a "yyyy-MM-ddTH:mm:ss+0000" UTC date; null clears it.
	/// </summary>
	public void updateLoginStamp(Hashtable hash)
	{
		// Reset first, so a null table or a value that is neither number nor string leaves no
		// stamp time.
		nextStampTime_ = 0;
		if (hash == null) {
			return;
		}
		object next = hash["nextStampDate"];
		if (next is double) {
			nextStampTime_ = (long)(double)next;
		} else if (next is string) {
			// The offset in the format is literal, so the text is read as UTC; text not matching
			// the format makes ParseExact throw FormatException, with the time already reset to 0.
			DateTime date = DateTime.ParseExact((string)next, "yyyy-MM-ddTH:mm:ss+0000", null);
			// Converted to seconds since the Unix epoch, the scale compared against
			// ClockTimer.Sec.
			nextStampTime_ = (long)(date - new DateTime(1970, 1, 1)).TotalSeconds;
		}
	}

	/// <summary>
	/// Applies the stamp's reward ("reward", less "toInbox").
	/// </summary>
	public void addLoginBounus(Hashtable hash)
	{
		if (hash == null) {
			return;
		}
		// Either part missing or not a table is passed as null.
		RewardProcessor.processAll(hash["reward"] as Hashtable, hash["toInbox"] as Hashtable);
	}

	//--------------------------------------------------
	// マップ・行脚

	public MapEntry getMapEntry(int mapId)
	{
		return maps_[mapId];
	}

	public string getMapName(int mapId)
	{
		return maps_[mapId].name;
	}

	public void updateMapKokudaka(int mapId, int kokudaka)
	{
		maps_[mapId].kokudaka_ = kokudaka;
	}

	/// <summary>
	/// Takes the current map ("currentMapId", "map") and every map of "mapProfiles"; also the time of
	/// the next battle event of buildings ("buildingEventOfBattleTime").
	/// </summary>
	public void updateMapEntry(Hashtable hash)
	{
		if (hash == null) {
			return;
		}
		// Profile keys are map IDs as strings; keys that do not parse or fall outside 0..2 are
		// skipped.
		Hashtable profiles = hash["mapProfiles"] as Hashtable;
		if (profiles != null) {
			foreach (DictionaryEntry pair in profiles) {
				int mapId;
				if (int.TryParse((string)pair.Key, out mapId) && mapId >= 0 && mapId < defaultMapCount_g) {
					setMapEntry(maps_[mapId], pair.Value as Hashtable);
				}
			}
		}
		// The current map is applied after the profiles, so its "map" entry overrides the profile
		// for the same ID.
		if (hash.ContainsKey("currentMapId")) {
			int mapId = toInt(hash["currentMapId"]);
			if (mapId >= 0 && mapId < defaultMapCount_g) {
				currentMapId_ = mapId;
				setMapEntry(maps_[mapId], hash["map"] as Hashtable);
			}
		}
		if (hash["buildingEventOfBattleTime"] is double) {
			eventOfBattleTime_ = (long)(double)hash["buildingEventOfBattleTime"];
		}
	}

	/// <summary>
	/// Only string fields are taken; kokudaka_ is left to updateMapKokudaka.
	/// </summary>
	private static void setMapEntry(MapEntry entry, Hashtable hash)
	{
		if (hash == null) {
			return;
		}
		if (hash["name"] is string) { entry.name = (string)hash["name"]; }
		if (hash["nearGround"] is string) { entry.nearGround_ = (string)hash["nearGround"]; }
		if (hash["farGround"] is string) { entry.farGround_ = (string)hash["farGround"]; }
	}

	/// <summary>
	/// True once the battle event time given with the map has come; the time is then used up.
	/// </summary>
	public bool checkOpenEvent()
	{
		// Reports the event once: after returning true the time is cleared, so later calls return
		// false until a new time arrives.
		if (0 == eventOfBattleTime_ || ServiceLocator<ClockTimer>.Instance.Sec < eventOfBattleTime_) {
			return false;
		}
		eventOfBattleTime_ = 0;
		return true;
	}

	public TravelCommerce getTravel(int mapId)
	{
		return travels_[mapId];
	}

	/// <summary>
	/// { mapId: { "errantryId", "buildingId", "dueTime", ... } }
	/// </summary>
	public void updateErrantry(Hashtable hash)
	{
		if (hash == null) {
			return;
		}
		for (int i = 0; i < defaultMapCount_g; ++i) {
			// Map entries are keyed "0" to "2"; a missing entry clears that map's travel through
			// setup(null).
			travels_[i].setup(hash[i.ToString()] as Hashtable);
		}
	}
}
