/*
 * Two accessors over TableAccessorCore: one returns message strings in the configured language,
 * the other returns layout positions as Vector3.
 */
using UnityEngine;
using System.Collections;

public class StrategyLayoutMessageTableAccessor : TableAccessorCore
{
	string filename_ = string.Empty;
	public StrategyLayoutMessageTableAccessor()
	{
	}

	public void setup(string filename)
	{
		// Reloads only when the file name changes.
		if(filename_ == filename){return;}
		filename_ = filename;
		reset(filename, "message");
	}

	public string this[string key]
	{
		get{
			Hashtable value = get(key);
			// A missing key yields an empty string; otherwise the entry for the configured
			// language is returned.
			if(null == value){return string.Empty;}
			
			string language = ServiceLocator<Configs>.Instance.Language;
			return (string)value[language];
		}
	}
}

public class StrategyLayoutTableAccessor : TableAccessorCore
{
	
	public StrategyLayoutTableAccessor()
	{
	}

	public void setup(string layout)
	{
		reset(layout, "table");
	}

	/// <summary>
	/// A missing key returns false with a zero vector; "value" holds three numbers stored as
	/// doubles.
	/// </summary>
	public bool getPosition(string key, out Vector3 result)
	{
		Hashtable item   = get(key);
		result = Vector3.zero;
		if(null == item){
			return false;
		}
		
		ArrayList value = (ArrayList)item["value"];
		result.x = (float)(double)value[0];
		result.y = (float)(double)value[1];
		result.z = (float)(double)value[2];
		return true;
	}
}
