/*
 * Drives placement of buildings from the selected draft as a state machine. The constructor
 * resolves the building type, caps castle and trader drafts to one, then enters traceExecute for
 * road and moat types or execute for everything else. Both placement states keep a translucent
 * preview in selectBuilding_ that follows the cursor or the camera, and they spend one draft per
 * placement until the count or the building limit runs out. When action points are short they hand
 * off to check, and a failed placement moves to errorMenu, which returns to Product mode. Road and
 * moat cells are sent in one bulk request, and their placeholders are swapped for real buildings
 * when the reply arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class PoliticFSMConstruction : PoliticFSMBase
{
	private const int constructCountLimit_g = 600;
	public PoliticBuilding lastClickBuilding_ = null;
	private PoliticOperator operator_ = null;
	private PoliticBuildingList buildingList_ = null;
	private PoliticFields fields_ = null;
	private PoliticMapCamera camera_ = null;
	private string draftTypeId_ = null;
	private string buildingTypeId_ = null;
	private bool lastCanSwipe_ = false;
	public PoliticBuilding lastBuilding_ = null;
	public PoliticBuilding selectBuilding_ = null;
	/// <summary>
	/// Tint for the preview at rest; SelectingColor_g below uses a red channel above 1 for while
	/// the user holds the preview.
	/// </summary>
	private Color SelectColor_g = new Color( 1f, 0f, 0f, 0.5f );
	private Color SelectingColor_g = new Color( 1.5f, 0f, 0f, 0.5f );
	private bool dragBuilding_ = false;
	/// <summary>
	/// Z the preview model had before it was pushed to 200; 0 means no value is stored yet, so the
	/// next execute frame saves one.
	/// </summary>
	private float backupZ_ = 0f;
	private UserStatus userStatus_ = null;
	private bool isClosed_ = false;
	private string errorSource_ = string.Empty;
	private bool isResult_ = false;
	/// <summary>
	/// Half-transparent ghost buildings that show the current road or moat trace;
	/// UpdateTraceBuilding rebuilds them.
	/// </summary>
	List<PoliticBuilding> tempBuildingTrack = new List<PoliticBuilding>();

	public PoliticFSMConstruction( PoliticMap map )
	:
	base( map ) 
	{
		operator_ = map.Operator;
		buildingList_ = map.BuildingList;
		fields_ = map.Fields;
		camera_ = map.RenderCamera.GetComponent<PoliticMapCamera>();
		buildingTypeId_ = null;
		userStatus_ = Singleton<UserStatus>.Instance;
		dragBuilding_ = false; 	

		draftTypeId_ = operator_.SelectDraftId;
		
		buildingTypeId_ = Map.DraftTable.getBuildType(draftTypeId_);
		
		// castle and trader can only be placed one at a time
		BuildingCategory categoryType = Map.BuildingTable.getCategoryType(buildingTypeId_);
		// A count of 5 on a castle draft becomes 1, so the mode ends after one placement; a count
		// of 0 is left alone.
		if ( ( categoryType == BuildingCategory.castle ) || ( categoryType == BuildingCategory.trader ) ) 
		{
			if ( operator_.SelectDraftCount >= 1 ) {
				operator_.SelectDraftCount = 1;
			}
		}
		
		// Road and moat are laid as a run of cells, so they use the trace state instead of single
		// placement.
		if ( isTraceCategory() ) 
		{
			transition( traceExecute );
		}
		else 
		{
			transition( execute );
		}
	}

	public static PoliticFSMConstruction create( PoliticMap map )
	{
		return new PoliticFSMConstruction( map );
	}

	private int execute( int signal )
	{
		switch( signal ) {
		case FSMBase.Signal.Enter:
			lockOnlyReturnSp();
			Map.BuildingList.allIconVisible( false );

			// only one castle may exist
                 if ((Map.BuildingTable.getCategoryType(buildingTypeId_) == BuildingCategory.castle) &&
                      (Map.BuildingList.getCategoryBuildingCount("castle", -1, -1) >= 1))
                 {
                     cancelNowMode();
                     break;
                 }

            // Draft and building type are read again from the operator on every entry, since Exit
            // clears both to empty.
            draftTypeId_ = operator_.SelectDraftId;
			buildingTypeId_ = Map.DraftTable.getBuildType(draftTypeId_);
       
            fields_.IsForceDraw = true;
			operator_.IsUpdateMoveBuildingInfo = true;
			createSelectBuilding( draftTypeId_, buildingTypeId_ );
			break;

		case FSMBase.Signal.Execute:
			if ( checkChangeMode() ) {
				break;
			}
			//If preceding data is invalid, you can reset: 

			if ( ( null != lastBuilding_ ) && lastBuilding_.buildingParameter.IsPlaced ) {
				lastBuilding_ = null;
			}
			Vector2 gp = fields_.getWorldToGridPosition( camera_.CursolPosition );
			if ( null == lastBuilding_ ) {
				if ( operator_.IsDecide ) {
					// Running out of action points only blocks drafts that cost them;
					// immediate-build drafts and no-resource buildings skip this check.
					if ( ( userStatus_.getActionPointValue( UserStatus.politicActionPointkeyName_g ) <= 0 ) && !Map.DraftTable.isImmediateBuild( draftTypeId_ ) && !Map.BuildingTable.isNoResourceBuilding( buildingTypeId_ ) ) {
						transition( check );
						break;
					}
					// The preview itself becomes the placed building; setSelectBuilding drops
					// selectBuilding_ on success, so it is not destroyed later.
					lastBuilding_ = selectBuilding_;
					selectBuilding_.detachCursorModel();
					errorSource_ = string.Empty;
					setSelectBuilding( draftTypeId_, buildingTypeId_, lastBuilding_.GridPosition, string.Empty );
					// A failure sets errorSource_ and has already switched to errorMenu, so no new
					// preview is made.
					if ( !string.IsNullOrEmpty( errorSource_ ) ) {
						break;
					}
					if ( Map.DraftTable.isContinueBuild( draftTypeId_ ) ) {
						createSelectBuilding( draftTypeId_, buildingTypeId_ );
					}
					else {
						--operator_.SelectDraftCount;
						// With SelectDraftCount 3, placements leave 2, 1 and 0, and the third ends
						// the mode. With a building limit of 50, a next preview is made only while
						// TotalBuildingCount is at most 48.
						if ( ( operator_.SelectDraftCount > 0  ) && ( userStatus_.TotalBuildingCount < ( userStatus_.getLimitCount( "building" ) - 1 ) ) ) {
							createSelectBuilding( draftTypeId_, buildingTypeId_ );
						}
						else {
							cancelNowMode();
						}
					}
				}
				else if ( operator_.IsGridOverClickUp || operator_.IsCancelClick ) {
					cancelNowMode();
				}
				else if ( null != selectBuilding_ ) {
					// The model is pushed to Z 200 once per preview, and its earlier Z is kept so
					// setSelectBuilding or destroySelectBuilding can restore it.
					if ( backupZ_ == 0f ) {
						backupZ_ = selectBuilding_.Model.SetPosZ( 200 );
					}

					if ( operator_.IsGridInTap2 ) {
						selectBuilding_.GridPosition = gp;
						
						selectBuilding_.changeColor( SelectColor_g, 0 );											// restore gray color
					}
					else if ( operator_.IsGridInClickSp ) {
						// A drag that starts on the preview moves the preview; swipe is locked so
						// the camera does not pan at the same time.
						if ( operator_.checkPick() ) {
							camera_.CanSwipe = false;
							dragBuilding_ = true;
							selectBuilding_.changeColor( SelectingColor_g, 0 );										// highlight while the user touches the building

						}
					}
					else if ( operator_.IsGridInDrag || operator_.IsGridOverDrag ) {
						// When the drag is not on the preview the camera pans, and the preview is
						// kept at the camera centre instead of the cursor.
						if ( !dragBuilding_ ) {
							gp = fields_.getWorldToGridPosition( camera_.CenterPosition );			            	//レイアウトカメラを移動させたときのみ反応させる
						}
						selectBuilding_.GridPosition = gp;
					}
					else if ( operator_.IsGridInClickUpSp ) {
						camera_.CanSwipe = true; 																	// release drag lock
						dragBuilding_ = false;
						selectBuilding_.changeColor( SelectColor_g, 0 );											// restore gray color
					}
				}
			}
			else {
				if ( ( null != selectBuilding_ ) && operator_.IsGridInTap2 ) {
					selectBuilding_.GridPosition = gp;
				}
			}
			break;


		case FSMBase.Signal.Exit:
			// Removes any preview still on the cursor and clears the draft, so a later entry reads
			// fresh values.
			destroySelectBuilding( draftTypeId_, buildingTypeId_ );
			draftTypeId_ = string.Empty;
			buildingTypeId_ = string.Empty;
			lastBuilding_ = null;
			operator_.IsUpdateMoveBuildingInfo = false;
			operator_.IsUpdateBuildingInfo = true;
			Map.BuildingList.allIconVisible(true);
			unlockOnlyReturnSp();
			break;

		default:
			break;
		}
		return 0;
	}

	/// <summary>
	/// Pauses placement when action points run out. It shows the cost-empty window, waits for it to
	/// close, then resumes the matching placement state if points came back, or leaves for Product
	/// mode if they are still zero.
	/// </summary>
	private int check( int signal )
	{
		switch( signal ) {
		case FSMBase.Signal.Enter:
			operator_.lockOperate();

			draftTypeId_ = operator_.SelectDraftId;
			buildingTypeId_ = Map.DraftTable.getBuildType( draftTypeId_ );

			isClosed_ = false;
			if ( ( userStatus_.getActionPointValue( UserStatus.politicActionPointkeyName_g ) == 0 ) && !Map.DraftTable.isImmediateBuild( draftTypeId_ ) && !Map.BuildingTable.isNoResourceBuilding( buildingTypeId_ ) ) {

				// The callback only flags closure; the Execute branch polls isClosed_ each frame.
				PoliticCostEmptyMsg.costEmptyWindowFromResourceName( "pp", PoliticCostEmptyMsg.ErrorType.Building, ( result ) => {
					isClosed_ = true;
				} );

			}
			else if ( isTraceCategory() ) {
				transition( traceExecute );
			}
			else {
				transition( execute );
			}
			break;

		case FSMBase.Signal.Execute:

			if ( !isClosed_ ) {
				break;
			}

			if ( userStatus_.getActionPointValue( UserStatus.politicActionPointkeyName_g ) == 0 ) {
				cancelNowMode();
				Map.FSMUpdater.changeMode( PoliticFSMUpdater.Mode.Product );
			}
			else if ( isTraceCategory() ) {
				transition( traceExecute );
			}
			else {
				transition( execute );
			}	

			break;

		case FSMBase.Signal.Exit:
			operator_.unlockOperate();			
			break;

		default:
			break;
		}
		return 0;
	}

	/// <summary>
	/// Shows the cost-empty window for the resource named in errorSource_ and plays a sound effect;
	/// once the window closes it leaves construction for Product mode.
	/// </summary>
	private int errorMenu( int signal )
	{
		switch( signal ) {
		case FSMBase.Signal.Enter:
			operator_.lockOperate();
			PoliticCostEmptyMsg.costEmptyWindowFromResourceName( errorSource_, PoliticCostEmptyMsg.ErrorType.Building, ( result ) => {
				isResult_ = true;
				} );					
						
			ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
			break;

		case FSMBase.Signal.Execute:
			if ( isResult_ ) {
				isResult_ = false;
				Map.FSMUpdater.changeMode( PoliticFSMUpdater.Mode.Product );
			}
			break;

		case FSMBase.Signal.Exit:
			operator_.unlockOperate();
			break;

		default:
			break;
		}
		return 0;
	}

	private void errMenuCallback( WindowController.WindowResult result )
	{
		isResult_ = true;
	}

	/// <summary>
	/// True for road and moat, which are placed by tracing cells rather than one building at a
	/// time.
	/// </summary>
	private bool isTraceCategory()
	{
		BuildingCategory categoryType = Map.BuildingTable.getCategoryType( buildingTypeId_ );
		return ( categoryType == BuildingCategory.road ) || ( categoryType == BuildingCategory.moat );
	}

	/// <summary>
	/// Replaces any current preview with a new one of the building type at the cursor's grid cell
	/// and registers it as the operator's selected building. With no building waiting to be placed,
	/// the new preview is moved to the cell under the camera centre so it starts in view. Always
	/// returns true.
	/// </summary>
	public bool createSelectBuilding( string draftTypeId, string buildingTypeId )
	{
		if(selectBuilding_) Object.Destroy(selectBuilding_.gameObject);
		Vector2 gp = fields_.getWorldToGridPosition(camera_.CursolPosition);
		selectBuilding_ = buildingList_.createMenuBuilding( null, buildingTypeId, gp );

		selectBuilding_.Model.IsForceHit = true;

		operator_.SelectBuilding = selectBuilding_;
		selectBuilding_.attachCursorModel();
		selectBuilding_.changeColor( SelectColor_g, 0 );	// gray while placing
		// Scaffold is shown only for drafts that are not built immediately.
		selectBuilding_.IsEnableScaffold = Map.DraftTable.isImmediateBuild( draftTypeId_ ) ? false : true;

		if ( lastBuilding_ == null ) {
			selectBuilding_.GridPosition = fields_.getWorldToGridPosition( camera_.CenterPosition );
		}
		return true;
	}

	/// <summary>
	/// Removes the preview and restores its hit flag and saved Z. Unity's Object.Destroy takes
	/// effect at the end of the frame, so the property writes after it still reach the live object.
	/// </summary>
	public bool destroySelectBuilding( string draftTypeId_, string buildingTypeId )
	{
		if ( selectBuilding_ ) {
			selectBuilding_.detachCursorModel();
			Object.Destroy( selectBuilding_.gameObject );
			selectBuilding_.Model.IsForceHit = false; 
			selectBuilding_.Model.SetPosZ( backupZ_ );

			selectBuilding_ = null;
		}
		operator_.SelectBuilding = null;

		return true;
	}

	/// <summary>
	/// Builds the preview where it stands: immediate drafts are completed at gridPos at once, and
	/// others are put on the field to build over time. Success turns the preview white, hides the
	/// model of connecting chip types and releases it from selectBuilding_. Failure records the
	/// missing resource in errorSource_, or "pp" for other errors, and switches to errorMenu.
	/// Either way the camera may swipe again and any drag ends.
	/// </summary>
	public void setSelectBuilding( string draftTypeId, string buildingTypeId, Vector2 gridPos, string uniqueId )
	{
		if ( !selectBuilding_ ) {
			return;
		}

		PoliticBuilding.ErrorType errorType = PoliticBuilding.ErrorType.Success;

		if ( Map.DraftTable.isImmediateBuild( draftTypeId ) ) {
			selectBuilding_.GridPosition = gridPos;
			errorType = selectBuilding_.buildAndComplete( draftTypeId_ );
		}
		else {
			errorType = selectBuilding_.buildOnField( draftTypeId_ );
		}
		selectBuilding_.Model.IsForceHit = false;
		selectBuilding_.Model.SetPosZ( backupZ_ );
		// Cleared so the next preview records its own Z.
		backupZ_ = 0f;
		if ( errorType == PoliticBuilding.ErrorType.Success ) {
			if ( selectBuilding_.ConnectChipType != BuildingsTableAccessor.ConnectChipType.none ) {
				selectBuilding_.Model.IsVisible = false;
			}

			selectBuilding_.changeColor( Color.white, 0 );

			selectBuilding_ = null;
		}
		else {
			if ( errorType == PoliticBuilding.ErrorType.lackOfCosts ) {
				errorSource_ = selectBuilding_.emptySufficeBuildCosts;
			}
			else {
				errorSource_ = "pp";
			}

			transition( errorMenu );
		}
		camera_.CanSwipe = true;
		dragBuilding_ = false;
	}

	/// <summary>
	/// Trace placement for road and moat. Each frame it collects the traced cells and refreshes the
	/// ghost track; when cells come back it checks action points and submits them all in one bulk
	/// build.
	/// </summary>
	private int traceExecute( int signal )
	{
		switch( signal ) {
			case FSMBase.Signal.Enter:
				lockOnlyReturn();
				Map.BuildingList.allIconVisible( false );
	
				// only one castle may exist
                 if (Map.BuildingTable.getCategoryType(buildingTypeId_) == BuildingCategory.castle && (Map.BuildingList.getCategoryBuildingCount("castle", -1, -1) >= 1))
                 {
                     cancelNowMode();
                     break;
                 }
                 
				draftTypeId_ = operator_.SelectDraftId;
				buildingTypeId_ = Map.DraftTable.getBuildType(draftTypeId_);
       
				fields_.IsForceDraw = true;
				operator_.IsUpdateBuildingInfo = false;
				operator_.IsUpdateMoveBuildingInfo = true;
				createSelectBuilding( draftTypeId_, buildingTypeId_ );
				break;

			case FSMBase.Signal.Execute:
				if ( checkChangeMode() ) {
					break;
				}
				//If preceding data is invalid, you can reset: 
				if ( ( null != lastBuilding_ ) && lastBuilding_.buildingParameter.IsPlaced ) {
					lastBuilding_ = null;
				}
				Vector2 gp = fields_.getWorldToGridPosition( camera_.CursolPosition );
				if ( null == lastBuilding_ ) {
					// The camera scrolls unless the operator reports a continuous build drag,
					// which also fills gridPosList with the cells to build.
					camera_.IsScrolling = true;
					HashSet<Vector2> gridPosList = new HashSet<Vector2>();
					if( operator_.IsMouseContinuousBuild( gridPosList ) ) {
						camera_.IsScrolling = false;
					}
					UpdateTraceBuilding( draftTypeId_, buildingTypeId_ );

					if ( gridPosList.Count != 0 ) {

						// Unlike single placement, there is no immediate-build exception in this
						// action point check.
						if ( ( userStatus_.getActionPointValue( UserStatus.politicActionPointkeyName_g ) <= 0 ) && !Map.BuildingTable.isNoResourceBuilding( buildingTypeId_ ) ) {
 							transition( check );
							break;
						}
						setSerialSelectBuilding( draftTypeId_, buildingTypeId_, gridPosList, string.Empty );
						if ( Map.DraftTable.isContinueBuild( draftTypeId_ ) ) {
						}
						else {
							// One draft is spent per cell: with SelectDraftCount 10 and 4 traced
							// cells, 6 remain and tracing goes on, while a trace of 10 or more
							// reaches 0 or below and ends the mode. Continue-build drafts keep
							// tracing without spending drafts.
							operator_.SelectDraftCount -= gridPosList.Count;
							if ( ( operator_.SelectDraftCount > 0 ) && ( userStatus_.TotalBuildingCount < ( userStatus_.getLimitCount( "building" ) - 1 ) ) ) {
							}
							else {
								cancelNowMode();
							}
						}
					}
					else if ( operator_.IsGridOverClickUp || operator_.IsCancelClick ) {
						cancelNowMode();
					}
					else if ( null != selectBuilding_ ) {
						selectBuilding_.GridPosition = gp;
					}
					gridPosList.Clear();
				}
				else {
					if ( null != selectBuilding_ ) {
						selectBuilding_.GridPosition = gp;
					}
				}
				break;

			case FSMBase.Signal.Exit:
				destroySelectBuilding( draftTypeId_, buildingTypeId_ );
				draftTypeId_ = string.Empty;
				buildingTypeId_ = string.Empty;
				lastBuilding_ = null;
				operator_.IsUpdateMoveBuildingInfo = false;
				operator_.IsUpdateBuildingInfo = true;
				Map.BuildingList.allIconVisible(true);
				unlockOnlyReturn();
				break;

			default:
				break;
		}
		return 0;
	}

	/// <summary>
	/// Rebuilds the ghost track only when the operator reports that the traced cell count differs
	/// from the number of ghosts shown. All old ghosts are destroyed and one half-transparent
	/// building is made per cell. Always returns true.
	/// </summary>
	private bool UpdateTraceBuilding( string draftTypeId, string buildingTypeId )
	{
		HashSet<Vector2> gridPosList = new HashSet<Vector2>();
		if ( operator_.GetTrackIfSizeChange( tempBuildingTrack.Count, gridPosList ) ) {
			foreach( PoliticBuilding tempBuilding in tempBuildingTrack ) {
				Object.Destroy( tempBuilding.gameObject );
			}			
			tempBuildingTrack.Clear();
			
			foreach( Vector2 gridPos in gridPosList ) {
				PoliticBuilding tempBuilding = buildingList_.createMenuBuilding( null, buildingTypeId, gridPos );
				tempBuilding.changeColor( new Color( 1f, 1f, 1f, 0.5f ), 0f );
				tempBuilding.IsEnableScaffold = Map.DraftTable.isImmediateBuild( draftTypeId_ ) ? false : true;
				tempBuildingTrack.Add( tempBuilding );
			}
		}
		return true;
	}

	/// <summary>
	/// Makes a placeholder building with a waiting icon on each cell, marks those cells with a
	/// dummy chip, and queues one reliable bulk build request with the coordinates. Placeholders
	/// are keyed "x:&lt;x&gt;y:&lt;y&gt;", so cell (3, 5) becomes "x:3y:5"; whole-number floats and
	/// ints print the same, which lets the reply's integer coordinates find them.
	/// </summary>
	public void setSerialSelectBuilding( string draftTypeId, string buildingTypeId, HashSet<Vector2> gridPosList, string uniqueId )
	{
		System.Collections.Hashtable serialList = new System.Collections.Hashtable();
		serialList.Clear();

		System.Collections.ArrayList coordsList = new System.Collections.ArrayList();
		coordsList.Clear();

		foreach( Vector2 gridPos in gridPosList ) {

			System.Collections.ArrayList tempCoord = new System.Collections.ArrayList();
			tempCoord.Add( gridPos.x );
			tempCoord.Add( gridPos.y );
			coordsList.Add( tempCoord );

			PoliticBuilding tempBuilding = buildingList_.createMenuBuilding( null, buildingTypeId, gridPos );
			tempBuilding.IsEnableScaffold = Map.DraftTable.isImmediateBuild( draftTypeId_ ) ? false : true;
			tempBuilding.beginWaitingIcon();

			string key = "x:" + gridPos.x.ToString() + "y:" + gridPos.y.ToString();
			serialList.Add( key, tempBuilding );

			Map.Fields.setChipDummy( buildingTypeId, gridPos );
		}		
		
		// The reply is handled later in the queue's callback, after this method has returned.
		ServiceLocator<RpcQueue>.Instance.reliable( ( sender ) => {
			WebApiClient client = (WebApiClient)sender;
			client.submitBulkBuildAndComplete(draftTypeId, coordsList, ( result ) => {

				System.Collections.Hashtable hash = (System.Collections.Hashtable)result;
				UserStatus.updateKokudaka( hash );
				System.Collections.Hashtable buildingTable = (System.Collections.Hashtable)hash[ "buildings" ];
				System.Collections.Hashtable autoProduceTable = (System.Collections.Hashtable)hash[ "autoProducings" ];
				System.Collections.Hashtable originCoordTable = (System.Collections.Hashtable)hash[ "originCoords" ];

				// Without both tables nothing is converted, and the placeholders keep their
				// waiting icons.
				if ( ( null == buildingTable ) || ( null == autoProduceTable ) ) {
					Debug.LogError( "buildingTable or autoProduceTable == null" );
				} else {
					foreach( System.Collections.DictionaryEntry obj in buildingTable ) {
						string buildingId = obj.Key.ToString();

						System.Collections.Hashtable tempCoordTable = (System.Collections.Hashtable)originCoordTable[buildingId];
						// Coordinates arrive as boxed doubles under keys "0" and "1" and must be
						// unboxed as double before the int cast.
						int tempCoordX = (int)(double)tempCoordTable[ "0" ];	//target building coordinate x
						int tempCoordY = (int)(double)tempCoordTable[ "1" ];	//target building coordinate y
						Vector2 tempCoord = new Vector2( tempCoordX, tempCoordY );
						string tempCoordStr = "x:" + tempCoordX.ToString() + "y:" + tempCoordY.ToString();
				
						// Buildings reported for cells that were not requested here are skipped.
						if ( !serialList.ContainsKey( tempCoordStr ) ) { continue; }

						PoliticBuilding tempBuilding = (PoliticBuilding)serialList[ tempCoordStr ];
						tempBuilding.endWaitingIcon(()=>{});
						
						System.Collections.Hashtable tableParam = (System.Collections.Hashtable)buildingTable[ buildingId ];
						System.Collections.Hashtable profitHash = (System.Collections.Hashtable)autoProduceTable[ buildingId ];
						PoliticBuildingParameter param = new PoliticBuildingParameter( buildingId, tableParam, null, profitHash );

						// The placeholder is turned into the real building with the server's
						// parameters, then registered and written into the field grid.
						PoliticBuilding b = Map.BuildingList.createBuilding( tempBuilding, param, tempCoord, true );
						b.transform.parent = Map.BuildingList.transform;
						Map.BuildingList.regist( b );
						if ( !Map.Fields.setChip( b, b.GridPosition, b.GridSize, true ) ) {
							Debug.LogError( "error: Fields.setChip faild" );
						}
						b.changeColor( new Color( 1f, 1f, 1f, 1f ), 0 );
						serialList.Remove( tempCoordStr );
					}
					// Any placeholder the reply did not cover has its waiting icon ended.
					foreach( PoliticBuilding building in serialList.Values ) {
						building.endWaitingIcon( () => { } );
					}
					serialList.Clear();
				}
			});
		});
	}
}
