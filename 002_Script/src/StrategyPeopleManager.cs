/*
 * Spawns walker traffic between adjacent buildings on the strategy map, based on the force-size
 * differences held in StrategyDataCache. Start loads the walker and outflux prefabs and replaces
 * the rate tables with values from StrategyArmyWalkRateTableAccessor. setup clears earlier
 * walkers, reads each team's max force size, and scans a 10x10 icon grid. For each chip that has a
 * building, it checks the four neighbours and calls spawnPeople for those owned by a team whose
 * centre diff is nonzero. spawnPeople creates a StrategyPeopleOutflux, and each outflux calls
 * createPeople again and again to release single walkers.
 */
using UnityEngine;
using System.Collections;

public class StrategyPeopleManager : MonoBehaviour
{
	private GameObject					peopleOutfluxObject_;
	private Strategy					strategy_;
	private StrategyMap					map_;
	private	StrategyIconField			iconField_;
	private Hashtable peoplePrefab_ = new Hashtable();
	
	public	float walkSpeedRate = 1.0f;
	public float timeSpeedRate = 1.0f;
	/// <summary>
	/// The three tables are index-aligned, and phaseLoadStart fills all seven entries of each.
	/// rateTbl holds exclusive upper bounds on the rate percentage.
	/// </summary>
	private float[] rateTbl =  {5.0f, 7.0f, 9.0f, 11.0f, 13.0f, 15.0f, 100.1f};
	private float[] rateSpeedTbl = { 0.0f, 0.5f, 0.5f, 1.0f, 1.0f, 1.5f, 1.5f };
	private float[] rateTimeTbl =  { 0.0f, 6.0f, 4.0f, 4.0f, 2.0f, 2.5f, 1.0f };
	
	private static StrategyPeople.PeopleParam[] peopleParam_ = {
		new StrategyPeople.PeopleParam( "strategy_people_a", 1, 20.0f, 0.5f ), // 小
		new StrategyPeople.PeopleParam( "strategy_people_b", 2, 20.0f, 0.5f ) // 小
	};

	void Start () {
		phaseLoadStart();
	}
	
	void Update () {
	
	}
	
	/*
		人物雛形の読み込み
	 */
	void phaseLoadStart()
	{
		for( int i = 0; i < peopleParam_.Length; ++i ) {
			// Prefabs are keyed by the integers 0 and 1. createPeople later looks them up by team
			// index.
			peoplePrefab_[i] = SceneResources.load<GameObject>(peopleParam_[i].prefabName_);
		}
		peopleOutfluxObject_ = SceneResources.load<GameObject>("strategy_people_outflux");

		StrategyArmyWalkRateTableAccessor walkRateTable = Singleton<StrategyArmyWalkRateTableAccessor>.Instance;
		
		for(int i = 0; i < rateTbl.Length; i++) {
			rateTbl[i] = walkRateTable.getRate(i);
			rateSpeedTbl[i] = walkRateTable.getSpeed(i);
			rateTimeTbl[i] = walkRateTable.getTime(i);
		}
	}

	/*
	 * タイプを算出
	 */
	int calcPeopleType()
	{
		// Random.value can return exactly 1.0, which would give index Length. The check below maps
		// that case back to 0.
		int number = (int)(Random.value * peopleParam_.Length);
		if ( number >= peoplePrefab_.Count ) {
			number = 0;
		}
		return number;
	}
	
	/// <summary>
	/// "a" maps to 0 and "b" to 1. Any other team gives -1, and createPeople then spawns nothing.
	/// </summary>
	int derefTeamType(string team)
	{
		int team_type = -1;
		if ("a" == team) {
			team_type = 0;
		} else if ("b" == team) {
			team_type = 1;
		}
		return team_type;
	}
	
