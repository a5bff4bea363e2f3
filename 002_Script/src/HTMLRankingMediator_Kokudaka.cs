/*
 * Fetches rankings from the web API through WebApiClient, under the request flow of the base
 * class. The Top path turns the requested top rank and count into an index range and fetches those
 * rankers. The Around path first calls getBriefOfKokudaka for the player's rank, centers the range
 * on it, then fetches the rows. Both paths return their result through send. Only the
 * Prefecture/noSpan combinations are registered, and the caption and unit fields set in Start
 * shape the reply.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class HTMLRankingMediator_Kokudaka : HTMLRankingMediator
{
	public HTMLRankingMediator_Kokudaka()
	{
	}
	
	void Start()
	{
		this.categoryName = "Kokudaka";
		this.callHTMLName = "score";
		this.imageNameHeader = "img/kokudaka_";
		this.unitName = "goku";
	}

	/// <summary>
	/// Fetches index 0 only, to read the player's own rank from myRecord, with -1 when it is
	/// missing.
	/// </summary>
	protected override void getCurRank(WebApiClient client, HTMLRanking.Turn turn, RankCallback callback)
	{
		client.getRankersInKokudaka(convToTurnStr( turn ), 0, 0, 
		                            (object result) => 
		                            {
			Hashtable hash = result as Hashtable;
			callback(HashAccessFuncs.getInt(hash, "myRecord", "rank", -1));
		});
	}

	private void getTopRankersInKokudaka(WebApiClient client, Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];
		int topRank = 0, endRank = 0;				
		
		calcRankRange( ref topRank, ref endRank, args );
		
		// The response goes to send, which rejects a non-Hashtable result and replies with no rows
		// when "rankers" is empty.
		client.getRankersInKokudaka(convToTurnStr( turn ), topRank, endRank, 
		                            (object result) =>
		                            {
			send(result, args);
		});
	}

	private void getAroundRankersInKokudaka(WebApiClient client, Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];
		int topRank = 0, endRank = 0;			
		
		client.getBriefOfKokudaka(
			(object myResult) => 
			{
				Hashtable hash = (Hashtable)myResult;
				
				// If "brief" is missing or its rank is -1, no aroundRank is set and the range
				// starts at the requested top rank.
				if ( hash.ContainsKey("brief") == true &&
				     HashAccessFuncs.getInt(HashAccessFuncs.getHash(hash, "brief"), "rank") != -1 )
				{
					localHash["aroundRank"] = HashAccessFuncs.getInt(HashAccessFuncs.getHash(hash, "brief"), "rank");
				}
				// topRank and endRank are captured by the lambda, so this call writes the values
				// the next request reads.
				calcRankRange (ref topRank, ref endRank, localHash);
				
				client.getRankersInKokudaka(convToTurnStr( turn ), topRank, endRank, 
				                            (object result) =>
				                            {
					send(result, args);
				});
			});
	}
	
	protected override void requestRankingInChild( string strFromHTML )
	{
		Hashtable inHash = new Hashtable();
		
		// Keys must come from toStr so they match the lookup in requestRankingCore; only these
		// four combinations return data.
		Dictionary<string, Functor> dic = new Dictionary<string, Functor>()
		{
			{toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Latest), new Functor(inHash, getTopRankersInKokudaka)},
			{toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Around, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Latest), new Functor(inHash, getAroundRankersInKokudaka)},
			{toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Pre), new Functor(inHash, getTopRankersInKokudaka)},
			{toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Around, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Pre), new Functor(inHash, getAroundRankersInKokudaka)}
		};
		
		requestRankingCore( strFromHTML, inHash, dic );
	}

	protected override void getDistributeMsgCore( Hashtable hash )
	{
		AppWrapper.ExternalCall("reseiveMessage", getMessageJson(hash, "kokudaka"));
	}

}
