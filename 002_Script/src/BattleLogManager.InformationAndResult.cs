/*
 * Turns the battle log's nested Hashtables into typed objects. Information.Base holds one side's
 * characters, monster, stats and per-round damage, and Information.Battle holds the previous
 * winner and five round decisions. Result holds rewards, records, siege and command outcomes, and
 * per-slot skill progress. Result.setup takes an already populated Information, because
 * Skill.setup and validateSkill index info.attacker.characters by the same orderStr position as
 * skill.orders. Command rewards are merged into payment.items after the payment table is parsed,
 * and getters hand back the raw reward and inbox tables.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public partial class BattleLogManager
{
    public partial class Information
    {
        public partial class Base
        {
            public string category = string.Empty;
            public string name = string.Empty;
            public string attribute = string.Empty;
            public string honor = string.Empty;
            public string country = string.Empty;
            public string leaderPosition = string.Empty;
            public Parameter totalParameter = new Parameter();
            public Parameter defaultTotal = new Parameter();
            /// <summary>
            /// Replaced wholesale in setup by a list read in orderStr order, so the initial empty
            /// list only survives if setup is never called.
            /// </summary>
            public List<long> roundDamage = new List<long>();
            /// <summary>
            /// After setup this holds one entry per orderStr position, including placeholder
            /// characters for missing tables. setup appends rather than clearing, so each call adds
            /// another orderStr-length run of entries.
            /// </summary>
            public List<Character> characters = new List<Character>();
            /// <summary>
            /// Built with isMonster true, so its setup routes the table into the nested Monster
            /// parser instead of the character fields.
            /// </summary>
            public Character monster = new Character(true);
            public Dictionary<string, int> tacticsAmounts = new Dictionary<string, int>();
            public List<string> positions = new List<string>();
            public ConsumptionResources resources = new ConsumptionResources();

            /// <summary>
            /// Reads one side's summary from hash. The fields level, winCount, maxHp, hp, initHp,
            /// maxDamage, totalDamage, skillCount and comboCount, and the key list orderStr, are
            /// declared outside this file. No null or empty check is made on hash itself.
            /// </summary>
            public void setup(Hashtable hash)
            {
                // Dumps the raw table before any field is read, so the logged input is the
                // unmodified server data.
                HashAccessFuncs.hashDump(hash);
                BattleDebug.Log("start Information::Base::setup()");

                category = HashAccessFuncs.getStr(hash, "category");
                name = HashAccessFuncs.getStr(hash, "name");
                level = HashAccessFuncs.getInt(hash, "level");
                attribute = HashAccessFuncs.getStr(hash, "attribute");
                honor = HashAccessFuncs.getStr(hash, "honor");
                country = HashAccessFuncs.getStr(hash, "country");
                leaderPosition = HashAccessFuncs.getStr(hash, "leaderPosition");
                winCount = HashAccessFuncs.getInt(hash, "winCount");
                maxHp = HashAccessFuncs.getLong(hash, "maxHp");
                hp = HashAccessFuncs.getLong(hash, "hp");
                initHp = HashAccessFuncs.getLong(hash, "initHp");
                // A zero initHp, including an absent key if getLong yields 0, falls back to maxHp,
                // so a side with maxHp 5000 and no initHp starts at 5000.
                if (initHp == 0)
                {
                    initHp = maxHp;
                }
                maxDamage = HashAccessFuncs.getLong(hash, "maxDamage");
                totalDamage = HashAccessFuncs.getLong(hash, "totalDamage");
                skillCount = HashAccessFuncs.getInt(hash, "skillCount");
                comboCount = HashAccessFuncs.getInt(hash, "comboCount");
                // Uses orderStr as the key order, so roundDamage[i] lines up with the i-th
                // orderStr key rather than the Hashtable's own enumeration order.
                roundDamage = HashAccessFuncs.getLongListOrder(hash, "roundDamage", orderStr);
                totalParameter.setup(HashAccessFuncs.getHash(hash, "totalParameter"));
                defaultTotal.setup(HashAccessFuncs.getHash(hash, "defaultTotal"));
                tacticsAmounts = HashAccessFuncs.getIntDict(hash, "tacticsAmounts");
                positions = HashAccessFuncs.getStrListOrder(hash, "positions", orderStr);
                resources.setup(HashAccessFuncs.getHash(hash, "resources"));

                // Characters and the monster share one sub-table: one key per orderStr entry plus
                // a "monster" key.
                Hashtable charactersHash = HashAccessFuncs.getHash(hash, "characters");
                // A Character is added for every orderStr key even when its table is empty, so
                // characters[i] always pairs with orderStr[i] and with skill.orders[i] in Result.
                foreach (string order in orderStr)
                {
                    Character character = new Character();
                    Hashtable characterHash = HashAccessFuncs.getHash(charactersHash, order);
                    // An empty table leaves the placeholder unparsed, with bExist false, grade 0
                    // and empty strings, so later lookups still find an object at that index.
                    if (characterHash.Count != 0)
                    {
                        character.setup(characterHash);
                    }
                    characters.Add(character);
                }
                monster.setup(HashAccessFuncs.getHash(charactersHash, "monster"));
            }

            /// <summary>
            /// Maps the character at order to a one-letter attribute: "oni" gives "O", "human"
            /// gives "H", and any other value gives "G". An order past the list returns "H", while
            /// a placeholder character with an empty attribute returns "G". Only the upper bound is
            /// checked, so order must be non-negative.
            /// </summary>
            public string getAttributeInitial(int order)
            {
                if (order >= characters.Count)
                {
                    return "H";
                }
                switch (characters[order].attribute)
                {
                    case "oni":
                        return "O";
                    case "human":
                        return "H";
                    default:
                        return "G";
                }
            }

            /// <summary>
            /// Returns an empty string for an order past the list, otherwise the character's
            /// troopClass, which is itself empty for a placeholder.
            /// </summary>
            public string getTroopClass(int order)
            {
                if (order >= characters.Count)
                {
                    return string.Empty;
                }
                return characters[order].getTroopClass();
            }

            /// <summary>
            /// Returns 1 for an order past the list. A parsed character always has grade at least 1
            /// because Character.setup clamps it, but a placeholder keeps grade 0.
            /// Result.validateSkill compares a skill's learning value against this.
            /// </summary>
            public int getGrade(int order)
            {
                if (order >= characters.Count)
                {
                    return 1;
                }
                return characters[order].grade;
            }

            /// <summary>
            /// Holds a side's summed attack, defense and intelligence. The intelligence value is
            /// read from the key "int".
            /// </summary>
            public class Parameter
            {
                public long atk;
                public long def;
                public long intel;

                public void setup(Hashtable hash)
                {
                    atk = HashAccessFuncs.getLong(hash, "atk");
                    def = HashAccessFuncs.getLong(hash, "def");
                    intel = HashAccessFuncs.getLong(hash, "int");
                }
            }
            /// <summary>
            /// One skill slot of a character. Result.validateSkill treats a slot whose learning
            /// exceeds the character's grade as unusable.
            /// </summary>
            public class Skill
            {
                public string id = string.Empty;
                public int learning = 0;
                public int level = 0;
                public int exp = 0;
                public bool visible = false;

                public void setup(Hashtable hash)
                {
                    id = HashAccessFuncs.getStr(hash, "id");
                    learning = HashAccessFuncs.getInt(hash, "learning");
                    level = HashAccessFuncs.getInt(hash, "level");
                    exp = HashAccessFuncs.getInt(hash, "exp");
                    visible = HashAccessFuncs.getBool(hash, "visible");
                }
            }
            /// <summary>
            /// Holds working stats plus tactics and effect strings. As with Parameter, intel comes
            /// from the "int" key.
            /// </summary>
            public class Work
            {
                public long atk;
                public long def;
                public long intel;
                public string tactics = string.Empty;
                public string effect = string.Empty;

                public void setup(Hashtable hash)
                {
                    atk = HashAccessFuncs.getLong(hash, "atk");
                    def = HashAccessFuncs.getLong(hash, "def");
                    intel = HashAccessFuncs.getLong(hash, "int");
                    tactics = HashAccessFuncs.getStr(hash, "tactics");
                    effect = HashAccessFuncs.getStr(hash, "effect");
                }
            }
            /// <summary>
            /// Bonus tables are kept as raw Hashtables and read lazily by the getters below. Every
            /// table starts as an empty Hashtable, so the getters work before setup or after an
            /// empty bonus.
            /// </summary>
            public class Bonus
            {
                public Hashtable countryRank = new Hashtable();
                public Hashtable battleRank = new Hashtable();
                public Hashtable limitedTime = new Hashtable();
                public Hashtable deck = new Hashtable();

                /// <summary>
                /// Receives the whole character table and looks up "bonus" itself. An empty bonus
                /// table returns early, leaving all four tables empty.
                /// </summary>
                public void setup(Hashtable hash)
                {
                    Hashtable bonusHash = HashAccessFuncs.getHash(hash, "bonus");
                    if (bonusHash.Count == 0)
                    {
                        return;
                    }

                    countryRank = HashAccessFuncs.getHash(bonusHash, "countryRank");
                    battleRank = HashAccessFuncs.getHash(bonusHash, "battleRank");
                    limitedTime = HashAccessFuncs.getHash(bonusHash, "limitedTime");
                    deck = HashAccessFuncs.getHash(bonusHash, "deck");
                }

                /// <summary>
                /// Returns the deck table's "atk" value, or 0 when no deck bonus was sent.
                /// </summary>
                public long getDeckValue()
                {
                    if (deck.Count == 0)
                    {
                        return 0;
                    }
                    return HashAccessFuncs.getLong(deck, "atk");
                }

                /// <summary>
                /// A limited-time bonus counts as active when either its atk or its def value is
                /// positive. For example, atk 0 and def 15 gives true, and atk 0 and def 0 gives
                /// false.
                /// </summary>
                public bool isValidateLimitedTimeBonus()
                {
                    if (limitedTime.Count == 0)
                    {
                        return false;
                    }
                    // Zero or negative values do not activate the bonus, so a table with only
                    // non-positive entries reports false.
                    if (HashAccessFuncs.getLong(limitedTime, "atk") > 0)
                    {
                        return true;
                    }
                    if (HashAccessFuncs.getLong(limitedTime, "def") > 0)
                    {
                        return true;
                    }
                    return false;
                }

                /// <summary>
                /// Reads atk from the same limitedTime table as isValidateLimitedTimeBonus without
                /// checking it first. Callers can use that method to tell an absent bonus from a
                /// real value.
                /// </summary>
                public long getTimelineAtk()
                {
                    return HashAccessFuncs.getLong(limitedTime, "atk");
                }

                public long getTimelineDef()
                {
                    return HashAccessFuncs.getLong(limitedTime, "def");
                }
            }
            /// <summary>
            /// Enemy definition parsed from the table under the characters "monster" key. Base
            /// stats, reward keys, action scripts, attribute coefficients, working stats and skill
            /// names are all filled in by setup.
            /// </summary>
            public class Monster
            {
                public string id = string.Empty;
                public string name = string.Empty;
                public string category = string.Empty;
                public int costBp;
                public int level = 0;
                public string attribute = string.Empty;
                public long maxHp = 0;
                public long atk = 0;
                public long def = 0;
                public long intel = 0;
                public long atkAdd = 0;
                public long defAdd = 0;
                public long intelAdd = 0;
                public string voice = string.Empty;
                public string rewardWin1St = string.Empty;
                public string rewardWin = string.Empty;
                public string rewardLose = string.Empty;
                public string action = string.Empty;
                /// <summary>
                /// Starts at 1.0, but setup overwrites it with whatever getFloat returns for
                /// "action2HpRatio", so the default only holds when setup is skipped.
                /// </summary>
                public float action2HpRatio = 1.0f;
                public string action2 = string.Empty;
                public int finishTurn = 0;
                public string finishAction = string.Empty;
                public AttributeCoef coefAtk = new AttributeCoef();
                public AttributeCoef coefDef = new AttributeCoef();
                public Work work = new Work();
                public Skills skills = new Skills();

                private static Dictionary<string, int> bpd;

                /// <summary>
                /// A null or empty table returns before any field is touched, so every field keeps
                /// its initializer value.
                /// </summary>
                public void setup(Hashtable hash)
                {
                    if (hash == null || hash.Count == 0)
                    {
                        return;
                    }

                    HashAccessFuncs.hashDump(hash);

                    id = HashAccessFuncs.getStr(hash, "id");
                    name = HashAccessFuncs.getStr(hash, "name");
                    costBp = HashAccessFuncs.getInt(hash, "costBp");
                    category = HashAccessFuncs.getStr(hash, "category");
                    level = HashAccessFuncs.getInt(hash, "level");
                    attribute = HashAccessFuncs.getStr(hash, "attribute");
                    maxHp = HashAccessFuncs.getLong(hash, "maxHp");
                    atk = HashAccessFuncs.getLong(hash, "atk");
                    def = HashAccessFuncs.getLong(hash, "def");
                    intel = HashAccessFuncs.getLong(hash, "int");
                    voice = HashAccessFuncs.getStr(hash, "voice");
                    rewardWin1St = HashAccessFuncs.getStr(hash, "rewardWin1St");
                    rewardWin = HashAccessFuncs.getStr(hash, "rewardWin");
                    rewardLose = HashAccessFuncs.getStr(hash, "rewardLose");
                    action = HashAccessFuncs.getStr(hash, "action");
                    action2HpRatio = HashAccessFuncs.getFloat(hash, "action2HpRatio");
                    action2 = HashAccessFuncs.getStr(hash, "action2");
                    finishTurn = HashAccessFuncs.getInt(hash, "finishTurn");
                    finishAction = HashAccessFuncs.getStr(hash, "finishAction");

                    // Both coefficient sets are looked up by key inside the same monster table,
                    // not in separate sub-tables passed in.
                    coefAtk.setup(hash, "attributeCoefAtk");
                    coefDef.setup(hash, "attributeCoefDef");

                    work.setup(HashAccessFuncs.getHash(hash, "work"));

                    skills.setup(HashAccessFuncs.getHash(hash, "skills"));
                }

                /// <summary>
                /// Uses the same attribute-to-letter mapping as Base.getAttributeInitial, with "G"
                /// for anything not "oni" or "human".
                /// </summary>
                public string getAttributeInitial()
                {
                    switch (attribute)
                    {
                        case "oni":
                            return "O";
                        case "human":
                            return "H";
                        default:
                            return "G";
                    }
                }

                /// <summary>
                /// Collects up to ten skill names from keys 0, 1, 2, and so on, in order.
                /// </summary>
                public class Skills
                {
                    public List<string> skillNames = new List<string>();

                    /// <summary>
                    /// Accepts each index as either an int key or its string form, and stops at the
                    /// first index found in neither form. For example, keys 0, 1 and 3 give two
                    /// names, because index 2 ends the loop. Names are appended, so a second call
                    /// adds to the list.
                    /// </summary>
                    public void setup(Hashtable hash)
                    {
                        if (hash == null || hash.Count == 0)
                        {
                            return;
                        }

                        for (int i = 0; i < 10; i++)
                        {
                            if (hash.ContainsKey(i) == false && hash.ContainsKey(i.ToString()) == false)
                            {
                                break;
                            }
                            string name = HashAccessFuncs.getStr(hash, i);
                            skillNames.Add(name);
                        }
                    }
                }
                /// <summary>
                /// Maps an attacker's attribute to a multiplier. Only "human", "evil" and "oni" are
                /// ever stored.
                /// </summary>
                public class AttributeCoef
                {
                    private Dictionary<string, float> toVal = new Dictionary<string, float>();

                    /// <summary>
                    /// Returns early when the monster table is empty or lacks the key. toVal then
                    /// stays empty and getCoef yields 1.0 for every attribute.
                    /// </summary>
                    public void setup(Hashtable hash, string key)
                    {
                        if (hash.Count == 0)
                        {
                            return;
                        }
                        if (hash.ContainsKey(key) == false)
                        {
                            return;
                        }

                        // Each of the three attributes gets an entry, either the sent value or
                        // 1.0, so a present key always fills all three.
                        Hashtable subHash = HashAccessFuncs.getHash(hash, key);

                        get(subHash, "human");
                        get(subHash, "evil");
                        get(subHash, "oni");
                    }

                    /// <summary>
                    /// Returns the stored multiplier, or 1.0 for an attribute never stored. For
                    /// example, after toVal["oni"] = 1.5, getCoef("oni") is 1.5, while any name
                    /// other than the three stored ones gives 1.0.
                    /// </summary>
                    public float getCoef(string attackerAttrib)
                    {
                        if (toVal.ContainsKey(attackerAttrib) == false)
                        {
                            return 1.0f;
                        }
                        return toVal[attackerAttrib];
                    }

                    /// <summary>
                    /// A missing attribute is stored as an explicit 1.0, so it behaves the same as
                    /// an attribute that was never set up.
                    /// </summary>
                    private void get(Hashtable hash, string key)
                    {
                        if (hash.ContainsKey(key) == false)
                        {
                            toVal[key] = 1.0f;
                            return;
                        }
                        toVal[key] = HashAccessFuncs.getFloat(hash, key);
                    }
                }
            }
            /// <summary>
            /// One slot of a side. bMonster, fixed at construction, decides whether setup fills the
            /// player-character fields or the nested Monster.
            /// </summary>
            public class Character
            {
                public bool bMonster;
                /// <summary>
                /// Set only by the non-monster branch of setup with a non-empty table, so
                /// placeholders and monster characters report false from isValidate.
                /// </summary>
                public bool bExist = false;
                public string name = string.Empty;
                public string characterCode = string.Empty;
                public string troopClass = string.Empty;
                public string attribute = string.Empty;
                public string sex = string.Empty;
                public string baseId = string.Empty;
                public string voice = string.Empty;
                public int grade;
                public int level = 0;
                public long atk;
                public long def;
                public long intel;
                public long atkAdd;
                public long defAdd;
                public long intelAdd;
                public List<Skill> skills = new List<Skill>();
                public Work work = new Work();
                public Bonus bonus = new Bonus();
                public Monster monster = new Monster();

                public Character() { }
                public Character(bool isMonster)
                {
                    bMonster = isMonster;
                }

                public string getTroopClass()
                {
                    return troopClass;
                }

                public bool isValidate()
                {
                    return bExist;
                }

                /// <summary>
                /// A null or empty table returns early, leaving a placeholder with bExist false.
                /// </summary>
                public void setup(Hashtable hash)
                {
                    if (hash == null || hash.Count == 0)
                    {
                        return;
                    }

                    // The monster branch fills only the nested Monster object. name, attribute,
                    // grade and the other player fields stay at their defaults, and bExist stays
                    // false.
                    if (bMonster)
                    {
                        monster.setup(hash);
                    }
                    else
                    {
                        bExist = true;
                        name = HashAccessFuncs.getStr(hash, "name");
                        characterCode = HashAccessFuncs.getStr(hash, "characterCode");
                        troopClass = HashAccessFuncs.getStr(hash, "troopClass");
                        attribute = HashAccessFuncs.getStr(hash, "attribute");

                        sex = HashAccessFuncs.getStr(hash, "sex");
                        baseId = HashAccessFuncs.getStr(hash, "baseId");
                        grade = HashAccessFuncs.getInt(hash, "grade");
                        // Grades below 1, including a missing grade read as 0, are raised to 1.
                        // For example, grade 0 becomes 1, and grade 3 stays 3.
                        if (grade < 1)
                        {
                            grade = 1;
                        }
                        level = HashAccessFuncs.getInt(hash, "level");
                        atk = HashAccessFuncs.getLong(hash, "atk");
                        def = HashAccessFuncs.getLong(hash, "def");
                        intel = HashAccessFuncs.getLong(hash, "int");
                        atkAdd = HashAccessFuncs.getLong(hash, "atkAdd");
                        defAdd = HashAccessFuncs.getLong(hash, "defAdd");
                        intelAdd = HashAccessFuncs.getLong(hash, "intAdd");
                        voice = HashAccessFuncs.getStr(hash, "voice");

                        // Skill slots are keyed 1, 2 and 3. A Skill is added for each slot even
                        // when its table is absent, so skills[0] through skills[2] always
                        // correspond to slots 1 through 3.
                        Hashtable skillArray = HashAccessFuncs.getHash(hash, "skills");
                        int[] ords = new int[] { 1, 2, 3 };
                        foreach (int i in ords)
                        {
                            Skill sk = new Skill();
                            sk.setup(HashAccessFuncs.getHash(skillArray, i));
                            skills.Add(sk);
                        }
                        Hashtable workHash = HashAccessFuncs.getHash(hash, "work");
                        work.setup(workHash);

                        // Passes the whole character table, because Bonus.setup looks up the
                        // "bonus" key itself.
                        bonus.setup(hash);
                    }
                }
            }
        }

        /// <summary>
        /// Holds only defaults here. name starts as "Undefined", and the country fields start at
        /// fixed identifiers until something assigns them.
        /// </summary>
        public class Friend
        {
            public string name = "Undefined";
            public int grade = 0;
            public int level = 0;
            public string baseId = string.Empty;
            public string voice = string.Empty;
            public string countryId = "country01";
            public string countryRank = "countryRank_010";
        }

        public class Battle
        {
            public string prevWinner = string.Empty;
            public List<string> roundDecisions = new List<string>();
            public List<string> effects = new List<string>();

            /// <summary>
            /// Always appends exactly five round decisions, keyed "1st" through "5th", even when
            /// the roundDecision table lacks some of them. effects is not filled here.
            /// </summary>
            public void setup(Hashtable hash)
            {
                prevWinner = HashAccessFuncs.getStr(hash, "prevWinner");
                Hashtable rd = HashAccessFuncs.getHash(hash, "roundDecision");

                string[] keys = new string[] { "1st", "2nd", "3rd", "4th", "5th" };
                foreach (string key in keys)
                {
                    roundDecisions.Add(HashAccessFuncs.getStr(rd, key));
                }
            }

            /// <summary>
            /// Reads the global BattleCategory singleton rather than any field of this object.
            /// Siege One, Two and Final map to 1, 2 and 3, and any other category maps to 0.
            /// </summary>
            public int getCurSiegeId()
            {
                switch (Singleton<BattleCategory>.Instance.siegeCategory)
                {
                    case BattleCategory.SiegeCategory.One:
                        return 1;
                    case BattleCategory.SiegeCategory.Two:
                        return 2;
                    case BattleCategory.SiegeCategory.Final:
                        return 3;
                    default:
                        return 0;
                }
            }
        }
    }

    /// <summary>
    /// Battle outcome parsed by setup. Nested classes each read one sub-table, and the getters at
    /// the end expose the raw reward tables.
    /// </summary>
    public class Result
    {
        /// <summary>
        /// Keeps the raw reward table and inbox table alongside an item-to-amount dictionary
        /// derived from the reward table. Result reuses it for both the payment and bonus tables.
        /// </summary>
        public class Payment
        {
            public Hashtable rewardHash;
            public Hashtable toInboxHash;
            public Dictionary<string, int> items = new Dictionary<string, int>();

            /// <summary>
            /// A null or empty reward table returns before anything is stored, so rewardHash stays
            /// null and toInbox is dropped even if it was passed.
            /// </summary>
            public void setup(Hashtable hash, Hashtable toInbox)
            {
                if (hash == null || hash.Count == 0)
                {
                    return;
                }

                rewardHash = hash;
                toInboxHash = toInbox;
                // Each value is converted through its string form. For example, "gold" with "300"
                // becomes items["gold"] = 300, and a value "abc" fails TryParse and becomes 0.
                foreach (DictionaryEntry slot in hash)
                {
                    string key = slot.Key.ToString();
                    int amount = 0;
                    int.TryParse(slot.Value.ToString(), out amount);
                    items.Add(key, amount);
                }
            }
        }

        /// <summary>
        /// Each statistic arrives as its own sub-table whose "value" entry holds the number.
        /// playerExp, skillExp and bNew are not set here.
        /// </summary>
        public class Record
        {
            public int playerExp;
            public int skillExp;
            public int skillCount;
            public int comboCount;
            public long totalDamage;
            public long maxAttack;
            public int totalWin;
            public int consecutiveWin;
            public bool bNew;

            public void setup(Hashtable hash)
            {
                if (hash == null || hash.Count == 0)
                {
                    return;
                }
                skillCount = HashAccessFuncs.getInt(HashAccessFuncs.getHash(hash, "skillCount"), "value");
                comboCount = HashAccessFuncs.getInt(HashAccessFuncs.getHash(hash, "comboCount"), "value");
                totalDamage = HashAccessFuncs.getLong(HashAccessFuncs.getHash(hash, "totalDamage"), "value");
                maxAttack = HashAccessFuncs.getLong(HashAccessFuncs.getHash(hash, "maxAttack"), "value");
                totalWin = HashAccessFuncs.getInt(HashAccessFuncs.getHash(hash, "totalWin"), "value");
                consecutiveWin = HashAccessFuncs.getInt(HashAccessFuncs.getHash(hash, "consecutiveWin"), "value");
            }
        }

        public class Siege
        {
            public int consecutiveWin;
            public int prevPower;
            public int afterPower;
            public int bonus;

            /// <summary>
            /// Only an empty table is checked here, unlike Record.setup, which also returns on
            /// null.
            /// </summary>
            public void setup(Hashtable hash)
            {
                if (hash.Count == 0)
                {
                    return;
                }
                consecutiveWin = HashAccessFuncs.getInt(hash, "consecutiveWin");
                prevPower = HashAccessFuncs.getInt(hash, "prevPower");
                afterPower = HashAccessFuncs.getInt(hash, "afterPower");
                bonus = HashAccessFuncs.getInt(hash, "bonus");
            }
        }

        public class Skill
        {
            /// <summary>
            /// Progress of one skill slot. bValidate does not come from the table: Skill.setup
            /// decides it from the attacker's skill ids.
            /// </summary>
            public class Data
            {
                public bool bValidate = false;
                public int prevRatio = 0;
                public int afterRatio = 0;
                public int levelUpCount = 0;
                public string evolvSkillName = "none";

                public void setup(Hashtable hash)
                {
                    if (hash == null || hash.Count == 0)
                    {
                        return;
                    }
                    prevRatio   = HashAccessFuncs.getInt(hash, "prevRatio");
                    afterRatio  = HashAccessFuncs.getInt(hash, "afterRatio");
                    levelUpCount = HashAccessFuncs.getInt(hash, "levelUpCount");
                    // The evolved skill name comes from the "changeId" key, and an empty result is
                    // normalized to "none", the same value the getter returns for out-of-range
                    // slots.
                    evolvSkillName = HashAccessFuncs.getStr(hash, "changeId");
                    if (evolvSkillName == string.Empty)
                    {
                        evolvSkillName = "none";
                    }
                }
            }

            /// <summary>
            /// Indexed as orders[orderStr position][slot 0 to 2]. It stays empty when the skill
            /// table is null or empty, so every bounds-checked getter then returns its default.
            /// </summary>
            public List<List<Data>> orders = new List<List<Data>>();

            /// <summary>
            /// Builds three Data entries per orderStr key and marks which slots actually hold a
            /// skill on the attacker's side. info must already be populated, because
            /// info.attacker.characters is read here.
            /// </summary>
            public void setup(Hashtable hash, BattleLogManager.Information info)
            {
                if (hash == null || hash.Count == 0)
                {
                    return;
                }

                // sideOrder tracks the position in orderStr even when a side's table is missing. A
                // missing table gets three default Data entries, so later entries keep pairing with
                // the right attacker character and orders stays as long as orderStr.
                int sideOrder = -1;
                foreach (string order in orderStr)
                {
                    sideOrder++;
                    Hashtable tbl = HashAccessFuncs.getHash(hash, order);
                    if (tbl == null || tbl.Count == 0)
                    {
                        orders.Add(new List<Data> { new Data(), new Data(), new Data() });
                        continue;
                    }
                    List<Data> data = new List<Data>();
                    // Slot keys in the table are 1 to 3 while list indices are 0 to 2, so the i-th
                    // entry reads key i + 1.
                    for (int i = 0; i < 3; i++)
                    {
                        Hashtable slotHash = HashAccessFuncs.getHash(tbl, i + 1);
                        Data d = new Data();
                        d.setup(slotHash);
                        // Any bValidate set by Data.setup is discarded, and the flag is recomputed
                        // from the attacker's skill ids below.
                        d.bValidate = false;

                        // A slot is usable only when the attacker character at the same position
                        // has a skill in that slot whose id is neither "empty" nor an empty
                        // string. For example, ids "s1", "empty" and "" give true, false and
                        // false. Positions or slots beyond the character data stay false.
                        if (sideOrder < info.attacker.characters.Count          //スキルが設定されている
                            && i < info.attacker.characters[sideOrder].skills.Count)
                        {
                            string id = info.attacker.characters[sideOrder].skills[i].id;
                            d.bValidate = (id != "empty" && id != string.Empty);
                        }
                        data.Add(d);
                    }
                    orders.Add(data);
                }
            }
        }

        /// <summary>
        /// Extra chain-combo rewards. The three arrays hold four slots indexed 0 to 3, and
        /// isValidate reports whether setup ran to the end.
        /// </summary>
        public class Addition
        {
            public bool isValidate = false;
            public int chain = 0;
            public int[] bonusContributePoint = new int[] { 0, 0, 0, 0 };
            public int[] chainBonus = new int[] { 0, 0, 0, 0 };
            public int contributePoint = 0;
            public int punishPoint = 0;
            public string[] chainId = new string[] { "none", "none", "none", "none" };
            public Hashtable rewardHash = new Hashtable();
            public Hashtable toInboxHash = new Hashtable();
            public Dictionary<string, int> items = new Dictionary<string, int>();

            /// <summary>
            /// hash is used without a null or empty check. isValidate becomes true only on the last
            /// line, so any exception while parsing leaves it false.
            /// </summary>
            public void setup(Hashtable hash, Hashtable toInbox)
            {
                chain = HashAccessFuncs.getInt(hash, "chain");
                Hashtable tbl = new Hashtable();

                //コンボ系統のボーナスセット。各コンボのスキルが発動した残量
                tbl = HashAccessFuncs.getHash(hash, "chainBonus");
                // More than four chainBonus entries throw IndexOutOfRangeException before any value
                // is written, so the whole additional block fails to load.
                if (tbl.Count > 4)
                {
                    Debug.Log("*** reward Size Error!!! ***");
                    throw new IndexOutOfRangeException();
                }
                foreach (DictionaryEntry slot in tbl)
                {
                    // Keys must be numeric strings in the range 0 to 3. A non-numeric key makes
                    // int.Parse throw, unlike the value, which falls back to 0.
                    int index = int.Parse(slot.Key.ToString());
                    int bonusValue = 0;
                    // A value that cannot be parsed leaves bonusValue at 0 instead of throwing.
                    int.TryParse(slot.Value.ToString(), out bonusValue);
                    chainBonus[index] = bonusValue;
                }

                contributePoint = HashAccessFuncs.getInt(hash, "contributePoint");
                punishPoint = HashAccessFuncs.getInt(hash, "punishPoint");

                //どのスキルによるボーナスかのid。1コンボ目のスキル系統、2コンボ目のスキル系統、、
                tbl = HashAccessFuncs.getHash(hash, "chainId");
                // Each key selects one of the four chainId slots, so keys must be 0 to 3. Slots
                // not sent keep "none".
                foreach (DictionaryEntry slot in tbl)
                {
                    int index = int.Parse(slot.Key.ToString());
                    chainId[index] = slot.Value.ToString();
                }

                //各コンボ系統でそれぞれ発生した手柄ボーナス
                tbl = HashAccessFuncs.getHash(hash, "bonusContributePoint");
                // Parsed the same way as chainBonus: numeric keys 0 to 3, and an unparseable value
                // becomes 0.
                foreach (DictionaryEntry slot in tbl)
                {
                    int index = int.Parse(slot.Key.ToString());
                    int point = 0;
                    int.TryParse(slot.Value.ToString(), out point);
                    bonusContributePoint[index] = point;
                }

                // Reward amounts are converted like Payment's. toInbox replaces the initial empty
                // table, so when Result.setup passes null, getAdditionToInboxHash returns null
                // afterwards.
                rewardHash = HashAccessFuncs.getHash(hash, "reward");
                toInboxHash = toInbox;
                foreach (DictionaryEntry slot in rewardHash)
                {
                    string key = slot.Key.ToString();
                    int amount = 0;
                    int.TryParse(slot.Value.ToString(), out amount);
                    items.Add(key, amount);
                }

                isValidate = true;
            }
        }
        /// <summary>
        /// Command outcome: palm holds the attacker's contribution, and damage is the force lost.
        /// </summary>
        public class Strategy
        {
            public int palm = 0;
            public int damage = 0;
            public int preNum = 0;
            public int postNum = 0;

            /// <summary>
            /// preNum and postNum come from forceSize.prev and forceSize.current with a default of
            /// 0. damage is prev minus current, so 1200 and 950 give 250. A missing current leaves
            /// damage equal to prev.
            /// </summary>
            public void setup(Hashtable hash)
            {
                if (hash.Count == 0)
                {
                    return;
                }
                palm = HashAccessFuncs.getInt(hash, "attackerContribution");
                preNum = HashAccessFuncs.getInt(hash, "forceSize", "prev", 0);
                postNum = HashAccessFuncs.getInt(hash, "forceSize", "current", 0);
                damage = preNum - postNum;
            }
        }

        /// <summary>
        /// Assigned during setup only when the result table is non-empty. validateSkill relies on
        /// it being set whenever skill.orders has entries.
        /// </summary>
        public Information information;
        public Payment payment = new Payment();
        public Payment bonus = new Payment();
        public Record record = new Record();
        public Siege siege = new Siege();
        public Skill skill = new Skill();
        public Addition addition = new Addition();
        public Strategy strategy = new Strategy();
        public ConsumptionResources commandResult = new ConsumptionResources();
        /// <summary>
        /// Read from the top-level "point" key.
        /// </summary>
        public long raidBossPoint;
        public int nationalPowerOrder = 0;
        public int nationalPower = 0;
        public int curNationalPower = 0;
        public int attackerBattlePoint = 0;
        public int defenderBattlePoint = 0;

        /// <summary>
        /// Payment is parsed before the command result, so command rewards are added onto the
        /// parsed payment items rather than being overwritten by them. skill.setup uses the info
        /// argument directly, because information is assigned only afterwards.
        /// </summary>
        public void setup(Hashtable hash, Information info)
        {
            if (hash == null || hash.Count == 0)
            {
                return;
            }
            // An inbox table is passed only when its key exists, and its value is cast straight to
            // Hashtable.
            payment.setup(HashAccessFuncs.getHash(hash, "payment"), hash.ContainsKey("paymentToInbox") ? (Hashtable)hash["paymentToInbox"] : null);
            bonus.setup(HashAccessFuncs.getHash(hash, "bonus"), hash.ContainsKey("bonusToInbox") ? (Hashtable)hash["bonusToInbox"] : null);
            record.setup(HashAccessFuncs.getHash(hash, "record"));
            siege.setup(HashAccessFuncs.getHash(hash, "siege"));
            skill.setup(HashAccessFuncs.getHash(hash, "skill"), info);
            raidBossPoint = HashAccessFuncs.getLong(hash, "point");

            // The additional block is parsed only when its key is present, so addition.isValidate
            // stays false otherwise. It always receives a null inbox table.
            if (hash.ContainsKey("additional"))
            {
                Hashtable tbl = HashAccessFuncs.getHash(hash, "additional");
                addition.setup(tbl, null);
            }
            // The commandResult table feeds three places: strategy numbers, consumed resources,
            // and rewards merged into payment.items.
            if (hash.ContainsKey("commandResult"))
            {
                Hashtable tbl = HashAccessFuncs.getHash(hash, "commandResult");
                strategy.setup(tbl);
                commandResult.setup(HashAccessFuncs.getHash(tbl, "resources"));
                addCommandRewardToPayment(HashAccessFuncs.getHash(tbl, "rewards"));
            }

            information = info;

            // Battle points keep their 0 defaults unless the points table has at least one entry.
            Hashtable pointTbl = HashAccessFuncs.getHash(hash, "points");
            if (pointTbl.Count > 0)
            {
                attackerBattlePoint = HashAccessFuncs.getInt(pointTbl, "attacker");
                defenderBattlePoint = HashAccessFuncs.getInt(pointTbl, "defender");
            }
        }

        /// <summary>
        /// Adds each command reward to payment.items. For example, payment gold 100 plus command
        /// gold 50 gives 150, and a key not already there is inserted. Only payment.items changes,
        /// so getRewardHash still returns the original payment table without these rewards.
        /// </summary>
        void addCommandRewardToPayment(Hashtable hash)
        {
            if (hash.Count == 0)
            {
                return;
            }
            
            foreach (string key in hash.Keys)
            {
                int amount = HashAccessFuncs.getInt(hash, key);
                if (payment.items.ContainsKey(key))
                {
                    payment.items[key] += amount;
                }
                else
                {
                    payment.items[key] = amount;
                }
            }
        }

        //戦闘に出場した者のうち、スキルが使用可能だったか
        public bool validateSkill(int order, int skillOrder)
        {
            // A slot is usable only when it exists in skill.orders, the character's skill slot
            // exists, its learning value does not exceed the character's grade, and Skill.setup
            // marked it valid. Out-of-range indices give false rather than throwing.
            if (order < 0 || order >= skill.orders.Count)
            {
                return false;
            }
            if (skillOrder < 0 || skillOrder >= skill.orders[order].Count)
            {
                return false;
            }

            // The character list is indexed by the same order as skill.orders. Skill.setup keeps
            // one entry per orderStr position, so the two line up.
            Information.Base.Character charactar = information.attacker.characters[order];
            // A skill that requires a higher grade than the character has is locked. For example,
            // learning 3 with grade 2 gives false, while learning 2 with grade 2 passes to the
            // bValidate check.
            if (skillOrder >= charactar.skills.Count || charactar.skills[skillOrder].learning > information.attacker.getGrade(order))
            {
                return false;
            }

            return skill.orders[order][skillOrder].bValidate;
        }

        /// <summary>
        /// Returns the slot's prevRatio, or 0 when either index is outside skill.orders.
        /// </summary>
        public int getSkillInitRatio(int order, int skillOrder)
        {
            if (order < 0 || order >= skill.orders.Count)
            {
                return 0;
            }
            if (skillOrder < 0 || skillOrder >= skill.orders[order].Count)
            {
                return 0;
            }
            return skill.orders[order][skillOrder].prevRatio;
        }

        /// <summary>
        /// Same bounds handling as getSkillInitRatio, returning afterRatio instead.
        /// </summary>
        public int getSkillAfterRatio(int order, int skillOrder)
        {
            if (order < 0 || order >= skill.orders.Count)
            {
                return 0;
            }
            if (skillOrder < 0 || skillOrder >= skill.orders[order].Count)
            {
                return 0;
            }
            return skill.orders[order][skillOrder].afterRatio;
        }

        /// <summary>
        /// Returns the parsed level-up count, or 0 for out-of-range indices.
        /// </summary>
        public int getSkillLevelUpCount(int order, int skillOrder)
        {
            if (order < 0 || order >= skill.orders.Count)
            {
                return 0;
            }
            if (skillOrder < 0 || skillOrder >= skill.orders[order].Count)
            {
                return 0;
            }
            return skill.orders[order][skillOrder].levelUpCount;
        }

        /// <summary>
        /// Overwrites the three progress values parsed from the server for one slot. Out-of-range
        /// indices are ignored without error, and bValidate and evolvSkillName are left unchanged.
        /// </summary>
        public void setSkillLevelParams(int order, int skillOrder, int prevRatio, int afterRatio, int levelUpCount)
        {
            if (order < 0 || order >= skill.orders.Count)
            {
                return;
            }
            if (skillOrder < 0 || skillOrder >= skill.orders[order].Count)
            {
                return;
            }
            skill.orders[order][skillOrder].prevRatio = prevRatio;
            skill.orders[order][skillOrder].afterRatio = afterRatio;
            skill.orders[order][skillOrder].levelUpCount = levelUpCount;
        }

        /// <summary>
        /// Falls back to "none", the same value Data.setup uses when no changeId is sent.
        /// </summary>
        public string getEvolvSkillName(int order, int skillOrder)
        {
            if (order < 0 || order >= skill.orders.Count)
            {
                return "none";
            }
            if (skillOrder < 0 || skillOrder >= skill.orders[order].Count)
            {
                return "none";
            }
            return skill.orders[order][skillOrder].evolvSkillName;
        }

        /// <summary>
        /// Returns null when the payment table was null or empty, because Payment.setup then never
        /// assigns rewardHash.
        /// </summary>
        public Hashtable getRewardHash()
        {
            return payment.rewardHash;
        }

        public Hashtable getRewardToInboxHash()
        {
            return payment.toInboxHash;
        }

        /// <summary>
        /// Comes from the "bonus" payment table, which follows the same null rule as getRewardHash.
        /// </summary>
        public Hashtable getBonusRewardHash()
        {
            return bonus.rewardHash;
        }

        public Hashtable getBonusToInboxHash()
        {
            return bonus.toInboxHash;
        }

        /// <summary>
        /// Returns an empty table when no additional block was parsed. Otherwise it returns the
        /// block's "reward" table.
        /// </summary>
        public Hashtable getAdditionRewardHash()
        {
            return addition.rewardHash;
        }

        public Hashtable getAdditionToInboxHash()
        {
            return addition.toInboxHash;
        }
    }

    /// <summary>
    /// Remaining and maximum HP for the attacking and defending side. maxHP starts at 1 rather than
    /// 0.
    /// </summary>
    public class HPResult
    {
        public class TGT
        {
            public long remainHP;
            public long maxHP = 1;
            public bool bOverKill;
        }

        public TGT attack = new TGT();
        public TGT defence = new TGT();
    }
}
