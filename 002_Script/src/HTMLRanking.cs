/*
 * Opens an HTML ranking view and attaches the right mediator component to it. Each callHTML_
 * method creates a GameObject with an HTMLOpener and hands it a callback. Only when the opener
 * runs that callback does the method create a GameObject named __HTMLRankingMediatorObject__, add
 * the requested mediator type to it, register the caller's parameters and Callback with it, and
 * pass it the static debug flag. close() undoes this by destroying the object with that shared
 * name and calling the external closeFrame function. Every mediator must therefore live on an
 * object with exactly that name.
 */
using UnityEngine;

public class HTMLRanking
{
	/// <summary>
	/// Passed unchanged to each mediator's register. The national mediator classes in the other
	/// files put only Region.All keys in their dispatch tables.
	/// </summary>
	public enum Region
	{
		All,
		Prefecture,
	}

	/// <summary>
	/// Top asks for a range starting from the top. In the national mediators, Around first fetches
	/// the player's own rank, stores it as aroundRank, and only then computes the range to fetch.
	/// </summary>
	public enum Order
	{
		Top,
		Around,
	}

	/// <summary>
	/// The national mediators key their dispatch tables only with noSpan. The others are forwarded
	/// to mediators that take a Span.
	/// </summary>
	public enum Span
	{
		noSpan,
		daily,
		weekly,
		monthly,
	}

	/// <summary>
	/// noteam is the value the two-argument callHTML_Strategy overload fills in when the caller
	/// gives no team.
	/// </summary>
	public enum Team
	{
		east,
		west,
		all,
		noteam,
	}

    public enum Strategy
    {
        Attack,
        Supply,
        Castellation,
    }
	
	/// <summary>
	/// The national mediators read this from args["turn"] as an int and map Latest and Pre to the
	/// same fetch methods. The turn reaches the server only as the string from convToTurnStr.
	/// </summary>
	public enum Turn
	{
		Latest,
		Pre
	}
	
    /// <summary>
    /// Nothing in this class invokes it. It is handed unchanged to the mediator's register inside
    /// the opener callback.
    /// </summary>
    public delegate void Callback(bool isError);

    public enum Siege
    {
        Attacker,
        Defender,
        Both
    };
	
	// デバッグ用
	static bool bDebug = false;
	
	/// <summary>
	/// GameObject.Find returns at most one active object. If several callHTML_ calls have each
	/// created an object with this name, one close() removes only one of them. The external
	/// closeFrame call is made even when no mediator object is found.
	/// </summary>
	public static void close()
	{
		GameObject med = GameObject.Find("__HTMLRankingMediatorObject__");
		if(med != null){
			GameObject.Destroy(med);
		}
		AppWrapper.ExternalCall("closeFrame", "");
	}
	
    // デバッグモード設定
    public static void setDebugMode(bool isDebug)
	{
		// The opener callbacks read bDebug when they run, not when callHTML_ is called. A change
		// made after a callHTML_ call but before the opener fires its callback therefore still
		// reaches that mediator.
		bDebug = isDebug;
	}
	
    public static bool getDebugMode()
	{
		return bDebug;
	}
	
    // とりあえず何かをWebViewに表示する
    public static void callHTML_Debug(Callback callback)
	{
        // A new opener object is created on every call. Nothing here keeps a reference to it or
        // destroys it.
        HTMLOpener opener = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
        // Mediator creation is deferred into this callback. If the opener never invokes it, no
        // mediator exists and callback is never handed to anything.
        opener.setCallback(() => {
            GameObject mediatorObject = new GameObject("__HTMLRankingMediatorObject__");
            HTMLRankingMediator_Debug medi = mediatorObject.AddComponent<HTMLRankingMediator_Debug>();
            // The debug view uses the fixed combination Prefecture, Top, noSpan rather than
            // caller-supplied values.
            medi.register(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan, callback);
            medi.setDebug(bDebug);
        });
	}
	
    // 戦局ランキング取得
    public static void callHTML_Tenka(string battlefieldid, Team team, Order order, Span span, Callback callback)
	{
        HTMLOpener opener = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
        opener.setCallback(() => {
            GameObject mediatorObject = new GameObject("__HTMLRankingMediatorObject__");
            HTMLRankingMediator_Tenka medi = mediatorObject.AddComponent<HTMLRankingMediator_Tenka>();
            // The battlefield id and team go to register first, ahead of order and span. This
            // mediator takes no Region.
            medi.register(battlefieldid, team, order, span, callback);
            medi.setDebug(bDebug);
        });
        
	}
	
    // 戦国ランキング
    public static void callHTML_Country(Callback callback)
	{
        HTMLOpener opener = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
        opener.setCallback(() => {
            GameObject mediatorObject = new GameObject("__HTMLRankingMediatorObject__");
            HTMLRankingMediator_Country medi = mediatorObject.AddComponent<HTMLRankingMediator_Country>();
            // This mediator is registered with the callback alone: no region, order or span.
            medi.register(callback);
            medi.setDebug(bDebug);
        });
	}

