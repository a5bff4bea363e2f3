/*
 * Turns a battle's raw event table into an ordered list of display messages (procMessages) for the
 * battle log. setup sorts the events into roughProcesses, runs an initial analysis pass, then
 * walks the events with one shared ProcessEnumerator. It branches into a round-based flow for
 * normal battles and a turn/round/phase flow for boss battles. Each setup* walker consumes the run
 * of events it understands and hands control back so the caller's next() lands on the first event
 * it did not handle. One HPManager is threaded through the walk, and messages are built from the
 * difference between its state before and after each event.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class BattleLogManager
{
    public partial class Process
    {
        /// <summary>
        /// Message identifiers passed to the ProcMessage constructor; each message added to
        /// procMessages carries one of these as its msg.
        /// </summary>
        public const string msg_initialize = "msg_initialize";
        public const string msg_cannon = "msg_cannon";
        public const string msg_attribbonus_a = "msg_attribbonus_a";
        public const string msg_attribbonus_d = "msg_attribbonus_d";
        public const string msg_skill_a = "msg_skill_a";
        public const string msg_skill_d = "msg_skill_d";
        public const string msg_combo_a = "msg_combo_a";
        public const string msg_combo_d = "msg_combo_d";
        public const string msg_tactics_a = "msg_tactics_a";
        public const string msg_tactics_d = "msg_tactics_d";
        public const string msg_preround_initialize = "msg_preround_initialize";
        public const string msg_round_friend = "msg_round_friend";
        public const string msg_round_begin = "msg_round_begin";
        public const string msg_round_eff_begin = "msg_round_eff_begin";
        public const string msg_round_attrib_a = "msg_round_attrib_a";
        public const string msg_round_attrib_d = "msg_round_attrib_d";
        public const string msg_round_skill_a = "msg_round_skill_a";
        public const string msg_round_skill_d = "msg_round_skill_d";
        public const string msg_round_combo_a = "msg_round_combo_a";
        public const string msg_round_combo_d = "msg_round_combo_d";
        public const string msg_round_tactics_a = "msg_round_tactics_a";
        public const string msg_round_tactics_d = "msg_round_tactics_d";
        public const string msg_round_hidden_power_a = "msg_round_hidden_power_a";
        public const string msg_round_hidden_power_d = "msg_round_hidden_power_d";
        public const string msg_round_eff_end = "msg_round_eff_end";
        public const string msg_round_end = "msg_round_end";
        public const string msg_final_result = "msg_final_result";

        /// <summary>
        /// Both are assigned in setup and must be set before any setup* walker runs; the walkers
        /// read initial stats from information and append rescuing friends to information.friends.
        /// </summary>
        Information information = null;
        BattleLogManager logManager = null;
        bool bBoss = false;

        /// <summary>
        /// Every event from the input table as a ProcInfo, filled and sorted once in setup; the
        /// enumerator walks this list.
        /// </summary>
        public List<ProcInfo> roughProcesses = new List<ProcInfo>();
        /// <summary>
        /// Output of the whole walk, appended in event order; a message may still receive values
        /// after it is added, such as the round-end change in setupPlayerAttack.
        /// </summary>
        public List<ProcMessage> procMessages = new List<ProcMessage>();

        /// <summary>
        /// Two rows of BIT_USER.MAX counters, row 0 for the attacker and row 1 for the defender,
        /// all starting at 0 (built in the constructor).
        /// </summary>
        List<List<int>> skillAndTacticsVoiceNum = new List<List<int>>();

        // round
        int curRoundId = -1;
        int curRound = -1;
        /// <summary>
        /// One entry per finished boss-battle phase, added as false at endPlayer or endMonster; the
        /// last entry is set to true when a round closes or a new round begins. Its Count at
        /// message time becomes the message's roundId.
        /// </summary>
        List<bool> roundSeparatorList = new List<bool>();

        HPResult hpResult = new HPResult();

        /// <summary>
        /// Plate names collected from successful pre-round skill and tactics blocks, in the order
        /// those blocks are met.
        /// </summary>
        public List<string> skillPlates = new List<string>();
        public List<string> tacticsPlates = new List<string>();

        /// <summary>
        /// One-shot flags kept across the whole setup so checkOverkillFlags marks the first
        /// overkill and the first complete overkill only once per battle.
        /// </summary>
        bool bAlreadyOverKillStarted = false;
        bool bAlreadyCompOverKill = false;

        public Process()
        {
            // Builds the 2 x BIT_USER.MAX counter table so both accessors below can index it
            // without bounds growth.
            for (int i=0; i<2; ++i)
            {
                List<int> lst = new List<int>();
                for (int j=0; j<(int)BIT_USER.MAX; ++j)
                {
                    lst.Add(0);
                }
                skillAndTacticsVoiceNum.Add(lst);
            }
        }

        static int debugId = 5;

        /// <summary>
        /// Any target other than Defender reads row 0; order must be below BIT_USER.MAX or the list
        /// indexer throws.
        /// </summary>
        public int getSkillAndTacticsVoiceNum(Target target, int order)
        {
            int targetNum = (target == Target.Defender) ? 1 : 0;

            return skillAndTacticsVoiceNum[targetNum][order];
        }
        /// <summary>
        /// Same row mapping as the getter; count is added to the existing value, so repeated calls
        /// accumulate.
        /// </summary>
        public void addSkillAndTacticsVoiceNum(Target target, int order, int count)
        {
            int targetNum = (target == Target.Defender) ? 1 : 0;

            skillAndTacticsVoiceNum[targetNum][order] += count;
        }

        /// <summary>
        /// Per-side labels for slots 0 to 4.
        /// </summary>
        public static string[] a_ods = { "A0", "A1", "A2", "A3", "A4" };
        public static string[] d_ods = { "D0", "D1", "D2", "D3", "D4" };

        /// <summary>
        /// Reads value.type as the side and value.position as the slot, then writes value.param's
        /// atk, def and int into that slot. Returns without change when the event has no value
        /// table.
        /// </summary>
        static void updateADI(ProcessEnumerator enm,HPManager hpMng)
        {
            Hashtable hash = HashAccessFuncs.getHash(enm.cur().hash,"value");
            if(hash == null) return;

            string type = HashAccessFuncs.getStr(hash, "type");
            int targetNum = convTargetStrToNumber(type);

            string position = HashAccessFuncs.getStr(hash, "position");
            int order = convOrderStrToNumber(position);

            Hashtable param = HashAccessFuncs.getHash(hash,"param");
            long atk = HashAccessFuncs.getLong(param,"atk");
            long def = HashAccessFuncs.getLong(param,"def");
            long intel = HashAccessFuncs.getLong(param,"int");
            hpMng.updateADI(targetNum, order, atk,def,intel);
        }
        /// <summary>
        /// Like updateADI but without a position: the three stats go to the side's totals.
        /// </summary>
        static void updateADITotal(ProcessEnumerator enm,HPManager hpMng)
        {
            Hashtable hash = HashAccessFuncs.getHash(enm.cur().hash, "value");
            if(hash == null) return;

            string type = HashAccessFuncs.getStr(hash, "type");
            int targetNum = convTargetStrToNumber(type);

            Hashtable param = HashAccessFuncs.getHash(hash, "param");
            long atk = HashAccessFuncs.getLong(param, "atk");
            long def = HashAccessFuncs.getLong(param, "def");
            long intel = HashAccessFuncs.getLong(param, "int");
            hpMng.updateADITotal(targetNum,atk,def,intel);
        }
        /// <summary>
        /// Here param is read as a plain integer HP, not as a table, and it replaces the side's
        /// current HP.
        /// </summary>
        static void updateHpForRepair(ProcessEnumerator enm,HPManager hpMng)
        {
            Hashtable hash = HashAccessFuncs.getHash(enm.cur().hash, "value");
            if(hash == null) return;
            string type = HashAccessFuncs.getStr(hash,"type");
            int targetNum = convTargetStrToNumber(type);

            int hp = HashAccessFuncs.getInt(hash,"param");
            hpMng.updateHP(targetNum,hp);
        }

        Hashtable debugCreateFriendResucueHash(string name,string baseId,int grade,string voice,int damage)
        {
            Hashtable uData = new Hashtable();
            uData.Add("name", name);
            uData.Add("baseId", baseId);
            uData.Add("grade", grade);
            uData.Add("voice", voice);
            uData.Add("damage", damage);
            uData.Add("level", 5);
            uData.Add("country", "country01");
            uData.Add("countryRankId", "countryRank_010");
            Hashtable hash = new Hashtable();
            hash.Add("event", "friendRescue");
            hash.Add("value", uData);

            return hash;
        }
        /// <summary>
        /// Ids 0 to 2 give fixed sample entries; any other id, including negatives, falls through
        /// to the last sample.
        /// </summary>
        Hashtable debugGetFriendRescueValue(int id)
        {
            switch (id)
            {
                case 0:
                    return debugCreateFriendResucueHash("test10006", "chara1_00001_01", 4, "vse001_1_010101", 100);
                case 1:
                    return debugCreateFriendResucueHash("test10010", "chara1_00002_01", 3, "vse001_1_010101", 200);
                case 2:
                    return debugCreateFriendResucueHash("test10002", "chara1_00003_01", 5, "vse001_1_010101", 300);
                default:
                    return debugCreateFriendResucueHash("test10007", "chara1_00004_01", 7, "vse001_1_010101", 400);
            }

        }

        /// <summary>
        /// Entry point. Must run once per Process: it appends to roughProcesses and procMessages
        /// without clearing them. Each key of hash must parse as an integer and each value must be
        /// a Hashtable with an event entry, otherwise int.Parse or the cast throws.
        /// </summary>
        public void setup(bool isBoss, BattleLogManager logManager, Information information, Hashtable hash)
        {
            this.logManager = logManager;
            this.information = information;
            bBoss = isBoss;

            foreach (DictionaryEntry itr in hash)
            {
                Hashtable subHash = itr.Value as Hashtable;
                string proc = subHash["event"].ToString();

                ProcInfo procInfo = new ProcInfo();
                procInfo.id = int.Parse(itr.Key.ToString());
                procInfo.name = proc;
                procInfo.hash = subHash;

                roughProcesses.Add(procInfo);
            }

            // Hashtable enumeration order is not defined, so the list is sorted before any walk
            // depends on event order.
            roughProcesses.Sort(ProcInfo.ProcInfoCompare);

            ProcessEnumerator enm = new ProcessEnumerator(roughProcesses);
            // The initialize analysis runs over the same enumerator before the message walk below.
            analize(enm);

            HPManager hpMng = new HPManager();

            // Boss battles are organised as turns (beginTurn) that contain rounds, while normal
            // battles go straight to beginRound. Event names not listed in either switch are
            // skipped by the enm.next() at the bottom of the loop.
            if (isBoss)
            {
                while (enm.cur() != null)
                {
                    ProcInfo info = enm.cur();
                    switch (info.name)
                    {
                        case "beginBattle":
                            setupBeginBattle(enm, hpMng);
                            // Moves off beginBattle so setupPreRound starts on the first pre-round
                            // event. If that event is not a pre-round one, setupPreRound steps
                            // back to beginBattle and the loop's next() lands on it again.
                            enm.next();
                            setupPreRound(enm,hpMng);
                            break;
                        case "friendRescue":
                            setupFriendRescue(enm,hpMng);
                            break;
                        case "beginTurn":
                            setupBossTurn(enm,hpMng);
                            break;
                        case "endBattle":
                            setupFinalResult(enm, hpMng);
                            break;
                    }
                    enm.next();
                }
            }
            else
            {
                while (enm.cur() != null)
                {
                    ProcInfo info = enm.cur();
                    switch (info.name)
                    {
                        case "beginBattle":
                            setupBeginBattle(enm, hpMng);
                            enm.next();
                            setupPreRound(enm, hpMng);
                            break;
                        case "beginRound":
                            setupRoundStart(enm, hpMng);
                            break;
                        case "endBattle":
							setupFinalResult(enm, hpMng);
                            break;
                    }
                    enm.next();
                }
            }
        }

        /// <summary>
        /// Builds the analysis environment with this log manager and lets the initialize
        /// interpreter read through the events.
        /// </summary>
        void analize(ProcessEnumerator enm)
        {
            BattleEventIPBase.Env env = new BattleEventIPBase.Env();
            env.logManager = logManager;

            BattleEventIP_Initialize ip = new BattleEventIP_Initialize();
            ip.analize(env, enm);

            // The analysis moves the enumerator, so begin() is called before setup walks the same
            // enumerator again.
            enm.begin();

        }

        /// <summary>
        /// Emits the msg_initialize message. The HP manager's revisions are read first, the stats
        /// and HP are loaded, and the message stores only the changes made since those revisions.
        /// </summary>
        void setupBeginBattle(ProcessEnumerator enm, HPManager hpManager)
        {
            ProcMessage proc = new ProcMessage(msg_initialize);
            ProcMessage.Param initializeParam = new ProcMessage.Param();

            int old = hpManager.getCurRevision();

            int oldHP = hpManager.getCurRevisionHP();

            Information.Base.Parameter fac = information.attacker.defaultTotal;
            Information.Base.Parameter fdc = information.defender.defaultTotal;

            hpManager.updateADITotal((int)Target.Attacker,fac.atk,fac.def,fac.intel);
            hpManager.updateADITotal((int)Target.Defender,fdc.atk,fdc.def,fdc.intel);

            hpManager.updateHP((int)Target.Attacker, information.attacker.initHp);
            hpManager.updateHP((int)Target.Defender,information.defender.initHp);
            hpManager.setBaseBossHP(information.defender.maxHp);
            hpManager.setInitBossHP(information.defender.initHp);
            hpManager.setInitAtkHP(information.attacker.initHp);

            // Loads all BIT_USER.MAX slots for both sides, so both character arrays need at least
            // that many entries.
            for (int i = 0; i < (int)BIT_USER.MAX; ++i)
            {
                Information.Base.Character fc = information.attacker.characters[i];
                Information.Base.Character enc = information.defender.characters[i];

                hpManager.updateADI((int)Target.Attacker,i, fc.atk,fc.def,fc.intel);

                // 本家は、ボス戦で 4 番目のパラメータはボス
                if (bBoss && i == (int)BIT_USER.BOSS)
                {
                    Information.Base.Parameter bc = information.defender.defaultTotal;
                    hpManager.updateADI((int)Target.Defender, i, bc.atk, bc.def, bc.intel);
                }
                else
                {
                    hpManager.updateADI((int)Target.Defender,i, enc.atk,enc.def,enc.intel);
                }
            }

            // getDiff and getDiffHP take the revisions captured at the start, so the message holds
            // exactly what this method changed.
            initializeParam.hash["ADI"] = hpManager.getDiff(old);
            initializeParam.hash["HP"] = hpManager.getDiffHP(oldHP);
            initializeParam.hash["maxHP"] = information.defender.maxHp;
            initializeParam.hash["initHP"] = information.defender.initHp;
            proc.paramMap["param"] = initializeParam;
            procMessages.Add(proc);
            BattleDebug.Log("msg:  "+proc.msg,debugId);
        }

        /// <summary>
        /// Handles the events directly after beginBattle. Each helper consumes a run of same-name
        /// events and then steps back one, so the next() below moves to the first event after that
        /// run.
        /// </summary>
        void setupPreRound(ProcessEnumerator enm, HPManager hpMng)
        {
            while (enm.cur() != null)
            {
                ProcInfo info = enm.cur();
                switch (info.name)
                {
                    case "cannonFire":
                        setupCannon(enm, hpMng);
                        break;
                    case "execCommonEffect":
                        setupPreAttribBonusBlock(enm, hpMng);
                        break;
                    case "execSkill":
                        setupPreSkillBlock(enm, hpMng);
                        break;
                    case "execTactics":
                        setupPreTacticsBlock(enm, hpMng);
                        break;
                    default:
                        // Stepping back here makes the caller's next() stop on this unhandled
                        // event instead of skipping it.
                        enm.pre();
                        return;
                }
                enm.next();
            }
        }

        /// <summary>
        /// Each consecutive cannonFire event becomes one CannonBlock. On a false result it returns
        /// at once without stepping back; on success the final pre() leaves the cursor on the last
        /// cannonFire event.
        /// </summary>
        void setupCannon(ProcessEnumerator enm, HPManager hpMng)
        {
            while (enm.cur() != null && enm.cur().name == "cannonFire")
            {
                CannonBlock cBlock = new CannonBlock();
                bool result = cBlock.analize(procMessages, enm, hpMng);

                if (!result)
                    return;						// if error break

                enm.next();						// setup next block setupCannon
            }

            // The loop stops on the first non-cannonFire event or at the end; stepping back lets
            // setupPreRound's next() reach that event.
            enm.pre();

        }
        void setupPreAttribBonusBlock(ProcessEnumerator enm, HPManager hpMng)
        {

            while (enm.cur() != null && enm.cur().name == "execCommonEffect")
            {
                PreAttribBonusBlock preAB = new PreAttribBonusBlock();

                bool result = preAB.analize(procMessages, enm, hpMng);
                if (!result)
                    return;

                enm.next();
            }
            enm.pre();
        }
        /// <summary>
        /// Same run-and-step-back pattern as setupCannon, for execSkill. Each successful block also
        /// updates the voice counter and skillPlates.
        /// </summary>
        void setupPreSkillBlock(ProcessEnumerator enm, HPManager hpMng)
        {
            while (enm.cur() != null && enm.cur().name == "execSkill")
            {
                PreSkillBlock preSkillBlock = new PreSkillBlock();

                bool result = preSkillBlock.analize(procMessages, enm, hpMng);
                if (!result)
                    return;

                // Target 0 counts for the attacker and any other value for the defender; column 4
                // gets one more for each successful block.
                addSkillAndTacticsVoiceNum(preSkillBlock.getTarget() == 0 ? Target.Attacker : Target.Defender, 4, 1);
                preSkillBlock.addSkillPlateNames(skillPlates);

                enm.next();
            }
            enm.pre();
        }
        void setupPreTacticsBlock(ProcessEnumerator enm, HPManager hpMng)
        {
            while (enm.cur() != null && enm.cur().name == "execTactics")
            {
                PreTacticsBlock preTactics = new PreTacticsBlock();

                bool result = preTactics.analize(procMessages, enm, hpMng);
                if (!result)
                    return;

                addSkillAndTacticsVoiceNum(preTactics.getTarget() == 0 ? Target.Attacker : Target.Defender, 4, 1);
                preTactics.addTacticsPlateNames(tacticsPlates);

                enm.next();
            }
            enm.pre();
        }

        /// <summary>
        /// Normal-battle walker. Each beginRound emits a round-begin message and then hands the
        /// events of that round to setupRound. It stops on endBattle by stepping back, so setup's
        /// next() reaches endBattle and runs setupFinalResult.
        /// </summary>
        void setupRoundStart(ProcessEnumerator enm, HPManager hpMng)
        {
            while (enm.cur() != null)
            {
				ProcInfo info = enm.cur();
                switch (info.name)
                {
                    case "beginRound":
                        {
                            Hashtable value = HashAccessFuncs.getHash(enm.cur().hash, "value");

                            string turnStr = HashAccessFuncs.getStr(value, "roundNumber");
                            // The roundNumber string is turned into a number that is used both as
                            // the round shown and as the slot index for both sides' current ADI.
                            int turn = convOrderStrToNumber(turnStr);

                            ProcMessage proc = new ProcMessage(msg_round_begin);
                            ProcMessage.Param p = new ProcMessage.Param();

                            p.intList.Add(turn);
                            p.hash["attacker"] = hpMng.getCurADI(0, turn);
                            p.hash["defender"] = hpMng.getCurADI(1, turn);

                            // A new round closes the previous separator entry, if there is one.
                            if (roundSeparatorList.Count != 0)
                            {
                                roundSeparatorList[roundSeparatorList.Count - 1] = true;
                            }

                            // Counted after the previous entry has been closed; for example, with
                            // two entries already present this round gets roundId 2.
                            p.hash["roundId"] = roundSeparatorList.Count;

                            proc.paramMap["round"] = p;

                            procMessages.Add(proc);

                            BattleDebug.Log("msg:  " + proc.msg+", round = "+turn.ToString(),debugId);
                            enm.next();
                            // setupRound returns with the cursor on endRound, so the next() at the
                            // loop bottom moves past it.
                            setupRound(enm, hpMng, turn);
                        }
                        break;
                    case "endBattle":
                        enm.pre();
                        return;
                }
                enm.next();
            }
        }

        /// <summary>
        /// One EffectBound collects effects for the whole round. Each block walker receives the
        /// same bound, and it is flushed into procMessages only when endRound arrives.
        /// </summary>
        void setupRound(ProcessEnumerator enm, HPManager hpMng, int round)
        {
            EffectBound bound = new EffectBound();

            while (enm.cur() != null)
            {
                ProcInfo info = enm.cur();
                switch (info.name)
                {
                    case "execCommonEffect":
                        setupRoundAttribBlock(enm, hpMng, round, bound);
                        break;
                    case "execTactics":
                        setupRoundTacticsBlock(enm, hpMng, round, bound);
                        break;
                    case "activateHiddenPower":
                        setupRoundHiddenPowerBlock(enm, hpMng, round, bound);
                        break;
                    case "execSkill":
                        setupRoundSkillBlock(enm, hpMng, round, bound);
                        break;
                    case "endRound":
                        // The flush must come before setupRoundEnd so the round's effect messages
                        // come before its end message.
                        bound.finish(ref procMessages);
                        setupRoundEnd(enm);
                        return;
                }
                enm.next();
            }
        }

        /// <summary>
        /// Consumes consecutive friendRescue events. Each one subtracts its damage from the
        /// defender (side 1) and records the rescuing friend's details.
        /// </summary>
        void setupFriendRescue(ProcessEnumerator enm, HPManager hpMng)
        {
            while (enm.cur() != null)
            {
                ProcInfo info = enm.cur();
                switch (info.name)
                {
                    case "friendRescue":
                        {
                            ProcMessage proc = new ProcMessage(msg_round_friend);

                            Hashtable value = HashAccessFuncs.getHash(enm.cur().hash, "value");

                            long damage = HashAccessFuncs.getLong(value, "damage");

                            int oldHp = hpMng.getCurRevisionHP();
                            // Example: defender HP 1000 and damage 300 give remainHP 700. The
                            // result is not clamped, so damage above the current HP stores a
                            // negative value.
                            long bossHp = hpMng.getCurHP(1).hp - damage;
                            hpMng.updateHP(1, bossHp);
                            Dictionary<string, HPManager.EvHP> total = hpMng.getDiffHP(oldHp);

                            ProcMessage.Param param = new ProcMessage.Param();
                            param.hash["damage"] = damage;
                            param.hash["remainHP"] = bossHp;
                            param.hash["total"] = total;
                            proc.paramMap["change"] = param;

                            Information.Friend fInfo = new Information.Friend();
                            fInfo.name = HashAccessFuncs.getStr(value, "name");
                            fInfo.baseId = HashAccessFuncs.getStr(value, "baseId");
                            fInfo.grade = HashAccessFuncs.getInt(value, "grade");
                            fInfo.voice = HashAccessFuncs.getStr(value, "voice");
                            fInfo.level = HashAccessFuncs.getInt(value, "level");
                            fInfo.countryId = HashAccessFuncs.getStr(value, "country");
                            fInfo.countryRank = HashAccessFuncs.getStr(value, "countryRankId");

                            // Each rescue appends a friend, so duplicate events add duplicate
                            // entries.
                            information.friends.Add(fInfo);

                            procMessages.Add(proc);
                        }
                        // The advance happens inside the case because this loop has no next() at
                        // its bottom; the default case steps back so the caller's next() stops on
                        // that event.
                        enm.next();
                        break;
                    default:
                        enm.pre();
                        return;
                }
            }
        }

        /// <summary>
        /// Boss-battle walker for one beginTurn. It reads the turn number and passes the following
        /// events to setupBossRound.
        /// </summary>
        void setupBossTurn(ProcessEnumerator enm, HPManager hpMng)
        {
            while (enm.cur() != null)
            {
                ProcInfo info = enm.cur();
                switch (info.name)
                {
                    // A friendRescue event inside a turn produces no message here and is passed
                    // over by the loop's next().
                    case "friendRescue":
                        break;
                    case "beginTurn":
                        {
                            Hashtable value = HashAccessFuncs.getHash(info.hash, "value");
                            int turn = HashAccessFuncs.getInt(value, "turn");

                            enm.next();
                            setupBossRound(enm, hpMng, turn);
                            // Steps back from the event that ended the rounds, so the next() below
                            // re-examines it as endTurn, endBattle or another event.
                            enm.pre();
                        }
                        break;
                    // Returns without stepping back, so setup's next() moves past endTurn.
                    case "endTurn":
                        return;
                    // Stepping back lets setup's loop see endBattle and run setupFinalResult.
                    case "endBattle":
                        enm.pre();
                        return;
                }
                enm.next();
            }
        }

        /// <summary>
        /// Handles a run of beginRound events. After each round the cursor rests on endRound (or on
        /// the event that caused an early return), and the next() below moves past it.
        /// </summary>
        void setupBossRound(ProcessEnumerator enm, HPManager hpMng, int turn)
        {
            while (enm.cur() != null)
            {
                ProcInfo info = enm.cur();
                switch (info.name)
                {
                    case "beginRound":
                        setupBossRoundBegin(enm, hpMng, turn);
                        break;
                    default:
                        // Any event other than beginRound ends the turn's rounds. The caller
                        // steps back first, so its next() stops on that event again.
                        return;
                }
                enm.next();
            }
        }

        /// <summary>
        /// Reads the round number and the attacker slot for one boss round. It updates both sides'
        /// stats and dispatches the player and monster phases until endRound.
        /// </summary>
        void setupBossRoundBegin(ProcessEnumerator enm, HPManager hpMng, int turn)
        {
            Hashtable hash = HashAccessFuncs.getHash(enm.cur().hash, "value");
            string roundNumStr = HashAccessFuncs.getStr(hash, "roundNumber");
            int round = convOrderStrToNumber(roundNumStr);

            string attackerNameStr = HashAccessFuncs.getStr(hash, "attacker");
            int attackerOrder = convOrderStrToNumber(attackerNameStr);

            enm.next();					// setupBossRoundBegin() の次から開始

            // A round with no events before endRound, or at the end of the list, produces no
            // messages and leaves the stats unchanged.
            if (enm.cur() == null || enm.cur().name == "endRound")
            {
                return;
            }

            {
                Hashtable ap = HashAccessFuncs.getHash(hash, "attackerParam");
                long atk = HashAccessFuncs.getLong(ap, "atk");
                long def = HashAccessFuncs.getLong(ap, "def");
                long intel = HashAccessFuncs.getLong(ap, "int");

                Hashtable dp = HashAccessFuncs.getHash(hash, "defenderParam");
                long defenderAtk = HashAccessFuncs.getLong(dp, "atk");
                long defenderDef = HashAccessFuncs.getLong(dp, "def");
                long defenderIntel = HashAccessFuncs.getLong(dp, "int");

                // Both sides' stats are written to the slot given by the round number, not to
                // attackerOrder.
                hpMng.updateADI((int)Target.Attacker, round, atk, def, intel);
                hpMng.updateADI((int)Target.Defender, round, defenderAtk, defenderDef, defenderIntel);
            }

            while (enm.cur() != null)
            {
                ProcInfo info = enm.cur();
                switch (info.name)
                {
                    case "beginPlayer":
                        setupPlayerAttack(enm, hpMng, turn, round, attackerOrder);
                        break;
                    case "beginMonster":
                        setupBossAction(enm, hpMng, turn, round, attackerOrder);
                        break;
                    case "endRound":
                        // Closes the separator entry of the last finished phase; the cursor stays
                        // on endRound for setupBossRound's next().
                        if (roundSeparatorList.Count > 0)
                        {
                            roundSeparatorList[roundSeparatorList.Count - 1] = true;
                        }
                        return;
                }
                enm.next();
            }
        }

        /// <summary>
        /// Builds the msg_round_begin message shared by the player and monster phases. It holds the
        /// round number, the attacker's stats at attackerOrder, the defender's stats at the boss
        /// slot, and both sides' current HP under total.
        /// </summary>
        void createBossBegin(HPManager hpMng, int turn, int round, int attackerOrder)
        {
            ProcMessage proc = new Process.ProcMessage(msg_round_begin);
            ProcMessage.Param beginParam = new Process.ProcMessage.Param();
            beginParam.intList.Add(round);
            beginParam.hash["attacker"] = hpMng.getCurADI((int)Target.Attacker, attackerOrder).clone();
            beginParam.hash["order"] = attackerOrder;
            beginParam.hash["defender"] = hpMng.getCurADI((int)Target.Defender, (int)BIT_USER.BOSS).clone();

            ProcMessage.Param end_total = new Process.ProcMessage.Param();
            end_total.hash["attacker"] = hpMng.getCurHP((int)Target.Attacker).clone();
            end_total.hash["defender"] = hpMng.getCurHP((int)Target.Defender).clone();
            proc.paramMap["total"] = end_total;

            // The roundId is taken before this phase adds its own separator entry at endPlayer or
            // endMonster.
            beginParam.hash["roundId"] = roundSeparatorList.Count;
            proc.paramMap["round"] = beginParam;

            procMessages.Add(proc);
        }

        /// <summary>
        /// Player phase of a boss round. Skill, tactics and hidden-power effects are collected in
        /// one EffectBound, and playerAttack turns the hit into a msg_round_end message. Returns at
        /// endPlayer after adding a separator entry.
        /// </summary>
        void setupPlayerAttack(ProcessEnumerator enm, HPManager hpMng, int turn, int round, int attackerOrder)
        {
            createBossBegin(hpMng, turn, round, attackerOrder);

            enm.next(); //setupBossRoundBegin() の次から開始

            EffectBound bound = new EffectBound();

            // Created once for the phase and attached to each message built at playerAttack.
            ProcMessage.Param end = new Process.ProcMessage.Param();

            while (enm.cur() != null)
            {
                ProcInfo info = enm.cur();
                switch (info.name)
                {
                    case "execTactics":
                        setupRoundTacticsBlock(enm, hpMng, round, bound);
                        break;
                    case "activateHiddenPower":
                        setupRoundHiddenPowerBlock(enm, hpMng, round, bound);
                        break;
                    case "execSkill":
                        setupRoundSkillBlock(enm, hpMng, round, bound);
                        break;
                    case "playerAttack":
                        {
                            // Pending effects are written out before the end message so they come
                            // first in procMessages.
                            bound.finish(ref procMessages);

                            Hashtable hash = HashAccessFuncs.getHash(enm.cur().hash, "value");
                            long damage = HashAccessFuncs.getLong(hash, "damage");

                            ProcMessage proc = new ProcMessage(msg_round_end);
                            proc.paramMap["change"] = end;

                            int oldHp = hpMng.getCurRevisionHP();

                            // Example: boss HP 800 and damage 1000 give bossHp -200, which is
                            // stored as is and then checked for overkill.
                            long bossHp = hpMng.getCurHP(1).hp - damage;
                            hpMng.updateHP(1, bossHp);
                            // The total diff covers only the main hit; the additional damage below
                            // changes HP after this snapshot.
                            Dictionary<string, HPManager.EvHP> total = hpMng.getDiffHP(oldHp);
                            end.hash["damage"] = damage;
                            end.hash["hp"] = bossHp;
                            end.hash["winner"] = "attacker";
                            end.hash["critical"] = HashAccessFuncs.getBool(hash, "critical");
                            end.hash["total"] = total;
                            end.hash["overkill"] = false;
                            end.hash["compoverkill"] = false;

                            // Runs before additional damage, so the main hit can be the one that
                            // starts the overkill.
                            checkOverkillFlags(bossHp,end.hash,hpMng,round);

                            // 追加ダメージがあれば、格納
                            Hashtable additionalDamage = HashAccessFuncs.getHash(hash,"additionalDamage");
                            end.hash["isAdditionalDamage"] = false;
                            // Each entry lowers the boss HP again and is checked on its own.
                            // Example: bossHp 500 with entries of 200 and 400 stores remain 300
                            // and then -100, and the second entry is marked as overkill.
                            if (additionalDamage.Count > 0)
                            {
                                end.hash["isAdditionalDamage"] = true;
                                end.hash["additionalDamage"] = additionalDamage;
                                for (int i = 0; i < additionalDamage.Count; ++i)
                                {
                                    // Entries are looked up by integer position 0 to Count-1, so
                                    // the keys must match those positions.
                                    Hashtable h = HashAccessFuncs.getHash(additionalDamage, i);
                                    long aDamage = HashAccessFuncs.getLong(h,"damage",0);
                                    bossHp -= aDamage;
                                    h["remain"] = bossHp;
                                    hpMng.updateHP(1,bossHp);
                                    checkOverkillFlags(bossHp,h,hpMng,round);
                                }
                            }
							procMessages.Add(proc);
                        }
                        break;
                    case "endPlayer":
                        {
                            // A monsterDead event directly after endPlayer is consumed here so the
                            // caller's loop does not see it.
                            if (enm.getNextName() == "monsterDead")
                                enm.next();
                            // Each finished player phase adds one open separator entry.
                            roundSeparatorList.Add(false);
                        }
                        return;
                }
                enm.next();
            }
        }

        /// <summary>
        /// Writes overkill display values into hash when the boss HP has reached 0 or below. The
        /// base boss HP (the defender's maxHp) acts as a second gauge: a boss_hp at or below minus
        /// that value is a complete overkill. The two battle flags ensure the start and the
        /// completion are each marked once.
        /// </summary>
        void checkOverkillFlags(long boss_hp,Hashtable hash,HPManager hpMng,int round)
        {
            var cat = Singleton<BattleCategory>.Instance.category;
            // These two categories never get any overkill keys written by this method.
            if (cat != BattleCategory.Category.Akirasetsu &&
                cat != BattleCategory.Category.Gigantic)
            {
                if (boss_hp <= 0)
                {
                    hash["initHP"] = hpMng.getBaseBossHp();
                    hash["overkillRemainHP"] = 0;
                    hash["overkill"] = true;

                    // オーバーキルになったソルジャーがゲージを破りきったように表示する
                    bool bBreakTheGauge = false;

                    // Example with base HP 1000 on a non-boss slot: a first hit to -300 gives hp 0
                    // and overkillRemainHP 700. A later hit to -600 gives hp 400 and
                    // overkillRemainHP 400. A hit to -1200 sets compoverkill, with hp 0 and
                    // overkillRemainHP 0.
                    if (round != (int)BIT_USER.BOSS)
                    {
                        if (!bAlreadyOverKillStarted)
                        {
                            bBreakTheGauge = true;
                            // When the sum with the base HP is still above 0, the block at the end
                            // of the method replaces this value with boss_hp plus the base HP.
                            hash["overkillRemainHP"] = ((boss_hp + hpMng.getBaseBossHp()) <= 0) ? 0 : boss_hp + hpMng.getInitBossHP();
                            hash["hp"] = 0;
                            bAlreadyOverKillStarted = true;
                        }

                        // Can fire on the same call as the first overkill when a single hit goes
                        // through both gauges.
                        if (!bAlreadyCompOverKill && (boss_hp + hpMng.getBaseBossHp()) <= 0)
                        {
                            hash["overkillRemainHP"] = 0;
                            hash["hp"] = 0;
                            hash["compoverkill"] = true;
                            bAlreadyCompOverKill = true;
                        }
                    }
                    else
                    {
                        // On the boss slot, the first overkill clears the overkill key but still
                        // sets the gauge-break values and the started flag.
                        if (!bAlreadyCompOverKill && (boss_hp + hpMng.getBaseBossHp()) <= 0)
                        {
                            hash["overkillRemainHP"] = 0;
                            hash["hp"] = 0;
                            hash["compoverkill"] = true;
                            bAlreadyCompOverKill = true;
                        }
                        else if (!bAlreadyOverKillStarted)
                        {
                            // ４ラウンドから初めてオーバーキルになったとき
                            bBreakTheGauge = true;
                            hash["overkill"] = false;
                            hash["overkillRemainHP"] = 0;
                            hash["hp"] = 0;
                            bAlreadyOverKillStarted = true;
                        }
                    }
                    
                    // Applies to every call that is still inside the second gauge. When the gauge
                    // was just broken, hp stays 0 so the full break is shown first.
                    if ((boss_hp + hpMng.getBaseBossHp()) > 0)
                    {
                        hash["overkillRemainHP"] = boss_hp + hpMng.getBaseBossHp();
                        if (!bBreakTheGauge)
                        {
                            // The cast is valid because this key was just set to a long sum.
                            hash["hp"] = (long)hash["overkillRemainHP"];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Monster phase of a boss round. Skill effects are collected, and monsterAction subtracts
        /// the summed damage from the attacker's HP and emits a msg_round_end message with the
        /// defender as winner. Returns at endMonster after adding a separator entry.
        /// </summary>
        void setupBossAction(ProcessEnumerator enm, HPManager hpMng, int turn, int round, int attackerOrder)
        {
            createBossBegin(hpMng, turn, round, attackerOrder);

            EffectBound bound = new EffectBound();

            enm.next();						//setupBossRoundBegin() の次から開始

            while (enm.cur() != null)
            {
                ProcInfo info = enm.cur();
                switch (info.name)
                {
                    case "execSkill":
                        setupRoundSkillBlock(enm, hpMng, round, bound);
                        break;
                    case "monsterAction":
                        {
                            bound.finish(ref procMessages);

                            Hashtable value = HashAccessFuncs.getHash(enm.cur().hash, "value");

                            // An empty value ends the phase here, before endMonster, so no
                            // separator entry is added for it.
                            if (value.Count == 0)
                                return;

                            Hashtable detail = HashAccessFuncs.getHash(value, "detail");
                            string action = HashAccessFuncs.getStr(detail, "action");

                            long damage = 0;
                            // The damage is the sum of detail's values under each key in orderStr;
                            // a key with no value is read through getLong.
                            foreach (string p in orderStr)
                            {
                                damage += HashAccessFuncs.getLong(detail, p);
                            }

                            int oldHp = hpMng.getCurRevisionHP();

                            // The attacker's HP is reduced without clamping. For example, HP 300
                            // and damage 500 store -200.
                            long attackerHp = hpMng.getCurHP(0).hp - damage;
                            hpMng.updateHP(0, attackerHp);
                            Dictionary<string, HPManager.EvHP> total = hpMng.getDiffHP(oldHp);
                            ProcMessage proc = new ProcMessage(msg_round_end);

                            ProcMessage.Param change = new ProcMessage.Param();
                            change.hash["action"] = action;
                            change.hash["damage"] = damage;
                            change.hash["hp"] = attackerHp;
                            change.hash["winner"] = "defender";
                            change.hash["critical"] = HashAccessFuncs.getBool(detail, "critical");
                            change.hash["total"] = total;

                            proc.paramMap["change"] = change;

                            procMessages.Add(proc);
                        }
                        break;
                    case "endMonster":
                        // Each finished monster phase adds one open separator entry.
                        roundSeparatorList.Add(false);
                        return;
                }
                enm.next();
            }
        }
    }
}
