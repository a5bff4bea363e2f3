/*
 * Builds the clip sequence for one round's result from a msg_round_end message. create reads the
 * "change" parameter and sets isAttackerWin by comparing its winner with the attacker name. It
 * then calls battle for the VS and result-start clips, then either attackerWin or attackerLose for
 * damage, HP, voice, overkill and after-round clips, and finally advances the iterator.
 * isAttackerWin is a field because battle reads it after create sets it. attackerWin reads and
 * writes overkill flags on Info that carry over from one round to the next, and attackerLose reads
 * info.genmaSkill, which BattleEventList_RoundSkill sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Master;
using static BattleLogManager.Process;

public class BattleEventList_RoundBattleRes : BattleEventListBase {
	/// <summary>
	/// Not means no overkill this round, JustNow means overkill with no earlier setup, and Already
	/// means an earlier round had set it up.
	/// </summary>
	private enum OverkillState {
		Not = 0,
		JustNow,
		Already,
	}

	/// <summary>
	/// Fixed at construction. It selects the attacker attribute in attributeBonus and the card clip
	/// as 5-order, so order 2 gives "Round_After_0001_Card_L_003".
	/// </summary>
	int order = 0;
	/// <summary>
	/// Defaults to true and is overwritten in create before battle reads it.
	/// </summary>
	bool isAttackerWin = true;
	
	public BattleEventList_RoundBattleRes( int order ) {
		this.order = order;
	}
	
	public override string create(MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips) {
		ProcMessage msg = it.get();
		if (msg == null) {
			// The early error returns leave the iterator unmoved.
			return "error: iterator is null in BattleEventList_OXBattleRes.";
		}
		if (msg.msg != BattleMessages.msg_round_end) {
			return "error: not msg_roun_end in BattleEventList_OXBattleRes. [" + msg.msg + "]";
		}
		
		// Indexing paramMap throws if "change" is absent; if it is present but null, an error is
		// returned.
		ProcMessage.Param change = msg.paramMap["change"];
		if (change == null) {
			return "error: change is null in BattleEventList_RoundBattleRes.";
		}
		string winner = string.Empty;
		if (change != null) {
			// getStr falls back to "???" when the winner key is absent; any value other than
			// name_attacker counts as a defender win.
			winner = HashAccessFuncs.getStr( change.hash, BattleMessages.key_winner, "???" );
			isAttackerWin = winner == BattleMessages.name_attacker ? true : false;
		}
		
		// タテ文字の描画
		battle(info, ref clips);

		if (isAttackerWin) {
			// attacker = player = has action card.
			attackerWin(change.hash, info, ref clips);
		} else {
			// defender = enemy
			attackerLose(change.hash, info, ref clips);
		}
		
		// next
		it.next();
		
		return "OK";
	}

	/// <summary>
	/// On an attacker win, attribute bonus clips are added before the VS clip. Troop clips are
	/// added only for non-boss battles whose side-0 character is valid for the round, and on the
	/// result-start clip only when the attacker wins.
	/// </summary>
	private void battle( Info info, ref List<BattleFlowList.Clips> clips ) {
		BattleFlowList.Clips clip = new BattleFlowList.Clips( "Round_VS", new string[] {} );
		if (isAttackerWin) {
			attributeBonus(info, order, ref clips);
			clip.add( new string[] { "effect_99_N_0011", "Round_VS_Chara_L" } );
		} else {
			clip.add( new string[] { "effect_99_N_0012", "Round_VS_Chara_R" } );
		}
		
		if (!info.isBoss && info.logManager.isValidateCharacter(0, info.round)) {
			// The troop number is spliced into the name, so attackerTroop 3 gives
			// "Round_VS_Heishi_003_L".
			clip.add( new string[] { "Round_VS_Heishi_00" + info.attackerTroop + "_L" } );
		}
		
		clips.Add( clip );
		
		BattleFlowList.Clips resultStartClip = new BattleFlowList.Clips( "Round_Result_Start_0001", new string[] { "Round_Result_Start_0001_Chara_L", "Round_Result_Start_0001_Chara_R" } );
		if (!info.isBoss && isAttackerWin && info.logManager.isValidateCharacter(0, info.round)) {
			resultStartClip.add( new string[] { "Round_Result_Start_0001_Heishi_00" + info.attackerTroop + "_L" } );
		}
		
		clips.Add( resultStartClip );
	}
	
	/// <summary>
	/// Maps the attacker's attribute initial H, G or O to the "human", "evil" or "oni" bonus and
	/// adds that one clip only when the bonus exceeds 1; other initials add nothing.
	/// </summary>
	private void attributeBonus( Info info, int order, ref List<BattleFlowList.Clips> clips) {
		string attackerStr =  info.logManager.getAttributeInitial( 0, order );
		//get bonus
		if (attackerStr == "H" && info.logManager.getAttributeBonusValue ("human") > 1) {
			BattleFlowList.Clips clip = new BattleFlowList.Clips( "Round_WeakBonus_Human_A0001", new string[] { "Round_WeakBonus_Human_A0001_EffectEmit" } );
			clips.Add( clip );
		} else if (attackerStr == "G" && info.logManager.getAttributeBonusValue ("evil") > 1) {
			BattleFlowList.Clips clip = new BattleFlowList.Clips( "Round_WeakBonus_Genma_A0001", new string[] { "Round_WeakBonus_Genma_A0001_EffectEmit" } );
			clips.Add( clip );
		} else if (attackerStr == "O" && info.logManager.getAttributeBonusValue ("oni") > 1) {
			BattleFlowList.Clips clip = new BattleFlowList.Clips( "Round_WeakBonus_Oni_A0001", new string[] { "Round_WeakBonus_Oni_A0001_EffectEmit" } );
			clips.Add( clip );
		}
	}
	
	private void attackerWin( Hashtable hash, Info info, ref List<BattleFlowList.Clips> clips ) {
		// initHP stays 1 and overkillRemainHP stays 0 when the overkill key is absent; they feed
		// only the overkill start tasks.
		long initHP = 1;
		long overkillRemainHP = 0;
		long damage = HashAccessFuncs.getLong(hash, BattleMessages.key_damage);
		long hp = HashAccessFuncs.getLong(hash, BattleMessages.key_hp);
		bool critical = HashAccessFuncs.getBool(hash, BattleMessages.key_critical);
		// The overkill flags on info are overwritten only when their keys are present, so
		// otherwise the previous round's values remain.
		if (hash.ContainsKey(BattleMessages.key_overkill)) {
			info.overkill = HashAccessFuncs.getBool(hash, BattleMessages.key_overkill);
			initHP = HashAccessFuncs.getLong(hash, BattleMessages.key_initHP);
			overkillRemainHP = HashAccessFuncs.getLong(hash, BattleMessages.key_overkillRemainHP);
		}
		if (hash.ContainsKey(BattleMessages.key_compoverkill)) {
			info.completedOverKill = HashAccessFuncs.getBool(hash, BattleMessages.key_compoverkill);
		}

		// This state must be computed before hadSetupOverKill is set further down, or JustNow
		// could never be seen.
		OverkillState overkillState = OverkillState.Not;
		// 今回オーバーキルした
		if (info.overkill) {
			// 前回無し
			if (!info.hadSetupOverKill) {
				overkillState = OverkillState.JustNow;
			} else {
				overkillState = OverkillState.Already;
			}
		}
		
		// non change
		if (critical) {
			BattleFlowList.Clips clipC = new BattleFlowList.Clips( "Round_Critical_A0001", new string[] { "Round_Critical_A0001_EffectEmit" } );
			clips.Add( clipC );
		}
		
		BattleFlowList.Clips clip = new BattleFlowList.Clips( "Round_Result_Win_A0001", new string[] { "Round_Result_Win_A_DDamge", "Round_Result_Win_White", "Round_Result_Win_Fade", "Round_Result_Chara_Damage_R" } );
		// A normal hit shows the critical or plain effect; any overkill state swaps in a separate
		// effect and the overkill character clip.
		if (overkillState == OverkillState.Not) {
			clip.add( new string[] { critical ? "effect_99_R_0022" : "effect_99_R_0021" } );
		} else {
			clip.add( new string[] { "effect_99_R_0020", "Round_Result_Chara_OverKill_R" } );
		}
		
		// 対象の兵科があるかを判定
		if (!info.isBoss && info.logManager.isValidateCharacter(0, info.round)) {
			clip.add( new string[] { "Round_Result_Heishi_00" + info.attackerTroop + "_L" });
		}
		
		// Side 1 takes the damage number and its HP set to hp. Side 0 plays its attack voice, and
		// side 1's damage voice is delayed by 700.
		clip.addTask( new ChangeValue( ChangeValue.Target.DamageParam, "DAMAGE", damage, true, true ) );
		clip.addTask( new ChangeHP( 1, hp ) );
		clip.addTask( new PlayVoice( 0, info.round, VoiceTableAccessor.VoiceScene.Attack ) );
		PlayVoice playVoice = new PlayVoice( 1, 4, VoiceTableAccessor.VoiceScene.Damage, true );
		playVoice.setDelayTime( 700 );
		clip.addTask( playVoice );
		
		clips.Add( clip );
		
		// A completed overkill gets the end clip. A first-time overkill gets the start clip, which
		// resets side 1's HP to overkillRemainHP with initHP as a third argument and tints it dark
		// red (0.5, 0, 0).
		if (info.completedOverKill) {
			// 前回あってオーバーキルが完了した
			BattleFlowList.Clips over = new BattleFlowList.Clips( "Round_OverKill_End", new string[] { "Round_OverKill_End_EffectEmit" } );
			clips.Add(over);
		} else if (!info.hadSetupOverKill && info.overkill) {
			// 前回無くてオーバーキル演出を初めてやった
			BattleFlowList.Clips over = new BattleFlowList.Clips( "Round_OverKill_Start", new string[] { "Round_OverKill_Start_EffectEmit" } );
			over.addTask( new ChangeHP( 1, overkillRemainHP, initHP) );
			over.addTask( new ChangeHPColor( 1, new Color(0.5f, 0.0f, 0.0f, 1) ) );
			clips.Add(over);
		}
		
		// Set after the start-clip choice so the start clip plays only in the first round that
		// overkills.
		if (info.overkill) {
			// オーバーキルの調整が完了した
			info.hadSetupOverKill = true;
		}
		
		// hpManager.
		bool isAdditionalDamage = HashAccessFuncs.getBool( hash, BattleMessages.key_isAdditionalDamage );
		// Each additional hit is read from additionalDamage by index 0 to Count-1 and gets its own
		// win clip, plus a chain-bonus clip in the Gigantic category.
		if (isAdditionalDamage) {
			Hashtable additionalDamage = HashAccessFuncs.getHash( hash, BattleMessages.key_additionalDamage );
			int size = additionalDamage.Count;
			for (int i=0; i<size; ++i) {
				BattleFlowList.Clips additionalHitClip = new BattleFlowList.Clips( "Round_Result_Win_A0001", new string[] { "Round_Result_Win_A_DDamge", "Round_Result_Win_White", "Round_Result_Win_Fade", "effect_99_R_0021", "Round_Result_Chara_Damage_R" } );

				// ボスの攻撃時火花追加
				if (Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Gigantic) {
					additionalHitClip.add( new string[] { "Round_Result_Win_ChainBonus" } );
				}

				clips.Add( additionalHitClip );
				
				Hashtable add = HashAccessFuncs.getHash( additionalDamage, i );
				
				long dmg = HashAccessFuncs.getLong( add, BattleMessages.key_damage , 0);
				long remain = HashAccessFuncs.getLong( add, BattleMessages.key_remain , 0);
				// Reset for each hit so that an earlier hit's remaining HP cannot leak into this
				// one.
				overkillRemainHP = 0;
				
				damage = HashAccessFuncs.getLong(add, BattleMessages.key_damage);
				// Key presence is tested on the outer hash, while the values come from this hit's
				// entry.
				if (hash.ContainsKey(BattleMessages.key_overkill)) {
					info.overkill = HashAccessFuncs.getBool(add, BattleMessages.key_overkill);
					overkillRemainHP = HashAccessFuncs.getLong(add, BattleMessages.key_overkillRemainHP);
				}
				if (hash.ContainsKey(BattleMessages.key_compoverkill)) {
					info.completedOverKill = HashAccessFuncs.getBool(add, BattleMessages.key_compoverkill);
				}

				// Branches in order: no overkill sets the damage and remaining HP; a completed
				// overkill adds only the end clip, with no damage tasks; a first overkill adds the
				// start clip plus damage, reset HP and tint; an overkill already set up sets HP to
				// overkillRemainHP.
				if (!info.overkill) {
					additionalHitClip.addTask( new ChangeValue( ChangeValue.Target.DamageParam, "DAMAGE", dmg, true, true ) );
					additionalHitClip.addTask( new ChangeHP( 1, remain ) );
				} else if (info.completedOverKill) {
					// 終わったので終了演出
					BattleFlowList.Clips additionalOver = new BattleFlowList.Clips( "Round_OverKill_End", new string[] { "Round_OverKill_End_EffectEmit" } );
					clips.Add(additionalOver);
				} else if (!info.hadSetupOverKill) {
					// 始まったばかりなのでセットアップ
					BattleFlowList.Clips additionalOver = new BattleFlowList.Clips( "Round_OverKill_Start", new string[] { "Round_OverKill_Start_EffectEmit" } );
					initHP = HashAccessFuncs.getLong( add, BattleMessages.key_initHP );

					additionalHitClip.addTask( new ChangeValue( ChangeValue.Target.DamageParam, "DAMAGE", dmg, true, true ) );
					additionalHitClip.addTask( new ChangeHP( 1, overkillRemainHP, initHP) );
					additionalHitClip.addTask( new ChangeHPColor( 1, new Color(0.5f, 0.0f, 0.0f, 1) ) );
					clips.Add(additionalOver);
				} else {
					additionalHitClip.addTask( new ChangeValue( ChangeValue.Target.DamageParam, "DAMAGE", dmg, true, true ) );
					additionalHitClip.addTask( new ChangeHP( 1, overkillRemainHP ) );
				}
				
				if (info.overkill) {
					// オーバーキルの調整が完了した
					info.hadSetupOverKill = true;
				}
			}
		}
		
		// string.Format with no placeholders returns the concatenated name unchanged.
		string damageNumber = string.Format( "Round_After_0001_Card_L_00" + (5-order).ToString() );
		BattleFlowList.Clips afterClip = new BattleFlowList.Clips( "Round_After_Win_A0001", new string[] { "Round_After_Win_A_Chara_L", damageNumber } );
		// The fade choice uses the state from the main hit, not from any additional hit.
		if (overkillState == OverkillState.Not) {
			afterClip.add( new string[] { "Round_After_Fade" } );
		} else {
			afterClip.add( new string[] { "Round_After_Fade_OverKill" } );
		}

		if (info.logManager.isValidateCharacter(0, order)) {
			afterClip.add( new string[] { "Round_After_Param_Busho_L" } );
			if (!info.isBoss) {
				afterClip.add( new string[] { "Round_After_Heishi_00" + info.attackerTroop + "_L" } );
			}
		}
		
		afterClip.add( new string[] { "Round_After_Param_Busho_R" } );
		// The after clip is always built but is added only during overkill or when the round is a
		// separate round.
		if (info.overkill || info.logManager.isSeparateRound(info.roundId)) {
			clips.Add( afterClip );
		}
	}
	
	/// <summary>
	/// Mirrors attackerWin with the sides swapped: side 0 takes the HP change, the voices are
	/// reversed and ChangeValue gets false as its last argument. There is no overkill handling.
	/// </summary>
	private void attackerLose( Hashtable hash, Info info, ref List<BattleFlowList.Clips> clips ) {
		long damage = HashAccessFuncs.getLong(hash, BattleMessages.key_damage);
		long hp = HashAccessFuncs.getLong(hash, BattleMessages.key_hp);
		bool critical = HashAccessFuncs.getBool(hash, BattleMessages.key_critical);
		// non change
		if (critical) {
			BattleFlowList.Clips criticalClip = new BattleFlowList.Clips( "Round_Critical_D0001", new string[] { "Round_Critical_D0001_EffectEmit" } );
			clips.Add( criticalClip );
		}
		
		BattleFlowList.Clips clip = new BattleFlowList.Clips( "Round_Result_Win_D0001", new string[] { "Round_Result_Win_D_ADamge", "Round_Result_Win_White", "Round_Result_Win_Fade", "Round_Result_Chara_Damage_L" } );

		// info.genmaSkill, set when a boss defender used a skill, switches the hit effect from
		// 0021/0022 to 0023/0024.
		if (!info.genmaSkill) {
			if (critical) {
				clip.add( new string[] { "effect_99_L_0022" } );
			} else {
				clip.add( new string[] { "effect_99_L_0021" } );
			}
		} else {
			if (critical) {
				clip.add( new string[] { "effect_99_L_0024" } );
			} else {
				clip.add( new string[] { "effect_99_L_0023" } );
			}
		}
		// 対象の兵科があるかを判定
		if (!info.isBoss && info.logManager.isValidateCharacter(0, this.order)) {
			clip.add( new string[] { "Round_Result_Heishi_00" + info.attackerTroop + "_L"});
		}
		
		clip.addTask( new ChangeValue( ChangeValue.Target.DamageParam, "DAMAGE", damage, true, false ) );
		clip.addTask( new ChangeHP( 0, hp ) );
		PlayVoice playVoice = new PlayVoice( 0, info.round, VoiceTableAccessor.VoiceScene.Damage );
		playVoice.setDelayTime( 700 );
		clip.addTask( playVoice );
		
		clip.addTask( new PlayVoice( 1, 4, VoiceTableAccessor.VoiceScene.Attack, true ) );
		
		clips.Add( clip );
		
		//皿数字
		string damageNumber = string.Format( "Round_After_0001_Card_L_00" + (5-order).ToString() );
		BattleFlowList.Clips afterClip = new BattleFlowList.Clips( "Round_After_Win_D0001", new string[] { "Round_After_Fade", "Round_After_Win_A_Chara_L", damageNumber } );
		if (info.logManager.isValidateCharacter(0, order)) {
			afterClip.add( new string[] { "Round_After_Param_Busho_L" } );
			if (!info.isBoss) {
				afterClip.add( new string[] { "Round_After_Heishi_00" + info.attackerTroop + "_L" });
			}
		}
		afterClip.add( new string[] { "Round_After_Param_Busho_R" } );
		// Unlike attackerWin, overkill does not force the after clip here; only a separate round
		// adds it.
		if (info.logManager.isSeparateRound(info.roundId)) {
			clips.Add( afterClip );
		}
	}
}
