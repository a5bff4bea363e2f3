// Stand-in for the EZ GUI plug-in: AutoSpriteBase, the sprite that plays frame animations
// (PackedSprite, AutoSprite), and its animation record. No atlas data is here: an animation is
// known by name or index once played, has one frame unless set to a later one, and runs at
// the set frame rate; when it passes its last frame it ends and the complete delegate fires.
using System.Collections.Generic;
using UnityEngine;

public class AnimationEx
{
	public string name;
	internal int frameCount = 1;
	public AnimationEx (string name) { this.name = name; }
}

public delegate void SpriteAnimCompleteDelegate (SpriteBase sprite);

public class AutoSpriteBase : SpriteBase
{
	protected List<AnimationEx> animations = new List<AnimationEx> ();
	protected AnimationEx curAnim;
	protected int curFrame;
	protected float framerate = 30f, frameTime;
	protected bool animating;
	protected SpriteAnimCompleteDelegate animCompleteDelegate;

	public AnimationEx GetAnim (string name)
	{
		foreach (AnimationEx a in animations)
			if (a.name == name) return a;
		return null;
	}

	public AnimationEx GetCurAnim () { return curAnim; }

	public override int GetStateIndex (string stateName)
	{
		return animations.IndexOf (GetAnim (stateName));
	}

	AnimationEx Anim (int index)
	{
		while (animations.Count <= index) animations.Add (new AnimationEx (animations.Count.ToString ()));
		return animations[index];
	}

	public void PlayAnim (AnimationEx anim) { PlayAnim (anim, 0); }
	public void PlayAnim (AnimationEx anim, int frame)
	{
		if (anim == null) return;
		if (!animations.Contains (anim)) animations.Add (anim);
		curAnim = anim;
		animating = true;
		frameTime = 0f;
		SetCurFrame (frame);
	}
	public void PlayAnim (int index) { PlayAnim (Anim (index), 0); }
	public void PlayAnim (int index, int frame) { PlayAnim (Anim (index), frame); }
	public void PlayAnim (string name) { PlayAnim (GetAnim (name) ?? new AnimationEx (name), 0); }

	// plays the animation unless it is already playing
	public void DoAnim (int index) { if (curAnim != Anim (index) || !animating) PlayAnim (index); }
	public void DoAnim (string name) { if (curAnim == null || curAnim.name != name || !animating) PlayAnim (name); }

	public void StopAnim ()
	{
		animating = false;
		curFrame = 0;
	}
	public void PauseAnim () { animating = false; }

	public void SetCurFrame (int index)
	{
		if (curAnim == null) return;
		if (curAnim.frameCount <= index) curAnim.frameCount = index + 1;
		curFrame = index;
	}

	public void SetFramerate (float fps) { framerate = fps; }

	public void SetAnimCompleteDelegate (SpriteAnimCompleteDelegate del) { animCompleteDelegate = del; }

	protected virtual void Update ()
	{
		if (!animating || framerate <= 0f) return;
		frameTime += Time.deltaTime;
		while (animating && frameTime >= 1f / framerate) {
			frameTime -= 1f / framerate;
			if (++curFrame < curAnim.frameCount) continue;
			curFrame = curAnim.frameCount - 1;
			animating = false;
			if (animCompleteDelegate != null) animCompleteDelegate (this);
		}
	}
}

public class PackedSprite : AutoSpriteBase { }

public class AutoSprite : AutoSpriteBase { }
