using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Country power ranking. There is only one fixed view (all regions, top order, no span), in latest
/// and previous terms.
/// </summary>
public class HTMLRankingMediator_NationalPower : HTMLRankingMediator
{
	protected override void getDistributeMsgCore(Hashtable hash)
	{
		// The "national_power" tag tells the HTML page which ranking the distributed message
		// belongs to.
		AppWrapper.ExternalCall ("reseiveMessage", getMessageJson(hash, "national_power"));
	}
	
	// Use this for initialization
	void Start ()
	{
		categoryName = "NationalPower";
		callHTMLName = "score";
		unitName = "pt";
		// Country rankings have no friend filter, so the friend option is turned off.
		bUseFriend = false;
	}
	
	public void register(	HTMLRanking.Callback callback )
	{
		register(HTMLRanking.Region.All, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan, callback );
	}
	
	protected override string getCaptionImageName()
	{
		return "img/national_country_country_nospan.png";
	}
	
	/// <summary>
	/// Builds a readable text dump of a ranking hash. It reads the same keys that send() writes:
	/// "size", "myrank", and rows keyed "0", "1", ….
	/// </summary>
	protected virtual void debugShowRanking( Hashtable hash )
	{
		debugRankingStr = string.Empty;

		debugRankingStr += string.Format("Region:{0}  Order:{1}  Span:{2}  Turn:{3}\n\n", hash["_region"].ToString(), hash["_order"].ToString(), hash["_span"].ToString(), hash["_turn"].ToString());
		
		int size = HashAccessFuncs.getInt(hash, "size" );
		debugRankingStr += "Rank Size = " + size.ToString() + "\n\n";
		
		HashAccessFuncs.hashDump( hash );
		
		if( hash.ContainsKey("myrank") )
		{
			Hashtable myRankHash = HashAccessFuncs.getHash(hash, "myrank");
			// "invaride" is nonzero only on the player's own row, so the header line is printed
			// only when that row was found.
			if( HashAccessFuncs.getInt(myRankHash, "invaride") != 0 )
			{
				int    rank       = HashAccessFuncs.getInt(myRankHash, "rank");
				int    score      = HashAccessFuncs.getInt(myRankHash, "score");
				string username   = HashAccessFuncs.getStr(myRankHash, "username");
				string playerIdentifier = HashAccessFuncs.getStr(myRankHash, "playerId");
				int    myrank     = HashAccessFuncs.getInt(myRankHash, "myrank");
				int    selection  = HashAccessFuncs.getInt(myRankHash, "friendSelection");
				
				debugRankingStr += string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\n", rank, score, username, playerIdentifier, myrank, selection);
				debugRankingStr += "------------------------------------\n";
			}
		}
		
		// Indices with no row are skipped. "size" counts rows, so a gap makes the loop stop before
		// the highest index.
		for (int i = 0; i < size; ++i)
		{
			if (! hash.ContainsKey(i.ToString()))
				continue;
			Hashtable rankHash = HashAccessFuncs.getHash(hash, i.ToString());
			int    rank       = HashAccessFuncs.getInt(rankHash, "rank");
			int    _score      = HashAccessFuncs.getInt(rankHash, "score");
			string username   = HashAccessFuncs.getStr(rankHash, "username");
			string playerIdentifier = HashAccessFuncs.getStr(rankHash, "playerId");
			int    myrank     = HashAccessFuncs.getInt(rankHash, "myrank");
			int    selection  = HashAccessFuncs.getInt(rankHash, "friendSelection");
			
			debugRankingStr += string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\n", rank, _score, username, playerIdentifier, myrank, selection);
		}
	}

#region override methods
	protected override void getCurRank(WebApiClient client, HTMLRanking.Turn turn, RankCallback callback)
	{
		// The 0..0 range asks for no rankers. Only "myRecord" is read, and -1 means the player has
		// no rank.
		client.getRankersInNationalPower(convToTurnStr(turn), 0, 0, delegate(object result) {
			Hashtable resultHash = result as Hashtable;
			callback(HashAccessFuncs.getInt(resultHash, "myRecord", "rank", -1));
		});
	}
	
