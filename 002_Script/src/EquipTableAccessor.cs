/*
 * Reads equip.json rows by key. Image and asset names come from the "images" field with a
 * two-digit grade appended. Names come from ItemsTableAccessor, which maps the equip key to an
 * item id. Integer getters truncate stored doubles and return -1 for a missing row, and the stat
 * getters return the stored value as text.
 */
using System;
using System.Collections;
using UnityEngine;

public class EquipTableAccessor : TableAccessorCore
{
	private const string tableName_g = "equip";
	private const string tableFilename_g = "equip.json";

	/*--------------------------------------------------------------------------------*/

	public EquipTableAccessor()
	{
		setup();
	}

	/*--------------------------------------------------------------------------------*/

	public void setup()
	{
		reset(tableFilename_g, tableName_g);
	}

	/*--------------------------------------------------------------------------------*/
	
	public string getName(string key, int grade)
	{
        // Does not read the equip table; the key is turned into an item id through
        // ItemsTableAccessor, and that item's name is returned.
        ItemsTableAccessor itemsTable = Singleton<ItemsTableAccessor>.Instance;

        // アイテムIDを取得
		string itemId = itemsTable.getEquip2ItemId(key);
		// A null item id gives an empty name.
		if (itemId == null)
		{
			return (string.Empty);
		}

		// アイテム名を取得
		return (itemsTable.getName(itemId));
	}

	/*--------------------------------------------------------------------------------*/

	public string getImageName(string key, int grade)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (string.Empty);
		}
		
		// The "00" format pads to two digits: grade 3 gives "_03", grade 12 gives "_12".
		return ((string)data["images"] + string.Format("_{0:00}", grade));
	}

	/*--------------------------------------------------------------------------------*/

	public int getYomiSortId(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1);
		}

		int yomiSortNo = (int)((double)data["yomiSortNo"]);
		return (yomiSortNo);
	}

	/*--------------------------------------------------------------------------------*/

	public int getEquipCode(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1);
		}
		
		int code = (int)((double)data["equipCode"]);
		return (code);
	}

	/*--------------------------------------------------------------------------------*/

	public string getRarity(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (string.Empty);
		}
		
		string rarity = (string)data["rarity"];
		return (rarity);
	}


	/*--------------------------------------------------------------------------------*/

	/// <summary>
	/// 図鑑、討伐、クエスト、ショップのイメージ名
	/// </summary>
	/// <returns>正常：文字列　エラー：string.Empty</returns>
	public string getImageName(string key, int grade, string imageType)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (string.Empty);
		}
		
		string name = data["images"].ToString();
		// D2 pads the same way as the format string in the two-argument overload.
		name = name + "_" + grade.ToString("D2");
		return (name);
	}

	/*--------------------------------------------------------------------------------*/

	public string getImageName(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (string.Empty);
		}
		
		string name = data["images"].ToString();
		return (name);
	}

	/*--------------------------------------------------------------------------------*/

	public string getImageAssetName(string baseName, int grade, string imageType)
	{
		// Maps grade to image tier as 0.5×grade+0.5, clamped to 1..5 and truncated: grades 1 and 2
		// give 1, grade 3 gives 2, grade 12 gives 5.
		float equipGrade = Mathf.Clamp((grade * 0.5f) + 0.5f, 1.0f, 5.0f);
		string name = getImageName(baseName) + "_" + ((int)equipGrade).ToString("D2") + imageType;
		// Every "chara" in the assembled name is replaced with "cch".
		return (name.Replace("chara", "cch"));
	}

	/*--------------------------------------------------------------------------------*/

	public string getAssetName(string key, int grade)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (string.Empty);
		}
		
		string path = data["images"].ToString();

		path = path + "_" + grade.ToString("D2");

		// The grade-suffixed image name is passed to AssetPathConverter to form the asset URL.
		return (AssetPathConverter.convertUnity3dUrl(path));
	}

	/*--------------------------------------------------------------------------------*/
	
	public string getAttackMin(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (string.Empty);
		}
		
		// ToString turns whatever type is stored into its text form.
		string atkMin  = data["atkMin"].ToString();
		return (atkMin);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	public string getAttackMax(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (string.Empty);
		}
		
		string atkMax = data["atkMax"].ToString();
		return (atkMax);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	public string getDefenceMin(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (string.Empty);
		}
		
		string defMin = data["defMin"].ToString();
		return (defMin);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	public string getDefenceMax(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (string.Empty);
		}
		
		string defMax = data["defMax"].ToString();
		return (defMax);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	public string getIntelMin(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (string.Empty);
		}
		
		string intMin = data["intMin"].ToString();
		return (intMin);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	public string getIntelMax(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (string.Empty);
		}
		
		string intMax = data["intMax"].ToString();
		return (intMax);
	}

	/*--------------------------------------------------------------------------------*/

    public int getMaterialPoint(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return (-1);
        }

        int materialPoint = (int)((double)data["materialPoint"]);
        return (materialPoint);
    }

	/*--------------------------------------------------------------------------------*/

	public int getSortId(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1);
		}
		
		int sortId = (int)((double)data["sortNo"]);
		return (sortId);
	}

    /*--------------------------------------------------------------------------------*/

    public int getKanaSortId(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return (-1);
        }

        // Reads the same yomiSortNo column as getYomiSortId.
        int yomiSortId = (int)((double)data["yomiSortNo"]);
        return (yomiSortId);
    }

	/*--------------------------------------------------------------------------------*/

	public int getCharacterNum(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1);
		}
		
		// Reads the equipNum column.
		int characterNum = (int)((double)data["equipNum"]);
		return (characterNum);
	}

	/*--------------------------------------------------------------------------------*/
	
	public int getSalePrice(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1);
		}
		
		int salePrice = (int)((double)data["sellPrice"]);
		return (salePrice);
	}

	/*--------------------------------------------------------------------------------*/
	
	public int getDeliveryPrice(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1);
		}
		
		// Reads the dedication column.
		int deliveryPrice = (int)((double)data["dedication"]);
		return (deliveryPrice);
	}

	/*--------------------------------------------------------------------------------*/
	
	public int getEquipGrade(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1);
		}
		
		int equipGrade = (int)((double)data["equipGrade"]);
		return (equipGrade);
	}

	/*--------------------------------------------------------------------------------*/
}
