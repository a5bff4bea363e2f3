/*
 * Cycles through states, one UIButton per state: only the button for the current state is active,
 * and clicking it advances to the next state and wraps around.
 */
using UnityEngine;

public class ToggleButton : MonoBehaviour
{	
	public UIButton[] buttons_;

	public delegate void Callback(int state);
	private Callback callback_;
	public void setCallback(Callback callback)
	{
		callback_ = callback;
	}

    void Awake()
	{
		foreach(UIButton button in buttons_)
		{
			// UIButton calls the method by this name, so renaming onPushButton breaks the link.
			button.methodToInvoke = "onPushButton";
			button.scriptWithMethodToInvoke = this;
		}

		setState(0);
		Valid = true;
	}
	
	public int State
	{
		get
		{
			return state_;
		}

		set
		{
			// Unlike setState, this setter ignores changes while invalid or when the value is
			// unchanged, so the callback fires only on a real change.
			if(Valid == false || state_ == value)
			{
				return;
			}
			setState(value);
		}
	}

	public void setState(int state)
	{
		state_ = state;

		foreach(UIButton button in buttons_)
		{
			button.gameObject.SetActiveRecursively(false);
		}

		buttons_[state_].gameObject.SetActiveRecursively(true);

		if(callback_ != null)
		{
			callback_(state);
		}
	}

	public bool Valid
	{
		get
		{
			return valid_;
		}

		set
		{
			valid_ = value;
			
			// Does nothing while state_ does not index a button, for example at -1 before the
			// first setState.
			if(buttons_.Length <= state_ || state_ < 0 )
			{
				return;
			}

			UIButton button = buttons_[state_];
			if(valid_)
			{
				button.controlIsEnabled = true;
				button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			}
			else
			{
				button.controlIsEnabled = false;
				button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			}
		}
	}

	private void onPushButton()
	{
		if(!Valid || buttons_.Length == 0)
		{
			return;
		}
		// Example: with 3 buttons, state 2 becomes 0.
		int state = (State + 1) % buttons_.Length;
		State = state;
	}



	int state_ = -1;
	bool valid_ = true;
}
