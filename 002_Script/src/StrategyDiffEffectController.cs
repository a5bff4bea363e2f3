/*
 * Spawns one-off map effects on a cell. play() picks an occupation effect from the cell's
 * occupationEvent, occupier and building or terrain, and playStrategizeEffect() marks the cell the
 * player's team has chosen to advance on. Both build a prefab name from the static tables, load it
 * through SceneResources, parent the instance to the cell transform and push it back in local z by
 * priorityZ_. play() destroys this controller's own object when there is nothing to show.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;


public class StrategyDiffEffectController : MonoBehaviour
{
	GameObject		waitingEffIcon_;

    /// <summary>
    /// Maps an effect command to its base prefab name; the other tables add a team suffix and a
    /// local z offset, and pick the variant for the listed buildings and terrains.
    /// </summary>
    static Dictionary<string, string> diffEffName_;
    static Dictionary<string, string> teamEffName_;
    static Dictionary<string, int> priorityZ_;
    static Dictionary<string, string> terrainToCommand_;

    static StrategyDiffEffectController()
	{
        diffEffName_ = new Dictionary<string, string>();
        diffEffName_.Add("building", "eff_Daikassen_Map_Chikujyo_End");
        diffEffName_.Add("reoccupy1", "eff_Daikassen_Map_Jinchi_Change_ver1");
        diffEffName_.Add("reoccupy2", "eff_Daikassen_Map_Jinchi_Change_ver2");
        diffEffName_.Add("occupy", "eff_Daikassen_Map_Ryochi_Get");
        diffEffName_.Add("strategize", "eff_Senryaku_001");
        diffEffName_.Add("revenge", "eff_Gyakusyu_001");

        teamEffName_ = new Dictionary<string, string>();
        teamEffName_.Add("a", "_blue");
        teamEffName_.Add("b", "_red");
        teamEffName_.Add("none", "_red");

        priorityZ_ = new Dictionary<string, int>();
        priorityZ_.Add("building", -110);
        priorityZ_.Add("reoccupy1", -110);
        priorityZ_.Add("reoccupy2", -110);
        priorityZ_.Add("occupy", -110);
        priorityZ_.Add("strategize", -110);
        priorityZ_.Add("revenge", -110);

        terrainToCommand_ = new Dictionary<string, string>();
        // A listed building or terrain turns a reoccupy into reoccupy2 and also selects the _1
        // prefab variant; anything else gets reoccupy1 and _0.
        terrainToCommand_["castle"] = "reoccupy2";
        terrainToCommand_["fort"] = "reoccupy2";
        terrainToCommand_["base"] = "reoccupy2";
        terrainToCommand_["foundation"] = "reoccupy2";
        terrainToCommand_["backyard"] = "reoccupy2";
    }

	void Start()
	{
		return;
	}

	public void play(Strategy stragegy, Transform parent, Quaternion rotate, Hashtable param)
	{
        // Cells with no terrain, and cells whose occupation did not change, show nothing, so the
        // carrier object is destroyed at once.
        if (param["terrainId"].ToString() == "none")
        {
            GameObject.Destroy(base.gameObject);
            return;
        }

        if (param["occupationEvent"].ToString() == "keep")
        {
            GameObject.Destroy(base.gameObject);
            return;//何もしない
        }
        Debug.Log("+++++++++++++++cell occupationEvent : " + param["occupationEvent"] + "    " + param["occupied"] + "    " + param["buildingId"]);

        string command = string.Empty;
        
        if (param["occupationEvent"].ToString() == "occupy")
        {
            command = "occupy";
        }

        // The building id wins over the terrain id unless it is none; for example, buildingId none
        // on terrain castle gives reoccupy2.
        if (param["occupationEvent"].ToString() == "reoccupy")
        {
            string buildingName = param["buildingId"].ToString();
            if ("none" == buildingName)
            {
                buildingName = param["terrainId"].ToString();
            }
            if (terrainToCommand_.ContainsKey(buildingName))
            {
                command = terrainToCommand_[buildingName];
            }
            else
            {
                command = "reoccupy1";
            }
        }

        // Events other than occupy and reoccupy reach here with no command, and nothing is
        // spawned.
        if (command == string.Empty)
        {
            Debug.Log("it's new occupationEvent!! " + param["occupationEvent"]);
            return;
        }

        Camera mapCamera = stragegy.mapCamera_.camera;

		Vector3 cellPos = mapCamera.WorldToScreenPoint( parent.transform.position );
		cellPos.z = 1.0f;
		Vector3 targetPos = mapCamera.ScreenToWorldPoint( cellPos );

		transform.parent = parent;
		transform.localPosition = Vector3.zero;
        transform.localRotation = rotate;
        
       
        // 占領方
        string team = param["occupied"].ToString();


        string terrainDir;

        // This repeats the building-then-terrain choice from above; for reoccupy it always agrees
        // with the command, so reoccupy2 goes with _1.
        string buildingOrTerrain = param["buildingId"].ToString();
        if ("none" == buildingOrTerrain)
        {
            buildingOrTerrain = param["terrainId"].ToString();
        }
        if (terrainToCommand_.ContainsKey(buildingOrTerrain))
        {
            terrainDir = "_1";
        }
        else {
            terrainDir = "_0";
        }

        Debug.Log("effect:" + diffEffName_[command] + teamEffName_[team] + terrainDir);
        
		// For example, occupy on a plain cell held by team a loads diffEffName_["occupy"] +
		// "_blue" + "_0"; an occupier that is not a key of teamEffName_ throws here.
		waitingEffIcon_= GameObject.Instantiate(
            SceneResources.load<GameObject>(diffEffName_[command] + teamEffName_[team] + terrainDir)) as GameObject;

		waitingEffIcon_.transform.parent = parent;

		Vector3 position = Vector3.zero;
        position.z = priorityZ_[command];

		waitingEffIcon_.transform.localPosition = position;
		
	}

    public void playStrategizeEffect(Strategy stragegy, Transform parent, string cellName) {
        StrategyDataCache data = Singleton<StrategyDataCache>.Instance;
        Hashtable battle = data.BattlefieldData;
        Hashtable selfData = data.SelfData;

        // Only the cell listed for the player's own team in strategizePositions gets an effect.
        // revenge is chosen when that team equals revengeEffectTeam and strategize otherwise, and
        // the loop stops after the first match.
        if (!battle.ContainsKey("strategizePositions")) {
            //次に侵攻するマスがない
            return;
        }
        Hashtable strategizePos = (Hashtable)battle["strategizePositions"];

        if (!battle.ContainsKey("revengeEffectTeam")) {
            return;
        }
        string targetTeam = (string)battle["revengeEffectTeam"];

        foreach (string key in strategizePos.Keys) {
            if (key.ToString() == selfData["team"].ToString() && cellName == strategizePos[key].ToString()) { 
                //自分のチームでかつ書き込まれたcell
                string command;
                if (selfData["team"].ToString() == targetTeam) {
                    command = "revenge";
                }
                else {
                    command = "strategize";
                }

                Camera mapCamera = stragegy.mapCamera_.camera;
		        Vector3 cellPos = mapCamera.WorldToScreenPoint( parent.transform.position );
		        cellPos.z = 1.0f;
		        Vector3 targetPos = mapCamera.ScreenToWorldPoint( cellPos );

                Debug.Log("effect:" + diffEffName_[command]);
		        // Unlike play(), the prefab name has no team or terrain suffix, and this
		        // controller's own transform is left where it is.
		        waitingEffIcon_= GameObject.Instantiate(
                    SceneResources.load<GameObject>(diffEffName_[command])) as GameObject;

		        waitingEffIcon_.transform.parent = parent;

		        Vector3 position = Vector3.zero;
                position.z = priorityZ_[command];

		        waitingEffIcon_.transform.localPosition = position;
                break;
            }
        }

    }
	
	void Update()
	{
		return;
	}
}
