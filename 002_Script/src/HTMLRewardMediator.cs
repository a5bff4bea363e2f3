/*
 * Connects an HTML ranking-reward page to the game's ranking data. On the first Update it sends
 * "startReward" to the page. The public methods request, getDistibuteMsg and closeFrame take the
 * page's strings. request queues a reliable web API call chosen by category. The reply's brief
 * gives the player's rank and an optional next-switch time, which are merged with the ranking
 * reward tables into one JSON object of rank bands and item lists and sent back through
 * "reseiveMessage". register must set category and callback first, or the default category is used
 * and closing reports to no one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class HTMLRewardMediator : HTMLRewardMediatorBase
{
	private string imageFileName = string.Empty;
	/// <summary>
	/// Stays RaidBoss_Personal_Daily until register overwrites it; it selects the API call, the
	/// caption image, the reward rows and the message key.
	/// </summary>
	protected RankingRewardTableAccessor.Category category =
		RankingRewardTableAccessor.Category.RaidBoss_Personal_Daily;
	/// <summary>
	/// May be null when register was never called; closeFrame checks it before invoking.
	/// </summary>
	private HTMLReward.Callback callback;
	private float elapsed;

	/// <summary>
	/// Makes Update call start exactly once, on the first frame this component updates.
	/// </summary>
	private bool bFirstUpdate = true;
	/// <summary>
	/// Set only by setError, just before closing, so the callback receives true on that path and
	/// false otherwise.
	/// </summary>
	private bool bError;
	/// <summary>
	/// battlefield and team are filled only by the four-argument register and are read only by the
	/// two strategy categories in requestCore.
	/// </summary>
	private string battlefield = string.Empty;
	private string team = string.Empty;
	/// <summary>
	/// Debug text shown in the OnGUI panel; debugShowRanking appends to it and never clears it.
	/// </summary>
	protected string debugRankingStr = string.Empty;
	private Vector2 scroll = new Vector2(0, 0);
	/// <summary>
	/// Gates the whole OnGUI debug panel; this class never sets it, so it stays false unless a
	/// subclass or base code changes it.
	/// </summary>
	protected bool bShowDebugBtn;

	/// <summary>
	/// Maps each category to the id string used both as the reward-message key in
	/// getDistributeMsgCore and as the national ranking id sent by the default branch of
	/// requestCore.
	/// </summary>
	protected Hashtable ids_ = new Hashtable
	{
		{ RankingRewardTableAccessor.Category.Battle_Personal, "battle_personal" },
		{ RankingRewardTableAccessor.Category.Battle_Personal_Daily, "battle_personal_daily" },
		{ RankingRewardTableAccessor.Category.RaidBoss_Personal, "raidBoss_personal" },
		{ RankingRewardTableAccessor.Category.RaidBoss_Personal_Daily, "raidBoss_personal_daily" },
		{ RankingRewardTableAccessor.Category.Brawn_personal, "brawn_personal" },
		{ RankingRewardTableAccessor.Category.Dedication, "dedication" },
		{ RankingRewardTableAccessor.Category.RandomQuest_personal, "randomQuest_personal" },
		{ RankingRewardTableAccessor.Category.SiegeAttacker_Personal, "siege_attacker" },
		{ RankingRewardTableAccessor.Category.SiegeDefender_Personal, "siege_defender" },
		{ RankingRewardTableAccessor.Category.StrategyAttack_Personal, "strategy_attack_a" },
		{ RankingRewardTableAccessor.Category.StrategySupply_Personal, "strategy_supply_a" },
		{ RankingRewardTableAccessor.Category.GiganticRaidBoss_personal, "giganticRaidBoss_personal" },
		{ RankingRewardTableAccessor.Category.MaxDamageInGiganticRaidBoss_personal,
			"maxDamageInGiganticRaidBoss_personal" },
		{ RankingRewardTableAccessor.Category.RaidBoss_National, "raidBossNational" },
		{ RankingRewardTableAccessor.Category.Dedication_National, "dedicationNational" },
		{ RankingRewardTableAccessor.Category.Brawn_National, "brawnNational" },
		{ RankingRewardTableAccessor.Category.RandomQuest_National, "randomQuestNational" },
		{ RankingRewardTableAccessor.Category.GiganticRaidBossBrawn_National, "giganticRaidbossBrawnNational" },
	};

	/// <summary>
	/// Unmapped categories still send a reply, but the message is looked up with an empty key.
	/// </summary>
	protected virtual void getDistributeMsgCore(Hashtable hash)
	{
		if (ids_.ContainsKey(category))
		{
			AppWrapper.ExternalCall("reseiveMessage", new[] { getMessageJson(hash, ids_[category].ToString()) });
		}
		else
		{
			AppWrapper.ExternalCall("reseiveMessage", new[] { getMessageJson(hash, string.Empty) });
		}
	}

	/// <summary>
	/// Picks the caption image sent to the page as "captionFileName"; a category with no case
	/// yields an empty name.
	/// </summary>
	private string getCpationFileName()
	{
		switch (category)
		{
			case RankingRewardTableAccessor.Category.Battle_Personal:
				return "battle_pref_top_nospan.png";
			case RankingRewardTableAccessor.Category.Battle_Personal_Daily:
				return "battle_pref_top_daily.png";
			case RankingRewardTableAccessor.Category.RaidBoss_Personal:
				return "raidboss_pref_top_nospan.png";
			case RankingRewardTableAccessor.Category.RaidBoss_Personal_Daily:
				return "raidboss_pref_top_daily.png";
			case RankingRewardTableAccessor.Category.Brawn_personal:
				return "saga_pref_top_nospan.png";
			case RankingRewardTableAccessor.Category.Dedication:
				return "delivery_pref_top_nospan.png";
			case RankingRewardTableAccessor.Category.RandomQuest_personal:
				return "step_pref_top_nospan.png";
			case RankingRewardTableAccessor.Category.SiegeAttacker_Personal:
				return "siege_attacker.png";
			case RankingRewardTableAccessor.Category.SiegeDefender_Personal:
				return "siege_defender.png";
			case RankingRewardTableAccessor.Category.StrategyAttack_Personal:
				return "strategy_battle_prize.png";
			case RankingRewardTableAccessor.Category.StrategySupply_Personal:
				return "strategy_supply_prize.png";
			case RankingRewardTableAccessor.Category.GiganticRaidBoss_personal:
				return "gigantic_contribute.png";
			case RankingRewardTableAccessor.Category.MaxDamageInGiganticRaidBoss_personal:
				return "gigantic_maxdamage.png";
			case RankingRewardTableAccessor.Category.RaidBoss_National:
				return "raidboss_national.png";
			case RankingRewardTableAccessor.Category.Dedication_National:
				return "dedication_national.png";
			case RankingRewardTableAccessor.Category.Brawn_National:
				return "brawn_national.png";
			case RankingRewardTableAccessor.Category.RandomQuest_National:
				return "random_quest_national.png";
			case RankingRewardTableAccessor.Category.GiganticRaidBossBrawn_National:
				return "gigantic_brawn_national.png";
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// Deferring start to the first Update lets register run after the component is added but
	/// before the page is told to start.
	/// </summary>
	private void Update()
	{
		if (bFirstUpdate)
		{
			start("reward");
			bFirstUpdate = false;
		}
	}

	/// <summary>
	/// Immediate-mode debug panel: a Close button at the top, then a scroll view over a fixed
	/// 1000-pixel-tall text area holding debugRankingStr.
	/// </summary>
	private void OnGUI()
	{
		if (bShowDebugBtn)
		{
			if (GUI.Button(new Rect(30, 80, 150, 32), "Close"))
				closeFrame(string.Empty);
			GUILayout.BeginArea(new Rect(30, 120, 500, 450));
			scroll = GUILayout.BeginScrollView(scroll, GUILayout.Width(550), GUILayout.Height(450));
			GUILayout.TextArea(debugRankingStr, GUILayout.Width(500), GUILayout.Height(1000));
			GUILayout.EndScrollView();
			GUILayout.EndArea();
		}
	}

	/// <summary>
	/// The category/callback overload leaves battlefield and team at their previous values, which
	/// are empty strings by default.
	/// </summary>
	public void register(RankingRewardTableAccessor.Category category, HTMLReward.Callback callback)
	{
		this.category = category;
		this.callback = callback;
	}

	public void register(RankingRewardTableAccessor.Category category, string battlefield, string team,
		HTMLReward.Callback callback)
	{
		this.category = category;
		this.callback = callback;
		this.battlefield = battlefield;
		this.team = team;
	}

	/// <summary>
	/// flag is not used; the page always receives "startReward" with "reward".
	/// </summary>
	public void start(string flag)
	{
		AppWrapper.ExternalCall("startReward", new[] { "reward" });
	}

	/// <summary>
	/// In debug mode, holding the right mouse button while the page calls in runs setCurrent before
	/// the request, which affects the bShowCurrent flag read later.
	/// </summary>
	public void request(string strFromHTML)
	{
		var isDebug = ServiceLocator<Configs>.Instance.IsDebugMode;
		if (isDebug)
		{
			if (Input.GetMouseButton(1))
				setCurrent();
		}

		requestCore(strFromHTML);
	}

	/// <summary>
	/// Every branch runs inside an RpcQueue reliable job, and the sender is cast to WebApiClient.
	/// Each reply callback ends in one of the two table builders, and each builder finishes by
	/// sending the encoded result to the page.
	/// </summary>
	protected virtual void requestCore(string strFromHTML)
	{
		ServiceLocator<RpcQueue>.Instance.reliable(sender =>
		{
			var wac = (WebApiClient)sender;

			switch (category)
			{
				case RankingRewardTableAccessor.Category.RaidBoss_Personal_Daily:
					wac.getBriefOfRaidBossDaily(result =>
					{
						// "unit" is forced to empty on every personal branch, so the builders
						// always send an empty "unit".
						var hash = (Hashtable)result;
						hash["unit"] = string.Empty;
						requestFromRankingRewardTable(strFromHTML, hash);
					});
					break;

				case RankingRewardTableAccessor.Category.Battle_Personal_Daily:
					wac.getBriefOfBattleDaily(result =>
					{
						var hash = (Hashtable)result;
						hash["unit"] = string.Empty;
						requestFromRankingRewardTable(strFromHTML, hash);
					});
					break;

				case RankingRewardTableAccessor.Category.Brawn_personal:
					wac.getBriefOfBrawn(result =>
					{
						var hash = (Hashtable)result;
						hash["unit"] = string.Empty;
						requestFromRankingRewardTable(strFromHTML, hash);
					});
					break;

				case RankingRewardTableAccessor.Category.RandomQuest_personal:
					wac.getBriefOfRandomQuest(result =>
					{
						var hash = (Hashtable)result;
						hash["unit"] = string.Empty;
						requestFromRankingRewardTable(strFromHTML, hash);
					});
					break;

				case RankingRewardTableAccessor.Category.Battle_Personal:
					wac.getBriefOfBattle(result =>
					{
						var hash = (Hashtable)result;
						hash["unit"] = string.Empty;
						requestFromRankingRewardTable(strFromHTML, hash);
					});
					break;

				case RankingRewardTableAccessor.Category.RaidBoss_Personal:
					wac.getBriefOfRaidBoss(result =>
					{
						var hash = (Hashtable)result;
						hash["unit"] = string.Empty;
						requestFromRankingRewardTable(strFromHTML, hash);
					});
					break;

				case RankingRewardTableAccessor.Category.Dedication:
					wac.getBriefOfDedication(result =>
					{
						var hash = (Hashtable)result;
						hash["unit"] = string.Empty;
						requestFromRankingRewardTable(strFromHTML, hash);
					});
					break;

				case RankingRewardTableAccessor.Category.SiegeAttacker_Personal:
					wac.getBriefOfSiege("attacker", result =>
					{
						var hash = (Hashtable)result;
						hash["unit"] = string.Empty;
						requestFromRankingRewardTable(strFromHTML, hash);
					});
					break;

				case RankingRewardTableAccessor.Category.SiegeDefender_Personal:
					wac.getBriefOfSiege("defender", result =>
					{
						var hash = (Hashtable)result;
						hash["unit"] = string.Empty;
						requestFromRankingRewardTable(strFromHTML, hash);
					});
					break;

				// Strategy rankings return a ranker list instead of a brief, so
				// getRankingInfoFromRankers first synthesizes "brief" from "myRecord" before the
				// builder reads it.
				case RankingRewardTableAccessor.Category.StrategyAttack_Personal:
					wac.getRankersInStrategy("current",
						battlefield,
						team,
						"attack",
						0,
						0,
						result =>
						{
							var hash = (Hashtable)result;
							// Without "myRecord" in the reply, the player's rank reaches the page
							// as -1 and the score as 0.
							getRankingInfoFromRankers(hash);
							hash["unit"] = string.Empty;
							requestFromRankingRewardTable(strFromHTML, hash);
						});
					break;

				case RankingRewardTableAccessor.Category.StrategySupply_Personal:
					wac.getRankersInStrategy("current",
						battlefield,
						team,
						"supply",
						0,
						0,
						result =>
						{
							var hash = (Hashtable)result;
							getRankingInfoFromRankers(hash);
							hash["unit"] = string.Empty;
							requestFromRankingRewardTable(strFromHTML, hash);
						});
					break;

				case RankingRewardTableAccessor.Category.GiganticRaidBoss_personal:
					wac.getRankersOfCountriesInGiganticRaidBoss("current",
						0,
						0,
						result =>
						{
							var hash = (Hashtable)result;
							getRankingInfoFromRankers(hash);
							hash["unit"] = string.Empty;
							requestFromRankingRewardTable(strFromHTML, hash);
						});
					break;

				case RankingRewardTableAccessor.Category.MaxDamageInGiganticRaidBoss_personal:
					wac.getRankersOfMaxDamageInGiganticRaidBoss("current",
						0,
						0,
						result =>
						{
							var hash = (Hashtable)result;
							getRankingInfoFromRankers(hash);
							hash["unit"] = string.Empty;
							requestFromRankingRewardTable(strFromHTML, hash);
						});
					break;
				
				// National categories use the rankingId carried in the brief, not the category, to
				// find their reward rows.
				case RankingRewardTableAccessor.Category.RaidBoss_National:
					wac.getBriefOfRaidBossNational(
						result =>
					{
						var hash = (Hashtable)result;	
						requestFromRankingRewardTableByRankingId(strFromHTML, hash);
					});
					break;

				// Every category without its own case lands here, including the other national
				// ones, and is queried under its ids_ string with the "all" period.
				default:
					wac.getBriefOfNationalRanking(
						ids_[category].ToString(),
						"all",
						result =>
					{
						var hash = (Hashtable)result;
						requestFromRankingRewardTableByRankingId(strFromHTML, hash);
					});
					break;
			}
		});
	}

	/// <summary>
	/// Builds a brief of rank -1 and score 0, taken from myRecord when it is present. The summary
	/// is local; the brief is stored back into hash under "brief".
	/// </summary>
	private void getRankingInfoFromRankers(Hashtable hash)
	{
		var briefInfo = new Hashtable
		{
			{ "rank", -1 },
			{ "score", 0 },
		};
		var summary = new Hashtable
			{
				{ "brief", briefInfo }
			};

		if (hash.ContainsKey("myRecord"))
		{
			var myRecord = HashAccessFuncs.getHash(hash, "myRecord");
			briefInfo["rank"] = HashAccessFuncs.getInt(myRecord, "rank");
			briefInfo["score"] = HashAccessFuncs.getInt(myRecord, "score");
		}
		hash["brief"] = briefInfo;
	}

	/// <summary>
	/// Keeps "item..." ids unchanged. Rewrites "country..._self" ids into the item for the player's
	/// country and returns true. Returns false for other country ids and for any other prefix, so
	/// the builders drop them.
	/// </summary>
	protected bool convRewardToItem(ref RewardTableAccessor.RewardData data)
	{
		if (data.itemId.StartsWith("item"))
		{
			return true;
		}
		else if (data.itemId.StartsWith("country"))
		{
			if (!data.itemId.EndsWith("_self"))
			{
				return false;
			}
			// Example: "country_medal_self" becomes the key "country_medal", which the reward
			// table resolves together with the player's country master id into a concrete item id
			// written back into data.
			var countryMasterID = Singleton<UserStatus>.Instance.Entry.country_;
			var itemKey = data.itemId.Replace("_self", string.Empty);
			var table = Singleton<RewardTableAccessor>.Instance;
			data.itemId = table.getCountryToItemId(itemKey, countryMasterID);
			return true;
		}
		else
		{
			return false;
		}
	}

	//"2012-11-26T06:09:53+0000"
	protected static void getDate(string UTC8601, ref Hashtable hash)
	{
		// The offset must be the literal text "+0000"; any other offset or layout makes ParseExact
		// throw FormatException. The parsed value has Unspecified kind, so ToLocalTime treats it
		// as UTC when converting.
		var dt = System.DateTime.ParseExact(UTC8601, "yyyy-MM-ddTHH:mm:ss+0000", null);
		dt = dt.ToLocalTime();
		// All parts are stored as strings without zero padding, e.g. 06:09 gives hour "6" and
		// minute "9".
		hash["year"] = dt.Year.ToString();
		hash["month"] = dt.Month.ToString();
		hash["day"] = dt.Day.ToString();
		hash["hour"] = dt.Hour.ToString();
		hash["minute"] = dt.Minute.ToString();
		hash["sec"] = dt.Second.ToString();
	}

	/// <summary>
	/// Writes nothing when "nextswitch" is missing or empty, so the page sees "isValidateTime" only
	/// alongside a parsed "nextswitch".
	/// </summary>
	protected void setTimeStamp(Hashtable dataHash, ref Hashtable outHash)
	{
		if (dataHash.ContainsKey("nextswitch"))
		{
			var dateStr = HashAccessFuncs.getStr(dataHash, "nextswitch");
			if (dateStr != string.Empty)
			{
				var dateHash = new Hashtable();
				getDate(dateStr, ref dateHash);
				outHash["nextswitch"] = dateHash;
				outHash["isValidateTime"] = 1;
			}
		}
	}

	/// <summary>
	/// Builds the reply for categories whose brief carries a rankingId, always pricing rewards from
	/// the current reward table regardless of bShowCurrent.
	/// </summary>
	private void requestFromRankingRewardTableByRankingId(string strFromHTML, Hashtable res)
	{
		// Only the first comma-separated field is used and echoed back as "func"; e.g.
		// "reward,foo" gives "reward", and an empty string gives "".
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
		RankingRewardTableAccessor rankingRewardTable =
			Singleton<RankingRewardTableAccessor>.Instance;

		List<string> idList =
			rankingRewardTable.getIdsByRankingId(rankingId);

		List<Hashtable> hashs = new List<Hashtable>();
		int index = 0;
		foreach (string id in idList)
		{
			List<RewardTableAccessor.RewardData> list =
				new List<RewardTableAccessor.RewardData>();
			string rewardId = rankingRewardTable.getReward(id);
			// Each reward id has slots 1 through 8, and only slots that convRewardToItem accepts
			// are listed, so listsize can be anywhere from 0 to 8.
			for (int i = 1; i <= 8; ++i)
			{
				RewardTableAccessor.RewardData data = rewardTable.getReward(rewardId, i);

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
				// The band shows countMin as its amount.
				int amount = list[j].countMin;
				string name = itemTable.getName(list[j].itemId);
				Hashtable item = new Hashtable
					{
						{ "id", list[j].itemId },
						{ "item", icon },
						{ "amount", amount },
						{ "name", name },
					};
				// Items are keyed by integer index 0..listsize-1, the layout debugShowRanking
				// reads back.
				techHash[j] = item;
			}

			Hashtable rankHash = new Hashtable()
				{
					{ "low", rankingRewardTable.getLow(id) },
					{ "high", rankingRewardTable.getHigh(id) },
					{ "listsize", NumberOfData },
					{ "itemlist", techHash },
				};
			hashs.Add(rankHash);

			index += 1;
			// ranksize ends equal to the number of ids, i.e. the number of bands written under
			// keys 0..ranksize-1.
			outHash["ranksize"] = index;
		}

		outHash["isCurrent"] = bShowCurrent;

		// Bands are sorted ascending by "low" before numbering; e.g. lows 11, 1, 4 are emitted as
		// keys 0, 1, 2 with lows 1, 4, 11.
		hashs.Sort((x, y) => HashAccessFuncs.getInt(x, "low") - HashAccessFuncs.getInt(y, "low"));

		for (int i = 0; i < hashs.Count; ++i)
		{
			outHash[i] = hashs[i];
		}

		string ranking = MiniJSON.JsonEncode(outHash);

		AppWrapper.ExternalCall("reseiveMessage", new[] { ranking });
	}

	/// <summary>
	/// Same output layout as the rankingId builder, but rows come from the category's ids in table
	/// order without sorting, and bShowCurrent chooses between the current and the regular reward
	/// table.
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

		setTimeStamp(briefHash, ref outHash);

		ItemsTableAccessor itemTable = Singleton<ItemsTableAccessor>.Instance;
		RewardTableAccessor rewardTable = bShowCurrent
			? (RewardTableAccessor)Singleton<RankingCurrentRewardTableAccessor>.Instance
			: (RewardTableAccessor)Singleton<RewardTableAccessor>.Instance;
		RankingRewardTableAccessor rankingRewardTable = Singleton<RankingRewardTableAccessor>.Instance;

		var idList = rankingRewardTable.getIds(category);

		int index = 0;
		foreach (string id in idList)
		{
			var list = new List<RewardTableAccessor.RewardData>();
			var rewardId = rankingRewardTable.getReward(id);
			for (int i = 1; i <= 8; ++i)
			{
				RewardTableAccessor.RewardData data = rewardTable.getReward(rewardId, i);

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
					{ "low", rankingRewardTable.getLow(id) },
					{ "high", rankingRewardTable.getHigh(id) },
					{ "listsize", NumberOfData },
					{ "itemlist", techHash },
				};
			// Bands are written straight under their running index, so key order follows getIds
			// order.
			outHash[index] = rankHash;

			index += 1;
			outHash["ranksize"] = index;
		}

		outHash["isCurrent"] = bShowCurrent;

		string ranking = MiniJSON.JsonEncode(outHash);

		AppWrapper.ExternalCall("reseiveMessage", new[] { ranking });
	}

	/// <summary>
	/// Appends a text dump of a reply built by the table builders: header fields, then each band's
	/// range and items, looping to ranksize and listsize.
	/// </summary>
	protected virtual void debugShowRanking(Hashtable hash)
	{
		string captionFileName = HashAccessFuncs.getStr(hash, "captionFileName");
		int myRank = HashAccessFuncs.getInt(hash, "myrank");
		string cat = HashAccessFuncs.getStr(hash, "category");
		int rankSize = HashAccessFuncs.getInt(hash, "ranksize");

		debugRankingStr += "myrank: " + myRank + "\n";
		debugRankingStr += "captionFileName: " + captionFileName + "\n";
		debugRankingStr += "category: " + cat + "\n";
		debugRankingStr += "ranksize: " + rankSize.ToString() + "\n\n";
		for (int i = 0; i < rankSize; ++i)
		{
			// Assumes integer band keys 0..ranksize-1 as the builders write them; a missing key
			// makes the cast yield null and the following field access throw.
			Hashtable tempHash = (Hashtable)hash[i];
			debugRankingStr += ">>>>> low: " + tempHash["low"].ToString() + "\t";
			debugRankingStr += "high: " + tempHash["high"].ToString() + "\t";
			int listSize = HashAccessFuncs.getInt(tempHash, "listsize");
			debugRankingStr += "listsize: " + listSize.ToString() + "<<<<<\n";
			Hashtable itemList = HashAccessFuncs.getHash(tempHash, "itemlist");
			for (int j = 0; j < listSize; ++j)
			{
				Hashtable techHash = (Hashtable)itemList[j];
				string id = techHash["id"].ToString();
				string item = techHash["item"].ToString();
				int amount = HashAccessFuncs.getInt(techHash, "amount");
				string itemName = techHash["name"].ToString();

				debugRankingStr += "  " + id + "\t" + item + "\t" + amount + "\t" + itemName + "\n";
			}
			debugRankingStr += "\n";
		}
	}

	/// <summary>
	/// The callback runs before Destroy, and Unity defers the destruction to the end of the frame,
	/// so the sound call after it still runs.
	/// </summary>
	public void closeFrame(string strFromHTML)
	{
		if (callback != null)
		{
			callback(bError);
		}
		Destroy(gameObject);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
	}

	private void setError()
	{
		bError = true;
		closeFrame("error");
	}

	/// <summary>
	/// Decodes the page's JSON into a Hashtable and lets getDistributeMsgCore attach the reward
	/// message and send it back.
	/// </summary>
	public void getDistibuteMsg(string inJson)
	{
		var decoded = (Hashtable)MiniJSON.JsonDecode(inJson);
		getDistributeMsgCore(decoded);
	}

	/// <summary>
	/// Mutates the passed hash by adding "msg" from the ranking HTML table under the given key,
	/// then encodes the whole hash as the reply.
	/// </summary>
	protected string getMessageJson(Hashtable hash, string key)
	{
		hash["msg"] = Singleton<RankingHTMLTableAccessor>.Instance.getRewardMessage(key);
		if (hash["msg"] == string.Empty)
		{
			hash["msg"] = "No Message";
		}

		return MiniJSON.JsonEncode(hash);
	}
}
