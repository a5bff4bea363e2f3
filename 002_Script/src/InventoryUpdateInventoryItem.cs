using System.Collections.Generic;

/// <summary>
/// Builds the paged grid of consumable items. init picks the filter from filterTable_ and rebuilds
/// list_ from every item id in the item inventory, giving each entry its potion id, amount, item id
/// and sort number. It orders list_ by that number, keeps the entries whose potion category maps to
/// the filter, copies them unchanged into sort_, then sizes the page object and jumps the window to
/// page 1. update spawns one prefab per index in the page's range and wires both the selection and
/// item-use callbacks to the window.
/// </summary>
public class InventoryUpdateInventoryItem : InventoryUpdate
{
    #region variable
    // 定数
    float itemBasePosY_g  = -29.0f;
    const float itemBasePosYLow_g  = -29.0f;
    /// <summary>
    /// The constructor replaces itemBasePosY_g with -29 for the low layout and -64 for any other.
    /// </summary>
    const float itemBasePosYHig_g  = -64.0f;
    // 表示最大数
    const int itemDispUpperLimit_g = 3;
    // アイテムの表示基準位置
    const float itemBasePosX_g  = -216.0f;
    // ページの大きさ
    const float itemOffsetSizeX_g = 216.0f;
    const float itemOffsetSizeY_g = -208.0f;

    const int itemColumn_g  =    3;      // 一ライン3つ
    const float itemZ_g     =   -0.3f;
    /// <summary>
    /// From the seventh item of an updateItem call onward, items are created unselectable.
    /// </summary>
    const int itemBottomLine_g = 3;      // 一ページの最大ライン数
    List<UnityEngine.GameObject> dispItem_;
    ItemFilter filterType_;
    #endregion

    // フィルタリング
    List<ItemFilter> filterTable_ = new List<ItemFilter>()
    {
        ItemFilter.potion,
        ItemFilter.doping,
        ItemFilter.gradeup,
        ItemFilter.inheritskill,
        ItemFilter.key,
    };

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public InventoryUpdateInventoryItem( InventoryWindow win ) : base()
    {
        win_ = win;
        prefabItem_ = SceneResources.load<UnityEngine.GameObject>( "InventoryItemInventoryItem" );
        dispItem_ = new List<UnityEngine.GameObject>();
        filterType_ = ItemFilter.potion;

        // レイアウトによって描画位置の調整
        if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
        {
            itemBasePosY_g = itemBasePosYLow_g;
        }
        else
        {
            itemBasePosY_g = itemBasePosYHig_g;
        }
	}

    #region IF
    /// <summary>
    /// 初期化
    /// </summary>
    public override void init( PageObject pageObj, int filterIndex )
	{
        // The filter is taken from filterIndex.
        filterType_ = filterTable_[filterIndex];
        // The filter must be set before this point because setInventoryList filters with it.
        string[] list = ServiceLocator<PoliticItemInventory>.Instance.getItemIds();
        setInventoryList( pageObj, list, itemDispUpperLimit_g );
	}

    /// <summary>
    /// 表示するアイテム群を変更する
    /// </summary>
    public override void changeClassify( PageObject pageObj, InventoryClassify.InventoryClassifyId id )
    {
        int index = (int)id;
        // The classify id's int value indexes filterTable_; values outside 0 to 4 make the indexer
        // throw.
        filterType_ = filterTable_[index];

        filterItems();
        sortItems();
        pageObj.init( sort_.Count, itemDispUpperLimit_g );
        win_.jump( 1 );
	}

	/// <summary>
	/// 更新
	/// </summary>
	public override int update( PageObject pageObj )
	{
        int dispCount = 0;

        // 表示範囲外は更新しない
        dispCount = updateItem( pageObj.BeginItemNo, pageObj.EndItemNo );

		return dispCount;
	}
    #endregion

