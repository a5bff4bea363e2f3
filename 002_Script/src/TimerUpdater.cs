/*
 * Creates each Timer on its own child GameObject, polls it every frame, and destroys it once its
 * callback has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimerUpdater : MonoBehaviour
{
	private List<Timer> timerList_ = new List<Timer>();

	public bool IsActive { set; get; }

	void Start()
	{
		IsActive = true;
	}

	void Update()
	{
		if (IsActive == false)
		{
			return;
		}

		// Walks backward so removing an entry does not shift the indices still to be visited.
		for (int i = timerList_.Count - 1; i >= 0 ; --i)
		{
			if(timerList_[i].step())
			{
				Timer timer = timerList_[i];
				timerList_.Remove(timer);
				Destroy(timer.gameObject);
			}
		}
	}
	
	public Timer play(float seconds, Timer.Callback callback)
	{
		//とりあえず毎回適当な位置にタイマーを生やす
		Timer newTimer = new GameObject(typeof(Timer).Name).AddComponent<Timer>();
		newTimer.transform.parent = transform;

		//再生開始
		newTimer.play(seconds, callback);

		//リストに登録
		timerList_.Add(newTimer);
		
		return newTimer;
	}
	
	public void deleteTimer(Timer timer)
	{
		// Timers not in the list are left untouched and are not destroyed here.
		if(timerList_.Contains(timer) == false)
		{
			return;
		}
		timerList_.Remove(timer);

		if(timer != null)
			Destroy(timer.gameObject);
	}

}
