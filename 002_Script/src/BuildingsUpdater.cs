/*
 * Builds the list of buildings a player can place on a map from server data, narrows it to one
 * category, orders it, and creates one on-screen item per building on the current page. Data moves
 * from init or resetItems into list_. filterItems then copies the matching entries into filter_,
 * and sortItems copies filter_ into sort_ in the chosen order. The window calls update for each
 * page, and update reads sort_ by item number, so sort_ must be rebuilt before any page jump. A
 * category or order change reruns the filter and sort steps, then returns the window to page 1.
 */
using System;
using System.Collections.Generic;
using System.Collections;

public class BuildingsUpdater {
	/// <summary>
	/// Order applied by sortItems: normal keeps the sort-number order set by resetItems, while
	/// possession and size order by ascending Amount and Size.
	/// </summary>
	public enum BuildingsSortType {
		normal = 0,
		possession,
		size,
	}

	private BuildingsWindow win_;
	private UnityEngine.GameObject prefabItem_;
	/// <summary>
	/// Master list in sort-number order; filter_ holds its entries for the current category, and
	/// sort_ holds those entries in display order.
	/// </summary>
	private List<ShopItemObject> list_;
	private List<ShopItemObject> filter_;
	private List<ShopItemObject> sort_;
	/// <summary>
	/// The order and the category both persist across page changes; they start as normal and
	/// product.
	/// </summary>
	private BuildingsSortType sortType_;
	private BuildingFilter filterType_;
	private BuildingsTableAccessor buildingsTableAccessor_;
	/// <summary>
	/// Set by init and used by filterItems, which keeps only buildings that CanBuild allows on this
	/// map.
	/// </summary>
	private int mapId_;

	/* 設定値 */
	private const float itemBasePosYLow_g    = -29.0f;
	private const float itemBasePosYHig_g    = -64.0f;
	private float itemBasePosY_g             = itemBasePosYLow_g;	// アイテムの基準値Y
	private const int itemDispUpperLimit_g   = 3;
	private const float itemBasePosX_g       = -216.0f;             // アイテムの基準値X
	private const float itemOffsetSizeX_g    = 216.0f;              // アイテムの座標間隔X
	private const float itemOffsetSizeY_g    = 0.0f;                // アイテムの座標間隔Y
	/// <summary>
	/// changeClassify indexes this list by the numeric value of the classify id, so its order must
	/// match that enum: value 0 selects product and 5 selects topography.
	/// </summary>
	private List<BuildingFilter> filterTable_  = new List<BuildingFilter>(){
		BuildingFilter.product,		// 生産.
		BuildingFilter.castleTown,	// 城下町.
		BuildingFilter.tactics,		// 戦略.
		BuildingFilter.friend,		// 隣.
		BuildingFilter.decoration,	// 飾.
		BuildingFilter.topography	// 地形.
	};
	private const int itemColumn_g           = 3;                   // アイテムの列数
	private const float itemZ_g              = -0.5f;               // アイテムのZ座標
	private const int itemBottomLine_g       = 3;                   // アイテム情報の最下段の行数

	// コンストラクタ.
	public BuildingsUpdater( BuildingsWindow win ) {
		// Loads the item prefab once; update instantiates it for every visible building.
		this.win_ = win;
		prefabItem_ = SceneResources.load<UnityEngine.GameObject>( "BuildingItem" );

		list_ = new List<ShopItemObject>();
		filter_ = new List<ShopItemObject>();
		sort_ = new List<ShopItemObject>();

		sortType_ = BuildingsSortType.normal;
		filterType_ = BuildingFilter.product;

		buildingsTableAccessor_ = Singleton<BuildingsTableAccessor>.Instance;

		// 画面の解像度によってUIをずらす.
		if ( ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low ) {
			// A Low layout places items at Y -29 and any other layout at Y -64, replacing the
			// field initializer.
			itemBasePosY_g = itemBasePosYLow_g;
		} else {
			itemBasePosY_g = itemBasePosYHig_g;
		}
	}

