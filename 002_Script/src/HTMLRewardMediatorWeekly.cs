/*
 * Weekly variant of the reward mediator: every request goes to the national ranking API with the
 * "weekly" period under the category's ids_ string. Its own builder pulls reward rows from the
 * weekly ranking table by the brief's rankingId and sorts the bands by their low rank. The base's
 * caption and builder methods are private, so this class's requestCore reaches only the copies
 * declared here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HTMLRewardMediatorWeekly : HTMLRewardMediator
{
	/// <summary>
	/// Weekly captions exist only for the national categories; every other category reports
	/// "404.png".
	/// </summary>
	private string getCpationFileName()
	{
		switch (category)
		{
			case RankingRewardTableAccessor.Category.RaidBoss_National:
				return "raidboss_national_weekly.png";
			case RankingRewardTableAccessor.Category.Dedication_National:
				return "dedication_national_weekly.png";
			case RankingRewardTableAccessor.Category.RandomQuest_National:
				return "random_quest_national_weekly.png";
			case RankingRewardTableAccessor.Category.Brawn_National:
				return "brawn_national_weekly.png";
			case RankingRewardTableAccessor.Category.GiganticRaidBossBrawn_National:
				return "gigantic_brawn_national_weekly.png";
			default:
				return "404.png";
		}
	}

	/// <summary>
	/// Mirrors the base rankingId builder, but ids, reward ids and rank bounds come from the weekly
	/// ranking table, while item rewards are still read from the current reward table.
	/// </summary>
	private void requestFromRankingRewardTable(string strFromHTML, Hashtable res)
	{
		var param = strFromHTML.Split(new[] { ',' });
		string unit = param[0];

		Hashtable briefHash = HashAccessFuncs.getHash(res, "brief");
		int myRank = HashAccessFuncs.getInt(briefHash, "rank");

		Hashtable outHash = new Hashtable
			{
				{ "func", unit },
				{ "error", 0 },
				{ "errormsg", string.Empty },
				{ "ranksize", 0 },
				{ "myrank", myRank },
				{ "captionFileName", getCpationFileName() },
				{ "category", category.ToString() },
				{ "unit", HashAccessFuncs.getStr(res, "unit", string.Empty) },
			};
		string rankingId = HashAccessFuncs.getStr(briefHash, "rankingId");
		
		setTimeStamp(briefHash, ref outHash);

		ItemsTableAccessor itemTable = Singleton<ItemsTableAccessor>.Instance;
		RewardTableAccessor rewardTable =
			Singleton<RankingCurrentRewardTableAccessor>.Instance;
		RankingRewardWeeklyTableAccessor rankingRewardWeeklyTableAccessor =
			Singleton<RankingRewardWeeklyTableAccessor>.Instance;

		List<string> idList =
			rankingRewardWeeklyTableAccessor.getIdsByRankingId(rankingId);

		List<Hashtable> hashs = new List<Hashtable>();
		int index = 0;
		foreach (string id in idList)
		{
			List<RewardTableAccessor.RewardData> list =
				new List<RewardTableAccessor.RewardData>();
			string rewardId = rankingRewardWeeklyTableAccessor.getReward(id);
			for (int i = 1; i <= 8; ++i)
			{
				RewardTableAccessor.RewardData data = rewardTable.getReward(rewardId, i);

				// Non-item and non-self country rewards are dropped here, so listsize counts only
				// convertible slots.
				if (convRewardToItem(ref data))
				{
					Debug.Log("itemId = " + data.itemId);
					list.Add(data);
				}
			}

			int NumberOfData = list.Count;
			Hashtable techHash = new Hashtable();
			for (int j = 0; j < NumberOfData; ++j)
			{
				string icon = itemTable.getWebIconPath(list[j].itemId, "_01");
				int amount = list[j].countMin;
				string name = itemTable.getName(list[j].itemId);
				Hashtable item = new Hashtable
					{
						{ "id", list[j].itemId },
						{ "item", icon },
						{ "amount", amount },
						{ "name", name },
					};
				techHash[j] = item;
			}

			Hashtable rankHash = new Hashtable()
				{
					{ "low", rankingRewardWeeklyTableAccessor.getLow(id) },
					{ "high", rankingRewardWeeklyTableAccessor.getHigh(id) },
					{ "listsize", NumberOfData },
					{ "itemlist", techHash },
				};
			hashs.Add(rankHash);

			index += 1;
			outHash["ranksize"] = index;
		}

		outHash["isCurrent"] = bShowCurrent;

		// Ascending by "low", so the page always receives bands from the best rank range downward.
		hashs.Sort((x, y) => HashAccessFuncs.getInt(x, "low") - HashAccessFuncs.getInt(y, "low"));

		for (int i = 0; i < hashs.Count; ++i)
		{
			outHash[i] = hashs[i];
		}

		string ranking = MiniJSON.JsonEncode(outHash);

		AppWrapper.ExternalCall("reseiveMessage", new[] { ranking });
	}

	/// <summary>
	/// Ignores the category-specific branches of the base; a category missing from ids_ has no
	/// entry to send as the ranking id.
	/// </summary>
	protected override void requestCore(string strFromHTML)
	{
		ServiceLocator<RpcQueue>.Instance.reliable(sender =>
		{
			var wac = (WebApiClient)sender;

			wac.getBriefOfNationalRanking(
				ids_[category].ToString(),
				"weekly",
				result =>
			{
				var hash = (Hashtable)result;
				requestFromRankingRewardTable(strFromHTML, hash);
			});
		});
	}
}
