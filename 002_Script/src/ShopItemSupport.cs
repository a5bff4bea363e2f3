/*
 * Builds one support-item row in the shop list and runs its purchase flow. init reads the shop
 * item table to set the item category, the price, the owned count and the purchase ceiling. It
 * then shows either the buy buttons or the credit-charge buttons, depending on the player's
 * credit. Clicking buy or detail opens a sale or detail window, and that window's result comes
 * back through saleWindowResult or detailWindowResult. A confirmed sale updates local inventory or
 * building drafts first and then queues the purchase request on the RPC queue. Every callback
 * reaches the owning ShopWindow through transform.parent, so the row must sit under a ShopWindow.
 */
using System;
using System.Collections;
using UnityEngine;

public class ShopItemSupport : ShopItem
{
    /// <summary>
    /// Declared with new, so it hides an inherited member of the same name, and code in this class
    /// sees 999.
    /// </summary>
    public new const int itemMax_g = 999;
    public SpriteText shopItemName_g;
    public SpriteText brief_g;
    public SpriteText popName_g;
    public SpriteText popDesc_g;
    public SpriteText posessionNum_g;
    /// <summary>
    /// Credit-charge buttons. init hides these when the player has enough credit and hides the buy
    /// buttons otherwise, so only one pair stays active.
    /// </summary>
    public UIButton creditButton_g;
    public UIButton creditButton2_g;
    
    /// <summary>
    /// Reachable through ParentWindow, but the methods below find the window through
    /// transform.parent instead.
    /// </summary>
    private ShopWindow parentWindow_;
    /// <summary>
    /// Set in init; it decides whether the row is handled as a building draft (special) and which
    /// detail window opens.
    /// </summary>
    private ItemCategory category_;
    /// <summary>
    /// Count the player owns, taken from the inventory or, for special items, from the building
    /// draft; it is rewritten after each local purchase.
    /// </summary>
    private int ammount;
    /// <summary>
    /// Owned count plus the first pack quantity, computed once in init and passed to the detail
    /// window.
    /// </summary>
    private int maxAmmount;
    
    public ShopWindow ParentWindow
    {
        get
        {
            return this.parentWindow_;
        }
        set
        {
            this.parentWindow_ = value;
        }
    }
    
