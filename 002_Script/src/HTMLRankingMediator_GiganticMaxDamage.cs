/*
 * Serves the gigantic raid boss maximum-damage ranking to the HTML page, with no span and an empty
 * unit, for the latest or previous turn. requestRankingInChild registers two handlers under
 * Prefecture keys for both turns. The top handler fetches the rank range computed from args. The
 * around-me handler first looks up the player's rank, stores it in args as aroundRank, and then
 * computes the range. Both pass the result, with args, to the inherited send.
 */
using System.Collections;
using System.Collections.Generic;

public class HTMLRankingMediator_GiganticMaxDamage : HTMLRankingMediator
{
	protected override void getDistributeMsgCore (Hashtable hash)
	{
		AppWrapper.ExternalCall ("reseiveMessage", getMessageJson (hash, "maxDamageInGiganticRaidBoss_personal"));
	}

	void Start ()
	{
		categoryName		= "GiganticRaidBossMaxDamage";
		callHTMLName		= "score";
		imageNameHeader		= "img/gigantic_maxdamage_";
		unitName			= string.Empty;
	}

	protected override string getCaptionImageName ()
	{
		return "img/gigantic_maxdamage.png";
	}

	public void register (HTMLRanking.Callback callback)
	{
		register (HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan, callback);
	}

	protected override void getCurRank (WebApiClient client, HTMLRanking.Turn turn, RankCallback callback)
	{
		WebApiFunc noSpanGetting	= client.getRankersOfMaxDamageInGiganticRaidBoss;

		Hashtable dic	= new Hashtable();
		// Only noSpan has an entry, so span must be noSpan; any other span leaves getting null.
		dic.Add (HTMLRanking.Span.noSpan, noSpanGetting);
		WebApiFunc getting		= dic  [span]  as WebApiFunc;

		// A 0..0 range is requested because only myRecord.rank is read, with -1 as the not-ranked
		// fallback.
		getting (convToTurnStr (turn), 0, 0, (result) => {
			Hashtable myHash	= result as Hashtable;
			callback (HashAccessFuncs.getInt (myHash, "myRecord", "rank", -1));
		});
	}

	void getTopRankersOfMaxDamageInGiganticRaidBoss (WebApiClient client, Hashtable args)
	{
		Hashtable localHash	= args;
		// args must already hold a boxed HTMLRanking.Turn under "turn", or this cast throws.
		HTMLRanking.Turn turn	= (HTMLRanking.Turn)args ["turn"];
		int topRank			= 0;
		int endRank			= 0;

		calcRankRange (ref topRank, ref endRank, args);
		client.getRankersOfMaxDamageInGiganticRaidBoss (convToTurnStr (turn), topRank, endRank, (result) => {
				send (result, args);
		});
	}
	void getAroundRankersInMaxDamageGiganticRaidBoss (WebApiClient client, Hashtable args)
	{
		// localHash is args itself, so the aroundRank stored in the callback is what calcRankRange
		// and send receive.
		Hashtable localHash	= args;
		HTMLRanking.Turn turn	= (HTMLRanking.Turn)args ["turn"];
		int topRank			= 0;
		int endRank			= 0;

		// The range is computed inside this callback so that calcRankRange sees the aroundRank
		// just stored. With rank -1, aroundRank is not written and args keeps its earlier value.
		getCurRank (client, turn, (myRank) => {
			if (myRank != -1)
			{
				localHash ["aroundRank"]	= myRank;
			}
			calcRankRange (ref topRank, ref endRank, localHash);
			client.getRankersOfMaxDamageInGiganticRaidBoss (convToTurnStr (turn), topRank, endRank, (result) => {
				send (result, args);
			});
		});
	}

	protected override void requestRankingInChild (string strFromHTML)
	{
		Hashtable args	= new Hashtable ();

		Dictionary<string, Functor> funcdic	= new Dictionary<string, Functor> ();

		// Latest and Pre keys share handlers; the turn reaches the server only through
		// args["turn"].
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Top,
			HTMLRanking.Span.noSpan, 
			HTMLRanking.Turn.Latest),
			new Functor (args, getTopRankersOfMaxDamageInGiganticRaidBoss));
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Around, 
			HTMLRanking.Span.noSpan, 
			HTMLRanking.Turn.Latest),
			new Functor (args, getAroundRankersInMaxDamageGiganticRaidBoss));
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Top,
			HTMLRanking.Span.noSpan, 
			HTMLRanking.Turn.Pre),
			new Functor (args, getTopRankersOfMaxDamageInGiganticRaidBoss));
		funcdic.Add (toStr (HTMLRanking.Region.Prefecture,
			HTMLRanking.Order.Around, 
			HTMLRanking.Span.noSpan, 
			HTMLRanking.Turn.Pre),
			new Functor (args, getAroundRankersInMaxDamageGiganticRaidBoss));


		requestRankingCore (strFromHTML, args, funcdic);
	}
}
