/*
 * Builds and shows the result screen of a gigantic raid boss event as an HTML page. openResult or
 * openLog sets isLogOpen_ and then opens a page sized for the current layout. When the page calls
 * back "load", the flag selects which web API request is queued. The response Hashtable is
 * rewritten in place by convertHtmlParameter: timestamps, points, bonus and rankings become
 * message strings, and localized headings are added. The finished table is then handed back to the
 * page.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ギガンティック討伐戦結果
/// </summary>
public class GiganticRaidBossResultRenderer : BrowserProxy
{
	private static readonly string frameName_g = "result_frame";
	private const int dailyListCountLimit_g = 15;
	/// <summary>
	/// Set by openResult or openLog before the page opens, so that load, which runs later, knows
	/// which endpoint to query.
	/// </summary>
	bool isLogOpen_ = false;

	/// <summary>
	/// Binding "load" lets the HTML page pull its data once it is ready, rather than having data
	/// pushed before the page exists.
	/// </summary>
	protected override void setup()
	{
		bind("load", (Function)load);
	}

	/// <summary>
	/// htmlに渡すパラメータに変換
	/// </summary>
	/// <param name="res"></param>
	public static void convertHtmlParameter(ref Hashtable res)
	{
		// Unix epoch moved nine hours ahead, so server seconds print as UTC+9 wall time; for
		// example open = 0 gives "1970/01/01 09:00".
		var dateBase = new System.DateTime(1970, 1, 1,0,0,0,0);
		dateBase= dateBase.AddHours(9);
		var msgTable = Singleton<MessageTableAccessor>.Instance;

		Hashtable schedule = (Hashtable)res["schedule"];
		// Numbers arrive boxed as double, so the double unbox must come first; an open of 3600.7
		// truncates to 3600 seconds.
		System.DateTime open = dateBase.AddSeconds((long)(double)schedule["open"]);
		System.DateTime end = dateBase.AddSeconds((long)(double)schedule["end"]);
		res["schedule"] = string.Format(
				msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_RESULT_SCHDULE"),
				open.ToString("yyyy/MM/dd HH:mm"),
				end.ToString("yyyy/MM/dd HH:mm"));
		res["country"] = Singleton<CountrySettingAccessor>.Instance.getDoubleCountryNameMessage((string)res["country"]);
		res["punishPoint"] = string.Format(
				msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_RESULT_PUNISHPOINT"),
				res["punishPoint"].ToString());

		// The ratio is truncated before the test, so 0.9 becomes 0 and takes the no-bonus message,
		// while 1.9 shows a bonus of 1.
		int gainRatio = (int)((double)res["gainRatio"]);
		if (0 < gainRatio){
			// Hashtable.Add throws if the key already exists, so convertHtmlParameter must run
			// only once on a given table.
			res.Add("bonus",string.Format(
						msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_RESULT_BONUS"),
						(int)((double)res["countryRank"]),
						gainRatio));
		} else {
			res.Add("bonus",string.Format(
						msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_RESULT_NOBONUS"),
						(int)((double)res["countryRank"])));
		}

		Hashtable damage = (Hashtable)res["damage"];
		Hashtable attackerTop = (Hashtable)damage["top"];
		Hashtable attackerSelf = (Hashtable)damage["self"];

		Hashtable contribute = (Hashtable)res["contribute"];
		Hashtable contributionTop = (Hashtable)damage["top"];
		Hashtable contributionSelf = (Hashtable)damage["self"];

		// These helpers read "damage", "contribute" and "luckyCountList" from res and add display
		// keys; the last one also removes luckyCountList.
		appendAttackerRank(ref res);
		appendContributeRank(ref res);
		appendChainRanker(ref res);

		var names = new Hashtable{
			{"phasePoint",msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_RESULT_PHASE_POINT")},
			{"chainPoint",msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_RESULT_CHAIN_POINT")},
			{"detail",msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_RESULT_DETAIL")},
			{"attackerRankTitle",msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_RESULT_ATTACKER_RANK_TITLE")},
			{"contributionRankTitle",msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_RESULT_CONTRIBUTION_RANK_TITLE")},
			{"chainRankTitle",msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_RESULT_CHAIN_RANK_TITLE")},
		};
		res.Add("names",names);
	}

	/// <summary>
	/// 攻撃ランキング文字列追加
	/// </summary>
	/// <param name="res"></param>
	private static void appendAttackerRank(ref Hashtable res)
	{
		MessageTableAccessor msgTable =  Singleton<MessageTableAccessor>.Instance;
		Hashtable damage = (Hashtable)res["damage"];
		Hashtable top =  (Hashtable)damage["top"];
		Hashtable self = (Hashtable)damage["self"];
		string rank = string.Empty;
		string topName = top["name"].ToString();
		// An empty name means nobody holds first place, and only the rank number is formatted.
		if (string.Empty ==  topName){
			rank += string.Format(
					msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_RESULT_ATTACKER_NORANK_1ST"),
					(int)(double)top["rank"]);
		} else {
			rank += string.Format(
					msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_RESULT_ATTACKER_RANK_1ST"),
					(int)(double)top["rank"],
					topName,
					(long)(double)top["value"]);
		}
		rank += "<br />";

		int selfRank = (int)(double)self["rank"];
		// A negative self rank marks the player as unranked and selects the fixed no-rank message.
		if(0 > selfRank) {
			rank += msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_RESULT_ATTACKER_NORANK_SELF");
		} else {
			rank += string.Format(
					msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_RESULT_ATTACKER_RANK_SELF"),
					selfRank,
					(long)(double)self["value"]);
		}
		res.Add("attackerRank", rank);
	}

	/// <summary>
	/// 貢献度ランキング文字列追加
	/// </summary>
	/// <param name="res"></param>
	private static void appendContributeRank(ref Hashtable res)
	{
		MessageTableAccessor msgTable =  Singleton<MessageTableAccessor>.Instance;
		Hashtable contribute = (Hashtable)res["contribute"];
		Hashtable top =  (Hashtable)contribute["top"];
		Hashtable self = (Hashtable)contribute["self"];
		string rank = string.Empty;
		var topName = top["name"].ToString();
		if (string.Empty ==  topName){
			rank += string.Format(
					msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_RESULT_CONTRIBUTION_NORANK_1ST"),
					(int)(double)top["rank"]);
		} else {
			rank += string.Format(
					msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_RESULT_CONTRIBUTION_RANK_1ST"),
					(int)(double)top["rank"],
					topName,
					(long)(double)top["value"]);
		}
		rank += "<br />";
		int selfRank = (int)(double)self["rank"];
		// As in the attacker ranking, a negative rank selects the unranked message.
		if(0 > selfRank) {
			rank += msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_RESULT_CONTRIBUTION_NORANK_SELF");
		} else {
			rank += string.Format(
					msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_RESULT_CONTRIBUTION_RANK_SELF"),
					selfRank,
					(long)(double)self["value"]);
		}
		res.Add("contributionRank", rank);
	}

	/// <summary>
	/// チェーン参加者ランキング処理
	/// </summary>
	/// <param name="res"></param>
	private static void appendChainRanker(ref Hashtable res)
	{
		// Keys are chain counts written as strings and values are player-name strings; keys that
		// are not integers are skipped.
		var chainer = (Hashtable)res["luckyCountList"];
		var msgTable = Singleton<MessageTableAccessor>.Instance;
		var format = msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_RESULT_CHAIN_RANK_DESC");
		// チェーンリストの取得
		System.Collections.Generic.List<int> chainList = new System.Collections.Generic.List<int>();
		foreach(DictionaryEntry entry in chainer) {
			var key = (string)entry.Key;
			int chain = 0;
			if(!int.TryParse(key,out chain)){
				continue;
			}
			chainList.Add(chain);
		}
		// Sorting numerically puts "10" after "5", which a string sort would not.
		chainList.Sort();

		ArrayList chainCounts = new ArrayList();
		ArrayList chainPlayers = new ArrayList();
		foreach(int chain in chainList){
			var players = (string)chainer[chain.ToString()];
			// Output stops at the first chain with an empty player string, so later chains are
			// dropped even if they hold players; keys 5, 10, 20 with 10 empty yield only 5.
			if(string.Empty == players){
				break;
			}
			chainCounts.Add(string.Format(format,chain));
			chainPlayers.Add(players);
		}
		res.Add("chainCounts",chainCounts);
		res.Add("chainPlayers",chainPlayers);
		// Removed once flattened into the two parallel lists, so the page receives only
		// chainCounts and chainPlayers.
		res.Remove("luckyCountList");
	}


	/// <summary>
	/// 結果画面表示
	/// </summary>
	/// <param name="endCallback"></param>
	public void openResult(EndCallback endCallback)
	{
		// The flag must be set before open, because the page's load callback reads it.
		isLogOpen_ = false;
		open(endCallback);
	}

	/// <summary>
	/// 画面表示
	/// </summary>
	/// <param name="endCallback"></param>
	void open(EndCallback endCallback)
	{
		var layoutType = ServiceLocator<Configs>.Instance.Layout;
		Vector2 frameSize = new Vector2(-1f,-1f);

		string html = null;
		switch(layoutType)
		{
		// Low keeps width -1, left for setupDefaultFrameSize to fill; any other layout falls
		// through to Mid, which fixes the width at 800.
		case Configs.LayoutType.Low:
			html = "giganticRaidBossResult.html";
			break;
		default:
		case Configs.LayoutType.Mid:
			html = "giganticRaidBossResult_mid.html";
			frameSize.x = 800f;
			break;
		}

		WebPageControl.setupDefaultFrameSize(layoutType,ref frameSize);
		// The margins are derived from the final frame size, so setupDefaultFrameSize has to run
		// first.
		open("giganticRaidBossResult/" + html, frameName_g, frameSize, endCallback);
		ServiceLocator<WebPageControl>.Instance.setupDefaultMargines(
				layoutType,
				WebPageControl.calcVector2MaximumFrameSize(frameSize));
	}

	/// <summary>
	/// 結果ログ画面表示
	/// </summary>
	/// <param name="endCallback"></param>
	public void openLog(EndCallback endCallback)
	{
		isLogOpen_ = true;
		open(endCallback);
	}

	/// <summary>
	/// 結果ログ画面読み込み
	/// </summary>
	/// <param name="argv"></param>
	/// <param name="callback"></param>
	void load(Hashtable argv, BrowserProxy.Callback callback)
	{
		// Both branches wrap the request in a reliable RPC queue call, convert the reply, and pass
		// it back to the page through callback.
		if(isLogOpen_){
			ServiceLocator<RpcQueue>.Instance.reliable(
					new RpcQueue.Function(
						delegate(object sender )
						{
							((WebApiClient)sender).getGiganticRaidBossEventResultLog(
									new WebApiClient.Responder(
										delegate(object result){
											var param = (Hashtable)result;
											convertHtmlParameter(ref param);
											callback.Invoke(param);
										})
									);
						}));
		} else{
			ServiceLocator<RpcQueue>.Instance.reliable(
					new RpcQueue.Function(
						delegate(object sender )
						{
							((WebApiClient)sender).getGiganticRaidBossEventResult(
									new WebApiClient.Responder(
										delegate(object result){
											var param = (Hashtable)result;
											convertHtmlParameter(ref param);
											callback.Invoke(param);
										})
									);
						}));
		}

	}
}
