/*
 * Copies the opening attack, defence and intelligence values of both sides from the current
 * message into the scene's BattleParameters component, so the on-screen parameters can start from
 * them. No clips are added, and the message is consumed with a single it.next().
 */
using UnityEngine;
using System.Collections;

using static BattleLogManager;
using static BattleLogManager.Process;
using HashTable = System.Collections.Hashtable;
using ProcMessage = BattleLogManager.Process.ProcMessage;

/// <summary>
/// 各マネージャの初期化イベント
/// </summary>
public class BattleEventList_PreRound_Initialize : BattleEventListBase
{
	//--------------------------------------------------------------------------
	public BattleEventList_PreRound_Initialize()
	{
	}
	
	//--------------------------------------------------------------------------
	public override string create( MsgEnumerator it, Info info, ref System.Collections.Generic.List<BattleFlowList.Clips> clips )
	{
		GameObject paramObj = GameObject.Find("BattleParameters");
		BattleParameters paramManager = paramObj.GetComponent<BattleParameters>();

		// The Target values are cast to int so they can be passed to the set methods as the side
		// index.
		int offence = (int)BattleLogManager.Target.Attacker;
		int defence = (int)BattleLogManager.Target.Defender;

		//データを展開して、画面上のパラメータを初期化できるようにしておく
		ProcMessage msg = it.get();
		
		// Each list is copied index by index up to its own length. Lists of different lengths are
		// each copied in full, and an empty list sets nothing.
		for(int i=0; i< msg.paramMap["atk_a"].longList.Count; i++) paramManager.setAtk(offence, i, msg.paramMap["atk_a"].longList[i]);
		for(int i=0; i< msg.paramMap["atk_d"].longList.Count; i++) paramManager.setAtk(defence,  i, msg.paramMap["atk_d"].longList[i]);
		for(int i=0; i< msg.paramMap["def_a"].longList.Count; i++) paramManager.setDef(offence, i, msg.paramMap["def_a"].longList[i]);
		for(int i=0; i< msg.paramMap["def_d"].longList.Count; i++) paramManager.setDef(defence,  i, msg.paramMap["def_d"].longList[i]);
		
		for(int i=0; i< msg.paramMap["intel_a"].longList.Count; i++) paramManager.setIntel(offence, i, msg.paramMap["intel_a"].longList[i]);
		for(int i=0; i< msg.paramMap["intel_d"].longList.Count; i++) paramManager.setIntel(defence,  i, msg.paramMap["intel_d"].longList[i]);
		
		it.next();   // ひとつ終わった、という動作をさせる
		
		return "OK";
	}
}