	private void getRankingOfCountriesInNationalPower(WebApiClient client, Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)args["turn"];
		int topRank = 0;
		int endRank = 0;
		// The rank window is derived from args, so its values depend on what the caller stored
		// there.
		calcRankRange(ref topRank, ref endRank, args);
		client.getRankersInNationalPower(convToTurnStr(turn), topRank, endRank, delegate(object result) {
			send(result, args);
		});
	}
	
	private void getRankersAroundMeInNationalPower(WebApiClient client, Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)args["turn"];
		int topRank = 0;
		int endRank = 0;
		// The own rank is needed first, because calcRankRange centres on "aroundRank".
		getCurRank(client, turn, delegate(int myRank) {
			// When no rank comes back, "aroundRank" keeps any value it already held in the hash.
			if (myRank != -1)
			{
				localHash["aroundRank"] = myRank;
			}
			calcRankRange(ref topRank, ref endRank, localHash);
			client.getRankersInNationalPower(convToTurnStr(turn), 0, 49, delegate(object result) {
				send(result, localHash);
			});
		});
	}
	
	protected override void requestRankingInChild( string str )
	{
		Hashtable inHash = new Hashtable();
		Dictionary<string,Functor> _dic = new Dictionary<string,Functor>();
		// Latest and previous terms share one handler. It reads the term from args["turn"], so the
		// key only has to choose the handler.
		_dic.Add(toStr(HTMLRanking.Region.All, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Latest),	new Functor(inHash, getRankingOfCountriesInNationalPower));
		_dic.Add(toStr(HTMLRanking.Region.All, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Pre),	new Functor(inHash, getRankingOfCountriesInNationalPower));
		_dic.Add(toStr(HTMLRanking.Region.All, HTMLRanking.Order.Around, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Latest), new Functor(inHash, getRankersAroundMeInNationalPower));
		_dic.Add(toStr(HTMLRanking.Region.All, HTMLRanking.Order.Around, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Pre), new Functor(inHash, getRankersAroundMeInNationalPower));
		
		
		requestRankingCore(str, inHash, _dic);
	}

	protected override void send(object result, Hashtable inHash)
	{
		// The raw API result is logged before any conversion.
		string strA = MiniJSON.JsonEncode(result as Hashtable);
		Debug.Log(strA);
		
		Hashtable outHash = new Hashtable();
		// When commonOutput rejects the result, nothing is sent to the page.
		if(! commonOutput(result, ref outHash, "rankers", inHash))
			return;
		
		Hashtable hashTable = result as Hashtable;
		
		// These flags tell the page to hide the entry and around-me controls for this ranking.
		outHash["hiddenEntry"] = 1;
		outHash["hiddenAround"] = 1;
		
		Hashtable rankHash = HashAccessFuncs.getHash(hashTable, "rankers");
		
		int size = 0;
		// At most indices 0..99 are read, and rows beyond that are dropped. Missing or empty rows
		// are skipped but keep their index as the key. For example, rows at 0, 1 and 3 give keys
		// "0", "1", "3" and size 3.
		int maxSize = 100;
		CountrySettingAccessor countryAccessor = Singleton<CountrySettingAccessor>.Instance;
		for (int i = 0; i < maxSize; ++i)
		{
			Hashtable indexHash = HashAccessFuncs.getHash(rankHash, i.ToString());
			if( indexHash == null || indexHash.Count == 0 )
				continue;
			
			string countryIdStr = HashAccessFuncs.getStr(indexHash, "countryId");
			Hashtable indexOutHash = new Hashtable();
			indexOutHash["rank"] = HashAccessFuncs.getInt( indexHash, "rank" );
			// The score arrives as a float and is truncated toward zero, so 1234.9 is shown as
			// 1234.
			indexOutHash["score"] = (int)HashAccessFuncs.getFloat(indexHash, "score");
			
			indexOutHash["username"] = countryAccessor.getDoubleCountryNameMessage(countryIdStr);
			
			indexOutHash["myrank"] = 0;
			indexOutHash["invaride"] = 0;
			// The row whose country matches the player's country becomes the "myrank" entry. The
			// same hash object is also written under its index, so that row appears twice in the
			// JSON.
			if( countryIdStr == countryId )
			{
				indexOutHash["invaride"] = 1;
				indexOutHash["myrank"] = 1;
				indexOutHash["username"] = countryAccessor.getDoubleCountryNameMessage(countryIdStr);
				outHash["myrank"] = indexOutHash;
			}
			
			outHash[i.ToString()] = indexOutHash;
			++size;
		}
	
		outHash["size"] = size;
		
		AppWrapper.ExternalCall ("reseiveMessage", MiniJSON.JsonEncode(outHash));
	}
