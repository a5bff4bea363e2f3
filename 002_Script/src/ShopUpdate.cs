/*
 * Base for shop page updaters. It fetches a category's items from the server, turns each entry
 * into a ShopItemObject with price, sort number, item ids and size, and keeps three views of them.
 * list_ holds every item in table order, filter_ holds the subset to show, and sort_ holds that
 * subset in the chosen order. load runs resetItems, the optional callback, filterItems and
 * sortItems in that order, then sizes the page and jumps to page 1. Subclasses override init,
 * initPage, update, filterItems and changeClassify.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopUpdate
{
	public enum ShopSortType
	{
		normal = 0,
		price,
		size,	//大きさ
		possession,	//所有
	}
	
	protected ShopWindow win_;
	protected GameObject prefabItem_ = null;
	protected GameObject prefabConsumable_ = null;
	
	protected ShopSortType sortType_;
	
	protected List<ShopItemObject> list_;
	protected List<ShopItemObject> filter_;
	protected List<ShopItemObject> sort_;
	
	// おすすめリスト
	protected List<ShopItemObject> recommendedList_;
	// おすすめページ表示フラグ
	public bool recommendedUpdate_;
	
	public ShopUpdate()
	{
		list_ = new List<ShopItemObject>();
		filter_ = new List<ShopItemObject>();
		sort_ = new List<ShopItemObject>();
		// おすすめリスト
		recommendedList_ = new List<ShopItemObject>();
		
		// Because the type starts at normal, a first call to setSort(normal) returns false and
		// does not sort.
		sortType_ = ShopSortType.normal;
	}

	public virtual void init(PageObject pageObj, Hashtable hash)
	{
	}

    /// <summary>
    /// ページの初期化
    /// </summary>
    /// <param name="pageObj"></param>
	public virtual void initPage(PageObject pageObj, int cnt)
	{
	}

    /// <summary>
    /// ページの更新
    /// </summary>
    /// <param name="pageObj"></param>
    /// <param name="offset"></param>
    /// <param name="recommendedUpdate"></param>
    /// <returns></returns>
	public virtual int update(PageObject pageObj, Vector2 offset, bool recommendedUpdate)
	{
		int cnt = 0;
		return cnt;
	}
	
	public virtual void onClose()
	{
	}
	
	protected virtual void resetItems(Hashtable hash, List<ShopItemObject> list)
	{
		list.Clear();
		
		// An empty response leaves the list empty.
		if (hash.Count == 0) return;
		
		ShopItemTableAccessor shopTable = Singleton<ShopItemTableAccessor>.Instance;
		
		foreach(string itemId in hash.Keys){
			Hashtable info = (Hashtable)hash[itemId];
			HashAccessor acc = new HashAccessor(info);
			
			ShopItemObject shopItem = new ShopItemObject();

			shopItem.ShopItemId = itemId;
			shopItem.State = acc.getString("state");
			shopItem.IsNewBuyable = acc.getBool("isNewBuyable");

			try
			{
				bool discount = acc.getBool("discount");
				// When the server's discount flag disagrees with the local table, this asks the
				// sale manager to fetch sale data again and abandons the rebuild. Only the items
				// added so far stay in the list, and the final sort is skipped.
				if( discount != shopTable.getDiscount( itemId ) &&
					acc.hasKey("discount") )
				{
					//ショップデータをサーバと再同期
					var shopSaleManager = ServiceLocator<PoliticShopSaleManager>.Instance;
					shopSaleManager.AskGetShopSaleDataNow();
					return;
				}
				shopItem.IsInSaleState = discount;
			}
			catch( System.Exception )
			{
				shopItem.IsInSaleState = false;
				//discountがサーバからくるのは首都陥落状態の時のみなので、
				//そもそも飛んで来ない場合、discount=falseとする。
			}


			shopItem.Price = setPrice(shopItem.ShopItemId);
			shopItem.No = shopTable.getSortNo(itemId);
			shopItem.ItemIds = convShopIdToItemId(itemId);
			
			// Shop ids that map to no item ids are left out of the list.
			if (shopItem.ItemIds.Count > 0) {
				shopItem.ItemId = shopItem.ItemIds[0];
				
				//国分岐のアイテムID取得
				if (shopItem.ItemId.StartsWith("country")) {
					string country = Singleton<UserStatus>.Instance.Entry.country_;
					shopItem.ItemId = Singleton<ShopItemCountryTableAccessor>.Instance.getItemId(shopItem.ItemId, country);
					shopItem.ItemIds[0] = shopItem.ItemId;
				}

				//大きさ
				if (shopTable.getCategoryType(shopItem.ShopItemId) == ShopItemTableAccessor.CategoryType.draft) {
					shopItem.DraftId = Singleton<ItemsTableAccessor>.Instance.getParameterId(shopItem.ItemId);
					shopItem.BuildingTypeId = Singleton<DraftTableAccessor>.Instance.getBuildType(shopItem.DraftId);
					Vector2 size = Singleton<BuildingsTableAccessor>.Instance.getSize(shopItem.BuildingTypeId);
					// Only draft items get a size, which is the building type's width along x.
					// Items in other categories keep the default Size, and sortSize compares that
					// value.
					shopItem.Size = (int)(size.x);
				}
				
				list.Add(shopItem);
			}
		}
		
		//ソート
		list.Sort(delegate(ShopItemObject l, ShopItemObject r) {
			// Sorts ascending by the table's sort number, so list_ follows the shop table's order.
			return l.No - r.No;
		});
	}
	
	protected virtual int setPrice(string shopItemId)
	{
		ShopItemTableAccessor shop = Singleton<ShopItemTableAccessor>.Instance;
		
		// コストの取得(resource, value)
		Hashtable costs = shop.getCosts(shopItemId);

		// 購入価格
		int price = 0;

		// With no cost table the price stays 0.
		if (costs != null)
		{
			// 新規購買商品の場合割引きする
			int rate = 0;
			if (shop.isNew(shopItemId))
			{
				rate = shop.getDiscountRate(shopItemId);
			}

			// The first gold or credit key in the Hashtable's enumeration ends the loop, and other
			// resources are skipped. If neither key is present the price is 0.
			foreach(string key in costs.Keys)
			{
				int val = (int)costs[key];
				if (key == UserStatus.resourcesGoldKeyName_g)
				{
					price = val;

					// コストで既に値段は割引と考えていないのでこちらで計算する
					if (rate != 0)
					{
						price = Singleton<UserStatus>.Instance.calcPrice(val, rate);
					}
					break;
				}

				// クレジットの場合外貨単位で額備考へ記入されているため書き換える
				else if (key == UserStatus.resourcesCreditKeyName_g)
				{
					price = Singleton<ShopItemTableAccessor>.Instance.getCredit(shopItemId);
					break;
				}
			}
		}

		return price;
	}
	
	public virtual void filterItems()
	{
		filter_.Clear();
		
		// The base filter copies every item in order, and subclasses narrow it.
		for (int i = 0; i < list_.Count; i++) {
			ShopItemObject item = list_[i];
			filter_.Add(item);
		}
	}
	
	public virtual bool IsNewItem()
	{
		// Only list_ is checked; the recommended list is not.
		for (int i = 0; i < list_.Count; i++) {
			ShopItemObject item = list_[i];
			if (item.IsNewBuyable) {
				return true;
			}
		}

		return false;
	}
	
	public bool setSort(ShopSortType sortType)
	{
		bool ret = false;
		// Re-sorts only when the type changes, and the return value tells the caller whether it
		// did.
		if (sortType_ != sortType) {
			sortType_ = sortType;
			sortItems();
			ret = true;
		}
		
		return ret;
	}

	public virtual void sortItems()
	{
		// possession has no case, so choosing it leaves sort_ as the last sort built it.
		switch (sortType_) {
		case ShopSortType.normal:
			sortNormal();
			break;
		case ShopSortType.price:
			sortPrice();
			break;
		case ShopSortType.size:
			sortSize();
			break;
		}
	}
	
	public delegate void LoadedCallback();
	
	protected void load(PageObject pageObj, string category, int upperLimit, LoadedCallback callback)
	{
		// The request goes through the reliable RPC queue, and the delegate receives the web
		// client as its sender.
		ServiceLocator<RpcQueue>.Instance.reliable( delegate(System.Object sender) { 
			WebApiClient webApi = (WebApiClient)sender;
			
			webApi.getShopItems(category,
				delegate(object result) {
		  			Hashtable data = result as Hashtable;
					Hashtable items = data["shopItems"] as Hashtable;
					Hashtable recommendedItems = data["recommendedItems"] as Hashtable;
					
					resetItems(items, list_);
					resetItems(recommendedItems, recommendedList_);
					// The callback runs after both lists are rebuilt but before filtering and
					// sorting, so it sees the new list_ alongside the previous filter_ and sort_.
					if (callback != null) {
						callback();
					}
					
					filterItems();
					sortItems();
					
					// The page is set up from filter_.Count and the per-page upperLimit.
					pageObj.init(filter_.Count, upperLimit);
					win_.jump(1, false);
				});
		} );
	}
	
	protected List<string> convShopIdToItemId(string shopId)
	{
		Hashtable table = Singleton<ShopItemTableAccessor>.Instance.getItemIds(shopId);
		List<string> ret = new List<string>();
		
		if( table != null )
		{		
			// Keys come out in the Hashtable's enumeration order, and resetItems takes the first
			// one as the item's main id.
			foreach(string itemId in table.Keys) {
				ret.Add(itemId);
			}
		}
		
		return ret;
	}
	
	protected List<string> convNpShopIdToItemId(string npId)
	{
		Hashtable table = Singleton<NationalPowerShopTableAccessor>.Instance.getItemIds(npId);
		List<string> ret = new List<string>();
		
		if (table != null) {
			foreach(string itemId in table.Keys) {
				ret.Add(itemId);
			}
		}
		
		return ret;
	}
	
	protected string convItemIdToParameterId(string itemId)
	{
		return Singleton<ItemsTableAccessor>.Instance.getParameterId(itemId);
	}

/*------------------------------------------------------------------------------------------------
  カテゴリ変更用
------------------------------------------------------------------------------------------------*/
	public virtual void changeClassify(PageObject pageObj, ShopClassify.ShopClassifyId id)
	{}

