using System.Collections.Generic;

/// <summary>
/// Builds the paged grid of owned buildings for the inventory view. init records the filter index
/// in FilterIndex and rebuilds list_ from every owned building id. It keeps only entries that
/// CanBuild allows on MapId and whose category matches the filter, lets sortItems fill sort_, then
/// sizes the page object and jumps the window to page 1. changeClassify updates FilterIndex and
/// redoes the filter, sort and paging on the existing list_. update spawns one prefab per index in
/// the page's range and hands presses to the window's onSelectedItemFunc.
/// </summary>
public class InventoryUpdateInventoryBuild : InventoryUpdate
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
    /// <summary>
    /// A zero vertical step puts every line at the same Y.
    /// </summary>
    const float itemOffsetSizeY_g = 0.0f;

    const int itemColumn_g =    3;      // 一ライン3つ
    const float itemZ_g    =   -0.3f;
    /// <summary>
    /// Once the line counter reaches this value minus one, later items in the call are created
    /// unselectable.
    /// </summary>
    const int itemBottomLine_g = 3;      // 一ページの最大ライン数
    List<UnityEngine.GameObject> dispItem_;

    BuildingFilter filterType_;
    #endregion

    // フィルタリング
    List<BuildingFilter> filterTable_ = new List<BuildingFilter>()
    {
        BuildingFilter.product,
        BuildingFilter.castleTown,
        BuildingFilter.tactics,
        BuildingFilter.friend,
        BuildingFilter.decoration,
    };

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public InventoryUpdateInventoryBuild( InventoryWindow win ) : base()
    {
        win_ = win;
        prefabItem_ = SceneResources.load<UnityEngine.GameObject>( "InventoryItemInventoryBuild" );
        dispItem_ = new List<UnityEngine.GameObject>();
        // FilterIndex and filterType_ start at index 0, the first entry of filterTable_, until
        // init or changeClassify changes them.
        FilterIndex = 0;
        filterType_ = BuildingFilter.product;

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
    void setFilter(int index)
    {
        // FilterIndex and filterType_ are always set together, here and in changeClassify.
        FilterIndex = index;
        filterType_ = filterTable_[index];
    }
    #region IF
    /// <summary>
    /// 初期化
    /// </summary>
    public override void init( PageObject pageObj, int filterIndex )
	{
        string[] list = ServiceLocator<PoliticBuildingInventory>.Instance.getBuildingsIds();
        setFilter(filterIndex);
        setInventoryList( pageObj, list, itemDispUpperLimit_g );
    }

    /// <summary>
    /// 分類方法を変更する
    /// </summary>
    public override void changeClassify( PageObject pageObj, InventoryClassify.InventoryClassifyId id )
    {
        // The classify id's int value is stored and used as the index; outside 0 to 4, the indexer
        // throws.
        FilterIndex = (int)id;
        filterType_ = filterTable_[FilterIndex];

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

        // Inclusive range; itemCount 0, 1 and 2 give X -216, 0 and 216 at one shared Y.
        for (int i = startNo; i <= endNo; i++)
        {
            pos.x = itemCount * itemOffsetSizeX_g + itemBasePosX_g;
            pos.y = itemLine * itemOffsetSizeY_g + itemBasePosY_g;
            // 生成
            UnityEngine.GameObject item = UnityEngine.Object.Instantiate( prefabItem_ ) as UnityEngine.GameObject;
            dispItem_.Add( item );

            item.transform.parent = win_.transform;
            item.transform.localPosition = new UnityEngine.Vector3( pos.x, pos.y, itemZ_g );

            InventoryItemInventoryBuild itemObj = item.GetComponent<InventoryItemInventoryBuild>();
            itemObj.init( sort_[i], i, unselectable );
            itemObj.OnSelectedFunc = win_.onSelectedItemFunc;

            // Trace: itemLine reaches 2 after the sixth item, so items from the seventh on are
            // unselectable.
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
    void setInventoryList( PageObject pageObj, string[] list, int upperLimit )
	{
        // Order matters: filterItems reads list_, and pageObj.init uses the count sortItems leaves
        // in sort_.
        resetItems( list );
        filterItems();
        sortItems();
        pageObj.init( sort_.Count, upperLimit );

        win_.jump( 1 );
	}

	/// <summary>
	/// アイテムリストの作成
	/// </summary>
	InventoryItemObject createItemObject( PoliticBuildingParameter param, string buildId)
	{
        BuildingsTableAccessor buildAcc = Singleton<BuildingsTableAccessor>.Instance;
        InventoryItemObject obj = new InventoryItemObject();
        obj.Key = param.buildingTypeId_;
        obj.No = buildAcc.getSortNo(param.buildingTypeId_);
        obj.BuildId = buildId;
        obj.BuildingTypeId = obj.Key;
        obj.Amount = 1;
        obj.ItemId = buildAcc.getItemId( obj.BuildingTypeId );
        obj.Exp = param.exp_;
        obj.Level = param.level_;
        obj.Grade = buildAcc.getGrade( param.buildingTypeId_ );
        UnityEngine.Vector2 size = buildAcc.getSize( param.buildingTypeId_ );
        obj.Size = (int)size.x;
        obj.LevelupTypeId = buildAcc.getLevelUpTypeId( obj.BuildingTypeId );
        // The table's level-up type id is replaced by a key combining it with grade and level.
        obj.LevelupTypeId = LevelUpTableAccessor.createKey(obj.LevelupTypeId, obj.Grade, obj.Level);
        obj.Selected = false;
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
            PoliticBuildingParameter param = ServiceLocator<PoliticBuildingInventory>.Instance.get(list[i]);

            // After the loop, entries are sorted ascending by No; List.Sort is not stable, so
            // equal No values keep no guaranteed order.
            list_.Add( createItemObject( param, list[i] ) );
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
        BuildingsTableAccessor buildAcc = Singleton<BuildingsTableAccessor>.Instance;
        // フィルタのクリア
        filter_.Clear();

        // フィルタリング
        for (int i = 0; i < list_.Count; i++)
        {
            InventoryItemObject item = list_[i];

            // Buildings that CanBuild rejects for MapId are skipped before the category test, so
            // they never reach filter_ or sort_.
            if (!buildAcc.CanBuild(item.BuildingTypeId, MapId)) continue;

            if (filterType_ == userStatus.getFilter( buildAcc.getCategoryType( item.BuildingTypeId ) ) )
            {
                filter_.Add( item );
            }
        }
    }
    #endregion
}
