/*
 * Reads player IDs from a table whose name setup receives; the constructor loads nothing, so setup
 * must run before getId.
 */
using System.Collections;
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// debug_player_ids.json のアクセサ
/// </summary>
public class DebugPlayerIdsTableAccessor : TableAccessorCore 
{
	public DebugPlayerIdsTableAccessor() : base()
	{
	}
	
	/// <summary>
	/// ファイルからデータを読み込みます
	/// </summary>
	public void setup(string name)
	{
		// For the name "players", this loads "players.json" under the table name "players".
		reset(name + ".json", name);
	}
	
	#region アクセサメソッド
	
	/// <summary>
	/// ID取得
	/// </summary>
	public string getId(string key)
	{
		Hashtable h = get(key);
		if(h == null)	{	return string.Empty;	}
		
		return (string)h["value"];
	}

	#endregion アクセサメソッド
}
