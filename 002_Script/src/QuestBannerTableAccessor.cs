using System.Collections;

/// <summary>
/// Banners of the quest select screens (quest_banner.json), keyed by quest type number, or by
/// "type_slot" for the random quest slots; the two descriptions are message keys.
/// </summary>
public class QuestBannerTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "quest_banner.json";

	public QuestBannerTableAccessor()
	{
		reset(tableFilename_g, "quest_banner");
	}

	private string getString(string key, string name)
	{
		Hashtable item = get(key);
		if (null == item || null == item[name]) return string.Empty;
		return (string)item[name];
	}

	/// <summary>
	/// Asset name of the banner image.
	/// </summary>
	public string getBanner(string key) { return getString(key, "banner"); }

	public string getDesc(string key) { return getString(key, "desc"); }

	public string getDesc2(string key) { return getString(key, "desc2"); }
}
