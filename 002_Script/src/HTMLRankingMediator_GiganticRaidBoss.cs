/*
 * Serves the gigantic raid boss contribution ranking, in points, to the HTML page for the latest
 * or previous turn, with no span. Prefecture keys for both turns map to a top handler and an
 * around-me handler. The top handler fetches the range that calcRankRange derives from args. The
 * around-me handler first obtains the player's rank, stores it in args as aroundRank, then
 * computes the range. Results go with args to the inherited send.
 */
using System.Collections;
using System.Collections.Generic;

public class HTMLRankingMediator_GiganticRaidBoss : HTMLRankingMediator
{
	protected override void getDistributeMsgCore (Hashtable hash)
	{
		AppWrapper.ExternalCall ("reseiveMessage", getMessageJson (hash, "giganticRaidBoss_personal"));
	}

	void Start ()
	{
		categoryName		= "GiganticRaidBoss";
		callHTMLName		= "score";
		imageNameHeader		= "img/gigantic_contribute_";
		unitName			= "pt";
	}

	protected override string getCaptionImageName ()
	{
		return "img/gigantic_contribute.png";
	}

	protected override void getCurRank (WebApiClient client, HTMLRanking.Turn turn, RankCallback callback)
	{
		WebApiFunc noSpanGetting	= client.getRankersInGiganticRaidBoss;

		Hashtable dic	= new Hashtable();
		// Only noSpan has an entry, so any other span leaves getting null.
		dic.Add (HTMLRanking.Span.noSpan, noSpanGetting);
		WebApiFunc getting		= dic  [span]  as WebApiFunc;

		// A 0..0 range is requested because only myRecord.rank is needed; -1 is the not-ranked
		// fallback.
		getting (convToTurnStr (turn), 0, 0, (result) => {
			Hashtable myHash	= result as Hashtable;
			callback (HashAccessFuncs.getInt (myHash, "myRecord", "rank", -1));
		});
	}

	void getTopRankersInGiganticRaidBoss (WebApiClient client, Hashtable args)
	{
		Hashtable localHash	= args;
		HTMLRanking.Turn turn	= (HTMLRanking.Turn)args ["turn"];
		int topRank			= 0;
		int endRank			= 0;

		calcRankRange (ref topRank, ref endRank, args);
		client.getRankersInGiganticRaidBoss (convToTurnStr (turn), topRank, endRank, (result) => {
				send (result, args);
		});
	}

	void getAroundRankersInGiganticRaidBoss (WebApiClient client, Hashtable args)
	{
		// localHash is args itself, so the aroundRank stored below reaches calcRankRange and send.
		Hashtable localHash		= args;
		HTMLRanking.Turn turn	= (HTMLRanking.Turn)args ["turn"];
		int topRank				= 0;
		int endRank				= 0;

		// The range must be computed here, after the rank arrives, because calcRankRange reads
		// aroundRank. With rank -1, aroundRank is not written.
		getCurRank (client, turn, (myRank) => {
			if (myRank != -1)
			{
				localHash ["aroundRank"]	= myRank;
			}
			calcRankRange (ref topRank, ref endRank, localHash);
			client.getRankersInGiganticRaidBoss (convToTurnStr (turn), topRank, endRank, (result) => {
				send (result, args);
			});
		});
	}

	protected override void requestRankingInChild (string strFromHTML)
	{
		Hashtable args	= new Hashtable ();

		Dictionary<string, Functor> funcdic	= new Dictionary<string, Functor> ();

		// Latest and Pre share handlers; the turn comes from args["turn"].
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Top,
			HTMLRanking.Span.noSpan, 
			HTMLRanking.Turn.Latest),
			new Functor (args, getTopRankersInGiganticRaidBoss));
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Around, 
			HTMLRanking.Span.noSpan, 
			HTMLRanking.Turn.Latest),
			new Functor (args, getAroundRankersInGiganticRaidBoss));
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Top, 
			HTMLRanking.Span.noSpan, 
			HTMLRanking.Turn.Pre),
			new Functor (args, getTopRankersInGiganticRaidBoss));
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Around, 
			HTMLRanking.Span.noSpan, 
			HTMLRanking.Turn.Pre),
			new Functor (args, getAroundRankersInGiganticRaidBoss));

		requestRankingCore (strFromHTML, args, funcdic);
	}
}
