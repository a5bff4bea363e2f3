/*
 * Runs the relocate mode. start waits for a tap on a building, then relocate lifts it off the
 * field grid and moves it with the cursor or camera center. decide commits the move and cancel
 * puts it back. pushStockInfo on relocate Enter frees the building's cells and records its grid
 * position and visibility. On decide, decideInfo writes the cells at the new position and nulls
 * lastSelectBuilding_, so popStockInfo in relocate's Exit returns early. On cancel, popStockInfo
 * restores the old cells and position. checkChangeMode2 wraps checkChangeMode for every state
 * here.
 */
using UnityEngine;
using System.Collections;

public class PoliticFSMRelocate : PoliticFSMBase
{
	private PoliticOperator operator_ = null;
	private PoliticFields fields_;
	private PoliticBuildingList buildingList_;
	private PoliticMapCamera camera_;
	/// <summary>
	/// Receives each building committed by decideInfo; it is emptied only in the finalizer.
	/// </summary>
	private ArrayList list_;

	private bool lastVisible_ = false;
	private Vector2 lastGridPos_ = new Vector2( 0.0F, 0.0F );
	private PoliticBuilding lastSelectBuilding_ = null;

	/// <summary>
	/// selectColor_ marks a lifted building; SelectingColor_g marks it while it is held for
	/// dragging.
	/// </summary>
	private Color selectColor_ = new Color( 1.0F, 0.0F, 0.0F, 0.5F );
	private Color SelectingColor_g = new Color( 1.5F, 0.0F, 0.0F, 0.5F );
	/// <summary>
	/// Seconds since relocate Enter; decide and cancel are ignored until it reaches 0.5.
	/// </summary>
	private float waitTimer_;
	private bool dragBuilding_;
	/// <summary>
	/// The z value returned by SetPosZ(200F) when a building is lifted, restored by popStockInfo or
	/// decideInfo.
	/// </summary>
	private float backupZ_;

	/// <summary>
	/// Set by the first committed move and never cleared, so any later mode change from this
	/// instance sends positions to the server.
	/// </summary>
	private bool isRelocate_;
	private bool isResult_;


	private PoliticFSMRelocate( PoliticMap map ) : base( map )
	{
		operator_ = map.Operator;
		fields_ = map.Fields;
		buildingList_ = map.BuildingList;
		camera_ = map.RenderCamera.GetComponent< PoliticMapCamera >();
		list_ = new ArrayList();
		dragBuilding_ = false;
		// Field drawing is forced for the whole mode and turned off when the mode changes.
		fields_.IsForceDraw = true;
		isRelocate_ = false;
		transition( new FSMBase.State( start ) );
	}


	public static PoliticFSMRelocate create( PoliticMap map )
	{
		return new PoliticFSMRelocate( map );
	}


	/// <summary>
	/// Empties and drops the list of committed buildings.
	/// </summary>
	~PoliticFSMRelocate()
	{
		if( null != list_ )
		{
			list_.Clear();
			list_ = null;
		}		
	}


	// --- ステート ---
	private int start( int signal )
	{
		switch( signal )
		{
			case FSMBase.Signal.Enter:
			operator_.SelectBuilding = null;
			// Paired with unlockOnlyReturnSp in Exit; icons are hidden while waiting for a tap.
			lockOnlyReturnSp();
			Map.BuildingList.allIconVisible( false );
			break;


			case FSMBase.Signal.Execute:
			if( checkChangeMode2() ) break;

			// Needs a tap that is not a drag-over, on a remembered building that is not frozen. A
			// water-trading building shows a warning, and an event building is ignored with no
			// transition.
			if( operator_.IsGridInTap && !operator_.IsGridOverDrag && ( lastSelectBuilding_ ) && ( !lastSelectBuilding_.IsFreezing ))
			{
				if(lastSelectBuilding_.IsWaterTrading)
				{
					transition( new FSMBase.State( menuWaterTradeWarning ) );
				}
				else if ( !lastSelectBuilding_.IsEvent )
				{
					lastSelectBuilding_.Model.IsForceHit = true;
					lastSelectBuilding_.changeColor( selectColor_, 0.0F );
					// SetPosZ returns the previous z, which is kept so it can be restored later.
					backupZ_ = lastSelectBuilding_.Model.SetPosZ( 200F );
					transition( new FSMBase.State( relocate ) );
				}
			}
			else
			{
				// With no qualifying tap, the pointed building is tracked so the next tap acts on
				// it.
				if( lastSelectBuilding_ != operator_.PointingBuilding)
				{
					lastSelectBuilding_ = operator_.PointingBuilding;
				}
			}
			break;


			case FSMBase.Signal.Exit:
			Map.BuildingList.allIconVisible( true );
			unlockOnlyReturnSp();
			break;
		}

		return 0;
	}


