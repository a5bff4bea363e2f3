/**
 *  @file ItemIdToShopIdTableアクセッサ
 */

public class ItemIdToShopIdTableAccessor : TableAccessorCore {
	private const string tableFilename_g = "itemIdToShopId.json";
	
	public ItemIdToShopIdTableAccessor()
	{
		setup();
	}
	
	public void setup()
	{
		// Loads itemIdToShopId.json into the base table under the "itemIdToShopId" key.
		reset( tableFilename_g, "itemIdToShopId" );
	}

	/**
	 * ショップIDをIDで引く
	 */
	public string getShopId( string key )
	{
		System.Collections.Hashtable item = base.get( key );
		if (item == null)
		{
			// An unknown key yields an empty string rather than null.
			return string.Empty;
		}
		
		return (string)item["shopId"];
	}
	
	/**
	 * 価格をIDで引く
	 */
	public int getPrice( string key )
	{
		System.Collections.Hashtable item = base.get( key );
		if (item == null)
		{
			return 0;
		}
		
		// The price is stored as a double and cast down, truncating toward zero (120.0 becomes
		// 120). An unknown key yields 0.
		return (int)((double)item["price"]);
	}
}
