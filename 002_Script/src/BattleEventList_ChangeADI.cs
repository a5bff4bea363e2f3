/*
 * Looks up the "change" parameter of a process message and writes one debug log line per string in
 * it. It adds no clips and returns a status string.
 */
using UnityEngine;

//----------------------------------------------
//		B98	攻撃側 ⇒ 攻撃側
//----------------------------------------------
public class BattleEventList_ChangeADI : MonoBehaviour {

	public string create(BattleFlowList.Clips attachClip, BattleLogManager.Process.ProcMessage param, BattleEventListBase.Info info) {
		if (!param.paramMap.ContainsKey("change")) {
			return "No parameter change.";
		}

		BattleLogManager.Process.ProcMessage.Param targetParam = param.paramMap["change"];
		for (int i=0; i<targetParam.strList.Count; ++i) {
			BattleDebug.Log("Wao! [" + i + "]");
		}

		return "OK";
	}
}
