/*
 * Fills one shop row for a building draft and decides whether it can be bought. base.init sets up
 * the shared row. This class then shows the name, description, stock, icon, a category popup and
 * the cost. The verdict lives in isBuy_: checkResource first sets it true and clears it on low
 * resources or a full building count, then init clears it again for an existing castle or trader
 * or a used-up friend quota. Both the select button and the detail window's buy result go through
 * onSelectButtonClicked, which forwards the item to onSelectedFunc_ only while isBuy_ holds.
 */
using System;
using System.Collections;
using UnityEngine;

public class BuildingsItem : ShopItem
{
	public SpriteText				itemName_g;
	public SpriteText			    possessionNum_g;
	public SpriteText				desc_g;
	public SpriteText               priceTitle2_;

	    /// <summary>
	    /// Popup component made in createPopup and read by popup, so createPopup has to run before
	    /// any popup call.
	    /// </summary>
	    ShopItemPopup               itemPopup_;
	    /// <summary>
	    /// Category of this row's building type, cached in createPopup and handed to the popup's
	    /// dispInfo whenever the popup is shown.
	    /// </summary>
	    BuildingCategory            category_;

	
    public override void init(Int32 no,ShopItemObject itemObj, Boolean isBottomLine, Boolean recommendedFlag)
    {
		base.init(no, itemObj, isBottomLine,recommendedFlag);

        // 価格タイトル
		if (priceTitle2_) {
			priceTitle2_.Text = Singleton<MessageTableAccessor>.Instance.getMessage("SP_MSG_SHOP_PRICE");
		}

        DraftTableAccessor table = Singleton<DraftTableAccessor>.Instance;
        String draftId = itemObj.DraftId;
        itemName_g.Text = table.getName(draftId);
        // 説明
        desc_g.Text = table.getDesc(draftId);

        // Drafts the table marks as not consumed show the infinity message instead of the owned
        // amount, since using them never lowers the stock.
        if (!table.isConsume(draftId))
        {//消費無し
            possessionNum_g.Text = getMessage("infinity");
        }
        else
        {
            possessionNum_g.Text = itemObj.Amount.ToString();
        }
        
        String buildingType= itemObj.BuildingTypeId;
		// This override ignores its table argument, so null is passed.
		loadIcon(null, buildingType);

        //必要素材を取得する
        createPopup();
        // createPopup builds popup_g, itemPopup_ and category_, which popup(true) reads, so this
        // order must stay.
        popup(true);
        if (isBottomLine)
        {
            // 下線
            setBottomLine(); 
        }

        //コストのセット
        BuildingsTableAccessor buildingTbl = Singleton<BuildingsTableAccessor>.Instance;
        setCost(buildingTbl.getCost(buildingType),itemObj.Price);
        // checkResource resets isBuy_ to true before its own checks, so it has to run before the
        // castle and friend checks below or it would re-enable an item those checks block.
        checkResource();

        //拠点施設は購入無効
        if ((checkCastle()) || checkFriend())
        {
            buyButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            buyButton2_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            isBuy_ = false;
        }
	}

    //リソース状況で押せるかどうか判断する
    private void checkResource()
    {
        // Starts from buyable; each failed check disables both buy buttons and clears the flag,
        // and later checks never set it back.
        isBuy_ = true;
        //リソースチェック
        if (!resource_g.isResouces())
        {
            buyButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            buyButton2_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            isBuy_ = false;
        }
        //トータル数ひとつ多くなるか
        UserStatus userStatus = Singleton<UserStatus>.Instance;
        int total = userStatus.TotalBuildingCount;
        int max = userStatus.MaxBuildingCount;
        // Buying adds one building, so a count already at the cap blocks the purchase; with total
        // 20 and max 20 the item is disabled, with 19 it stays enabled.
        if (total >= max)
        {
            buyButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            buyButton2_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            isBuy_ = false;
        }
        resource_g.updateColor();

    }

    void onSelectButtonClicked()
    {
        //購入が可能か再チェック
        if (isBuy_ && onSelectedFunc_ != null)
        { //リターンコールバックを呼ぶ
            onSelectedFunc_(itemObj_);
        }
    }

