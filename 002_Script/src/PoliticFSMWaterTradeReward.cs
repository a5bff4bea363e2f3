/*
 * Collects the finished water-trade run named by the static ProgressStatus_g, applies the returned
 * results to local tables, plays the reward script, and then returns to Product mode.
 * ProgressStatus_g must be set before this mode is created, because the first state reads it in
 * Enter. The last state's Exit clears it again. recieveWaterTrade stores the response in
 * resultHash_, and waitScript passes that on to the script.
 */
using UnityEngine;
using System.Collections;

//所定期間の終了後にとってきた時の処理
public class PoliticFSMWaterTradeReward : PoliticFSMBase
{
	WaterBorneTradeTableAccessor wbTradeTable_;
	PoliticDeckTableAccessor deckTable_;
	UserStatus userStatus_;
	Hashtable resultHash_;
	bool isQuit_;

	//使用する属性
	public static PoliticWaterTradeProgressStatus ProgressStatus_g
	{
		get;
		set;		
	}

	public PoliticFSMWaterTradeReward(PoliticMap map) : base(map)
	{
		userStatus_ = Singleton<UserStatus>.Instance;
		deckTable_ = Singleton<PoliticDeckTableAccessor>.Instance;
		transition(recieveWaterTrade);
	}

	static public PoliticFSMWaterTradeReward create(PoliticMap map)
	{
		return new PoliticFSMWaterTradeReward(map);
	}

	// タイプ報酬で必要な分をハッシュに詰め直す
	Hashtable createRewardAll(Hashtable hash)
	{
		Hashtable reward = new Hashtable();
		if(hash.ContainsKey("results") == false) {
			return reward;
		}

		Hashtable src = (Hashtable)hash["results"];
		foreach(Hashtable script in src.Values) {
			if (script.ContainsKey("reward") == false) {
				continue;
			}
			Hashtable scriptReward = (Hashtable)script["reward"];
			foreach(string key in scriptReward.Keys) {
				if (reward.ContainsKey(key)) {
					double sum = (double)reward[key];
					sum += (double)scriptReward[key];
					reward[key] = sum;
				}
				else {
					reward[key] = (double)scriptReward[key];
				}
			}
		}
		return reward;
	}

	int recieveWaterTrade(int signal)
	{
		switch (signal) {
		case FSMBase.Signal.Enter:
			Map.Operator.lockOperate();
			isQuit_ = false;
			Debug.Log ("recieve waterTrade WEB API");

			WaterBorneTradeTableAccessor wb = Singleton<WaterBorneTradeTableAccessor>.Instance;
			// The table accessor is prepared with the run's catalog id before the request is
			// queued.
			wb.setup(ProgressStatus_g.CatalogId);
			
			RpcQueue queue = ServiceLocator<RpcQueue>.Instance;
			queue.reliable(delegate(System.Object sender) {
				WebApiClient wClient = (WebApiClient)sender;
				// 報奨金
				wClient.recieveWaterTrade(ProgressStatus_g.MapId, ProgressStatus_g.BuildingId, delegate(System.Object result) {
					// All local updates happen inside the callback, before isQuit_ is set. So by
					// the time the next state starts, the deck, kokudaka, reward menu and mission
					// list already reflect the response.
					resultHash_ = (Hashtable)result;
					deckTable_.updateWaterBorneTrade(resultHash_);
					UserStatus.updateKokudaka(resultHash_);
					PoliticErrantryRewardMenu.setup(ProgressStatus_g.MapId, createRewardAll(resultHash_));
					PoliticMissionManager.Instance.MissionList.receiveWaterTrade(ProgressStatus_g.BuildingId, resultHash_);
					isQuit_ = true;
				});
			});
			break;

		case FSMBase.Signal.Execute:
			if(isQuit_) {
				transition(waitScript);
			}
			break;
			
		case FSMBase.Signal.Exit:
			// Unlocks on leaving, but waitScript locks again in its own Enter.
			Map.Operator.unlockOperate();
			break;
		}
		
		return 0;
	}
	
	// 報酬スクリプトを再生する
	int waitScript(int signal)
	{
		switch (signal) {
		case FSMBase.Signal.Enter:
			{
				Hashtable message = new Hashtable();
				message["buildingId"] = ProgressStatus_g.BuildingId;
				message["mapId"] = 2;
				message["results"] = resultHash_;
				Map.Operator.lockOperate();
				isQuit_ = false;
				startScript ("scr2_000016_01", message, delegate() {
					isQuit_ = true;
				});
			}
			break;
			
		case FSMBase.Signal.Execute:
			if (isQuit_) {
				Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
			}
			break;
			
		// ProgressStatus_g is cleared here, so the next reward run needs it set again before this
		// mode is created.
		case FSMBase.Signal.Exit:
			endScript();
			Map.Operator.unlockOperate();
			ProgressStatus_g = null;
			break;
		}
		
		return 0;
	}
}