#endregion
}

/// <summary>
/// Territory-war ranking, split by battlefield, team and span (total or daily).
/// </summary>
public class HTMLRankingMediator_Tenka : HTMLRankingMediator
{
	/// <summary>
	/// The total and daily turf-war API calls share this signature, so getCurRank can choose one by
	/// span.
	/// </summary>
	protected delegate void WebApiFunc_Tenka( string term, string battlefield, string team, int startIndex, int endIndex, WebApiClient.Responder responder );
	
	HTMLRanking.Team team = HTMLRanking.Team.all;
	string battlefieldId = "global";
	string battleFieldCatalogueId = string.Empty;
	
	protected override void getDistributeMsgCore(Hashtable hash)
	{
		Hashtable teamsStr = new Hashtable();
		teamsStr.Add (HTMLRanking.Team.all, "_all");
		teamsStr.Add (HTMLRanking.Team.east, "_east");
		teamsStr.Add (HTMLRanking.Team.west, "_west");
		// "noteam" uses the same suffix as "all".
		teamsStr.Add (HTMLRanking.Team.noteam, "_all");
		
		Hashtable spansStr = new Hashtable();
		spansStr.Add (HTMLRanking.Span.noSpan, string.Empty);
		spansStr.Add (HTMLRanking.Span.daily, "_daily");
		
		string battleFieldIdStr = "_global";
		// Searches "battlefield01".."battlefield06" for the current catalogue id and turns a match
		// into "_battlefieldN". An empty catalogue id never matches, so the suffix stays
		// "_global".
		for( int i = 0; i < 6; ++ i )
		{
			string catalogueId = Singleton<TurfWarBattleFieldTableAccessor>.Instance.getCatalogId("battlefield0" + (i+1).ToString());
			if( catalogueId != string.Empty && catalogueId == battleFieldCatalogueId )
			{
				battleFieldIdStr = "_battlefield" + (i+1).ToString();
				break;
			}
		}
		
		string teamIdStr 	= teamsStr.ContainsKey(team) ? teamsStr[team].ToString() : string.Empty;
		string daily 	= spansStr.ContainsKey(span) ? spansStr[span].ToString()	: string.Empty;
		
		string strData = "turf_war";
		// Examples: the global field with team all gives "turf_war". Battlefield 3, team east,
		// daily gives "turf_war_battlefield3_east_daily". The global field with team west gives
		// "turf_war_global_west". The daily suffix is added only when a team suffix exists.
		if( battleFieldIdStr == "_global" && teamIdStr == "_all" )
		{
			strData = "turf_war";
		}
		else
		{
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
	
	/// <summary>
	/// Builds the caption path. For example, a non-global field with team west and daily span gives
	/// "img/turfnew_field_west_daily.png". On the global field, or with team all, the part is
	/// always "total_".
	/// </summary>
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
		
		// These indexers only work because every Team and Span value has an entry above. A new
		// enum value needs an entry here, or ToString fails on null.
		string tStr = teamsHash[team].ToString();
		string dStr = spans[span].ToString();
		
		return "img/" + battleStr + _span + tStr + dStr + ".png";
	}
	
	// Enumの変換
	protected string convToTeamStr( HTMLRanking.Team t )
	{
		Hashtable convEnumToStr = new Hashtable();
		convEnumToStr.Add(HTMLRanking.Team.all, 		"all");
		convEnumToStr.Add(HTMLRanking.Team.east, 		"east");
		convEnumToStr.Add(HTMLRanking.Team.west, 		"west");
		// The API has no "noteam" value, so it is sent as "all".
		convEnumToStr.Add(HTMLRanking.Team.noteam, 	"all");
		
		return convEnumToStr[t].ToString();
	}
	
	public string convCatalogueIdToFieldId( string catalogueId )
	{
		return Singleton<TurfWarBattleFieldTableAccessor>.Instance.getFieldIdFromCatalogue( catalogueId );
	}
	
	/// <summary>
	/// Accepts a field id ("battlefield0…"), a catalogue id ("battlefield_…", mapped to a field id)
	/// or "global". Any other input gives an empty string.
	/// </summary>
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
		// When the lookup gives an empty catalogue id, "global" is passed to the API in its place.
		if( catalogueId == string.Empty ) return "global";
		
		return catalogueId;
	}
	
