/*
 * Shows the siege event button from the cached siege data and moves it through open, pause and
 * close as each time runs out. setValid hides all six parts and stops its coroutines when turned
 * off. Otherwise it starts the coroutine for the current Status once and shows the matching parts;
 * when open, the advantage sprite plays the animation named by cache.Advantage. The coroutines
 * poll once a second, change Status and call setValid(true) again. Once set, isEndTime_ ends the
 * event for this button.
 */
using UnityEngine;
using System.Collections;

public class PoliticEventSiegeButton : PoliticEventButton {
	public GameObject advantage_;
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
		GameObject[] objs = new GameObject[6]{ advantage_, base_, result_, makeup_, button_.gameObject, closeTime_.gameObject };
		foreach(GameObject item in objs)
			item.active = false;
	}
	
	/// <summary>
	/// Unlike setValid, this checks only that the cache is present, not its IsValid flag or
	/// remaining time.
	/// </summary>
	protected override bool isOpen()
	{
		// すでに終了しているか
		if(isEndTime_)
			return false;

		// イベント情報が取得できているか		
		if(!Singleton<SiegeBriefDataCache>.Valid)
			return false;
		
		var cache = Singleton<SiegeBriefDataCache>.Instance;
		if(cache == null)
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
		if(!Singleton<SiegeBriefDataCache>.Valid)
			return;
		
		// イベントが開催中か
		if(!Singleton<SiegeBriefDataCache>.Instance.IsValid)
			return;
		
		var cache = Singleton<SiegeBriefDataCache>.Instance;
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
			if(cache.IsFirstTime)
			{
				isEndTime_ = true;
				return;
			}
		}
		
		// Outside the open phase, an icon close time at or below zero ends the event for good.
		if(cache.getIconCloseRestTime() <= 0 && cache.Status != "open")
		{
			isEndTime_ = true;
			return;
		}
		

		// isValid_ keeps a second call from starting a duplicate coroutine; each coroutine clears
		// it before calling back.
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
			if(cache.Status == "open")
			{
				advantage_.active  = true;
				var packedsprite = advantage_.GetComponent<PackedSprite>();
				packedsprite.PlayAnim(cache.Advantage);
			}
			else if(cache.Status == "pause") 
			{
				makeup_.gameObject.active = true;
				var politicMsg = Singleton<PoliticMessageTableAccessor>.Instance;
				string template = politicMsg.getMessage("POLITIC_MSG_EVENT_CLOSE_TIME");
				string time = cache.CloseTime;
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
		var cache = Singleton<SiegeBriefDataCache>.Instance;
		
		while(10 < cache.getEndRestTime())
			yield return new WaitForSeconds(1.0f);
		
		cache.Status = "pause";
		
		isValid_ = false;
		setValid(true);
	}
	
	IEnumerator checkCloseTime()
	{
		var cache = Singleton<SiegeBriefDataCache>.Instance;
		
		// Example: with a close rest time of 3, this returns after about three polls; Status
		// becomes close, and the redisplay starts checkIconCloseTime.
		while(0 < cache.getCloseRestTime())
			yield return new WaitForSeconds(1.0f);
		
		cache.Status = "close";
		
		isValid_ = false;
		setValid(true);
	}
	
	IEnumerator checkIconCloseTime()
	{
		var cache = Singleton<SiegeBriefDataCache>.Instance;
		
		while(0 < cache.getIconCloseRestTime())
			yield return new WaitForSeconds(1.0f);
		
		cache.Status = "close";
		
		isValid_ = false;
		setValid(true);
	}
}
