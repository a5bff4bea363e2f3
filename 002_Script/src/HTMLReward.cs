/*
 * Static entry points that open the reward HTML page and attach the mediator that serves it. Each
 * call creates an HTMLOpener object and hands it a callback. When that callback runs, it creates a
 * GameObject under one shared name, adds the mediator for the requested reward kind, registers it
 * with the given arguments and applies the static debug flag. close finds that shared name to
 * remove the mediator, then asks the page to close.
 */
using UnityEngine;
using System;

// HTMLページを開く
public class HTMLReward : MonoBehaviour {
	/// <summary>
	/// Read inside each callback when it runs, not when the entry point is called, so a
	/// setDebugMode call between the two still takes effect.
	/// </summary>
	private static bool bDebug = false;

	/// <summary>
	/// Passed unchanged to each mediator's register; nothing in this class invokes it.
	/// </summary>
	public delegate void Callback(bool isError);

	public static void callHTML(RankingRewardTableAccessor.Category category, HTMLReward.Callback callback) {
		var openerObject = new GameObject("HTMLOpener");
		var opener = openerObject.AddComponent<HTMLOpener>();

		opener.setCallback(() => {
			// The mediator object must keep this exact name, because close looks it up by that
			// name to destroy it.
			var mediatorObj = new GameObject("__HTMLRewardMediatorObject__");
			var mediator = mediatorObj.AddComponent<HTMLRewardMediator>();
			mediator.register(category, callback);
			mediator.setDebug(bDebug);
		});
	}

	public static void callHTMLWeekly(RankingRewardTableAccessor.Category category, HTMLReward.Callback callback) {
		var openerObject = new GameObject("HTMLOpener");
		var opener = openerObject.AddComponent<HTMLOpener>();
		
		opener.setCallback(() => {
			var mediatorObj = new GameObject("__HTMLRewardMediatorObject__");
			// Same flow as callHTML, but it adds the weekly mediator, which takes the same
			// register arguments.
			var mediator = mediatorObj.AddComponent<HTMLRewardMediatorWeekly>();
			mediator.register(category, callback);
			mediator.setDebug(bDebug);
		});
	}

	//レイドボス撃退数報酬
	public static void callHTML_RaidBoss(int point, HTMLReward.Callback callback) {
		var openerObject = new GameObject("HTMLOpener");
		var opener = openerObject.AddComponent<HTMLOpener>();

		opener.setCallback(() => {
			var mediatorObj = new GameObject("__HTMLRewardMediatorObject__");
			// The point value goes to register, which stores it so that requestCore can send it as
			// myrank.
			var mediator = mediatorObj.AddComponent<HTMLRaidBossRewardMediator>();
			mediator.register(point, callback);
			mediator.setDebug(bDebug);
		});
	}
	//巨大レイドボスキリ番報酬
	public static void callHTML_GiganticRaidBoss_Kiriban(int curKiri, HTMLReward.Callback callback) {
		var openerObject = new GameObject("HTMLOpener");
		var opener = openerObject.AddComponent<HTMLOpener>();
		
		opener.setCallback(() => {
			var mediatorObj = new GameObject("__HTMLRewardMediatorObject__");
			var mediator = mediatorObj.AddComponent<HTMLGiganticRaidBoss_Kiriban_RewardMediator>();
			mediator.register(curKiri, callback);
			mediator.setDebug(bDebug);
		});
	}
	//巨大レイドボス参加報酬
	public static void callHTML_GiganticRaidBoss_Participation(int curNum, HTMLReward.Callback callback) {
		var openerObject = new GameObject("HTMLOpener");
		var opener = openerObject.AddComponent<HTMLOpener>();
		
		opener.setCallback(() => {
			var mediatorObj = new GameObject("__HTMLRewardMediatorObject__");
			// Its register stores curNum, which requestCore later passes to getSortedData with 5.
			var mediator = mediatorObj.AddComponent<HTMLGiganticRaidBoss_Participation_RewardMediator>();
			mediator.register(curNum, callback);
			mediator.setDebug(bDebug);
		});
	}
	//巨大レイドボス撃退数報酬
	public static void callHTML_GiganticRaidBoss_Point(int point, HTMLReward.Callback callback) {
		var openerObject = new GameObject("HTMLOpener");
		var opener = openerObject.AddComponent<HTMLOpener>();
		
		opener.setCallback(() => {
			var mediatorObj = new GameObject("__HTMLRewardMediatorObject__");
			var mediator = mediatorObj.AddComponent<HTMLGiganticRaidBoss_Point_RewardMediator>();
			mediator.register(point, callback);
			mediator.setDebug(bDebug);
		});
	}

