/*
 * Serves national rankings whose server group name is held in rankingGroup_. Thin subclasses only
 * change the settings made in Start. requestRankingInChild builds a four-entry table keyed by
 * toStr for Region.All and noSpan, covering Top and Around under both Latest and Pre, and passes
 * it with the request string to requestRankingCore. Top entries compute a rank range and fetch it
 * at once. Around entries first look up the player's own rank, record it as aroundRank, and only
 * then compute and fetch the range. Results return through send, and distributed messages are
 * tagged with the same rankingGroup_.
 */
using System.Collections;
using System.Collections.Generic;

class HTMLRankingMediator_NationalRanking : HTMLRankingMediator
{
    /// <summary>
    /// Used in every server call and in the message JSON. A subclass whose Start does not set it
    /// keeps dedicationNational.
    /// </summary>
    protected string rankingGroup_ = "dedicationNational";

    protected override void getDistributeMsgCore(Hashtable hash)
    {
        AppWrapper.ExternalCall("reseiveMessage", getMessageJson(hash, rankingGroup_));
    }

    /// <summary>
    /// Each subclass declares its own private Start, so Unity runs the subclass version on those
    /// components. This one runs only for a bare HTMLRankingMediator_NationalRanking. Its header
    /// ends with an underscore, giving the caption img/dedication_national_.png.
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
    /// Both rank bounds are 0. From the response only myRecord.rank is read, with -1 as the
    /// fallback when it cannot be read.
    /// </summary>
    protected override void getCurRank(WebApiClient client, HTMLRanking.Turn turn, RankCallback callback)
    {
        // 現在の順位を取得する
        client.getRankersInNationalRanking(rankingGroup_, convToTurnStr(turn), 0, 0, delegate(object result) {
            Hashtable res = result as Hashtable;

            callback(HashAccessFuncs.getInt(res, "myRecord", "rank", -1));
        });
    }

    void getTopRankersInNationalRanking(WebApiClient client, Hashtable args)
    {
        Hashtable localHash = args;

        // "turn" must already be in args as an integer. If the key is missing, the lookup yields
        // null and this unboxing cast throws.
        HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];

        int topRank = 0;
        int endRank = 0;

        // Both bounds start at 0 and are filled by calcRankRange from what args holds.
        calcRankRange(ref topRank, ref endRank, args);

        client.getRankersInNationalRanking( rankingGroup_, convToTurnStr(turn), topRank, endRank, delegate(object result) {
            send(result, args);
        } );
    }

    void getAroundRankersInNationalRanking(WebApiClient client, Hashtable args)
    {
        Hashtable localHash = args;

        HTMLRanking.Turn turn = (HTMLRanking.Turn)(int)args["turn"];

        int topRank = 0;
        int endRank = 0;

        // The range cannot be computed until the player's own rank arrives, so the range fetch is
        // nested inside this callback.
        getCurRank(client, turn, delegate(int myRank) {
            // With -1 (no rank found), aroundRank is left as it was, and calcRankRange works from
            // whatever args already holds.
            if( myRank != -1) {
                // localHash is the same object as args, so this write is also visible to send when
                // it receives args.
                localHash["aroundRank"] = myRank;
            }

            calcRankRange(ref topRank, ref endRank, localHash);

            client.getRankersInNationalRanking( rankingGroup_, convToTurnStr(turn), topRank, endRank, delegate(object result) {
                send(result, args);
            } );
        } );
    }

    protected override void requestRankingInChild(string strFromHTML)
    {
        Hashtable args = new Hashtable();

        // The table is rebuilt on every request. All four Functors share the single args instance,
        // so whatever requestRankingCore writes there is what the chosen method reads. Latest and
        // Pre map to the same methods, and the turn is picked up from args.
        Dictionary<string, Functor> funcMap = new Dictionary<string, Functor>() { 
            {
                toStr(HTMLRanking.Region.All, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan,HTMLRanking.Turn.Latest), 
                new Functor(args, getTopRankersInNationalRanking)
            },
            {
                toStr(HTMLRanking.Region.All, HTMLRanking.Order.Around, HTMLRanking.Span.noSpan,HTMLRanking.Turn.Latest), 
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

class HTMLRankingMediator_DedicationNational : HTMLRankingMediator_NationalRanking
{
    /// <summary>
    /// Same values as the parent's Start, except the header has no trailing underscore, which gives
    /// the caption img/dedication_national.png.
    /// </summary>
    void Start()
    {
        categoryName = "Dedication";
        callHTMLName = "score";
        imageNameHeader = "img/dedication_national";
        rankingGroup_ = "dedicationNational";
        unitName = "pt";
        callRankingFuncNameInHTML = "getRank_Score_With_Country";
    }
}

class HTMLRankingMediator_BrawnNational : HTMLRankingMediator_NationalRanking
{
    void Start()
    {
        // Uses group brawnNational with an empty unit, so scores are shown without a pt suffix.
        categoryName = "Brawn";
        callHTMLName = "score";
        imageNameHeader = "img/brawn_national";
        rankingGroup_ = "brawnNational";
        unitName = "";
        callRankingFuncNameInHTML = "getRank_Score_With_Country";
    }
}

class HTMLRankingMediator_RandomQuestNational : HTMLRankingMediator_NationalRanking
{
    void Start()
    {
        // Uses group randomQuestNational, with caption img/random_quest_national.png.
        categoryName = "RandomQuest";
        callHTMLName = "score";
        imageNameHeader = "img/random_quest_national";
        rankingGroup_ = "randomQuestNational";
        unitName = "";
        callRankingFuncNameInHTML = "getRank_Score_With_Country";
    }
}

class HTMLRankingMediator_GiganticRaidBossBrawnNational : HTMLRankingMediator_NationalRanking
{
    void Start()
    {
        // Uses group giganticRaidbossBrawnNational. Note that categoryName spells RaidBoss
        // differently from the group.
        categoryName = "GiganticRaidBossBrawn";
        callHTMLName = "score";
        imageNameHeader = "img/gigantic_brawn_national";
        rankingGroup_ = "giganticRaidbossBrawnNational";
        unitName = "";
        callRankingFuncNameInHTML = "getRank_Score_With_Country";
    }
}
