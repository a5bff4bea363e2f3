using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 政治ミッションのステータス管理
/// </summary>
public class PoliticMissionProgressStatusBase
{
	/// <summary>
	/// These are seconds per day, hour and minute, used by the remaining-time texts.
	/// </summary>
	private const int dayTime_ = 86400;
	private const int hourTime_ = 3600;
	private const int minTime_ = 60;
	
	/// <summary>
	/// 要求すべき条件の総数
	/// </summary>
	protected static int conditionNum_ = 3;
	
	/// <summary>
	/// ミッションのコード。
	/// </summary>
	protected string missionCode_;
	
	/// <summary>
	/// ミッションのインデックス。
	/// </summary>
	protected int missionCodeIndex_;
	
	/// <summary>
	/// 現在時刻(ServerTime)
	/// </summary>
	protected long nowTime_;
	
	/// <summary>
	/// ミッションを開いたときの時刻(ServerTime)
	/// </summary>
	protected long openTime_;
	
	/// <summary>
	/// 受けられるようになったときの時刻(ServerTime)
	/// </summary>
	protected long acceptTime_;
	
	/// <summary>
	/// クリアされた時刻(ServerTime)
	/// </summary>
	protected long clearTime_;
	
	/// <summary>
	/// 完了した時刻(ServerTime)
	/// </summary>
	protected long completeTime_;

	// マニュアルでクリアするかどうか
	protected bool isManualClear_ = false;
		
	/// <summary>
	/// 更に次に進むフラグ
	/// </summary>
	public bool GoNext = false;
	
	/// <summary>
	/// 再描画フラグ
	/// </summary>
	protected bool isUpdate_;
	
	/// <summary>
	/// ストップフラグ
	/// </summary>
	protected bool isFreezing_;
	
	/// <summary>
	/// 要求中の状態
	/// </summary>
	protected PoMissionStatus requestStatus_ = PoMissionStatus.none;
	
	/// <summary>
	/// ミッションのステータス
	/// </summary>
	protected PoMissionStatus status_;
	
	/// <summary>
	/// 報酬のハッシュ
	/// </summary>
	Hashtable rewardHash_;
	
	/// <summary>
	/// ボックスに入るもののデータ
	/// </summary>
	Hashtable toInboxHash_;
	
	/// <summary>
	/// ステータスを変換するテーブル
	/// </summary>
	protected static Hashtable statusTable_ = new Hashtable () {
		{"locked",	PoMissionStatus.locked},
		{"opened",	PoMissionStatus.opened},
		{"accepted",PoMissionStatus.accepted},
		{"finished",PoMissionStatus.finished},
		{"closed",	PoMissionStatus.closed}
	};

	/// <summary>
	/// ステータスを変換するテーブル
	/// </summary>
	protected static Hashtable stringTable_ = new Hashtable () {
		{PoMissionStatus.locked,	"locked"},
		{PoMissionStatus.opened,	"opened"},
		{PoMissionStatus.accepted,	"accepted"},
		{PoMissionStatus.finished,	"finished"},
		{PoMissionStatus.closed,	"closed"}
	};

	/// <summary>
	/// ステータスを短い文字表現に変換するテーブル
	/// </summary>
	protected static Hashtable shortStringTable_ = new Hashtable () {
		{PoMissionStatus.locked,	"L"},
		{PoMissionStatus.opened,	"O"},
		{PoMissionStatus.accepted,	"A"},
		{PoMissionStatus.finished,	"F"},
		{PoMissionStatus.closed,	"C"},
		{PoMissionStatus.end,		"E"}
	};

	/// <summary>
	/// ミッションのステータスをセットアップする
	/// </summary>
	/// <param name="progressHash">Progress hash.</param>
	public virtual void setup (Hashtable progressHash)
	{
		// The base class does nothing. Subclasses rebuild their state from the server hash.
		;
	}