    public override void init(int no, ShopItemObject itemObj, bool isBottomLine, bool isRecommendedFlag)
    {
        base.init(no, itemObj, isBottomLine, isRecommendedFlag);
        ShopItemTableAccessor shopItemTable = Singleton<ShopItemTableAccessor>.Instance;
        Hashtable itemIds = shopItemTable.getItemIds(itemObj.ShopItemId);
        // Each key overwrites category_, so with several item ids the last key enumerated wins,
        // and Hashtable key order is not fixed. When the potion table gives none, the shop row's
        // class field is used instead.
        foreach (string itemId in itemIds.Keys)
        {
            string parameterId = Singleton<ItemsTableAccessor>.Instance.getParameterId(itemId);
            if (parameterId != null)
            {
                this.category_ = Singleton<PotionTableAccessor>.Instance.getCategory(parameterId);
            }
            if (this.category_ == ItemCategory.none)
            {
                this.category_ = Singleton<ShopItemTableAccessor>.Instance.getClassItemType(itemObj.ShopItemId);
            }
        }
        // isSale_ comes from the row's isNew flag, the same flag setPrice checks before applying
        // the discount rate.
        this.isSale_ = shopItemTable.isNew(itemObj.ShopItemId);
        base.setAttention(itemObj.IsNewBuyable, this.isSale_, itemObj.IsInSaleState);
        Hashtable costs = shopItemTable.getCosts(itemObj.ShopItemId);
        int credit = shopItemTable.getCredit(itemObj.ShopItemId);
        this.setCost(costs, credit);
        this.shopItemName_g.Text = shopItemTable.getName(itemObj.ShopItemId);
        this.brief_g.Text = shopItemTable.getBrief(itemObj.ShopItemId);
        // The "-" stays unless the shop item bundles exactly one item id, since a bundle has no
        // single owned count.
        string possessionText = "-";
        ArrayList itemIdsArray = shopItemTable.getItemIdsArray(itemObj.ShopItemId);
        if (itemIdsArray.Count == 1)
        {
            string parameterId = Singleton<ItemsTableAccessor>.Instance.getParameterId((string)itemIdsArray[0]);
            PoliticItemParameter politicItemParameter = ServiceLocator<PoliticItemInventory>.Instance.get(parameterId);
            if (politicItemParameter != null)
            {
                this.ammount = politicItemParameter.Amount;
                possessionText = politicItemParameter.Amount.ToString();
            }
            else
            {
                this.ammount = 0;
                possessionText = this.ammount.ToString();
            }
        }
        this.posessionNum_g.Text = possessionText;
        this.checkResource();
        if (this.category_ == ItemCategory.special)
        {
            // Special items take their draft id from the first bundled item. Only those whose
            // draft has a build type are set up as a new building at grade 1, level 1.
            string draftId = Singleton<ItemsTableAccessor>.Instance.getParameterId((string)itemIdsArray[0]);
            string buildType = Singleton<DraftTableAccessor>.Instance.getBuildType(draftId);
            if (buildType != null)
            {
                itemObj.DraftId = Singleton<ItemsTableAccessor>.Instance.getParameterId(itemObj.ItemId);
                itemObj.BuildingTypeId = Singleton<DraftTableAccessor>.Instance.getBuildType(itemObj.DraftId);
                itemObj.Grade = 1;
                itemObj.Level = 1;
                itemObj.Exp = 0;
                itemObj.Remain = -1;
                BuildingsTableAccessor buildingsTable = Singleton<BuildingsTableAccessor>.Instance;
                itemObj.LevelupTypeId = buildingsTable.getLevelUpTypeId(itemObj.BuildingTypeId);
                // The level-up type id read from the buildings table is replaced by the key built
                // from it with grade 1 and level 1.
                itemObj.LevelupTypeId = LevelUpTableAccessor.createKey(itemObj.LevelupTypeId, itemObj.Grade, itemObj.Level);
                itemObj.Price = this.setPrice(itemObj.ShopItemId);
                Vector2 size = buildingsTable.getSize(itemObj.BuildingTypeId);
                // Only the x extent of the building size is kept.
                itemObj.Size = (int)size.x;
                BuildingDrafts.BuildingDraft draft = ServiceLocator<BuildingDrafts>.Instance.getDraft(itemObj.DraftId);
                // The shown count becomes the number of this draft already held, or 0 when no
                // draft exists.
                this.ammount = 0;
                if (draft != null)
                {
                    this.ammount = draft.amount;
                }
                possessionText = this.ammount.ToString();
                this.posessionNum_g.Text = possessionText;
            }
        }
        // Quantities are JSON numbers stored as doubles, so they are unboxed as double before the
        // int cast. Example: owning 5 with a pack quantity of 3 gives maxAmmount 8.
        ArrayList quantities = Singleton<ShopItemTableAccessor>.Instance.getQuantities(this.itemObj_.ShopItemId);
        int quantity = (int)((double)quantities[0]);
        this.maxAmmount = this.ammount + quantity;
        UserStatus userStatus = Singleton<UserStatus>.Instance;
        int resourceValue = userStatus.getResourceValue(UserStatus.resourcesCreditKeyName_g);
        // A credit cost of 0 never triggers this, since 0 < 0 is false even on an empty balance.
        // Only a balance below the credit price swaps in the charge buttons and clears isBuy_.
        if (resourceValue < credit)
        {
            this.buyButton_g.gameObject.SetActiveRecursively(false);
            this.buyButton2_g.gameObject.SetActiveRecursively(false);
            this.isBuy_ = false;
        }
        else
        {
            this.creditButton_g.gameObject.SetActiveRecursively(false);
            this.creditButton2_g.gameObject.SetActiveRecursively(false);
        }
        // The override below ignores the argument, so this always hides the popup.
        this.popup(false);
        base.loadIcon(shopItemTable, itemObj.ShopItemId);
    }

