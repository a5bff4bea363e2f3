/*
 * Reads the building_evolutions table and builds, for a building id, a table from fabric id to
 * required amount. It pairs the fabrics and amount lists by index.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 建物進化データ取得クラス
/// </summary>
public class BuildingEvolutionTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "building_evolutions.json";
	
	public BuildingEvolutionTableAccessor()
	{
		setUp();
	}
	
	public void setUp()
	{
		reset(tableFilename_g, "building_evolutions");
	}
	
	public Dictionary<string,int> getEvolutionFablics(string buildingId)
	{
		Dictionary<string, int> fabrics = new Dictionary<string, int>();
		Hashtable item = get(buildingId);
		// A missing row returns null rather than the empty dictionary built just above.
		if( item == null ){ return null; }
		
		ArrayList fabIds = (ArrayList)item["fabrics"];
		ArrayList amounts = (ArrayList)item["amount"];
		
		for(int i = 0; i < fabIds.Count; i++)
		{
			fabrics.Add( fabIds[i].ToString(), (int)(double)amounts[i] );
		}
		
		return fabrics;
	}
}
