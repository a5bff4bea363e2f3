/*
 * Provides read-only lookups into the skill table loaded from skill.json. Each getter fetches the
 * row for a skill key with get and returns one column, unboxing table numbers through double. A
 * missing row returns a fixed default chosen per getter, such as an empty string, -1, false, true,
 * null or a set enum value. A missing column in an existing row is not checked. getActiveRatio and
 * the image getters also combine or reshape columns.
 */
using System;
using System.Collections;


public class SkillTableAccessor : TableAccessorCore
{
	const string tableName_g = "skill";
	const string tableFilename_g = "skill.json";
	Hashtable table_;

	/// <summary>
	/// Values returned by getCategory; none is returned only when the skill row is missing.
	/// </summary>
	public enum CategoryType
	{
		none = 0,
		attack,
		defence,
		politic,
		situation,
		question,
		other
	}
	public enum ImageType
	{
		Large,
		Small,
	};
	public enum SkillType
	{
		Battle,		//戦闘スキル
		Politic,	//政治スキル
	};


	public SkillTableAccessor()
	{
		setup();
	}

	public void setup()
	{
		reset(tableFilename_g, tableName_g);
	}

	/// <summary>
	/// スキル名を取るよー
	/// </summary>
	/// <param name="key"></param>
	/// <returns></returns>
	public string getName(string key)
	{
		Hashtable table = get(key);
		if (null == table)
		{
			return string.Empty;
		}
		
		return (string)table["name"];
	}

	public string getDesc(string key)
	{
		Hashtable table = get(key);
		if (null == table)
		{
			return string.Empty;
		}

		return (string)table["desc"];
	}

	public CategoryType getCategory(string key)
	{
		Hashtable table = get(key);
		if (null == table)
		{
			return CategoryType.none;
		}

		// Table strings differ from the enum names: "defense" maps to defence, "intelligence" to
		// politic and "etc" to other. Any value outside these six gives null from the Hashtable,
		// and the unboxing cast then throws.
		Hashtable hash = new Hashtable(){
				{"attack",CategoryType.attack},
				{"defense",CategoryType.defence},
				{"intelligence",CategoryType.politic},
				{"situation",CategoryType.situation},
				{"question",CategoryType.question},
				{"etc",CategoryType.other},
		};
		return (CategoryType)hash[table["category"].ToString()];
	}

	public SkillType getSkillType(string key)
	{
		Hashtable table = get(key);
		if (null == table)
		{
			// A missing row is reported as a battle skill.
			return SkillType.Battle;
		}
		
		Hashtable hash = new Hashtable(){
				{"battle",SkillType.Battle},
				{"politic",SkillType.Politic},
		};
		// Only "battle" and "politic" are mapped; any other value makes the cast throw.
		return (SkillType)hash[table["type"].ToString()];
	}

	public int getGradeLimit(string key)
	{
		Hashtable table = get(key);
		if (null == table)
		{
			return 0;
		}

		// Numbers in the table are doubles, so the int cast truncates any fraction.
		return (int)(double)table["gradeLimit"];
	}

	public string getLevelUpType(string key)
	{
		Hashtable table = get(key);
		if (null == table)
        {
            return "";
        }

		return (string)table["levelUpType"];
	}

	public string getImages(string key, ImageType type)
	{

		// Calls the one-argument overload, which returns the base image name.
		string images = this.getImages(key);
		if (string.Empty == images)
		{
			return string.Empty;
		}

		// Appends a size suffix, e.g. "icon01" with Large gives "icon01_L"; an empty name stays
		// empty.
		string suffix = (type == ImageType.Large) ? "_L" : "_S";
		return images + suffix;
	}

	public string getImages(string key)
	{
		Hashtable table = get(key);
		if (null == table)
		{
			return string.Empty;
		}

		return (string)table["images"];
	}

	public int getMinRatio(string key)
	{
		Hashtable table = this.get(key);
		if (null == table)
		{
			return -1;
		}

		return (int)(double)table["minActivateRatio"];
	}

	public int getMaxRatio(string key)
	{
		Hashtable table = this.get(key);
		if (null == table)
		{
			return -1;
		}

		return (int)(double)table["maxActivateRatio"];
	}

