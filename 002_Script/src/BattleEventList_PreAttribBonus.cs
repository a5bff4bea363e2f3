/*
 * Handles a run of attribute-bonus messages before a round, then passes control to the tactics
 * handler. create accepts msg_attribbonus_a or msg_attribbonus_d and adds one flash clip carrying
 * any parameter changes. It then advances the iterator and recurses through a fresh instance for
 * the next message. Any other message is handed, unconsumed, to a new BattleEventList_PreTactics,
 * whose result string becomes the result of the whole chain.
 */
using UnityEngine;
using System.Collections.Generic;

using static BattleLogManager;
using static BattleLogManager.Process;
using HashTable = System.Collections.Hashtable;
using ProcMessage = BattleLogManager.Process.ProcMessage;
using Turn = BattleLogManager.Process.PreAttribBonusBlock.Turn;


/// <summary>
/// 進行前属性ボーナス処理をフローリストに登録
/// </summary>
public class BattleEventList_PreAttribBonus : BattleEventListBase
{
	private const int attacker = 0;
	private const int defender = 1;
	
	/// <summary>
	/// Set by create to attacker (0) or defender (1) according to the message's _a or _d suffix.
	/// </summary>
	private int target;		//msg_tactics_xxxのatkかdef
	
	//--------------------------------------------------------------------------
	public BattleEventList_PreAttribBonus()
	{
	}
	
	private string nextTask( MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips )
	{
		BattleEventListBase btl = new BattleEventList_PreAttribBonus();
		return btl.create( it, info, ref clips );
	}
	
	//--------------------------------------------------------------------------
	public override string create( MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips )
	{
		ProcMessage msg = it.get();
		BattleEventListBase nextEvent = null;
		
		if( msg==null ){
			return "error: iterator is null in "+typeof(BattleEventList_PreTactics).Name+".";
		}
		
		if( msg.msg=="msg_attribbonus_a" ){
			target = attacker;
		}else if( msg.msg=="msg_attribbonus_d" ){
			target = defender;
		}else{
			// The iterator is not advanced here, so the tactics handler starts on this same
			// message.
			nextEvent = new BattleEventList_PreTactics();
			return nextEvent.create( it, info, ref clips );
		}
		
		// A bonus message without "param" adds no clips but is still consumed by the it.next()
		// below.
		if( msg.paramMap.ContainsKey("param") ){
			attribBonusEffect( info, ref clips, msg.paramMap["param"] );
		}
		it.next();
		// Each bonus message is handled by a new instance, so target is set again for every
		// message.
		nextEvent = new BattleEventList_PreAttribBonus();
		return nextEvent.create( it, info, ref clips );
	}

	//--------------------------------------------------------------------------
	private void attribBonusEffect( Info info, ref List<BattleFlowList.Clips> clips, ProcMessage.Param param )
	{
		string teireiName = ((target==attacker)?("A"):("D"));
		
		Dictionary< int , List<Turn> > turns = param.hash["turns"] as Dictionary< int , List<Turn> >;
		int skCount = turns.Count;
		
		//-----------
		//Phase2
		//-----------
		BattleFlowList.Clips flowClips = new BattleFlowList.Clips("Compati_Pleyer_0001",
			new string[]{
				"Compati_0001_WhiteFlash_0001"
				});

		//パラメ修正処理
		Dictionary<string,HPManager.Ev> ADIs = param.hash["ADI"] as Dictionary<string,HPManager.Ev>;
		if( ADIs!=null ){
			// Parameter changes are attached to the flash clip through the base helper. When "ADI"
			// is missing or is not that dictionary type, the clip is added with the flash only.
			addPreParamUpDownClipName( info , ref flowClips , ADIs , null );
		}

		clips.Add( flowClips );
	}
	//--------------------------------------------------------------------------
	private class ChangeAttribBonusTexture : BattleTask
	{
		private int order;
		private bool attach;
		private string name = string.Empty;
		
		public ChangeAttribBonusTexture( int target , int order , string name ) : base( "ChangePre-AttribBonus" )
		{
			this.name = name;
			this.order = order;
		}
		protected override bool innerExecute()
		{
			// Returns true on both paths; the texture manager lookup has no further effect here.
			BattleDebug.drawLog("AttribBonus Texture Loading Request",0.4f);
			GameObject texManagerObject = GameObject.Find("BattleTextureManager");
			BattleTextureManager btm = (texManagerObject != null) ? texManagerObject.GetComponent<BattleTextureManager>() : null;
			
			if( btm==null ){
				return true;
			}
			
			return true;
		}
	}
}
