/*
 * Reads per-level player values from the playerLevel.json table, where each row is keyed by the
 * level as a string and numbers arrive as doubles. Every getter looks the row up with
 * get(level.ToString()) and returns -1, an empty list or null when that level has no row.
 * getMaxResource and getMaxPoint translate a UserStatus key name into the table's column name
 * through the two maps built in setup, while getMaxValue takes the column name directly.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// プレイヤーレベルテーブルアクセサー
/// </summary>
public class PlayerLevelTableAccessor : TableAccessorCore
{
	/// <summary>テーブル名</summary>
	private const string tableName_g = "playerLevel";

	/// <summary>ファイル名</summary>
	private const string tableFilename_g = "playerLevel.json";

	/// <summary>テーブルデータ</summary>
	private Hashtable table_ = null;

	/// <summary>
	/// Map UserStatus resource and action point key names to the table columns that hold each cap.
	/// </summary>
	private Dictionary<string, string> resourceMaxKey_;
	private Dictionary<string, string> pointMaxKey_;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public PlayerLevelTableAccessor()
	{
		// setup must run before any getter, since it loads the table and builds both key maps;
		// calling it again rebuilds them.
		setup();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void setup()
	{
		reset(tableFilename_g, tableName_g);

		resourceMaxKey_ = new Dictionary<string, string>
		{
			{ UserStatus.resourcesGoldKeyName_g, "maxGold" },
			{ UserStatus.resourcesFoodKeyName_g, "maxFood" },
			{ UserStatus.resourcesWoodKeyName_g, "maxWood" },
			{ UserStatus.resourcesIronKeyName_g, "maxIron" },
		};

		pointMaxKey_ = new Dictionary<string, string>
		{
			{ UserStatus.politicActionPointkeyName_g, "PP" },
			{ UserStatus.missionActionPointkeyName_g, "MP" },
			{ UserStatus.battleActionPointkeyName_g, "BP" },
		};
	}

	/// <summary>
	/// 指定レベルでのレベルアップに必要な経験値を取得する
	/// </summary>
	public int getNeedLevelUpExp(int nowLevel)
	{
		Hashtable hash = get(nowLevel.ToString());
		if (null == hash)
		{
			return -1;
		}
		// Numeric columns arrive as doubles and are truncated, so 1200.0 becomes 1200.
		return (int)((double)hash["exp"]);
	}

	public int getMaxFriend(int nowLevel)
	{
		Hashtable hash = get(nowLevel.ToString());
		if (null == hash)
		{
			return -1;
		}
		return (int)((double)hash["friend"]);
	}

	/// <summary>
	/// 資源最大値を取得する
	/// key -> gold, food, wood, iron
	/// </summary>
	public int getMaxResource(int nowLevel, string key)
	{
		Hashtable hash = get(nowLevel.ToString());
		if (null == hash)
		{
			return -1;
		}
		// An unknown key returns -1, the same value as a missing level, so callers cannot tell the
		// two apart.
		if (!resourceMaxKey_.ContainsKey(key))
		{
			return -1;
		}
		return (int)((double)hash[resourceMaxKey_[key].ToString()]);
	}

	/// <summary>
	/// ポイント最大値を取得する
	/// key -> PP, MP, BP
	/// </summary>
	public int getMaxPoint(int nowLevel, string key)
	{
		Hashtable hash = get(nowLevel.ToString());
		if (null == hash)
		{
			return -1;
		}
		if (!pointMaxKey_.ContainsKey(key))
		{
			return -1;
		}
		return (int)((double)hash[pointMaxKey_[key].ToString()]);
	}

	/// <summary>
	/// 直接キーを指定して値を取得する
	/// </summary>
	public int getMaxValue(int nowLevel, string key)
	{
		Hashtable hash = get(nowLevel.ToString());
		if (null == hash)
		{
			return -1;
		}
		if (!hash.ContainsKey(key))
		{
			return -1;
		}
		return (int)((double)hash[key]);
	}

	public ArrayList getMapSize(int nowLevel, int mapId)
	{
		Hashtable hash = get(nowLevel.ToString());
		if (null == hash)
		{
			return new ArrayList();
		}
		// Columns are named mapSize followed by the id, so mapId 2 reads mapSize2. A missing
		// column yields null, not an empty list.
		return (ArrayList)hash["mapSize" + mapId.ToString()];
	}

	public string requirementForNext(int nowLevel)
	{
		Hashtable hash = get(nowLevel.ToString());
		if (null == hash)
		{
			return null;
		}
		return (string)hash["requirementForNext"];
	}

	public int getAttackDeckCount(int nowLevel)
	{
		Hashtable hash = get(nowLevel.ToString());
		if (null == hash)
		{
			return -1;
		}
		return (int)((double)hash["attackDeckCount"]);
	}

	/// <summary>
	/// 指定レベルのナビメッセージを取得する
	/// </summary>
	public ArrayList getNaviMessage(int nowLevel)
	{
		Hashtable hash = get(nowLevel.ToString());
		if (null == hash)
		{
			return new ArrayList();
		}
		string key = (string)hash["dispMessage"];
		// The row holds only a message key, and the messages themselves come from
		// playerLevelupMessageTaleAccessor.
		return Singleton<playerLevelupMessageTaleAccessor>.Instance.getNaviMessage(key);
	}
}
