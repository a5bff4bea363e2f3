/*
 * Holds one opponent's profile for matching, read from a server hashtable: country, level, deck,
 * rank and point values. The default constructor only gives placeholder name and country. The
 * hashtable constructor reads top-level fields through HashAccessor and reads hierarchy and point
 * values from the nested gainPoint table. The sign of the level then decides whether the entry is
 * treated as a real player or as a table-driven opponent.
 */
using System.Collections;

public class AdversaryData
{
    private string name_;
    public string Name { get { return name_; } }

    private string id_;
    public string Id { get { return id_; } }

    private Hashtable deck_;
    public Hashtable DeckData { get { return deck_; } }

    private string country_;
    public string Country { get { return country_; } }

    private int level_;
    public int Level { get { return level_; } }

    private int point_;
    public int Point { get { return point_; } }

    public bool IsFriend { get; set; }

    /// <summary>
    /// Only a negative level counts as a bot here; level 0 gives false, though the hashtable
    /// constructor treats level 0 like a bot when choosing the name.
    /// </summary>
    public bool IsBot { get { return level_ < 0 ? true : false; } }

    private string hierarchy_;
    public string Hierarchy { get { return hierarchy_; } }

    private string gainPointType_;

    private int gainPoint_;
    public int GainPoint { get { return gainPoint_; } }

    private int rankBonusPoint_;
    public int RankBonusPoint { get { return rankBonusPoint_; } }

    private string rank_;
    public string Rank { get { return rank_; } }

    public AdversaryData()
    {
        name_ = "????????";
        country_ = "none";
        level_ = 0;
    }

    public AdversaryData(string id, Hashtable adversary, bool turfWar)
    {
        id_ = id;
        HashAccessor access = new HashAccessor(adversary);
        
        country_ = access.getString("country");
        level_ = access.getInt("level");
        deck_ = access.getHash("deck");
        rank_ = access.getString("countryRank");

        Hashtable gainPointHash = access.getHash("gainPoint");
        hierarchy_ = gainPointHash["hierarchy"].ToString();
        // Numbers in these hashtables are boxed doubles, so they are unboxed to double first and
        // then truncated to int; a direct int cast of a boxed double would throw.
        gainPoint_ = (int)(double)gainPointHash["base"];
        rankBonusPoint_ = (int)(double)gainPointHash["countryRankBonus"];

        // Above zero, username is shown as is and point comes from record.dailyPoint. At zero or
        // below, username is a message-table key that is translated, and point is -1 because no
        // record is read.
        if (level_ > 0)
        {
            name_ = access.getString("username");
            Hashtable recordHash = access.getHash("record");
            point_ = (int)(double)recordHash["dailyPoint"];            
        }
        else
        {
            name_ = Singleton<MessageTableAccessor>.Instance.getMessage(access.getString("username"));
            point_ = -1;
        }
    }
}
