using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Area table of the quests, one file a quest type ("quest_1_area.json" for Story). Each row is one
/// section of an area, keyed "questId_chapterId_areaId_sectionId" with sections counted from 1;
/// area-wide fields are read from the area's section 1 row.
/// </summary>
public class QuestAreaTableAccessor
{
	/// <summary>
	/// Event of a step; the numbers are the ones the server sends as "eventType".
	/// </summary>
	public enum EventType
	{
		none = 0,
		story,
		item,
		character,
		friend,
		raid,
		enemy,
		boss,
		raidBoss,
		treasureBox,
		obstacle,
		grade,
		playerBattle,
	}

	private Dictionary<QuestIndexTableAccessor.Type, Table> areaTables_ = new Dictionary<QuestIndexTableAccessor.Type, Table>();
	private static readonly string areaTableFileName_g = "quest_{0}_area.json";
	private static readonly string sectionKeyFormat_g = "{0}_{1}_{2}_{3}";

	/// <summary>
	/// After release, the next lookup reloads the table of its type.
	/// </summary>
	public void release()
	{
		foreach (KeyValuePair<QuestIndexTableAccessor.Type, Table> table in areaTables_)
		{
			table.Value.release();
		}
		areaTables_.Clear();
	}

	private Hashtable getSection(QuestIndexTableAccessor.Type type, int questId, int chapterId, int areaId, int sectionId)
	{
		Table table;
		if (!areaTables_.TryGetValue(type, out table))
		{
			table = new Table(string.Format(areaTableFileName_g, (int)type));
			areaTables_.Add(type, table);
		}
		return table.get(string.Format(sectionKeyFormat_g, questId, chapterId, areaId, sectionId));
	}

	private string getString(QuestIndexTableAccessor.Type type, int questId, int chapterId, int areaId, int sectionId, string name)
	{
		Hashtable item = getSection(type, questId, chapterId, areaId, sectionId);
		if (null == item || null == item[name]) return string.Empty;
		return (string)item[name];
	}

	private int getInt(QuestIndexTableAccessor.Type type, int questId, int chapterId, int areaId, int sectionId, string name, int defaultValue)
	{
		Hashtable item = getSection(type, questId, chapterId, areaId, sectionId);
		if (null == item || null == item[name]) return defaultValue;
		return (int)((double)item[name]);
	}

	/// <summary>
	/// The section holding the area step; step comes back as the step inside that section. A step
	/// equal to a section's count is the next section's step 0, as QuestScriptCommand.updateStep
	/// moves on at that step, and the last section takes every step beyond. 0 when the area has no
	/// sections.
	/// </summary>
	public int getSectionId(QuestIndexTableAccessor.Type type, int questId, int chapterId, int areaId, ref int step)
	{
		if (null == getSection(type, questId, chapterId, areaId, 1)) return 0;

		int sectionId = 1;
		int stepCount = getStepCount(type, questId, chapterId, areaId, sectionId);
		while (step >= stepCount && null != getSection(type, questId, chapterId, areaId, sectionId + 1))
		{
			step -= stepCount;
			++sectionId;
			stepCount = getStepCount(type, questId, chapterId, areaId, sectionId);
		}
		return sectionId;
	}

	public int getStepCount(QuestIndexTableAccessor.Type type, int questId, int chapterId, int areaId, int sectionId)
	{
		return getInt(type, questId, chapterId, areaId, sectionId, "stepCount", 0);
	}

	public string getBgImage(QuestIndexTableAccessor.Type type, int questId, int chapterId, int areaId, int sectionId)
	{
		return getString(type, questId, chapterId, areaId, sectionId, "bgImage");
	}

	public string getBgm(QuestIndexTableAccessor.Type type, int questId, int chapterId, int areaId, int sectionId)
	{
		return getString(type, questId, chapterId, areaId, sectionId, "bgm");
	}

	/// <summary>
	/// BGM played on entering the area.
	/// </summary>
	public string getInBgm(QuestIndexTableAccessor.Type type, int questId, int chapterId, int areaId, int sectionId)
	{
		return getString(type, questId, chapterId, areaId, sectionId, "inBgm");
	}

