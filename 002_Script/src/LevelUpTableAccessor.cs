using System.Collections;

/// <summary>
/// Building level-up rows keyed by level-up type, grade and level ("type_grade_level"): the exp a
/// level needs and the cost ratios. A missing row gives 0 (or an empty name).
/// </summary>
public class LevelUpTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "levelUp.json";
	private const string tableName_g = "levelUp";

	public static LevelUpTableAccessor Instance
	{
		get { return Singleton<LevelUpTableAccessor>.Instance; }
	}

	public LevelUpTableAccessor()
	{
		reset(tableFilename_g, tableName_g);
	}

	public static string createKey(string levelUpTypeId, int grade, int level)
	{
		return levelUpTypeId + "_" + grade.ToString() + "_" + level.ToString();
	}

	private double getNumber(string key, string field)
	{
		Hashtable data = get(key);
		if (data == null || data[field] == null) {
			return 0.0;
		}
		return (double)data[field];
	}

	public string getName(string key)
	{
		Hashtable data = get(key);
		if (data == null || data["name"] == null) {
			return string.Empty;
		}
		return (string)data["name"];
	}

	public int getNeedExp(string key)
	{
		return (int)getNumber(key, "exp");
	}

	public float getCostRatio(string key)
	{
		return (float)getNumber(key, "costRatio");
	}

	public float getNeedCostRatio(string key)
	{
		return (float)getNumber(key, "needCostRatio");
	}
}
