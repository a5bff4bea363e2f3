/*
 * Fills a HUD panel that describes the map cell under the cursor. update reads the cell's
 * Hashtable from strategy_.map_.iconField_ at the cursor and takes the building id when one is
 * present, otherwise the terrain id. It then pushes the position label, point value, battle rule,
 * occupying-team background, squad and unit counts, contribution counts and a movement marker into
 * the text and sprite fields. updatePosition places the panel over the cursor cell by projecting
 * that cell from the map camera into the HUD camera, and forceHide moves the panel off screen.
 * Start shows fixed sample values until the first update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StrategyCellInformationUpdater : MonoBehaviour
{
	/// <summary>
	/// Maps terrain or building ids to message keys; "flat" shares the key of "plain", and an id
	/// missing here leaves description1_ unchanged.
	/// </summary>
	private static readonly Dictionary<string, string> terrainIdTable_g = new Dictionary<string, string>()
	{
		{ "plain",		"STRATEGY_MSG_CELL_TERRAIN_ID_0"	},
		{ "forest",		"STRATEGY_MSG_CELL_TERRAIN_ID_1"	},
		{ "mountain",	"STRATEGY_MSG_CELL_TERRAIN_ID_2"	},
		{ "river",		"STRATEGY_MSG_CELL_TERRAIN_ID_3"	},
		{ "bog",		"STRATEGY_MSG_CELL_TERRAIN_ID_4"	},
		{ "castle",		"STRATEGY_MSG_CELL_TERRAIN_ID_5"	},
		{ "fort",		"STRATEGY_MSG_CELL_TERRAIN_ID_6"	},
		{ "base",		"STRATEGY_MSG_CELL_TERRAIN_ID_7"	},
		{ "grass",		"STRATEGY_MSG_CELL_TERRAIN_ID_8"	},
		{ "wood",		"STRATEGY_MSG_CELL_TERRAIN_ID_9"	},
		{ "way",		"STRATEGY_MSG_CELL_TERRAIN_ID_10"	},
		{ "foundation",	"STRATEGY_MSG_CELL_TERRAIN_ID_11"	},
		{ "backyard",	"STRATEGY_MSG_CELL_TERRAIN_ID_12"	},
		{ "flat",		"STRATEGY_MSG_CELL_TERRAIN_ID_0" 	},
	};	
	
	private static readonly Dictionary<string, string> subjectionTeamNameTable_g = new Dictionary<string, string>()
	{
		{ "none",	"STRATEGY_MSG_SUBJECTION_TEAM_0"	},
		{ "a",		"STRATEGY_MSG_SUBJECTION_TEAM_1"	},
		{ "b",		"STRATEGY_MSG_SUBJECTION_TEAM_2"	},
		{ "c",		"STRATEGY_MSG_SUBJECTION_TEAM_3"	},
		{ "d",		"STRATEGY_MSG_SUBJECTION_TEAM_4"	},
	};
	
	/// <summary>
	/// Z values written into the marker sprites' local positions: the shown marker gets z -1 and
	/// the hidden ones get z 1.
	/// </summary>
	private const float displayMoveableDisplayPriority = -1.0f;
	private const float displayMoveableHidePriority = 1.0f;
	
	public  Strategy 	strategy_;
	public	SpriteText	terrain_;
	public	SpriteText	offset_;
	public	SpriteText	description1_;
	public	SpriteText	description2_;
	public	SpriteText[]	troops_;
	public	SpriteText[]	squads_;
	public	SpriteText[]	palms_;
	public	PackedSprite	bg_;
	public  PackedSprite	moveOk_;
	public	PackedSprite	moveNo_;
	public  PackedSprite	moveOwnPos_;
	
	/// <summary>
	/// Last reachability passed to update(cmd, reachable), reused by update(cmd).
	/// </summary>
	public bool cachedReachable_;

	// Use this for initialization
	void Start ()
	{
		setTerrain("x0y0", "flat", "a");
		setOffset("flat", 0);
		setTroop(1, 2, 3, 4);
	}
	
	/// <summary>
	/// The label comes from the layout message table keyed by the position string, for example
	/// "x3y5"; terrainId and team do not change it.
	/// </summary>
	void setTerrain(string pos, string terrainId, string team)
	{
		StrategyLayoutMessageTableAccessor layoutMessage = Singleton<StrategyLayoutMessageTableAccessor>.Instance;
		terrain_.Text = layoutMessage[pos];
	}
	
	/// <summary>
	/// The name and point value come from buildingId unless it is "none", in which case terrainId
	/// is used; for example, terrain "forest" with building "fort" shows the fort's name and point.
	/// </summary>
	void setDescription1(string terrainId, string buildingId)
	{
		string terrainOrBuildingId = terrainId;
		if ("none" != buildingId)
		{
			terrainOrBuildingId = buildingId;
		}
		
		StrategyTerrainTableAccessor terrainTable = Singleton<StrategyTerrainTableAccessor>.Instance;
		int point = terrainTable.getPoint(terrainOrBuildingId);
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		
		// An id not in terrainIdTable_g returns here, keeping the previous description1_ text even
		// though the point lookup above has already run.
		if (!terrainIdTable_g.ContainsKey(terrainOrBuildingId))
		{
			return;
		}
		string terrainNameId = terrainIdTable_g[terrainOrBuildingId];
		string terrainName = messageTable[terrainNameId];
		string pointText = string.Format(messageTable["STRATEGY_MSG_CELL_POINT"], terrainName, point);
		description1_.Text = pointText;
	}
	
	/// <summary>
	/// Uses the same id choice as setDescription1 and shows the name of the battle-rule effect tied
	/// to that terrain or building.
	/// </summary>
	void setDescription2(string terrainId, string buildingId)
	{
		string terrainOrBuildingId = terrainId;
		if ("none" != buildingId)
		{
			terrainOrBuildingId = buildingId;
		}
		
		StrategyTerrainTableAccessor terrainTable = Singleton<StrategyTerrainTableAccessor>.Instance;
		string battleRuleId = terrainTable.getBattleRule(terrainOrBuildingId);
		CommonEffectTableAccessor effectNameTable = Singleton<CommonEffectTableAccessor>.Instance;
		string battleRuleText = effectNameTable.getName(battleRuleId);
		
		description2_.Text = battleRuleText;
	}
	
	void setBg(string occupyingTeam)
	{
		// Only "a" and "b" have their own animation; any other value, "none" included, plays
		// "neutral".
		string animationName = "neutral";
		if ("a" == occupyingTeam)
		{
			animationName = "a";
		}
		else if ("b" == occupyingTeam)
		{
			animationName = "b";
		}
		bg_.PlayAnim(animationName);
	}
	
	void setOffset(string terrainId, int aroundEffect)
	{
	}
	
	/// <summary>
	/// troops_ and squads_ need at least two entries, with index 0 for team a and index 1 for team
	/// b; the squad count goes into troops_ and the unit count into squads_.
	/// </summary>
	void setTroop(int nSquadA, int nUnitA, int nSquadB, int nUnitB)
	{
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		{
			troops_[0].Text = string.Format(messageTable.getMessage("STRATEGY_MSG_CELL_TROOP_VALUE_TEAM_1"), nSquadA);
			squads_[0].Text = string.Format(messageTable.getMessage("STRATEGY_MSG_COMMAND_SELECTOR_COUNT"), nUnitA);
		}
		{
			troops_[1].Text = string.Format(messageTable.getMessage("STRATEGY_MSG_CELL_TROOP_VALUE_TEAM_2"), nSquadB);
			squads_[1].Text = string.Format(messageTable.getMessage("STRATEGY_MSG_COMMAND_SELECTOR_COUNT"), nUnitB);
		}
	}
	
	void setPalms(int nPalmsA, int nPalmsB)
	{
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		Debug.Log("nPalmsA " + nPalmsA + "  nPalmsB " + nPalmsB);
		// palms_ needs two entries, with index 0 for team a and index 1 for team b.
		palms_[0].Text = nPalmsA.ToString();
		palms_[1].Text = nPalmsB.ToString();
	}
	
	void setColor(Color color)
	{
		// Reading .material gives each renderer its own material instance, so the color change
		// does not alter shared materials.
		MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer meshRenderer in meshRenderers)
		{
			meshRenderer.material.color = color;
		}		
	}
	
	public void update(string cmd)
	{
		update(cmd, cachedReachable_);
	}
	
	/// <summary>
	/// Stores reachable first, so a later update(cmd) reuses it even when the cell lookup below
	/// returns early; cmd is not read.
	/// </summary>
	public void update(string cmd, bool reachable)
	{
		cachedReachable_ = reachable;
		
		Vector2 cursorPosition = strategy_.map_.CursorPosition;
		Hashtable posCellInformation = strategy_.map_.iconField_.getChip(cursorPosition);
		// With no chip at the cursor, every field keeps its previous content.
		if (null == posCellInformation)
		{
			return;
		}
		
		// 表示情報に値を設定する.
		string terrainId		= (string)posCellInformation["terrainId"];
		string buildingId		= (string)posCellInformation["buildingId"];
		string terrainOrBuildingId = "none" == buildingId ? terrainId : buildingId; 
		string occupyingTeam	= (string)posCellInformation["occupied"];
		// Builds the same "x{0}y{1}" key that displayMoveable compares against
		// SelfData["position"]; for example, cursor (3,5) gives "x3y5".
		string strPos = string.Format("x{0}y{1}", cursorPosition.x, cursorPosition.y);
		
		setTerrain(strPos, terrainOrBuildingId, occupyingTeam);
		setDescription1(terrainId, buildingId);
		setDescription2(terrainId, buildingId);
		setBg(occupyingTeam);
		
		// forceSizes and playerCounts must both hold "a" and "b", because a missing key makes the
		// unboxing cast throw.
		Hashtable forceSizes	= (Hashtable)posCellInformation["forceSizes"];
		Hashtable playerCount	= (Hashtable)posCellInformation["playerCounts"];
		int numSquadsA			= (int)(double)playerCount["a"];
		int numSquadsB			= (int)(double)playerCount["b"];
		int numUnitsA			= (int)(double)forceSizes["a"];
		int numUnitsB			= (int)(double)forceSizes["b"];
		setTroop(numSquadsA, numUnitsA, numSquadsB, numUnitsB);
		
		// contributions may omit a team, and a missing entry shows as 0.
		Hashtable contributions = (Hashtable)posCellInformation["contributions"];
		int numPalmsA = 0;
		int numPalmsB = 0;
		if (contributions.ContainsKey("a"))
		{
			numPalmsA = (int)(double)contributions["a"];
		}
		if (contributions.ContainsKey("b"))
		{
			numPalmsB = (int)(double)contributions["b"];
		}
		setPalms(numPalmsA, numPalmsB);
		
		// 到達可能かを表示する.
		displayMoveable(strPos, reachable);
	}
	
	/// <summary>
	/// Converts the cursor cell to a world position, then to the map camera's viewport point, then
	/// to the HUD camera's world point at that same viewport point. The result is shifted by the
	/// local position of the HUD camera's parent, rounded to whole units on x and y, and given z 2.
	/// </summary>
	public void updatePosition()
	{
		Vector2 cursorPosition = strategy_.map_.CursorPosition;
		Vector3 cellPosition = strategy_.map_.iconField_.getGridToBuildingPosition(cursorPosition);
		Vector3 mapViewPosition = strategy_.mapCamera_.camera.WorldToViewportPoint(cellPosition);
		Vector3 hudWorldPosition = strategy_.hudCamera_.ViewportToWorldPoint(mapViewPosition);
		Vector3 parentPosition = strategy_.hudCamera_.gameObject.transform.parent.gameObject.transform.localPosition;
		hudWorldPosition -= parentPosition;
		hudWorldPosition.x = Mathf.Round(hudWorldPosition.x);
		hudWorldPosition.y = Mathf.Round(hudWorldPosition.y);
		hudWorldPosition.z = 2.0f;
		transform.localPosition = hudWorldPosition;
	}
	
	public void forceHide()
	{
		// Moves the panel to 9999,9999 and keeps its z, rather than deactivating it.
		transform.localPosition = new Vector3(9999, 9999, transform.localPosition.z);
	}
						
	/// <summary>
	/// Shows one of three markers: moveOk_ when the cell is reachable, moveOwnPos_ when it is
	/// unreachable and is the player's own position, and moveNo_ otherwise. Each marker is switched
	/// active or inactive and given the matching z priority, and nothing changes while this object
	/// is inactive.
	/// </summary>
	void displayMoveable(string infoPosName, bool reachable)
	{
		if (false == gameObject.active)
		{
			return;
		}
		
		StrategyDataCache dataCache = Singleton<StrategyDataCache>.Instance;
		Hashtable selfData = dataCache.SelfData;
		string selfPos = (string)selfData["position"];
		Vector3 prio;

		if (false == reachable)
		{
			moveOk_.gameObject.SetActiveRecursively(false);
			prio = moveOk_.gameObject.transform.localPosition;
			prio.z = displayMoveableHidePriority;
			moveOk_.gameObject.transform.localPosition = prio;
			
			if (infoPosName == selfPos)
			{
				moveNo_.gameObject.SetActiveRecursively(false);
				prio = moveNo_.gameObject.transform.localPosition;
				prio.z = displayMoveableHidePriority;
				moveNo_.gameObject.transform.localPosition = prio;
				
				moveOwnPos_.gameObject.SetActiveRecursively(true);
				prio = moveOwnPos_.gameObject.transform.localPosition;
				prio.z = displayMoveableDisplayPriority;
				moveOwnPos_.gameObject.transform.localPosition = prio;
				
			 }
			else
			{
				moveNo_.gameObject.SetActiveRecursively(true);
				prio = moveNo_.gameObject.transform.localPosition;
				prio.z = displayMoveableDisplayPriority;
				moveNo_.gameObject.transform.localPosition = prio;
				
				moveOwnPos_.gameObject.SetActiveRecursively(false);
				prio = moveOwnPos_.gameObject.transform.localPosition;
				prio.z = displayMoveableHidePriority;
				moveOwnPos_.gameObject.transform.localPosition = prio;
				
			}
		}
		else
		{
			moveOk_.gameObject.SetActiveRecursively(true);
			prio = moveOk_.gameObject.transform.localPosition;
			prio.z = displayMoveableDisplayPriority;
			moveOk_.gameObject.transform.localPosition = prio;
			
			moveNo_.gameObject.SetActiveRecursively(false);
			prio = moveNo_.gameObject.transform.localPosition;
			prio.z = displayMoveableHidePriority;
			moveNo_.gameObject.transform.localPosition = prio;
			

			moveOwnPos_.gameObject.SetActiveRecursively(false);
			prio = moveOwnPos_.gameObject.transform.localPosition;
			prio.z = displayMoveableHidePriority;
			moveOwnPos_.gameObject.transform.localPosition = prio;
		}
	}
}
