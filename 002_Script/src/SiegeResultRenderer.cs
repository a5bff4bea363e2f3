/*
 * Feeds the siege result page: setup binds the page's "load" request to load, which fetches either
 * the result or the log through the reliable RPC queue, reshapes the response with
 * convertHtmlParameter and hands the Hashtable back to the page. openResult and openLog differ
 * only in the isLogOpen_ flag they set before opening, and load reads that flag later. The
 * reshaping turns epoch seconds into date strings, the rank into text plus an optional bonus icon,
 * per-day winners into a list and a win count, and country tables into space-separated names.
 */
using System;
using System.Collections;
using UnityEngine;

///<summary> 攻城戦リザルトページのHTML出力用クラス</summary>
public class SiegeResultRenderer : BrowserProxy {

	private const int dailyListCountLimit_g = 15;
	private static readonly string rankinBonusImgTag_g = "<img class=result_rank_bonus_icon src=img/ui9_030_010_1.png />";
	private static readonly string frameName_g = "siegeResult_frame";

	///<summary> セットアップ</summary>
	protected override void setup()
	{
		bind("load",	load);
	}

	/// <summary>
	/// A rank of 0 or below gives the invalid-rank message; 3 gives the format message filled with
	/// 3.
	/// </summary>
	private static string getRankString( int val ) {
		MessageTableAccessor messageAccessor = Singleton<MessageTableAccessor>.Instance;
		if ( val <= 0 )
			return messageAccessor.getMessage( "SIEGE_MSG_HTML_RESULT_RANK_INVALID" );
		return string.Format( messageAccessor.getMessage( "SIEGE_MSG_HTML_RESULT_RANK_FORMAT" ), val );
	}
	
	private static string getRankBonusIcon( int val ) {
		if ( val <= 0 )
			return "";
		return rankinBonusImgTag_g;
	}

	/// <summary>
	/// WebAPIから来た値をHTML描画用に整形
	/// </summary>
	public static void convertHtmlParameter(ref Hashtable res)
	{
		// The epoch base is moved nine hours forward, so the open and close seconds are shown nine
		// hours ahead of UTC.
		DateTime TIMEZERO = new DateTime(1970, 1, 1, 0, 0, 0, 0);
		TIMEZERO = TIMEZERO.AddHours(9d);

		MessageTableAccessor messageAccessor = Singleton<MessageTableAccessor>.Instance;

		//日時を整形する
		Hashtable schedule = (Hashtable)res["schedule"];
		//タイムゾーン変換
		DateTime scheduleOpen = TIMEZERO.AddSeconds((long)((double)schedule["open"]));
		DateTime scheduleClose = TIMEZERO.AddSeconds((long)((double)schedule["close"]));

		res["schedule"] = string.Format( messageAccessor.getMessage( "TURFWAR_MSG_HTML_RESULT_SCHDULE" ),
		                                scheduleOpen.ToString("yyyy/MM/dd HH:mm"),
		                                scheduleClose.ToString("yyyy/MM/dd HH:mm"));

		Hashtable record = (Hashtable)res["record"];
		// The value is unboxed as double first; a direct int cast of a boxed double would throw
		// InvalidCastException.
		int rankScore = (int)(double)record["rank"];
		record["globalTotalScore"] = record["globalTotalScore"].ToString();
		record["rank"] = getRankString(rankScore) + getRankBonusIcon(rankScore);

		//勝利日数をカウント
		int victoryPoint = convertVictoryPoint(ref res);

		//防御側の国名可読化
		res["defender"] = getCountrys((Hashtable)res["defender"]);
		//攻撃側の国名可読化
		res["attacker"] = getCountrys((Hashtable)res["attacker"]);
		
		string role = (string)res["role"];
		// Shows the opponents: an attacker sees the defenders' names, and any other role sees the
		// attackers' names.
		string countrys = (string)(role == "attacker" ? res["defender"] : res["attacker"]);
		// The message key ends in the win count, so two wins selects the key ending "VICTORY2".
		res["bonus"] = string.Format(messageAccessor.getMessage( "SP_MSG_SIEGE_MSG_HTML_RESULT_VICTORY" + victoryPoint.ToString() ), countrys);
	}

