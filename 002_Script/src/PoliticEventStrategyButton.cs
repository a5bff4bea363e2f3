/*
 * Shows the strategy event button from the cached strategy data and moves it through open, pause
 * and close. setValid hides every part and stops its coroutines when turned off. Otherwise it
 * starts one coroutine for the current Status and shows the matching parts; the pause phase shows
 * the close time in a message template. Each coroutine polls once a second, moves Status on and
 * calls setValid(true) to enter the next phase.
 */
using UnityEngine;
using System.Collections;

public class PoliticEventStrategyButton : PoliticEventButton {
	public GameObject		base_;
	public GameObject		makeup_;
	public GameObject		result_;
	public UIButton			button_;
	public SpriteText		closeTime_;
		
	private bool isValid_;
	private bool isEndTime_;
	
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
		GameObject[] objs = new GameObject[5]{ base_, result_, makeup_, button_.gameObject, closeTime_.gameObject };
		foreach(GameObject item in objs)
			item.active = false;
	}
	
	// イベント開催中かどうか？
	protected override bool isOpen()
	{
		// すでに終了しているか
		if(isEndTime_)
			return false;

		// イベント情報が取得できているか		
		if(!Singleton<StrategyDataCache>.Valid)
			return false;
		
		// イベントが開催中か
		if(!Singleton<StrategyDataCache>.Instance.IsValid)
			return false;

		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
		
		// An open event within 10 seconds of its end reports closed, the same margin checkEndTime
		// uses to switch to pause.
		if(cache.Status == "open" && cache.getEndRestTime() <= 10)
			return false;
		
		return true;
	}
	
	protected override void setValid(bool valid)
	{	
		setAllDisable();
		
		if(!valid)
		{
			StopCoroutine("checkEndTime");
			StopCoroutine("checkCloseTime");
			StopCoroutine("checkIconCloseTime");
			isValid_ = false;
		}
		
		if(!valid || isEndTime_)
			return;
		
		// イベント情報が取得できているか		
		if(!Singleton<StrategyDataCache>.Valid)
			return;
		
		// イベントが開催中か
		if(!Singleton<StrategyDataCache>.Instance.IsValid)
			return;
		
		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
		Debug.Log ("time:" + cache.getEndRestTime());
		if(cache.Status == "open")
		{
			if(cache.getEndRestTime() <= 10)
			{
				isEndTime_ = true;
				return;
			}
		}
		else
		{
			// For pause and close, IsFirstTime ends the event at once instead of showing it.
			if(cache.IsFirstTime)
			{
				isEndTime_ = true;
				return;
			}
		}
		
		if(cache.getIconCloseRestTime() <= 0 && cache.Status != "open")
		{
			isEndTime_ = true;
			return;
		}
		

		if(!isValid_)
		{
			if(cache.Status == "open")
				StartCoroutine("checkEndTime");
			else if(cache.Status == "pause")
				StartCoroutine("checkCloseTime");
			else if(cache.Status == "close")
				StartCoroutine("checkIconCloseTime");
			
			isValid_ = true;
		}
		
		if(!cache.IsFirstTime)
		{
			if(cache.Status == "pause") 
			{
				makeup_.gameObject.active = true;
				PoliticMessageTableAccessor politicMsg = Singleton<PoliticMessageTableAccessor>.Instance;
				string template = politicMsg.getMessage("POLITIC_MSG_EVENT_CLOSE_TIME");
				string time = cache.CloseTime;
				// CloseTime is passed as format argument 0 of the message template.
				template = string.Format(template, time);
				closeTime_.Text = template;
				closeTime_.gameObject.active = true;
			}
			else if(cache.Status == "close")
				result_.gameObject.active = true;
		}
		        
		button_.gameObject.active	= true;
        base_.gameObject.active		= true;
	}
	

	IEnumerator checkEndTime()
	{
		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
		
		while(10 < cache.getEndRestTime())
			yield return new WaitForSeconds(1.0f);
		
		cache.Status = "pause";
		
		isValid_ = false;
		setValid(true);
	}
	
	IEnumerator checkCloseTime()
	{
		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
		
		while(0 < cache.getCloseRestTime())
			yield return new WaitForSeconds(1.0f);
		
		cache.Status = "close";
		
		isValid_ = false;
		setValid(true);
	}
	
	IEnumerator checkIconCloseTime()
	{
		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
		
		// When this reaches 0, the redisplay finds the icon close time at or below 0 outside open
		// and sets isEndTime_, ending the chain.
		while(0 < cache.getIconCloseRestTime())
			yield return new WaitForSeconds(1.0f);
		
		cache.Status = "close";
		
		isValid_ = false;
		setValid(true);
	}
}
