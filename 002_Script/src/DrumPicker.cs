/*
 * Turns a list of UIButton objects into a vertical, looping drum that scrolls with a one-finger
 * drag. Update raycasts the touch against each button's BoxCollider, and a drag over a button
 * writes a per-frame speed into delta_. UpdateScroll decays that speed into scrollPos_ and steps
 * number_ (the centred index, wrapping modulo the list count) each time scrollPos_ passes one
 * iconSize_. UpdateSprite lays every item out from number_ and scrollPos_, then shrinks and hides
 * items by their distance from the centre. When the finger lifts or leaves the buttons,
 * CancelTouch pushes the drum at a fixed speed either back to the current item or on to the next,
 * and InitScroll settles it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class DrumPicker : MonoBehaviour
{
	/// <summary>
	/// Direction of the last decayed scroll frame; CancelTouch reads it to choose which way to
	/// snap, and it is only cleared by InitScroll.
	/// </summary>
	private enum FLICK_DIR : int
	{
		NONE,
		UP,
		DOWN,
	}

	// * 定数
	private const float DrumSpeedMin_g = 5f;
	private const float DepthThreshold_g = 1f;
	/// <summary>
	/// Per-frame drag moves under 5 pixels are zeroed in Update, so small jitter does not start a
	/// scroll.
	/// </summary>
	private const float DeltaThreshold_g = 5f;

	// * メンバ
	public List<UIButton> menuList_;
	/// <summary>
	/// Used for the touch raycast; Update falls back to Camera.main when this is null.
	/// </summary>
	public Camera camera_;
	/// <summary>
	/// Spacing between items in local units; it is also the largest per-frame drag and the scroll
	/// distance that moves number_ by one.
	/// </summary>
	public int iconSize_;
	/// <summary>
	/// Row count for the layout: rounded-up half bounds the wrap in UpdateSprite, rounded-down half
	/// scales depth and size, so it must be at least 2 to keep that divisor nonzero.
	/// </summary>
	public int visibleNum_;

	private FLICK_DIR dir_;
	private Vector2 oldTouchPos_;
	/// <summary>
	/// Offset from the settled position of number_; the wrap in UpdateScroll keeps it inside
	/// (-iconSize_, iconSize_).
	/// </summary>
	private float scrollPos_;
	/// <summary>
	/// Per-frame scroll speed; UpdateScroll acts only while it is nonzero, and IsScroll reports
	/// that.
	/// </summary>
	private float delta_;
	private int number_;
	/// <summary>
	/// True while CancelTouch has sent the drum back toward the current item instead of on to the
	/// next one.
	/// </summary>
	private bool isReverse_;
	/// <summary>
	/// Per-item flag; disabled items are drawn gray and are never set to NORMAL when selected.
	/// </summary>
	private bool[] disable_;

	void Awake()
	{
		dir_ = FLICK_DIR.NONE;
		scrollPos_ = 0;
		delta_ = 0;
		number_ = 0;
		isReverse_ = false;
		// Sized once from menuList_, so the list must already be filled when Awake runs;
		// SetDisable indexes into this array.
		disable_ = new bool[menuList_.Count];
	}

	void Start()
	{
		Init(number_);
	}

	void Update()
	{
		// Set only when the touch is over some button during the Began, Moved or Stationary phase.
		bool isCollision = false;
		if(camera_ == null)
		{
			camera_ = Camera.main;
		}

		// Frames with no touch or several touches skip input, but UpdateScroll below still runs.
		if(Input.touchCount == 1)
		{
			Touch touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Began ||
				touch.phase == TouchPhase.Moved || 
				touch.phase == TouchPhase.Stationary )
			{
				// Contains判定
				RaycastHit hit = new RaycastHit();
				Ray ray = camera_.ScreenPointToRay((Vector3)touch.position);
				for(int i = 0; i < menuList_.Count; ++i)
				{
					BoxCollider collider = menuList_[i].GetComponent<BoxCollider>();
						
					// The first button whose collider the ray hits within 5000 units ends the
					// search.
					if (collider.Raycast(ray, out hit, 5000.0f))
					{
						isCollision = true;
						break;
					}
				}
			}
			
			if (isCollision)
			{
				if(touch.phase == TouchPhase.Began)
				{
					// A new touch records its start point and clears any speed, which halts a
					// scroll already in progress.
					oldTouchPos_ = touch.position;
					delta_ = 0;
					isReverse_ = false;
				}
				else if(touch.phase == TouchPhase.Moved)
				{
					// Positive when the finger moves up, since screen y grows upward; for example,
					// from y=300 to y=320 gives 20 after the sign flip below.
					delta_ = oldTouchPos_.y - touch.position.y;
					delta_ = -delta_;
					if(delta_ > iconSize_)
					{
						delta_ = iconSize_;
					}
					else if(delta_ < -iconSize_)
					{
						delta_ = -iconSize_;
					}
					else if(Mathf.Abs(delta_) < DeltaThreshold_g)
					{
						delta_ = 0;
					}

					// Storing the position each frame makes delta_ the movement since the last
					// frame, not the whole drag.
					oldTouchPos_ = touch.position;
				}
				else if(touch.phase == TouchPhase.Ended)
				{
					CancelTouch();
				}
			}
			else
			{
				// Reached when the finger is outside every button, and also for Ended and Canceled
				// phases, which skip the raycast above.
				CancelTouch();
			}			
		}

		// Runs every frame whatever the touch state, so a flick keeps decaying and snapping after
		// release.
		UpdateScroll();
	}

	public int Number
	{
		get { return (number_); }
		// Goes through InitScroll, so an out-of-range value is ignored and a valid one resets the
		// scroll and redraws.
		set { InitScroll(value); }
	}

	public void SetDisable(int i)
	{
		// Has no bounds check; the index must be below the count at Awake, and the gray colour
		// appears on the next InitScroll.
		disable_ [i] = true;
	}

	public bool IsScroll
	{
		get { return (delta_ != 0) ? (true) : (false); }
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(int number)
	{
		InitScroll(number);
	}

	/// <summary>
	/// 終了
	/// </summary>
	public void Term()
	{
		// Empties the item list; disable_ keeps its old length.
		menuList_.Clear();
	}

	/// <summary>
	/// Scroll初期化
	/// </summary>
	private void InitScroll(int number)
	{
		// An out-of-range index, including any index on an empty list, leaves all state unchanged.
		if(number < 0 || number >= menuList_.Count)
		{
			return;
		}

		dir_ = FLICK_DIR.NONE;
		scrollPos_ = 0;
		delta_ = 0;
		number_ = number;
		isReverse_ = false;
		
		// Layout runs after scrollPos_ is reset, so the chosen item sits exactly at the centre.
		UpdateSprite();

		for(int i = 0; i < menuList_.Count; ++i)
		{
			// Only the selected, enabled item stays NORMAL and all others are HIDDEN; a disabled
			// selection leaves no item NORMAL.
			if(i == number && !disable_[i])
			{
				menuList_[i].SetControlState( UIButton.CONTROL_STATE.NORMAL );
			}
			else
			{
				menuList_[i].SetControlState( UIButton.CONTROL_STATE.HIDDEN );
			}

			if (!disable_[i])
			{
				menuList_[i].SetColor (Color.white);
				// Each button needs a child named "name" that carries a SpriteText.
				menuList_[i].transform.FindChild ("name").GetComponent<SpriteText> ().SetColor (Color.white);
			} else
			{
				menuList_[i].SetColor (Color.gray);
				menuList_[i].transform.FindChild ("name").GetComponent<SpriteText> ().SetColor (Color.gray);
			}
		}		
	}

	/// <summary>
	/// Scroll更新
	/// </summary>
	private void UpdateScroll()
	{
		// 移動量が無ければReturn
		if(delta_ == 0)
		{
			// Zero speed means the drum is at rest, and the layout is left as it is.
			return;
		}
		
		// Visual表示
		for(int i = 0; i < menuList_.Count; ++i)
		{
			menuList_[i].SetControlState( UIButton.CONTROL_STATE.NORMAL );
			menuList_[i].SetControlState( UIButton.CONTROL_STATE.HIDDEN );
		}
		
		// Revese対応
		if(isReverse_)
		{	
			delta_ = delta_ * 1;
			// In reverse mode the speed stays at ±DrumSpeedMin_g without decay until scrollPos_
			// crosses back over zero; InitScroll then snaps to zero and keeps number_.
			scrollPos_ += delta_;
			if(delta_ > 0)
			{
				if(scrollPos_ >= 0)
				{
					InitScroll(number_);
				}
			}
			else if(delta_ < 0)
			{
				if(scrollPos_ <= 0)
				{
					InitScroll(number_);
				}
			}
		}
		else
		{
			// DELTA値を減衰
			delta_ = delta_ * 0.75f;
			// Each frame removes a quarter of the speed; for example, 40 becomes 30, then 22.5,
			// then 16.875.
			scrollPos_ += delta_;
			
			// DELTA値が変動しなくなる値に変更 -5 ~ 5
			if(delta_ > 0)
			{
				// Recorded so that CancelTouch knows which way the drum was last moving.
				dir_ = FLICK_DIR.UP;
				if(delta_ < DrumSpeedMin_g)
				{
					// The speed never falls below 5, so a started scroll always reaches the next
					// step; for example, 6 decays to 4.5 and is raised back to 5.
					delta_ = DrumSpeedMin_g;
				}
				
				if(scrollPos_ >= iconSize_)
				{
                    // Number
					number_ = (number_ + 1) % menuList_.Count;
				}
			}
			else if(delta_ < 0)
			{
				dir_ = FLICK_DIR.DOWN;
				if(delta_ > -DrumSpeedMin_g)
				{
					delta_ = -DrumSpeedMin_g;
				}
				
				if(Mathf.Abs(scrollPos_) >= iconSize_)
				{
                    // Number
					number_ = (number_ - 1 + menuList_.Count) % menuList_.Count;
				}
			}
			
			// Position初期化 Delta0設定
			if(scrollPos_ <= -iconSize_ || scrollPos_ >= iconSize_)
			{
				// Moving by one icon rebases scrollPos_ onto the new number_, so the screen
				// position stays continuous.
				if(scrollPos_ <= -iconSize_)
				{
					scrollPos_ += iconSize_;
				}
				else if(scrollPos_ >= iconSize_)
				{
					scrollPos_ -= iconSize_;
				}
				
				// The drum stops only once the speed is at the floor; a faster flick carries on to
				// later items.
				if(Mathf.Abs(delta_) <= DrumSpeedMin_g)
				{
					InitScroll(number_);
				}
			}
		}
		
		// Sprite更新
		UpdateSprite();
	}
	
	/// <summary>
	/// スプライトの更新
	/// </summary>
	private void UpdateSprite()
	{
		// Position Update
		Vector3 pos;
		for(int i = 0; i < menuList_.Count; ++i)
		{
			pos = menuList_[i].transform.localPosition;
			// The selected item sits at scrollPos_ and higher indexes go below it; for example,
			// iconSize_ 100 with number_ 2 puts item 0 at y=200.
			pos.y = iconSize_ * number_ - iconSize_ * i + scrollPos_;
			// Items beyond the rounded-up half of visibleNum_ move by the whole list height to the
			// other end so the list loops; for example, with 5 items, iconSize_ 100 and
			// visibleNum_ 5, the bound is 300 and y=400 becomes -100.
			if(pos.y > iconSize_ * ((visibleNum_ + 1) >> 1))
			{
				pos.y -= iconSize_ * menuList_.Count;
			}
			else if(pos.y < -iconSize_ * ((visibleNum_ + 1) >> 1))
			{
				pos.y += iconSize_ * menuList_.Count;
			}

			menuList_[i].transform.localPosition = pos;
		}

		// 奥行きを領域には描画しない
		int menuIndex = number_;
		float scale;
		// Walks the ring starting at number_, handling each item on its own.
		for(int i = 0; i < menuList_.Count; ++i)
		{
			pos = menuList_[menuIndex].transform.localPosition;
			// Depth is 1 at the centre and grows with distance; for example, with iconSize_ 100
			// and visibleNum_ 5 the divisor is 200, so y=200 gives z=2 (shown) and y=300 gives 2.5
			// (hidden).
			pos.z = Mathf.Abs(pos.y) / (iconSize_ * (visibleNum_ >> 1)) + 1;
			if(pos.z < 2.125f)
			{
				menuList_[menuIndex].gameObject.SetActiveRecursively(true);
				// Scale is the cosine of that same ratio in radians, about 0.54 at ratio 1, and y
				// is scaled as well, which pulls outer items toward the centre like a cylinder.
				scale = Mathf.Cos(Mathf.Abs(pos.y) / (iconSize_ * (visibleNum_ >> 1)));
                menuList_[menuIndex].transform.localScale = new Vector3(scale, scale, 1);
				pos.y *= scale;
				menuList_[menuIndex].transform.localPosition = pos;
			}
			else
			{
				menuList_[menuIndex].gameObject.SetActiveRecursively(false);
			}
			menuIndex = (menuIndex + 1) % menuList_.Count;
		}
	}

	/// <summary>
	/// タッチキャンセル
	/// </summary>
	private void CancelTouch()
	{
        // Acts only once a scroll direction has been seen and the drum is stopped; a moving drum
        // is left for UpdateScroll to carry.
        if (dir_ != FLICK_DIR.NONE && delta_ == 0)
        {
            // Less than half an icon from rest goes back, otherwise it goes on; for example, with
            // iconSize_ 100 after an UP scroll, scrollPos_ 30 sets -5 in reverse and 60 sets +5
            // forward.
            if (Mathf.Abs(scrollPos_) < iconSize_ >> 1)
            {
                if (dir_ == FLICK_DIR.UP)
                {
                    delta_ = -DrumSpeedMin_g;
                }
                else if (dir_ == FLICK_DIR.DOWN)
                {
                    delta_ = DrumSpeedMin_g;
                }
                isReverse_ = true;
            }
            else
            {
                if (dir_ == FLICK_DIR.UP)
                {
                    delta_ = DrumSpeedMin_g;
                }
                else if (dir_ == FLICK_DIR.DOWN)
                {
                    delta_ = -DrumSpeedMin_g;
                }
                isReverse_ = false;
            }
        }
	}
}
