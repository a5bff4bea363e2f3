/*
 * Drives a child UIProgressBar with exp_ divided by max_; for example, 30 of 120 shows 0.25.
 */
using UnityEngine;

public class BattleProgressController : MonoBehaviour
{
	UIProgressBar		progress_ = null;
	GameObject			emptyProgressBar_ = null;
	
	public	int	exp_ = 0;
	public int	max_ = 100;
	
	public int Exp
	{
		set
		{
			exp_ = value;
			setValue();
		}
		get
		{
			return exp_;
		}
	}
	
	public int Max
	{
		set
		{
			max_ = value;
			setValue();
		}
		get
		{
			return max_;
		}
	}
	
	void Awake()
	{
		progress_ = GetComponentInChildren<UIProgressBar>();
	}
	
	void Update()
	{
		if(null == progress_)
		{
			return;
		}
		
		// This runs once: the first AutoSprite child is hidden and remembered. The ratio is then
		// refreshed every frame, so direct writes to the public fields still show.
		if(null == emptyProgressBar_)
		{
			AutoSprite emptyBarSprite = GetComponentInChildren<AutoSprite>();
			if(null == emptyBarSprite)
			{
				return;
			}

			emptyProgressBar_ = emptyBarSprite.gameObject;
			emptyProgressBar_.SetActiveRecursively(false);
		}
		
		progress_.Value = (float)(exp_)/(float)(max_);
	}
	
	/// <summary>
	/// Lets the Exp and Max setters update the bar at once; it does nothing until Awake has found
	/// the bar.
	/// </summary>
	private void setValue()
	{
		if(null != progress_)
		{
			progress_.Value = (float)(exp_)/(float)(max_);
		}
	}
}