	// 初期処理.
	public void init( PageObject pageObj, Hashtable hash ) {
		// hash must hold an int under mapId and a Hashtable under buildItems; the unboxing cast
		// throws if mapId is absent.
		mapId_ = ( int )hash[ "mapId" ];

		// 建物データの取り出し.
		Hashtable buildItems = ( Hashtable )hash[ "buildItems" ];

		// 建物一覧データの更新.
		resetItems( buildItems );

		// 設定にあったデータに絞り込む.
		filterItems();
		// Sorting reads filter_, so it must follow filtering. Both must finish before the page
		// object is sized from sort_.Count and the window jumps to page 1, because that jump draws
		// items straight from sort_.
		sortItems();

		// 一覧リストの初期化.
		pageObj.init( sort_.Count, itemColumn_g );

		// 初期表示ページ番号設定.
		win_.jump( 1 );
	}

	// ページ毎の情報の更新.
	public int update( PageObject pageObj ) {
		// Column position within the current row; cntU counts the rows already completed.
		int itemCount = 0;
		int cnt = 0;
		int cntU = 0;
		bool shadowHide = false;
		UnityEngine.Vector3 pos = new UnityEngine.Vector3();	
		// Item numbers from BeginItemNo to EndItemNo are inclusive and index sort_ directly, so
		// they are zero-based positions in the sorted list.
		for( int i = pageObj.BeginItemNo; i <= pageObj.EndItemNo; ++i ) {
			// 座標を計算.
			pos.x = cnt * itemOffsetSizeX_g + itemBasePosX_g;
			// With three columns, X cycles through -216, 0 and 216. The per-row Y offset is 0, so
			// every item on a page gets the Y chosen by the layout.
			pos.y = cntU * itemOffsetSizeY_g + itemBasePosY_g;

			// アイテムの生成.
			UnityEngine.GameObject itemObject = ( UnityEngine.GameObject )UnityEngine.Object.Instantiate( prefabItem_ );
			// Parenting under the window makes the position local to it and lets the window's
			// deleteItem broadcast reach this item.
			itemObject.transform.parent = win_.transform;
			itemObject.transform.localPosition = new UnityEngine.Vector3( pos.x, pos.y,  itemZ_g );

			// アイテム情報の初期化.
			BuildingsItem item = itemObject.GetComponent<BuildingsItem>();
			item.init( i, sort_[ i ], shadowHide, false );

			// アイテムの選択アクションに登録.
			item.SelectedFunction = win_.onSelectedItemFunc;

			// 列数の更新.
			if( ( ++cnt ) == itemColumn_g ) {
				// After every third item the column resets and the row count rises. Once two rows
				// are complete, from the seventh item on a page, items are initialised with
				// shadowHide true.
				cnt = 0;
				cntU++;
				if( cntU >= 2 ) {
					shadowHide = true;
				}
			}
			++itemCount;
		}
		// The window stores this count so it can skip the deleteItem broadcast when nothing was
		// created.
		return itemCount;
	}

	// 分類の切り替え.
	public void changeClassify( PageObject pageObj, buildingsClassify.BuildingsClassifyId id ) {
		// For an enum, GetHashCode yields its underlying value, so an id of 2 selects
		// filterTable_[2], tactics; a value outside 0 to 5 throws ArgumentOutOfRangeException.
		int no = id.GetHashCode();
		filterType_ = filterTable_[ no ];
		
		// 設定にあったデータに絞り込む.
		filterItems();
		sortItems();
		
		// 一覧リストの初期設定.
		pageObj.init( sort_.Count, itemColumn_g );
		win_.jump( 1 );
	}

