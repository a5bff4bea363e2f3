/*
 * Looks up quest reward rows in per-battle JSON tables. A reward key is cut down to a table name,
 * that Table is loaded once and cached in tableHash, and the numbered reward columns of the key's
 * row are copied into a RewardData.
 */
using System;
using System.Collections;

public class QuestRewardTableAccessor
{
	Hashtable tableHash	= new Hashtable();
	
	public RewardTableAccessor.RewardData getReward ( string key , int no )
	{
		var splitKey = key.Split('_');
		// Only the first three '_' segments are kept, so key "a_b_c_d" reads table "a_b_c_reward".
		// A key with fewer than three segments throws here.
		var battleKey = splitKey[0] + "_" + splitKey[1] + "_" + splitKey[2] + "_reward"; 
		
		Table table	= null;
		if( !tableHash.ContainsKey( battleKey ) )
		{
			table	= new Table ( battleKey );
			tableHash[ battleKey ]	= table;
		}
		else
		{
			table	= tableHash[ battleKey ] as Table;
		}
		
		if( table == null ) return new RewardTableAccessor.RewardData();
		
		return table.getReward ( key , no );
	}
	
	public class Table : TableAccessorCore
	{
		public Table ( string tableName )
		{
			reset ( tableName + ".json" , tableName );
		}
		
		public RewardTableAccessor.RewardData getReward( string key , int no )
		{
			// Column names carry the slot number, so no = 2 reads group2, ratio2min, itemId2,
			// count2max and so on. Each column must exist with the type its cast expects.
			var group = "group"+no;
			var min	  = "ratio"+no+"min";
			var max   = "ratio"+no+"max";
			var id    = "itemId"+no;
			var cmin  = "count"+no+"min";
			var cmax  = "count"+no+"max";
			
			var hash  = get( key );

			var data  = new RewardTableAccessor.RewardData();
		
			data.grp      = (string)hash[ group ];
			data.ratioMin = (int)hash[ min ];
			data.ratioMax = (int)hash[ max ];
			data.itemId   = (string)hash[ id ];
			data.countMin = (int)hash[ cmin ];
			data.countMax = (int)hash[ cmax ];
			
			return data;
		}
	};
}
