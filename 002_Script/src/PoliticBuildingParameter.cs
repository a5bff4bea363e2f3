/*
 * Holds one building's client-side state as filled from server hashtables and answers status
 * questions about it. The constructors call set, updateTask, updateProduce and updateEvent in that
 * order, so later calls overwrite the fields they share. For example, a dueTime in the produce
 * hash replaces the one from the task hash, and an event id replaces the status from the building
 * hash with the event status. resolveEvent, the water-trade methods, putInInventry and clear move
 * status_ between the listed state strings on the client. A key missing from a hash leaves its
 * field at its current value.
 */
using UnityEngine;
using System.Collections;

public class PoliticBuildingParameter
{
	//----------------------------------------
	// Status
	//----------------------------------------
	public const string stateWaiting_g = "waiting"; 
	/// <summary>
	/// Status strings stored in status_ and compared by the Is properties below; a new parameter
	/// starts in the waiting status.
	/// </summary>
	public const string stateProducing_g = "producing"; 
	public const string stateBuilding_g = "building";
	public const string stateDead_g = "dead";
	public const string stateEvent_g = "event";
	public const string stateWaterTrading_g = "trading";

	/// <summary>
	/// Marks an unplaced building in deployedMapKey_; IsPlaced is false exactly when the key equals
	/// this value.
	/// </summary>
	public const string noneStatus_g = "none";

	//----------------------------------------
	// PostKeyName
	//----------------------------------------
	public const string buildingTypeIdKeyName_g = "buildingTypeId";
	/// <summary>
	/// Key names looked up in the hashtables passed to set, updateTask and updateProduce; numeric
	/// entries under them are read as double.
	/// </summary>
	public const string levelTypeIdKeyName_g = "level";
	public const string expTypeIdKeyName_g = "exp";
	public const string deployedMapKeyTypeIdKeyName_g = "deployedMapKey";
	public const string statusTypeIdKeyName_g = "status";
	public const string dueTimeTypeIdKeyName_g = "dueTime";
	public const string remainedClickCountTypeIdKeyName_g = "remainedClickCount";

	/// <summary>
	/// Key of the server clock value that updateTask copies into the shared ClockTimer.
	/// </summary>
	public const string nowServerTimeKeyName_g = "now";

	public const string produceIdKeyName_g = "productId";
	public const string createdTimeTypeIdKeyName_g = "createdTime";

	public const string durabilityKeyName_g = "durability";

	//----------------------------------------
	// Property
	//----------------------------------------
	public string id_ = string.Empty;
	/// <summary>
	/// 施設ID
	/// </summary>
	public string buildingTypeId_ = string.Empty;
	/// <summary>
	/// 派遣生産開始時間
	/// </summary>
	public long createdTime_ = -1;
	/// <summary>
	/// 派遣生産終了時間
	/// </summary>
	public long dueTime_ = -1;
	/// <summary>
	/// 生産クリック回数
	/// </summary>
	public int remainedClickCount_ = -1;
	/// <summary>
	/// 生産可能残数
	/// </summary>
	public int durabilityCount_ = 10001;

	/// <summary>
	/// Filled by set from numeric entries truncated to int; exp_ is also raised by addExpWaterTrade
	/// and overwritten by StateAutoProduce for collaborating friend buildings.
	/// </summary>
	public int level_;
	public int exp_;

	/// <summary>
	/// 配置したマップのキー
	/// </summary>
	public string deployedMapKey_ = noneStatus_g;
	/// <summary>
	/// 施設ステータス
	/// </summary>
	public string status_ = stateWaiting_g;
	/// <summary>
	/// 派遣生産ID
	/// </summary>
	public string productId_ = string.Empty;

	/// <summary>
	/// Event fields filled by updateEvent and emptied by clearEvent; eventType_ and categoryType_
	/// drive IsEventBattle, IsCategoryOutBreak and IsCategoryOccupation.
	/// </summary>
	public string eventId_ = string.Empty;
	public string eventType_ = string.Empty;
	public string categoryType_ = string.Empty;
	/// <summary>
	/// Remaining count for the event, taken from the event table and then replaced by battleRemains
	/// when the hash carries that key.
	/// </summary>
	public int eventRemain_ = 0;

