/*
 * Keeps the scene's cell and troop icons in two dictionaries keyed by CRC32 of the "x{X}y{Y}" grid
 * string, so lookups by Vector2 and by that string agree. createBuilding and createTroop either
 * make a new icon or set up a passed one again; troops are registered through moveTroop, which
 * only places them on a cell that already holds a building. playMarchRuteGuide hands a route to a
 * troop and flashes the route's last cell. clear destroys every registered icon and empties both
 * tables.
 */
using System.Collections.Generic;
using System.Collections;

public class StrategyBuildingIconList : UnityEngine.MonoBehaviour
{
	public Strategy strategy_;

	public Dictionary<uint, StrategyBuildingIcon> buildingLists_ = new Dictionary<uint, StrategyBuildingIcon>();
	public Dictionary<uint, StrategyBuildingIcon> troopLists_ = new Dictionary<uint, StrategyBuildingIcon>();

	/// <summary>
	/// Used as world z for marching troops and as local z for placed troops.
	/// </summary>
	public static float TroopZOffset_ = -70;

	protected StrategyBuildingIcon createBuildingModel(PoliticBuildingModel model, Hashtable param, UnityEngine.Transform parent, UnityEngine.Vector2 gridPos)
	{
		StrategyBuildingIcon icon = (new UnityEngine.GameObject(typeof(StrategyBuildingIcon).Name)).AddComponent<StrategyBuildingIcon>();

		icon.transform.parent = parent;

		// The icon gets a null model here, so its setup builds one from param.
		icon.setup(model, param, gridPos, UnityEngine.Vector3.zero, strategy_);

		return icon;
	}

	public void clear()
	{
		foreach (var e in buildingLists_)
		{
			e.Value.clear();
			UnityEngine.Object.Destroy(e.Value.gameObject);
		}
		// Destroy is deferred until the end of the frame, so the dictionaries are emptied
		// explicitly after each loop.
		buildingLists_.Clear();

		foreach (var e in troopLists_)
		{
			e.Value.clear();
			UnityEngine.Object.Destroy(e.Value.gameObject);
		}
		troopLists_.Clear();
	}

	public StrategyBuildingIcon createBuilding(StrategyBuildingIcon in_building, Hashtable param, UnityEngine.Vector2 gridPos)
	{
		StrategyBuildingIcon building = in_building;

		if (null == building)
		{
			building = createBuildingModel(null, param, this.transform, gridPos);

			// Unity's bool conversion is false for a missing or destroyed object.
			if (false == building)
			{
				UnityEngine.Debug.LogError("not Instantiate object : " + param["buildingIds"]);
				return null;
			}
		}
		else
		{
			building.transform.parent = this.transform;
			building.setup(in_building.Model, param, gridPos, UnityEngine.Vector3.zero, strategy_);
		}

		// Dictionary.Add throws if a building is already registered at this cell, so a cell holds
		// at most one building icon.
		addBuildingList(gridPos, building);

		if (building.Model != null)
		{
			building.Model.IsValidCollision = true;
		}

		return building;
	}

	public StrategyBuildingIcon createTroop(StrategyBuildingIcon in_building, string team, UnityEngine.Vector2 gridPos)
	{
		// Team "a" gets troop1 and any other team troop2; a buildingId starting with "troop" makes
		// setup skip every map-cell child.
		Hashtable param = new Hashtable()
		{
			{ "occupied", "none" },
			{ "buildingId", team == "a" ? "troop1" : "troop2"},
			{ "terrainId", "none" },
		};

		StrategyBuildingIcon troop = in_building;

		if (null == troop)
		{
			troop = createBuildingModel(null, param, this.transform, gridPos);

			if (false == troop)
			{
				UnityEngine.Debug.LogError("not Instantiate object : " + param["buildingIds"]);
				return null;
			}
		}
		else
		{
			troop.transform.parent = this.transform;
			troop.setup(in_building.Model, param, gridPos, UnityEngine.Vector3.zero, strategy_);
		}

		// If the target cell has no building, the troop is still returned but is not registered in
		// troopLists_.
		moveTroop(troop, gridPos);

		if (troop.Model != null)
		{
			troop.Model.IsValidCollision = true;
		}

		return troop;
	}