	/// <summary>
	/// Checks the keys "day0" to "dayN-1", where N is the table size. With {day0: attacker, day1:
	/// defender} and role attacker, the list becomes [attacker, defender] and victoryPoint becomes
	/// 1.
	/// </summary>
	private static int convertVictoryPoint( ref Hashtable res )
	{
		string role = (string)res["role"];
		
		//勝数を数える
		int victoryPoint = 0;
		ArrayList winnerList = new ArrayList();
		Hashtable winner = (Hashtable)res["winner"];
		for(int i = 0;i < winner.Count;i++)
		{
			string key = "day"+i.ToString();
			if(!winner.ContainsKey(key))
				continue;
			string winnerStr = (string)winner[key];
			if(winnerStr == role)
				victoryPoint++;
			
			winnerList.Add(winnerStr);
		}
		res["winner"] = winnerList;
		res["victoryPoint"] = victoryPoint;

		return victoryPoint;
	}

	/// <summary>
	/// Reads the keys "0" to "N-1" and joins the short names with single spaces; two entries give,
	/// for example, "A B".
	/// </summary>
	public static string getCountrys(Hashtable res)
	{
		MessageTableAccessor messageAccessor = Singleton<MessageTableAccessor>.Instance;
		CountrySettingAccessor countrySettingAccessor = Singleton<CountrySettingAccessor>.Instance;
		
		string countryNames = string.Empty;
		for(int i = 0;i < res.Count;i++)
		{
			string key = i.ToString();
			if(!res.ContainsKey(key))
				continue;
			countryNames += (i > 0) ? " " : string.Empty;
			countryNames += messageAccessor.getMessage(countrySettingAccessor.getShortCountryName((string)res[key]));
		}
		return countryNames;
	}

	///<summary>結果表示。成功時はhtmlFileの結果を開く</summary>
	public void openResult(EndCallback endCallback)
	{
		// load reads this flag only when the page requests data, so the most recent openResult or
		// openLog call decides which API is used.
		isLogOpen_ = false;
		open(endCallback);
	}

    ///<summary> 結果表示。成功時はhtmlFileの結果を開く </summary>
	private void open(EndCallback endCallback)
	{
		string htmlName;
		
		Configs.LayoutType layoutType = ServiceLocator<Configs>.Instance.Layout;
		Vector2 commonMargin = new Vector2(-1f, -1f);
		// The Low layout uses the base page with a margin of -1; other layouts use the mid page
		// with an x margin of 800.
		if(layoutType == Configs.LayoutType.Low)
		{
			htmlName = "siegeResult.html";
		}
		else
		{
			htmlName = "siegeResult_mid.html";
			commonMargin.x = 800;
		}
		
		WebPageControl.setupDefaultFrameSize(layoutType, ref commonMargin);

		// The margins are set after base.open, using the frame size computed from commonMargin.
		base.open("siegeResult/" + htmlName, frameName_g, commonMargin, endCallback );  
		ServiceLocator<WebPageControl>.Instance.setupDefaultMargines(layoutType, WebPageControl.calcVector2MaximumFrameSize(commonMargin));
	}
	
	private bool isLogOpen_ = false;
	
	public void openLog(EndCallback endCallback)
	{
		isLogOpen_ = true;
		open(endCallback);
	}

	///複数の情報をWebに渡す
    private void load(System.Collections.Hashtable argv, Callback callback)
    {
		if ( isLogOpen_ ) {
			// 攻城戦ログ情報取得
			ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
				WebApiClient webClient = (WebApiClient)sender;
				webClient.getSiegeResultLog(delegate(object result) {
					System.Collections.Hashtable responce = (System.Collections.Hashtable)result;
					
					//HTML表示用に整形する
					convertHtmlParameter(ref responce);
					
					// 呼び出し元へ結果を返す
					callback(responce);

				} );
			});
		} else {
			// 攻城戦リザルト情報取得
			ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
				WebApiClient webClient = (WebApiClient)sender;
				webClient.lookSiegeResult(delegate(object result) {
					System.Collections.Hashtable responce = (System.Collections.Hashtable)result;
					
					//HTML表示用に整形する
					convertHtmlParameter(ref responce);
					
					// 呼び出し元へ結果を返す
					callback(responce);

				});
			});
		}
	}
}
