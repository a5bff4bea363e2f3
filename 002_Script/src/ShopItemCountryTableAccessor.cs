/*
 * Looks up per-country item ids in the shop_item_country table, which is loaded on construction.
 * getItemId returns an empty string when the key has no row.
 */
using UnityEngine;
using System.Collections;

public class ShopItemCountryTableAccessor : TableAccessorCore
{
    private const string tableFilename_g = "shop_item_country.json";
    
    public ShopItemCountryTableAccessor()
    {
        setup();
    }
    
    public void setup()
    {
        this.reset(tableFilename_g, "shop_item_country");
    }

    public string getItemId(string key, string countryId)
    {
        Hashtable itemHash = this.get(key);
    
        if (null == itemHash) {
            return string.Empty;
        }
        
        return (string)itemHash[countryId];
    }
}
