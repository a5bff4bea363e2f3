/*
 * Supplies the national-power building pages of the shop window as a ShopUpdate. The first init
 * runs load, whose server reply fills list_ and recommendedList_ from the "shopItems" and
 * "recommendedItems" tables. load then attaches each item's draft data, filters, sorts and pages.
 * changeClassify swaps the building filter and repages. update refilters and instantiates either
 * the current page's cards in a row of three or up to three recommended cards. Each card calls
 * back updateDraft, which stores the draft amount, may attempt a build after action-point and
 * resource checks, copies the amount into both lists and redraws the window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 画面更新
/// </summary>
public class ShopUpdateNationalPower : ShopUpdate {
    //レイアウトLow
    private const float itemBasePosYLow_g = -29f;
    //レイアウトHigh
    private const float itemBasePosYHig_g = -64f;
    /// <summary>
    /// Three items per page, which with three columns means one row per page.
    /// </summary>
    private const int itemDispUpperLimit_g = 3;
    //------------------------------------------------------------------------
    private const float itemBasePosX_g = -216f;
    private const float itemOffsetSizeX_g = 216f;
    /// <summary>
    /// A zero Y step means a new line would land at the same height as the first.
    /// </summary>
    private const float itemOffsetSizeY_g = 0f;
    private const int itemColumn_g = 3;
    private const float itemZ_g = -0.5f;

    /// <summary>
    /// underLine turns on once line reaches 2. Since line advances after every third card, that
    /// happens from the seventh card onward.
    /// </summary>
    private const int itemBottomLine_g = 3;
    
    //おすすめ商品のオフセット
    private const float recommendedItemBasePosX_g = -216f;
    private const float recommendedItemOffsetSizeX_g = 216f;
    private const float recommendedItemOffsetSizeY_g = 0f;
    private const int recommendedItemMax_g = 3;
    
    /// <summary>
    /// These defaults are replaced in the constructor according to the layout setting.
    /// </summary>
    private float itemBasePosY_g = itemBasePosYLow_g;
    private float recommendedItemBasePosY_g = itemBasePosYLow_g;
 
    //設備フィルター
    private List<BuildingFilter> filterTable_ = new List<BuildingFilter>(){
        BuildingFilter.product,
        BuildingFilter.castleTown,
        BuildingFilter.tactics,
        BuildingFilter.friend,
        BuildingFilter.decoration,
        BuildingFilter.none,
        BuildingFilter.none,
    };

    
    private List<GameObject> dispItem_;
    private List<GameObject> dispItemRecommended_;
    private NationalPowerShopTableAccessor shopTableAccessor_;
    private BuildingsTableAccessor buildingTable_;
    private BuildingFilter filterType_;

    /// <summary>
    /// Refreshed on each init and used by filterItems to keep only buildings that can be built on
    /// this map.
    /// </summary>
    private int mapId_;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="win"></param>
    public ShopUpdateNationalPower(ShopWindow win) {

        win_ = win;

        //商品表示部
        this.prefabItem_ = SceneResources.load<GameObject>("ShopItemNationalPower");

        dispItem_ = new List<GameObject>();
        dispItemRecommended_ = new List<GameObject>();

        //設備アイコンのフィルター
        filterType_ = filterTable_[0];
        shopTableAccessor_ = Singleton<NationalPowerShopTableAccessor>.Instance;
        buildingTable_ = Singleton<BuildingsTableAccessor>.Instance;
        
        // A Low layout puts cards at y = -29, and any other layout at y = -64.
        if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
            this.itemBasePosY_g = itemBasePosYLow_g;
            this.recommendedItemBasePosY_g = itemBasePosYLow_g;
        } else {
            this.itemBasePosY_g = itemBasePosYHig_g;
            this.recommendedItemBasePosY_g = itemBasePosYHig_g;
        }

    }
    
    public override void init(PageObject pageObj, Hashtable hash) {
        mapId_ = PoliticMap.Instance.MapInfo.MapId;
        
        // An empty list_ means no data has been fetched yet, so the server is queried. Otherwise
        // the cached lists are only repaged.
        if (list_.Count == 0) {
            load(pageObj, itemDispUpperLimit_g, null);
        } else {
            if (recommendedUpdate_) {
                pageObj.init(recommendedList_.Count, itemDispUpperLimit_g);
            } else {
                pageObj.init(sort_.Count, itemDispUpperLimit_g);
            }
            
            // Jumps to page 1 in whichever mode was last chosen.
            win_.jump(1, recommendedUpdate_);
        }
    }

    // 設備種類変更時の処理
    public override void changeClassify(PageObject pageObj, ShopClassify.ShopClassifyId id) {

        // The classify value indexes filterTable_ directly.
        int filterIndex = (int)id;
        filterType_ = filterTable_[filterIndex];

        filterItems();  // 設備種類にっよるフィルター
        sortItems();    // 商品のソート

        //ページ数　リミットを再計算
        
        if (id == ShopClassify.ShopClassifyId.c99) {
            // The recommended tab pages over recommendedList_, while the others page over sort_.
            pageObj.init(recommendedList_.Count, itemDispUpperLimit_g);
            
            recommendedUpdate_ = true;
        } else {
            pageObj.init(sort_.Count, itemDispUpperLimit_g);

            recommendedUpdate_ = false;
        }

        win_.jump(1, recommendedUpdate_);

    }

    // 更新
    public override int update(PageObject pageObj, Vector2 offset, bool recommendedUpdate) {

        // Returns the number of cards created. It is 0 when recommended mode is requested but the
        // window's recommended flag is off.
        int max = 0;

        filterItems();
        sortItems();
        // Paging is recomputed from sort_ even in recommended mode.
        pageObj.pageUpdate(sort_.Count, itemDispUpperLimit_g);
        
        if (recommendedUpdate) {
            if (win_.EnableRecommendedFlag) {
                max = updateRecommendedItem();
            }
        } else {
            max = updateItem(pageObj.BeginItemNo, pageObj.EndItemNo, offset);
        }

        return max;

    }

    /// <summary>
    /// 商品表示
    /// </summary>
    /// <param name="startNo"></param>
    /// <param name="endNo"></param>
    /// <returns></returns>
    private int updateItem(int startNo, int endNo, Vector2 offset) {

        dispItem_.Clear();

        int max = 0;
        int column = 0;
        int line = 0;
        
        bool underLine = false;

        // Clamps the page end to the last sorted index. With 5 items and endNo 5, endNo becomes 4.
        if (endNo >= sort_.Count) {
            endNo = sort_.Count - 1;
        }
        
        // 商品読み込み
        for (int no = startNo; no <= endNo; no++) {
            Vector3 pos = new Vector3();

            // x = column × 216 - 216 + offset.x, giving -216, 0 and 216 for columns 0 to 2.
            pos.x = column * itemOffsetSizeX_g + itemBasePosX_g + offset.x ;
            pos.y = line * itemOffsetSizeY_g + itemBasePosY_g + offset.y;

            GameObject  card = Object.Instantiate(prefabItem_) as GameObject;
            dispItem_.Add(card);

            // Parenting to the window makes the position relative to the window.
            card.transform.parent = win_.transform;
            card.transform.localPosition = new Vector3(pos.x, pos.y, itemZ_g);

            ShopItemNationalPower item = card.GetComponent<ShopItemNationalPower>();
            item.init(no, sort_[no], underLine, false);
            // The card reports selection to the window and draft changes back to updateDraft.
            item.SelectedFunction = win_.onSelectedItemFunc;
            item.UpdateDraft = updateDraft;
            
            // After the third card in a line, column wraps to 0 and line advances.
            if (++column == itemColumn_g) {
                column = 0;
                line++;
                if (line >= (itemBottomLine_g - 1)) {
                    underLine = true;
                }
            }

            max++;
        }
        
        return max;
    }

    private int updateRecommendedItem() {
        dispItemRecommended_.Clear();

        int itemCnt = this.recommendedList_.Count;
        // At most three recommended cards are shown, whatever the list holds.
        if (itemCnt > recommendedItemMax_g) {
            itemCnt = recommendedItemMax_g;
        }
        
        bool underLine = false;
        
        for (int i = 0; i < itemCnt; i++) {
            // Only the third recommended card (i = 2) is drawn with the under line.
            if (i >= (itemBottomLine_g - 1)) {
                underLine = true;
            }
            Vector3 pos = new Vector3();

            // Same three slots as the page row: -216, 0 and 216, with no page offset applied.
            pos.x = i * recommendedItemOffsetSizeX_g + recommendedItemBasePosX_g;
            pos.y = recommendedItemBasePosY_g;

            GameObject  card = Object.Instantiate(prefabItem_) as GameObject ;
            dispItemRecommended_.Add(card);

            card.transform.parent = win_.transform;
            card.transform.localPosition = new Vector3(pos.x, pos.y, itemZ_g);

            ShopItemNationalPower item = card.GetComponent<ShopItemNationalPower>();
            item.init(i, recommendedList_[i], underLine, false);
            item.SelectedFunction = win_.onSelectedItemFunc;
            item.UpdateDraft = updateDraft;
        }
        return itemCnt;
    }

    /// <summary>
    /// Builds one item from a server row. Price comes from setPrice, order from the table's sort
    /// number, and grade and level are fixed at 1. The item id is the first id mapped from the key;
    /// "country" ids are resolved with the player's country. The id is then chained to a draft id,
    /// a building type, a width and a level-up key.
    /// </summary>
    private ShopItemObject createItemObject(string key, Hashtable item) {
        NationalPowerShopTableAccessor npsta = Singleton<NationalPowerShopTableAccessor>.Instance;
        BuildingsTableAccessor buildingsTable = Singleton<BuildingsTableAccessor>.Instance;
        HashAccessor hashItem = new HashAccessor(item);
        
        ShopItemObject shopItem = new ShopItemObject();
        shopItem.Key = key;
        shopItem.ShopItemId = key;
        shopItem.State = hashItem.getString("state");
        shopItem.IsNewBuyable    = false;
        shopItem.Price  = setPrice(shopItem.ShopItemId);
        shopItem.No = npsta.getSortNo(key);
        shopItem.Grade = 1;
        shopItem.Level = 1;
        shopItem.Exp = 0;
        shopItem.Remain = hashItem.getInt("remain");
        shopItem.ItemIds = convNpShopIdToItemId(key);
        // Requires the key to map to at least one item id.
        shopItem.ItemId = shopItem.ItemIds[0];
        
        if (shopItem.ItemId.StartsWith("country")) {
            string country = UserStatus.Instance.Entry.country_;
            shopItem.ItemId = Singleton<ShopItemCountryTableAccessor>.Instance.getItemId(shopItem.ItemId, country);
        }
        
        shopItem.DraftId = Singleton<ItemsTableAccessor>.Instance.getParameterId(shopItem.ItemId);

        shopItem.BuildingTypeId = Singleton<DraftTableAccessor>.Instance.getBuildType(shopItem.DraftId);
        Vector2 size = buildingsTable.getSize(shopItem.BuildingTypeId);
        // Only the x extent of the building size is kept.
        shopItem.Size = (int)size.x;
        
        shopItem.LevelupTypeId = buildingsTable.getLevelUpTypeId(shopItem.BuildingTypeId);
        // Overwrites the raw level-up type with the key composed from type, grade 1 and level 1.
        shopItem.LevelupTypeId = LevelUpTableAccessor.createKey(shopItem.LevelupTypeId, shopItem.Grade, shopItem.Level);

        return shopItem;
    }
    
    /// <summary>
    /// Walks the cost keys, and the first gold or credit key decides the price. Gold uses the table
    /// cost, and credit is looked up in ShopItemTableAccessor. Hashtable order is unspecified, so
    /// with both keys either may win. When costs is null, the price is 0.
    /// </summary>
    protected override int setPrice(string shopItemId) {
        NationalPowerShopTableAccessor npsta = Singleton<NationalPowerShopTableAccessor>.Instance;
        Hashtable costs = npsta.getCosts(shopItemId);
        int price = 0;
        if (costs != null) {
            int premium = 0;
            
            foreach(string key in costs.Keys) {
                int cost = (int)costs[key];
                if (key == UserStatus.resourcesGoldKeyName_g) {
                    price = cost;
                    if (premium != 0) {
                        price = UserStatus.Instance.calcPrice(cost, premium);
                    }
                    break;
                } else if (key == UserStatus.resourcesCreditKeyName_g) {
                    price = Singleton<ShopItemTableAccessor>.Instance.getCredit(shopItemId);
                    break;
                }
            }
        }
        return price;

    }
    
    /// <summary>
    /// Rebuilds list from hash, leaving it empty for an empty hash, then orders it by No ascending.
    /// </summary>
    protected override void resetItems(Hashtable hash, List<ShopItemObject> list) {
        list.Clear();
        if (hash.Count == 0) {
            return;
        }

        //        ハッシュのキー（アイテムキー）が文字列
        foreach (string key in hash.Keys) {
            Hashtable item = (Hashtable)hash[key];
            
            ShopItemObject shopItem = createItemObject(key, item);
            list.Add(shopItem);
        }
        
        list.Sort(delegate(ShopItemObject l, ShopItemObject r) {
            // Subtracting gives ascending order: for No 3 and No 7 the result is -4, so No 3 sorts
            // first.
            return l.No - r.No;
        });

    }
    
    /// <summary>
    /// Repeats load's reply handling for an already fetched hash, but pages by sort_.Count and
    /// opens in recommended mode.
    /// </summary>
    private void setShopList(PageObject pageObj, Hashtable hash, int upperLimit) {
        Hashtable shopItemIds_ = hash["shopItems"] as Hashtable;
        Hashtable recommendedItemIds_ = hash["recommendedItems"] as Hashtable;
        
        resetItems(shopItemIds_, list_);
        resetItems(recommendedItemIds_, recommendedList_);

        setDraftInfoAll();
        
        filterItems();
        sortItems();
        
        //ページ数　リミットを再計算
        pageObj.init(sort_.Count, upperLimit);

        win_.jump(1, true);
    }
    
    private void setDraftInfoAll() {
        // 商品追加情報設定
        for (int i = 0; i < list_.Count; i++) {
            list_[i] = setDraftInfo(list_[i]);
        }
        for (int i = 0; i < recommendedList_.Count; i++) {
            recommendedList_[i] = setDraftInfo(recommendedList_[i]);
        }
    }
    
    private ShopItemObject setDraftInfo(ShopItemObject shopItem) {
        
        // Looks up the player's draft by the parameter id derived from ItemId and copies its id
        // and amount onto the item.
        BuildingDrafts.BuildingDraft draft = ServiceLocator<BuildingDrafts>.Instance.getDraft(convItemIdToParameterId(shopItem.ItemId));
        shopItem.DraftId = draft.id;
        shopItem.Amount = draft.amount;
        
        return shopItem;
    }
    
    /// <summary>
    /// 指定された設備に要求されるリソースを持っているか判定
    /// </summary>
    /// <param name="buildingTypeId">設備</param>
    /// <returns>必要なリソースを持っていればtrue</returns>
    private bool checkBuildingResource(string buildingTypeId) {
        
        bool ret = true;
        
        UserStatus userStatus = UserStatus.Instance;
        BuildingsTableAccessor buildingsTable = Singleton<BuildingsTableAccessor>.Instance;
        
        BuildingsTableAccessor.ProduceCost? cost = buildingsTable.getProduceCost(buildingTypeId);
        if (cost != null) {
            for (int i = 0; i < cost.Value.num; ++i) {
                // Cost amounts are unboxed as double and truncated, so 12.7 becomes 12.
                int amount = (int)(double)cost.Value.costAmount[i];
                string type = (string)cost.Value.costType[i];
                if (userStatus.getResourceValue(type) < amount) {
                    ret = false;
                    break;
                }
            }
        }
        
        return ret;
    }
    
    /// <summary>
    /// A card calls this when its draft amount changes, with isBuild set when it also wants to
    /// build.
    /// </summary>
    private void updateDraft(ShopItemObject itemObj, string draftId, bool isBuild) {
        BuildingDrafts drafts = ServiceLocator<BuildingDrafts>.Instance;
        BuildingDrafts.BuildingDraft draft = drafts.getDraft(itemObj.DraftId);
        // A draft id of "none" means the player has no draft for this item yet, so one is created
        // and its id stored.
        if (draft.id == "none") {
            draft = drafts.addDraft(itemObj.ItemId);
            itemObj.DraftId = draft.id;
        }
        
        drafts.updateAmount(itemObj.DraftId, itemObj.Amount);

        if (isBuild) {
            MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
            UserStatus userStatus = UserStatus.Instance;
            
            // With zero politic action points, only the cost-empty window is shown, and its
            // callback does nothing.
            if (userStatus.getActionPointValue(UserStatus.politicActionPointkeyName_g) == 0) {
                PoliticCostEmptyMsg.costEmptyWindowFromResourceName(
                    "pp", 
                    PoliticCostEmptyMsg.ErrorType.Building,
                    delegate(WindowController.WindowResult result) {
                        return;
                    });
                
            } else if (!checkBuildingResource(itemObj.BuildingTypeId)) {
                // Builds the lack-of-resource message by joining the error text, a line break and
                // the cannot-build text.
                string message = messageTable.getMessage("POLITIC_MSG_ERROR_LACK_OF_BUILDING_RESOURCE") +
                    messageTable.getMessage("SYSTEM_MSG_CRLF") +
                    messageTable.getMessage("POLITIC_MSG_CANT_BUILDING");
                ServiceLocator<WindowController>.Instance.createInstantWindowDirect(message, null);
            } else {
                win_.buyToBuild(itemObj.DraftId, itemObj.Amount);
            }
        }
        
        // 商品データの建造数を修正
        for (int i = 0; i < list_.Count; i++) {
            ShopItemObject citizenItem = list_[i];
            if (itemObj.ShopItemId == citizenItem.ShopItemId) {
                citizenItem.Amount = itemObj.Amount;
                break;
            }
        }
        
        // Refilter and resort so the page reflects the new amount before redrawing.
        filterItems();
        sortItems();
        
        for (int i = 0; i < recommendedList_.Count; i++) {
            ShopItemObject citizenItem = recommendedList_[i];
            if (itemObj.ShopItemId == citizenItem.ShopItemId) {
                citizenItem.Amount = itemObj.Amount;
            }
        }
        
        // Redraws in the mode currently selected, page or recommended.
        win_.update(recommendedUpdate_);
    }
    
    /// <summary>
    /// 商品のフィルター処理
    /// </summary>
    public override void filterItems() {
        UserStatus userStatus = UserStatus.Instance;

        filter_.Clear();
        // 商品読み込み
        for (int no = 0; no < list_.Count; no++) {
            ShopItemObject shopItem = list_[no];
            if (!buildingTable_.CanBuild(shopItem.BuildingTypeId, mapId_)) {
                continue;
            }
            
            // Remainが0より大きいものだけ表示する
            if (shopItem.Remain > 0) {
                BuildingFilter type = userStatus.getFilter(shopTableAccessor_.getClassBuildingType(shopItem.ShopItemId));
                if (filterType_ == type) {
                    filter_.Add(shopItem);
                }
            }
        }
    }
    
    /// <summary>
    /// Queues a reliable server request. Its reply replaces both lists, runs the optional callback,
    /// then adds draft data, filters, sorts and opens page 1 in page mode.
    /// </summary>
    protected void load(PageObject pageObj, int upperLimit, LoadedCallback callback) {

        ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
            WebApiClient client = (WebApiClient)sender;
            client.getShopItemsFromNationalPower(delegate(object result) {
                Hashtable hash = result as Hashtable;
                Hashtable shopItemIds_ = hash["shopItems"] as Hashtable;
                Hashtable recommendedItemIds_ = hash["recommendedItems"] as Hashtable;
        
                resetItems(shopItemIds_, list_);
                resetItems(recommendedItemIds_, recommendedList_);
                
                // The callback sees the rebuilt lists before draft info and filtering are applied.
                if (callback != null) {
                    callback();
                }
                
                setDraftInfoAll();
                
                filterItems();
                sortItems();
                //ページ数　リミットを再計算
                pageObj.init(filter_.Count, upperLimit);
                win_.jump(1, false);
                return;
            });
            return;
        });

    }
}
