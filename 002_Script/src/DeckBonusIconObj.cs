/*
 * An icon that shows its popup text on hover unless mouse events are blocked; PopupOn and PopupOff
 * switch the popup regardless of that flag.
 */
using UnityEngine;

public class DeckBonusIconObj : MonoBehaviour {
	public SpriteText popupText_;

	public string PopupString
	{
		set { popupText_.Text = value; }
	}

	public bool IsMouseEventBlock_;
	public bool IsPopup_;

	void Start() {
		// The popup starts visible only when both flags are set.
		if( !IsMouseEventBlock_ || !IsPopup_ ){
			popupText_.gameObject.SetActiveRecursively(false);
		}
	}

	void OnMouseEnter() {
		if( !IsMouseEventBlock_ ) {
            popupText_.gameObject.SetActiveRecursively(true);
		}
	}

	void OnMouseExit() {
		if( !IsMouseEventBlock_ ) {
			popupText_.gameObject.SetActiveRecursively(false);
		}
	}

	void PopupOn() {
		popupText_.gameObject.SetActiveRecursively(true);
	}

	void PopupOff() {
		popupText_.gameObject.SetActiveRecursively(false);
	}

}
