/*
 * Builds the clips for skills fired before a round, one msg_skill_a or msg_skill_d message at a
 * time. create records the side and lets skillEffect add clips for that message. It then advances
 * the iterator and recurses through a new instance. The first message that is not a skill message
 * ends the chain with a status string and is left current. Normal sides get an intro, a name
 * cut-in built by addSkillNames and an end clip with parameter changes, while a boss defender
 * takes the separate genmaSkillEffect path. The name cut-in's texture swaps are attached to its
 * clip as ChangeSkillTexture tasks.
 */
using UnityEngine;
using System.Collections.Generic;

using static BattleLogManager;
using static BattleLogManager.Process;
using HashTable = System.Collections.Hashtable;
using ProcMessage = BattleLogManager.Process.ProcMessage;
using Turn = BattleLogManager.Process.PreSkillBlock.Turn;


/// <summary>
/// 進行前戦法処理をフローリストに登録
/// </summary>
public class BattleEventList_PreSkill : BattleEventListBase
{
	private const int attacker = 0;
	private const int defender = 1;
	
	private int target;		//msg_tactics_xxxのatkかdef
	
	//--------------------------------------------------------------------------
	public BattleEventList_PreSkill()
	{
	}
	
	private string nextTask( MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips )
	{
		BattleEventListBase btl = new BattleEventList_PreTactics();
		return btl.create( it, info, ref clips );
	}
	
	//--------------------------------------------------------------------------
	public override string create( MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips )
	{
		ProcMessage msg = it.get();
		BattleEventListBase nextEvent = null;
		
		if( msg==null ){
			return "error: iterator is null in "+typeof(BattleEventList_PreSkill).Name+".";
		}

		if( msg.msg=="msg_skill_a" ){
			target = attacker;
		}else if( msg.msg=="msg_skill_d" ){
			target = defender;
		}else{
			// This ends the recursion without advancing the iterator or calling another handler,
			// leaving this message current.
			return "no skill, skiped.";
		}
		//-----------------------
		// ターン数に応じた技名/相性挙動をinfoに登録
		//-----------------------
		if( msg.paramMap.ContainsKey("param") ){
			skillEffect( info, ref clips, msg.paramMap["param"] );
		}
		
		it.next();
		// Each skill message gets a fresh instance, so target is set again for every message.
		nextEvent = new BattleEventList_PreSkill();
		return nextEvent.create( it, info, ref clips );
	}

	//--------------------------------------------------------------------------
	private void skillEffect( Info info, ref List<BattleFlowList.Clips> clips, ProcMessage.Param param )
	{
		// A boss's defender skills use their own clip set and skip the intro, name and end
		// sequence below.
		if( info.isBoss && target==defender ){
			genmaSkillEffect( info , ref clips , param );
			return;
		}
		
		int side = ((target==attacker)?(attacker):(defender));		//0:atk 1:def
		string teireiName = ((side==attacker)?("A"):("D"));
		string LR = ((side==attacker)?("L"):("R"));
		
		//-----------
		//Phase1:イントロ
		//-----------
		clips.Add( new BattleFlowList.Clips("Skill_Pre_"+teireiName+"_Intro",
			new string[]{
				"effect_99_"+LR+"_0001" ,
				"Skill_Pre_"+teireiName+"_Chara_01" , "Skill_Pre_"+teireiName+"_Fade_01"
				}) );
		
		//-----------
		//Phase2:技名カットイン
		//-----------
		//技枚数取得(最大5枚)
		BattleFlowList.Clips flowClips = addSkillNames( info , param );
		
		if( flowClips!=null ){
			// The voice is played for the acting side, with the id taken from info.getCurVoiceId
			// for that side.
			flowClips.addTask( new PlayVoice( target , 4 , 
											  VoiceTableAccessor.VoiceScene.SkillAndCombo ,
											  info.getCurVoiceId(target ,4) ) );
		
			clips.Add(flowClips);
		}
		
		//-----------
		//Phase3:確定
		//-----------
		flowClips = new BattleFlowList.Clips("Skill_Pre_"+teireiName+"_End",
			new string[]{
				"Skill_Pre_"+teireiName+"_Chara_02" , "Skill_Pre_"+teireiName+"_White_Flash" , "Skill_Pre_"+teireiName+"_Fade_02"
				});
		//発動パラメータ変化

		//パラメ修正処理
		Dictionary<string,HPManager.Ev> ADIs = param.hash["ADI"] as Dictionary<string,HPManager.Ev>;
		// Parameter changes are attached to the end clip only when "ADI" holds that dictionary
		// type.
		if( ADIs!=null ){
			addPreParamUpDownClipName( info , ref flowClips , ADIs , null );
		}

		
		clips.Add( flowClips );
	}

