/*
 * Reads product rows by product id from the product table and returns single columns in usable
 * types. Every getter looks the row up with get and returns a neutral value when it is missing: an
 * empty string, null, 0 or -1, depending on the type. Numeric columns are read as double and
 * truncated to int.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// 商品テーブルアクセッサ.
/// </summary>
public class ProductsTableAccessor : TableAccessorCore
{
	const string tableFilename_g = "product.json";

    public ProductsTableAccessor()
    {
		setup();
    }
    
    public void setup()
    {
        reset(tableFilename_g, "product");
    }
    
    public string getName(string key)
    {
        Hashtable product = this.get(key);
        if (product == null) return string.Empty;
        return (string)product["name"];
    }

    public string getDesc(string key)
    {
        Hashtable product = this.get(key);
        if (product == null) return string.Empty;
        return (string)product["desc"];
    }

    public Hashtable getCost(string key)
    {
        Hashtable product = this.get(key);
        if (product == null) return null;

        // costTypes and costAmounts are parallel lists; entry i of each forms one pair of the
        // result.
        ArrayList costTypes = (ArrayList)product["costTypes"];
        ArrayList costAmounts = (ArrayList)product["costAmounts"];

        // Lists of different lengths yield an empty table here, whereas getGain returns null in
        // the same case.
        if (costTypes.Count != costAmounts.Count)
        {
            return new Hashtable();
        }

        Hashtable hash = new Hashtable();

        for (int i = 0; i < costTypes.Count; i++ )
        {
            // Types ["a","b"] with amounts [10.0, 5.0], for example, give {a:10, b:5}; a repeated
            // type makes Hashtable.Add throw.
            hash.Add(costTypes[i].ToString(), (int)((double)costAmounts[i]));
        }

        return hash;
    }

    public int getDueInterval(string key)
    {
        Hashtable product = this.get(key);
        if (product == null) return 0;

        // ProductItem uses this value as a count that it splits into minutes and seconds.
        return (int)((double)product["dueInterval"]);
    }

    public Hashtable getGain(string key)
    {
        Hashtable product = this.get(key);
        if (product == null) return null;

        ArrayList gainTypes = (ArrayList)product["gainTypes"];
        ArrayList gainAmounts = (ArrayList)product["gainAmounts"];

        if (gainTypes.Count != gainAmounts.Count)
        {
            return null;
        }

        Hashtable hash = new Hashtable();

        for (int i = 0; i < gainTypes.Count; i++ )
        {
            hash.Add(gainTypes[i].ToString(), (int)((double)gainAmounts[i]));
        }

        return hash;
    }

    public string getRewardId(string key)
    {
        Hashtable product = this.get(key);
        if (product == null) return string.Empty;
        return (string)product["rewardId"];
    }

    public string getItemId(string key)
    {
        Hashtable product = this.get(key);
        if (product == null) return string.Empty;
        return (string)product["itemId"];
    }

    public ArrayList getAssetNames(string key)
    {
        Hashtable product = this.get(key);
        if (product == null) return null;
        return (ArrayList)product["assetNames"];
    }

    public string getCompleteUIName(string key)
    {
        Hashtable product = this.get(key);
        if (product == null) return string.Empty;
        return (string)product["completeUIName"];
    }

    /// <summary>
    /// 完了画面に表示するためのアイコン名リストを取得.
    /// </summary>
    /// <returns>アイコン名リスト.</returns>
    public ArrayList getResourceIconName(string key)
    {
        Hashtable product = this.get(key);
        if (product == null) return null;
        return (ArrayList)product["resourceIconName"];
    }

    public int getSortNo(string key)
    {
        Hashtable product = this.get(key);
        // The -1 returned for a missing row places that product ahead of all others in
        // ProductUpdate.resetItems.
        if (product == null) return -1;
        return (int)((double)product["sortno"]);
    }

    /// <summary>
    /// Unlike getCost, this returns the raw lists without pairing them, and num is the length of
    /// the type list only; null means there is no row.
    /// </summary>
    public ProduceCost? getProduceCost(string key)
    {
        Hashtable product = this.get(key);
        if (product == null) return null;

		ProduceCost cost;
		cost.costType = (ArrayList)product["costTypes"];
		cost.costAmount = (ArrayList)product["costAmounts"];
		cost.num = cost.costType.Count;
		return cost;
	}
	public struct ProduceCost
	{
		public int num;
		public ArrayList costType;
		public ArrayList costAmount;
    }
}
