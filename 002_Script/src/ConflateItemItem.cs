/*
 * Makes an item slot clickable while its count is above zero. Hover shows a frame over the slot,
 * press nudges the frame down and right, and release hides the frame and reports the item type
 * through the callback given to setUp, which must run before any click.
 */
using UnityEngine;

public class ConflateItemItem : MonoBehaviour {
	
	public SpriteText potionNum_;

	int amount_;
	ItemType type_;
	Callback callback_;

	public delegate void Callback(ItemType type);

	public GameObject frameObj_;

	public void setUp( ItemType type ,int amount , Callback callback ){
		type_ = type;
		potionNum_.Text = amount.ToString();
		amount_ = amount;
		callback_ = callback;
	}
	
	void OnMouseEnter(){
		if(amount_ > 0){
			frameObj_.transform.position = this.transform.position + Vector3.back ;
			frameObj_.SetActiveRecursively(true);
		}
	}
	void OnMouseExit(){
		if(amount_ > 0){
			frameObj_.SetActiveRecursively(false);
		}
	}
	
	void OnMouseDown(){
		if(amount_ > 0){
			// Moves the frame 3 down and 2 right as a pressed look; the next hover puts it back.
			frameObj_.transform.position += Vector3.down * 3f + Vector3.right * 2f;
		}
	}
	void OnMouseUp(){
		if(amount_ > 0){
			frameObj_.SetActiveRecursively(false);
			callback_(type_);
		}
	}

	public enum ItemType{
		NONE = 0,
		ITEM1,
		ITEM2,
		ITEM3,
		ITEM4,
		ITEM5
	}
}
