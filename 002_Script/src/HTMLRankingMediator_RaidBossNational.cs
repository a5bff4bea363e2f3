/*
 * Serves the national raid boss ranking through getRankersInRaidBossNational. That call takes no
 * group name, and outgoing messages are tagged with the fixed name raidBossNational.
 * requestRankingInChild maps Top and Around under both the Latest and Pre turns to two fetch
 * methods. Around first gets the player's rank, stores it as aroundRank, then computes the range.
 * The caption image name is built from the inherited order value.
 */
using System.Collections;
using System.Collections.Generic;

public class HTMLRankingMediator_RaidBossNational : HTMLRankingMediator
{
    protected override void getDistributeMsgCore(Hashtable hash)
    {
        AppWrapper.ExternalCall("reseiveMessage", getMessageJson(hash, "raidBossNational"));
    }

    protected override string getCaptionImageName()
    {
        // Boxed enum keys compare by value, so lookups with the order field match these entries.
        // An order value not in the table would return null, which concatenates as an empty
        // string.
        Hashtable order2str = new Hashtable() { 		
            {HTMLRanking.Order.Top, "top"},
            {HTMLRanking.Order.Around, "around"},
        };

        // For example, Order.Around gives img/raidboss_ + country_ + around + _nospan.png, which
        // is img/raidboss_country_around_nospan.png.
        return imageNameHeader + "country_" + order2str[order] + "_nospan.png";
    }

    void Start()
    {
        categoryName = "RaidBoss";
        callHTMLName = "score";
        imageNameHeader = "img/raidboss_";
        unitName = "pt";
        callRankingFuncNameInHTML = "getRank_Score_With_Country";
    }

    /// <summary>
    /// Both rank bounds are 0. Only myRecord.rank is read, with -1 as the fallback.
    /// </summary>
    protected override void getCurRank(WebApiClient client, HTMLRanking.Turn turn, RankCallback callback)
    {
        // 現在の順位を取得する
        client.getRankersInRaidBossNational(convToTurnStr(turn), 0, 0, delegate(object result) {
            Hashtable res = result as Hashtable;
            callback(HashAccessFuncs.getInt(res, "myRecord", "rank", -1));
        });
    }

    void getTopRankersInRaidBoss(WebApiClient client, Hashtable args)
    {
        Hashtable localHash = args;

        // "turn" must already be in args as an integer, or the unboxing cast throws.
        HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];

        int topRank = 0;
        int endRank = 0;

        // The bounds start at 0 and are filled by calcRankRange from args before the fetch.
        calcRankRange(ref topRank, ref endRank, args);

        client.getRankersInRaidBossNational( convToTurnStr(turn), topRank, endRank, delegate(object result) {
            send(result, args);
        });
    }

    void getAroundRankersInRaidBoss(WebApiClient client, Hashtable args)
    {
        Hashtable localHash = args;

        HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];

        int topRank = 0;
        int endRank = 0;

        // The range depends on the player's rank, so the range fetch is nested inside this
        // callback.
        getCurRank(client, turn, delegate(int myRank) {
            if( myRank != -1) {
                // localHash is the args table itself, so the aroundRank written here also reaches
                // send. With -1, the earlier value is kept.
                localHash["aroundRank"] = myRank;
            }

            calcRankRange(ref topRank, ref endRank, localHash);

            client.getRankersInRaidBossNational( convToTurnStr(turn), topRank, endRank, delegate(object result) {
                send(result, args);
            } );
        } );
    }

    protected override void requestRankingInChild(string strFromHTML)
    {
        Hashtable args = new Hashtable();        

        // All four entries share the one args table. Latest and Pre reuse the same methods, and
        // the turn is read from args.
        Dictionary<string, Functor> funcMap = new Dictionary<string, Functor>() { 
            {
                toStr(HTMLRanking.Region.All, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan,HTMLRanking.Turn.Latest), 
                new Functor(args, getTopRankersInRaidBoss)
            },
            {
                toStr(HTMLRanking.Region.All, HTMLRanking.Order.Around, HTMLRanking.Span.noSpan,HTMLRanking.Turn.Latest), 
                new Functor(args, getAroundRankersInRaidBoss)
            },		
            {
                toStr(HTMLRanking.Region.All, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan,HTMLRanking.Turn.Pre), 
                new Functor(args, getTopRankersInRaidBoss)
            },
            {
                toStr(HTMLRanking.Region.All, HTMLRanking.Order.Around, HTMLRanking.Span.noSpan,HTMLRanking.Turn.Pre), 
                new Functor(args, getAroundRankersInRaidBoss)
            },

        };
    
        requestRankingCore(strFromHTML, args, funcMap);
    }

}
