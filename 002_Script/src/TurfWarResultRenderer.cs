/*
 * Turns a turf war result response into display strings for an HTML page and opens that page in
 * the layout-specific frame. openResult or openLog sets the log flag and opens the page. When the
 * page calls the bound "load" function, load queues a reliable RPC to one of two endpoints,
 * depending on the flag. The reply hashtable is rewritten in place by convertHtmlParameter and its
 * helpers, then handed back to the page callback. The flag must therefore be set before the page
 * loads, and each reply may be converted only once.
 */
using System;
using System.Collections;
using UnityEngine;


public class TurfWarResultRenderer : BrowserProxy
{
#region CONSTANTS
  /// <summary>
  /// Caps both the day indices scanned ("0" to "14") and the number of daily rows built, for the
  /// total list and the per-field list alike.
  /// </summary>
  private const int dailyListCountLimit_g = 15; /* 日別リストに表示する個数 */
#endregion

  /// <summary>
  /// Set by openResult or openLog before the page opens, and read later when the page calls load,
  /// to pick which API call supplies the data.
  /// </summary>
  private bool isLogOpen_;

  protected override void setup()
  {
    // The page calls "load" by name; without this binding it would never receive its data.
    bind("load", new BrowserProxy.Function(load));
  }

  private static readonly string rankinBonusImgTag_g
    = "<img class=result_rank_bonus_icon src=img/ui2_520_010_1.png />";
  private static readonly string frameName_g = "result_frame";

  private static string getRankString(int val)
  {
    MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
    if (val <= 0) { /* 不正値: DBにLogが無いなどでAPIが-1が返ることがあり得る */
      return msgTable.getMessage("TURFWAR_MSG_HTML_RESULT_RANK_INVALID");
    }
    return string.Format(msgTable.getMessage("TURFWAR_MSG_HTML_RESULT_RANK_FORMAT"), val);
  }

  private static string getRankBonusIcon(int val)
  {
    if (val <= 0) { /* 不正値 */
      return string.Empty;
    }
    return rankinBonusImgTag_g;
  }

  private static string getGlobalRankBonusIcon(int val)
  {
    var defTable = Singleton<DefinesTableAccessor>.Instance;
    // The icon appears only for a rank from 0 up to the defines-table limit inclusive; a negative
    // or larger rank gets an empty string.
    if (val > defTable.getTurfWarTotalRankingBonusLimit() || val < 0) {
      return string.Empty;
    }
    return rankinBonusImgTag_g;
  }

  private static string getPointString(int val, bool alignWidth)
  {
    if (val < 0) { /* 不正値: DBにLogが無いなどでAPIが-1が返ることがあり得る */
      return "---";
    }
    string pointText = string.Empty;
    if (alignWidth) { /* 表示幅を揃えたいときは半角8文字のスペースに */
      // Right-aligns the number in 8 characters, e.g. 1234 becomes "   1,234" under a
      // comma-grouping culture, so list columns line up.
      pointText = string.Format("{0,8:N0}", val);
    }
    else {
      pointText = string.Format("{0:N0}", val);
    }
    MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
    return string.Format(msgTable.getMessage("TURFWAR_MSG_HTML_RESULT_POINT_FORMAT"), pointText);
  }

