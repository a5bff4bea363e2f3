//////////////////////////////////////////////////////////////////////
// 生産一括
//////////////////////////////////////////////////////////////////////
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//////////////////////////////////////////////////////////////////////
//////////////////////////////////////////////////////////////////////
public class PoliticFSMCollectiveProduce : PoliticFSMBase
{
	StatusView statusView_ = null;
	UserStatus userStatus_ = null;

	/// <summary>
	/// Result of calcCollectiveProduceCount. Its decideList_ holds the buildings to produce in, and
	/// its result_ code picks between Product mode and an error menu.
	/// </summary>
	PoliticBuildingList.ProduceBuildingsResult result_ = null;
	ArrayList baseList_ = null;
	ArrayList decideList_ = null;
	
	/// <summary>
	/// Parallel lists sent to the server: entry i of buildingList_ is a numeric building id, and
	/// entry i of productList_ is that building's product code.
	/// </summary>
	ArrayList buildingList_ = null;			// 建物の情報
	ArrayList productList_ = null;			// 生産したアイテムの情報
	
	bool isQuit_ = false;
	float waitTimer_ = 0.0f;
	bool isWindowClosed_ = false;
	bool isResult_ = false;
	
	/// <summary>
	/// Resource name shown in the shortage message. It is replaced by the result's error_resource
	/// before errorMenuResource opens.
	/// </summary>
	string errorSource_ = "pp";
	
	PoliticCostEmptyMsg.ErrorType errMess_;

    private PoliticFSMCollectiveProduce(PoliticMap map)
		: base(map)
    {
    	statusView_ = StatusView.Instance;
    	userStatus_ = Singleton<UserStatus>.Instance;
    	buildingList_ = new ArrayList();
    	productList_ = new ArrayList();

    	transition(new FSMBase.State(selectProduceAll));
    }
    
    public static PoliticFSMCollectiveProduce create(PoliticMap map)
    {
        return new PoliticFSMCollectiveProduce(map);
    }
    
    //////////////////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////////////////
    
	public void payoutCosts(ArrayList buildingList)
	{
		UserStatus status = Singleton<UserStatus>.Instance;
		// Action points drop by one for each listed building, including those without a product
		// code that are skipped below. Example: 5 buildings cost 5 points.
		status.addActionPoint(UserStatus.politicActionPointkeyName_g, -buildingList.Count);
		foreach(PoliticBuilding building in buildingList)
		{
			string uid = building.SingleProduceCode;
			if(null == uid)
			{
				continue;
			}
			building.payOutProductCosts(uid);
		}
	}
    
    // 生産選出
    private int selectProduceAll(int signal)
    {
		switch(signal)
		{
		case FSMBase.Signal.Enter:
			Debug.Log(" === start collective produce === ");
			lockOperate();
			
			baseList_ = Map.BuildingList.makeCollectiveProduceList();
			Dictionary<string, int> resources = Singleton<UserStatus>.Instance.getResource();
			// Returns the chosen buildings together with an ok or error code.
			result_ = Map.BuildingList.calcCollectiveProduceCount(baseList_, resources);
			decideList_ = result_.decideList_;
			
			// With no building chosen, the request is skipped but Execute still reads result_. A
			// shortage therefore still leads to the wait and its error menu.
			if(decideList_.Count == 0)
			{
				isQuit_ = true;
				break;
			}
			
			foreach(PoliticBuilding building in decideList_)
			{
				// Each chosen building shows a waiting icon until the reply arrives;
				// endWaitingIcon below ends it.
				building.beginWaitingIcon();
			}
			
			isQuit_ = false;
			int max = decideList_.Count;
			for(int i = 0; i < max; i++)
			{
				PoliticBuilding building = (PoliticBuilding)decideList_[i];
				string uid = building.SingleProduceCode;
				if(null == uid)
				{
					continue;
				}
				
				// int.Parse needs BuildingId to be a decimal number. Buildings without a product
				// code are left out of both lists.
				buildingList_.Add(int.Parse(building.BuildingId));
				productList_.Add(uid);
			}
			
			// リクエスト
			
			RpcQueue queue = ServiceLocator<RpcQueue>.Instance;
			queue.reliable((sender) =>
			{
				WebApiClient webapi = (WebApiClient)sender;
				webapi.submitBulkProduceTasks(buildingList_, productList_,
					(result)=>
					{
						// ｱｸｼｮﾝﾎﾟｲﾝﾄを支払ったりBADGE動かしたり色々やる
						payoutCosts(decideList_);
					
                        // 作成中のイベントを発生させる
                        Hashtable resultHash = (Hashtable)result;
                        // producings is keyed by the BuildingId string. A building missing from it
                        // keeps its state and only has its icon recalculated.
                        Hashtable hashUids = (Hashtable)resultHash["producings"];
                        
                        ServiceLocator<SoundPlayer>.Instance.sePlay("se010");
                        
                        int i = 0;
                        foreach(PoliticBuilding building in decideList_)
                        {
                            string uid = building.BuildingId;
                            Hashtable eachHash = null;
                            if(hashUids.ContainsKey(uid))
                            {
                                eachHash = (Hashtable)hashUids[uid];
                            }
                            
                            // Cost messages are staggered by 0.1 per position in decideList_, so
                            // the third building shows its message at 0.2. Buildings without a
                            // product code also count as positions.
                            float waitTimer = i * 0.1f;
                            
                            building.endWaitingIcon(()=>
                            {
                                if(null != eachHash)
                                {
                                    building.updateProduce(eachHash);
                                }
                                else
                                {
                                    Debug.Log("not exist buildingId: " + uid);
                                }
                                
    	                        // 状態アイコンの表示取得
    	                        building.calcNowIcon();
    	                        
                                building.resourceMsg_Cost(waitTimer);
                            });
                            
                            i++;
                        }
                        
                        // Set after the loop; the icon callbacks registered inside it may still be
                        // pending.
                        isQuit_ = true;
	                }
	            );        
	        });

			
			break;
			
		case FSMBase.Signal.Execute:
			if(isQuit_)
			{
				// An ok code ends in Product mode. Any other code waits in phaseWaiting before its
				// error menu.
				if(result_.result_ == PoliticBuildingList.ProduceBuildingsResult.Result.ok)
				{
					Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
				}
				else
				{
					transition(new FSMBase.State(phaseWaiting));
				}
			}
			break;
			
		case FSMBase.Signal.Exit:
			unlockOperate();
			break;
		}
		
		return 0;
    }
    
