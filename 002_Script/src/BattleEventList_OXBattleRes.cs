/*
 * Turns the round-end message into the clips that show one round's result, appending them to the
 * shared clips list in the order they play. create checks that the current message is
 * msg_round_end and reads both sides' critical flags. When info.noBattle is set, it adds only the
 * card-result clip from noBattle. Otherwise it adds the VS and start clips from battle, then the
 * clips of attackerWin or attackerLose, as chosen by the log manager's isAttackerWin for this
 * order. The iterator is advanced once on success and not at all when an error string is returned.
 */
using UnityEngine;
using System.Collections.Generic;

using static BattleLogManager;
using static BattleLogManager.Process;
using HashTable = System.Collections.Hashtable;
using ProcMessage = BattleLogManager.Process.ProcMessage;


/// <summary>
/// XXの結果演出処理をフローリストに登録
/// </summary>
public class BattleEventList_OXBattleRes : BattleEventListBase
{
	/// <summary>
	/// Index of this round's result. It is passed to isAttackerWin and to the Param_Busho
	/// isValidateCharacter checks, and it numbers the card clips as 5-order.
	/// </summary>
	private int order;
	/// <summary>
	/// Delay given through setDelayTime to the losing side's Damage voice, so it starts later than
	/// the winner's Attack voice, which has no delay.
	/// </summary>
	private int damageDelayMsec = 500;
	
	//--------------------------------------------------------------------------
	
	public BattleEventList_OXBattleRes( int order ) : base()
	{
		this.order = order;
	}
	
	//--------------------------------------------------------------------------
	
	public override string create( MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips )
	{
		// The message is only read here; it.next() is called only after all clips are added, so on
		// either error return the iterator stays on this message.
		ProcMessage msg = it.get();
		if( msg==null ){
			return "error: iterator is null in "+typeof(BattleEventList_OXBattleRes).Name+".";
		}
		if( msg.msg!="msg_round_end" ){
			return "error: not msg_roun_end in "+typeof(BattleEventList_OXBattleRes).Name+". ["+msg.msg+"]";
		}
		//クリティカル情報取り出し
		bool isCritical_a = false;
		// Both flags stay false when the matching param is null. When both are true, both critical
		// clips are added, the attacker's first.
		bool isCritical_d = false;
		ProcMessage.Param param = msg.paramMap["atk"];
		if( param!=null ){
			isCritical_a = (bool)param.hash["critical"];
		}
		param = msg.paramMap["def"];
		if( param!=null ){
			isCritical_d = (bool)param.hash["critical"];
		}
		// In the noBattle case the VS and start clips are skipped and the log manager is never
		// asked for a winner.
		if( ! info.noBattle ){
			battle( info, ref clips );
			// The winner is looked up by order, while the soldier clips below are checked against
			// info.round.
			bool attackerWinFlag = info.logManager.isAttackerWin(order);
			if( attackerWinFlag ){
				attackerWin( info, ref clips, isCritical_a, isCritical_d );
			}else{
				attackerLose( info, ref clips, isCritical_a, isCritical_d );
			}
		}else{
			noBattle( info, ref clips );
		}
		it.next();
		return "OK";
	}
	
	//--------------------------------------------------------------------------
	private void battle( Info info, ref List<BattleFlowList.Clips> clips )
	{
		//-----------------
		// VS
		//-----------------
		BattleFlowList.Clips flowClips = new BattleFlowList.Clips("Round_VS",
			new string[]{
				"effect_99_N_0010",
				"Round_VS_Chara_L", "Round_VS_Chara_R"
				});
		
		// Side 0 is the attacker (left) and side 1 the defender (right). The soldier clip name
		// appends the troop value, so attackerTroop 3 gives "Round_VS_Heishi_003_L".
		if( info.logManager.isValidateCharacter( 0, info.round ) ){
			flowClips.add( new string[]{ "Round_VS_Heishi_00"+info.attackerTroop+"_L" } );
		}
		// A boss defender never gets a right-side soldier clip, whatever isValidateCharacter would
		// return; the same rule repeats in every clip below.
		if( !info.isBoss && info.logManager.isValidateCharacter( 1, info.round ) ){
			flowClips.add( new string[]{ "Round_VS_Heishi_00"+info.defenderTroop+"_R" } );
		}
		
		clips.Add( flowClips );
		
		//-----------------
		// 勝負！
		//-----------------
		flowClips = new BattleFlowList.Clips("Round_Result_Start_0001", 
			new string[]{
				"Round_Result_Start_0001_Chara_L", "Round_Result_Start_0001_Chara_R"
				});
		// The start clip uses the same soldier rules as the VS clip, with its own name prefix.
		if( info.logManager.isValidateCharacter( 0, info.round ) ){
			flowClips.add( new string[]{ "Round_Result_Start_0001_Heishi_00"+info.attackerTroop+"_L" } );
		}
		if( !info.isBoss && info.logManager.isValidateCharacter( 1, info.round ) ){
			flowClips.add( new string[]{ "Round_Result_Start_0001_Heishi_00"+info.defenderTroop+"_R" } );
		}
		
		clips.Add( flowClips );
	}
	
