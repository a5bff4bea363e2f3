/*
 * Press-and-hold stepper button that changes a siege resource amount through its parent_.
 * OnMouseDown starts a press if the button is enabled. While the press lasts, Update adds
 * middleCount_ each time more than 0.4 seconds have passed, and switches to longCount_ after ten
 * repeats. Releasing or leaving the button calls endPress, which adds shortCount_ only if no
 * repeat has fired, so a quick tap adds one short step. The parent sets shortCount_ in
 * vsSetting_SiegeResource.setUp.
 */
using UnityEngine;


public class vsSetting_SiegeAddButton : MonoBehaviour {

	const float longTime = 0.4f ; // 長押し用変数

	public int longCount_;
	public int middleCount_;
	public int shortCount_;

	public vsSetting_SiegeResource parent_;

    private float pressTime_ = 0f ; // 長押し用変数
	private bool isPress = false; // 長押し用変数

	private int addCount = 0;

	UIButton button_;


	void Awake()
	{
        // Adds a ColliderCallbackRepeat that raycasts through the window camera.
        ColliderCallbackRepeat repeatCallback = transform.gameObject.AddComponent<ColliderCallbackRepeat>();
        repeatCallback.RayCamera = GameObject.Find("/ServiceLocatorRoot/WinCamera").GetComponent<Camera>();
	}

	// Use this for initialization
	void Start () {

		button_ = GetComponent<UIButton>();

	}
	
	// Update is called once per frame
	void Update () {
		
		if(!isPress){
			return;
		}
		
		// When the parent disables this button mid-hold, for example because the amount reached
		// its limit, the press is ended here.
		if(!button_.controlIsEnabled){
			endPress();
			return;
		}
		
		// 長押し用
		pressTime_ += Time.deltaTime;
		if( pressTime_ > longTime ){
			// Holding for about 2 seconds fires roughly four repeats of middleCount_. From the
			// eleventh repeat on, each step is longCount_.
			if(addCount<10){
				parent_.addAmount(middleCount_);
			}else{
				parent_.addAmount(longCount_);
			}
			addCount++;
			pressTime_ = 0f;
		}
		
	}

    private void endPress()
    {
        if (!isPress)
        {
            return;
        }

        // A tap with no repeat applies the single short step. After a hold, the repeats already
        // changed the amount, so nothing more is added.
        if(addCount == 0){
			parent_.addAmount(shortCount_);
		}

        isPress = false;
        pressTime_ = 0;
		addCount = 0;
    }

    void OnMouseExit()
    {
        if (!button_.controlIsEnabled)
        {
            return;
        }

		endPress();
    }


    void OnMouseUpAsButton()
    {
        if (!button_.controlIsEnabled)
        {
            return;
        }
        
        endPress();
    }

    void OnMouseDown()
    {
        if (!button_.controlIsEnabled)
        {
			return;
        }

		// Only sets the flag; no amount changes until release or the first repeat.
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        isPress = true;
    }
}
