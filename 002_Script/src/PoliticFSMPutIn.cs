/*
 * Runs the put-in mode of the politic map as a state machine. The start state builds a highlighted
 * selection from the building under the pointer or from every qualifying building inside a dragged
 * grid rectangle. A click-up on a producing building sends control to a warning dialog state or
 * straight to erase. Each dialog's callback stores the window result in isResult_ and result_,
 * which the dialog state's Execute polls every frame. In the complete and produce-wait dialogs, ok
 * leads to erase and any other result returns to start. erase stores the selection into inventory
 * on Enter and goes back to start on the next Execute.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoliticFSMPutIn : PoliticFSMBase
{
	private UserStatus userStatus_ = null;
	private PoliticOperator operator_ = null;
	private PoliticBuilding lastSelectBuilding_ = null;
	private Vector2 lastGridPos = new Vector2( 0.0F, 0.0F );
	private bool lastVisible_ = false;
	private PoliticButton button_;
	private PoliticFields fields_;
	/// <summary>
	/// The current selection, rebuilt on every start Execute frame that is not a put-in click. The
	/// predicate methods and erase read it after start has been left, so it still holds the last
	/// frame's selection when they run.
	/// </summary>
	private HashSet<PoliticBuilding> tempSelectBuilding = new HashSet<PoliticBuilding>();


	/// <summary>
	/// Set only by putinWindowCallback and cleared by each dialog state before opening its window
	/// and after consuming a result.
	/// </summary>
	private bool isResult_ = false;
	/// <summary>
	/// Meaningful only once isResult_ is true; the complete and produce-wait states compare its id
	/// with ok.
	/// </summary>
	private WindowController.WindowResult result_;



	/// <summary>
	/// Private, so instances come only from create; it caches the user status, operator and fields,
	/// then enters start.
	/// </summary>
	private PoliticFSMPutIn( PoliticMap map ) : base( map )
	{
		userStatus_ = Singleton<UserStatus>.Instance;
		operator_ = map.Operator;
		fields_ = map.Fields;
		transition(new FSMBase.State( start ));
	}


	public static PoliticFSMPutIn create( PoliticMap map )
	{
		return new PoliticFSMPutIn( map );
	}

	/// <summary>
	/// Returns true as soon as any selected building is water trading; an empty selection gives
	/// false.
	/// </summary>
	private bool IsWaterTrade()
	{
		foreach( PoliticBuilding tmpbuilding in tempSelectBuilding )
		{
			if(tmpbuilding.IsWaterTrading)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns true only when this map's travel record is active and carries a non-empty building
	/// id that parses to a non-negative int and equals, as a string, the BuildingId of some
	/// selected building. int.Parse throws if the id is not numeric.
	/// </summary>
	private bool IsErrantry()
	{
		UserStatus.TravelCommerce travel = userStatus_.getTravel(Map.MapInfo.MapId);
		if(!travel.IsTravel)
		{
			return false;
		}
		if(travel.BuildingId == null || string.Empty == travel.BuildingId )
		{
			return false;
		}
		if(int.Parse(travel.BuildingId) < 0)
		{
			return false;
		}
		foreach( PoliticBuilding tmpbuilding in tempSelectBuilding )
		{
			if(travel.BuildingId == tmpbuilding.BuildingId )
			{
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// Returns true if any selected building reports IsComplite; an empty selection gives false.
    /// </summary>
    private bool IsBuildingComplite()
    {
        foreach (PoliticBuilding tmpbuilding in tempSelectBuilding)
        {
            if (tmpbuilding.IsComplite)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true if any selected building is not already waiting to produce, is not dead, and is
    /// a manual or single producer.
    /// </summary>
    private bool IsBuildingProduceWait()
    {
        foreach (PoliticBuilding tmpbuilding in tempSelectBuilding)
        {
            if (!tmpbuilding.IsWaitProduce)
            {
                if (!tmpbuilding.buildingParameter.IsDead && (tmpbuilding.IsManualProduce || tmpbuilding.IsSingleProduce) )
                {
                    return true;
                }
            }
        }
        return false;
    }

    // --- ステート ---
    private int start( int signal )
	{
		switch( signal )
		{
			case FSMBase.Signal.Enter:
			// Every state locks on Enter and unlocks on Exit, so each lock is released when the
			// state changes.
			lockOnlyReturn();
			operator_.SelectBuilding = null;
			operator_.IsHold = false;
			break;


			case FSMBase.Signal.Execute:
			// When the mode is changing, the rest of the frame is skipped.
			if( checkChangeMode() ) break;
			// Hold latches on here and stays on until it is cleared by a put-in click, by the
			// pointer moving off a building, or by Exit.
			if( operator_.IsGridInHold ){ operator_.IsHold = true; }
			{
                // 建物をタップしたら倉庫に仕舞う
                if (operator_.IsGridInClickUp && lastSelectBuilding_ != null && !lastSelectBuilding_.IsFreezing && lastSelectBuilding_.IsProducing && !lastSelectBuilding_.IsEvent )
				{
					operator_.IsHold = false;

					if(IsWaterTrade())
					{
						transition( new FSMBase.State( menuWaterTradeWarning ) );
					}else if(IsErrantry())
					{
						transition( new FSMBase.State( menuErrantryWarning ) );
					}else if(IsBuildingComplite())
					{
                        transition(new FSMBase.State(menuCompleteWait));
					}else if(IsBuildingProduceWait())
					{
                        transition(new FSMBase.State(menuProduceWait));
					}else
					{
						transition( new FSMBase.State( erase ) );
					}
				}
				else
				{
                    // Not a put-in click: the old highlight is removed with a white tint and the
                    // selection is rebuilt from this frame's input.
                    operator_.UpdateLockScrollMap();
					{
						foreach( PoliticBuilding tmpbuilding in tempSelectBuilding )
						{
							tmpbuilding.changeColor(Color.white,0.0F);
						}
					}
					tempSelectBuilding.Clear();

                    // 建物を仕舞えるか確認する
                    if ( operator_.IsDragging() )
                    {
                        Vector2 start = operator_.DragTracks[0] ;
                        Vector2 end   = operator_.DragTracks[ operator_.DragTracks.Count - 1 ] ;
                     	{
                    		// maxy takes the smaller y and miny the larger, so the loop below runs
                    		// from low to high. A drag from (2,5) to (4,3) gives x 2..4 and y
                    		// 3..5, which is nine cells visited.
                    		int maxy = Mathf.Min((int)start.y , (int)end.y);
                            int minx = Mathf.Min((int)start.x , (int)end.x);
                            int maxx = Mathf.Max((int)start.x , (int)end.x);
                            int miny = Mathf.Max((int)start.y , (int)end.y);
                			// A drag that starts and ends in the same cell counts as a single
                			// pointer selection, without the completion, event or trading filters.
                			if(maxy == miny && minx == maxx)
                			{
                				if(null != operator_.PointingBuilding)
                				{
									// The 1.5 tint is the highlight that the white reset above
									// removes on the next frame.
									operator_.PointingBuilding.changeColor(new Color(1.5F , 1.5F , 1.5F , 1.0F),0.0F);
									tempSelectBuilding.Add(operator_.PointingBuilding);
                				}
                			}
                			else
                			{
	                            for (int i = maxy; i <= miny; i++)
	                            {
	                                for (int j = minx; j <= maxx ; j++)
	                                {
	                                    // A building covering several cells is found once per
	                                    // cell, but the HashSet keeps a single entry.
	                                    PoliticBuilding builingInfo = fields_.getBuilding(j, i);
			                			if(builingInfo == null)
			                			{
			                				continue;
			                			}
			                			if (builingInfo.IsBuildComplete && !builingInfo.IsEvent)
			                			{
                                            // In rectangle selection, water-trading and errantry
                                            // buildings are skipped. The matching warnings can
                                            // therefore only come from single-cell or pointer
                                            // selections.
                                            if( builingInfo.IsWaterTrading || builingInfo.IsErrantry)
                                            {
                                                continue;
                                            }
			                    			builingInfo.changeColor(new Color(1.5F , 1.5F , 1.5F , 1.0F),0.0F);
			                    			tempSelectBuilding.Add(builingInfo);
			                			}
	                                }
	                            }
	    					}
                    	}
                    }else
                    if(null != operator_.PointingBuilding)
                    {
						operator_.PointingBuilding.changeColor(new Color(1.5F , 1.5F , 1.5F , 1.0F),0.0F);
						tempSelectBuilding.Add(operator_.PointingBuilding);
                    }
                	// Stored after the selection is built, so the next frame's click-up test sees
                	// this frame's pointed building.
                	lastSelectBuilding_ = operator_.PointingBuilding;

					// Holding on the same building keeps its mouse-over icon shown. When the
					// pointer changes, the old icon is ended and hold is dropped, so the new
					// building's icon shows only after hold latches again.
					if(operator_.LastPointingBuilding == operator_.PointingBuilding)
					{
						if( null != operator_.PointingBuilding && operator_.IsHold )
                        {
							operator_.PointingBuilding.startMouseOverIcon();
						}
					}
					else if(operator_.LastPointingBuilding != operator_.PointingBuilding)
					{
						if(null != operator_.LastPointingBuilding)
						{
							operator_.LastPointingBuilding.endMouseOverIcon();
							operator_.IsHold = false;
						}

						if( null != operator_.PointingBuilding && operator_.IsHold )
						{
							operator_.PointingBuilding.startMouseOverIcon();
						}
					}
				}
				break;
			}


			case FSMBase.Signal.Exit:
			// Releases the lock and clears hold, whichever state comes next.
			unlockOnlyReturn();
			operator_.IsHold = false;
			break;
		}

		return 0;
	}

    /// <summary>
    /// Asks for confirmation when a selected building reports IsComplite. Enter opens the dialog,
    /// Execute waits for the callback, then ok goes to erase and any other result returns to start.
    /// </summary>
    private int menuCompleteWait(int signal)
    {
        switch (signal)
        {
            case FSMBase.Signal.Enter:
            lockOnlyReturn();
            {
                Hashtable locals = new Hashtable();
                locals["DialogCode"] = "POLITIC_PUTIN_MSG_WARING_COMPLETE";
                // Cleared before the window opens so a result left from an earlier dialog is not
                // taken as this one's answer.
                isResult_ = false;
                ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s,
                    MessageWindow.MessageWindowType.a,
                    locals,
                    true,false,false,
                    putinWindowCallback);
                ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
            }
            break;

            case FSMBase.Signal.Execute:
            if (checkChangeMode()) break;
            if (isResult_)
            {
                isResult_ = false;
                if (WindowController.WindowResultId.ok == result_.id)
                {
                    transition(new FSMBase.State(erase));
                }
                else
                {
                    transition(new FSMBase.State(start));
                }
            }
            break;

            case FSMBase.Signal.Exit:
            unlockOnlyReturn();
            break;
        }

        return 0;
    }

    /// <summary>
    /// Same flow as the complete dialog, but with the produce-wait message; ok stores the selection
    /// and anything else returns to start.
    /// </summary>
    private int menuProduceWait(int signal)
    {
        switch (signal)
        {
            case FSMBase.Signal.Enter:
            lockOnlyReturn();
            {
                Hashtable locals = new Hashtable();
                locals["DialogCode"] = "POLITIC_PUTIN_MSG_WARING_WAITING";
                isResult_ = false;
                ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s,
                    MessageWindow.MessageWindowType.a,
                    locals,
                    true, false, false,
                    putinWindowCallback);
                ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
            }
            break;

            case FSMBase.Signal.Execute:
            if (checkChangeMode()) break;
            if (isResult_)
            {
                isResult_ = false;
                if (WindowController.WindowResultId.ok == result_.id)
                {
                    transition(new FSMBase.State(erase));
                }
                else
                {
                    transition(new FSMBase.State(start));
                }
            }
            break;

            case FSMBase.Signal.Exit:
            unlockOnlyReturn();
            break;
        }

        return 0;
    }

    /// <summary>
    /// Warning only: any result returns to start, so a selection containing the traveling building
    /// is never stored.
    /// </summary>
    private int menuErrantryWarning(int signal)
	{
		switch( signal )
		{
			case FSMBase.Signal.Enter:
			lockOnlyReturn();
			{
				Hashtable locals = new Hashtable();
				locals[ "DialogCode" ] = "SYSTEM_MSG_ERRANTRY_WARNING" ;
				isResult_ = false;
				ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s,
				                                                               MessageWindow.MessageWindowType.c,
				                                                               locals,
				                                                               true,false,false,
				                                                               putinWindowCallback);
				ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
			}
			break;


			case FSMBase.Signal.Execute:
			if( checkChangeMode() ) break;
			if( isResult_ )
			{
				isResult_ = false;
				transition( new FSMBase.State( start ) );
			}
			break;


			case FSMBase.Signal.Exit:
			unlockOnlyReturn();
			break;
		}

		return 0;
	}

	/// <summary>
	/// Like the errantry warning, any answer returns to start without storing anything.
	/// </summary>
	private int menuWaterTradeWarning(int signal)
	{
		switch( signal )
		{
			case FSMBase.Signal.Enter:
			lockOnlyReturn();
			{
				Hashtable locals = new Hashtable();
				locals[ "DialogCode" ] = "SYSTEM_MSG_WATERTRADE_PUTIN_WARNING" ;
				isResult_ = false;
				ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s,
				                                                               MessageWindow.MessageWindowType.c,
				                                                               locals,
				                                                               true,false,false,
				                                                               putinWindowCallback);
				ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
			}
			break;


			case FSMBase.Signal.Execute:
			if( checkChangeMode() ) break;
			if( isResult_ )
			{
				isResult_ = false;
				transition( new FSMBase.State( start ) );
			}
			break;


			case FSMBase.Signal.Exit:
			unlockOnlyReturn();
			break;
		}

		return 0;
	}

	/// <summary>
	/// All work happens on Enter. With one selected building, lastSelectBuilding_ stores itself.
	/// With several, their ids are parsed to ints and sent in one SerialPutInInventory call made
	/// through lastSelectBuilding_.
	/// </summary>
	private int erase( int signal )
	{
		switch( signal )
		{
			case FSMBase.Signal.Enter:
			lockOnlyReturn();
			{
				if(tempSelectBuilding.Count == 1)
				{
					lastSelectBuilding_.putInInventory();
				}
				else if(tempSelectBuilding.Count > 0)
				{
					List<int> arrayId = new List<int>();
					foreach( PoliticBuilding tmpbuilding in tempSelectBuilding )
					{
						arrayId.Add(int.Parse(tmpbuilding.BuildingId));
					}
					// Because the set is cleared here, the tint reset below only acts in the
					// single-building case.
					tempSelectBuilding.Clear();
					lastSelectBuilding_.SerialPutInInventory(arrayId);
				}
				{
					foreach( PoliticBuilding tmpbuilding in tempSelectBuilding )
					{
						tmpbuilding.changeColor(Color.white,0.0F);
					}
				}
				tempSelectBuilding.Clear();
			}
			break;


			case FSMBase.Signal.Execute:
			// Returns to start on the first Execute; start's Enter then clears the operator's
			// selection and hold.
			transition( new FSMBase.State( start ) );
			break;


			case FSMBase.Signal.Exit:
			unlockOnlyReturn();
			break;
		}

		return 0;
	}

	/// <summary>
	/// Shared by all four dialogs; it only records the result, and the active state reads it on a
	/// later Execute.
	/// </summary>
	private void putinWindowCallback( WindowController.WindowResult result )
	{
		isResult_ = true;
		result_ = result;
	}

}
