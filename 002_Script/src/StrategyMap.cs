/*
 * Builds the strategy map from StrategyDataCache. setup places a chip for every map entry, moves
 * building icons to positions from the layout table, adds ranker and strategize decorations, then
 * reads the player's position, base and team. It spawns the player troop with a marker, starts the
 * route guide, refreshes the HUD base point, centers the camera on the troop and picks the
 * background music. Grid keys are parsed by their digit runs, e.g. "x12y3" gives (12,3). Player,
 * cursor and base positions and the team are exposed to other classes such as the icon selector.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

public class StrategyMap : MonoBehaviour
{
	/// <summary>
	/// Bgm type.
	/// </summary>
	private enum BgmType : int
	{
		none = -1,
		normal = 0,
		battle,
	};

	public Strategy strategy_;
	public StrategyBuildingIconList buildingIconList_;

	private Vector2  basePosition_;

	/// <summary>
	/// Default until setup reads the cached self data.
	/// </summary>
	private Vector2  playerPosition_ = new Vector2(4f,4f);
	private Vector2  cursorPosition_ = new Vector2(4f,4f);

	private GameObject playerMarker_;
	private static Vector3 playerMarkerOffset_ = new Vector3(0f, 97f, -10f);

	public StrategyIconField iconField_;

	/// <summary>
	/// Default team until setup overwrites it from self data.
	/// </summary>
	private string playerTeam_ = "a";

	BgmType bgmType_ = BgmType.none;

	readonly string[]	bgmNames_g = {
		"music_strategy_normal",
		"music_strategy_battle",
	};

	public void setup(int width, int height)
	{
		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
		StrategyLayoutTableAccessor accessor = Singleton<StrategyLayoutTableAccessor>.Instance;

		buildingIconList_.clear();
		// The field is always sized to its maximum dimensions.
		iconField_.setup(StrategyIconField.widthNumMax_g, StrategyIconField.heightNumMax_g);

		// The first two digit runs of a key are taken as x and y, so every key must contain at
		// least two.
		Regex gridPosPattern = new Regex("([0-9]+)");

		Hashtable mapData = cache.MapData;		
		MatchCollection gridPositionMatch = null;
		
		foreach(DictionaryEntry elem in mapData){
			Hashtable data = (Hashtable)elem.Value;
			string key = (string)elem.Key;
			gridPositionMatch = gridPosPattern.Matches(key);
			Vector2 cell	= new Vector2( int.Parse(gridPositionMatch[0].ToString()),int.Parse(gridPositionMatch[1].ToString()));
			iconField_.setChip(data, cell);

			// Only cells that have a building get a position from the layout table; a missing
			// layout entry leaves the icon where it is.
			StrategyBuildingIcon icon = buildingIconList_.getBuilding(cell);
			if(null != icon){
				Vector3 pos = Vector3.zero;
				if(accessor.getPosition(key, out pos)){
					icon.gameObject.transform.localPosition = pos;
				}
			}
		}
		// These run after every chip is placed because they look up buildings by cell.
		setRankers();
		setStrategizeSelf();
		setStrategizeTeam();

		iconField_.createJoints();
		Hashtable selfInfo              = cache.SelfData;
		string   position               = (string)      selfInfo["position"];
		gridPositionMatch = gridPosPattern.Matches(position);
		playerPosition_	= new Vector2( int.Parse(gridPositionMatch[0].ToString()),int.Parse(gridPositionMatch[1].ToString()));
		position                        = (string)      selfInfo["base"];
		gridPositionMatch = gridPosPattern.Matches(position);
		basePosition_ = new Vector2( int.Parse(gridPositionMatch[0].ToString()),int.Parse(gridPositionMatch[1].ToString()));
		playerTeam_	= (string)selfInfo["team"];

		// The marker is parented to the troop so it moves with it, offset above it.
		StrategyBuildingIcon playerTroop = buildingIconList_.createTroop(null, playerTeam_, playerPosition_);
		
		GameObject markerPrefab = SceneResources.load<GameObject>("strategy_player_marker");
		playerMarker_ = Instantiate(markerPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		playerMarker_.transform.parent = playerTroop.transform;
		playerMarker_.transform.localPosition = playerMarkerOffset_;
		
		buildingIconList_.playMarchRuteGuide( (Hashtable)selfInfo["route"] );
		
		strategy_.hudController_.updateBasePoint();
		
		//playerの座標を取る。
		Vector3 cameraPosition = playerTroop.gameObject.transform.localPosition;
		// Only x and y are taken from the troop; the camera keeps its own depth.
		cameraPosition.z = this.strategy_.mapCamera_.transform.localPosition.z;
		strategy_.mapCamera_.transform.localPosition = cameraPosition;
		playBGM();
	}

	/// <summary>
	/// Battle music is chosen when any team other than the player's has a positive force size at
	/// the player's cell, normal music otherwise. Music restarts only when the type changes, so the
	/// first call after none always plays. If no building is at the player's position the type
	/// stays unchanged.
	/// </summary>
	void playBGM()
	{
		BgmType beforeType = bgmType_;
		
		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
	
		Hashtable data = cache.SelfData;
		string position = (string)data["position"];
		string team     = (string)data["team"];
		StrategyBuildingIcon icon = buildingIconList_.getBuilding(position);
		if(null == icon){return;}
		bgmType_ = BgmType.normal;
		Hashtable parameter = icon.Parameter;
		Hashtable forceSizes = (Hashtable)parameter["forceSizes"];
		foreach(DictionaryEntry forceSize in forceSizes)
		{
			if((string)forceSize.Key != team)
			{
				// Force sizes are stored as doubles and truncated to int.
				int enemyForceSize = (int)(double)forceSize.Value;
				if(0 < enemyForceSize){
					bgmType_ = BgmType.battle;
					break;
				}
			}
		}

		if(beforeType != bgmType_){
			StartCoroutine("processPlayBGM", bgmType_);
		}
	}

	/// <summary>
	/// Waits 0.25 s, fades out the current stream, plays a sound for battle, waits for end of
	/// frame, then streams the track indexed by the enum value (normal 0, battle 1).
	/// </summary>
	IEnumerator processPlayBGM(BgmType type)
	{
		yield return new WaitForSeconds(0.25f);
		
		SoundPlayer soundPlayer = ServiceLocator<SoundPlayer>.Instance;
		soundPlayer.bgmStopWWW(0.25f);
		if(type == BgmType.battle)
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se306");
		}
		
		
		yield return new WaitForEndOfFrame();
		soundPlayer.bgmPlayStream(bgmNames_g[(int)type], 0.25f);
	}

	/// <summary>
	/// Does nothing without battlefield data or topRankers. For each team, rankers are read under
	/// keys "0" to Count-1, missing keys are skipped, and that team's loop stops at the first
	/// ranker whose building or complexion icon is missing.
	/// </summary>
	void setRankers()
	{
		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
		Hashtable battlefield_data = cache.BattlefieldData;
		if(null == battlefield_data){return;}
		
		Hashtable topRankersInfo = (Hashtable)battlefield_data["topRankers"];
		if(null == topRankersInfo){return;}
		
		foreach(DictionaryEntry tr in topRankersInfo)
		{
			string team = (string)tr.Key;
			Hashtable rankers = (Hashtable)tr.Value;
			for(int i=0; i<rankers.Count;++i)
			{
				string key = i.ToString();
				if(!rankers.ContainsKey(key)){continue;}
				Hashtable ranker = (Hashtable)rankers[key];
				string gridPos = (string)ranker["position"];
				StrategyBuildingIcon building = buildingIconList_.getBuilding(gridPos);
				if(null == building){break;}
				StrategyCellComplexionIcon ccIcon = building.CellComplexionIcon;
				if(null == ccIcon){break;}
				ccIcon.setRanker(team, ranker);
			}
		}
	}

	/// <summary>
	/// Skips when the player has no strategize position or its cell lacks a building or complexion
	/// icon; revenge applies when revengeEffectTeam equals the player's team.
	/// </summary>
	void setStrategizeSelf()
	{
		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
		Hashtable selfData = cache.SelfData;
		Hashtable strategize = (Hashtable)selfData["strategize"];
		if(!strategize.ContainsKey("position")){return;}
		string gridPos = (string)strategize["position"];
		StrategyBuildingIcon building = buildingIconList_.getBuilding(gridPos);
		if(null == building){return;}
		StrategyCellComplexionIcon ccIcon = building.CellComplexionIcon;
		if(null == ccIcon){return;}
		string team = (string)selfData["team"];
		
		bool wasRevengeTeam = false;
		Hashtable battlefieldData = cache.BattlefieldData;
		if((string)battlefieldData["revengeEffectTeam"] == team)
		{
			wasRevengeTeam = true;
		}
		
		ccIcon.setSelfStrategize(strategize, wasRevengeTeam);
	}

	/// <summary>
	/// Team strategize points are 1.5, or 3.0 for the revenge team; if the player's own strategize
	/// position matches the team's, they become 2.0 or 6.0. Returns early if the team has no
	/// strategize position or its cell lacks an icon.
	/// </summary>
	void setStrategizeTeam()
	{
		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
		Hashtable selfData = cache.SelfData;
		Hashtable selfStrategize = (Hashtable)selfData["strategize"];
		string team = (string)selfData["team"];
		
		bool wasRevengeTeam = false;
		Hashtable battlefieldData = cache.BattlefieldData;
		if((string)battlefieldData["revengeEffectTeam"] == team)
		{
			wasRevengeTeam = true;
		}
		float strategizePt = wasRevengeTeam ? 3.0f : 1.5f;
		

		string selfGridPos = string.Empty;
		if(selfStrategize.ContainsKey("position")){
			selfGridPos = (string)selfStrategize["position"];
		}
		
		if(!battlefieldData.ContainsKey("strategizePositions")){return;}
		Hashtable strategizePositions = (Hashtable)battlefieldData["strategizePositions"];

		if(!strategizePositions.ContainsKey(team)){return;}
		string gridPos = (string)strategizePositions[team];
		
		if(selfGridPos == gridPos){
			strategizePt = wasRevengeTeam ? 6.0f : 2.0f;
		}
		
		StrategyBuildingIcon building = buildingIconList_.getBuilding(gridPos);
		if(null == building){return;}
		StrategyCellComplexionIcon ccIcon = building.CellComplexionIcon;
		if(null == ccIcon){return;}
		ccIcon.setTeamStrategize(team, strategizePt, wasRevengeTeam);
	}

	public Vector2 PlayerPosition
	{
		get{ return playerPosition_;}
		set{ playerPosition_ = value;}
	}
	public Vector2 CursorPosition
	{
		get{ return cursorPosition_;}
		set{ cursorPosition_ = value;}
	}
	/// <summary>
	/// Truncates to ints, e.g. (4,7) gives "x4y7", the same format the selector builds.
	/// </summary>
	public string PlayerPositionText
	{
		get{
			Vector2 pos = PlayerPosition;
			return "x" + ((int)pos.x).ToString() + "y" + ((int)pos.y).ToString();
		}
	}
	public string CursorPositionText
	{
		get{
			Vector2 pos = CursorPosition;
			return "x" + ((int)pos.x).ToString() + "y" + ((int)pos.y).ToString();
		}
	}
	public Vector2 BasePosition
	{
		get{ return basePosition_;}
		set{ basePosition_ = value;}
	}
	public string PlayerTeam
	{
		get{return playerTeam_;}
	}
}
