/*
 * Holds one raid boss status table and answers time questions from it. Each time key gives the
 * seconds left against ClockTimer's current second, clamped at zero. Until setup runs, IsValid is
 * false and every remaining time is 0.
 */
using UnityEngine;
using System.Collections;

public class GiganticRaidBossDataCache 
{
    public delegate void Callback();

    public const long endRestTime_g            = 10;

    public bool   IsValid
    {
        get { return isValid_; }
        private set { isValid_ = value; }
    }
    public bool   IsEndOfWar
    {
        get {
            // Ten or fewer seconds left counts as the end of the war. With no table,
            // getEndRestTime is 0, so this is also true.
            if ( getEndRestTime() <= endRestTime_g )
            {
                return true;
            }
            return false;
        }
    }
    public string CloseTime
    {
        get {
            System.DateTime dt = new System.DateTime( 1970, 1, 1, 0, 0, 0, 0 );//UTCに変換
            // Uses a fixed nine-hour shift from UTC. Example: a closeTime_ of 3600 gives 01:00
            // UTC, which is shown as 10:00.
            dt = dt.AddHours( 9 );//現地時間にタイムゾーン修正
            return dt.AddSeconds( closeTime_ ).ToString( "HH:mm" );
        }
    }
    public bool   IsFirstTime { get; private set; }

    private bool              isValid_  ;
    private Hashtable         table_    ;
    private string            status_   = string.Empty;
    private long              closeTime_= long.MaxValue;

    public GiganticRaidBossDataCache()
    {
        IsValid = false;
        IsFirstTime = false;
    }

    public string Status
    {
        get { return status_; }
        set { status_ = value; }
    }

    public long getEndRestTime()
    {
        return getTime("endTime");
    }
    public long getCloseRestTime()
    {
        return getTime("closeTime");
    }
    public long getIconCloseRestTime()
    {
        return getTime("resultCloseTime");
    }
    public long getTime( string key )
    {
        if ( table_ == null )
        {
            return 0;
        }
        // Table values must be boxed doubles for these unboxing casts. Example: an endTime of 1000
        // at second 995 gives 5; at second 1003 the negative result is clamped to 0.
        return 0 <= (long)(double)table_[key] - ServiceLocator<ClockTimer>.Instance.Sec ? (long)(double)table_[key] - ServiceLocator<ClockTimer>.Instance.Sec : 0;
    }

    /// <summary>
    /// 見た目だけClose状態なのでの注意
    /// </summary>
    public bool IsOpen
    {
        get
        {
            if ( ! IsValid ) return false;

            if ( Status == "open" && getEndRestTime() > endRestTime_g )
                return true;

            return false;
        }
    }

    public void setup( Hashtable table , Callback callback )
    {
        table_ = table;

        IsValid = true;
        IsFirstTime = false;
        // Without an isEntry key, IsFirstTime stays false.
        if ( table.ContainsKey( "isEntry" ) )
        {
            IsFirstTime = ! (bool)table[ "isEntry" ];
        }

        status_    = (string)table[ "status" ];
        closeTime_ = (long  )(double)table[ "closeTime" ];

        // The callback runs synchronously and must not be null.
        callback();
    }
}
