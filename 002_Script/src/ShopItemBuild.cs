/*
 * Shop entry for a building draft that carries out purchases. init sets the badge and the costs.
 * It disables buying when the player cannot pay, already owns 99 or more, or the item is locked.
 * It then fills the texts and the draft and building type ids, creates and shows an info popup,
 * and loads the icon. The select button opens the sale window, and the detail window's buy result
 * routes back to it. saleWindowResult queues the purchase and, on success, updates resources, adds
 * the bought count and notifies the UpdateDraft callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class ShopItemBuild : ShopItem
{
    /// <summary>
    /// Receives the item, its draft id and whether the purchase was buy-to-build.
    /// </summary>
    public delegate void UpdateDraftCallback(ShopItemObject itemObj, string buildId, bool isBuild);

    private ShopItemBuild.UpdateDraftCallback updateDraftCallback_ = null;

    public SpriteText shopItemName_g;

    public SpriteText brief_g;

    public SpriteText posessionNum_g;

    /// <summary>
    /// Building category cached by createPopup and passed to the popup each time it is shown.
    /// </summary>
    private BuildingCategory category_;

    private ShopItemPopup itemPopup_;

    public ShopItemBuild.UpdateDraftCallback UpdateDraft
    {
        set { this.updateDraftCallback_ = value; }
    }

    public override void init(int no, ShopItemObject itemObj, bool isBottomLine, bool isRecommended)
    {
        base.init(no, itemObj, isBottomLine, isRecommended);

        ShopItemTableAccessor shopTable = Singleton<ShopItemTableAccessor>.Instance;

        // 市場チェックにより、新アイテム状態を設定（※isRecommendedと被らないように！）
        this.isSale_ = shopTable.isNew(itemObj.ShopItemId);

        // NEW,SALEのアニメ
        setAttention(this.itemObj_.IsNewBuyable, this.isSale_, this.itemObj_.IsInSaleState);

        this.setCost(shopTable.getCosts(itemObj.ShopItemId), itemObj.Price);
        // checkResource sets isBuy_ back to true before testing, so the 99 cap and the lock check
        // must follow it. Run earlier, they would leave isBuy_ true while the buttons stayed
        // disabled.
        checkResource();
        checkDraftAmount();
        if (itemObj.State == "lock") {
            buyButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            buyButton2_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            this.isBuy_ = false;
        }

        this.shopItemName_g.Text = Singleton<ItemsTableAccessor>.Instance.getName(itemObj.ItemId);

        this.brief_g.Text = shopTable.getBrief(itemObj.ShopItemId);

        // DraftId is the item's parameter id; addDraft later passes it to the UpdateDraft
        // callback.
        itemObj_.DraftId =
            Singleton<ItemsTableAccessor>.Instance.getParameterId(itemObj.ItemId);

        itemObj_.BuildingTypeId = this.convItemIdToBuildId(itemObj.ItemId);

        this.posessionNum_g.Text = itemObj.Amount.ToString();

        // ポップアップをインスタンシエート
        this.createPopup();
        // createPopup must run before this, because the popup override reads the component and the
        // category that createPopup stores.
        this.popup(true);

        // Store専用
        if (true == isBottomLine) {
            this.setBottomLine();
        }

        // アイコン読み込み
        // 城は外部参照しているので処理を分ける
        if (shopTable.getClassBuildingType(itemObj.ShopItemId) == BuildingCategory.castle) {
            // Castle icons are looked up by item id in the item table instead of through loadIcon.
            string iconName = Singleton<ItemsTableAccessor>.Instance.getIconName(itemObj.ItemId);
            this.itemIcon_g.load(AssetPathConverter.convertUnity3dUrl(iconName));
        }
        else {
            loadIcon(shopTable, itemObj.ShopItemId);
        }
    }

    private void onSelectButtonClicked()
    {
        // Does nothing while the shared flag is set or the item is not buyable. The parent object
        // must carry a ShopWindow.
        if (ShopItem.isValidate_g) {
            return;
        }
        if (this.isBuy_) {
            ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

            ShopWindow shop = transform.parent.GetComponent<ShopWindow>();
            shop.minoOyajiVoice(NavigatorVoiceTableAccessor.VoiceScene.EventStart);

            // The sale window receives the item and a countable buy type, and it reports back to
            // saleWindowResult.
            Hashtable hash = new Hashtable();
            hash.Add("ShopItemObject", itemObj_);
            hash.Add("buyType", "countable");

            ServiceLocator<WindowController>.Instance.create("ShopSaleWindow", "Build", hash,
                true, false, false,
                new WindowController.WindowResultCallback(this.saleWindowResult));
        }
    }

    private void onDetailButtonClicked()
    {
        if (ShopItem.isValidate_g) {
            return;
        }

        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

        Hashtable hash = new Hashtable();
        hash.Add("ItemObj", itemObj_);
        // Exec tells the detail window whether buying is currently allowed.
        hash.Add("Exec", this.isBuy_);

        // アイテム詳細へ飛ぶ
        ServiceLocator<WindowController>.Instance.create("BuildingDetailWindow", "shop", hash,
            true, false, false, new WindowController.WindowResultCallback(this.detailWindowCallback));

    }

    /// <summary>
    /// Chains two lookups: the item id becomes its parameter id in the item table, and that id
    /// becomes a build type in the draft table.
    /// </summary>
    private string convItemIdToBuildId(string itemId)
    {
        ItemsTableAccessor itemTable = Singleton<ItemsTableAccessor>.Instance;
        itemId = itemTable.getParameterId(itemId);
        DraftTableAccessor draftTable = Singleton<DraftTableAccessor>.Instance;
        itemId = draftTable.getBuildType(itemId);
        return itemId;
    }

    protected override void saleWindowResult(WindowController.WindowResult winResult)
    {
        ShopWindow shop =
            this.transform.parent.GetComponent<ShopWindow>();

        // Closing the window only plays the navigator voice and sends nothing.
        if (winResult.id == WindowController.WindowResultId.close) {
            shop.minoOyajiVoice(NavigatorVoiceTableAccessor.VoiceScene.Wish);
            return;
        }

        // 世界征服のシャショにのみ対応
        // 汎用性はないのでこのままハードコード
        switch (winResult.id) {
        case WindowController.WindowResultId.buyToBuild:
            // すぐ購入すると大福が反応してしまうので無効化
            ShopItem.isValidate_g = true;
            shop.minoOyajiVoice(NavigatorVoiceTableAccessor.VoiceScene.Attack);
            break;

        case WindowController.WindowResultId.buy:
            shop.minoOyajiVoice(NavigatorVoiceTableAccessor.VoiceScene.Calling);
            break;
        }

        ShopItemTableAccessor shopTable = Singleton<ShopItemTableAccessor>.Instance;
        bool isSet = shopTable.isSet(this.itemObj_.ShopItemId);
        int index = -1;
        // Set items are bought with index -1 and single items with index 0; winResult.num is the
        // quantity.
        if (!isSet) {
            // まとめ以外の場合は0固定で購入
            index = 0; // 単品購入
        }

        // The store table name is read now and captured by the queued request.
        string storeTable = ServiceLocator<PoliticShopSaleManager>.Instance.UsingStoreTable;
        ServiceLocator<RpcQueue>.Instance.predicable(delegate( object sender ) {
            WebApiClient api = (WebApiClient)sender;
            api.buyShopItem(itemObj_.ShopItemId, index, winResult.num, storeTable,
                delegate( object result ) {
                    Hashtable hash = result as Hashtable;
                    // An errorReason in the response is shown as a shop message dialog and clears
                    // the shared flag, so clicks work again.
                    if (hash.Contains("errorReason")) {
                        hash["SceneId"] = MessageWindow.MessageWindowSceneId.shop;
                        hash["DialogCode"] = hash["errorReason"];
                        ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s,
                                                                                      MessageWindow.MessageWindowType.a, hash,
                                                                                      true, false, false, null);
                        ShopItem.isValidate_g = false;
                    }
                    else {
                        this.updateResources(hash["resources"] as Hashtable);

                        this.checkResource();

                        bool isBuild = (winResult.id == WindowController.WindowResultId.buyToBuild)
                            ? true : false;
                        this.addDraft(winResult.num, isBuild);
                    }
                    // The shop view refreshes after both success and failure.
                    shop.update();
                });
        });
    }

    private void checkDraftAmount()
    {
        // Caps ownership: with 99 owned, a further purchase is blocked. The check is skipped when
        // buying is already off.
        if (this.isBuy_ && itemObj_.Amount >= 99) {
             buyButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
             buyButton2_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
             this.isBuy_ = false;
        }
    }

    private void addDraft(int amount, bool isBuild)
    {
        // Adds the bought count locally to Amount and to the possession label instead of reloading
        // the item.
        itemObj_.Amount += amount;
        this.posessionNum_g.Text = itemObj_.Amount.ToString();
        if (this.updateDraftCallback_ != null) {
            updateDraftCallback_(itemObj_, this.itemObj_.DraftId, isBuild);
        }
    }

    private void createPopup()
    {
        // The popup becomes a new child of this item at local position (0, -93, -1) and is
        // initialized with the item.
        popup_g = (GameObject)Instantiate(SceneResources.load<GameObject>("ShopItemPopup"));

        this.popup_g.transform.parent = this.transform;
        Vector3 pos = new Vector3(0f, -93f, -1f);

        this.popup_g.transform.localPosition = pos;

        category_ = Singleton<ShopItemTableAccessor>.Instance.getClassBuildingType(this.itemObj_.ShopItemId);

        itemPopup_ = popup_g.GetComponent<ShopItemPopup>();
        this.itemPopup_.init(this.itemObj_);
    }

    public override void popup(bool visible)
    {
        this.popup_g.SetActiveRecursively(visible);
        if (visible) {
            this.itemPopup_.dispInfo(this.category_);
        }
    }

    /// <summary>
    /// A buy result from the detail window reuses the select handler, so the same flag and isBuy_
    /// checks apply.
    /// </summary>
    private void detailWindowCallback(WindowController.WindowResult winResult)
    {
        switch (winResult.id) {
        case WindowController.WindowResultId.buy:
            onSelectButtonClicked();
            break;

        case WindowController.WindowResultId.close:
            ShopWindow shop = transform.parent.GetComponent<ShopWindow>();
            shop.minoOyajiVoice(NavigatorVoiceTableAccessor.VoiceScene.Wish);
            break;
        }
    }
}