	// 再配置ステート
	private int relocate( int signal )
	{
		switch( signal )
		{
			case FSMBase.Signal.Enter:
			operator_.initWaitTimer();
			pushStockInfo();
			Map.BuildingList.allIconVisible( false );
			operator_.IsUpdateMoveBuildingInfo = true;
			operator_.SelectBuilding = lastSelectBuilding_;
			operator_.SelectBuilding.changeColor( selectColor_, 0.0F );
			operator_.SelectBuilding.attachCursorModel();
			lockOnlyReturnSp();
			waitTimer_ = 0;
			break;


			case FSMBase.Signal.Execute:
			// The timer advances before the mode check, so it counts on every frame spent in this
			// state.
			waitTimer_ += Time.deltaTime;
			if( checkChangeMode2() ) break;

			if( operator_.IsDecide )
			{
				if( waitTimer_ < 0.5F) break;
				// Commits the new position before leaving; relocate's Exit then finds
				// lastSelectBuilding_ null and skips the restore.
				decideInfo();
				isRelocate_ = true;
				transition( new FSMBase.State( start ) );
			}
			else if( operator_.IsGridOverClickUp )
			{
				// Cancel: swipe and drag are reset, and relocate's Exit restores the building to
				// its saved cells.
				if( waitTimer_ < 0.5F) break;
				camera_.CanSwipe = true;
				dragBuilding_ = false;
				ServiceLocator< SoundPlayer >.Instance.sePlay( "se005" );
				transition( new FSMBase.State( start ) );
			}
			else if( null != lastSelectBuilding_ )
			{
				// Default target cell is under the cursor; the branches below choose how it is
				// applied.
				Vector2 pos = Map.Fields.getWorldToGridPosition( camera_.CursolPosition );

				if( operator_.IsGridInTap2 )
				{
					// 再配置場所を確定
					lastSelectBuilding_.GridPosition = pos;
					lastSelectBuilding_.changeColor( selectColor_, 0.0F );
				}
				else if( operator_.IsGridInClickSp )
				{
					// The held colour and swipe lock apply only when checkPick succeeds.
					if( operator_.checkPick() )
					{
						// 持つときは、その場所をキープしたい
						camera_.CanSwipe = false;
						dragBuilding_ = true;
						lastSelectBuilding_.changeColor( SelectingColor_g, 0.0F );
					}
				}
				else if( operator_.IsGridInDrag || operator_.IsGridOverDrag )
				{
					if( !dragBuilding_ ) 
					{
						// Without a held building, dragging moves the building with the camera
						// center instead of the cursor.
						pos = fields_.getWorldToGridPosition( camera_.CenterPosition ); // 持ちが出来てない状況では、camera. の中央位置になる
					}
					
					lastSelectBuilding_.GridPosition = pos;
				}
				else if( operator_.IsGridInClickUpSp )
				{
					// 建物を「持ち直し」している状況で mouseUP
					camera_.CanSwipe = true;
					dragBuilding_ = false;
					lastSelectBuilding_.changeColor( selectColor_, 0.0F );
				}
			}
			break;


			case FSMBase.Signal.Exit:
			// Runs after both commit and cancel, and releases the cursor model and selection
			// either way.
			operator_.SelectBuilding.changeColor( Color.white, 0.0F );
			operator_.SelectBuilding.detachCursorModel();
			operator_.SelectBuilding = null;
			operator_.IsUpdateMoveBuildingInfo = false;
			operator_.IsUpdateBuildingInfo = true;
			Map.BuildingList.allIconVisible( true );
			popStockInfo();
			unlockOnlyReturnSp();
			break;
		}

		return 0;
	}

