/*
 * Gathers the emergency quest time windows from UserStatus once, at construction, and answers
 * whether a tick value falls inside any of them. Each window is a TimeRange with inclusive begin
 * and end ticks. Later changes to UserStatus are not picked up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 緊急クエ開催時間チェック処理
/// </summary>
public class QuestEmergencyNoticeChecker
{
  /// <summary>
  /// タイムレンジクラス
  /// </summary>
  private class TimeRange
  {
    private long begin_;
    private long end_;

    /// <summary>
    /// 指定文字列から初期化
    /// </summary>
    /// <param name="range"></param>
    public TimeRange(string range)
    {
      // A string without '-' yields a range whose begin and end are the same instant.
      string[] states = range.Split(new char[] { '-' });
      end_ = begin_ = System.DateTime.Parse(states[0]).Ticks;
      if (1 < states.Length)
        end_ = System.DateTime.Parse(states[1]).Ticks;
    }

    public TimeRange(long begin, long end)
    {
      begin_ = begin;
      end_ = end;
    }

    /// <summary>
    /// 判定
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public bool isInRange(long time)
    {
      // Both bounds are inclusive.
      return (begin_ <= time && time <= end_);
    }
  }

  private List<TimeRange> timeRangeList_ = new List<TimeRange>();

  public QuestEmergencyNoticeChecker()
  {
    collectRanges(timeRangeList_);
  }

  /// <summary>
  /// 緊急クエストの時間レンジを集める
  /// </summary>
  /// <param name="timeRanges"></param>
  private void collectRanges(List<TimeRange> timeRanges)
  {
    timeRanges.Clear();
    Hashtable ranges = Singleton<UserStatus>.Instance.EmergencyQuestTimes;
    if (null == ranges) // ※正常系とは言いにくいが、ロード前にNULLが帰ってくることが考えられるのでチェック
      return;

    // start and end are seconds counted from the Unix epoch moved nine hours forward, so callers
    // must pass ticks on that same shifted clock. For example, a start of 3600 gives the epoch
    // plus ten hours.
    System.DateTime baseDateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
    baseDateTime = baseDateTime.AddHours(9.0d);
    foreach (DictionaryEntry range in ranges)
    { 
      Hashtable param = (Hashtable)range.Value;
      long start = baseDateTime.AddSeconds((double)param["start"]).Ticks;
      long end = baseDateTime.AddSeconds((double)param["end"]).Ticks;
      timeRanges.Add(new TimeRange(start, end));
    }
  }

  public bool isInRange(long time)
  {
    // Returns true on the first matching range. With no ranges, as when UserStatus had none, the
    // answer is false.
    foreach (TimeRange range in timeRangeList_)
    {
      if (range.isInRange(time))
        return true;
    }
    return false;
  }
}
