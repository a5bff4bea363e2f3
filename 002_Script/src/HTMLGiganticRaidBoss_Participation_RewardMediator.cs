/*
 * Builds the participation reward list and sends it to the HTML page as JSON. register stores the
 * current count, which requestCore passes with 5 to getSortedData to choose the rows. Each row's
 * min and max become the band's low and high, its bLast flag becomes isLast, and its reward
 * reference is expanded into up to eight items. Unlike the point mediators, this one sends no
 * justLow key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HTMLGiganticRaidBoss_Participation_RewardMediator : HTMLRewardMediator {
	private int curNum;
	
	public HTMLGiganticRaidBoss_Participation_RewardMediator() {}

	protected override void getDistributeMsgCore(Hashtable hash) {
		AppWrapper.ExternalCall("reseiveMessage", getMessageJson(hash, "giganticRaidBoss_Participation"));
	}

	public void register(int curNum, HTMLReward.Callback callback) {
		this.curNum = curNum;
		
		base.register(RankingRewardTableAccessor.Category.Battle_Personal, callback);
	}

	protected override void requestCore(string strFromHTML) {
		var split = strFromHTML.Split(',');
		var func = split[0];

		var info = new Hashtable {
			{"func", func},
			{"error", 0},
			{"errormsg", string.Empty},
			{"ranksize", 0},
			{"myrank", -1},
			{"captionFileName", "gigantic_participation.png"},
			{"category", category.ToString()},
			{"unit", "tai"}
		};
		
		var itemTable = Singleton<ItemsTableAccessor>.Instance;
		var rewardTable = Singleton<RewardTableAccessor>.Instance;
		var partiTable = Singleton<GiganticParticipationRewardTableAccessor>.Instance;
		var rewardLen = 0;

		var dataList = partiTable.getSortedData(curNum, 5);
		var isDebug = ServiceLocator<Configs>.Instance.IsDebugMode;
		// In debug mode with bShowCurrent set, the rows fetched with 0 and 10000 are used instead.
		if(isDebug && this.bShowCurrent) {
			dataList = partiTable.getSortedData(0, 10000);
		}

		for(int i = 0; i < dataList.Count; i++) {
			var rewardRef = dataList[i].reward;
			var subList = new List<RewardTableAccessor.RewardData>();
			// An empty reward reference skips the lookup and yields a band with a listsize of 0.
			if(rewardRef != string.Empty) {
				for(int j = 1; j <= 8; j++) {
					RewardTableAccessor.RewardData reward = rewardTable.getReward(rewardRef, j);
					
					// Only slots for which convRewardToItem returns true are kept, so listsize can
					// be below 8.
					if(convRewardToItem(ref reward)) {
						Debug.Log("itemId = " + reward.itemId);
						subList.Add(reward);
					}
				}
			}

			var subListLen = subList.Count;
			var rewardHash = new Hashtable();

			for(int j = 0; j < subListLen; j++) {
				var icon = itemTable.getWebIconPath(subList[j].itemId, "_01");
				var amount = subList[j].countMin;
				var name = itemTable.getName(subList[j].itemId);
				
				var itemHash = new Hashtable {
					{"id", subList[j].itemId},
					{"item", icon},
					{"amount", amount},
					{"name", name},
				};
				
				rewardHash[j] = itemHash;
			}
			
			var minKiriban = dataList[i].min;
			var maxKiriban = dataList[i].max;

			var hash = new Hashtable {
				{"low", minKiriban},
				{"high", maxKiriban},
				{"listsize", subListLen},
				{"itemlist", rewardHash},
				{"isLast", dataList[i].bLast}
			};
			
			// ranksize is rewritten on each pass, so it ends as the band count, or stays 0 when no
			// rows come back.
			info[rewardLen] = hash;
			rewardLen++;
			
			info["ranksize"] = rewardLen;
		}

		var jsonText = MiniJSON.JsonEncode(info);
		Debug.Log(jsonText);
		
		AppWrapper.ExternalCall("reseiveMessage", jsonText);
	}
}
