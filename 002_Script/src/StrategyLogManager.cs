/*
 * Loads a list of per-turn strategy battle logs for one map cell, either from the server or from a
 * built-in debug table, and parses each entry into a nested Log object. It then draws the selected
 * turn as caption texts, a ten-slot attack-order strip, one or two team result panels and a
 * scrolling text log. Update runs whichever State delegate is current. startLoading sends the
 * request, construct builds the view once the data is parsed, and idle or loading then do nothing
 * per frame. The before and after buttons move curTurnId through logList and call construct
 * directly. Static helpers shared by the nested classes turn server keys into enum values and into
 * display strings taken from message tables.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shows one parsed Log at a time, chosen from logList by curTurnId. positionStr is read by the
/// first Update through startLoading, so setPosition has to run before that frame for a new
/// position to reach the request and the parsed logs.
/// </summary>
public class StrategyLogManager : MonoBehaviour
{
    // 正面攻撃 or 背面攻撃
    public enum PartyType
    {
        /// <summary>
        /// Members come in pre/post pairs for each arms type. convToPartyType falls back to
        /// preSword, so an unrecognised position string is shown as a forward sword party.
        /// </summary>
        preSword,
        postSword,
        preLance,
        postLance,
        preBow,
        postBow,
        preHorse,
        postHorse,
        preGun,
        postGun,
    }
    // クリティカルの色
    public enum CriticalType
    {
        /// <summary>
        /// In createContributeText, none selects the NOCRI message variants and every other value
        /// selects the CRI variants, so ok, good, great and awesome all produce the same message
        /// there.
        /// </summary>
        none,
        ok,
        good,
        great,
        awesome,
    }
    // 正面含め前を含める
    public bool isForward(PartyType type)
    {
        // Only the five pre members count as forward. registerAttackOrders passes true as
        // formation 0 and false as formation 1.
        if (type == PartyType.preSword ||
         type == PartyType.preLance ||
         type == PartyType.preBow ||
         type == PartyType.preHorse ||
         type == PartyType.preGun)
        {
            return(true);
        }
        return(false);
    }
    // ログデータ
    private class Log
    {
        /// <summary>
        /// One turn's parsed record. When flags.teamCount is 0, setup stops after flags and field,
        /// so teamResults, attackOrders and contributors stay empty for that turn.
        /// </summary>
        public int turn;
        public int teamNum = 2;
        public Flags flags = new Flags();
        public Field field = new Field();
        public List<TeamResult> teamResults = new List<TeamResult>();
        public List<AttackOrder>   attackOrders   = new List<AttackOrder>();
        public List<Contributor >  contributors   = new List<Contributor>();
        public List<MassiveAttack> massiveAttacks = new List<MassiveAttack>();

        /// <summary>
        /// Reads turn, flags and field first, then team info, attack order, first attackers and
        /// damage ranking, in that order. Team keys a and c both map to east, and b and d both map
        /// to west. The info loop skips keys outside that table. The damage, firstAttack and
        /// damageRank loops look the key up directly, so they expect every team key there to be one
        /// of a to d; any other key makes the lookup return null and the ToString call on it
        /// throws.
        /// </summary>
        public void setup(Hashtable hash, string positionStr)
        {
            // チームキーを勢力名に変換
            Hashtable teamKeyHash = new Hashtable(){
                {"a", "east"},
                {"b", "west"},
                {"c", "east"},
                {"d", "west"},
            };

            turn = HashAccessFuncs.getInt(hash, "turn");
            flags.setup(HashAccessFuncs.getHash(hash, "flags"));
            field.setup(HashAccessFuncs.getHash(hash, "field"));
            // Position comes from the caller's positionStr rather than from the hash, because
            // Field.setup does not set it.
            field.position = positionStr;

            // A cell with no teams keeps only turn, flags and field. construct then shows the
            // no-team layout for this turn.
            if(flags.teamCount == 0)
            {
                return;
            }

            // チーム情報
            Hashtable infoHash = HashAccessFuncs.getHash(hash, "info");
            foreach(string key in infoHash.Keys)
            {
                if(!teamKeyHash.ContainsKey(key))
                {
                    continue;
                }
                TeamResult result = new TeamResult();
                result.setup(HashAccessFuncs.getHash(infoHash, key));
                // team and teamName are assigned after result.setup, so the side comes from the
                // outer info key and not from the entry itself.
                result.team     = teamKeyHash[key].ToString();
                result.teamName = convToTeamName(teamKeyHash[key].ToString());
                teamResults.Add(result);
                teamNum++;
            }

            // 攻撃順
            Hashtable damageHash = HashAccessFuncs.getHash(hash, "damage");
            // Damage steps are read by the string keys "0", "1", … up to the hash count, so the
            // keys must run from zero with no gaps. Each step maps team keys to party keys, and
            // party keys to damage, and every party entry becomes its own AttackOrder with order
            // i. For example, step "0" holding a:{forwardArrow:10} and b:{forwardArrow:1,
            // forwardGun:20} yields three orders, all with order 0. Their relative order follows
            // Hashtable enumeration.
            for(int i=0, max=damageHash.Count; i<max; i++)
            {
                Hashtable orderHash = HashAccessFuncs.getHash(damageHash, i.ToString());
                foreach(string teamKey in orderHash.Keys)
                {
                    Hashtable partyHash = HashAccessFuncs.getHash(orderHash, teamKey);
                    foreach(string partyKey in partyHash.Keys)
                    {
                        AttackOrder order = new AttackOrder();
                        order.order  = i;
                        order.team   = teamKeyHash[teamKey].ToString();
                        order.type   = convToPartyType(partyKey);
                        order.damage = HashAccessFuncs.getInt(partyHash, partyKey);
                        attackOrders.Add(order);
                    }
                }
            }

            // 先陣
            Hashtable detailHash = HashAccessFuncs.getHash(hash, "detail");
            // First-attack entries hold one contributor per team key. bFirst is set to true here,
            // and createContributeText uses it to choose the VAN message family.
            Hashtable firstHash  = HashAccessFuncs.getHash(detailHash, "firstAttack");
            foreach(string teamKey in firstHash.Keys)
            {
                Contributor contributor = new Contributor();
                contributor.setup(HashAccessFuncs.getHash(firstHash, teamKey));
                contributor.bFirst   = true;
                // Overwrites the team and teamName that Contributor.setup read from the entry's
                // own team field, so the outer team key decides which side the contributor is on.
                contributor.team     = teamKeyHash[teamKey].ToString();
                contributor.teamName = convToTeamName(contributor.team);
                contributors.Add(contributor);
            }

            // ダメージランキング
            Hashtable rankHash = HashAccessFuncs.getHash(detailHash, "damageRank");
            // Ranking entries nest rank keys under each team key. They are added after all
            // first-attack entries with bFirst false, so the text log lists first attackers before
            // ranked ones. Within a team, rank order follows Hashtable enumeration rather than the
            // numeric keys.
            foreach(string teamKey in rankHash.Keys)
            {
                Hashtable teamRankHash = HashAccessFuncs.getHash(rankHash, teamKey);
                foreach(string rankKey in teamRankHash.Keys)
                {
                    Contributor contributor = new Contributor();
                    contributor.setup(HashAccessFuncs.getHash(teamRankHash, rankKey));
                    contributor.bFirst   = false;
                    contributor.team     = teamKeyHash[teamKey].ToString();
                    contributor.teamName = convToTeamName(contributor.team);
                    contributors.Add(contributor);
                }
            }
        }

        // 基本フラグ
        public class Flags
        {
            /// <summary>
            /// Read by construct, registerAttackOrders and registerLogMessages to choose between
            /// the no-team, single-team and battle layouts (0, 1, and 2 or more).
            /// </summary>
            public int teamCount;
            public void setup(Hashtable hash)
            {
                teamCount = HashAccessFuncs.getInt(hash, "teamCount");
            }
        }
        // マップ状態
        public class Field
        {
            public int turnNumber;
            /// <summary>
            /// These defaults apply only until setup runs. setup overwrites every field except
            /// position, which Log.setup assigns afterwards.
            /// </summary>
            public string position = "x1y1";
            // 地形ID
            public string terrainId = "flat";
            // 地形名
            public string terrainName = string.Empty;
            // 占領中の勢力
            public string occupied = "east";
            // 占領中の勢力文字列
            public string occupiedState = "---";

            public void setup(Hashtable hash)
            {
                terrainId    = HashAccessFuncs.getStr(hash, "terrainId");
                terrainName  = convToTerrainName(terrainId);
                occupied     = HashAccessFuncs.getStr(hash, "occupied");
                // occupied is first read as a raw team index and then replaced by its side name.
                // Only a and b are recognised; anything else becomes none, which convToOccupied
                // shows with the TEAM_0 message.
                occupied     = convIndexToTeamName(occupied);
                occupiedState= convToOccupied(occupied);
            }
            // 拠点のIDを勢力名に変換
            private string convIndexToTeamName(string idxStr)
            {
                switch(idxStr)
                {
                    case "a":return("east");
                    case "b":return("west");
                }
                // none
                return("none");
            }

            // Idから地形名に変換
            private string convToTerrainName(string id)
            {
                // Resolves the display name from the terrain table using the id taken from the
                // hash.
                StrategyTerrainTableAccessor tableAccessor = Singleton<StrategyTerrainTableAccessor>.Instance;
                return(tableAccessor.getName(id));
            }
            // Idから占領中勢力に変換
            private string convToOccupied(string id)
            {
                MessageTableAccessor msgTableAccessor = Singleton<MessageTableAccessor>.Instance;
                switch(id)
                {
                // Receives the already converted side name, so only east and west get their own
                // messages here.
                case "east": return(msgTableAccessor.getMessage("STRATEGY_MSG_SUBJECTION_TEAM_1"));
                case "west": return(msgTableAccessor.getMessage("STRATEGY_MSG_SUBJECTION_TEAM_2"));
                }
                return(msgTableAccessor.getMessage("STRATEGY_MSG_SUBJECTION_TEAM_0"));
            }
        }
        // チーム情報
        public class TeamResult
        {
            // 参加したプレイヤー数
            public int playerCount;
            // 参加したキャラ数
            public int prevCharacterCount;
            // 戦闘前の総兵力
            public int prevForceSize;
            // 周辺部隊ボーナス
            public int aroundRatio;
            // 合計賞賛数
            public int palms;
            // チーム
            public string team = string.Empty;
            /// <summary>
            /// Display label produced by convToTeamName, while team holds the raw east/west side
            /// used for lookups.
            /// </summary>
            public string teamName = string.Empty;
            // 生き残ったプレイヤー数
            public int afterPlayerCount = -1;
            // 生き残ったキャラ数
            public int afterCharacterCount = -1;
            // 戦闘後の総兵力
            public int afterForceSize = 10;
            // 勝敗状態
            public StrategyResultTeamInfo.ResultState resultState = StrategyResultTeamInfo.ResultState.Coution;
            // 戦闘状態
            public StrategyResultTeamInfo.OccupationState occupationState = StrategyResultTeamInfo.OccupationState.AttackSuccess;
            // コマンド履歴
            public List<Command> commands = new List<Command>();

            public void setup(Hashtable hash)
            {
                // playerCount is filled from the prevPlayerCount key. createResultText shows it as
                // the entry party count, and registerTeamResults passes it to pre_playerNum.
                playerCount = HashAccessFuncs.getInt(hash, "prevPlayerCount");
                afterPlayerCount = HashAccessFuncs.getInt(hash, "afterPlayerCount");
                prevCharacterCount = HashAccessFuncs.getInt(hash, "prevCharacterCount");
                prevForceSize = HashAccessFuncs.getInt(hash, "prevForceSize");
                aroundRatio = HashAccessFuncs.getInt(hash, "aroundRatio");
                palms = HashAccessFuncs.getInt(hash, "palms");
                afterForceSize = HashAccessFuncs.getInt(hash, "afterForceSize");

                // status arrives as an int and is turned into its decimal string so that both
                // lookup tables can use string keys. One code sets both states. For example, 5
                // gives LoseClose with AttackFail, and 8 gives WinClose with DefenceSuccess.
                string status = HashAccessFuncs.getInt(hash, "status").ToString();
                resultState = convToResultState(status);
                occupationState = convToOccupationState(status);

                // コマンドをセットアップ
                Hashtable commandHash = HashAccessFuncs.getHash(hash, "command");

                // Commands are read by the string keys "0", "1", … up to the hash count. A missing
                // or empty entry is skipped rather than added, so commands can hold fewer items
                // than the hash.
                for(int i=0;i<commandHash.Count;i++)
                {
                    Hashtable cmdHash = HashAccessFuncs.getHash(commandHash, i.ToString());
                    if(cmdHash == null || cmdHash.Count == 0)
                    {
                        continue;
                    }
                    Command command = new Command();
                    command.setup(cmdHash);
                    commands.Add(command);
                }
            }

            // 勝敗結果をenumに変換
            private StrategyResultTeamInfo.ResultState convToResultState(string key)
            {
                // Builds a fresh table on each call. Codes 1 to 12 are mapped, and any other code,
                // including 0, returns None. For example, "9" gives Lose and "11" gives
                // Disadvantage.
                Hashtable hash = new Hashtable();
                hash.Add("3",  StrategyResultTeamInfo.ResultState.Win);
                hash.Add("4",  StrategyResultTeamInfo.ResultState.Lose);
                hash.Add("5",  StrategyResultTeamInfo.ResultState.LoseClose);
                hash.Add("6",  StrategyResultTeamInfo.ResultState.Destruct);

                hash.Add("7",  StrategyResultTeamInfo.ResultState.Win);
                hash.Add("9",  StrategyResultTeamInfo.ResultState.Lose);
                hash.Add("8",  StrategyResultTeamInfo.ResultState.WinClose);
                hash.Add("10", StrategyResultTeamInfo.ResultState.Destruct);

                hash.Add("12", StrategyResultTeamInfo.ResultState.Advantage);
                hash.Add("11", StrategyResultTeamInfo.ResultState.Disadvantage);

                hash.Add("2",  StrategyResultTeamInfo.ResultState.Coution);
                hash.Add("1",  StrategyResultTeamInfo.ResultState.Occupate);

                if(hash.ContainsKey(key))
                {
                    return((StrategyResultTeamInfo.ResultState)hash[key]);
                }
                return(StrategyResultTeamInfo.ResultState.None);
            }
            // 戦闘結果をenumに変換
            private StrategyResultTeamInfo.OccupationState convToOccupationState(string key)
            {
                // Uses the same code set as convToResultState. Codes 3 to 6 map to attack
                // outcomes, 7 to 10 to defence outcomes, 11 and 12 to Deadlock, and 1, 2 or any
                // unmapped code to None.
                Hashtable hash = new Hashtable();
                hash.Add("3",  StrategyResultTeamInfo.OccupationState.AttackSuccess);
                hash.Add("4",  StrategyResultTeamInfo.OccupationState.AttackFail);
                hash.Add("5",  StrategyResultTeamInfo.OccupationState.AttackFail);
                hash.Add("6",  StrategyResultTeamInfo.OccupationState.AttackFail);

                hash.Add("7",  StrategyResultTeamInfo.OccupationState.DefenceSuccess);
                hash.Add("9",  StrategyResultTeamInfo.OccupationState.DefenceFail);
                hash.Add("8",  StrategyResultTeamInfo.OccupationState.DefenceSuccess);
                hash.Add("10", StrategyResultTeamInfo.OccupationState.DefenceFail);

                hash.Add("12", StrategyResultTeamInfo.OccupationState.Deadlock);
                hash.Add("11", StrategyResultTeamInfo.OccupationState.Deadlock);

                hash.Add("2",  StrategyResultTeamInfo.OccupationState.None);
                hash.Add("1",  StrategyResultTeamInfo.OccupationState.None);

                if(hash.ContainsKey(key))
                {
                    return((StrategyResultTeamInfo.OccupationState)hash[key]);
                }
                return(StrategyResultTeamInfo.OccupationState.None);
            }
            // コマンド履歴
            public class Command
            {
                /// <summary>
                /// term keeps the raw command id from the hash, and name holds its display text.
                /// registerTeamResults prints name followed by num.
                /// </summary>
                public string term;
                public string name;
                public int num;
                public void setup(Hashtable hash)
                {
                    term = HashAccessFuncs.getStr(hash, "command");
                    num  = HashAccessFuncs.getInt(hash, "count");
                    name = convToCommandName(term);
                }
                private string convToCommandName(string id)
                {
                    // The id other has no entry in the command table, so it is resolved through
                    // the message table instead. Every other id is looked up by name in the
                    // command table.
                    if(id == "other")
                    {
                        return(Singleton<MessageTableAccessor>.Instance.getMessage("STRATEGY_MSG_LOG_OTHERS_TERM"));
                    }
                    return(Singleton<StrategyCommandTableAccessor>.Instance.getName(id));
                }
            }
        }
        // 攻撃順
        public class AttackOrder
        {
            /// <summary>
            /// Step index shared by every party that attacked in the same damage step. The 1000
            /// default is always replaced, because Log.setup assigns damage from the hash.
            /// </summary>
            public int order;
            public string team = string.Empty;
            public PartyType type;
            public int damage = 1000;
        }

        // 貢献者
        public class Contributor
        {
            // 先陣かどうか
            public bool bFirst;
            // チーム番号
            public int teamIndex = 0;
            // チーム名
            public string team   = "east";
            public string teamName = "east";
            // プレイヤー名
            public string userName = "hoge";
            // 軍編成
            public PartyType partyType;
            // 固有名詞
            public string partyName = string.Empty;
            // 武将名
            public string bushoName = string.Empty;
            // スキル1個目名
            public string firstSkillName = "none";
            // スキル数
            public bool isSkill;
            /// <summary>
            /// After setup, skillNum equals the number of keys in the skills hash.
            /// createContributeText uses it to choose the 0, 1 or 2-or-more skill message.
            /// </summary>
            public int skillNum = 0;
            public List< string > skillNames = new List< string >();
            // ダメージ量
            public int damage = 1250;
            // 攻撃力
            public int total = 1500;
            // クリティカルかどうか
            public CriticalType criticalType;

            /// <summary>
            /// Skill names are read from the values of the skills hash. Each value is resolved
            /// through the skill table to a message key and then to display text. firstSkillName
            /// takes whichever name was added first, which follows Hashtable enumeration rather
            /// than key order, and is empty when there are no skills. team and teamName set here
            /// are later overwritten by Log.setup.
            /// </summary>
            public void setup(Hashtable hash)
            {
                teamIndex = HashAccessFuncs.getInt(hash, "teamIndex");
                team      = HashAccessFuncs.getStr(hash, "team");
                teamName  = convToTeamName(team);
                userName  = HashAccessFuncs.getStr(hash, "player");
                partyType = convToPartyType(HashAccessFuncs.getStr(hash, "position"));
                partyName = convToPartyName(partyType);
                bushoName = convToBushoName(HashAccessFuncs.getStr(hash, "baseId"));
                isSkill   = false;
                // スキル数を取得
                Hashtable skillHash = HashAccessFuncs.getHash(hash, "skills");
                foreach(string s in skillHash.Keys)
                {
                    isSkill = true;
                    skillNum++;
                    skillNames.Add(convToSkillName(skillHash[s].ToString()));
                }
                // スキル名1個目取得
                firstSkillName = skillNames.Count > 0 ? skillNames[0] : string.Empty;
                // ダメージ量
                damage = HashAccessFuncs.getInt(hash, "damage");
                // 合計攻撃力
                total  = HashAccessFuncs.getInt(hash, "total");

                // クリティカル種別
                criticalType = convToCriticalType(HashAccessFuncs.getStr(hash, "criticalType"));
            }
        }
        // 圧倒的攻撃
        public class MassiveAttack
        {
            /// <summary>
            /// Unlike Contributor, the party is read from a partyType key rather than from
            /// position.
            /// </summary>
            public int teamIndex;
            // チーム名
            public string team   = "east";
            public string teamName = "east";
            // 軍編成
            public PartyType partyType;
            // 固有名詞
            public string partyName = string.Empty;

            public void setup(Hashtable hash)
            {
                teamIndex = HashAccessFuncs.getInt(hash, "teamIndex");
                team      = HashAccessFuncs.getStr(hash, "team");
                teamName  = convToTeamName(team);
                partyType = convToPartyType(HashAccessFuncs.getStr(hash, "partyType"));
                partyName = convToPartyName(partyType);
            }
        }
    }

    // チーム名からインデックスへ変換
    public static int getTeamIndex(string teamName)
    {
        // みのは将来性のある key-value 型で定義する方針で
        Hashtable hash = new Hashtable(){{"east", 0}
                                        ,{"west", 1}};
        if( !hash.ContainsKey(teamName) ) {
            return 0;
        }
        return (int)hash[teamName];
    }

    // 勢力名から表示用チーム名に変換
    public static string convToTeamName(string teamId)
    {
        MessageTableAccessor msgTableAccessor = Singleton<MessageTableAccessor>.Instance;
        // Any id other than east or west falls back to the east label instead of an empty string.
        switch(teamId)
        {
        case "east": return(msgTableAccessor.getMessage("STRATEGY_MSG_LOG_TEAM_EAST"));
        case "west": return(msgTableAccessor.getMessage("STRATEGY_MSG_LOG_TEAM_WEST"));
        }
        return(msgTableAccessor.getMessage("STRATEGY_MSG_LOG_TEAM_EAST"));
    }

    // 文字列から軍編成に変換
    public static PartyType convToPartyType(string str)
    {
        // Accepts both naming schemes: pre/post names and forward/back names using Spear and
        // Arrow. For example, backSpear and postLance both give postLance.
        switch(str)
        {
        case "preSword":
        case "forwardSword": return(PartyType.preSword);
        case "postSword":
        case "backSword":    return(PartyType.postSword);
        case "preLance":
        case "forwardSpear": return(PartyType.preLance);
        case "postLance":
        case "backSpear":    return(PartyType.postLance);
        case "preBow":
        case "forwardArrow": return(PartyType.preBow);
        case "postBow":
        case "backArrow":    return(PartyType.postBow);
        case "preHorse":
        case "forwardHorse": return(PartyType.preHorse);
        case "postHorse":
        case "backHorse":    return(PartyType.postHorse);
        case "preGun":
        case "forwardGun":   return(PartyType.preGun);
        case "postGun":
        case "backGun":      return(PartyType.postGun);
        }
        return(PartyType.preSword);
    }

    // 軍編成から固有名詞に変換
    public static string convToPartyName(PartyType type)
    {
        MessageTableAccessor msgTableAccessor = Singleton<MessageTableAccessor>.Instance;
        Hashtable hash = new Hashtable(){
            {PartyType.preSword,  "F_SWORD"},
            {PartyType.postSword, "B_SWORD"},
            {PartyType.preLance,  "F_LANCE"},
            {PartyType.postLance, "B_LANCE"},
            {PartyType.preBow,    "F_BOW"},
            {PartyType.postBow,   "B_BOW"},
            {PartyType.preHorse,  "F_HORSE"},
            {PartyType.postHorse, "B_HORSE"},
            {PartyType.preGun,    "F_GUN"},
            {PartyType.postGun,   "B_GUN"},
        };
        string key = "STRATEGY_MSG_LOG_PARTY_";
        // The message key is built from a fixed prefix plus a suffix. For example, postGun gives
        // STRATEGY_MSG_LOG_PARTY_B_GUN, and an unmapped value uses the F_SWORD suffix.
        key += hash.ContainsKey(type) ? hash[type].ToString() : "F_SWORD";
        return(msgTableAccessor.getMessage(key));
    }

    // 文字列からクリティカル種別に変換
    public static CriticalType convToCriticalType(string str)
    {
        switch(str)
        {
        case "ok":      return(CriticalType.ok);
        case "good":    return(CriticalType.good);
        case "great":   return(CriticalType.great);
        case "awesome": return(CriticalType.awesome);
        }
        return(CriticalType.none);
    }

    // 武将IDから武将名に変換
    public static string convToBushoName(string bushoId)
    {
        CharacterTableAccessor tableAccessor = Singleton<CharacterTableAccessor>.Instance;
        return(tableAccessor.getName(bushoId));
    }

    // スキルIDからスキル名に変換
    public static string convToSkillName(string skillId)
    {
        SkillTableAccessor tableAccessor = Singleton<SkillTableAccessor>.Instance;
        MessageTableAccessor msgTableAccessor = Singleton<MessageTableAccessor>.Instance;
        // Two-step lookup: the skill table returns a message key rather than text, and the message
        // table turns that key into the display name.
        string nameKey = tableAccessor.getName(skillId);
        return(msgTableAccessor.getMessage(nameKey));
    }

    // 脚色文章出力用

    // ダメージインフォまとめ
    public class TextInfo
    {
        // デフォルト
        private string style = string.Empty;
        /// <summary>
        /// Without arguments, a TextInfo has font size 24, character size 8, white colour, no
        /// offset and empty text. createTextInfoList uses such defaults for plain text runs and for
        /// element names that have no template.
        /// </summary>
        public FontStyle fontStyle;
        public int characterSize = 8;
        public int fontSize      = 24;
        public Color color       = new Color(1f, 1f, 1f, 1f);
        /// <summary>
        /// Passed unchanged as the last argument to logWindow.addText. getDamageTextInfo pairs
        /// offsets 0, -2 and -4 with font sizes 24, 28 and 32.
        /// </summary>
        public int ofsY = 0;
        public string text = string.Empty;

        public TextInfo()
        {
        }

        public TextInfo(int characterSize, int fontSize)
        {
            this.characterSize = characterSize;
            this.fontSize = fontSize;
        }

        public TextInfo(int characterSize, int fontSize, Color color)
        {
            this.characterSize = characterSize;
            this.fontSize = fontSize;
            this.color = color;
        }

        public TextInfo(int characterSize, int fontSize, Color color, FontStyle fontStyle)
        {
            this.characterSize = characterSize;
            this.fontSize = fontSize;
            this.color = color;
            this.fontStyle = fontStyle;
        }

        public TextInfo(int characterSize, int fontSize, Color color, FontStyle fontStyle, int ofsY)
        {
            this.characterSize = characterSize;
            this.fontSize = fontSize;
            this.color = color;
            this.fontStyle = fontStyle;
            this.ofsY = ofsY;
        }

        /// <summary>
        /// Copies every public field, so a template taken from textInfoHash can be given
        /// replacement text without changing the shared template.
        /// </summary>
        public TextInfo clone()
        {
            TextInfo info = new TextInfo(){
                characterSize = this.characterSize,
                fontSize = this.fontSize,
                color = this.color,
                fontStyle = this.fontStyle,
                text = this.text,
                ofsY = this.ofsY,
            };
            return(info);
        }
    }

    // ダメージの基準
    private class TextInfoCategory
    {
        /// <summary>
        /// Inclusive upper bound on damage. getDamageTextInfo returns the first category whose max
        /// is at least the damage.
        /// </summary>
        public int max;
        public TextInfo info;
        public TextInfoCategory(int max, TextInfo info)
        {
            this.max = max;
            this.info = info;
        }
    }

    /// <summary>
    /// When true, getLogHash skips the server and calls back synchronously with
    /// createDebugLogHash's table.
    /// </summary>
    public bool   bDebug     = false;
    // 座標情報
    public string positionStr = "x1y1";
    // 合戦場選択
    public string battleFieldCatalogId = string.Empty;

    // 各プロパティ
    public GameObject logWindowBG;
    public GameObject logWindowBG_Battle;
    public GameObject logWindowBG_NoBattle;
    public GameObject attackOrderRoot;
    public GameObject resultRoot;

    public SpriteText turnText;
    public SpriteText cellPosText;
    public SpriteText cellStateText;
    public SpriteText afterText;
    public SpriteText beforeText;
    public UIButton afterButton;
    public UIButton beforeButton;
    public GameObject afterIcon;
    public GameObject beforeIcon;
    public SpriteText noDataText;
    public SpriteText noLogText;
    public SpriteText teamNameText;

    private Log log = new Log();
    private List<Log> logList = new List<Log>();
    /// <summary>
    /// analize reads only the keys "0" to "9". Missing or empty entries are skipped, so logList
    /// indexes run from zero with no gaps even when the server keys have gaps.
    /// </summary>
    private int maxLogNum_g = 10;
    /// <summary>
    /// Index into logList, where 0 is the first parsed entry. The before button raises it and the
    /// after button lowers it.
    /// </summary>
    private int curTurnId = 0;

    /// <summary>
    /// Created on the first construct call that has data, then reused for every turn switch.
    /// </summary>
    private TextLogWindow logWindow = null;
    /// <summary>
    /// Created together with res_west in construct. Both must exist before the layout branches call
    /// GetComponent on them.
    /// </summary>
    private GameObject res_east = null;
    private GameObject res_west = null;

    // パフォーマンス用
    private delegate void State();
    /// <summary>
    /// Set to startLoading by Awake, then to loading, construct or idle. Update calls whatever it
    /// holds each frame.
    /// </summary>
    private State state;

    // 前のターンへ
    private void onPushBeforeButton()
    {
        // before moves to a higher index and stops at the last entry. For example, with 3 logs and
        // curTurnId 2, 2 + 1 >= 3, so it returns without redrawing.
        if(curTurnId + 1 >= logList.Count)
        {
            return;
        }
        curTurnId++;
        log = logList[curTurnId];
        construct();
        Debug.Log("push before");
    }

    // 後のターンへ
    private void onPushAfterButton()
    {
        // after moves toward index 0 and does nothing once curTurnId is already 0.
        if(curTurnId == 0)
        {
            return;
        }
        curTurnId--;
        log = logList[curTurnId];
        construct();
        Debug.Log("push after");
    }

    // 子も含めて描画の有効無効を切り替える
    private void rendererEnable(bool bEnable, GameObject parent)
    {
        // Walks the whole hierarchy depth first and toggles only renderers. Objects stay active,
        // unlike the SetActiveRecursively calls used elsewhere. Objects without a renderer are
        // skipped, but their children are still visited.
        if(parent.renderer != null)
        {
            parent.renderer.enabled = bEnable;
        }
        for(int i=0, max=parent.transform.GetChildCount(); i<max; i++)
        {
            rendererEnable(bEnable, parent.transform.GetChild(i).gameObject);
        }
    }

    // awake

    void Awake()
    {
        // Set in Awake so that the first Update, which comes after Start, begins loading.
        state = new State(startLoading);
    }

    // start

    void Start()
    {
        // 初めは消しておく
        rendererEnable(false, this.gameObject);

        MessageTableAccessor msgTableAccessor = Singleton<MessageTableAccessor>.Instance;

        /// < @change パネル毎の文字列差し替え
        afterText.Text = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_AFTER");
        beforeText.Text = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_BEFORE");
        
        Color col = new Color(1, 0.627451f, 0.6509804f);
        // A self team of a gets the east label and its own colour. Any other value gets the west
        // label and keeps the colour set just above.
        string cur_team_id = Singleton<StrategyDataCache>.Instance.SelfData[ "team" ].ToString();
        string cur_team_message = string.Empty;
        if ( cur_team_id == "a" ) {
            cur_team_message = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_TEAM_EAST");
            col = new Color( 0.627451f, 0.627451f, 1 );
        }
        else{
            cur_team_message = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_TEAM_WEST");
        }
        teamNameText.SetColor( col );
        teamNameText.Text = cur_team_message;
        /// > @change パネル毎の文字列差し替え
    }

    // update

    // パフォーマンスアップのため、更新処理を止める
    void Update()
    {
        // Once construct switches to idle, the empty idle method runs each frame, so no per-frame
        // work remains.
        state.Invoke();
    }

    //////////
    // メイン

    private void startLoading()
    {
        // bFinish tells a synchronous callback, as in the debug path, apart from one that arrives
        // after getLogHash returns.
        bool bFinish = false;
        getLogHash(delegate(object result) {
            Hashtable hash = result == null ? null : (Hashtable)result;
            analize(hash);
            state = new State(construct);
            bFinish = true;
        });

        // When the callback already ran, state is left at construct. Otherwise it becomes loading
        // so startLoading is not run again each frame, and the later callback replaces loading
        // with construct.
        if (!bFinish)
        {
            state = new State(loading);
        }
    }

    private void loading()
    {
    }

    /// <summary>
    /// Runs from Update once after loading, and again from each turn button. It enables the buttons
    /// by position, picks one of three layouts by teamCount, creates the log window and team panels
    /// on first use, fills them from log, then shows renderers and returns to idle.
    /// </summary>
    private void construct()
    {
        if(logList.Count == 0)
        {
            afterButton.controlIsEnabled = false;
            afterIcon.SetActiveRecursively(false);
            beforeButton.controlIsEnabled = false;
            beforeIcon.SetActiveRecursively(false);
        }
        else
        {
            afterButton.controlIsEnabled = true;
            afterIcon.SetActiveRecursively(true);
            beforeButton.controlIsEnabled = true;
            beforeIcon.SetActiveRecursively(true);

            // Both ends can apply at once. For example, with a single log and curTurnId 0, both
            // the after and before controls are disabled.
            if(curTurnId == 0)
            {
                afterButton.controlIsEnabled = false;
                afterIcon.SetActiveRecursively(false);
            }
            if(curTurnId + 1 >= logList.Count)
            {
                beforeButton.controlIsEnabled = false;
                beforeIcon.SetActiveRecursively(false);
            }
        }

        // データがない
        if(logList.Count == 0)
        {
            // With no logs, placeholders are shown and the method returns before the log window or
            // team panels are created. It still sets idle so Update stops calling construct.
            if(logWindow)
            {
                logWindow.gameObject.SetActiveRecursively(false);
            }
            logWindowBG_Battle.SetActiveRecursively(false);
            logWindowBG_NoBattle.SetActiveRecursively(true);
            attackOrderRoot.SetActiveRecursively(false);
            resultRoot.SetActiveRecursively(false);
            turnText.Text     = "------";
            cellPosText.Text  = "------" + " (-----)";
            cellStateText.Text= "-----";
            noDataText.gameObject.SetActiveRecursively(true);
            noDataText.Text = Singleton<MessageTableAccessor>.Instance.getMessage("STRATEGY_MSG_LOG_NODATA");
            noLogText.gameObject.SetActiveRecursively(true);
            noLogText.Text = Singleton<MessageTableAccessor>.Instance.getMessage("STRATEGY_MSG_LOG_NOTEAM");

            rendererEnable(true, this.gameObject);

            state = new State(idle);
            return;
        }

        // teamCount 0 shows both notices, teamCount 1 shows only the no-log notice, and 2 or more
        // switches to the battle background with both notices hidden.
        if(log.flags.teamCount == 0)
        {
            logWindowBG_Battle.SetActiveRecursively(false);
            logWindowBG_NoBattle.SetActiveRecursively(true);
            noDataText.gameObject.SetActiveRecursively(true);
            noDataText.Text = Singleton<MessageTableAccessor>.Instance.getMessage("STRATEGY_MSG_LOG_NOTEAM");
            noLogText.gameObject.SetActiveRecursively(true);
            noLogText.Text = Singleton<MessageTableAccessor>.Instance.getMessage("STRATEGY_MSG_LOG_NODATA");
        }
        else if(log.flags.teamCount == 1)
        {
            logWindowBG_Battle.SetActiveRecursively(false);
            logWindowBG_NoBattle.SetActiveRecursively(true);
            noDataText.gameObject.SetActiveRecursively(false);
            noLogText.gameObject.SetActiveRecursively(true);
            noLogText.Text = Singleton<MessageTableAccessor>.Instance.getMessage("STRATEGY_MSG_LOG_NODATA");
        }
        else
        {
            logWindowBG_Battle.SetActiveRecursively(true);
            logWindowBG_NoBattle.SetActiveRecursively(false);
            noDataText.gameObject.SetActiveRecursively(false);
            noLogText.gameObject.SetActiveRecursively(false);
        }

        // window
        if(logWindow == null)
        {
            // Loaded and parented under logWindowBG once. The later rendererEnable calls on
            // logWindowBG therefore also reach the window's renderers.
            GameObject prefab = SceneResources.load<GameObject>("TextLogWindow");
            GameObject logWindowObject = (GameObject)GameObject.Instantiate(prefab);
            logWindowObject.transform.parent = logWindowBG.transform;
            logWindowObject.transform.localPosition = new Vector3(10f, -10f, -20f);
            logWindow = logWindowObject.GetComponent<TextLogWindow>();
            logWindow.visibleHeight = 236;
            logWindow.setSliderPos(new Vector3(1100f, 11f, 0f));
        }

        // team
        if(res_east == null || res_west == null)
        {
            // Both panels come from the same prefab and start with east on the left. The battle
            // branch below swaps their positions.
            GameObject prefab = SceneResources.load<GameObject>("StrategyResultTeamInfo");
            res_east = (GameObject)GameObject.Instantiate(prefab);
            res_west = (GameObject)GameObject.Instantiate(prefab);
            res_east.transform.parent = resultRoot.transform;
            res_west.transform.parent = resultRoot.transform;

            res_east.transform.localPosition = new Vector3(-434f, 0f, 0f);
            res_west.transform.localPosition = new Vector3( 50f,  0f, 0f);
        }

        // キャプション
        registerCaptionTexts();
        // 序列
        registerAttackOrders();
        // チーム情報
        if(log.flags.teamCount > 0)
        {
            registerTeamResults();
        }

        // ログ
        if(log.flags.teamCount >= 2)
        {
            registerLogMessages();
        }

        // Renderers are enabled after all building so that newly instantiated children under this
        // object and attackOrderRoot become visible, since Start had hidden everything.
        rendererEnable(true, this.gameObject);
        rendererEnable(true, attackOrderRoot);

        // resultRoot is hidden first and res_east is then shown again. Because res_east is a child
        // of resultRoot, this order leaves only the east panel visible.
        if(log.flags.teamCount == 0)
        {
            rendererEnable(false, resultRoot);
            rendererEnable(true, res_east);
            rendererEnable(false, logWindowBG);
            rendererEnable(false, logWindowBG_Battle);
            rendererEnable(true, logWindowBG_NoBattle);
            res_east.transform.localPosition = new Vector3(-192f, 0f, 0f);
            StrategyResultTeamInfo info_east = res_east.GetComponent<StrategyResultTeamInfo>();
            info_east.setMode(StrategyResultTeamInfo.Mode.None);
            info_east.reflesh();
        }
        else if(log.flags.teamCount == 1)
        {
            res_east.transform.localPosition = new Vector3(-192f, 0f, 0f);
            StrategyResultTeamInfo info_east = res_east.GetComponent<StrategyResultTeamInfo>();
            info_east.setMode(StrategyResultTeamInfo.Mode.Single);
            info_east.reflesh();
            rendererEnable(false, res_west);
            rendererEnable(false, logWindowBG);
            rendererEnable(false, logWindowBG_Battle);
            rendererEnable(true, logWindowBG_NoBattle);
        }
        else
        {
            StrategyResultTeamInfo info_east = res_east.GetComponent<StrategyResultTeamInfo>();
            info_east.setMode(StrategyResultTeamInfo.Mode.Battle);
            info_east.reflesh();

            StrategyResultTeamInfo info_west = res_west.GetComponent<StrategyResultTeamInfo>();
            info_west.setMode(StrategyResultTeamInfo.Mode.Battle);
            info_west.reflesh();

            rendererEnable(true, logWindowBG_Battle);
            rendererEnable(false, logWindowBG_NoBattle);
            // In battle mode, west is placed on the left at -434 and east on the right at 50, the
            // reverse of their creation positions.
            res_west.transform.localPosition = new Vector3(-434f, 0f, 0f);
            res_east.transform.localPosition = new Vector3(50f, 0f, 0f);
        }

        // Returns to idle so that, when called from Update, construct does not run again on the
        // next frame.
        state = new State(idle);
    }

    private void idle()
    {
    }

    // ハッシュを渡すと、ハッシュの内容テキストと色フォントサイズのテンプレからなるリストが返ってくる
    private List<TextInfo> createTextInfoList(Hashtable textInfoHash, Hashtable replaceTextHash, string src)
    {
        // Turns a message template into styled runs. Plain text becomes default TextInfo entries,
        // and each element such as <damage/> becomes one entry styled from textInfoHash and filled
        // from replaceTextHash. For example, "<username/> dealt <damage/>" yields username text,
        // then " dealt ", then the damage value in its damage style.
        List<TextInfo> infos = new List<TextInfo>();

        // Wrapping the template in a root element lets XmlTextReader parse text mixed with several
        // sibling elements. The message text must therefore be well-formed XML content.
        string xmlPath = "<s__>"+src+"</s__>";

        StringReader sReader = new StringReader(xmlPath);
        XmlTextReader xReader = new XmlTextReader(sReader);

        string pendingText = string.Empty;
        while(xReader.Read())
        {
            switch(xReader.NodeType)
            {
                case XmlNodeType.Text:
                    // Text nodes are concatenated until the next element. Whitespace-only runs
                    // between elements come back as Whitespace nodes, fall to the default case and
                    // are dropped.
                    pendingText += xReader.Value;//テキストを読込む
                    break;

                case XmlNodeType.Element:
                    //コンテナを読込む
                    if(xReader.Name == "s__")
                    {
                    }
                    else
                    {
                        //エレメントなら文章をパネルにセットして初期化
                        if(pendingText.Length != 0)
                        {
                            TextInfo info = new TextInfo();
                            info.text = pendingText;
                            infos.Add(info);
                            pendingText = string.Empty;
                        }

                        TextInfo tInfo = new TextInfo();

                        // textInfoに名前が登録されていれば取得
                        if(textInfoHash.ContainsKey(xReader.Name))
                        {
                            tInfo = ((TextInfo)textInfoHash[xReader.Name]).clone();
                        }

                        // 名前に対応するテキストがあれば取得
                        if(replaceTextHash.ContainsKey(xReader.Name))
                        {
                            tInfo.text = replaceTextHash[xReader.Name].ToString();
                        }

                        infos.Add(tInfo);
                    }
                    break;

                default:
                    break;
            }
        }
        // Flushes text that follows the last element, so a template with no elements becomes a
        // single default entry.
        if(pendingText.Length != 0)
        {
            TextInfo info = new TextInfo();
            info.text = pendingText;
            infos.Add(info);
        }

        return(infos);
    }

    // ダメージ量に応じた文字情報を取得します
    private TextInfo getDamageTextInfo(Log.Contributor c)
    {
        // Three font sizes with matching offsets are combined with three colours into eight bands.
        // Damage above 200 uses the fallback below.
        int sizeSmall = 24;
        int sizeMiddle = 28;
        int sizeBig = 32;
        int ofsSmall = 0;
        int ofsMiddle = -2;
        int ofsBig = -4;

        Color colorWhite = new Color(1, 1, 1, 1);
        Color colorOrange = new Color(1, .5f, 0, 1f);
        Color colorRed = new Color(1, 0, 0, 1f);

        List<TextInfoCategory> categories = new List<TextInfoCategory>(){
            new TextInfoCategory(20, new TextInfo(10, sizeSmall, colorWhite, FontStyle.Bold, ofsSmall)),
            new TextInfoCategory(50, new TextInfo(10, sizeSmall, colorOrange, FontStyle.Bold, ofsSmall)),
            new TextInfoCategory(75, new TextInfo(10, sizeSmall, colorRed, FontStyle.Bold, ofsSmall)),
            new TextInfoCategory(100, new TextInfo(10, sizeMiddle, colorWhite, FontStyle.Bold, ofsMiddle)),
            new TextInfoCategory(125, new TextInfo(10, sizeMiddle, colorOrange, FontStyle.Bold, ofsMiddle)),
            new TextInfoCategory(150, new TextInfo(10, sizeMiddle, colorRed, FontStyle.Bold, ofsMiddle)),
            new TextInfoCategory(175, new TextInfo(10, sizeBig, colorWhite, FontStyle.Bold, ofsBig)),
            new TextInfoCategory(200, new TextInfo(10, sizeBig, colorOrange, FontStyle.Bold, ofsBig)),
        };
        // Takes the first band whose max is at least the damage. For example, 60 gives small red
        // (max 75), 120 gives middle orange (max 125), 250 falls through to big red, and negative
        // damage gets small white.
        for(int i=0; i<categories.Count; i++)
        {
            if(c.damage <= categories[i].max)
            {
                return(categories[i].info);
            }
        }
        return(new TextInfo(10, sizeBig, colorRed, FontStyle.Bold, ofsBig));
    }

    // ログを作成します
    private void createContributeText(Log.Contributor c)
    {
        // The keys must match element names used in the message templates. Only damage receives a
        // style; the other names are filled with default-styled text.
        Hashtable textInfoHash = new Hashtable(){
            {"damage", getDamageTextInfo(c)},
        };
        Hashtable replaceTextHash = new Hashtable(){
            {"damage", c.damage.ToString()},
            {"username", c.userName},
            {"skillnum", c.skillNum.ToString()},
            {"skillname", c.firstSkillName},
            {"team", c.teamName},
            {"bushoname", c.bushoName},
        };

        MessageTableAccessor msgTableAccessor = Singleton<MessageTableAccessor>.Instance;
        string msg = string.Empty;

        // The key is chosen from first-attack or ranked, skill count 0, 1 or more, and whether the
        // hit was critical. For example, a ranked contributor with three skills and a good
        // critical gets STRATEGY_MSG_LOG_LOW_2SK_CRI.
        if(c.bFirst)
        {
            if(c.skillNum == 0)
            {
                if(c.criticalType == CriticalType.none)
                {
                    msg = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_VAN_NOSK_NOCRI");
                }
                else
                {
                    msg = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_VAN_NOSK_CRI");
                }
            }
            else if(c.skillNum == 1)
            {
                if(c.criticalType == CriticalType.none)
                {
                    msg = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_VAN_1SK_NOCRI");
                }
                else
                {
                    msg = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_VAN_1SK_CRI");
                }
            }
            else
            {
                if(c.criticalType == CriticalType.none)
                {
                    msg = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_VAN_2SK_NOCRI");
                }
                else
                {
                    msg = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_VAN_2SK_CRI");
                }
            }
        }
        else
        {
            if(c.skillNum == 0)
            {
                if(c.criticalType == CriticalType.none)
                {
                    msg = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_LOW_NOSK_NOCRI");
                }
                else
                {
                    msg = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_LOW_NOSK_CRI");
                }
            }
            else if(c.skillNum == 1)
            {
                if(c.criticalType == CriticalType.none)
                {
                    msg = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_LOW_1SK_NOCRI");
                }
                else
                {
                    msg = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_LOW_1SK_CRI");
                }
            }
            else
            {
                if(c.criticalType == CriticalType.none)
                {
                    msg = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_LOW_2SK_NOCRI");
                }
                else
                {
                    msg = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_LOW_2SK_CRI");
                }
            }
        }

        // Each run becomes one addText call, and registerToLine then closes them into a single log
        // line.
        List<TextInfo> infos = createTextInfoList(textInfoHash, replaceTextHash, msg);
        foreach(TextInfo info in infos)
        {
            logWindow.addText(info.characterSize, info.fontSize, info.text, info.color, info.fontStyle, info.ofsY);
        }
        logWindow.registerToLine();

        // The overwhelming-attack line, when its conditions hold, is written directly after the
        // contributor's own line.
        createMassiveAttackText(c);
    }

    // 圧倒的かどうかのフラグ
    private void createMassiveAttackText(Log.Contributor c)
    {
        Hashtable textInfoHash = new Hashtable(){
            {"damage", new TextInfo(10, 24, new Color(1, .5f, 0), FontStyle.Bold)}
        };
        Hashtable replaceTextHash = new Hashtable(){
            {"team", c.teamName},
            {"party", c.partyName},
        };

        // Any team other than east is treated as facing east.
        int enemyTotal = getTotalSolderNum( c.team == "east" ? 
                                             "west" : "east" );
        int totalNum = getTotalSolderNum(c.team);

        // 過戦準備チェック
        if( enemyTotal == 0 || ( totalNum + enemyTotal ) < 10000 ) {
            return;
        }
        // 条件以上超えている
        MessageTableAccessor msgTableAccessor = Singleton<MessageTableAccessor>.Instance;

        // Compares the contributor's total with the enemy's pre-battle force. For example, total
        // 45000 against 60000 gives 0.75, which meets 2/3 and selects GREAT.
        float damageRatio = (float)c.total / enemyTotal;
        string msg = string.Empty;
        // The checks run from the highest ratio down, so each ratio gets only the strongest
        // message it qualifies for.
        if(damageRatio >= 1.0f)
        {
            msg = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_HIGH_AWESOME");
        }
        else if(damageRatio >= 2.0f/3)
        {
            msg = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_HIGH_GREAT");
        }
        else if(damageRatio >= 1.0f/2)
        {
            msg = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_HIGH_GOOD");
        }
        else if(damageRatio >= 1.0f/3)
        {
            msg = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_HIGH_OK");
        }
        else
        {
            // Below one third, no line is added and registerToLine is not called.
            return;
        }

        List<TextInfo> infos = createTextInfoList(textInfoHash, replaceTextHash, msg);
        foreach(TextInfo info in infos)
        {
            logWindow.addText(info.characterSize, info.fontSize, info.text, info.color, info.fontStyle, info.ofsY);
        }
        logWindow.registerToLine();
    }

    // 結果を表示する
    private void createResultText(Log.TeamResult c)
    {
        Hashtable textInfoHash = new Hashtable(){
            {"damage", new TextInfo(10, 24, new Color(1, .5f, 0), FontStyle.Bold)}
        };
        // Several values are ints. createTextInfoList turns them into text with ToString.
        Hashtable replaceTextHash = new Hashtable(){
            {"team", c.teamName},
            {"entrypartynum", c.playerCount},
            {"remainpartynum", c.afterPlayerCount},
            {"entrysoldiernum", c.prevForceSize},
            {"remainsoldiernum", c.afterForceSize},
            {"merit", c.palms},
        };

        MessageTableAccessor msgTableAccessor = Singleton<MessageTableAccessor>.Instance;
        string msg = string.Empty;

        // A force of exactly 0 after battle selects the dead message. Any other value, including a
        // negative one, selects the alive message.
        if(c.afterForceSize == 0)
        {
            msg = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_STATE_DEAD");
        }
        else
        {
            msg = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_STATE_ALIVE");
        }

        List<TextInfo> infos = createTextInfoList(textInfoHash, replaceTextHash, msg);
        foreach(TextInfo info in infos)
        {
            logWindow.addText(info.characterSize, info.fontSize, info.text, info.color, info.fontStyle, info.ofsY);
        }
        logWindow.registerToLine();
    }

    // 拠点状態
    private void createBattlePointText(Log.TeamResult c)
    {
        Hashtable textInfoHash = new Hashtable(){
            {"damage", new TextInfo(10, 24, new Color(1, .5f, 0), FontStyle.Bold)}
        };
        Hashtable replaceTextHash = new Hashtable(){
            {"merit", c.palms},
            {"team", c.teamName},
        };

        MessageTableAccessor msgTableAccessor = Singleton<MessageTableAccessor>.Instance;
        // One merit line is written for each team after all the result lines.
        string msg = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_MERIT");

        List<TextInfo> infos = createTextInfoList(textInfoHash, replaceTextHash, msg);
        foreach(TextInfo info in infos)
        {
            logWindow.addText(info.characterSize, info.fontSize, info.text, info.color, info.fontStyle, info.ofsY);
        }
        logWindow.registerToLine();
    }

    //////////
    // オブジェクト構築

    // キャプションテキスト
    private void registerCaptionTexts()
    {
        MessageTableAccessor msgTableAccessor = Singleton<MessageTableAccessor>.Instance;
        // Shows the turn number after the translated turn label, and the cell position followed by
        // its terrain name in parentheses.
        turnText.Text     = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_TURN") + " " + log.turn;
        cellPosText.Text  = log.field.position + " (" + log.field.terrainName + ")";
        cellStateText.Text= log.field.occupiedState;
    }

    // チーム情報を変形して登録する
    private void registerTeamResults()
    {
        MessageTableAccessor msgTableAccessor = Singleton<MessageTableAccessor>.Instance;

        // team情報

        int teamCount = log.teamResults.Count;

        if(teamCount > 2)
        {
            teamCount = 2;
        }

        // Maps index 0 to 1 and 1 to 0, so each panel can find the other team's entry in
        // teamResults.
        Hashtable teamHash = new Hashtable(){{0, 1}, {1, 0}};

        // 一戦闘のみ
        if(log.teamResults.Count == 1)
        {
            StrategyResultTeamInfo info = res_east.GetComponent<StrategyResultTeamInfo>();
            info.setMode(StrategyResultTeamInfo.Mode.Single);

            Log.TeamResult result = log.teamResults[0];
            info.helpRatio = result.aroundRatio;
            info.merit = result.palms;
            info.post_playerNum = result.afterPlayerCount;
            info.pre_playerNum = result.playerCount;
            info.post_soldierNum = result.afterForceSize;
            info.pre_soldierNum = result.prevForceSize;
            info.resultState = result.resultState;
            info.occupationState = result.occupationState;
            info.setTeamFromName(result.team);

            // 行動履歴もここで取得する
            string actionText = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_SELECTACTION_TERM") + " ";
            for(int i=0; i<result.commands.Count; i++)
            {
                Log.TeamResult.Command cmd = result.commands[i];
                actionText += (cmd.name + " " + cmd.num.ToString() + "  ");
            }

            info.selectActionText.Text = actionText;

            info.reflesh();
        }
        // 二戦闘のみ
        else if(log.teamResults.Count == 2)
        {
            List<StrategyResultTeamInfo> infos = new List<StrategyResultTeamInfo>();

            // teamResults[0] fills res_east and teamResults[1] fills res_west, following list
            // order rather than each entry's team field.
            infos.Add( res_east.GetComponent<StrategyResultTeamInfo>());
            infos.Add( res_west.GetComponent<StrategyResultTeamInfo>());

            for(int i=0; i<log.teamResults.Count; i++)
            {
                StrategyResultTeamInfo info = infos[i];

                info.setMode(StrategyResultTeamInfo.Mode.Battle);

                Log.TeamResult result = log.teamResults[i];
                Log.TeamResult opponentResult = log.teamResults[(int)teamHash[i]];
                info.helpRatio = result.aroundRatio;
                info.merit = result.palms;
                info.post_playerNum = result.afterPlayerCount;
                info.pre_playerNum = result.playerCount;
                info.post_soldierNum = result.afterForceSize;
                info.pre_soldierNum = result.prevForceSize;
                info.resultState = result.resultState;
                info.occupationState = result.occupationState;
                info.setTeamFromName(result.team);

                // 行動履歴もここで取得する
                string actionText = msgTableAccessor.getMessage("STRATEGY_MSG_LOG_SELECTACTION_TERM") + " ";
                for(int j=0; j<log.teamResults[i].commands.Count; j++)
                {
                    Log.TeamResult.Command cmd = log.teamResults[i].commands[j];
                    actionText += (cmd.name + " " + cmd.num.ToString() + "  ");
                }

                info.selectActionText.Text = actionText;

                info.reflesh();
            }

        }
    }

    // チームの戦闘前の総兵力を取得
    private int getTotalSolderNum(string teamName)
    {
        // teamResults is indexed by side, so a missing side returns 0. For example, with one
        // result, west gives index 1, which is not less than Count 1, so the result is 0 and
        // createMassiveAttackText skips its line.
        int index = getTeamIndex(teamName);
        if( index >= log.teamResults.Count )
        {
            return 0;
        }
        return log.teamResults[index].prevForceSize;
    }

    // 攻撃順
    private void registerAttackOrders()
    {
        // order.team is always east or west after Log.setup, so the casts below find an entry.
        Hashtable teamHash = new Hashtable()
        {
            {"east", StrategyResultAttackOrder.Team.East},
            {"west", StrategyResultAttackOrder.Team.West},
        };

        Hashtable typeHash = new Hashtable(){
            {PartyType.preSword, StrategyResultAttackOrder.Type.Sword},
            {PartyType.postSword, StrategyResultAttackOrder.Type.Sword},
            {PartyType.preLance, StrategyResultAttackOrder.Type.Lance},
            {PartyType.postLance, StrategyResultAttackOrder.Type.Lance},
            {PartyType.preBow, StrategyResultAttackOrder.Type.Bow},
            {PartyType.postBow, StrategyResultAttackOrder.Type.Bow},
            {PartyType.preHorse, StrategyResultAttackOrder.Type.Horse},
            {PartyType.postHorse, StrategyResultAttackOrder.Type.Horse},
            {PartyType.preGun, StrategyResultAttackOrder.Type.Gun},
            {PartyType.postGun, StrategyResultAttackOrder.Type.Gun},
        };

        // attackOrder.children -> remove
        for(int i=0, max=attackOrderRoot.transform.GetChildCount(); i<max; i++)
        {
            Destroy(attackOrderRoot.transform.GetChild(i).gameObject);
        }

        // PartyType
        GameObject attackOrderPrefab = SceneResources.load<GameObject>("StrategyResultAttackOrder");
        int width = 110;
        int height = 36;
        int rowNum = 10;
        float aniInterval = 0.08f;
        // Ten slots are always built. Because j stays below rowNum, the y offset is 0 and x is
        // j*110. For example, slot 3 is at x 330 and starts its animation 0.24 seconds later.
        for(int j=0; j<rowNum; j++)
        {
            GameObject attackOrderObject = (GameObject)GameObject.Instantiate(attackOrderPrefab);
            attackOrderObject.transform.parent = attackOrderRoot.transform;
            attackOrderObject.transform.localPosition = new Vector3(j%rowNum*width, -1f*(j/rowNum)*height, 0);
            StrategyResultAttackOrder info = attackOrderObject.GetComponent<StrategyResultAttackOrder>();
            float aniOfsTime = j*aniInterval;

            // ログがない
            if( log.flags.teamCount < 2 )
            {
                info.setupNull(0f, false);
            }
            // ログがある
            else if( j < log.attackOrders.Count )
            {
                Log.AttackOrder order = log.attackOrders[j];
                // Formation is 0 for forward parties and 1 for back ones, and each pre/post pair
                // maps to the same arms type.
                info.setup(aniOfsTime,
                           order.order,
                           (StrategyResultAttackOrder.Team)teamHash[order.team],
                           (StrategyResultAttackOrder.Formation)(isForward(order.type) ? 0 : 1),
                           (StrategyResultAttackOrder.Type)typeHash[order.type],
                           order.damage);
            }
            // ログがないがフレームはある
            else
            {
                // Slots beyond the number of attack orders keep their frame and staggered delay
                // but show no data.
                info.setupNull(aniOfsTime, true);
            }
        }
    }

    // 武将のログ
    private void registerLogMessages()
    {
        // log.list addall
        logWindow.flashBuffer();

        // logs.each -> createText
        int len = log.contributors.Count;
        // Contributor lines come first, in the order Log.setup added them: first attackers, then
        // ranked entries.
        for(int i=0; i<len; i++)
        {
            Log.Contributor log_info = log.contributors[i];
            createContributeText(log_info);
        }
        // resultしかねーや
        len = log.teamResults.Count;
        for(int i=0; i<len; i++)
        {
            Log.TeamResult log_info = log.teamResults[i];
            createResultText(log_info);
        }
        // 拠点状態
        for(int i=0; i<len; i++)
        {
            Log.TeamResult log_info = log.teamResults[i];
            createBattlePointText(log_info);
        }
        // logwindowとscrollbar
        logWindow.inverseList();
        logWindow.reflesh();
    }

    private void analize(Hashtable hash)
    {
        // Only keys "0" to maxLogNum_g-1 are read. An entry with the key "10" or higher is never
        // parsed.
        for(int i=0; i<maxLogNum_g; i++)
        {
            Hashtable logHash = HashAccessFuncs.getHash(hash, i.ToString());
            if(logHash != null && logHash.Count > 0)
            {
                Log parsedLog = new Log();
                parsedLog.setup(logHash, positionStr);
                logList.Add(parsedLog);
            }
        }

        if(logList.Count > 0)
        {
            // Shows the first parsed entry, which matches the initial curTurnId of 0.
            log = logList[0];
        }
    }

    // サーバの戦略ログ
    private delegate void HashCallback(object hash);
    /// <summary>
    /// The callback receives the logs Hashtable, or null when the server returns nothing. In debug
    /// mode it is called before this method returns.
    /// </summary>
    private void getLogHash(HashCallback callback)
    {
        if(bDebug)
        {
            callback(createDebugLogHash());
            return;
        }

        // Queues the request on the reliable RPC queue. The queue hands over the web client as
        // sender, and the request uses positionStr as the cell.
        ServiceLocator<RpcQueue>.Instance.reliable(delegate (object sender) {
            WebApiClient client = (WebApiClient)sender;
            client.getStrategyLogs(string.Empty, positionStr, delegate (object result) 
            {
                Hashtable hash = result != null ? (Hashtable)result : null;
                callback(hash);
            });
        });
    }

    // 座標情報受け取り用
    public void setPosition(string posStr)
    {
        // Stores the cell used by the next request and caption. It has to be set before the first
        // Update to affect the initial load.
        this.positionStr = posStr;
    }

    // 合戦場情報受け取り用
    public void setBattleField(string field)
    {
        // Resolves the field name to a catalog id through the battlefield table and stores it.
        StrategyBattleFieldTableAccessor tableAccessor = Singleton<StrategyBattleFieldTableAccessor>.Instance;
        battleFieldCatalogId = tableAccessor.getCatalogId(field);
    }

    //////////
    // デバッグ用

    private Hashtable createDebugLogHash()
    {
        // Builds ten logs in the server's shape, keyed "0" to "9", using team keys a and b, for
        // use when bDebug is set.
        Hashtable logsHash = new Hashtable();

        // Each inner list chooses which of the order steps below appear in that log and in what
        // sequence.
        List<List<int>> dubugCase = new List<List<int>>(){
            new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8 },
            new List<int>() { 2, 1, 3, 4, 0, 5, 6 },
            new List<int>() { 5, 6, 2, 3, 1, 4, 0, 7 },
            new List<int>() { 3, 2, 8, 1, 4, 0, 6, 7, 5 },
            new List<int>() { 0, 1, 3, 2, 4 },
            new List<int>() { 0, 1 },
            new List<int>() { 6, 5, 2 },
            new List<int>() { 2, 1, 7, 8, 5 },
            new List<int>() { 1, 6, 3, 2, 4, 5 },
            new List<int>() { 0, 8, 6, 4, 7, 1, 3 },
        };

        // マスタ
        Hashtable ordersMaster = new Hashtable()
        {
            {"0", "attacksuccess-win"},
            {"1", "attackfail-lose"},
            {"2", "attackfail-loseclose"},
            {"3", "attackfail-destruct"},

            {"4", "defencesuccess-win"},
            {"5", "defencefail-lose"},
            {"6", "defencesuccess-winclose"},
            {"7", "defencefail-destruct"},

            {"8", "deadlock-advantage"},
            {"9", "deadlock-disadvantage"},

            {"10", "coution"},
            {"11", "occupationsuccess"},
        };

        // flags.teamCount cycles 0, 1, 2 and turn runs from 11 down to 2, so the debug logs cover
        // all three layouts.
        for(int i=0; i<10; i++)
        {
            Hashtable dammy_flags = new Hashtable(){
                {"teamCount", i%3},
            };
            Hashtable dammy_field = new Hashtable()
            {
                {"terrainId", "flat"},
                {"occupied", "west"},
                {"buildingId", "none"}
            };

            // ダメージランキングとか

            Hashtable order = new Hashtable()
            {
                {"0", new Hashtable(){
                    {"a", new Hashtable(){
                        {"forwardArrow", (0+10*i)},
                    }},
                    {"b", new Hashtable(){
                        {"forwardArrow", (1+6*i)},
                        {"forwardGun", (20+5*i)},
                    }},
                }},
                {"1", new Hashtable(){
                    {"a", new Hashtable(){
                        {"forwardHorse", (21+7*i)},
                    }},
                    {"b", new Hashtable(){
                        {"forwardSpear", (50+4*i)},
                    }},
                }},
                {"2", new Hashtable(){
                    {"a", new Hashtable(){
                        {"forwardSpear", (51+3*i)},
                        {"forwardGun", (75+2*i)},
                    }},
                    {"b", new Hashtable(){
                        {"backArrow", (76+10*i)},
                    }},
                }},
                {"3", new Hashtable(){
                    {"a", new Hashtable(){
                        {"forwardSword", (100+5*i)},
                    }},
                    {"b", new Hashtable(){
                        {"backSpear", (101+1*i)},
                        {"backGun", (125+2*i)},
                    }},
                }},
                {"4", new Hashtable(){
                    {"a", new Hashtable(){
                        {"backHorse", (126+6*i)},
                        {"backGun", (150+9*i)},
                    }},
                    {"b", new Hashtable(){
                        {"forwardSword", (151+3*i)},
                    }},
                }},
                {"5", new Hashtable(){
                    {"a", new Hashtable(){
                        {"backSpear", (175+4*i)},
                    }},
                    {"b", new Hashtable(){
                        {"forwardHorse", (176+5*i)},
                    }},
                }},
                {"6", new Hashtable(){
                    {"b", new Hashtable(){
                        {"backHorse", (200+6*i)},
                    }},
                }},
                {"7", new Hashtable(){
                    {"a", new Hashtable(){
                        {"backSword", (201+7*i)},
                    }},
                }},
                {"8", new Hashtable(){
                    {"b", new Hashtable(){
                        {"backSword", (2000+8*i)},
                    }},
                }},
            };

            Hashtable damageOrder = new Hashtable();
            // Renumbers the chosen steps from zero, as Log.setup expects. For example, for i = 5
            // the list {0, 1} becomes keys "0" and "1" holding steps "0" and "1".
            for(int j=0; j<dubugCase[i].Count; j++)
            {
                damageOrder.Add(j.ToString() , order[dubugCase[i][j].ToString()]);
            }

            Hashtable team_east = new Hashtable(){
                {"playerCount", i*5},
                {"prevCharacterCount", 40},
                {"prevForceSize", 80000},
                {"afterCharacterCount", 30},
                {"afterForceSize", 76985},
                {"aroundRatio", 9},
                {"palms", 2000},
                {"cellresult", ordersMaster[(i%12).ToString()]},
                {"status", i%13},
                {"command", new Hashtable(){
                    {"0", new Hashtable(){
                        {"command", "march"},
                        {"count", 5},
                    }},
                    {"1", new Hashtable(){
                        {"command", "wait"},
                        {"count", 2},
                    }},
                    {"2", new Hashtable(){
                        {"command", "supply"},
                        {"count", 1},
                    }},
                    {"3", new Hashtable(){
                        {"command", "other"},
                        {"count", 12},
                    }},
                }},
            };
            Hashtable team_west = new Hashtable(){
                {"playerCount", 4},
                {"prevCharacterCount", 45},
                {"prevForceSize", 60000},
                {"afterCharacterCount", 30},
                {"afterForceSize", 48904},
                {"aroundRatio", 3},
                {"palms", 3000},
                {"cellresult", ordersMaster[((i+6)%12).ToString()]},
                {"status", (i+6)%13},
                {"command", new Hashtable(){
                    {"0", new Hashtable(){
                        {"command", "wait"},
                        {"count", 500},
                    }},
                    {"1", new Hashtable(){
                        {"command", "supply"},
                        {"count", 200},
                    }},
                    {"2", new Hashtable(){
                        {"command", "march"},
                        {"count", 170},
                    }},
                    {"3", new Hashtable(){
                        {"command", "other"},
                        {"count", 425},
                    }},
                }},
            };

            Hashtable info = new Hashtable(){
                {"a", team_east},
                {"b", team_west},
            };

            Hashtable detail = new Hashtable()
            {
                {"firstAttack", new Hashtable()
                    {
                        {"a", new Hashtable()
                            {
                                {"player", "dummyPlayerA"},
                                {"atk", 1280},
                                {"baseId", "chara1_00001_01"},
                                {"position", "forwardArrow"},
                                {"damage", 0+5*i},
                                {"total", 0},
                                {"skills", new Hashtable(){
                                    {"0", "skill1_01001_01"},
                                }}
                            }
                        },
                        {"b", new Hashtable()
                            {
                                {"player", "dummyPlayerA"},
                                {"atk", 1280},
                                {"baseId", "chara1_00001_01"},
                                {"position", "forwardArrow"},
                                {"damage", 20+25*i },
                                {"total", 856+10000*i},
                                {"skills", new Hashtable(){
                                    {"0", "skill1_01001_01"},
                                    {"1", "skill1_01006_01"},
                                }}
                            }
                        },
                    }
                },
                {"damageRank", new Hashtable()
                    {
                        {"a", new Hashtable()
                            {
                                {"0", new Hashtable()
                                    {
                                        {"player", "dummyPlayerA"},
                                        {"atk", 1750},
                                        {"baseId", "chara1_00001_01"},
                                        {"position", "backGun"},
                                        {"damage", 21+25000*i},
                                        {"total", 2663+i*10000},
                                        {"skills", new Hashtable(){}}
                                    }
                                },
                                {"1", new Hashtable()
                                    {
                                        {"player", "dummyPlayerB"},
                                        {"atk", 1500+10*i},
                                        {"baseId", "chara1_00001_01"},
                                        {"position", "forwardSword"},
                                        {"damage", 50+25*i},
                                        {"total", 2197+5000*i},
                                        {"skills", new Hashtable(){}}
                                    }
                                },
                                {"2", new Hashtable()
                                    {
                                        {"player", "dummyPlayerB"},
                                        {"atk", 1500},
                                        {"baseId", "chara1_00001_01"},
                                        {"position", "backHorse"},
                                        {"damage", 51+1500*i},
                                        {"total", 1555+8000*i},
                                        {"skills", new Hashtable(){}}
                                    }
                                },
                                {"3", new Hashtable()
                                    {
                                        {"player", "dummyPlayerA"},
                                        {"atk", 2500},
                                        {"baseId", "chara1_00001_01"},
                                        {"position", "forwardGun"},
                                        {"damage", 75+25*i},
                                        {"total", 1414+12000*i},
                                        {"skills", new Hashtable(){}}
                                    }
                                },
                            }
                        },
                        {"b", new Hashtable()
                            {
                                {"0", new Hashtable()
                                    {
                                        {"player", "dummyPlayerA"},
                                        {"atk", 1750+20*i},
                                        {"baseId", "chara1_00001_01"},
                                        {"position", "backGun"},
                                        {"damage", 76+10000*i},
                                        {"total", 2663+9000*i},
                                        {"skills", new Hashtable(){}}
                                    }
                                },
                                {"1", new Hashtable()
                                    {
                                        {"player", "dummyPlayerB"},
                                        {"atk", 1500+10*i},
                                        {"baseId", "chara1_00001_01"},
                                        {"position", "forwardSword"},
                                        {"damage", 100+25*i},
                                        {"total", 2197+10000*i},
                                        {"skills", new Hashtable(){}}
                                    }
                                },
                                {"2", new Hashtable()
                                    {
                                        {"player", "dummyPlayerB"},
                                        {"atk", 1500},
                                        {"baseId", "chara1_00001_01"},
                                        {"position", "backHorse"},
                                        {"damage", 101+25*i},
                                        {"total", 1555+8000*i},
                                        {"skills", new Hashtable(){}}
                                    }
                                },
                                {"3", new Hashtable()
                                    {
                                        {"player", "dummyPlayerA"},
                                        {"atk", 2500},
                                        {"baseId", "chara1_00001_01"},
                                        {"position", "forwardGun"},
                                        {"damage", 125+30000*i},
                                        {"total", 1414+7000*i},
                                        {"skills", new Hashtable(){}}
                                    }
                                },
                            }
                        }
                    }
                }
            };

            Hashtable logHash = new Hashtable()
            {
                {"turn", (11-i)},
                {"flags", dammy_flags},
                {"field", dammy_field},
                {"info", info},
                {"damage", damageOrder},
                {"detail", detail},
            };
            // Keys match the range analize reads, so all ten debug logs are parsed.
            logsHash[i.ToString()] = logHash;
        }
        return(logsHash);
    }
}
