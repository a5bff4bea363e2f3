/*
 * Loads one booster pack sheet from the sheet name plus ".json" and answers per-row queries on
 * item, group, ratio, amount and effect. setup groups rows by their group number, keeps each
 * group's keys sorted by ascending ratio and totals the ratios per group. A row's probability is
 * its ratio divided by its group's total. The weight-order methods index into those sorted lists,
 * and getRecordList flattens every row together with its group total.
 */
using System;
using System.Collections.Generic;
using System.Collections;

public class BoosterPackSheetTable : TableAccessorCore 
{
	public class Record
	{
		public string 	id;
		public string 	itemId;
		public int 		group ;
		public int 		ratio ;
		public float 	groupRatioSum;
		public int 		amount;
	}
	
	public class KeyPair<T>
	{
		public string 	key;
		public T		val;
		public KeyPair( string key , T val )
		{
			this.key = key;
			this.val = val;
		}
	}
	
	/// <summary>
	/// Maps each group number to a List of KeyPair&lt;int&gt; holding a row key and its ratio.
	/// groupSum maps each group number to its boxed int ratio total, and groupList keeps the
	/// distinct group numbers.
	/// </summary>
	private Hashtable weightSortedListHash = new Hashtable();
	private Hashtable groupSum = new Hashtable();
	private List<int> groupList = new List<int>();
	
	public BoosterPackSheetTable( string sheetName )
	{
		setup( sheetName );
	}
	
	public void setup( string sheetName )
	{
		reset( sheetName + ".json" , sheetName );
		String[] allKeys = Keys;
		
		int totalRatio = 0;
		
		foreach( String key in allKeys )
		{
			Hashtable table = get( key );
			if( null == table )
				continue;
			
			// Both values are parsed through ToString, so a whole-number value parses whether it
			// was stored as int or double, while a fractional value makes int.Parse throw.
			int ratio = int.Parse( table[ "ratio" ].ToString() );
			int group = int.Parse( table["group"].ToString() );
			
			List< KeyPair<int> > valList = null;
			if( !weightSortedListHash.ContainsKey( group ) )
			{
				valList = new List <KeyPair <int> >();
				weightSortedListHash[ group ] = valList;
				groupSum[ group ] = 0;
				groupList.Add( group );
			}
			else
				valList = (List< KeyPair<int> >)weightSortedListHash[ group ];
				
			valList.Add( new KeyPair <int> ( key , ratio ) );
			groupSum[ group ] = (int)groupSum[ group ] + ratio;
			totalRatio += ratio;
		}
		
		foreach( int key in weightSortedListHash.Keys )
		{
			List< KeyPair< int > > iter = (List< KeyPair < int > >)weightSortedListHash[ key ];
			// Sorts ascending by ratio, so order 0 in a group is its lowest-weight row. Ties keep
			// no guaranteed order because List.Sort is unstable.
			iter.Sort( (KeyPair< int > x , KeyPair< int > y ) => { return ( x.val - y.val ); } );
		}
		
		groupList.Sort();
	}
	
	private List<string> enumIds()
	{
		List<string> retList = new List<string >();
		
		String[] allKeys = Keys;
		foreach( String key in allKeys )
		{
			retList.Add( key );
		}
		
		retList.Sort();
		return retList;
	}
	
	public string getItemId( string key )
	{
		Hashtable table = get( key );
		if( null == table )
			return string.Empty;
			
		return (string)table[ "itemId"];
	}
	
	public int getGroup( string key )
	{
		Hashtable table = get( key );
		if( null == table )
			return 0;
		
		return int.Parse( table[ "group" ].ToString() );
	}
	
	public List<int> getGroupList()
	{
		// Returns the field itself, sorted ascending by setup, so changes made by callers alter
		// this table's list.
		return groupList;
	}
	
	public int getGroupSize( int group )
	{
		if( !weightSortedListHash.ContainsKey( group ) )
			return 0;
			
		return ( (List< KeyPair < int > >)weightSortedListHash[ group ] ).Count;
	}
	
	public int ratio( string key )
	{
		Hashtable table = get( key );
		if( null == table )
			return 0;
		
		return int.Parse( table[ "ratio" ].ToString() );
	}
	
	public int getAmount( string key )
	{
		Hashtable table = get( key );
		if( null == table )
			return 0;
		
		return int.Parse( table[ "amount"].ToString() );
	}
	
	public float getProbability( string key )
	{
		Hashtable table = get( key );
		if( null == table )
			return 0.0f;
		
		int val = int.Parse( table[ "ratio" ].ToString() );
		// Example: a ratio of 5 in a group whose ratios total 20 gives 0.25, and a zero total
		// returns 0.
		int allRatio = (int)groupSum[ getGroup( key ) ];
		
		if( 0 == allRatio )
			return 0.0f;
		
		return ( (float) val ) / allRatio;
	}
	
	public string getKeyFromWeightOrder( int group , int order )
	{
		// 例外
		List< KeyPair< int > > valList = (List< KeyPair< int > >)weightSortedListHash[ group ];
		// An order at or past either the sheet's Count or the group's size returns string.Empty.
		if( ( order >= Count )
			|| ( order >= valList.Count ) )
		{
			return string.Empty;
		}
		
		return valList[ order ].key;
	}
	
	public float getProbFromWeightOrder( int group , int order )
	{
		// 例外
		List< KeyPair< int > > valList = (List< KeyPair< int > >)weightSortedListHash[ group ];
		if( ( order >= Count )
			|| ( order >= valList.Count ) )
		{
			return 0.0f;
		}
		
		String key = valList[ order ].key;
		return getProbability( key );
	}
	
	public List<Record> getRecordList()
	{
		// ここだけは生成速度とかは軽視して書いてみる
		List<Record> recordList = new List<Record >();
		
		String[] allKeys = Keys;
		foreach( String key in allKeys )
		{
			Hashtable table = get( key );
			if( null == table )
				continue;
			
			Record record = new Record();
			record.id = key;
			record.itemId = (string)table[ "itemId" ];
			record.group = (int)((double)table["group"])  ;
			record.ratio = (int)((double)table[ "ratio" ]);
			record.amount = (int)((double)table[ "amount"]);
			// groupRatioSum takes the int total computed in setup, converted to float.
			record.groupRatioSum = (int)groupSum[ record.group ];
			
			recordList.Add( record );
		}
		
		return recordList;
	}
	
	public int getEffectNumber( string key )
	{
		Hashtable table = get( key );
		if( null == table )
			return 0;
		
		return (int)( (double)table[ "effect" ] );
	}
}
