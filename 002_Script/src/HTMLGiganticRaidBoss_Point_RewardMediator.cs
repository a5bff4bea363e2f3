/*
 * Builds the point-trophy reward list and sends it to the HTML page as JSON. register sets the
 * category through the base class and then stores the point value, which requestCore echoes as
 * myrank. requestCore walks the trophy table's keys from last to first. Each key becomes a band
 * that runs from its clear amount up to one below the next key's amount.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HTMLGiganticRaidBoss_Point_RewardMediator : HTMLRewardMediator
{
	private int point;

	public HTMLGiganticRaidBoss_Point_RewardMediator() {}

	protected override void getDistributeMsgCore(Hashtable hash) {
		AppWrapper.ExternalCall("reseiveMessage", getMessageJson(hash, "giganticRaidBoss_pointTrophy"));
	}

	public void register(int point, HTMLReward.Callback callback) {
		base.register(RankingRewardTableAccessor.Category.Battle_Personal, callback);

		this.point = point;
	}

	protected override void requestCore(string strFromHTML) {
		string[] split = strFromHTML.Split(',');
		var func = split[0];

		var info = new Hashtable {
			{"func", func},
			{"error", 0},
			{"errormsg", string.Empty},
			{"ranksize", 0},
			{"myrank", point},
			{"captionFileName", "gigantic_point.png"},
			{"category", category.ToString()},
			{"unit", "pt"}
		};

		var itemTable = Singleton<ItemsTableAccessor>.Instance;
		var rewardTable = Singleton<RewardTableAccessor>.Instance;
		var rbTable = Singleton<GiganticRaidBossTrophyTableAccessor>.Instance;
		var rewardLen = 0;


		var rbTableKeyLen = rbTable.Keys.Length;

		// 到達人数が多い順に処理
		for(int i = rbTableKeyLen - 1; i >= 0; i--) {
			// Keys are 1-based. For example, clear amounts 5 and 20 for keys 1 and 2 give the band
			// 20–99999998 first, then 5–19.
			var rbKey = rbTable.getKey(i + 1);
			// The reward lookup passes an empty second argument, where the norm mediator passes
			// its battlefield id.
			var rewardRef = rbTable.getReward(rbKey, string.Empty);
			var dataList = new List<RewardTableAccessor.RewardData>();


			for(int j = 1; j <= 8; j++) {
				RewardTableAccessor.RewardData reward = rewardTable.getReward(rewardRef, j);

				if(convRewardToItem(ref reward)) {
					Debug.Log("itemId = " + reward.itemId);
					dataList.Add(reward);
				}
			}

			var dataLen = dataList.Count;
			var rewardHash = new Hashtable();

			for(int j = 0; j < dataLen; j++) {
				var icon = itemTable.getWebIconPath(dataList[j].itemId, "_01");
				var amount = dataList[j].countMin;
				var name = itemTable.getName(dataList[j].itemId);

				var itemHash = new Hashtable {
					{"id", dataList[j].itemId},
					{"item", icon},
					{"amount", amount},
					{"name", name},
				};

				rewardHash[j] = itemHash;
			}

			var rbLower = rbTable.getClearAmount(rbKey);
			var rbHigher = 99999999;

			// Only the last key lacks a next key, so only the first band sent keeps the 99999999
			// ceiling before the minus one.
			if(i + 1 < rbTableKeyLen) {
				rbHigher = rbTable.getClearAmount(rbTable.getKey(i + 2));
			}

			var hash = new Hashtable {
				{"low", rbLower},
				{"high", rbHigher - 1},
				{"listsize", dataLen},
				{"itemlist", rewardHash},
			};

			info[rewardLen] = hash;
			rewardLen++;

			info["ranksize"] = rewardLen;
		}

		info["justLow"] = 1;

		var jsonText = MiniJSON.JsonEncode(info);
		Debug.Log(jsonText);

		AppWrapper.ExternalCall("reseiveMessage", jsonText);
	}
}
