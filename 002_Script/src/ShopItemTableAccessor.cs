/*
 * Gives read access to the shop item table, loaded from shop_item.json by default or from another
 * file through resetShopTable. Each getter looks up one row by shop item id and returns a fixed
 * default when the row is absent: an empty string, none, null, 0 or -1. JSON numbers arrive as
 * doubles and are unboxed as double before the int cast. The name and brief fields are message
 * keys resolved through the message table; the other fields are returned raw.
 */
using System;
using System.Collections;
using UnityEngine;

public class ShopItemTableAccessor : TableAccessorCore
{
    /// <summary>
    /// Values of a row's category field; none is returned only for a missing row.
    /// </summary>
    public enum CategoryType
    {
        none,
        draft,
        navigator,
        consumable,
        setitem
    }

    private const string tableFilename_g = "shop_item.json";
    
    public ShopItemTableAccessor()
    {
        this.setup();
    }
    
    public void setup()
    {
        base.reset("shop_item.json", "shop_item");
    }
    
    /// <summary>
    /// Swaps in another table with the same row layout; the given name is used both for the .json
    /// file and as the table name.
    /// </summary>
    public void resetShopTable(string filename = "shop_item")
    {
        base.reset(filename + ".json", filename);
    }

    private string getMessage(string key)
    {
        return Singleton<MessageTableAccessor>.Instance.getMessage(key);
    }
    
    /// <summary>
    /// The name field holds a message key, so the text returned is the message table's value for
    /// that key.
    /// </summary>
    public string getName(string key)
    {
        Hashtable row = base.get(key);
        if (row == null)
        {
            return string.Empty;
        }
        return this.getMessage((string)row["name"]);
    }
    
    public string getBrief(string key)
    {
        Hashtable row = base.get(key);
        if (row == null)
        {
            return string.Empty;
        }
        return this.getMessage((string)row["brief"]);
    }
    
    public string getOpenedDesc(string key)
    {
        Hashtable row = base.get(key);
        if (row == null)
        {
            return string.Empty;
        }
        return (string)row["openDesc"];
    }
    
    public bool getDiscount(string key)
    {
        Hashtable row = base.get(key);
        return row != null && (bool)row["discount"];
    }
    
    public string getLockedDesc(string key)
    {
        Hashtable row = base.get(key);
        if (row == null)
        {
            return string.Empty;
        }
        return (string)row["lockDesc"];
    }

    /// <summary>
    /// Maps the row's category string to CategoryType through a fresh lookup table; the four mapped
    /// strings match the enum member names.
    /// </summary>
    public ShopItemTableAccessor.CategoryType getCategoryType(string key)
    {
        Hashtable row = base.get(key);
        if (row == null)
        {
            return ShopItemTableAccessor.CategoryType.none;
        }
        Hashtable stringHash = new Hashtable
        {
            {
                "draft",
                ShopItemTableAccessor.CategoryType.draft
            },
            {
                "navigator",
                ShopItemTableAccessor.CategoryType.navigator
            },
            {
                "consumable",
                ShopItemTableAccessor.CategoryType.consumable
            },
            {
                "setitem",
                ShopItemTableAccessor.CategoryType.setitem
            }
        };
        return (ShopItemTableAccessor.CategoryType)((int)stringHash[row["category"].ToString()]);
    }

    /// <summary>
    /// Maps the row's class string to a building category. An unknown string is logged and gives
    /// none, the same as a missing row.
    /// </summary>
    public BuildingCategory getClassBuildingType(string key)
    {
        Hashtable row = base.get(key);
        if (row == null)
        {
            return BuildingCategory.none;
        }
        Hashtable stringHash = new Hashtable
        {
            {
                "castle",
                BuildingCategory.castle
            },
            {
                "farmHouse",
                BuildingCategory.farmHouse
            },
            {
                "technicalHouse",
                BuildingCategory.technicalHouse
            },
            {
                "merchantHouse",
                BuildingCategory.merchantHouse
            },
            {
                "swordHouse",
                BuildingCategory.swordHouse
            },
            {
                "bowHouse",
                BuildingCategory.bowHouse
            },
            {
                "horseHouse",
                BuildingCategory.horseHouse
            },
            {
                "wildCardHouse",
                BuildingCategory.wildCardHouse
            },
            {
                "trainingHall",
                BuildingCategory.trainingHall
            },
            {
                "landmark",
                BuildingCategory.landmark
            },
            {
                "factory",
                BuildingCategory.factory
            },
            {
                "goldBlock",
                BuildingCategory.goldBlock
            },
            {
                "goldProduction",
                BuildingCategory.goldProduction
            },
            {
                "foodProduction",
                BuildingCategory.foodProduction
            },
            {
                "woodProduction",
                BuildingCategory.woodProduction
            },
            {
                "ironProduction",
                BuildingCategory.ironProduction
            },
            {
                "store",
                BuildingCategory.store
            },
            {
                "market",
                BuildingCategory.market
            },
            {
                "friendTactics",
                BuildingCategory.friendTactics
            },
            {
                "friend",
                BuildingCategory.friend
            },
            {
                "road",
                BuildingCategory.road
            },
            {
                "moat",
                BuildingCategory.moat
            },
            {
                "decor",
                BuildingCategory.decor
            },
            {
                "topography",
                BuildingCategory.topography
            },
            {
                "trader",
                BuildingCategory.trader
            },
            {
                "fishingBoat",
                BuildingCategory.fishingBoat
            },
            {
                "warship",
                BuildingCategory.warship
            }
        };
        if (!stringHash.ContainsKey(row["class"].ToString()))
        {
            Debug.Log("ShopItemTableAccessor::getClassType() : illegal classType : " + row["class"]);
            return BuildingCategory.none;
        }
        return (BuildingCategory)((int)stringHash[row["class"].ToString()]);
    }

