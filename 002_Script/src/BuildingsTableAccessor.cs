/*
 * Reads the building table from building.json and answers per-key queries about a building type:
 * name, category, size, grade, costs, products, production and connection types, kokudaka range,
 * dedication and per-map buildability. Each getter fetches the row with get and returns a fixed
 * default when get returns null, and the default differs per getter. Category strings from rows
 * are mapped through four static tables to a BuildingCategory, a menu-enabled flag, a
 * BuildingFilter and an auto-harvest flag. Numbers in rows are stored as boxed doubles, so they
 * are unboxed to double before being converted to int or float.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class BuildingsTableAccessor : TableAccessorCore
{
    public enum ProduceType
    {
        none,
        manual,
        auto,
        single,
        friend,
    }

    public enum ConnectChipType
    {
        none,
        road,
        moat,
    }

    /// <summary>
    /// Raw cost lists from a row; num is the number of cost types, and costAmount still holds the
    /// table's doubles.
    /// </summary>
    public struct ProduceCost
    {
        public int num;
        public System.Collections.ArrayList costType;
        public System.Collections.ArrayList costAmount;

    }

    /// <summary>
    /// Table file that setup passes to reset.
    /// </summary>
    private const String tableFilename_g = "building.json";
    //カテゴリー管理
    readonly static Dictionary<String, BuildingCategory> typeHash_ = new Dictionary<string, global::BuildingCategory>() {
        { "castle",BuildingCategory.castle},
        { "farmHouse",BuildingCategory.farmHouse},
        { "technicalHouse",BuildingCategory.technicalHouse},
        { "merchantHouse",BuildingCategory.merchantHouse},
        { "swordHouse",BuildingCategory.swordHouse},
        { "bowHouse",BuildingCategory.bowHouse},
        { "horseHouse",BuildingCategory.horseHouse},
        { "wildCardHouse",BuildingCategory.wildCardHouse},
        { "trainingHall",BuildingCategory.trainingHall},
        { "landmark",BuildingCategory.landmark},
        { "factory",BuildingCategory.factory},
        { "goldBlock",BuildingCategory.goldBlock},
        { "goldProduction",BuildingCategory.goldProduction},
        { "foodProduction",BuildingCategory.foodProduction},
        { "woodProduction",BuildingCategory.woodProduction},
        { "ironProduction",BuildingCategory.ironProduction},
        { "store",BuildingCategory.store},
        { "market",BuildingCategory.market},
        { "friendTactics",BuildingCategory.friendTactics},
        { "friend",BuildingCategory.friend},
        { "road",BuildingCategory.road},
        { "moat",BuildingCategory.moat},
        { "decor",BuildingCategory.decor},
        { "fabric",BuildingCategory.fabric},
        { "obstruction",BuildingCategory.obstruction},
        { "disposable",BuildingCategory.disposable},
        { "topography",BuildingCategory.topography},
        { "trader",BuildingCategory.trader},
        { "fishingBoat",BuildingCategory.fishingBoat},
        { "warship",BuildingCategory.warship},
        { "cannon",BuildingCategory.cannon},
    };

    //メニューとしてのカテゴリー生存状態
    readonly static Dictionary<String, Boolean> enableHash_ = new Dictionary<string, bool>() {
        { "castle",true},
        { "farmHouse",true},
        { "technicalHouse",true},
        { "merchantHouse",true},
        { "swordHouse",true},
        { "bowHouse",true},
        { "horseHouse",true},
        { "trainingHall",true},
        { "landmark",true},
        { "factory",true},
        { "goldBlock",true},
        { "goldProduction",true},
        { "foodProduction",true},
        { "woodProduction",true},
        { "ironProduction",true},
        { "store",true},
        { "market",true},
        { "friendTactics",true},
        { "friend",true},
        { "road",false},
        { "moat",false},
        { "decor",false},
        { "fabric",true},
        { "obstruction",true},
        { "disposable",false},
        { "topography",false},
        { "trader",true},
        { "fishingBoat",true},
        { "warship",true},
        { "cannon",true},
    };
    //メニューのフィルター種別
    readonly static Dictionary<String, BuildingFilter> filterHash_ = new Dictionary<string, BuildingFilter>() {
        { "castle",BuildingFilter.castleTown},
        { "farmHouse",BuildingFilter.castleTown},
        { "technicalHouse",BuildingFilter.castleTown},
        { "merchantHouse",BuildingFilter.castleTown},
        { "swordHouse",BuildingFilter.castleTown},
        { "bowHouse",BuildingFilter.castleTown},
        { "horseHouse",BuildingFilter.castleTown},
        { "trainingHall",BuildingFilter.tactics},
        { "landmark",BuildingFilter.tactics},
        { "factory",BuildingFilter.product},
        { "goldBlock",BuildingFilter.product},
        { "goldProduction",BuildingFilter.product},
        { "foodProduction",BuildingFilter.product},
        { "woodProduction",BuildingFilter.product},
        { "ironProduction",BuildingFilter.product},
        { "store",BuildingFilter.product},
        { "market",BuildingFilter.product},
        { "friendTactics",BuildingFilter.friend},
        { "friend",BuildingFilter.friend},
        { "road",BuildingFilter.decoration},
        { "moat",BuildingFilter.decoration},
        { "decor",BuildingFilter.decoration},
        { "fabric",BuildingFilter.castleTown},
        { "obstruction",BuildingFilter.none},
        { "disposable",BuildingFilter.decoration},
        { "topography",BuildingFilter.topography},
        { "trader",BuildingFilter.castleTown},
        { "fishingBoat",BuildingFilter.product},
        { "warship",BuildingFilter.castleTown},
        { "cannon",BuildingFilter.product},
    };

    //収穫AutoHarvestか
    readonly static Hashtable harvestHash_ = new Hashtable(){
		{ "castle",true},
        { "farmHouse",true},
        { "technicalHouse",true},
        { "merchantHouse",true},
        { "swordHouse",true},
        { "bowHouse",true},
        { "horseHouse",true},
        { "wildCardHouse",true},
        { "trainingHall",true},
        { "landmark",true},
        { "factory",true},
        { "goldBlock",true},
        { "goldProduction",true},
        { "foodProduction",true},
        { "woodProduction",true},
        { "ironProduction",true},
        { "store",true},
        { "market",true},
        { "friendTactics",false},
        { "friend",false},
        { "road",false},
        { "moat",false},
        { "decor",false},
        { "fabric",true},
        { "obstruction",false},
        { "disposable",false},
        { "topography",false},
        { "trader",true},
        { "fishingBoat",true},
        { "warship",false},
        { "cannon",false},

	};

    public BuildingsTableAccessor()
    {
        // The constructor loads the table at once, so a new instance can be queried right away.
        setup();
    }

    public void setup()
    {
        reset(tableFilename_g, "building");
    }

    public String getName(String key)
    {
        // A missing row gives an empty name; getDesc, getLevelUpTypeId, getItemId and the two
        // image getters do the same, while getCategory gives null.
        Hashtable data = get(key);
        if (data == null)
        {
            return String.Empty;
        }
        return (String)data["name"];
    }

    public String getDesc(String key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return String.Empty;
        }
        return (String)data["desc"];
    }

    public String getCategory(String key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return null;
        }
        return (String)data["category"];
    }

    /// <summary>
    /// Missing rows and category strings absent from typeHash_ both give BuildingCategory.none, but
    /// only the latter is logged.
    /// </summary>
    public BuildingCategory getCategoryType(String key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return BuildingCategory.none;
        }
        String category = data["category"].ToString();
        if (!typeHash_.ContainsKey(category))
        {
            Debug.Log("BuildingsTableAccessor::getCategoryType() : illegal categoryType : " + category);
            return BuildingCategory.none;
        }
        return typeHash_[category];
    }

    /// <summary>
    /// Defaults to true for a missing row or an unknown category. The menu table has no
    /// wildCardHouse entry, so that category logs and counts as enabled. Road, moat, decor,
    /// disposable and topography are the categories it marks as hidden.
    /// </summary>
    public Boolean isEnableMenuCategory(String key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return true;
        }
        String category = data["category"].ToString();
        if (!enableHash_.ContainsKey(category))
        {
            Debug.Log("BuildingsTableAccessor::getCategoryType() : illegal categoryType : " + category);
            return true;
        }
        return enableHash_[category];
    }

    /// <summary>
    /// Static form keyed by the enum, whose name is used as the lookup string; a category with no
    /// filterHash_ entry, such as wildCardHouse or none, maps to BuildingFilter.none.
    /// </summary>
    public static BuildingFilter getFilterType(BuildingCategory category)
    {
        BuildingFilter filter;
        return filterHash_.TryGetValue(category.ToString(), out filter) ? filter : BuildingFilter.none;
    }

    public BuildingFilter getFilterType(String key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return BuildingFilter.none;
        }
        String category = data["category"].ToString();
        // Membership is tested against the menu table while the value comes from the filter table;
        // both list the same category names, so an unknown category, wildCardHouse included, logs
        // and returns none.
        if (!enableHash_.ContainsKey(category))
        {
            Debug.Log("BuildingsTableAccessor::getCategoryType() : illegal categoryType : " + category);
            return BuildingFilter.none;
        }
        return filterHash_[category];
    }

    /// <summary>
    /// Missing rows and unknown categories count as auto-harvest; friend, friendTactics, road,
    /// moat, decor, obstruction, disposable, topography, warship and cannon are the categories that
    /// do not.
    /// </summary>
    public Boolean isAutoHarvestCategory(String key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return true;
        }
        String category = data["category"].ToString();
        if (!harvestHash_.ContainsKey(category))
        {
            Debug.Log("BuildingsTableAccessor::getCategoryType() : illegal categoryType : " + category);
            return true;
        }
        return (Boolean)harvestHash_[category];
    }

    //リソースを必要としないカテゴリか
    public Boolean isNoResourceBuilding(String buildingTypeId)
    {
        Boolean noResource = false;
        BuildingCategory type = getCategoryType(buildingTypeId);
        // Only moat, road and disposable need no resources; a missing row maps to none and so
        // gives false.
        if ((type == BuildingCategory.moat)||(type == BuildingCategory.road) || (type == BuildingCategory.disposable))
        {
            noResource = true;
        }
        return noResource;
    }

    public Vector2 getSize(String key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return Vector2.zero;
        }
        ArrayList size = (ArrayList)data["size"];
        // size is a two-element [width, height] list of doubles.
        return new Vector2((float)(double)size[0], (float)(double)size[1]);
    }

    public int getGrade(String key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return 0;
        }
        // grade is stored as a double and truncated to int by the cast.
        return (int)(double)data["grade"];
    }

    /// <summary>
    /// Pairs costTypes with costAmounts by index into a type-to-amount table, so types [x, y] with
    /// amounts [100, 50] give {x:100, y:50}; lists of unequal length give null, the same as a
    /// missing row.
    /// </summary>
    public Hashtable getCost(String key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return null;
        }
        ArrayList costTypes = (ArrayList)data["costTypes"];
        ArrayList costAmounts = (ArrayList)data["costAmounts"];
        if (costTypes.Count != costAmounts.Count)
        {
            return null;
        }
        Hashtable cost = new Hashtable();
        for (int i = 0; i < costTypes.Count; i++)
        {
            // Hashtable.Add throws on a repeated key, so each cost type may appear only once per
            // row.
            cost.Add(costTypes[i].ToString(), (int)(double)costAmounts[i]);
        }
        return cost;
    }

    public ArrayList getProducts(String key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            // A missing row gives an empty list rather than null.
            return new ArrayList();
        }
        return (ArrayList)data["products"];
    }

    public ProduceType getProduceType(String key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return ProduceType.none;
        }
        // Built on every call; the row's produceType must be one of these five names, since any
        // other name looks up null, which cannot be unboxed to ProduceType and throws.
        Hashtable types = new Hashtable() {
            { "none",ProduceType.none},
            { "manual",ProduceType.manual},
            { "auto",ProduceType.auto},
            { "single",ProduceType.single},
            { "friend",ProduceType.friend},
        };
        return (ProduceType)types[data["produceType"].ToString()];
    }

    public String getLevelUpTypeId(String key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return String.Empty;
        }
        return (String)data["levelUpTypeId"];
    }

    public ConnectChipType getConnectChipType(String key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return ConnectChipType.none;
        }
        // Same scheme as getProduceType, with three connection names.
        Hashtable types = new Hashtable() {
            { "none",ConnectChipType.none},
            { "road",ConnectChipType.road},
            { "moat",ConnectChipType.moat},
        };
        return (ConnectChipType)types[data["connectChipType"].ToString()];
    }

    public String getItemId(String key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return String.Empty;
        }
        return (String)data["itemId"];
    }

    public String getWaitingAssetName(String key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return String.Empty;
        }
        ArrayList images = (ArrayList)data["waitImages"];
        // Only the first entry of waitImages is used.
        return (String)images[0];
    }

    public String getStartProduceImageName(String key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return String.Empty;
        }
        return (String)data["startProductImage"];
    }

    public ProduceCost? getProduceCost(String key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return null;
        }
        ProduceCost cost = new ProduceCost();
        cost.costType = (ArrayList)data["costTypes"];
        cost.costAmount = (ArrayList)data["costAmounts"];
        // num counts costTypes only; the two lists' lengths are not compared here as they are in
        // getCost.
        cost.num = cost.costType.Count;
        return cost;
    }

    public int getSortNo(String key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            // -1 marks a missing row here and in both kokudaka getters.
            return -1;
        }
        return (int)(double)data["sortno"];
    }

    public int getKokudakaMin(String key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return -1;
        }
        return (int)(double)data["kokudakaMin"];
    }

    public int getKokudakaMax(String key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return -1;
        }
        return (int)(double)data["kokudakaMax"];
    }

    public int getKokudaka(int grade, int level, int min, int max)
    {
        // Linear scale from min at level 1 to max at level grade*10, then floored. For example,
        // grade 2, level 5, min 100 and max 290 give maxLevel 20, step 190/19 = 10, and 100 + 4*10
        // = 140. The table is not read; the bounds are passed in, for example from getKokudakaMin
        // and getKokudakaMax.
        int maxLevel = grade * 10;
        float step = (float)(max - min) / (float)(maxLevel - 1);
        step = min + (level - 1) * step;
        return Mathf.FloorToInt(step);
    }

    public int getDedication(String key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return 0;
        }
        return (int)(double)data["dedication"];
    }

    public Boolean CanBuild(String key, int mapId)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return false;
        }
        // Buildability is a per-map boolean column named "map" plus the id, so mapId 3 reads the
        // column map3.
        return (Boolean)data["map" + mapId];
    }
}
