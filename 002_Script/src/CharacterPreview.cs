/*
 * Shows a hover highlight over the character preview. A click opens the deck scene's info view and
 * plays a sound.
 */
using UnityEngine;

public class CharacterPreview : MonoBehaviour {
	
	public PackedSprite overSprite_;
	DeckScene deck_;

	void Start() {
		overSprite_.gameObject.active = false;
		deck_ = FindObjectOfType(typeof(DeckScene)) as DeckScene;
	}

	void OnEnable() {
		// Clears any highlight left over from before the object was disabled.
		overSprite_.gameObject.active = false;
	}

	void OnMouseEnter(){
		overSprite_.gameObject.active = true;
	}
	void OnMouseExit(){
		overSprite_.gameObject.active = false;
	}

	void OnMouseDown() {
		deck_.goInfo();
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}
}
