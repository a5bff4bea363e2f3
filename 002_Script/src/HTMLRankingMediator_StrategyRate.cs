/*
 * Sends the country ranking for the strategy pie to the HTML ranking view as a JSON message. Only
 * the top list for all regions with no span is available, for the latest or previous turn. Both
 * turns go to one handler that requests ranks 0 to 46. send reads the rows under the key from
 * getRankHashName and formats each score through calcScoreStr. Both are virtual, so a subclass can
 * change the key and the score text without touching the loop. It then posts the rows with
 * AppWrapper.ExternalCall.
 */
using System.Collections;
using System.Collections.Generic;

public class HTMLRankingMediator_StrategyRate : HTMLRankingMediator
{
	protected override void getDistributeMsgCore(Hashtable hash)
	{
		AppWrapper.ExternalCall ("reseiveMessage", getMessageJson(hash, "strategy_rate"));
	}
	
	// Use this for initialization
	void Start ()
	{
		// The category is set to "Country". The unit is "none", and friend rankings are off.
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
		// Reads only "myRecord.rank" from the same 0 to 46 request, with -1 as the fallback.
		client.getRankersInStrategyPie(convToTurnStr(turn), 0, 46, delegate(object result) {
			Hashtable resultHash = result as Hashtable;
			callback(HashAccessFuncs.getInt(resultHash, "myRecord", "rank", -1));
		});
	}
	
	private void getRankingOfStrategyRateInBattle(WebApiClient client, Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)args["turn"];
		// The range is fixed at 0 to 46 and ignores any range in args; only the turn is taken from
		// args.
		client.getRankersInStrategyPie(convToTurnStr(turn), 0, 46, delegate(object result) {
			send(result, args);
		});
	}
	
	protected virtual string getRankHashName()
	{
		return "rankers";
	}
	
	protected override void requestRankingInChild( string strFromHTML )
	{
		Hashtable inHash = new Hashtable();
		Dictionary<string,Functor> _dic = new Dictionary<string,Functor>();
		// Only the top order is mapped, so an around request has no handler here.
		_dic.Add(toStr(HTMLRanking.Region.All, HTMLRanking.Order.Top,    HTMLRanking.Span.noSpan, HTMLRanking.Turn.Latest), 	new Functor(inHash, getRankingOfStrategyRateInBattle));
		_dic.Add(toStr(HTMLRanking.Region.All, HTMLRanking.Order.Top,    HTMLRanking.Span.noSpan, HTMLRanking.Turn.Pre), 		new Functor(inHash, getRankingOfStrategyRateInBattle));
		
		requestRankingCore(strFromHTML, inHash, _dic);
	}

	protected override void send(object result, Hashtable inHash)
	{
		Hashtable outHash = new Hashtable();
		// A false return from commonOutput ends the send before any checks on the result.
		if(! commonOutput(result, ref outHash, getRankHashName(), inHash))
			return;
		
		Hashtable hashTable = result as Hashtable;
		// A result that is not a Hashtable, or one with no row table, calls setError and posts
		// nothing.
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
		// The entry, around and previous-turn buttons are all hidden for this view.
		outHash["hiddenPreButton"]	= 1;
		
		string userCountryId = Singleton<UserStatus>.Instance.Entry.country_;
		
		int size = 0;
		int maxSize = 100;
		// Scans the slots "0" to "99" and skips empty ones, so size counts only the rows found
		// while each key stays at its source index.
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
			// The row whose countryId equals the inherited countryId is marked as the player's own
			// and also stored as outHash["myrank"].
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
		// Flags the payload as a country list rather than a player list.
		outHash["countryRanking"]	= 1;
		
		AppWrapper.ExternalCall ("reseiveMessage", MiniJSON.JsonEncode(outHash));
	}
	
	protected virtual string calcScoreStr(Hashtable rankHash)
	{
		return HashAccessFuncs.getInt(rankHash, "score").ToString();
	}
#endregion override methods
}
