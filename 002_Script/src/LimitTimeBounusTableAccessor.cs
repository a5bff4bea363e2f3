/*
 * Answers which decks and parameters receive a limited-time bonus under a key of the
 * limitedTimeBonus table. setup loads the table and copies its keys into keys_, which every lookup
 * checks first. A row stores each bonus under a field name made by joining a deck prefix from
 * deckKey_ with a parameter suffix from parameterKey_, such as "attackDeckAtk" or
 * "politicDeckInt". getDeckBonus gathers the positive values for one deck, and getBousDeck lists
 * the decks that have any positive value. The isLimitedTimeBonus overloads test either key
 * presence or a positive bonus.
 */
using System.Collections;
using System.Collections.Generic;

public class LimitTimeBounusTableAccessor : TableAccessorCore
{
    private const string tableFilename_g = "limitedTimeBonus.json";

    private List<string> keys_;

    /// <summary>
    /// The order must match DeckType, because (int)type indexes this array: Quest is 2, which
    /// selects "quest".
    /// </summary>
    readonly string[] deckKey_ = { "attack", "defense", "quest", "politic" };
    readonly string[] parameterKey_ = { "DeckAtk", "DeckDef", "DeckInt" };

    public enum DeckType
    {
        Attack,
        Defense,
        Quest,
        Politic
    }

    // コンストラクタ
    public LimitTimeBounusTableAccessor()
    {
        setup();
    }

    // セットアップ
    public void setup()
    {
        reset(tableFilename_g, "limitedTimeBonus");
        // keys_ is rebuilt on each setup, so it always mirrors the keys of the table loaded last.
        keys_ = new List<string>();
        string[] keys = Keys;
        foreach (string key in keys)
        {
            keys_.Add(key);
        }
    }

    public bool isLimitedTimeBonus(string key)
    {
        if (keys_ == null)
        {
            return false;
        }

        // Tests membership only; this is true even when every bonus in the row is zero.
        return keys_.Contains(key);
    }

    public bool isLimitedTimeBonus(string key, DeckType type)
    {
        Dictionary<string, int> bonus = getDeckBonus(key, type);
        if (bonus == null)
        {
            return false;
        }

        foreach (string b in bonus.Keys)
        {
            if (0 < bonus[b])
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns null for an unknown key. An existing key whose deck has no bonus gives an empty
    /// dictionary, because only values above zero are added.
    /// </summary>
    public Dictionary<string, int> getDeckBonus(string key, DeckType type)
    {
        if (!keys_.Contains(key))
        {
            return null;
        }

        Hashtable data = get(key);

        if (data == null)
        {
            return null;
        }

        Dictionary<string, int> hash = new Dictionary<string, int>();

        for (int i = 0; i < parameterKey_.Length; i++)
        {            
            // For example, type Defense with i = 0 reads the field "defenseDeckAtk"; the stored
            // double is truncated to int.
            int bonus = (int)((double)data[deckKey_[(int)type] + parameterKey_[i]]);

            if (0 < bonus)
            {
                hash.Add(parameterKey_[i], bonus);
            }
        }
        return hash;
    }


    /// <summary>
    /// 指定したLTBのボーナス対象デッキ
    /// </summary>
    public List<string> getBousDeck(string key)
    {
        if (!keys_.Contains(key))
        {
            return null;
        }

        Hashtable data = get(key);

        if (data == null)
        {
            return null;
        }

        List<string> deckType = new List<string>();

        for (int i = 0; i < deckKey_.Length; i++)
        {
            for (int j = 0; j < parameterKey_.Length; j++)
            {
                int bonus = (int)((double)data[deckKey_[i] + parameterKey_[j]]);
                if (0 < bonus)
                {
                    deckType.Add(deckKey_[i]);
                    // Stops at the first positive parameter, so each deck name appears at most
                    // once, in deckKey_ order.
                    break;
                }
            }
        }
        return deckType;
    }
}
