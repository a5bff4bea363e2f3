/*
 * Feeds an HTML ranking page the country ranking of the gigantic raid boss. Start fixes the
 * category, page name and unit and turns friends off, and register asks for the all-region, top,
 * no-span ranking. When the page asks, requestRankingInChild maps the latest and previous turn
 * keys to one fetcher, which calls getRankersOfCountriesInGiganticRaidBoss for that turn and
 * passes the answer to send. send turns each ranker entry into a row and posts the whole table to
 * the page as JSON through reseiveMessage; getCurRank reads only the player's own rank.
 */
using System.Collections;
using System.Collections.Generic;

public class HTMLRankingMediator_GiganticPoint : HTMLRankingMediator
{
	protected override void getDistributeMsgCore(Hashtable hash)
	{
		// Wraps the hash under the giganticRaidBoss_country name and hands it to the page through
		// the same reseiveMessage call that send uses.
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
		// Asks for the country rankers of the turn with the arguments 0 and 46 and reports only
		// myRecord.rank to the callback.
		client.getRankersOfCountriesInGiganticRaidBoss(convToTurnStr(turn), 0, 46, delegate(object result) {
			Hashtable resultHash = result as Hashtable;
			callback(HashAccessFuncs.getInt(resultHash, "myRecord", "rank", -1));
		});
	}
	
	private void getRankingOfGiganticPoint(WebApiClient client, Hashtable args)
	{
		Hashtable localHash = args;
		// The turn is read back from args; both table entries share this one fetcher, so this
		// value alone decides which turn is asked for.
		HTMLRanking.Turn turn = (HTMLRanking.Turn)args["turn"];
		client.getRankersOfCountriesInGiganticRaidBoss(convToTurnStr(turn), 0, 46, delegate(object result) {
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
		// Both keys point to the same fetcher and the same inHash, differing only in the turn.
		_dic.Add(toStr(HTMLRanking.Region.All, HTMLRanking.Order.Top,    HTMLRanking.Span.noSpan, HTMLRanking.Turn.Latest), 	new Functor(inHash, getRankingOfGiganticPoint));
		_dic.Add(toStr(HTMLRanking.Region.All, HTMLRanking.Order.Top,    HTMLRanking.Span.noSpan, HTMLRanking.Turn.Pre), 		new Functor(inHash, getRankingOfGiganticPoint));
		
		requestRankingCore(strFromHTML, inHash, _dic);
	}

	protected override void send(object result, Hashtable inHash)
	{
		Hashtable outHash = new Hashtable();
		// commonOutput fills the shared parts of outHash; when it returns false, nothing is
		// posted.
		if(! commonOutput(result, ref outHash, getRankHashName(), inHash))
			return;
		
		Hashtable hashTable = result as Hashtable;
		if(hashTable == null)
		{
			setError();
			return;
		}
		
		// The rankers hash keys its rows by their index as a string: "0", "1" and so on.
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
		// Walks indexes 0 to 99; a missing or empty entry is skipped without shifting the rest, so
		// outHash keeps the server's index as the key and size counts only the rows found. With
		// rows at 0, 1 and 3, size is 3 and key "2" is absent.
		for (int i = 0; i < maxSize; ++i)
		{
			Hashtable indexHash = HashAccessFuncs.getHash(rankHash, i.ToString());
			if( indexHash == null || indexHash.Count == 0 )
				continue;
			
			string countryIdStr = HashAccessFuncs.getStr(indexHash, "countryId");
			Hashtable indexOutHash = new Hashtable();
			indexOutHash["rank"] = HashAccessFuncs.getInt(indexHash, "rank" );
			indexOutHash["score"] = calcScoreStr(indexHash);
			
			// A row shows the country's name from CountrySettingAccessor in the username slot.
			indexOutHash["username"] = accessor.getDoubleCountryNameMessage(countryIdStr);
			
			indexOutHash["myrank"] = 0;
			indexOutHash["invaride"] = 0;
			// The matching row gets invaride and myrank set to 1 and is also placed under
			// outHash.myrank.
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
	
	protected virtual string calcScoreStr(Hashtable rankHash)
	{
		// The score is read as a long and sent as its decimal string.
		return HashAccessFuncs.getLong(rankHash, "score").ToString();
	}
#endregion override methods
}
