/*
 * Relays mouse down, enter and exit on this object's collider to notifyObject_ by SendMessage,
 * using configurable method names and passing this GameObject. Each frame it also checks for a
 * first touch in its Began phase. If that touch raycasts onto this transform, it sends OnMouseDown
 * to this object, so touches take the same relay path. IsBlock suppresses only the touch path.
 */
using UnityEngine;

public class ColliderCallback : MonoBehaviour {
	public GameObject notifyObject_ = null;
	public string cbMouseDown_ = "onMouseDown";
	public string cbMouseEnter_ = "onMouseEnter";
	public string cbMouseExit_ = "onMouseExit";
	
	private void OnMouseDown() {
		if(gameObject.active && null != notifyObject_) {
			notifyObject_.SendMessage(cbMouseDown_, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	private void OnMouseEnter() {
		if(gameObject.active && null != notifyObject_) {
			notifyObject_.SendMessage(cbMouseEnter_, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	private void OnMouseExit() {
		if(gameObject.active && null != notifyObject_) {
			notifyObject_.SendMessage(cbMouseExit_, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public bool IsBlock { get; set; }
	
	protected virtual void CheckTouch() {
		
		// Needs a BoxCollider here and at least one touch; only touch 0 is read.
		if(IsBlock || Input.touchCount <= 0 || gameObject.GetComponent<BoxCollider>() == null) {
			return;
		}
		
		Touch t = Input.GetTouch(0);
		
		if(t.phase == TouchPhase.Began) {
			Vector2 tapPoint = t.position;
			
			RaycastHit hit = new RaycastHit();
			Ray ray;
			// Falls back to Camera.current when no camera is tagged as main.
			if (Camera.main == null) {
				ray = Camera.current.ScreenPointToRay(tapPoint);
			}
			else {
				ray = Camera.main.ScreenPointToRay(tapPoint);
			}
			
			if(Physics.Raycast(ray,out hit) && hit.transform == transform) {
				hit.transform.gameObject.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
			}
		}
		
	}
	
	
	private void Update() {
		CheckTouch();
	}
}