	/// <summary>
	/// 取得データからステータスを払拭して返す
	/// </summary>
	/// <returns>The po mission status.</returns>
	/// <param name="progressHash">Progress hash.</param>
	protected PoMissionStatus getPoMissionStatus (Hashtable progressHash)
	{
		if (progressHash == null) {
			return PoMissionStatus.none; 
		}
		
		// A missing "state" key is treated as none. "end" is not in statusTable_, so an unknown
		// string makes the unboxing cast throw.
		if (!progressHash.ContainsKey ("state"))
			return PoMissionStatus.none;
		
		string state = (string)progressHash ["state"];
		return (PoMissionStatus)statusTable_[state];
	}

	/// <summary>
	/// ステータスの文字列表現
	/// </summary>
	public string getPoMissionString (PoMissionStatus status)
	{
		// none and end have no entry in stringTable_. none returns an empty string, and end gives
		// a null string from the lookup.
		if (status == PoMissionStatus.none) {
			return String.Empty;
		}
		
		return (string)stringTable_[status];
	}

	/// <summary>
	/// ステータスの文字列表現
	/// </summary>
	public static string getPoMissionShortString (PoMissionStatus status)
	{
		if (status == PoMissionStatus.none) {
			return String.Empty;
		}
		return (string)shortStringTable_[status];
	}
	
	/// <summary>
	/// サーバからのデータを見て、ステータス状態を変更する
	/// </summary>
	/// <param name="statusHash">Status hash.</param>
	/// <param name="rewardHash">Reward hash.</param>
	/// <param name="toInboxHash">To inbox hash.</param>
	public virtual void callbackChangeStatus (Hashtable statusHash, Hashtable rewardHash, Hashtable toInboxHash)
	{
		// setup runs first so that status_ reflects the server before the freeze is lifted. A null
		// rewardHash keeps the previous rewards, while toInboxHash is always replaced.
		setup (statusHash);
		if (rewardHash != null) {
			rewardHash_ = rewardHash;
		}
		
		toInboxHash_ = toInboxHash;
		
		// フリーズを解除する
		isFreezing_ = false;
	}

	/// <summary>
	/// サーバにステータスが変更されたことをリクエストする
	/// </summary>
	/// <param name="newState">New state.</param>
	protected void changeStatus (PoMissionStatus newState)
	{
		// ステータス遷移を指示
		requestStatus_ = newState;
		
		// 終了の指示が来たらチュートリアル通過とする
		if(missionCodeIndex_ == 13 && requestStatus_ == PoMissionStatus.closed) {
			ServiceLocator<LauncherManager>.Instance.IsFinishTyutorial = true;
		}
		
		// フリーズ
		isFreezing_ = true;
		
		// 再描画フラグを建てる
		isUpdate_ = true;
	}

	/// <summary>
	/// クリアの報酬を受け取る処理
	/// </summary>
	public void startReward ()
	{
		// A reward can only be claimed from finished, and it requests closed.
		if (status_ != PoMissionStatus.finished) {
			UnityEngine.Debug.LogError ("status Error call !");
			return;
		}
		
		// ステータスを反映
		changeStatus (PoMissionStatus.closed);
	}
	
	/// <summary>
	/// 現在の状態を短い文字表現で返す
	/// </summary>
	/// <returns>The ope mission short status.</returns>
	public string ShortStatus {
		get {
			return (getPoMissionShortString (status_));
		}
	}

	/// <summary>
	/// 再描画フラグを返す
	/// </summary>
	public bool IsUpdate {
		get { return isUpdate_; }
		set { isUpdate_ = value; }
	}

	/// <summary>
	/// ミッションのUpdate処理
	/// </summary>
	public virtual bool update ()
	{
		return false;
	}
	
	/// <summary>
	/// 条件が無効か
	/// </summary>
	public virtual bool isDisableCondition (int index)
	{
		return false;
	}
	
	/// <summary>
	/// 条件がクリアしているか
	/// </summary>
	public virtual bool isClearCondition (int index)
	{
		return false;
	}
	
	/// <summary>
	/// アイコンのファイル名を返す
	/// </summary>
	/// <returns>The icon file name.</returns>
	public virtual string IconFileName {
		get {
			return null;
		}
	}

