/*
 * Dims the view behind a window and can catch clicks there. init attaches the mask to the camera
 * just behind the window and stores the two flags. on and off tint fadeObject's SimpleSprite with
 * maskColor_ or make it transparent. The tint appears only when maskFlag was set. panelObject is
 * the click catcher, kept inactive while operateFlag is set. onMaskClicked calls the callback
 * registered with setMaskCollisionCallback, if one is set.
 */
using UnityEngine;

public class WindowMask : MonoBehaviour {
	
	public GameObject fadeObject;
	public GameObject panelObject;
	private SimpleSprite sp_;
	public Color maskColor_;
	
	private bool maskFlag_ = false;
    private bool operateFlag_ = false;
	
	public bool IsDraw
	{
		get{ return maskFlag_;}
	}

    public bool IsOperate
    {
        get { return operateFlag_; }
    }

    public delegate void MaskCollisionCallback();
    private MaskCollisionCallback maskCollisionCallback_ = null;
	
	// Use this for initialization
	public void init(GameObject targetCamera,GameObject windowObject, bool maskFlag, bool operateFlag)
    {
		// The mask follows the camera, centred on it and 0.1 behind windowObject in z so it renders just
		// behind that window.
		this.transform.parent = targetCamera.transform;

        this.transform.position = new Vector3(targetCamera.transform.position.x,
											  targetCamera.transform.position.y,
											  windowObject.transform.position.z + 0.1f);
		
		maskFlag_     = maskFlag;
        operateFlag_  = operateFlag;

        if (operateFlag_)
        {
            panelObject.SetActive(false);
        }
        else
        {
            panelObject.SetActive(true);
        }

        // The mask starts transparent even when maskFlag is set; on() must be called to show it.
        draw(false);
	}

	
	public void on()
    {
		draw(true);
	}

	
	public void off()
    {
		draw(false);
	}

	
	private void draw(bool flg)
    {
		// The sprite is fetched on the first draw and reused after that.
		if(null == sp_)
        {
            sp_ = fadeObject.GetComponent<SimpleSprite>();
		}
		
		if(flg && maskFlag_){
			sp_.Color=maskColor_;
		}
		else
        {
			sp_.Color=new Color(0f,0f,0f,0f);
		}
	}
	
	// OnWindow中のみ有効
    public void hitOn()
    {
		hit (true);
	}

	
	// 通常状態に戻す
    public void hitOff()
    {
		hit (false);
	}
	
	
    private void hit(bool flg)
    {
        // hitOn has no effect while operateFlag is set, so the panel stays inactive; hitOff
        // deactivates it in every case.
        if (flg && !IsOperate)
        {
            panelObject.SetActive(true);
        }
        else
        {
            panelObject.SetActive(false);
        }
    }

    public void setMaskCollisionCallback(MaskCollisionCallback callback)
    {
        maskCollisionCallback_ = callback;
    }

    // クリック判定点のOnClick送信用コールバック
    private void onMaskClicked()
    {
        if (maskCollisionCallback_ != null)
        {
            maskCollisionCallback_();
        }
    }

}
