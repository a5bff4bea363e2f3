/*
 * Reads the turf_war_battlefield table, whose records point to catalog ids. It also maps a catalog
 * id back to the key of the field that uses it.
 */
using UnityEngine;
using System.Collections;

public class TurfWarBattleFieldTableAccessor : TableAccessorCore {
	
	private const	string		tableFilename_g				= "turf_war_battlefield.json";
	
	public TurfWarBattleFieldTableAccessor()
	{
		setup();
	}
	
	public void setup()
	{
		reset( tableFilename_g, "turf_war_battlefield" );
	}
	
	public string getCatalogId( string key )
	{
		Hashtable hash = get( key );
		if( hash == null ) {
			return string.Empty;
		}

		return (string)hash["catalogId"];
	}

	public string getFieldIdFromCatalogue( string catalogueId )
	{
		// Scans every key in order and returns the first one whose catalog id matches, or an empty
		// string when none does.
		string[] keyNames = Keys;
		foreach( string key in keyNames ) {
			string id = getCatalogId(key);
			if( id == catalogueId ) {
				return key;
			}
		}
		return string.Empty;
	}

	public bool getMoveBattleField( string catalogueId )
	{
		string key = getFieldIdFromCatalogue(catalogueId);
		Hashtable hash = get( key );
		// When no field matches or the key has no record, the result is false.
		if( hash == null ) {
			return false;
		}
		return (bool)hash["moveBattleField"];
	}
}
