/*
 * Starts building a battle's clip list by passing the message enumerator, info and clip list
 * straight to a new intro event list and returning its status.
 */
using UnityEngine;
using System.Collections.Generic;

//----------------------------------------------
//	入口
//----------------------------------------------
public class BattleEventListEntry : BattleEventListBase {
	public override string create(BattleEventListBase.MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips) {
		BattleEventListBase intro = new BattleEventList_Intro();
		return intro.create(it, info, ref clips);
	}
}
