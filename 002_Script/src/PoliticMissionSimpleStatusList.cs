/*
 * Builds a lookup from mission code to status out of a server hash whose "states" entry maps
 * mission index strings to one-letter codes. create makes an instance and runs setup. setup
 * empties the list and resolves each index to a code through PoliticMissionTableAccessor.
 * getMissionStatus answers with none for any code that is absent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// シンプル政治ミッション状態一覧クラス
/// </summary>
public class PoliticMissionSimpleStatusList
{
	/// <summary>
	/// status型を変換するためのテーブル(unit_char => status_type)
	/// </summary>
	static Dictionary<string, PoMissionStatus> typeTable = new Dictionary<string, PoMissionStatus>() {
		{"L", PoMissionStatus.locked},
		{"O", PoMissionStatus.opened},
		{"A", PoMissionStatus.accepted},
		{"F", PoMissionStatus.finished},
		{"C", PoMissionStatus.closed},
	};
	
	/// <summary>
	/// PoliticMissionTableAccessorがインスタンスキャッシュとして持つデータベース
	/// </summary>
	PoliticMissionTableAccessor missionTable_;

	/// <summary>
	/// データテーブルと直接対応させるデータテーブル
	/// </summary>
	Dictionary<string, PoMissionStatus> statusList_ = new global::System.Collections.Generic.Dictionary<string, PoMissionStatus> ();

	/// <summary>
	/// インスタンス生成処理
	/// </summary>
	/// <param name="statusHash"></param>
	/// <returns></returns>
	public static PoliticMissionSimpleStatusList create (Hashtable statusHash)
	{
		PoliticMissionSimpleStatusList ret = new PoliticMissionSimpleStatusList ();
		ret.setup (statusHash);
		return ret;
	}

	/// <summary>
	/// 前処理
	/// </summary>
	public void init ()
	{
		statusList_.Clear ();
	}

	/// <summary>
	/// statusHashを生成する
	/// </summary>
	/// <returns>The status list.</returns>
	/// <param name="statusHash">Status hash.</param>
	public void setup (Hashtable statusHash)
	{
		// statusHash must not be null. Without "states", the method logs and returns before init,
		// so earlier entries stay as they were.
		if (!statusHash.ContainsKey ("states")) {
			UnityEngine.Debug.LogError ("pokitic Mission status error!!");
			return;
		}
		
		this.init ();
		
		// initしたのでインスタンス本体をゲットする
		missionTable_ = Singleton<PoliticMissionTableAccessor>.Instance;
		
		Hashtable list = (Hashtable)statusHash ["states"];
		
		foreach (DictionaryEntry entry in list) {
			// Keys must be numeric strings and values one of L, O, A, F or C; any other letter
			// makes the typeTable lookup throw.
			int index = int.Parse ((string)entry.Key);
			string missionCode = missionTable_.index2Key (index);
			PoMissionStatus status = typeTable [(string)entry.Value];
			// Indexes with no mission code are dropped. Two indexes resolving to the same code
			// would make Add throw.
			if (missionCode != null) {			
				statusList_.Add (missionCode, status);
			}
		}
	}

	/// <summary>
	/// 所属しているミッション状態を調べ、ステータスを返します。
	/// </summary>
	/// <param name="missionCode">Mission code.</param>
	/// <returns>ステータス</returns>
	public PoMissionStatus getMissionStatus (string missionCode)
	{
		if (statusList_.ContainsKey (missionCode)) {
			return statusList_ [missionCode];
		}
		return PoMissionStatus.none;
	}
}
