/*
 * Weekly counterpart of the national ranking mediator. It follows the same flow: a four-entry
 * dispatch table for Top and Around under Latest and Pre, direct range fetches for Top, and a
 * fetch of the player's own rank before the range for Around. Every server call goes through
 * getWeeklyRankersInNationalRanking instead, which takes an extra 0 as its third argument, ahead
 * of the rank bounds. Subclasses change only the Start settings, including rankingGroup_, which is
 * used both in the calls and when tagging distributed messages.
 */
using System.Collections;
using System.Collections.Generic;

class HTMLRankingMediator_WeeklyNationalRanking : HTMLRankingMediator
{
    /// <summary>
    /// Sent to the server and placed in the message JSON. Subclasses replace it in their own Start.
    /// </summary>
    protected string rankingGroup_ = "dedicationNational";

    protected override void getDistributeMsgCore(Hashtable hash)
    {
        AppWrapper.ExternalCall("reseiveMessage", getMessageJson(hash, rankingGroup_));
    }

    /// <summary>
    /// Runs only on a bare instance of this class, since each subclass declares its own Start. Its
    /// header ends with an underscore, so the caption becomes img/dedication_national_.png.
    /// </summary>
    void Start()
    {
        categoryName = "Dedication";
        callHTMLName = "score";
        imageNameHeader = "img/dedication_national_";
        rankingGroup_ = "dedicationNational";
        unitName = "pt";
        callRankingFuncNameInHTML = "getRank_Score_With_Country";
    }

    protected override string getCaptionImageName()
    {
        return imageNameHeader + ".png";
    }

    /// <summary>
    /// Calls with the extra third argument 0 and both rank bounds 0, then reads only myRecord.rank,
    /// falling back to -1.
    /// </summary>
    protected override void getCurRank(WebApiClient client, HTMLRanking.Turn turn, RankCallback callback)
    {
        // 現在の順位を取得する
        client.getWeeklyRankersInNationalRanking(rankingGroup_, convToTurnStr(turn), 0, 0, 0, delegate(object result) {
            Hashtable res = result as Hashtable;

            callback(HashAccessFuncs.getInt(res, "myRecord", "rank", -1));
        });
    }

    void getTopRankersInNationalRanking(WebApiClient client, Hashtable args)
    {
        Hashtable localHash = args;

        // "turn" must already be in args as an integer, or this unboxing cast throws.
        HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];

        int topRank = 0;
        int endRank = 0;

        // topRank and endRank start at 0 and are filled by calcRankRange from args before the
        // weekly fetch.
        calcRankRange(ref topRank, ref endRank, args);

        client.getWeeklyRankersInNationalRanking(rankingGroup_, convToTurnStr(turn), 0, topRank, endRank, delegate(object result) {
            send(result, args);
        });
    }

    void getAroundRankersInNationalRanking(WebApiClient client, Hashtable args)
    {
        Hashtable localHash = args;

        HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];

        int topRank = 0;
        int endRank = 0;

        // The own-rank lookup must finish before the range exists, so the range fetch runs inside
        // its callback.
        getCurRank(client, turn, delegate(int myRank)
        {
            // When the rank is -1, aroundRank keeps its earlier value, and the range is computed
            // from that.
            if (myRank != -1)
            {
                // localHash and args are one object, so send sees this aroundRank too.
                localHash["aroundRank"] = myRank;
            }

            calcRankRange(ref topRank, ref endRank, localHash);

            // The call has the same shape as the Top fetch: the extra 0 comes before the computed
            // bounds.
            client.getWeeklyRankersInNationalRanking(rankingGroup_, convToTurnStr(turn), 0, topRank, endRank, delegate(object result)
            {
            send(result, args);
            } );
        } );
    }

    protected override void requestRankingInChild(string strFromHTML)
    {
        Hashtable args = new Hashtable();

        // Latest and Pre share the same two methods. The turn travels in the shared args table,
        // not in the choice of method.
        Dictionary<string, Functor> funcMap = new Dictionary<string, Functor>() {
            {
                toStr(HTMLRanking.Region.All, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Latest),
                new Functor(args, getTopRankersInNationalRanking)
            },
            {
                toStr(HTMLRanking.Region.All, HTMLRanking.Order.Around, HTMLRanking.Span.noSpan, HTMLRanking.Turn.Latest),
                new Functor(args, getAroundRankersInNationalRanking)
            },        
            {
                toStr(HTMLRanking.Region.All, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan,HTMLRanking.Turn.Pre), 
                new Functor(args, getTopRankersInNationalRanking)
            },
            {
                toStr(HTMLRanking.Region.All, HTMLRanking.Order.Around, HTMLRanking.Span.noSpan,HTMLRanking.Turn.Pre), 
                new Functor(args, getAroundRankersInNationalRanking)
            },

        };

        requestRankingCore(strFromHTML, args, funcMap);

    }

}

class HTMLRankingMediator_RaidBossNationalWeekly : HTMLRankingMediator_WeeklyNationalRanking
{
    /// <summary>
    /// Weekly raid boss ranking under group raidBossNational. The non-weekly raid boss view uses
    /// HTMLRankingMediator_RaidBossNational instead of a subclass of the non-weekly national
    /// mediator.
    /// </summary>
    void Start()
    {
        categoryName = "RaidBoss";
        callHTMLName = "score";
        imageNameHeader = "img/raidboss_national_weekly";
        rankingGroup_ = "raidBossNational";
        unitName = "pt";
        callRankingFuncNameInHTML = "getRank_Score_With_Country";
    }
}

class HTMLRankingMediator_DedicationNationalWeekly : HTMLRankingMediator_WeeklyNationalRanking
{
    void Start()
    {
        categoryName = "Dedication";
        callHTMLName = "score";
        imageNameHeader = "img/dedication_national_weekly";
        rankingGroup_ = "dedicationNational";
        unitName = "pt";
        callRankingFuncNameInHTML = "getRank_Score_With_Country";
    }
}

class HTMLRankingMediator_BrawnNationalWeekly : HTMLRankingMediator_WeeklyNationalRanking
{
    void Start()
    {
        // Group brawnNational, with no unit suffix on scores.
        categoryName = "Brawn";
        callHTMLName = "score";
        imageNameHeader = "img/brawn_national_weekly";
        rankingGroup_ = "brawnNational";
        unitName = "";
        callRankingFuncNameInHTML = "getRank_Score_With_Country";
    }
}

class HTMLRankingMediator_RandomQuestNationalWeekly : HTMLRankingMediator_WeeklyNationalRanking
{
    void Start()
    {
        // Group randomQuestNational, with caption img/random_quest_national_weekly.png.
        categoryName = "RandomQuest";
        callHTMLName = "score";
        imageNameHeader = "img/random_quest_national_weekly";
        rankingGroup_ = "randomQuestNational";
        unitName = "";
        callRankingFuncNameInHTML = "getRank_Score_With_Country";
    }
}

class HTMLRankingMediator_GiganticRaidBossBrawnNationalWeekly : HTMLRankingMediator_WeeklyNationalRanking
{
    void Start()
    {
        // Group giganticRaidbossBrawnNational, with no unit suffix.
        categoryName = "GiganticRaidBossBrawn";
        callHTMLName = "score";
        imageNameHeader = "img/gigantic_brawn_national_weekly";
        rankingGroup_ = "giganticRaidbossBrawnNational";
        unitName = "";
        callRankingFuncNameInHTML = "getRank_Score_With_Country";
    }
}
