/*
 * Sale-screen entry for other goods that adds nothing to InventoryItem's init. loadIcon resolves a
 * building id through its item id to an icon name and loads it, logging and stopping when no name
 * is found. onSelect passes the item to OnSelectedFunc if one is set.
 */
using UnityEngine;

public class InventoryItemSaleEtc : InventoryItem
{
	public override void init(InventoryItemObject obj, int no, bool isBottomLine)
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