    void onDetailButtonClicked()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        // The detail window receives the item and the current buy verdict under the Exec key.
        Hashtable data = new Hashtable() {
			{ "ItemObj",itemObj_},
			{ "Exec",isBuy_},

		};

        ServiceLocator<WindowController>.Instance.create("BuildingDetailWindow", "build", data,
                                                               true, false, false, detailWindowCallback);
    }

    void createPopup()
    {
        // ポップアップ
        popup_g = (GameObject)GameObject.Instantiate(SceneResources.load<GameObject>("ShopItemPopup"));
        popup_g.transform.parent = transform;
        // Fixed offset of the popup below this row, in the row's local space because the popup is
        // parented to it first.
        Vector3 pos = new Vector3(0, -93, -1);
        popup_g.transform.localPosition = pos;

        //カテゴリーの取得
        category_ = Singleton<BuildingsTableAccessor>.Instance.getCategoryType(itemObj_.BuildingTypeId);

        itemPopup_ = popup_g.GetComponent<ShopItemPopup>();
        itemPopup_.init(itemObj_); 

    }

    public override void popup(Boolean flag)
    {
        // Shows or hides the whole popup tree; its info is refreshed only when it is being shown.
        popup_g.SetActiveRecursively(flag);
        if (flag)
        {
            itemPopup_.dispInfo(category_);
        }
    }

    // アイコン読み込み
    protected override void loadIcon(ShopItemTableAccessor shopTable, String buildingType)
    {
        // An item with an empty ItemId gets no icon; otherwise the icon name comes from the item
        // table and the grade from the building type.
        if (itemObj_.ItemId == String.Empty) { return; }

        int grade = Singleton<BuildingsTableAccessor>.Instance.getGrade(buildingType);
        String iconName = Singleton<ItemsTableAccessor>.Instance.getIconName(itemObj_.ItemId);
        itemIcon_g.load(AssetPathConverter.convertUnity3dUrl(iconName), grade);
    }

    bool checkFriend() {
        // Only friend-category buildings are limited here: true once the map's friend-building
        // count reaches the limit for the player's clear level, so with a limit of 3 and 3 built
        // it returns true and init disables buying.
        BuildingCategory cateType = Singleton<BuildingsTableAccessor>.Instance.getCategoryType(itemObj_.BuildingTypeId);
        if (cateType == BuildingCategory.friend)
        {
            PoliticMap map = PoliticMap.Instance;
            PoliticBuildingList buildingList = map.BuildingList;
            int myCount = buildingList.getCategoryBuildingCount("friend", -1, -1);
            //クリアレベルを取得
            int clearLevel = Singleton<UserStatus>.Instance.getLevelValue();
            //物々交換の可能な数を取得
            int limitCount = Singleton<FriendCompleteLevelTableAccessor>.Instance.GetLimitCount(clearLevel);
            if (limitCount <= myCount)
            {
                return true;
            }
        }
        return false;
    }

    //既に領地に同じ拠点施設があるかどうか
    bool checkCastle ()
    {
        // Castle and trader may exist only once: true when the map already holds a building of
        // that same category, false for every other category.
        Boolean exists = false;
        //カテゴリーの取得
        BuildingCategory cateType = Singleton<BuildingsTableAccessor>.Instance.getCategoryType(itemObj_.BuildingTypeId);
        if (cateType == BuildingCategory.castle)
        {
            PoliticMap map = PoliticMap.Instance;
            PoliticBuildingList buildingList = map.BuildingList;
            exists = buildingList.IsExistBuildingCategory(BuildingCategory.castle);
        } else if (cateType == BuildingCategory.trader)
        {
            PoliticMap map = PoliticMap.Instance;
            PoliticBuildingList buildingList = map.BuildingList;
            exists = buildingList.IsExistBuildingCategory(BuildingCategory.trader);
        }
        return exists;
    }
    // 建物詳細画面からの呼び戻し
    private void detailWindowCallback (WindowController.WindowResult winResult)
    {
        // Only the buy result from the detail window triggers a purchase attempt; any other result
        // is ignored.
        if (winResult.id == WindowController.WindowResultId.buy)
        {
            onSelectButtonClicked();
        }
    }

}
