using UnityEngine;

public class DeckTacticsSaleCountButton : MonoBehaviour
{
	/// <summary>
	/// Hold time in seconds between each repeat step while the button is pressed.
	/// </summary>
	private const float longTime = 0.6f;	// Press the button until the elapsed time to determine the long press state

	public DeckSaleTacticsObj parentObj_;
	public int sCount_;	// Amount added on a single press
	public int mCount_;	// Amount added per step on a long press (medium)
	public int lCount_;	// Amount added per step on a long press (large)

	private PackedSprite sprite_;

	private bool isPress_ = false;
	private float pressTime_;
	private int addCount_ = 0;

	private bool isEnable_ = true;

	void Awake()
	{
		sprite_		= GetComponent<PackedSprite>();
	}
	void OnEnable()
	{
		// Clears a press left over from when the object was disabled, so no repeat runs on return.
		if(isPress_)
		{
			isPress_ = false;
			sprite_.PlayAnim(0);
		}
		
		pressTime_ = 0f;
	}

	void OnMouseEnter()
	{
		if(isEnable_)
			sprite_.PlayAnim("over");
	}

	void OnMouseExit()
	{
		if(isEnable_)
		{
			sprite_.PlayAnim("normal");
			isPress_	= false;
			addCount_	= 0;
		}
		
		pressTime_ = 0f;
	}

	void OnMouseDown()
	{
		if(isEnable_)
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			sprite_.PlayAnim("active");
			isPress_		= true;
			// A single press adds sCount_ right away; repeats start only in Update.
			parentObj_.addAmount(sCount_);
		}
	}

	// When the button is released
	void OnMouseUp()
	{
		if(isEnable_)
		{
			sprite_.PlayAnim("over");
			isPress_	= false;
			addCount_	= 0;
		}
		
		pressTime_ = 0f;
	}

	void Update()
	{
		if(isPress_ == false) return;
		
		pressTime_ += UnityEngine.Time.deltaTime;
		// After the time you press until is greater than a certain time, and increases the medium and large
		// When you press extended   It will be a long button presses setting   Press the button long so that the value is large
		if(pressTime_ > longTime)
		{
			// The first 10 repeats add mCount_ and later ones add lCount_, so with the 0.6 s step
			// the large step starts after about 6.6 s.
			if(addCount_ >= 10)
				parentObj_.addAmount(lCount_);
			else
				parentObj_.addAmount(mCount_);
			
			// The timer restarts after each step, giving one step per 0.6 s.
			pressTime_ = 0f;
			addCount_++;
		}
	}

	public void setEnable(bool enable)
	{
		if(enable)
		{
			isEnable_	= true;
			collider.enabled = true;
			
			sprite_.PlayAnim("normal");
		}
		else
		{
			isEnable_	= false;
			// Disabling also stops a repeat that is already running.
			isPress_	= false;
			collider.enabled = false;
			
			sprite_.PlayAnim("disable");
		}
	}
}
