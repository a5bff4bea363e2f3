/*
 * Reads shop item rows from the national_power_shop_item table. name and brief are message ids
 * resolved through MessageTableAccessor, while openDesc and lockDesc are returned as stored.
 * Category and class strings are turned into enums through exact-match lookup tables built on each
 * call. Paired arrays, itemIds with quantities and costTypes with costAmounts, are zipped into
 * Hashtables and return null when their lengths differ. The fallback for a missing row varies by
 * getter: empty string, null, false, 0, -1 or none.
 */
using System.Collections;

public class NationalPowerShopTableAccessor : TableAccessorCore
{
    private const string tableFilename_g = "national_power_shop_item.json";

    /// <summary> 
    ///  カテゴリタイプ 
    /// </summary> 
    public enum CategoryType
    {
        /// <summary> 
        /// なし 
        /// </summary> 
        none,

        /// <summary> 
        /// 国力アイテム 
        /// </summary> 
        nationalPower,
    };

    public NationalPowerShopTableAccessor()
    {
        setup();
    }

    public void setup()
    {
        reset(tableFilename_g, "national_power_shop_item");
    }

    /// <summary>
    /// Shared by getName and getBrief to turn a stored message id into display text.
    /// </summary>
    private string getMessage(string key)
    {
        MessageTableAccessor messageAccessor = Singleton<MessageTableAccessor>.Instance;
        return messageAccessor.getMessage(key);
    }

    public string getName(string key)
    {
        // hash取得
        Hashtable data = get(key);
        if (data == null)
        {
            return string.Empty;
        }
        return getMessage((string)data["name"]);
    }

    public string getBrief(string key)
    {
        // hash取得
        Hashtable data = get(key);
        if (data == null)
        {
            return string.Empty;
        }
        return getMessage((string)data["brief"]);
    }

    /// <summary>
    /// Unlike getName and getBrief, this text is not passed through the message table.
    /// </summary>
    public string getOpenedDesc(string key)
    {
        // hash取得
        Hashtable data = get(key);
        if (data == null)
        {
            return string.Empty;
        }
        return (string)data["openDesc"];
    }

    public string getLockedDesc(string key)
    {
        // hash取得
        Hashtable data = get(key);
        if (data == null)
        {
            return string.Empty;
        }
        return (string)data["lockDesc"];
    }

    /// <summary>
    /// Maps the category string to CategoryType; a missing row gives none.
    /// </summary>
    public CategoryType getCategoryType(string key)
    {
        // hash取得
        Hashtable data = get(key);
        if (data == null)
        {
            return CategoryType.none;
        }

        // !!!注意!!!
        // 大文字小文字はテーブル参照なので、
        // ここだけは大技小技を使わず厳密チェックに統一する
        Hashtable stringHash = new Hashtable
        {
            { "nationalPower", CategoryType.nationalPower },
        };

        // Matching is case-sensitive and covers only "nationalPower"; there is no ContainsKey
        // guard here, unlike the class getters.
        return (CategoryType)stringHash[data["category"].ToString()];
    }

    /// <summary>
    /// Maps the class string to BuildingCategory. A missing row or an unlisted class both give
    /// none.
    /// </summary>
    public BuildingCategory getClassBuildingType(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return BuildingCategory.none;
        }

        // !!!注意!!!
        // 大文字小文字はテーブル参照なので、
        // ここだけは大技小技を使わず厳密チェックに統一する
        Hashtable stringHash = new Hashtable
        {
            { "castle", BuildingCategory.castle },
            { "farmHouse", BuildingCategory.farmHouse },
            { "technicalHouse", BuildingCategory.technicalHouse },
            { "merchantHouse", BuildingCategory.merchantHouse },
            { "swordHouse", BuildingCategory.swordHouse },
            { "bowHouse", BuildingCategory.bowHouse },
            { "horseHouse", BuildingCategory.horseHouse },
            { "wildCardHouse", BuildingCategory.wildCardHouse },
            { "trainingHall", BuildingCategory.trainingHall },
            { "landmark", BuildingCategory.landmark },
            { "factory", BuildingCategory.factory },
            { "goldBlock", BuildingCategory.goldBlock },
            { "goldProduction", BuildingCategory.goldProduction },
            { "foodProduction", BuildingCategory.foodProduction },
            { "woodProduction", BuildingCategory.woodProduction },
            { "ironProduction", BuildingCategory.ironProduction },
            { "store", BuildingCategory.store },
            { "market", BuildingCategory.market },
            { "friendTactics", BuildingCategory.friendTactics },
            { "friend", BuildingCategory.friend },
            { "road", BuildingCategory.road },
            { "moat", BuildingCategory.moat },
            { "decor", BuildingCategory.decor },
            { "topography", BuildingCategory.topography },
            { "trader", BuildingCategory.trader },
            { "fishingBoat", BuildingCategory.fishingBoat },
            { "warship", BuildingCategory.warship },
            { "cannon", BuildingCategory.cannon },
        };

