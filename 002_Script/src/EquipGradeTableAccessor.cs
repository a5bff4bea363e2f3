/*
 * Reads equipGrade.json rows keyed by the grade number as decimal text, returning -1 when there is
 * no row. getSuccessPercentageMin picks its column by appending the second grade to the column
 * name.
 */
using System.Collections;
using UnityEngine;

public class EquipGradeTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "equipGrade.json";

	/*--------------------------------------------------------------------------------*/

	public EquipGradeTableAccessor()
	{
		setup();
	}

	/*--------------------------------------------------------------------------------*/

	public void setup()
	{
		reset(tableFilename_g, "equipGrade");
	}

	/*--------------------------------------------------------------------------------*/

	public int getLevelCap(int grade)
	{
		// Grade 3 looks up key "3".
		Hashtable data = get(grade.ToString());
		if (data == null)
		{
			return (-1);
		}

		int levelCap = (int)((double)data["levelCap"]);
		return (levelCap);
	}

	/*--------------------------------------------------------------------------------*/

	public int getGradeUpCost(int grade)
	{
		Hashtable data = get(grade.ToString());
		if (data == null)
		{
			return (-1);
		}
		
		int cost = (int)((double)data["cost"]);
		return (cost);
	}

	/*--------------------------------------------------------------------------------*/

	public float addParamRate(int grade)
	{
		Hashtable data = get(grade.ToString());
		if (data == null)
		{
			return (-1);
		}
		
		// Stored as double and narrowed to float.
		float rate = (float)((double)data["addParamRate"]);
		return (rate);
	}

    /*--------------------------------------------------------------------------------*/

	public int getSuccessPercentageMin(int rootGrade, int foodGrade)
	{
		Hashtable data = get(rootGrade.ToString());
		if (data == null)
		{
			return (-1);
		}
		
		// Row comes from rootGrade, column from foodGrade: rootGrade 2 with foodGrade 4 reads
		// "gradeMin4" in row "2".
		int min = (int)((double)data["gradeMin" + foodGrade.ToString()]);
		return (min);
	}

}
