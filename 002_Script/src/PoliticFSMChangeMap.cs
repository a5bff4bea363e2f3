//////////////////////////////////////////////////////////////////////
// マップ切り替え
//////////////////////////////////////////////////////////////////////

using UnityEngine;
using System.Collections;

public class PoliticFSMChangeMap : PoliticFSMBase
{
	private Politic politic_ = null;
	private PoliticOperator operator_ = null;
	private bool isSwitch_ = false;
	private bool isQuit_ = false;
	/// <summary>
	/// Map to switch to. It comes from LauncherManager at construction, or from the window result's
	/// num in waitMenu.
	/// </summary>
	private int mapId_;
	/// <summary>
	/// isEnd_ and result_ are written by changeMapCallback and read in waitMenu's Execute.
	/// </summary>
	private bool isEnd_;
	private WindowController.WindowResult result_;

    private PoliticFSMChangeMap(PoliticMap map)
		: base(map)
    {
		politic_ = Politic.Instance;
		operator_ = map.Operator;

        // The launcher's map id is copied into MapInfo first, so MapInfo and mapId_ agree before
        // switchMap sends the id.
        Map.MapInfo.MapId = ServiceLocator<LauncherManager>.Instance.MapId;                
        mapId_ = Map.MapInfo.MapId;
        // Starts at switchMap, which notifies the server, then moves through waitMap and
        // changeMap.
        transition(new FSMBase.State(switchMap));
    }

    public static PoliticFSMChangeMap create(PoliticMap map)
    {
    	PoliticFSMChangeMap fsm = new PoliticFSMChangeMap(map);
    	if(null == fsm)
    	{
        	Debug.LogError("create failed: PoliticFSMChangeMap");
    	}
        return fsm;
    }
    
    //////////////////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////////////////

	private void changeMapCallback(WindowController.WindowResult result)
	{
		isEnd_ = true;
		result_ = result;
	}

	// マップ選択メニュー待ち
	private int waitMenu(int signal)
	{
		switch(signal)
		{
		case FSMBase.Signal.Enter:
		{
			operator_.lockOperate();
				
			isEnd_ = false;

			Hashtable param = new Hashtable();
			param.Add("mapId", Map.MapInfo.MapId);
			// Passes the current map id to the window. The window's answer arrives through
			// changeMapCallback.
			ServiceLocator<WindowController>.Instance.create("PoliticChangeMapWindow2", "ChangeMap", param, true, false, false, 
					new WindowController.WindowResultCallback(changeMapCallback));

			break;
		}
		case FSMBase.Signal.Execute:
			if(isEnd_)
			{
				// OK switches to result_.num. Any other result returns to Product mode with no map
				// change.
				if(result_.id == WindowController.WindowResultId.ok)
				{
                    mapId_ = result_.num;
                    transition(new FSMBase.State(switchMap));

				}
				else
				{
					Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
				}
			}
		
			break;
			
		case FSMBase.Signal.Exit:
			operator_.unlockOperate();
			break;
		}
		
		return 0;
	}
	
	// マップ切り替え通知
	private int switchMap(int signal)
	{
		switch(signal)
		{
		case FSMBase.Signal.Enter:
			operator_.lockOperate();

			RpcQueue queue = ServiceLocator<RpcQueue>.Instance;
            isSwitch_ = false;
			// The switchMap call goes through the reliable queue. isSwitch_ flips only when the
			// server answers, so this state waits until then.
			queue.reliable((sender) =>
			{
				WebApiClient webapi = (WebApiClient)sender;
				webapi.switchMap(mapId_, (result) =>
				{
					isSwitch_ = true;
				});
			});
			break;
			
		case FSMBase.Signal.Execute:
			if(isSwitch_)
			{
				transition(new FSMBase.State(waitMap));
			}
			break;
			
		case FSMBase.Signal.Exit:
			operator_.unlockOperate();
			break;
		}
		
		return 0;
	}

	// 待機状態(イベントリロード等を全て完了させてからｱﾎﾞ遷移させる)
	private int waitMap(int signal)
	{
		switch(signal)
		{
		case FSMBase.Signal.Enter:
			operator_.lockOperate();
			break;
			
		case FSMBase.Signal.Execute:

			if(Loader.IsSomethingLoading)
			{
				break;
			}

			// Stays here until no load is running, no operation is active and no building is
			// frozen.
			if(IsEnableChangeMap())
			{
				transition(new FSMBase.State(changeMap));
			}
			break;
			
		case FSMBase.Signal.Exit:
			operator_.unlockOperate();
			break;
		}
		
		return 0;
	}
	
	// 画面切り替え
	private int changeMap(int signal)
	{
		switch(signal)
		{
		case FSMBase.Signal.Enter:
			operator_.lockOperate();
			// The fader is played toward 1.0 here and back to 0.0 once resetMap calls back, so the
			// fade covers the map reset.
			ServiceLocator<Fader>.Instance.play(1.0f, 0.5f);
			// Unused assets are released before the map is rebuilt.
			AsyncOperation op = Resources.UnloadUnusedAssets();
			isQuit_ = false;
			politic_.resetMap(()=>
			{
				isQuit_ = true;
			});
			break;
			
		case FSMBase.Signal.Execute:
			if(isQuit_)
			{
				ServiceLocator<Fader>.Instance.play(0.0f, 0.5f);
				Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
			}
			break;
			
		case FSMBase.Signal.Exit:
			operator_.unlockOperate();
			break;
		}
		
		return 0;
	}
	
	// マップ切り替えが可能か
	private bool IsEnableChangeMap()
	{
		// オペレート中は不可
		if(PoliticOperator.IsOperated)
		{
			return false;
		}
		
		// ロックされた建物があれば不可
		int freezingCount = Map.BuildingList.getFreezingBuildingCount();
		if(freezingCount != 0)
		{
			return false;
		}
		
		return true;
	}
}
