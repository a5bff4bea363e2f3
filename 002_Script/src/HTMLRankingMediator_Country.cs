/*
 * Serves the country-versus-country battle ranking to the HTML page as a single all-region,
 * top-ordered, no-span list for the latest or previous turn. Both turn keys map to one fetch
 * handler. Its result goes to an overridden send that builds the page payload itself: up to 100
 * country rows, a flag on the row matching this.countryId, and scores shown as percentages.
 * Subclasses can change the response key through getRankHashName and the score format through
 * calcScoreStr.
 */
using System.Collections;
using System.Collections.Generic;

public class HTMLRankingMediator_Country : HTMLRankingMediator
{
	protected override void getDistributeMsgCore (Hashtable hash)
	{
		AppWrapper.ExternalCall ("reseiveMessage", getMessageJson (hash, "battle_country"));
	}

	void Start ()
	{
		categoryName	= "Country";
		callHTMLName	= "score";
		// Scores are shown as percentages, computed in calcScoreStr. Friend data is switched off
		// for this category.
		unitName		= "percent";
		bUseFriend		= false;
	}

	public void register (HTMLRanking.Callback callback)
	{
		// Fixes the only key combination this mediator has handlers for.
		register (HTMLRanking.Region.All, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan, callback);
	}

	protected override string getCaptionImageName ()
	{
		return "img/battle_country_country_nospan.png";
	}

	protected override void getCurRank (WebApiClient client, HTMLRanking.Turn turn, RankCallback callback)
	{
		// This endpoint takes no rank range. The player's country rank is read from myRecord, with
		// -1 as the fallback.
		client.getRankingOfCountriesInBattle (convToTurnStr (turn), (result) => {
			Hashtable myHash	= result as Hashtable;
			callback (HashAccessFuncs.getInt (myHash, "myRecord", "rank", -1));
		});
	}

	void getRankingOfCountriesInBattle (WebApiClient client, Hashtable args)
	{
		Hashtable localHash	= args;
		HTMLRanking.Turn turn	= (HTMLRanking.Turn)args ["turn"];

		client.getRankingOfCountriesInBattle (convToTurnStr (turn), (result) => {
				send (result, args);
		});
	}

	/// <summary>
	/// Key of the per-country table inside the server result. send uses it both for commonOutput
	/// and for extracting the rows.
	/// </summary>
	protected virtual string getRankHashName ()
	{
		return "countries";
	}

	protected override void requestRankingInChild (string strFromHTML)
	{
		Hashtable args	= new Hashtable ();

		Dictionary<string, Functor> funcdic	= new Dictionary<string, Functor> ();
		funcdic.Add (toStr (HTMLRanking.Region.All,
			HTMLRanking.Order.Top, 
			HTMLRanking.Span.noSpan, 
			HTMLRanking.Turn.Latest),
			new Functor (args, getRankingOfCountriesInBattle));
		funcdic.Add (toStr (HTMLRanking.Region.All, 
			HTMLRanking.Order.Top, 
			HTMLRanking.Span.noSpan, 
			HTMLRanking.Turn.Pre),
			new Functor (args, getRankingOfCountriesInBattle));

		requestRankingCore (strFromHTML, args, funcdic);
	}
	
	protected override void send (object result, Hashtable inHash)
	{
		Hashtable ret	= new Hashtable ();
		// When commonOutput returns false, send stops and outputs nothing itself.
		if (!commonOutput (result, ref ret, getRankHashName (), inHash))
		{
			return;
		}

		// The result must be a Hashtable that holds a getRankHashName() sub-table; otherwise
		// setError is called and nothing is sent.
		Hashtable rankHash_	= result as Hashtable;
		if (rankHash_ == null)
		{
			setError ();
			return;
		}

		Hashtable rankHash		= HashAccessFuncs.getHash (rankHash_, getRankHashName ());
		if (rankHash == null)
		{
			setError ();
			return;
		}
		CountrySettingAccessor countryAccessor	= Singleton<CountrySettingAccessor>.Instance;
		TurfWarBattleFieldCatalogTableAccessor turfWarAccessor	= Singleton<TurfWarBattleFieldCatalogTableAccessor>.Instance;

		ret ["captionFileName"]	= getCaptionImageName ();
		ret ["hiddenEntry"]	= 1;

		string myCountryId		= Singleton<UserStatus>.Instance.Entry.country_;
		int countryCount		= 0;
		// Rows are looked up by string index "0" to "99", so at most 100 countries are output.
		// Missing or empty rows are skipped but the rest keep their original key: if only rows 0,
		// 1 and 3 exist, the output has keys "0", "1" and "3", and size is 3.
		for (int i = 0, count = 100; i < count; i++)
		{
			Hashtable curRankHash	= HashAccessFuncs.getHash (rankHash, i.ToString ());
			if (curRankHash == null || curRankHash.Count == 0)
			{
				continue;
			}
			string countryId		= HashAccessFuncs.getStr (curRankHash, "countryId");
			Hashtable hash		= new Hashtable ();

			hash ["rank"]		= HashAccessFuncs.getInt (curRankHash, "rank");
			hash ["score"]		= calcScoreStr (curRankHash);

			hash ["username"]	= countryAccessor.getDoubleCountryNameMessage (countryId);
			hash ["myrank"]		= 0;
			hash ["invaride"]	= 0;

			// The row for this mediator's countryId is flagged and also stored under
			// ret["myrank"], so one Hashtable object sits in both places.
			if (countryId == this.countryId)
			{
				hash ["invaride"]	= 1;
				hash ["myrank"]		= 1;
				hash ["username"]	= countryAccessor.getDoubleCountryNameMessage (countryId);
				ret ["myrank"]		= hash;
			}

			ret [i.ToString ()]	= hash;
			countryCount ++;
		}
		ret ["size"]		= countryCount;
		ret ["countryRanking"] = 1;
		AppWrapper.ExternalCall ("reseiveMessage", MiniJSON.JsonEncode (ret));
	}

	/// <summary>
	/// Calcs the score string.
	/// 
	/// Override this for specified the score provided.
	/// 
	/// </summary>
	/// <returns>The score string.</returns>
	protected virtual string calcScoreStr (Hashtable rankHash)
	{
		// Scales the fraction by 100 and formats it with two decimals in the current culture, so
		// 0.1234 becomes "12.34".
		return (((HashAccessFuncs.getFloat (rankHash, "score")) * 100).ToString ("F2"));
	}

}
