/*
 * Serves rankings from generated rows instead of the web API, under the same request flow as the
 * base class. getRankersInDebug builds a fake response covering the requested index range, with
 * the player's own record fixed at rank 15. The Top path computes the range directly. The Around
 * path first asks getCurRank for the player's rank, centers the range on it, then fetches rows.
 * Only the Prefecture/noSpan combinations are registered; any other combination gets the base
 * class's no-data reply.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class HTMLRankingMediator_Debug : HTMLRankingMediator
{
	public HTMLRankingMediator_Debug()
	{
	}
	

	/// <summary>
	/// Rank used for the fake own record, and the index whose score is copied into it.
	/// </summary>
	int myRank = 15;

	protected override void getDistributeMsgCore( Hashtable hash )
	{
		AppWrapper.ExternalCall("reseiveMessage", getMessageJson(hash, "randomQuest_personal"));
	}

	/// <summary>
	/// Unity runs Start before the first Update, so callHTMLName is set before the base class calls
	/// the page.
	/// </summary>
	void Start()
	{
		this.categoryName = "Debug";
		this.callHTMLName = "score";
		this.imageNameHeader = "img/step_";
		this.unitName = "st";
	}

	/// <summary>
	/// Requests only index 0 and reads myRecord.rank, which defaults to -1 when missing; here it
	/// always yields 15.
	/// </summary>
	protected override void getCurRank(WebApiClient client, HTMLRanking.Turn turn, RankCallback callback)
	{
		getRankersInDebug(convToTurnStr(turn), 0, 0,
		                   (object result) => 
		                   {
			Hashtable hash = result as Hashtable;
			callback(HashAccessFuncs.getInt(hash, "myRecord", "rank", -1));
		});
	}

	// デバック用
	private void getRankersInDebug(string term, int startIndex, int endIndex, WebApiClient.Responder responder)
	{
		// Rows run from startIndex to endIndex inclusive, with rank equal to the index and score
		// 123456 minus the index. For example, index 15 scores 123441, and that score is also
		// copied into the own record. The entry count is fixed at 260.
		Hashtable inHash = new Hashtable()
		{
			{"rank", myRank},
			{"score", 1000}
		};

		Hashtable myRecordHash = inHash;
		Hashtable rankHash = new Hashtable();

		int entries = 260;
		for ( int i = startIndex; i <= endIndex; ++i )
		{
			inHash = new Hashtable()
			{
				{"playerId", string.Format("Hoge{0:000}", i+1)},
				{"rank", i},
				{"score", 123456 - i},
				{"username", string.Format("Hoge{0:000}", i+1)}
			};
			
			Hashtable hash = inHash;
			
			if ( i == myRank )
			{
				myRecordHash["score"] = hash["score"];
			}
			
			rankHash[i.ToString()] = hash;
		}

		inHash = new Hashtable()
		{
			{"myRecord", myRecordHash},
			{"rankers", rankHash},
			{"entries", entries},
			{"nextSwitch", "2012-08-21T09:57:13" + "+0000"}
		};

		Hashtable outHash = inHash;
		
		responder(outHash);
	}

	private void getTopRankersInDebug(WebApiClient client, Hashtable args)
	{
		Hashtable localHash = args;
		// The turn arrives in the Functor's table, put there by requestRankingCore.
		HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];
		int topRank = 0, endRank = 0;			
		
		calcRankRange( ref topRank, ref endRank, args );
		
		getRankersInDebug(convToTurnStr( turn ), topRank, endRank,
		                  (object result) =>
		                  {
			send(result, args);
		});
	}

	private void getRankersAroundMeInDebug(WebApiClient client, Hashtable args)
	{
		// localHash is the same object as args, so aroundRank is written into the Functor's shared
		// table.
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];
		int topRank = 0, endRank = 0;			
		
		getCurRank (client, turn,
		            (int myRank) =>
		            {
			// With rank 15, calcRankRange gives indexes 0 to 49 at the default 50 rows.
			if ( myRank != -1 )
			{
				localHash["aroundRank"] = myRank;
			}
			
			calcRankRange (ref topRank, ref endRank, localHash);
			
			getRankersInDebug(convToTurnStr( turn ), topRank, endRank,
			                  (object result) =>
			                  {
				send(result, localHash);
			});
		});
	}


	/// <summary>
	/// All four Functors share one Hashtable, which requestRankingCore fills with each request's
	/// values.
	/// </summary>
	protected override void requestRankingInChild(string strFromHTML)
	{
		Hashtable inHash = new Hashtable();
		
		Dictionary<string, Functor> dic = new Dictionary<string, Functor>()
		{
			{toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Latest), new Functor(inHash, getTopRankersInDebug)},
			{toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Around, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Latest), new Functor(inHash, getRankersAroundMeInDebug)},
			{toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Pre), new Functor(inHash, getTopRankersInDebug)},
			{toStr(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Around, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Pre), new Functor(inHash, getRankersAroundMeInDebug)}
		};
		
		requestRankingCore( strFromHTML, inHash, dic );
	}
}
