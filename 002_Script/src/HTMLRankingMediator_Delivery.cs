/*
 * Serves the Delivery ranking to the HTML page. requestRankingInChild maps each Prefecture order,
 * span and turn combination to one of four handlers and gives them one shared args table. Top
 * handlers compute a rank window from args and fetch it at once. Around handlers first look up the
 * player's own rank, store it as aroundRank, then compute the window and fetch. All-time requests
 * use getRankersInDedication and monthly ones getMonthlyRankersInDedication, and every result goes
 * to send with the same args table.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HTMLRankingMediator_Delivery : HTMLRankingMediator
{
	/// <summary>
	/// The message key follows the registered span: monthly sends dedication_monthly and any other
	/// span sends dedication, both through the page's reseiveMessage function.
	/// </summary>
	protected override void getDistributeMsgCore(Hashtable hash)
	{
		if( span == HTMLRanking.Span.monthly )
			AppWrapper.ExternalCall("reseiveMessage",getMessageJson( hash,"dedication_monthly") );
		else
			AppWrapper.ExternalCall("reseiveMessage",getMessageJson( hash,"dedication") );
	}
	
	void Start()
	{
		// Unity runs Start once before the first frame; these base fields label the category and
		// supply the image path prefix and score unit used on the page.
		categoryName = "Delivery";
		callHTMLName = "score";
		imageNameHeader = "img/delivery_";
		unitName = "pt";
	}
	
	protected override void getCurRank(WebApiClient client,HTMLRanking.Turn turn,RankCallback callback)
	{
		WebApiFunc noTermFunc      = client.getRankersInDedication;
		WebApiFunc monthlyTermFunc = client.getRankersInDedication;
		
		Hashtable hash = new Hashtable{
			{HTMLRanking.Span.noSpan,noTermFunc},
			{HTMLRanking.Span.monthly,monthlyTermFunc}
		};
		
		// The table holds only noSpan and monthly, so any other span leaves func null and the call
		// below throws a NullReferenceException.
		WebApiFunc func = hash[span] as WebApiFunc;
		
		// A 0 to 0 range is enough because only myRecord.rank is read from the reply, and -1 is
		// passed on when the player has no record.
		func(convToTurnStr(turn),0,0,delegate(object result){
			Hashtable data = result as Hashtable;
			callback(HashAccessFuncs.getInt(data,"myRecord","rank",-1));
		});
		
	}
	
	void getTopRankersInDelivery(WebApiClient client,Hashtable args)
	{
		Hashtable localHash = args;
		// args["turn"] must hold a boxed int, which is unboxed before the enum cast; a value of
		// any other type throws InvalidCastException.
		HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];
		int topRank = 0;
		int endRank = 0;
		calcRankRange(ref topRank,ref endRank,args);
		
		client.getRankersInDedication(convToTurnStr(turn),
			topRank,
			endRank,
			delegate(object result){
				send(result,localHash);
		});
	}
	void getRankersAroundMeInDelivery(WebApiClient client,Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];
		int topRank = 0;
		int endRank = 0;
		
		// The window depends on the player's rank, so calcRankRange and the second request run
		// inside this callback and not before it.
		getCurRank(client,turn,delegate(int myRank){
			// On -1 the aroundRank key keeps whatever value, if any, args already held when
			// calcRankRange reads it.
			if(myRank != -1){
				localHash["aroundRank"] = myRank;
			}
			calcRankRange(ref topRank,ref endRank,localHash);
			client.getRankersInDedication(convToTurnStr(turn),
					topRank,
					endRank,
					delegate(object result){
				send(result,localHash);
			});
		});
	}
	
	void getTopRankersInDeliveryMonthly(WebApiClient client,Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];
		int topRank = 0;
		int endRank = 0;
		calcRankRange(ref topRank,ref endRank,args);
		
		client.getMonthlyRankersInDedication(convToTurnStr(turn),
				topRank,
				endRank,
			delegate(object result){
				send(result,localHash);
		});
	}
	void getRankersAroundMeInDeliveryMonthly(WebApiClient client,Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];
		int topRank = 0;
		int endRank = 0;
		// The monthly rank comes from the brief endpoint instead of getCurRank; aroundRank is
		// written only when a brief table exists and its rank is not -1.
		client.getBriefOfDedicationMonthly(
			delegate(object myResult){
				Hashtable hash = (Hashtable)myResult;
				
				if( hash.ContainsKey("brief") && 
					HashAccessFuncs.getInt( HashAccessFuncs.getHash(hash,"brief") ,"rank") != -1 )
					localHash["aroundRank"] = HashAccessFuncs.getInt( HashAccessFuncs.getHash(hash,"brief") ,"rank");
				
				calcRankRange(ref topRank,ref endRank,localHash);
				client.getMonthlyRankersInDedication(convToTurnStr(turn),
					topRank,
					endRank,
					delegate(object result){
						send(result,localHash);
				});
			}
		);
	}
	protected override void requestRankingInChild (string strFromHTML)
	{
		Hashtable args = new Hashtable();
		
		// Both turns of each order share one handler, which reads the turn back out of args; every
		// Functor captures the same args instance, so whatever requestRankingCore writes there is
		// what the handler sees.
		Dictionary<string,Functor> funcs = new Dictionary<string, Functor>{
			{
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Top,
				HTMLRanking.Span.noSpan,HTMLRanking.Turn.Latest),
				new Functor(args,getTopRankersInDelivery)
			},

			{
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Top,
				HTMLRanking.Span.noSpan,HTMLRanking.Turn.Pre),
				new Functor(args,getTopRankersInDelivery)
			},
			
			{
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Around,
				HTMLRanking.Span.noSpan,HTMLRanking.Turn.Latest),
				new Functor(args,getRankersAroundMeInDelivery)
			},
			{
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Around,
				HTMLRanking.Span.noSpan,HTMLRanking.Turn.Pre),
				new Functor(args,getRankersAroundMeInDelivery)
			},
			
			{ 
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Top,
				HTMLRanking.Span.monthly,HTMLRanking.Turn.Latest),
				new Functor(args,getTopRankersInDeliveryMonthly)
			},
			{
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Top,
				HTMLRanking.Span.monthly,HTMLRanking.Turn.Pre),
				new Functor(args,getTopRankersInDeliveryMonthly)
			},
			
			
			{
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Around,
				HTMLRanking.Span.monthly,HTMLRanking.Turn.Latest),
				new Functor(args,getRankersAroundMeInDeliveryMonthly)
			},
			{
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Around,
				HTMLRanking.Span.monthly,HTMLRanking.Turn.Pre),
				new Functor(args,getRankersAroundMeInDeliveryMonthly)
			},
		};
		requestRankingCore(strFromHTML,args,funcs);
		
	}
}