	/// <summary>
	/// Rebuilds list_ from the server Hashtable. Each key is a draft id and each value is a
	/// Hashtable holding at least amount; every other field comes from the building and draft
	/// tables.
	/// </summary>
	public void resetItems( Hashtable hash ) {
		list_.Clear();

		BuildingsTableAccessor btbl = Singleton<BuildingsTableAccessor>.Instance;
		// Keys and Values of an unchanged Hashtable enumerate in matching order, so the cnt index
		// pairs each key with its own value.
		List<Hashtable> hlist = new List<Hashtable>();
		foreach( Hashtable h in hash.Values ) {
			hlist.Add( h );
		}
		
		int cnt = 0;
		foreach( string key in hash.Keys ) {
			Hashtable h = hlist[ cnt ];
			HashAccessor hashaccessor = new HashAccessor( h );
			
			// サーバデータを元にデータを作成.
			ShopItemObject item = new ShopItemObject();
			item.Key = key;		// 塔の一意のキー.
			item.DraftId = key;
			item.BuildingTypeId = Singleton<DraftTableAccessor>.Instance.getBuildType( item.DraftId );
			item.ItemId         = btbl.getItemId( item.BuildingTypeId );
			item.Amount         = hashaccessor.getInt( "amount" );
			UnityEngine.Vector2 size     = btbl.getSize( item.BuildingTypeId );
			item.Size           = ( int )size.x;
			item.Price          = setPrice( item.BuildingTypeId );
			item.No             = btbl.getSortNo( item.BuildingTypeId );
			item.Grade			= btbl.getGrade( item.BuildingTypeId );
			// 建物の情報（経験値、レベル、残り時間とか）
			item.Level          = 1;
			// Catalogue entries start at level 1 with no experience and Remain -1, independent of
			// any placed building.
			item.Exp			= 0;
			item.Remain         = -1;
			// キー変更.
			item.LevelupTypeId  = btbl.getLevelUpTypeId( item.BuildingTypeId );
			item.LevelupTypeId  = LevelUpTableAccessor.createKey( item.LevelupTypeId, item.Grade, item.Level );
			
			list_.Add( item );
			cnt++;
		}

		// サーバから取得した建物一覧をソート番号順にソートする.
		list_.Sort ( ( ShopItemObject l, ShopItemObject r ) => {
			// Sorts ascending by table sort number: No 5 comes before No 12 because 5 - 12 is
			// negative.
			return l.No - r.No;
		});
	}

	// 分類でフィルタリングを行う.
	public void filterItems() {
		BuildingsTableAccessor btbl = Singleton<BuildingsTableAccessor>.Instance;

		filter_.Clear ();

		for( int i = 0; i < list_.Count; ++i ) {
			ShopItemObject shopItem = list_[ i ];
			// Buildings that cannot be built on mapId_ are dropped whatever their category.
			if( btbl.CanBuild( shopItem.BuildingTypeId, mapId_ ) ) {
				BuildingFilter type = getFilterType( shopItem );
				// 隣の建物は生産として絞り込む.
				if( type == BuildingFilter.friend ) {
					type = BuildingFilter.product;
				}

				// Only exact matches with the current category are kept, in list_ order.
				if( filterType_ == type ) {
					filter_.Add( shopItem );
				}
			}
		}
	}

	// 建物が属しているフィルタのIDを取得.
	private BuildingFilter getFilterType( ShopItemObject shopItem ) {
		BuildingFilter type = BuildingFilter.none;
		
		type = buildingsTableAccessor_.getFilterType( shopItem.BuildingTypeId );
		
		return type;
	}

	/// <summary>
	/// Returns true only when the order actually changed, and the window redraws only then; passing
	/// the current type leaves sort_ untouched.
	/// </summary>
	public bool setSort( BuildingsSortType sortType ) {
		bool sortTypeCheck = false;
		if( sortType_ != sortType ) {
			sortType_ = sortType;
			sortItems();
			sortTypeCheck = true;
		}
		return sortTypeCheck;
	}

	public void sortItems() {
		switch( sortType_ ) {
			case BuildingsSortType.normal:
				sortNormal();
				break;

			case BuildingsSortType.possession:
				sortPossession();
				break;

			case BuildingsSortType.size:
				sortSize();
				break;
		}
	}
	
	// 初期表示状態(ゲーム内ID順).
	private void sortNormal() {
		sort_.Clear ();

		if( filter_.Count == 0 ) {
			return;
		}

		for( int i = 0; i < filter_.Count; ++i ) {
			sort_.Add( filter_[ i ] );
		}
	}
	
