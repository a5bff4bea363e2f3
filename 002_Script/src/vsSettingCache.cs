/*
 * Caches the opponent lists for two battle modes and holds per-battle settings that screens set
 * before a fight. getAdversaryList picks the decisive-battle (turfWar) list or the normal (vs)
 * list by IsDecisiveBattle. It answers from that cached list while the server clock is before the
 * stored update time and the list holds at least listMin entries. Otherwise it clears the list and
 * refetches through the RpcQueue. The callback receives the cached list object itself, with a flag
 * that is true only after a fetch.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class vsSettingCache
{
	/// <summary>
	/// Threshold for canGetAdversaryList, where the gap between its two arguments must exceed it:
	/// sec 1000 and time 300 give 700, so the method returns true.
	/// </summary>
	private const int callInterval = 600;
	/// <summary>
	/// Holds the server-supplied updateTime of the vs list; it starts at 0, so the first request
	/// fetches for any non-negative clock reading.
	/// </summary>
	private long time_;
	private List<AdversaryData> adversarys_;
	private long wartime_;
	private List<AdversaryData> warAdversarys_;
	public const string politicScene = "poloitic";
	public const string turfWarScene = "turfWarBrief";
	private string prevSceneName_;
	
	/// <summary>
	/// Minimum number of cached entries, taken from getMinMatchingUser; a shorter list is refetched
	/// even before its update time.
	/// </summary>
	private int listMin;
	
	public vsSettingCache() {
		adversarys_ = new List<AdversaryData>();
		warAdversarys_ = new List<AdversaryData>();
		EnemyToken = string.Empty;
		ArtifactName = "none";

		DefinesTableAccessor dtb = Singleton<DefinesTableAccessor>.Instance;
		listMin = dtb.getMinMatchingUser();
		IsSkipBattleReplay = false;
    }
    
    public string EnemyToken
	{
        get;
        set;
    }

    public bool IsBot
    {
        get;
        set;
    }

    public string ArtifactName
	{
        get;
        set;
    }
	
	public string ArtifactSeriesName
	{
		get;
		set;
	}

	public string PrevScene
	{
		get
		{
			return prevSceneName_;
		}
		set
		{
			// Any other scene name is ignored, and the previous value is kept.
			if (value == politicScene || value == turfWarScene)
			{
				prevSceneName_ = value;
			}
		}
	}
	
	public bool IsDecisiveBattle{ get; set; }
	public Hashtable DecisiveBattleSituation{ get; set; }
	
	public Dictionary<string, int> Cost
	{
		get;
		set;
	}
	
	public Hashtable SkipBattleFeed{ get; set; }
	public bool IsSkipBattleReplay{ get; set; }
	public bool IsUseSkipBattle{ get; set; }
	public int UseDeckNumber{ get; set; }
	
    private bool canGetAdversaryList(long sec, long time)
    {
        long interval = sec - time;

        return (int)(interval) > callInterval;
    }

    public delegate void Callback(List<AdversaryData> datas_, bool change);
	private delegate void doGetAdversary(object sender, Callback callback);
	
	private void getWarAdversary(Callback callback)
	{
		long serverTime = ServiceLocator<ClockTimer>.Instance.Sec;
		if (serverTime < wartime_ && warAdversarys_.Count >= listMin)
		{
			callback.Invoke(warAdversarys_, false);
			return;
		}

		// get adversaryList.
		warAdversarys_.Clear();
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
			WebApiClient webapi = (WebApiClient)sender;
			webapi.getRivals("turfWar", delegate (object result)
				{
					if (null == result) return;
                    Hashtable data = (Hashtable)result;
                    foreach (DictionaryEntry ent in (Hashtable)data["rivals"])
                    {
                        // Rivals and bots are both built with true here, unlike the vs path, where
                        // only bots are.
                        warAdversarys_.Add(new AdversaryData(ent.Key.ToString(), (Hashtable)ent.Value, true));
                    }
					
					if (data.ContainsKey("bots"))
					{
						foreach (DictionaryEntry ent in (Hashtable)data["bots"])
						{
							warAdversarys_.Add(new AdversaryData(ent.Key.ToString(), (Hashtable)ent.Value, true));
						}
					}
					
                    // updateTime must arrive boxed as a double, because unboxing any other numeric
                    // type throws InvalidCastException.
                    wartime_ = (long)(double)data["updateTime"];
					callback.Invoke(warAdversarys_, true);
				});
		});		
	}
	
	private void getAdversary(Callback callback)
	{
        long serverTime = ServiceLocator<ClockTimer>.Instance.Sec;
		if (serverTime < time_ && adversarys_.Count >= listMin)
		{
			callback.Invoke(adversarys_, false);
            return;
		}

		// get adversaryList.
        adversarys_.Clear();
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
			WebApiClient webapi = (WebApiClient)sender;
			webapi.getRivals("vs", delegate (object result)
				{
					if (null == result) return;
                    Hashtable data = (Hashtable)result;
                    foreach (DictionaryEntry ent in (Hashtable)data["rivals"])
                    {
                        adversarys_.Add(new AdversaryData(ent.Key.ToString(), (Hashtable)ent.Value, false));
                    }
					
					if (data.ContainsKey("bots"))
					{
						foreach (DictionaryEntry ent in (Hashtable)data["bots"])
						{
							adversarys_.Add(new AdversaryData(ent.Key.ToString(), (Hashtable)ent.Value, true));
						}
					}
					
                    time_ = (long)(double)data["updateTime"];
					callback.Invoke(adversarys_, true);
				});
			});
	}

	public void getAdversaryList(Callback callback)
	{
		if(IsDecisiveBattle)
		{
			getWarAdversary(callback);
		}
		else
		{
			getAdversary(callback);	
		}
	}
	
	public void battlePointConsumption()
	{
		if(null == Cost) return;
		
		UserStatus status = Singleton<UserStatus>.Instance;
		
		foreach(KeyValuePair<string, int> item in Cost)
		{
			// Each cost is subtracted by adding its negation, so an entry of 5 calls
			// addResourceValue with -5.
			status.addResourceValue(item.Key, (item.Value * -1));
		}
	}
	
	public void deleteBattleEnmey(AdversaryData data)
	{
		if(IsDecisiveBattle)
		{
			// Removing an entry can drop the list below listMin, which makes the next
			// getAdversaryList refetch early.
			warAdversarys_.Remove(data);
		}
		else
		{
			adversarys_.Remove(data);
		}
	}
	
    public static string getRecordMsg(int win, int lose, int average)
    {
        string msg = Singleton<MessageTableAccessor>.Instance.getMessage("VS_MSG_RECORD");
        // Fills the {0}, {1} and {2} placeholders in order; win 3, lose 1 and average 50 put 3, 1
        // and 50 into the message.
        msg = msg.Replace("{0}", win.ToString());
        msg = msg.Replace("{1}", lose.ToString());
        msg = msg.Replace("{2}", average.ToString());

        return msg;
    }

    public void deleteTurfWarHash() {
        // IsDecisiveBattle is reset only when a situation table exists.
        if (null != DecisiveBattleSituation) {
            this.DecisiveBattleSituation.Clear();
            this.DecisiveBattleSituation = null;
            this.IsDecisiveBattle = false;
        }
    }
	
	public void clearAdversaries()
	{
		// New lists are assigned rather than cleared, so lists already handed to callbacks keep
		// their contents. Pending responses add to the new lists, because they read the fields
		// when they run.
		warAdversarys_ = new List<AdversaryData>();
		adversarys_ = new List<AdversaryData>();
	}
}
