/*
 * Reads the turf_war_battlefield_catalog table. The text fields hold message keys that are
 * resolved through MessageTableAccessor. The position fields are screen coordinate pairs, which
 * are converted to world positions with the caller's camera. A missing record gives an empty
 * string or Vector3.zero.
 */
using UnityEngine;
using System.Collections;

public class TurfWarBattleFieldCatalogTableAccessor : TableAccessorCore {

	private const	string		tableFilename_g				= "turf_war_battlefield_catalog.json";
	
	public TurfWarBattleFieldCatalogTableAccessor()
	{
		setup();
	}
	
	public void setup()
	{
		reset( tableFilename_g, "turf_war_battlefield_catalog" );
	}
	
	public string getName( string key )
	{
		Hashtable hash = get( key );
		if( hash == null ) {
			return string.Empty;
		}

		string path = (string)hash["name"];

		MessageTableAccessor table = Singleton<MessageTableAccessor>.Instance;

		return table.getMessage(path);
	}
	
	public string getAge( string key )
	{
		Hashtable hash = get( key );
		if( hash == null ) {
			return string.Empty;
		}

		string path = (string)hash["age"];

		MessageTableAccessor table = Singleton<MessageTableAccessor>.Instance;

		return table.getMessage(path);
	}
	
	public string getDesc( string key )
	{
		Hashtable hash = get( key );
		if( hash == null ) {
			return string.Empty;
		}

		string path = (string)hash["desc"];

		MessageTableAccessor table = Singleton<MessageTableAccessor>.Instance;

		return table.getMessage(path);
	}
	

	private Vector3 getWorldPosition( string key, string paramKey, Camera camera, float z )
	{
		Hashtable hash = get( key );
		if( hash == null ) {
			return Vector3.zero;
		}

		Configs config = ServiceLocator<Configs>.Instance;

		// The stored value is a two-element list of doubles, x then y, in screen pixels; z comes
		// from the caller.
		ArrayList pos = (ArrayList)hash[paramKey];
		Vector3 scPos = new Vector3((float)((double)pos[0]), (float)((double)pos[1]), z );
		
		// In full screen, the stored coordinates, laid out for the configured screen size, are
		// shifted by half the extra space. For example, a screen 1280 wide with screenWidth_ 960
		// adds 160 to x.
		if( ServiceLocator<FullScreenChanger>.Instance.isFullScreen )
		{
			scPos.x += (Screen.width - config.screenWidth_) / 2.0f;
			scPos.y += (Screen.height - config.screenHeight_) / 2.0f;
		}
		var worldPos = camera.ScreenToWorldPoint(scPos);
		// Each component is truncated toward zero, and y is negated. For example, world (12.7,
		// 3.4, 5.9) becomes (12, -3, 5).
		worldPos.x = (float)System.Math.Truncate(worldPos.x);
		worldPos.y = (float)System.Math.Truncate(-worldPos.y);
		worldPos.z = (float)System.Math.Truncate(worldPos.z);
		return worldPos;
	}

	public string getLeaderIconName( string key, string team )
	{
		Hashtable hash = get( key );
		if( hash == null ) {
			return string.Empty;
		}
		
		// Any team other than "west" gets the east leader entry.
		string paramKey = (team == "west")? "westLeader" : "eastLeader";
		return (string)hash[paramKey];
	}

	public string getAssetName( string key )
	{
		Hashtable hash = get( key );
		if( hash == null ) {
			return string.Empty;
		}

		return (string)hash["assetName"];
	}

	public Vector3 getFlagPosition( string key, Camera camera, float z )
	{
		return getWorldPosition( key, "flagPos", camera, z );
	}
	public Vector3 getInformationPosition( string key, Camera camera, float z )
	{
		return getWorldPosition( key, "infoPos", camera, z );
	}

	public Vector3 getLeaderPosition( string key, Camera camera, float z  )
	{
		return getWorldPosition( key, "leaderPos", camera, z );
	}
}