	//*********************************
	public PoliticBuildingParameter(string buildTypeId) {
		// Only the type id is set, so id_ stays empty and IsValid is false for a parameter built
		// this way.
		buildingTypeId_ = buildTypeId;
	}
	public PoliticBuildingParameter(string buildId, Hashtable buildHash) {
		id_ = buildId;
		set(buildHash);
	}
	public PoliticBuildingParameter(string buildId, Hashtable buildHash, Hashtable taskHash) {
		id_ = buildId;
		set(buildHash);
		// Task values are applied after the building hash, so a remainedClickCount in the task
		// hash replaces the one set earlier.
		updateTask(taskHash);
	}
	public PoliticBuildingParameter(string buildId, Hashtable buildHash, Hashtable taskHash, Hashtable produceHash) {
		id_ = buildId;
		set(buildHash);
		updateTask(taskHash);
		// Produce values come after the task hash, so a dueTime in the produce hash replaces the
		// task's.
		updateProduce(produceHash);
	}
	public PoliticBuildingParameter(string buildId, Hashtable buildHash, Hashtable taskHash, Hashtable produceHash, Hashtable eventHash) {
		id_ = buildId;
		set(buildHash);
		updateTask(taskHash);
		updateProduce(produceHash);
		// Applied last: an event id switches status_ to the event status and overrides the
		// building hash, while a null event hash only clears the event fields.
		updateEvent(eventHash);
	}
	public void set(Hashtable hashTable) {
		// A null hash leaves every field unchanged.
		if (hashTable == null) {
			return;
		}
		var hashAccessor = new HashAccessor(hashTable);
		setParamString (hashAccessor, buildingTypeIdKeyName_g, ref buildingTypeId_);
		setParamInt    (hashAccessor, levelTypeIdKeyName_g, ref level_);
		setParamInt    (hashAccessor, expTypeIdKeyName_g, ref exp_);
		setParamString (hashAccessor, deployedMapKeyTypeIdKeyName_g, ref deployedMapKey_);
		setParamString (hashAccessor, statusTypeIdKeyName_g, ref status_);
		setParamInt    (hashAccessor, remainedClickCountTypeIdKeyName_g, ref remainedClickCount_);
		setParamInt    (hashAccessor, durabilityKeyName_g, ref durabilityCount_);
	}
	/// <summary>
	/// タスクステータス更新
	/// </summary>
	public void updateTask(Hashtable hashTable) {

		if (hashTable == null) {
			return;
		}
		var hashAccessor = new HashAccessor(hashTable);
		setParamLong (hashAccessor, dueTimeTypeIdKeyName_g, ref dueTime_);
		setParamInt (hashAccessor, remainedClickCountTypeIdKeyName_g, ref remainedClickCount_);
		// buff starts as the current clock, so when the hash has no now key the same value is
		// written back and the clock is unchanged; when the key is present, the server time
		// replaces the local one.
		long buff = ServiceLocator<ClockTimer>.Instance.Sec;
		setParamLong (hashAccessor, nowServerTimeKeyName_g, ref buff);
		ServiceLocator<ClockTimer>.Instance.Sec = buff;
	}
	/// <summary>
	/// 生産クリアー
	/// </summary>
	public void clearProduce() {
		// Only the product id is cleared; status_ and the times stay, so IsRealProducing turns
		// false while status_ may still read producing.
		productId_ = string.Empty;
	}
	/// <summary>
	/// 生産更新
	/// </summary>
	public void updateProduce(Hashtable hashTable) {

		if (hashTable == null) {
			return;
		}
		var hashAccessor = new HashAccessor(hashTable);
		setParamLong (hashAccessor, dueTimeTypeIdKeyName_g, ref dueTime_);
		setParamLong (hashAccessor, createdTimeTypeIdKeyName_g, ref createdTime_);
		setParamString (hashAccessor, produceIdKeyName_g, ref productId_);
	}

	/// <summary>
	/// イベント更新
	/// </summary>
	public void clearEvent() {
		eventId_ = string.Empty;
		eventType_ = string.Empty;
		categoryType_ = string.Empty;
		eventRemain_ = 0;
	}
	public void updateEvent(Hashtable hashTable) {
		if (hashTable == null) {
			clearEvent();
			return;
		}
		// An event id marks the building as in an event and reads type, category and remaining
		// count from the event table. If the table accessor is missing, type and category stay
		// empty and eventRemain_ keeps its old value.
		if (hashTable.ContainsKey("buildingEventId")) {
			status_ = stateEvent_g;
			eventId_ = (string)hashTable["buildingEventId"];
			eventType_ = string.Empty;
			categoryType_ = string.Empty;
			var accessor = Singleton <BuildingEventTableAccessor>.Instance;
			if (accessor != null) {
				eventType_ = accessor.getEventType(eventId_);
				categoryType_ = accessor.getCategoryType(eventId_);
				eventRemain_ = accessor.getRemainCount(eventId_);
			}
		}
		// Checked after the table lookup, so battleRemains overrides the table's remaining count;
		// a non-null hash with neither key changes nothing.
		if (hashTable.ContainsKey("battleRemains")) {
			eventRemain_ = (int)((double)hashTable["battleRemains"]);
		}
	}
	/// <summary>
	/// result must not be null. The method looks for this building's id among autoProducings and
	/// applies that entry's produce values if found. Event fields are cleared in both cases, and
	/// the status becomes producing or waiting depending on whether an entry was found.
	/// </summary>
	public void resolveEvent(Hashtable result) {
		// Producingの確認
		Hashtable cond = null;
		if (result.ContainsKey("autoProducings")) {
			var autoProducings = (Hashtable)result ["autoProducings"];
			foreach (DictionaryEntry kv in autoProducings) {
				var key = (string)kv.Key;
				if (key != id_) {
					continue;
				}
				cond = (Hashtable)kv.Value;
				updateProduce (cond);
				break;
			}
		}
		// EventクリアーとStatus更新
		updateEvent(null);

		// clearEvent does not touch status_, so the assignment here is what replaces the event
		// status.
		if (cond != null) {
			status_ = stateProducing_g;
		} else {
			status_ = stateWaiting_g;
		}
	}

