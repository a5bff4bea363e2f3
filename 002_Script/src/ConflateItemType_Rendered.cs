/*
 * Shows an item type's icon and name. The animation name is the lower-cased type, so ATK plays
 * "atk" and reads message DECK_MSG_CONFLATEITEM_ATKTYPE.
 */
using UnityEngine;

public class ConflateItemType_Rendered : MonoBehaviour {

	public SpriteText itemName_;
	public PackedSprite icon_;

	public void setUp( ConflateItemType.ItemType type ){
		string iconAnimName_ = type.ToString().ToLower();
		// Without a matching animation, both the icon and the name are left unchanged.
		if( icon_.GetAnim( iconAnimName_ ) == null){
			return;
		}
		icon_.PlayAnim(iconAnimName_);
		itemName_.Text = Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_CONFLATEITEM_" + type.ToString() + "TYPE");
	}
}
