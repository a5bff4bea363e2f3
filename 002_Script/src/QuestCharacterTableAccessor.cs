using System.Collections;

/// <summary>
/// Characters appearing in quest scripts (quest_character.json): per character id, an image for
/// each motion type ("image1"...) and a voice file for each scene ("voice1"...).
/// </summary>
public class QuestCharacterTableAccessor : TableAccessorCore
{
	/// <summary>
	/// Scene of a voice; the scripts give it as a number.
	/// </summary>
	public enum VoiceScene
	{
		Invalid = 0,
	}

	private const string tableFilename_g = "quest_character.json";

	public QuestCharacterTableAccessor()
	{
		reset(tableFilename_g, "quest_character");
	}

	public string getImageName(string characterId, int type)
	{
		Hashtable item = get(characterId);
		if (null == item || null == item["image" + type]) return string.Empty;
		return (string)item["image" + type];
	}

	/// <summary>
	/// Voice file of the scene; null when the character has none ("none" in the table).
	/// </summary>
	public string getVoiceFileName(string characterId, VoiceScene scene)
	{
		Hashtable item = get(characterId);
		if (null == item) return null;
		string voiceFileName = item["voice" + (int)scene] as string;
		if (string.IsNullOrEmpty(voiceFileName) || "none" == voiceFileName) return null;
		return voiceFileName;
	}
}