    // 戦功ランキング
    public static void callHTML_Battle(Region region, Order order, Span span, Callback callback)
	{
        HTMLOpener opener = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
        opener.setCallback(() => {
            GameObject mediatorObject = new GameObject("__HTMLRankingMediatorObject__");
            HTMLRankingMediator_Battle medi = mediatorObject.AddComponent<HTMLRankingMediator_Battle>();
            medi.register(region, order, span, callback);
            medi.setDebug(bDebug);
        });
	}
	
    // 刻闘宴点ランキング
    public static void callHTML_RaidBoss(Region region, Order order, Span span, Callback callback)
	{
        HTMLOpener opener = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
        opener.setCallback(() => {
            GameObject mediatorObject = new GameObject("__HTMLRankingMediatorObject__");
            HTMLRankingMediator_RaidBoss medi = mediatorObject.AddComponent<HTMLRankingMediator_RaidBoss>();
            medi.register(region, order, span, callback);
            medi.setDebug(bDebug);
        });
	}

    // 全国刻闘宴点ランキング
    public static void callHTML_RaidBossNational(Region region, Order order, Span span, Callback callback)
    {
        HTMLOpener opener = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
        opener.setCallback(() => {
            GameObject mediatorObject = new GameObject("__HTMLRankingMediatorObject__");
            // Uses a dedicated mediator class rather than the generic callHTML_NationalRanking<T>.
            // That class sends the fixed group name raidBossNational in its messages.
            HTMLRankingMediator_RaidBossNational medi = mediatorObject.AddComponent<HTMLRankingMediator_RaidBossNational>();
            medi.register(region, order, span, callback);
            medi.setDebug(bDebug);
        });
    }

    // 全国系ランキング取得
    public static void callHTML_NationalRanking<T>(Region region, Order order, Span span, Callback callback) where T : HTMLRankingMediator
    {
        // The HTMLRankingMediator constraint lets register(region, order, span, callback) and
        // setDebug be called on T. Any mediator derived from it can be opened here, including
        // HTMLRankingMediator_DedicationNational or HTMLRankingMediator_BrawnNationalWeekly. Those
        // classes dispatch only Region.All with noSpan.
        HTMLOpener opener = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
        opener.setCallback(() => {
            GameObject mediatorObject = new  GameObject("__HTMLRankingMediatorObject__");
            T medi = mediatorObject.AddComponent<T>();
            medi.register(region, order, span, callback);
            medi.setDebug(bDebug);
        });
    }

    // 国高ランキング
    public static void callHTML_Kokudaka(Region region, Order order, Span span, Callback callback)
    {
        HTMLOpener opener = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
        opener.setCallback(() => {
            GameObject mediatorObject = new GameObject("__HTMLRankingMediatorObject__");
            HTMLRankingMediator_Kokudaka medi = mediatorObject.AddComponent<HTMLRankingMediator_Kokudaka>();
            medi.register(region, order, span, callback);
            medi.setDebug(bDebug);
        });
    }
    // 大戦果ランキング
    public static void callHTML_Saga(Region region, Order order, Span span, Callback callback)
    {
        HTMLOpener opener = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
        opener.setCallback(() => {
            GameObject mediatorObject = new GameObject("__HTMLRankingMediatorObject__");
            HTMLRankingMediator_Saga medi = mediatorObject.AddComponent<HTMLRankingMediator_Saga>();
            medi.register(region, order, span, callback);
            medi.setDebug(bDebug);
        });
    }

    // 配達貢献ランキング
    public static void callHTML_Delivery(Region region, Order order, Span span, Callback callback)
    {
        HTMLOpener opener = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
        opener.setCallback(() => {
            GameObject mediatorObject = new GameObject("__HTMLRankingMediatorObject__");
            HTMLRankingMediator_Delivery medi = mediatorObject.AddComponent<HTMLRankingMediator_Delivery>();
            medi.register(region, order, span, callback);
            medi.setDebug(bDebug);
        });
    }

    // 幻夢stepランキング
    public static void callHTML_GenmuStep(Region region, Order order, Span span, Callback callback)
    {
        HTMLOpener opener = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
        opener.setCallback(() => {
            GameObject mediatorObject = new GameObject("__HTMLRankingMediatorObject__");
            HTMLRankingMediator_GenmuStep medi = mediatorObject.AddComponent<HTMLRankingMediator_GenmuStep>();
            medi.register(region, order, span, callback);
            medi.setDebug(bDebug);
        });
    }

	// 国力ランキング取得
	public static void callHTML_NationalPower(Callback callback)
	{
        HTMLOpener opener = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
        opener.setCallback(() => {
            GameObject mediatorObject = new GameObject("__HTMLRankingMediatorObject__");
            HTMLRankingMediator_NationalPower medi = mediatorObject.AddComponent<HTMLRankingMediator_NationalPower>();
            medi.register(callback);
            medi.setDebug(bDebug);
        });
	}
	
