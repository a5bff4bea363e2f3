using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Weekly version of the ranking reward table, with the same row layout and fallbacks.
/// </summary>
public class RankingRewardWeeklyTableAccessor : TableAccessorCore
{
	private const string tableFileBaseName_g = "ranking_reward_weekly";

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public RankingRewardWeeklyTableAccessor()
	{
		setup();
	}

	/// <summary>
	/// ロード済みの情報を破棄して、テーブルファイル名を上書きして再ロードする
	/// </summary>
	public void setup()
	{
		reset("ranking_reward_weekly.json", tableFileBaseName_g);
	}

	/// <summary>
	/// 指定したRankingIdであるIdの一覧を取得する
	/// </summary>
	/// <param name="rankingId">ランキングID</param>
	/// <returns>Idの一覧</returns>
	public List<string> getIdsByRankingId(string rankingId)
	{
		List<string> idList = new List<string>();

		foreach (string key in Keys)
		{
			Hashtable row = get(key);
			// A row without "rankingId" throws here.
			if (row["rankingId"].ToString() == rankingId)
			{
				idList.Add(key);
			}
		}
		return idList;
	}

	/// <summary>
	/// カテゴリを取得する
	/// </summary>
	/// <param name="key">ランキング報酬ID</param>
	/// <returns>カテゴリ</returns>
	public string getCategory(string key)
	{
		Hashtable row = get(key);

		if (row == null)
		{
			return string.Empty;
		}

		return row["category"].ToString();
	}

	/// <summary>
	/// 下限を取得する
	/// </summary>
	/// <param name="key">ランキング報酬ID</param>
	/// <returns>下限</returns>
	public int getLow(string key)
	{
		Hashtable row = get(key);

		if (row == null)
		{
			// A missing row gives 1 for both bounds.
			return 1;
		}

		return int.Parse(row["low"].ToString());
	}

	/// <summary>
	/// 上限を取得する
	/// </summary>
	/// <param name="key">ランキング報酬ID</param>
	/// <returns>上限</returns>
	public int getHigh(string key)
	{
		Hashtable row = get(key);

		if (row == null)
		{
			return 1;
		}

		return int.Parse(row["high"].ToString());
	}

	/// <summary>
	/// 報酬セットを取得する
	/// </summary>
	/// <param name="key">ランキング報酬ID</param>
	/// <returns>報酬セット</returns>
	public string getReward(string key)
	{
		Hashtable row = get(key);

		if (row == null)
		{
			return string.Empty;
		}

		return row["reward"].ToString();
	}

}
