/*
 * Loads the ranking reward table and answers questions about reward IDs: category, lower and upper
 * rank bound, reward set, and which IDs belong to a ranking ID. The constructor fills idHash with
 * a key prefix for every Category member before setup loads the table. getIds uses such a prefix
 * to enumerate numbered IDs, probing successive keys until getCategory comes back empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RankingRewardTableAccessor : TableAccessorCore
{
	private const string tableFileBaseName_g = "ranking_reward";

	public enum Category
	{
		Battle_Personal,			// バトルランキング 個人累計
		Battle_Personal_Daily,		// バトルランキング 個人毎日
		RaidBoss_Personal,			// レイドボス 個人累計
		RaidBoss_Personal_Daily,	// レイドボス 個人毎日
		Brawn_personal,				// ハイパー筋肉祭 個人累計
		Dedication,					// 初回特典(現状使用なし)
		RandomQuest_personal,		// ハイパー山籠り 個人累計
		SiegeAttacker_Personal,		// 通常城攻め 攻撃側 個人累計
		SiegeDefender_Personal,		// 通常城攻め 防衛側 個人累計
		StrategyAttack_Personal,	// 戦略的撤退戦 侵略側 個人累計
		StrategySupply_Personal,	// 戦略的撤退戦 支援側 個人累計
		GiganticRaidBoss_personal,	// 巨大レイドボス 個人累計
		MaxDamageInGiganticRaidBoss_personal,	// 巨大レイドボス 個人最大ダメージ
		RaidBoss_National,			// レイドボス 国別累計
		Dedication_National,		// 初回特典 国別(現状使用なし)
		Brawn_National,				// ハイパー筋肉祭 国別累計
		RandomQuest_National,		// ハイパー山籠り 国別累計
		GiganticRaidBossBrawn_National,			// 巨大レイドボス ハイパー筋肉祭 国別累計
	}

	/// <summary>
	/// Maps each Category to the prefix its reward IDs start with. getIds reads this map, so a
	/// category added to the enum needs an entry here.
	/// </summary>
	Hashtable idHash;
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public RankingRewardTableAccessor()
	{
		// カテゴリーとキーの接頭辞の対応表
		Hashtable prefixIDHash = new Hashtable();
		prefixIDHash.Add(Category.Battle_Personal, "battle_personal_");
		prefixIDHash.Add(Category.Battle_Personal_Daily, "battle_personal_daily_");
		prefixIDHash.Add(Category.RaidBoss_Personal, "raidBoss_personal_");
		prefixIDHash.Add(Category.RaidBoss_Personal_Daily, "raidBoss_personal_daily_");
		prefixIDHash.Add(Category.Brawn_personal, "brawn_personal_");
		prefixIDHash.Add(Category.Dedication, "dedication_");
		prefixIDHash.Add(Category.RandomQuest_personal, "randomQuest_personal_");
		prefixIDHash.Add(Category.SiegeAttacker_Personal, "siegeAttacker_personal_");
		prefixIDHash.Add(Category.SiegeDefender_Personal, "siegeDefender_personal_");
		prefixIDHash.Add(Category.StrategyAttack_Personal, "strategyAttack_personal_");
		prefixIDHash.Add(Category.StrategySupply_Personal, "strategySupply_personal_");
		prefixIDHash.Add(Category.GiganticRaidBoss_personal, "giganticRaidBoss_personal_");
		prefixIDHash.Add(Category.MaxDamageInGiganticRaidBoss_personal, "maxDamageInGiganticRaidBoss_personal_");
		// The national prefixes have no trailing underscore, so their IDs take the form
		// raidBoss_national1.
		prefixIDHash.Add(Category.RaidBoss_National, "raidBoss_national");
		prefixIDHash.Add(Category.Dedication_National, "dedication_national");
		prefixIDHash.Add(Category.Brawn_National, "brawn_national");
		prefixIDHash.Add(Category.RandomQuest_National, "randomQuest_national");
		prefixIDHash.Add(Category.GiganticRaidBossBrawn_National, "giganticraidBossbrawn_national");
		idHash = prefixIDHash;
		setup();
	}

	/// <summary>
	/// ロード済みの情報を破棄して、テーブルファイル名を上書きして再ロードする
	/// </summary>
	public void setup()
	{
		reset("ranking_reward.json", tableFileBaseName_g);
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
			// Every row must hold a rankingId, because its ToString is taken without a null check;
			// matching is by exact text.
			if (row["rankingId"].ToString() == rankingId)
			{
				idList.Add(key);
			}
		}
		return idList;
	}

	public List<string> getIds(Category category)
	{
		string prefix = idHash[category].ToString();
		List<string> idList = new List<string>();

		// Numbering starts at 1 and must be contiguous. With battle_personal_1 and
		// battle_personal_2 present and battle_personal_3 missing, the result is those two IDs,
		// and any later IDs are never reached. A row whose category is empty also ends the scan.
		int no = 1;
		string key = prefix + no.ToString();
		while (getCategory(key) != string.Empty)
		{
			idList.Add(key);
			no++;
			key = prefix + no.ToString();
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
			return 1;
		}

		// The value is read as text and parsed, so a whole number stored as a number or as a
		// numeric string both work. An unknown key yields 1, the same fallback getHigh uses.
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