    /// <summary>
    /// Returns the price in gold or credit for one purchase, or 0 when the row has no costs or
    /// neither key. The loop stops at the first gold or credit key; if both are present, Hashtable
    /// enumeration order decides which is used. Gold is discounted only for rows flagged isNew with
    /// a nonzero rate, while credit always takes the row's credit value. Example: costs {gold: 100}
    /// on a row that is not new gives 100.
    /// </summary>
    protected virtual int setPrice(string shopItemId)
    {
        ShopItemTableAccessor shopItemTable = Singleton<ShopItemTableAccessor>.Instance;
        Hashtable costs = shopItemTable.getCosts(shopItemId);
        int price = 0;
        if (costs != null)
        {
            int discountRate = 0;
            if (shopItemTable.isNew(shopItemId))
            {
                discountRate = shopItemTable.getDiscountRate(shopItemId);
            }
            foreach (string costKey in costs.Keys)
            {
                int cost = (int)costs[costKey];
                if (costKey == UserStatus.resourcesGoldKeyName_g)
                {
                    price = cost;
                    if (discountRate != 0)
                    {
                        price = Singleton<UserStatus>.Instance.calcPrice(cost, discountRate);
                    }
                    break;
                }
                if (costKey == UserStatus.resourcesCreditKeyName_g)
                {
                    price = Singleton<ShopItemTableAccessor>.Instance.getCredit(shopItemId);
                    break;
                }
            }
        }
        return price;
    }
    
    /// <summary>
    /// Ignores visible and always hides the popup.
    /// </summary>
    public override void popup(bool visible)
    {
        this.popup_g.SetActiveRecursively(false);
    }

    private void onBuyButtonClicked()
    {
        // The row's buy button and the detail window's buy result both arrive here, so the credit
        // check from init gates both.
        if (!this.isBuy_)
        {
            return;
        }
        ShopWindow shopWindow = base.transform.parent.GetComponent<ShopWindow>();
        shopWindow.minoOyajiVoice(NavigatorVoiceTableAccessor.VoiceScene.EventStart);
        // Exec is always true at this point because of the early return above.
        Hashtable argv = new Hashtable
        {
            {
                "ShopItemObject",
                this.itemObj_
            },
            {
                "Exec",
                this.isBuy_
            }
        };
        ShopItemTableAccessor shopItemTable = Singleton<ShopItemTableAccessor>.Instance;
        // Set items open their own sale window; both windows report back to saleWindowResult.
        if (shopItemTable.getCategoryType(this.itemObj_.ShopItemId) == ShopItemTableAccessor.CategoryType.setitem)
        {
            ServiceLocator<WindowController>.Instance.create("ShopSaleSetSupportWindow", "Item", argv, true, false, false, new WindowController.WindowResultCallback(this.saleWindowResult));
            return;
        }
        ServiceLocator<WindowController>.Instance.create("ShopSaleSupportWindow", "Item", argv, true, false, false, new WindowController.WindowResultCallback(this.saleWindowResult));
    }