	//戦場攻略 部隊ポイント報酬
	public static void callHTML_StrategyAttack(string battlefield, string team, HTMLReward.Callback callback) {
		var openerObject = new GameObject("HTMLOpener");
		var opener = openerObject.AddComponent<HTMLOpener>();

		opener.setCallback(() => {
			var mediatorObj = new GameObject("__HTMLRewardMediatorObject__");
			var mediator = mediatorObj.AddComponent<HTMLRewardMediator>();
			// Uses the four-argument form of register, passing the battlefield and team strings
			// with a fixed strategy category rather than one the caller chooses.
			mediator.register(RankingRewardTableAccessor.Category.StrategyAttack_Personal, battlefield, team, callback);
			mediator.setDebug(bDebug);
		});
	}
	//戦場攻略 補給部隊ポイント報酬
	public static void callHTML_StrategySupply(string battlefield, string team, HTMLReward.Callback callback) {
		var openerObject = new GameObject("HTMLOpener");
		var opener = openerObject.AddComponent<HTMLOpener>();
		
		opener.setCallback(() => {
			var mediatorObj = new GameObject("__HTMLRewardMediatorObject__");
			var mediator = mediatorObj.AddComponent<HTMLRewardMediator>();
			mediator.register(RankingRewardTableAccessor.Category.StrategySupply_Personal, battlefield, team, callback);
			mediator.setDebug(bDebug);
		});
	}

	//バトル ポイント報酬
	public static void callHTML_BattleNorm(int point, HTMLReward.Callback callback) {
		var openerObject = new GameObject("HTMLOpener");
		var opener = openerObject.AddComponent<HTMLOpener>();
		
		opener.setCallback(() => {
			var mediatorObj = new GameObject("__HTMLRewardMediatorObject__");
			var mediator = mediatorObj.AddComponent<HTMLCommonRewardMediator>();
			// The norm entry points all pass true for bUsePoint and choose the reward table
			// through the Type argument.
			mediator.register(HTMLCommonRewardMediator.Type.Battle_Norm, true, point, callback);
			mediator.setDebug(bDebug);
		});
	}
	//戦場攻略 通常ポイント報酬
	public static void callHTML_StrategyNorm(int point, HTMLReward.Callback callback) {
		var openerObject = new GameObject("HTMLOpener");
		var opener = openerObject.AddComponent<HTMLOpener>();
		
		opener.setCallback(() => {
			var mediatorObj = new GameObject("__HTMLRewardMediatorObject__");
			var mediator = mediatorObj.AddComponent<HTMLCommonRewardMediator>();
			mediator.register(HTMLCommonRewardMediator.Type.Strategy_Norm, true, point, callback);
			mediator.setDebug(bDebug);
		});
	}
	//シージ ポイント報酬
	public static void callHTML_SiegeNorm(int point, HTMLReward.Callback callback) {
		var openerObject = new GameObject("HTMLOpener");
		var opener = openerObject.AddComponent<HTMLOpener>();
		
		opener.setCallback(() => {
			var mediatorObj = new GameObject("__HTMLRewardMediatorObject__");
			var mediator = mediatorObj.AddComponent<HTMLCommonRewardMediator>();
			mediator.register(HTMLCommonRewardMediator.Type.Siege_Norm, true, point, callback);
			mediator.setDebug(bDebug);
		});
	}
	//制圧戦 ポイント報酬
	public static void callHTML_TurfNorm(int point, HTMLReward.Callback callback, string battleFieldId = "") {
		var openerObject = new GameObject("HTMLOpener");
		var opener = openerObject.AddComponent<HTMLOpener>();
		
		opener.setCallback(() => {
			var mediatorObj = new GameObject("__HTMLRewardMediatorObject__");
			var mediator = mediatorObj.AddComponent<HTMLCommonRewardMediator>();
			// Set before register, which builds the table. The empty default matches the
			// mediator's own initial value, so leaving it out behaves as if it were never set.
			mediator.battleFieldId = battleFieldId;
			mediator.register(HTMLCommonRewardMediator.Type.Turf_Norm, true, point, callback);
			mediator.setDebug(bDebug);
		});
	}



	public static void close() {
		// GameObject.Find returns a single active object, so each call removes one mediator
		// object. The closeFrame call is made even when no mediator object exists.
		var mediatorObject = GameObject.Find("__HTMLRewardMediatorObject__");
		if(mediatorObject != null) {
			GameObject.Destroy(mediatorObject);
		}
		
		AppWrapper.ExternalCall("closeFrame", string.Empty);
	}

	public static void setDebugMode(bool isDebug) {
		// Affects only mediators whose callbacks run afterward; existing mediators keep the flag
		// they were given.
		bDebug = isDebug;
	}

	public static bool getDebugMode() {
		return bDebug;
	}
}
