/*
 * Shows a battle's resource costs as a row of Cost objects under this object. Each setUp overload
 * destroys the previous Cost objects, reads cost tables from the BattleCostTableAccessor
 * singleton, and hands a resource-to-amount map to createCostObjects. The array overloads first
 * sum several grade and level rows. The overload taking a real cost table pairs each real amount
 * with the summed table amount, so a differing pair also shows its difference. createCostObjects
 * skips zero amounts, sorts in gold, food, wood, iron order and spaces the objects 75 units apart
 * along x.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BattleCost : MonoBehaviour 
{
	public enum CostCategory
	{
		NormalBattle = 1 ,
		TurfWar ,
		Siege ,
	}
	
	private List<Cost> costList_;
	public List<Cost> CostList 
	{
		get 
		{
			return costList_;
		}
	}
	
	/// <summary>
	/// Sort rank for each resource key; createCostObjects orders the Cost objects by their Type
	/// through this map.
	/// </summary>
	private Dictionary< string ,int > costSortTable = new Dictionary< string ,int > 
		{ 
 			{ "gold" ,0 } 			// 資金のindex
			, { "food" ,1} 			// 兵糧のindex
			, { "wood" ,2 } 		// 資材
			, { "iron" ,3 } 		// 鉄
		};
	
	public BattleCost()
	{
		costList_ = new List<Cost>();
	}
	
	
	private void Awake () 
	{
	
	}
	
	public void setUp( CostCategory costCategory , int grade , int level )
	{
		//プロパティを初期化するメソッド呼び出し
		foreach( Cost cost in costList_ )
		{
			GameObject.Destroy( cost.gameObject );
		}
		costList_.Clear();
		
		BattleCostTableAccessor accesser = Singleton<BattleCostTableAccessor>.Instance;
		// A null table leaves the list empty, because the old objects are already destroyed by
		// then.
		Dictionary< string ,int > costTable = accesser.getCost( (int)costCategory , grade , level );
		
		if( null ==  costTable )
			return;
		
		createCostObjects( costTable );
		
	}
	
	public void setUp( CostCategory costCategory , int[] grade , int[] level )
	{
		setUp( (int)costCategory , grade , level );
	}
	
	/// <summary>
	/// Looks up one table per index, pairing grade[i] with level[i]. A lookup that fails adds null,
	/// which addDictionaryValue skips.
	/// </summary>
	private List< Dictionary< string , int > > createCostLists(  int costCategory , int[] grade , int[] level )
	{
		BattleCostTableAccessor accesser = Singleton<BattleCostTableAccessor>.Instance;
		List< Dictionary< string , int > > costTableList = new List< Dictionary< string , int > >();
		
		for( int i = 0 ;i < grade.Length ;i ++ )
		{
			costTableList.Add( accesser.getCost( costCategory ,grade[ i ] , level[ i ] ) );
		}
		
		return costTableList;
	}
	
	public void setUp( int costCategory , int[] grade , int[] level )
	{
		// Mismatched array lengths return before anything is destroyed, so the previous cost
		// display stays.
		if( grade.Length != level.Length )
			return;
			
		//プロパティを初期化するメソッド呼び出し
		foreach( Cost cost in costList_ )
		{
			GameObject.Destroy( cost.gameObject );
		}
		costList_.Clear();
		
		List< Dictionary< string ,int > > costTableList = createCostLists( costCategory , grade , level );
		Dictionary< string , int > setTable = addDictionaryValue( costTableList );
		
		createCostObjects( setTable );
	}
	
	public void setUp( int costCategory , int[] grade , int[] level , Hashtable realCostTable )
	{
		if( grade.Length != level.Length )
			return;
			
		//プロパティを初期化するメソッド呼び出し
		foreach( Cost cost in costList_ )
		{
			GameObject.Destroy( cost.gameObject );
		}
		costList_.Clear();
		
		List< Dictionary< string ,int > > costTableList = createCostLists( costCategory , grade , level );
		Dictionary< string , int > tempSetTable = addDictionaryValue( costTableList );
		
		Dictionary< string , int[] > setTable = new Dictionary< string , int[] >();
		// Only keys present in realCostTable become entries. Each pairs the real amount, read as a
		// double, with the summed table amount, or 0 when the table lacks it. Example: real gold
		// 120 and table gold 100 give {120, 100}.
		foreach( DictionaryEntry entry in realCostTable )
		{
			string entryKey = entry.Key.ToString();
			if( false == tempSetTable.ContainsKey( entryKey ) )
				setTable.Add( entryKey , new int[]{ (int)((double)entry.Value) , 0 } );
			else
				setTable.Add( entryKey , new int[] { (int)((double)entry.Value) , tempSetTable[ entryKey ] } );
		}
		
		createCostObjects( setTable );
	}
	
	private void createCostObjects( Dictionary< string , int[] > costTable )
	{
		GameObject costPrefab = SceneResources.load<GameObject>( "cost"  );
		
		foreach( KeyValuePair< string , int[] > entry in costTable )
		{
			// The first element is the amount shown, and zero skips the resource. When it differs
			// from the second, Cost.setUp also gets their difference, so {120, 100} passes 20;
			// equal pairs use the two-argument form.
			if( 0 == entry.Value[ 0 ] )
				continue;
			
			// cost 生成
			Cost cost = ( (GameObject)GameObject.Instantiate( costPrefab ) ).GetComponent<Cost>();
			
			if( entry.Value[ 0 ] != entry.Value[ 1 ] )
				cost.setUp( entry.Key , entry.Value[ 0 ] , (entry.Value[ 0 ] - entry.Value[ 1]) );
			else
				cost.setUp( entry.Key , entry.Value[ 0 ] );
			
			cost.transform.parent = transform;
			costList_.Add( cost );
			
		}
		
		// 並び順整列
		if( 1 < costList_.Count )	// ソート処理第二引数Comparisonを利用しソート
			costList_.Sort( ( Cost x,Cost y ) => { return ( costSortTable[ x.Type ] - costSortTable[ y.Type ] ); });
		
		// Positions follow the sorted order, so the object at index 2 sits at x = 150.
		for( int i = 0;i < costList_.Count;i ++ )
		{
			costList_[ i ].transform.localPosition = Vector3.right * ( i * 75 );	
		}
	}
	
	private void createCostObjects( Dictionary< string , int > costTable )
	{
		GameObject costPrefab = SceneResources.load<GameObject>( "cost"  );
		
		foreach( KeyValuePair< string , int > entry in costTable )
		{
			if( 0 == entry.Value )
				continue;
			
			// cost 生成
			Cost cost = ( (GameObject)GameObject.Instantiate( costPrefab ) ).GetComponent<Cost>();
			cost.setUp( entry.Key , entry.Value );
			cost.transform.parent = transform;
			costList_.Add( cost );
			
		}
		
		// 並び順整列
		if( 1 < costList_.Count )	// ソート処理第二引数Comparisonを利用しソート
			costList_.Sort( ( Cost x,Cost y ) => { return ( costSortTable[ x.Type ] - costSortTable[ y.Type ] ); });
		
		for( int i = 0;i < costList_.Count;i ++ )
		{
			costList_[ i ].transform.localPosition = Vector3.right * ( i * 75 );	
		}
	}
	
	/// <summary>
	/// Sums amounts per key across all tables, skipping null ones; gold 100 in one table and gold
	/// 50 in another give gold 150.
	/// </summary>
	private Dictionary< string , int > addDictionaryValue( List< Dictionary< string , int > > tables )
	{
		Dictionary< string , int > retDictionary = new Dictionary< string , int >();
			
		for( int i = 0 ;i < tables.Count ;i ++ )
		{
			if( null == tables[ i ] )
				continue;
				
			foreach( KeyValuePair< string , int > entry in tables[ i ] )
			{
				int setValue = entry.Value;
				
				if( retDictionary.ContainsKey( entry.Key ) )
				{
					setValue += retDictionary[ entry.Key ];
					retDictionary[ entry.Key ] = setValue;
				}
				else
				{
					retDictionary.Add( entry.Key , setValue );
				}
			}
		}
		
		return retDictionary;
	}
}