	public void register(	string battlefieldId,
							HTMLRanking.Team team,
							HTMLRanking.Order order,
							HTMLRanking.Span span,
							HTMLRanking.Callback callback )
	{
		// The region is always Prefecture, because the keys in requestRankingInChild are built
		// with Prefecture. Any other region would match no handler.
		register( HTMLRanking.Region.Prefecture, order, span, callback );
		this.team 	= team;
		
		// The id is normalised before the catalogue id is derived from it. Both are then used by
		// every later API call and caption.
		this.battlefieldId = checkVaridateBattleFieldId(battlefieldId);
		
		battleFieldCatalogueId = convToCatalogueId(this.battlefieldId);
	}
	
	protected override void localOutput(ref Hashtable hash)
	{
		if( battlefieldId != "global" )
		{
			// The battlefield's own image is shown as a subcaption only for a specific
			// battlefield.
			hash["subcaption"] = "img/" + Singleton<TurfWarBattleFieldCatalogTableAccessor>.Instance.getAssetName(battleFieldCatalogueId) + ".png";
		}
		
		if( span != HTMLRanking.Span.daily )
		{
			// The previous-term button is hidden unless the span is daily.
			hash["hiddenPreButton"] = 1;
		}
	}

#region override methods
	protected override void getCurRank(WebApiClient client, HTMLRanking.Turn turn, RankCallback callback)
	{
		WebApiFunc_Tenka apiFunc1 = client.getRankersInTurfWar;
		WebApiFunc_Tenka apiFunc2 = client.getDailyRankersInTurfWar;
		Hashtable callFuncHash = new Hashtable()
		{
			{HTMLRanking.Span.noSpan, apiFunc1},
			{HTMLRanking.Span.daily, apiFunc2}
		};
		
		// Chooses the total or daily API to match the current span, so the around-me rank comes
		// from the same board that is displayed.
		WebApiFunc_Tenka webApiFunc = callFuncHash[span] as WebApiFunc_Tenka;
		
		// Range 0..0 is used only to get "myRecord". A missing rank gives -1.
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
	
	protected override void requestRankingInChild( string str )
	{
		Hashtable inHash = new Hashtable();
		Dictionary<string,Functor> _dic = new Dictionary<string,Functor>();
		// Eight keys cover Top/Around × total/daily × latest/previous. The term is passed through
		// args["turn"].
		_dic.Add(toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top,    HTMLRanking.Span.noSpan, HTMLRanking.Turn.Latest), 	new Functor(inHash, getTopRankersInTenka));
		_dic.Add(toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top,    HTMLRanking.Span.daily, HTMLRanking.Turn.Latest), 	new Functor(inHash, getDailyTopRankersInTenka));
		_dic.Add(toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Around, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Latest), 	new Functor(inHash, getRankersAroundMeInTenka));
		_dic.Add(toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Around, HTMLRanking.Span.daily, HTMLRanking.Turn.Latest), 	new Functor(inHash, getRankersAroundMeInTenkaDaily));
		_dic.Add(toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top,    HTMLRanking.Span.noSpan, HTMLRanking.Turn.Pre), 		new Functor(inHash, getTopRankersInTenka));
		_dic.Add(toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top,    HTMLRanking.Span.daily, HTMLRanking.Turn.Pre), 		new Functor(inHash, getDailyTopRankersInTenka));
		_dic.Add(toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Around, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Pre), 		new Functor(inHash, getRankersAroundMeInTenka));
		_dic.Add(toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Around, HTMLRanking.Span.daily, HTMLRanking.Turn.Pre), 		new Functor(inHash, getRankersAroundMeInTenkaDaily));
		
		requestRankingCore(str, inHash, _dic);
	}

	
