//////////////////////////////////////////////////////////////////////
// 除草
//////////////////////////////////////////////////////////////////////
using System.Collections;
using System.Collections.Generic;


//////////////////////////////////////////////////////////////////////
//////////////////////////////////////////////////////////////////////
public class HarvestCompare : IComparer
{
    public HarvestCompare()
    {
    }

    /// <summary>
    /// Orders buildings for harvesting: higher CategoryType first, then smaller GridPosition.y,
    /// then larger GridPosition.x. Both arguments must be PoliticBuilding or the casts throw.
    /// Differences are cast to int, so coordinate gaps below 1 count as equal. Example: a at (3,2)
    /// and b at (5,2) in the same category give dy 0 and dx 2, so a sorts after b.
    /// </summary>
    int IComparer.Compare(System.Object a, System.Object b)
    {
    	PoliticBuilding pa = (PoliticBuilding)a;
    	PoliticBuilding pb = (PoliticBuilding)b;
    	
    	if(pa.CategoryType != pb.CategoryType)
    	{
    		return ((int)pb.CategoryType) - ((int)pa.CategoryType);
    	}
    	
    	float dx = pb.GridPosition.x - pa.GridPosition.x;
    	float dy = pa.GridPosition.y - pb.GridPosition.y;
    	if(dy == 0.0f)
    	{
    		return ((int)dx);
    	}
    	
        return ((int)dy);
    }
}

//////////////////////////////////////////////////////////////////////
//////////////////////////////////////////////////////////////////////
public class PoliticFSMAutoHarvest : PoliticFSMBase
{
	/// <summary>
	/// Ids of the buildings sent in the request. They are kept so noticeResult can find the same
	/// buildings when the reply arrives.
	/// </summary>
	System.Collections.ArrayList buildingList_ = null;
	/// <summary>
	/// Set when there is nothing to harvest, or once the server reply has been handled. startWait
	/// polls it to switch to Product mode.
	/// </summary>
	bool isComplete_ = false;

    private PoliticFSMAutoHarvest(PoliticMap map)
		: base(map)
    {
    	// 処理を繋げる
        transition(new FSMBase.State(startWait));
    }

    public static PoliticFSMAutoHarvest create(PoliticMap map)
    {
        return new PoliticFSMAutoHarvest(map);
    }
    
    //////////////////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////////////////
    
    private int startWait(int signal)
    {
        switch(signal)
        {
        case FSMBase.Signal.Enter:
			// If no request is sent, isComplete_ is set at once, so the first Execute switches to
			// Product mode.
			if(!requestCompleteTasks())
			{
				isComplete_ = true;	// 実施しなかった場合は直ちにｵﾜﾘ
			}
			else
			{
				// 除草開始の音声再生要求
				PoliticScriptCommand.playNavigatorVoice(NavigatorVoiceTableAccessor.VoiceScene.HarvestAll);
			}
            break;

        case FSMBase.Signal.Execute:
			if(isComplete_)
			{
				Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);	// 完了したらｱﾎﾞかﾀﾞﾝｽ
			}
            break;

        case FSMBase.Signal.Exit:
            break;
        }
        return 0;
    }
    
    /// <summary>
    /// Returns false with no request when makeList yields null (no action points) or an empty list.
    /// Otherwise it queues completeTasks and returns true before the reply arrives.
    /// </summary>
    private bool requestCompleteTasks()
    {
    	buildingList_ = makeList();
    	if((null == buildingList_) || (buildingList_.Count == 0))
    	{
    		return false;
    	}

		// リクエスト                
		RpcQueue queue = ServiceLocator<RpcQueue>.Instance;
		queue.reliable((sender) =>
		{
			WebApiClient webapi = (WebApiClient)sender;
	        webapi.completeTasks(buildingList_, 
	        	(result)=>
	        	{
	        		// The user status updates run before noticeResult. isComplete_ is set last, so
	        		// the state machine leaves only after the buildings were told how to finish.
	        		Hashtable hash = (Hashtable)result;
					// 漢拓値関連の更新				
					UserStatus.updateKokudaka(hash);
					// 所持建物種類の更新				
					Singleton<UserStatus>.Instance.setTotalBuildingCount(hash);
					Singleton<UserStatus>.Instance.addCharacterCount(hash);
					Singleton<UserStatus>.Instance.addEquipCount(hash);
	            	noticeResult(buildingList_, result);
	            	isComplete_ = true;
	            }
	        );			
        });
        
        return true;
    }
    
    private ArrayList makeList()
    {
    	// アクションポイントが０なら除草できない
    	int ap = Singleton<UserStatus>.Instance.getActionPointValue(UserStatus.politicActionPointkeyName_g);
    	if(ap == 0)
    	{
    		return null;
    	}
    	
    	// 除草できるリストを順序ソートする
    	ArrayList buildingList = Map.BuildingList.getBuildingList4Complete();
    	buildingList.Sort(new HarvestCompare());
		
		// 除草リストを作る
		ArrayList list = new ArrayList();
		// Each building enters auto-harvest mode as it is listed, so every id sent to the server
		// has a building waiting for endAutoHarvest or cancelAutoHarvest.
		foreach(PoliticBuilding building in buildingList)
		{
			// 除草リストの作成
			list.Add(building.buildingParameter.id_);
			// AutoHarvestで除草するモードにする
			building.startAutoHarvest();
		}
		
		return list;
    }
    
    private void noticeResult(ArrayList list, object result)
    {
    	// errorReason の有無でエラー判定する
    	Hashtable hash = (Hashtable)result;
		string errorReason = (string)hash["errorReason"];
		// Any errorReason cancels every listed building that is still found, and no action points
		// are charged.
		if(null != errorReason)
		{
			// 対応する建物に終了を促す
			for(int i = 0; i < list.Count; i++)
			{
				PoliticBuilding building = Map.BuildingList.getBuilding((string)list[i]);
				if(building)
				{
					building.cancelAutoHarvest();
				}
			}
			return;
		}
		
		// ｱｸｼｮﾝﾎﾟｲﾝﾄを減らす
		int harvestCost = Singleton<DefinesTableAccessor>.Instance.getAutoHarvestPoint();
		// A single building costs 1 point. Two or more cost the table's flat auto-harvest cost,
		// whatever the count.
		int apPoint = (list.Count == 1) ? 1 : harvestCost;
    	Singleton<UserStatus>.Instance.addActionPoint(UserStatus.politicActionPointkeyName_g, -apPoint);;	
		
    	// 建物に終了を促す
    	float delta = 0.0f;
		for(int i = 0; i < list.Count; i++)
		{
			PoliticBuilding building = Map.BuildingList.getBuilding((string)list[i]);
			if(building)
			{
				building.endAutoHarvest(hash, delta);

				// Staggers the finishing animations. Under 20 buildings, each step is 0.15 plus
				// 0.005 for each place short of 20, so 3 buildings get delays of 0, 0.25 and
				// 0.495. From 20 buildings up, each step is 5 / count, so 40 buildings start 0.125
				// apart. A building that is not found adds no delay.
				if(list.Count < 20)
				{
					delta += 0.15f;
                    delta += (i < 20) ? 0.005f * (20 - i) : 0.0f;
				}
				else
				{
					// 20以上の場合は総時間を5秒に固定する
					delta += 5.0f / list.Count;
				}
			}
		}
    }
}
