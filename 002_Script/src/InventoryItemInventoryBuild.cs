/*
 * Shows one building entry in the inventory list. init fills the name and description from the
 * buildings table, builds a child InventoryItemPopup and shows it, then fills grade, level and
 * experience and decides whether placement is allowed. Placement is gated by isAllocate_, which
 * onSelect and the detail window's buy result both need before they pass the item to
 * OnSelectedFunc. createPopup has to run before popup and allocateButton, because it sets popup_g,
 * itemPopup_ and category_, which they read.
 */
using UnityEngine;
using System.Collections;

public class InventoryItemInventoryBuild : InventoryItem
{
    private const int cbt1_evolution_grade_max = 2;	// 進化グレードMax
    
	/** グレード */
	public SpriteText grade_g;
	/** レベル */
	public SpriteText level_g;
	public SpriteText levelMax_g;
    public UIButton allocate_g;	// 配置
    public UIButton allocate2_g;	// 配置のテキスト
	/** 経験値 */
	public ExpObject expObj_g;
    
    private InventoryItemPopup itemPopup_;
    private BuildingCategory category_;
    private bool isAllocate_;
    private int evolutionGradeMax_;
	
	public override void init(InventoryItemObject obj, int no, bool isBottomLine)
	{
		base.init(obj, no, isBottomLine);
        evolutionGradeMax_ = Singleton<DefinesTableAccessor>.Instance.getBuildingGradeCap();
        
        BuildingsTableAccessor bTA = Singleton<BuildingsTableAccessor>.Instance;
        itemName_g.Text = bTA.getName(obj.BuildingTypeId);
        desc_g.Text = bTA.getDesc(obj.BuildingTypeId);
        
        // Besides building the popup, this sets category_, which the placement check in
        // allocateButton depends on.
        createPopup();
        popup(true);
        if (isBottomLine) {
            setBottomLine();        
        }
		
        grade();
        level();
        exp();
        allocateButton();
		
		loadIcon(obj.BuildingTypeId);
	}
	
	/// <summary>
	/// The icon is looked up by the item's ItemId, and buildingId appears only in the error log.
	/// The grade is passed with the load. Nothing is loaded when there is no icon component or no
	/// icon name.
	/// </summary>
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
    /// A tap reaches the list's selection handler only while placement is allowed. Otherwise it
    /// does nothing.
    /// </summary>
    private void onSelect() {
        if (isAllocate_) {
            if (null != OnSelectedFunc) {
                OnSelectedFunc(itemObj_);
            }
        }
    }
    
    /// <summary>
    /// The detail window gets the item and the placement flag as Exec. A buy result from it comes
    /// back through onSelect, so the same gate applies.
    /// </summary>
    private void onDetailName() {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		Hashtable param = new Hashtable() {
			{ "ItemObj", itemObj_ },
			{ "Exec", isAllocate_ },
		};
		ServiceLocator<WindowController>.Instance.create(
														 "InventoryBuildDetailWindow", "build", param,
														 true, false, false, detailWindowCallback
		);
    }
    
    private void grade() {
        grade_g.Text = itemObj_.Grade.ToString();
    }
    
    private void level() {
        // The table's required experience decides the display. A value of 0 means there is no
        // further level, so the max label replaces the level number. Any other value shows the
        // level and hides the max label.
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
    
    /// <summary>
    /// The same required-experience value becomes the bar's maximum, so a building whose table
    /// value is 0 gets Max 0.
    /// </summary>
    private void exp() {
        int needExp = Singleton<LevelUpTableAccessor>.Instance.getNeedExp(itemObj_.LevelupTypeId);
        int exp = itemObj_.Exp;
        
        expObj_g.Max = needExp;
        expObj_g.Exp = exp;
    }
    
    /// <summary>
    /// Placement starts out allowed, and only the trader and castle categories are checked. If the
    /// map already holds a building of that category, placement is turned off. For a trader only
    /// the main button is disabled; for a castle both the button and its text are.
    /// </summary>
    private void allocateButton() {
        isAllocate_ = true;
        if (category_ == BuildingCategory.trader) {
            PoliticMap map = PoliticMap.Instance;
            PoliticBuildingList buildingList = map.BuildingList;
            bool isExist = buildingList.IsExistBuildingCategory(BuildingCategory.trader);
            if (isExist == true) {
                allocate_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                isAllocate_ = false;
            }
        } else if (category_ == BuildingCategory.castle) {
            PoliticMap map = PoliticMap.Instance;
            PoliticBuildingList buildingList = map.BuildingList;
            bool isExist = buildingList.IsExistBuildingCategory(BuildingCategory.castle);
            if (isExist == true) {
                allocate_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                allocate2_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                isAllocate_ = false;
            }
        }
    }
    
    /// <summary>
    /// Returns true only when the buildings table reports the fabric category for the given id.
    /// </summary>
    private bool isFabric(string buildingTypeId) {
        bool ret = false;
        if (Singleton<BuildingsTableAccessor>.Instance.getCategoryType(buildingTypeId) == BuildingCategory.fabric) {
            ret = true;
        }
        return ret;
    }
    
    /// <summary>
    /// Instantiates the popup prefab as a child placed below the entry (local y -93, z -1), caches
    /// the building category and hands the item to the popup's setup.
    /// </summary>
    private void createPopup() {
        popup_g = (GameObject)GameObject.Instantiate(SceneResources.load<GameObject>("InventoryItemPopup"));
        popup_g.transform.parent = transform;

        Vector3 pos = new Vector3(0f, -93f, -1f);
        popup_g.transform.localPosition = pos;
        
        category_ = Singleton<BuildingsTableAccessor>.Instance.getCategoryType(itemObj_.BuildingTypeId);
        
        itemPopup_ = popup_g.GetComponent<InventoryItemPopup>();
        itemPopup_.setup(itemObj_);
    }
    
    /// <summary>
    /// Shows or hides the whole popup tree. Each show refreshes the popup's rows through dispInfo
    /// with the cached category.
    /// </summary>
    public override void popup(bool show)
    {
        popup_g.SetActiveRecursively(show);
        if (show) {
            itemPopup_.dispInfo(category_);
        }
    }
	
	/// <summary>
	/// Only a buy result acts; any other result leaves the entry unchanged.
	/// </summary>
	private void detailWindowCallback(WindowController.WindowResult winResult) {
        if (winResult.id == WindowController.WindowResultId.buy) {
            onSelect();
        }
    }
}