	// --- 特殊関数 ---
	private bool checkChangeMode2()
	{
		bool result = checkChangeMode();

		if( result )
		{
			fields_.IsForceDraw = false;
		}

		if( isRelocate_ )
		{
			// ビルディング移動して、モードが変わるなら建物情報をサーバに送る
			if( result )
			{
				Hashtable positions = buildingList_.getBuildingPositionHashtable4Relocate();
				
				ServiceLocator< RpcQueue >.Instance.reliable( 
				delegate( object sender )
				{
					WebApiClient client = ( WebApiClient )sender;
					client.relocateBuildings(positions , 
					delegate( object response ) 
		            {
						return;
					});
				});
			}
		}

		return result;
	}

	/// <summary>
	/// Any dialog result returns to start; the callback only flags that an answer arrived.
	/// </summary>
	private int menuWaterTradeWarning( int signal )
	{
		switch( signal )
		{
			case FSMBase.Signal.Enter:
			lockOnlyReturn();
			Map.BuildingList.allIconVisible( false );
			{
				Hashtable locals = new Hashtable();
				locals[ "DialogCode" ] = "SYSTEM_MSG_WATERTRADE_REMOVE_WARNING" ;
				isResult_ = false;
				ServiceLocator< WindowController >.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s,
				                                                                MessageWindow.MessageWindowType.c,
				                                                                locals,
				                                                                true,false,false,
				                                                                delegate( WindowController.WindowResult result )
													                            {
														                            isResult_ = true;
														                        });
				ServiceLocator< SoundPlayer >.Instance.sePlay( "se005" );
			}
			break;


			case FSMBase.Signal.Execute:
			if( checkChangeMode2() ) break;
			if( isResult_ )
			{
                isResult_ = false;
                transition(new FSMBase.State(start));
            }
            break;
			

			case FSMBase.Signal.Exit:
			Map.BuildingList.allIconVisible( true );
			unlockOnlyReturn();
			break;
		}

		return 0;
	}
	
	/// <summary>
	/// Order matters: visibility is saved before the model is forced visible, and the grid position
	/// is saved before the cells are cleared and the building can move.
	/// </summary>
	private void pushStockInfo() // 仕舞う
	{
		ServiceLocator< SoundPlayer >.Instance.sePlay( "se005" );

		lastVisible_ = lastSelectBuilding_.Model.IsVisible;
		lastSelectBuilding_.Model.IsVisible = true;
		fields_.setChip( null, lastSelectBuilding_.GridPosition, lastSelectBuilding_.GridSize, true );
		lastGridPos_ = lastSelectBuilding_.GridPosition;
	}

	/// <summary>
	/// Restores the saved visibility, cells, position and z, then forgets the building. It returns
	/// early when decideInfo has already handled it.
	/// </summary>
	private void popStockInfo() // 取り出す
	{
		if( null == lastSelectBuilding_ )
		{
			return;
		}
		
		// 保存しておいたグリッドの位置
		lastSelectBuilding_.Model.IsVisible = lastVisible_;
		fields_.setChip( lastSelectBuilding_, lastGridPos_, lastSelectBuilding_.GridSize, true );
		lastSelectBuilding_.GridPosition = lastGridPos_;

		lastSelectBuilding_.Model.IsForceHit = false;
		lastSelectBuilding_.Model.SetPosZ( backupZ_ );
		lastSelectBuilding_ = null;
	}
	
	/// <summary>
	/// Writes the building's cells at its current grid position, restores its visibility and z, and
	/// re-enables camera swipe.
	/// </summary>
	private void decideInfo() // グリッドを書き換える
	{
		if( null == lastSelectBuilding_ )
		{
			return;
		}
		
		ServiceLocator< SoundPlayer >.Instance.sePlay( "se021" );
		list_.Add( lastSelectBuilding_ );
		lastSelectBuilding_.Model.IsVisible = lastVisible_;
		lastSelectBuilding_.setResidentIconPosition();

		lastSelectBuilding_.Model.IsForceHit = false;
		lastSelectBuilding_.Model.SetPosZ( backupZ_ );
		
		Vector2 pos = lastSelectBuilding_.GridPosition ;
		fields_.setChip( lastSelectBuilding_, pos, lastSelectBuilding_.GridSize, true );

		lastSelectBuilding_ = null;
		camera_.CanSwipe = true;
		
		dragBuilding_ = false;
	}
}
