/*
 * Holds the client's state of the current war. The table passed to setup() supplies status, close
 * time and absolute deadlines. UpdateData supplies the map, battlefield, cell and self sections,
 * which the matching properties expose and which stay null until UpdateData is set. Remaining
 * times are worked out on demand against ClockTimer seconds, and IsOpen and IsEndOfWar treat the
 * last endRestTime_g seconds before endTime as already ended.
 */
using System.Collections;
using System;

// 戦争中全プレイヤーからの書き込み要求が流れてくる
// 自己状況管理
// 市場
// 戦場
// マップ
// マップ上のプレイヤーすべて
public class StrategyDataCache
{
	public string Status {
		get { return status_; }
		set { status_ = value; }
	}
	//開催中
	//発表中
	//待機中
	//終了

    public const long endRestTime_g = 10;

	public bool     IsValid{
		get{ return isValid_;}
		private set{ isValid_ = value;}
	}
	public bool     IsFirstTime{ get; set;}

	public bool IsEndOfWar{
        // If setup() has not run, getTime returns 0, so this reports true.
        get { if (getEndRestTime() <= endRestTime_g) { return true; } return false; }
	}

	public string CloseTime{
		get{
			// closeTime_ is seconds since the Unix epoch; it is shown nine hours ahead of UTC as
			// HH:mm.
			DateTime target = new DateTime(1970, 1, 1, 0, 0, 0, 0);
			target = target.AddHours(9);
			return target.AddSeconds(closeTime_).ToString("HH:mm");
		}
	}

    public bool IsOpen {
        get {
            if (!IsValid){
                return false;
            }            
            if( Status == "open" && getEndRestTime() > endRestTime_g)
            {
                return true;
            }
            return false;
        }
    }

    public Hashtable MapData {
        get
        {
            if (updateData_ == null)
            {
                return null;
            }
            return (Hashtable)updateData_["map"];
        }
    }

    public Hashtable CharacterParamerter {
        get { return characterParamerter_; }
        set { characterParamerter_ = value; }
    }

    public Hashtable UpdateData
    {
        set { updateData_ = value; }
    }

    public Hashtable BattlefieldData {
        get
        {
            if (updateData_ == null)
            {
                return null;
            }
            return (Hashtable)updateData_["battlefield"];
        }
    }

    public Hashtable CellData {
        get
        {
            if (updateData_ == null)
            {
                return null;
            }
            return (Hashtable)updateData_["cell"];
        }
    }

    public Hashtable SelfData {
        get
        {
            if (updateData_ == null)
            {
                return null;
            }
            return (Hashtable)updateData_["self"];
        }
    }

    public Hashtable CommandResult {
        get { return cmdResult_; }
        set { cmdResult_ = value; }
    }

    public long getEndRestTime()
    {
        return getTime("endTime");
    }
    public long getCloseRestTime() {
        return getTime("closeTime");
    }
    public long getIconCloseRestTime() {
        return getTime("resultCloseTime");
    }
	
	public long getTime( string key ){
        if( table_ == null){
            return 0;
        }
        // Deadlines arrive as boxed doubles and are cut to long. The result is the seconds left,
        // never negative: for example, endTime 5000 at clock 4990 gives 10, which IsEndOfWar
        // already counts as the end.
        long absoluteTime = (long)(double)table_[key];
        long clockTimer = ServiceLocator<ClockTimer>.Instance.Sec;
        long progress = absoluteTime - clockTimer;
		return (progress < 0) ? 0 : progress ;
	}

    bool isValid_ = false;
    Hashtable table_ = null;
    Hashtable updateData_ = null;
    Hashtable cmdResult_ = null;
    Hashtable characterParamerter_ = null;
    string status_ = string.Empty;
    long closeTime_ = long.MaxValue;

    public StrategyDataCache()
    {
        IsValid = false;
        IsFirstTime = false;
    }

    public delegate void Callback();

    /// <summary>
    /// Must run before the time getters and IsOpen give real values. The table needs isEntry,
    /// status and closeTime entries, and callback is invoked directly at the end, so it must not be
    /// null.
    /// </summary>
    public void setup(Hashtable table, Callback callback)
    {
        table_ = table;
        IsValid = true;
        
        IsFirstTime = !(bool)table["isEntry"]; //初回かどうか
        
        status_ = (string)table["status"];
        closeTime_ = (long)(double)table["closeTime"];
        callback();
    }

}