#endregion
}

/// <summary>
/// Strategy-rate country ranking, with one top view in latest and previous terms.
/// </summary>
public class HTMLRankingMediator_StrategyRate : HTMLRankingMediator
{
	protected override void getDistributeMsgCore(Hashtable hash)
	{
		AppWrapper.ExternalCall ("reseiveMessage", getMessageJson(hash, "strategy_rate"));
	}
	
	// Use this for initialization
	void Start ()
	{
		// It shares the "Country" category with the raid-boss country ranking.
		categoryName = "Country";
		callHTMLName = "score";
		unitName = "none";
		bUseFriend = false;
	}
	
	public void register(	HTMLRanking.Callback callback )
	{
		register(HTMLRanking.Region.All, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan, callback );
	}
	
	protected override string getCaptionImageName()
	{
		return "img/strategy_rate_all.png";
	}

#region override methods
	protected override void getCurRank(WebApiClient client, HTMLRanking.Turn turn, RankCallback callback)
	{
		// It fetches the same fixed 0..46 range as the list itself and reads only "myRecord".
		client.getRankersInStrategyPie(convToTurnStr(turn), 0, 46, delegate(object result) {
			Hashtable resultHash = result as Hashtable;
			callback(HashAccessFuncs.getInt(resultHash, "myRecord", "rank", -1));
		});
	}
	
