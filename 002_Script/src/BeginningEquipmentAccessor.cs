/*
 * Reads starting equipment from beginning_equipment.json. For each key it gives resource amounts
 * and lists of characters, buildings, drafts, tactics, supports and selectable navigators, with
 * separate amount lists for buildings, drafts, tactics and supports. Resource getters return 0 for
 * a missing key, and list getters return an empty list for a missing key or field.
 */
using System.Collections.Generic;
using System.Collections;

public class BeginningEquipmentAccessor : TableAccessorCore 
{
	private const string tableFilename_g = "beginning_equipment.json";
	
	public BeginningEquipmentAccessor()
	{
		setup();
	}
	
	public void setup()
	{
		reset( tableFilename_g , "beginning_equipment" );
	}
	
	public int getGold( string key )
	{
		Hashtable table = get( key );
		if( null == table )
			return 0;
		
		return (int)table[ "gold" ];
	}
	
	public int getfood( string key )
	{
		Hashtable table = get( key );
		if( null == table )
			return 0;
		
		return (int)table[ "food" ];
	}
	
	public int getWood( string key )
	{
		Hashtable table = get( key );
		if( null == table )
			return 0;
		
		return (int)table[ "wood" ];
	}
	
	public int getIron( string key )
	{
		Hashtable table = get( key );
		if( null == table )
			return 0;
		
		return (int)table[ "iron" ];
	}
	
	public int getZeny( string key )
	{
		Hashtable table = get( key );
		if( null == table )
			return 0;
		
		return (int)table[ "zeny" ];
	}
	
	/// <summary>
	/// Copies the named array field of a row into a new list, so callers can change the result
	/// without touching the table; each element must be a string.
	/// </summary>
	private List<string> getStringList( string key , string name )
	{
		List< string > retList = new List<string >();
		
		Hashtable table = get( key );
		if( null == table )
			return retList;
		
		ArrayList values = (ArrayList)table[ name ];
		if( null == values )
			return retList;
		
		foreach( string value in values )
			retList.Add( value );
		
		return retList;
	}
	
	/// <summary>
	/// Works like getStringList, but each element is unboxed to int, so every element must be
	/// stored as a boxed int.
	/// </summary>
	private List<int> getIntList( string key , string name )
	{
		List< int > retList = new List<int >();
		
		Hashtable table = get( key );
		if( null == table )
			return retList;
		
		ArrayList values = (ArrayList)table[ name ];
		if( null == values )
			return retList;
		
		foreach( int value in values )
			retList.Add( value );
		
		return retList;
	}
	
	public List<string> getQuestCharacters( string key ) { return getStringList( key , "questCharacters" ); }
	public List<string> getAttackCharacters( string key ) { return getStringList( key , "attackCharacters" ); }
	public List<string> getDefenceCharacters( string key ) { return getStringList( key , "defenceCharacters" ); }
	
	public List<string> getBuildings( string key ) { return getStringList( key , "buildings" ); }
	/// <summary>
	/// Each amount list comes from a separate field of the same row as its name list, so entry i of
	/// getBuildingAmounts and entry i of getBuildings are read independently.
	/// </summary>
	public List<int> getBuildingAmounts( string key ) { return getIntList( key , "buildingAmounts" ); }
	
	public List<string> getDrafts( string key ) { return getStringList( key , "drafts" ); }
	public List<int> getDraftsAmounts( string key ) { return getIntList( key , "draftAmounts" ); }
	
	public List<string> getTactics( string key ) { return getStringList( key , "tactics" ); }
	public List<int> getTacticAmounts( string key ) { return getIntList( key , "tacticAmounts" ); }
	
	public List<string> getSupports( string key ) { return getStringList( key , "supports" ); }
	public List<int> getSupportsAmounts( string key ) { return getIntList( key , "supportAmounts" ); }
	
	public List<string> getSelectableNavigators( string key ){ return getStringList( key , "selectableNavigators" ); }
}