	//--------------------------------------------------------------------------
	private void attackerWin( Info info, ref List<BattleFlowList.Clips> clips, bool isCritical_a, bool isCritical_d )
	{
		//-----------
		// クリティカル
		//-----------
		if( isCritical_a ){
			// The critical clips are appended before the result clip, so they play first.
			BattleFlowList.Clips flowClips = new BattleFlowList.Clips("Round_Critical_A0001", new string[]{ "Round_Critical_A0001_EffectEmit" });
			clips.Add( flowClips );
		}
		if( isCritical_d ){
			BattleFlowList.Clips flowClips = new BattleFlowList.Clips("Round_Critical_D0001", new string[]{ "Round_Critical_D0001_EffectEmit" });
			clips.Add( flowClips );
		}
		//-----------
		// 勝者
		//-----------
		BattleFlowList.Clips resultWinClip = new BattleFlowList.Clips( 
			"Round_Result_Win_A0001",
			new string[]{
				"effect_99_L_0010", "effect_99_R_0020", "Round_Result_Win_White", "Round_Result_Win_Fade", 
				"Round_Result_Win_A_Chara_L", "Round_Result_Win_A_Chara_R"
				});
		
		if( info.logManager.isValidateCharacter( 0, info.round ) ){
			resultWinClip.add( new string[]{ "Round_Result_Heishi_00"+info.attackerTroop+"_L" } );
		}
		if( !info.isBoss && info.logManager.isValidateCharacter( 1, info.round ) ){
			resultWinClip.add( new string[]{ "Round_Result_Heishi_00"+info.defenderTroop+"_R" } );
		}
		// The winner speaks first: the attacker (side 0) plays its Attack voice at once, and the
		// defender (side 1) plays its Damage voice after damageDelayMsec.
		resultWinClip.addTask( new PlayVoice( 0, info.round, VoiceTableAccessor.VoiceScene.Attack ) );
		
		PlayVoice voiceTask = new PlayVoice( 1, info.round, VoiceTableAccessor.VoiceScene.Damage );
		voiceTask.setDelayTime( damageDelayMsec );
		resultWinClip.addTask( voiceTask );
		
		clips.Add( resultWinClip );
		
		// The fixed "00" plus 5-order gives a three-character number while 5-order is one digit.
		// For order 2 this is "Round_After_0001_Card_L_003", and the mark names become
		// "Round_After_Card_L_003_O" and "Round_After_Card_R_003_X".
		string atkCard = string.Format("Round_After_0001_Card_L_00"+(5-order).ToString());
		string dfcCard = string.Format("Round_After_0001_Card_R_00"+(5-order).ToString());
		// When the attacker wins, O goes on the left (attacker) card and X on the right.
		// attackerLose and noBattle use the reverse marks.
		string animOX_0 = string.Format("Round_After_Card_L_00{0:0}_O" , 5-order );
		string animOX_1 = string.Format("Round_After_Card_R_00{0:0}_X" , 5-order );
		
		//-----------
		// after
		//-----------
		BattleFlowList.Clips afterWinClip = new BattleFlowList.Clips( 
			"Round_After_Win_A0001",
			new string[]{
				"Round_After_Fade",
				"Round_After_Win_A_Chara_L", "Round_After_Win_A_Chara_R", 
				atkCard , dfcCard , animOX_0 , animOX_1
				
				});
		
		if( info.logManager.isValidateCharacter( 0, info.round ) ){
			afterWinClip.add( new string[]{ "Round_After_Heishi_00"+info.attackerTroop+"_L" } );
		}
		if( !info.isBoss && info.logManager.isValidateCharacter( 1, info.round ) ){
			afterWinClip.add( new string[]{ "Round_After_Heishi_00"+info.defenderTroop+"_R" } );
		}
		// The Param_Busho checks use order rather than info.round, unlike the soldier checks
		// above.
		if( info.logManager.isValidateCharacter( 0, order ) ){
			afterWinClip.add( new string[]{ "Round_After_Param_Busho_L"} );
		}
		// For a boss, the right Param_Busho clip is added without asking isValidateCharacter.
		if( info.isBoss ){
			afterWinClip.add( new string[]{ "Round_After_Param_Busho_R"} );
		}else if( info.logManager.isValidateCharacter( 1, order ) ){
			afterWinClip.add( new string[]{ "Round_After_Param_Busho_R"} );
		}
		
		clips.Add( afterWinClip );
	}
	
