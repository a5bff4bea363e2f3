/*
 * Turns national power ranking data from the web API into the JSON message that the HTML ranking
 * view reads. Only the all-region, no-span case is handled: top lists and around-me lists, each
 * for the latest or previous turn. requestRankingInChild maps each combination to a private
 * handler. Each handler asks WebApiClient.getRankersInNationalPower for rows, and the reply goes
 * through send. send rebuilds the rows with country names and marks the player's own country,
 * found through the inherited countryId. It then posts the result with AppWrapper.ExternalCall.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HTMLRankingMediator_NationalPower : HTMLRankingMediator
{
	protected override void getDistributeMsgCore(Hashtable hash)
	{
		AppWrapper.ExternalCall ("reseiveMessage", getMessageJson(hash, "national_power"));
	}
	
	// Use this for initialization
	void Start ()
	{
		categoryName = "NationalPower";
		callHTMLName = "score";
		unitName = "pt";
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
	
	protected virtual void debugShowRanking( Hashtable hash )
	{
		debugRankingStr = string.Empty;

		debugRankingStr += string.Format("Region:{0}  Order:{1}  Span:{2}  Turn:{3}\n\n", hash["_region"].ToString(), hash["_order"].ToString(), hash["_span"].ToString(), hash["_turn"].ToString());
		
		int size = HashAccessFuncs.getInt(hash, "size" );
		debugRankingStr += "Rank Size = " + size.ToString() + "\n\n";
		
		HashAccessFuncs.hashDump( hash );
		
		// The player's own row is printed, followed by a separator line, only when its "invaride"
		// flag is non-zero.
		if( hash.ContainsKey("myrank") )
		{
			Hashtable myRankHash = HashAccessFuncs.getHash(hash, "myrank");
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
		
		// Rows are looked up by the keys "0" to size-1, and any index without a row is skipped.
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
		// Asks for the range 0 to 0 only to read the caller's own rank under "myRecord". -1 is
		// passed as the fallback, and callers test for it.
		client.getRankersInNationalPower(convToTurnStr(turn), 0, 0, delegate(object result) {
			Hashtable resultHash = result as Hashtable;
			callback(HashAccessFuncs.getInt(resultHash, "myRecord", "rank", -1));
		});
	}
	
	private void getRankingOfCountriesInNationalPower(WebApiClient client, Hashtable args)
	{
		Hashtable localHash = args;
		// Unboxes the turn from args, so the shared table must hold a Turn under "turn" before a
		// handler runs.
		HTMLRanking.Turn turn = (HTMLRanking.Turn)args["turn"];
		int topRank = 0;
		int endRank = 0;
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
		// The list request is nested in this callback so that it goes out only once the player's
		// own rank is known. "aroundRank" is set only when that rank was found (not -1).
		getCurRank(client, turn, delegate(int myRank) {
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
	
	protected override void requestRankingInChild( string strFromHTML )
	{
		// All handlers share this one table as their args, and each reads its turn from it.
		Hashtable inHash = new Hashtable();
		Dictionary<string,Functor> _dic = new Dictionary<string,Functor>();
		// Both turns of the top order go to the same handler, and both turns of the around order
		// go to the other handler.
		_dic.Add(toStr(HTMLRanking.Region.All, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Latest),	new Functor(inHash, getRankingOfCountriesInNationalPower));
		_dic.Add(toStr(HTMLRanking.Region.All, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Pre),	new Functor(inHash, getRankingOfCountriesInNationalPower));
		_dic.Add(toStr(HTMLRanking.Region.All, HTMLRanking.Order.Around, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Latest), new Functor(inHash, getRankersAroundMeInNationalPower));
		_dic.Add(toStr(HTMLRanking.Region.All, HTMLRanking.Order.Around, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Pre), new Functor(inHash, getRankersAroundMeInNationalPower));
		
		
		requestRankingCore(strFromHTML, inHash, _dic);
	}

	protected override void send(object result, Hashtable inHash)
	{
		string strA = MiniJSON.JsonEncode(result as Hashtable);
		Debug.Log(strA);
		
		Hashtable outHash = new Hashtable();
		// commonOutput fills the shared fields into outHash, and a false return stops the send
		// with nothing posted.
		if(! commonOutput(result, ref outHash, "rankers", inHash))
			return;
		
		Hashtable hashTable = result as Hashtable;
		
		outHash["hiddenEntry"] = 1;
		outHash["hiddenAround"] = 1;
		
		Hashtable rankHash = HashAccessFuncs.getHash(hashTable, "rankers");
		
		// Scans the fixed keys "0" to "99" and skips empty slots. Output keys keep the source
		// index while size counts only the rows found. For example, rows at 0, 1, 2 and 4 give
		// size 4 with keys "0", "1", "2" and "4".
		int size = 0;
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
			// The score arrives as a number and is cut down to an int, so 1234.9 becomes 1234.
			indexOutHash["score"] = (int)HashAccessFuncs.getFloat(indexHash, "score");
			
			indexOutHash["username"] = countryAccessor.getDoubleCountryNameMessage(countryIdStr);
			
			indexOutHash["myrank"] = 0;
			indexOutHash["invaride"] = 0;
			// The player's own country row is flagged, and the same hash is also stored as
			// outHash["myrank"] for the separate own-rank line.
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
