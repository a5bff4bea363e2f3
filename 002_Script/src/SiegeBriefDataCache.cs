using UnityEngine;
using System.Collections;

/// <summary>
/// 攻城戦インフォメーション情報
/// </summary>
public class SiegeBriefDataCache {

	// 定数
	public const long endRestTime_g = 10;			// 帰り道演出終了までの時間

	// private
	Hashtable				table_;
	bool					isValid_;
	Hashtable				updateData_;
	Hashtable				cmdResult_;

	string					status_ = string.Empty;
	string					advantage_ = "attacker";
	/// <summary>
	/// MaxValue keeps CloseTime from reading as already passed before setup runs.
	/// </summary>
	long					closeTime_ = long.MaxValue;			// ダミーデータを作っておく

	/// <summary>
	/// セットアップ
	/// </summary>
	public SiegeBriefDataCache()
	{
		IsValid				= false;							// 最初は
		IsFirstTime			= false;
	}

	/// <summary>
	/// お掃除
	/// </summary>
	~SiegeBriefDataCache()
	{
	}

	/// <summary>
	/// 初回データ設定
	/// </summary>
	public void setup(Hashtable table, Callback callback)
	{
		table_				= table;
		IsValid				= true;
		// The server sends isEntry; first time means the player has not entered yet.
		IsFirstTime			= !(bool)table["isEntry"];
		status_				= (string)table["status"];
		advantage_			= table["advantage"].ToString();
		// Server times arrive as double seconds since the Unix epoch.
		closeTime_			= (long)((double)table["closeTime"]);

		// コールバック
		callback();
	}

	/// <summary>
	/// 攻め攻防のマップ情報
	/// </summary>
	public Hashtable MapData {
		get {
			if (null == updateData_) {
				return null;
			}
			return (Hashtable)updateData_["map"];
		}
	}

	/// <summary>
	/// 更新情報設定
	/// </summary>
	public Hashtable UpdateData {
		set {
			updateData_			= value;
		}
	}

	/// <summary>
	/// ダイアログ表示に使用するデータを取得するためのプロパティ
	/// </summary>
	public Hashtable BattlefieldData {
		get {
			if (null == updateData_) {
				return null;
			}
			return (Hashtable)updateData_["battlefield"];
		}
	}

	/// <summary>
	/// セルの状態が入ったハッシュを取得する
	/// </summary>
	public Hashtable CellData {
		get {
			if (null == updateData_) {
				return null;
			}
			return (Hashtable)updateData_["cell"];
		}
	}

	/// <summary>
	/// 自身の状態が入ったハッシュを取得する
	/// </summary>
	public Hashtable SelfData {
		get {
			if (null == updateData_) {
				return null;
			}
			return (Hashtable)updateData_["self"];
		}
	}

	/// <summary>
	/// コマンド結果ハッシュ
	/// </summary>
	public Hashtable CommandResult {
		get {
			return cmdResult_;
		}
		set {
			cmdResult_			= value;
		}
	}

	/// <summary>
	/// データ有効
	/// </summary>
	public bool IsValid
	{
		get {
			return isValid_;
		}
		private set {
			isValid_			= value;
		}
	}

	/// <summary>
	/// 戦争が終了したか?
	/// </summary>
	public bool IsEndOfWar {
		get {
			// The war counts as over during the final 10 seconds too, leaving room for the return
			// effect; a missing table gives 0 and so also reads as over.
			if (getEndRestTime() <= SiegeBriefDataCache.endRestTime_g) {
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// 戦争の締め切り時間を取得
	/// </summary>
	public string CloseTime {
		get
		{
			System.DateTime dt = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
			// Nine hours are added so the time is shown in UTC+9 regardless of the device zone.
			dt = dt.AddHours(9);
			return ((dt.AddSeconds(closeTime_)).ToString("HH:mm"));
		}
	}

	/// <summary>
	/// 初回か? 新規オープンした場合はtrue
	/// </summary>
	public bool IsFirstTime { get; private set; }

	/// <summary>
	/// 攻城戦の状態（open/preparing/closed）
	/// </summary>
	public string Status {
		get {
			return status_;
		}
		set {
			status_				= value;
		}
	}

	/// <summary>
	/// 残り戦争時間取得
	/// </summary>
	public long getEndRestTime() {
		return getTime("endTime");
	}

	/// <summary>
	/// クローズタイム取得
	/// </summary>
	/// <returns>The close rest time.</returns>
	public long getCloseRestTime() {
		return getTime("closeTime");
	}

	/// <summary>
	/// アイコンのクローズ時間取得
	/// </summary>
	/// <returns>The icon close rest time.</returns>
	public long getIconCloseRestTime() {
		return getTime("resultCloseTime");
	}

	public long getTime(string key) {
		if (null == table_) {
			return 0;
		}
		// Throws if the key is absent from the setup table; the result is clamped at 0 once the
		// time has passed.
		long time = (long)((double)table_[key]);
		long left = time - ServiceLocator<ClockTimer>.Instance.Sec;
		return ((left < 0) ? 0 : left);
	}

	/// <summary>
	/// 攻城戦が開催中か?
	/// </summary>
	public bool IsOpen {
		get
		{
			if (!IsValid) {
				return false;
			}

			if ((Status == "open") && (getEndRestTime() > SiegeBriefDataCache.endRestTime_g)) {
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// 優勢側
	/// </summary>
	public string Advantage {
		get {
			return advantage_;
		}
	}

	/// <summary>
	/// コールバックデリゲート
	/// </summary>
	public delegate void Callback();
}
