/*
 * Answers how much experience a level-up needs, from the table loaded from skillLevel.json.
 */
using System.Collections;

public class SkillLevelTableAccessor : TableAccessorCore
{
	private const string tableName_g = "skillLevel";
	private const string tableFilename_g = "skillLevel.json";
	private Hashtable table_;

	public SkillLevelTableAccessor()
	{
		setup();
	}

	public void setup()
	{
		reset(tableFilename_g, tableName_g);
	}

	public int getNeedExp(int nowLevel, string levelUpType)
	{
		// Reads the row for the next level, e.g. nowLevel 4 looks up "5"; a missing row or missing
		// levelUpType column returns -1.
		Hashtable ht_leveltbl = this.get((nowLevel + 1).ToString());
		if (ht_leveltbl == null)
		{
			return -1;
		}

		if (ht_leveltbl.ContainsKey (levelUpType) == false)
		{
			UnityEngine.Debug.Log ("not contains levelUpType");
			return -1;
		}

		return (int)(double)ht_leveltbl[levelUpType];
	}
}
