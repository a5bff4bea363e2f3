/*
 * Works like the item slot but without a count check. Every hover, press and release shows, nudges
 * and hides the frame, and release passes the stored type to the setUp callback.
 */
using UnityEngine;

public class ConflateItemType : MonoBehaviour {

	public GameObject frameObj_;

	private ItemType type_;

	private Callback callback_;
	public delegate void Callback(ItemType type);

	public void setUp( ItemType type ,Callback callback ){
		type_ = type;
		callback_ = callback;
	}

	void OnMouseEnter(){
		// Puts the frame back on this object, one unit along Vector3.back, which also clears any
		// earlier press offset.
		frameObj_.transform.position = this.transform.position + Vector3.back ;
		frameObj_.SetActiveRecursively(true);
	}
	void OnMouseExit(){
		frameObj_.SetActiveRecursively(false);
	}

	void OnMouseDown(){
		frameObj_.transform.position += Vector3.down * 3f + Vector3.right * 2f;
	}
	void OnMouseUp(){
		frameObj_.SetActiveRecursively(false);
		callback_(type_);
	}

	public enum ItemType{
		NONE = 0,
		ATK,
		DEF,
		INT,
		ALL,
		SKILL,
		RELEASE,
		MAX
	}
}
