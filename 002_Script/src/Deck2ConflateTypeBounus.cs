/*
 * Flashes a bonus sprite on a material slot when the material's attribute equals the root card's.
 * setTypeBounus sets the flag and hides the sprite, and Update then blinks the sprite from the
 * frame count.
 */
using UnityEngine;

public class Deck2ConflateTypeBounus : MonoBehaviour {
	public PackedSprite typeBounusSprite_;
	private bool typeBounus_;
	
	void Awake() {
		typeBounus_ = false;
		typeBounusSprite_.gameObject.active = false;
	}
	
	void Start() {
	}
	
	void Update () {
		if( typeBounus_ == false ) {
			return;
		}
		
		// On an 80-frame cycle the sprite shows for 56 frames: frame 200 gives 40 and shows it,
		// frame 230 gives 70 and hides it.
		if( Time.frameCount % 80 < 56 ) {			
			typeBounusSprite_.gameObject.active = true;
		}
		else {
			typeBounusSprite_.gameObject.active = false;
		}
		
	}
	
	public void setTypeBounus( CharacterConflateFablic fablic , CharacterTableAccessor.AttributeType baseType ) {
		if( fablic != null ) {
			CharacterStatus cardSts = ( CharacterStatus )fablic.ParentBase.Status;
			
			if( baseType == cardSts.AttributeType ) {
				typeBounus_ = true;
			}
			else {
				typeBounus_ = false;
			}
		}
		else {
			typeBounus_ = false;
		}
		
		typeBounusSprite_.gameObject.active = false;
	}
}