	public void moveTroop(StrategyBuildingIcon building, UnityEngine.Vector2 pos)
	{
		uint key = getKey(pos);

		if (buildingLists_.ContainsKey(key) == false)
		{
			// 移動先の座標に建物がない場合は移動できない
			return;
		}

		StrategyBuildingIcon buildingIcon = buildingLists_[key];

		// 移動先の座標が nullで移動出来ない
		if (null == buildingIcon)
		{
			return;
		}

		// The old entry is found from the troop's current GridPosition before that position is
		// overwritten.
		uint oldKey = getKey(building.GridPosition);

		if (troopLists_.ContainsKey(oldKey))
		{
			troopLists_.Remove(oldKey);
		}

		building.GridPosition = pos;

		UnityEngine.Vector3 position = buildingIcon.transform.localPosition;
		// x and y follow the building's local position; only z changes.
		position.z = TroopZOffset_;

		building.transform.localPosition = position;

		// Add throws if another troop is already registered at the target cell.
		troopLists_.Add(key, building);
	}

	private uint getKey(UnityEngine.Vector2 pos)
	{
		// Same text as getGridPositionString; for (2, 7) this hashes "x2y7".
		return CRC32.Compute("x" + pos.x.ToString() + "y" + pos.y.ToString());
	}

	private void addBuildingList(UnityEngine.Vector2 pos, StrategyBuildingIcon building)
	{
		uint key = getKey(pos);

		buildingLists_.Add(key, building);
	}

	public StrategyBuildingIcon getBuilding(UnityEngine.Vector2 pos)
	{
		uint key = getKey(pos);

		if (buildingLists_.ContainsKey(key) == false)
		{
			return null;
		}

		return buildingLists_[key];
	}

	public StrategyBuildingIcon getBuilding(string pos)
	{
		if (pos == null) return null;

		uint key = CRC32.Compute(pos);
		if (buildingLists_.ContainsKey(key) == false)
		{
			return null;
		}

		return buildingLists_[key];
	}

	private void addTroopList(UnityEngine.Vector2 pos, StrategyBuildingIcon building)
	{
		uint key = getKey(pos);

		troopLists_.Add(key, building);
	}

	public StrategyBuildingIcon getTroop(UnityEngine.Vector2 pos)
	{
		uint key = getKey(pos);
		if (troopLists_.ContainsKey(key) == false)
		{
			return null;
		}

		return troopLists_[key];
	}

	public StrategyBuildingIcon getTroop(string pos)
	{
		uint key = CRC32.Compute(pos);
		if (troopLists_.ContainsKey(key) == false)
		{
			return null;
		}

		return troopLists_[key];
	}

	public void playMarchRuteGuide(Hashtable rute)
	{
		if (rute.Count == 0)
		{
			return;
		}

		// Ends on the last key the enumeration visits; with no troops the key stays 0, TryGetValue
		// leaves troop null, and the goal still flashes.
		uint key = 0;
		foreach (var i in troopLists_.Keys)
		{
			key = i;
		}

		StrategyBuildingIcon troop = null;
		troopLists_.TryGetValue(key, out troop);

		if (troop != null)
		{
			troop.StartMarching(rute);
		}

		// The goal is the entry with the highest index, such as "3" for a four-node route.
		string goal = (string)rute[(rute.Count - 1).ToString()];
		var building = getBuilding(goal);

		if (building == null)
		{
			return;
		}

		building.playRuteFlashEffect(0, StrategyBuildingIcon.RuteFlashAnimationType.Rute);
	}
}
