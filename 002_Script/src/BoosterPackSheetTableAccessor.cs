/*
 * Caches one BoosterPackSheetTable per sheet name and builds each table on its first request. It
 * maps a pack key to its normal or gift extra sheet through the BoosterPackTableAccessor
 * singleton.
 */
using System.Collections;

public class BoosterPackSheetTableAccessor
{
	private Hashtable tableHash = new Hashtable();
	
	public BoosterPackSheetTableAccessor()
	{
	}
	
	private BoosterPackSheetTable getLocalTable( string sheetName )
	{
		BoosterPackSheetTable retTable = null;
		
		if( !tableHash.ContainsKey( sheetName ) )
		{
			BoosterPackSheetTable table = new BoosterPackSheetTable( sheetName );
			tableHash[ sheetName ] = table;
			
			retTable = table;
		}
		else
		{
			retTable = (BoosterPackSheetTable)tableHash[ sheetName ];
		}
		
		return retTable;
	}
	
	public BoosterPackSheetTable getNormalTable( string key )
	{
		string sheetName = Singleton< BoosterPackTableAccessor >.Instance.getPackSheet( key );
		return getLocalTable( sheetName );
	}
	
	public BoosterPackSheetTable getGiftExtraTable( string key )
	{
		string sheetName = Singleton< BoosterPackTableAccessor >.Instance.getGiftExtraPack( key );
		// A sheet name of "none" or an empty name means there is no extra sheet, so null is
		// returned instead of a table.
		if( ( sheetName == "none" )
			|| ( sheetName == string.Empty ) )
		{
			return null;
		}
		else
		{
			return getLocalTable( sheetName );
		}
	}
}
