/*
 * A MonoBehaviour fills the strategy world-information panel from StrategyDataCache. Start caches
 * the Strategy instance, fills the labels with fixed values and loads the turn-end format string.
 * Each external call to update re-reads the battlefield and self data for turn, points, supply,
 * activity reward and force sizes; at low supply it also disables the conscript button. Country
 * names and rankings are built only on the first update. setTurnEndTime relies on the format
 * string loaded in Start, so Start must run before it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ワールド情報ビュー表示.
/// </summary>
public class StrategyWorldInformationUpdater : MonoBehaviour
{
	/// <summary>
	/// These are the local Y positions for the country-name and rank labels: Single is used when a
	/// team has one country, and DoubleTop places the upper row when it has two.
	/// </summary>
	private const float BelongCountriesSingleY = 33.0f;
	private const float BelongCountriesDoubleTopY = 40.0f;

	private const float CountriesRankingSingleY = 49.0f;
	private const float CountriesRankingDoubleTopY = 55.0f;

	/// <summary>
	/// Supply below this disables conscription; for example, 9 disables the button and shows the
	/// unavailable text, while 10 does not.
	/// </summary>
	private const int DisableConscriptButtonSupply_ = 10;	/// 募兵ボタンを無効にする補給の量.

	/// <summary>
	/// ストラテジーベースへの参照.
	/// </summary>
	private Strategy strategy_;

	/// <summary>
	/// 各国部隊編成数管理.
	/// </summary>
	public SpriteText squadANum_;

	/// <summary>
	/// 各国部隊編成数管理.
	/// </summary>
	public SpriteText unitANum_;

	/// <summary>
	/// 各国部隊編成数管理.
	/// </summary>
	public SpriteText squadBNum_;

	/// <summary>
	/// 各国部隊編成数管理.
	/// </summary>
	public SpriteText unitBNum_;

	/// <summary>
	/// 各国戦況管理.
	/// </summary>
	public SpriteText pointA_;

	/// <summary>
	/// 各国戦況管理.
	/// </summary>
	public SpriteText pointB_;

	/// <summary>
	/// 各国戦況管理.
	/// </summary>
	public UIProgressBar complexionProgressBar_;

	/// <summary>
	/// ターン.
	/// </summary>
	public SpriteText turnValue_;

	/// <summary>
	/// 募兵所持数.
	/// </summary>
	public SpriteText recruitalValue_;

	/// <summary>
	/// みんなの戦場貢献度
	/// </summary>
	public SpriteText actionPrizes_;

	/// <summary>
	/// 守備側属国.
	/// </summary>
	public PackedSprite belongA_;

	/// <summary>
	/// 攻める側属国.
	/// </summary>
	public PackedSprite belongB_;

	/// <summary>
	/// ターン終了時刻.
	/// </summary>
	public SpriteText turnEndTime_;

	/// <summary>
	/// ターン終了残り時刻.
	/// </summary>
	private string turnEndTimeFormat_;

	/// <summary>
	/// These labels show the plain unit numbers, while unitANum_ and unitBNum_ hold only the unit
	/// word.
	/// </summary>
	public SpriteText unitANumUnit_;
	public SpriteText unitBNumUnit_;

	/// <summary>
	/// ターン終了時刻.
	/// </summary>
	public SpriteText turnEndTimeNum_;

	/// <summary>
	/// 属国上段SpText.
	/// </summary>
	public SpriteText[] countryText1_;

	/// <summary>
	/// 属国下段SpText.
	/// </summary>
	public SpriteText[] countryText2_;

	/// <summary>
	/// 属国上段順位SpText.
	/// </summary>
	public SpriteText[] countryRank1_;

	/// <summary>
	/// 属国下段順位SpText.
	/// </summary>
	public SpriteText[] countryRank2_;

	/// <summary>
	/// 国情報更新.
	/// </summary>
	private bool updatedCountryText_;

	/// <summary>
	/// 陣営ごと位置座標.
	/// </summary>
	static private readonly Dictionary<string,Vector3> belongPositions_g = new Dictionary<string,Vector3>
	{
		{ "a", new Vector3(158.0f, 25.0f, -1.0f) },
		{ "b", new Vector3(-146.0f, 25.0f, -1.0f) },
		{ "c", new Vector3(-146.0f, 25.0f, -1.0f) },
		{ "d", new Vector3(-146.0f, 25.0f, -1.0f) },
	};
	
	/// <summary>
	/// 陣営ごと色.
	/// </summary>
	static private readonly Dictionary<string,string> belongColor_g = new Dictionary<string,string>
	{
		{ "a", "RGBA(0.627,0.627,1,1)" },	// (160,160,255)	
		{ "b", "RGBA(1,0.65,0.65,1)" },		// (255,166,166)	
		{ "c", "RGBA(1,0.65,0.65,1)" },		// (255,166,166)	
		{ "d", "RGBA(1,0.65,0.65,1)" },		// (255,166,166)	
	};
	/// <summary>
	/// 開始時の初期化.
	/// </summary>
	private void Start()
	{
		// This must run first, because update later reads strategy_, which is set here.
		SetupSp();
		setSquad(1, 2, 3, 4);
		setPoint(5, 6);
		setTurn(7, 8);
		setRecruital(9, false);
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		// setTurnEndTime formats with this string, so a call made before Start would have no
		// format.
		turnEndTimeFormat_ = msgTable["SP_MSG_STRATEGY_TURN_END_TIME_NUM"];
	}

	/// <summary>
	/// Sp等のセットはここでする.
	/// </summary>
	private void SetupSp()
	{
		strategy_ = Strategy.Instance;
		
		// 文字のセットはここ。
		turnEndTime_.Text = Singleton<MessageTableAccessor>.Instance.getMessage("SP_MSG_STRATEGY_TURN_END_TIME");
	}

	/// <summary>
	/// 部隊編成数.
	/// </summary>
	/// <param name="squadANum">陣営A合戦数.</param>
	/// <param name="unitANum">陣営A動員数.</param>
	/// <param name="squadBNum">陣営B合戦数.</param>
	/// <param name="unitBNum">陣営B動員数.</param>
	private void setSquad(int squadANum, int unitANum, int squadBNum, int unitBNum)
	{
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		// The squad count goes through a message format; the unit count is written as a bare
		// number into the separate *Unit_ label.
		squadANum_.Text = string.Format(msgTable.getMessage("STRATEGY_MSG_WORLD_SQUAD_COUNT"), squadANum);
		unitANum_.Text = msgTable.getMessage("SYSTEM_MSG_HUMAN");		/// "人"
		unitANumUnit_.Text = unitANum.ToString();
		squadBNum_.Text = string.Format(msgTable.getMessage("STRATEGY_MSG_WORLD_SQUAD_COUNT"), squadBNum);
		unitBNum_.Text = msgTable.getMessage("SYSTEM_MSG_HUMAN");		/// "人"
		unitBNumUnit_.Text = unitBNum.ToString();
	}


	/// <summary>
	/// 戦場ポイント.
	/// </summary>
	/// <param name="pointA">戦地ポイントA.</param>
	/// <param name="pointB">戦地ポイントB.</param>
	private void setPoint(int pointA, int pointB)
	{
		// N0 adds group separators for the current culture and drops decimals.
		pointA_.Text = string.Format("{0:N0}", pointA);
		pointB_.Text = string.Format("{0:N0}", pointB);

		// All 0または、割る数が0にならないように。
		int all = pointA + pointB;
		float barValue = 0.0f;
		if (all > 0)
		{
			// The bar shows team B's share; for example, A=300 and B=100 give 100/400 = 0.25. When
			// both are 0 the bar stays at 0.
			barValue = (float)pointB / (float)all;
			barValue = Mathf.Clamp(barValue, 0.0f, 1.0f);
		}

		complexionProgressBar_.Value = barValue;
	}

	/// <summary>
	/// ターン経過数.
	/// </summary>
	/// <param name="trun">ターン経過数.</param>
	/// <param name="turnMax">ターン最大数.</param>
	private void setTurn(int trun, int turnMax)
	{
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		// For example, turn 3 of 10 is shown as "3/10".
		turnValue_.Text = string.Format("{0:N0}/{1:N0}", trun, turnMax);
	}

	/// <summary>
	/// 募兵力.
	/// </summary>
	/// <param name="recruital">募兵力.</param>
	/// <param name="insufficientSupply">補給力が落ち込んでいる場合<c>true</c>.</param>
	private void setRecruital(int recruital, bool insufficientSupply)
	{
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;

		// 補給が落ち込んだら、募兵力のテキストを"補給不足"とする。
		if (insufficientSupply)
		{
			// When supply is short, the numeric value is replaced by the unavailable message.
			recruitalValue_.Text = msgTable.getMessage("STRATEGY_MSG_UI_CONSCRIPT_UNAVAILABLE");
		}
		else
		{
			recruitalValue_.Text = string.Format("{0:N0}", recruital);
		}
	}


	/// <summary>
	/// みんなの戦場貢献度.
	/// </summary>
	/// <param name="actionPrizes">戦場貢献度.</param>
	private void setActionPrizes(int actionPrizes)
	{
		actionPrizes_.Text = string.Format("{0:N0}", actionPrizes);
	}

	/// <summary>
	/// 国名設定.
	/// </summary>
	private void setCountryText()
	{
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		UserStatus userStatus = UserStatus.Instance;
		// The player's own country decides the row order for team a when it has two countries.
		string country = userStatus.Entry.country_;

		StrategyDataCache table					= Singleton<StrategyDataCache>.Instance;
		Hashtable sourceData					= table.SelfData;
		string myTeam							= (string)sourceData["team"];

		// 国名は、ゲームマスタから
		CountrySettingAccessor csTable = Singleton<CountrySettingAccessor>.Instance;

		// 配置は、自陣営防衛になるようにテーブルを切り替える
		Hashtable battlefieldData				= table.BattlefieldData;
		Hashtable countryPairings				= (Hashtable)battlefieldData["countryPairings"];
		// i=0 handles team "a" and i=1 handles team "b"; every label array is indexed by i.
		for (uint i = 0; i < 2; ++i)
		{
			string team = "a";
			if (1 == i)
			{
				team = "b";
			}
			Hashtable teamCountries = (Hashtable)countryPairings[team];
			Hashtable rel0 = (Hashtable)teamCountries["0"];
			Hashtable rel1 = (Hashtable)teamCountries["1"];

			// One entry shows a single row; two or more show the first two entries, "0" and "1".
			int count = teamCountries.Count;
			if (1 == count)
			{
				// 1国なので前を表示.
				string countryName = (string)rel0["countryId"];
				countryText1_[i].Text		= csTable.getShortCountryNameMessage(countryName);
				int rank = (int)((double)rel0["rank"]);
				countryRank1_[i].Text = string.Format(msgTable["STRATEGY_MSG_UI_COUNTRY_RANKING"], rank);

				// The second row is hidden, and the first row moves to the single-row Y positions.
				countryText2_[i].gameObject.active	= false;
				countryRank2_[i].gameObject.active	= false;

				Vector3 p;
				p = countryText1_[i].gameObject.transform.localPosition;
				p.y = BelongCountriesSingleY;
				countryText1_[i].gameObject.transform.localPosition = p;
				p = countryRank1_[i].gameObject.transform.localPosition;
				p.y = CountriesRankingSingleY;
				countryRank1_[i].gameObject.transform.localPosition = p;
			}
			else if (1 < count)
			{
				// 2国なので前2つを表示.
				// 陣営Aにおいて自国を陣営Bの前に.
				if (myTeam == "a")
				{
					// 配置は、自陣営防衛になるようにテーブルを切り替える
					if (country == (string)rel1["countryId"])
					{
						// When team a has two countries and the player's country is entry "1", the
						// ids and ranks are swapped in the cached battlefield data itself, so the
						// player's country shows on top and later readers see the swapped order.
						string countryName = (string)rel0["countryId"];
						rel0["countryId"]= rel1["countryId"];
						rel1["countryId"] = countryName;

						int rank = (int)((double)rel0["rank"]);
						rel0["rank"] = rel1["rank"];
						// The rank is stored back as a double, so the (double) unboxing here and
						// in later reads still works.
						rel1["rank"] = (double)rank;
					}
				}

				string countryName1 = (string)rel0["countryId"];
				countryText1_[i].Text = csTable.getShortCountryNameMessage(countryName1);
				string countryName2 = (string)rel1["countryId"];
				countryText2_[i].Text = csTable.getShortCountryNameMessage(countryName2);

				int rank1 = (int)((double)rel0["rank"]);
				countryRank1_[i].Text = string.Format(msgTable["STRATEGY_MSG_UI_COUNTRY_RANKING"], rank1);
				int rank2 = (int)((double)rel1["rank"]);
				countryRank2_[i].Text = string.Format(msgTable["STRATEGY_MSG_UI_COUNTRY_RANKING"], rank2);

				// The second row is turned back on, since a one-country pass may have hidden it.
				countryText2_[i].gameObject.active	= true;
				countryRank2_[i].gameObject.active	= true;

				Vector3 p;
				p = countryText1_[i].gameObject.transform.localPosition;
				p.y = BelongCountriesDoubleTopY;
				countryText1_[i].gameObject.transform.localPosition = p;
				p = countryRank1_[i].gameObject.transform.localPosition;
				p.y = CountriesRankingDoubleTopY;
				countryRank1_[i].gameObject.transform.localPosition = p;
			}
		}
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public void update()
	{
		// 自国表示.
		string team = strategy_.map_.PlayerTeam;
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		// Hide(true) hides the badge, so only the badge for the player's own team stays visible.
		belongA_.Hide("a" != team);
		belongB_.Hide("b" != team);

		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
		Hashtable battlefieldData = cache.BattlefieldData;
		Hashtable selfData = cache.SelfData;

		// ターン.
		Hashtable turn = (Hashtable)battlefieldData["turn"];
		// JSON numbers arrive boxed as double; they are unboxed as double and then truncated to
		// int.
		setTurn((int)((double)turn["current"]), (int)((double)turn["max"]));

		// 戦況.
		Hashtable points = (Hashtable)battlefieldData["points"];
		setPoint((int)((double)points["a"]), (int)((double)points["b"]));

		// 募兵力.
		int supply = (int)((double)battlefieldData["supply"]);
		bool insufficientSupply = false;
		if (supply < DisableConscriptButtonSupply_)
		{
			// The conscript button is only deactivated here; no branch in this class reactivates
			// it.
			strategy_.cmdButtonReceiver_.deactivateConscriptButton();
			insufficientSupply = true;
		}
		setRecruital(supply, insufficientSupply);

		// みんなの戦場貢献度.
		int actionPrizes = (int)((double)selfData["activityReward"]);
		setActionPrizes(actionPrizes);

		// 部隊編成数.
		Hashtable maxForceSizes = (Hashtable)battlefieldData["maxForceSizes"];

		// プレイヤー戦闘力
		Hashtable playerCounts	= (Hashtable)battlefieldData["playerCounts"];
		int casterA = (int)((double)playerCounts["a"]);
		int casterB = (int)((double)playerCounts["b"]);
		int forceNumA = (int)((double)maxForceSizes["a"]);
		int forceNumB = (int)((double)maxForceSizes["b"]);

		// Player counts fill the squad labels and max force sizes fill the unit labels.
		setSquad(casterA, forceNumA, casterB, forceNumB);

		// 国情報のみ1回更新.
		if (! updatedCountryText_)
		{
			setCountryText();
			updatedCountryText_ = true;
		}
	}

	/// <summary>
	/// ターン終了時刻の更新
	/// </summary>
	/// <param name="nextTimeSec">ターン切り替えのUNIX時間.</param>
	/// <param name="restSecTime">ターン切り替えまでの秒.</param>
	public void setTurnEndTime(long nextTimeSec, int restSecTime)
	{
		DateTime dt = ClockTimer.unixEpoch_g.AddSeconds(nextTimeSec);
		// The Unix time is converted to a DateTime, shifted by 9 hours, formatted as HH:mm:ss and
		// split into hour, minute and second strings.
		string dateHHmmss = dt.AddHours(9).ToString("HH:mm:ss");
		string[] hmsString = dateHHmmss.Split(':');

		// A negative remainder is clamped to 0; for example, 125 seconds gives 2 min 5 sec.
		restSecTime = Mathf.Max(restSecTime, 0);
		int min = restSecTime / 60;
		int sec = restSecTime % 60;

		// The format receives hour, minute and second first, then the remaining minutes and
		// seconds.
		turnEndTimeNum_.Text = string.Format(
			turnEndTimeFormat_,
			hmsString[0], hmsString[1], hmsString[2], min, sec);
	}
}