	//--------------------------------------------------------------------------
	private void attackerLose( Info info, ref List<BattleFlowList.Clips> clips, bool isCritical_a, bool isCritical_d )
	{
		//-----------
		// クリティカル
		//-----------
		if( isCritical_a ){
			// The critical clips are the same as in attackerWin and also come before the result
			// clip.
			BattleFlowList.Clips flowClips = new BattleFlowList.Clips("Round_Critical_A0001", new string[]{ "Round_Critical_A0001_EffectEmit" });
			clips.Add( flowClips );
		}
		if( isCritical_d ){
			BattleFlowList.Clips flowClips = new BattleFlowList.Clips("Round_Critical_D0001", new string[]{ "Round_Critical_D0001_EffectEmit" });
			clips.Add( flowClips );
		}
		//-----------
		// 勝者
		//-----------
		BattleFlowList.Clips resultWinClip = new BattleFlowList.Clips( 
			"Round_Result_Win_D0001",
			new string[]{
				"effect_99_R_0010", "effect_99_L_0020", "Round_Result_Win_White", "Round_Result_Win_Fade", 
				"Round_Result_Win_D_Chara_L", "Round_Result_Win_D_Chara_R"
				});
		
		if( info.logManager.isValidateCharacter( 0, info.round ) ){
			resultWinClip.add( new string[]{ "Round_Result_Heishi_00"+info.attackerTroop+"_L" } );
		}
		if( !info.isBoss && info.logManager.isValidateCharacter( 1, info.round ) ){
			resultWinClip.add( new string[]{ "Round_Result_Heishi_00"+info.defenderTroop+"_R" } );
		}
		// The roles are swapped from attackerWin. The attacker's Damage voice carries the delay,
		// and the defender's Attack voice is added without one.
		PlayVoice voiceTask = new PlayVoice( 0, info.round, VoiceTableAccessor.VoiceScene.Damage );
		voiceTask.setDelayTime( damageDelayMsec );
		
		resultWinClip.addTask( voiceTask );
		resultWinClip.addTask( new PlayVoice( 1, info.round, VoiceTableAccessor.VoiceScene.Attack ) );
		
		clips.Add( resultWinClip );
		
		string atkCard = string.Format("Round_After_0001_Card_L_00"+(5-order).ToString());
		string dfcCard = string.Format("Round_After_0001_Card_R_00"+(5-order).ToString());
		string animOX_0 = string.Format("Round_After_Card_L_00{0:0}_X" , 5-order );
		// Here the left (attacker) card gets X and the right card gets O.
		string animOX_1 = string.Format("Round_After_Card_R_00{0:0}_O" , 5-order );
		
		//-----------
		// after
		//-----------
		BattleFlowList.Clips afterWinClip = new BattleFlowList.Clips( 
			"Round_After_Win_D0001",
			new string[]{
				"Round_After_Fade",
				"Round_After_Win_D_Chara_L", "Round_After_Win_D_Chara_R", 
				atkCard , dfcCard , animOX_0 , animOX_1
				
				});
		
		if( info.logManager.isValidateCharacter( 0, info.round ) ){
			afterWinClip.add( new string[]{ "Round_After_Heishi_00"+info.attackerTroop+"_L" } );
		}
		if( !info.isBoss && info.logManager.isValidateCharacter( 1, info.round ) ){
			afterWinClip.add( new string[]{ "Round_After_Heishi_00"+info.defenderTroop+"_R" } );
		}
		if( info.logManager.isValidateCharacter( 0, order ) ){
			afterWinClip.add( new string[]{ "Round_After_Param_Busho_L"} );
		}
		if( info.isBoss ){
			afterWinClip.add( new string[]{ "Round_After_Param_Busho_R"} );
		}else if( info.logManager.isValidateCharacter( 1, order ) ){
			afterWinClip.add( new string[]{ "Round_After_Param_Busho_R"} );
		}
		
		clips.Add( afterWinClip );
	}
	
	//--------------------------------------------------------------------------
	private void noBattle( Info info, ref List<BattleFlowList.Clips> clips )
	{
		// Shows only the card result, with left X and right O, under the defender-win after-clip
		// name. No character, soldier, parameter or voice entries are added.
		string atkCard = string.Format("Round_After_0001_Card_L_00"+(5-order).ToString());
		string dfcCard = string.Format("Round_After_0001_Card_R_00"+(5-order).ToString());
		string animOX_0 = string.Format("Round_After_Card_L_00{0:0}_X" , 5-order );
		string animOX_1 = string.Format("Round_After_Card_R_00{0:0}_O" , 5-order );
		
		//-----------
		// after
		//-----------
		BattleFlowList.Clips afterWinClip = new BattleFlowList.Clips( 
			"Round_After_Win_D0001",
			new string[]{
				"Round_After_Fade",
				atkCard , dfcCard , animOX_0 , animOX_1
				
				});
		
		clips.Add( afterWinClip );
	}
}
