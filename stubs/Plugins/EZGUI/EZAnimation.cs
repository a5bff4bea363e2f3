// Stand-in for the EZ GUI plug-in: EZAnimation, a timed change run by EZAnimator (made on first
// use) frame by frame; FadeSpriteAlpha and FadeTextAlpha take a sprite's or a text's colour from
// one colour to another, then call the done delegate. SpriteAnimationPump is the object that
// drives sprite animations (here each sprite steps its own).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs colour fades frame by frame: Do queues a fade on the EZAnimator, found or made on first
/// use, whose Update steps each one with the frame time and drops it when Step returns false, once
/// delay and duration have run and the done delegate has fired, or at once when its sprite or text
/// is gone.
/// </summary>
public abstract class EZAnimation
{
	public enum ANIM_MODE { To }

	public delegate float Interpolator (float time, float start, float delta, float duration);
	public delegate void CompletionDelegate (EZAnimation anim);

	public static float linear (float time, float start, float delta, float duration)
	{
		return duration <= 0f ? start + delta : start + delta * time / duration;
	}

	Color begin, dest;
	Interpolator interp;
	float duration, delay, elapsed;
	CompletionDelegate startDel, doneDel;

	protected abstract void Apply (Color c);
	protected abstract bool Alive ();

	protected void Run (Color b, Color d, Interpolator i, float dur, float del, CompletionDelegate startDelegate, CompletionDelegate doneDelegate)
	{
		begin = b;
		dest = d;
		interp = i;
		duration = dur;
		delay = del;
		startDel = startDelegate;
		doneDel = doneDelegate;
		EZAnimator.instance.animations.Add (this);
	}

	// one frame; false once finished
	internal bool Step (float dt)
	{
		if (!Alive ()) return false;
		if (elapsed <= 0f && delay <= 0f && startDel != null) { startDel (this); startDel = null; }
		if (delay > 0f) { delay -= dt; return true; }
		elapsed = Mathf.Min (elapsed + dt, duration);
		Apply (new Color (interp (elapsed, begin.r, dest.r - begin.r, duration), interp (elapsed, begin.g, dest.g - begin.g, duration),
			interp (elapsed, begin.b, dest.b - begin.b, duration), interp (elapsed, begin.a, dest.a - begin.a, duration)));
		if (elapsed < duration) return true;
		if (doneDel != null) doneDel (this);
		return false;
	}
}

public class FadeSpriteAlpha : EZAnimation
{
	SpriteRoot sprite;

	public static FadeSpriteAlpha Do (SpriteRoot sprite, ANIM_MODE mode, Color begin, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate doneDel)
	{
		FadeSpriteAlpha a = new FadeSpriteAlpha { sprite = sprite };
		a.Run (begin, dest, interp, dur, delay, startDel, doneDel);
		return a;
	}

	protected override void Apply (Color c) { sprite.SetColor (c); }
	protected override bool Alive () { return sprite != null; }
}

public class FadeTextAlpha : EZAnimation
{
	SpriteText text;

	public static FadeTextAlpha Do (SpriteText text, ANIM_MODE mode, Color begin, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate doneDel)
	{
		FadeTextAlpha a = new FadeTextAlpha { text = text };
		a.Run (begin, dest, interp, dur, delay, startDel, doneDel);
		return a;
	}

	protected override void Apply (Color c) { text.SetColor (c); }
	protected override bool Alive () { return text != null; }
}

public class EZAnimator : MonoBehaviour
{
	static EZAnimator me;
	internal List<EZAnimation> animations = new List<EZAnimation> ();

	public static EZAnimator instance {
		get {
			if (me == null) me = (EZAnimator)FindObjectOfType (typeof (EZAnimator));
			if (me == null) me = new GameObject ("EZAnimator").AddComponent<EZAnimator> ();
			return me;
		}
	}

	void Update ()
	{
		foreach (EZAnimation a in animations.ToArray ())
			if (!a.Step (Time.deltaTime)) animations.Remove (a);
	}
}

public class SpriteAnimationPump : MonoBehaviour { }
