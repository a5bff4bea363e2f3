/*
 * Reads skill rows from equipSkill.json by key. Category and type strings are mapped to enums
 * through small lookup tables. Image and asset names are built from the "images" field, and the
 * activation ratio is interpolated by level up to the row's changeLevel. Each getter has its own
 * sentinel for a missing row: empty string, -1, false, null, true, "1" or a default enum.
 */
using System;
using System.Collections;
using UnityEngine;

public class EquipSkillTableAccessor : TableAccessorCore
{
	private const string tableName_g = "equipSkill";
	private const string tableFilename_g = "equipSkill.json";

	private Hashtable table_;

	/// <summary>
	/// none is returned only for a missing row; the other members come from getCategory's text map.
	/// </summary>
	public enum CategoryType
	{
		none = 0,

		attack,
		defence,
		politic,
		situation,
		question,
		other,
	}

    /// <summary>
    /// Selects the "_L" or "_S" suffix in getImages.
    /// </summary>
    public enum ImageType
    {
        Large,
        Small
    }

	/// <summary>
	/// Battle is also the value returned for a missing row.
	/// </summary>
	public enum SkillType
	{
		Battle,
		Politic,
	}

	/*--------------------------------------------------------------------------------*/
	
	public EquipSkillTableAccessor()
	{
		setup();
	}
	
	/*--------------------------------------------------------------------------------*/
	
	public void setup()
	{
		reset(tableFilename_g, tableName_g);
	}

	/*--------------------------------------------------------------------------------*/

	public string getName(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (string.Empty);
		}
		
