/*
 * Gives access to several reward tables. Each table is loaded from a JSON file and chosen by the
 * prefix of the key being looked up. setup creates one RewardTable for each name and files it
 * under the prefix at the same array index. getTable returns the table for the first prefix the
 * key starts with. The public getters pass the key on to that table. getReward reads the numbered
 * group, ratio, itemId and count columns of one reward slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// CSVアクセッサー.
/// </summary>
public class RewardTableAccessor
{
  // この名前で参照できる.
  // [reward01_politic.csvの場合]
  // reward01_politic.json
  private static readonly string[] tableNames_g = new string[]
  {
    "reward01_politic", // 政治
    "reward02_battle", // 戦場
    "reward03_questIndex", // クエスト
    "reward04_mypage", // マイページ
    "reward05_etc", // その他
    "reward06_trophy", // トロフィー
    "reward08_ranking_next", // ランキング
    "reward11_treasurebox", // 宝箱
    "reward13_strategy", // ドキドキ戦略
    "reward14_lesson", // ドキドキ修行
    "reward15_gigantic", // 28番目の星座
    "reward99_country", // 国で選択する報酬
  };
  // この前方文字で判断する.
  private static readonly string[] tablePrefixNames_g = new string[]
  {
    "reward01_",  // 政治
    "reward02_",  // 戦場
    "reward03_",  // クエスト
    "reward04_",  // マイページ
    "reward05_",  // その他
    "reward06_",  // トロフィー
    "reward08_",  // ランキング
    "reward11_",  // 宝箱
    "reward13_",  // ドキドキ戦略
    "reward14_",  // ドキドキ修行
    "reward15_",  // 28番目の星座
    "country_", // 国で選択する報酬
  };

  /// <summary>
  /// Keyed by prefix, not by table name, so a key is matched without knowing its file.
  /// </summary>
  private Dictionary<string, RewardTable> tableCollection_ =
    new Dictionary<string, RewardTable>();

  /// <summary>
  /// コンストラクタ.
  /// </summary>
  public RewardTableAccessor() {
    setup();
  }

  /// <summary>
  /// データ構造のセットアップ.
  /// </summary>
  public void setup()
  {
    // Clearing first lets setup run again without Add throwing on keys that already exist.
    tableCollection_.Clear();

    // The two arrays are parallel and both have twelve entries; for example, "reward99_country" is
    // stored under "country_".
    for (int i = 0; i < tableNames_g.Length; ++i) {
      tableCollection_.Add(
          tablePrefixNames_g[i],
          new RewardTable(tableNames_g[i])
      );
    }
  }

  /// <summary>
  /// 報酬情報データクラス.
  /// </summary>
  public class RewardData
  {
    public string grp;
    public int ratioMin;
    public int ratioMax;
    public string itemId;
    public int countMin;
    public int countMax;

    public RewardData()
    {
    }

    public void init()
    {
      // The defaults, "none" and zeros, mark a reward slot that is not in use.
      grp = "none";
      ratioMin = 0;
      ratioMax = 0;
      itemId = "none";
      countMin = 0;
      countMax = 0;
    }
  }

  /// <summary>
  /// 報酬テーブルに関するヘルパー.
  /// </summary>
  public class RewardTable : TableAccessorCore
  {
    /// <summary>
    /// dmy_ is a single shared instance returned when a key is missing; init is never called on it,
    /// so its strings are null.
    /// </summary>
    private RewardData dmy_ = new RewardData();

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public RewardTable( string tableName ) {
      // The table name plus ".json" names the data file to load.
      string no = tableName + ".json";
      reset(no, tableName);
    }

    /// <summary>
    /// コメント取得.
    /// </summary>
    public string getComment(string key) {

      Hashtable item = get(key);
      if (null == item) {
        return null;
      }
      return (string)item["comment"];
    }

    /// <summary>
    /// 報酬を取得.
    /// </summary>
    public RewardData getReward(string key, int no) {

      Hashtable item = get(key);
      if (null == item) {
        return dmy_;
      }

      // For example, no = 2 reads "group2", "ratio2min", "ratio2max", "itemId2", "count2min" and
      // "count2max".
      string groupKey = "group" + no.ToString();
      string ratioMinKey = "ratio" + no.ToString() + "min";
      string ratioMaxKey = "ratio" + no.ToString() + "max";
      string itemIdKey = "itemId" + no.ToString();
      string countMinKey = "count" + no.ToString() + "min";
      string countMaxKey = "count" + no.ToString() + "max";
      RewardData ret = new RewardData();
      ret.init();

      object ratioMinObj = item[ratioMinKey];
      object ratioMaxObj = item[ratioMaxKey];
      // Any ratio value that is not a double reads as 0.
      ret.ratioMin = (ratioMinObj.GetType() == typeof(double)) ? (int)((double)ratioMinObj) : 0;
      ret.ratioMax = (ratioMaxObj.GetType() == typeof(double)) ? (int)((double)ratioMaxObj) : 0;
      // When both ratios are 0 the slot is unused, so only the defaults from init are returned;
      // otherwise group, item and counts are read.
      if (ret.ratioMin != 0 || ret.ratioMax != 0) {
        ret.grp = (string)item[groupKey];
        ret.itemId = (string)item[itemIdKey];
        ret.countMin = (int)((double)item[countMinKey]);
        ret.countMax = (int)((double)item[countMaxKey]);
      }
      return ret;
    }

    public string getCountryToItemId(string key, string countryId) {
      Hashtable item = get(key);
      if (null == item) {
        return string.Empty;
      }

      // The country id is used directly as the column name of the entry.
      return (string)item[countryId];
    }
  }

  /// <summary>
  /// キーの前方文字列に対応したReward_*.csvのHashTableを取得.
  /// </summary>
  Hashtable get(string key) {
    RewardTable table = getTable(key);
    return table.get(key);
  }

  /// <summary>
  /// テーブルの取得.
  /// </summary>
  protected virtual RewardTable getTable(string key) {
    // Prefixes are tried in array order and the first match wins; a key with no match gets null.
    foreach (string prefix in tablePrefixNames_g) {
      if (key.StartsWith(prefix)) {
        return tableCollection_[prefix];
      }
    }
    // FATAL
    return null;
  }

  /// <summary>
  /// コメント取得.
  /// </summary>
  public string getComment(string key) {
    RewardTable table = getTable(key);
    return table.getComment(key);
  }

  /// <summary>
  /// 報酬取得.
  /// </summary>
  public RewardData getReward(string key, int no) {
    RewardTable table = getTable(key);
    return table.getReward(key, no);
  }

  /// <summary>
  /// 国で選択する報酬取得.
  /// </summary>
  public string getCountryToItemId(string key, string countryId) {
    RewardTable table = getTable(key);
    return table.getCountryToItemId(key, countryId);
  }
}