/*------------------------------------------------------------------------------------------------
  ソート
------------------------------------------------------------------------------------------------*/
	protected void sortNormal()
	{
		// sort_ is rebuilt from scratch on each call, and an empty filter leaves it empty.
		sort_.Clear();
		
		if (filter_.Count == 0) return;
		
		for (int i = 0; i < filter_.Count; i++) {
			sort_.Add(filter_[i]);
		}
	}
	
	protected void sortPrice()
	{
		sort_.Clear();
		
		if (filter_.Count == 0) return;
		
		ShopItemObject item = filter_[0];
		List<ShopItemObject> sort_list = new List<ShopItemObject>();
		sort_list.Add(filter_[0]);
		
		// An insertion sort by ascending price. min and max are the two ends of sort_list, so a
		// price below min goes to the front and a price of at least max goes to the back, which
		// keeps equal prices in arrival order. Any price in between goes before the first strictly
		// higher price, which always exists because it is below max. Prices 300, 100, 300, 200
		// give [300], then [100,300], then [100,300,300], then [100,200,300,300].
		int min = item.Price;
		int max = item.Price;
		
		for (int i = 1; i < filter_.Count; i++) {
			item = filter_[i];
			if (min > item.Price) {
				sort_list.Insert(0, item);
				min = item.Price;
			} else if (max <= item.Price) {
				sort_list.Add(item);
				max = item.Price;
			} else {
				for (int j = 0; j < sort_list.Count; j++) {
					ShopItemObject sortedItem = sort_list[j];
					if (sortedItem.Price > item.Price) {
						sort_list.Insert(j, item);
						break;
					}
				}
			}
		}
		
		for (int i = 0; i < sort_list.Count; i++) {
			item = sort_list[i];
			sort_.Add(item);
		}
	}
	
	protected void sortSize()
	{
		sort_.Clear();
		
		if (filter_.Count == 0) return;
		
		ShopItemObject item = filter_[0];
		List<ShopItemObject> sort_list = new List<ShopItemObject>();
		sort_list.Add(filter_[0]);
		
		// Uses the same insertion steps as sortPrice, keyed on Size.
		int min = item.Size;
		int max = item.Size;
		
		for (int i = 1; i < filter_.Count; i++) {
			item = filter_[i];
			if (min > item.Size) {
				sort_list.Insert(0, item);
				min = item.Size;
			} else if (max <= item.Size) {
				sort_list.Add(item);
				max = item.Size;
			} else {
				for (int j = 0; j < sort_list.Count; j++) {
					ShopItemObject sortedItem = sort_list[j];
					if (sortedItem.Size > item.Size) {
						sort_list.Insert(j, item);
						break;
					}
				}
			}
		}
		
		for (int i = 0; i < sort_list.Count; i++) {
			sort_.Add(sort_list[i]);
		}
	}
}
