/*
 * Reads sound effect settings from soundEffect.json by key. Volumes set through setVolume are
 * stored in memory under the key's CRC32 and take priority over the table value.
 */
using System.Collections.Generic;
using System.Collections;

public class SoundEffectTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "soundEffect.json";

	private Dictionary<uint, float> volumes_ = new Dictionary<uint, float>();
	
	public SoundEffectTableAccessor()
	{
		setup();
	}
	
	public void setup()
	{
		reset(SoundEffectTableAccessor.tableFilename_g, "soundEffect");
	}
	
	public string getFileName(string key)
	{
		Hashtable data = get(key);
		if(data == null) {
			return string.Empty;
		}

		return (string)data["fileName"];
	}
	
	public float getVolume(string key)
	{
		float volume = 1.0f;
		// An override set through setVolume wins over the table.
		if (volumes_.TryGetValue(CRC32.Compute(key), out volume)){
			return volume;
		}
		Hashtable data = get(key);
		if (data == null){
			// Unknown keys fall back to full volume, 1.0.
			return 1.0f;
		}
		// The parsed JSON stores the number as a double, so it is unboxed as double before being
		// converted to float.
		return (float)(double)data["volume"];
	}
	
	public void setVolume(string key, float volume)
	{
		uint hash = CRC32.Compute(key);
		// Setting the same key again replaces the earlier override.
		if(volumes_.ContainsKey(hash)){
			volumes_[hash] = volume;
			return;
		}
		volumes_.Add(hash, volume);
	}
	
	public bool isLoop(string key)
	{
		Hashtable data = get(key);
		if(data == null) {
			return false;
		}
		
		return (bool)data["loop"];
	}
}
