/*
 * One cell of the library list, showing an item's name, frame and button, with a loading sprite
 * until loadIcon is called. init records the item and whether its character is in use, and that
 * flag decides the icon tint once the icon arrives. cancel hides the cell and drops the callback,
 * so a later onSelect does nothing.
 */
using UnityEngine;

public class mypageLibraryListItem : MonoBehaviour {
	
	public AsyncLoadSprite itemSp_g;
	public SpriteText name_g;
	public PackedSprite loading_g;
	public UIButton button_g;
	public GameObject itemWaku_;

	private int no_;
	private string itemId_ = string.Empty;
	
	private System.Action<string> callback_;
	private mypageLibrary library_;
	
	private bool use_;

	public void Awake()
	{
	}

	public void init(mypageLibrary library, int no, string itemId, System.Action<string> callback)
	{
		library_ = library;
		itemId_ = itemId;
		no_ = no;
		callback_ = callback;
		
		itemWaku_.gameObject.active = true;
		ItemsTableAccessor itemTable = Singleton<ItemsTableAccessor>.Instance;
		name_g.Text = itemTable.getName(itemId);
		name_g.gameObject.active = true;
		button_g.gameObject.active = true;
		// The icon sprite stays hidden until loadIcon starts a load.
		itemSp_g.gameObject.active = false;

		loading_g.gameObject.active = true;
		string chara_id = Singleton<ItemsTableAccessor>.Instance.getParameterId(itemId_);
		Debug.Log("@ chara(" + no + ") : " + name_g.Text + " : " + chara_id);
		// Read once here. The icon callback later uses it to choose white or the library's
		// grey-out colour.
		use_ = library_.checkUseCharacter(chara_id);
	}
	
	public void loadIcon()
	{
		ItemsTableAccessor tableAccessor = Singleton<ItemsTableAccessor>.Instance;
		string icon = tableAccessor.getIconName(itemId_);
		// Items with no icon name keep the icon hidden and load nothing.
		if(icon == string.Empty) {
			return;
		}
		itemSp_g.gameObject.active = true;
		itemSp_g.load(AssetPathConverter.convertUnity3dUrl(icon), 1, delegate() {
				// use していないキャラクターは、グレーアウトにする
				if(use_) {
					itemSp_g.MainColor = Color.white;
				}
				else {
					itemSp_g.MainColor = library_.notUsedColor_g;
				}
				itemSp_g.renderer.enabled = true;
			});
	}
	
	public void cancel()
	{
		itemWaku_.gameObject.active = false;
		// The callback is cleared below, so a press after cancel reports no selection.
		itemSp_g.clear();
		name_g.gameObject.active = false;
		loading_g.gameObject.active = false;
		button_g.gameObject.active = false;
		callback_ = null;
	}
	
	private void onSelect()
	{
		// Reports this cell's item id to whoever supplied the callback in init.
		if(callback_ != null) {
			callback_(itemId_);
		}
	}
}
