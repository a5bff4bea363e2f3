/*
 * One-shot countdown measured against ServiceLocator<ClockTimer>.Instance.Sec rather than Unity
 * frame time. play stores the finish time, and step fires the callback once the clock passes it.
 */
using UnityEngine;

public class Timer : MonoBehaviour
{
	public delegate void Callback();

	public void play(float second, Callback callback)
	{
        finishTime_ = (double)ServiceLocator<ClockTimer>.Instance.Sec + second;
		interval_ = second;
		callback_ = callback;
	}

    public float RemainingTime
	{
		get
		{
            var time = (float)(finishTime_ - ServiceLocator<ClockTimer>.Instance.Sec);
            if(time < 0.0f)
            {
                return 0.0f;
            }
            return time;
		}
	}

	public float Ratio
	{
		get
		{
            if(interval_ < 0.0001f)
            {
                return 1.0f;
            }
			// Elapsed fraction. Example: interval 2 s with 0.5 s remaining gives 0.75; intervals
			// below 0.0001 count as complete.
			return 1.0f - Mathf.Clamp(RemainingTime / interval_, 0, 1.0f);
		}
	}

	public bool IsFinish
	{
		get
		{
            float t = (float)(ServiceLocator<ClockTimer>.Instance.Sec - finishTime_);
            return t >= 0;
		}
	}

	//終了したらコールする
	public bool step()
	{
		// With no callback, step always returns false, even after the time is up.
		if(callback_ != null && IsFinish)
		{
			callback_();
			callback_ = null;
			return true;
		}
		return false;
	}

	private double finishTime_;
	private float interval_;
	private Callback callback_;
}
