/*
 * Loads a player's battle logs for one category from the server into a list sorted for the battle
 * log screen. The base class fixes the contract: init resets state and starts loading, GetList
 * exposes the list, and IsEnableLastLog says whether a last-log entry can be offered. The
 * strategy, turf-war and vs loaders each queue a reliable web call and pick "attacker" or
 * "defender" from their category. They turn the returned logs and detail ids into entries sorted
 * by number, then mark themselves loaded and pass true to the caller's callback. Replies arrive
 * later, so the list stays empty until then.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public abstract class mypageBattleLogUpdate : mypageUpdate2
{
    /// <summary>
    /// Implementations start loading here and report completion through callback, so GetList is
    /// meant to be read after it fires.
    /// </summary>
    abstract public void init(mypageBattleLog battleLog, System.Action<bool> callback);
    abstract public List<mypageBattleLog.mypageBattleLogObj> GetList { get; }
    abstract public bool IsEnableLastLog { get; }
}

public class mypageBattleLogUpdateSiege : mypageBattleLogUpdate
{
    mypageBattleLog battleLog_ = null;
    List<mypageBattleLog.mypageBattleLogObj> list_ = null;
    bool isLoad_ = false;
    int lastLogCount_ = 0;

    readonly mypageBattleLog.BattleLogCategory  category_;

    public mypageBattleLogUpdateSiege(mypageBattleLog.BattleLogCategory category) { category_ = category; }

    public override List<mypageBattleLog.mypageBattleLogObj> GetList { get { return list_; } }
    /// <summary>
    /// True only once a load has finished with a positive count; both fields start as false and
    /// zero.
    /// </summary>
    public override bool IsEnableLastLog { get { return isLoad_ && 0 < lastLogCount_; } }

	// Use this for initialization
    public override void init(mypageBattleLog battleLog, System.Action<bool> callback)
	{
        battleLog_ = battleLog;
        // A new empty list is made each time, so GetList returns an empty list rather than null
        // while the load is pending, and a reload leaves a list a caller already holds untouched.
        list_ = new List<mypageBattleLog.mypageBattleLogObj>();
        isLoad_ = false;

        load(callback);
	}
	
	// Update is called once per frame
	public void update()
    {
	
	}

    /// <summary>
    /// 読込み
    /// </summary>
    private void load(System.Action<bool> callback) {
    }
}

public class mypageBattleLogUpdateStrategy : mypageBattleLogUpdate
{
    mypageBattleLog battleLog_ = null;
    List<mypageBattleLog.mypageBattleLogObj> list_ = null;
    bool isLoad_ = false;
    int lastLogCount_ = 0;

    /// <summary>
    /// Fixed at construction and used in load to choose the side sent to the server.
    /// </summary>
    readonly mypageBattleLog.BattleLogCategory category_;
    public mypageBattleLogUpdateStrategy(mypageBattleLog.BattleLogCategory category) { category_ = category; }

    public override List<mypageBattleLog.mypageBattleLogObj> GetList { get { return list_; } }
    /// <summary>
    /// Always false for this loader; the count read in load does not change it.
    /// </summary>
    public override bool IsEnableLastLog { get { return false; } }

    // Use this for initialization
    public override void init(mypageBattleLog battleLog, System.Action<bool> callback)
	{
        battleLog_ = battleLog;
        list_ = new List<mypageBattleLog.mypageBattleLogObj>();
        isLoad_ = false;

        load(callback);
	}
	
	// Update is called once per frame
	public void update()
    {
	
	}

    /// <summary>
    /// 読込み
    /// </summary>
    private void load(System.Action<bool> callback)
    {
        // The work runs when the RPC queue invokes this callback with its client as sender, so
        // everything below happens later than init.
        ServiceLocator<RpcQueue>.Instance.reliable((sender) =>
            {
                WebApiClient webApiClient = (WebApiClient) sender;

                // Only the strategy attack and defense categories map to a side; any other
                // category makes the lookup throw KeyNotFoundException.
                Dictionary<mypageBattleLog.BattleLogCategory, string> typeDic = new Dictionary<mypageBattleLog.BattleLogCategory, string>() {
                    { mypageBattleLog.BattleLogCategory.strategyAttack, "attacker" },
                    { mypageBattleLog.BattleLogCategory.strategyDefense, "defender" },
                };

                webApiClient.getStrategyBattleLogs(typeDic[category_], (result) =>
                    {
                        Hashtable p = (Hashtable)result;
                        Hashtable logs = (Hashtable)p["logs"];
                        Hashtable details = (Hashtable)p["details"];
                        // Numbers in the reply are boxed doubles, so they are unboxed as double
                        // before converting; a direct int cast of the object would throw
                        // InvalidCastException.
                        lastLogCount_ = (int)(double) p["turfWarResultLogCount"];

                        // The list is rebuilt before isLoad_ is set and the callback runs, so
                        // anything reacting to either sees the complete list.
                        resetItems(logs, details);

                        isLoad_ = true;

                        if (callback != null)
                        {
                            // The value passed is always true here, since isLoad_ was just set.
                            callback.Invoke(isLoad_);
                        }
                    }
                );
            }
        );
    }

    /// <summary>
    /// リスト再構築
    /// </summary>
    private void resetItems(Hashtable logs, Hashtable details)
    {
        // Clearing first makes a repeated load replace the previous entries instead of appending
        // to them.
        list_.Clear();
        List<int> detailList = new List<int>();

        if (details != null)
        {
            foreach (DictionaryEntry detailInfo in details)
            {
                // Collection stops at the first value that is null or the string "null"; entries
                // enumerated after it are not read, and Hashtable enumeration order is not
                // defined.
                if (detailInfo.Value == null || "null".Equals(detailInfo.Value))
                {
                    break;
                }

                int detailId = (int)(double)detailInfo.Value;
                detailList.Add(detailId);
            }
        }

        if (logs != null)
        {
            int nodeMax = logs.Count;
            if (nodeMax > 0)
            {
                foreach (DictionaryEntry logInfo in logs)
                {
                    // Log keys must be decimal strings such as "12"; anything else makes int.Parse
                    // throw FormatException.
                    int logNo = int.Parse(logInfo.Key.ToString());
                    // Each entry records whether its number is among the collected detail ids, as
                    // decided by the battle log's checkDetails.
                    bool isDetail = this.battleLog_.checkDetails(detailList, logNo);
                    Debug.Log("@ checkDetails: " + logNo.ToString() + ", " + isDetail.ToString());

                    Hashtable logDetail = (Hashtable)logInfo.Value;
                    mypageBattleLog.mypageBattleLogObj logObj = new mypageBattleLog.mypageBattleLogObj(logNo, logDetail, isDetail);
                    list_.Add(logObj);
                }
                // Hashtable order is arbitrary, so the entries are sorted ascending by number;
                // logs 7, 2 and 5 end up as 2, 5, 7.
                list_.Sort(delegate(mypageBattleLog.mypageBattleLogObj l, mypageBattleLog.mypageBattleLogObj r)
                    {
                        return l.no - r.no;
                    });
            }
        }
    }

    /// <summary>
    /// 解放
    /// </summary>
    public void term()
    {
        // Clears the same list object that GetList returned, so a caller still holding it sees it
        // empty.
        list_.Clear();
    }
}

public class mypageBattleLogUpdateTurfWar : mypageBattleLogUpdate
{
    mypageBattleLog battleLog_ = null;
    List<mypageBattleLog.mypageBattleLogObj> list_ = null;
    bool isLoad_ = false;
    int turfwarLogCount_ = 0;

    readonly mypageBattleLog.BattleLogCategory category_;
    public mypageBattleLogUpdateTurfWar(mypageBattleLog.BattleLogCategory category) { category_ = category; }

    public override List<mypageBattleLog.mypageBattleLogObj> GetList { get { return list_; } }
    /// <summary>
    /// Uses the turf-war result count from the last reply and stays false until that reply has been
    /// handled.
    /// </summary>
    public override bool IsEnableLastLog { get { return isLoad_ && 0 < turfwarLogCount_; } }

    // Use this for initialization
    public override void init(mypageBattleLog battleLog, System.Action<bool> callback)
    {
        battleLog_ = battleLog;
        list_ = new List<mypageBattleLog.mypageBattleLogObj>();
        isLoad_ = false;

        load(callback);
    }

    // Update is called once per frame
    public void update()
    {

    }

    /// <summary>
    /// 読込み
    /// </summary>
    private void load(System.Action<bool> callback)
    {
        ServiceLocator<RpcQueue>.Instance.reliable((sender) =>
            {
                WebApiClient webApiClient = (WebApiClient)sender;

                // Only the two turf-war categories are mapped; any other category makes this
                // lookup throw KeyNotFoundException.
                Dictionary<mypageBattleLog.BattleLogCategory, string> typeDic = new Dictionary<mypageBattleLog.BattleLogCategory, string>() {
                    { mypageBattleLog.BattleLogCategory.tenkawakemeAttack, "attacker" },
                    { mypageBattleLog.BattleLogCategory.tenkawakemeDefense, "defender" },
                };

                webApiClient.getTurfWarLogs(typeDic[category_], (result) =>
                    {
                        Hashtable p = (Hashtable)result;
                        Hashtable logs = (Hashtable)p["logs"];
                        Hashtable details = (Hashtable)p["details"];
                        // Stored before resetItems and the callback, so IsEnableLastLog already
                        // reflects the reply when the callback runs.
                        turfwarLogCount_ = (int)(double)p["turfWarResultLogCount"];

                        resetItems(logs, details);

                        isLoad_ = true;

                        if (callback != null)
                        {
                            callback.Invoke(isLoad_);
                        }
                    }
                );
            }
        );
    }


    /// <summary>
    /// リスト再構築
    /// </summary>
    private void resetItems(Hashtable logs, Hashtable details)
    {
        list_.Clear();
        List<int> detailList = new List<int>();

        if (details != null)
        {
            foreach (DictionaryEntry detailInfo in details)
            {
                // Same rule as the strategy loader: the first null or "null" value ends collection
                // of detail ids.
                if (detailInfo.Value == null || "null".Equals(detailInfo.Value))
                {
                    break;
                }

                int detailId = (int)(double)detailInfo.Value;
                detailList.Add(detailId);
            }
        }

        if (logs != null)
        {
            int nodeMax = logs.Count;
            if (nodeMax > 0)
            {
                foreach (DictionaryEntry logInfo in logs)
                {
                    int logNo = int.Parse(logInfo.Key.ToString());
                    bool isDetail = this.battleLog_.checkDetails(detailList, logNo);
                    Debug.Log("@ checkDetails: " + logNo.ToString() + ", " + isDetail.ToString());

                    Hashtable logDetail = (Hashtable)logInfo.Value;
                    mypageBattleLog.mypageBattleLogObj logObj = new mypageBattleLog.mypageBattleLogObj(logNo, logDetail, isDetail);
                    list_.Add(logObj);
                }
                // Sorted ascending by log number, because the reply's key order is not defined.
                list_.Sort(delegate(mypageBattleLog.mypageBattleLogObj l, mypageBattleLog.mypageBattleLogObj r)
                {
                    return l.no - r.no;
                });
            }
        }
    }

    /// <summary>
    /// 解放
    /// </summary>
    public void term()
    {
        // Empties the list that GetList hands out; init must run again to reload it.
        list_.Clear();
    }
}

public class mypageBattleLogUpdateVs : mypageBattleLogUpdate
{
    mypageBattleLog battleLog_ = null;
    List<mypageBattleLog.mypageBattleLogObj> list_ = null;
    bool isLoad_ = false;

    readonly mypageBattleLog.BattleLogCategory category_;
    public mypageBattleLogUpdateVs(mypageBattleLog.BattleLogCategory category) { category_ = category; }

    public override List<mypageBattleLog.mypageBattleLogObj> GetList { get { return list_; } }
    /// <summary>
    /// No last-log count is read for vs battles, so this is fixed to false.
    /// </summary>
    public override bool IsEnableLastLog { get { return false; } }

    // Use this for initialization
    public override void init(mypageBattleLog battleLog, System.Action<bool> callback)
    {
        battleLog_ = battleLog;
        list_ = new List<mypageBattleLog.mypageBattleLogObj>();
        isLoad_ = false;

        load(callback);
    }

    // Update is called once per frame
    public void update()
    {

    }

    /// <summary>
    /// 読込み
    /// </summary>
    private void load(System.Action<bool> callback)
    {
        ServiceLocator<RpcQueue>.Instance.reliable((sender) =>
            {
                WebApiClient webApiClient = (WebApiClient)sender;

                // Only the vs attack and defense categories are mapped; any other category makes
                // the lookup throw KeyNotFoundException.
                Dictionary<mypageBattleLog.BattleLogCategory, string> typeDic = new Dictionary<mypageBattleLog.BattleLogCategory, string>() {
                    { mypageBattleLog.BattleLogCategory.battleAttack, "attacker" },
                    { mypageBattleLog.BattleLogCategory.battleDefense, "defender" },
                };

                webApiClient.getVsBattleLogs(typeDic[category_], (result) =>
                    {
                        Hashtable p = (Hashtable)result;
                        Hashtable logs = (Hashtable)p["logs"];
                        // Unlike the other loaders, this one reads no result log count from the
                        // reply.
                        Hashtable details = (Hashtable)p["details"];

                        resetItems(logs, details);

                        isLoad_ = true;

                        if (callback != null)
                        {
                            callback.Invoke(isLoad_);
                        }
                    }
                );
            }
        );
    }

    /// <summary>
    /// リスト再構築
    /// </summary>
    private void resetItems(Hashtable logs, Hashtable details)
    {
        list_.Clear();
        List<int> detailList = new List<int>();

        // Missing or empty details leave the id list empty, and checkDetails is then called with
        // that empty list for every log.
        if (details != null && details.Count > 0)
        {
            foreach (DictionaryEntry detailInfo in details)
            {
                if (detailInfo.Value == null || "null".Equals(detailInfo.Value))
                {
                    break;
                }

                int detailId = (int)(double)detailInfo.Value;
                detailList.Add(detailId);
                Debug.Log("@ detailList:: " + detailId.ToString());
            }
        }

        // Nothing is added or sorted when logs is null or empty, which leaves the list cleared.
        if (logs != null && logs.Count > 0)
        {
            foreach (DictionaryEntry logInfo in logs)
            {
                int logNo = int.Parse(logInfo.Key.ToString());
                bool isDetail = this.battleLog_.checkDetails(detailList, logNo);
                Debug.Log("@ checkDetails: " + logNo.ToString() + ", " + isDetail.ToString());

                Hashtable logDetail = (Hashtable)logInfo.Value;
                mypageBattleLog.mypageBattleLogObj logObj = new mypageBattleLog.mypageBattleLogObj(logNo, logDetail, isDetail);
                list_.Add(logObj);
            }
            list_.Sort(delegate(mypageBattleLog.mypageBattleLogObj l, mypageBattleLog.mypageBattleLogObj r)
            {
                // Subtracting the numbers orders entries ascending; with 4 and 9 the result is -5,
                // so 4 comes first.
                return l.no - r.no;
            });
        }
    }

    /// <summary>
    /// 解放
    /// </summary>
    public void term()
    {
        list_.Clear();
    }
}
