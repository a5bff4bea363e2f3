/*
 * Reads the ranking table by event ID: the title, type and description message IDs, an open
 * status, a battlefield string and a reward-check flag. Each getter falls back to empty or false
 * when the row is missing. getRankingObj bundles all six values into a RankingTableObject, or
 * returns null for an unknown ID.
 */
using System.Collections;

public class RankingTableAccessor : TableAccessorCore
{
	/// <summary>
	/// A snapshot of one row; its fields are filled when it is created and do not follow later
	/// table reloads.
	/// </summary>
	public class RankingTableObject
	{
		public string titleId;
		public string typeId;
		public string descId;
		public bool status;
		public string battlefield;
		public bool rewardCheck;
	}

	private const string tableFilename_g = "ranking.json";

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public RankingTableAccessor()
	{
		setup();
	}
	
	/// <summary>
	/// ロード済みの情報を破棄して、テーブルファイル名を上書きして再ロードする
	/// </summary>
	public void setup()
	{
		reset(tableFilename_g, "ranking");
	}

	/// <summary>
	/// タイトルIDを取得する
	/// </summary>
	/// <param name="key">キー</param>
	/// <returns>タイトルメッセージID</returns>
	public string getTitle(string key)
	{
		Hashtable row = get(key);

		if (row == null)
		{
			return string.Empty;
		}

		// Direct string cast, so the title column must hold a string; unlike a ToString read, it
		// does not convert other types.
		return (string)row["title"];
	}

	/// <summary>
	/// タイプを取得する
	/// </summary>
	/// <param name="key">キー</param>
	/// <returns>タイプ</returns>
	public string getType(string key)
	{
		Hashtable row = get(key);

		if (row == null)
		{
			return string.Empty;
		}

		return (string)row["type"];
	}

	/// <summary>
	/// イベント内容のメッセージIDを取得する
	/// </summary>
	/// <param name="key">キー</param>
	/// <returns>メッセージID</returns>
	public string getDesc(string key)
	{
		Hashtable row = get(key);

		if (row == null)
		{
			return string.Empty;
		}

		return (string)row["desc"];
	}

	/// <summary>
	/// 開催ステータスを取得する
	/// </summary>
	/// <param name="key">キー</param>
	/// <returns>True=開催中</returns>
	public bool getStatus(string key)
	{
		Hashtable row = get(key);

		if (row == null)
		{
			return false;
		}

		// Direct bool cast, so status must be stored as a JSON boolean;
		// RankingItemSelectionTableAccessor.getState compares text instead.
		return (bool)row["status"];
	}

	/// <summary>
	/// 戦場情報を取得する
	/// </summary>
	/// <param name="key">キー</param>
	/// <returns>strring形式の戦場</returns>
	public string getBattlefield(string key)
	{
		Hashtable row = get(key);

		if (row == null)
		{
			return string.Empty;
		}

		return (string)row["battlefield"];
	}

	/// <summary>
	/// ランキング報酬の有無を取得
	/// </summary>
	/// <param name="key">キー</param>
	/// <returns>True=報酬取得チェック</returns>
	public bool getRewardCheck(string key)
	{
		Hashtable row = get(key);

		if (row == null)
		{
			return false;
		}

		return (bool)row["rewardCheck"];
	}

	/// <summary>
	/// ランキング情報をまとめたTableObjectを取得する
	/// </summary>
	/// <param name="key">イベントID</param>
	/// <returns>TableObject(見つからないときはnull)</returns>
	public RankingTableObject getRankingObj(string key)
	{
		Hashtable row = get(key);

		if (row == null)
		{
			return null;
		}

		// Each getter looks the key up again. The null check above is what turns an unknown ID
		// into null rather than an object full of fallbacks.
		return new RankingTableObject()
		{
			titleId = getTitle(key),
			typeId = getType(key),
			descId = getDesc(key),
			status = getStatus(key),
			battlefield = getBattlefield(key),
			rewardCheck = getRewardCheck(key),
		};
	}
}
