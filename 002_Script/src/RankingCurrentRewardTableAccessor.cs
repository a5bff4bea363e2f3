/*
 * Sends each ranking reward lookup to a RewardTable chosen by key prefix. setup builds one
 * RewardTable per table name and files it under the matching prefix. Each lookup first finds the
 * table whose prefix the key starts with, then passes the full key to that table.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class RankingCurrentRewardTableAccessor : RewardTableAccessor
{
	private Dictionary<string, RewardTable> tableCollection_ = new Dictionary<string, RewardTable>();

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public RankingCurrentRewardTableAccessor()
	{
		setup();
	}

	/// <summary>
	/// These are parallel arrays: entry i of tableNames_g is stored under entry i of
	/// tablePrefixNames_g, so both must keep the same length and order.
	/// </summary>
	private static readonly string[] tableNames_g = new string[]
	{
		"reward08_ranking_current",
	};
	private static readonly string[] tablePrefixNames_g = new string[]
	{
		"reward08_",
	};
	
	/// <summary>
	/// ロード済みの情報を破棄して、テーブルファイル名を上書きして再ロードする
	/// </summary>
	public void setup()
	{
		// Clearing first lets setup run again, since Dictionary.Add throws on a key already
		// present.
		tableCollection_.Clear();
		for (int i = 0; i < tableNames_g.Length; i++)
		{
			tableCollection_.Add(tablePrefixNames_g[i], new RewardTable(tableNames_g[i]));
		}
	}
	
	/// <summary>
	/// コメントを引く
	/// </summary>
	/// <param name="key">CountryID</param>
	/// <returns>コメント</returns>
	public new string getComment(string key)
	{
		// These members hide the base versions rather than override them, so a call made through a
		// RewardTableAccessor reference reaches the base method instead.
		RewardTable rewardTable = getTable(key);
		return rewardTable.getComment(key);
	}

	/// <summary>
	/// 順位別報酬を取得する
	/// </summary>
	/// <param name="key">報酬ID</param>
	/// <param name="no">順位</param>
	/// <returns>報酬情報(見つからないときはnull)</returns>
	public new RewardData getReward(string key, int no)
	{
		RewardTable rewardTable = getTable(key);
		return rewardTable.getReward(key, no);
	}

	/// <summary>
	/// 与えられたキーからアクセスするテーブルを取得する
	/// </summary>
	/// <param name="key">アイテムID</param>
	/// <returns>アクセスするテーブル</returns>
	protected override RewardTable getTable(string key)
	{
		foreach (string prefix in tablePrefixNames_g)
		{
			// The first matching prefix wins, so if one prefix begins another, the longer one must
			// be listed first or the shorter one will catch its keys.
			if (key.StartsWith(prefix))
			{
				return tableCollection_[prefix];
			}
		}
		return null;
	}

	/// <summary>
	/// countryIDからitemIDを取得する
	/// </summary>
	/// <param name="key">countryId</param>
	/// <returns>itemId</returns>
	public new string getCountryToItemId(string key, string countryId)
	{
		RewardTable rewardTable = getTable(key);

		return rewardTable.getCountryToItemId(key, countryId);
	}

	/// <summary>
	/// キーから表の中身を得る
	/// </summary>
	/// <param name="key">キー</param>
	/// <returns></returns>
	private Hashtable get(string key)
	{
		RewardTable rewardTable = getTable(key);
		return rewardTable.get(key);
	}

}
