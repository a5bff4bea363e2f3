/*
 * Plays a level-up effect. Start hides all sprites, then shows them one at a time after delay_ and
 * fades each from opaque to clear over time_ before destroying it. It destroys itself after the
 * last sprite, or as soon as a fade ends while IsSkip_ is set.
 */
using System.Collections;
using UnityEngine;

public class PoliticLevelUpEffect : MonoBehaviour
{
	delegate void Callback();

	public PackedSprite[] sprites_;
	public float time_;
	public float delay_;
	private Color startColor_;
	private Color endColor_;
	public bool IsSkip_;
	private float passedTime;
	
	void Awake()
	{
		startColor_ = new Color(1.0f,1.0f,1.0f,1.0f);
		endColor_ = new Color(1.0f,1.0f,1.0f,0.0f);
	}
	
	void Start()
	{
		foreach(PackedSprite sprite in sprites_)
		{
			sprite.gameObject.SetActiveRecursively(false);
		}
		StartCoroutine(waitForFade(time_, delay_, 0));
		ServiceLocator<SoundPlayer>.Instance.sePlay("se014");
	}
	
	IEnumerator waitForFade(float time, float delay, int index)
	{	
		yield return new WaitForSeconds(delay);
		sprites_[index].gameObject.SetActiveRecursively(true);
		StartCoroutine(doFade(sprites_[index], time, ()=>
		{
			Destroy(sprites_[index].gameObject);
			// IsSkip_ is checked only when a fade finishes, so the current sprite always completes
			// its fade.
			if(index == sprites_.Length - 1 || IsSkip_)
			{
				Destroy(this.gameObject);
			}
			else
			{
				StartCoroutine(waitForFade(time, delay, index + 1));
			}
		}));
	}
	
	IEnumerator doFade(PackedSprite sprite, float time, Callback callback)
	{
		do
		{
			passedTime += Time.deltaTime;
			// passedTime is a shared field; at time 0.5 and passedTime 0.25 the alpha is 0.5. It
			// is reset after the callback, which is in time because the next fade first waits out
			// its delay.
			sprite.Color = Color.Lerp(startColor_, endColor_, passedTime/time);
			yield return null;
		}while(passedTime <= time);
		callback.Invoke();
		passedTime = 0;
	}
}
