/*
 * Drives the support-item shop page: it loads consumable data through the base class, filters
 * list_ by the item class chosen in changeClassify, and places ShopItemSupport cards on the window
 * in three-column rows. init starts the load when list_ is empty. Once data exists, it sizes the
 * page, jumps to page 1 and registers a sale-state callback that reloads the list; onClose removes
 * that callback. update refilters and resorts on every call before drawing either the page slice
 * of sort_ or up to three recommended entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopUpdateSupport : ShopUpdate {
    private List<GameObject> dispItem_;
    private List<GameObject> dispItemRecommended_;
    private ShopItemTableAccessor shopTableAccessor_;
    // 表示項目単位の定義
    private ItemFilter filterType_;
    /// <summary>
    /// Page remembered by init so the sale callback can reload into it; null until init runs with
    /// data.
    /// </summary>
    private PageObject pageObj_;

    /// <summary>
    /// Indexed by the classify id's hash code in changeClassify, so that value must fall within
    /// these seven entries.
    /// </summary>
    private List<ItemFilter> filterTable_ = new List<ItemFilter> {
        ItemFilter.potion,
        ItemFilter.doping,
        ItemFilter.gradeup,
        ItemFilter.inheritskill,
        ItemFilter.ticket,
        ItemFilter.key,
        ItemFilter.special,
    };

    private const float itemBasePosYLow_g = -29.0f;
    private const float itemBasePosYHig_g = -64.0f;
    /// <summary>
    /// Picked in the constructor for both general and recommended rows: -29 for the Low layout, -64
    /// otherwise.
    /// </summary>
    private float itemBasePosY_g = itemBasePosYLow_g;
    private float recommendedItemBasePosY_g =itemBasePosYLow_g;
    
    private const int itemDispUpperLimit_g = 3;
    private const float itemBasePosX_g = -216.0f;
    private const float itemOffsetSizeX_g = 216.0f;		// アイテム表示画像サイズ分
    private const float itemOffsetSizeY_g = 0.0f;
    private const int itemColumn_g = 3;
    /// <summary>
    /// Local z of every support card.
    /// </summary>
    private const float itemZ_g = -0.1f;
    private const int itemBottomLine_g = 3;
    // おすすめ項目
    private const float recommendedItemBasePosX_g = -216.0f;
    private const float recommendedItemOffsetSizeX_g = 216.0f;	// アイテム表示画像サイズ分
    private const float recommendedItemOffsetSizeY_g = 0.0f;
    private const int recommendedItemMax_g = 3;

    public ShopUpdateSupport(ShopWindow win) {
        win_ = win;
        prefabItem_ = SceneResources.load<GameObject>("ShopItemSupport");
        dispItem_ = new List<GameObject>();
        dispItemRecommended_ = new List<GameObject>();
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

    public override void init(PageObject pageObj, Hashtable hash) {
        // ShopのToppage時はpost送信を省略
        if (list_.Count == 0) {
            // An empty list_ starts a load of the consumable list; the other branch only runs once
            // data is present.
            load(pageObj, "consumable", itemDispUpperLimit_g, null);
        } else {
            if (recommendedUpdate_) {
                pageObj.init(recommendedList_.Count, itemDispUpperLimit_g);
            } else {
                pageObj.init(sort_.Count, itemDispUpperLimit_g);
            }
            win_.jump(1, recommendedUpdate_);

            pageObj_ = pageObj;
            // Registering here pairs with the unregister in onClose.
            ServiceLocator<PoliticShopSaleManager>.Instance.registerUISetter(onShopSaleStateChenge);
        }
    }

    public override void onClose() {
        ServiceLocator<PoliticShopSaleManager>.Instance.unregisterUISetter(onShopSaleStateChenge);
    }

    /// <summary>
    /// Reloads the consumable list whatever state is reported, but only after init has stored a
    /// page.
    /// </summary>
    public void onShopSaleStateChenge(bool state) {
        // セールの状態に変化があったら読み込みなおす
        if (pageObj_ != null) {
            load(pageObj_, "consumable", itemDispUpperLimit_g, null);
        }
    }

    public override void changeClassify(PageObject pageObj, ShopClassify.ShopClassifyId id) {
        int target = id.GetHashCode();     // Masterアイテム分類設定
        filterType_ = filterTable_[target];
        
        filterItems();
        sortItems();
        // c99 switches to the recommended view, sized from recommendedList_.
        if (id == ShopClassify.ShopClassifyId.c99) {
            pageObj.init(recommendedList_.Count, itemDispUpperLimit_g);
            recommendedUpdate_ = true;
        } else {
            pageObj.init(sort_.Count, itemDispUpperLimit_g);
            recommendedUpdate_ = false;
        }
        win_.jump(1, recommendedUpdate_);
    }

    public override int update(PageObject pageObj, Vector2 offset, bool recommendedUpdate) {
        int viewCount = 0;

        // Filter, sort and page update run on every draw, so changes to list_ show without a
        // changeClassify.
        filterItems();
        sortItems();

        // The page is refreshed with sort_.Count even when the recommended view is drawn.
        pageObj.pageUpdate(sort_.Count, itemDispUpperLimit_g);
        if (recommendedUpdate) {
            if (win_.EnableRecommendedFlag) {
                viewCount = updateRecommendedItem();
            }
        } else {
            viewCount = updateItem(pageObj.BeginItemNo, pageObj.EndItemNo, offset);
        }
        return viewCount;
    }


    // サポートアイテムの表示
    private int updateItem(int startNo, int endNo, Vector2 offset) {
        // Uses the same grid as the building page: columns at x -216, 0 and 216 plus the offset,
        // and rows share one y because the y step is 0. The end index is clamped to the last sort_
        // entry.
        dispItem_.Clear();

		int viewCount = 0;	// 表示するアイテム数設定用

	    int baseNo;			// 表示位置X軸用
	    int offsetNo;		// 表示位置Y軸用
	    
        baseNo = 0;
		offsetNo = 0;
        bool bottomLine = false;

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
		    card.transform.parent = win_.transform;
		    card.transform.localPosition = new Vector3(
                    pos.x,
                    pos.y,
                    itemZ_g);
			ShopItemSupport item = card.GetComponent<ShopItemSupport>();
            // The card gets its window before init and the selection callback after.
            item.ParentWindow = win_;
		    item.init(i, sort_[i],bottomLine,false);
            item.SelectedFunction = win_.onSelectedItemFunc;
            // Every third card starts a new row; from the seventh card on, bottomLine is true.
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



	// おすすめ項目の表示
    private int updateRecommendedItem() {
        // Draws the first three or fewer recommended entries with no category check; the third
        // gets the bottom-line flag, and the capped count is returned.
        dispItemRecommended_.Clear();

        int total = recommendedList_.Count;
        if (total > recommendedItemMax_g) {
            total = recommendedItemMax_g;
        }
        bool bottomLine = false;

        int Count;
        Vector3 topPos = new Vector3();
        for (Count = 0; Count < total; ++Count) {
            if (Count >= 2) {
                bottomLine = true;
            }
            topPos.x = (Count * recommendedItemOffsetSizeX_g) + recommendedItemBasePosX_g;
            topPos.y = recommendedItemBasePosY_g;

            GameObject card = (GameObject)UnityEngine.Object.Instantiate(prefabItem_);
            dispItemRecommended_.Add(card);
            card.transform.parent = win_.transform;
            card.transform.localPosition = new Vector3(
                topPos.x,
                topPos.y,
                itemZ_g);
			ShopItemSupport item = card.GetComponent<ShopItemSupport>();
			item.init(Count, recommendedList_[Count],bottomLine,false);
            item.SelectedFunction = win_.onSelectedItemFunc;
        }
        return total;
    }

    private void setShopList(PageObject pageObj, Hashtable hash, int upperLimit) {
        // Rebuilds both lists from the payload, filters, sorts and sizes the page from sort_, then
        // jumps to page 1 with the recommended flag set to true.
        Hashtable dicShopItems = hash["shopItems"] as Hashtable;
        Hashtable dicRecommendedItems = hash["recommendedItems"] as Hashtable;

        //アイテムリスト作成
        resetItems(dicShopItems, list_);
        resetItems(dicRecommendedItems, recommendedList_);

        filterItems();
        sortItems();
        pageObj.init(sort_.Count, upperLimit);
        win_.jump(1, true);
    }
    
    // 項目リストに表示されるアイテムの現在状態で表示を行う
    public override void filterItems() {
        // Keeps each list_ item whose class item type maps through getFilter to filterType_; no
        // map check applies here.
        var userStatus = Singleton<UserStatus>.Instance;
        filter_.Clear();
        for (int i = 0; i < list_.Count; ++i) {
            ShopItemObject shopItem = list_[i];
            if (filterType_ == userStatus.getFilter(shopTableAccessor_.getClassItemType(shopItem.ShopItemId))) {
                filter_.Add(shopItem);
            }
        }
    }
}