    #region private
    /// <summary>
    /// アイテムを更新
    /// </summary>
    int updateItem(int startNo, int endNo)
    {
        dispItem_.Clear();
        int dispCount = 0;
        int itemCount = 0;
        int itemLine = 0;
        bool unselectable = false;
        UnityEngine.Vector3 pos = new UnityEngine.Vector3();

        // Inclusive range: startNo 0 and endNo 5 fill two lines of three.
        for (int i = startNo; i <= endNo; i++)
        {
            pos.x = itemCount * itemOffsetSizeX_g + itemBasePosX_g;
            pos.y = itemLine * itemOffsetSizeY_g + itemBasePosY_g;

            // 生成
            UnityEngine.GameObject item = UnityEngine.Object.Instantiate( prefabItem_ ) as UnityEngine.GameObject;
            dispItem_.Add( item );
            item.transform.parent = win_.transform;
            item.transform.localPosition = new UnityEngine.Vector3( pos.x, pos.y, itemZ_g );
            InventoryItemInventoryItem itemObj = item.GetComponent<InventoryItemInventoryItem>();
            itemObj.init( sort_[i], i, unselectable );
            itemObj.OnSelectedFunc = win_.onSelectedItemFunc;
            // Item use is forwarded to the window's callbackItemUse alongside the selection
            // callback.
            itemObj.CallbackIteUse = win_.callbackItemUse;

            // Trace: itemLine becomes 1 after the third item and 2 after the sixth, meeting
            // itemBottomLine_g - 1.
            if ((++itemCount) == itemColumn_g)
            {
                itemCount = 0;
                itemLine++;

                if (itemLine >= itemBottomLine_g - 1)
                {
                    unselectable = true;
                }
            }
            dispCount++;
        }

        return dispCount;
    }

    /// <summary>
    /// リストの設定
    /// </summary>
    void setInventoryList( PageObject pageObj, string[] list, int upperLimit)
	{
        // Order matters: filterItems reads list_, and pageObj.init uses the count left in sort_.
        resetItems( list );
		filterItems();
		sortItems();
        pageObj.init( sort_.Count, upperLimit );

        win_.jump( 1 );
	}

	/// <summary>
	/// アイテムリストの作成
	/// </summary>
	InventoryItemObject createItemObj( PoliticItemParameter param )
	{
        PotionTableAccessor potionAcc = Singleton<PotionTableAccessor>.Instance;
        InventoryItemObject obj = new InventoryItemObject();
        obj.No = potionAcc.getSortNo(param.PotionId );
        obj.Key = param.PotionId;
        obj.PotionId = obj.Key;
        // Unlike building entries, the amount comes from the inventory parameter instead of being
        // fixed at 1.
        obj.Amount = param.Amount;
        obj.ItemId = potionAcc.getItemId(param.PotionId);
        return obj;
    }

    /// <summary>
    /// 再設定
    /// </summary>
    public override void resetItems(string[] list)
    {
        list_.Clear();

        for (int i = 0; i < list.Length; i++)
        {
            PoliticItemParameter param = ServiceLocator<PoliticItemInventory>.Instance.get(list[i]);
            // After the loop, entries are sorted ascending by No; List.Sort is not stable, so
            // equal No values keep no guaranteed order.
            list_.Add(createItemObj( param ));
        }

        // アイテム表示IDでソート
        list_.Sort((lsh, rsh) => { return lsh.No - rsh.No; });
    }

    /// <summary>
    /// フィルタリング
    /// </summary>
    public override void filterItems()
    {
        UserStatus userStatus = Singleton<UserStatus>.Instance;
        PotionTableAccessor potionAcc = Singleton<PotionTableAccessor>.Instance;
        // フィルタのクリア
        filter_.Clear();

        // フィルタリング
        for (int i = 0; i < list_.Count; i++)
        {
            InventoryItemObject item = list_[i];

            // An entry passes when its potion category, mapped through the user's filter settings,
            // equals filterType_.
            if (filterType_ == userStatus.getFilter( potionAcc.getCategory( item.PotionId ) ) )
            {
                filter_.Add( item );
            }
        }
    }

    /// <summary>
    /// ソート
    /// </summary>
    public override void sortItems()
    {
        // sort_ is refilled in filter_ order with no reordering, so the display keeps the No order
        // from resetItems; an empty filter_ leaves sort_ empty.
        sort_.Clear();
        for (int i = 0; i < filter_.Count; i++)
        {
            sort_.Add(filter_[i]);
        }
    }
    #endregion
}
