/*
 * Collects errantry rewards from the server and plays a result script before returning to Product
 * mode. recieveErrantry sends MapId, loads any catalog sheet, totals rewards across all results
 * and stores them through PoliticErrantryRewardMenu's static setup. waitScript then runs the
 * script with the map id and the raw results. The reward menu class reads that static response
 * when calcReward runs and builds the reward window from it, and finish clears it.
 */
using UnityEngine;
using System.Collections;

class PoliticErrantryRewardMenu
{
	/// <summary>
	/// Static and shared by all instances: setup sets it, calcReward reads it, and finish clears
	/// it.
	/// </summary>
	public static System.Collections.Hashtable response_ = null;

	public static int mapId_ = 0;
	//hashtable : rewardHash, toInboxHash
	private System.Collections.Hashtable rewardHash_;
	private System.Collections.Hashtable toInboxHash_;

	public static void setup( int mapId, System.Collections.Hashtable response )
	{
		mapId_ = mapId;
		response_ = response;
	}

	~PoliticErrantryRewardMenu() { }

	public static void finish()
	{
		mapId_ = 0;
		response_ = null;
	}

	public void calcReward()
	{
		if ( response_ == null ) {
			return;
		}

		rewardHash_ = response_;

		if ( rewardHash_ == null ) {
			rewardHash_ = new System.Collections.Hashtable();
		}

		// Only rewards are shown; nothing is passed to the inbox.
		toInboxHash_ = null;
	}

	public GameObject createRewardMenu( string msg0 )
	{
		string message = Singleton<PoliticMessageTableAccessor>.Instance.getMessage( msg0 );
		GameObject rw = RewardMenu.create( message, rewardHash_, toInboxHash_, () => {} );
		if ( null == rw) {
			return null;
		}
		rw.transform.localPosition = new Vector3( 19900.0f, 19970.0f, 20200.0f );
		return rw;
	}
}

public class PoliticFSMErrantryReward : PoliticFSMBase
{
	/// <summary>
	/// Static, so it must be set before this mode starts; the reply handler sends it to the server.
	/// </summary>
	public static int MapId { get; set; }

	private UserStatus userStatus_ = null;
	private System.Collections.Hashtable resultHash_;
	private bool isQuit_ = false;

	public PoliticFSMErrantryReward( PoliticMap map )
	:
	base( map )
	{
		userStatus_ = Singleton<UserStatus>.Instance;
		transition( recieveErrantry );
	}

	public static PoliticFSMErrantryReward create( PoliticMap map )
	{
		return new PoliticFSMErrantryReward( map );
	}

	/// <summary>
	/// Sums every result's "reward" table per key. For example, rewards {a: 100} and {a: 50, b: 3}
	/// give {a: 150, b: 3}, and a hash without "results" gives an empty table. Values must be boxed
	/// doubles, or the casts throw.
	/// </summary>
	private System.Collections.Hashtable createRewardAll( System.Collections.Hashtable hash )
	{
		System.Collections.Hashtable itemList = new System.Collections.Hashtable();
		if ( !hash.ContainsKey( "results" ) ) {
			return itemList;
		}
		System.Collections.Hashtable results = (System.Collections.Hashtable)hash[ "results" ];
		foreach( System.Collections.Hashtable result in results.Values ) {
			if ( !result.ContainsKey( "reward" ) ) {
				continue;
			}
			System.Collections.Hashtable rewardHash = (System.Collections.Hashtable)result[ "reward" ];
			foreach( string key in rewardHash.Keys ) {
				if ( itemList.ContainsKey( key ) ) {
					double add = (double)itemList[ key ];
					add += (double)rewardHash[ key ];
					itemList[ key ] = add;
				}
				else {
					itemList[ key ] = (double)rewardHash[ key ];
				}
			}
		}
		return itemList;
	}

	private int recieveErrantry( int signal )
	{
		switch( signal ) {
		case FSMBase.Signal.Enter:
			Map.Operator.lockOperate();

			isQuit_ = false;
			Debug.Log("recieve errantry WEB API");
			ServiceLocator<RpcQueue>.Instance.reliable( ( sender ) => {
				WebApiClient client = (WebApiClient)sender;
				client.recieveErrantry( MapId, ( result ) => {
			
					resultHash_ = (System.Collections.Hashtable)result;
					if(resultHash_.ContainsKey("catalog")) {
						string sheet = (string)resultHash_["catalog"];
						Singleton<ErrantryTableAccessor>.Instance.setup(sheet);
					}
					PoliticErrantryRewardMenu.setup( MapId, createRewardAll( resultHash_ ) );
					userStatus_.getTravel( MapId ).init();
					userStatus_.ErrantryTimes += 1;
					// Set last, so Execute moves to waitScript only after the reward data and user
					// status are updated.
					isQuit_ = true;
				});
			});
			break;

		case FSMBase.Signal.Execute:
			if ( isQuit_ ) {
				transition( waitScript );
			}
			break;

		case FSMBase.Signal.Exit:
			Map.Operator.unlockOperate();
			break;

		default:
			break;
		}
		return 0;
	}

	private int waitScript( int signal )
	{
		switch( signal ) {
		case FSMBase.Signal.Enter:
			System.Collections.Hashtable args = new System.Collections.Hashtable();
			args[ "mapId" ] = MapId;
			args[ "results" ] = resultHash_;

			Map.Operator.lockOperate();
			isQuit_ = false;

			// The script's end callback flags completion; Exit ends the script and unlocks input.
			startScript( "scr2_000007_01", args, () => { isQuit_ = true; } );
			
			break;

		case FSMBase.Signal.Execute:
			if ( isQuit_ ) {
				Map.FSMUpdater.changeMode( PoliticFSMUpdater.Mode.Product );
			}
			break;

		case FSMBase.Signal.Exit:
			endScript();
			Map.Operator.unlockOperate();
			break;

		default:
			break;
		}
		return 0;
	}	
};
