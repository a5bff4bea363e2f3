/*
 * Adds hidden-power effect clips when the current message is a hidden-power message for the
 * attacker or the defender. Any other message returns an "ok" status without adding clips or
 * advancing the enumerator. On a match, it first queues a task clip that creates the hidden-power
 * background if none is present. It then queues the cross effect and end clips, sets
 * info.alreadyStartEffect and advances. The info flags alreadyStartEffect and effectEnd decide
 * whether the full or reduced clip sets are used.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleEventList_HiddenPower : BattleEventListBase {

	private const int attacker = 0;		// 攻撃側
	private const int defender = 1;		// 防御側
	/// <summary>
	/// Set by create from the message, before roundHiddenPowerEffect reads it to pick the side.
	/// </summary>
	private int target;

	public override string create(MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips) {
		BattleLogManager.Process.ProcMessage process = it.get();
		if (process == null) {
			string errorMessage = "error: iterator is null in BattleEventList_HiddenPower.";
			BattleDebug.LogWarning(errorMessage, debugId);
			return errorMessage;
		}

		if (process.msg == "msg_round_hidden_power_a") {
			target = attacker;
		}
		else if (process.msg == "msg_round_hidden_power_d") {
			target = defender;
		}
		else {
			// The enumerator stays on this message, so the caller can pass it to another handler.
			string message = "ok: no hiddenPower, skipped";
			BattleDebug.Log(message, debugId);
			return message;
		}
		
		BattleFlowList.Clips createBG = new BattleFlowList.Clips("__CreateHiddenBG__");
		createBG.addTask(new CreateHiddenBG());
		clips.Add(createBG);

		// 計略横断演出
		roundHiddenPowerEffect(info, ref clips);
		// Set after the clips are queued, so later hidden-power events with the same info get only
		// the effect clip.
		info.alreadyStartEffect = true;

		// 次へ
		process = it.next();

		return "OK";
	}
	
	private void roundHiddenPowerEffect(Info info, ref List<BattleFlowList.Clips> clips) {
		
		// The side letter "A" or "D" is inserted into every start and end clip name.
		string order = target == attacker ? "A" : "D";
		string bit = "1";
		
		string mainBg = "HiddenPower_After_A0001";
		string effect = "HiddenPower_After_A_EffectEmit_0001";
		if ("D" == order) {
			mainBg = "HiddenPower_After_D0002";
			effect = "HiddenPower_After_D_EffectEmit_0002";
		}
		
		BattleFlowList.Clips crossskill = null;
		// Once an effect has started, only the emit effect is queued. Otherwise the background,
		// both characters and the start fade come with it.
		if (info.alreadyStartEffect) {
			crossskill = new BattleFlowList.Clips(effect);
		}
		else {
			crossskill = new BattleFlowList.Clips(mainBg
			                                      , "Skill_After_" + order + "_Start_Chara_0001_L"
			                                      , "Skill_After_" + order + "_Start_Chara_0001_R"
			                                      , "Skill_After_" + order + "_Start_Fade_0001"
			                                      , effect);
		}
		clips.Add(crossskill);
		
		BattleFlowList.Clips crossSkillEnd = null;
		// When info.effectEnd is set, the end clip carries the fade, both characters and the white
		// flash; otherwise the end clip is queued alone.
		if (info.effectEnd) {
			crossSkillEnd = new BattleFlowList.Clips("Tactic_After_" + order + "_End"
			                                         , "Tactic_After_" + order + "_End_Fade_0001"
			                                         , "Tactic_After_" + order + "_End_Chara_0001_L"
			                                         , "Tactic_After_" + order + "_End_Chara_0001_R"
			                                         , "Tactic_After_" + order + "_End_WhiteFlash_0001");
		}
		else {
			crossSkillEnd = new BattleFlowList.Clips("Tactic_After_" + order + "_End");
		}
		clips.Add(crossSkillEnd);
	}

	private class CreateHiddenBG : BattleTask {

		public CreateHiddenBG() : base("CreateHiddenBG") {}

		protected override bool innerExecute() {
			// Unity names instantiated copies with "(Clone)", so the background is created only
			// when no earlier copy remains in the scene. The task finishes in one call either way.
			GameObject hiddenPowerBack = GameObject.Find("btl_Back_HiddenPower(Clone)");
			if (null == hiddenPowerBack) {
				GameObject.Instantiate(SceneResources.load<GameObject>("btl_Back_HiddenPower"));
			}
			return true;
		}
	}

}
