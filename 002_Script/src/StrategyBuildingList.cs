/*
 * Keeps the map's buildings and troops in two dictionaries, keyed by a CRC32 of the grid position
 * text, so each cell holds at most one of each. createBuilding and createTroop either set up a
 * given StrategyBuilding again or create a new one under this transform. Buildings are registered
 * directly, while troops go through moveTroop, which re-keys them whenever their position changes.
 * clear destroys every registered object and empties both dictionaries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StrategyBuildingList : MonoBehaviour
{
	public Strategy strategy_;
	public Dictionary<uint, StrategyBuilding> buildingLists_ = new Dictionary<uint, StrategyBuilding>();
	public Dictionary<uint, StrategyBuilding> troopLists_ = new Dictionary<uint, StrategyBuilding>();

	protected StrategyBuilding createBuildingModel(PoliticBuildingModel model, Hashtable param, Transform parent, Vector2 gridPos)
	{
		// A fresh GameObject is created and set up before it is parented under the given
		// transform.
		StrategyBuilding strategyBuilding = (new GameObject(typeof(StrategyBuilding).Name)).AddComponent<StrategyBuilding>();
		
		strategyBuilding.setup(model, param, gridPos, strategy_);
		
		strategyBuilding.transform.parent = parent;
		
		return strategyBuilding;
	}

	
	public void clear()
	{
		foreach (KeyValuePair<uint, StrategyBuilding> lists in buildingLists_)
		{
			lists.Value.clear();
			
			GameObject.Destroy(lists.Value.gameObject);
		}
		buildingLists_.Clear();

		foreach (KeyValuePair<uint, StrategyBuilding> lists in troopLists_)
		{
			lists.Value.clear();
			
			GameObject.Destroy(lists.Value.gameObject);
		}
		troopLists_.Clear();
	}
	
	public StrategyBuilding createBuilding(StrategyBuilding in_building, Hashtable param, Vector2 gridPos)
	{
		StrategyBuilding strategyBuilding = in_building;
		
		if (null == strategyBuilding)
		{
			strategyBuilding = createBuildingModel(null, param, transform, gridPos);
			
			// Unity's bool conversion of the component is false when it is null or destroyed.
			if (!strategyBuilding)
			{
				Debug.LogError("not Instantiate object : " + (string)param["buildingIds"]);
				return null;
			}
		}
		else
		{
			strategyBuilding.setup(in_building.Model, param, gridPos, strategy_);
			strategyBuilding.transform.parent = transform;
		}
		
		// Dictionary.Add throws when a building is already registered at this grid position.
		addBuildingList(gridPos, strategyBuilding);
		
		if (strategyBuilding.Model != null)
		{
			strategyBuilding.Model.IsValidCollision = true;
		}
		
		return strategyBuilding;
	}
	
	
	public StrategyBuilding createTroop(StrategyBuilding in_building, string team, Vector2 gridPos)
	{
		// Troops always use the "troop1" model with no occupation, so they are tinted white.
		Hashtable tileParam = new Hashtable
		{
			{"occupied", "none"},
			{"buildingId", "troop1"},
			{"terrainId", "none"},
		};
		
		StrategyBuilding strategyTroop = in_building;
		
		if (null == strategyTroop)
		{
			strategyTroop = createBuildingModel(null, tileParam, transform, gridPos);
			
			if (!strategyTroop)
			{
				Debug.LogError("not Instantiate object : " + (string)tileParam["buildingIds"]);
				return null;
			}
		}
		else
		{
			strategyTroop.setup(in_building.Model, tileParam, gridPos, strategy_);
			strategyTroop.transform.parent = transform;
		}
		
		// Registers the troop. For a new troop, setup has already set GridPosition to gridPos, so
		// the removal step finds nothing of its own.
		moveTroop(strategyTroop, gridPos);
		
		if (strategyTroop.Model != null)
		{
			strategyTroop.Model.IsValidCollision = true;
		}
		
		return strategyTroop;
	}
	
	public void moveTroop(StrategyBuilding building, Vector2 pos)
	{
		// Removes whatever troop is keyed at the building's current position before moving it.
		uint key = getKey(building.GridPosition);
		if (troopLists_.ContainsKey(key))
		{
			troopLists_.Remove(key);
		}
		building.GridPosition = pos;
		// z軸補正を掛けて、転地でもマップチップ手前に表示
		Vector3 targetPos = strategy_.mapCamera_.transform.position;
		// Adds a unit vector pointing toward the map camera's position, so the troop draws in
		// front of its tile. Each call adds one more unit.
		building.transform.localPosition = building.transform.localPosition + (targetPos - building.transform.localPosition).normalized;
		// Dictionary.Add throws when another troop already occupies the target cell.
		troopLists_.Add(getKey(building.GridPosition), building);
	}

	private uint getKey(Vector2 pos)
	{
		// Position (3, 5) becomes "x3y5" before hashing.
		return CRC32.Compute("x"+pos.x.ToString() + "y" + pos.y.ToString());
	}
	
	private void addBuildingList(Vector2 pos, StrategyBuilding building)
	{
		uint key = getKey(pos);
		
		buildingLists_.Add(key, building);
	}
	
	public StrategyBuilding getBuilding(Vector2 pos)
	{
		uint key = getKey(pos);
		
		// An empty cell returns null instead of throwing.
		if (!buildingLists_.ContainsKey(key))
		{
			return null;
		}
		
		return buildingLists_[key];
	}
	
	private void addTroopList(Vector2 pos, StrategyBuilding building)
	{
		uint key = getKey(pos);
		
		troopLists_.Add(key, building);
	}
	
	public StrategyBuilding getTroop(Vector2 pos)
	{
		uint key = getKey(pos);
		
		// Returns null when no troop is keyed at this position.
		if (!troopLists_.ContainsKey(key))
		{
			return null;
		}
		
		return troopLists_[key];
	}
}
