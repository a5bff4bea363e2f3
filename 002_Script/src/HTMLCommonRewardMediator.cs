/*
 * Builds a tiered point-reward list for one of four modes and sends it to the HTML page as JSON.
 * register stores the mode and point value and loads the matching norm reward table; requestCore
 * reads those fields, so it needs register to have run first. It walks the table's keys from last
 * to first and turns each key into a low–high band with its item rewards. getDistributeMsgCore
 * sends a separate message whose key is picked by the same mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HTMLCommonRewardMediator : HTMLRewardMediator {
	private int point;
	private bool bUsePoint;
	/// <summary>
	/// Picks the entry used from distributeMsgs, captionFiles and units; every Type value has an
	/// entry in all three maps.
	/// </summary>
	private Type type;
	private NormRewardTableAccessor.Table normTable;
	public enum Type
	{
		Battle_Norm,
		Siege_Norm,
		Strategy_Norm,
		Turf_Norm,
	}

	/// <summary>
	/// Passed to the norm table's getReward. It stays empty unless set, and callHTML_TurfNorm sets
	/// it before calling register.
	/// </summary>
	private string battleFieldId_;
	public string battleFieldId {
		get { return battleFieldId_; }
		set { battleFieldId_ = value; }
	}

	private Dictionary<Type, string> distributeMsgs = new Dictionary<Type, string>() {
		{Type.Battle_Norm,	"vsBattle_pointTrophy"},
		{Type.Siege_Norm,	"siege_pointTrophy"},
		{Type.Strategy_Norm,"strategyBattle_pointTrophy"},
		{Type.Turf_Norm,	"turfWarBattle_pointTrophy"},
	};
	private Dictionary<Type, string> captionFiles = new Dictionary<Type, string>() {
		{Type.Battle_Norm,	"reward_battle_norm"},
		{Type.Siege_Norm,	"reward_siege_norm"},
		{Type.Strategy_Norm,"reward_strategy_norm"},
		{Type.Turf_Norm,	"reward_turf_norm"},
	};

	private Dictionary<Type, string> units = new Dictionary<Type, string>() {
		{Type.Battle_Norm,	"pt"},
		{Type.Siege_Norm,	"pt"},
		{Type.Strategy_Norm,"pt"},
		{Type.Turf_Norm,	"pt"},
	};

	public HTMLCommonRewardMediator() {
		battleFieldId_ = string.Empty;
	}


	// 報酬テーブルのキーの数を取得
	private int getRewardKeyLen() {
		return normTable.Keys.Length;
	}

	// 報酬テーブルのキーを取得
	private string getTableKey(int i) {
		return normTable.getKey(i);
	}

	// 報酬テーブル対象キーの報酬キーを取得
	private string getReward(int i, string battleFieldId) {
		return normTable.getReward(getTableKey(i), battleFieldId);
	}

	// 報酬取得人数を取得
	private int getClearAmount(string key) {
		return normTable.getClearAmount(key);
	}

	protected override void getDistributeMsgCore(Hashtable hash) {
		AppWrapper.ExternalCall("reseiveMessage", getMessageJson(hash, distributeMsgs[type]));
	}

	public void register(Type type, bool usePoint, int point, HTMLReward.Callback callback) {
		register(RankingRewardTableAccessor.Category.Battle_Personal, callback);

		bUsePoint = usePoint;
		this.type = type;
		this.point = point;

		var normTableType = new Dictionary<Type, NormRewardTableAccessor.Type>() {
			{Type.Battle_Norm,	NormRewardTableAccessor.Type.Battle},
			{Type.Siege_Norm,	NormRewardTableAccessor.Type.Siege},
			{Type.Strategy_Norm,NormRewardTableAccessor.Type.Strategy},
			{Type.Turf_Norm,	NormRewardTableAccessor.Type.Turf},
		};
		// Every private helper above reads this table, so those helpers need register to have run.
		normTable = new NormRewardTableAccessor(normTableType[type]).getTable();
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
			{"captionFileName", captionFiles[type] + ".png"},
			{"category", category.ToString()},
			{"unit", units[type]}
		};

		var itemTable = Singleton<ItemsTableAccessor>.Instance;
		var rewardTable = Singleton<RewardTableAccessor>.Instance;
		var rewardLen = 0;


		var versusTableKeyLen = getRewardKeyLen();

		// 到達人数が多い順に処理
		for(int i = versusTableKeyLen - 1; i >= 0; i--) {
			// Keys are read 1-based as i + 1, so the first pass takes the last key. Example: clear
			// amounts 10, 50 and 100 for keys 1 to 3 give the bands 100–99999998, 50–99 and 10–49,
			// in that order.
			var versusKeyId = getTableKey(i + 1);
			var rewardRef = getReward(i + 1, battleFieldId_);
			var dataList = new List<RewardTableAccessor.RewardData>();


			// Slots 1 to 8 are read, and only those for which convRewardToItem returns true are
			// kept. It gets each entry by ref, so it may alter the entry before it is stored.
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

			var versusLower = getClearAmount(versusKeyId);
			var versusHigher = 99999999;

			if(i + 1 < versusTableKeyLen) {
				versusHigher = getClearAmount(getTableKey(i + 2));
			}

			var hash = new Hashtable {
				{"low", versusLower},
				{"high", versusHigher - 1},
				{"listsize", dataLen},
				{"itemlist", rewardHash},
			};

			// Tiers sit in info under the integer keys 0, 1, 2 beside the string keys. ranksize
			// ends as the tier count, or stays 0 for an empty table.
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
