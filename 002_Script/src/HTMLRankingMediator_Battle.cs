/*
 * Serves battle win-count rankings to the HTML ranking page, as a no-span list and a daily list,
 * each for the latest or previous turn. requestRankingInChild maps each supported key to one of
 * four fetch handlers and passes that table, with a shared args Hashtable, to requestRankingCore.
 * Top handlers compute a rank range from args and fetch it directly. Around-me handlers first look
 * up the player's rank with getCurRank, store it in args as aroundRank, and only then compute the
 * range. Every fetch result goes to send with the same args table.
 */
using System.Collections;
using System.Collections.Generic;

public class HTMLRankingMediator_Battle : HTMLRankingMediator
{
	protected override void getDistributeMsgCore (Hashtable hash)
	{
		// The message key depends on the span field: daily gets the daily variant, and every other
		// span gets the plain one.
		if (span == HTMLRanking.Span.daily)
		{
			AppWrapper.ExternalCall ("reseiveMessage", getMessageJson (hash, "battle_personal_daily"));
		}
		else
		{
			AppWrapper.ExternalCall ("reseiveMessage", getMessageJson (hash, "battle_personal"));
		}
	}

	void Start ()
	{
		categoryName		= "Battle";
		callHTMLName		= "score";
		imageNameHeader		= "img/battle_";
		unitName			= "kachi";
	}

	protected override void getCurRank (WebApiClient client, HTMLRanking.Turn turn, RankCallback callback)
	{
		WebApiFunc dailyGetting	= client.getDailyRankersInBattle;
		WebApiFunc noSpanGetting	= client.getRankersInBattle;

		// Lookup from span to the matching fetch delegate. Only noSpan and daily have entries, so
		// span must be one of them for getting to be non-null.
		Hashtable dic	= new Hashtable();
		dic.Add (HTMLRanking.Span.noSpan, noSpanGetting);
		dic.Add (HTMLRanking.Span.daily, dailyGetting);
		WebApiFunc getting		= dic  [span]  as WebApiFunc;

		// A 0..0 range is requested because only the player's own record is read from the reply.
		// -1 is the fallback rank, which the around-me handlers treat as not ranked.
		getting (convToTurnStr (turn), 0, 0, (result) => {
			Hashtable myHash	= result as Hashtable;
			callback (HashAccessFuncs.getInt (myHash, "myRecord", "rank", -1));
		});
	}

	void getTopRankersInBattle (WebApiClient client, Hashtable args)
	{
		Hashtable localHash	= args;
		// args must already hold a boxed HTMLRanking.Turn under "turn", or this cast throws.
		HTMLRanking.Turn turn	= (HTMLRanking.Turn)args ["turn"];
		int topRank			= 0;
		int endRank			= 0;

		// calcRankRange fills both bounds from args through ref; the zeros above are only initial
		// values.
		calcRankRange (ref topRank, ref endRank, args);
		client.getRankersInBattle (convToTurnStr (turn), topRank, endRank, (result) => {
				send (result, localHash);
		});
	}

	void getDailyTopRankersInBattle (WebApiClient client, Hashtable args)
	{
		Hashtable localHash	= args;
		HTMLRanking.Turn turn	= (HTMLRanking.Turn)args ["turn"];
		int topRank			= 0;
		int endRank			= 0;

		calcRankRange (ref topRank, ref endRank, args);
		client.getDailyRankersInBattle (convToTurnStr (turn), topRank, endRank, (result) => {
				send (result, localHash);
		});
	}

	void getRankersAroundMeInBattle (WebApiClient client, Hashtable args)
	{
		// localHash is the same object as args, so the aroundRank written below reaches both
		// calcRankRange and send.
		Hashtable localHash	= args;
		HTMLRanking.Turn turn	= (HTMLRanking.Turn)args ["turn"];
		int topRank			= 0;
		int endRank			= 0;

		// The range has to be computed inside this callback, because calcRankRange must see
		// aroundRank, which exists only once the player's rank arrives. With rank -1, aroundRank
		// keeps whatever value args already had.
		getCurRank (client, turn, (myRank) => {
			if (myRank != -1)
			{
				localHash ["aroundRank"]	= myRank;
			}
			calcRankRange (ref topRank, ref endRank, localHash);
			client.getRankersInBattle (convToTurnStr (turn), topRank, endRank, (result) => {
				send (result, localHash);
			});
		});
	}

	void getRankersAroundMeInBattleDaily (WebApiClient client, Hashtable args)
	{
		Hashtable localHash	= args;
		HTMLRanking.Turn turn	= (HTMLRanking.Turn)args ["turn"];
		int topRank			= 0;
		int endRank			= 0;

		// getCurRank chooses its endpoint from the span field, not from this handler, so the
		// player's rank comes from the daily list only when span is daily.
		getCurRank (client, turn, (myRank) => {
			if (myRank != -1)
			{
				localHash ["aroundRank"]	= myRank;
			}
			calcRankRange (ref topRank, ref endRank, localHash);
			client.getDailyRankersInBattle (convToTurnStr (turn), topRank, endRank, (result) => {
				send (result, localHash);
			});
		});
	}

	protected override void requestRankingInChild (string strFromHTML)
	{
		// One args table is shared by all eight Functors, so whatever requestRankingCore places in
		// it is what the chosen handler reads.
		Hashtable args	= new Hashtable ();

		// All keys use the Prefecture region. Latest and Pre keys share a handler, because each
		// handler takes the turn from args["turn"] rather than from its key.
		Dictionary<string, Functor> funcdic	= new Dictionary<string, Functor> ();

		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Top,
			HTMLRanking.Span.noSpan, 
			HTMLRanking.Turn.Latest),
			new Functor (args, getTopRankersInBattle));
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Top, 
			HTMLRanking.Span.daily, 
			HTMLRanking.Turn.Latest),
			new Functor (args, getDailyTopRankersInBattle));
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Around, 
			HTMLRanking.Span.noSpan, 
			HTMLRanking.Turn.Latest),
			new Functor (args, getRankersAroundMeInBattle));
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Around, 
			HTMLRanking.Span.daily, 
			HTMLRanking.Turn.Latest),
			new Functor (args, getRankersAroundMeInBattleDaily));
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Top, 
			HTMLRanking.Span.noSpan, 
			HTMLRanking.Turn.Pre),
			new Functor (args, getTopRankersInBattle));
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Top,
			HTMLRanking.Span.daily, 
			HTMLRanking.Turn.Pre),
			new Functor (args, getDailyTopRankersInBattle));
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Around, 
			HTMLRanking.Span.noSpan, 
			HTMLRanking.Turn.Pre),
			new Functor (args, getRankersAroundMeInBattle));
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Around, 
			HTMLRanking.Span.daily, 
			HTMLRanking.Turn.Pre),
			new Functor (args, getRankersAroundMeInBattleDaily));

		requestRankingCore (strFromHTML, args, funcdic);
	}
}