	// 所有数の昇順.
	private void sortPossession() {
		sort_.Clear ();

		if( filter_.Count == 0 ) {
			return;
		}

		// Insertion sort by ascending Amount. A new minimum goes to the front, anything at or
		// above the running maximum goes to the end, and the rest go before the first larger
		// element, so equal amounts keep their filter_ order. Example: amounts 5, 2, 5, 3 become
		// 2, 3, 5, 5.
		ShopItemObject item = filter_[ 0 ];
		List<ShopItemObject> list = new List<ShopItemObject>();

		// 最小要素の場合は先頭に挿入する.
		// 最大要素の場合は末尾に追加する.
		// それ以外は挿入位置を探して挿入する.

		list.Add( filter_[ 0 ] );
		int minNum = item.Amount;
		int maxNum = item.Amount;
		for( int i = 1; i < filter_.Count; ++i ) {
			item = filter_[ i ];

			if( minNum > item.Amount ) {
				list.Insert( 0, item );
				minNum = item.Amount;
				continue;
			}
			if( maxNum <= item.Amount ) {
				list.Add( item );
				maxNum = item.Amount;
				continue;
			}

			for( int j = 0; j < list.Count; ++j ) {
				ShopItemObject tmp = list[ j ];

				if( tmp.Amount > item.Amount ) {
					list.Insert( j, item );
					break;
				}
			}
		}
		
		for( int i = 0; i < list.Count; ++i ) {
			sort_.Add( list[ i ] );
		}
	}
	
	// マス目の小さい順
	private void sortSize() {
		sort_.Clear ();

		if( filter_.Count == 0 ) {
			return;
		}

		// Same insertion scheme as sortPossession, keyed on Size, which is the X component of the
		// table's size vector.
		ShopItemObject item = filter_[ 0 ];
		List<ShopItemObject> list = new List<ShopItemObject>();

		// 最小要素の場合は先頭に挿入する.
		// 最大要素の場合は末尾に追加する.
		// それ以外は挿入位置を探して挿入する.

		list.Add( filter_[ 0 ] );
		int minNum = item.Size;
		int maxNum = item.Size;
		for( int i = 1; i < filter_.Count; ++i ) {
			item = filter_[ i ];

			if( minNum > item.Size ) {
				list.Insert( 0, item );
				minNum = item.Size;
				continue;
			}
			if( maxNum <= item.Size ) {
				list.Add( item );
				maxNum = item.Size;
				continue;
			}
			
			for( int j = 0; j < list.Count; ++j ) {
				ShopItemObject tmp = list[ j ];
				
				if( tmp.Size > item.Size ) {
					list.Insert( j, item );
					break;
				}
			}
		}
		
		for( int i = 0; i < list.Count; ++i ) {
			sort_.Add( list[ i ] );
		}
	}

	/// <summary>
	/// Maps an item id to its parameter id through the items table.
	/// </summary>
	private string convItemIdToParameterId( string itemId ) {
		ItemsTableAccessor itbl = Singleton<ItemsTableAccessor>.Instance;

		// UserStatusのkeyNameを取得する.
		return itbl.getParameterId ( itemId );
	}

	/// <summary>
	/// Returns the gold amount from the building's produce cost, and ignores entries for other
	/// resources. It returns 0 when there is no cost data or no gold entry. Example: amounts 40.0
	/// and 300.0 with the gold key at index 1 give 300.
	/// </summary>
	private int setPrice( string buildingTypeId ) {
		BuildingsTableAccessor btbl = Singleton<BuildingsTableAccessor>.Instance;
		
		BuildingsTableAccessor.ProduceCost? produce = btbl.getProduceCost( buildingTypeId );
		if( ! produce.HasValue ) {
			return 0;
		}
		
		int cost = 0;
		for( int i = 0; i < produce.Value.num; ++i ) {
			string itemId = ( string )produce.Value.costType[ i ];
			
			if( itemId == UserStatus.resourcesGoldKeyName_g ) {
				// The amount is unboxed as double before converting to int, because unboxing a
				// boxed double straight to int throws.
				cost = ( int )( double )produce.Value.costAmount[ i ];
				break;
			}
		}
		
		return cost;
	}
}