	/// <summary>
	/// ミッションのコードを返す
	/// </summary>
	/// <returns>The mission code.</returns>
	public string MissionCode {
		get { return missionCode_; }
	}
	
	/// <summary>
	/// ミッションのインデックスを返す
	/// </summary>
	/// <returns>The mission code index.</returns>
	public int MissionCodeIndex {
		get { return missionCodeIndex_; }
	}

	/// <summary>
	/// 並びのインデックスを返す
	/// </summary>
	/// <returns>The sort index.</returns>
	public virtual int SortIndex {
		get { return 0; }
	}
	
	/// <summary>
	/// ClockTime.Secを返す
	/// </summary>
	protected static long ServerTime {
		get {
			return ServiceLocator<ClockTimer>.Instance.Sec;
		}
	}

	/// <summary>
	/// 現在の時刻ステータスを返す
	/// </summary>
	/// <returns>The now time.</returns>
	public long NowTime {
		get { return nowTime_; }
	}

	/// <summary>
	/// 開始時刻を返す
	/// </summary>
	/// <returns>The open time.</returns>
	public long OpenTime {
		get { return openTime_; }
	}

	/// <summary>
	/// 受けられるようになった時刻を返す
	/// </summary>
	/// <returns>The accept time.</returns>
	public long AcceptTime {
		get { return acceptTime_; }
	}

	/// <summary>
	/// 完了したかどうかのステータス
	/// </summary>
	public bool IsClear {
		// A clear time of 0 means the mission is not cleared. This relies on ServerTime never
		// being 0 at a real clear.
		get { return (0 != clearTime_); }
	}

	/// <summary>
	/// クリア時刻を返す
	/// </summary>
	/// <returns>The clear time.</returns>
	public long ClearTime {
		get { return clearTime_; }
	}

	/// <summary>
	/// 完了しているかどうかのステータス
	/// </summary>
	public bool IsComplete {
		get { return (0 != completeTime_); }
	}

	/// <summary>
	/// 現在のステータスを返す
	/// </summary>
	/// <returns>The now status.</returns>
	public PoMissionStatus NowStatus {
		get { return status_; }
	}

	/// <summary>
	/// 要求中のステータスを返す
	/// </summary>
	/// <returns>The now status.</returns>
	public PoMissionStatus RequestStatus {
		get { return requestStatus_; }
	}
	
	/// <summary>
	/// 選択できるかどうかのステータスを返す
	/// </summary>
	/// <returns><c>true</c>, if enter was ised, <c>false</c> otherwise.</returns>
	public virtual bool IsEnter {
		get {
			bool isEnter = false;
			if (NowStatus == PoMissionStatus.none || 
				NowStatus == PoMissionStatus.opened || 
				NowStatus == PoMissionStatus.accepted) {
				isEnter = true;
			}
			return isEnter;
		}
	}

	/// <summary>
	/// 報酬のハッシュを返す
	/// </summary>
	public Hashtable RewardHash {
		get { return rewardHash_; }
	}
	
	/// <summary>
	/// ボックスに入るもののデータを返す
	/// </summary>
	public Hashtable ToInBoxHash {
		get { return toInboxHash_; }
	}

	/// <summary>
	/// クリアをマニュアルで行うかどうか
	/// </summary>
	public virtual bool IsManualClear {
		get { return isManualClear_; }
		set { isManualClear_ = value; }
	}

	/// <summary>
	/// エンター時のスクリプトタイプを返す
	/// </summary>
	/// <returns>The enter script type identifier.</returns>
	public virtual string EnterScriptTypeId {
		get { return null; }
	}
	
	/// <summary>
	/// イグジット時のスクリプトタイプを返す
	/// </summary>
	/// <returns>The exit script type identifier.</returns>
	public virtual string ExitScriptTypeId {
		get { return null; }
	}
	
