/*
 * Opens the water-trade window for the selected building in three steps: it fetches the building's
 * fleet data, then the friends' trader data, then shows a window with both. When the window closes
 * it returns to Product mode. Each step issues its request in Enter and moves on in Execute when
 * its callback sets isQuit_. The flag is reset at each Enter, so one step's completion never
 * carries into the next. The two responses are kept in fields for the window message.
 */
using UnityEngine;
using System.Collections;

//定期的に利益の出る交易の主処理
public class PoliticFSMWaterTradeEntry : PoliticFSMBase
{
	bool isQuit_;
	BuildingWaterBorneTradeTableAccessor waterTable_;
	Hashtable fleetHash_ = null;
	Hashtable friendHash_ = null;

	public PoliticFSMWaterTradeEntry(PoliticMap map) : base(map)
	{
		waterTable_ = Singleton<BuildingWaterBorneTradeTableAccessor>.Instance;
		transition(getFleetInfo);
	}

	static public PoliticFSMWaterTradeEntry create(PoliticMap map)
	{
		return new PoliticFSMWaterTradeEntry(map);
	}

	int getFleetInfo(int signal)
	{
		switch (signal) {
		case FSMBase.Signal.Enter:
			{
				isQuit_ = false;
				RpcQueue queue = ServiceLocator<RpcQueue>.Instance;
				// The map and building ids are read when the queued call runs, not at Enter, so
				// they follow the selection at that moment.
				queue.reliable(delegate(System.Object sender) {
					WebApiClient wClient = (WebApiClient)sender;
					wClient.getFleetWaterTrade(Map.MapInfo.MapId, Map.Operator.SelectBuilding.BuildingId, delegate(System.Object result) {
						fleetHash_ = (Hashtable)result;
						isQuit_ = true;
					});
				});
			}
			break;

		case FSMBase.Signal.Execute:
			if(isQuit_) {
				transition(getFriendInfo);
			}
			break;

		case FSMBase.Signal.Exit:
			break;
		}

		return 0;
	}

	int getFriendInfo(int signal)
	{
		switch (signal) {
		case FSMBase.Signal.Enter:
			{
				isQuit_ = false;
				friendHash_ = null;
				RpcQueue queue = ServiceLocator<RpcQueue>.Instance;
				queue.reliable(delegate(System.Object sender) {
					WebApiClient wClient = (WebApiClient)sender;
					wClient.getFriendsWaterTrade(delegate(System.Object result) {
						Hashtable response = (Hashtable)result;
						// A response without "traders" leaves friendHash_ null, and the window
						// then receives null for "friends".
						if(response.ContainsKey("traders")){
							friendHash_ = (Hashtable)response["traders"];
						}
						isQuit_ = true;
					});
				});
			}
			break;
			
		case FSMBase.Signal.Execute:
			if(isQuit_) {
				transition(waitMenu);
			}
			break;
			
		case FSMBase.Signal.Exit:
			break;
		}
		
		return 0;
	}
	
	int waitMenu(int signal)
	{
		switch (signal) {
		case FSMBase.Signal.Enter:
			// Input is locked only while the window is shown; the fetch states before this do not
			// lock it.
			Map.Operator.lockOperate();
			isQuit_ = false;
			ServiceLocator<WindowController>.Instance.setMaskCamera (WindowController.WindowMaskCamera.uiCamera);
			string SheetName = waterTable_.getSheetName(Map.Operator.SelectBuilding.BuildingTypeId, Map.MapInfo.MapId);
			
			Hashtable message = new Hashtable {
				{"mapId", Map.MapInfo.MapId},
				{"buildingId", Map.Operator.SelectBuilding.BuildingId},
				{"sheet", SheetName},
				{"fleet", fleetHash_},
				{"friends", friendHash_}
			};
			// The callback ignores the window result, so any close of the window leads back to
			// Product mode.
			ServiceLocator<WindowController>.Instance.create ("PoliticWaterTradeEntryWindow", "WaterTradeWindow", message, true, false, false, delegate(WindowController.WindowResult result) {
				isQuit_ = true;
			});
			break;

		case FSMBase.Signal.Execute:
			if(isQuit_) {
				Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
			}
			break;
			
		case FSMBase.Signal.Exit:
			Map.Operator.unlockOperate();
			break;
		}
		return 0;
	}
}
