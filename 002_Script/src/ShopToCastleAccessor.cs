/*
 * Looks up a shop id row in the shop-castle-to-country table and returns that row's itemId.
 */
using System.Collections;
using UnityEngine;

public class ShopToCastleAccessor : TableAccessorCore
{
	/// <summary>
	/// テーブルファイル名.
	/// </summary>
	private const string tableFilename_g = "shopCastleToCountry.json";

/*--------------------------------------------------------------------------------
  PUBLIC メソッド.
--------------------------------------------------------------------------------*/
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public ShopToCastleAccessor()
	{
		setup();
	}

	/// <summary>
	/// セットアップ.
	/// </summary>
	public void setup()
	{
		// Loads the table from the named file under the "shop" key. The constructor runs this, so
		// a new instance is ready for lookups.
		reset(tableFilename_g, "shop");
	}

	public string getItemId(string key)
	{
		Hashtable row = get(key);
		if (null == row) {
			// A missing row gives an empty string. A row that has no itemId gives null, because
			// that is what a Hashtable returns for an absent key.
			return string.Empty;
		}
		return (string)row["itemId"];
	}
}
