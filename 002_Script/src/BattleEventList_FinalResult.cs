/*
 * Turns the "msg_final_result" message into the closing result clips. create checks the current
 * message and appends the shared result clip. It then appends the attacker-win or attacker-lose
 * clip, chosen by the log manager's battle winner, and advances the enumerator. Outside boss
 * battles, each outcome clip picks a complete-victory effect when all five per-round results
 * favour the winning side, and a plain effect otherwise. Boss battles always use the plain effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleEventList_FinalResult : BattleEventListBase {
	
	private void finalResult(Info info, ref List<BattleFlowList.Clips> clips) {
		// 左カードの表示と戦場に出るか
		BattleFlowList.Clips finalResult = 
			new BattleFlowList.Clips("Result_Pre_0001"	// ゲームオブジェクト対象
				, "Result_Pre_0001_Fade"
				, "Result_Pre_0001_Chara_L"
				, "Result_Pre_0001_Chara_R"
				, "Result_Pre_0001_Card_L_001"
				, "Result_Pre_0001_Card_L_002"
				, "Result_Pre_0001_Card_L_003"
				, "Result_Pre_0001_Card_L_004"
				, "Result_Pre_0001_Card_L_005");
		// The right-hand cards are added only outside boss battles, so a boss result shows the
		// left cards alone.
		if (!info.isBoss) {
			finalResult.add("Result_Pre_0001_Card_R_001"
				, "Result_Pre_0001_Card_R_002"
				, "Result_Pre_0001_Card_R_003"
				, "Result_Pre_0001_Card_R_004"
				, "Result_Pre_0001_Card_R_005");
		}

		clips.Add(finalResult);
	}

	private void attackerWin(Info info, ref List<BattleFlowList.Clips> clips) {
		// 完勝か薄氷か
		BattleFlowList.Clips clip = new BattleFlowList.Clips("Result_Win_A0001"
			, "Result_Win_A_Chara_R"
			, "effect_99_R_0011");

		
		if (!info.isBoss) {
			bool isComplete = true;
			// Checks rounds 0 to 4. The first round the attacker did not win ends the loop, so
			// isComplete stays true only if the attacker won all five rounds.
			for (int i=0; i<5; ++i)
				if (!info.logManager.isAttackerWin(i)) { isComplete = false; break; }

			if (isComplete)
				clip.add("effect_99_L_0012");
			else
				clip.add("effect_99_L_0010");
		}
		else 
			clip.add("effect_99_L_0010");

		clips.Add(clip);
	}

	private void attackerLose(Info info, ref List<BattleFlowList.Clips> clips) {
		BattleFlowList.Clips clip = new BattleFlowList.Clips("Result_Win_D0001"
			, "Result_Win_D_Chara_L"
			, "effect_99_L_0011");

		if (!info.isBoss) {
			bool isComplete = true;
			// Mirror of the attacker check. A single round won by the attacker makes this a
			// non-complete defender victory.
			for (int i=0; i<5; ++i)
				if (info.logManager.isAttackerWin(i)) { isComplete = false; break; }

			if (isComplete)
				clip.add("effect_99_R_0012");
			else
				clip.add("effect_99_R_0010");
		}
		else
			clip.add("effect_99_R_0010");

		clips.Add(clip);
	}

	private void fadeOut(ref List<BattleFlowList.Clips> clips) {
		BattleFlowList.Clips clip = new BattleFlowList.Clips("Battle_End_0001");
		clips.Add(clip);
	}

	/// <summary>
	/// Both error returns leave the enumerator unmoved and add no clips. On success the result and
	/// outcome clips are appended in that order.
	/// </summary>
	public override string create(BattleEventListBase.MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips) {
		BattleLogManager.Process.ProcMessage process = it.get();
		if (process == null) {
			return "error: iterator is null in BattleEventList_FinalResult.";
		}
		else if (process.msg != "msg_final_result") {
			return "error: not msg_final_result in BattleEventList_FinalResult. [" + process.msg + "]";
		}

		finalResult(info, ref clips);

		if (info.logManager.isAttackerBattleWinner())
			attackerWin(info, ref clips);
		else
			attackerLose(info, ref clips);

		// Moves past the final-result message, so the caller continues from the message after it.
		it.next();	// msg_final_resultから次へ行く。

		return "OK";
	}

}
