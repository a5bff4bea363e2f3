/*
 * Tracks one political mission through the states none, opened, accepted, finished, closed and
 * end, as update is called again and again. The constructor parses the mission index from the code
 * and builds one condition object per slot from the table row and the server progress hash. The
 * constructor also marks the mission as manual-clear if any condition type is "payoutResource".
 * Each update runs the handler for the current status. A status change goes through changeStatus,
 * which freezes the object until callbackChangeStatus re-runs setup with server data. When a
 * mission is accepted and when it ends, the row's unlock names are merged into the current button
 * mask and sent to the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 政治ミッションのステータス管理
/// </summary>
public class PoliticMissionProgressStatus : PoliticMissionProgressStatusBase
{
	/// <summary>
	/// Parameterless callback for sendUnlockOperation, invoked after the server reply has been
	/// applied locally.
	/// </summary>
	public delegate void Callback();

	/// <summary>
	/// システム用ミッションのコード
	/// </summary>
	public static string systemMissionCode_g = "po_mission_00000";

	/// <summary>
	/// 条件データのマップ
	/// </summary>
	PoliticMissionConditionOne[] condition_ = new PoliticMissionConditionOne[conditionNum_];
	
	/// <summary>
	/// 条件データのマップ
	/// </summary>
	PoliticMissionTableOne conditionHash_;
	
	/// <summary>
	/// 開始済みフラグ
	/// </summary>
	bool isStarted_;
	
	/// <summary>
	/// アンロック処理データのマップ
	/// </summary>
	public static Dictionary<string,flagBtnUnlock> unlockTable_ = new Dictionary<string, flagBtnUnlock>()
	{
		{"unlockFull",					flagBtnUnlock.all},
		{"unlockShop",					flagBtnUnlock.shop},
		{"unlockConstruction",			flagBtnUnlock.construction},
		{"unlockInventory",				flagBtnUnlock.inventory},
		{"unlockHarvest",				flagBtnUnlock.harvest},
		{"unlockRemove",				flagBtnUnlock.move},
		{"unlockPutIn",					flagBtnUnlock.putin},
		{"unlockDeck",					flagBtnUnlock.deck},
		{"unlockQuest",					flagBtnUnlock.quest},
		{"unlockVsBattle",				flagBtnUnlock.battle},
		{"unlockMyPage",				flagBtnUnlock.mypage},
		{"unlockRecommendation",		flagBtnUnlock.recommendation},
		{"unlockTurfWar",				flagBtnUnlock.turfWar},
		{"unlockKuji",					flagBtnUnlock.kuji},
		{"unlockProduce",				flagBtnUnlock.produce},
		{"unlockFriend",				flagBtnUnlock.friend},
		{"unlockMessageBoard",			flagBtnUnlock.messageBoard},
		{"unlockAuction",				flagBtnUnlock.auction},
		{"unlockNationalPolitic",		flagBtnUnlock.nationalPolitic},
		{"unlockErrantry",				flagBtnUnlock.errantry},
		{"unlockStrategy",				flagBtnUnlock.strategy},
		{"unlockBooster",				flagBtnUnlock.boosterShop},
		{"unlockMailBox",				flagBtnUnlock.mailBox},
		{"unlockSiege",					flagBtnUnlock.siege},
		{"unlockChangeMap",				flagBtnUnlock.changeMap},
		{"unlockScreenShot",			flagBtnUnlock.screenShot},
		{"unlockWaterMap",				flagBtnUnlock.waterMap},
		{"unlockGiganticRaidBoss",		flagBtnUnlock.giganticRaidBoss}
	};
	
	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="missionCode">mission code.</param>
	/// <param name="conditionHash">condition hash.</param>
	/// <param name="progressHash">progress hash.</param>
	public PoliticMissionProgressStatus(
		string 					missionCode,
		PoliticMissionTableOne 	conditionHash, 
		Hashtable 				progressHash)
	{
		missionCode_ = missionCode;
		// The mission code must have at least three '_'-separated parts with a numeric third part;
		// for example, "po_mission_00013" gives index 13.
		string[] csv = missionCode.Split ('_');
		missionCodeIndex_ = int.Parse (csv [2]);
		// init runs before the flags below are reset, and setup inside it can already register an
		// auto-start mission.
		init (conditionHash, progressHash);
		isFreezing_ = false;
		GoNext = false;
		isManualClear_ = false;
		// Scans table condition indexes 1 to 3. The break only leaves the inner loop, but once
		// isManualClear_ is true nothing sets it back.
		for (int i=1; i<4; ++i) {
			ArrayList types = conditionHash.getConditionTypes (i);
			for (int j=0; j<types.Count; ++j) {
				string check = (string)types[j];
				if (check == "payoutResource") {
					isManualClear_ = true;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// 前処理
	/// </summary>
	/// <param name="conditionHash">condition hash.</param>
	/// <param name="progressHash">progress hash.</param>
	void init(PoliticMissionTableOne conditionHash, Hashtable progressHash)
	{
		// Must be assigned before setup runs, because setup reads IsAutoStart from it.
		conditionHash_ = conditionHash;
		for (int i=0; i<conditionNum_; ++i) {
			// Gives 0 when there is no progress hash or no "workN" key for this slot.
			int workValue = getWorkValue(progressHash, i);
			condition_[i] = new PoliticMissionConditionOne (i, conditionHash_, workValue);
		}
		this.setup (progressHash);
	}
	
	/// <summary>
	/// ステータスを準備する
	/// 保持しているHashtableの中身を現状態のあるべき姿にする
	/// </summary>
	/// <param name="progressHash">progress hash.</param>
	public override void setup (Hashtable progressHash)
	{
		// 全部リセット
		nowTime_ = openTime_ = acceptTime_ = clearTime_ = completeTime_ = 0;
		
		// サーバからデータがない場合の処理
		if (progressHash == null) {
			// With no server data, every time stays zero and status_ is left unchanged.
			if (conditionHash_.IsAutoStart && !isStarted_) {
				PoliticMissionManager.Instance.IsExistAutoStartMission = true;
				PoliticMissionManager.Instance.AutoStartMission = this;
				isStarted_ = true;
			}
			return;
		}
		
		// 時間設定
		long currentTime = ServerTime;
		// Server numbers arrive as double, so the value is unboxed as double before narrowing to
		// long. Without the key, the local clock seconds are used.
		if (progressHash.ContainsKey ("timestamp"))
			currentTime = (long)(double)progressHash ["timestamp"];
		
		// ステータス取得
		status_ = getPoMissionStatus (progressHash);
		// 開始時刻だけセットする
		switch (status_) {
		// Each stamp up to the current state gets the same timestamp; for example, finished at
		// 1000 gives open=accept=clear=1000 and complete=0, so IsClear is true and IsComplete
		// false. A state not listed here, such as locked, only logs and leaves every time at zero.
		case PoMissionStatus.none:
			break;
			
		case PoMissionStatus.opened:
			openTime_ = currentTime;
			break;
			
		case PoMissionStatus.accepted:
			openTime_ = currentTime;
			acceptTime_ = currentTime;
			break;
			
		case PoMissionStatus.finished:
			openTime_ = acceptTime_ = clearTime_ = currentTime;
			break;
			
		case PoMissionStatus.closed:
			// closedの時には開始時刻データは必要ない
			break;
		case PoMissionStatus.end:
			// endステータスの場合は終了時刻が記入されている
			completeTime_ = currentTime;
			break;
		default:
			UnityEngine.Debug.LogError (" mission status error!");
			break;
		}

		// 条件のセットアップ
		for (int i=0; i<conditionNum_; ++i) {
			
			// Only keys present in the hash overwrite a work value; a missing key keeps the value
			// the condition already holds.
			string checkStr = "work" + i.ToString ();
			if (progressHash.ContainsKey (checkStr)) {
				// 中身が存在するので、作業値をセットし直す
				condition_[i].WorkValue = (int)(double)progressHash[checkStr];
			}
		}
	}

	/// <summary>
	/// ミッションのUpdate処理
	/// </summary>
	public override bool update ()
	{
		// Freeze中はupdateが呼ばれない
		if (isFreezing_) {
			// After changeStatus, nothing is checked until the server callback clears the freeze.
			return false;
		}

		bool isUpdated = false;
		switch (status_) {
			
			// ミッションが開かれていなかったとき
		case PoMissionStatus.none:
			isUpdated = phaseNone ();
			break;

			// ミッションが開かれたとき
		case PoMissionStatus.opened:
			isUpdated = phaseOpened ();
			break;
			
			// ミッションを受け入れているとき
		case PoMissionStatus.accepted:
			isUpdated = phaseAccepted ();
			break;
			
			// ミッションをクリアしたとき
		case PoMissionStatus.finished:
			isUpdated = phaseFinished ();
			break;
			
			// ミッションからさらにステップが進んだとき
		case PoMissionStatus.closed:
			isUpdated = phaseClosed();
			break;
			
			// ミッションが完了したとき
		case PoMissionStatus.end:
			isUpdated = phaseEnd();
			break;
			
		default:
			break;
		}
		return isUpdated;
	}
	
	/// <summary>
	/// ミッションがオープンされていないときの更新処理
	/// </summary>
	bool phaseNone ()
	{
		// Only requests opened; status_ itself stays none until the server callback runs setup
		// again.
		changeStatus (PoMissionStatus.opened);
		nowTime_ = openTime_ = ServerTime;
		return true;
	}
	
	/// <summary>
	/// ミッションがオープンされたときの更新処理
	/// </summary>
	bool phaseOpened ()
	{
		// isChanged becomes true only when a condition's clear time moves nowTime_ forward. For
		// example, with nowTime_ 100 and clear times 90 and 150, nowTime_ becomes 150 and the
		// method reports a change.
		bool isChanged = false;
		int clearCount = 0;
		
		for (int i=0; i<conditionNum_; ++i) {
			// クリアしているかチェック
			condition_ [i].checkCondition (isManualClear_);
			
			if (condition_ [i].IsClear) {
				if (condition_ [i].ClearTime > nowTime_) {
					nowTime_ = condition_ [i].ClearTime;
					isChanged = true;
				}
				clearCount ++;
			}
		}
		if (conditionHash_.IsAutoStart && !isStarted_) {
			PoliticMissionManager.Instance.IsExistAutoStartMission = true;
			PoliticMissionManager.Instance.AutoStartMission = this;
			isStarted_ = true;
		}
		// Without GoNext the mission stays opened and reports only whether the time moved.
		if (!GoNext) {
			return isChanged;
		}
		// A non-manual mission that already meets NeedClearCount requests finished and stamps
		// accept and clear together. Any other mission requests accepted.
		if (clearCount >= conditionHash_.NeedClearCount && !isManualClear_) {
			// アクセプトまで一気に行きたいが、帰り値をboolにしてるしforceにしても
			// それを受け取るmissionManagerの方でフラグを立ててるしで難しい
			// なので、ステータスを切り替えて再ループで対応する
			changeStatus (PoMissionStatus.finished);
			nowTime_ = acceptTime_ = clearTime_ = ServerTime;
		} else {
			changeStatus (PoMissionStatus.accepted);
			nowTime_ = acceptTime_ = ServerTime;
		}
		// Runs on both paths, so accept unlocks are sent even when the mission skips straight to
		// finished.
		getAcceptUnlocks ();
		isChanged = true;
		return isChanged;
	}
	
	/// <summary>
	/// ミッションを受け入れたときの更新処理
	/// </summary>
	bool phaseAccepted ()
	{
		// Rechecks every condition each call and counts those now cleared.
		int clearCount = 0;
		bool isChanged = false;
		
		for (int i=0; i<conditionNum_; ++i) {
			// クリアしているかチェック
			condition_ [i].checkCondition (isManualClear_);

			if (condition_ [i].IsClear) {
				if (nowTime_ < condition_ [i].ClearTime) {
					nowTime_ = condition_ [i].ClearTime;
					isChanged = true;
				}
				clearCount ++;
			}
		}
		
		// Manual-clear missions never request finished here and stay accepted.
		if (isManualClear_)
				return isChanged;
		
		// クリアしているかを判定
		if (clearCount >= conditionHash_.NeedClearCount) {
			// changeStatus freezes the object, so later updates return early until the server
			// answers.
			changeStatus (PoMissionStatus.finished);
			// A clear time that is already set is kept rather than overwritten.
			if (clearTime_ == 0) {
				nowTime_ = clearTime_ = ServerTime;
				isChanged = true;
			}
		}
		return isChanged;
	}

	/// <summary>
	/// ミッションをクリアしたときの更新処理
	/// </summary>
	bool phaseFinished ()
	{
		// 今の実装では、nowTime_ は更新しない
		if (clearTime_ == 0)
			clearTime_ = ServerTime;
		
		// 次に進むフラグは後でセットされる
		GoNext = false;
		// Clearing GoNext means something must set it again before phaseClosed will move on.
		return false;
	}
	
	/// <summary>
	/// ミッションが更に進んだときの更新処理
	/// </summary>
	bool phaseClosed ()
	{
		// Moves to end locally, without changeStatus, so there is no server request and no freeze.
		// The clear unlocks are sent first.
		if(GoNext) {
			getClearUnlocks();
			status_ = PoMissionStatus.end;
		}
		return false;
	}
	
	/// <summary>
	/// ミッションが完了したときの更新処理
	/// </summary>
	bool phaseEnd ()
	{
		// Stamps the completion time once and keeps it afterwards.
		if (completeTime_ == 0)
			completeTime_ = ServerTime;
		
		return false;
	}
	
	public override bool IsClearedMission
	{
		// Counts the cleared flags as they stand, without rechecking conditions. With
		// NeedClearCount 2 and one condition cleared, the result is false.
		get {
			bool isCleared = false;
			int clearCount = 0;
			for (int i=0; i<conditionNum_; ++i) {
				if (condition_ [i].IsClear) {
					clearCount ++;
				}
			}
			if ( clearCount >= conditionHash_.NeedClearCount) {
				isCleared = true;
			}
			return isCleared;
		}
	}

	/// <summary>
	/// UI操作のために操作判定コードを一時的にサーバに送るやつ
	/// </summary>
	/// <param name='flag'>flag.</param>
	public static void sendUnlockOperation(flagBtnUnlock flag, Callback callback)
	{
		// The request is queued on the reliable RPC queue. The mask goes as work value 0 of the
		// system mission.
		ServiceLocator<RpcQueue>.Instance.reliable ((object sender) => {
			WebApiClient client = (WebApiClient)sender;
			ArrayList indexList = new ArrayList ();
			ArrayList workValueList = new ArrayList ();
			indexList.Add (0);
			workValueList.Add ((int)flag);
			client.setPoliticMissionWorkingValue(systemMissionCode_g, indexList, workValueList,
			(object flagList)=> {
				PoliticMissionManager mgr = PoliticMissionManager.Instance;
				if (null != mgr) {
					PoliticMissionProgressStatus table = mgr.getProgressStatus (systemMissionCode_g);
					if (table != null) {
						table.setValueCondition (0, (int)flag);
					}
				}
				if (PoliticOperator.Instance) {
					PoliticButtonManager btnMng = PoliticOperator.Instance.ButtonManager;
					btnMng.unlockButton(flag);
				}
				callback();
			});
		});
	}

	/// <summary>
	/// アクセプトすると解放される機能の一覧を、文字列からフラグに変換するやつ
	/// </summary>
	void getAcceptUnlocks()
	{
		// 解放ボタンをgetして
		ArrayList acceptUnlocks = conditionHash_.AcceptUnlocks;
		
		// 今出ているUIを取得して
		PoliticButtonManager btnMng = PoliticOperator.Instance.ButtonManager;
		
		// 今出ているのと被らない解放ボタンのものを入れる
		flagBtnUnlock flag = flagBtnUnlock.none;
		// Unknown names add no bits. The list must not be null, since foreach over it would throw.
		foreach (string type in acceptUnlocks) {
			if (unlockTable_.ContainsKey (type))
				flag |= unlockTable_ [type];
		}
		
		// 登録するボタンがあったら
		if (flag != flagBtnUnlock.none) {
			// 前回の分も足し算して それをサーバに送る
			flag |= btnMng.calcNowUnlock ();
			// Nothing is sent when no name in the list was recognised.
			sendUnlockOperation (flag, delegate {} );
		}
	}
	
	/// <summary>
	/// クリアすると解放される機能の一覧を、文字列からフラグに変換するやつ
	/// </summary>
	void getClearUnlocks()
	{
		// 解放ボタンをgetして
		ArrayList clearUnlocks = conditionHash_.ClearUnlocks;
		
		// 今出ているUIを取得して
		PoliticButtonManager btnMng = PoliticOperator.Instance.ButtonManager;
		
		// 今出ているのと被らない解放ボタンのものを入れる
		flagBtnUnlock flag = flagBtnUnlock.none;
		// Same merge as getAcceptUnlocks, but for the clear list; phaseClosed reaches this before
		// setting end.
		foreach (string type in clearUnlocks) {
			if (unlockTable_.ContainsKey (type))
				flag |= unlockTable_ [type];
		}
		
		// 登録するボタンがあったら
		if (flag != flagBtnUnlock.none) {
			// 前回の分も足し算して それをサーバに送る
			flag |= btnMng.calcNowUnlock ();
			sendUnlockOperation (flag, delegate {} );
		}
	}

	/// <summary>
	/// 作業値を探して返す
	/// </summary>
	/// <param name="progressHash">Progress hash.</param>
	/// <param name="index">条件の番号</param>
	int getWorkValue(Hashtable progressHash, int index)
	{
		// Reads "workN"; the stored double is truncated to int, so 3.0 gives 3.
		if (progressHash == null)
			return 0;
		
		string checkStr = "work" + index.ToString ();
		if (progressHash.ContainsKey (checkStr)) {
			// 中身が存在したら作業値を返す
			return (int)(double)progressHash[checkStr];
		} else {
			// 存在しないのであればゼロを返す
			return 0;
		}
	}
	
	/// <summary>
	/// 作業値をセットする
	/// </summary>
	/// <param name="progressHash">Progress hash.</param>
	/// <param name="index">条件の番号</param>
	void setWorkValue(Hashtable progressHash, int index, int workValue)
	{
		if (progressHash == null)
			return;
		
		string checkStr = "work" + index.ToString ();
		// Only overwrites an existing key; a missing "workN" is not added.
		if (progressHash.ContainsKey (checkStr)) {
			// 中身が存在するので、作業値をセットし直す
			progressHash[checkStr] = workValue;
		}
	}
	
	/// <summary>
	/// 任意の進捗状態を Complete の状態に設定する
	/// </summary>
	public void setComplete ()
	{
		// クリアしていない場合は何もしない
		if (!IsClear)
			return;

		// Stamps completion only for a mission whose clear time is set; status_ is not changed.
		completeTime_ = ServerTime;
	}

	/// <summary>
	/// 条件が無効か
	/// </summary>
	/// <returns><c>true</c>, if disable condition was ised, <c>false</c> otherwise.</returns>
	/// <param name="index">Index.</param>
	public override bool isDisableCondition (int index)
	{
		// An index outside 0 to conditionNum_-1 gives false here; the accessors below give false,
		// null or 0, and setValueCondition ignores it.
		if (index < 0 || index >= conditionNum_) {
			return false;
		}
		return condition_[index].IsDisable;
	}
	
	/// <summary>
	/// 条件がクリアしているか
	/// </summary>
	/// <returns><c>true</c>, if clear condition was ised, <c>false</c> otherwise.</returns>
	/// <param name="index">Index.</param>
	public override bool isClearCondition (int index)
	{
		if (index < 0 || index >= conditionNum_) {
			return false;
		}
		return condition_[index].IsClear;
	}
	
	/// <summary>
	/// 条件のアイテムコードを返す
	/// </summary>
	/// <returns>The item code condition.</returns>
	/// <param name="index">Index.</param>
	public string getItemCodeCondition(int index)
	{
		if (index < 0 || index >= conditionNum_) {
			return null;
		}
		return condition_[index].getItemCode();
	}
	
	/// <summary>
	/// 条件の作業値を返す
	/// </summary>
	/// <returns>The value condition.</returns>
	/// <param name="index">Index.</param>
	public int getValueCondition(int index)
	{
		if (index < 0 || index >= conditionNum_) {
			return 0;
		}
		return condition_[index].WorkValue;
	}
	
	/// <summary>
	/// 作業値をサーバから得たものにセットし直す
	/// </summary>
	/// <param name='index'>Index.</param>
	/// <param name='workValue'>Work value.</param>
	public void setValueCondition(int index, int workValue)
	{
		if (index < 0 || index >= conditionNum_) {
			return;
		}
		// The sendUnlockOperation reply handler uses this to copy the server-accepted mask into
		// the system mission.
		condition_ [index].WorkValue = workValue;
	}

	/// <summary>
	/// 報酬支払処理を実行する
	/// </summary>
	public void payoutResource()
	{
		// Only manual-clear missions are charged.
		if (!isManualClear_) {
			return;
		}
		UserStatus status    = Singleton<UserStatus>.Instance;
		// Cleared conditions are charged in slot order until needCount of them have been charged.
		// For example, with NeedClearCount 2 and all three cleared, slots 0 and 1 are charged.
		int        needCount = conditionHash_.NeedClearCount;
		int        doneCount = 0;
		
		// 条件を1から順に見て
		for (int i=0; i<conditionNum_; ++i) {
			if (!condition_[i].IsClear)
				continue;
			
			// This guard is checked before the increment. With NeedClearCount 1, a condition can
			// be charged only while doneCount is 0, which is one in total.
			if (doneCount >= needCount)
				continue;
			
			ArrayList types   = conditionHash_.getConditionTypes (i+1);
			ArrayList targets = conditionHash_.getConditionTargets (i+1);
			ArrayList args    = conditionHash_.getConditionArgs (i+1);
			// A condition with no types is skipped and does not use up the count.
			if (types.Count == 0)
				continue;
			doneCount++;
			
			
			// payoutResourceのタイプが含まれているかチェック
			for (int j=0; j<types.Count; ++j) {
				string type = (string)types[j];
				
				if ("payoutResource" != type)
					continue;
				
				// アイテムIDを、リソースのキーに変換する処理
				string itemId = status.convItemIdToResourceKey((string)targets[j]);
				if (itemId == null || "none" == itemId)
					continue;
				
				// The amount is subtracted by adding its negative; for example, an arg of 50 adds
				// -50 to that resource.
				int amount = (int)(double)args[j];
				status.addResourceValue(itemId, -amount);
			}
		}
	}

	/// <summary>
	/// 条件を返す
	/// </summary>
	public PoliticMissionTableOne conditionTable {
		get { return conditionHash_; }
	}
	
	/// <summary>
	/// アイコンのファイル名を返す
	/// </summary>
	/// <returns>The icon file name.</returns>
	public override string IconFileName {
		get {
			return conditionTable.IconFileName;
		}
	}

	/// <summary>
	/// 並びのインデックスを返す
	/// </summary>
	/// <returns>The sort index.</returns>
	public override int SortIndex {
		get { return conditionTable.Index; }
	}

	/// <summary>
	/// 選択可能かどうかのフラグを返す
	/// </summary>
	public override bool IsEnter {
		get {
			// 自動で始まる場合はFalseを返す
			if (conditionTable.IsAutoStart) {
				return false;
			}			
			
			bool isEnter = false;
			// Otherwise, a mission can be entered while it is none, opened or accepted.
			if (NowStatus == PoMissionStatus.none || 
				NowStatus == PoMissionStatus.opened || 
				NowStatus == PoMissionStatus.accepted) {
				isEnter = true;
			}
			return isEnter;
		}
	}

	/// <summary>
	/// enterScriptファイル名を返す
	/// </summary>
	public override string EnterScriptTypeId {
		get { return conditionTable.EnterScriptTypeId; }
	}

	/// <summary>
	/// exitScriptファイル名を返す
	/// </summary>
	public override string ExitScriptTypeId {
		get { return conditionTable.ExitScriptTypeId; }
	}
}