    private void onCreditButtonClicked()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        WindowController windowController = ServiceLocator<WindowController>.Instance;
        // Opens the credit charge dialog with no arguments. Whatever it returns, the shop window
        // is refreshed through setCredit.
        string prefabName = CreditChargeDialog.prefabName_g;
        string reopenType = CreditChargeDialog.prefabName_g;
        Hashtable argv = null;
        bool registReopen = true;
        bool playOpenSE = false;
        bool userLock = false;
        WindowController.WindowResultCallback pResultCB = delegate(WindowController.WindowResult result)
        {
            this.setCredit();
        };
        windowController.create(prefabName, reopenType, argv, registReopen, playOpenSE, userLock, pResultCB);
    }
    
    /// <summary>
    /// Refreshes the parent ShopWindow; nothing in this row is changed directly.
    /// </summary>
    public void setCredit()
    {
        ShopWindow shopWindow = base.transform.parent.GetComponent<ShopWindow>();
        shopWindow.update();
    }

    private void onDetailButtonClicked()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        // The building detail window is used only when init stored a draft id that still resolves
        // to a build type. All other items, including special ones without it, get the item detail
        // window.
        if (this.category_ == ItemCategory.special && this.itemObj_.DraftId != null && Singleton<DraftTableAccessor>.Instance.getBuildType(this.itemObj_.DraftId) != null)
        {
            Hashtable argv = new Hashtable
            {
                {
                    "ItemObj",
                    this.itemObj_
                },
                {
                    "Exec",
                    this.isBuy_
                }
            };
            ServiceLocator<WindowController>.Instance.create("BuildingDetailWindow", "shop", argv, true, false, false, new WindowController.WindowResultCallback(this.detailWindowResult));
        }
        else
        {
            // Unlike the building branch, this table also carries the category name and
            // maxAmmount.
            Hashtable argv = new Hashtable
            {
                {
                    "ItemObj",
                    this.itemObj_
                },
                {
                    "Exec",
                    this.isBuy_
                },
                {
                    "category",
                    this.category_.ToString()
                },
                {
                    "maxAmmount",
                    this.maxAmmount
                }
            };
            ShopItemTableAccessor shopItemTable = Singleton<ShopItemTableAccessor>.Instance;
            if (shopItemTable.getCategoryType(this.itemObj_.ShopItemId) == ShopItemTableAccessor.CategoryType.setitem)
            {
                ServiceLocator<WindowController>.Instance.create("ShopItemSetSupportDetailWIndow", "shop", argv, true, false, false, new WindowController.WindowResultCallback(this.detailWindowResult));
                return;
            }
            ServiceLocator<WindowController>.Instance.create("ShopItemSupportDetailWIndow", "shop", argv, true, false, false, new WindowController.WindowResultCallback(this.detailWindowResult));
        }
    }

    /// <summary>
    /// A buy result reruns onBuyButtonClicked, so the sale window opens after the detail window
    /// closes. A close result plays the wish voice, and any other result is ignored.
    /// </summary>
    protected void detailWindowResult(WindowController.WindowResult winResult)
    {
        switch (winResult.id)
        {
            case WindowController.WindowResultId.buy:
                this.onBuyButtonClicked();
                break;
            case WindowController.WindowResultId.close:
                ShopWindow shopWindow = base.transform.parent.GetComponent<ShopWindow>();
                shopWindow.minoOyajiVoice(NavigatorVoiceTableAccessor.VoiceScene.Wish);
                break;
        }
    }
    
    /// <summary>
    /// Only close returns early. Buy and any other id go on to refresh the window and queue the
    /// purchase request.
    /// </summary>
    protected override void saleWindowResult(WindowController.WindowResult winResult)
    {
        ShopWindow shopWindow = base.transform.parent.GetComponent<ShopWindow>();
        if (winResult.id == WindowController.WindowResultId.close)
        {
            shopWindow.minoOyajiVoice(NavigatorVoiceTableAccessor.VoiceScene.Wish);
            return;
        }
        else if (winResult.id == WindowController.WindowResultId.buy)
        {
            shopWindow.minoOyajiVoice(NavigatorVoiceTableAccessor.VoiceScene.Attack);
            // Each bundled item gets its quantity times the purchased count. Example: quantities
            // [2, 1] with num 3 add 6 and 3. The label ends up showing the last item's total.
            int count = this.itemObj_.ItemIds.Count;
            for (int i = 0; i < count; i++)
            {
                ArrayList quantities = Singleton<ShopItemTableAccessor>.Instance.getQuantities(this.itemObj_.ShopItemId);
                int amount = (int)(double)quantities[i] * winResult.num;
                string parameterId = Singleton<ItemsTableAccessor>.Instance.getParameterId(this.itemObj_.ItemIds[i]);
                PoliticItemParameter politicItemParameter = ServiceLocator<PoliticItemInventory>.Instance.get(parameterId);
                // An existing inventory entry is increased. Otherwise a special item with a draft
                // id goes to building drafts, and anything else becomes a new inventory entry
                // holding just the bought amount.
                if (politicItemParameter != null)
                {
                    this.ammount = politicItemParameter.addItem(amount);
                }
                else if (this.category_ == ItemCategory.special && this.itemObj_.DraftId != null && this.itemObj_.DraftId.Length > 0)
                {
                    BuildingDrafts.BuildingDraft draft = ServiceLocator<BuildingDrafts>.Instance.getDraft(this.itemObj_.DraftId);
                    // A draft whose id is "none" is treated as missing and replaced by a new draft
                    // for this item id.
                    if (draft == null || draft.id == "none")
                    {
                        draft = ServiceLocator<BuildingDrafts>.Instance.addDraft(this.itemObj_.ItemIds[i]);
                    }
                    this.ammount = ServiceLocator<BuildingDrafts>.Instance.addAmount(draft.id, amount);
                }
                else
                {
                    PoliticItemParameter newItemParameter = new PoliticItemParameter(parameterId, amount);
                    ServiceLocator<PoliticItemInventory>.Instance.putIn(newItemParameter);
                    this.ammount = amount;
                }
                this.posessionNum_g.Text = this.ammount.ToString();
            }
        }
        shopWindow.update();
        // Raised before the request and lowered in the response handler on the errorReason and
        // success paths; the errorTable branch returns before lowering it.
        ShopItem.isValidate_g = true;
        ShopItemTableAccessor shopItemTable = Singleton<ShopItemTableAccessor>.Instance;
        bool isSetItem = shopItemTable.isSet(this.itemObj_.ShopItemId);
        // The index argument of buyShopItem is -1 for set items and 0 otherwise.
        int index = -1;
        if (!isSetItem)
        {
            index = 0;
        }
        // Read now, before queuing, so the callback sends the store table in use at purchase time.
        string storeTable = ServiceLocator<PoliticShopSaleManager>.Instance.UsingStoreTable;
        ServiceLocator<RpcQueue>.Instance.predicable(delegate(object sender)
        {
            WebApiClient webApiClient = (WebApiClient)sender;
            webApiClient.buyShopItem(this.itemObj_.ShopItemId, index, winResult.num, storeTable, delegate(object result)
            {
                Hashtable response = result as Hashtable;
                // Local inventory was already changed above, so the response only decides which
                // dialog to show or which resources to apply.
                if (response.Contains("errorReason"))
                {
                    // The response itself becomes the message window's argument table, with the
                    // error reason as its dialog code.
                    response["SceneId"] = MessageWindow.MessageWindowSceneId.shop;
                    response["DialogCode"] = response["errorReason"];
                    ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.a, response, true, false, false, null);
                }
                else
                {
                    if (response.Contains("errorTable"))
                    {
                        // An errorTable response shows the sale error message and asks the sale
                        // manager to fetch sale data again at once.
                        string message = Singleton<MessageTableAccessor>.Instance.getMessage("POLITIC_MSG_SHOPSALE_ERROR");
                        ServiceLocator<PoliticShopSaleManager>.Instance.AskGetShopSaleDataNow();
                        ServiceLocator<WindowController>.Instance.createMessageWindowCS(message, true, false, false, null);
                        return;
                    }
                    // Resources returned by the server are applied through the inherited
                    // updateResources.
                    this.updateResources(response["resources"] as Hashtable);
                    Debug.Log(this.itemObj_.ShopItemId + ", " + index + ", " + winResult.num);
                }
                ShopItem.isValidate_g = false;
            });
        });
    }
}
