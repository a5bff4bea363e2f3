/*
 * Sets up a paid-draft shop page that uses building cards, nine per page. init requests the
 * paid_draft list through the base load when given a hash, and otherwise sizes the page from list_
 * and jumps to page 1. update and updateItem place no cards and report zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopUpdatePaidDraft : ShopUpdate
{
    private Hashtable drafts_;
    /// <summary>
    /// Per-page limit of nine, passed to both load and pageObj.init.
    /// </summary>
    private const int itemDispUpperLimit_g = 9;

	private const float itemBasePosX_g = -190.0f;
	private const float itemBasePosY_g = 60.5f;
	private const float itemOffsetSizeX_g = 188.0f;		// アイテム表示画像サイズ分
	private const float itemOffsetSizeY_g = 0.0f;
	private const int itemColumn_g = 9;
	private const float itemZ_g = -0.1f;
	// おすすめ項目
	private const float recommendedItemBasePosX_g = 615.0f;
	private const float recommendedItemBasePosY_g = -60.5f;
	private const float recommendedItemOffsetSizeY_g = 0.0f;
	private const int recommendedItemMax_g = 3;
	
	private List<GameObject> dispItem_;

	public ShopUpdatePaidDraft(ShopWindow win) {
		win_ = win;
		prefabItem_ = SceneResources.load<GameObject>("ShopItemBuild");
        dispItem_ = new List<GameObject>();
	}

    public override void init(PageObject pageObj, Hashtable hash) {
        // The recommended view is turned off on every init of this page.
        recommendedUpdate_ = false;
        // 初回時はloadを発行　データが来た際にinitを呼びなおす
        if (hash != null) {
            load(pageObj, "paid_draft", itemDispUpperLimit_g, null);
        } else {
            pageObj.init(list_.Count, itemDispUpperLimit_g);
            win_.jump(1 , recommendedUpdate_);
        }
    }

    public override int update(PageObject pageObj, Vector2 offset, bool recommendedUpdate) {
        int viewCount = 0;
        return viewCount;
    }

    private int updateItem(int startNo, int endNo, Vector2 offset) {
		dispItem_.Clear();

		int viewCount = 0;	// 表示するアイテム数設定用
        return viewCount;
    }

    private void updateRecommendedItem() {
    }

    private void setShopList(PageObject pageObj, Hashtable hash, int upperLimit) {
    }
}
