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
        Hashtable obj = this.get(key);
        if (obj == null) return string.Empty;
        return (string)obj["name"];
    }

    public string getDesc(string key)
    {
        Hashtable obj = this.get(key);
        if (obj == null) return string.Empty;
        return (string)obj["desc"];
    }

    public Hashtable getCost(string key)
    {
        Hashtable obj = this.get(key);
        if (obj == null) return null;

        ArrayList costTypes = (ArrayList)obj["costTypes"];
        ArrayList costAmounts = (ArrayList)obj["costAmounts"];

        // Mismatched cost lists give an empty hash rather than null, unlike getGain.
        if (costTypes.Count != costAmounts.Count)
        {
            return new Hashtable();
        }

        Hashtable hash = new Hashtable();

        for (int i = 0; i < costTypes.Count; i++ )
        {
            // JSON numbers come in as double and are truncated to int, e.g. 12.9 becomes 12; a
            // repeated cost type throws on Add.
            hash.Add(costTypes[i].ToString(), (int)((double)costAmounts[i]));
        }

        return hash;
    }

    public int getDueInterval(string key)
    {
        Hashtable obj = this.get(key);
        if (obj == null) return 0;

        // The interval is in seconds, as the popup splits it by 60.
        return (int)((double)obj["dueInterval"]);
    }

    public Hashtable getGain(string key)
    {
        Hashtable obj = this.get(key);
        if (obj == null) return null;

        ArrayList gainTypes = (ArrayList)obj["gainTypes"];
        ArrayList gainAmounts = (ArrayList)obj["gainAmounts"];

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
        Hashtable obj = this.get(key);
        if (obj == null) return string.Empty;
        return (string)obj["rewardId"];
    }

    public string getItemId(string key)
    {
        Hashtable obj = this.get(key);
        if (obj == null) return string.Empty;
        return (string)obj["itemId"];
    }

    public ArrayList getAssetNames(string key)
    {
        Hashtable obj = this.get(key);
        if (obj == null) return null;
        return (ArrayList)obj["assetNames"];
    }

    public string getCompleteUIName(string key)
    {
        Hashtable obj = this.get(key);
        if (obj == null) return string.Empty;
        return (string)obj["completeUIName"];
    }

    /// <summary>
    /// 完了画面に表示するためのアイコン名リストを取得.
    /// </summary>
    /// <returns>アイコン名リスト.</returns>
    public ArrayList getResourceIconName(string key)
    {
        Hashtable obj = this.get(key);
        if (obj == null) return null;
        return (ArrayList)obj["resourceIconName"];
    }

    public int getSortNo(string key)
    {
        Hashtable obj = this.get(key);
        if (obj == null) return -1;
        // Unknown keys return -1 so they sort ahead of listed products.
        return (int)((double)obj["sortno"]);
    }

    public ProduceCost? getProduceCost(string key)
    {
        Hashtable obj = this.get(key);
        if (obj == null) return null;

		ProduceCost cost;
		cost.costType = (ArrayList)obj["costTypes"];
		cost.costAmount = (ArrayList)obj["costAmounts"];
		// num follows costTypes only; costAmount may differ in length.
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
