/*
 * Tracks one edict mission: setup stamps the status and times read from the server's progress
 * hash, update moves the status on each call and reports a change with true, and the condition
 * members compare the player's resources with the edict table's costs. GoNext is the signal update
 * waits for in the opened, accepted and closed states. The times use ServerTime, and dueTime_
 * drives IsTimeOver, LimitTime and RemainTime.
 */
using System.Collections;

/// <summary>
/// 勅諚の進行状況.
/// A condition is one cost of the edict table (an item and an amount); it is clear while the player
/// holds the amount. The costs are paid from the enter menu, after which the edict finishes.
/// </summary>
public class PoliticEdictProgressStatus : PoliticMissionProgressStatusBase
{
	/// <summary>
	/// 勅諚テーブルの１件.
	/// </summary>
	EdictMissionTableOne conditionHash_;

	/// <summary>
	/// 期限(ServerTime). 0 means no limit.
	/// </summary>
	long dueTime_;

	public PoliticEdictProgressStatus(string missionCode, EdictMissionTableOne conditionHash, Hashtable progressHash)
		: this(missionCode, conditionHash, progressHash, PoMissionStatus.none)
	{
	}

	/// <summary>
	/// A status other than none is taken when the progress hash names none itself (a newly raised
	/// edict).
	/// </summary>
	public PoliticEdictProgressStatus(string missionCode, EdictMissionTableOne conditionHash, Hashtable progressHash, PoMissionStatus status)
	{
		missionCode_ = missionCode;
		// The index is the last '_'-separated part of the code, so "edict_3" gives 3; a
		// non-numeric last part leaves it 0.
		string[] csv = missionCode.Split('_');
		int.TryParse(csv[csv.Length - 1], out missionCodeIndex_);
		conditionHash_ = conditionHash;
		isFreezing_ = false;
		GoNext = false;
		// 費用はエンターメニューで支払う
		isManualClear_ = true;
		setup(progressHash);
		// Only a status that the progress hash left at none is replaced, and it is stamped as
		// opened now.
		if (PoMissionStatus.none != status && PoMissionStatus.none == status_) {
			status_ = status;
			nowTime_ = openTime_ = ServerTime;
		}
	}

	public override void setup(Hashtable progressHash)
	{
		// Every time is cleared first; a null hash returns here and leaves status_ and dueTime_ as
		// they were.
		nowTime_ = openTime_ = acceptTime_ = clearTime_ = completeTime_ = 0;
		if (progressHash == null) {
			return;
		}

		long currentTime = ServerTime;
		if (progressHash.ContainsKey("timestamp")) {
			// JSON numbers arrive as double, so they are unboxed as double before narrowing to
			// long.
			currentTime = (long)(double)progressHash["timestamp"];
		}
		if (progressHash.ContainsKey("dueTime")) {
			dueTime_ = (long)(double)progressHash["dueTime"];
		}

		status_ = getPoMissionStatus(progressHash);
		// Each status stamps the times of every stage it has reached with the same timestamp; end
		// sets only completeTime_.
		switch (status_) {
		case PoMissionStatus.opened:
			nowTime_ = openTime_ = currentTime;
			break;
		case PoMissionStatus.accepted:
			nowTime_ = openTime_ = acceptTime_ = currentTime;
			break;
		case PoMissionStatus.finished:
			nowTime_ = openTime_ = acceptTime_ = clearTime_ = currentTime;
			break;
		case PoMissionStatus.end:
			completeTime_ = currentTime;
			break;
		default:
			break;
		}
	}

	public override bool update()
	{
		if (isFreezing_) {
			return false;
		}

		switch (status_) {
		// The first update after creation opens the edict and returns true to report the change.
		case PoMissionStatus.none:
			changeStatus(PoMissionStatus.opened);
			nowTime_ = openTime_ = ServerTime;
			return true;

		case PoMissionStatus.opened:
		case PoMissionStatus.accepted:
			if (!GoNext) {
				return false;
			}
			GoNext = false;
			// 支払い済み(IsManualClear が落ちた)ならクリア
			if (isManualClear_) {
				return false;
			}
			changeStatus(PoMissionStatus.finished);
			nowTime_ = acceptTime_ = clearTime_ = ServerTime;
			return true;

		case PoMissionStatus.finished:
			GoNext = false;
			return false;

		case PoMissionStatus.closed:
			if (GoNext) {
				// Closed moves to end on GoNext, but returns false because it is not reported as a
				// change.
				status_ = PoMissionStatus.end;
			}
			return false;

		case PoMissionStatus.end:
			// The completion time is stamped only once.
			if (completeTime_ == 0) {
				completeTime_ = ServerTime;
			}
			return false;

		default:
			return false;
		}
	}

	/// <summary>
	/// 期限切れ(未クリアのまま期限を過ぎた).
	/// </summary>
	public bool IsTimeOver {
		get {
			// No limit, or an already cleared edict, never times out; with dueTime_ 1000 the edict
			// is over from ServerTime 1000 on.
			if (0 == dueTime_ || 0 != clearTime_) {
				return false;
			}
			return ServerTime >= dueTime_;
		}
	}

	public override double LimitTime {
		get {
			// With dueTime_ 5000 and openTime_ 2000, the limit is 3000.
			return (0 == dueTime_) ? 0.0 : (double)(dueTime_ - openTime_);
		}
	}

	public override double RemainTime {
		get {
			long remain = dueTime_ - ServerTime;
			// A past or absent due time gives 0 rather than a negative value.
			return (remain > 0) ? (double)remain : 0.0;
		}
	}

	public override bool isDisableCondition(int index)
	{
		// Valid indexes are 0 to NeedClearCount - 1.
		return index < 0 || index >= conditionHash_.NeedClearCount;
	}

	/// <summary>
	/// 所持数が費用に届いているか.
	/// </summary>
	public override bool isClearCondition(int index)
	{
		if (isDisableCondition(index)) {
			return false;
		}
		UserStatus status = Singleton<UserStatus>.Instance;
		string key = status.convItemIdToResourceKey((string)conditionHash_.CostTypes[index]);
		// A cost that does not map to a resource can never be met.
		if (key == null || "none" == key) {
			return false;
		}
		return status.getResourceValue(key) >= (int)(double)conditionHash_.CostAmounts[index];
	}

	public override bool IsClearedMission {
		get {
			// An edict with no conditions counts as cleared.
			for (int i = 0; i < conditionHash_.NeedClearCount; ++i) {
				if (!isClearCondition(i)) {
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// 費用を支払う.
	/// </summary>
	public void payoutResource()
	{
		if (!isManualClear_) {
			return;
		}
		UserStatus status = Singleton<UserStatus>.Instance;
		for (int i = 0; i < conditionHash_.NeedClearCount; ++i) {
			string key = status.convItemIdToResourceKey((string)conditionHash_.CostTypes[i]);
			// Costs that do not map to a resource are skipped rather than paid.
			if (key == null || "none" == key) {
				continue;
			}
			status.addResourceValue(key, -(int)(double)conditionHash_.CostAmounts[i]);
		}
	}

	public EdictMissionTableOne conditionTable {
		get { return conditionHash_; }
	}

	public override string IconFileName {
		get { return conditionHash_.IconFileName; }
	}

	public override int SortIndex {
		get { return conditionHash_.Index; }
	}

	public override string EnterScriptTypeId {
		get { return conditionHash_.EnterScriptTypeId; }
	}

	public override string ExitScriptTypeId {
		get { return conditionHash_.ExitScriptTypeId; }
	}
}
