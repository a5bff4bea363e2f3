/*
 * Serves raid boss point rankings to the HTML page as a no-span list and a daily list, each for
 * the latest or previous turn. requestRankingInChild maps eight Prefecture keys to four handlers
 * that share one args table. Top handlers compute the range from args and fetch it. The no-span
 * around-me handler gets the player's rank through getCurRank, while the daily one reads it from
 * the daily raid boss brief. In both cases the rank is stored in args as aroundRank before
 * calcRankRange runs, and each result goes to the inherited send with args.
 */
using System.Collections;
using System.Collections.Generic;

public class HTMLRankingMediator_RaidBoss : HTMLRankingMediator
{
	protected override void getDistributeMsgCore (Hashtable hash)
	{
		// The message key depends on the span field: daily gets the daily variant, and every other
		// span gets the plain one.
		if (span == HTMLRanking.Span.daily)
		{
			AppWrapper.ExternalCall ("reseiveMessage", getMessageJson (hash, "raidBoss_personal_daily"));
		}
		else
		{
			AppWrapper.ExternalCall ("reseiveMessage", getMessageJson (hash, "raidBoss_personal"));
		}
	}

	void Start ()
	{
		categoryName		= "RaidBoss";
		callHTMLName		= "score";
		imageNameHeader		= "img/raidboss_";
		unitName			= "pt";
	}

	protected override void getCurRank (WebApiClient client, HTMLRanking.Turn turn, RankCallback callback)
	{
		WebApiFunc dailyGetting	= client.getDailyRankersInRaidBoss;
		WebApiFunc noSpanGetting	= client.getRankersInRaidBoss;

		// Maps span to its fetch delegate. Only noSpan and daily have entries, so span must be one
		// of them.
		Hashtable dic	= new Hashtable();
		dic.Add (HTMLRanking.Span.noSpan, noSpanGetting);
		dic.Add (HTMLRanking.Span.daily, dailyGetting);
		WebApiFunc getting		= dic  [span]  as WebApiFunc;

		// A 0..0 range is requested because only myRecord.rank is read, with -1 as the not-ranked
		// fallback.
		getting (convToTurnStr (turn), 0, 0, (result) => {
			Hashtable myHash	= result as Hashtable;
			callback (HashAccessFuncs.getInt (myHash, "myRecord", "rank", -1));
		});
	}

	void getTopRankersInRaidBoss (WebApiClient client, Hashtable args)
	{
		Hashtable localHash	= args;
		// args must already hold a boxed HTMLRanking.Turn under "turn", or this cast throws.
		HTMLRanking.Turn turn	= (HTMLRanking.Turn)args ["turn"];
		int topRank			= 0;
		int endRank			= 0;

		calcRankRange (ref topRank, ref endRank, args);

		client.getRankersInRaidBoss (convToTurnStr (turn), topRank, endRank, (result) => {
				send (result, args);
		});
	}

	void getDailyTopRankersInRaidBoss (WebApiClient client, Hashtable args)
	{
		Hashtable localHash		= args;
		HTMLRanking.Turn turn	= (HTMLRanking.Turn)args ["turn"];
		int topRank				= 0;
		int endRank				= 0;

		calcRankRange (ref topRank, ref endRank, args);

		client.getDailyRankersInRaidBoss (convToTurnStr (turn), topRank, endRank, (result) => {
				send (result, args);
		});
	}

	void getAroundRankersInRaidBoss (WebApiClient client, Hashtable args)
	{
		// localHash is args itself, so aroundRank written in the callback is seen by calcRankRange
		// and send.
		Hashtable localHash		= args;
		HTMLRanking.Turn turn	= (HTMLRanking.Turn)args ["turn"];
		int topRank				= 0;
		int endRank				= 0;

		// The range is computed inside the callback so that calcRankRange sees the newly stored
		// aroundRank. getCurRank picks its endpoint from the span field.
		getCurRank (client, turn, (myRank) => {
			if (myRank != -1)
			{
				localHash ["aroundRank"]	= myRank;
			}
			calcRankRange (ref topRank, ref endRank, localHash);

			client.getRankersInRaidBoss (convToTurnStr (turn), topRank, endRank, (result) => {
				send (result, args);
			});
		});
	}

	void getDailyAroundRankersInRaidBoss (WebApiClient client, Hashtable args)
	{
		Hashtable localHash		= args;
		HTMLRanking.Turn turn	= (HTMLRanking.Turn)args ["turn"];
		int topRank				= 0;
		int endRank				= 0;

		// The daily around-me rank comes from brief.rank in the brief endpoint's reply instead of
		// getCurRank. aroundRank is set only when a brief exists and its rank is not -1, and the
		// range is computed afterwards in this callback.
		client.getBriefOfRaidBossDaily ((myResult) => {
			Hashtable hashResult	= (Hashtable)myResult;
			if (hashResult.ContainsKey ("brief") 
				&& HashAccessFuncs.getInt (HashAccessFuncs.getHash (hashResult, "brief"), "rank") != -1)
			{
				localHash ["aroundRank"]	= HashAccessFuncs.getInt (HashAccessFuncs.getHash (hashResult, "brief"), "rank");
			}
			calcRankRange (ref topRank, ref endRank, localHash);

			client.getDailyRankersInRaidBoss (convToTurnStr (turn), topRank, endRank, (result) => {
				send (result, args);
			});
		});
	}

	protected override void requestRankingInChild (string strFromHTML)
	{
		// One args table is shared by all eight Functors, so whatever requestRankingCore places in
		// it is what the chosen handler reads.
		Hashtable args	= new Hashtable ();

		// All keys use the Prefecture region. Latest and Pre keys share handlers, because each
		// handler reads the turn from args["turn"].
		Dictionary<string, Functor> funcdic	= new Dictionary<string, Functor> ();

		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Top,
			HTMLRanking.Span.noSpan, 
			HTMLRanking.Turn.Latest),
			new Functor (args, getTopRankersInRaidBoss));
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Top, 
			HTMLRanking.Span.daily, 
			HTMLRanking.Turn.Latest),
			new Functor (args, getDailyTopRankersInRaidBoss));
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Around, 
			HTMLRanking.Span.noSpan, 
			HTMLRanking.Turn.Latest),
			new Functor (args, getAroundRankersInRaidBoss));
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Around, 
			HTMLRanking.Span.daily, 
			HTMLRanking.Turn.Latest),
			new Functor (args, getDailyAroundRankersInRaidBoss));
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Top, 
			HTMLRanking.Span.noSpan, 
			HTMLRanking.Turn.Pre),
			new Functor (args, getTopRankersInRaidBoss));
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Top, 
			HTMLRanking.Span.daily, 
			HTMLRanking.Turn.Pre),
			new Functor (args, getDailyTopRankersInRaidBoss));
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Around, 
			HTMLRanking.Span.noSpan, 
			HTMLRanking.Turn.Pre),
			new Functor (args, getAroundRankersInRaidBoss));
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Around, 
			HTMLRanking.Span.daily, 
			HTMLRanking.Turn.Pre),
			new Functor (args, getDailyAroundRankersInRaidBoss));
		
		requestRankingCore (strFromHTML, args, funcdic);
	}
}
