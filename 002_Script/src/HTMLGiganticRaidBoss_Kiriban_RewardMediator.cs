/*
 * Builds the lucky-count reward list and sends it to the HTML page as JSON. register stores the
 * current count before the base registration, and requestCore passes that count with 20 to
 * getSortedData to choose the rows. Each row becomes a band whose low and high are the same count.
 * Each band lists a contribution-point entry first, then the item rewards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HTMLGiganticRaidBoss_Kiriban_RewardMediator : HTMLRewardMediator {
	private int curKiri;

	public HTMLGiganticRaidBoss_Kiriban_RewardMediator() {}

	protected override void getDistributeMsgCore(Hashtable hash) {
		AppWrapper.ExternalCall("reseiveMessage", getMessageJson(hash, "giganticRaidBoss_luckyCount"));
	}

	public void register(int curKiri, HTMLReward.Callback callback) {
		this.curKiri = curKiri;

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
			{"captionFileName", "gigantic_kiriban.png"},
			{"category", category.ToString()},
			{"unit", "ban"}
		};

		var itemTable = Singleton<ItemsTableAccessor>.Instance;
		var rewardTable = Singleton<RewardTableAccessor>.Instance;
		var luckyTable = Singleton<GiganticLuckyCountTableAccessor>.Instance;
		var rewardLen = 0;

		// In debug mode with bShowCurrent set, the list is instead fetched with 0 and 10000.
		var dataList = luckyTable.getSortedData(curKiri, 20);
		var isDebug = ServiceLocator<Configs>.Instance.IsDebugMode;
		if(isDebug && this.bShowCurrent) {
			dataList = luckyTable.getSortedData(0, 10000);
		}

		for(int i = 0; i < dataList.Count; i++) {
			var rewardRef = dataList[i].reward;
			var subList = new List<RewardTableAccessor.RewardData>();
			// An empty reward reference skips the lookup, which leaves a band holding only the
			// contribution entry.
			if(rewardRef != string.Empty) {
				for(int j = 1; j <= 8; j++) {
					RewardTableAccessor.RewardData reward = rewardTable.getReward(rewardRef, j);
	
					if(convRewardToItem(ref reward)) {
						Debug.Log("itemId = " + reward.itemId);
						subList.Add(reward);
					}
				}
			}

			var subListLen = subList.Count;
			var rewardHash = new Hashtable();

			var contributeItem = getContributeItemHash(dataList[i]);

			// Index 0 is always the contribution entry, so rewards are stored from index 1 and
			// listsize is one more than the reward count. For example, three rewards give keys 0
			// to 3 and a listsize of 4.
			rewardHash[0] = contributeItem;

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

				rewardHash[j + 1] = itemHash;
			}

			var kiriban = dataList[i].count;

			var hash = new Hashtable {
				{"low", kiriban},
				{"high", kiriban},
				{"listsize", subListLen + 1},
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

	private Hashtable getContributeItemHash(GiganticLuckyCountTableAccessor.Data data) {
		// Uses a fixed id and icon path with an empty name; only the amount comes from the row.
		var item = new Hashtable {
			{"id", "giganticContribute"},
			{"item", "img/giganticContributeIcon.png"},
			{"amount", data.contributePoint},
			{ "name", string.Empty},
		};
		return item;
	}

}
