/*
 * Drives the building shop page: it turns server hashtables into ShopItemObject lists, fills in
 * draft data, filters by the chosen building class and by whether each building can be built on
 * the current map, and places card prefabs on the window in three-column rows. setShopList runs
 * these steps in order: read mapId, build list_ and recommendedList_, apply drafts, filter, sort,
 * then size the page. changeClassify and updateDraft re-run filter and sort on the same shared
 * lists. update then draws either the page slice of sort_ or up to three recommended entries.
 * Cards call back into updateDraft, which saves the draft amount, can start construction after
 * point and resource checks, and redraws the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopUpdateBuild : ShopUpdate
{
    /// <summary>
    /// Base y for card rows: the Low layout uses -29 and any other layout uses -64, picked once in
    /// the constructor.
    /// </summary>
    private const float itemBasePosYLow_g = -29.0f;
    private const float itemBasePosYHig_g = -64.0f;
    /// <summary>
    /// Row y actually used by updateItem, copied by the constructor from one of the two constants
    /// above.
    /// </summary>
    private float itemBasePosY_g = itemBasePosYLow_g;

    /// <summary>
    /// Per-page item limit passed to pageObj.init together with the item count.
    /// </summary>
    private const int itemDispUpperLimit_g = 3;
	/// <summary>
	/// With the 216 step below, the three columns sit at x = -216, 0 and 216 before the scroll
	/// offset is added.
	/// </summary>
	private const float itemBasePosX_g = -216.0f;
	private const float itemOffsetSizeX_g = 216.0f;		// アイテム表示画像サイズ分
	/// <summary>
	/// Zero, so the new row started after every third card keeps the same y; rows are not stacked
	/// vertically.
	/// </summary>
	private const float itemOffsetSizeY_g = 0.0f;
	private const int itemColumn_g = 3;
	/// <summary>
	/// Local z given to every building card, whatever offset is passed in.
	/// </summary>
	private const float itemZ_g = -0.5f;
	private const int itemBottomLine_g = 3;
	// おすすめ項目
	private const float recommendedItemBasePosX_g = -216.0f;
	/// <summary>
	/// Set in the constructor to the same layout-dependent y as itemBasePosY_g.
	/// </summary>
	private float recommendedItemBasePosY_g = itemBasePosYLow_g;
	private const float recommendedItemOffsetSizeX_g = 216.0f;	// アイテム表示画像サイズ分
	private const float recommendedItemOffsetSizeY_g = 0.0f;
	/// <summary>
	/// At most this many recommended entries are laid out, whatever the list length.
	/// </summary>
	private const int recommendedItemMax_g = 3;
	
	/// <summary>
	/// Cards created by the last updateItem pass; the list is cleared at the start of each pass.
	/// </summary>
	private List<GameObject> dispItem_;
    private List<GameObject> dispItemRecommended_;
    private ShopItemTableAccessor shopTableAccessor_;

    /// <summary>
    /// Maps a classify id's numeric position to a building filter. changeClassify indexes it
    /// directly, so positions must stay within these seven entries, and positions 5 and 6 both
    /// select none.
    /// </summary>
    private List<BuildingFilter> filterTable_ = new List<BuildingFilter>
        {
            BuildingFilter.product,
            BuildingFilter.castleTown,
            BuildingFilter.tactics,
            BuildingFilter.friend,
            BuildingFilter.decoration,
            BuildingFilter.none,
            BuildingFilter.none,
        };

    private BuildingFilter filterType_;
    /// <summary>
    /// Map id from the last server payload; filterItems and IsNewItem call CanBuild against it, so
    /// it must be set before they run.
    /// </summary>
    private int mapId_;

	public ShopUpdateBuild(ShopWindow win) {
		win_ = win;
		// Building cards use ShopItemBuild, and the ShopItemSupport prefab is kept for consumables
		// in the recommended row.
		prefabItem_ = SceneResources.load<GameObject>("ShopItemBuild");
        prefabConsumable_ = SceneResources.load<GameObject>("ShopItemSupport");
        dispItem_ = new List<GameObject>();
        dispItemRecommended_ = new List<GameObject>();
        // Starts on the first class, product, until changeClassify picks another.
        filterType_ = filterTable_[0];
        shopTableAccessor_ = Singleton<ShopItemTableAccessor>.Instance;

        // 高さが倍ある場合、y-64スタートで計算する
        if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
            itemBasePosY_g = itemBasePosYLow_g;
            recommendedItemBasePosY_g = itemBasePosYLow_g;
        }else{
            itemBasePosY_g = itemBasePosYHig_g;
            recommendedItemBasePosY_g = itemBasePosYHig_g;
        }
	}

    /// <summary>
    /// A non-null hash is fresh server data and rebuilds every list. Null means the lists already
    /// exist, so only the page count is reset from the active view and the window jumps back to
    /// page 1.
    /// </summary>
    public override void init(PageObject pageObj, Hashtable hash) {
        if(hash != null){
		    setShopList(pageObj, hash, itemDispUpperLimit_g);
        }else{
            if (recommendedUpdate_) {
                pageObj.init(recommendedList_.Count, itemDispUpperLimit_g);
            } else {
                pageObj.init(sort_.Count, itemDispUpperLimit_g);
            }
            win_.jump(1, recommendedUpdate_);
        }
    }

    public override void changeClassify(PageObject pageObj, ShopClassify.ShopClassifyId id) {
        // The id's hash code serves as the index into filterTable_.
        int target = id.GetHashCode();
        filterType_ = filterTable_[target];

        // Filter runs before sort so that sort_ reflects the new class before the page is sized
        // from it.
        filterItems();
        sortItems();
        // The c99 id switches to the recommended view, whose page size comes from recommendedList_
        // instead of sort_.
        if (id == ShopClassify.ShopClassifyId.c99) {
            pageObj.init(recommendedList_.Count, itemDispUpperLimit_g);
            recommendedUpdate_ = true;
        } else {
            pageObj.init(sort_.Count, itemDispUpperLimit_g);
            recommendedUpdate_ = false;
        }
        win_.jump(1, recommendedUpdate_);
	}

	/// <summary>
	/// Returns how many cards were placed. The recommended view draws nothing and returns 0 while
	/// the window's EnableRecommendedFlag is off.
	/// </summary>
	public override int update(PageObject pageObj, Vector2 offset, bool recommendedUpdate) {
		int viewCount = 0;

        if (recommendedUpdate) {
            if (win_.EnableRecommendedFlag) {
                viewCount = updateRecommendedItem();
            }
        } else {
		    viewCount = updateItem(pageObj.BeginItemNo, pageObj.EndItemNo, offset);
        }
        return viewCount;
    }

    // 一般建築物の表示
    private int updateItem(int startNo, int endNo, Vector2 offset) {
		// Places one card per sort_ entry from startNo to endNo inclusive, three per row. With
		// zero offset, indices 0, 1 and 2 land at x -216, 0 and 216; after the third, baseNo
		// resets and offsetNo becomes 1.
		dispItem_.Clear();

        int viewCount = 0;	// 表示するアイテム数設定用

	    int baseNo;			// 表示位置X軸用
	    int offsetNo;		// 表示位置Y軸用
	    
        baseNo = 0;
		offsetNo = 0;
		bool bottomLine=false;//2列目かどうか
		
        // Clamps the end index to the last sort_ entry; with an empty sort_, endNo becomes -1 and
        // no card is made for a non-negative startNo.
        if(endNo >= sort_.Count){
            endNo = sort_.Count - 1;
        }

		for (int i = startNo; i <= endNo; i++) {
            Vector3 pos = new Vector3(
                (baseNo * itemOffsetSizeX_g) + itemBasePosX_g + offset.x,
                (offsetNo * itemOffsetSizeY_g) + itemBasePosY_g + offset.y, 0.0f);
			// 表示個数増やしながら位置計算
		    GameObject card = (GameObject)UnityEngine.Object.Instantiate(prefabItem_); 
		    dispItem_.Add(card);
		    // The parent is set before localPosition so the coordinates are relative to the
		    // window.
		    card.transform.parent = win_.transform;
		    card.transform.localPosition = new Vector3(
                    pos.x,
                    pos.y,
                    itemZ_g);
		    ShopItemBuild item = card.GetComponent<ShopItemBuild>(); 
		    // The card receives its global index i, not its slot on the page.
		    item.init(i, sort_[i],bottomLine,false);
            item.SelectedFunction = win_.onSelectedItemFunc;
            // Cards report amount changes and build requests back through updateDraft.
            item.UpdateDraft = updateDraft;

            // After every third card the column resets and the row advances; once offsetNo reaches
            // 2, after six cards, all later cards get the bottom-line flag.
            if (++baseNo == itemColumn_g) {
				baseNo = 0;
				offsetNo ++;
				//2列目の場合
				if(offsetNo >=2){
					bottomLine=true;
				}
			}
			viewCount++;
		}
        return viewCount;
    }

    /// <summary>
    /// Lays out only the consumable entries among the first three recommended items, using the
    /// support prefab; x comes from the entry's index, so skipped entries leave gaps.
    /// </summary>
    public void updateSupportItem() {
        dispItemRecommended_.Clear();

        int total = recommendedList_.Count;
        if (total > recommendedItemMax_g) {
            total = recommendedItemMax_g;
        }
        bool bottomLine = false;
        int Count;
        Vector3 topPos = new Vector3();
        for (Count = 0; Count < total; ++Count) {
            // The third slot (Count 2) gets the bottom-line flag.
            if (Count >= 2) {
                bottomLine = true;
            }
            topPos.x = (Count * recommendedItemOffsetSizeX_g) + recommendedItemBasePosX_g;
            topPos.y = recommendedItemBasePosY_g;
            ShopItemObject shopItem = recommendedList_[Count];

            // サポートアイテムスクリプトの生成
            string itemType = Singleton<ItemsTableAccessor>.Instance.getCategory(shopItem.ItemId);
            // The category lookup decides whether a card is drawn; only consumable items are
            // placed here.
            if (itemType == "consumable") {
                GameObject card = (GameObject)UnityEngine.Object.Instantiate(prefabConsumable_);
                dispItemRecommended_.Add(card);
                card.transform.parent = win_.transform;
                card.transform.localPosition = new Vector3(
                    topPos.x,
                    topPos.y,
                    itemZ_g);
                ShopItemSupport itemSupport = card.GetComponent<ShopItemSupport>();
                itemSupport.init(Count, recommendedList_[Count], bottomLine, false);
                itemSupport.SelectedFunction = win_.onSelectedItemFunc;
            }
        }
    }

    // おすすめ項目の表示
    private int updateRecommendedItem() {
        // The counterpart of updateSupportItem: it draws the non-consumable entries among the
        // first three recommended items with the building prefab. Five entries give total 3 at x
        // -216, 0 and 216, and the third gets the bottom-line flag.
        dispItemRecommended_.Clear();

        int total = recommendedList_.Count;
        if (total > recommendedItemMax_g) {
            total = recommendedItemMax_g;
        }
        
        bool bottomLine = false;
        
        int Count;
        Vector3 topPos = new Vector3();
        // 表示件数を設計仕様3件に制限
        for (Count = 0; Count < total; ++Count) {
            if (Count >= 2) {
                bottomLine = true;
            }
            topPos.x = (Count * recommendedItemOffsetSizeX_g) + recommendedItemBasePosX_g;
            topPos.y = recommendedItemBasePosY_g;
            ShopItemObject shopItem = recommendedList_[Count];

            // サポートアイテムはスキップする
            string itemType = Singleton<ItemsTableAccessor>.Instance.getCategory(shopItem.ItemId);
            if (itemType != "consumable") {
                GameObject card = (GameObject)UnityEngine.Object.Instantiate(prefabItem_);
                dispItemRecommended_.Add(card);
                card.transform.parent = win_.transform;
                card.transform.localPosition = new Vector3(
                    topPos.x,
                    topPos.y,
                    itemZ_g);
                ShopItemBuild item = card.GetComponent<ShopItemBuild>();
                item.init(Count, recommendedList_[Count], bottomLine,false);
                item.SelectedFunction = win_.onSelectedItemFunc;
                item.UpdateDraft = updateDraft;
            }
        }
        // Returns the capped slot count, which includes slots skipped as consumables, not the
        // number of cards created.
        return total;
    }

    // ローカルリストから店のリストを生成する
    private ShopItemObject createItemObject(string key, Hashtable item) {

        // Builds one entry from a server record: state, new flag and discount come from the
        // record, price from setPrice and sort number from the shop table. Grade and level start
        // at 1, exp at 0 and remain at -1.
        var shopTable = Singleton<ShopItemTableAccessor>.Instance;
        var buildTable = Singleton<BuildingsTableAccessor>.Instance;
        var hashItem = new HashAccessor(item);
        ShopItemObject shopItem = new ShopItemObject();
        shopItem.Key = key;
        shopItem.ShopItemId = key;
        shopItem.State = hashItem.getString("state");
        shopItem.IsNewBuyable = hashItem.getBool("isNewBuyable");
        shopItem.IsInSaleState = hashItem.getBool("discount");
        shopItem.Price = setPrice(shopItem.ShopItemId);
        shopItem.No = shopTable.getSortNo(key);

        shopItem.Grade = 1;
        shopItem.Level = 1;
        shopItem.Exp = 0;
        shopItem.Remain = -1;
        // The first id from the shop-to-item conversion becomes ItemId.
        shopItem.ItemIds = convShopIdToItemId(key);
        shopItem.ItemId = shopItem.ItemIds[0];
        // Ids beginning with country are resolved for the user's country, and ItemIds[0] is
        // overwritten to match.
        if (shopItem.ItemId.StartsWith("country")) {
            string country = Singleton<UserStatus>.Instance.Entry.country_;
            shopItem.ItemId = Singleton<ShopItemCountryTableAccessor>.Instance.getItemId(shopItem.ItemId, country);
            shopItem.ItemIds[0] = shopItem.ItemId;
        }

        // 建物の建設に必要なドラフトのID
        shopItem.DraftId = Singleton<ItemsTableAccessor>.Instance.getParameterId(shopItem.ItemId);
        // The draft gives the building type, which drives size, level-up type and later the
        // CanBuild and cost checks.
        shopItem.BuildingTypeId = Singleton<DraftTableAccessor>.Instance.getBuildType(shopItem.DraftId);
        Vector2 buildSize = buildTable.getSize(shopItem.BuildingTypeId);
        // 建物の一辺のマス数
        shopItem.Size = (int)buildSize.x;
        // 建物のレベルアップタイプ
        shopItem.LevelupTypeId = buildTable.getLevelUpTypeId(shopItem.BuildingTypeId);
        // The raw level-up type is replaced by a key combined with grade 1 and level 1.
        shopItem.LevelupTypeId = LevelUpTableAccessor.createKey(shopItem.LevelupTypeId, shopItem.Grade, shopItem.Level);
        return shopItem;
    }

     // ローカルリストの更新
    // arg2 リストを再生成したいObjectListを指定
    protected override void resetItems(Hashtable hash, List<ShopItemObject> list) {
        // 前回のリストを削除
        list.Clear();

        // After the clear, an empty table leaves the list empty.
        if(hash.Count == 0){
            return;
        }
        
        // Keys must be strings and values Hashtables, or the casts throw. Entries are added in
        // table order and then sorted ascending by No; the comparer subtracts, so No 5 against No
        // 2 gives 3 and the 2 goes first.
        foreach(string key in hash.Keys) {
            Hashtable item = (Hashtable)hash[key];
            var hashItem = new HashAccessor(item);
            var shopItem = createItemObject(key, item);

            // ローカルリストに追加
            list.Add(shopItem);
        }
        // 表示優先度でソート
        list.Sort((l, r) => l.No - r.No);
    }

    private void setShopList(PageObject pageObj, Hashtable hash, int upperLimit) {
        // mapId must be a boxed int. It is stored first because filterItems below checks CanBuild
        // against it.
        mapId_ = (int)hash["mapId"];
        Hashtable dicShopItems = hash["shopItems"] as Hashtable;
        Hashtable dicRecommendedItems = hash["recommendedItems"] as Hashtable;

        //アイテムリスト作成
        resetItems(dicShopItems, list_);
        resetItems(dicRecommendedItems, recommendedList_);

        // Runs after both lists exist and overwrites the DraftId set by createItemObject with the
        // saved draft's id, adding its amount.
        setDraftInfoAll();

        filterItems();
        sortItems();

        // The page is sized from sort_ here, even if the recommended view is active.
        pageObj.init(sort_.Count , upperLimit);
        win_.jump(1, recommendedUpdate_);
    }

	// 建造リストの表示アイテムをドラフト情報で初期化
	void setDraftInfoAll(){
        // Each entry in both lists is replaced with setDraftInfo's result.
        for (int i = 0; i < list_.Count; ++i) {
            list_[i] = setDraftInfo(list_[i]);
        }
        for (int i = 0; i < recommendedList_.Count; ++i) {
            recommendedList_[i] = setDraftInfo(recommendedList_[i]);
        }
	}

	
	 private ShopItemObject setDraftInfo(ShopItemObject shopItem) {
        // The draft is found by the parameter id derived from ItemId, and its id and amount are
        // copied onto the entry.
        BuildingDrafts.BuildingDraft draft = ServiceLocator<BuildingDrafts>.Instance.getDraft(convItemIdToParameterId(shopItem.ItemId));
        shopItem.DraftId = draft.id;
        shopItem.Amount = draft.amount;
		return shopItem;
	}

    /// <summary>
    /// Returns true when the building type has no produce cost, or when each listed cost is covered
    /// by the user's resource of that name; the first shortfall ends the check with false.
    /// </summary>
    private bool checkBuildingResource(string buildingTypeId) {
        bool result = true;
        var userStatus = Singleton<UserStatus>.Instance;
        var buildings = Singleton<BuildingsTableAccessor>.Instance;
        var cost = buildings.getProduceCost(buildingTypeId);
        if (cost != null) {
            for (int i = 0; i < cost.Value.num; ++i) {
                // Amounts are unboxed as double and truncated to int; a cost of 120.0 against 100
                // of that resource fails.
                int costValue = (int)(double)cost.Value.costAmount[i];
                string resourceName = (string)cost.Value.costType[i];
                if (userStatus.getResourceValue(resourceName) < costValue) {
                    result = false;
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Card callback: saves the item's amount to its draft, creating a draft for ItemId when the
    /// stored id resolves to none. For a build request it then checks politic points and resources
    /// before asking the window to build.
    /// </summary>
    private void updateDraft(ShopItemObject itemObj, string draftId, bool isBuild) {
        var draftManager = ServiceLocator<BuildingDrafts>.Instance;
        var draft = draftManager.getDraft(itemObj.DraftId);
        // A none id means no draft exists yet; the new draft's id is stored on the item so later
        // calls find it.
        if (draft.id == "none") {
            draft = draftManager.addDraft(itemObj.ItemId);
            itemObj.DraftId = draft.id;
        }
        draftManager.updateAmount(itemObj.DraftId, itemObj.Amount);
        if (isBuild) {
            MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
            var user = Singleton<UserStatus>.Instance;
            // With zero politic action points the cost-empty window opens and nothing is built;
            // its callback does nothing.
            if (user.getActionPointValue(UserStatus.politicActionPointkeyName_g) == 0) {
                PoliticCostEmptyMsg.costEmptyWindowFromResourceName("pp", PoliticCostEmptyMsg.ErrorType.Building, (result) => {
                    return;
                });
            } else if (!checkBuildingResource(itemObj.BuildingTypeId)) {
                // The shortfall message is the two table messages joined by the table's line-break
                // message.
                string combinedMessage = messageTable.getMessage("POLITIC_MSG_ERROR_LACK_OF_BUILDING_RESOURCE") +
                                         messageTable.getMessage("SYSTEM_MSG_CRLF") +
                                         messageTable.getMessage("POLITIC_MSG_CANT_BUILDING");
                ServiceLocator<WindowController>.Instance.createInstantWindowDirect(combinedMessage, null);
            } else {
                // The window buys and builds with the draft id and amount only when both points
                // and resources pass.
                win_.buyToBuild(itemObj.DraftId, itemObj.Amount);
            }
        }

        // 更新されたアイテムを更新
        ShopItemObject target;
        // 自由条件購入用のsort_リストの更新
        for (int i = 0; i < list_.Count; ++i) {
            // Only the first list_ entry with the same ShopItemId gets the new amount.
            target = list_[i];
            if (itemObj.ShopItemId == target.ShopItemId) {
                target.Amount = itemObj.Amount;
                break;
            }
        }
        // Refilters and resorts so that sort_ reflects the changed amount before the redraw.
        filterItems();
        sortItems();
        // おすすめアイテム部分の更新
        for (int i = 0; i < recommendedList_.Count; ++i) {
            target = recommendedList_[i];
            if (itemObj.ShopItemId == target.ShopItemId) {
                target.Amount = itemObj.Amount;
                // 同じ要素が別の位置にある可能性がある
            }
        }
        // Redraws whichever view is active.
        win_.update(recommendedUpdate_);
    }

    /// <summary>
    /// Rebuilds filter_ from list_. Buildings that CanBuild rejects for mapId_ are skipped, and the
    /// rest are kept when their class building type maps through getFilter to filterType_.
    /// </summary>
    public override void filterItems() {
        var userStatus = Singleton<UserStatus>.Instance;
        var building = Singleton<BuildingsTableAccessor>.Instance;
        filter_.Clear();
        for (int i = 0; i < list_.Count; ++i) {
            ShopItemObject shopItem = list_[i];
            if (!building.CanBuild(shopItem.BuildingTypeId, mapId_)) {
                continue;
            }
            var buidingFilter =
                userStatus.getFilter(shopTableAccessor_.getClassBuildingType(shopItem.ShopItemId));
            if (filterType_ == userStatus.getFilter(shopTableAccessor_.getClassBuildingType(shopItem.ShopItemId))) {
                filter_.Add(shopItem);
            }
        }
    }

    /// <summary>
    /// True when at least one new-buyable item can also be built on the current map; stops at the
    /// first such item.
    /// </summary>
    public override bool IsNewItem() {
        var building = Singleton<BuildingsTableAccessor>.Instance;
        for (int i = 0; i < list_.Count; ++i) {
            ShopItemObject shopItem = list_[i];
            if (!shopItem.IsNewBuyable) {
                continue;
            }
            if (building.CanBuild(shopItem.BuildingTypeId, mapId_)) {
                return true;
            }
        }
        return false;
    }
}
