/*
 * Keeps a game clock as Unix seconds, seeded by setTime and advanced from the local system clock.
 * Update adds elapsed real time to absoluteTime_ once at least a second has passed, and advances a
 * finer tick counter every frame. It also reports a clock that runs backwards through the error
 * notifiers. The date-based properties add nine hours to the UTC-based Date.
 */
using UnityEngine;
using System;

public class ClockTimer : MonoBehaviour
{
	/// <summary>
	/// Ten minutes in 100-nanosecond ticks: 10*60*10,000,000 = 6,000,000,000.
	/// </summary>
	const long overflowLimit_g = 10L * 60L * TimeSpan.TicksPerSecond;
	
	double absoluteTime_;
	long absoluteTick_;
	
	long lastTime_;
	long lastTick_;

	public delegate void ErrorNotifer(string api, string error);
	/// <summary>
	/// Starts with a handler that logs the error; addErrorNotifer chains more handlers onto it.
	/// </summary>
	ErrorNotifer errorNotifer_ = new ErrorNotifer(onError);

    //------------------------------
    public static DateTime unixEpoch_g = new DateTime(1970, 1, 1, 0, 0, 0, 0);

    //------------------------------
    private static void onError(string api, string error)
	{
		Debug.LogError("ERROR: ClockTimer Clock is broken:" + error);
	}
	
	//------------------------------
	public void addErrorNotifer(ErrorNotifer errorNotifer)
	{
		errorNotifer_ += errorNotifer;
	}
	
	bool isValid_ = true;
	
	//------------------------------
	public long Sec {
		get {
			return (long)Math.Truncate(absoluteTime_);
		}
		set {
		}
	}
	//------------------------------
	public void setTime(long value)
	{
		// A TimeSpan tick is 100 ns, so one second is 10,000,000 ticks; for example, 5 becomes
		// 50,000,000.
		absoluteTick_ = value * TimeSpan.TicksPerSecond; // ticks per sec
		
		absoluteTime_ = value;
		// Both reference points restart now, so the next Update measures elapsed time from this
		// call.
		lastTick_ = lastTime_ = DateTime.Now.Ticks;
		
		isValid_ = true;
	}
	
	//------------------------------
	public double fSec
	{
		get {
			return absoluteTime_;
		}
	}

    //------------------------------
    public long Ticks
    {
        // Ticks, Hour, Day and Month all shift Date by a fixed nine hours.
        get { return Date.AddHours(9).Ticks; }
    }
	
	//------------------------------
	public long AbsoluteTick
	{
		get { return absoluteTick_; }
	}

    //------------------------------
    public int Hour
    {
        get { return Date.AddHours(9).Hour; }
    }

    //------------------------------
    public int Day
    {
        get { return Date.AddHours(9).Day; }
    }

    //------------------------------
    public int Month
    {
        get { return Date.AddHours(9).Month; }
    }

    //------------------------------
    public DateTime Date
    {
        // Built from whole seconds since the epoch, so the fractional part of absoluteTime_ is
        // dropped.
        get { return unixEpoch_g.AddSeconds(Sec); }
    }
	
	//------------------------------
	public bool IsValid
	{
		get { return isValid_; }
		set { isValid_ = value; }
	}

	bool isDebugDraw_ = true;
	//------------------------------
	public bool IsDebugDraw
	{
		get { return isDebugDraw_; }
		set { isDebugDraw_ = value; }
	}

	//------------------------------
	private void Awake()
	{		
		Sec = getUnixTime(DateTime.Now);
	}
	
	//------------------------------
	private void Update() 
	{
		if (isValid_ == false) {
			return;
		}
		
		long nowTime = DateTime.Now.Ticks;
		// delta is measured from the last whole-second step, while the tick counter below advances
		// every frame.
		long delta = nowTime - lastTime_;
		
		absoluteTick_ += nowTime - lastTick_;
		lastTick_ = nowTime;
		
		if (delta >= TimeSpan.TicksPerSecond) { // 実時刻で１ｓ以上たっていた
			// The full elapsed time is added, fraction included; a delta of 15,000,000 ticks adds
			// 1.5 seconds.
			absoluteTime_ += (double)delta / TimeSpan.TicksPerSecond; 
			lastTime_ = nowTime;
		}
		else if (delta < 0) { // 時計が巻き戻った
			errorNotifer_(string.Empty, "Rewind " + delta );
		}
		else if (delta > overflowLimit_g) { // 未来に行った
			errorNotifer_(string.Empty, "Only future " + delta);
		}
	}
	
	//------------------------------
	public static long getUnixTime(DateTime targetTime)
	{
		// Converting to UTC first makes the result independent of the local time zone; the seconds
		// are truncated to a whole number.
		targetTime = targetTime.ToUniversalTime();
		return (long)(targetTime - unixEpoch_g).TotalSeconds;
	}
}
