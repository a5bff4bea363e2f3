/*
 * Shows the turf-war event button and its status panels from the shared TurfWarBriefCache
 * singleton. isOpen and setValid override PoliticEventButton members. setValid first hides every
 * child, then shows the team, break, result or bonus panel that matches the cache's Status. While
 * the button is valid, one coroutine polls the time left in the current stage. When that time runs
 * out, the coroutine moves Status from "open" to "pause" to "close" and calls setValid again, so
 * the display follows each stage on its own. Nothing in this class clears isEndTime_, so once it
 * is set the button stays hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PoliticEventTurfWarButton : PoliticEventButton
{
	public GameObject base_;
	public GameObject westTeam_;
	public GameObject eastTeam_;
	public GameObject west_;
	public GameObject east_;
	public GameObject even_;
	public GameObject bonus_;
	public GameObject makeup_;
	public GameObject result_;
	public UIButton button_;
	public SpriteText closeTime_;
	
	/////////////////////////////////////////////////////
	// 内部パラメータ
	/////////////////////////////////////////////////////

	bool isValid_ = false;
	/// <summary>
	/// Set when the event's closing point is reached. After that, isOpen returns false and setValid
	/// returns before showing anything.
	/// </summary>
	bool isEndTime_ = false;
	
	/////////////////////////////////////////////////////
	/////////////////////////////////////////////////////
	
	void Awake()
	{
		setAllDisable();
	}

	void Start()
	{
		setAllDisable();
	}
	
	void setAllDisable()
	{
		// Every child the class toggles is in this list, so each refresh starts from a fully
		// hidden state. Each referenced field must be non-null, because every entry is
		// dereferenced here.
		GameObject[] objs = new GameObject[]{
			base_,
			west_,
			east_,
			westTeam_,
			eastTeam_,
			even_,
			bonus_.gameObject,
			button_.gameObject,
			result_,
			makeup_,
			closeTime_.gameObject
		};
		
		foreach(GameObject obj in objs)
		{
			obj.active = false;
		}
	}
	
	protected override bool isOpen()
	{
		if(isEndTime_)
		{
			return false;
		}
		
		if(!Singleton<TurfWarBriefCache>.Valid)
		{
			return false;
		}
		
		if(!Singleton<TurfWarBriefCache>.Instance.IsValid)
		{
			return false;
		}
		
		TurfWarBriefCache cache = Singleton<TurfWarBriefCache>.Instance;
		// During "open", a getEndRestTime() of 10 or less already counts as closed. checkEndTime
		// uses the same threshold to switch to "pause".
		if(cache.getEndRestTime() <= 10 && cache.Status == "open")
		{
			return false;
		}
		
		return true;
	}
	
    /// <summary>
    /// True when the cache singleton exists and its Battlefield is anything other than "none".
    /// setValid uses it to hide the button from players without a battlefield once the event leaves
    /// "open".
    /// </summary>
    bool IsEntry 
	{
       get {
            if(!Singleton<TurfWarBriefCache>.Valid)
	        {
	            return false;
	        }
			
			TurfWarBriefCache cache = Singleton<TurfWarBriefCache>.Instance;
			string battlefield = cache.Battlefield;
			if("none" == battlefield)
			{
				return false;
			}
			
			return true;
        }
    }
    
	protected override void setValid(bool valid)
	{
		setAllDisable();
		
		// Turning off stops all three watchers by name. This works because each one was started
		// with StartCoroutine(string).
		if(!valid)
		{
			StopCoroutine("checkEndTime");
			StopCoroutine("checkCloseTime");
			StopCoroutine("checkIconCloseTime");
			isValid_ = false;
			return;
		}
		
		if(isEndTime_)
		{
			return;
		}

		if(!Singleton<TurfWarBriefCache>.Valid)
		{
			return;
		}
		
		if(!Singleton<TurfWarBriefCache>.Instance.IsValid)
		{
			return;
		}
		
		TurfWarBriefCache cache = Singleton<TurfWarBriefCache>.Instance;
		
		// 終了時間の確認
		{
			Debug.Log("time:" + cache.getEndRestTime());
			// Example: with Status "open" and getEndRestTime() of 8, the end is marked and
			// everything stays hidden; with 30, the method goes on and starts checkEndTime.
			if(cache.getEndRestTime() <= 10 && cache.Status == "open")
			{
				isEndTime_ = true;
				return;
			}
			
			// 選出時間終了判定
			if(cache.getIconCloseRestTime() <= 0 && cache.Status != "open")
			{
				// Outside "open", an icon-close time of 0 or less ends the event. This is the
				// state reached after checkIconCloseTime sets "close" and calls back into
				// setValid.
				isEndTime_ = true;
				return;
			}
		}

		// コルーチン確認
		if(!isValid_)
		{
			// isValid_ gates this block so only one stage coroutine runs at a time. Status picks
			// the watcher: "open" gets checkEndTime, "pause" gets checkCloseTime, "close" gets
			// checkIconCloseTime.
			if(cache.Status == "open")
			{
				StartCoroutine("checkEndTime");
			}
			else if(cache.Status == "pause")
			{
				StartCoroutine("checkCloseTime");
			}
			else if(cache.Status == "close")
			{
				StartCoroutine("checkIconCloseTime");
			}
			
			isValid_ = true;
		}
		
		// When IsFirstTime is set, the team and stage panels are skipped and only the base and
		// button are shown.
		if(!cache.IsFirstTime)
		{
			/// 参加者以外をはじく
			if(cache.Status != "open" && !IsEntry)
			{
				// Returning here leaves every child hidden, the button included.
				isValid_ = false;
				return;
			}
			
			if(cache.Team == "west")
			{
				westTeam_.gameObject.active = true;
			}
			else if(cache.Team == "east")
			{
				eastTeam_.gameObject.active = true;
			}
			
			if(cache.Status == "pause")
			{
				makeup_.gameObject.active = true;
				PoliticMessageTableAccessor msg = Singleton<PoliticMessageTableAccessor>.Instance;
				string close_message = msg.getMessage("POLITIC_MSG_EVENT_CLOSE_TIME");
				string close_time = cache.CloseTime;
				// The table message is used as a format string, with CloseTime passed as argument
				// 0.
				close_message = string.Format(close_message, close_time);
				closeTime_.Text = close_message;
				closeTime_.gameObject.active = true;
			}
			else if(cache.Status == "close")
			{
				result_.gameObject.active = true;
			}
			else if(cache.IsBonusTime)
			{
				bonus_.gameObject.active = true;
			}
		}
		
		button_.gameObject.active = true;
		base_.gameObject.active = true;
	}
	
	private IEnumerator checkEndTime()
	{
		TurfWarBriefCache cache = Singleton<TurfWarBriefCache>.Instance;
		// Polls once per second until 10 or less remains. It then sets "pause" and clears
		// isValid_, so the setValid call starts checkCloseTime.
		while(10 < cache.getEndRestTime())
		{
			yield return new WaitForSeconds(1.0f);
		}
		
		cache.Status = "pause";
		isValid_ = false;
		setValid(true);
	}
	
	private IEnumerator checkCloseTime()
	{
		TurfWarBriefCache cache = Singleton<TurfWarBriefCache>.Instance;
		// Waits for the close time to reach 0, then sets "close", which makes setValid start
		// checkIconCloseTime.
		while(0 < cache.getCloseRestTime())
		{
			yield return new WaitForSeconds(1.0f);
		}
		
		cache.Status = "close";
		isValid_ = false;
		setValid(true);
	}
	
	private IEnumerator checkIconCloseTime()
	{
		TurfWarBriefCache cache = Singleton<TurfWarBriefCache>.Instance;
		// Waits for the icon-close time to reach 0. The setValid call that follows then sees
		// "close" with no time left and sets isEndTime_.
		while(0 < cache.getIconCloseRestTime())
		{
			yield return new WaitForSeconds(1.0f);
		}
		
		cache.Status = "close";
		isValid_ = false;
		setValid(true);
	}
}
