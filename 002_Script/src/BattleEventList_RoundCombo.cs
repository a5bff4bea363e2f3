/*
 * A battle event list whose create adds no clips, leaves the iterator where it is and returns
 * "OK".
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleEventList_RoundCombo : BattleEventListBase{
	
	
	public BattleEventList_RoundCombo(){ }

	public override string create(MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips){
		return "OK";
	}

}
