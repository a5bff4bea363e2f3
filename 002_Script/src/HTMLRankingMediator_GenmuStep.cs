/*
 * Serves the GenmuStep ranking to the HTML page using the random-quest ranker API.
 * requestRankingInChild registers four Prefecture, noSpan keys (top or around, latest or previous
 * turn) against two handlers that share one args table. The top handler fetches the window that
 * calcRankRange derives from args. The around handler first reads the player's rank through
 * getCurRank, records it as aroundRank unless it is -1, then computes the window and fetches.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HTMLRankingMediator_GenmuStep : HTMLRankingMediator
{
	protected override void getDistributeMsgCore(Hashtable hash)
	{
		// Sends randomQuest_personal whatever span is set.
		AppWrapper.ExternalCall("reseiveMessage",getMessageJson( hash,"randomQuest_personal") );
	}
	
	void Start()
	{
		categoryName = "GenmuStep";
		callHTMLName = "score";
		imageNameHeader = "img/step_";
		unitName = "st";
	}
	
	protected override void getCurRank(WebApiClient client,HTMLRanking.Turn turn,RankCallback callback)
	{
		// Queries the range 0 to 0 only to read myRecord.rank; -1 is passed on when that rank is
		// missing.
		client.getRankersInRandomQuest(convToTurnStr(turn),0,0,delegate(object result){
			Hashtable data = result as Hashtable;
			callback(HashAccessFuncs.getInt(data,"myRecord","rank",-1));
		});
			
	}
	
	void getTopRankersInGenmuStep(WebApiClient client,Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];
		int topRank = 0;
		int endRank = 0;
		calcRankRange(ref topRank,ref endRank,args);
		
		client.getRankersInRandomQuest(convToTurnStr(turn),
			topRank,
			endRank,
			delegate(object result){
				send(result,localHash);
		});
	}
	void getRankersAroundMeInGenmuStep(WebApiClient client,Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];
		int topRank = 0;
		int endRank = 0;
		
		// The ranked list must wait for the player's rank, so calcRankRange and the fetch run
		// inside this callback.
		getCurRank(client,turn,delegate(int myRank){
			if(myRank != -1){
				localHash["aroundRank"] = myRank;
			}
			calcRankRange(ref topRank,ref endRank,localHash);
			client.getRankersInRandomQuest(convToTurnStr(turn),
					topRank,
					endRank,
					delegate(object result){
				send(result,localHash);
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
				new Functor(args,getTopRankersInGenmuStep)
			},
			{
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Around,
				HTMLRanking.Span.noSpan,HTMLRanking.Turn.Latest),
				new Functor(args,getRankersAroundMeInGenmuStep)
			},
			{ 
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Top,
				HTMLRanking.Span.noSpan,HTMLRanking.Turn.Pre),
				new Functor(args,getTopRankersInGenmuStep)
			},
			{
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Around,
				HTMLRanking.Span.noSpan,HTMLRanking.Turn.Pre),
				new Functor(args,getRankersAroundMeInGenmuStep)
			},
		};
		requestRankingCore(strFromHTML,args,funcs);
	}
}
