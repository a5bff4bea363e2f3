/*
 * Serves the Strategy ranking to the HTML page for one action and one team, optionally within a
 * battlefield. register stores these three values after fixing region, order and span to
 * Prefecture, Top and noSpan. Each query branches on battlefield. A non-empty one calls
 * getRankersInStrategy with the turn, battlefield, team code and action. An empty one calls
 * getRankersInStrategyForMypage with only the action and rank range. The top and around handlers
 * compute a range from args, and the around handler first stores the player's rank as aroundRank.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HTMLRankingMediator_Strategy : HTMLRankingMediator
{
	HTMLRanking.Strategy strategy;
	HTMLRanking.Team team;
	/// <summary>
	/// Empty selects the ForMypage API in every query below; it stays empty until register receives
	/// a non-empty battlefield.
	/// </summary>
	string battlefield = string.Empty;
	
	protected override void getDistributeMsgCore(Hashtable hash)
	{
		// The key is built as strategy_<action>_<team code>; for example, Supply for west gives
		// strategy_supply_b.
		string mes = "strategy_" + convToActionStr(strategy) + "_" + convToTeamCode(team);
		AppWrapper.ExternalCall("reseiveMessage", getMessageJson(hash, mes) );
	}
	
	protected override string getCaptionImageName ()
	{
		// Attack and Supply images use the team enum's ToString name, not the a or b code; every
		// other strategy gets strategy_supply_all.png.
		switch(strategy){
		case HTMLRanking.Strategy.Attack:
			return "img/strategy_attack_" + team.ToString() + ".png";
		case HTMLRanking.Strategy.Supply:
			return "img/strategy_supply_" + team.ToString() + ".png";
		default:
			return "img/strategy_supply_all.png";
		}
	}
	
	protected override void localOutput (ref Hashtable hash)
	{
		hash["hiddenPreButton"] = 1;
	}
	
	void Start()
	{
		categoryName = "Strategy";
		callHTMLName = "score";
		imageNameHeader = "img/strategy_";
	}
	
	string convToTeamCode(HTMLRanking.Team t)
	{
		// east maps to a, west to b, and any other team to all.
		switch(t){
		case HTMLRanking.Team.east:
			return "a";
		case HTMLRanking.Team.west:
			return "b";
		default:
			return "all";
		}
	}
	
	string convToActionStr(HTMLRanking.Strategy s)
	{
		// Values outside the three listed strategies map to attack, the same string Attack
		// produces.
		switch(s){
		case HTMLRanking.Strategy.Attack:
			return "attack";
		case HTMLRanking.Strategy.Supply:
			return "supply";
		case HTMLRanking.Strategy.Castellation:
			return "castellation";
		default:
			return "attack"; //error
		}
	}
	
	public void register(string battlefield,HTMLRanking.Strategy strategy,HTMLRanking.Team team,HTMLRanking.Callback callback)
	{
		base.register(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Top,HTMLRanking.Span.noSpan,callback);
		this.battlefield = battlefield;
		this.strategy = strategy;
		this.team = team;
	}
	
	protected override void getCurRank(WebApiClient client,HTMLRanking.Turn turn,RankCallback callback)
	{
		// The ForMypage call takes no turn, team or battlefield, so the turn only affects the
		// result when a battlefield is set.
		if( battlefield != string.Empty ){
			client.getRankersInStrategy( convToTurnStr(turn),
									battlefield,
									convToTeamCode(team),
									convToActionStr(strategy),
									0,
									0,
									delegate(object result){
										Hashtable data = result as Hashtable;
										callback(HashAccessFuncs.getInt(data,"myRecord","rank",-1));
									} );
		}else{
			client.getRankersInStrategyForMypage( convToActionStr(strategy),0,0,delegate(object result){
				Hashtable data = result as Hashtable;
				callback(HashAccessFuncs.getInt(data,"myRecord","rank",-1));
			});
		}
			
	}
	
	void getTopRankersInStrategy(WebApiClient client,Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];
		int topRank = 0;
		int endRank = 0;
		// The range is computed before branching, so both endpoints receive the same topRank and
		// endRank.
		calcRankRange(ref topRank,ref endRank,args);
		
		if( battlefield != string.Empty ){
			client.getRankersInStrategy( convToTurnStr(turn),
										battlefield,
										convToTeamCode(team),
										convToActionStr(strategy),
										topRank,
										endRank,
				delegate(object result){
					send(result,localHash);
			});
		}else{
			client.getRankersInStrategyForMypage( convToActionStr(strategy),
										topRank,
										endRank,
				delegate(object result){
					send(result,localHash);
			});
		}
	}
	void getAroundRankersInStrategy(WebApiClient client,Hashtable args)
	{
		Hashtable localHash = args;
		HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];
		int topRank = 0;
		int endRank = 0;
		
		// The battlefield branch runs inside the rank callback, after aroundRank has been stored
		// for calcRankRange.
		getCurRank(client,turn,delegate(int myRank){
			if(myRank != -1){
				localHash["aroundRank"] = myRank;
			}
			calcRankRange(ref topRank,ref endRank,localHash);
			
			if( battlefield != string.Empty ){
				client.getRankersInStrategy( convToTurnStr(turn),
											battlefield,
											convToTeamCode(team),
											convToActionStr(strategy),
											topRank,
											endRank,
					delegate(object result){
						// args and localHash are one table, so send sees the aroundRank written
						// above.
						send(result,args);
				});
			}else{
				client.getRankersInStrategyForMypage( convToActionStr(strategy),
											topRank,
											endRank,
					delegate(object result){
						send(result,args);
				});
			}
		});
	}
	protected override void requestRankingInChild (string strFromHTML)
	{
		Hashtable args = new Hashtable();
		
		// Latest and Pre map to the same handler, which reads the turn from the shared args table.
		Dictionary<string,Functor> funcs = new Dictionary<string, Functor>{
			{
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Top,
				HTMLRanking.Span.noSpan,HTMLRanking.Turn.Latest),
				new Functor(args,getTopRankersInStrategy)
			},
			{
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Around,
				HTMLRanking.Span.noSpan,HTMLRanking.Turn.Latest),
				new Functor(args,getAroundRankersInStrategy)
			},
			{ 
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Top,
				HTMLRanking.Span.noSpan,HTMLRanking.Turn.Pre),
				new Functor(args,getTopRankersInStrategy)
			},
			{
				toStr(HTMLRanking.Region.Prefecture,HTMLRanking.Order.Around,
				HTMLRanking.Span.noSpan,HTMLRanking.Turn.Pre),
				new Functor(args,getAroundRankersInStrategy)
			},
		};
		requestRankingCore(strFromHTML,args,funcs);
	}
}
