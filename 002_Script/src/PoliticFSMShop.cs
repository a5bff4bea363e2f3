/*
 * Runs the shop mode with one state, menuWait. Enter saves and disables camera swipe, locks
 * operation and queues a request for draft shop items. In that request's response it fetches the
 * map's drafts, merges both with the map id, and opens the shop window. The window callback stores
 * the result, and Execute acts on it: buy-to-build switches to construction mode with the chosen
 * draft, while ok or close cancels the mode. Exit unlocks operation and restores the saved swipe
 * setting.
 */
using UnityEngine;
using System.Collections;

public class PoliticFSMShop : PoliticFSMBase
{
	private PoliticOperator operator_ = null;
	private PoliticMapCamera camera_ = null;
	/// <summary>
	/// Swipe state at Enter, restored on Exit so leaving the shop does not leave swiping disabled.
	/// </summary>
	private bool lastCanSwipe = false;

	private WindowController.WindowResult result_ ;
	private bool isResult_ = false;

	private Hashtable shopItem_;

	// --- コンストラクタ ---
	public PoliticFSMShop( PoliticMap map ) : base( map )
	{
		operator_ = map.Operator;
		camera_ = map.RenderCamera.GetComponent< PoliticMapCamera >();
		isResult_ = false;
		transition( new FSMBase.State( menuWait ) );
	}
	
	
	// --- 静的コンストラクタ ---
	public static PoliticFSMShop create( PoliticMap map )
	{
		return new PoliticFSMShop( map );
	}
	
	
	private int menuWait( int signal )
	{
		switch( signal )
		{
			case FSMBase.Signal.Enter:
			lastCanSwipe = camera_.CanSwipe;
			camera_.CanSwipe = false;
			operator_.SelectBuilding = null;
			operator_.lockOperate();
			
			// The drafts request starts only inside the shop-items response, so the window opens
			// only after both responses arrive.
			ServiceLocator< RpcQueue >.Instance.reliable( 
			delegate( object sender )
			{
				WebApiClient client = ( WebApiClient )sender;
				client.getShopItems( "draft" ,
				delegate( object result )
	            {
						shopItem_ = ( Hashtable)result;
						
						client.getMapDrafts( 
						delegate( object result2 )
			            {
								Hashtable draftList = (Hashtable)result2;
								
								// Hashtable.Add throws if the shop-items response already holds a
								// DraftList or mapId key.
								shopItem_.Add("DraftList" , draftList );
								shopItem_.Add("mapId" , Map.MapInfo.MapId );

								ServiceLocator< WindowController >.Instance.setMaskCamera(WindowController.WindowMaskCamera.uiCamera);
								ServiceLocator< WindowController >.Instance.create("ShopWindow" , "Shop" ,shopItem_ , 
									true, false, false, buildingWindowCallback
								);
						});
				});			
			});
			break;
			
			
			case FSMBase.Signal.Execute:
			if( checkChangeMode() ) break;
			if( isResult_ )
			{
				PoliticButton politicButton = Politic.PoliticButton.GetComponent< PoliticButton >();
				
				switch( result_.id )
                 {
                    // The draft name and count are set on the operator before changeMode.
                    case WindowController.WindowResultId.buyToBuild :
						politicButton.changeReturnButton(true);
						operator_.SelectDraftId = result_.name;
						operator_.SelectDraftCount = result_.num;
						Map.FSMUpdater.changeMode( PoliticFSMUpdater.Mode.Construction );
						break;

					case WindowController.WindowResultId.ok :
						cancelNowMode();
						break;
						
					case WindowController.WindowResultId.close :
						// close cancels the mode only when the PoliticButton component was found.
						if(null != politicButton )
						{
								cancelNowMode();
						}
						break;
				}
			}
			break;
			
			
			case FSMBase.Signal.Exit:
			operator_.unlockOperate();
			camera_.CanSwipe = lastCanSwipe;
			break;
		}
		
		return 0;
	}
	
	
	private void buildingWindowCallback( WindowController.WindowResult result )
	{
		isResult_ = true;
		result_ = result;
	}
}
