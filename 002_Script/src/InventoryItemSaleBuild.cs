/*
 * Shows one building entry on the sale screen, built like the inventory building entry: name,
 * description, a child InventoryItemPopup, grade, level and experience, plus a check icon that
 * mirrors the item's Selected flag. A SellPrice of -1 disables both sell buttons and clears
 * isSell_, which makes onSelect ignore taps. Selecting toggles Selected and then asks
 * OnSelectedFunc, and a false result rolls the selection back. update clears the selection, and
 * equal lets callers find the entry that holds a given item.
 */
using UnityEngine;
using System.Collections;

public class InventoryItemSaleBuild : InventoryItem
{
	/** グレード */
	public SpriteText grade_g;
	/** レベル */
	public SpriteText level_g;
	public SpriteText levelMax_g;
    public UIButton sellButton_g;	/** 売却 */
    public UIButton sellButton2_g;	/** 売却（テキスト用）*/
	/** 経験値 */
	public ExpObject expObj_g;
	/** 選択Icon */
	public PackedSprite selectItem_g;

    private InventoryItemPopup itemPopup_;
    private BuildingCategory category_;
	/// <summary>
	/// Starts true; only init's SellPrice check clears it.
	/// </summary>
	private bool isSell_ = true;
	
	public override void init(InventoryItemObject obj, int no, bool isBottomLine)
	{
		base.init(obj, no, isBottomLine);
		
        // チェック
        selectItem_g.gameObject.active = obj.Selected;
        
        BuildingsTableAccessor bTA = Singleton<BuildingsTableAccessor>.Instance;
        itemName_g.Text = bTA.getName(obj.BuildingTypeId);
        desc_g.Text = bTA.getDesc(obj.BuildingTypeId);
        
        // createPopup must come first, because popup uses the popup_g, itemPopup_ and category_
        // that it sets.
        createPopup();
        popup(true);
        
        if (isBottomLine) {
            setBottomLine();        
        }
		
        grade();
        level();
        exp();
        if (obj.SellPrice == -1) {
            sellButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            sellButton2_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            isSell_ = false;
        }
		loadIcon(obj.BuildingTypeId);
	}
	
	private void grade() {
        grade_g.Text = itemObj_.Grade.ToString();
    }
    
    /// <summary>
    /// Same rule as the inventory entry: a required experience of 0 shows the max label instead of
    /// the level.
    /// </summary>
    private void level() {
        int levelMax = Singleton<LevelUpTableAccessor>.Instance.getNeedExp(itemObj_.LevelupTypeId);
        if (levelMax == 0) {
            levelMax_g.gameObject.active = true;
            level_g.Text = string.Empty;
            level_g.gameObject.active = false;
        } else {
            level_g.Text = itemObj_.Level.ToString();
            levelMax_g.gameObject.active = false;
        }
    }
    
    private void exp() {
        int needExp = Singleton<LevelUpTableAccessor>.Instance.getNeedExp(itemObj_.LevelupTypeId);
        int exp = itemObj_.Exp;
        
        expObj_g.Max = needExp;
        expObj_g.Exp = exp;
    }
	
	private void loadIcon(string buildingId) {
		if (null == itemIcon_g) {
			return;
		}
		string iconName = Singleton<ItemsTableAccessor>.Instance.getIconName(itemObj_.ItemId);
		if (null == iconName) {
			Debug.LogError("error: icon name not found " + buildingId);
			return;
		}
		itemIcon_g.load(AssetPathConverter.convertUnity3dUrl(iconName), itemObj_.Grade);
	}
    
    /// <summary>
    /// Example: an unselected item is toggled to selected and shown checked. If OnSelectedFunc then
    /// returns false, both the flag and the icon go back to unselected. A rejected deselect also
    /// ends unselected.
    /// </summary>
    private void onSelect() {
        if (isSell_ == false) {
            return;
        }
        if (itemObj_.Selected == true) {
            itemObj_.Selected = false;
        } else {
            itemObj_.Selected = true;
        }
        
        selectItem_g.gameObject.active = itemObj_.Selected;
        
        if (null != OnSelectedFunc) {
            bool success = OnSelectedFunc(itemObj_);
            if (!success) {
                itemObj_.Selected = false;
                selectItem_g.gameObject.active = false;
            }
        }
    }
    
    /// <summary>
    /// Clears the selection flag on the item and hides the check icon.
    /// </summary>
    public void update() {
        // チェック
        itemObj_.Selected = false;
        selectItem_g.gameObject.active = itemObj_.Selected;
    }
    
    private void onDetailName() {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        // Exec is true only while the item is not selected. A buy result from the window toggles
        // the selection through onSelect.
        bool exec = itemObj_.Selected == true ? false : true;
		Hashtable param = new Hashtable() {
			{ "ItemObj", itemObj_ },
			{ "Exec", exec },
		};
		ServiceLocator<WindowController>.Instance.create(
														 "InventoryBuildDetailWindow", "shop", param,
														 true, false, false, detailWindowCallback
		);
    }
    
    private void createPopup() {
        popup_g = (GameObject)GameObject.Instantiate(SceneResources.load<GameObject>("InventoryItemPopup"));
        popup_g.transform.parent = transform;

        Vector3 pos = new Vector3(0f, -93f, -1f);
        popup_g.transform.localPosition = pos;
        
        category_ = Singleton<BuildingsTableAccessor>.Instance.getCategoryType(itemObj_.BuildingTypeId);
        
        itemPopup_ = popup_g.GetComponent<InventoryItemPopup>();
        itemPopup_.setup(itemObj_);
    }
    
    public override void popup(bool show)
    {
        popup_g.SetActiveRecursively(show);
        if (show) {
            itemPopup_.dispInfo(category_);
        }
    }
	
	/// <summary>
	/// Only a buy result acts; any other result leaves the selection unchanged.
	/// </summary>
	private void detailWindowCallback(WindowController.WindowResult winResult) {
        if (winResult.id == WindowController.WindowResultId.buy) {
            onSelect();
        }
    }
    
    /// <summary>
    /// Compares by reference, so only the same item object matches, not an item with equal fields.
    /// </summary>
    public bool equal(InventoryItemObject item) {
        return itemObj_ == item;
    }
}
