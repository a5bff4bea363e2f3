/*
 * Reads equipLevel.json rows keyed by grade and level joined by an underscore, returning integer
 * columns truncated from double, or -1 when the row is missing.
 */
using System.Collections;
using UnityEngine;

public class EquipLevelTableAccessor : TableAccessorCore
{
	private const string tableName_g = "equipLevel";
	private const string tableFilename_g = "equipLevel.json";

	/*--------------------------------------------------------------------------------*/

	public EquipLevelTableAccessor()
	{
		setup();
	}

	/*--------------------------------------------------------------------------------*/

	public void setup()
	{
		reset(tableFilename_g, tableName_g);
	}

	/*--------------------------------------------------------------------------------*/
	public int getNeedLevelUpExp(int grade, int level)
	{
		// Grade 2 at level 15 gives key "2_15".
		string key = grade.ToString() + "_" + level.ToString();
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1);
		}

		int needLevelUpExp = (int)((double)data["exp"]);
		return (needLevelUpExp);
	}

	/*--------------------------------------------------------------------------------*/
    public int getMaterialPoint(int grade, int level)
    {
        string key = grade.ToString() + "_" + level.ToString();
        Hashtable data = get(key);
        if (data == null)
        {
            return (-1);
        }

        // Same key scheme as the other getters; the stored double is truncated to int.
        int materialPoint = (int)((double)data["materialPoint"]);
        return (materialPoint);
    }

	/*--------------------------------------------------------------------------------*/

	public int getCost(int grade, int level)
	{
		string key = grade.ToString() + "_" + level.ToString();
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1);
		}
		
		int cost = (int)((double)data["cost"]);
		return (cost);
	}

}