	//--------------------------------------------------------------------------
	private void genmaSkillEffect( Info info, ref List<BattleFlowList.Clips> clips, ProcMessage.Param param )
	{
		string teireiName = "D";
		string LR = "R";
		string typeName = "Genma";

		BattleFlowList.Clips flowClips = null;
		//start
		flowClips = new BattleFlowList.Clips("Skill_Genma_Start",
			new string[]{
				"Skill_After_D_Start_Fade_0001" , "Skill_Genma_Start_EffectEmit" , 
				"Skill_After_D_Start_Chara_0001_L" , "Skill_After_D_Start_Chara_0001_R"
				});
		//発動パラメータ変化
		flowClips.addTask( new PlayVoice( defender , 4 , VoiceTableAccessor.VoiceScene.SkillAndCombo , info.getCurVoiceId(defender,4) ) );

		// The start clip is added before the loop, so it plays even when no turn from 0 to 4
		// exists.
		clips.Add( flowClips );
		
		Dictionary< int , List<Turn> > turns = param.hash["turns"] as Dictionary< int , List<Turn> >;
		int skCount = turns.Count;
		
		bool firstSkillShown = false;
		// firstSkillShown is set after the first inner iteration, so only the first skill of the lowest turn
		// that exists (0 to 4) is shown.
		for(int i = 0;i < 5 && !firstSkillShown;i ++){
			if(!turns.ContainsKey(i))continue;
			
			List<Turn> sames = turns[i];
			for(int j=0;j<sames.Count && !firstSkillShown;firstSkillShown=true,j++){
				string skillName = sames[j].getSkillName();
				string effCategory = Singleton<MonsterSkillTableAccessor>.Instance.getEffectCategory( skillName );
				// The effect category is parsed as an integer and padded to four digits, so
				// category "12" gives "Skill_After_D_ActiveEff_0012".
				string sceneName = "Skill_After_"+teireiName+"_ActiveEff_"+string.Format("{0:0000}" ,
																						 int.Parse(effCategory)+0);
				flowClips = new BattleFlowList.Clips("Skill_After_G0001",
					new string[]{
						sceneName , "Skill_After_"+teireiName+"_Name_001"
					});
				
				List<string> list = new List<string>();
				list.Add(skillName);
				// Uses the round-skill texture task with a one-name list for the defender.
				flowClips.addTask( new BattleEventList_RoundSkill.ChangeSkillTexture( defender , list ) );
				clips.Add(flowClips);
				
				flowClips = new BattleFlowList.Clips("Skill_After_"+teireiName+"_ParamEffect",
					new string[]{
						"Skill_After_"+teireiName+"_ParamEffect_WhiteFlash_0001"
					});
				
				//パラメ修正処理
				Dictionary<string,HPManager.Ev> ADIs = param.hash["ADI"] as Dictionary<string,HPManager.Ev>;
				if( ADIs!=null ){
					addPreParamUpDownClipName( info , ref flowClips , ADIs , null );
				}
				
				clips.Add( flowClips );
			}
		}
		
		//期間中類技-End
		flowClips = null;
		//-----------
		flowClips = new BattleFlowList.Clips("Skill_After_"+teireiName+"_End",
			new string[]{
				"Skill_After_"+teireiName+"_End_Fade_0001" , 
				"Skill_After_"+teireiName+"_End_Chara_0001_L" , "Skill_After_"+teireiName+"_End_Chara_0001_R"
				});										
		// When no turn from 0 to 4 exists, only the start clip and this end clip are added.
		clips.Add(flowClips);
	}
	