	private void getRankingOfStrategyRateInBattle(WebApiClient client, Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)args["turn"];
		// The range is fixed at 0..46 and is not derived from calcRankRange.
		client.getRankersInStrategyPie(convToTurnStr(turn), 0, 46, delegate(object result) {
			send(result, args);
		});
	}
	
	/// <summary>
	/// Subclasses can override this to read rows from another key of the result.
	/// </summary>
	protected virtual string getRankHashName()
	{
		return "rankers";
	}
	
	protected override void requestRankingInChild( string str )
	{
		Hashtable inHash = new Hashtable();
		Dictionary<string,Functor> _dic = new Dictionary<string,Functor>();
		_dic.Add(toStr(HTMLRanking.Region.All, HTMLRanking.Order.Top,    HTMLRanking.Span.noSpan, HTMLRanking.Turn.Latest), 	new Functor(inHash, getRankingOfStrategyRateInBattle));
		_dic.Add(toStr(HTMLRanking.Region.All, HTMLRanking.Order.Top,    HTMLRanking.Span.noSpan, HTMLRanking.Turn.Pre), 		new Functor(inHash, getRankingOfStrategyRateInBattle));
		
		requestRankingCore(str, inHash, _dic);
	}

	protected override void send(object result, Hashtable inHash)
	{
		Hashtable outHash = new Hashtable();
		if(! commonOutput(result, ref outHash, getRankHashName(), inHash))
			return;
		
		Hashtable hashTable = result as Hashtable;
		// A result that is not a hash, or that has no ranker table, is reported through setError
		// and nothing is sent.
		if(hashTable == null)
		{
			setError();
			return;
		}
		
		Hashtable rankHash = HashAccessFuncs.getHash(hashTable, getRankHashName());
		
		if(rankHash == null)
		{
			setError();
			return;
		}
		
		CountrySettingAccessor countryAccessor = Singleton<CountrySettingAccessor>.Instance;
		TurfWarBattleFieldCatalogTableAccessor catalogAccessor = Singleton<TurfWarBattleFieldCatalogTableAccessor>.Instance;
		
		outHash["captionFileName"] 	= getCaptionImageName();
		outHash["hiddenEntry"] 		= 1;
		outHash["hiddenAround"] 		= 1;
		// Country rankings hide the entry, around-me and previous-term controls.
		outHash["hiddenPreButton"]	= 1;
		
		string userCountryId = Singleton<UserStatus>.Instance.Entry.country_;
		
		int size = 0;
		int maxSize = 100;
		// At most indices 0..99 are read. Gaps keep their index as the key, and "size" counts only
		// the rows present.
		for (int i = 0; i < maxSize; ++i)
		{
			Hashtable indexHash = HashAccessFuncs.getHash(rankHash, i.ToString());
			if( indexHash == null || indexHash.Count == 0 )
				continue;
			
			string countryIdStr = HashAccessFuncs.getStr(indexHash, "countryId");
			Hashtable indexOutHash = new Hashtable();
			indexOutHash["rank"] = HashAccessFuncs.getInt(indexHash, "rank" );
			indexOutHash["score"] = calcScoreStr(indexHash);
			indexOutHash["username"] = countryAccessor.getDoubleCountryNameMessage(countryIdStr);
			
			indexOutHash["myrank"] = 0;
			indexOutHash["invaride"] = 0;
			// The own row is matched on the country id and is copied to "myrank" as the same
			// object.
			if( countryIdStr == countryId )
			{
				indexOutHash["invaride"] = 1;
				indexOutHash["myrank"] = 1;
				indexOutHash["username"] = countryAccessor.getDoubleCountryNameMessage(countryIdStr);
				outHash["myrank"] = indexOutHash;
			}
			
			outHash[i.ToString()] = indexOutHash;
			++size;
		}
	
		outHash["size"] 			= size;
		// This flag marks the payload as a country ranking for the page.
		outHash["countryRanking"]	= 1;
		
		AppWrapper.ExternalCall ("reseiveMessage", MiniJSON.JsonEncode(outHash));
	}
	
	/// <summary>
	/// The score is read as an int and sent as a string. Subclasses may change this formatting.
	/// </summary>
	protected virtual string calcScoreStr(Hashtable rankHash)
	{
		return HashAccessFuncs.getInt(rankHash, "score").ToString();
	}
#endregion override methods
}

/// <summary>
/// Raid-boss country point ranking. It has the same flow as strategy rate, with its own API and
/// caption.
/// </summary>
public class HTMLRankingMediator_GiganticPoint : HTMLRankingMediator
{
	protected override void getDistributeMsgCore(Hashtable hash)
	{
		AppWrapper.ExternalCall ("reseiveMessage", getMessageJson( hash, "giganticRaidBoss_country"));
	}
	
	// Use this for initialization
	void Start ()
	{
		categoryName = "Country";
		callHTMLName = "score";
		unitName = "none";
		bUseFriend = false;
	}
	
	public void register(	HTMLRanking.Callback callback )
	{
		register(HTMLRanking.Region.All, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan, callback );
	}
	
	protected override string getCaptionImageName()
	{
		return "img/gigantic_country.png";
	}

#region override methods
	protected override void getCurRank(WebApiClient client, HTMLRanking.Turn turn, RankCallback callback)
	{
		// Only "myRecord" is read, from the same 0..46 range that the list uses.
		client.getRankersOfCountriesInGiganticRaidBoss(convToTurnStr(turn), 0, 46, delegate(object result) {
			Hashtable resultHash = result as Hashtable;
			callback(HashAccessFuncs.getInt(resultHash, "myRecord", "rank", -1));
		});
	}
	
