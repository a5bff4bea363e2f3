/*
 * Fills a result window after a strategy battle from the window parameter hash. It shows each
 * team's countries, rate change and totals, the player's contribution ranks, the winner animation
 * and the activity reward. setup reads each section through HashAccessor and hands it to a helper
 * that formats message-table templates into SpriteText fields, so msgTable_ must be set before the
 * helpers run. Touching the mask closes the window through CloseWindow.
 */
using System;
using System.Collections;
using UnityEngine;

public class StrategyResultPoliticWindow : WindowBase
{
	/// <summary>
	/// Team a is shown in aTeamEast_ and team b in bTeamWest_; the calls in setup fix this pairing.
	/// </summary>
	public StrategyResultPoliticWindow.TeamTexts aTeamEast_;
	public StrategyResultPoliticWindow.TeamTexts bTeamWest_;
	public PackedSprite winnerSprite_;
	public SpriteText pointText_;
	public SpriteText getRewardText_;

	private MessageTableAccessor msgTable_;

	private const string appanageKey       = "points";
	private const string armsKey           = "playerCounts";
	private const string characterKey      = "characterCounts";
	private const string soldierKey        = "forceSizes";
	private const string contributionKey   = "contributions";
	private const string battlePointKey    = "battle";
	private const string supplyPointKey    = "supply";
	private const string buildPointKey     = "build";
	private const string blueSoulKey       = "blueSoul";

	/// <summary>
	/// Team keys used inside the points, playerCounts, forceSizes, belongCountries and rates
	/// tables, and also the values compared against won.
	/// </summary>
	private const string aTeam = "a";
	private const string bTeam = "b";

	/// <summary>
	/// Inspector-assigned text slots for one team's panel.
	/// </summary>
	[Serializable]
	public class TeamTexts
	{
		public SpriteText countryText_;
		public SpriteText addCountryText_;
		public SpriteText rateText_;
		public SpriteText pointsText_;
		public PackedSprite ownCountry_;
	}

	public override bool setup(WindowController.WindowParameter parameter)
	{
		setMaskCollisionCallback(new WindowMaskPanel.MaskCollisionCallback(CloseWindow));

		msgTable_ = Singleton<MessageTableAccessor>.Instance;
		HashAccessor hashAccessor = new HashAccessor(parameter.hash);

		// 得点情報の設定
		Hashtable points = hashAccessor.getHash(appanageKey);
		Hashtable arms = hashAccessor.getHash(armsKey);
		Hashtable soldiers = hashAccessor.getHash(soldierKey);
		Hashtable belongCountries = hashAccessor.getHash("belongCountries");
		Hashtable rates = hashAccessor.getHash("rates");

		// Counts arrive as boxed doubles, which are unboxed and then converted to long, so 1234.0
		// becomes 1234.
		setTeamPointText(aTeamEast_, (Hashtable)belongCountries[aTeam], (Hashtable)rates[aTeam],
			(long)(double)points[aTeam], (long)(double)arms[aTeam], (long)(double)soldiers[aTeam]);
		setTeamPointText(bTeamWest_, (Hashtable)belongCountries[bTeam], (Hashtable)rates[bTeam],
			(long)(double)points[bTeam], (long)(double)arms[bTeam], (long)(double)soldiers[bTeam]);

		// 勝敗の設定
		string won = hashAccessor.getString("won");
		string team = hashAccessor.getString("team");

		// 獲得内訳の設定
		setContributionText(hashAccessor.getHash(contributionKey));

		// A won value of a or b plays the animation of that name; any other value plays even.
		if (won == aTeam || won == bTeam) {
			winnerSprite_.PlayAnim(won);
		}
		else {
			winnerSprite_.PlayAnim("even");
		}

		// 報酬の設定
		setWinReward(hashAccessor.getHash("activityReward"));

		return true;
	}

	public void CloseWindow()
	{
		// Marks the window result as close, then starts the close coroutine with a 0 second
		// argument.
		result_.id = WindowController.WindowResultId.close;
		StartCoroutine("close", 0f);
	}

