/*
 * Runs the player's interaction with buildings on the politics map as a state machine. Each state
 * is a method that receives Enter, Execute or Exit and returns 0, and transition() moves between
 * states. Idle tracks the pointed building every frame for highlighting, and on a tap routes to a
 * menu, an event mode, crop production, level-up, or an error dialog. Fields such as
 * lastSelectBuilding_, produceType_, sameBuildingList_, errorSource_ and errMess_ carry data from
 * one state to the next. Server calls are queued on RpcQueue, and their callbacks set flags or
 * fields that Execute polls every frame until the reply arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoliticFSMProduct : PoliticFSMBase
{
	private PoliticOperator					operator_;
	private PoliticMapCamera				camera_;
	/// <summary>
	/// Holds the camera's CanSwipe value saved on entering menuExtra or menuFarm, so that Exit can
	/// restore it after swiping was disabled.
	/// </summary>
	private bool							lastCanSwipe_;
	/// <summary>
	/// Holds the product name chosen for the next crop. Null means it is not known yet:
	/// startSingleCrop waits until its RPC callback fills it in. calcProductCode splits this value
	/// on '_' and needs at least four parts.
	/// </summary>
	private string							produceType_;
	private PoliticMenuWindow				menu_;
	private PoliticButton					button_;
	/// <summary>
	/// Holds the buildings returned by makeContinueCropList after a successful crop. It drives the
	/// crop icons and the bulk-produce request.
	/// </summary>
	private ArrayList						sameBuildingList_;
	/// <summary>
	/// Is rebuilt from makeContinueLevelupList on every continueLevelup call. The start and end
	/// icon helpers iterate it, so it must be set before they run.
	/// </summary>
	private ArrayList						levelupBuildingList_;
	/// <summary>
	/// Holds the building under the pointer, updated by the hover tracking in idle, continueLevelup
	/// and continueCrop. A tap acts on this building, not on the building pointed at during the tap
	/// frame.
	/// </summary>
	private PoliticBuilding					lastSelectBuilding_;
	private PoliticMapEventChecker			checker_;
	private StatusView						statusView_;
	private UserStatus						userStatus_;
	private string							lastLevelupTypeId_;
	/// <summary>
	/// Holds the type of building that began the continue-crop flow. onClickContinue compares
	/// tapped buildings against it to plant the same crop again without opening a menu.
	/// </summary>
	private string							lastBuildingTypeId_;
	/// <summary>
	/// Holds the produceType_ value captured on entering continueCrop, so the bulk request uses
	/// that product even if produceType_ changes later.
	/// </summary>
	private string							lastProduce_;
	/// <summary>
	/// Holds the result of the last calcSelectProduceCount in phaseSelectProduceAll. Its result_
	/// decides between idle and the delayed error in phaseWaiting.
	/// </summary>
	private PoliticBuildingList.ProduceBuildingsResult	buildingResult_;
	private ArrayList						selectProduceList_;
	/// <summary>
	/// Becomes true when bulk production has nothing to do or its server reply has been handled.
	/// phaseSelectProduceAll's Execute waits for it.
	/// </summary>
	private bool							isQuit_;
	/// <summary>
	/// Counts down in seconds. phaseWaiting and phaseErrorBuildingLevelUp both use it, and each
	/// sets it to 0.75 in Enter.
	/// </summary>
	private float							waitTimer_;
	/// <summary>
	/// Holds the collective level-up plan. Its stopReason_ and lackedResourceName_ are read again
	/// after the server reply to pick an error dialog.
	/// </summary>
	private PoliticBuildingList.collectivelyLevelUpInfo	collectiveInfo_;

	// 選択時の色
	private	Color			SelectingColor_g = new Color(1.5f, 1.5f, 1.5f, 1.0f);
	
	// 呼び出し元のエラー種別
	private string							errorSource_ = "pp";
	// エラーの種類
	private PoliticCostEmptyMsg.ErrorType	errMess_ = PoliticCostEmptyMsg.ErrorType.Building;
	/// <summary>
	/// Is the sound played when the building menu opens in menuExtra.
	/// </summary>
	private static string seBuildingMenu_ = "se005";

	/// <summary>
	/// Collects the operator, camera, button and status references from the map and singletons,
	/// unlocks input, and starts the machine in idle.
	/// </summary>
	public PoliticFSMProduct( PoliticMap map ) : base( map )
	{
		button_     = Politic.PoliticButton.GetComponent<PoliticButton>();
		operator_   = map.Operator;
		camera_     = map.RenderCamera.GetComponent<PoliticMapCamera>();
		checker_    = new PoliticMapEventChecker();
		statusView_	= StatusView.Instance;
		userStatus_	= Singleton<UserStatus>.Instance;
		
		isResult_   = false;

		operator_.unlockOperate();

		transition( idle );
	}
	
	/// <summary>
	/// Is a factory that does the same work as the constructor.
	/// </summary>
	public static PoliticFSMProduct create( PoliticMap map )
	{
		return new PoliticFSMProduct( map );
	}

	/// <summary>
	/// Routes a tap in idle on lastSelectBuilding_. Events are checked first, then buildings whose
	/// type has a menu category, then all other buildings. Every branch that changes state stores
	/// the building in operator_.SelectBuilding first, because the next state reads it from there.
	/// </summary>
	private void onClickIdle()
	{
		if ( lastSelectBuilding_.IsEvent ) {
			// イベントの場合
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			switch ( lastSelectBuilding_.buildingParameter.eventType_ )
			{
				case "battle":
					operator_.SelectBuilding = lastSelectBuilding_;
					PoliticFSMUpdater.Mode	mode = PoliticFSMUpdater.Mode.EventBattleEntry;
					// Treats a remaining count of 0 or less as finished. For example, eventRemain_
					// 0 selects EventBattleResolve, while 3 keeps EventBattleEntry.
					if( 0 >= lastSelectBuilding_.buildingParameter.eventRemain_ )
					{
						mode = PoliticFSMUpdater.Mode.EventBattleResolve;
					}
					Map.FSMUpdater.changeMode( mode );
					break;
				default:
					operator_.SelectBuilding = lastSelectBuilding_;
					Map.FSMUpdater.changeMode( PoliticFSMUpdater.Mode.Obstruction );
					break;
			}
		} else if ( Map.BuildingTable.isEnableMenuCategory( lastSelectBuilding_.buildingParameter.buildingTypeId_ ) )
		{
			// Handles a building that is waiting for a crop. If it can level up, the full menu
			// opens. Otherwise a living building goes straight to production: a single-product
			// type skips the product window, and any other type opens menuFarm.
			if( lastSelectBuilding_.IsWaitProduce )
			{
				if( lastSelectBuilding_.CanLevelUp )
				{
					operator_.SelectBuilding = lastSelectBuilding_;
					transition( menuExtra );
				}
				else if( !lastSelectBuilding_.buildingParameter.IsDead )
				{
					operator_.SelectBuilding = lastSelectBuilding_;
					if( Map.BuildingTable.getProduceType( lastSelectBuilding_.buildingParameter.buildingTypeId_ ) == BuildingsTableAccessor.ProduceType.single )
					{
						// Must be cleared here, because startSingleCrop's Execute moves on as soon
						// as produceType_ is non-null and would otherwise reuse a stale product.
						produceType_    = null;
						transition( startSingleCrop );
					}
					else
					{
						transition( menuFarm );
					}
				}
			}
			else if( lastSelectBuilding_.IsProducing && !lastSelectBuilding_.IsComplite && lastSelectBuilding_.CategoryType != BuildingCategory.topography )
			{
				if ( lastSelectBuilding_.CanLevelUp )
				{
					operator_.SelectBuilding = lastSelectBuilding_;
					transition( menuExtra );
				}
				else if( !lastSelectBuilding_.buildingParameter.IsDead )
				{
					operator_.SelectBuilding = lastSelectBuilding_;
					transition( menuExtra );
				}
			}
			else
			{
				// Skips the PP check only for a cannon that is producing. Every other building
				// here is refused when PP is 0 or less, and the dialog text is chosen by whether
				// the building is producing.
				if (lastSelectBuilding_.CategoryType != BuildingCategory.cannon || !lastSelectBuilding_.IsProducing)
				{
					if( userStatus_.getActionPointValue( UserStatus.politicActionPointkeyName_g ) <= 0 )
					{
						errorSource_	= "pp";
						if ( lastSelectBuilding_.IsProducing )
						{
							errMess_ = PoliticCostEmptyMsg.ErrorType.Harvest;
						}
						else
						{
							errMess_ = PoliticCostEmptyMsg.ErrorType.Building;
						}
						transition( errorMenuPP );
						return;
					}
				}
				// 怪獣砲
				PoliticBuilding.ErrorType	result =
					lastSelectBuilding_.onClick();
				// Enters the cannon mode when onClick reports CanonCall. Here no check on the raid
				// boss cache is made.
				if( result == PoliticBuilding.ErrorType.CanonCall )
				{
					operator_.SelectBuilding	= lastSelectBuilding_;
					Map.FSMUpdater.changeMode( PoliticFSMUpdater.Mode.GiganticRaidBossCannon );
				}
			}
		}
		else
		{
			// サロンVIP等立ち入りの場合はPPチェック
			if ( lastSelectBuilding_.needPPCheck() && userStatus_.getActionPointValue( UserStatus.politicActionPointkeyName_g ) <= 0)
			{
				errorSource_	= "pp";
				if ( lastSelectBuilding_.IsProducing )
				{
					errMess_ = PoliticCostEmptyMsg.ErrorType.Harvest;
				}
				else
				{
					errMess_ = PoliticCostEmptyMsg.ErrorType.Building;
				}
				transition( errorMenuPP );
			}
			else
			{
				PoliticBuilding.ErrorType	result = 
					lastSelectBuilding_.onClick();
				// 怪獣砲
				if( result == PoliticBuilding.ErrorType.CanonCall )
				{
					 // Enters the cannon mode only when the raid boss cache singleton exists and
					 // reports it is open. Otherwise the CanonCall result is ignored.
					 if(Singleton<GiganticRaidBossDataCache>.Valid)
					 {
                    	if(Singleton<GiganticRaidBossDataCache>.Instance.IsOpen)
						{
							operator_.SelectBuilding	= lastSelectBuilding_;
							Map.FSMUpdater.changeMode( PoliticFSMUpdater.Mode.GiganticRaidBossCannon );
						}
					 }
				}
			}
		}
	}

	/// <summary>
	/// Handles taps during continueCrop. Event buildings are ignored. A waiting building of the
	/// same type as lastBuildingTypeId_ is planted at once with the same product. Other eligible
	/// buildings open menuExtra, and anything else is clicked and the flow returns to idle.
	/// </summary>
	private void onClickContinue()
	{
		if ( lastSelectBuilding_.IsEvent )
		{
			return;
		}

		if( Map.BuildingTable.isEnableMenuCategory( lastSelectBuilding_.buildingParameter.buildingTypeId_ ) )
		{
			if( lastSelectBuilding_.IsWaitProduce )
			{
				if( !lastSelectBuilding_.buildingParameter.IsDead )
				{
					operator_.SelectBuilding	= lastSelectBuilding_;
					// Reaches startCrop with produceType_ still holding the previous product, so
					// startCrop's product code is built from it and the new building's grade.
					if ( operator_.SelectBuilding.IsSameBuildingType( lastBuildingTypeId_ ) )
					{
						ServiceLocator<SoundPlayer>.Instance.sePlay("se069");
						transition( startCrop );
					}
					else if ( lastSelectBuilding_.CategoryType != BuildingCategory.topography )
					{
						transition( menuExtra );
					}
				}
			}
			else if( lastSelectBuilding_.IsProducing && !lastSelectBuilding_.IsComplite )
			{
				if( !lastSelectBuilding_.buildingParameter.IsDead && lastSelectBuilding_.CategoryType != BuildingCategory.topography )
				{
					operator_.SelectBuilding	= lastSelectBuilding_;
					transition( menuExtra );
				}
			}
			else if( userStatus_.getActionPointValue( UserStatus.politicActionPointkeyName_g ) <= 0 )
			{
				errorSource_ = "pp";
				if ( lastSelectBuilding_.IsProducing )
				{
					errMess_ = PoliticCostEmptyMsg.ErrorType.Harvest;
				}
				else
				{
					errMess_ = PoliticCostEmptyMsg.ErrorType.Building;
				}
				transition( errorMenuPP );
			}
			else
			{
				lastSelectBuilding_.onClick();
				// Clears the type so a later continue flow cannot match this building's type by
				// accident.
				lastBuildingTypeId_ = null;
				transition( idle );
			}
		}
		else
		{
			// サロンVIP等立ち入りの場合はPPチェック
			if ( lastSelectBuilding_.needPPCheck() && userStatus_.getActionPointValue( UserStatus.politicActionPointkeyName_g ) <= 0)
			{
				errorSource_ = "pp";
				if ( lastSelectBuilding_.IsProducing )
				{
					errMess_ = PoliticCostEmptyMsg.ErrorType.Harvest;
				}
				else
				{
					errMess_ = PoliticCostEmptyMsg.ErrorType.Building;
				}
				transition( errorMenuPP );
			}
			else
			{
				lastSelectBuilding_.onClick();
				lastBuildingTypeId_ = null;
				transition( idle );
			}
		}
	}

	/// <summary>
	/// Restores the building's normal colour and drops the hold flag, so a new hold is needed
	/// before hover icons show again.
	/// </summary>
	private void ResetBuildingStatus( PoliticBuilding bulding )
	{
		bulding.changeColor( Color.white, 0f );
		operator_.IsHold = false;
	}

	/// <summary>
	/// Resets to white first, so the highlight appears only while the grid is being touched and is
	/// removed as soon as the touch ends. The colour components of 1.5 brighten the sprite.
	/// </summary>
	private void CheckBuildingColor( PoliticBuilding building )
	{
		building.changeColor( Color.white, 0f );	//一旦初期色にもどす
		if( operator_.IsGridInTouch )
		{
			building.changeColor( SelectingColor_g, 0f );
		}
	}

	/// <summary>
	/// Is the resting state. Enter clears the selected building and lets people move. Execute
	/// checks for a mode change, then handles a tap or updates the hover highlight. Exit stops
	/// people and clears the hover on the last building.
	/// </summary>
	private int idle( int signal )
	{
		switch( signal )
		{
		case	FSMBase.Signal.Enter:
			operator_.SelectBuilding	= null;
			PoliticPeople.IsStop = false;
			operator_.IsHold = false;
			break;
		case	FSMBase.Signal.Execute:
			if( checkChangeMode() )
			{
				break;
			}
			// Sets the hold flag only when a hold starts. It gates startMouseOverIcon and stays
			// set until ResetBuildingStatus or Enter clears it.
			if( operator_.IsGridInHold )
			{
				operator_.IsHold = true;
			}

			// Uses Unity's implicit bool conversion on the object, which is true only for a
			// non-null building that has not been destroyed. A frozen building ignores taps.
			if ( operator_.IsGridInTap && (lastSelectBuilding_ != false) && !lastSelectBuilding_.IsFreezing )
			{
				onClickIdle();
				ResetBuildingStatus( lastSelectBuilding_ );
			}
			else if( null != operator_.PointingBuilding && operator_.PointingBuilding.IsEvent && !checker_.IsEnableObstruction( operator_.PointingBuilding ) )
			{
				if( lastSelectBuilding_ != operator_.PointingBuilding )
				{
					if( null != lastSelectBuilding_ )
					{
						lastSelectBuilding_.endMouseOverIcon();
						ResetBuildingStatus( lastSelectBuilding_ );
					}
					lastSelectBuilding_	= null;
				}
				else
				{
					if ( null != operator_.PointingBuilding )
					{
						if( operator_.IsHold )
						{
							operator_.PointingBuilding.startMouseOverIcon();
						}
						CheckBuildingColor( operator_.PointingBuilding );
					}
				}
			}
			else
			{
				// Moves the selection to whatever is pointed at, including null. The previous
				// building's icon and colour are reset first, so only one building is ever
				// highlighted.
				if( lastSelectBuilding_ != operator_.PointingBuilding )
				{
					if( null != lastSelectBuilding_ )
					{
						lastSelectBuilding_.endMouseOverIcon();
						ResetBuildingStatus( lastSelectBuilding_ );
					}
					if ( null != operator_.PointingBuilding )
					{
						if( operator_.IsHold )
						{
							operator_.PointingBuilding.startMouseOverIcon();
						}
						CheckBuildingColor( operator_.PointingBuilding );
					}
					lastSelectBuilding_	= operator_.PointingBuilding;
				}
				else
				{
					if ( null != operator_.PointingBuilding )
					{
						if( operator_.IsHold )
						{
							operator_.PointingBuilding.startMouseOverIcon();
						}
						CheckBuildingColor( operator_.PointingBuilding );
					}
				}
			}
			break;
		case	FSMBase.Signal.Exit:
			PoliticPeople.IsStop = true;
			if( null != lastSelectBuilding_ )
			{
				lastSelectBuilding_.endMouseOverIcon();
				ResetBuildingStatus( lastSelectBuilding_ );
			}
			break;
		}

		return	0;
	}
	
	private int menuExtra( int signal )
	{
		switch( signal )
		{
		case	FSMBase.Signal.Enter:
			// Saves the current swipe setting before disabling it, so the map cannot scroll under
			// the open menu. Exit restores the saved value.
			lastCanSwipe_ = camera_.CanSwipe;
			camera_.CanSwipe = false;
			ServiceLocator<SoundPlayer>.Instance.sePlay( seBuildingMenu_ );
			ServiceLocator<WindowController>.Instance.setMaskCamera(WindowController.WindowMaskCamera.uiCamera);
			{
				GameObject menuObject = ServiceLocator<WindowController>.Instance.create("PoliticMenuWindow", "PoliticMenu", null, true, false, false, null);
				menu_   = menuObject.GetComponent<PoliticMenuWindow>();
			}
			menu_.Init( Map, operator_.SelectBuilding );
			// Erratic 
			if( !Map.Operator.ButtonManager.IsEnableErrantry )
			{
				menu_.travelButtonDisable();
			}
			break;
		case	FSMBase.Signal.Execute:
			if( checkChangeMode() )
			{
				break;
			}
			if( operator_.IsCancelClick )
			{
				transition( idle );
			}
			else
			{
				// Polls the menu choice every frame. None and CoinAction leave the menu open, and
				// the other choices leave through Exit, which removes the window.
				switch( menu_.select_ )
				{
				case	PoliticMenuWindow.MenuSelect.None:
					break;
				case	PoliticMenuWindow.MenuSelect.LevelUp:
					transition( levelup );
					break;
				case	PoliticMenuWindow.MenuSelect.Inventory:
					transition( erase );
					break;
				case	PoliticMenuWindow.MenuSelect.StartProduce:
					if( Map.BuildingTable.getProduceType( operator_.SelectBuilding.buildingParameter.buildingTypeId_ ) == BuildingsTableAccessor.ProduceType.single )
					{
						produceType_	= null;
						transition( startSingleCrop );
					}
					else
					{
						transition( menuFarm );
					}
					break;
				case	PoliticMenuWindow.MenuSelect.CoinAction:
					break;
				case	PoliticMenuWindow.MenuSelect.close:
					lastSelectBuilding_ = null;
					transition( idle );
					break;
				}
			}
			break;
		case	FSMBase.Signal.Exit:
			ServiceLocator<WindowController>.Instance.Remove( menu_ );
			camera_.CanSwipe = lastCanSwipe_;
			break;
		}
		
		return	0;
	}

	/// <summary>
	/// Moves the selected building into the inventory once on Enter, then returns to idle on the
	/// next Execute.
	/// </summary>
	private int erase( int signal )
	{
		switch( signal )
		{
		case	FSMBase.Signal.Enter:
			operator_.SelectBuilding.putInInventory();
			break;
		case	FSMBase.Signal.Execute:
			transition( idle );
			break;
		case	FSMBase.Signal.Exit:
			break;
		}

		return	0;
	}
	//連続レベルアップ対象建物にアイコン
	private void startStatusContinueLevelupList()
	{
		//アイコンのアニメーションが連続レベルアップ対象建物にと同じ、をここでは同じ挙動をする
		PoliticBuilding.isContinueLevelup_	= true;
		foreach( PoliticBuilding building in levelupBuildingList_ )
		{
			building.startIcon("ui1_550_058_1");
		}
	}
	
	//連続レベルアップ対象建物アイコンを元に戻す
	private void endStatusContinueLevelupList()
	{
		PoliticBuilding.isContinueLevelup_	= false;
		foreach( PoliticBuilding building in levelupBuildingList_ )
		{
			building.calcNowIcon();
		}
	}
	
	//一括レベルアップの処理の状態によって表示を変える
	private void judgeAppearanceSelectLevelUp( ArrayList levelupBuildingList, bool calledByLevelupMethod )
	{
		PoliticBuildingList.collectivelyLevelUpInfo	info	= Map.BuildingList.makeCollectivelyLevelupList( levelupBuildingList );
		
		//パネルに表示する建物の数を計算
		int		panelNum	= 0;
		// Sums the planned level counts per building. For example, {A:2, B:1} gives 3.
		foreach( KeyValuePair<string, int> pair in info.building_upLevel_ )
		{
			panelNum += pair.Value;
		}
		//レベルアップ待機中の建物を取得
		int		waitLevelupNum	= 0;
		foreach( PoliticBuilding building in levelupBuildingList )
		{
			if ( building.isHoldingWaitingIcon() )
			{
				waitLevelupNum++;
			}
		}
		
		switch ( panelNum )
		{
			case 1:
				//一件かつ、レベルアップ待機中の場合、レベルアップ対象建物として使用できるので、その場合は1を減らす処理をする
				//または、levelupメソッドから呼び出された場合も、パネルに表示させる時点では待機中になっていないが、レベルアップは成功しているので、1を減らすし処理をする
				if ( waitLevelupNum > 0 || calledByLevelupMethod )
				{
					//残りポイント数が2以上か
					if ( userStatus_.getActionPointValue( UserStatus.politicActionPointkeyName_g ) > 1 )
					{
						panelNum--;
					} else
					{
						//MonoBehaviourじゃないので、コルーチン使えない
						//例外だけど、エラーは出さない
					}
				}
				break;
			default:
				//それ以外は何もしない
				break;
		}
		button_.selectLevelUpText	= "x" + panelNum.ToString();
		
		//表示を切り替えます
		if ( panelNum > 0 )
		{
			GameObjectUtil.SetActiveRecursively( button_.selectLevelUp_.gameObject, true );
		}
		else
		{
			GameObjectUtil.SetActiveRecursively( button_.selectLevelUp_.gameObject, false );
		}
	}

	/// <summary>
	/// Enter performs one level-up of the selected building. On success it wires the collective
	/// button to startCollectiveLevelUp. On failure it clears the icons, hides and disarms the
	/// button, and opens an error dialog. Execute then rebuilds the target list and moves to
	/// continueLevelup, or to idle if the list is empty.
	/// </summary>
	private int levelup( int signal )
	{
		switch( signal )
		{
		case	FSMBase.Signal.Enter:
			lockOnlyReturn();
			//レベルアップ処理実施前にパネルに表示処理を実施
			judgeAppearanceSelectLevelUp( Map.BuildingList.makeContinueLevelupList(), true );
			
			if( operator_.SelectBuilding.CanLevelUp )
			{
				PoliticBuilding.ErrorType result = operator_.SelectBuilding.levelUp();
				switch( result )
				{
				case	PoliticBuilding.ErrorType.Success:
					lastLevelupTypeId_	= operator_.SelectBuilding.BuildingTypeId;
					button_.setCallbackSelectLevelUp( startCollectiveLevelUp );
					break;
				case	PoliticBuilding.ErrorType.lackOfActionPoints:
					//レベルアップ可能な建物アイコンのアニメを解除する必要がある
					endStatusContinueLevelupList();
					errorSource_ = "pp";
					errMess_ = PoliticCostEmptyMsg.ErrorType.LevelUp;
					transition( errorMenuPP );
					break;
				case	PoliticBuilding.ErrorType.lackOfCosts:
					//レベルアップ可能な建物アイコンのアニメを解除する必要がある
					endStatusContinueLevelupList();
					// Is the name of the resource the building lacks. errorMenu shows the
					// cost-empty window for that resource.
					errorSource_		 = operator_.SelectBuilding.emptyLevelUpCosts;
					errMess_ = PoliticCostEmptyMsg.ErrorType.LevelUp;
					transition( errorMenu );
					break;
				default:
					Debug.LogError( "Error: PoliticFSMProduct.levelup() " );
					break;
				}
				if ( result != PoliticBuilding.ErrorType.Success )
				{
					GameObjectUtil.SetActiveRecursively( button_.selectLevelUp_.gameObject, false );
					// Replaces the callback with a no-op, so the hidden button can no longer start
					// a collective level-up after a failure.
					button_.setCallbackSelectLevelUp( () => {} );
				}
			}
			break;
		case	FSMBase.Signal.Execute:
			//レベルアップ建物リストを取得
			levelupBuildingList_	= Map.BuildingList.makeContinueLevelupList();
			if( null == levelupBuildingList_ || levelupBuildingList_.Count == 0 )
			{
				//選択アイコン状態を戻す
				endStatusContinueLevelupList();
				transition( idle );
			}
			else
			{
				startStatusContinueLevelupList();
				transition( continueLevelup );
			}
			break;
		case	FSMBase.Signal.Exit:
			GameObjectUtil.SetActiveRecursively( button_.selectLevelUp_.gameObject, false );
			unlockOnlyReturn();
			break;
		}
		
		return	0;
	}
	
	/// <summary>
	/// Keeps the player in a chain of level-ups. The target list and the button count are
	/// recomputed on every call, for every signal, so the panel follows the current resources.
	/// </summary>
	private int continueLevelup( int signal )
	{
		//現在のレベルアップ対象建物を再取得
		levelupBuildingList_	= Map.BuildingList.makeContinueLevelupList();
		judgeAppearanceSelectLevelUp( levelupBuildingList_, false );
		
		switch( signal )
		{
			case	FSMBase.Signal.Enter:
				lastSelectBuilding_		= null;
				operator_.SelectBuilding	= null;
				lockOnlyReturn();
				startStatusContinueLevelupList();
				operator_.IsHold = false;
				break;
			case	FSMBase.Signal.Execute:
				if( operator_.IsGridInHold )
				{
					operator_.IsHold = true;
				}

				//対象が無い時は連続レベルアップを抜ける
				if ( levelupBuildingList_.Count == 0 ||
					 button_.IsClickReturnButton ||	//戻るボタンならば抜ける(戻るボタンか建物の長押しでしか設定されない)
					 operator_.IsGridOverClick )	//グリッド長押しでは抜ける
				{
					//選択状態のアイコンを戻す
					endStatusContinueLevelupList();
					transition( idle );
				}
				else
				{
					if ( operator_.IsGridInTap && (lastSelectBuilding_ != false) && !lastSelectBuilding_.IsFreezing )
					{
						// Tapping a building that can level up plays a sound and goes back to
						// levelup, which returns here on the next Execute. Tapping any other
						// building ends the chain.
						if ( lastSelectBuilding_.CanLevelUp )
						{
							ServiceLocator<SoundPlayer>.Instance.sePlay( "se011" );
							operator_.SelectBuilding = lastSelectBuilding_;
							transition( levelup );
						}
						else
						{
							//選択アイコンはもどす
							endStatusContinueLevelupList();
							transition( idle );
						}
					}
					else if( null != operator_.PointingBuilding && operator_.PointingBuilding.IsEvent && !checker_.IsEnableObstruction( operator_.PointingBuilding ) )
					{
						if( lastSelectBuilding_ != operator_.PointingBuilding )
						{
							if( null != lastSelectBuilding_ )
							{
								lastSelectBuilding_.endMouseOverIcon();
								ResetBuildingStatus( lastSelectBuilding_ );
							}
							lastSelectBuilding_ = null;
						}
						else
						{
							if ( null != operator_.PointingBuilding )
							{
								if( operator_.IsHold )
								{
									operator_.PointingBuilding.startMouseOverIcon();
								}
								CheckBuildingColor( operator_.PointingBuilding );
							}
						}
			}
					else
					{
						if ( null != operator_.PointingBuilding )
						{
							if( operator_.IsHold )
							{
								// Passes CanLevelUp so the hover icon can differ between valid and
								// invalid level-up targets. The highlight is applied on every
								// frame before the selection check.
								operator_.PointingBuilding.startMouseOverIcon( operator_.PointingBuilding.CanLevelUp );
							}
							CheckBuildingColor( operator_.PointingBuilding );
						}
						if( lastSelectBuilding_ != operator_.PointingBuilding )
						{
							if( null != lastSelectBuilding_ )
							{
								lastSelectBuilding_.endMouseOverIcon();
								ResetBuildingStatus( lastSelectBuilding_ );
							}
							if ( null != operator_.PointingBuilding )
							{
								if( operator_.IsHold )
								{
									operator_.PointingBuilding.startMouseOverIcon( operator_.PointingBuilding.CanLevelUp );
								}
								CheckBuildingColor( operator_.PointingBuilding );
							}
							lastSelectBuilding_	= operator_.PointingBuilding;
						}
					}
				}
				break;
			case	FSMBase.Signal.Exit:
				GameObjectUtil.SetActiveRecursively( button_.selectLevelUp_.gameObject, false );
				unlockOnlyReturn();
				if( null != lastSelectBuilding_ )
				{
					lastSelectBuilding_.endMouseOverIcon();
					ResetBuildingStatus( lastSelectBuilding_ );
				}
				break;
		}
		
		return	0;
	}

	/// <summary>
	/// Asks the server for the products the selected building can make, then opens ProductWindow.
	/// The window's callback sets isResult_ and result_, which Execute reads to start a crop or
	/// return to idle.
	/// </summary>
	private int menuFarm( int signal )
	{
		switch( signal )
		{
		case	FSMBase.Signal.Enter:
			lastCanSwipe_ = camera_.CanSwipe;
			camera_.CanSwipe = false;
			// Stops building info updates while the product window is open. Exit turns them back
			// on.
			operator_.IsUpdateBuildingInfo = false;
			isResult_ = false;

			ServiceLocator<RpcQueue>.Instance.reliable
				(
					( sender )=>
					{
						WebApiClient client = (WebApiClient)sender;
						client.getProductsByBuilding( operator_.SelectBuilding.buildingParameter.id_,
								(result)=>
								{
									Hashtable results = (Hashtable)result;
									// Adds the building's level and type to the server reply, so
									// ProductWindow receives them together with the product data.
									results.Add( "level", operator_.SelectBuilding.buildingParameter.level_ );
									results.Add( "buildingTypeId", operator_.SelectBuilding.buildingParameter.buildingTypeId_ );
									ServiceLocator<WindowController>.Instance.create("ProductWindow", "Produce", results, true, false, false, (winResult)=>
									{
										isResult_	= true;
										result_	= winResult;
									});
								}
							);

					}
				);

			break;
		case	FSMBase.Signal.Execute:
			if( isResult_ )
			{
				// Uses the window's result name as the product. Any result other than ok or close
				// keeps the state waiting.
				if( result_.id == WindowController.WindowResultId.ok )
				{
					produceType_	= result_.name;
					transition( startCrop );
				}
				else if( result_.id == WindowController.WindowResultId.close )
				{
					transition( idle );
				}
			}
			break;
		case	FSMBase.Signal.Exit:
			operator_.IsUpdateBuildingInfo = true;
			camera_.CanSwipe = lastCanSwipe_;
			break;
		}
		
		return	0;
	}
	
	/// <summary>
	/// Skips the product window for single-product buildings. It fetches the products and stores a
	/// key from the table, then Execute starts the crop once produceType_ is set.
	/// </summary>
	private int startSingleCrop( int signal )
	{
		switch( signal )
		{
		case	FSMBase.Signal.Enter:
			ServiceLocator<SoundPlayer>.Instance.sePlay("se069");

			ServiceLocator<RpcQueue>.Instance.reliable
				(
					( sender )=>
					{
						WebApiClient client = (WebApiClient)sender;
						client.getProductsByBuilding( operator_.SelectBuilding.buildingParameter.id_,
								(result)=>
								{
									Hashtable results = (Hashtable)result;
									Hashtable products = (Hashtable)results[ "products" ];
									// Keeps the last key enumerated. With one product that key is
									// the product. Hashtable order is unspecified, and with an
									// empty table produceType_ stays null and Execute keeps
									// waiting.
									foreach( string productName in products.Keys )
									{
										produceType_ = productName;
									}
								}
							);

					}
				);
			break;
		case	FSMBase.Signal.Execute:
			if(produceType_ != null)
			{
				transition( startCrop );
			}
			break;
		case	FSMBase.Signal.Exit:
			break;
		}

		return	0;
	}

	/// <summary>
	/// Submits one crop on Enter. On failure it picks the PP or resource dialog. On success it
	/// either starts the continue-crop flow or returns to idle.
	/// </summary>
	private int startCrop( int signal )
	{
		PoliticBuilding.ErrorType	result;
		// Is evaluated on every call, including Execute and Exit, so produceType_ and
		// SelectBuilding must both be set whenever this state runs.
		string givenProduceCode = calcProductCode(produceType_, operator_.SelectBuilding.Grade);
		switch( signal )
		{
		case	FSMBase.Signal.Enter:
			result = operator_.SelectBuilding.submitProduce( givenProduceCode );
			if( result != PoliticBuilding.ErrorType.Success )
			{
				// Returns the name of the lacking resource. An empty result sends the player to
				// the PP dialog instead of the resource dialog.
				errorSource_ = operator_.SelectBuilding.emptyProductCosts( givenProduceCode );
				if( errorSource_.Length == 0 )
				{
					errorSource_ = "pp";
					errMess_ = PoliticCostEmptyMsg.ErrorType.Product;
					transition( errorMenuPP );
				}
				else
				{
					errMess_ = PoliticCostEmptyMsg.ErrorType.Product;
					transition( errorMenu );
				}
			}
			else
			{
				string	selectTypeId	= operator_.SelectBuilding.buildingParameter.buildingTypeId_;
				sameBuildingList_	= Map.BuildingList.makeContinueCropList( selectTypeId );
				// Continues only when other matching buildings exist and the type's produce mode
				// is manual. Otherwise the flow returns to idle.
				if( 0 < sameBuildingList_.Count && Map.BuildingTable.getProduceType( selectTypeId ) == BuildingsTableAccessor.ProduceType.manual )
				{
					transition( continueCrop );
				}
				else
				{
					transition( idle );
				}
			}
			break;
		case	FSMBase.Signal.Execute:
			break;
		case	FSMBase.Signal.Exit:
			break;
		}
		
		return	0;
	}

	/// <summary>
	/// Keeps planting the same product. Single taps go through onClickContinue, and the produce
	/// button calls onSelectProduce to plant on every matching building at once.
	/// </summary>
	private int continueCrop( int signal )
	{
		Dictionary<string,int>					resource	= userStatus_.getResource();
		// Recomputes on every call from the current resources, so the "xN" label drops as
		// resources are spent. For example, 4 candidates with resources for only 2 show "x2".
		PoliticBuildingList.ProduceBuildingsResult	result	= Map.BuildingList.calcSelectProduceCount( produceType_, sameBuildingList_, resource );
		int							decide	= result.decideList_.Count;
		switch( signal )
		{
		case	FSMBase.Signal.Enter:
			lastBuildingTypeId_ = operator_.SelectBuilding.buildingParameter.buildingTypeId_;
			lastProduce_	= produceType_;
			string productCode = calcProductCode( lastProduce_, operator_.SelectBuilding.Grade );
			// Clears the selection so onClickContinue's routing uses only the building tapped
			// next.
			operator_.SelectBuilding	= null;
			lockOnlyReturn();
			button_.selectProduceStatus	= true;
			button_.setCallbackSelectProduce( onSelectProduce );
			button_.selectProduceText	= "x" + decide.ToString();
			button_.setStatusCropMsg( true, productCode );
			startStatusContinueCropList();
			operator_.IsHold = false;
			break;
		case	FSMBase.Signal.Execute:
			// Transitions to idle, but the rest of this Execute pass still runs in the same frame.
			if( button_.IsClickReturnButton || operator_.IsGridOverClick  )
			{
				transition( idle );
			}
			
			if( operator_.IsGridInHold )
			{
				operator_.IsHold = true;
			}
			button_.selectProduceText = "x" + decide.ToString();

			if ( operator_.IsGridInTap && (lastSelectBuilding_ != false) && !lastSelectBuilding_.IsFreezing )
			{
				onClickContinue();
				ResetBuildingStatus( lastSelectBuilding_ );
			}
			else if( null != operator_.PointingBuilding && operator_.PointingBuilding.IsEvent && !checker_.IsEnableObstruction( operator_.PointingBuilding ) )
			{
				if( lastSelectBuilding_ != operator_.PointingBuilding )
				{
					if( null != lastSelectBuilding_ )
					{
						lastSelectBuilding_.endMouseOverIcon();
						ResetBuildingStatus( lastSelectBuilding_ );
					}
					lastSelectBuilding_ = null;
				}
				else
				{
					if ( null != operator_.PointingBuilding )
					{
						if( operator_.IsHold )
						{
							operator_.PointingBuilding.startMouseOverIcon();
						}
						CheckBuildingColor( operator_.PointingBuilding );
					}
				}
			}
			else
			{
				if( lastSelectBuilding_ != operator_.PointingBuilding )
				{
					if( null != lastSelectBuilding_ )
					{
						lastSelectBuilding_.endMouseOverIcon();
						ResetBuildingStatus( lastSelectBuilding_ );
					}
					if ( null != operator_.PointingBuilding )
					{
						if( operator_.IsHold )
						{
							operator_.PointingBuilding.startMouseOverIcon();
						}
						CheckBuildingColor( operator_.PointingBuilding );
					}
					lastSelectBuilding_	= operator_.PointingBuilding;
				}
				else
				{
					if ( null != operator_.PointingBuilding )
					{
						if( operator_.IsHold )
						{
							operator_.PointingBuilding.startMouseOverIcon();
						}
						CheckBuildingColor( operator_.PointingBuilding );
					}
				}
			}
			break;
		case	FSMBase.Signal.Exit:
			button_.setStatusCropMsg( false, null );
			button_.selectProduceStatus	= false;
			unlockOnlyReturn();
			if( null != lastSelectBuilding_ )
			{
				lastSelectBuilding_.endMouseOverIcon();
				ResetBuildingStatus( lastSelectBuilding_ );
			}
			endStatusContinueCropList();
			break;
		}
		
		return	0;
	}
	
	//連続収穫対象建物にアイコン
	private void startStatusContinueCropList()
	{
		//アイコンのアニメーションが連続収穫対象建物にと同じ、をここでは同じ挙動をする
		foreach( PoliticBuilding building in sameBuildingList_ )
		{
			building.startIcon("ui1_550_048_1");
		}
	}
	
	//連続収穫対象建物アイコンを元に戻す
	private void endStatusContinueCropList()
	{
		foreach( PoliticBuilding building in sameBuildingList_ )
		{
			building.calcNowIcon();
		}
	}

	/// <summary>
	/// Rebuilds a product id for a given grade by keeping parts 0, 1 and 3 and replacing part 2
	/// with the grade in two digits, then appending "_1_1". For example, "a_b_c_d" with grade 3
	/// becomes "a_b_03_d_1_1". Fewer than four parts throws.
	/// </summary>
	private string calcProductCode( string product, int grade )
	{
		string[]	arr	= product.Split( '_' );
		return	arr[0] + "_" + arr[1] + "_" + grade.ToString( "D2" ) + "_" + arr[3] + "_1_1";
	}


	private void onSelectProduce()
	{
		Debug.Log( "onSelectProduce" );
		transition( phaseSelectProduceAll );
	}

	/// <summary>
	/// Updates the local status after a successful bulk produce. It takes one PP per building, so 3
	/// buildings cost 3 PP, and pays each building's product costs for its own product code.
	/// </summary>
	public void payoutCosts( ArrayList buildingList, string baseProductId )
	{
		UserStatus	userStatus	= Singleton<UserStatus>.Instance;
		userStatus.addActionPoint( UserStatus.politicActionPointkeyName_g, -buildingList.Count );

		foreach( PoliticBuilding building in buildingList )
		{
			string	productCode	= building.calcProductCode( baseProductId );
			building.payOutProductCosts( productCode );
		}
	}

	// 複数建物の作物成長タスク生成
	private int phaseSelectProduceAll( int signal )
	{
		switch( signal )
		{
		case	FSMBase.Signal.Enter:
			lockOnlyReturn();
			lockStatusButton();
			button_.selectProduceStatus	= true;
			button_.selectProduceText	= "x" + sameBuildingList_.Count.ToString();
			// Replaces the callback with a no-op, so a second press cannot queue another bulk
			// request while this one is pending.
			button_.setCallbackSelectProduce( ()=>{} );


			Dictionary<string,int>	resource	= userStatus_.getResource();
			buildingResult_	= Map.BuildingList.calcSelectProduceCount( lastProduce_, sameBuildingList_, resource );
			
			selectProduceList_	= buildingResult_.decideList_;
			if( selectProduceList_.Count == 0 )
			{
				// Sets isQuit_ at once when no building qualifies, so Execute goes straight to the
				// result check.
				isQuit_	= true;
			}
			else
			{
				foreach( PoliticBuilding building in selectProduceList_ )
				{
					building.beginWaitingIcon();
				}
				
				isQuit_	= false;
				ArrayList	buildingList = new ArrayList();
				ArrayList productList = new ArrayList();
				int produceCount = selectProduceList_.Count;

				// Builds two parallel lists in which index i holds building i's numeric id and its
				// product code. BuildingId must parse as an int.
				for(int i = 0; i < produceCount; ++i) {
					var building = (PoliticBuilding)selectProduceList_[i];
					buildingList.Add(int.Parse( building.BuildingId ) );
					productList.Add(building.calcProductCode( lastProduce_ ) );
				}
					
				ServiceLocator<RpcQueue>.Instance.reliable
					(
						( sender )=>
						{

							WebApiClient client = (WebApiClient)sender;
							client.submitBulkProduceTasks( buildingList, productList,
									(result)=>
									{
										payoutCosts( selectProduceList_, lastProduce_ );
										Hashtable results	= (Hashtable)result;
										Hashtable producingList = (Hashtable)results[ "producings" ];
										int count = 0;
										ServiceLocator<SoundPlayer>.Instance.sePlay("se010");
										foreach(PoliticBuilding building in selectProduceList_)
										{
											string uid = building.BuildingId;

											Hashtable eachHash = null;
											if(producingList.ContainsKey(uid)) {
												eachHash = (Hashtable)producingList[uid];
											}
											// Staggers the cost message by 0.1 seconds per
											// building, giving 0, 0.1, 0.2 and so on. eachHash and
											// waitTimer are declared inside the loop, so each
											// delegate captures its own values.
											float waitTimer = count*0.1f;
											building.endWaitingIcon( delegate {
												if(eachHash != null){
													building.updateProduce(eachHash);
												} else {
													Debug.Log("not exist buildingId: " + uid);
												}
												building.calcNowIcon();
												building.resourceMsg_Cost(waitTimer);
											} );
											count++;
										}
										isQuit_	= true;
									}
								);

						}
					);

			}
			break;
		case	FSMBase.Signal.Execute:
			if( isQuit_ )
			{
				// Returns to idle only when every candidate was handled. Other results go through
				// phaseWaiting, which pauses before showing why some buildings were left out.
				if( buildingResult_.result_ == PoliticBuildingList.ProduceBuildingsResult.Result.ok )
				{
					transition( idle );
				}
				else
				{
					transition( phaseWaiting );
				}
			}
			break;
		case	FSMBase.Signal.Exit:
			button_.selectProduceStatus	= false;
			unlockStatusButton();
			unlockOnlyReturn();
			break;
		}
		return	0;
	}

	// 1建物*複数作物テストのためのウェイト
	private int phaseWaiting( int signal )
	{
		switch( signal )
		{
		case	FSMBase.Signal.Enter:
			operator_.lockOperate();
			lockStatusButton();
			waitTimer_	= 0.75f;
			break;
		case ( FSMBase.Signal.Execute ):
			waitTimer_ -= Time.deltaTime;
			if ( 0.0f >= waitTimer_ )
			{
				switch (buildingResult_.result_)
				{
				case PoliticBuildingList.ProduceBuildingsResult.Result.error_pp:
					transition(errorMenuPP);
					break;
				case PoliticBuildingList.ProduceBuildingsResult.Result.error_resource:
					errorSource_ = buildingResult_.error_resource;
					errMess_ = PoliticCostEmptyMsg.ErrorType.Product;
					transition(errorMenu);
					break;
				default:
					Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
					break;
				}
			}
			break;
		case ( FSMBase.Signal.Exit ):
			unlockStatusButton();
			operator_.unlockOperate();
			break;
		default:
			break;
		}
		return 0;
	}

	/// <summary>
	/// Is shared by menuFarm and errorMenu. Each of them resets isResult_ on Enter before waiting
	/// for its window's callback.
	/// </summary>
	private bool isResult_ = false;
	private WindowController.WindowResult result_;

	/// <summary>
	/// Shows the cost-empty window built from errorSource_ and errMess_, and returns to idle once
	/// the window reports back.
	/// </summary>
	private int errorMenu( int signal )
	{
		switch( signal )
		{
		case	FSMBase.Signal.Enter:
			operator_.lockOperate();
			isResult_	= false;
			PoliticCostEmptyMsg.costEmptyWindowFromResourceName( errorSource_, errMess_,
				(result) =>
				{
					isResult_	= true;
				}
			);
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			break;
		case	FSMBase.Signal.Execute:
			if( isResult_ )
			{
				isResult_	= false;
				transition( idle );
			}
			break;
		case	FSMBase.Signal.Exit:
			operator_.unlockOperate();
			break;
		default:
			break;
		}
		return	0;
	}

	/// <summary>
	/// Becomes true when the PP dialog, and any inventory window it opened, has closed.
	/// </summary>
	private bool isWindowClosed_ = false;

	/// <summary>
	/// Shows a fixed lack-of-PP message and does not read errorSource_ or errMess_. Choosing ok
	/// opens the PP inventory and waits for it to close, and any other result closes the dialog
	/// directly. Both paths return to idle.
	/// </summary>
	private int errorMenuPP( int signal )
	{
		switch( signal )
		{
		case	FSMBase.Signal.Enter:
			operator_.lockOperate();
			lockStatusButton();
			Hashtable results = new Hashtable();
			results.Add("DialogCode", "SYSTEM_MSG_ERROR_LACK_OF_PP" );
			isWindowClosed_ = false;
			ServiceLocator<WindowController>.Instance.createMessageWindow
			( 
				MessageWindow.MessageWindowSize.s
				, MessageWindow.MessageWindowType.a
				, results
				, true
				, false
				, false
				, (result) =>
					{
							if(result.id == WindowController.WindowResultId.ok)
							{
								PoliticMenuWindow.openInventryPP(() => { 
										isWindowClosed_ = true; 
									});
							} 
							else 
							{ 
								isWindowClosed_ = true; } 
							}
			);
			break;
		case (FSMBase.Signal.Execute):
			if (isWindowClosed_)
			{
				transition(idle);
			}
			break;
		case	FSMBase.Signal.Exit:
			unlockStatusButton();
			operator_.unlockOperate();
			break;
		default:
			break;
		}
		return	0;
	}
	
	//ステータスボタンのロック
	private void lockStatusButton()
	{
		// StatusView.Instance can be null here, so both helpers check for it before setting the
		// lock.
		if (statusView_ != null)
		{
			statusView_.IsLocked	= true;
		}
	}
	
	//ステータスボタンのアンロック
	private void unlockStatusButton()
	{
		if (statusView_ != null)
		{
			statusView_.IsLocked	= false;
		}
	}
	
	/// <summary>
	/// Is registered as the collective button's callback by levelup after a successful single
	/// level-up.
	/// </summary>
	private void startCollectiveLevelUp()
	{
		transition( phaseCollectivelyLevelUp );
	}
	
	/// <summary>
	/// Sends one request that levels up every planned building at once. The reply callback applies
	/// the new parameters, PP and resources, and then chooses idle or the error phase. Execute does
	/// nothing, so every transition out happens from the callback.
	/// </summary>
	private int phaseCollectivelyLevelUp( int signal )
	{
		switch( signal )
		{
		case	FSMBase.Signal.Enter:
			lockOnlyReturn();
			lockStatusButton();
			button_.setCallbackSelectLevelUp( ()=>{} );
			
			ArrayList			levelupBuildingList	= Map.BuildingList.makeContinueLevelupList();
			// Returns without queueing a request when no building is eligible.
			if ( levelupBuildingList.Count <= 0 )
			{
				return 0;
			}
			
			//実施済みだから、リストの取得しなおし
			collectiveInfo_	= Map.BuildingList.makeCollectivelyLevelupList( levelupBuildingList );

            ArrayList levelupBuildingIds    = new ArrayList();
            ArrayList levelupTimes          = new ArrayList();

            //通信前にアイコンを待機中にしておく
	        foreach( KeyValuePair<string, int> pair in collectiveInfo_.building_upLevel_ )
			{
				PoliticBuilding building	= Map.BuildingList.getBuilding( pair.Key );
				building.endIcon();
				building.beginWaitingIcon();
				
                levelupBuildingIds.Add( pair.Key );
                levelupTimes.Add( pair.Value );
			}
			
			GameObjectUtil.SetActiveRecursively( button_.selectLevelUp_.gameObject, false );

			ServiceLocator<RpcQueue>.Instance.reliable
				(
					( sender )=>
					{

						WebApiClient client = (WebApiClient)sender;
                        client.levelUpBuildingCollectively( levelupBuildingIds, levelupTimes,
								(result)=>
								{
									Hashtable	results	= (Hashtable)result;
									Hashtable	buildings	= (Hashtable)results[ "resultBuildings" ];

		                                foreach (DictionaryEntry building in buildings)
		                                {
			                                PoliticBuilding contextBuilding = Map.BuildingList.getBuilding(building.Key.ToString());
		                                	// Skips ids the server returns that have no matching
		                                	// building on the map.
		                                	if (contextBuilding != null)
		                                	{
				                                contextBuilding.buildingParameter.set((Hashtable)building.Value);
								                contextBuilding.endWaitingIcon( delegate { contextBuilding.calcNowIcon(); } );
								            }
                                        }

									UserStatus.updateKokudaka( results );

									// The server returns totalUsedPoint as a double, so it is
									// unboxed as double before the cast to int; a cast straight
									// to int would throw.
									userStatus_.addActionPoint( UserStatus.politicActionPointkeyName_g, -(int)(double)results[ "totalUsedPoint" ] );
							        Hashtable   costResults     = (Hashtable)results[ "restResources" ];

							        //消費したリソースのリストを作成(所持リソースが徐々に下がっていく演出のため)
							        Dictionary<string, int> costList    = new Dictionary<string, int>();
							        foreach( DictionaryEntry entry in costResults )
							        {
								        Hashtable   resource    = (Hashtable)entry.Value;
								        if( resource.ContainsKey( "amount" ) )
								        {
									        string  resourceType    = entry.Key.ToString();
									        int     beforeAmount    = userStatus_.getResourceValue( resourceType );
									        int     afterAmount     = (int)(double)resource[ "amount" ];
									        // Records the amount consumed and applies the same
									        // change to the local status. For example, 500 before
									        // and 350 after gives a cost of 150 and adds -150.
									        costList.Add( resourceType, ( beforeAmount - afterAmount ) );
									        userStatus_.addResourceValue( resourceType, ( afterAmount - beforeAmount )	);
								        }
							        }

									PoliticScriptCommand.playNavigatorVoice(NavigatorVoiceTableAccessor.VoiceScene.Celebrate);
                                    foreach (DictionaryEntry building in buildings)
                                    {
								        PoliticBuilding contextBuilding = Map.BuildingList.getBuilding(building.Key.ToString());
                                        // Starts the cost and level-up message on the first
                                        // returned building only. The break stops the loop after
                                        // one building.
                                        contextBuilding.StartCoroutine(contextBuilding.costAndLevelUpMsg(costList));
                                        break;
                                    }

									// Opens an error when the plan stopped early for lack of PP or
									// resources, otherwise clears the level-up icons and returns
									// to idle.
									if( collectiveInfo_.stopReason_ != PoliticBuilding.ErrorType.Success )
									{
										transition( phaseErrorBuildingLevelUp );
									}
									else
									{
										endStatusContinueLevelupList();
										transition( idle );
									}
							});

					}
				);
			break;
		case ( FSMBase.Signal.Execute ):
			break;
		case	FSMBase.Signal.Exit:
			unlockOnlyReturn();
			unlockStatusButton();
			break;
		}
		return	0;
	}
	
	/// <summary>
	/// Pauses for 0.75 seconds with input locked, then opens the PP or resource dialog according to
	/// collectiveInfo_.stopReason_. Any other reason only logs an error.
	/// </summary>
	private int phaseErrorBuildingLevelUp( int signal )
	{
		switch( signal )
		{
		case	FSMBase.Signal.Enter:
			operator_.lockOperate();
			lockStatusButton();
			waitTimer_	= 0.75f;
			break;
		case ( FSMBase.Signal.Execute ):
			waitTimer_ -= Time.deltaTime;
			if ( 0.0f >= waitTimer_ )
			{
				switch( collectiveInfo_.stopReason_ )
				{
				case	PoliticBuilding.ErrorType.lackOfActionPoints:
					endStatusContinueLevelupList();
					errorSource_ = "pp";
					errMess_ = PoliticCostEmptyMsg.ErrorType.LevelUp;
					transition( errorMenuPP );
					break;
				case	PoliticBuilding.ErrorType.lackOfCosts:
					endStatusContinueLevelupList();
					errorSource_		= collectiveInfo_.lackedResourceName_;
					errMess_ = PoliticCostEmptyMsg.ErrorType.LevelUp;
					transition( errorMenu );
					break;
				default:
					Debug.LogError( "Error: PoliticFSMProduct.levelup() " );
					break;
				}
			}
			break;
		case ( FSMBase.Signal.Exit ):
			unlockStatusButton();
			operator_.unlockOperate();
			break;
		default:
			break;
		}
		return 0;
	}
}
