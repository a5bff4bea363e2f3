/*
 * Holds the client's view of the turf war. setup stores the event status table, then asks the
 * server for the war situation. If the player has no team while the event is "open", it first runs
 * entryWar to join one, and it calls the callback only once one of these paths succeeds. Most
 * queries read nested Hashtables from the situation, and the rest-time helpers compare server
 * times in seconds against ClockTimer.Sec. Top-ranker results are cached per team and field, keyed
 * by a CRC32 of both strings joined.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class TurfWarBriefCache
{
    /// <summary>
    /// Rest-time threshold in seconds, used by IsEndOfWar and IsOpen. For example, 10 seconds left
    /// already counts as the end of the war.
    /// </summary>
    public const long endRestTime_g = 10L;
    /// <summary>
    /// 3 * 60 * 60 is 10800 seconds.
    /// </summary>
    private const long recacheIntervalTime_g = 3 * 60 * 60;

    private static DateTime UNIX_EPOCH_g = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);

    private Hashtable warSituation_;
    private Hashtable eventStatus_;
    private long closeTime_ = long.MaxValue;

	/// <summary>
	/// ブリーフィングシーンに切り替わるかどうかのフラグ
	/// </summary>
	public bool IsValid
	{
		get;
		private set;
	}

    public bool IsEndOfWar
    {
        get
        {
            // getEndRestTime returns 0 when no event status is held, so IsEndOfWar is then true.
            if (getEndRestTime() <= endRestTime_g)
            {
                return true;
            }
            return false;
        }
    }

    public string CloseTime
    {
        // Turns closeTime_ seconds since the epoch into clock time after a fixed nine-hour offset.
        // For example, 3600 becomes 10:00 on the epoch day and reads "10:00".
        get { return UNIX_EPOCH_g.AddHours(9).AddSeconds(closeTime_).ToString("HH:mm"); }
    }

	/// <summary>
	/// ブリーフィングシーンに最初にロードされるかどうか
	/// trueならポスター表示
	/// </summary>
    public bool IsFirstTime
    {
        get;
        private set;
    }

	/// <summary>
	/// サーバから取得した戦況サマリーのグローバル勢力の有利不利列挙型
	/// </summary>
	public enum AdvantageType
	{
		Even = 0,	// 互角
		Wast = 1,	// 西方優勢
		East = 2,	// 東方優勢
	}

	/// <summary>
	/// サーバから送られてくるイベント状態文字列
	/// </summary>
    private string status_ = string.Empty;
    public string Status { get { return status_; } set { status_ = value; } }

	/// <summary>
	/// 各戦場の情報を返す
	/// </summary>
	/// <value>The battlefields information.</value>
	public Hashtable BattlefieldsInformation
	{
		get
		{
            // Without a situation this returns a new empty table each call, so entries written
            // into it are not kept.
            if (null == warSituation_)
            {
				return new Hashtable();
			}
			Hashtable situation = (Hashtable)warSituation_["situation"];
			return (Hashtable)situation["battlefields"];
		}
	}
	/// <summary>
	/// 戦況サマリーを返す
	/// </summary>
	/// <value>The war situation.</value>
	public Hashtable WarSituation
	{
		get
		{
			if (null == warSituation_)
			{
				return new Hashtable();
			}
			return warSituation_;
		}
	}

	/// <summary>
	/// 自身の勢力を返す
	/// </summary>
	/// <value>The team.</value>
	string team_ = "none";
    public string Team
    {
        get { return team_; }
        private set
        {
            // The new value is also mirrored into the situation's "team" entry and, when present,
            // into selfBelong's "team", so table readers see the same team as this property.
            team_ = value;
			if (null == warSituation_)
			{
				return ;
			}
			warSituation_[ "team" ] = value;
			if (warSituation_.ContainsKey ("selfBelong"))
			{
				Hashtable selfBelong = (Hashtable)warSituation_ [ "selfBelong" ];
				if (selfBelong.ContainsKey ("team"))
				{
					selfBelong ["team"] = value;
				}
			}
        }
    }
	/// <summary>
	/// 自身の拠点を返す
	/// </summary>
	/// <value>The battlefield.</value>
	string battlefield_ = "none";
	public string Battlefield
	{
		get { return battlefield_; }
		set {
			battlefield_ = value;
			if (null == warSituation_)
			{
				return ;
			}
			Hashtable selfBelong = (Hashtable)warSituation_ [ "selfBelong" ];
			selfBelong ["battlefield"] = value;
		}
	}
	/// <summary>
	/// 自身の拠点の戦闘ルールIdを返す
	/// </summary>
	/// <value>The battle rule identifier.</value>
	public string BattleRuleId
	{
		get {
			// Only the empty string short-circuits. The default "none" still goes on to look up
			// battleRules.
			string battlefield = Battlefield;
			if (battlefield == string.Empty){
				return string.Empty;
			}
			Hashtable warSituation = WarSituation;
			Hashtable battleRules = (Hashtable)warSituation ["battleRules"];
			return (string) battleRules[battlefield];
		}
	}

    public string getBattleRuleTitle(string battlefield)
    {
		Hashtable warSituation = WarSituation;
		Hashtable battleRules = (Hashtable)warSituation ["battleRules"];
        string battleRuleId = string.Empty;
        // A field with no rule falls back to an empty rule id, which is still passed to the effect
        // table.
        if (battleRules.ContainsKey(battlefield) == true)
        {
            battleRuleId = (string)battleRules[battlefield];
        }
        
        CommonEffectTableAccessor commonEffect = Singleton<CommonEffectTableAccessor>.Instance;
        return commonEffect.getName(battleRuleId);
    }

    public string getBattleRuleDesc(string battlefield)
    {
        Hashtable warSituation = WarSituation;
        Hashtable battleRules = (Hashtable)warSituation["battleRules"];
        string battleRuleId = string.Empty;
        if (battleRules.ContainsKey(battlefield) == true)
        {
            battleRuleId = (string)battleRules[battlefield];
        }
        
        CommonEffectTableAccessor commonEffect = Singleton<CommonEffectTableAccessor>.Instance;
        return commonEffect.getDesc(battleRuleId);
    }
    /// <summary>
    /// 自身の拠点の戦闘ルールのタイトルを返す
    /// </summary>
    /// <value>The name of the battle rule.</value>
    public string BattleRuleTitle
    {
        get
        {
            CommonEffectTableAccessor commonEffect = Singleton<CommonEffectTableAccessor>.Instance;
			return commonEffect.getName(BattleRuleId);
        }
    }
    /// <summary>
    /// 自身の拠点の戦闘ルールの説明を返す
    /// </summary>
    /// <value>The description of the battle rule.</value>
    public string BattleRuleDesc
    {
        get
        {
            CommonEffectTableAccessor commonEffect = Singleton<CommonEffectTableAccessor>.Instance;
			return commonEffect.getDesc(BattleRuleId);
        }
    }
	/// <summary>
	/// 与えられた文字列を列挙型キャストして返す
	/// </summary>
	/// <returns>The advantage.</returns>
	/// <param name="advantage">Advantage.</param>
	private Dictionary<string, AdvantageType> advantageType_ = new Dictionary<string, AdvantageType>()
	{
		{ "even"	, AdvantageType.Even },
		{ "west"	, AdvantageType.Wast },
		{ "east"	, AdvantageType.East }
	};
	public AdvantageType getAdvantage(string advantage)
	{
		// Any string that is not among the three lowercase keys yields Even.
		if( advantageType_.ContainsKey(advantage) == false )
		{
			return AdvantageType.Even;
		}
		return advantageType_[advantage];
	}

	public string getFieldAdvantage(string field)
	{
	    if (null == warSituation_)
	    {
	        // Returns the raw server string, so "even" stands in for a missing situation just as
	        // the enum's Even does elsewhere.
	        return "even";
	    }
		Hashtable situation = (Hashtable)warSituation_ [ "situation" ];
		Hashtable battlefields = (Hashtable)situation [ "battlefields" ];
		Hashtable fieldEntry = (Hashtable)battlefields [ field ];
		return (string)fieldEntry [ "advantage" ];
	}

	/// <summary>
	/// 戦況サマリーのグローバル勢力有利不利を返す
	/// </summary>
	/// <value>The advantage.</value>
	public AdvantageType Advantage
	{
		get
		{
			if (null == warSituation_)
			{
				return AdvantageType.Even;
			}
			Hashtable situation = (Hashtable)warSituation_ [ "situation" ];
			Hashtable global = (Hashtable)situation [ "global" ];
			string advantage = (string) global [ "advantage" ];
			return getAdvantage (advantage);
		}
	}

    public bool IsBonusTime
    {
        get
        {
            if (IsValid == false)
            {
                return false;
            }

            // This uses the player's own team_ and battlefield_. While either is still "none",
            // getBonusRestTime gives 0, so the bonus is off.
            long time = getBonusRestTime(team_, battlefield_);
            if (time > 0)
            {
                return true;
            }
            return false;
        }
    }

    public bool IsMoveable
    {
        get
        {
            if (IsValid == false)
            {
                return false;
            }

            if (null == warSituation_)
            {
                return false;
            }

            // The server value is unboxed as a bool, and the setter below can overwrite it
            // locally.
            return (bool)warSituation_["isMovable"];
        }

        set
        {
            if (IsValid == false)
            {
                return;
            }

            if (null == warSituation_)
            {
                return;
            }

            warSituation_["isMovable"] = value;
        }
    }

	/// <summary>
	/// 残りのボーナス有効時間返す
	/// </summary>
	/// <param name="team">Team.</param>
	/// <param name="field">Field.</param>
	public long getBonusRestTime(string team, string field)
	{
        if (null == warSituation_)
        {
            return 0;
        }

        // Checks run in order: no situation, player not assigned, then no team holding the bonus.
        // Each of these gives 0.
        if ("none" == team || "none" == field)
        {
            return 0;
        }

        Hashtable bonus = (Hashtable)warSituation_["bonus"];
		string bonusTeam = (string)bonus ["team"];
		if (bonusTeam == "none")
        {
			return 0;
		}

		// The end time arrives as a double, as numbers in the parsed table do, and is cast to
		// whole seconds.
		long endTime = (long)(double)bonus ["endTime"];
		long restTime = endTime - ServiceLocator<ClockTimer>.Instance.Sec;
		// Clamped so an expired bonus gives 0 rather than a negative value. For example, endTime
		// 1000 with Sec 940 gives 60, and with Sec 1100 gives 0.
		restTime = Math.Max( restTime, 0L );

		// An empty team or field acts as a wildcard and returns the bonus time whoever holds it.
		// Otherwise both the team and the field must match the bonus holder.
		if (team == string.Empty || field == string.Empty)
		{
			return restTime;
		}

		string bonusField = (string)bonus ["battlefield"];
		if (bonusTeam == team && bonusField == field)
		{
			return restTime;
		}

		return 0;
	}

    public void setup(Hashtable table, Callback callback)
    {
        // 初期化
        IsValid = false;
        IsFirstTime = true;

        // eventStatus_ is set even when table is null, which makes every getTime call return 0.
        // status_ and closeTime_ then keep their earlier values.
        eventStatus_ = table;
        if (table != null)
        {
            status_ = (string)table["status"];
            closeTime_ = (long)(double)table["closeWarTime"];
        }

        // サーバから「戦況サマリー」取得
        ServiceLocator<RpcQueue>.Instance.reliable((sender) =>
        {
            WebApiClient webApi = (WebApiClient)sender;
            webApi.getTurfWarSituation(
                (result) =>
                {
                    warSituation_ = (Hashtable)result;
                    var selfBelong = (Hashtable)warSituation_["selfBelong"];
                    
                    // 自身がどの勢力にも参加していなければ、entry処理を行う
                    if ("none" == (string)selfBelong["team"] && status_ == "open")
                    {
                        entryWar(callback);
                        return;
                    }
                    
                    // team_ and battlefield_ are set straight from the fields, so the Team
                    // setter's copies into the table are not needed here.
                    team_ = (string)selfBelong["team"];
                    battlefield_ = (string)selfBelong["battlefield"];

                    // ここまで来たらシーン遷移OK
                    IsValid = true;
                    IsFirstTime = false;

                    callback();
                }
            );
        });
    }

    private void entryWar(Callback callback)
    {
        // サーバから入隊処理を行い、
        ServiceLocator<RpcQueue>.Instance.reliable((sender) =>
        {
            WebApiClient webApi = (WebApiClient)sender;
            webApi.entryTurfWar((result) =>
            {
                var table = (Hashtable)result;
                
                // The Team setter writes the new team into the situation table too. battlefield_
                // is left as it was, which is "none" on a first setup.
                Team = (string)table["team"];

                // ここまで来たらシーン遷移OK
                IsValid = true;
                // IsFirstTime stays true only on this joining path. The normal path clears it.
                IsFirstTime = true;

                callback();
            });
        });
    }

    private Dictionary<uint, Hashtable> rankingCache_ = new Dictionary<uint, Hashtable>();
    public Hashtable getRankingCache(string team, string field)
    {
        // Returns null until getRanking has stored a result for this team and field.
        var key = CRC32.Compute(team + field);
		if (rankingCache_.ContainsKey(key) == false)
		{
			return null;
		}

		return rankingCache_[key];
    }

    private long getRankingTime(string time)
    {
        DateTime result;
        if (DateTime.TryParse(time, out result) == false)
        {
            // An unparsable string gives -1. Otherwise the time is returned as UTC ticks, not
            // seconds.
            return -1;
        }

        return result.ToUniversalTime().Ticks;
    }

    public void getRanking(string field, Callback callback)
    {
		// West is fetched first and east only after it, so callback runs once, after both requests
		// have answered.
		getRanking("west", field, () =>
		{
			getRanking("east", field, callback);
		});
    }

    private void getRanking(string team, string field, Callback callback)
    {
        // サーバから「上位ランカー」取得
        ServiceLocator<RpcQueue>.Instance.reliable((sender) =>
        {
            WebApiClient webApi = (WebApiClient)sender;
            // Asks for the top 4 rankers of one team on one field.
            webApi.getTurfWarTopRankers(field, team, 4,
                (result) =>
                {
                    Hashtable ranking = (Hashtable)result;

                    // A reply without "rankers" leaves any cached entry unchanged but still calls
                    // callback, so the west-then-east chain keeps going.
                    if (ranking.ContainsKey("rankers") == false)
                    {
						callback();
						return;
                    }

                    var key = CRC32.Compute(team + field);

                    // A newer reply replaces the older entry for the same key.
                    if (rankingCache_.ContainsKey(key) == true)
                    {
                        rankingCache_[key] = ranking;
                    }
                    else
                    {
                        rankingCache_.Add(key, ranking);
                    }

					callback();
                }
            );
        });
    }

    #region restTime

    public long getUpdateRestTime()
    {
        return getTime("updateTime");
    }

    public long getEndRestTime()
    {
        return getTime("endWarTime");
    }

    public long getCloseRestTime()
    {
        return getTime("closeWarTime");
    }

    public long getIconCloseRestTime()
    {
        return getTime("resultCloseTime");
    }

    public long getTime(string key)
    {
        // With no event status, every rest time reads 0.
        if (eventStatus_ == null || eventStatus_.Count == 0)
        {
            return 0;
        }

        long endTime = (long)(double)eventStatus_[key];
        long restTime = endTime - ServiceLocator<ClockTimer>.Instance.Sec;

        // Negative rest times are clamped to 0. For example, closeWarTime 5000 with Sec 4990 gives
        // 10, and with Sec 5100 gives 0.
        if (restTime < 0)
        {
            restTime = 0;
        }

        return restTime;
    }

    #endregion

    public bool IsOpen
    {
        get
        {
            if (IsValid == false)
            {
                return false;
            }

            // Open needs status "open" and more than endRestTime_g seconds before endWarTime. With
            // exactly 10 seconds left, it already reads closed.
            if (Status == "open" && getEndRestTime() > endRestTime_g)
            {
                return true;
            }

            return false;
        }
    }

    public delegate void Callback();

}
