/*
 * Shows the errantry entry window for the building the operator has selected and returns to
 * Product mode once that window closes, keeping operator input locked while it is open. The
 * window's sheet comes from the errantry table, looked up by the building's type and the map id.
 */
using UnityEngine;
using System.Collections;

public class PoliticFSMErrantryEntry : PoliticFSMBase
{
	private bool isQuit_ = false;
	private BuildingErrantryTableAccessor beTable_ = null;

	public PoliticFSMErrantryEntry( PoliticMap map )
	:
	base( map ) 
	{
		beTable_ = Singleton<BuildingErrantryTableAccessor>.Instance;
		transition( waitMenu );
	}

	public static PoliticFSMErrantryEntry create( PoliticMap map )
	{
		return new PoliticFSMErrantryEntry( map );
	}

	private int waitMenu( int signal )
	{
		switch( signal ) {
		case FSMBase.Signal.Enter:
			Map.Operator.lockOperate();
			isQuit_ = false;
			ServiceLocator<WindowController>.Instance.setMaskCamera( WindowController.WindowMaskCamera.uiCamera );

			System.Collections.Hashtable parameter = new System.Collections.Hashtable();
			// Operator.SelectBuilding must be set before this mode starts; its type and id fill
			// the window's parameters.
			string sheetName = beTable_.getSheetName( Map.Operator.SelectBuilding.BuildingTypeId, Map.MapInfo.MapId );
			parameter.Add( "mapId", Map.MapInfo.MapId );
			parameter.Add( "buildingId", Map.Operator.SelectBuilding.BuildingId );
			parameter.Add( "sheet", sheetName );
			ServiceLocator<WindowController>.Instance.create( "PoliticErrantryEntryWindow", "ErrantryWindow", parameter, true, false, false, ( result ) => {
				isQuit_ = true;
			} );
			break;
		case FSMBase.Signal.Execute:
			if ( isQuit_ ) {
				Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
			}
			break;
		case FSMBase.Signal.Exit:
			Map.Operator.unlockOperate();
			break;
		default:
			break;
		}
		return 0;
	}
};