  /* 決戦結果用の HTML の描画用の変換を行う */
  public static void convertHtmlParameter(ref Hashtable res)
  {
    DateTime epochTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
    // A fixed UTC+9 offset is applied to the epoch, so an open value of 0 seconds renders as
    // 1970/01/01 09:00 whatever the device time zone.
    epochTime = epochTime.AddHours(9); /* JST */
    var msgTable = Singleton<MessageTableAccessor>.Instance;
    Hashtable scheduleHash = (Hashtable)res["schedule"];
    // Server numbers arrive boxed as double; unboxing straight to long or int would throw, so the
    // double cast comes first, and the cast to an integer drops any fraction.
    DateTime openTime = epochTime.AddSeconds((long)(double)scheduleHash["open"]);
    DateTime closeTime = epochTime.AddSeconds((long)(double)scheduleHash["close"]);
    res["schedule"] = string.Format(msgTable.getMessage("TURFWAR_MSG_HTML_RESULT_SCHDULE"),
       openTime.ToString("yyyy/MM/dd HH:mm"), closeTime.ToString("yyyy/MM/dd HH:mm"));
    res["gainRedSoul"] = string.Format("{0:N0}", (int)((double)res["gainRedSoul"]));
    int rank = (int)((double)res["rank"]);
    res["rank"] = string.Format(msgTable.getMessage("TURFWAR_MSG_HTML_RESULT_RANK"),
      getRankString(rank));

    int battlePoint = (int)((double)res["score"]);
    int defensePoint = (int)((double)res["defenseScore"]);
    res["score"] =
      string.Format(msgTable.getMessage("TURFWAR_MSG_HTML_RESULT_POINT"),
        getPointString(battlePoint, false),
        getPointString(defensePoint, false));

    // The nested global and battlefield tables are rewritten in place. Only the battlefield step
    // returns extra data, its per-day labels, which end up in names.
    Hashtable globalResult = (Hashtable)res["global"];
    convertGlobalRanking(ref globalResult);
    Hashtable battleFieldResult = (Hashtable)res["battlefield"];
    ArrayList battlefieldDailys = convertBattlefieldRanking(ref battleFieldResult);
    // convertBonus and the names entry use Hashtable.Add, which throws if the key already exists,
    // so calling this twice on one response fails.
    convertBonus(ref res);
    Hashtable nameTable = new Hashtable()
      { { "battlePointTitle",
          msgTable.getMessage("TURFWAR_MSG_HTML_RESULT_BATTLE_POINT_TITLE") },
        { "totalRankName",
          msgTable.getMessage("TURFWAR_MSG_HTML_RESULT_TOTAL_RANK_NAME") },
        { "totalRankDailyName",
          msgTable.getMessage("TURFWAR_MSG_HTML_RESULT_TOTAL_RANK_DAILY_NAME") },
        { "fieldRankName",
          msgTable.getMessage("TURFWAR_MSG_HTML_RESULT_FIELD_RANK_NAME") },
        { "fieldRankDailyNames", battlefieldDailys },
        { "bonusName",
          msgTable.getMessage("TURFWAR_MSG_HTML_RESULT_BONUS_NAME") }, };
    res.Add("names", nameTable);
  }

  /* 報酬を変換する */
  private static void convertBonus(ref Hashtable res)
  {
    Hashtable bonuses = (Hashtable)res["bonuses"];
    MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;

    ArrayList bonusTexts = new ArrayList();
    // victory stays false unless a teamWon bonus is present; fieldWon alone does not set it.
    res.Add("victory", false);
    // An empty bonus table becomes a one-item list holding the invalid message, not an empty list.
    if (bonuses.Count == 0) {
      bonusTexts.Add(msgTable.getMessage("TURFWAR_MSG_HTML_RESULT_BONUS_INVALID"));
      res["bonuses"] = bonusTexts;
      return;
    }
    if (bonuses.ContainsKey("fieldWon")) {
      bonusTexts.Add(string.Format(msgTable.getMessage("TURFWAR_MSG_HTML_RESULT_BONUS_WINNING"),
        (double)bonuses["fieldWon"]));
    }
    if (bonuses.ContainsKey("teamWon")) {
      bonusTexts.Add(string.Format(msgTable.getMessage("TURFWAR_MSG_HTML_RESULT_BONUS_SIDE"),
        (double)bonuses["teamWon"]));
      res["victory"] = true;
    }
    res["bonuses"] = bonusTexts;
  }