	private void setTeamPointText(TeamTexts texts, Hashtable countries, Hashtable rates, long points, long player, long soldier)
	{
		CountrySettingAccessor accessor = Singleton<CountrySettingAccessor>.Instance;
		// countries is keyed by the position strings "0" and "1", and entry "0" must exist.
		Hashtable firstCountry = (Hashtable)countries["0"];
		string countryId = firstCountry["countryId"].ToString();
		string ownCountryId = Singleton<UserStatus>.Instance.Entry.country_;

		if (countries.Count > 1) {
			Hashtable secondCountry = (Hashtable)countries["1"];
			string secondCountryId = secondCountry["countryId"].ToString();
			// With two countries, the player's own country is listed first. If it is the second
			// entry, the two lines are swapped and countryId follows it.
			if(secondCountryId == ownCountryId) {
				// 二つの国データがあり、どちらかが自分の国の場合は自分の国を上にする
				texts.countryText_.Text = string.Format(msgTable_.getMessage("STRATEGY_MSG_RESULT_COUNTRY"), accessor.getDoubleCountryNameMessage(secondCountryId), secondCountry["rank"]);
				texts.addCountryText_.Text = string.Format(msgTable_.getMessage("STRATEGY_MSG_RESULT_COUNTRY"), accessor.getDoubleCountryNameMessage(countryId), firstCountry["rank"]);
				countryId = secondCountryId;
			}
			else
			{
				texts.countryText_.Text = string.Format(msgTable_.getMessage("STRATEGY_MSG_RESULT_COUNTRY"), accessor.getDoubleCountryNameMessage(countryId), firstCountry["rank"]);
				texts.addCountryText_.Text = string.Format(msgTable_.getMessage("STRATEGY_MSG_RESULT_COUNTRY"), accessor.getDoubleCountryNameMessage(secondCountryId), secondCountry["rank"]);
			}
		}
		else
		{
			texts.countryText_.Text = string.Format(msgTable_.getMessage("STRATEGY_MSG_RESULT_COUNTRY"), accessor.getDoubleCountryNameMessage(countryId), firstCountry["rank"]);
			texts.addCountryText_.Text = string.Empty;
		}

		// The own-country marker is shown only when the country in the top line is the player's.
		// With two countries where neither is the player's, it stays hidden.
		if (countryId == ownCountryId) {
			texts.ownCountry_.gameObject.active = true;
		}
		else {
			texts.ownCountry_.gameObject.active = false;
		}

		// rates holds the before and after values under pre and post, which are inserted into the
		// rate template in that order.
		texts.rateText_.Text = string.Format(msgTable_.getMessage("STRATEGY_MSG_RESULT_RATE"),
			rates["pre"], rates["post"]);
		texts.pointsText_.Text = string.Format(msgTable_.getMessage("STRATEGY_MSG_RESULT_TEAM"), points, player, soldier);
	}

	private void setContributionText(Hashtable hash)
	{
		Hashtable battle = (Hashtable)hash[battlePointKey];
		Hashtable supply = (Hashtable)hash[supplyPointKey];
		int battleRank = (int)(double)battle["rank"];
		int supplyRank = (int)(double)supply["rank"];
		// A rank above 0 is inserted into the in-rank template, so rank 3 gives that text with 3.
		// A rank of 0 or less shows the out-of-rank text.
		string inBattleRank = battleRank > 0 ? string.Format(msgTable_.getMessage("RANKING_MSG_INSIDERANK"), battleRank) : msgTable_.getMessage("RANKING_MSG_OUTSIDERANK");
		string inSupplyRank = supplyRank > 0 ? string.Format(msgTable_.getMessage("RANKING_MSG_INSIDERANK"), supplyRank) : msgTable_.getMessage("RANKING_MSG_OUTSIDERANK");

		pointText_.Text = string.Format(msgTable_.getMessage("STRATEGY_MSG_RESULT_CONTRIBUTION"),
			battle["score"], inBattleRank, supply["score"], inSupplyRank );
	}

	private void setWinReward(Hashtable hash)
	{
		string winLoss = hash["winLoss"].ToString();
		// A loss clears the reward text and skips the rest, so "lose" needs no ratio message.
		if (winLoss == "lose") {
			getRewardText_.Text = string.Empty;
			return;
		}
		// The ratio label key is built from winLoss in upper case, so "win" reads
		// STRATEGY_MSG_RESULT_REWARD_RATIOWIN.
		string ratioStr = msgTable_.getMessage("STRATEGY_MSG_RESULT_REWARD_RATIO" + winLoss.ToUpper());

		HashAccessor hashAccessor = new HashAccessor(hash);
		getRewardText_.Text = string.Format(
			msgTable_.getMessage("STRATEGY_MSG_RESULT_REWARD"),
			hashAccessor.getInt("base"),
			hashAccessor.getFloat("ratio"),
			ratioStr,
			hashAccessor.getInt("result"));

		// When isCapOver is true, the over-limit notice is appended after the formatted reward.
		if(hashAccessor.getBool("isCapOver"))
		{
			getRewardText_.Text += msgTable_.getMessage ("STRATEGY_MSG_RESULT_REWARD_OVERLIMIT");
		}
	}
}
