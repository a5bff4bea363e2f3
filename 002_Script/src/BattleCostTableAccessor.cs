/*
 * Reads battle cost rows from battleCost.json and finds the gold, food, wood and iron cost for a
 * category, grade and level. setup groups row keys by the text of their category followed by their
 * index. getCost with a level searches that group for the first row whose range covers the level.
 * Numbers in the parsed rows are read as double and truncated to int.
 */
using System;
using System.Collections;
using System.Collections.Generic;


public class BattleCostTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "battleCost.json";
	private Dictionary< string , List< string > > keys_;
	
	public BattleCostTableAccessor()
	{
		setup();
	}
	
	public void setup()
	{
		reset( tableFilename_g , "battleCost" );
		
		// key計算
		keys_ = new Dictionary< string , List< string > >();
		
		String[] allKeys = Keys;
		foreach( String key in allKeys )
		{
			// Rows sharing a category and index land in one list in Keys order, and getCost scans
			// that list from first to last.
			string hashKey = getCategory( key ).ToString() + getIndex( key ).ToString();
			
			List< string > hashList;
			if( keys_.ContainsKey( hashKey ) )
				hashList = keys_[ hashKey ];
			else
				hashList = new List <string >();
				
			hashList.Add( key );
			
			keys_[ hashKey ] = hashList;
		}
	}
	
	private List< string > getKeys()
	{
		List< string > retKeys = new List< string >();
		
		String[] allKeys = Keys;
		foreach( String key in allKeys )
		{
			retKeys.Add( key );
		}
		
		retKeys.Sort( ( string leftKey , string rightKey ) => { return ( getIndex( leftKey ) - getIndex( rightKey ) ); } );
		
		UnityEngine.Debug.Log( retKeys.ToString() );
		return retKeys;
	}
	
	public int getCategory( string key )
	{
		Hashtable table = get( key );
		if( null == table )
			return -1;
		
		return (int)((double)table[ "category" ]);
	}
	
	public int getIndex( string key )
	{
		Hashtable table = get( key );
		if( null == table )
			return -1;
			
		return (int)((double)table[ "index" ]);
	}
	
	private string createKey( int category , int index )
	{
		// Example: category 1 and index 3 give "cost01_0003".
		return "cost" + category.ToString( "D2" ) + "_" + index.ToString( "D4" );
	}
	
	private Dictionary<string , int > getCost( string key )
	{
		Hashtable table = get( key );
		if( null == table )
			return null;
	
		Dictionary< string ,int > retDictionary = new Dictionary< string ,int >();
		retDictionary.Add( "gold" , (int)((double)table[ "gold" ]) );
		retDictionary.Add( "food" , (int)((double)table[ "food" ]) );
		retDictionary.Add( "wood" , (int)((double)table[ "wood" ]) );
		retDictionary.Add( "iron" , (int)((double)table[ "iron" ]) );
		
		return retDictionary;
	}
	
	// 見つからなければ -1を返す
	private int maxLevel( string key )
	{
		Hashtable table = get( key );
		if( null == table )
			return -1;
		
		// range holds the minimum level at position 0 and the maximum at position 1.
		ArrayList range =(ArrayList)(table[ "range" ]);
		return (int)((double)range[ 1 ]);
	}
	
	// 見つからなければ -1を返す
	private int minLevel( string key )
	{
		Hashtable table = get( key );
		if( null == table )
			return -1;
		
		ArrayList range =(ArrayList)(table[ "range" ]);
		return (int)((double)range[ 0 ]);
	}
	
	public Dictionary<string , int > getCost( int category , int grade )
	{
		string key = createKey( category , grade );
		
		return getCost( key );
	}
	
	public Dictionary<string , int > getCost( int category , int grade , int level  )
	{
		// The group key is built the same way as in setup, so grade is matched against the rows'
		// index field.
		string hashKey = category.ToString() + grade.ToString();
		if( !keys_.ContainsKey( hashKey ) )
			return null;
		
		List<string > getKeys = keys_[ hashKey ];
		string targetKey = string.Empty;
		foreach( string key in getKeys )
		{
			// A row matches when its minimum is at most level and its maximum is either negative
			// or greater than level. For example, range [1, 10] covers levels 1 through 9.
			if( minLevel( key ) > level )
				continue;
			
			int maxLimit = maxLevel( key );
			if( maxLimit < 0 )		// -1なら制限なしなので
			{
				targetKey = key;
				break;
			}
			
			if( maxLimit > level )
			{
				targetKey = key;
				break;
			}
		}
		
		return getCost( targetKey );
	}
}