		// The field must be a string or null, or the cast throws.
		string name = (string)data["name"];
		return (name);
	}

	/*--------------------------------------------------------------------------------*/
	
	public string getDesc(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (string.Empty);
		}
		
		string desc = (string)data["desc"];
		return (desc);
	}

	/*--------------------------------------------------------------------------------*/
	
	public CategoryType getCategory(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (CategoryType.none);
		}

		// JSON words differ from member names: "defense" maps to defence, "intelligence" to
		// politic, "etc" to other; any other word gives null, and the unboxing cast then throws.
		Hashtable cnv = new Hashtable
		{
			{"attack", CategoryType.attack},
			{"defense", CategoryType.defence},
			{"intelligence", CategoryType.politic},
			{"situation", CategoryType.situation},
			{"question", CategoryType.question},
			{"etc", CategoryType.other},
		};
		
		CategoryType category = (CategoryType)cnv[data["category"].ToString()];
		return (category);
	}

	/*--------------------------------------------------------------------------------*/
	
	public SkillType getSkillType(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (SkillType.Battle);
		}

		// Only "battle" and "politic" are mapped; any other value gives null and the cast throws.
		Hashtable cnv = new Hashtable
		{
			{"battle", SkillType.Battle},
			{"politic", SkillType.Politic},
		};
		
		SkillType type = (SkillType)cnv[data["type"].ToString()];
		return (type);
	}

	/*--------------------------------------------------------------------------------*/

	public string getLevelUpType(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (string.Empty);
		}
		
		string levelUpType = (string)data["levelUpType"];
		return (levelUpType);
	}

	/*--------------------------------------------------------------------------------*/
	
	public string getImages(string key, ImageType type)
	{
		// An empty path, from a missing row or an empty field, returns empty without a suffix;
		// otherwise "foo" with Large gives "foo_L".
		string path = getImages(key);
		if (string.Empty == path)
		{
			return (string.Empty);
		}
		
        string lastName = (type == ImageType.Large) ? "_L" : "_S";
        return (path + lastName);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	public string getImages(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (string.Empty);
		}
		
		string path = (string)data["images"];
		return (path);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	public int getMinRatio(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1);
		}
		
		int min = (int)((double)data["minActivateRatio"]);
		return (min);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	public int getMaxRatio(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1);
		}
		
		int max = (int)((double)data["maxActivateRatio"]);
		return (max);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	public float getActiveRatio(string key, int level)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1f);
		}
		
		float min= (float)((double)data["minActivateRatio"]);
		float max = (float)((double)data["maxActivateRatio"]);
		// The row's changeLevel is treated as the top of the level range.
		float maxLevel = getChangeSkillLevel(key);
		// An inverted range returns -1 rather than interpolating.
		if (min > max)
		{
			return (-1f);
		}
		
		float minLevel = 1f;
		// Linear from min at level 1 to max at changeLevel, with Mathf.Lerp clamping t to 0..1;
		// for example, min 10, max 30, changeLevel 5 and level 3 give t=0.5 and 20, and level 8
		// gives 30.
		float ratio = Mathf.Lerp(min, max, ((float)level - minLevel) / (maxLevel - minLevel));
		return (ratio);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	public string getChangeSkill(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (string.Empty);
		}
		
		string changeSkill = (string)data["changeId"];
		return (changeSkill);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	public int getChangeSkillLevel(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1);
		}
		
		int changeLevel = (int)((double)data["changeLevel"]);
		return (changeLevel);
	}

	/*--------------------------------------------------------------------------------*/

	public string getAssetName(string key)
	{
		string path = getImages(key);
		if (string.Empty == path)
		{
			return (string.Empty);
		}
		
		// Lowercased before AssetPathConverter builds the asset URL.
		path = path.ToLower();
		return (AssetPathConverter.convertUnity3dUrl(path));
	}
	
	/*--------------------------------------------------------------------------------*/
	
	/// <summary>
	/// AbilityのCategoryを取得
	/// </summary>
	/// <returns>正常：string　エラー：“1”</returns>
	public string getEffectCategory(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return ("1");
		}
		
		// ToString accepts any stored type, so numeric categories come back as text.
		string effectCategory = data["effectCategory"].ToString();
		return (effectCategory);
	}

	/*--------------------------------------------------------------------------------*/
	
	/// <summary>
	/// 継承のCostを取得
	/// </summary>
	/// <returns>正常：値が入る　エラー：-1</returns>
	public int getInheritCost(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1);
		}
		
		int inheritCost = (int)((double)data["inheritCost"]);
		return (inheritCost);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	/// <summary>
	/// 継承のRatioを取得
	/// </summary>
	/// <returns>正常：値が入る　エラー：-1</returns>
	public int getInheritRatio(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1);
		}
		
		int inheritRatio = (int)((double)data["inheritRatio"]);
		return (inheritRatio);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	/// <summary>
	/// 継承の可能/不可能
	/// </summary>
	/// <returns>正常：値が戻る　エラー：false</returns>
	public bool getInheritFlag(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (false);
		}
		
		bool inheritFlag = (bool)data["inheritFlag"];
		return (inheritFlag);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	/// <summary>
	/// 継承条件の取得
	/// </summary>
	/// <returns>正常：値が入る　エラー：null</returns>
	public ArrayList getInheritCondition(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (null);
		}
		
		// Null when the field is absent; otherwise the field must hold a JSON array.
		ArrayList condition = (ArrayList)data["inheritConditions"];
		return (condition);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	/// <summary>
	/// クラスの取得
	/// </summary>
	/// <returns>正常：値が入る　エラー：null</returns>
	public ArrayList getInheritClass(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (null);
		}
		
		ArrayList classs = (ArrayList)data["inheritClass"];
		return (classs);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	/// <summary>
	/// BattleTypeを取得
	/// </summary>
	/// <returns>正常：ArrayList　エラー：null</returns>
	public ArrayList getBattleType(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (null);
		}
		
		ArrayList battleType = (ArrayList)data["battleType"];
		return (battleType);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	/// <summary>
	/// 複数適用可能か
	/// </summary>
	/// <returns>正常：bool　エラー：true</returns>
	public bool getMultiple(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			// A missing row reports true.
			return (true);
		}
		
		bool multiple = (bool)data["multiple"];
		return (multiple);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	/// <summary>
	/// マスターグループ番号
	/// </summary>
	/// <returns>正常：値が入る　エラー：-1</returns>
	public int getMultipleGroup(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1);
		}
		
		int group = (int)((double)data["group"]);
		return (group);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	/// <summary>
	/// マスタープライオリティ
	/// </summary>
	/// <returns>正常：値が入る　エラー：-1</returns>
	public int getMultiplePriority(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1);
		}
		
		int priority = (int)((double)data["priorityInGroup"]);
		return (priority);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	/// <summary>
	/// EffectTarget
	/// </summary>
	/// <returns>正常：string　エラー：string.empty</returns>
	public string getEffectTarget(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (string.Empty);
		}
		
		// Reads only the effect1Target column.
		string effectTarget = (string)data["effect1Target"];
		return (effectTarget);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	/// <summary>
	/// Timing
	/// </summary>
	/// <returns>正常：string　エラー：string.empty</returns>
	public string getTiming(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (string.Empty);
		}
		
		string timing = (string)data["timing"];
		return (timing);
	}
	
	/*--------------------------------------------------------------------------------*/
	
	/// <summary>
	/// Rarity
	/// </summary>
	/// <returns>正常：値が入る　エラー：-1</returns>
	public int getRarity(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1);
		}
		
		int rarity = (int)((double)data["rarity"]);
		return (rarity);
	}

	public int getInheritGrade(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1);
		}
		
		// Same truncation from double as the other integer getters.
		int grade = (int)((double)data["inheritGrade"]);
		return (grade);
	}
}
