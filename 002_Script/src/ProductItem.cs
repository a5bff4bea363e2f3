/*
 * Fills one product cell of the product shop: name, cost, description, icon, and a popup showing
 * how long the product stays available and the amount of one reward. init runs the base ShopItem
 * setup first, then builds the popup and decides whether the item can be bought. That decision,
 * kept in isBuy_, gates the selection callback. The popup text and the reward amount both come
 * from the products table, keyed by the product id of the ShopItemObject.
 */
using UnityEngine;
using System;

// 商品屋アイテム処理.
public class ProductItem : ShopItem
{

    public SpriteText popupInterval_g = null ;  // ポップアップ表示：ボタン表示秒数.
    public SpriteText itemName_g = null ;  // ポップアップ表示：商品名.
    public SpriteText description_g = null;
    public AsyncLoadSprite icon_;
	public Transform popupResourceParent_g;

    private string rewardId_ ;

    /// <summary>
    /// 初期化.
    /// </summary>
    /// <param name='no'>
    /// アイテム番号.
    /// </param>
    /// <param name='itemObj'>
    /// 商品情報.
    /// </param>
    public override void init(int no, ShopItemObject itemObj, bool isBottomLine, bool isRecommendedFlag )
    {
        // ベースクラスの初期化処理を行い、残りは子クラスで初期化処理を実施
        base.init(no, itemObj, isBottomLine, isRecommendedFlag);
        ProductsTableAccessor productTable = Singleton<ProductsTableAccessor>.Instance;

        itemName_g.Text = Singleton<ItemsTableAccessor>.Instance.getName(itemObj.ItemId);
        // Cost is the type-to-amount table from ProductsTableAccessor.getCost, which is null when
        // the product id has no row.
        this.setCost(productTable.getCost(itemObj.ProductId), -1);
        this.description_g.Text = productTable.getName(itemObj.ProductId);

        if( isBottomLine ){
            this.setBottomLine();
        }

        createPopup();
        popup(true);
        isBuy_ = true ;
        // When the player lacks the resources, both buy buttons are disabled and isBuy_ is
        // cleared, so onSelectButtonClicked ignores clicks.
        if (this.resource_g.isResouces() == false)
        {
            buyButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            buyButton2_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            isBuy_ = false;
        }

        // This override takes the icon from the item id rather than from a table; items with an
        // empty item id load no icon.
        loadIcon( null, itemObj.ProductId );
    }

    //--------------------------------------------------
    // コールバック.
    //--------------------------------------------------
    /// <summary>
    /// 選択ボタン押下時処理.
    /// </summary>
    private void onSelectButtonClicked()
    {
        // Only buyable items play the select sound and hand their ShopItemObject to the selection
        // callback, if one was set.
        if (isBuy_)
        {
        	ServiceLocator<SoundPlayer>.Instance.sePlay("se069");	// 選択したときのSE
            if( onSelectedFunc_ != null ){
                onSelectedFunc_(itemObj_);
            }
        }
    }

    /// <summary>
    /// 詳細表示ボタン押下時処理.
    /// </summary>
    private void onDetailButtonClicked()
    {
    }