    /// <summary>
    /// Same lookup as getClassBuildingType but for item classes; ShopItemSupport falls back to it
    /// when the potion table yields none.
    /// </summary>
    public ItemCategory getClassItemType(string key)
    {
        Hashtable row = base.get(key);
        if (row == null)
        {
            return ItemCategory.none;
        }
        Hashtable stringHash = new Hashtable
        {
            {
                "potion",
                ItemCategory.potion
            },
            {
                "doping",
                ItemCategory.doping
            },
            {
                "skill",
                ItemCategory.skill
            },
            {
                "gradeup",
                ItemCategory.gradeup
            },
            {
                "inheritskill",
                ItemCategory.inheritskill
            },
            {
                "ticket",
                ItemCategory.ticket
            },
            {
                "key",
                ItemCategory.key
            },
            {
                "special",
                ItemCategory.special
            }
        };
        if (!stringHash.ContainsKey(row["class"].ToString()))
        {
            Debug.Log("ShopItemTableAccessor::getClassType() : illegal classType : " + row["class"]);
            return ItemCategory.none;
        }
        return (ItemCategory)((int)stringHash[row["class"].ToString()]);
    }

    public bool isSet(string key)
    {
        Hashtable row = base.get(key);
        return row != null && (bool)row["isSet"];
    }

    /// <summary>
    /// Pairs itemIds with quantities by position and returns null when the row is missing or the
    /// lists differ in length. A repeated id keeps its first quantity. Example: itemIds [a, b, a]
    /// with quantities [1, 2, 5] gives {a: 1, b: 2}.
    /// </summary>
    public Hashtable getItemIds(string key)
    {
        Hashtable row = base.get(key);
        if (row == null)
        {
            return null;
        }
        ArrayList itemIdsList = (ArrayList)row["itemIds"];
        ArrayList quantities = (ArrayList)row["quantities"];
        if (itemIdsList.Count != quantities.Count)
        {
            return null;
        }
        Hashtable items = new Hashtable();
        for (int i = 0; i < itemIdsList.Count; i++)
        {
            if (!items.ContainsKey(itemIdsList[i].ToString()))
            {
                items.Add(itemIdsList[i].ToString(), (int)((double)quantities[i]));
            }
        }
        return items;
    }

    /// <summary>
    /// Returns the quantity at the first matching position, or 0 when the id is not in the row.
    /// </summary>
    public int getItemQuantity(string key, string itemId)
    {
        ArrayList itemIdsArray = this.getItemIdsArray(key);
        ArrayList quantities = this.getQuantities(key);
        for (int i = 0; i < itemIdsArray.Count; i++)
        {
            if (itemId == itemIdsArray[i].ToString())
            {
                return (int)((double)quantities[i]);
            }
        }
        return 0;
    }

    public ArrayList getItemIdsArray(string key)
    {
        Hashtable row = base.get(key);
        if (row == null)
        {
            return null;
        }
        return (ArrayList)row["itemIds"];
    }

    public string getIconName(string key)
    {
        Hashtable row = base.get(key);
        if (row == null)
        {
            return null;
        }
        return (string)row["iconName"];
    }

    /// <summary>
    /// Pairs costTypes with costAmounts by position and returns null on a missing row or unequal
    /// lengths. Hashtable.Add throws if a cost type repeats.
    /// </summary>
    public Hashtable getCosts(string key)
    {
        Hashtable row = base.get(key);
        if (row == null)
        {
            return null;
        }
        ArrayList costTypes = (ArrayList)row["costTypes"];
        ArrayList costAmounts = (ArrayList)row["costAmounts"];
        if (costTypes.Count != costAmounts.Count)
        {
            return null;
        }
        Hashtable costs = new Hashtable();
        for (int i = 0; i < costTypes.Count; i++)
        {
            costs.Add(costTypes[i].ToString(), (int)((double)costAmounts[i]));
        }
        return costs;
    }

    public bool isOpenCondition(string key)
    {
        Hashtable row = base.get(key);
        return row != null && (bool)row["openCondition"];
    }

    public bool isListingCondition(string key)
    {
        Hashtable row = base.get(key);
        return row != null && (bool)row["listingCondition"];
    }

    public bool isNew(string key)
    {
        Hashtable row = base.get(key);
        return row != null && (bool)row["isNew"];
    }

    /// <summary>
    /// Reads the discount field as a number and truncates it to an int.
    /// </summary>
    public int getDiscountRate(string key)
    {
        Hashtable row = base.get(key);
        if (row == null)
        {
            return 0;
        }
        return (int)((double)row["discount"]);
    }

    public int getSortNo(string key)
    {
        Hashtable row = base.get(key);
        if (row == null)
        {
            return -1;
        }
        return (int)((double)row["sortno"]);
    }

    /// <summary>
    /// Credit price of the item. A missing row gives 0, which ShopItemSupport's credit check treats
    /// as no credit cost.
    /// </summary>
    public int getCredit(string key)
    {
        Hashtable row = base.get(key);
        if (row == null)
        {
            return 0;
        }
        return (int)((double)row["credit"]);
    }

    /// <summary>
    /// Raw list of doubles; callers unbox each entry as double before the int cast.
    /// </summary>
    public ArrayList getQuantities(string key)
    {
        Hashtable row = base.get(key);
        if (row == null)
        {
            return null;
        }
        return (ArrayList)row["quantities"];
    }
}