	 public void createPeople(StrategyBuildingIcon exitBuilding, StrategyBuildingIcon enterBuilding, string team, float walkSpeed)
	{
		int type = calcPeopleType();
		
		int team_type = derefTeamType(team);
		if(team_type != -1) {
			// The team index selects both the prefab and the PeopleParam entry.
			GameObject object_ = (GameObject)Instantiate((GameObject)peoplePrefab_[team_type], transform.position, transform.rotation);
			StrategyPeople people = object_.GetComponent<StrategyPeople>();
			people.transform.parent = this.transform;
			people.setup(exitBuilding, enterBuilding,peopleParam_[team_type] , walkSpeed);
		}
		
	}
	 
	 public void createOutfluxOfPeople(StrategyBuildingIcon exitBuilding, StrategyBuildingIcon enterBuilding, float rate,string team)
	{
		
		GameObject object_ = (GameObject)Instantiate(peopleOutfluxObject_, transform.position, transform.rotation);
		StrategyPeopleOutflux outflux = object_.GetComponent<StrategyPeopleOutflux>();
		outflux.transform.parent = this.transform;
		
		float walkSpeed = 0.0f;
		float spawnTime = 0.0f;
		
		// The first threshold above the rate selects the speed and the interval. With the default
		// tables, rate 8 hits index 2 and gives speed 0.5 × walkSpeedRate and time 4 ×
		// timeSpeedRate. A rate under 5, or at or above the last bound, leaves spawnTime at 0.
		for(int i = 0; i < rateTbl.Length;i++) {
			if(rate < rateTbl[i]) {
				walkSpeed = rateSpeedTbl[i] * walkSpeedRate;
				spawnTime = rateTimeTbl[i] * timeSpeedRate;
				break;
			}
		}
		Debug.Log(enterBuilding + " To " + exitBuilding + " rate: " + rate + " team: " + team +" spd " + walkSpeed + " time " + spawnTime);
		// The outflux is set up only when it has a nonzero interval.
		if(spawnTime != 0) {
			outflux.setup(exitBuilding, enterBuilding,spawnTime, walkSpeed, this, team);
		}
	}
	
	/// <summary>
	/// Returns -1 when there is no building, 0 or 1 for a cell owned by team a or b, and 2
	/// otherwise. The diffs are written only when cell data exists, so otherwise the refs keep
	/// their earlier values.
	/// </summary>
	private		int	checkLinkParam(Vector2 target,ref int diff_a, ref int diff_b)
	{
		StrategyBuildingIcon building = strategy_.map_.buildingIconList_.getBuilding(target);
		if (null == building) {
			return -1;	
		}
		
		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
		
		Hashtable mapData = cache.MapData;
		string key = StrategyBuildingIcon.getGridPositionString(target);
		Hashtable cellData = (Hashtable)mapData[key];
		if (cellData != null)
		{
			string	occupied = cellData["occupied"].ToString();
			Hashtable	forceSensitive = (Hashtable)cellData["diffForceSizes"];
			// int.Parse throws if the stored diff is not an integer string.
			diff_a = int.Parse(forceSensitive["a"].ToString());
			diff_b = int.Parse(forceSensitive["b"].ToString());
			if (occupied == "a")
			 return 0; 
			if (occupied == "b")
			 return 1; 
		}
		
		return 2;
	}
	
	void	spawnPeople(Vector2 src ,Vector2 target ,int team,int forceSize)
	{
		string[] team_ = {"a","b"};
		
		StrategyBuildingIcon build_a = strategy_.map_.buildingIconList_.getBuilding(src);
		StrategyBuildingIcon build_b = strategy_.map_.buildingIconList_.getBuilding(target);
		
		if((null == build_a) || (null == build_b)) {
			return ;	
		}
		
		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
		Hashtable mapData = cache.MapData;
		string key = StrategyBuildingIcon.getGridPositionString(src);
		Hashtable cellData = (Hashtable)mapData[key];
		if (cellData != null)
		{
			Debug.Log("-----------------forceSize:" +forceSize +" maxforceSize: " +maxforceSizes[team]);
			float rate = 0;
			if(forceSize != 0) {
				// Float division: forceSize -300 with max 1000 gives rate 30. A max of 0 gives
				// infinity, which matches no threshold, so no walkers appear.
				rate = Mathf.Abs(forceSize * 100f / maxforceSizes[team]);
			}
			
			Debug.Log("-----------------People:" + key + " rate: " + rate);
			// The sign picks the direction. Negative sends walkers from src to target, and
			// positive sends them from target to src.
			if(forceSize > 0) {
				createOutfluxOfPeople(build_b, build_a,rate,team_[team]);
			} 
			if(forceSize < 0) {
				createOutfluxOfPeople(build_a, build_b,rate,team_[team]);
			} 
		}
	}
	
