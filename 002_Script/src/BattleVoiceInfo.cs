/*
 * Describes one voice to load: lookup id and scene, storage key, and how the file is chosen.
 */
using VoiceScene = VoiceTableAccessor.VoiceScene;
using UnityEngine;

public class BattleVoiceInfo
{
	public VoiceScene type;
	public int elem;
	public bool useElem;
	public bool useAllVoices;
	
	public string voiceId = string.Empty;
	public string keyName = string.Empty;
}
