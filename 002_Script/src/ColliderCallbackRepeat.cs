/*
 * Turns the first screen touch into mouse-style messages on this object. A raycast from the touch
 * decides whether the touch began on this object; if so, OnMouseDown is sent, then
 * OnMouseUpAsButton if the touch is still over the object when lifted. bTouch_ carries that press
 * between frames, Update polls every frame, and OnMouseExit ends each press.
 */
using UnityEngine;

public class ColliderCallbackRepeat : MonoBehaviour {

	Camera camera_;

	bool bTouch_;
	void Awake()
	{
		camera_ = null;
	}

	// Use this for initialization
	void Start()
	{
		bTouch_ = false;
	}

	// Update is called once per frame
	void Update () 
	{
		CheckTouch();
	}

	public Camera RayCamera
	{
		get{ return camera_; }
		set{ camera_ = value; }
	}
	
	public bool IsBlock{ get; set; }

	Ray rayCalc(Touch touch)
	{
		Vector2 touchPos = touch.position;

		// Falls back to the main camera while RayCamera is unset.
		Ray ray_ = (RayCamera==null) ? Camera.main.ScreenPointToRay(touchPos) : RayCamera.ScreenPointToRay(touchPos);

		return ray_;
	}

	protected virtual void CheckTouch()
	{
		// Only a BoxCollider enables touch handling. Blocking input or losing the touch ends an
		// active press with a single OnMouseExit.
		if (IsBlock || (0 >= Input.touchCount) || (null == gameObject.GetComponent<BoxCollider>()))
		{
			if (bTouch_)
			{
				transform.gameObject.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
				bTouch_ = false;
			}
			return;
		}
		Touch touch = Input.GetTouch(0);
		
		switch (touch.phase)
		{
		case TouchPhase.Began:
		{
			bTouch_ = false;
			RaycastHit hit = new RaycastHit();
			Ray ray_ = rayCalc(touch);
			
			if (Physics.Raycast(ray_, out hit))
			{
				if (hit.transform == transform)
				{
					hit.transform.gameObject.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
					bTouch_ = true;
				}
			}
		}
			break;
		case TouchPhase.Ended:
		{
			if (bTouch_)
			{
				RaycastHit hit = new RaycastHit();
				Ray ray_ = rayCalc(touch);		
				if (Physics.Raycast(ray_, out hit))
				{
					if (hit.transform == transform)
					{
						hit.transform.gameObject.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
					}
				}
				bTouch_ = false;				
			}
			// OnMouseExit is sent on every release, whether or not a press was active.
			transform.gameObject.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
		}
			break;
		case TouchPhase.Moved:
		{
			if (bTouch_)
			{
				RaycastHit hit = new RaycastHit();
				Ray ray_ = rayCalc(touch);
				if (Physics.Raycast(ray_, out hit))
				{
					// Sliding onto another collider cancels the press, so the release sends no
					// OnMouseUpAsButton. Sliding over empty space keeps the press.
					if (hit.transform != transform)
					{
						bTouch_ = false;
					}
				}
			}			
		}
			break;
		case TouchPhase.Stationary:
		case TouchPhase.Canceled:
		default:
			break;
		}
		return ;
	}
}