        // Checking before the cast means an unlisted or differently cased value, such as "Castle",
        // is logged and returns none instead of reaching the enum unboxing.
        if (!stringHash.ContainsKey(data["class"].ToString()))
        {
            UnityEngine.Debug.Log("NationalPowerShopItemTableAccessor::getClassType() : illegal classType : " + data["class"].ToString());
            return BuildingCategory.none;
        }
        return (BuildingCategory)stringHash[data["class"].ToString()];
    }

    /// <summary>
    /// Same mapping scheme as getClassBuildingType, for ItemCategory values.
    /// </summary>
    public ItemCategory getClassItemType(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return ItemCategory.none;
        }

        // !!!注意!!!
        // 大文字小文字はテーブル参照なので、
        // ここだけは大技小技を使わず厳密チェックに統一する
        Hashtable stringHash = new Hashtable
        {
            { "potion", ItemCategory.potion },
            { "doping", ItemCategory.doping },
            { "skill", ItemCategory.skill },
            { "gradeup", ItemCategory.gradeup },
            { "inheritskill", ItemCategory.inheritskill },
            { "ticket", ItemCategory.ticket },
            { "key", ItemCategory.key },
            { "dopingRemove", ItemCategory.dopingRemove },
        };

        // An unlisted class string is logged and mapped to none rather than cast.
        if (!stringHash.ContainsKey(data["class"].ToString()))
        {
            UnityEngine.Debug.Log("ShopItemTableAccessor::getClassType() : illegal classType : " + data["class"].ToString());
            return ItemCategory.none;
        }

        return (ItemCategory)stringHash[data["class"].ToString()];
    }

    public bool isSet(string key)
    {
        // hash取得
        Hashtable data = get(key);
        if (data == null)
        {
            return false;
        }
        // isSet is stored as a JSON boolean, so it unboxes directly to bool.
        return (bool)data["isSet"];
    }

    /// <summary>
    /// テーブルから商品のアイテムリストを取得する
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public Hashtable getItemIds(string key)
    {
        // Zips itemIds with quantities by position. For example, ["a", "b"] with [3.0, 1.0] gives
        // {"a": 3, "b": 1}.
        Hashtable data = get(key);
        if (data == null)
        {
            return null;
        }

        ArrayList itemIdsList = (ArrayList)data["itemIds"];
        ArrayList quantities = (ArrayList)data["quantities"];

        // countが違います
        if (itemIdsList.Count != quantities.Count)
        {
            // A length mismatch returns null, the same result as a missing row, so callers cannot
            // tell the two apart.
            return null;
        }

        Hashtable items = new Hashtable();
        for (int i = 0; i < itemIdsList.Count; i++)
        {
            // ToString turns numeric ids into string keys, and quantities are truncated to int. A
            // repeated item id makes Hashtable.Add throw.
            items.Add(itemIdsList[i].ToString(), (int)((double)quantities[i]));
        }

        return items;
    }

    /// <summary>
    /// テーブルから商品のアイテムリストをArralyで取得する
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public ArrayList getItemIdsArray(string key)
    {
        // Returns the stored id list itself, without pairing it with quantities.
        Hashtable data = get(key);
        if (data == null)
        {
            return null;
        }

        return (ArrayList)data["itemIds"];
    }

    public string getIconName(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            // Returns null rather than an empty string for a missing row, unlike the text getters
            // above.
            return null;
        }

        return (string)data["iconName"];
    }

    /// <summary>
    /// Zips costTypes with costAmounts in the same way as getItemIds, with the same null result on
    /// a length mismatch.
    /// </summary>
    public Hashtable getCosts(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return null;
        }

        ArrayList costTypes = (ArrayList)data["costTypes"];
        ArrayList costAmounts = (ArrayList)data["costAmounts"];

        // countが違います
        if (costTypes.Count != costAmounts.Count)
        {
            return null;
        }

        Hashtable costs = new Hashtable();
        for (int i = 0; i < costTypes.Count; i++)
        {
            // Each cost type must appear once, since Hashtable.Add throws on a duplicate key.
            costs.Add(costTypes[i].ToString(), (int)((double)costAmounts[i]));
        }

        return costs;
    }

    public bool isOpenCondition(string key)
    {
        // hash取得
        Hashtable data = get(key);
        if (data == null)
        {
            return false;
        }
        return (bool)data["openCondition"];
    }

    public bool isListingCondition(string key)
    {
        // hash取得
        Hashtable data = get(key);
        if (data == null)
        {
            return false;
        }
        return (bool)data["listingCondition"];
    }

    public bool isNew(string key)
    {
        // hash取得
        Hashtable data = get(key);
        if (data == null)
        {
            return false;
        }
        return (bool)data["isNew"];
    }
    public int getDiscountRate(string key)
    {
        // hash取得
        Hashtable data = get(key);
        if (data == null)
        {
            return 0;
        }
        // A missing row reads as a 0 discount, the same as a row with no discount.
        return (int)((double)data["discount"]);
    }

    public int getSortNo(string key)
    {
        // hash取得
        Hashtable data = get(key);
        if (data == null)
        {
            // -1 for a missing row sits outside the range of stored sort numbers, which are read
            // from the table.
            return -1;
        }
        return (int)((double)data["sortno"]);
    }

    public int getCredit(string key)
    {
        // hash取得
        Hashtable data = get(key);
        if (data == null)
        {
            return 0;
        }
        return (int)((double)data["credit"]);
    }

    public ArrayList getQuantities(string key)
    {
        // hash取得
        Hashtable data = get(key);
        if (data == null)
        {
            return null;
        }
        // Returns the raw quantities array, the same list that getItemIds pairs with itemIds.
        return (ArrayList)data["quantities"];
    }
}
