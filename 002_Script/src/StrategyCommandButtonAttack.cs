/*
 * Chooses which attack button image to show from two facts: whether the enemy team has players at
 * the player's map position, and who occupies the building at the position recorded in SelfData.
 * Enemy presence always selects index 2. Without it, a building held by the own team selects 1,
 * and a neutral or enemy building selects 0. With no building at that position, the buttons are
 * left as they were.
 */
using UnityEngine;
using System.Collections;

public class StrategyCommandButtonAttack : StrategyCommandButton
{
	private enum OccupiedType
	{
		none,
		self,
		other,
	}
	
	public override void updateState()
	{
		StrategyDataCache dataCache = Singleton<StrategyDataCache>.Instance;
		
		Hashtable selfData		= dataCache.SelfData;
		string 		selfTeam		= (string)selfData["team"];
		string 		selfPosition	= (string)selfData["position"];
		// The enemy is "b" for team "a" and "a" for any other team.
		string 		enemyTeam	= "a";
		if ("a" == selfTeam)
		{
			enemyTeam = "b";
		}
		
		// 存在しているチームかを判断する.
		bool bPresence = false;
		Vector2 playerPosition = strategy_.map_.PlayerPosition;
		string strPlayerPosition = string.Format("x{0}y{1}", playerPosition.x, playerPosition.y);
		Hashtable mapData		= dataCache.MapData;
		Hashtable posMapData		= (Hashtable)mapData[strPlayerPosition];
		Hashtable playerCounts	= (Hashtable)posMapData["playerCounts"];
		int numEnemy			= (int)(double)playerCounts[enemyTeam];
		if (numEnemy > 0)
		{
			bPresence = true;
		}
				
		StrategyBuildingIcon building = strategy_.map_.buildingIconList_.getBuilding(selfPosition);
		if (null == building)
		{
			return;
		}
		Hashtable buildingParam = building.Parameter;		
		string 		occupied		= (string)buildingParam["occupied"];
		
		OccupiedType occupiedType = getOccupiedType(selfTeam, occupied);
		//	occupiedTypeを直接Button.indexに変換する		
		int index = (int)occupiedType;
		switch (occupiedType)
		{
		case OccupiedType.none :
			if (bPresence)
			{
				index = 2;		// ButtonImagePack.Prefabの2番目の子
			}
			else
			{
				index = 0;		// ButtonImagePack.Prefabの0番目の子
			}
			break;
		case OccupiedType.self :
			if (bPresence)
			{
				index = 2;		// ButtonImagePack.Prefabの2番目の子
			}
			else
			{
				index = 1;		// ButtonImagePack.Prefabの1番目の子
			}
			break;
		case OccupiedType.other :
			if (bPresence)
			{
				index = 2;		// ButtonImagePack.Prefabの2番目の子
			}
			else
			{
				index = 0;		// ButtonImagePack.Prefabの0番目の子
			}
			break;
		}
		
		setAllDisabled();
		buttons_[index].gameObject.renderer.enabled = true;
		// buttons_ needs at least three entries, and the chosen button must have a collider here.
		buttons_[index].gameObject.collider.enabled = true;
	}
	
	private OccupiedType getOccupiedType(string team, string occupied)
	{
		// An empty or "none" occupant counts as unoccupied.
		if (string.Empty == occupied || "none" == occupied)
		{
			return OccupiedType.none;
		}
		return team == occupied ? OccupiedType.self : OccupiedType.other;
	}
}