	/// <summary>
	/// スクリプトファイル名を返す
	/// </summary>
	/// <returns>The script type identifier.</returns>
	public virtual string ScriptFileName {
		get {
			string name = null;
			
			// Statuses up to accepted use the enter script, and later ones use the exit script.
			// locked returns null.
			switch (NowStatus) {
				case PoMissionStatus.none :
				case PoMissionStatus.opened :
				case PoMissionStatus.accepted :
					// entry script
					name = EnterScriptTypeId;
					break;
					
				case PoMissionStatus.finished :
				case PoMissionStatus.closed :
				case PoMissionStatus.end :
					// exit script
					name = ExitScriptTypeId;
					break;
					
				default :
					break;
			}
			return name;
		}
	}
	
	/// <summary>
	/// ミッションをクリアしたかどうか
	/// </summary>
	public virtual bool IsClearedMission
	{
		get {
			return false;
		}
	}

	/// <summary>
	/// このミッションに割り当てられたリミット時間を返す
	/// </summary>
	/// <returns>The limit time.</returns>
	public virtual double LimitTime {		
		get {
			return (0.0);
		}
	}
	
	/// <summary>
	/// このミッションの残り時間を返す
	/// </summary>
	/// <returns>The remain time.</returns>
	public virtual double RemainTime {
		get {
			return (0.0);
		}
	}
	
	/// <summary>
	/// 残り時間を返す
	/// </summary>
	/// <returns>The remain time.</returns>
	public string getRemainTimeShortMessage() {
		PoliticMessageTableAccessor msgTable = Singleton<PoliticMessageTableAccessor>.Instance;
		// A LimitTime of exactly 0 means there is no limit. The base class always returns 0.
		if (this.LimitTime == 0d) {
			return msgTable.getMessage("POLITIC_MSG_EDICT_NO_LIMIT");
		}
		string result = msgTable.getMessage("POLITIC_MSG_EDICT_REMAIN_SHORT") + " ";
		int remainTimeSec = (int)this.RemainTime;
		if (remainTimeSec >= dayTime_) {
			// The short text shows only the largest unit and rounds up. For example, 90000 s (1
			// day 1 h) shows "2" days, and 59 s shows "1" minute.
			int remainDay = (remainTimeSec + dayTime_ - 1) / dayTime_;
			result += remainDay.ToString() + msgTable.getMessage("POLITIC_MSG_DAY");
		} else if (remainTimeSec >= hourTime_) {
			int remainHour = (remainTimeSec + hourTime_ - 1) / hourTime_;
			result += remainHour.ToString() + msgTable.getMessage("POLITIC_MSG_HOUR");
		} else {
			int remainMin = (remainTimeSec + minTime_ - 1) / minTime_;
			result += remainMin.ToString() + msgTable.getMessage("POLITIC_MSG_MINUTE");
		}
		return result;
	}
	
	/// <summary>
	/// 残り時間を返す
	/// </summary>
	/// <returns>The remain time.</returns>
	public string getRemainTimeLongMessage() {
		PoliticMessageTableAccessor msgTable = Singleton<PoliticMessageTableAccessor>.Instance;
		if (this.LimitTime == 0d) {
			return msgTable.getMessage("POLITIC_MSG_EDICT_NO_LIMIT");
		}
		string result = msgTable.getMessage("POLITIC_MSG_EDICT_REMAIN") + " ";
		int remainTimeSec = (int)this.RemainTime;
		if (remainTimeSec >= dayTime_) {
			// The long text breaks the time into units. Days and hours are floored and the rest is
			// rounded up to minutes. For example, 90061 s gives 1 day, 1 hour and 2 minutes.
			int remainDay = remainTimeSec / dayTime_;
			remainTimeSec %= dayTime_;
			result += remainDay.ToString() + msgTable.getMessage("POLITIC_MSG_DAY");
		}
		if (remainTimeSec >= hourTime_) {
			int remainHour = remainTimeSec / hourTime_;
			remainTimeSec %= hourTime_;
			result += remainHour.ToString() + msgTable.getMessage("POLITIC_MSG_HOUR");
		}
		// Minutes are always appended, so 0 s shows "0" minutes.
		int remainMin = (remainTimeSec + minTime_ - 1) / minTime_;
		result += remainMin.ToString() + msgTable.getMessage("POLITIC_MSG_MINUTE");
		return result;
	}
}
