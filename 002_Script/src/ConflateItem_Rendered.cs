/*
 * Shows an item's name at once and loads its icon asynchronously from the converted asset URL,
 * passing the caller's callback to the loader.
 */
using UnityEngine;

public class ConflateItem_Rendered : MonoBehaviour {

	public SpriteText nameText_;
	public AsyncLoadSprite icon_;
	
	public void setUp( string name ,string itemId ,AsyncLoadSprite.Callback callback ){
		icon_.load(AssetPathConverter.convertUnity3dUrl(itemId) ,1 ,callback );
		nameText_.Text = name;
	}
}
