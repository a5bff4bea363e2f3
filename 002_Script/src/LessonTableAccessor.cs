using System.Collections;

/// <summary>
/// Lesson table (lesson.json), keyed "lesson_00042"; title text goes through the message table.
/// </summary>
public class LessonTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "lesson.json";

	public LessonTableAccessor()
	{
		reset(tableFilename_g, "lesson");
	}

	private string getString(string key, string name)
	{
		Hashtable item = get(key);
		if (null == item || null == item[name]) return string.Empty;
		return (string)item[name];
	}

	public string getTitle(string key)
	{
		string messageKey = getString(key, "title");
		if (string.Empty == messageKey) return string.Empty;
		return Singleton<MessageTableAccessor>.Instance.getMessage(messageKey);
	}

	/// <summary>
	/// Script run for the lesson.
	/// </summary>
	public string getScript(string key)
	{
		return getString(key, "script");
	}

	public int getSortId(string key)
	{
		Hashtable item = get(key);
		if (null == item || null == item["sortId"]) return 0;
		return int.Parse(item["sortId"].ToString());
	}

	/// <summary>
	/// "beginner", "intermediate" or "advanced".
	/// </summary>
	public string getGrade(string key)
	{
		return getString(key, "grade");
	}

	public string getCategory(string key)
	{
		return getString(key, "category");
	}

	/// <summary>
	/// Politic missions that must be closed before the lesson shows ("none" for voice only); null
	/// for an unknown lesson.
	/// </summary>
	public ArrayList getTriggerMissions(string key)
	{
		Hashtable item = get(key);
		if (null == item) return null;
		return (item["triggerMissions"] as ArrayList) ?? new ArrayList();
	}
}
