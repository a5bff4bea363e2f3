/*
 * Calls OnRepeat again and again while the pointer stays held on this object. A press starts
 * timing only if a UIButton on the same object is enabled; release or exit stops it and zeroes the
 * count.
 */
using UnityEngine;

public class RepeatButton : MonoBehaviour
{
	private bool hold = false;
	private float holdTime = 0f;
	private int repeatCount = 0;
	private float repeatPeriod = 0.4f;

	public int RepeatCount
	{
		get
		{
			return repeatCount;
		}
	}

	public float RepeatPeriod
	{
		get
		{
			return repeatPeriod;
		}
		set
		{
			repeatPeriod = value;
		}
	}

	public virtual void OnRepeat()
	{
	}

	private void Update()
	{
		if (hold)
		{
			holdTime += Time.deltaTime;
			// With the default 0.4 s period, OnRepeat fires once held time passes 0.4 s. The timer
			// then restarts from zero, so the next call comes after another full period.
			if (RepeatPeriod < holdTime)
			{
				OnRepeat();
				repeatCount++;
				holdTime = 0f;
			}
		}
	}

	public void ResetRepeat(bool isHold)
	{
		hold = false;
		holdTime = 0f;
		repeatCount = 0;

		UIButton uiButton = gameObject.GetComponent< UIButton >();
		if (null != uiButton && uiButton.controlIsEnabled == true)
		{
			hold = isHold;
		}
	}

	private void OnMouseDown()
	{
		ResetRepeat(true);
	}

	private void OnMouseUpAsButton()
	{
		ResetRepeat(false);
	}

	private void OnMouseExit()
	{
		ResetRepeat(false);
	}
}
