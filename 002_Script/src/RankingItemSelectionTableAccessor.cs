/*
 * Maps display slots to ranking IDs from the ranking item selection table. A slot yields "none"
 * when its row is missing or its status is not "True". getNormalRankingList walks four states of
 * five slots each.
 */
using System.Collections;
using System.Collections.Generic;

public class RankingItemSelectionTableAccessor : TableAccessorCore 
{
	private const string tableFilename_g = "rankingitemselection.json";

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public RankingItemSelectionTableAccessor()
	{
		setup();
	}

	/// <summary>
	/// ロード済みの情報を破棄して、テーブルファイル名を上書きして再ロードする
	/// </summary>
	public void setup()
	{
		reset(tableFilename_g, "rankingitemselection");
	}

	/// <summary>
	/// イベントIDを取得する
	/// </summary>
	/// <param name="key">キー</param>
	/// <returns>イベントID</returns>
	public string getRankingId(string key)
	{
		Hashtable row = get(key);

		if (row == null)
		{
			return "none";
		}

		string rankingId = "none";
		
		// getState looks up the same row again; only an open row exposes its rankingId.
		if (getState(key))
		{
			rankingId = row["rankingId"].ToString();
		}

		return rankingId;
	}

	/// <summary>
	/// 開催ステータスを取得する
	/// </summary>
	/// <param name="key">キー</param>
	/// <returns>True=開催中</returns>
	public bool getState(string key)
	{
		Hashtable row = get(key);

		if (row == null)
		{
			return false;
		}

		// The text comparison accepts a JSON boolean true, whose ToString is "True", or the string
		// "True"; any other value, including "true", counts as closed.
		return ((row["status"].ToString() == "True") ? true : false);
	}

	/// <summary>
	/// 表示用のイベントリストを取得する
	/// </summary>
	/// <returns>イベントIDのリスト、4つの状態で4*5要素</returns>
	public List<string> getNormalRankingList()
	{
		List<string> rankingList = new List<string>();

		// The list is state-major: index = state_index * 5 + list_index, so index 7 comes from the
		// key ranking_item_sel_n_1_2.
		for (int state_index = 0; state_index < 4; state_index++)
		{
			for (int list_index = 0; list_index < 5; list_index++)
			{
				string key = "ranking_item_sel_n_" + state_index + "_" + list_index;
				rankingList.Add(getRankingId(key));
			}
		}
		return rankingList;
	}



}