    // ある程度待って終了
	private int phaseWaiting(int signal)
	{
		switch(signal)
		{
		case FSMBase.Signal.Enter:
			lockOperate();
			waitTimer_ = 0.75f;
			break;
			
		case FSMBase.Signal.Execute:
			// Counts 0.75 seconds down by Time.deltaTime, which at 60 frames per second is about
			// 45 Execute calls.
			waitTimer_ -= Time.deltaTime;
			if(waitTimer_ <= 0.0f)
			{
				
				// error_pp opens the PP dialog. error_resource stores the missing resource and the
				// Product message type before its menu. Any other code returns to Product mode.
				switch(result_.result_)
				{
					case PoliticBuildingList.ProduceBuildingsResult.Result.error_pp:
					transition(new FSMBase.State(errorMenuPP));
					break;
					
					case PoliticBuildingList.ProduceBuildingsResult.Result.error_resource:
					errorSource_ = result_.error_resource;
					errMess_ = PoliticCostEmptyMsg.ErrorType.Product;
					transition(new FSMBase.State(errorMenuResource));
					break;
					
					default:
					Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
					break;
				}
			}
			break;
			
		case FSMBase.Signal.Exit:
			unlockOperate();
			break;
		}
		
		return 0;
	}


	// PP 回復メニュー表示
	private int errorMenuPP(int signal)
	{
		switch(signal)
		{
		case FSMBase.Signal.Enter:
			lockOperate();
			isWindowClosed_ = false;
			
			Hashtable hash;
			Hashtable userData = new Hashtable();
			userData.Add("DialogCode", "SYSTEM_MSG_ERROR_LACK_OF_PP");
			hash = userData;
			
			ServiceLocator<WindowController>.Instance.createMessageWindow(
				MessageWindow.MessageWindowSize.s,
				MessageWindow.MessageWindowType.a,
				hash,
				true, false, false,
				// windowCallback
				(WindowController.WindowResult result) =>
				{
					// OK opens the PP inventory and waits for it to close; any other answer
					// finishes at once.
					if(result.id == WindowController.WindowResultId.ok)
					{
						PoliticMenuWindow.openInventryPP(()=>
						{
							isWindowClosed_ = true;
						});
					}	
					else
					{
						isWindowClosed_ = true;
					}
					
				});
			break;
			
		case FSMBase.Signal.Execute:
			if(isWindowClosed_)
			{
				Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
			}
			break;
			
			case FSMBase.Signal.Exit:
			unlockOperate();
			break;		
		}
		
		return 0;
	}

	// LACK OF MATERIAL メニュー表示
	private int errorMenuResource(int signal)
	{
		switch(signal)
		{
		case FSMBase.Signal.Enter:
			Map.Operator.lockOperate();
			isResult_ = false;
			
			// メッセージ表示
			PoliticCostEmptyMsg.costEmptyWindowFromResourceName(errorSource_, errMess_,
				(WindowController.WindowResult result) =>
				{
					// Any window result counts as done. isResult_ is cleared again when Execute
					// reads it.
					isResult_ = true;
				}
			);
			
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			break;
			
		case FSMBase.Signal.Execute:
			if(isResult_)
			{
				isResult_ = false;
				Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
			}
			break;

		case FSMBase.Signal.Exit:
			unlockOperate();
			break;
		}
		
		return 0;
	}
	
	
    //////////////////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////////////////
    
	// 入力ロック
	private void lockOperate()
	{
		// Locks map input, and also the status view when a StatusView instance was found at
		// construction. unlockOperate undoes both.
		Map.Operator.lockOperate();
		
		if(null != statusView_)
		{
			statusView_.IsLocked = true;
		}
	}
	
	// ﾛｯｸ解除
	private void unlockOperate()
	{
		Map.Operator.unlockOperate();

		if(null != statusView_)
		{
			statusView_.IsLocked = false;
		}
	}
}
