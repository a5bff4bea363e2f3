/*
 * Plays the waiting effect for a strategy command, on the map or on the status HUD, and removes it
 * once the command is stopped and its minimum display time has passed. play() resolves a variant
 * that depends on team and situation and spawns it under the cell, the HUD camera or the global
 * status object. It also loads the lifetime, clear flag and depth from static tables keyed by the
 * base command. stop() arms the end and stores the callbacks. Update counts time from play()
 * onward and ends the effect once both conditions hold, after which onEndEffect runs the callbacks
 * and destroys this object.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;


public class StrategyEffectController : MonoBehaviour
{
    public delegate void Callback();
	
	/// <summary>
	/// Icon spawned in play() from waitEffName_; while it is null, Update does nothing, so no
	/// lifetime runs before play().
	/// </summary>
	GameObject		waitingEffIcon_;
	/// <summary>
	/// Extra per-team icon, created only for commands listed in teamEffBaseName_ that use the map
	/// camera.
	/// </summary>
	GameObject		teamEffIcon_;
	/// <summary>
	/// Set by stop(); the effect can end only after this is set and lifeTime seconds have passed.
	/// </summary>
	bool	isStop_;
	float	accumurateTime_;
	
	
	Callback callback_ = null ;
	PoliticWaitingIcon.Callback politicCallback_ = null ;
	
	/// <summary>
	/// Set once the end has started, so Update does not start it a second time.
	/// </summary>
	bool isFinish_ = false ;
	/// <summary>
	/// Taken from clearFlg_: whether the spawned icons are destroyed with this object or left under
	/// their parent.
	/// </summary>
	bool isClear_ = false ;
	
	/// <summary>
	/// Default minimum seconds; play() overwrites it from lifeTime_.
	/// </summary>
	float lifeTime = 1.5f;
	
	/// <summary>
	/// This table is keyed by the resolved variant, such as attack_def_a, while clearFlg_,
	/// cameraType_, priorityZ_, priorityZ2_ and lifeTime_ are keyed by the base command. A command
	/// missing from any of them throws KeyNotFoundException in play().
	/// </summary>
	static Dictionary<string, string> waitEffName_;
	static Dictionary<string, string> teamEffBaseName_;
	static Dictionary<string, string> teamEffName_;
	static Dictionary<string, bool> clearFlg_;
	static Dictionary<string, string> cameraType_;
	static Dictionary<string,int> priorityZ_;
	static Dictionary<string,int> priorityZ2_;
    static Dictionary<string, float> lifeTime_;
    static Dictionary<string, string> terrainToCommand_;
    static Dictionary<string, int> bls;
	
	static StrategyEffectController()
	{
        waitEffName_ = new Dictionary<string,string>();
        waitEffName_.Add("march", "eff_Daikassen_Map_comment_Shingun" );
        waitEffName_.Add("attack_a","eff_Daikassen_Map_Sento_a" );
        waitEffName_.Add("attack_b","eff_Daikassen_Map_Sento_b" );
        waitEffName_.Add("attack_def_a","eff_Daikassen_Map_Sento_def_a" );
        waitEffName_.Add("attack_def_b","eff_Daikassen_Map_Sento_def_b" );
        waitEffName_.Add("attack_atk","eff_Daikassen_Map_Sento_atk" );
        waitEffName_.Add("assault_a", "eff_Daikassen_Map_Kyosyusen_a");
        waitEffName_.Add("assault_b", "eff_Daikassen_Map_Kyosyusen_b");
        waitEffName_.Add("assault_def_a", "eff_Daikassen_Map_Kyosyusen_def_a");
        waitEffName_.Add("assault_def_b", "eff_Daikassen_Map_Kyosyusen_def_b");
        waitEffName_.Add("assault_atk", "eff_Daikassen_Map_Kyosyusen_atk");
		waitEffName_.Add("refuge_a","eff_Daikassen_Map_Rojyosen_a" );
        waitEffName_.Add("refuge_b", "eff_Daikassen_Map_Rojyosen_b");
		waitEffName_.Add("siege_a","eff_Daikassen_Map_Kojyosen_a" );
        waitEffName_.Add("siege_b","eff_Daikassen_Map_Kojyosen_b" );
        waitEffName_.Add("training", "eff_Daikassen_Map_comment_Kyuyo");
        waitEffName_.Add("conscript", "eff_Daikassen_Map_comment_Hojyu");
        waitEffName_.Add("buildCastle", "eff_Daikassen_Map_comment_Chikujyo");
        waitEffName_.Add("supply", "eff_Daikassen_Map_comment_Shien");
		waitEffName_.Add("changeBase","eff_Daikassen_Map_Saikai" );
        waitEffName_.Add("strategize", "eff_Daikassen_Map_Senryaku");
        waitEffName_.Add("revenge", "eff_Daikassen_Map_Gyakusyu");

        teamEffBaseName_ = new Dictionary<string,string>();
		teamEffBaseName_.Add("march","eff_Daikassen_Map_Shingun" );
        teamEffBaseName_.Add("training", "eff_Daikassen_Map_Kyuyo");
        teamEffBaseName_.Add("conscript", "eff_Daikassen_Map_Hojyu");
        teamEffBaseName_.Add("buildCastle", "eff_Daikassen_Map_Chikujyo");
        teamEffBaseName_.Add("supply", "eff_Daikassen_Map_Shien");

        teamEffName_ = new Dictionary<string, string>();
        teamEffName_.Add("a", "_blue");
        teamEffName_.Add("b", "_red");

        clearFlg_ = new Dictionary<string,bool>();
		clearFlg_.Add("march",false);
		clearFlg_.Add("attack",true);
		clearFlg_.Add("assault",true);
		clearFlg_.Add("refuge",true);
		clearFlg_.Add("siege",true);
        clearFlg_.Add("training", false);
        clearFlg_.Add("conscript", false);
        clearFlg_.Add("buildCastle", false);
        clearFlg_.Add("supply", false);
		clearFlg_.Add("changeBase",false);
        clearFlg_.Add("strategize", false);
        clearFlg_.Add("revenge", false);

        cameraType_ = new Dictionary<string,string>();
		cameraType_.Add("march","map");
		cameraType_.Add("attack","global");
		cameraType_.Add("assault","global");
		cameraType_.Add("refuge","global");
		cameraType_.Add("siege","global");
        cameraType_.Add("training", "map");
        cameraType_.Add("conscript", "map");
        cameraType_.Add("buildCastle", "map");
        cameraType_.Add("supply", "map");
		cameraType_.Add("changeBase","map");
        cameraType_.Add("strategize", "map");
        cameraType_.Add("revenge", "map");

        // Local z of the waiting icon; priorityZ2_ gives the z of the team icon.
        priorityZ_ = new Dictionary<string,int>();
        priorityZ_.Add("march", -90);
        priorityZ_.Add("attack", 150);
        priorityZ_.Add("assault", 150);
        priorityZ_.Add("refuge", 150);
        priorityZ_.Add("siege", 150);
        priorityZ_.Add("training", -110);
        priorityZ_.Add("conscript", -110);
        priorityZ_.Add("buildCastle", -110);
        priorityZ_.Add("supply", -110);
        priorityZ_.Add("changeBase", -110);
        priorityZ_.Add("strategize", -110);
        priorityZ_.Add("revenge", -110);

		priorityZ2_ = new Dictionary<string,int>();
        priorityZ2_.Add("march", -90);
        priorityZ2_.Add("attack", 0);
        priorityZ2_.Add("assault", 0);
        priorityZ2_.Add("refuge", 0);
        priorityZ2_.Add("siege", 0);
        priorityZ2_.Add("training", -110);
        priorityZ2_.Add("conscript", -110);
        priorityZ2_.Add("buildCastle", -110);
        priorityZ2_.Add("supply", -110);
        priorityZ2_.Add("changeBase", 0);
        priorityZ2_.Add("strategize", 0);
        priorityZ2_.Add("revenge", 0);

        lifeTime_ = new Dictionary<string, float>();
        lifeTime_.Add("march", 1.5f);
        lifeTime_.Add("attack", 4.5f);
        lifeTime_.Add("assault", 4.5f);
        lifeTime_.Add("refuge", 4.5f);
        lifeTime_.Add("siege", 4.5f);
        lifeTime_.Add("training", 1.5f);
        lifeTime_.Add("conscript", 1.5f);
        lifeTime_.Add("buildCastle", 1.5f);
        lifeTime_.Add("supply", 1.5f);
        lifeTime_.Add("changeBase", 1.5f);
        lifeTime_.Add("strategize", 1.5f);
        lifeTime_.Add("revenge", 1.5f);

        // Buildings or terrains whose team icon uses the _1 prefab variant; all others use _0.
        // Only the keys are read.
        terrainToCommand_ = new Dictionary<string, string>();
        terrainToCommand_["castle"] = "_1";
        terrainToCommand_["fort"] = "_1";
        terrainToCommand_["base"] = "_1";
        terrainToCommand_["foundation"] = "_1";
        terrainToCommand_["backyard"] = "_1";
	}

    void Awake(){
        politicCallback_ = null;
    }

	public void play(Strategy strategy,Transform parent,Quaternion rotate, string command)
	{
        Camera mapCamera;
        
        string waitCommand = command;
		// refuge and siege depend only on the player's team: team a gives refuge_a, and any other
		// team gives refuge_b.
		if( command == "refuge" || command == "siege" )
		{
			string myTeam = strategy.map_.PlayerTeam;
			if( myTeam == "a" )
			{
				waitCommand = command + "_a";
			}
			else
			{
				waitCommand = command + "_b";
			}
            Debug.Log( "eff_command : " + waitCommand );
		}
        // attack and assault look at the player's current cell. Any enemy there gives _atk. With
        // no enemies, the suffix is _def_a or _def_b when the player's team holds the cell, and _a
        // or _b otherwise. For example, team b on a cell occupied by b with playerCounts a = 0
        // gives attack_def_b.
        if (command == "attack" || command == "assault")
        {
            string myTeam = strategy.map_.PlayerTeam;
            string myPos = strategy.map_.PlayerPositionText;
            StrategyBuildingIcon myBuilding = strategy.map_.buildingIconList_.getBuilding(myPos);
            Hashtable myData = myBuilding.Parameter;
            string myOccupied = myData["occupied"].ToString();
            Hashtable myCount = (Hashtable)myData["playerCounts"];
            int enemyCnt = 0;
            if (myTeam == "a")
            {
                // Counts are boxed doubles, so they are unboxed as double before the int cast.
                enemyCnt = (int)(double)myCount["b"];
            }
            else
            {
                enemyCnt = (int)(double)myCount["a"];
            }
            if (myOccupied == "none")
            {
                if (enemyCnt == 0)
                {
                    if (myTeam == "a")
                    {
                        waitCommand = command + "_a";
                    }
                    else
                    {
                        waitCommand = command + "_b";
                    }
                }
                else
                {
                    waitCommand = command + "_atk";
                }
            }
            else if (myOccupied == myTeam)
            {
                if (enemyCnt == 0)
                {
                    if (myTeam == "a")
                    {
                        waitCommand = command + "_def_a";
                    }
                    else
                    {
                        waitCommand = command + "_def_b";
                    }
                }
                else
                {
                    waitCommand = command + "_atk";
                }
            }
            else
            {
                if (enemyCnt == 0)
                {
                    if (myTeam == "a")
                    {
                        waitCommand = command + "_a";
                    }
                    else
                    {
                        waitCommand = command + "_b";
                    }
                }
                else
                {
                    waitCommand = command + "_atk";
                }
            }
            Debug.Log("enemyCnt : " + enemyCnt + " eff_command : " + waitCommand);
        }
        Debug.Log( "eff_command : " + waitCommand + " pos " + parent.name );
		string effName = waitEffName_[waitCommand];
        Debug.Log( "effect:" + effName);
		waitingEffIcon_= GameObject.Instantiate( SceneResources.load<GameObject>( effName) ) as GameObject;
        // Placement follows the base command's camera type: battle commands go to the global
        // status object, and march, training, conscript, buildCastle, supply, changeBase,
        // strategize and revenge go on the cell.
        switch (cameraType_[command]) {
            case "hud":
                //HUDカメラ
                waitingEffIcon_.transform.parent = strategy.hudCamera_.transform;
                Vector3 pos = Vector3.zero;
                pos.z = priorityZ_[command];
                waitingEffIcon_.transform.localPosition = pos;
                break;
            case "global":
                //StatusObject自体
                GameObject globalStatus = ServiceLocator<GloabalObjectRead>.Instance.StatusObject.gameObject;
                waitingEffIcon_.transform.parent = globalStatus.transform;
                Vector3 statusPos = Vector3.zero;
                statusPos.z = priorityZ_[command];
                waitingEffIcon_.transform.localPosition = statusPos;
                // For example, a screen 1080 pixels high gives a scale of 1.5, and one 720 pixels
                // high leaves it at 1.
                float HeightRate = ServiceLocator<Configs>.Instance.ScreenHeight / 720.0f;         //幅が可変で高さ固定なので高さを基準にする
                waitingEffIcon_.transform.localScale = new Vector3(HeightRate, HeightRate, 1.0f);   //ゲーム内HUD描画サイズに比例してスケールする
                break;
            case "map":
                mapCamera = strategy.mapCamera_.camera;
		        Vector3 cellPos = mapCamera.WorldToScreenPoint( parent.transform.position );
		        cellPos.z = 1.0f;
		        Vector3 targetPos = mapCamera.ScreenToWorldPoint( cellPos );

		        // This controller also moves under the cell with the given rotation, and the
		        // waiting icon sits at the cell's origin, pushed back by priorityZ_.
		        transform.parent = parent;
		        transform.localPosition = Vector3.zero;
                transform.localRotation = rotate;
                waitingEffIcon_.transform.parent = parent;
		        Vector3 position = Vector3.zero;
                position.z = priorityZ_[command];
		        waitingEffIcon_.transform.localPosition = position;

                //チーム毎エフェクト（戦争とかの）
                if( teamEffBaseName_.ContainsKey( command ) )
                {
                    // The parent transform's name is used as the cell key to find its building
                    // icon.
                    StrategyBuildingIcon building = strategy.map_.buildingIconList_.getBuilding( parent.name );
                    Hashtable data = building.Parameter;
                    Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@" + parent.name + " terrainId : " + data["terrainId"].ToString() + "  buildingId : " + data["buildingId"].ToString());
                    string buildingName = data["buildingId"].ToString();
                    if ("none" == buildingName) {
                        buildingName = data["terrainId"].ToString();
                    }
                    string terrainDir;
                    if (terrainToCommand_.ContainsKey(buildingName))
                    {
                        terrainDir = "_1";
                    }
                    else
                    {
                        terrainDir = "_0";
                    }
                    StrategyDataCache status = Singleton<StrategyDataCache>.Instance;
                    Hashtable selfData = status.SelfData;
                    // The team here comes from SelfData, not from map_.PlayerTeam as above, and
                    // teamEffName_ knows only a and b. For example, supply by team a on a castle
                    // loads eff_Daikassen_Map_Shien_blue_1.
                    string team = (string)selfData["team"];
			        Debug.Log( "effect:" + teamEffBaseName_[command] + teamEffName_[team] + terrainDir);
			        teamEffIcon_ = GameObject.Instantiate(
                        SceneResources.load<GameObject>( teamEffBaseName_[command] + teamEffName_[team] + terrainDir ) ) as GameObject;
                    teamEffIcon_.transform.parent = parent;
                    position = Vector3.zero;
                    position.z = priorityZ2_[command];
                    teamEffIcon_.transform.localPosition = position;
                }

                break;
        }
        // Settings come from the base command, so attack_atk and attack_a share the 4.5-second
        // lifetime and the clear flag. Resetting isStop_ and the timer makes a repeated play()
        // count from zero.
        this.lifeTime = StrategyEffectController.lifeTime_[command];
		isClear_ = clearFlg_[command];
		isStop_ = false;
		accumurateTime_ = 0;
	}
	
	/// <summary>
	/// Only arms the end; if lifeTime has already passed since play(), the next Update ends the
	/// effect.
	/// </summary>
	public void stop(Callback callback , PoliticWaitingIcon.Callback in_callback )
	{
		isStop_ = true;
		callback_ = callback;
		politicCallback_ = in_callback;
        Debug.Log( "call stop!!" );
    }
	
	/// <summary>
	/// isFinish_ makes Update return early from now on, so the end is started only once.
	/// </summary>
	void playEndEffect()
	{
		isFinish_ = true;
		StartCoroutine("onEndEffect",1.0f);
	}

    /// <summary>
    /// Runs the stop callbacks, then removes the icons only for clearing commands (the battle
    /// ones), and destroys this object. For march and the other non-clearing commands, the icons
    /// remain under their parent.
    /// </summary>
    void onEndEffect()
	{
        if (callback_ != null)
        {
            callback_();
        }
        if (politicCallback_ != null)
        {
            politicCallback_();
        }


		StopCoroutine( "onEndEffect" );

		if( isClear_ )
		{
            if (null != waitingEffIcon_)
            {
				GameObject.Destroy( waitingEffIcon_ );
				waitingEffIcon_ = null;
			}
            if (null != teamEffIcon_)
            {
				GameObject.Destroy( teamEffIcon_ );
				teamEffIcon_ = null;
			}
		}

		GameObject.Destroy( gameObject );
	}
	
	void Update()
	{
        if (null == waitingEffIcon_) {
            return;
        }

		if(isFinish_){
			return;
		}
		
        // Time counts from play(), not from stop(), so stop() only waits out whatever is left of
        // lifeTime.
        accumurateTime_ += Time.deltaTime;

        if (isStop_  && accumurateTime_ > lifeTime)
        {
			playEndEffect();
            
            return;
        }
	}
    /// <summary>
    /// Destroying this object also removes any icons still held, for commands that clear them.
    /// </summary>
    private void OnDestroy() {
        if (!isClear_)
        {
            return;
        }
        if (null != waitingEffIcon_)
        {
            GameObject.Destroy(waitingEffIcon_);
            waitingEffIcon_ = null;
        }
        if (null != teamEffIcon_)
        {
            GameObject.Destroy(teamEffIcon_);
            teamEffIcon_ = null;
        }
    }
}
