/*
 * Sale-screen entry for items that only defers to InventoryItem's init. Its loadIcon goes from
 * building id to item id to icon name and logs the building id when no icon name exists. onSelect
 * hands the item to OnSelectedFunc when a handler is present.
 */
using UnityEngine;

public class InventoryItemSaleItem : InventoryItem
{
	override public void init(InventoryItemObject obj, int no, bool isBottomLine)
	{
		base.init(obj, no, isBottomLine);
	}
	
	private void loadIcon(string buildingId) {
		if (null == itemIcon_g) {
			return;
		}
		
		// itemId
		string itemId = Singleton<BuildingsTableAccessor>.Instance.getItemId(buildingId);
		
		// アイコン名取得
		string iconName = Singleton<ItemsTableAccessor>.Instance.getIconName(itemId);
		
		if (null == iconName) {
			Debug.LogError("error: icon name not found " + buildingId);
			return;
		}
		itemIcon_g.load(AssetPathConverter.convertUnity3dUrl(iconName));
	}
    
    private void onSelect() {
        if (null != OnSelectedFunc) {
            OnSelectedFunc(itemObj_);
        }
    }
}
