/*
 * Pages through a list by keeping the index of its first visible entry and passing each new index
 * to a registered delegate. ViewMax, ListMax and the delegate must be set before any paging call.
 * Start must have run first, because it fetches the sound player that every paging method uses.
 * Start also places the two buttons according to the screen layout type. Button states change only
 * in setButton and reset, never inside the paging methods themselves.
 */
using UnityEngine;

public class RaidBossPageButton : MonoBehaviour
{
	public delegate void changePage(int firstindex);

	public UIButton prevButton_;
	public UIButton nextButton_;
	
	/// <summary>
	/// Starts at 0. prevPage clamps it at 0, while nextPage and lastPage set it to at most listMax_
	/// - viewMax_.
	/// </summary>
	int firstViewIndex_;
	
	SoundPlayer soundPlayer_;
	changePage changeFunc_;
	
	int viewMax_;
	int listMax_;
	
	public void setChangePageDelegate(changePage func)
	{
		changeFunc_ = func;
	}
	
	public int ViewMax {
		set {
			this.viewMax_ = value;
		}
	}
	
	public int ListMax {
		set {
			this.listMax_ = value;
		}
	}
	
	const int PrevPosYLow_g = 110;
	const int PrevPosYMid_g = 95;
	const int NextPosYLow_g = -116;
	const int NextPosYMid_g = -271;
	
	void Start ()
	{
		if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
		{
			prevButton_.transform.localPosition = new Vector3(0, PrevPosYLow_g, -1);
			nextButton_.transform.localPosition = new Vector3(0, NextPosYLow_g, -1);
		}
		else
		{
			prevButton_.transform.localPosition = new Vector3(0, PrevPosYMid_g, -1);
			nextButton_.transform.localPosition = new Vector3(0, NextPosYMid_g, -1);
		}
		
		soundPlayer_ = ServiceLocator<SoundPlayer>.Instance;
	}
	
	public void setButton()
	{
		prevButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		nextButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		
		// Only one button can be disabled at a time. At index 0 the prev button is disabled and
		// the next button stays enabled, even when the list fits on one page.
		if(firstViewIndex_ == 0)
			prevButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		else if(firstViewIndex_ >= listMax_ - viewMax_)
			nextButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
	}
	
	public void reset()
	{
		firstViewIndex_ = 0;
		setButton();
	}

	// 最初のボスを表示
	public void firstPage()
	{
		soundPlayer_.sePlay("se005");
		firstViewIndex_ = 0;
		changeFunc_(0);
	}
	
	// 前のボスを表示
	public void prevPage()
	{
		soundPlayer_.sePlay("se005");
		
		firstViewIndex_ -= viewMax_;
		
		// Example: with viewMax 5 at index 3, the index becomes -2 and is clamped to 0.
		if(firstViewIndex_ < 0)
			firstViewIndex_ = 0;
		
		changeFunc_(firstViewIndex_);
	}

	// 次のボスを表示
	public void nextPage()
	{
		soundPlayer_.sePlay("se005");
		
		firstViewIndex_ += viewMax_;

		// Clamps to the last full page. With listMax 12 and viewMax 5, index 5 steps to 10; since
		// 10 >= 7 it is set to 7, which shows entries 7 to 11.
		if (firstViewIndex_ >= listMax_ - viewMax_)
		{
			firstViewIndex_ = listMax_ - viewMax_;
		}
		
		changeFunc_(firstViewIndex_);
	}
	
	// 最後のボスを表示
	public void lastPage()
	{
		soundPlayer_.sePlay("se005");
		firstViewIndex_ = listMax_ - viewMax_;
		changeFunc_(firstViewIndex_);
	}
}
