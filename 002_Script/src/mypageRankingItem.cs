/*
 * One cell of the ranking grid. setup receives a ranking ID, fills the title, type and description
 * texts from the ranking and message tables, and shows one of two select buttons, either enabled
 * or greyed out. A "none" ID produces an empty cell with its texts and buttons hidden. When the
 * cell is selected, onSelect either opens a strategy page directly for strategy IDs or hands the
 * ID and slot number to the callback supplied by its creator.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class mypageRankingItem : MonoBehaviour
{

	public	SpriteText	titleText_g;
	public	SpriteText	typeText_g;
	public	SpriteText	descText_g;
	public PackedSprite body_g;
	/// <summary>
	/// Index 1 is used when the ranking's rewardCheck is set and index 0 otherwise, so the array
	/// needs at least two entries.
	/// </summary>
	public	UIButton[]	selectButton_g;

	private mypageRanking.RankingCategory category_;
	private string id_;
	private int no_;
	private mypage mypage_;
	private Action<string, int> callback_;

	public void setup( mypage mypage_, mypageRanking.RankingCategory category, string id, int no, Action<string, int> callback)
	{
		this.mypage_ = mypage_;
		this.category_ = category;
		this.id_ = id;
		this.no_ = no;
		this.callback_ = callback;

		// Turf war and siege cells are disabled while the matching brief cache is missing or
		// flagged IsFirstTime; other categories depend only on the ranking's own status.
		bool status = true;
		if (category == mypageRanking.RankingCategory.turfwar) {
			if (Singleton<TurfWarBriefCache>.Valid == false ||
				Singleton<TurfWarBriefCache>.Instance.IsFirstTime) {
				status = false;
			}
		}
		if (category_ == mypageRanking.RankingCategory.siege) {
			if (Singleton<SiegeBriefDataCache>.Valid == false ||
				Singleton<SiegeBriefDataCache>.Instance.IsFirstTime) {
				status = false;
			}
		}

		if (id == "none") {
			enableInfo(false);
			foreach (var button in selectButton_g) {
				button.gameObject.SetActiveRecursively(false);
			}
		} else {
			// The ranking's rewardCheck picks which button is shown, and its status, combined with
			// the cache check above, decides whether that button is enabled.
			var rankingObj = Singleton<RankingTableAccessor>.Instance.getRankingObj(id);
			updateInfo(rankingObj, id);

			enableInfo(true);

			var isRewardButton = rankingObj.rewardCheck;
			var isEnable = (status && rankingObj.status);
			enableButton(isRewardButton, isEnable);
		}
	}

	private void updateInfo(RankingTableAccessor.RankingTableObject obj, string rankingId)
	{
		var msgTable = Singleton<MessageTableAccessor>.Instance;
		var catalogTable = Singleton<TurfWarBattleFieldCatalogTableAccessor>.Instance;
		// A ranking tied to a battlefield takes its title from the battlefield catalog instead of
		// the message table.
		if (obj.battlefield == "none")
		{
			titleText_g.Text = msgTable.getMessage(obj.titleId);
		}
		else
		{
			var catalogId = Singleton<TurfWarBattleFieldTableAccessor>.Instance.getCatalogId(obj.battlefield);
			titleText_g.Text = catalogTable.getName(catalogId);
		}
		if (category_ == mypageRanking.RankingCategory.turfwar)
		{
			// These six turf war IDs get the today wording inserted into their description; every
			// other turf war ID gets the period wording.
			var oneDayBattlefields = new string[] {
				"RANKING_010007", "RANKING_010008",	"RANKING_010012",
				"RANKING_010013", "RANKING_010017", "RANKING_010018"
			};

			// An empty typeId leaves the type text blank instead of looking it up.
			typeText_g.Text = string.Empty == obj.typeId ? string.Empty :
				msgTable.getMessage(obj.typeId);
			// The descId message is used as a format string and receives one argument.
			descText_g.Text = string.Format(
				msgTable.getMessage(obj.descId),

				Array.Exists<string>(oneDayBattlefields,
					(id) => id == rankingId) ?
							msgTable.getMessage("RANKING_MSG_BUTTON_DESC_TODAY") :
							msgTable.getMessage("RANKING_MSG_BUTTON_DESC_PERIOD"));
		}
		else
		{
			typeText_g.Text = string.Empty;
			descText_g.Text = msgTable.getMessage(obj.descId);
		}
	}

	public void enableInfo(bool flg)
	{
		titleText_g.gameObject.active = flg;
		typeText_g.gameObject.active = flg;
		descText_g.gameObject.active = flg;
	}
	/// <summary>
	/// The unused button is hidden recursively, and the other is set to NORMAL or DISABLED; a
	/// disabled cell also greys all three texts.
	/// </summary>
	private void enableButton(bool isRewardButton, bool flg)
	{
		var offButton = selectButton_g[isRewardButton ? 0 : 1];
		offButton.gameObject.SetActiveRecursively(false);
		var onButton = selectButton_g[isRewardButton ? 1 : 0];
		onButton.SetControlState(flg ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
		if (!flg)
		{
			titleText_g.Color = Color.grey;
			typeText_g.Color = Color.grey;
			descText_g.Color = Color.grey;
		}
	}

	private void onSelect()
	{


		Debug.Log("onSelect : " + category_ + ", " + id_ + ", " + no_);
		// Without a callback the press does nothing, even for strategy IDs.
		if (callback_ != null)
		{
			if (category_ == mypageRanking.RankingCategory.strategy) {
				// 戦略掲示板用
				Dictionary<string, Func> table = new Dictionary<string,Func> {
					{ "RANKING_030001", () => {
						// 勝率部門
						HTMLRanking.callHTML_StrategyRate( (bool error) => {});
					}},
					{ "RANKING_030002", () => {
						// 戦略ブック（激突OP）
						HTMLStrategyMatch.callHTML( (bool error) => {});
					}},
					{ "RANKING_030003", () => {
						// 戦略ブック（激突履歴）
						HTMLStrategyMatch.callHTML_History( (bool error) => {});
					}},
					{ "RANKING_030004", () => {
						// 戦略ブック（自分の戦闘）
						HTMLStrategy.callHTML_PlayerBattle( (string res) => {});
					}},
					{ "RANKING_030005", () => {
						// 戦略ブック（魔王別）
						HTMLStrategy.callHTML_Player2( (string res) => {});
					}},
					{ "RANKING_030006", () => {
						// 攻撃部門
						HTMLRanking.callHTML_Strategy( 
							HTMLRanking.Strategy.Attack,
							(bool error) => {}
						);
					}},
					{ "RANKING_030007", () => {
						// 補助部門
						HTMLRanking.callHTML_Strategy(
							HTMLRanking.Strategy.Supply,
							(bool error) => {}
						);
					}},
				};
				// The dictionary indexer throws KeyNotFoundException for any strategy ID missing
				// from the table above.
				table[id_].Invoke();
			} else {
				// Every other category defers to the creator's callback with this cell's ID and
				// its absolute item number.
				callback_(id_, no_);
			}
		}
	}

	private delegate void Func();
}