	//----------------------------------------
	// 水路
	//----------------------------------------
	public void setWaterTrade() {
		// Entering water trade drops any event data, so IsEvent becomes false and IsWaterTrading
		// true.
		status_ = stateWaterTrading_g;
		clearEvent();
	}
	public void clearWaterTrade() {
		status_ = stateWaiting_g;
		clearEvent();
	}
	public void addExpWaterTrade(int exp) {
		status_ = stateWaiting_g;
		clearEvent();
		// Adds to the current experience, so 40 plus 15 gives 55, while returning the building to
		// waiting.
		exp_ += exp;
	}

	//----------------------------------------
	/// <summary>
	/// 城に戻す（って指示ログを配置）
	/// </summary>
	public void putInInventry() {
		// Unlike clear, this also unplaces the building so IsPlaced becomes false, but it leaves
		// the event fields as they are.
		deployedMapKey_ = noneStatus_g;
		createdTime_ = dueTime_ = -1;
		status_ = stateWaiting_g;
		productId_ = string.Empty;
	}

	//----------------------------------------
	// パラメータセット
	//----------------------------------------
	private void setParamString(HashAccessor hashAccessor, string key, ref string defalutValue) {
		// When the key is absent, the ref argument is assigned its own value, so the field keeps
		// whatever it held, including constructor defaults.
		defalutValue = hashAccessor.hasKey(key) ? hashAccessor.get<string>(key) : defalutValue;
	}
	private void setParamInt(HashAccessor hashAccessor, string key, ref int defalutValue) {
		// Numbers are read as double and truncated toward zero, so 2.9 becomes 2 and -0.5 becomes
		// 0.
		defalutValue = hashAccessor.hasKey(key) ? (int)hashAccessor.get<double>(key) : defalutValue;
	}
	private void setParamLong(HashAccessor hashAccessor, string key, ref long defalutValue) {
		// Same truncation into long; 1500.7 is stored as 1500.
		defalutValue = hashAccessor.hasKey(key) ? (long)hashAccessor.get<double>(key) : defalutValue;
	}
	private void setParamHashtable(HashAccessor hashAccessor, string key, ref Hashtable defalutValue) {
		defalutValue = hashAccessor.hasKey(key) ? hashAccessor.get<Hashtable>(key) : defalutValue;
	}

	public bool IsValid { get {
		// id_ is set only by the constructors that take a building id.
		return id_ != string.Empty;
	} }
	public bool IsPlaced { get {
		return deployedMapKey_ != noneStatus_g;
	} }
	public bool IsProducing { get {
		return status_ != stateBuilding_g;
	} }
	public bool IsRealProducing { get {
		// Requires both the producing status and a product id; clearProduce or putInInventry make
		// it false.
		return status_ == stateProducing_g && productId_ != string.Empty;
	} }
	public bool IsInfiniteDurability { get {
		// Compares against a value read from the defines table on each access, not against a
		// constant held in this class.
		return durabilityCount_ == Singleton<DefinesTableAccessor>.Instance.getInfiniteDurability();
	} }
	public bool IsDead { get {
		// A count of zero or any negative count counts as dead.
		return durabilityCount_ <= 0;
	} }
	public bool IsEvent { get {
			return status_ == stateEvent_g;
	} }
	public bool IsEventBattle { get {
		// The event subtype checks return false outside the event status, even when event fields
		// left by putInInventry still hold values.
		if (status_ != stateEvent_g) {
			return false;
		}
		return eventType_ == "battle";
	} }
	public bool IsCategoryOutBreak { get {
		if (status_ != stateEvent_g) {
			return false;
		}
		return categoryType_ == "outbreak";
	} }
	public bool IsCategoryOccupation { get {
		if (status_ != stateEvent_g) {
			return false;
		}
		return categoryType_ == "occupation";
	} }
	public bool IsWaterTrading { get { 
		return status_ == stateWaterTrading_g;
	} }
	public void clear() {
		// Resets production and event data but keeps placement, level, experience and durability.
		createdTime_ = dueTime_ = -1;
		status_ = stateWaiting_g;
		productId_ = string.Empty;
		clearEvent();
	}
}
