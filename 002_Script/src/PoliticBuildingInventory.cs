/*
 * Holds building parameters that are off the map, keyed by the CRC32 hash of each building's id
 * string. putIn rejects invalid parameters, skips road and moat categories without logging, and
 * refuses a hash that is already stored. getOut removes and returns an entry, and get returns it
 * but leaves it stored. Both log and return null on a miss.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 政治画面建物管理
/// </summary>
public class PoliticBuildingInventory : MonoBehaviour
{
	public delegate Hashtable PoliticBuildingInventoryCallback();

	private Dictionary<uint, PoliticBuildingParameter> buildingDictionary_ = new Dictionary<uint, PoliticBuildingParameter>();

	/// <summary>
	/// 建物データ追加
	/// </summary>
	/// <param name="parameter">追加する建物データ</param>
	public void putIn(PoliticBuildingParameter parameter)
	{
		if (!parameter.IsValid)
		{
			Debug.LogError("invalid parameter"); return;
		}

		BuildingCategory category = Singleton<BuildingsTableAccessor>.Instance.getCategoryType(parameter.buildingTypeId_);
		// Road and moat parameters return here without an error and are never stored.
		if (category == BuildingCategory.road || category == BuildingCategory.moat) return;

		uint hash = CRC32.Compute(parameter.id_);
		// Two ids whose CRC32 hashes match are treated as the same building.
		if (buildingDictionary_.ContainsKey(hash))
		{
			Debug.LogError("same parameter registed " + parameter.id_);
			return;
		}
		// putInInventry runs only after every check has passed, so a rejected parameter is left
		// unchanged.
		parameter.putInInventry();
		buildingDictionary_.Add(hash, parameter);
	}

	/// <summary>
	/// 建物データを取得して削除
	/// </summary>
	/// <param name="uniqueId">対象の建物ID</param>
	/// <returns>対象の建物データ</returns>
	public PoliticBuildingParameter getOut(string uniqueId)
	{
		uint hash = CRC32.Compute(uniqueId);
		if (!buildingDictionary_.ContainsKey(hash))
		{
			// A miss is only a warning here but an error in get.
			Debug.LogWarning("parameter not found " + uniqueId);
			return null;
		}

		PoliticBuildingParameter parameter = buildingDictionary_[hash];
		buildingDictionary_.Remove(hash);
		return parameter;
	}

	/// <summary>
	/// 建物データを取得
	/// </summary>
	/// <param name="uniqueId">対象の建物ID</param>
	/// <returns>対象の建物データ</returns>
	public PoliticBuildingParameter get(string uniqueId)
	{
		uint hash = CRC32.Compute(uniqueId);
		if (!buildingDictionary_.ContainsKey(hash))
		{
			Debug.LogError("parameter not found " + uniqueId);
			return null;
		}

		return buildingDictionary_[hash];
	}

	/// <summary>
	/// 登録されている建物IDリストを取得
	/// </summary>
	public string[] getBuildingsIds()
	{
		// Ids come out in the dictionary's enumeration order, not sorted.
		int i = 0;	
		string[] buildings = new string[buildingDictionary_.Count];
		foreach(KeyValuePair<uint, PoliticBuildingParameter> pair in buildingDictionary_)
		{
			buildings[i++] = pair.Value.id_;
		}

		return buildings;
	}

	/// <summary>
	/// クリア
	/// </summary>
	public void clear()
	{
		// Drops the entries without calling anything on the stored parameters.
		buildingDictionary_.Clear();
	}
}