	private int[] maxforceSizes = new int[2];
	 
	void clear() {
		// Destroy is deferred, so the child count stays stable while this loop runs.
		for( int i = 0; i < transform.GetChildCount(); ++i ) {
			Destroy(transform.GetChild(i).gameObject);
		}
	}
	
	public void setup(Strategy strategy ) {
		clear();
		
		strategy_ = strategy;
		map_ = strategy_.map_;
		iconField_ = map_.iconField_;
		
		int chipX = 10;
		int chipY = 10;
		
		Debug.Log("people.setup!");

		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
		Hashtable hashtableBattlefield = cache.BattlefieldData;
		Hashtable maxForceSizes = (Hashtable)hashtableBattlefield["maxForceSizes"];
		
		maxforceSizes[0] = (int)(double)maxForceSizes["a"];
		maxforceSizes[1] = (int) (double)maxForceSizes["b"];
		
		Debug.Log("maxForceSizesA :" +maxforceSizes[0] + " maxForceSizesB :" +  maxforceSizes[1]);
		
		// アイコン参加者検索
		
		for (int x = 0; x < chipX;x ++) {
			for (int y = 0; y < chipY;y++) {
				Hashtable picked = iconField_.getChip(x,y);
				if (null == picked) {
					continue;
						
				}
				
				// Index 0 is the centre chip and indexes 1 to 4 are its neighbours below, above,
				// right and left.
				Vector2[] from = new Vector2[5]{
					new Vector2((float)x,(float)y),
					new Vector2((float)x,(float)y - 1),
					new Vector2((float)x,(float)y + 1),
					new Vector2((float)x + 1,(float)y),
					new Vector2((float)x - 1,(float)y)
				};
				
				// teamNum counts neighbours per owner type from 0 to 2. teamType stays 2 for
				// neighbours that were skipped.
				int[] teamNum = new int[3]{0,0,0};
				int[] teamType = new int[5]{2,2,2,2,2};
				int[][]diffForceSize= new int[2][]{new int[5],new int[5]};
				float[][] costancRate= new float[2][] {new float[5],new float[5]};
				int[] maxDiff = new int[2] {0,0};
				int diff_a = 0;
				int diff_b = 0;
				
				for(int loop = 0;loop < 5;loop++) {
					// diff_a and diff_b carry over between iterations, so a neighbour without cell
					// data records the previous cell's diffs.
					int linkTeamType = checkLinkParam(from[loop],ref diff_a,ref diff_b);
					if (-1 == linkTeamType) {
						// A centre with no building skips the whole chip. A missing neighbour is
						// only skipped.
						if(loop == 0) {
							break;
						} else {
							continue;
						}
					} else	{
						teamType[loop] = linkTeamType;
						
						if(loop != 0) {
							teamNum[linkTeamType]++;
						} else {
							Debug.Log("***** x" + x + "y" +y +" team " + linkTeamType + " diff a " + diff_a + " diff b " + diff_b);
						}
						
						diffForceSize[0][loop] = diff_a;
						diffForceSize[1][loop] = diff_b;
					}
					
				}
				
				for(int team = 0; team < 2;team++) {
					for(int loop = 1;loop < 5;loop++) {
						
						if(diffForceSize[team][0] == 0) {
							continue;
						}
						
						if(teamType[loop] != team) {
							continue;
						}
						// Only the centre's diff is used, split evenly with integer division among
						// that team's neighbours. A diff of 10 with 3 neighbours gives 3 each.
						// teamNum[team] is at least 1 here, because the matching neighbour was
						// counted.
						spawnPeople(from[0],from[loop],team,diffForceSize[team][0] / teamNum[team]);
					
				}
			}
		}
	}
	}
}
