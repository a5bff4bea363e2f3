/*
 * Serves the Saga ranking to the HTML page through the brawn ranker API, with scores shown in
 * damage. requestRankingInChild maps four Prefecture, noSpan keys to a top handler and an around
 * handler, all sharing one args table. The top handler fetches the window calcRankRange derives
 * from args. The around handler first gets the player's rank from getCurRank, stores it as
 * aroundRank unless it is -1, and only then computes the window and fetches.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HTMLRankingMediator_Saga : HTMLRankingMediator
{
	protected override void getDistributeMsgCore(Hashtable hash)
	{
		// Sends brawn_personal regardless of span.
		AppWrapper.ExternalCall("reseiveMessage",getMessageJson( hash,"brawn_personal") );
	}
	
	void Start()
	{
		categoryName = "Saga";
		callHTMLName = "score";
		imageNameHeader = "img/saga_";
		unitName = "damage";
	}
	
	protected override void getCurRank(WebApiClient client,HTMLRanking.Turn turn,RankCallback callback)
	{
		// Range 0 to 0 is requested only to read myRecord.rank, which falls back to -1.
		client.getRankersInBrawn(convToTurnStr(turn),0,0,delegate(object result){
			Hashtable data = result as Hashtable;
			callback(HashAccessFuncs.getInt(data,"myRecord","rank",-1));
		});
			
	}
	
	void getTopRankersInSaga(WebApiClient client,Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];
		int topRank = 0;
		int endRank = 0;
		calcRankRange(ref topRank,ref endRank,args);
		
		client.getRankersInBrawn(convToTurnStr(turn),
			topRank,
			endRank,
			delegate(object result){
				send(result,localHash);
		});
	}
	void getAroundRankersInSaga(WebApiClient client,Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];
		int topRank = 0;
		int endRank = 0;
		
		// calcRankRange runs inside the callback so it sees the aroundRank set from the player's
		// own rank.
		getCurRank(client,turn,delegate(int myRank){
			if(myRank != -1){
				localHash["aroundRank"] = myRank;
			}
			calcRankRange(ref topRank,ref endRank,localHash);
			client.getRankersInBrawn(convToTurnStr(turn),
					topRank,
					endRank,
					delegate(object result){
				// args is the same table as localHash, so send receives the aroundRank written
				// above.
				send(result,args);
			});
		});
	}
	protected override void requestRankingInChild (string strFromHTML)
	{
		Hashtable args = new Hashtable();
		
		Dictionary<string,Functor> funcs = new Dictionary<string, Functor>{
			{
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Top,
				HTMLRanking.Span.noSpan,HTMLRanking.Turn.Latest),
				new Functor(args,getTopRankersInSaga)
			},
			{
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Around,
				HTMLRanking.Span.noSpan,HTMLRanking.Turn.Latest),
				new Functor(args,getAroundRankersInSaga)
			},
			{ 
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Top,
				HTMLRanking.Span.noSpan,HTMLRanking.Turn.Pre),
				new Functor(args,getTopRankersInSaga)
			},
			{
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Around,
				HTMLRanking.Span.noSpan,HTMLRanking.Turn.Pre),
				new Functor(args,getAroundRankersInSaga)
			},
		};
		requestRankingCore(strFromHTML,args,funcs);
	}
}
