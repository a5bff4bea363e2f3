/*
 * Serves the turf war ranking to the HTML view for one battlefield, team and span. register must
 * run first. It fixes the region to Prefecture and stores the team. It normalises the battlefield
 * id and derives the catalogue id that every web API call and the message key use. The span then
 * picks the total or daily API, and the turn picks the latest or previous term.
 * getDistributeMsgCore, getCaptionImageName and localOutput all read the same stored team,
 * battlefield and span. They build the message key, the caption image and the subcaption.
 */
using System.Collections;
using System.Collections.Generic;

public class HTMLRankingMediator_Tenka : HTMLRankingMediator
{
	/// <summary>
	/// This signature matches both the total and the daily turf war client methods, so getCurRank
	/// can choose one by span.
	/// </summary>
	protected delegate void WebApiFunc_Tenka( string term, string battlefield, string team, int startIndex, int endIndex, WebApiClient.Responder responder );
	
	/// <summary>
	/// These fields keep their defaults (all teams, "global", no catalogue id) until register
	/// overwrites them.
	/// </summary>
	HTMLRanking.Team team = HTMLRanking.Team.all;
	string battlefieldId = "global";
	string battleFieldCatalogueId = string.Empty;
	
	protected override void getDistributeMsgCore(Hashtable hash)
	{
		Hashtable teamsStr = new Hashtable();
		teamsStr.Add (HTMLRanking.Team.all, "_all");
		teamsStr.Add (HTMLRanking.Team.east, "_east");
		teamsStr.Add (HTMLRanking.Team.west, "_west");
		teamsStr.Add (HTMLRanking.Team.noteam, "_all");
		
		Hashtable spansStr = new Hashtable();
		spansStr.Add (HTMLRanking.Span.noSpan, string.Empty);
		spansStr.Add (HTMLRanking.Span.daily, "_daily");
		
		string battleFieldIdStr = "_global";
		// Checks the field ids battlefield01 to battlefield06 for one whose catalogue id equals
		// the stored one. A match on the third gives "_battlefield3". The non-empty test keeps an
		// empty lookup from matching an empty stored id.
		for( int i = 0; i < 6; ++ i )
		{
			string catalogueId = Singleton<TurfWarBattleFieldTableAccessor>.Instance.getCatalogId("battlefield0" + (i+1).ToString());
			if( catalogueId != string.Empty && catalogueId == battleFieldCatalogueId )
			{
				battleFieldIdStr = "_battlefield" + (i+1).ToString();
				break;
			}
		}
		
		// A team or span missing from the tables gives an empty suffix.
		string teamIdStr 	= teamsStr.ContainsKey(team) ? teamsStr[team].ToString() : string.Empty;
		string daily 	= spansStr.ContainsKey(span) ? spansStr[span].ToString()	: string.Empty;
		
		string strData = "turf_war";
		// Global with all teams, including noteam, which also maps to "_all", uses the plain key
		// "turf_war".
		if( battleFieldIdStr == "_global" && teamIdStr == "_all" )
		{
			strData = "turf_war";
		}
		else
		{
			// Otherwise the key gets the battlefield suffix, then the team suffix. The daily
			// suffix is added only after a team suffix. For example, battlefield 3, east and daily
			// give "turf_war_battlefield3_east_daily", and global with west and no span gives
			// "turf_war_global_west".
			strData += battleFieldIdStr;
			
			if( teamIdStr != string.Empty )
			{
				strData += teamIdStr;
				
				if( daily != string.Empty )
					strData += daily;
			}
		}
		
		AppWrapper.ExternalCall ("reseiveMessage", getMessageJson(hash, strData));
	}
	
	// Use this for initialization
	void Start ()
	{
		categoryName = "Tenka";
		callHTMLName = "score";
		unitName = "kachi";
	}
	
