/*
 * Turns the first touch into OnMouseDown and OnMouseUp messages, sent to the object hit by a ray
 * from the camera. This lets handlers written for the mouse also work for touch. CheckTouch runs
 * every frame from Update, handles only touch index 0 in its Began and Ended phases, and does
 * nothing while the window mask button is active.
 */
using UnityEngine;


public class TouchChecker : MonoBehaviour {
	void Start () {
	}
	
	void Update() {
        CheckTouch();
    }

    /// <summary>
    /// Virtual so subclasses can change how touches are handled.
    /// </summary>
    protected virtual void CheckTouch()
    {
        // With no touch there is nothing to do this frame.
        if (Input.touchCount <= 0)
        {
            return;
        }

        // シングルタップかどうかの判定
        Touch touch = Input.GetTouch(0);

        // Began maps to OnMouseDown and Ended to OnMouseUp; other phases are ignored.
        if (touch.phase == TouchPhase.Began)
        {
            if (!IsDispMessageWindow())
            {
                Vector2 vec = touch.position;
                RaycastHit hit = new RaycastHit();
                // Falls back to Camera.current when there is no main camera.
                Ray ray = (null != Camera.main) ? Camera.main.ScreenPointToRay(vec) : new Ray();
                if (null == Camera.main)
                {
                    ray = Camera.current.ScreenPointToRay(vec);
                }
                if (Physics.Raycast(ray, out hit))
                {
                    // Uses SendMessage's default options, under which Unity logs an error if the
                    // hit object has no OnMouseDown handler.
                    hit.transform.gameObject.SendMessage("OnMouseDown");
                }
            }
        }
        else if(touch.phase == TouchPhase.Ended)
        {
            if (!IsDispMessageWindow())
            {
                Vector2 vec = touch.position;
                RaycastHit hit = new RaycastHit();
                Ray ray = (null != Camera.main) ? Camera.main.ScreenPointToRay(vec) : new Ray();
                if (null == Camera.main)
                {
                    ray = Camera.current.ScreenPointToRay(vec);
                }
                if (Physics.Raycast(ray, out hit))
                {
                    hit.transform.gameObject.SendMessage("OnMouseUp");
                }
            }
        }
    }

    /// <summary>
    /// True while the window mask button is active, which means a message window covers the screen
    /// and touches must not reach the scene.
    /// </summary>
    private bool IsDispMessageWindow()
    {
        GameObject winCameraObject = null;

        // WinCameraObject is dereferenced here, so it must exist before the first touch.
        winCameraObject = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.gameObject;

        if (null != winCameraObject)
        {
            WindowMaskPanel maskPanel = winCameraObject.GetComponentInChildren<WindowMaskPanel>();

            if (null != maskPanel)
            {
                UIButton maskButton = maskPanel.panelObject.GetComponent<UIButton>();
                // An inactive mask button counts as no window.
                if (null != maskButton && maskButton.gameObject.active == true)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