  /* リストを変換する */
  private static void convertGlobalRanking(ref Hashtable res)
  {
    MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;

    Hashtable endRank = (Hashtable)res["end"];
    int battlePoint = (int)(double)endRank["score"];
    int rank = (int)(double)endRank["rank"];
    int defensePoint = (int)(double)endRank["defenseScore"];
    // end becomes a two-item list: the point and rank text with the optional bonus icon, then the
    // defense point text.
    res["end"] =
      new ArrayList() { /* 戦闘ポイント, rank, 防衛ポイントを格納する配列 */
        string.Format(msgTable.getMessage("TURFWAR_MSG_HTML_RESULT_TOTAL_RANK_VALUE"),
          getPointString(battlePoint, true), getRankString(rank))
          + getGlobalRankBonusIcon(rank),
        string.Format(msgTable.getMessage(
          "TURFWAR_MSG_HTML_RESULT_TOTAL_RANK_DAILY_DEF_VALUE"),
          getPointString(defensePoint, true)) };
    Hashtable dailyRanks = (Hashtable)res["daily"];
    ArrayList dailyRankTextList = new ArrayList(); /* 表示用の値を格納する配列 */
    // Days are keyed by stringified indices and missing keys are skipped, so keys "0" and "2" give
    // two rows labelled day 1 and day 3.
    for (int i = 0; i < dailyListCountLimit_g; ++i) {
      if (!dailyRanks.ContainsKey(i.ToString())) {
        continue;
      }
      Hashtable dailyHash = (Hashtable)dailyRanks[i.ToString()];
      battlePoint = (int)(double)dailyHash["score"];
      rank = (int)(double)dailyHash["rank"];
      defensePoint = (int)(double)dailyHash["defenseScore"];
      dailyRankTextList.Add(
        new ArrayList() { /* 戦闘ポイント, rank, 防衛ポイントを格納する配列 */
          string.Format(
            msgTable.getMessage("TURFWAR_MSG_HTML_RESULT_TOTAL_RANK_DAILY_VALUE"),
            i + 1, getPointString(battlePoint, true), getRankString(rank))
            + getRankBonusIcon(rank),
          string.Format(msgTable.getMessage(
            "TURFWAR_MSG_HTML_RESULT_TOTAL_RANK_DAILY_DEF_VALUE"),
            getPointString(defensePoint, true)) });
      if (dailyRankTextList.Count >= dailyListCountLimit_g) {
        break;
      }
    }
    res["daily"] = dailyRankTextList;
  }

  /* 決戦フィールド別のリストを変換する */
  private static ArrayList convertBattlefieldRanking(ref Hashtable res)
  {
    TurfWarBattleFieldCatalogTableAccessor fieldTable
      = Singleton<TurfWarBattleFieldCatalogTableAccessor>.Instance;
    MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;

    Hashtable endRank = (Hashtable)res["end"];
    var endRankTable = new ArrayList();
    // Hashtable enumeration order is undefined, so the order of field rows is not guaranteed.
    foreach (DictionaryEntry entry in endRank) {
      string fieldID = (string)entry.Key;
      Hashtable fieldEndRank = (Hashtable)entry.Value;
      int battlePoint = (int)(double)fieldEndRank["score"];
      int rank = (int)(double)fieldEndRank["rank"];
      endRankTable.Add(
        string.Format(
          msgTable.getMessage("TURFWAR_MSG_HTML_RESULT_FIELD_RANK_DAILY_VALUE"),
          fieldTable.getName(fieldID), getPointString(battlePoint, true), getRankString(rank))
          + getRankBonusIcon(rank));
    }
    res["end"] = endRankTable;

    ArrayList dailyNameTextList = new ArrayList(); /* 表示用のフィールド名を格納する配列 */
    Hashtable dailyRank = (Hashtable)res["daily"];
    ArrayList dailyRankTextList = new ArrayList(); /* 表示用のフィールド詳細を格納する配列 */
    for (int i = 0; i < dailyListCountLimit_g; ++i) {
      if (!dailyRank.ContainsKey(i.ToString())) {
        continue;
      }
      Hashtable oneDayRank = (Hashtable)dailyRank[i.ToString()];
      var oneDayRankTable = new ArrayList();
      foreach (DictionaryEntry entry in oneDayRank) {
        string fieldID = (string)entry.Key;
        Hashtable fieldDailyRank = (Hashtable)entry.Value;
        int battlePoint = (int)(double)fieldDailyRank["score"];
        int rank = (int)(double)fieldDailyRank["rank"];
        oneDayRankTable.Add(
          string.Format(
            msgTable.getMessage("TURFWAR_MSG_HTML_RESULT_FIELD_RANK_DAILY_VALUE"),
            fieldTable.getName(fieldID), getPointString(battlePoint, true),
            getRankString(rank)) + getRankBonusIcon(rank));
      }
      // A label is added only for days that are present, which keeps dailyNameTextList
      // index-aligned with dailyRankTextList.
      dailyNameTextList.Add(string.Format(
        msgTable.getMessage("TURFWAR_MSG_HTML_RESULT_FIELD_RANK_DAILY_NAME"), i + 1));
      dailyRankTextList.Add(oneDayRankTable);
      if (dailyRankTextList.Count >= dailyListCountLimit_g) {
        break;
      }
    }
    res["daily"] = dailyRankTextList;
    return dailyNameTextList;
  }

