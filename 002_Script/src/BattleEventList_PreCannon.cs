/*
 * Adds the cannon shot played before a round when the current message is msg_cannon, then hands on
 * to the attribute-bonus handler. The cannon always fires from the attacker's left side at the
 * defender. Four clips are appended in order: start, shot, damage and end. The damage clip carries
 * tasks that show the damage figure, set the defender's HP and play the defender's damage voice.
 * At most one cannon message is handled per call, because the next message goes to
 * BattleEventList_PreAttribBonus rather than back here.
 */
using UnityEngine;
using System.Collections.Generic;

using static BattleLogManager;
using static BattleLogManager.Process;
using HashTable = System.Collections.Hashtable;
using ProcMessage = BattleLogManager.Process.ProcMessage;
using Emit = BattleLogManager.Process.HPManager.Ev;


/// <summary>
/// 進行前大砲処理をフローリストに登録
/// </summary>
public class BattleEventList_PreCannon : BattleEventListBase
{
	private const int attacker = 0;
	private const int defender = 1;
	
	private int target;		//msg_tactics_xxxのatkかdef
	
	//--------------------------------------------------------------------------
	public BattleEventList_PreCannon()
	{
	}
	
	//--------------------------------------------------------------------------
	public override string create( MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips )
	{
		ProcMessage msg = it.get();
		BattleEventListBase nextEvent = null;
		
		if( msg==null ){
			return "error: iterator is null in "+typeof(BattleEventList_PreTactics).Name+".";
		}

		//msg_cannonは相性と違ってtactics_xxx後にないので、自分でチェックせい！
		if( msg.msg=="msg_cannon" ){
			// target is always attacker here, since only msg_cannon is accepted.
			target = attacker;
		}else{
			// A non-cannon message is passed on unconsumed, so the attribute-bonus handler reads
			// this same message.
			nextEvent = new BattleEventList_PreAttribBonus();
			return nextEvent.create( it, info, ref clips );
		}
		
		// Without "param" no clips are added, but the message is still consumed.
		if( msg.paramMap.ContainsKey("param") ){
			cannonEffect( info, ref clips, msg.paramMap["param"] );
		}
		it.next();
		nextEvent = new BattleEventList_PreAttribBonus();
		return nextEvent.create( it, info, ref clips );
	}

	//--------------------------------------------------------------------------
	private void cannonEffect( Info info, ref List<BattleFlowList.Clips> clips, ProcMessage.Param param )
	{
		string teireiName = ((target==attacker)?("A"):("D"));		//0:atk 1:def
		
		//-----------
		//Phase2
		//-----------
		BattleFlowList.Clips flowClips = new BattleFlowList.Clips("Taihou_Start_0001",
			new string[]{
				"Taihou_Start_TaishoOut_Chara_L" , "Taihou_Start_TaishoOut_Param_L" , "Taihou_Start_TaihouIn_L_0001" , 
				"Taihou_Start_Fade" , "Taihou_Start_EffectEmit" 
				});

		clips.Add( flowClips );
		
		//-----------
		//Phase3
		//-----------
		flowClips = new BattleFlowList.Clips("Taihou_Shot_0001",
			new string[]{
				"Taihou_Shot_Taihou_L_0001" , 
				"Taihou_Shot_Fade" , "Taihou_Shot_EffectEmit" 
				});
		clips.Add( flowClips );
		
		//-----------
		//Phase4
		//-----------
		flowClips = new BattleFlowList.Clips("Taihou_Damage_R_0001",
			new string[]{
				"Taihou_Damage_EffectEmit" , 
				"Taihou_Damage_Num_001" , "Taihou_Damage_Fade"
				});
		// Both values are read as long from the param hash. remainHP goes to ChangeHP for the
		// defender, and damage goes to ChangeValue for the displayed "DAMAGE" figure.
		long damage = HashAccessFuncs.getLong( param.hash , "damage" );
		long remainHP = HashAccessFuncs.getLong( param.hash , "remainHP" );
		flowClips.addTask( new ChangeValue( ChangeValue.Target.DamageParam , "DAMAGE" , damage , true , true ) );
		flowClips.addTask( new ChangeHP( defender , remainHP ) );
		
		//ダメージ音
		PlayVoice voiceTask = new PlayVoice( 1 , 4 , VoiceTableAccessor.VoiceScene.Damage , true );
		// The defender's damage voice is delayed by 700, longer than the 500 used for round
		// results.
		voiceTask.setDelayTime( 700 );
		flowClips.addTask( voiceTask );
		
		clips.Add( flowClips );
		
		//-----------
		//Phase7
		//-----------
		flowClips = new BattleFlowList.Clips("Taihou_End_0001",
			new string[]{
				"Taihou_End_TaihouOut_L_0001" , 
				"Taihou_End_TaishoIn_Chara_L" , "Taihou_End_TaishoIn_Param_L" 
				});
		// The end clip takes the cannon out and brings the general and the parameters back in,
		// reversing the start clip.
		clips.Add( flowClips );
	}
	
	//--------------------------------------------------------------------------
	private class ChangeCannonTexture : BattleTask
	{
		private int order;
		private bool attach;
		public ChangeCannonTexture( int target , int order ) : base( "ChangePre-Cannon" )
		{
			this.order = order;
		}
		protected override bool innerExecute()
		{
			// Returns true whether or not the texture manager is found.
			BattleDebug.drawLog("Cannon Texture Loading Request",0.4f);
			GameObject texManagerObject = GameObject.Find("BattleTextureManager");
			BattleTextureManager btm = (texManagerObject != null) ? texManagerObject.GetComponent<BattleTextureManager>() : null;
			
			if( btm==null ){
				return true;
			}
			
			return true;
		}
	}
}
