/*
 * Shows up to ten gigantic raid boss attack log rows. Awake adds a background, and Start creates
 * ten row prefabs stacked downward. setup parses hash entries keyed by number strings, sorts them
 * by key, and writes the attacker and chain into each row's SysFontText and the damage into its
 * SpriteText, placed just after the name. Rows with no entry are blanked. Update keeps the damage
 * text aligned to the name's current pixel width every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class giganticRaidBossLogs : MonoBehaviour {
	const int logMax_ = 10;
	const int distanceL_ = 24;
	const int distanceM_ = 34;
	const int distanceH_ = 34;
	private List<GameObject> logObjs_;

	private void Awake()
	{
		buildAwakeHierarchy();
	}


	private void buildAwakeHierarchy()
	{

		GameObject logBg = ( UnityEngine.Object.Instantiate( SceneResources.load<GameObject>( "gigaLogbg" ) ) as GameObject );
		logBg.transform.parent = transform;
		logBg.transform.localPosition = new Vector3( -14f, 20f, 1f );
	}


	/// <summary>
	/// Re-runs the placement from setup each frame, so the damage text follows any later change in
	/// the name's rendered width.
	/// </summary>
	private void Update()
	{
		List<logData>	logs	= new List<logData>();

		for( int i = 0 ; i < logMax_ ; i++ ) {
			SysFontText			sysfont		= logObjs_[i].transform.FindChild( "attacker" ).GetComponent<SysFontText>();
			SpriteText			spriteText	= logObjs_[i].transform.GetComponentInChildren<SpriteText>();
			
			if( i < logObjs_.Count ) {
				spriteText.transform.localPosition	= new Vector3( sysfont.TextWidthPixels , 0f, 0f );
			}
		}
	}


	private void Start() {
		logObjs_	= new List<GameObject>();
		GameObject logPrefab	= SceneResources.load<GameObject>( "attackListLog_sp" );
		// Rows are 25 units apart, so row i sits at y = -25·i and the last row at -225.
		int distance	= distanceL_ + 1;
		for( int i = 0 ; i < logMax_ ; i++ ) {
			GameObject logObj	= ( GameObject.Instantiate( logPrefab ) as GameObject );
			logObj.transform.parent		= transform;
			logObj.transform.localPosition	= Vector3.down * distance * i;
			logObjs_.Add( logObj );
		}
	}

	public void setup( Hashtable hash ) {
		List<logData>	logs = new List<logData>();
		
		foreach( DictionaryEntry entry in hash ) {
			// Each key must parse as an int and each value must be a Hashtable, or this throws.
			logData data = new logData( int.Parse( entry.Key.ToString() ), (Hashtable)entry.Value );
			logs.Add( data );
		}
		logs.Sort( delegate( logData x, logData y ) {
			// Sorts ascending by key, so the lowest index fills the top row.
			return( x.index_ - y.index_ );
		} );
		
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		
		for( int i = 0 ; i < logMax_ ; i++ ) {
			SysFontText		sysfont		= logObjs_[i].transform.FindChild( "attacker" ).GetComponent<SysFontText>();
			SpriteText		spriteText	= logObjs_[i].transform.GetComponentInChildren<SpriteText>();
			
			if( i < logs.Count ) {
				string damageStr	= Singleton<GiganticTextLogTableAccessor>.Instance.getDamageLogMessage( logs[i].damage_ );
				string attackerText			= string.Format( msgTable.getMessage( "RAIDBOSS_MSG_GIGANTIC_LOGBASE" ),	logs[i].playerName_, logs[i].chain_ );
				// The width budget is font size times character count, e.g. size 20 and 12
				// characters give 240 pixels.
				sysfont.MaxWidthPixels	= sysfont.FontSize * attackerText.Length;
				sysfont.MaxHeightPixels		= sysfont.FontSize + 4;
				sysfont.Text			= attackerText;
				spriteText.Text			= string.Format( msgTable.getMessage( "RAIDBOSS_MSG_GIGANTIC_LOGBASE02" ), damageStr );

				spriteText.transform.localPosition		= new Vector3( sysfont.TextWidthPixels , 0f, 0f );

			} else {
				sysfont.Text		= string.Empty;
				spriteText.Text		= string.Empty;
			}
		}
	}

	/// <summary>
	/// Only index, player name, damage and chain are read when rows are filled.
	/// </summary>
	private class logData {
		public int index_;
		public string playerName_;
		public long damage_;
		public int chain_;
		public long attackTime_;
		public bool punish_;
		public logData() {
		}
		
		public logData( int index, Hashtable table ) {
			index_ = index;
			HashAccessor accessor	= new HashAccessor( table );
			playerName_			= accessor.getString( "playerName" );
			damage_				= accessor.getLong( "damage" );
			chain_				= accessor.getInt( "chain" );
			attackTime_			= accessor.getLong( "time" );
			punish_				= accessor.getBool( "punish" );
		}
	}
}