	/// <summary>
	/// Script run on entering the area; "none" when it has none.
	/// </summary>
	public string getStartScript(QuestIndexTableAccessor.Type type, int questId, int chapterId, int areaId)
	{
		return getString(type, questId, chapterId, areaId, 1, "startScript");
	}

	/// <summary>
	/// Script run on completing the area; "none" when it has none.
	/// </summary>
	public string getEndScript(QuestIndexTableAccessor.Type type, int questId, int chapterId, int areaId)
	{
		return getString(type, questId, chapterId, areaId, 1, "endScript");
	}

	/// <summary>
	/// Action points a step of the area costs.
	/// </summary>
	public int getCost(QuestIndexTableAccessor.Type type, int questId, int chapterId, int areaId)
	{
		return getCost(type, questId, chapterId, areaId, 1);
	}

	/// <summary>
	/// Action points a step of the section costs; -1 when the section sets none.
	/// </summary>
	public int getCost(QuestIndexTableAccessor.Type type, int questId, int chapterId, int areaId, int sectionId)
	{
		return getInt(type, questId, chapterId, areaId, sectionId, "cost", -1);
	}

	public string getBattleRule(QuestIndexTableAccessor.Type type, int questId, int chapterId, int areaId)
	{
		return getBattleRule(type, questId, chapterId, areaId, 1);
	}

	/// <summary>
	/// Battle rule id of the section: empty when it keeps the previous section's rule, "none" for
	/// no rule.
	/// </summary>
	public string getBattleRule(QuestIndexTableAccessor.Type type, int questId, int chapterId, int areaId, int sectionId)
	{
		return getString(type, questId, chapterId, areaId, sectionId, "battleRule");
	}

	/// <summary>
	/// Ground of the section for footstep sounds: 1 boards, 2 grass, 3 earth, 4 snow; 0 none.
	/// </summary>
	public int getGroundMaterial(QuestIndexTableAccessor.Type type, int questId, int chapterId, int areaId, int sectionId)
	{
		return getInt(type, questId, chapterId, areaId, sectionId, "groundMaterial", 0);
	}

	/// <summary>
	/// Item ids the area shows, one a slot ("" for an empty slot); an empty list when it has none.
	/// </summary>
	public ArrayList getShowItems(QuestIndexTableAccessor.Type type, int questId, int chapterId, int areaId)
	{
		Hashtable item = getSection(type, questId, chapterId, areaId, 1);
		if (null == item || null == item["showItems"]) return new ArrayList();
		return (ArrayList)item["showItems"];
	}

	/// <summary>
	/// Enemy parameters of the section ("preAtk", "preDef", "preInt"...); null when it has none.
	/// </summary>
	public Hashtable getParameter(QuestIndexTableAccessor.Type type, int questId, int chapterId, int areaId, int sectionId)
	{
		Hashtable item = getSection(type, questId, chapterId, areaId, sectionId);
		if (null == item) return null;
		return item["parameter"] as Hashtable;
	}

	/// <summary>
	/// Parameters of the section's boss event (index 3 is the monster id); null when it has none.
	/// </summary>
	public ArrayList getBossEventParameter(QuestIndexTableAccessor.Type type, int questId, int chapterId, int areaId, int sectionId)
	{
		Hashtable item = getSection(type, questId, chapterId, areaId, sectionId);
		if (null == item) return null;
		return item["bossEvent"] as ArrayList;
	}

	/// <summary>
	/// Parameters of the section's obstacle event; null when it has none.
	/// </summary>
	public ArrayList getObstacleEventParameter(QuestIndexTableAccessor.Type type, int questId, int chapterId, int areaId, int sectionId)
	{
		Hashtable item = getSection(type, questId, chapterId, areaId, sectionId);
		if (null == item) return null;
		return item["obstacleEvent"] as ArrayList;
	}

	private class Table : TableAccessorCore
	{
		public Table(string filename)
		{
			// The table name is the file name without its extension, e.g. "quest_1_area".
			reset(filename, Path.GetFileNameWithoutExtension(filename));
		}
	}
}