    // 都城攻略ランキング
    public static void callHTML_Siege(Siege siege, Callback callback)
	{
        HTMLOpener opener = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
        opener.setCallback(() => {
            GameObject mediatorObject = new GameObject("__HTMLRankingMediatorObject__");
            HTMLRankingMediator_Siege medi = mediatorObject.AddComponent<HTMLRankingMediator_Siege>();
            medi.register(siege, callback);
            medi.setDebug(bDebug);
        });
	}

    public static void callHTML_Strategy(Strategy category, Callback callback)
    {
        // Same as the three-argument overload with Team.noteam filled in.
        callHTML_Strategy(category, Team.noteam, callback);
    }
    // 戦略ランキング
    public static void callHTML_Strategy(Strategy category, Team team, Callback callback)
    {
        HTMLOpener opener = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
        opener.setCallback(() => {
            GameObject mediatorObject = new GameObject("__HTMLRankingMediatorObject__");
            HTMLRankingMediator_Strategy medi = mediatorObject.AddComponent<HTMLRankingMediator_Strategy>();
            // Registers an empty battlefield string. The four-argument overload below is identical
            // except that it forwards the caller's battlefield.
            medi.register("", category, team, callback);
            medi.setDebug(bDebug);
        });
    }
    // 戦略ランキング
    public static void callHTML_Strategy(string battlefield, Strategy category, Team team, Callback callback)
    {
        HTMLOpener opener = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
        opener.setCallback(() => {
            GameObject mediatorObject = new GameObject("__HTMLRankingMediatorObject__");
            HTMLRankingMediator_Strategy medi = mediatorObject.AddComponent<HTMLRankingMediator_Strategy>();
            // Forwards the battlefield unchanged, so an empty string here behaves the same as the
            // three-argument overload.
            medi.register(battlefield, category, team, callback);
            medi.setDebug(bDebug);
        });
    }

    // フレンドプロフィールのテスト用
    public static void callTestFriendProfile()
	{
		// Unlike the callHTML_ methods, this skips HTMLOpener. The mediator exists immediately, is
		// never registered and never gets the debug flag. close() will still find it by its name.
		GameObject mediatorObject = new  GameObject("__HTMLRankingMediatorObject__");
		HTMLRankingMediator_Battle medi = mediatorObject.AddComponent<HTMLRankingMediator_Battle>();
		// Calls getFriendProfile directly with a fixed comma-separated test string instead of one
		// coming from the HTML side.
		medi.getFriendProfile("dummy,debug302");
	}
	
    // フレンドマップのテスト用
    public static void callTestFriendMap()
	{
		GameObject mediatorObject = new  GameObject("__HTMLRankingMediatorObject__");
		HTMLRankingMediator_Battle medi = mediatorObject.AddComponent<HTMLRankingMediator_Battle>();
		// Calls the mediator's closeFrame directly with a fixed comma-separated test string, so no
		// HTML view is involved.
		medi.closeFrame("requestFriendMap,debug302");
	}
	
    // 戦略数ランキング取得
    public static void callHTML_StrategyRate(Callback callback)
    {
        HTMLOpener opener = new GameObject( "HTMLOpener").AddComponent<HTMLOpener>();
        opener.setCallback(() => {
            GameObject mediatorObject = new GameObject("__HTMLRankingMediatorObject__");
            HTMLRankingMediator_StrategyRate medi = mediatorObject.AddComponent<HTMLRankingMediator_StrategyRate>();
            medi.register(callback);
            medi.setDebug(bDebug);
        });
    }
    //国家武力ランキング
    public static void callHTML_GiganticPoint(Callback callback)
    {
        HTMLOpener opener = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
        opener.setCallback(() => {
            GameObject mediatorObject = new GameObject("__HTMLRankingMediatorObject__");
            HTMLRankingMediator_GiganticPoint medi = mediatorObject.AddComponent<HTMLRankingMediator_GiganticPoint>();
            medi.register(callback);
            medi.setDebug(bDebug);
        });
    }

    //国家総達成ランキング
    public static void callHTML_GiganticMaxDamage(Callback callback)
    {
        HTMLOpener opener = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
        opener.setCallback(() => {
            GameObject mediatorObject = new GameObject("__HTMLRankingMediatorObject__");
            HTMLRankingMediator_GiganticMaxDamage medi = mediatorObject.AddComponent<HTMLRankingMediator_GiganticMaxDamage>();
            medi.register(callback);
            medi.setDebug(bDebug);
        });
    }

    //刻闘宴貢献度ランキング
    public static void callHTML_GiganticContribute(Callback callback)
    {
        HTMLOpener opener = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
        opener.setCallback(() => {
            GameObject mediatorObject = new GameObject("__HTMLRankingMediatorObject__");
            // The contribution ranking is served by the GiganticRaidBoss mediator with the fixed
            // combination Prefecture, Top, noSpan.
            HTMLRankingMediator_GiganticRaidBoss medi = mediatorObject.AddComponent<HTMLRankingMediator_GiganticRaidBoss>();
            medi.register(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan, callback);
            medi.setDebug(bDebug);
        });
    }
}
