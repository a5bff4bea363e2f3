/*
 * List button that shows a title and, when pressed, passes its index to a callback and closes the
 * SortFilterRoot on its parent. init sets index, title and callback together.
 */
using UnityEngine;
using System;

public class mypageItemButton : MonoBehaviour
{
	public SpriteText titleText_g;
	public UIButton button_g;
	private Action<int> onButtonClickedCallback_;
	/// <summary>
	/// Stays -1 until init.
	/// </summary>
	private int no_ = -1;

	public string SetText
	{
		set
		{
			titleText_g.Text = value;
		}
	}

	public Action<int> OnButtonClickedCallback
	{
		set
		{
			onButtonClickedCallback_ = value;
		}
	}

	public Color SetTextColor
	{
		set
		{
			titleText_g.color = value;
		}
	}

	public UIButton.CONTROL_STATE SetButtonState
	{
		set
		{
			button_g.SetControlState(value);
		}
	}

	public void init(int no, string name, Action<int> callback)
	{
		no_ = no;
		SetText = name;
		OnButtonClickedCallback = callback;
	}

    private void onButtonClicked()
    {
        // Without a callback a press does nothing; with one, the parent must carry a
        // SortFilterRoot.
        if (onButtonClickedCallback_ != null)
        {
			onButtonClickedCallback_(no_);
			SortFilterRoot root = this.gameObject.transform.parent.GetComponent<SortFilterRoot>();
			root.onClose();
        }
    }
}
