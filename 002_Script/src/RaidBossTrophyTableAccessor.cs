/*
 * Reads raid-boss trophy rows from a JSON-backed table and turns their fields into display text
 * and numbers. Name and description are stored as message keys and resolved through the message
 * table.
 */
using UnityEngine;
using System.Collections;

public class RaidBossTrophyTableAccessor : TableAccessorCore
{
	const string tableName_g = "raidBoss_trophy";
	const string tableFilename_g = "raidBoss_trophy.json";

	/// <summary>
	/// Loads the table at construction, so every getter works on a new instance.
	/// </summary>
	public RaidBossTrophyTableAccessor()
	{
		setup();
	}
	
	public void setup()
	{
		reset(tableFilename_g, tableName_g);
	}
	
	public string getName(string key)
	{
		Hashtable table = this.get(key);
		if(null == table)
			return string.Empty;

		return Singleton<MessageTableAccessor>.Instance.getMessage((string)table["name"]);
	}

	public string getDesc(string key)
	{
		Hashtable table = this.get(key);
		if(null == table)
			return string.Empty;

		return Singleton<MessageTableAccessor>.Instance.getMessage((string)table["desc"]);
	}
	
	public string getCategory(string key)
	{
		Hashtable table = this.get(key);
		if(null == table)
			return string.Empty;

		return (string)table["category"];
	}
	
	public int getClearAmount(string key)
	{
		Hashtable table = this.get(key);
		if(null == table)
			return -1;

		// The value is unboxed as a double and truncated, so a stored 3.7 yields 3. A missing row
		// yields -1, which keeps it apart from a real zero.
		return (int)((double)table["clearAmount"]);
	}

	public string getReward(string key)
	{
		Hashtable table = this.get(key);
		if(null == table)
			return string.Empty;

		return (string)table["clearReward"];
	}

	public string getKey(int level)
	{
		// D3 sets a minimum width only: level 7 gives raidBossPoint_007, while level 1234 gives
		// raidBossPoint_1234.
		return "raidBossPoint_" + level.ToString("D3");
	}
}
