/*
 * A list button that shows a title, passes its number to a callback when clicked, and then closes
 * the parent SortFilterRoot.
 */
using UnityEngine;
using System;

public class mypageCommonItemButton : MonoBehaviour {
	
	public SpriteText		titleText_g;
	public UIButton			button_g;

	private Action<int>		onButtonClickedCallback_;
	/// <summary>
	/// Stays -1 until init assigns the real number.
	/// </summary>
	private int				no_ = -1;

	/// =======================================================
	/// 定義
	/// ========================================================
	public	string	SetText {
		set
		{
			titleText_g.Text = value;
		}
	}

	public Action<int> OnButtonClickedCallback
	{
		set { onButtonClickedCallback_ = value; }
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
		set { button_g.SetControlState(value); }
	}

	/// =======================================================
	/// 初期化
	/// ========================================================

	public void init(int no, string name, Action<int> callback)
	{
		no_ = no;
		SetText = name;
		OnButtonClickedCallback = callback;
	}

	/// =======================================================
	/// イベント
	/// ========================================================
	private void onButtonClicked()
	{
		// With no callback set, a click does nothing, not even closing. The parent must carry a
		// SortFilterRoot; otherwise GetComponent returns null and the onClose call throws.
		if (onButtonClickedCallback_ != null)
		{
			onButtonClickedCallback_(no_);
			SortFilterRoot baseroot = transform.parent.GetComponent<SortFilterRoot>();
			baseroot.onClose();
		}
	}
}
