/*
 * Holds one avatar's base id, grade and voice id read from a server character hash, and derives
 * its image asset name from the character table with the fixed suffix _3_01.
 */
using System.Collections;

/// <summary>
/// アバターを管理する
/// 他人にも使う
/// </summary>
public class PoliticAvatorCache
{
	int grade_ = 0;
	string baseId_ = string.Empty;
	string voiceId_ = string.Empty;
	string imageName_ = string.Empty;

	public PoliticAvatorCache()
	{
	}
	~PoliticAvatorCache()
	{
	}
	public void setup(Hashtable hash)
	{
		baseId_ = (string)hash["baseId"];
		// Grade arrives as a double and is truncated; setup overwrites every field, so each call
		// replaces the previous avatar.
		grade_ = (int)(double)hash["grade"];
		voiceId_ = (string)hash["voice"];
		CharacterTableAccessor tableAccessor = Singleton<CharacterTableAccessor>.Instance;
		imageName_ = tableAccessor.getImageAssetName(baseId_, grade_, "_3_01");
	}

	public string BaseId
	{
		get { return baseId_; }
	}
	public int Grade
	{
		get { return grade_; }
	}
	public string VoiceId
	{
		get { return voiceId_; }
	}
	public string ImageName
	{
		get { return imageName_; }
	}
}