	//--------------------------------------------------------------------------
	private BattleFlowList.Clips addSkillNames( Info info , ProcMessage.Param param )
	{
		int side = ((target==attacker)?(attacker):(defender));		//0:atk 1:def
		string teireiName = ((side==attacker)?("A"):("D"));

		Dictionary< int , List<Turn> > turns = param.hash["turns"] as Dictionary< int , List<Turn> >;
		// skCount counts every turn key and picks the base animation. Three turns give
		// "Skill_Pre_A0003_01" for the attacker.
		int skCount = turns.Count;
		
		//技転倒シーン
		string aniName = "Skill_Pre_"+teireiName+"000"+skCount.ToString()+"_01";		//_01のみ固定である
		
		//-----------------
		// 技名:カット
		//-----------------
		BattleFlowList.Clips flowClips = new BattleFlowList.Clips( aniName , new string[]{} );
		
		// counter advances only for turns that have entries, so the name slots stay consecutive
		// when turn numbers have gaps.
		int counter = 0;
		for(int i=0; i<5; i++){
			List<string> skrs = new List<string>();
			
			if(!turns.ContainsKey(i))continue;
			List<Turn> trns = turns[i];
			
			for(int j=0; j<trns.Count; j++){
				// For example, turns {0:[x], 2:[y,z]} give Name_001_01 and Effect_001_01 for turn
				// 0. Turn 2 then gives Name_002_01, Name_002_02 and Effect_002_01, with texture
				// tasks for skillOrder 0 and 1 and order 0 and 2.
				flowClips.add( new string[]{ "Skill_Pre_"+teireiName+"_Name_00"+(counter+1).ToString()+"_0"+(j+1).ToString() } );
				skrs.Add(trns[j].getSkillName());
			}
			//同じ技が発動したときカウンタを増やしてはいけない
			if(skrs.Count!=0){
				flowClips.add( new string[]{ "Skill_Pre_"+teireiName+"_Effect_00"+(counter+1).ToString()+"_01" } );
				flowClips.addTask( new ChangeSkillTexture( side , i , counter , skrs ) );
				counter ++;
			}
		}
		
		return flowClips;
	}
	
	//--------------------------------------------------------------------------
	private class ChangeSkillTexture : BattleTask
	{
		
		private int target;
		/// <summary>
		/// Number of name slots handled, capped at 5 even if more names are given.
		/// </summary>
		private int sz;
		private int skillOrder;
		private int order;
		private List<string> skillNames = new List<string>();
		/// <summary>
		/// One flag per name slot, set once that slot's texture request has been made so that a
		/// later call skips it.
		/// </summary>
		private List<bool> attaches = new List<bool>();
		public ChangeSkillTexture( int target , int order , int skillOrder , List<string> skillNames ) : base( "ChangePre-SkillTexture" )
		{
			this.skillNames = skillNames;
			sz = skillNames.Count>5 ? 5 : skillNames.Count;
			this.skillOrder = skillOrder;
			for(int i=0; i<5; i++){
				attaches.Add( false );
			}
			this.order = order;
			this.target = target;
		}
		protected override bool innerExecute()
		{
			BattleDebug.drawLog("Skill Texture Loading Request",0.4f);
			GameObject texManagerObject = GameObject.Find("BattleTextureManager");
			BattleTextureManager btm = (texManagerObject != null) ? texManagerObject.GetComponent<BattleTextureManager>() : null;

			if( btm==null ){
				return true;
			}
			//=======================
			//カード名テクスチャ変更
			//=======================
			for(int i=0; i<sz; i++){
				if( attaches[i] ){
					continue;
				}
				//名前ゾーン取得
				GameObject nameObj = GameObject.Find( "btl_eff_SSkill_Name_00"+(skillOrder*5+1+i).ToString("D2") );
				// Each skillOrder owns five consecutive slots numbered from 1. skillOrder 1 with i
				// 2 gives 1*5+1+2 = 8, so "btl_eff_SSkill_Name_0008" is looked up. A missing
				// object or child returns false, leaving this slot and later ones unflagged.
				if( nameObj==null ){
					return false;
				}
				Transform child = nameObj.transform.FindChild("SSkill_Name_001");
				if( child==null ){
					return false;
				}
				// tgtObj is declared inside the loop, so each callback sets the texture on its own
				// slot's object. The null check covers that object being destroyed before the
				// texture arrives.
				GameObject tgtObj = child.gameObject;
				int j = i;
				attaches[i] = true;
				btm.requestTexture( BattleFixedTables.getSkillCardName( skillNames[j] , "S" ) ,
								delegate(Texture tex){
									if( tgtObj!=null ){
										tgtObj.renderer.material.mainTexture = tex;
									}
								}
				);
			}
	
			BattleLogManager.Target target = ((this.target==attacker)?(BattleLogManager.Target.Attacker):(BattleLogManager.Target.Defender));
			string LR = ((this.target==attacker)?("L"):("R"));
			
			//-----------------------
			//ブルアッパーテクスチャ変更
			//-----------------------
			GameObject buObj = GameObject.Find("SSkill_"+LR+"_chara_00"+(skillOrder+1).ToString());
			// The character object is numbered by skillOrder+1. If it is missing, no request is
			// made and the task still returns true.
			if( buObj!=null ){
				// order, which is the turn index, and the "_3_01" suffix pick the texture through
				// BattleFixedTables.
				btm.requestTexture( BattleFixedTables.getTexChangeGameObjectName( target , order , "_3_01" ) ,
								delegate(Texture tex){
									if( buObj!=null ){
										buObj.renderer.material.mainTexture = tex;
									}
								}
				);
			}
			return true;
		}
	}
}