    /// <summary>
    /// ポップアップ作成.
    /// </summary>
    private void createPopup()
    {
		// 挿入オブジェクトを作成.
		GameObject resourcePrefab = SceneResources.load<GameObject>("ShopItemResource");

        MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
        ProductsTableAccessor productTable = Singleton<ProductsTableAccessor>.Instance;

		int dueInterval = productTable.getDueInterval(itemObj_.ProductId);
        string format = string.Empty;
        // The interval is split into minutes and leftover seconds: 150 gives "2"+SHOP_MSG_MIN
        // followed by "30"+SHOP_MSG_SEC, 60 gives only the minute part, and 0 leaves the text
        // empty.
        if( dueInterval >= 60 ){
            // 商品アイテムの表示期間(分)
            format += (dueInterval / 60).ToString() + messageTable.getMessage("SHOP_MSG_MIN");
        }
        dueInterval = dueInterval % 60;
        if( 0 != dueInterval ){
            // 商品アイテムの表示期間(秒)
            format += dueInterval.ToString() + messageTable.getMessage("SHOP_MSG_SEC");
        }
        popupInterval_g.Text = format;
        
		// リワードテーブル取得.
		rewardId_ = productTable.getRewardId(itemObj_.ProductId);
        // Products without a reward id stop here, so no resource widget is added to the popup.
        if (string.Empty == rewardId_)
        {
            return;
        }
		// Only the reward at index 1 is shown in the popup.
		RewardTableAccessor.RewardData reward = Singleton<RewardTableAccessor>.Instance.getReward( rewardId_, 1);
		// ショップアイテムはアイテムのみ対象
		if (reward.itemId.StartsWith("item"))
		{
            // 量を抽選.
            int amount = 0;
            // Rewards whose id starts with item15_ take a fixed amount from the item's damage
            // value; other items are rolled by UserStatus.calcAmount from the item's grade and
            // level and the reward's min and max counts.
            if (reward.itemId.StartsWith("item15_"))
            {
                // わかば、えびちゃん用の取得量
                amount = Singleton<ItemsTableAccessor>.Instance.getDamageValue(reward.itemId);
            }
            else
            {
                amount = Singleton<UserStatus>.Instance.calcAmount(itemObj_.Grade, itemObj_.Level, reward.countMin, reward.countMax);
            }
            // The resource widget is parented under popupResourceParent_g and placed at a fixed
            // local offset slightly in front of it.
            GameObject resource = (GameObject)GameObject.Instantiate(resourcePrefab);
            resource.transform.parent = this.popupResourceParent_g;
            resource.transform.localPosition = new Vector3(-6.0f , 0.0f, -0.1f);
			ShopItemResource resourceScript = resource.GetComponent<ShopItemResource>();
            resourceScript.Amount = amount;
			UserStatus userStatus = Singleton<UserStatus>.Instance;
			string key = userStatus.convItemIdToResourceKey(reward.itemId);
			// Ids that map to "none" keep the widget's default icon but still show the amount.
			if(key != "none")
			{
				resourceScript.setIcon( key );
			}
		}
    }

    /// <summary>
    /// ポップアップ表示.
    /// </summary>
    /// <param name='flag'>
    /// true:表示 / false:非表示.
    /// </param>
    public override void popup(bool flag)
    {
        // SetActiveRecursively switches the popup and all its children on or off together.
        popup_g.SetActiveRecursively(flag);
    }

    private int getReward(string rewardId, int no, ShopItemResource script)
    {
        RewardTableAccessor rewardTable = Singleton<RewardTableAccessor>.Instance;
        
        int amount = -1;
        RewardTableAccessor.RewardData reward = rewardTable.getReward(rewardId, no);
		// ショップアイテムはアイテムのみ対象
		if (reward.itemId.StartsWith("item"))
		{
            // 量を抽選.
            if (reward.itemId.StartsWith("item15_"))
            {
                // わかば、えびちゃん用の取得量
                amount = Singleton<ItemsTableAccessor>.Instance.getDamageValue(reward.itemId);
            }
            else
            {
                amount = Singleton<UserStatus>.Instance.calcAmount(Singleton<BuildingsTableAccessor>.Instance.getGrade(itemObj_.BuildingTypeId), 1, reward.countMin, reward.countMax);
            }
			UserStatus userStatus = Singleton<UserStatus>.Instance;
			string key = userStatus.convItemIdToResourceKey(reward.itemId);
			if(key != "none")
			{
                if( script != null ){
    				script.setIcon( key );
                }
			}
		}
        return amount;
    }
    
    //--------------------------------------------------
    protected override void loadIcon( ShopItemTableAccessor shopTable, string productId )
    {
        if( String.Empty == itemObj_.ItemId )
        {
            return;
        }

        string iconName = Singleton<ItemsTableAccessor>.Instance.getIconName(itemObj_.ItemId);
        
        icon_.load( AssetPathConverter.convertUnity3dUrl(iconName) );
    }

}