  public void openResult(EndCallback endCallback)
  {
    // Clearing the flag before open makes the page's later load call fetch the reward result
    // rather than the log.
    isLogOpen_ = false;
    open(endCallback);
  }

  private void open(EndCallback endCallback)
  {
    string filename;
    var configLayout = ServiceLocator<Configs>.Instance.Layout;
    Vector2 frameSize = new Vector2(-1, -1);
    switch (configLayout) {
    // The Low layout uses the small page with both dimensions at -1; every other layout uses the
    // mid page with width 800 and height -1.
    case Configs.LayoutType.Low:
      filename = "turfWarResult.html";
      break;

    default:
      filename = "turfWarResult_mid.html";
      frameSize.x = 800;
      break;
    }

    // frameSize is passed by reference, so this call may change it before both open and the margin
    // calculation use it.
    WebPageControl.setupDefaultFrameSize(configLayout, ref frameSize);

    base.open(
        "turfWarResult/" + filename,
        frameName_g,
        frameSize,
        endCallback);
    // Margins are set after the page is opened, from the largest frame size derived from
    // frameSize.
    ServiceLocator<WebPageControl>.Instance.setupDefaultMargines(
        configLayout,
        WebPageControl.calcVector2MaximumFrameSize(frameSize));
  }

  public void openLog(EndCallback endCallback)
  {
    isLogOpen_ = true;
    open(endCallback);
  }

  /* 決戦の結果を押し出す */
  private void load(Hashtable argv, Callback callback)
  {
    // Both branches queue a reliable RPC, convert the reply in place and return the same hashtable
    // to the page callback; they differ only in the endpoint called.
    if (isLogOpen_) {
      ServiceLocator<RpcQueue>.Instance.reliable(
        (sender) => {
          WebApiClient webApiClient = (WebApiClient)sender;
          webApiClient.getTurfWarResultLog(
            (result) =>
            {
              Hashtable resultHash = (Hashtable)result;
              convertHtmlParameter(ref resultHash);
              callback(resultHash);
            });
        });
    }
    else {
      ServiceLocator<RpcQueue>.Instance.reliable(
        (sender) => {
          WebApiClient webApiClient = (WebApiClient)sender;
          webApiClient.getTurnfWarRceiveTurfWarReward(
            (result) =>
            {
              Hashtable resultHash = (Hashtable)result;
              convertHtmlParameter(ref resultHash);
              callback(resultHash);
            });
        });
    }
  }
}
