/*
 * Shared reader for trophy tables. Each getter looks up a row by key through get and returns one
 * of its fields. The name and desc ids are turned into text through MessageTableAccessor, and a
 * missing row gives an empty string or -1. Subclasses choose their table in setup and build keys
 * in getKey.
 */
using System.Collections;

/// <summary>
/// 称号テーブルアクセス
/// </summary>
public class TrophyCommonTableAccessor : TableAccessorCore
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public TrophyCommonTableAccessor()
	{
		setup();
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void setup()
	{
	}

	/// <summary>
	/// 称号項目取得.
	/// </summary>
	public string getName(string key)
	{
		Hashtable table = get(key);
		if(table == null) {
			return string.Empty;
		}
		return Singleton<MessageTableAccessor>.Instance.getMessage((string)table["name"]);
	}

	/// <summary>
	/// 説明文項目取得.
	/// </summary>
	public string getDesc(string key)
	{
		Hashtable table = get(key);
		if(table == null) {
			return string.Empty;
		}
		return Singleton<MessageTableAccessor>.Instance.getMessage((string)table["desc"]);
	}

	/// <summary>
	/// カテゴリー取得.
	/// </summary>
	public string getCategory(string key)
	{
		Hashtable table = get(key);
		if(table == null) {
			return string.Empty;
		}
		return (string)table["category"];
	}

	/// <summary>
	/// 達成数取得.
	/// </summary>
	public int getClearAmount(string key)
	{
		Hashtable table = get(key);
		if(table == null) {
			return -1;
		}
		// Numbers come from the JSON decoder as double, hence the double unbox before the int
		// cast. A row without clearAmount throws here.
		return (int)(double)table["clearAmount"];
	}

	/// <summary>
	/// 報酬取得.
	/// </summary>
	public string getReward(string key, string suffix="")
	{
		Hashtable table = get(key);
		if(table == null) {
			return string.Empty;
		}
		// The suffix selects a reward column by name. For example, the suffix "2" reads
		// clearReward2, and the default reads clearReward.
		return (string)table["clearReward" + suffix];
	}

	// 称号キー取得.
	public virtual string getKey(int level)
	{
		// The base class returns an empty key, which subclasses override.
		return string.Empty;
	}
}
