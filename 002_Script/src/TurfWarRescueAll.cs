/*
 * Shows a countdown banner for a bonus whose team and battlefield are both "none". Awake positions
 * the banner and scales its "base" child for the current layout. setup stores the callback and
 * calls it right away if the bonus doesn't apply or its end time is negative. Otherwise a
 * once-a-second coroutine updates the hours-and-minutes text until no time remains, then calls the
 * callback and hides the banner.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class TurfWarRescueAll : MonoBehaviour
{
	public delegate void Callback();
	private Callback Callback_;
	public SpriteText time_;
	private long endTime_ = 0;
	
	private void Awake()
	{
	    buildAwakeHierarchy();
	}

    private void buildAwakeHierarchy()
    {
		Vector3 position, scale;
		// With the Low layout the banner sits at y -182 and is scaled to 0.8; every other layout
		// uses y -228 and full scale.
		switch(ServiceLocator<Configs>.Instance.Layout)
		{
		case Configs.LayoutType.Low:
			position = new Vector3(0.0f, -182, -89);
			scale = new Vector3(0.8f, 0.8f, 1.0f);
			break;
		default:
			position = new Vector3(0.0f, -228, -89);
			scale = Vector3.one;
			break;
		}
		this.transform.localPosition = position;
		this.transform.FindChild("base").localScale = scale;
    }
	
	public void setup(Camera mapCamera, float z, Callback callback)
	{
		TurfWarBriefCache cache = Singleton<TurfWarBriefCache>.Instance;
		
		Hashtable bonus = (Hashtable)cache.WarSituation["bonus"];

		Callback_ = callback;

		string team = (string)bonus["team"];
		string battlefieldKey = (string)bonus["battlefield"];

		// Setup goes on only when both values are "none"; team "west" with battlefield "none"
		// calls back at once and leaves the banner as it is.
		if("none" != team || "none" != battlefieldKey)
		{
			Callback_();
			return;
		}

		endTime_ = (long)(double)bonus["endTime"];
		// A negative end time hides the banner and reports completion without starting the
		// countdown.
		if(endTime_ < 0)
		{
			GameObjectUtil.SetActiveRecursively(gameObject, false);
			Callback_();
			return;
		}

		GameObjectUtil.SetActiveRecursively(gameObject, true);

		long seconds = getTime();
		string timeString = getTimeString(seconds);
		time_.Text = timeString;
		// With zero time left the timer still runs once, calling the callback and hiding the
		// banner.
		if(0 <= getTime())
		{
			StartCoroutine("updateTimer");
		}
	}

	private IEnumerator updateTimer()
	{
		while(true)
		{
			long time = getTime();
			time_.Text = getTimeString(time);
			
			if(0 == time)
			{
				break;
			}
			
			yield return new WaitForSeconds(1);
		}
		// The callback runs before the banner is hidden.
		Callback_();
		GameObjectUtil.SetActiveRecursively(gameObject, false);
	}

	private string getTimeString(long time)
	{
		MessageTableAccessor accessor = Singleton<MessageTableAccessor>.Instance;
		string format = accessor.getMessage("TURFWAR_MSG_BONUS_TIME_FORMAT");
		// For example, 7260 seconds gives 121 minutes, then h 2 and m 1; leftover seconds are
		// dropped.
		long m = time / 60;
		long h = m / 60;
		m = m - h * 60;
		return string.Format(format, h, m);
	}

	private long getTime()
	{
		long time = endTime_ - ServiceLocator<ClockTimer>.Instance.Sec;
		if(time < 0)
		{
			return 0;
		}
		
		return time;
	}
}
