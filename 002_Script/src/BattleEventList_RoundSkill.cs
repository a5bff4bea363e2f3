/*
 * Turns a round-skill message into the clips of a skill phase. create picks attacker or defender
 * from the message kind and passes the "turns" parameter to roundSkillEffect. roundSkillEffect
 * sets info.genmaSkill and adds a start clip, which is the full intro unless
 * info.alreadyStartEffect is already set. For each turn it then adds a skill clip carrying a
 * texture-swap task and a parameter-effect clip, and finally an end clip whose content depends on
 * info.effectEnd. In clip names, TB and LR give A and L for the attacker and D and R for the
 * defender.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static BattleLogManager.Process;
using Master;
using Debug = UnityEngine.Debug;

public class BattleEventList_RoundSkill : BattleEventListBase {
	const int attacker = 0;
	const int defender = 1;
	/// <summary>
	/// Set from the message kind in create and read by every helper to build clip names.
	/// </summary>
	private int target = 0;
	
	public BattleEventList_RoundSkill() { }

	public override string create(MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips) {
		ProcMessage msg = it.get();
		if (msg == null) {
			string info_err = "error: iterator is null in BattleEventList_RoundSkill.";
			BattleDebug.LogWarning(info_err, debugId);
			return info_err;
		}
		
		// Any other kind returns an "ok:" string without adding clips or advancing the iterator.
		if (msg.msg == BattleMessages.msg_round_skill_a) {
			target = attacker;
		} else if (msg.msg == BattleMessages.msg_round_skill_d) {
			target = defender;
		} else {
			// 実際には BattleLogManager.Process.RoundSkillBlock によって１ターン２スキルになる
			// のでここは通ることはない
			string info_err = "ok: no skill, skipped";
			BattleDebug.Log(info_err, debugId);
			return info_err;
		}

		BattleDebug.Log( "ok: Round Skill target[" + target + "]", debugId );
		// Indexes paramMap directly, so a message without "turns" throws; the parameter's own hash
		// is then also read under "turns".
		roundSkillEffect( info, ref clips, msg.paramMap["turns"] );
		// Set after the clips are built, so later skill or attribute messages in the same flow get
		// only a bare start clip.
		info.alreadyStartEffect = true;
		
		msg = it.next();
		return "OK";
	}

	private void roundSkillEffect( Info info, ref List<BattleFlowList.Clips> clips, ProcMessage.Param turnsParam ) {
		// genmaSkill becomes true only when a boss is the defender, and
		// BattleEventList_RoundBattleRes reads it for its defender-win effects.
		if (info.isBoss && target == defender) {
			info.genmaSkill = true;
		} else {
			info.genmaSkill = false;
		}
		
		List<RoundSkillBlock.Turn> list = turnsParam.hash[ "turns" ] as List<RoundSkillBlock.Turn>;

		string TB = target==attacker ? "A" : "D";
		string LR = target==attacker ? "L" : "R";
		string DG = info.genmaSkill ? "Genma" : "D";

		BattleFlowList.Clips clip = null;
		
		// A full intro adds the fade, both character clips and an emit effect, plus troop clips
		// for non-boss battles. A genma skill uses "Skill_Genma_Start" as the clip name.
		if (info.alreadyStartEffect == false) {
			clip = new BattleFlowList.Clips( info.genmaSkill ? "Skill_Genma_Start" : "Skill_After_" + TB + "_Start", new string[] { "Skill_After_"+TB+"_Start_Fade_0001", "Skill_After_"+TB+"_Start_Chara_0001_L", "Skill_After_"+TB+"_Start_Chara_0001_R" } );
			if (info.genmaSkill) {
				clip.add( new string[] { "Skill_Genma_Start_EffectEmit" } );
			} else {
				clip.add( new string[] { "effect_99_"+LR+"_0002" } );
			}

			// 黄布の背後
			if (!info.isBoss) {
				addHeikaStart( info, ref clip );
			}
		} else {
			clip = new BattleFlowList.Clips( "Skill_After_"+TB+"_Start", new string[] {} );
		}
		
		clip.addTask( new PlayVoice(target, info.round, VoiceTableAccessor.VoiceScene.SkillAndCombo, info.getCurVoiceId(target, info.round)));

		clips.Add( clip );

		// 個々のスキル演出を開始
		for (int i = 0; i < list.Count; ++i) {
			string myEffectNum = "0001";
			string myClipStart = string.Empty;
			string myEffectId = string.Empty;
			bool isEskill = false;
			// Names with the equip-skill prefix read the equip-skill table, but a genma skill
			// checks the monster table first.
			if(list[i].getSkillName().StartsWith(BattleMessages.tkey_eskill)){
				isEskill = true;
			}
			if (info.genmaSkill) {
				myEffectNum = Singleton<MonsterSkillTableAccessor>.Instance.getEffectCategory( list[i].getSkillName() );
				// The category is parsed and zero-padded, so "12" becomes "0012" and gives
				// "Skill_After_A0012", or "Skill_After_G0012" for genma; a non-numeric category
				// makes int.Parse throw.
				string effectNum = string.Format( "{0:0000}", int.Parse( myEffectNum ) );
				myClipStart = "Skill_After_G" + effectNum;
				myEffectId = "Skill_After_" + TB + "_ActiveEff_" + effectNum;
			} else if(isEskill) {
				myEffectNum = Singleton<EquipSkillTableAccessor>.Instance.getEffectCategory( list[i].getSkillName() );
				string effectNum = string.Format( "{0:0000}", int.Parse( myEffectNum ) );
				myClipStart = "Skill_After_" + TB + effectNum;
				myEffectId = "Skill_After_" + TB + "_ActiveEff_" + effectNum;
			} else {
				myEffectNum = Singleton<SkillTableAccessor>.Instance.getEffectCategory( list[i].getSkillName() );
				string effectNum = string.Format( "{0:0000}", int.Parse( myEffectNum ) );
				myClipStart = "Skill_After_" + TB + effectNum;
				myEffectId = "Skill_After_" + TB + "_ActiveEff_" + effectNum;
			}
			
			BattleFlowList.Clips c = new BattleFlowList.Clips( myClipStart, new string[] {	myEffectId,
																							"Skill_After_"+TB+"_Name_001" } );

			addSkillNames( info, list[i], ref c );

			clips.Add( c );
			
			// The parameter-effect clip collects up/down and HP-repair clip names from the turn's
			// dictionaries through the base-class overloads.
			BattleFlowList.Clips paramEffectClip = new BattleFlowList.Clips( "Skill_After_" + TB + "_ParamEffect", new string[] { "Skill_After_"+TB+"_ParamEffect_WhiteFlash_0001" } );
			addParamUpDownClipName( info, ref paramEffectClip, list[i] );
			addHpRepairClipName( info, ref paramEffectClip, list[i] );

			clips.Add( paramEffectClip );
			
		}
		// 終了演出
		BattleFlowList.Clips endClip = null;
		// Only when info.effectEnd is set does the end clip carry the fade, the characters and,
		// outside boss battles, the troop clips.
		if (info.effectEnd) {
			endClip = new BattleFlowList.Clips( "Skill_After_"+TB+"_End", new string[] { "Skill_After_"+TB+"_End_Fade_0001", "Skill_After_"+TB+"_End_Chara_0001_L", "Skill_After_"+TB+"_End_Chara_0001_R" } );
	
			// 黄布の背後
			if (!info.isBoss) {
				addHeikaEnd( info, ref endClip );
			}

		} else {
			endClip = new BattleFlowList.Clips( "Skill_After_"+TB+"_End", new string[] {} );
		}
		
		clips.Add( endClip );
	}

	/// <summary>
	/// Adds the attacker troop clip when side 0 has a valid character this round, and the defender
	/// troop clip when side 1 does and it is not a boss battle.
	/// </summary>
	private void addHeikaStart( Info info, ref BattleFlowList.Clips clip ) {
		string TB = target==attacker ? "A" : "D";
		string attackerTroopClip = "Skill_After_" + TB + "_Start_Heishi_00" + info.attackerTroop + "_L";
		string defenderTroopClip = "Skill_After_" + TB + "_Start_Heishi_00" + info.defenderTroop + "_R";

		if (info.logManager.isValidateCharacter(0, info.round)) {
			clip.add( new string[] { attackerTroopClip } );
		}
		
		// ボスの場合、防御側の表示はない
		if (!info.isBoss && info.logManager.isValidateCharacter(1, info.round)) {
			clip.add( new string[] { defenderTroopClip } );
		}
	}

	private void addHeikaEnd( Info info, ref BattleFlowList.Clips clip ) {
		string TB = target==attacker ? "A" : "D";
		string attackerTroopClip = "Skill_After_" + TB + "_End_Heishi_00" + info.attackerTroop + "_L";
		string defenderTroopClip = "Skill_After_" + TB + "_End_Heishi_00" + info.defenderTroop + "_R";

		if (info.logManager.isValidateCharacter(0, info.round)) {
			clip.add( new string[] { attackerTroopClip } );
		}

		// ボスの場合、防御側の表示はない
		if (!info.isBoss && info.logManager.isValidateCharacter(1, info.round)) {
			clip.add( new string[] { defenderTroopClip } );
		}
	}

	#region スキル名表示

	// スキル発動時に配置するタスクを追加する
	private void addSkillNames(Info info, RoundSkillBlock.Turn turn, ref BattleFlowList.Clips clip) {
		int target_ = target==attacker ? 0 : 1;
		List<string> names = new List<string>();
		
		// 名前
		names.Add( turn.getSkillName() );
		if (names != null) {
			clip.addTask( new ChangeSkillTexture( target_, names ) );
		}
	}
	
	/// <summary>
	/// Returns true when no texture manager exists and false when the name effect object or its
	/// "Skill_Name_001" child is missing. Otherwise it requests the skill card texture for the
	/// first name with side "L" and returns true, and the callback puts the texture on the child's
	/// renderer material.
	/// </summary>
	public class ChangeSkillTexture : BattleTask {
		private List<string> skillNames = new List<string>();
		
		public ChangeSkillTexture( int target, List<string> skillNames ) : base("ChangeSkillTexture") {
			this.skillNames = skillNames;
		}
		
		protected override bool innerExecute() {
			BattleDebug.drawLog( "Skill Texture Loading Request", 0.4f );
			
			GameObject texManagerObject = GameObject.Find( "BattleTextureManager" );
			BattleTextureManager texManager = (texManagerObject != null) ? texManagerObject.GetComponent<BattleTextureManager>() : null;
			
			if (texManager == null) {
				return true;
			}
			
			GameObject eff = GameObject.Find( "btl_eff_Skill_Name_0001" );
			
			if (eff==null) {
				return false;
			}
			
			Transform tf = eff.transform.FindChild( "Skill_Name_001" );
			if (tf==null) {
				return false;
			}
			
			GameObject tgtObj = tf.gameObject;
			
			texManager.requestTexture( BattleFixedTables.getSkillCardName(skillNames[0], "L"), delegate(Texture tex){
				tgtObj.GetComponent<Renderer>().material.mainTexture = tex;
			});
			
			return true;
		}
	}
	
	/// <summary>
	/// Thin wrapper that passes null as the last argument to the base overload.
	/// </summary>
	private void addParamUpDownClipName(Info info, ref BattleFlowList.Clips clip, RoundSkillBlock.Turn turn) {
		Dictionary<string, HPManager.Ev> evDict = turn.getParamDict();
		addParamUpDownClipName( info, ref clip, evDict, null );
	}
	
	private void addHpRepairClipName(Info info, ref BattleFlowList.Clips clip, RoundSkillBlock.Turn turn) {
		Dictionary<string, HPManager.EvHP> hpDict = turn.getHpDict();
		addHpRepairClipName( info, ref clip, hpDict, null );
	}
#endregion
}
