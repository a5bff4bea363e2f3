/*
 * Turns an ordered list of battle log entries into display messages while tracking how attack,
 * defence, intel and HP values change across them. A ProcessEnumerator walks a shared list of
 * ProcInfo entries. The round setup methods and block analysers each consume entries of one name
 * and append ProcMessage objects to procMessages. HPManager numbers every parameter update as a
 * revision, so a block records the current revision before it runs and asks getDiff for the net
 * change afterwards. setupRoundEnd and setupFinalResult also fill roundSeparatorList and hpResult,
 * which isSeparateRound and getHPResult expose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class BattleLogManager {
    public partial class Process {
	
		
		
		
		/// <summary>
		/// Consumes consecutive "execCommonEffect" entries, giving each to a fresh RoundAttribBlock
		/// that appends its messages to procMessages. On a normal exit the cursor has moved onto
		/// the first entry with another name, or past the end, and pre() moves it back onto the
		/// last consumed entry.
		/// </summary>
		private void setupRoundAttribBlock(ProcessEnumerator enm, HPManager hpMng, int order, EffectBound eb){
			
			// The loop ends at the end of the list (cur() is null) or at the first entry with a
			// different name.
			while(enm.cur() != null && enm.cur().name == "execCommonEffect") {
				RoundAttribBlock rab = new RoundAttribBlock();
				// A false result returns at once, skipping both next() and the closing pre(), so
				// the cursor stays wherever analize left it.
				if(!rab.analize(procMessages, enm, hpMng, order, eb)){
					return;
				}
				
				enm.next();
			}
			enm.pre();
		}
		
		/// <summary>
		/// Same consume-then-step-back pattern as setupRoundAttribBlock, for "execTactics" entries,
		/// with voice-count and plate bookkeeping added for each block that succeeds.
		/// </summary>
		private void setupRoundTacticsBlock(ProcessEnumerator enm, HPManager hpMng, int order, EffectBound eb){
			
			while(enm.cur() != null && enm.cur().name == "execTactics") {
				RoundTacticsBlock rtb = new RoundTacticsBlock();
				if(!rtb.analize(procMessages, enm, hpMng, order, eb)){
					return;
				}
				
				// A target of 0 is passed as Target 0 and any other value collapses to Target 1,
				// together with the round order and a count argument of 1.
				addSkillAndTacticsVoiceNum((Target)(rtb.getTarget() == 0 ? 0 : 1), order, 1);
				
				// Plate names are collected only for blocks whose analize succeeded.
				rtb.addTacticsPlateNames(tacticsPlates);
				
				enm.next();
			}
			enm.pre();
		}
				
		/// <summary>
		/// Same pattern for "activateHiddenPower" entries, with no extra bookkeeping.
		/// </summary>
		private void setupRoundHiddenPowerBlock(ProcessEnumerator enm, HPManager hpMng, int order, EffectBound eb){

			while(enm.cur() != null && enm.cur().name == "activateHiddenPower"){
				RoundHiddenPowerBlock rhpb = new RoundHiddenPowerBlock();
				if(!rhpb.analize(procMessages, enm, hpMng, order, eb)){
					return;
				}
			
				enm.next();
			}
			enm.pre();
		}
		
		/// <summary>
		/// Same pattern for "execSkill" entries. Unlike the tactics loop, the voice count is
		/// recorded even when analize fails, just before returning. Plate names are added only on
		/// success.
		/// </summary>
		private void setupRoundSkillBlock(ProcessEnumerator enm, HPManager hpMng, int order, EffectBound eb){
			
			while(enm.cur() != null && enm.cur().name == "execSkill"){
				RoundSkillBlock rsb = new RoundSkillBlock();
				if(!rsb.analize(procMessages, enm, hpMng, order, eb)){
					
					//=============== 印記【同族スキル】判定用ログ出力追加 S
					addSkillAndTacticsVoiceNum(rsb.getOwner(), order, 1);
					//=============== 印記【同族スキル】判定用ログ出力追加 E
					
					return;
				}
				
				//=============== 印記【同族スキル】判定用ログ出力追加 S
				addSkillAndTacticsVoiceNum(rsb.getOwner(), order, 1);
				//=============== 印記【同族スキル】判定用ログ出力追加 E
				
				rsb.addSkillPlateNames(skillPlates);
				
				enm.next();
			}
			enm.pre();
		}
		
		private void setupRoundEnd(ProcessEnumerator enm){
			// An empty "value" table produces neither a message nor a separator slot.
			System.Collections.Hashtable body = HashAccessFuncs.getHash(enm.cur().hash, "value");
			if(body.Count == 0){
				return;
			}
			
			string roundNumber = HashAccessFuncs.getStr(body, "roundNumber");
			string winner = HashAccessFuncs.getStr(body, "winner");
			
			System.Collections.Hashtable attackerParam = HashAccessFuncs.getHash(body, "attackerParam");
			long roundAtkAtkFinal = HashAccessFuncs.getLong(attackerParam, "atk");
			long roundAtkDefFinal = HashAccessFuncs.getLong(attackerParam, "def");
			long roundAtkIntFinal = HashAccessFuncs.getLong(attackerParam, "int");
			bool roundAtkCritical = HashAccessFuncs.getBool(attackerParam, "critical");
			
			System.Collections.Hashtable defenderParam = HashAccessFuncs.getHash(body, "defenderParam");
			long roundDefAtkFinal = HashAccessFuncs.getLong(defenderParam, "atk");
			long roundDefDefFinal = HashAccessFuncs.getLong(defenderParam, "def");
			long roundDefIntFinal = HashAccessFuncs.getLong(defenderParam, "int");
			bool roundDefCritical = HashAccessFuncs.getBool(defenderParam, "critical");
			
			// The message carries three parameter groups. "atk" and "def" each hold a longList
			// ordered atk, def, int, plus the critical flag in hash. "res" holds the strings
			// roundNumber and winner.
			ProcMessage pm = new ProcMessage(msg_round_end);
			
			ProcMessage.Param atk_param = new ProcMessage.Param();
			atk_param.longList.Add(roundAtkAtkFinal);
			atk_param.longList.Add(roundAtkDefFinal);
			atk_param.longList.Add(roundAtkIntFinal);
			atk_param.hash["critical"] = roundAtkCritical;
			pm.paramMap["atk"] = atk_param;
			
			ProcMessage.Param def_param = new ProcMessage.Param();
			def_param.longList.Add(roundDefAtkFinal);
			def_param.longList.Add(roundDefDefFinal);
			def_param.longList.Add(roundDefIntFinal);
			def_param.hash["critical"] = roundDefCritical;
			pm.paramMap["def"] = def_param;
			
			ProcMessage.Param res_param = new ProcMessage.Param();
			res_param.strList.Add(roundNumber);
			res_param.strList.Add(winner);
			pm.paramMap["res"] = res_param;
			
			// Each round end adds one slot, initially false. setupFinalResult later sets the last
			// slot to true.
			roundSeparatorList.Add(false);
			
			procMessages.Add(pm);
		}
		
		/// HP結果判定.
		private void setupFinalResult(ProcessEnumerator enm, HPManager hpMng){
			
			// Marks the last recorded round as followed by a break. With no round ends recorded
			// there is nothing to mark.
			if(roundSeparatorList.Count > 0){
				roundSeparatorList[roundSeparatorList.Count-1] = true;
			}
			
			ProcMessage pm = new ProcMessage(msg_final_result);			
			procMessages.Add(pm);
			
			// hpResult作成.
			hpResult.attack.maxHP = hpMng.getInitAtkHP();
			// Target 0 is the attacker. If no HP update was ever recorded for a target, getCurHP
			// returns a fresh EvHP whose hp is 0.
			hpResult.attack.remainHP = hpMng.getCurHP(0).hp;
			
			// The defence maximum is the base boss HP, which defaults to 1 in HPManager until
			// setBaseBossHP is called, and not the value from setInitBossHP.
			hpResult.defence.maxHP = hpMng.getBaseBossHp();
			hpResult.defence.remainHP = hpMng.getCurHP(1).hp;
			
			// なのでゼロ以下になった場合はゼロとして処理をします.
			if( hpResult.defence.remainHP < 0 ){
				// Clamping happens only in these two categories. For example, a remaining HP of
				// -350 becomes 0 here but stays -350 in any other category.
				if( Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Akirasetsu ||
					Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Gigantic ){
					hpResult.defence.remainHP = 0;	// ゼロにしちゃいます.
				}
			}
			
			hpResult.defence.bOverKill = hpMng.isOverKill();	// 倒したことになるけど、余剰ダメージで倒した場合はここが立つらしい...
		}
		
		
		/// <summary>
		/// Returns false without moving the cursor unless the current entry is "changeParam".
		/// Otherwise it consumes any mix of consecutive "changeParam" and "updateTotalParam"
		/// entries, then stores the net parameter change they produced under "ADI".
		/// </summary>
		private bool collectRoundParamChange(ProcessEnumerator enm, int order, ref ProcMessage.Param param_pm, HPManager hpMng){
			if(enm.cur().name != "changeParam"){
				return false;
			}
			
			// 評価前のリビジョン記録.
			int rev = hpMng.getCurRevision();
			
			ProcInfo pi = enm.cur();
			bool loop = true;
			
			while(pi != null && loop) {
				switch(pi.name){
					case "changeParam":
						updateADI(enm, hpMng);
						break;
					case "updateTotalParam":
						updateADITotal(enm, hpMng);
						break;
					default:
						loop = false;
						break;
				}
				if(loop){
					pi = enm.next();
				}
			}
			// The loop stops with the cursor on the first entry of another kind, or at list.Count
			// if the list ran out. Either way, pre() leaves the cursor on the last consumed entry.
			enm.pre();	// １つ戻っておかないとダメ...?
			
			// ラウンド中のパラメータ変化量はここで入るみたいです.
			Dictionary<string, HPManager.Ev> diffParams = hpMng.getDiff(rev);
			param_pm.hash["ADI"] = diffParams;
			
			return true;
		}
		
        /// <summary>
        /// 指定ラウンドの後に区切りを入れるか判定する.
        /// </summary>
        public bool isSeparateRound(int id)
        {
            // Ids outside the list, including negative ones, count as separated, so a round with
            // no recorded slot always gets a break.
            if (id >= roundSeparatorList.Count || id < 0)
            {
                return true;
            }
            return roundSeparatorList[id];
        }

        /// HP結果取得.
        public HPResult getHPResult(){
			return hpResult;
		}
		
		
		// プロセスメッセージを格納するクラス.
		public class ProcMessage{
			/// <summary>
			/// msg selects the message kind, and paramMap holds its named parameter groups.
			/// </summary>
			public ProcMessage(string msg){
				this.msg = msg;
			}
			
			public string msg;	// プロセスメッセージが格納されます.
			
			public Dictionary<string, Param> paramMap = new Dictionary<string, Param>();	// プロセスメッセージのパラメータ郡をハッシュ形式で格納してください.
			public class Param{
				public List<int> intList = new List<int>();
				public List<long> longList = new List<long>();
				public List<float> floatList = new List<float>();
				public List<string> strList = new List<string>();
				public Hashtable hash = new Hashtable();
				public List<Hashtable> hashList = new List<Hashtable>();
			}
		}
		
		// プロセス情報を蓄えるクラス.
		public class ProcInfo{
			public int id;
			public string name;
			public Hashtable hash;
			
			/// <summary>
			/// Orders entries by ascending id, suitable as a List.Sort comparison. Equal ids
			/// compare as 0, and because List.Sort is unstable, their relative order is not
			/// guaranteed.
			/// </summary>
			public static int ProcInfoCompare(ProcInfo l, ProcInfo r){
				if(l.id < r.id){
					return -1;
				}
				if(l.id > r.id){
					return 1;
				}

				return 0;
			}
		}
		
		// プロセス情報を蓄えたリストのエニュメレータ.
		public class ProcessEnumerator{
			/// <summary>
			/// pos starts at 0 and ranges from 0 to list.Count, where list.Count means the cursor
			/// is past the end.
			/// </summary>
			private List<ProcInfo> list;
			private int pos;
			
			public ProcessEnumerator(List<ProcInfo> list){
				this.list = list;
			}
			
			/// <summary>
			/// Returns null for an empty list or once the cursor is past the end.
			/// </summary>
			public ProcInfo cur(){
				if(pos >= list.Count){
					return null;
				}
				return list[pos];
			}
			
			/// <summary>
			/// Stepping from the last entry parks pos at list.Count and returns null. For example,
			/// with 3 entries and pos 2, next() sets pos to 3 and returns null, and a following
			/// pre() returns to entry 2.
			/// </summary>
			public ProcInfo next(){
				if(pos+1 >= list.Count){
					pos = list.Count;	// 回収不能状態へ.
					return null;
				}
				pos++;
				return list[pos];
			}
			
			public ProcInfo pre(){
				// The cursor cannot move before the first entry: at 0 it returns null and stays
				// put.
				if(pos == 0){
					return null;
				}
				pos--;
				return list[pos];
			}
			
			public void begin(){
				pos = 0;
			}
			
			// 読まれてないやつを覗き見します.
			public string getNextName(){
				// Peeks at the following entry's name without moving, and returns an empty string
				// when no entry follows.
				if(pos+1 >= list.Count){
					return string.Empty;
				}
				return list[pos+1].name;
			}
		}
		
		public class ChangeParam{
			public int target;	// A或はD.
			public int order;	// 0~4.
			public long atk;
			public long def;
			public long intel;

			public long defAtk;
			public long defDef;
			public long defIntel;
			
			public bool bUse = true;	// 以前の過分のデータを参照する場合の除外フラグ.
			
			public string name = string.Empty;

			public ChangeParam(){
				
			}
			
			/// <summary>
			/// A null or empty table leaves every field at its default.
			/// </summary>
			public void setup(Hashtable hash){
				if(hash == null || hash.Count <= 0){
					return;
				}
				
				// 大体形式は同じですね.
				Hashtable body = HashAccessFuncs.getHash(hash, "value");
				string type = HashAccessFuncs.getStr(body, "type");
				string position = HashAccessFuncs.getStr(body, "position");
				
				// Only type "attacker" maps to target 0 and prefix "A". Any other value, including
				// a missing one, maps to 1 and "D", so an attacker at order 2 is named "A2".
				string targetStr = (type == "attacker") ? "A" : "D";
				order = convOrderStrToNumber(position);
				name = targetStr + order.ToString();
				target = (type == "attacker") ? 0 : 1;
				
				Hashtable param = HashAccessFuncs.getHash(body, "param");
				atk = HashAccessFuncs.getLong(param, "atk");
				def = HashAccessFuncs.getLong(param, "def");
				intel = HashAccessFuncs.getLong(param, "int");
			}
			
			public ChangeParam clone(){
				ChangeParam cc = new ChangeParam();
				cc.bUse = this.bUse;
				cc.target = this.target;
				cc.order = this.order;
				cc.name = this.name;
				cc.atk = this.atk;
				cc.def = this.def;
				cc.intel = this.intel;
				cc.defAtk = this.defAtk;
				cc.defDef = this.defDef;
				cc.defIntel = this.defIntel;
				return cc;
			}
			
			public void set(long atk, long def, long intel){
				this.atk = atk;
				this.def = def;
				this.intel = intel;
			}
			
			public void defSet(long atk, long def, long intel){
				this.defAtk = atk;
				this.defDef = def;
				this.defIntel = intel;
			}
			
			/// <summary>
			/// Flattens side and order into one index, attacker slots first. For example, target 1
			/// with order 3 gives 1*5+3 = 8.
			/// </summary>
			public int getIndex(){
				return target * 5 + order;
			}
			
			
			public string dump(){
				return string.Format("[{0:0}{1:0}] A:{2:d}({3:d}) D:{4:d}({5:d}) I:{6:d}({7:d})    |   ", target, order, atk, defAtk, def, defDef, intel, defIntel);
			}
			
			
			/// <summary>
			/// Returns a copy of l whose defAtk, defDef and defIntel hold l minus r for each stat,
			/// leaving l and r unchanged. For example, atk 1500 minus atk 1200 gives defAtk 300.
			/// The "def" prefix here marks a difference, apart from def, which is the defence
			/// value.
			/// </summary>
			public static ChangeParam operator -(ChangeParam l, ChangeParam r){
				ChangeParam nl = l.clone();
				nl.defAtk = nl.atk - r.atk;
				nl.defDef = nl.def - r.def;
				nl.defIntel = nl.intel - r.intel;
				return nl;
			}
		}
		
		
		// total
		public class TotalChangeParam{
			/// <summary>
			/// data[0] is dumped as the A side and data[1] as the D side.
			/// </summary>
			public string header = string.Empty;

			public Data[] data = {new Data(), new Data()};
			
			public TotalChangeParam(){
				
			}
			
			public TotalChangeParam clone(){
				// Both Data entries are deep-copied, while header is not copied and stays empty in
				// the clone.
				TotalChangeParam cc = new TotalChangeParam();
				cc.data[0] = data[0].clone();
				cc.data[1] = data[1].clone();
				return cc;
			}
			
			public void dump(){
				string str = header + "| ";
				str += "A: " + data[0].dump();
				str += "    D: " + data[1].dump();
				BattleDebug.Log(str, debugId+1);
			}
			
			public class Data{
				public long atk;
				public long def;
				public long intel;

				public long defAtk;
				public long defDef;
				public long defIntel;
				
				public long HP;
				
				public bool bUse = true;
				
				public Data(){
					
				}
				
				public Data clone(){
					Data dd = new Data();
					dd.atk = this.atk;
					dd.def = this.def;
					dd.intel = this.intel;
					dd.defAtk = this.defAtk;
					dd.defDef = this.defDef;
					dd.defIntel = this.defIntel;
					dd.bUse = this.bUse;
					dd.HP = this.HP;
					return dd;
				}
				
				public string dump(){
					return "Atk." + atk.ToString() + " Def." + def.ToString() + " Int." + intel.ToString() + " HP." + HP.ToString();
				}
			}
		}
		
		// ADIとHPが更新されたらリビジョンが上がるだけのクラスです.
		public class HPManager{
			/// <summary>
			/// One parameter update. atk, def and intel hold a single slot's values, and the total_
			/// fields hold a side-wide total. The def_ fields hold the change from the previous
			/// update with the same key.
			/// </summary>
			public class Ev{
				public int revision;
				public int target;
				public int order;
				public long atk;
				public long def;
				public long intel;
				
				// 読み込み時差分算出用.
				public long def_atk;
				public long def_def;
				public long def_intel;
				
				// 缶蹴り・バフ・デバフ用.
				public long total_atk;
				public long total_def;
				public long total_intel;
				
				// 読み込み時差分算出用.
				public long def_total_atk;
				public long def_total_def;
				public long def_total_intel;
				
				public Ev(){
				}
				
				public Ev(int target, int order, long atk, long def, long intel){
					this.target = target;
					this.order = order;
					// Order -1 marks a side total, so the values go into the total_ fields instead
					// of the per-slot ones.
					if(order == -1){
						this.total_atk = atk;
						this.total_def = def;
						this.total_intel = intel;
					}else{
						this.atk = atk;
						this.def = def;
						this.intel = intel;
					}
				}
				
				public Ev(int revision, int target, int order, long atk, long def, long intel, long def_atk, long def_def, long def_intel){
					this.revision = revision;
					this.target = target;
					this.order = order;
					this.atk = atk;
					this.def = def;
					this.intel = intel;
					this.def_atk = def_atk;
					this.def_def = def_def;
					this.def_intel = def_intel;
				}
				
				public Ev(int revision, int target, int order, long atk, long def, long intel, long def_atk, long def_def, long def_intel, long total_atk, long total_def, long total_intel, long def_total_atk, long def_total_def, long def_total_intel){
					this.revision = revision;
					this.target = target;
					this.order = order;
					this.atk = atk;
					this.def = def;
					this.intel = intel;
					this.def_atk = def_atk;
					this.def_def = def_def;
					this.def_intel = def_intel;
					this.total_atk = total_atk;
					this.total_def = total_def;
					this.total_intel = total_intel;
					this.def_total_atk = def_total_atk;
					this.def_total_def = def_total_def;
					this.def_total_intel = def_total_intel;
				}
				
				public Ev clone(){
					return new Ev(this.revision, this.target, this.order, this.atk, this.def, this.intel, this.def_atk, this.def_def, this.def_intel, this.total_atk, this.total_def, this.total_intel, this.def_total_atk, this.def_total_def, this.def_total_intel);
				}
				
				// デフォルトに戻す.
				public void resetDef(){
					this.def_atk = 0;
					this.def_def = 0;
					this.def_intel = 0;
					this.def_total_atk = 0;
					this.def_total_def = 0;
					this.def_total_intel = 0;
				}
				
				public static string key(int target, int order){
					// Per-slot keys end in the order number and totals end in "T", so each slot
					// and each side total keeps its own history list.
					if(order == -1 /*特別指定*/ ){
						return convTargetStr(target) + "T";
					}
					return convTargetStr(target) + order.ToString();
				}
			}
			
			public class EvHP{
				public int revision;
				public int target;
				public long hp;
				public long def_hp;	// 読み込み時差分算出用.
				
				public EvHP(){
				}
				
				public EvHP(int revision, int target, long hp){
					this.revision = revision;
					this.target = target;
					this.hp = hp;
				}
				
				public static string key(int target){
					// Target 0 maps to "TAHP" and any other target to "TDHP".
					if(target == 0){
						return "TAHP";
					}
					return "TDHP";
				}
				
				public EvHP clone(){
					EvHP nEvHP = new EvHP();
					nEvHP.target = this.target;
					nEvHP.revision = this.revision;
					nEvHP.hp = this.hp;
					nEvHP.def_hp = this.def_hp;
					return nEvHP;
				}
				
				// デフォルトに戻す.
				public void resetDef(){
					def_hp = 0;
				}
				
			}
			/// <summary>
			/// events holds every parameter update in revision order, so a revision number is an
			/// index into this list. hash keeps the same objects grouped by key for quick lookup of
			/// the latest one.
			/// </summary>
			private List<Ev> events = new List<Ev>();
			private List<EvHP> eventsHP = new List<EvHP>();
			
			private Dictionary<string, List<Ev>> hash = new Dictionary<string, List<Ev>>();
			private Dictionary<string, List<EvHP>> hashHP = new Dictionary<string, List<EvHP>>();

			
			/// <summary>
			/// Starts at 1 until setBaseBossHP is called.
			/// </summary>
			private long baseBossHp = 1;
			private long initBossHP;
			private long initAtkHP;		// 表示用と化しています.

			private bool bOverKill;
			
			public HPManager(){
			}
			
			/// <summary>
			/// The first update for a key has zero deltas. Each later one stores the new values
			/// minus the key's previous ones, so atk going from 1200 to 900 gives def_atk -300. The
			/// returned revision is the new event's index in events.
			/// </summary>
			public int updateADI(int target, int order, long atk, long def, long intel){
				Ev nEv = new Ev(target, order, atk, def, intel);
				
				// 初出の場合
				if(!hash.ContainsKey(Ev.key(target, order))){
					nEv.def_atk = 0;
					nEv.def_def = 0;
					nEv.def_intel = 0;
					
					nEv.revision = getCurRevision() + 1;
					
					List<Ev> evList = new List<Ev>();
					evList.Add(nEv);
					hash[Ev.key(target, order)] = evList;
					events.Add(nEv);
				}
				else{
					List<Ev> evList = hash[Ev.key(target, order)];
					Ev pastEv = evList[evList.Count-1];
					
					nEv.def_atk = atk - pastEv.atk;
					nEv.def_def = def - pastEv.def;
					nEv.def_intel = intel - pastEv.intel;
					
					nEv.revision = getCurRevision() + 1;
					
					evList.Add(nEv);
					events.Add(nEv);
				}
				return getCurRevision();
			}
			
			/// <summary>
			/// Shares the events list and key map with updateADI, so total updates and per-slot
			/// updates advance one common revision counter.
			/// </summary>
			public int updateADITotal(int target, long atk, long def, long intel){
				int order = -1;
				Ev nEv = new Ev(target, order, atk, def ,intel);
				
				if(!hash.ContainsKey(Ev.key(target, order))){
					nEv.def_total_atk = 0;
					nEv.def_total_def = 0;
					nEv.def_total_intel = 0;
					
					nEv.revision = getCurRevision() + 1;
					
					List<Ev> evList = new List<Ev>();
					evList.Add(nEv);
					hash[Ev.key(target, order)] = evList;
					events.Add(nEv);
				}
				else{
					List<Ev> evList = hash[Ev.key(target, order)];
					Ev pastEv = evList[evList.Count-1];
					
					// Deltas are taken against the previous total_ values of this side's "T" key.
					nEv.def_total_atk = atk - pastEv.total_atk;
					nEv.def_total_def = def - pastEv.total_def;
					nEv.def_total_intel = intel - pastEv.total_intel;
					
					nEv.revision = getCurRevision() + 1;
					
					evList.Add(nEv);
					events.Add(nEv);
				}
				return getCurRevision();
			}

			
			public long updateHP(int target, long HP){
				// The HP event is stamped with the next parameter revision number. HP updates
				// never advance that counter, so HP updates with no parameter update between them
				// carry the same stamp. The return value, by contrast, is the index in eventsHP.
				EvHP nEvHP = new EvHP(getCurRevision() + 1, target, HP);
				
				if(!hashHP.ContainsKey(EvHP.key(target))){
					nEvHP.def_hp = 0;
					
					List<EvHP> evHPList = new List<EvHP>();
					evHPList.Add(nEvHP);
					hashHP[EvHP.key(target)] = evHPList;
					eventsHP.Add(nEvHP);
				}
				else{
					List<EvHP> evHPList = hashHP[EvHP.key(target)];
					EvHP pastEvHP = evHPList[evHPList.Count-1];
					
					nEvHP.def_hp = HP - pastEvHP.hp;
					
					evHPList.Add(nEvHP);
					eventsHP.Add(nEvHP);
				}
				
				return getCurRevisionHP();
			}
			
			public int getCurRevision(){
				// Returns -1 while no update has been recorded.
				return events.Count - 1;
			}
			
			public int getCurRevisionHP(){
				return eventsHP.Count - 1;
			}
			
			/// <summary>
			/// Folds every event after pastRevision into one entry per key: current values come
			/// from the latest event, and deltas are summed. For example, A0 events with def_atk
			/// 100 then -100, ending at atk 900, fold to atk 900 and def_atk 0.
			/// </summary>
			public Dictionary<string, Ev> getDiff(int pastRevision){
				Dictionary<string, Ev> dict = new Dictionary<string, Ev>();

				if(events.Count == 0){
					return dict;
				}
				// pastRevision is clamped to the range -1 to Count-1. A value of -1 takes every
				// event, and Count-1 yields an empty result.
				if(pastRevision < 0){
					pastRevision = -1;
				}
				if(pastRevision >= events.Count){
					pastRevision = events.Count-1;
				}
				
				// ここで差分リストを作成してしまうよーん.
				for(int n = (pastRevision+1); n < events.Count; n++){
					Ev ev = events[n];
					
					string key = Ev.key(ev.target, ev.order);
					
					// 更新処理が必要.
					if(!dict.ContainsKey(key)){
						// The first event for a key is cloned so that the summing below never
						// alters the stored history. The clone keeps that first event's revision.
						Ev evc = ev.clone();
						dict[key] = evc;
					}
					else{
						Ev mEv = dict[key];
						mEv.atk = ev.atk;
						mEv.def_atk += ev.def_atk;
						mEv.def = ev.def;
						mEv.def_def += ev.def_def;
						mEv.intel = ev.intel;
						mEv.def_intel += ev.def_intel;
						
						mEv.total_atk = ev.total_atk;
						mEv.def_total_atk += ev.def_total_atk;
						mEv.total_def = ev.total_def;
						mEv.def_total_def += ev.def_total_def;
						mEv.total_intel = ev.total_intel;
						mEv.def_total_intel += ev.def_total_intel;
					}
				}
				return dict;
			}
			
			/// <summary>
			/// Works like getDiff over eventsHP, so pastRevisionHP must be an eventsHP index such
			/// as getCurRevisionHP returns. Values at or past the end give an empty result.
			/// </summary>
			public Dictionary<string, EvHP> getDiffHP(int pastRevisionHP){
				Dictionary<string, EvHP> dict = new Dictionary<string, EvHP>();
				
				if(pastRevisionHP < 0){
					pastRevisionHP = -1;
				}
				if(pastRevisionHP >= eventsHP.Count){
					return dict;
				}
				
				// ここで差分リストを作成してしまうよーん.
				for(int n = (pastRevisionHP+1); n < eventsHP.Count; n++){
					EvHP ev = eventsHP[n];
					
					string key = EvHP.key(ev.target);
					
					// 更新処理が必要.
					if(!dict.ContainsKey(key)){
						EvHP evhp = ev.clone();
						dict[key] = evhp;
					}
					else{
						EvHP mEvHP = dict[key];
						mEvHP.hp = ev.hp;
						mEvHP.def_hp += ev.def_hp;
					}
				}
				
				return dict;
			}
			
			/// <summary>
			/// A key with no history yields a new zeroed Ev that is not stored, so changes to it
			/// are not kept.
			/// </summary>
			public Ev getCurADI(int target, int order){
				if(hash.ContainsKey(Ev.key(target, order))){
					List<Ev> evList = hash[Ev.key(target, order)];
					return evList[evList.Count-1];
				}
				return new Ev();
			}
			
			public EvHP getCurHP(int target){
				if(hashHP.ContainsKey(EvHP.key(target))){
					List<EvHP> evHPList = hashHP[EvHP.key(target)];
					return evHPList[evHPList.Count-1];
				}
				return new EvHP();
			}
			
			public void setInitBossHP(long hp){
				this.initBossHP = hp;
			}
			
			public void setInitAtkHP(long hp){
				this.initAtkHP = hp;
			}
			
			public long getInitAtkHP(){
				return this.initAtkHP;
			}
			
			public long getInitBossHP(){
				return this.initBossHP;
			}

			public void setBaseBossHP(long baseHp){
				baseBossHp = baseHp;
			}

			public long getBaseBossHp(){
				return baseBossHp;
			}

			public void setOverKill(bool isOverKill){
				bOverKill = isOverKill;
			}	
			
			public bool isOverKill(){
				return bOverKill;
			}
		}

		public class PreSkillInfo{
			public int number;
			public List<SkillNames> skillNames = new List<SkillNames>();
			
			public class SkillNames{
				public List<string> names = new List<string>();
			}
		}
		
		// キャノンブロック.
		public class CannonBlock{
			public CannonBlock(){
			}
			
			// ここの時点でhpなどの変化量は計算しています
			public bool analize(List<ProcMessage> procMessages, ProcessEnumerator enm, HPManager hpMng){
				// Returns false, with no state touched, unless the current entry is "cannonFire".
				// The cursor is not advanced here.
				if(enm.cur() == null || enm.cur().name != "cannonFire"){
					return false;
				}
				
				Hashtable body = HashAccessFuncs.getHash(enm.cur().hash, "value");
				
				ProcMessage pm = new ProcMessage(msg_cannon);
				
				ProcMessage.Param param_pm = new ProcMessage.Param();
				int rev = hpMng.getCurRevision();
				
				long baseDamage = HashAccessFuncs.getLong(body, "damage");
				// Remaining HP uses the raw damage, before the category substitution below. So
				// with HP 50000, damage 0 and category 3, the message shows damage 3 and remainHP
				// 50000.
				long curHP = hpMng.getCurHP(1).hp - baseDamage;	// Cannon側はtargetが設定されていないので.
				long cat = HashAccessFuncs.getLong(body, "category");

				if(baseDamage == 0 && cat >= 1){	// キャノンウルトラの場合...
					baseDamage = cat;
				}
				
				hpMng.updateHP(1, curHP);	// HPを更新しておく.
				
				string type = HashAccessFuncs.getStr(body, "shotType");
				param_pm.hash["shotType"] = type;
				param_pm.hash["damage"] = baseDamage;
				param_pm.hash["remainHP"] = curHP;
				pm.paramMap["param"] = param_pm;
				
				procMessages.Add(pm);
				
				return true;
			}
		}
		
		// 双属性固着などを表すクラス.
		public partial class PreAttribBonusBlock{
			public PreAttribBonusBlock(){
			}
			
			private int ownerOrder;
			private string targetKey = "attacker";

			private Dictionary<int, List<Turn>> turns = new Dictionary<int, List<Turn>>();
			
			public bool analize(List<ProcMessage> procMessages, ProcessEnumerator enm, HPManager hpMng){
				if(enm.cur() == null || enm.cur().name != "execCommonEffect"){
					return false;
				}
				
				Hashtable body = HashAccessFuncs.getHash(enm.cur().hash, "value");
				
				Hashtable owner = HashAccessFuncs.getHash(body, "owner");
				// When the owner table has no "attacker" key, the side switches to "defender". The
				// field keeps that value for any later call on the same instance.
				if(!owner.ContainsKey(targetKey)){
					targetKey = "defender";
				}
				Hashtable oHash = HashAccessFuncs.getHash(owner, targetKey);
				
				string oStr = HashAccessFuncs.getStr(oHash, 0);
				ownerOrder = convOrderStrToNumber(oStr);

				ProcMessage pm = new ProcMessage(targetKey == "attacker" ? Process.msg_attribbonus_a : Process.msg_attribbonus_d);	// ターゲットの情報でわけます.
				
				int rev = hpMng.getCurRevision();
				
				// Consumes entries until Turn.analize rejects one or the list ends. Turns are
				// grouped by getOrder in an instance field, so calling this again on the same
				// instance adds to the earlier turns.
				while(enm.cur() != null){
					Turn trn = new Turn(targetKey, ownerOrder);
					if(!trn.analize(enm, hpMng)){		// curが違うものに入れ替わったタイミングで終了.
						break;
					}
					
					if(!turns.ContainsKey(trn.getOrder())){
						turns.Add(trn.getOrder(), new List<Turn>());
					}
					turns[trn.getOrder()].Add(trn);
					
					enm.next();
				}
				
				// Net parameter change across all consumed turns, measured from the revision
				// recorded before the loop.
				Dictionary<string, HPManager.Ev> diffADIs = hpMng.getDiff(rev);
				
				ProcMessage.Param param_pm = new ProcMessage.Param();
				
				param_pm.hash["turns"] = turns;
				param_pm.hash["ADI"] = diffADIs;
				pm.paramMap["param"] = param_pm;

				procMessages.Add(pm);
				
				return true;
			}
			
			public bool isValidate(){ return true; }
			
			// わざわざクラスつくらなくてもいいかも.
			public partial class Turn{
				private string target = "attacker";
				private int ownerOrder;
				private string attribBonusName = string.Empty;
				
				private Dictionary<string, HPManager.Ev> changeParamDict;	// Attributeの差分を取るための辞書.
				
				/// <summary>
				/// Static, so one dictionary is shared by every Turn instance.
				/// </summary>
				private static Dictionary<string, int> bpq;

				public Turn(string target, int ownerOrder){
					this.target = target;
					this.ownerOrder = ownerOrder;
				}
			}
		}

	}
}
