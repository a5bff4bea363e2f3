/*
 * Serves the Siege ranking to the HTML page, filtered by the role held in siege. register fixes
 * region, order and span to Prefecture, Top and noSpan and stores the role. Every query converts
 * the role to attacker, defender or all for getRankersInSiege. requestRankingInChild maps four
 * Prefecture noSpan keys to a top handler and an around handler, and the around handler first
 * reads the player's rank via getCurRank. The caption image and messages also follow the role, and
 * localOutput marks hiddenPreButton in the output.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HTMLRankingMediator_Siege : HTMLRankingMediator
{
	/// <summary>
	/// Role filter set by register; until then it holds the enum's zero value.
	/// </summary>
	HTMLRanking.Siege siege;
	
	protected override void getDistributeMsgCore(Hashtable hash)
	{
		// Attacker and Defender first send their own message; every role then also gets siege_all,
		// so those two roles send two messages.
		switch(siege){
		case HTMLRanking.Siege.Attacker:
			AppWrapper.ExternalCall("reseiveMessage",getMessageJson( hash,"siege_attacker") );
			break;
		case HTMLRanking.Siege.Defender:
			AppWrapper.ExternalCall("reseiveMessage",getMessageJson( hash,"siege_defender") );
			break;
		}
		AppWrapper.ExternalCall("reseiveMessage",getMessageJson( hash,"siege_all") );
	}
	
	string convToRoleStr(HTMLRanking.Siege s)
	{
		// Any role besides Attacker and Defender maps to all, the value passed to the API.
		switch(s){
		case HTMLRanking.Siege.Attacker:
			return "attacker";
		case HTMLRanking.Siege.Defender:
			return "defender";
		default:
			return "all";
		}
	}
	
	protected override string getCaptionImageName()
	{
		// Same role mapping as convToRoleStr, but to caption image paths.
		switch(siege){
		case HTMLRanking.Siege.Attacker:
			return "img/siege_attacker.png";
		case HTMLRanking.Siege.Defender:
			return "img/siege_defender.png";
		default:
			return "img/siege_all.png";
		}
	}
	
	void Start()
	{
		categoryName = "Siege";
		callHTMLName = "score";
		imageNameHeader = "img/siege_";
		unitName = "damage";
	}
	
	public void register(HTMLRanking.Siege siege,HTMLRanking.Callback callback)
	{
		// Region, order and span are fixed here, so callers only choose the role and callback;
		// siege is assigned after the base register returns.
		register(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Top,HTMLRanking.Span.noSpan,callback);
		this.siege = siege;
	}
	
	protected override void getCurRank(WebApiClient client,HTMLRanking.Turn turn,RankCallback callback)
	{
		client.getRankersInSiege(convToTurnStr(turn),convToRoleStr(siege),0,0,delegate(object result){
			Hashtable data = result as Hashtable;
			callback(HashAccessFuncs.getInt(data,"myRecord","rank",-1));
		});
			
	}
	
	protected override void localOutput (ref Hashtable hash)
	{
		// Sets hiddenPreButton to 1 on every output table passed in.
		hash["hiddenPreButton"] = 1;
	}
	
	void getTopRankersInSiege(WebApiClient client,Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];
		int topRank = 0;
		int endRank = 0;
		calcRankRange(ref topRank,ref endRank,args);
		
		client.getRankersInSiege(convToTurnStr(turn),
			convToRoleStr(siege),
			topRank,
			endRank,
			delegate(object result){
				send(result,localHash);
		});
	}
	void getAroundRankersInSiege(WebApiClient client,Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];
		int topRank = 0;
		int endRank = 0;
		
		// The ranked list is requested from inside the rank callback so calcRankRange can use the
		// stored aroundRank.
		getCurRank(client,turn,delegate(int myRank){
			if(myRank != -1){
				localHash["aroundRank"] = myRank;
			}
			calcRankRange(ref topRank,ref endRank,localHash);
			client.getRankersInSiege(convToTurnStr(turn),
				convToRoleStr(siege),
				topRank,
				endRank,
				delegate(object result){
					// args is the same table as localHash, so the aroundRank set above reaches
					// send.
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
				new Functor(args,getTopRankersInSiege)
			},
			{
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Around,
				HTMLRanking.Span.noSpan,HTMLRanking.Turn.Latest),
				new Functor(args,getAroundRankersInSiege)
			},
			{ 
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Top,
				HTMLRanking.Span.noSpan,HTMLRanking.Turn.Pre),
				new Functor(args,getTopRankersInSiege)
			},
			{
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Around,
				HTMLRanking.Span.noSpan,HTMLRanking.Turn.Pre),
				new Functor(args,getAroundRankersInSiege)
			},
		};
		requestRankingCore(strFromHTML,args,funcs);
	}
}
