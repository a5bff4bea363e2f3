/*
 * Shows a countdown in a SpriteText. play starts a TimerUpdater timer and parents the object to
 * the given transform. Update writes the remaining whole seconds each frame. When the timer fires,
 * the object destroys itself, and OnDestroy deletes the timer.
 */
using UnityEngine;

public class PoliticTimer : MonoBehaviour
{
	protected Timer timer_ = null;
	protected SpriteText spriteText_ = null;

	void Awake()
	{
		spriteText_ = GetComponent<SpriteText>();
	}

	void Start()
	{
		Vector3 position = new Vector3(0f, 0f, -1000f);
		position = transform.parent.TransformPoint(position);
		transform.position = position;
	}
	
	void Update()
	{
		if(timer_ == null)
		{
			return;
		}

		int sec = (int)timer_.RemainingTime;
		spriteText_.Text = "sec = " + sec.ToString();
	}

	public void play(int sec, Transform in_transform, Timer.Callback func)
	{
		// A zero duration starts no timer, so Update keeps returning early.
		if(0 == sec)
		{
			return;
		}

		Timer.Callback callback = func;
		// The destroy runs after the caller's callback in the multicast chain.
		callback += () => {
			DestroyObject(gameObject);
		};
		spriteText_.Text = "sec = " + sec.ToString();
		spriteText_.Hide(true);
		TimerUpdater timerUpdater = ServiceLocator<TimerUpdater>.Instance;
		timer_ = timerUpdater.play(sec, callback);
		transform.parent = in_transform;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
	}

	void OnDestroy()
	{
		ServiceLocator<TimerUpdater>.Instance.deleteTimer(timer_);
	}
}
