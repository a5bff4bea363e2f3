/*
 * Shows and hides a popup by press-and-hold. OnMouseDown and OnMouseExit messages set bHold_, and
 * Update times the hold; past pressAndHoldTime_ it sends methodToInvokeOn_ once. After release, it
 * sends methodToInvokeOff_ once enterEventTime_ seconds have passed. A static list of live
 * instances lets an opening popup close every other instance with the same groupNo_.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ColliderPressAndHoldToEnter : MonoBehaviour {

	public int groupNo_;

	/// <summary>
	/// Filled in Awake and emptied in OnDestroy, so it holds only live instances.
	/// </summary>
	static List<ColliderPressAndHoldToEnter> PopUpComponent_g = new List<ColliderPressAndHoldToEnter>();

	public float pressAndHoldTime_;
	public string methodToInvokeOn_ = string.Empty;
	public string methodToInvokeOff_ = string.Empty;
	
	public float enterEventTime_ = 1f;
	
	bool bGroupOn_;
	bool bHold_;
	bool bPopup_;
	float releaseTime_;
	float holdTime_;

	void Start()
	{
		bHold_ = false;
		bPopup_ = false;

		releaseTime_ = 0f;
		holdTime_ = 0f;
	}
	
	// Update is called per frame
	void Update()
	{
		if (bHold_)
		{
			releaseTime_ =0f;
			holdTime_ += Time.deltaTime;
			if (holdTime_ > pressAndHoldTime_)
			{
				// Called every frame while held past the threshold, but the !bPopup_ check in
				// IsVisible sends the On message only once. For example, with pressAndHoldTime_
				// 0.5 it fires on the first frame after 0.5 s of holding.
				IsVisible(true);
			}
		}
		else
		{
			holdTime_ =0f;
			releaseTime_ += Time.deltaTime;
			if (bPopup_ && releaseTime_ > enterEventTime_)
			{
				IsVisible(false);
			}
		}
	}
	void Awake()
	{
		PopUpComponent_g.Add(this);
	}

	void OnDestroy()
	{
		PopUpComponent_g.Remove(this);
	}

	void OnMouseDown()
	{
		if (!bHold_)
		{
			bHold_ = true;
			bGroupOn_ = true;
		}
	}
	
	void OnMouseExit()
	{
		if (bHold_)
		{
			bHold_ = false;
		}
	}

	public void IsVisible(bool bVisible)
	{
		if (bVisible)
		{
			if (!bPopup_ && bGroupOn_)
			{
				if (methodToInvokeOn_.Length > 0)
				{
					gameObject.SendMessage(methodToInvokeOn_, SendMessageOptions.DontRequireReceiver);
				}

				notifyOther(false);
			}
		}
		else
		{
			if (bPopup_ && (0 < methodToInvokeOff_.Length))
			{
				gameObject.SendMessage(methodToInvokeOff_, SendMessageOptions.DontRequireReceiver);
			}
			// Clearing bGroupOn_ means a closed popup, including one closed by a group neighbour,
			// can only reopen after a new OnMouseDown.
			bGroupOn_ = false;
			bHold_ = false;
		}
		bPopup_ = bVisible;
	}

	void notifyOther(bool bPopup)
	{
		foreach (ColliderPressAndHoldToEnter other_iter in PopUpComponent_g)
		{
			if ((other_iter.groupNo_ == groupNo_) && (!System.Object.ReferenceEquals(other_iter, this)))
			{
				other_iter.IsVisible(false);
			}
		}
	}
}
