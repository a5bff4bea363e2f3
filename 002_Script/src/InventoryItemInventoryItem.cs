/*
 * Inventory entry for a usable item. init reads the name from the potion table, the description
 * from the items table and the category from the potion table, then update sets the count and
 * whether use is allowed. Using goes through a confirm dialog, then PoliticItemInventory.useItem
 * with an amount of 1. The result callback writes the new count into the item, refreshes the entry
 * and reports the remaining amount through CallbackIteUse.
 */
using UnityEngine;
using System.Collections;

public class InventoryItemInventoryItem : InventoryItem
{
	public SpriteText  posessionNum_g;	/** 所持数 */
    public UIButton useButton_g;	// 使用する
    public UIButton useButton2_g;	// 使用するのテキスト
	public SpriteText possessionTitle_;	// 所持数
    public delegate void ItemUseCallback(int amount);
    /// <summary>
    /// Called after each use with the remaining amount, or with 0 when the inventory returned no
    /// parameter.
    /// </summary>
    public ItemUseCallback CallbackIteUse {get;set;}
	
	private PotionTableAccessor.PotionTableObject potionObj_;
	private ItemCategory category_;	// 種別
    private bool isUse_;
	
	override public void init(InventoryItemObject obj, int no, bool isBottomLine)
	{
		base.init(obj, no, isBottomLine);
		
        MessageTableAccessor msgTA = Singleton<MessageTableAccessor>.Instance;
        // The possession title label is optional and is only filled when it is assigned.
        if (possessionTitle_) possessionTitle_.Text = msgTA.getMessage("SYSTEM_MSG_NUMPOSSESIONS");
        
		PotionTableAccessor potionTable = Singleton<PotionTableAccessor>.Instance;
		potionObj_ = potionTable.getPotionObject(obj.PotionId);
		itemName_g.Text = potionObj_.name;
		
        desc_g.Text = Singleton<ItemsTableAccessor>.Instance.getDesc(itemObj_.ItemId);
		
        category_ = potionTable.getCategory(obj.PotionId);
        
        update();
        
        popup(true);
		
		loadIcon(itemObj_.ItemId);
	}
    
    /// <summary>
    /// isUse_ is reset to true on each call. It is then cleared, and both buttons are disabled,
    /// when the count is 0 or the category is one of the listed kinds. For example, a doping item
    /// with 5 left still cannot be used from here.
    /// </summary>
    private void update() {
        isUse_ = true;
        posessionNum_g.Text = itemObj_.Amount.ToString();
        if (itemObj_.Amount == 0 || category_ == ItemCategory.doping || category_ == ItemCategory.skill || 
            category_ == ItemCategory.gradeup || category_ == ItemCategory.inheritskill || 
            category_ == ItemCategory.key || category_ == ItemCategory.dopingRemove || 
            category_ == ItemCategory.buildingFabric
        ) {
            useButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            useButton2_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            isUse_ = false;
        }
    }
		
	/// <summary>
	/// Left empty because item entries have no popup to show.
	/// </summary>
	public override void popup(bool show)
	{
	}
    
	private void loadIcon(string itemId) {
		// アイコン名取得
		string iconName = Singleton<ItemsTableAccessor>.Instance.getIconName(itemId);
		
		if (null == iconName) {
			Debug.LogError("error: icon name not found " + itemId);
			return;
		}
		itemIcon_g.load(AssetPathConverter.convertUnity3dUrl(iconName));
	}
    
    //	選択
    private void onSelect() {
        if (isUse_) {
            // The confirm text is the item name in brackets followed by the table message. It is
            // only built and shown while use is allowed.
            string msg = "[ " + itemName_g.Text + " ] " + Singleton<MessageTableAccessor>.Instance.getMessage("INVENTORY_MSG_CONFIRM_USE_ITEM");
            ServiceLocator<WindowController>.Instance.createMessageWindowAS(
                                                                          msg, true, false, false, confirmUseItemCallback
            );
        }
    }
    
    private void confirmUseItemCallback(WindowController.WindowResult result) {
        if (result.id == WindowController.WindowResultId.ok) {
            ServiceLocator<PoliticItemInventory>.Instance.useItem(itemObj_.PotionId, 1, callbackUseItem);
        }
    }
    
    /// <summary>
    /// A null parameter is treated as nothing left, so the count becomes 0 and update disables use.
    /// </summary>
    private void callbackUseItem(PoliticItemParameter param) {
        int amount = 0;
        if (param != null) amount = param.Amount;
        itemObj_.Amount = amount;
        update();
        
        if (CallbackIteUse != null) CallbackIteUse(amount);
    }
    
    /// <summary>
    /// Passes the category as text and the use flag so the detail window knows whether it may offer
    /// use. An ok result re-enters onSelect and its confirm dialog.
    /// </summary>
    private void onDetailName() {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		Hashtable param = new Hashtable() {
			{ "ItemObj", itemObj_ },
			{ "category", category_.ToString()},
			{ "Exec", isUse_ },
		};
		ServiceLocator<WindowController>.Instance.create(
														 "ItemDetailWindow", "shop", param,
														 true, false, false, detailNameCallback
		);
    }
    
    private void detailNameCallback(WindowController.WindowResult result) {
        if (result.id == WindowController.WindowResultId.ok) {
            onSelect();
        }
    }
}