	protected override string getCaptionImageName()
	{
		Hashtable teamsHash = new Hashtable();
		teamsHash.Add(HTMLRanking.Team.all,		"both_");
		teamsHash.Add(HTMLRanking.Team.east,		"east_");
		teamsHash.Add(HTMLRanking.Team.west,		"west_");
		teamsHash.Add(HTMLRanking.Team.noteam,	"noteam_");
		
		Hashtable ordersHash = new Hashtable();
		ordersHash.Add(HTMLRanking.Order.Top,		"top");
		ordersHash.Add(HTMLRanking.Order.Around,	"top");
		
		Hashtable spans = new Hashtable();
		spans.Add(HTMLRanking.Span.noSpan,	"nospan");
		spans.Add(HTMLRanking.Span.daily,	"daily");
		
		string battleStr = "turfnew_";
		string _span = "total_";
		if( battlefieldId != "global" )
		{
			if( team == HTMLRanking.Team.all )
				_span = "total_";
			else
				_span = "field_";
		}
		
		string tStr = teamsHash[team].ToString();
		string dStr = spans[span].ToString();
		
		return "img/" + battleStr + _span + tStr + dStr + ".png";
	}
	
	// Enumの変換
	protected string convToTeamStr( HTMLRanking.Team t )
	{
		// noteam is sent to the API as "all".
		Hashtable convEnumToStr = new Hashtable();
		convEnumToStr.Add(HTMLRanking.Team.all, 		"all");
		convEnumToStr.Add(HTMLRanking.Team.east, 		"east");
		convEnumToStr.Add(HTMLRanking.Team.west, 		"west");
		convEnumToStr.Add(HTMLRanking.Team.noteam, 	"all");
		
		return convEnumToStr[t].ToString();
	}
	
	public string convCatalogueIdToFieldId( string catalogueId )
	{
		return Singleton<TurfWarBattleFieldTableAccessor>.Instance.getFieldIdFromCatalogue( catalogueId );
	}
	
	public string checkVaridateBattleFieldId( string field )
	{
		if( field.StartsWith("battlefield0") ) return field;
			
		if( field.StartsWith("battlefield_") ) return convCatalogueIdToFieldId(field);
			
		if( field == "global" ) return field;
			
		return string.Empty;
	}
	
	public string convToCatalogueId( string field )
	{
		TurfWarBattleFieldTableAccessor accessor = Singleton<TurfWarBattleFieldTableAccessor>.Instance;
		
		string catalogueId = accessor.getCatalogId(field);
		if( catalogueId == string.Empty ) return "global";
		
		return catalogueId;
	}
	
	public void register(	string battlefieldId,
							HTMLRanking.Team team,
							HTMLRanking.Order order,
							HTMLRanking.Span span,
							HTMLRanking.Callback callback )
	{
		// The base register runs first. The battlefield is then normalised before its catalogue id
		// is derived, because the lookup needs a field id rather than a catalogue id.
		register( HTMLRanking.Region.Prefecture, order, span, callback );
		this.team 	= team;
		
		this.battlefieldId = checkVaridateBattleFieldId(battlefieldId);
		
		battleFieldCatalogueId = convToCatalogueId(this.battlefieldId);
	}
	
	protected override void localOutput(ref Hashtable hash)
	{
		// A subcaption image named after the battlefield's asset is added for any battlefield
		// except "global".
		if( battlefieldId != "global" )
		{
			hash["subcaption"] = "img/" + Singleton<TurfWarBattleFieldCatalogTableAccessor>.Instance.getAssetName(battleFieldCatalogueId) + ".png";
		}
		
		// Only the daily span shows the previous-turn button.
		if( span != HTMLRanking.Span.daily )
		{
			hash["hiddenPreButton"] = 1;
		}
	}

#region override methods
	protected override void getCurRank(WebApiClient client, HTMLRanking.Turn turn, RankCallback callback)
	{
		// The API is chosen by span. A span other than noSpan or daily finds no entry, so
		// webApiFunc is null and the call throws.
		WebApiFunc_Tenka totalApiFunc = client.getRankersInTurfWar;
		WebApiFunc_Tenka dailyApiFunc = client.getDailyRankersInTurfWar;
		Hashtable callFuncHash = new Hashtable()
		{
			{HTMLRanking.Span.noSpan, totalApiFunc},
			{HTMLRanking.Span.daily, dailyApiFunc}
		};
		
		WebApiFunc_Tenka webApiFunc = callFuncHash[span] as WebApiFunc_Tenka;
		
		// Asks for the range 0 to 0 only to read "myRecord.rank", with -1 as the fallback.
		webApiFunc(convToTurnStr(turn), battleFieldCatalogueId, convToTeamStr(team), 0, 0, delegate(object result) {
			Hashtable resultHash = result as Hashtable;
			callback(HashAccessFuncs.getInt(resultHash, "myRecord", "rank", -1));
		});
	}
	