	private void getRankingOfGiganticPoint(WebApiClient client, Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)args["turn"];
		client.getRankersOfCountriesInGiganticRaidBoss(convToTurnStr(turn), 0, 46, delegate(object result) {
			send(result, args);
		});
	}
	
	protected virtual string getRankHashName()
	{
		return "rankers";
	}
	
	protected override void requestRankingInChild( string str )
	{
		Hashtable inHash = new Hashtable();
		Dictionary<string,Functor> _dic = new Dictionary<string,Functor>();
		_dic.Add(toStr(HTMLRanking.Region.All, HTMLRanking.Order.Top,    HTMLRanking.Span.noSpan, HTMLRanking.Turn.Latest), 	new Functor(inHash, getRankingOfGiganticPoint));
		_dic.Add(toStr(HTMLRanking.Region.All, HTMLRanking.Order.Top,    HTMLRanking.Span.noSpan, HTMLRanking.Turn.Pre), 		new Functor(inHash, getRankingOfGiganticPoint));
		
		requestRankingCore(str, inHash, _dic);
	}

	protected override void send(object result, Hashtable inHash)
	{
		Hashtable outHash = new Hashtable();
		if(! commonOutput(result, ref outHash, getRankHashName(), inHash))
			return;
		
		Hashtable hashTable = result as Hashtable;
		if(hashTable == null)
		{
			setError();
			return;
		}
		
		Hashtable rankHash = HashAccessFuncs.getHash(hashTable, getRankHashName());
		
		if(rankHash == null)
		{
			setError();
			return;
		}
		
		CountrySettingAccessor accessor = Singleton<CountrySettingAccessor>.Instance;
		
		outHash["captionFileName"] 	= getCaptionImageName();
		outHash["hiddenEntry"] 		= 1;
		outHash["hiddenAround"] 		= 1;
		outHash["hiddenPreButton"]	= 1;
		
		string userCountryId = Singleton<UserStatus>.Instance.Entry.country_;
		
		int size = 0;
		int maxSize = 100;
		// Indices 0..99 are scanned. Missing rows are skipped, but their index is still used as
		// the output key.
		for (int i = 0; i < maxSize; ++i)
		{
			Hashtable indexHash = HashAccessFuncs.getHash(rankHash, i.ToString());
			if( indexHash == null || indexHash.Count == 0 )
				continue;
			
			string countryIdStr = HashAccessFuncs.getStr(indexHash, "countryId");
			Hashtable indexOutHash = new Hashtable();
			indexOutHash["rank"] = HashAccessFuncs.getInt(indexHash, "rank" );
			indexOutHash["score"] = calcScoreStr(indexHash);
			
			indexOutHash["username"] = accessor.getDoubleCountryNameMessage(countryIdStr);
			
			indexOutHash["myrank"] = 0;
			indexOutHash["invaride"] = 0;
			if( countryIdStr == countryId )
			{
				indexOutHash["invaride"] = 1;
				indexOutHash["myrank"] = 1;
				indexOutHash["username"] = accessor.getDoubleCountryNameMessage(countryIdStr);
				outHash["myrank"] = indexOutHash;
			}
			
			outHash[i.ToString()] = indexOutHash;
			++size;
		}
	
		outHash["size"] 			= size;
		outHash["countryRanking"]	= 1;
		
		AppWrapper.ExternalCall ("reseiveMessage", MiniJSON.JsonEncode(outHash));
	}
	
	/// <summary>
	/// The score is read as a long, so point totals above the int range are kept whole before being
	/// turned into a string.
	/// </summary>
	protected virtual string calcScoreStr(Hashtable rankHash)
	{
		return HashAccessFuncs.getLong(rankHash, "score").ToString();
	}
#endregion override methods
}
