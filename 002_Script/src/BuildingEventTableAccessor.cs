/*
 * Reads the building_event table and turns a row's fields into values callers use. The type string
 * is mapped to PoliticBuildingEventType, and the parallel costTypes and costAmount lists are
 * merged into a type-to-amount table. For battle events, the cost amounts are summed into a
 * remaining count. A key without a row gives an empty string, none, 0, an empty table or a new
 * empty list, depending on the getter.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 建物イベントデータ取得クラス
/// </summary>
public class BuildingEventTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "building_event.json";

	/// <summary>
	/// Only "negotiation" and "battle" are mapped. Any other type string resolves to
	/// PoliticBuildingEventType.none in getPoliticBuildingEventType.
	/// </summary>
	public static Dictionary<string, PoliticBuildingEventType> categoryTable_ = new Dictionary<string, PoliticBuildingEventType>()
	{
		{ "negotiation", PoliticBuildingEventType.negotiation },
		{ "battle", PoliticBuildingEventType.battle },
	};

	public BuildingEventTableAccessor()
	{
		setup();
	}
	
	public void setup()
	{
		reset( tableFilename_g, "building_event");
	}

	/// <summary>
	/// 種別ID取得
	/// </summary>
	public string getCategoryType(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return string.Empty;
		}
		return (string)h["categoryType"];
	}

	/// <summary>
	/// イベントタイプ文字列取得
	/// </summary>
	public string getEventType(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return string.Empty;
		}
		return (string)h["type"];
	}

	/// <summary>
	/// 施政者イベントのタイプ取得
	/// </summary>
	public PoliticBuildingEventType getPoliticBuildingEventType(string key)
	{
		Hashtable param = get(key);
		if (param == null)
		{
			return PoliticBuildingEventType.none;
		}

		string type = (string)param["type"];
		// ContainsKey is checked first because the Dictionary indexer would throw
		// KeyNotFoundException for an unmapped type.
		if( categoryTable_.ContainsKey(type) == false ) { return PoliticBuildingEventType.none; }
		return categoryTable_[type];
	}

	/// <summary>
	/// 指定したkeyから、消費アイテムを取得する。
	/// </summary>
	public Hashtable getCost(string key)
	{
		Hashtable cost = new Hashtable();

		Hashtable h = get(key);
		if (h == null) {
			return cost;
		}

		ArrayList costTypes = (ArrayList)h["costTypes"];
		ArrayList costAmounts = (ArrayList)h["costAmount"];
		// The two lists are paired by position. On a length mismatch, an empty table is returned
		// instead of a partial one.
		if (costTypes.Count != costAmounts.Count) {	// 数は一致していなくてはいけない
			return cost;
		}

		for (int i = 0; i < costTypes.Count; ++i) {
			// With costTypes ["x","y"] and costAmount [5.0,2.0], the result is {x:5, y:2}.
			// Hashtable.Add throws if a type id repeats.
			cost.Add(costTypes[i].ToString(), (int)(double)costAmounts[i]);
		}
		return cost;
	}

	/// <summary>
	/// 指定した建物指示IDのコストアイテム一覧を取得する。
	/// </summary>
	public ArrayList getCostTypes(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return new ArrayList();
		}
		return (ArrayList)h["costTypes"];
	}

	/// <summary>
	/// 指定した建物指示IDのコストアイテム数一覧を取得する。
	/// </summary>
	public ArrayList getCostAmounts(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return new ArrayList();
		}
		return (ArrayList)h["costAmount"];
	}

	public int getRemainCount(string key)
	{
		Hashtable h = get(key);
		if (h == null) 
		{
			return 0;
		}

		string type = (string)h["type"];
		// Only battle events have a remaining count; every other type yields 0.
		if( type != "battle" )
		{
			return 0;
		}

		int remainCount = 0;

		ArrayList costAmounts = (ArrayList)h["costAmount"];
		for (int i = 0; i < costAmounts.Count; ++i)
		{
			// The remaining count is the total of all cost amounts, so costAmount [3,2] gives 5.
			remainCount += (int)(double)costAmounts[i];
		}

		return remainCount;
	}

	/// <summary>
	/// 指定した建物指示IDのクリア報酬一覧を取得する。
	/// </summary>
	public ArrayList getClearRewards(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return new ArrayList();
		}
		return (ArrayList)h["clearRewards"];
	}

	/// <summary>
	/// 指定した建物指示IDの演出スクリプトIDの取得
	/// </summary>
	public string getEnterScript(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return string.Empty;
		}
		return (string)h["enterScript"];
	}
}
