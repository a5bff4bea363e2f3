using UnityEngine;
using System.Collections;

/// <summary>
/// ジュエル関連テーブルアクセサクラス
/// </summary>
public class JewelSeriesTableAccessor : TableAccessorCore {
	private const string tableFilename_g = "jewelSeries.json";
	
	public JewelSeriesTableAccessor() {
		setup();
	}
	/// <summary>
	/// テーブル初期化
	/// </summary>
	public void setup() {
		// Table name "jewelSeries" is loaded from jewelSeries.json.
		reset(tableFilename_g, "jewelSeries");
	}
	/// <summary>
	/// カテゴリ取得
	/// </summary>
	/// <param name="key">ジュエルセットIＤ</param>
	/// <returns>カテゴリ</returns>
	public int getCategory(string key){
	    Hashtable entry = get(key);
		// -1 signals a missing entry. Stored categories are read as numbers and truncated to int.
		if (entry==null) return -1;
		return (int)(double)entry["category"];
	}
	
	/// <summary>
	/// 名前取得
	/// </summary>
	/// <param name="key">ジュエルセットIＤ</param>
	/// <returns>名前</returns>
	public string getName(string key) {
		Hashtable entry = get(key);
		if (entry == null) return null;
		string messageId = (string)entry["name"];
		// Returns the stored name field as it is. Unlike item names, it is not resolved through
		// MessageTableAccessor.
		return (string)entry["name"];
	}
	
	/// <summary>
	/// 説明テキスト取得
	/// </summary>
	/// <param name="key">ジュエルセットIＤ</param>
	/// <returns>説明テキスト</returns>
	public string getDesc(string key) {
		Hashtable entry = get(key);
		if (entry==null) return null;
		return (string)entry["desc"];
	}
	
	/// <summary>
	/// 初回報酬文ＩＤ取得
	/// </summary>
	/// <param name="key">ジュエルセットIＤ</param>
	/// <returns>初回報酬文ＩＤ</returns>
	public string getRewardFirst(string key) {
		Hashtable entry = get(key);
		if (entry==null) return null;
		return (string)entry["rewardFirst"];
	}
	
	/// <summary>
	/// 報酬文ＩＤ取得
	/// </summary>
	/// <param name="key">ジュエルセットIＤ</param>
	/// <returns>報酬文ＩＤ</returns>
	public string getReward(string key) {
		Hashtable entry = get(key);
		if (entry==null) return null;
		return (string)entry["reward"];
	}
	
    /// <summary>
	/// ジュエル要求数
	/// </summary>
	/// <param name="key">ジュエルセットIＤ</param>
	/// <returns>ジュエル要求数</returns>
	public ArrayList getItems(string key) {
		Hashtable entry = get(key);
		if (entry==null) return null;
		// Returns the parsed JSON array itself, so anything the caller changes in it changes the
		// loaded table data. The element type depends on the JSON.
		return (ArrayList)entry["items"];
	}
	
    /// <summary>
	/// 加工要求数
	/// </summary>
	/// <param name="key">ジュエルセットIＤ</param>
	/// <returns>加工要求数</returns>
	public int getNeedAmount(string key) {
		Hashtable entry = get(key);
		if (entry==null) return -1;
		// -1 signals a missing entry. A present entry must hold a number under needAmount, or the
		// cast throws.
		return (int)(double)entry["needAmount"];
	}
	
}