	/// <summary>
	/// Maps level from 1 through changeLevel onto the minimum to maximum activation ratio.
	/// Mathf.Lerp clamps its fraction to 0..1, so levels above changeLevel give the maximum.
	/// Example: min 10, max 30, changeLevel 5 and level 3 give a fraction of 0.5 and a result of
	/// 20. Returns -1 for a missing row or when min exceeds max.
	/// </summary>
	public float getActiveRatio(string key, int level)
	{
		Hashtable table = this.get(key);
		if (null == table)
		{
			return -1.0f;
		}

		float ratioMin = (float)(double)table["minActivateRatio"];
		float ratioMax = (float)(double)table["maxActivateRatio"];
		float lvMax = this.getChangeSkillLevel(key);

		if(ratioMin > ratioMax)
		{
			return -1.0f;
		}
		else
		{
			float lvMin = 1.0f;
			return UnityEngine.Mathf.Lerp(ratioMin, ratioMax, (level - lvMin) / (lvMax - lvMin));
		}
	}

	public string getChangeSkill(string key)
	{
		Hashtable table = this.get(key);
		if (null == table)
		{
			return string.Empty;
		}

		return (string)table["changeId"];
	}

	public int getChangeSkillLevel(string key)
	{
		Hashtable table = this.get(key);
		if (null == table)
		{
			return -1;
		}

		return (int)(double)table["changeLevel"];
	}

	public string getAssetName(string key)
	{
		string images = this.getImages(key);
		if (string.Empty == images)
		{
			return string.Empty;
		}

		// The image name is lowercased before it is turned into an asset URL.
		images = images.ToLower();
		return AssetPathConverter.convertUnity3dUrl(images);
	}

	public string getEffectCategory(string key)
	{
		Hashtable table = this.get(key);
		if (null == table)
		{
			return "1";
		}

		// ToString accepts the column whether it was stored as a number or a string; a missing row
		// gives "1".
		return table["effectCategory"].ToString();
	}

	public int getInheritCost(string key)
	{
		Hashtable table = this.get(key);
		if (null == table)
		{
			return -1;
		}

		return (int)(double)table["inheritCost"];
	}

	public int getInheritRatio(string key)
	{
		Hashtable table = this.get(key);
		if (null == table)
		{
			return -1;
		}

		return (int)(double)table["inheritRatio"];
	}

	public bool getInheritFlag(string key)
	{
		Hashtable table = this.get(key);
		if (null == table)
		{
			return false;
		}

		return (bool)table["inheritFlag"];
	}

	public ArrayList getInheritCondition(string key)
	{
		Hashtable table = this.get(key);
		if (null == table)
		{
			return null;
		}

		return (ArrayList)table["inheritConditions"];
	}

	public ArrayList getInheritClass(string key)
	{
		Hashtable table = this.get(key);
		if (null == table)
		{
			return null;
		}

		return (ArrayList)table["inheritClass"];
	}

	public ArrayList getBattleType(string key)
	{
		Hashtable table = this.get(key);
		if (null == table)
		{
			return null;
		}

		return (ArrayList)table["battleType"];
	}

	public bool getMultiple(string key)
	{
		Hashtable table = this.get(key);
		if (null == table)
		{
			// A missing row is reported as allowing multiple.
			return true;
		}

		return (bool)table["multiple"];
	}

	public int getMultipleGroup(string key)
	{
		Hashtable table = this.get(key);
		if (null == table)
		{
			return -1;
		}

		return (int)(double)table["group"];
	}

	public int getMultiplePriority(string key)
	{
		Hashtable table = this.get(key);
		if (null == table)
		{
			return -1;
		}

		return (int)(double)table["priorityInGroup"];
	}

	public string getEffectTarget(string key)
	{
		Hashtable table = this.get(key);
		if (null == table)
		{
			return string.Empty;
		}

		return (string)table["effect1Target"];
	}

	public string getTiming(string key)
	{
		Hashtable table = this.get(key);
		if (null == table)
		{
			return string.Empty;
		}

		return (string)table["timing"];
	}

	public int getRarity(string key)
	{
		Hashtable table = this.get(key);
		if (null == table)
		{
			return -1;
		}
		
		return (int)(double)table["rarity"];
	}

	public int getInheritGrade(string key)
	{
		Hashtable table = this.get(key);
		if (null == table)
		{
			return -1;
		}
		
		return (int)(double)table["inheritGrade"];
	}

	public string getConditon2B(string key)
	{
		Hashtable table = this.get(key);
		if (null == table)
		{
			return string.Empty;
		}
		
		return (string)table["condition2B"];
	}
}
