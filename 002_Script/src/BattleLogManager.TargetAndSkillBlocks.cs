/*
 * Converts battle-log process entries for a round into display messages. RoundHiddenPowerBlock
 * handles a single "activateHiddenPower" entry. RoundSkillBlock handles a run of "execSkill"
 * entries and builds one Turn per consecutive skill of the same owner. Both blocks read the acting
 * side and owner order from the entry's value/owner hash, and both call EffectBound.nowEffect
 * before adding their own message. EffectBound keeps the current side across calls and inserts
 * begin/end bound messages whenever that side changes; its finish closes the last open bound. Each
 * Turn applies parameter and HP updates to the shared HPManager as it reads them, then keeps the
 * diffs produced inside that skill.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public partial class BattleLogManager
{
    /// <summary>
    /// Side selector used by EffectBound and getOwner. EffectBound.add writes any value other than
    /// Attacker, ADBoth included, as "defender".
    /// </summary>
    public enum Target
    {
        Attacker,
        Defender,
        ADBoth, // 攻撃者と防御者の意

    }

    private delegate void BattleParameterSettingFunc(BattleTrigger trigger, Hashtable deckIndex);

    //**************************
    //  強制勝負時処理用クラス
    //**************************
    private class DebugPF
    {
        public BattleCategory.Category category;
        public bool isBoss;
        public DebugPF(BattleCategory.Category category, bool isBoss)
        {
            this.category = category;
            this.isBoss = isBoss;
        }
    }

    public partial class Process
    {

        // # ラウンド進行管理クラス
        // 武将のスキル、戦法、特技の情報の集約

        //**********************
        //  隠し武将戦法ブロック
        //**********************

        public partial class RoundHiddenPowerBlock
        {

            // 隠し武将戦法ブロックの解析を行う
            // @param procMessages ProcMessages配列
            // @param enm 解析対象のプロセスエナムレータ

            // @return 解析終了状態（解析成功ならtrue、解析を行っていない、もしくは解析に失敗したならfalse）
            public bool analize(List<Process.ProcMessage> procMessages,
                                Process.ProcessEnumerator enm,
                                Process.HPManager hpMng,
                                int order,
                                Process.EffectBound eb)
            {

                // Only an "activateHiddenPower" entry is handled. On a null or different entry
                // nothing is added and the enumerator is not moved, so the same entry can still be
                // offered elsewhere.
                if (enm.cur() == null || enm.cur().name != "activateHiddenPower")
                {
                    // 失敗
                    return false;
                }

                Hashtable valueHash = HashAccessFuncs.getHash(enm.cur().hash, "value");

                // 攻撃者か所有者かをチェック
                Hashtable ownerHash = HashAccessFuncs.getHash(valueHash, "owner");
                // When the owner hash lacks the current targetKey, the block switches to
                // "defender". Nothing here switches it back.
                if (ownerHash.ContainsKey(targetKey) == false)
                {
                    // 付け替え
                    targetKey = "defender";
                }

                Hashtable subOwnerHash = HashAccessFuncs.getHash(ownerHash, targetKey);
                // The owner order is the string stored under key 0 of the side's entry, turned
                // into a number by convOrderStrToNumber.
                string orderStr = HashAccessFuncs.getStr(subOwnerHash, 0);
                ownerOrder = convOrderStrToNumber(orderStr);

                // Bound messages are appended before this block's own message, so a side change is
                // announced ahead of the hidden power display.
                eb.nowEffect(
                    (targetKey == "attacker") ? Target.Attacker : Target.Defender
                    , ref procMessages
                    );

                // The message name depends only on the side, and no params are attached to it.
                Process.ProcMessage msg
                    = new Process.ProcMessage(((targetKey == "attacker") ? msg_round_hidden_power_a : msg_round_hidden_power_d));

                procMessages.Add(msg);

                // On success the enumerator still points at the activateHiddenPower entry; nothing
                // here advances past it.
                return true;
            }

            // RoundHiddenPowerBlockは付け焼刃的な補正で動いているので
            // Validateしない
            public bool isValidate()
            {
                return true;
            }
        }


        //**********************
        //  戦法ブロック
        //**********************

        // - RoundSkillBlock
        //     - 毎ラウンドの戦法実行情報

        // 攻めの戦法が終わっていたら守り側に切り替わる可能性がある
        public class RoundSkillBlock
        {
            /// <summary>
            /// One executed skill. It checks that the current entry belongs to the expected side
            /// and order, consumes entries up to the matching endExecSkill, and records the
            /// parameter and HP diffs produced in between.
            /// </summary>
            public class Turn
            {
                private string target;
                private int ownerOrder;
                private string skillName;

                /// <summary>
                /// Both dictionaries are set only when endExecSkill is reached, so they stay null
                /// for a Turn whose analize returned false.
                /// </summary>
                private Dictionary<string, HPManager.Ev> changeParamDict;
                private Dictionary<string, HPManager.EvHP> changeHpDict;

                private static Dictionary<string, int> bpv;


                public Turn(string target, int ownerOrder)
                {
                    this.target = target;
                    this.ownerOrder = ownerOrder;
                    // The skill name stays empty until a matching execSkill entry is read.
                    this.skillName = string.Empty;
                }

                /// <summary>
                /// Requires enm.cur() to be non-null, because its name is read without a check;
                /// RoundSkillBlock.analize tests for null before each call.
                /// </summary>
                public bool analize(Process.ProcessEnumerator enm,
                                        BattleLogManager.Process.HPManager hpMng)
                {

                    if (enm.cur().name != "execSkill")
                    {
                        // Stepping back on a mismatch leaves the cursor on the previous entry,
                        // normally the last endExecSkill consumed, so the unmatched entry is still
                        // the next one to read.
                        enm.pre();
                        return false;
                    }

                    Hashtable valueHash = HashAccessFuncs.getHash(enm.cur().hash, "value");

                    Hashtable ownerHash = HashAccessFuncs.getHash(valueHash, "owner");
                    // A skill whose owner is on the other side ends the run.
                    if (ownerHash.ContainsKey(target) == false)
                    {
                        enm.pre();
                        return false;
                    }

                    Hashtable subOwnerHash = HashAccessFuncs.getHash(ownerHash, target);
                    string orderStr = HashAccessFuncs.getStr(subOwnerHash, 0);
                    int ownerOrderNumber = convOrderStrToNumber(orderStr);

                    // A skill by a different owner on the same side also ends the run, so one turn
                    // list only holds consecutive skills of one owner.
                    if (ownerOrderNumber != ownerOrder)
                    {
                        enm.pre();
                        return false;
                    }

                    // 特技名を作る
                    skillName = HashAccessFuncs.getStr(valueHash, "id");

                    // The revision markers are taken before any update is applied, so getDiff and
                    // getDiffHP below return only the changes made inside this skill.
                    int revision = hpMng.getCurRevision();
                    int curRevHP = hpMng.getCurRevisionHP();

                    //情報を保存する
                    enm.next();
                    // If the entries run out before endExecSkill, the method returns false with
                    // the diffs left null and the cursor at the end.
                    while (enm.cur() != null)
                    {
                        // Each update entry is applied to hpMng as soon as it is read. Entries
                        // with other names are passed over.
                        switch (enm.cur().name)
                        {
                            case "endExecSkill":
                                changeParamDict = hpMng.getDiff(revision);
                                // An empty diff gets one entry keyed by string.Empty. That entry
                                // is built from this side (0 for attacker, 1 for defender), the
                                // owner order and zeros, so getParamDict always returns at least
                                // one entry.
                                if (changeParamDict.Count == 0) {
                                    //empty treatment. all zero.
                                    Process.HPManager.Ev ev = new Process.HPManager.Ev(
                                        target == "attacker" ? 0 : 1, ownerOrderNumber, 0, 0, 0
                                        );
                                    //set an empty key.
                                    changeParamDict.Add(string.Empty, ev);
                                }
                                
                                changeHpDict = hpMng.getDiffHP(curRevHP);
                                // In the same way, a default EvHP keeps the HP dictionary
                                // non-empty.
                                if (changeHpDict.Count == 0) {
                                    Process.HPManager.EvHP evHP = new HPManager.EvHP();
                                    changeHpDict.Add(string.Empty, evHP);
                                }

                                // The cursor is left on endExecSkill; RoundSkillBlock.analize
                                // moves past it.
                                return true;
                            case "changeParam":
                                addChangeParam(enm, hpMng);
                                break;
                            case "updateTotalParam":
                                addTotalParam(enm, hpMng);
                                break;
                            case "updateHp":
                                addHp(enm, hpMng);
                                break;
                        }
                        enm.next();
                    }

                    return false;
                }

                /// <summary>
                /// These helpers pass the current entry to Process's shared update routines, which
                /// change the hpMng state that the diffs above are read from.
                /// </summary>
                private void addChangeParam(ProcessEnumerator enm, HPManager hpMng)
                {
                    // パラメータの変化を保存
                    Process.updateADI(enm, hpMng);
                }

                private void addTotalParam(ProcessEnumerator enm, HPManager hpMng)
                {
                    // パラメータの変化を保存
                    Process.updateADITotal(enm, hpMng);
                }

                private void addHp(ProcessEnumerator enm, HPManager hpMng)
                {
                    // パラメータの変化を保存
                    Process.updateHpForRepair(enm, hpMng);
                }
                public string getSkillName()
                {
                    return skillName;
                }

                public Dictionary<string, HPManager.Ev> getParamDict()
                {
                    return changeParamDict;
                }

                public Dictionary<string, HPManager.EvHP> getHpDict()
                {
                    return changeHpDict;
                }
            }



            /// <summary>
            /// Starts as "attacker" and can switch once to "defender" in analize. getOwner reads it
            /// to report the block's side.
            /// </summary>
            private string targetKey = "attacker";
            private int ownerOrder; // 各武将のオーダー（ID）
            /// <summary>
            /// Turns found by analize. The list object itself is stored on the skill message, so it
            /// reflects everything added here.
            /// </summary>
            private List<Turn> turns = new List<Turn>();

            public RoundSkillBlock() : base()
            {
            }

            public Target getOwner()
            {
                // Any key other than "attacker" is reported as Defender.
                Target targetEnum = (targetKey == "attacker") ? Target.Attacker
                                                              : Target.Defender;
                return targetEnum;
            }

            public int getSkillCount()
            {
                return turns.Count;
            }

            // 戦法ブロックの解析を行う
            // @param procMessages ProcMessages配列
            // @param enm 解析対象のプロセスエナムレータ

            // @return 解析終了状態（解析成功ならtrue、解析を行っていない、もしくは解析に失敗したならfalse）
            public bool analize(List<Process.ProcMessage> procMessages,
                                Process.ProcessEnumerator enm,
                                Process.HPManager hpMng,
                                int order,
                                Process.EffectBound eb)
            {

                // On a null or non-skill entry nothing is added and the cursor does not move.
                if (enm.cur() == null || enm.cur().name != "execSkill")
                {
                    // 失敗
                    return false;
                }

                Hashtable valueHash = HashAccessFuncs.getHash(enm.cur().hash, "value");

                // 攻撃者か所有者かをチェック
                Hashtable ownerHash = HashAccessFuncs.getHash(valueHash, "owner");
                // If the skill has no attacker owner, the block is switched to the defender side
                // for the rest of its life.
                if (ownerHash.ContainsKey(targetKey) == false)
                {
                    // 付け替え
                    targetKey = "defender";
                }

                Hashtable subOwnerHash = HashAccessFuncs.getHash(ownerHash, targetKey);
                string orderStr = HashAccessFuncs.getStr(subOwnerHash, 0);
                ownerOrder = convOrderStrToNumber(orderStr);

                
                // Bound messages are appended first, so the skill message always comes after any
                // side-change markers.
                eb.nowEffect(
                    (targetKey == "attacker") ? Target.Attacker : Target.Defender
                    , ref procMessages
                    );

                Process.ProcMessage msg
                    = new Process.ProcMessage(((targetKey == "attacker") ? msg_round_skill_a : msg_round_skill_d));

                BattleDebug.Log("--------------------------------------", BattleLogManager.Process.debugId);
                // Each pass parses one Turn, and after a success next() moves past its
                // endExecSkill. The loop stops at the first entry that is not a skill of the same
                // owner, or at the end of input. Example: execSkill(attacker, order 1)…end,
                // execSkill(attacker, 1)…end, execSkill(defender, 1) yields two turns, with the
                // cursor left on the second endExecSkill.
                while (enm.cur() != null)
                {
                    // Every Turn is built with this block's side and order, so it accepts only
                    // skills from the same owner.
                    Turn turn = new Turn(targetKey, ownerOrder);

                    // 情報は飛ばさずに解析してそのまま終了
                    if (!turn.analize(enm, hpMng))
                    {
                        break;
                    }

                    turns.Add(turn);

                    enm.next();
                }
                BattleDebug.Log("--------------------------------------");

                //msg内にturnを保存する
                Process.ProcMessage.Param param = new Process.ProcMessage.Param();
                // The turns list is reachable from the message through
                // paramMap["turns"].hash["turns"].
                param.hash["turns"] = turns;
                msg.paramMap["turns"] = param;

                procMessages.Add(msg);

                // Returns true even when no Turn completed, for example when the entries end
                // before the first endExecSkill.
                return true;
            }

            public bool isValidate()
            {
                return true;
            }

            public void addSkillPlateNames(List<string> skillPlates)
            {
                // Appends each turn's skill name in execution order to the caller's list, without
                // clearing the list first.
                for (int i = 0; i < turns.Count; ++i)
                {
                    skillPlates.Add(turns[i].getSkillName());
                }
            }
        }


        // 演出が変わった時間になった際に挟むMessage
        public class EffectBound
        {
            private enum State
            {
                NoRegist,
                Attacker,
                Defender,
            }

            /// <summary>
            /// Starts at NoRegist, the enum's zero value. After the first side is registered it
            /// only moves between Attacker and Defender.
            /// </summary>
            private State state;

            public EffectBound()
            {
            }

            /// <summary>
            /// Builds a bound message whose "param" entry carries the side as the string "attacker"
            /// or "defender".
            /// </summary>
            private void add(string msgName, Target target, ref List<Process.ProcMessage> msgList)
            {
                Process.ProcMessage msg = new Process.ProcMessage(msgName);
				Process.ProcMessage.Param param = new Process.ProcMessage.Param();
                param.hash["target"] = (target == Target.Attacker) ? "attacker" : "defender";
                msg.paramMap["param"] = param;
                msgList.Add(msg);
            }

            /// <summary>
            /// Emits markers only when the side changes. Example: calls for Attacker, Attacker,
            /// Defender and then finish produce begin(attacker), nothing, end(attacker) plus
            /// begin(defender), and end(defender).
            /// </summary>
            public void nowEffect(Target target, ref List<Process.ProcMessage> msgList)
            {
                switch (state)
                {
                case State.NoRegist:
                    add(msg_round_eff_begin, target, ref msgList);
                    state = (target == Target.Attacker) ? State.Attacker : State.Defender;
                    break;

                case State.Attacker:
                    if (target == Target.Defender)
                    {
                        add(msg_round_eff_end, Target.Attacker, ref msgList);
                        add(msg_round_eff_begin, target, ref msgList);
                        state = State.Defender;
                    }
                    break;

                case State.Defender:
                    if (target == Target.Attacker)
                    {
                        add(msg_round_eff_end, Target.Defender, ref msgList);
                        add(msg_round_eff_begin, target, ref msgList);
                        state = State.Attacker;
                    }
                    break;
                }
            }

            /// <summary>
            /// Closes whichever side is open and leaves the state unchanged. In NoRegist nothing is
            /// added.
            /// </summary>
            public void finish(ref List<Process.ProcMessage> msgList)
            {
                switch (state)
                {
                case State.Attacker:
                    add(msg_round_eff_end, Target.Attacker, ref msgList);
                    break;
                case State.Defender:
                    add(msg_round_eff_end, Target.Defender, ref msgList);
                    break;
                }
            }
        }
    }

}
