/*
 * Provides the shared base that battle event lists build on to turn parsed battle-log messages
 * into presentation clips. Subclasses override analize and create, walk the messages with
 * MsgEnumerator and read parameters through the typed getters, while Info carries per-combat
 * flags, troop initials and voice counters between create calls. The nested BattleTask subclasses
 * are queued onto clips and run later, once per call to innerExecute: they return false while
 * still waiting, for example on a delay or a scene object that is not there yet, and true once
 * finished. The protected add helpers turn HPManager parameter and HP events into clip names plus
 * ChangeValue and ChangeHP tasks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ProcMessage = BattleLogManager.Process.ProcMessage;
using HPManager = BattleLogManager.Process.HPManager;
using StaticParam = BattleLogManager.Process.StaticParam;

//-----------------------------------------------------------------------------
// <summary>
//      メッセージリストベースのイベントリストです。
//      なので、使う場合には継承してください。
// </summary>
//-----------------------------------------------------------------------------
public class BattleEventListBase {

    protected int debugId = 10;

    /// <summary>
    /// Returns element i of the int list stored under key, or 0 when the key is absent or i is past
    /// the end, so a missing parameter reads the same as a stored zero.
    /// </summary>
    protected int getInt(ProcMessage msg, string key, int i) {
        if (!msg.paramMap.ContainsKey(key)) return 0;
        if (i >= msg.paramMap[key].intList.Count) { return 0; }
        return msg.paramMap[key].intList[i];
    }
    /// <summary>
    /// Same lookup as getInt over the long list, with 0 for a missing key or an index past the end.
    /// </summary>
    protected long getLong(ProcMessage msg, string key, int i) {
        if (!msg.paramMap.ContainsKey(key)) return 0;
        if(i >= msg.paramMap[key].longList.Count) { return 0; }
        return msg.paramMap[key].longList[i];
    }
    /// <summary>
    /// Same lookup over the string list; a missing key or an index past the end gives String.Empty
    /// instead of throwing.
    /// </summary>
    protected string getStr(ProcMessage msg, string key, int i) {
        if (!msg.paramMap.ContainsKey(key)) return String.Empty;
        if (i >= msg.paramMap[key].strList.Count) { return String.Empty; }
        return msg.paramMap[key].strList[i];
    }
    /// <summary>
    /// Same lookup over the float list, with 0.0f for a missing key or an index past the end.
    /// </summary>
    protected float getFlt(ProcMessage msg, string key, int i) {
        if (!msg.paramMap.ContainsKey(key)) return 0.0f;
        if (i >= msg.paramMap[key].floatList.Count) { return 0.0f; }
        return msg.paramMap[key].floatList[i];
    }

    /// <summary>
    /// Empty hook that subclasses override to pre-scan their messages.
    /// </summary>
    public virtual void analize() {
    }

    /// <summary>
    /// Default does nothing with the enumerator, Info or clip list and reports "OK"; overrides
    /// consume messages from the shared enumerator and append clips through the ref list.
    /// </summary>
    public virtual string create(MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips) {
        return "OK";
    }

    //-------------------------------------------------------------------------
    public class Info {
        public bool isBoss = false;
        public bool isRound = false;
        public BattleLogManager logManager = null;
        public int round = 0;
        public bool alreadyStartEffect = false;
        public bool effectEnd = false;            // 演出全体の終了が通知されたかどうかの従来
        public bool overkill = false;             // スロート外のオーバーキルが発生したかどうか(決着時に発生)
        public bool hadSetupOverKill = false;     // セットアップを行ったことがあるか(同一コンバット１ラウンド目のみ trueになる)
        public bool completedOverKill = false;
        public bool hadCompletedOverKill = false; // 完了を行ったことがあるか
        public bool noBattle = false;             // フェイント又はコンフュージョンで交戦がなかったか
        public int roundId = 0;                   // カード６枚の時は０，残り５枚=1, 残り４枚=2, 残り３枚=3
        public bool genmaSkill = false;           // 幻魔スキル発動.               
        public int friendOrder = 0;               // 1から
        public string attackerTroop = "1";        // 兵科（攻：1, 防：2）. デフォルトは切りホラ吹き.        
        public string defenderTroop = "1";        // 兵科はHeika.troopStrToIni(apresent.troop)で文字列を変換可能       

        static private Dictionary<string, int> troopInitials;

        /// <summary>
        /// Voice rotation counters indexed [side][order]: two sides by five orders, all starting at
        /// 0; both constructors must fill the grid because getCurVoiceId indexes it directly.
        /// </summary>
        protected List<List<int>> curVoice = new List<List<int>>();

        //---------------------------------------------------------------------
        //---------------------------------------------------------------------
        public Info() {
            // Builds the 2×5 grid of zeros; without it the first getCurVoiceId call would index an
            // empty list and throw.
            for (int i = 0; i < 2; ++i) {
                List<int> sideVoices = new List<int>();
                for (int j = 0; j < 5; ++j) {
                    sideVoices.Add(0);
                }
                curVoice.Add(sideVoices);
            }
        }
        /// <summary>
        /// Stores the boss flag and the log manager that resetTroopId needs, then builds the same
        /// 2×5 counter grid as the parameterless constructor.
        /// </summary>
        public Info(bool isBoss, BattleLogManager logManager) {
            this.isBoss = isBoss;
            this.logManager = logManager;
            for (int i = 0; i < 2; ++i) {
                List<int> sideVoices = new List<int>();
                for (int j = 0; j < 5; ++j) {
                    sideVoices.Add(0);
                }
                curVoice.Add(sideVoices);
            }
        }
        /// <summary>
        /// Maps a troop string to its one-character initial, e.g. "bow" gives "3"; unknown strings,
        /// including an empty one, fall back to "1", the same as "spear" and the field defaults.
        /// </summary>
        private string convHeikaStrToInitial(string troopStr){
            switch(troopStr){
            case "spear": return "1";
            case "troop": return "2";
            case "bow":   return "3";
            case "gun":   return "4";
            case "blade": return "5";
            case "navy":  return "6";
            default:      return "1";
            }
        }
        /// <summary>
        /// Refreshes both troop initials for slot order, reading side 0 for the attacker and side 1
        /// for the defender; without a log manager it returns early, leaving both at their current
        /// values.
        /// </summary>
        public void resetTroopId(int order){
            if(logManager == null) { return; }
            attackerTroop = convHeikaStrToInitial(logManager.getTroop(0, order));
            defenderTroop = convHeikaStrToInitial(logManager.getTroop(1, order));                                                       
        }
        //---------------------------------------------------------------------
        public int getCurVoiceId(int target, int order) {
            // Orders 5 and above fall outside the five slots per side, so they get 0 without
            // touching any counter.
            if (order >= 5) return 0;
            // Returns the counter before incrementing it, so repeated calls for the same side and
            // order give 0, 1, 2 and so on.
            int id = curVoice[target][order];
            curVoice[target][order]++;
            return id;
        }

    } // end Info class

    //-------------------------------------------------------------------------
    public class MsgEnumerator {
        private List<ProcMessage> list;
        /// <summary>
        /// Cursor into the list; it starts at 0, so get returns the first message before any next
        /// call.
        /// </summary>
        private int i = 0;
        
        public MsgEnumerator(List<ProcMessage> list) {
            this.list = list;
        }
        //---------------------------------------------------------------------
        public ProcMessage get() {
            // Reads the current message without moving; past the end it gives null, which also
            // covers an empty list.
            if(i >= list.Count) { return null; }
            return list[i];
        }

        //---------------------------------------------------------------------
        public ProcMessage next() {
            // Advances first and then reads, so the first call returns the second message; callers
            // must take the first one with get.
            ++i;
            if(i >= list.Count) { return null; }
            return list[i];
        }

        //---------------------------------------------------------------------
        public ProcMessage getNextNotStep() {
            // Peeks at the message after the cursor without moving it, or null when the cursor is
            // on the last message or beyond.
            if(i+1 >= list.Count) { return null; }
            return list[i+1];
        }
    }// end MsgEnumertor class

    //-------------------------------------------------------------------------
    protected class ChangeValue : BattleTask {
        public enum Target {
            PlayerParam = 0,
            BushoParam = 1,
            DamageParam = 2,
            Other = 3,            
        }

        /// <summary>
        /// Cached BattleNums component, looked up by object name on the first execute that finds
        /// it.
        /// </summary>
        BattleNums battleNums = null;
        long val;
        /// <summary>
        /// Chooses the "WithFound" setters on BattleNums; only the constructors taking useFound set
        /// it, all others leave it false.
        /// </summary>
        bool bFound;
        bool isStr = false;
        bool bUseRename;
        /// <summary>
        /// Width passed to BattleNums.setValue; every numeric constructor overwrites the default 6
        /// with getDigit.
        /// </summary>
        int digit = 6;
        String targetName = String.Empty;
        String str = String.Empty;
        /// <summary>
        /// Seconds to wait before writing, counted down by stateSet; constructors without this
        /// argument leave it 0, so the write happens on the first attempt.
        /// </summary>
        float offsetTime;
        /// <summary>
        /// Current step of a two-step machine, stateSearching then stateSet; innerExecute simply
        /// calls whichever is current.
        /// </summary>
        State state;

        delegate bool State();

        /// <summary>
        /// Numeric value with a delay, used to reveal a new parameter value after its change
        /// animation has started.
        /// </summary>
        public ChangeValue(Target target, String targetName, long val, bool isUseRename, float offsetTime) : base("ChangeValue"){
            this.val = val;
            this.targetName = targetName;
            bUseRename = isUseRename;
            this.offsetTime = offsetTime;
            state = stateSearching;
            digit = getDigit(target);
        }

        public ChangeValue(Target target, String targetName, long val, bool isUseRename) : base("ChangeValue"){
            this.val = val;
            this.targetName = targetName;
            bUseRename = isUseRename;
            state = stateSearching;
            digit = getDigit(target);
        }

        /// <summary>
        /// Numeric value without a delay that can route through setValueWithFound when useFound is
        /// true.
        /// </summary>
        public ChangeValue(Target target, String targetName, long val, bool useFound, bool isUseRename) : base("ChangeValue"){
            this.val = val;
            this.targetName = targetName;
            bFound = useFound;
            bUseRename = isUseRename;
            state = stateSearching;
            digit = getDigit(target);
        }

        /// <summary>
        /// String variant: isStr selects the setStr path, and digit keeps its default because the
        /// string setters do not take it.
        /// </summary>
        public ChangeValue(String targetName, String str, bool isUseRename) : base("ChangeValue"){
            this.str = str;
            this.targetName = targetName;
            isStr = true;
            bUseRename = isUseRename;
            state = stateSearching;
        }

        public ChangeValue(String targetName, String str, bool useFound, bool isUseRename) : base("ChangeValue"){
            this.str = str;
            this.targetName = targetName;
            bFound = useFound;
            isStr = true;
            bUseRename = isUseRename;
            state = stateSearching;
        }
        /// <summary>
        /// Returns 13 for every target, so the Target passed to a numeric constructor does not
        /// change the width used.
        /// </summary>
        int getDigit(Target target) {
            switch(target) {
            case Target.BushoParam:      return 13;
            case Target.PlayerParam:     return 13;
            case Target.DamageParam:     return 13;
            default:                  return 13;
            }
        }
        /// <summary>
        /// Keeps returning false until an object named "BattleNums" with that component exists;
        /// once found it is cached, and stateSet runs in the same call so no extra frame is lost.
        /// </summary>
        bool stateSearching() {
            if(battleNums == null) {
                GameObject battleNumsObject = GameObject.Find("BattleNums");
                if(battleNumsObject == null) {
                    return false;
                }
                battleNums = battleNumsObject.GetComponent<BattleNums>();
                if(battleNums == null) {
                    return false;
                }
            }
            state = stateSet;
            return state();
        }
        bool stateSet() {            
            // Delay countdown in scaled seconds: with offsetTime 0.75 and about 0.016 s per frame,
            // roughly 47 calls return false before the value is written.
            if(offsetTime > 0.0f) {
                offsetTime -= Time.deltaTime;
                return false;
            }else {
                // Picks one of four BattleNums setters from isStr and bFound; a false result from
                // the setter keeps the task pending so the write is retried on the next call, and
                // bUseRename only reaches setValueWithFound.
                if(!isStr) {
                    if(bFound) {
                        if(!battleNums.setValueWithFound(digit, targetName, val, bUseRename)){ return false; }
                    }else {
                        if(!battleNums.setValue(digit, targetName, val)){ return false; }
                    }
                }else {
                    if(bFound) {
                        if(!battleNums.setStrWithFound(targetName, str)){ return false; }
                    }else {
                        if(!battleNums.setStr(targetName, str)){ return false; }
                    }
                }
                return true;
            }
        }

        protected override bool innerExecute() {
            return state();
        }
    }// end ChangeValue class

    //-------------------------------------------------------------------------
    protected class SetAttribute : BattleTask {
        BattleNums battleNums = null;
        String attribCode;
        String targetName = String.Empty;

        /// <summary>
        /// Writes attribCode as a string into the BattleNums slot named targetName.
        /// </summary>
        public SetAttribute(String targetName, String attribCode) : base("SetAttribute") {
            this.attribCode = attribCode;
            this.targetName = targetName;
        }

        /// <summary>
        /// Waits with false until BattleNums can be found and caches it, then retries setStr on
        /// each call until it succeeds.
        /// </summary>
        protected override bool innerExecute() {
            if(battleNums == null) {
                GameObject battleNumsObject = GameObject.Find("BattleNums");
                if(battleNumsObject == null) {
                    return false;
                }   
                battleNums = battleNumsObject.GetComponent<BattleNums>();
                if(battleNums == null) {
                    return false;
                }
            }            
            if(!battleNums.setStr(targetName, attribCode)){
                return false;
            }
            return true;
        }
    }

    //-------------------------------------------------------------------------
    protected class SetGrade : BattleTask {
        BattleNums battleNums = null;
        String gradeCode;
        String targetName = String.Empty;

        /// <summary>
        /// Turns the grade into its display code: 10 becomes "a", any other value is its decimal
        /// string, e.g. 7 gives "7".
        /// </summary>
        public SetGrade(String targetName, int grade) : base("SetGrade") {
            gradeCode = grade.ToString();
            this.targetName = targetName;
            if(gradeCode == "10") {
                gradeCode = "a";
            }
        }

        /// <summary>
        /// Same lookup-then-retry pattern as SetAttribute, writing gradeCode with setStr.
        /// </summary>
        protected override bool innerExecute() {
            if(battleNums == null) {
                GameObject battleNumsObject = GameObject.Find("BattleNums");
                if(battleNumsObject == null) {
                    return false;
                }
                battleNums = battleNumsObject.GetComponent<BattleNums>();
                if(battleNums == null) {
                    return false;
                }
            }
            if(!battleNums.setStr(targetName, gradeCode)){
                return false;
            }
            return true;
        }
    }

    //-------------------------------------------------------------------------
    public class ChangeHP : BattleTask {
        public enum Flag {
            none = 0,
            toMax,
        }
        long        hp;
        int         target;
        Flag flag;
        /// <summary>
        /// -1 means the maximum is left unchanged; only the three-argument constructor sets a real
        /// value.
        /// </summary>
        long        maxHp = -1;

        /// <summary>
        /// Plain HP change; flag keeps its default none, so innerExecute sets hp directly.
        /// </summary>
        public ChangeHP(int target, long hp) : base("ChangeHP") {
            this.hp = hp;
            this.target = target;
        }
        public ChangeHP(int target, long hp, long maxHp) : base("ChangeHP") {
            this.hp = hp;
            this.maxHp = maxHp;
            this.target = target;
        }
        /// <summary>
        /// Flag-only form; hp and maxHp are set to -1 because the toMax branch reads the gauge's
        /// current maximum instead.
        /// </summary>
        public ChangeHP(int target, Flag flag) : base("ChangeHP") {
            this.flag = flag;
            this.target = target;
            this.maxHp = -1;
            this.hp = -1;
        }
        /// <summary>
        /// Finds the gauge manager by name on every run and returns false while it is absent, so
        /// the change is retried until the gauge exists.
        /// </summary>
        protected override bool innerExecute() {
            GameObject gaugeManagerObject = GameObject.Find("BattleHPGaugeManager");            

            if(gaugeManagerObject == null) { 
                return false; 
            }
            BattleHPGaugeManager gaugeManager = gaugeManagerObject.GetComponent<BattleHPGaugeManager>();
            // toMax fills the gauge to whatever maximum the gauge already holds for that side.
            if(flag == Flag.toMax) {
                gaugeManager.setHP(target, gaugeManager.getMaxHP(target));
            }else{                    
                // When a maximum is supplied it is applied before the HP value.
                if(maxHp != -1) {
                    gaugeManager.setMaxHP(target, maxHp);
                }
                gaugeManager.setHP(target, hp);
            }
            return true;
        }
    }

    //-------------------------------------------------------------------------
    public class ChangeHPColor : BattleTask {
        int             target;
        Color           color = Color.white;

        public ChangeHPColor(int target, Color color) : base("ChangeHPColor") {
            this.target = target;
            this.color = color;
        }
        /// <summary>
        /// Waits with false until the gauge manager exists, then sets the side's colour once and
        /// finishes.
        /// </summary>
        protected override bool innerExecute() {
            GameObject gaugeManagerObject = GameObject.Find("BattleHPGaugeManager");            

            if(gaugeManagerObject == null) {
                return false;
            }
            BattleHPGaugeManager gaugeManager = gaugeManagerObject.GetComponent<BattleHPGaugeManager>();
            gaugeManager.setColor(target, color);
            return true;
        }
    }   
    
    //-------------------------------------------------------------------------
    public class PlayVoice : BattleTask {
        delegate bool State();
        public delegate void VoiceEndCallback();

        VoiceEndCallback voiceEndCallback = null;
        State            state;
        int              target;
        int              order;
        int              elem;
        /// <summary>
        /// Set only by the elem constructor; it switches the name lookup to the overload that also
        /// takes elem.
        /// </summary>
        bool             useElem = false;
        /// <summary>
        /// Makes play pick a voice with getVoiceRandomly instead of getVoice.
        /// </summary>
        bool             bRandom = false;
        VoiceTableAccessor.VoiceScene voiceType;
        BattleVoiceManager.Voice      voice = null;
        /// <summary>
        /// Remaining delay in milliseconds before play; it starts at 0, so the voice plays on the
        /// first request unless setDelayTime was called.
        /// </summary>
        int              delatTime = 0;

        //---------------------------------------------------------------------
        public PlayVoice(int target, int order, VoiceTableAccessor.VoiceScene voiceType) : base("PlayVoice") {
            this.target = target;
            this.order  = order;
            this.state  = request;
            this.voiceType = voiceType;
            this.voiceEndCallback = null;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// ボイスリストからランダムに音声を再生.
        /// </summary>
        public PlayVoice(int target, int order, VoiceTableAccessor.VoiceScene voiceType, bool isRandom) : base("PlayVoice") {
            this.target = target;
            this.order = order;
            this.state = request;
            this.voiceType = voiceType;
            this.voiceEndCallback = null;
            this.bRandom = isRandom;
        }

        //---------------------------------------------------------------------
        public PlayVoice(int target, int order, VoiceTableAccessor.VoiceScene voiceType, int elem) : base("PlayVoice") {
            this.target = target;
            this.order = order;
            this.state = request;
            this.voiceType = voiceType;
            this.voiceEndCallback = null;
            this.elem = elem;
            this.useElem = true;
        }

        //---------------------------------------------------------------------
        public PlayVoice(int target, int order, VoiceTableAccessor.VoiceScene voiceType, VoiceEndCallback callback) : base("PlayVoice") {
            this.target = target;
            this.order = order;
            this.state = request;
            this.voiceType = voiceType;
            this.voiceEndCallback = callback;
        }

        //---------------------------------------------------------------------
        public PlayVoice(int order, VoiceTableAccessor.VoiceScene type) : base("PlayVoice for friend") {
            this.target = 0;
            this.order = order;
            this.state = requestForFrined;
            this.voiceType = type;
            this.voiceEndCallback = null;
        }

        //---------------------------------------------------------------------
        public void setDelayTime(int msec) {
            delatTime = msec;
        }
        
        //---------------------------------------------------------------------
        protected override bool innerExecute() {
            return state();            
        }

        //---------------------------------------------------------------------
        private bool request() {
            // With voice playback off, the end callback still fires and the task finishes, so
            // anything chained on the callback proceeds without audio.
            Configs config = ServiceLocator<Configs>.Instance;
            //ボイス再生OFFだったら直接callback.
            if(config.VoiceSetting == Configs.SwitchType.Off){
                if(voiceEndCallback != null) {
                    voiceEndCallback();
                }
                return true;
            }

            // Subtracts the scaled frame time in whole milliseconds: 0.016 s at timeScale 1
            // removes 16, so a 100 ms delay takes about seven calls; with timeScale 0 nothing is
            // subtracted and the delay does not run down.
            delatTime -= (int)(1000.0f * (Time.deltaTime * Time.timeScale));
            if(delatTime <= 0) {
                // Switches to play and runs it straight away; its result is dropped and request
                // returns false, so the task ends on a later call when play or waitVoiceEnd
                // reports true.
                state = play;
                state();                
            }
            return false;
        }

        //---------------------------------------------------------------------
        private bool play() {                        
            // A missing voice manager, or a missing component on it, ends the task at once without
            // playing.
            GameObject voiceManagerObject = GameObject.Find("BattleVoiceManager");
            if(voiceManagerObject == null){ return true; }

            BattleVoiceManager mgr = voiceManagerObject.GetComponent<BattleVoiceManager>();
            if(mgr == null) { return true; }

            // Side 0 stays 0 and any other target value maps to side 1.
            BattleLogManager.Target target = (BattleLogManager.Target)((this.target == 0) ? 0 : 1);
            String key = String.Empty;
            // The elem overload is used only when the elem constructor was called; every other
            // path uses the three-argument key.
            if(useElem){
                key = BattleFixedTables.getVoiceName(target, order, voiceType, elem);
            }else {
                key = BattleFixedTables.getVoiceName(target, order, voiceType);
            }
            if(bRandom) {
                voice = mgr.getVoiceRandomly(key);
            }else{
                voice = mgr.getVoice(key);
            }
            // An unknown key logs a warning and finishes the task, so the battle flow does not
            // stall on a missing voice asset.
            if(voice == null) {
                Debug.LogWarning("Voice tgt = " + target + ", order = " + order + ", type = " + voiceType +  ", key = " + key + " is not found...");
                return true;
            }
            voice.play();
            Debug.Log("Play voice: tgt = " + target + ", order = " + order + ", type = " + voiceType + ", key = " + key);
            // Playback has started; later calls poll waitVoiceEnd until the clip ends.
            state = waitVoiceEnd;
            return false;
        }

        //---------------------------------------------------------------------
        private bool requestForFrined() {                        
            // Same voice-off handling as request, then immediate playback using the friend voice
            // name for order.
            Configs config = ServiceLocator<Configs>.Instance;
            if(config.VoiceSetting == Configs.SwitchType.Off){
                if(voiceEndCallback != null) {
                    voiceEndCallback();
                }
                return true;
            }
            GameObject voiceManagerObject = GameObject.Find("BattleVoiceManager");
            if(voiceManagerObject == null){ return true; }
            
            BattleVoiceManager mgr = voiceManagerObject.GetComponent<BattleVoiceManager>();
            if(mgr == null) { return true; }

            voice = mgr.getVoice(BattleFixedTables.getFriendVoiceName(order, voiceType));
            if(voice == null) { 
                BattleDebug.LogWarning("Friend voice is not found...: id = " + order);
                return true;
            }
            voice.play();
            state = waitVoiceEnd;
            return false;

        }

        //---------------------------------------------------------------------
        private bool waitVoiceEnd() {
            // Polls until the voice reports its end, then fires the callback once and finishes.
            if(voice.isEnd()) {
                BattleDebug.Log("end voice (" + target + ", " + order + ")", 11);
                if(voiceEndCallback != null) {
                    voiceEndCallback();
                }
                return true;
            }
            return false;
        }
    }//end PlayVoive class
    

    //-------------------------------------------------------------------------
    public class NamePlateTextureChange : BattleTask {
        BattleLogManager.Target target;
        int             order;
        BattleTextureManager texManager;
        State state;
        delegate bool State();

        public NamePlateTextureChange(BattleLogManager.Target target, int order) : base("NamePlateTextureChange") {
            this.order = order;
            this.target = target;
            // The only state is go; innerExecute resolves the texture manager before calling it.
            this.state = go;            
        }

        /// <summary>
        /// Returns false while the nameplate object for the target is missing; once found it claims
        /// a use id, requests the texture and finishes at once without waiting for the load.
        /// </summary>
        private bool go() {
            BattleDebug.drawLog("NamePlate Texture Change", 0.4f);
            GameObject renderer = GameObject.Find(BattleFixedTables.getNameplateGameObjectName(target));
            if(renderer == null) {
                return false;
            }
            int id = moveRightOfUse(renderer);
            
            // The load callback compares the claimed id with the manager's current id for the
            // renderer's name and applies the texture only when the claimed id is at least that
            // value.
            texManager.requestTexture(BattleFixedTables.getNameplateName(target, order), delegate(Texture tex) {
                GameObject rightOfUseObject = GameObject.Find("RightOfUseManager"); 
                if(rightOfUseObject != null) {
                    BattleRightOfUseManager mgr = rightOfUseObject.GetComponent<BattleRightOfUseManager>();
                    
                    if((mgr != null) && (renderer != null) && (id >= mgr.getCurrentId(renderer.name))){
                        renderer.renderer.material.mainTexture = tex;
                    }
                }
            });
            return true;
        }

        /// <summary>
        /// Creates the RightOfUseManager object and component on first use so later claims share
        /// one registry; it returns -1 when the component cannot be found.
        /// </summary>
        private int moveRightOfUse(GameObject claimedObject) {
            GameObject rightOfUseObject = GameObject.Find("RightOfUseManager");
            if(rightOfUseObject == null) {
                rightOfUseObject = new GameObject("RightOfUseManager");
                rightOfUseObject.AddComponent<BattleRightOfUseManager>();
            }

            BattleRightOfUseManager mgr = rightOfUseObject.GetComponent<BattleRightOfUseManager>();
            if(mgr != null) {
                return mgr.getRightOfUse(claimedObject.name);
            }
            return -1;
        }

        /// <summary>
        /// Unlike go, which waits for its renderer, a missing texture manager finishes the task at
        /// once without changing anything.
        /// </summary>
        protected override bool innerExecute() {
            if(texManager == null) {
                GameObject texManagerObject = GameObject.Find("BattleTextureManager");
                texManager = (texManagerObject != null) ? texManagerObject.GetComponent<BattleTextureManager>() : null;
                if(texManager == null) {
                    return true;
                }
            }
            
            return state();
        }
    }// end NamePlateTextureChange class

    //-------------------------------------------------------------------------
    public class StartSound : BattleTask {        
        BattleLogManager logManager;

        public StartSound(BattleLogManager logManager) : base("StartSound") {
            this.logManager = logManager;
        }

        /// <summary>
        /// Finishes immediately when the environment has sound off; otherwise picks the background
        /// music, checking the battle category before the boss flags.
        /// </summary>
        protected override bool innerExecute() {
            GameObject env = GameObject.Find("BattleEnvironment");
            var environment = env.GetComponent<BattleEnvironment>();
            if(environment.soundOff) { return true; }

            // Default track, kept for the Tenkawakeme category and for battles that are not boss
            // battles.
            String sound = "music_versus";
            if(Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Tenkawakeme){
                sound = "music_versus";
            }else if(Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Akirasetsu){
                sound = "music_king01";
            }else if(Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Gigantic){
                sound = "music_king02";
            }else if(logManager.isBossBattle()){
                if(logManager.isHighClassBossBattle()){
                    sound = "music_boss";
                }
                else{
                    sound = "music_battle";
                }
            }
            ServiceLocator<SoundPlayer>.Instance.bgmPlayStream(sound, 1.0f);
            return true;
        }
    } // end StartSound class

    //-------------------------------------------------------------------------
    public class ShowStaticParamIcon : BattleTask {
        BattleCardIconManager iconManager = null;
        int target;
        List<StaticParam> list;

        public ShowStaticParamIcon(int target, List<StaticParam> list) : base("ShowStaticParamIcon") {
            this.target = target;
            this.list = list;
            // The icon manager is looked up once, here at construction; if it is absent then,
            // innerExecute attaches nothing and just finishes.
            GameObject iconManagerObject = GameObject.Find("BattleCardIconManager");
            if(iconManagerObject != null){
                iconManager = iconManagerObject.GetComponent<BattleCardIconManager>();
            }
        }
        /// <summary>
        /// Each entry chooses its own side, type "attacker" giving 0 and anything else 1; the
        /// target field is only logged.
        /// </summary>
        protected override bool innerExecute() {
            Debug.Log("ShowStaticParamIcon: " + target + ", " + list.Count);
            if(iconManager != null){                
                for(int i = 0; i < list.Count; ++i){
                    int tgt = (list[i].type == "attacker") ? 0 : 1;
                    int ord = convOrder(list[i].position);
                    iconManager.attachIcon(tgt, ord, list[i].paramName, list[i].val);
                }
            }
            return true;
        }

        /// <summary>
        /// Maps a position label to a slot index, e.g. "3rd" gives 2; unknown labels fall back to
        /// slot 0.
        /// </summary>
        int convOrder(string position){
            Dictionary<string, int> orderByPosition = new Dictionary<string, int>{
                {"1st",  0},
                {"2nd",  1},
                {"3rd",  2},
                {"4th",  3},
                {"5th",  4}
            };
            if(!orderByPosition.ContainsKey(position)){ return 0; }
            return orderByPosition[position];
        }

    }// end ShowStaticParamIcon class

    //-------------------------------------------------------------------------
    public delegate void StaticParamCallback(int target, BattleFlowList.Clips clip);
    
    /// <summary>
    /// Turns parameter events into clips for the current round: order -1 events hold battle totals
    /// and are shown only in boss battles, while per-order events add change clips only when their
    /// order equals info.round. Each nonzero change adds an UP or Down clip, a ChangeValue that
    /// shows the delta in the matching popup slot, and a delayed ChangeValue that writes the new
    /// value afterwards.
    /// </summary>
    protected void addParamUpDownClipName(Info info, 
                                        ref BattleFlowList.Clips clip, 
                                        Dictionary<string, 
                                        HPManager.Ev> dict,
                                        StaticParamCallback staticParamCallback) {
        // Delay in seconds before each new parameter value is written, so it appears after the
        // change popup has started.
        float offsetTime = 0.75f;
        string target = String.Empty;
        foreach(KeyValuePair<string, HPManager.Ev> kv in dict) {
            var ev = kv.Value;
            //ターン増加・ダウン(総合判定)            
            if(ev.order == -1) {
                //キャラ強化のカードが場にない場合:skip.
                if(!info.isBoss) { continue; }
                // Side 0 totals are skipped, so every totals clip and value built below targets
                // "R".
                if(ev.target == 0) { continue; }
                // Totals write into the "_B_" value slots with the PlayerParam target, unlike the
                // per-order branch, which uses BushoParam.
                target = (ev.target == 0) ? "L" : "R";

                if(ev.def_total_atk != 0) {
                    clip.add((ev.def_total_atk > 0) ? ("Param_Change_" + target + "_ATK_UP_001") : ("Param_Change_" + target + "_ATK_Down_001"));
                    clip.addTask(new ChangeValue(ChangeValue.Target.Other,
                        (ev.def_total_atk > 0) ? (target + "_ATK_DEF_UP") : (target + "_ATK_DEF_DW"), ev.def_total_atk, true, true));
                    clip.addTask(new ChangeValue(ChangeValue.Target.PlayerParam, target + "_B_ATK", ev.total_atk, false, offsetTime));             
                }
                if(ev.def_total_def != 0) {
                    clip.add((ev.def_total_def > 0) ? ("Param_Change_" + target + "_DEF_UP_001") : ("Param_Change_" + target + "_DEF_Down_001"));
                    clip.addTask(new ChangeValue(ChangeValue.Target.Other,
                        (ev.def_total_def > 0) ? (target + "_DEF_DEF_UP") : (target + "_DEF_DEF_DW"), ev.def_total_def, true, true));                    
                    clip.addTask(new ChangeValue(ChangeValue.Target.PlayerParam, target + "_B_DEF", ev.total_def, false, offsetTime));
                }
                if(ev.def_total_intel != 0) {
                    clip.add((ev.def_total_intel > 0) ? ("Param_Change_" + target + "_INT_UP_001") : ("Param_Change_" + target + "_INT_Down_001"));
                    clip.addTask(new ChangeValue(ChangeValue.Target.Other,
                        (ev.def_total_intel > 0) ? (target + "_INT_DEF_UP") : (target + "_INT_DEF_DW"), ev.def_total_intel, true, true));
                    clip.addTask(new ChangeValue(ChangeValue.Target.PlayerParam, target + "_B_INT", ev.total_intel, false, offsetTime));
                }
            }else {
                target = (ev.target == 0) ? "L" : "R";
                //キャラ強化の増加・減少                
                bool isUp   = false;
                bool isDown = false;

                //推移で総合判定するものはここでは使わないので、ターン別でそのまま登録.                 
                if(ev.def_atk != 0){
                    // Direction flags are gathered for every order, even ones that add no clip
                    // this round, because the card clip below uses them for all orders.
                    if(ev.def_atk > 0){ isUp = true; } else { isDown = true; }
                    if(ev.order == info.round) {
                        clip.add((ev.def_atk > 0) ? ("Param_Change_" + target + "_ATK_UP_001") : ("Param_Change_" + target + "_ATK_Down_001"));
                        clip.addTask(new ChangeValue(ChangeValue.Target.Other, 
                           (ev.def_atk > 0) ? (target + "_ATK_DEF_UP") : (target + "_ATK_DEF_DW"), ev.def_atk, true, true));
                        clip.addTask(new ChangeValue(ChangeValue.Target.BushoParam, target + "_B_ATK", ev.atk, false, offsetTime));
                    }
                }                
                if(ev.def_def != 0){
                    if(ev.def_def > 0){ isUp = true; } else { isDown = true; }
                    if(ev.order == info.round) {
                        clip.add((ev.def_def > 0) ? ("Param_Change_" + target + "_DEF_UP_001") : ("Param_Change_" + target + "_DEF_Down_001"));
                        clip.addTask(new ChangeValue(ChangeValue.Target.Other, 
                           (ev.def_def > 0) ? (target + "_DEF_DEF_UP") : (target + "_DEF_DEF_DW"), ev.def_def, true, true));
                        clip.addTask(new ChangeValue(ChangeValue.Target.BushoParam, target + "_B_DEF", ev.def, false, offsetTime));
                    }
                }
                if(ev.def_intel != 0){
                    if(ev.def_intel > 0){ isUp = true; } else { isDown = true; }
                    if(ev.order == info.round) {
                        clip.add((ev.def_intel > 0) ? ("Param_Change_" + target + "_INT_UP_001") : ("Param_Change_" + target + "_INT_Down_001"));
                        clip.addTask(new ChangeValue(ChangeValue.Target.Other, 
                           (ev.def_intel > 0) ? (target + "_INT_DEF_UP") : (target + "_INT_DEF_DW"), ev.def_intel, true, true));
                        clip.addTask(new ChangeValue(ChangeValue.Target.BushoParam, target + "_B_INT", ev.intel, false, offsetTime));
                    }
                }                    
                
                // The character summary is UP only when every nonzero change rises, Down only when
                // every one falls, and Nutral otherwise; e.g. ATK +50 with DEF -20 gives Nutral,
                // as do three zero changes.
                if(ev.order == info.round) {
                    if(isUp && !isDown){
                        clip.add("Param_Change_" + target + "_Chara_UP_001");
                    }else if(!isUp && isDown) {
                        clip.add("Param_Change_" + target + "_Chara_Down_001");
                    }else {
                        clip.add("Param_Change_" + target + "_Chara_Nutral_001");
                    }

                    //静的な効果の登録処理.
                    if(staticParamCallback != null) {
                        // Lets the caller append static-effect clips for the same side, 0 for "L"
                        // and 1 for "R".
                        staticParamCallback(target == "L" ? 0 : 1, clip);
                    }
                }
                
                //槍兵交戦時に編成した計略カードが発動して、キャラ強化が変動しなくても、カード自体の
                //再生が行われてしまうのでそうならないように修正.
                if(!info.isBoss || ev.target == 0) {
                    // Card clip built for every non-boss event and for side 0 in boss battles,
                    // whatever the round; the slot digit is 5 - order, so order 2 rising gives
                    // "Param_Change_L_Card_003_UP_001".
                    string state = "Nutral";
                    if(isUp && !isDown) { state = "UP";      }
                    else if(!isUp && isDown){ state = "DOWN"; }

                    clip.add("Param_Change_" + target + "_Card_00" + (5 - ev.order) + "_" + state + "_001");
                }
            }
        }
    }

    /// <summary>
    /// Queues an HP gauge update with the absolute hp for each event whose change is nonzero, in
    /// the order the dictionary yields them; events with no HP change add nothing.
    /// </summary>
    protected void addHpRepairClipName(Info info, 
                                        ref BattleFlowList.Clips clip, 
                                        Dictionary<string, 
                                        HPManager.EvHP> dict,
                                        StaticParamCallback staticParamCallback) {
        foreach(KeyValuePair<string, HPManager.EvHP> kv in dict) {
            var ev = kv.Value;
            if(ev.def_hp != 0) {
                clip.addTask(new ChangeHP(ev.target, ev.hp));
            }
        }
    }
    /// <summary>
    /// Works in two passes. The first goes over per-order events, adding a card clip per event and
    /// queuing value writes only where the round or boss rules allow. The second goes over the
    /// order -1 totals of each side, adding change clips, delayed total writes, a character summary
    /// clip and the static-effect callback.
    /// </summary>
    protected void addPreParamUpDownClipName(Info info,  
                                            ref BattleFlowList.Clips clip, 
                                            Dictionary<string, 
                                            HPManager.Ev> dict, 
                                            StaticParamCallback staticParamCallback) {
        // Shorter delay than addParamUpDownClipName before each new value is written.
        float offsetTime = 0.5f;
        //カード発動のアイコン
        foreach(KeyValuePair<string, HPManager.Ev> kv in dict) {
            var ev = kv.Value;
            // Totals are skipped here; the per-side loop after this one handles them.
            if(ev.order == -1) {
            }else {
                string target = (ev.target == 0) ? "L" : "R";
                bool isUp   = false;
                bool isDown = false;
                if(ev.def_atk != 0){
                    if(ev.def_atk > 0){ isUp = true; } else { isDown = true; }                    
                }
                if(ev.def_def != 0){
                    if(ev.def_def > 0){ isUp = true; } else { isDown = true; }
                }
                if(ev.def_intel != 0){
                    if(ev.def_intel > 0){ isUp = true; } else { isDown = true; }
                }
                string state = "Nutral";
                if(isUp && !isDown) { state = "UP";      }
                else if(!isUp && isDown){ state = "DOWN"; }
                    
                // Only side 1 in a boss battle gets no card clip; the state follows the same
                // all-up, all-down or neutral rule as elsewhere.
                if(!info.isBoss || ev.target != 1) {
                    clip.add("Param_Change_" + target + "_Card_00" + (5 - ev.order) + "_" + state + "_001");                    
                }

                //パラ数値の設定は明確に区分けし全部はできない為必要なものを分けた.
                if((info.isRound && info.round == ev.order) ||
                   (!info.isRound && info.isBoss && ev.target == 1)) {
                    //パラの設定 オーダーが異なるものでも足されているものもある為同じ対象の分をすべて処理する.
                    if(ev.def_atk != 0){
                        // Values are written only for the event matching the current round in
                        // round mode, or for the boss side outside round mode.
                        clip.addTask(new ChangeValue(ChangeValue.Target.BushoParam, target + "_B_ATK", ev.atk, false, offsetTime));
                    }
                    if(ev.def_def != 0){
                        clip.addTask(new ChangeValue(ChangeValue.Target.BushoParam, target + "_B_DEF", ev.def, false, offsetTime));                        
                    }
                    if(ev.def_intel != 0){
                        clip.addTask(new ChangeValue(ChangeValue.Target.BushoParam, target + "_B_INT", ev.intel, false, offsetTime));
                    }
                }


            }
        }//end for key value pair.

        for(int target = 0; target < 2; ++target) {
            // Totals for each side are stored under the order -1 key, so a side without one is
            // skipped.
            if(!dict.ContainsKey(HPManager.Ev.key(target, -1))) { continue; }
            HPManager.Ev ev = dict[HPManager.Ev.key(target, -1)];
            string targetStr = (ev.target == 0) ? "L" : "R";
            //キャラ強化
            bool isUp    = false;
            bool isDown  = false;
            // Only the boss side outside round mode writes into the "_B" slots, e.g. "R_B_ATK"
            // instead of "L_ATK".
            string bossInfix = (info.isBoss && targetStr == "R" && !info.isRound) ? "_B" : String.Empty;
            //槍戦交戦などで交戦別時のパラが必要な場合、target==1(シールド)の値をパラに反映する.

            if(ev.def_total_atk != 0){
                // Each nonzero total overwrites both flags, so the last nonzero one among ATK, DEF
                // and INT decides the summary; e.g. ATK +10 and INT -5 give Down.
                isUp   = ev.def_total_atk > 0;
                isDown = ev.def_total_atk < 0;
                clip.add((ev.def_total_atk > 0) ? ("Param_Change_" + targetStr + "_ATK_UP_001") : ("Param_Change_" + targetStr + "_ATK_Down_001"));
                clip.addTask(new ChangeValue(ChangeValue.Target.Other, 
                    (ev.def_total_atk > 0 ) ? (targetStr + "_ATK_DEF_UP") : (targetStr + "_ATK_DEF_DW"), ev.def_total_atk, true, true));
                clip.addTask(new ChangeValue(ChangeValue.Target.PlayerParam, targetStr + bossInfix + "_ATK", ev.total_atk, false, offsetTime));
            }
            if(ev.def_total_def != 0){
                isUp   = ev.def_total_def > 0;
                isDown = ev.def_total_def < 0;
                clip.add((ev.def_total_def > 0) ? ("Param_Change_" + targetStr + "_DEF_UP_001") : ("Param_Change_" + targetStr + "_DEF_Down_001"));
                clip.addTask(new ChangeValue(ChangeValue.Target.Other, 
                    (ev.def_total_def > 0) ? (targetStr + "_DEF_DEF_UP") : (targetStr + "_DEF_DEF_DW"), ev.def_total_def, true, true));
                clip.addTask(new ChangeValue(ChangeValue.Target.PlayerParam, targetStr + bossInfix + "_DEF", ev.total_def, false, offsetTime));
            }
            if(ev.def_total_intel != 0){
                isUp   = ev.def_total_intel > 0;
                isDown = ev.def_total_intel < 0;
                clip.add((ev.def_total_intel > 0) ? ("Param_Change_" + targetStr + "_INT_UP_001") : ("Param_Change_" + targetStr + "_INT_Down_001"));
                clip.addTask(new ChangeValue(ChangeValue.Target.Other, 
                    (ev.def_total_intel > 0) ? (targetStr + "_INT_DEF_UP") : (targetStr + "_INT_DEF_DW"), ev.def_total_intel, true, true));
                clip.addTask(new ChangeValue(ChangeValue.Target.PlayerParam, targetStr + bossInfix + "_INT", ev.total_intel, false, offsetTime));                                
            }
            
            // With no nonzero total both flags stay false and the summary clip is Nutral.
            if(isUp && !isDown){
                clip.add("Param_Change_" + targetStr + "_Chara_UP_001");
            }else if(!isUp && isDown) {
                clip.add("Param_Change_" + targetStr + "_Chara_Down_001");
            }else {
                clip.add("Param_Change_" + targetStr + "_Chara_Nutral_001");
            }

            //静的な効果の登録処理.
            if(staticParamCallback != null) {
                // Static effects are registered after the summary clip, so their clips follow it
                // in the same clip list.
                staticParamCallback(targetStr == "L" ? 0 : 1, clip);
            }
        }//end target.
    }
}