	private void getTopRankersInTenka(WebApiClient client, Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)args["turn"];
		int topRank = 0;
		int endRank = 0;
		// calcRankRange fills the start and end indices from args before the total list request
		// goes out.
		calcRankRange(ref topRank, ref endRank, args);
		client.getRankersInTurfWar(convToTurnStr(turn), battleFieldCatalogueId, convToTeamStr(team), topRank, endRank, delegate(object result) {
			send(result, localHash);
		});
	}
	
	private void getDailyTopRankersInTenka(WebApiClient client, Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)args["turn"];
		int topRank = 0;
		int endRank = 0;
		calcRankRange(ref topRank, ref endRank, args);
		client.getDailyRankersInTurfWar(convToTurnStr(turn), battleFieldCatalogueId, convToTeamStr(team), topRank, endRank, delegate(object result) {
			send(result, localHash);
		});
	}
	
	private void getRankersAroundMeInTenka(WebApiClient client, Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)args["turn"];
		int topRank = 0;
		int endRank = 0;
		// Runs in two steps: the player's own rank is looked up first through the span-chosen API.
		// The total list is then requested inside that callback. "aroundRank" is set only when a
		// rank came back.
		getCurRank(client, turn, delegate(int myRank) {
			if (myRank != -1)
			{
				localHash["aroundRank"] = myRank;
			}
			calcRankRange(ref topRank, ref endRank, localHash);
			client.getRankersInTurfWar(convToTurnStr(turn), battleFieldCatalogueId, convToTeamStr(team), topRank, endRank, delegate(object result) {
				send(result, localHash);
			});
		});
	}
		
	private void getRankersAroundMeInTenkaDaily(WebApiClient client, Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)args["turn"];
		int topRank = 0;
		int endRank = 0;
		// Same as the total around-me handler, but the list comes from the daily API.
		getCurRank(client, turn, delegate(int myRank) {
			if (myRank != -1)
			{
				localHash["aroundRank"] = myRank;
			}
			calcRankRange(ref topRank, ref endRank, localHash);
			client.getDailyRankersInTurfWar(convToTurnStr(turn), battleFieldCatalogueId, convToTeamStr(team), topRank, endRank, delegate(object result) {
				send(result, localHash);
			});
		});
	}
	
	protected override void requestRankingInChild( string strFromHTML )
	{
		Hashtable inHash = new Hashtable();
		Dictionary<string,Functor> _dic = new Dictionary<string,Functor>();
		// Eight entries cover the top and around orders, with and without a span, for both turns.
		// Each turn maps to the same handler, and the handler reads the turn from the shared args
		// table.
		_dic.Add(toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top,    HTMLRanking.Span.noSpan, HTMLRanking.Turn.Latest), 	new Functor(inHash, getTopRankersInTenka));
		_dic.Add(toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top,    HTMLRanking.Span.daily, HTMLRanking.Turn.Latest), 	new Functor(inHash, getDailyTopRankersInTenka));
		_dic.Add(toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Around, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Latest), 	new Functor(inHash, getRankersAroundMeInTenka));
		_dic.Add(toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Around, HTMLRanking.Span.daily, HTMLRanking.Turn.Latest), 	new Functor(inHash, getRankersAroundMeInTenkaDaily));
		_dic.Add(toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top,    HTMLRanking.Span.noSpan, HTMLRanking.Turn.Pre), 		new Functor(inHash, getTopRankersInTenka));
		_dic.Add(toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top,    HTMLRanking.Span.daily, HTMLRanking.Turn.Pre), 		new Functor(inHash, getDailyTopRankersInTenka));
		_dic.Add(toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Around, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Pre), 		new Functor(inHash, getRankersAroundMeInTenka));
		_dic.Add(toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Around, HTMLRanking.Span.daily, HTMLRanking.Turn.Pre), 		new Functor(inHash, getRankersAroundMeInTenkaDaily));
		
		requestRankingCore(strFromHTML, inHash, _dic);
	}

	
#endregion
}
