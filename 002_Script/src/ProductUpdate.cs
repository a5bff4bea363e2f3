/*
 * Turns the products Hashtable passed to the product window into a sorted list of ShopItemObject
 * and instantiates one ProductItem for each entry of the current page. Data moves from list_
 * (sorted by sort number) to filter_ to sort_, and update reads only sort_, so resetItems,
 * filterItems and sortItems must run in that order before a page is drawn. init does this once,
 * sizes the PageObject and asks the window to jump to page 1, which in turn calls update.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Productアイテム作成クラス.
/// </summary>
public class ProductUpdate
{
    // デリゲート宣言.
    // ロード終了後処理.
    public delegate void LoadedCallback();
    
    // アイテム矢印ボタンの高さ
    // 4段.
    // Low解像度用.
    private float itemBasePosY_g = -29.0f;
    private const float itemBasePosYLow_g = -29.0f;
    // 2段.
    // High解像度用.
    private const float itemBasePosYHig_g = -64.0f;
    
    // 1段につき3つ並ぶ
    private const int itemDispUpperLimit_g = 3;

    /// <summary>
    /// With x running from 0 to 2 and a step of 216, the columns sit at -216, 0 and 216.
    /// </summary>
    private const float itemBasePosX_g = -216.0f;

    // オブジェクトの大きさは共通の216
    private const float itemOffsetSizeX_g = 216.0f;
    /// <summary>
    /// A vertical step of 0 keeps every row at the same height, so only the column changes from one
    /// item to the next.
    /// </summary>
    private const float itemOffsetSizeY_g = 0.0f;
    private const int   itemColumn_g = 3;
    private const float itemZ_g = -0.1f;
    private const int   itemBottomLine_g = 3;

    // Product ウィンドウ.
    private ProductWindow win_;

    // Ｓｈｏｐアイテムプレハブ.
    private GameObject prefabItem_;

    // リスト.
    private List<ShopItemObject> list_;

    // リスト保存.（フィルター処理）
    private List<ShopItemObject> filter_;

   //リスト保存.（ソート処理）
    private List<ShopItemObject> sort_;

    // ページ数は最初に取得するファイル必要があるのでハッシュで受け取る
    private string buildingTypeId_;
    private int buildingLevel_;
    private int grade_;

    public enum ProductFilterType
    {
        all,	// 全て
    }

    public enum ProductSortType
    {
        ascendOrder,        // 昇順.
        descendOrder,       // 降順.
    }

    // 外部から使用される処理

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name='win'>
    /// Product ウィンドウ.
    /// </param>
    public ProductUpdate(ProductWindow win)
    {
        win_ = win;

        list_ = new List<ShopItemObject>();
        filter_ = new List<ShopItemObject>();
        sort_ = new List<ShopItemObject>();

        prefabItem_ = SceneResources.load<GameObject>("ProductItem");

        buildingLevel_ = 1;
        buildingTypeId_ = String.Empty;
        grade_ = 1;

        // 解像度によって基準座標が違うので選択して判定
        if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
        {
            itemBasePosY_g = itemBasePosYLow_g;
        }
        else
        {
            itemBasePosY_g = itemBasePosYHig_g;
        }
    }

    public void init(PageObject pageObj, Hashtable hash)
    {
        Hashtable products = hash["products"] as Hashtable;

        // お店のレベル
        if (hash.ContainsKey("level"))
        {
            buildingLevel_ = (int)hash["level"];
        }
        // お店ID
        if (hash.ContainsKey("buildingTypeId"))
        {
            buildingTypeId_ = (string)hash["buildingTypeId"];
            grade_ = Singleton<BuildingsTableAccessor>.Instance.getGrade(buildingTypeId_);
        }

        // resetItems copies grade_ and buildingLevel_ into each item, so both are read from the
        // hash first; keys that are missing keep the defaults of 1 set in the constructor.
        resetItems(products);
        filterItems(ProductFilterType.all);
        sortItems(ProductSortType.ascendOrder);

        // Page sizing uses the product count and itemDispUpperLimit_g, which is 3.
        pageObj.init(products.Count, itemDispUpperLimit_g);

        win_.jump(1);
    }

    public int update(PageObject pageObj)
    {
        int cnt = 0;
        int x = 0;		// アイテム数の制御
        int y = 0;		// 縦の段数
        bool isBottomLine = false;
        Vector3 pos = new Vector3();
        // Item numbers from BeginItemNo to EndItemNo are used directly as indices into sort_, and
        // the returned count is how many cells were created.
        for (int no = pageObj.BeginItemNo; no <= pageObj.EndItemNo; no++)
        {
            // 位置決めを書き直し
            pos.x = x * itemOffsetSizeX_g + itemBasePosX_g;
            pos.y = y * itemOffsetSizeY_g + itemBasePosY_g;

            // プレハブからインスタンス.
            GameObject ob = (GameObject)GameObject.Instantiate(prefabItem_);
            // 作成したアイテムの親をアイテムリストにする.
            ob.transform.parent = win_.transform;
            ob.transform.localPosition = new Vector3(pos.x, pos.y, itemZ_g);

            ProductItem item = ob.GetComponent<ProductItem>();
            // Every cell reports its selection to the window's onSelectedItemFunc.
            item.init(no, sort_[no], isBottomLine, false);
            item.SelectedFunction = new ShopItem.OnSelectedFunction( win_.onSelectedItemFunc );

            // 横座標を変更する
            if( ( ++x /*横後へ進め*/ ) == itemDispUpperLimit_g /* アイテム横最大数3マスごと．*/ ){
                x = 0/*横座標を初期化する*/;

                // 縦座標を変更する
                y++/*縦座標を1マスずらす*/;
                
                // 縦座標が３の表示したときボーダー線を表示
                if( y >= 2 ){
                    // After six items y reaches 2, so from the seventh item on each cell is
                    // initialised with the bottom line.
                    isBottomLine = true;
                }
            }

            cnt++;
        }
        /*ページ表示件数*/
        return cnt;
    }

    public void resetItems(Hashtable hash)
    {
        list_.Clear();

        ProductsTableAccessor productTable = Singleton<ProductsTableAccessor>.Instance;
        ItemsTableAccessor itemTable = Singleton<ItemsTableAccessor>.Instance;
        
        int cnt = 0;
        foreach (string key in hash.Keys)
        {
            ShopItemObject shopItem = new ShopItemObject();
            shopItem.Key = key;
            shopItem.ProductId = key;
            shopItem.ItemId = productTable.getItemId(key);
            shopItem.BuildingTypeId = itemTable.getParameterId(shopItem.ItemId);
            shopItem.No = productTable.getSortNo(key);
            shopItem.Grade = grade_;
            shopItem.Level = buildingLevel_;

            list_.Add(shopItem);
            cnt++;
        }
        
        // Sorts ascending by sort number; products without a table row get -1 and so come first.
        list_.Sort(
            delegate(ShopItemObject l, ShopItemObject r)
            {
                return l.No - r.No;
            }
        );
    }

    public void filterItems(ProductFilterType filterType)
    {
        filter_.Clear();

        // Only the all filter exists; any other value leaves filter_ empty.
        switch (filterType)
        {
            case ProductFilterType.all:
                for (int i = 0; i < list_.Count; i++)
                {
                    filter_.Add(list_[i]);
                }
                break;
            default:
                break;
        }
    }

    public void sortItems(ProductSortType sortType)
    {
        sortNormal();
    }



    //--------------------------------------------------
    private void sortNormal()
    {
        sort_.Clear();
        if (filter_.Count == 0)
        {
            return;
        }
        for (int i = 0; i < filter_.Count; i++)
        {
            sort_.Add(filter_[i]);
        }
    }
}
