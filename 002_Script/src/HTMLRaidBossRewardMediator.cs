/*
 * Builds the trophy reward list from RaidBossTrophyTableAccessor and sends it to the HTML page as
 * JSON, echoing the stored point value as myrank. requestCore walks the table's keys from last to
 * first. Each key becomes a band from its clear amount to one below the next key's amount, listing
 * the reward slots that convRewardToItem accepts. Unlike the other point mediators, this one sends
 * no unit key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HTMLRaidBossRewardMediator : HTMLRewardMediator
{
	private int point;

	public HTMLRaidBossRewardMediator() {}

	protected override void getDistributeMsgCore(Hashtable hash) {
		AppWrapper.ExternalCall("reseiveMessage", getMessageJson(hash, "raidBoss_pointTrophy"));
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
			{"captionFileName", "raidboss_reward.png"},
			{"category", category.ToString()},
		};

		var itemTable = Singleton<ItemsTableAccessor>.Instance;
		var rewardTable = Singleton<RewardTableAccessor>.Instance;
		var rbTable = Singleton<RaidBossTrophyTableAccessor>.Instance;
		var rewardLen = 0;


		var rbTableKeyLen = rbTable.Keys.Length;

		// 到達人数が多い順に処理
		for(int i = rbTableKeyLen - 1; i >= 0; i--) {
			// Keys are read 1-based, so with three keys the passes take keys 3, 2 and 1, and the
			// band for key 3 is sent first at info index 0.
			var rbKey = rbTable.getKey(i + 1);
			var rewardRef = rbTable.getReward(rbKey);
			var dataList = new List<RewardTableAccessor.RewardData>();


			// Up to eight slots are read for each key, and listsize counts only the slots kept.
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

			// Rewritten on each pass, so it ends as the band count; an empty table sends 0.
			info["ranksize"] = rewardLen;
		}

		info["justLow"] = 1;

		var jsonText = MiniJSON.JsonEncode(info);
		Debug.Log(jsonText);

		AppWrapper.ExternalCall("reseiveMessage", jsonText);
	}
}
