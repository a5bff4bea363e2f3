/*
 * Opens the building menu and hands the chosen draft to construction mode. The constructor clears
 * the operator's draft selection and enters menuWait, which locks input and camera swipe, fetches
 * the map's drafts over the reliable RPC queue, and opens the building window with them.
 * buildingWindowCallback stores the result, and menuWait's Execute polls it: OK sets the draft id
 * and count and switches to Construction mode, while close cancels the mode. check holds the same
 * hand-off behind a cost-empty window when action points are zero.
 */
using UnityEngine;
using System.Collections;

public class PoliticFSMConstructionMenu : PoliticFSMBase
{
	private PoliticOperator operator_ = null;
	private PoliticMapCamera camera_ = null;
	private string draftTypeId_ = null;
	private bool lastCanSwipe_ = false;
	private WindowController.WindowResult result_;
	private bool isResult_ = false;
	private PoliticButton button_;
	private bool isClosed_ = false;

	public PoliticFSMConstructionMenu( PoliticMap map )
	:
	base( map )
	{
		operator_ = map.Operator;
		camera_ = map.RenderCamera.GetComponent<PoliticMapCamera>();
		button_ = Politic.PoliticButton.GetComponent<PoliticButton>();
		isResult_ = false;
		
		operator_.SelectDraftId = null;		
		operator_.SelectDraftCount = 0;

		transition( menuWait );
	}

	public static PoliticFSMConstructionMenu create( PoliticMap map )
	{
		return new PoliticFSMConstructionMenu( map );
	}

	private int menuWait( int signal )
	{
		switch( signal ) {
		case FSMBase.Signal.Enter:
			// The swipe state is saved here and put back on Exit, so the map pans as before once
			// the menu closes.
			lastCanSwipe_ = camera_.CanSwipe;
			camera_.CanSwipe = false;

			operator_.SelectBuilding = null;			
			operator_.lockOperate();
			PoliticScriptCommand.playNavigatorVoice( NavigatorVoiceTableAccessor.VoiceScene.Select );

			ServiceLocator<RpcQueue>.Instance.reliable( ( sender ) => {

				WebApiClient client = ( WebApiClient )sender;
				client.getMapDrafts( ( result ) => {

					System.Collections.Hashtable hash = ( System.Collections.Hashtable )result;

					// Draft info is stored on UserStatus before the window opens, so
					// getDraftAmount can later read the chosen draft's count.
					Singleton<UserStatus>.Instance.setDraftInfo( hash );

					System.Collections.Hashtable param = new System.Collections.Hashtable(); 
					param.Add( "mapId", Map.MapInfo.MapId ); 
					param.Add( "buildItems", hash ); 

					ServiceLocator<WindowController>.Instance.setMaskCamera( WindowController.WindowMaskCamera.uiCamera );
					ServiceLocator<WindowController>.Instance.create( "BuildingWindow", "Building", param, true, false, false, buildingWindowCallback );
				
				});
			} );

			break;

		case FSMBase.Signal.Execute:
			if ( checkChangeMode() ) {
				break;
			}

			if ( isResult_ ) {
				if ( result_.id == WindowController.WindowResultId.ok ) {
				
					button_.changeReturnButton(true);
					operator_.SelectDraftId = result_.name;
					
					// get selected item number
					operator_.SelectDraftCount = Singleton<UserStatus>.Instance.getDraftAmount(result_.name); 
					Map.FSMUpdater.changeMode( PoliticFSMUpdater.Mode.Construction );
				} 
				else if ( ( result_.id == WindowController.WindowResultId.close ) && ( null != button_ ) ) {
					cancelNowMode();
				}
			}
			break;

		case FSMBase.Signal.Exit:
			operator_.unlockOperate();
			camera_.CanSwipe = lastCanSwipe_;
			break;

		default:
			break;
		}
		return 0;
	}

	private int check( int signal )
	{
		switch( signal ) {
		case FSMBase.Signal.Enter:
			lastCanSwipe_ = camera_.CanSwipe;
			camera_.CanSwipe = false;

			isClosed_ = false;

			UserStatus userStatus = Singleton<UserStatus>.Instance;
			// With points at zero the window is shown, and Execute moves on to construction once
			// it closes, whatever was chosen in it.
			if ( userStatus.getActionPointValue( UserStatus.politicActionPointkeyName_g ) == 0 ) {
				
				PoliticCostEmptyMsg.costEmptyWindowFromResourceName( "pp", PoliticCostEmptyMsg.ErrorType.Building, ( result ) => {
					isClosed_ = true;
				} );
			    
			}
			else {
				button_.changeReturnButton(true);
				operator_.SelectDraftId = result_.name;
				
				// get selected item number
				operator_.SelectDraftCount = Singleton<UserStatus>.Instance.getDraftAmount(result_.name); 
				Map.FSMUpdater.changeMode( PoliticFSMUpdater.Mode.Construction );
			}			

			break;

		case FSMBase.Signal.Execute:

			if ( isClosed_ ) {
				button_.changeReturnButton(true);
				operator_.SelectDraftId = result_.name;
				
				// get selected item number
				operator_.SelectDraftCount = Singleton<UserStatus>.Instance.getDraftAmount(result_.name); 
				Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Construction);
			}		

			break;

		case FSMBase.Signal.Exit:
			camera_.CanSwipe = lastCanSwipe_;
			break;

		default:
			break;
		}
		return 0;
	}

	private void buildingWindowCallback( WindowController.WindowResult result )
	{
		isResult_ = true;
		result_ = result;
	}
};
