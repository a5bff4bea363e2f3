/*
 * Turns a round-tactics battle message into animation clips for the battle flow. create reads the
 * current message, picks the attacking or defending side from its name, and passes the "turns"
 * parameter to roundTacticsEffect. That method appends a start clip, an effect-emission clip and
 * an end clip whose names carry the side letter. The alreadyStartEffect flag on the shared Info
 * chooses between the full opening and only the card clip, and tasks for the name texture, voice
 * and parameter display ride on the clips.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleEventList_RoundTactics : BattleEventListBase
{
	private const int attacker = 0;
	private const int defender = 1;

	/// <summary>
	/// Set by each create call and read by every helper for side letters and indices, so the
	/// helpers are only meaningful after create has matched a message.
	/// </summary>
	private int target;	// BattleDefineで定義されているAttacker(攻撃側:0), Defender(防御側:1)が入ります
	
	public BattleEventList_RoundTactics()
	{
	}

	public override string create( MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips )
	{
		// 戦闘計算情報メッセージを取得
		var msg = it.get();
		// A null message returns a warning string and leaves the iterator where it is.
		if (msg == null)
		{
			string str = "error: iterator is null in BattleEventList_RoundTactics.";
			BattleDebug.LogWarning(str, debugId);
			return str;
		}

		// The "_a" message makes the attacker the target and the "_d" message the defender; any
		// other name returns without building clips or advancing the iterator.
		if (msg.msg == "msg_round_tactics_a")
		{
			target = attacker;
		}
		else if (msg.msg == "msg_round_tactics_d")
		{
			target = defender;
		}
		else
		{
			// 処理対象の戦闘計算情報メッセージではない。正常処理
			string str = "ok: no tactics, skipped" ;
			BattleDebug.Log( str, debugId );
			return str;
		}

		// 作戦キーの親キー "person" の取得(エラーチェック用)
		if ( msg.paramMap.ContainsKey("person") == true )
		{
			var person = msg.paramMap["person"];
			// A "person" key that is present but null stops here with "OK ?", without setting the
			// start flag or advancing the iterator.
			if (person == null)
			{
				BattleDebug.LogWarning("Round-Skill is exist, but target persons data is not found.", debugId);
				return "OK ?";
			}
		}

		// 作戦キーの下にぶら下がる作戦一覧リストを取得
		if ( msg.paramMap.ContainsKey("turns") == true )
		{
			var turns = msg.paramMap[ "turns" ];
			roundTacticsEffect( info, ref clips, turns );
		}

		// Set only after roundTacticsEffect has read it, so the first message using this Info gets
		// the full opening and later ones only the card clip; it is set even when no "turns" key
		// existed.
		info.alreadyStartEffect = true;

		// カーソルを次のメッセージに進めて正常終了を返します
		msg = it.next();
		return "OK";
	}

	/// <summary>
	/// Appends three clips in order (start, emission, end) and uses only the first turn of the
	/// list.
	/// </summary>
	private void roundTacticsEffect( Info info, ref List<BattleFlowList.Clips> clips, BattleLogManager.Process.ProcMessage.Param turnsParam )
	{
		string tgt = target == attacker ? "A" : "D";

		// 新方式(今回使ってる方)
		var turns = turnsParam.hash["turns"] as List<BattleLogManager.Process.RoundTacticsBlock.Turn>;
		// An empty turn list adds no clips at all.
		if (turns.Count == 0)
		{
			return;
		}
		var turn = turns[0];

		// Effect
		string effectName = turn.getTacticsName();	// 帰ってくるのはテーブルの「EquipmentID」
		string effect = "1";
		// The tactics name is mapped to an effect category string, which must parse as an integer
		// further down.
		effect = Singleton<TacticsTableAccessor>.Instance.getEffectCategory( effectName );

		// 初回のみ発生するイベント
		BattleFlowList.Clips startClip = null;
		// The first tactics for this Info plays the full side-specific opening, plus troop clips
		// outside boss battles.
		if( info.alreadyStartEffect == true ){
			startClip = new BattleFlowList.Clips( "Tactic_After_" + tgt + "_Card_0001" );
		}
		else{
			startClip = new BattleFlowList.Clips( "Tactic_After_" + tgt + "_Start",
				"Skill_After_" + tgt + "_Start_Chara_0001_L",
				"Skill_After_" + tgt + "_Start_Chara_0001_R",
				"Skill_After_" + tgt + "_Start_Fade_0001",
				"Skill_After_" + tgt + "_Start_Fade_0001",
				"Tactic_After_" + tgt + "_Card_0001"
			);
			if (!info.isBoss) addHeikaStart( info, ref startClip );
		}

		// 作戦名(画像名)変更
		addTacticsNames( info, turn, ref startClip );

		// セリフを追加
		startClip.addTask(new BattleEventListBase.PlayVoice(target, info.round, VoiceTableAccessor.VoiceScene.SkillAndCombo, info.getCurVoiceId(target, info.round)));

		// The clip is added only after its name-texture and voice tasks are attached; the voice
		// uses the side's current voice id for this round.
		clips.Add( startClip );

		// Category "12" becomes "Tactic_After_A_EffectEmit_0012"; a non-numeric category makes
		// int.Parse throw a FormatException.
		string effectTime = "Tactic_After_" + tgt + "_EffectEmit_" + string.Format( "{0:0000}", int.Parse(effect) );

		clips.Add( new BattleFlowList.Clips( "Tactic_After_" + tgt + "0001", effectTime ) );

		// 最終のみ発生するイベント
		BattleFlowList.Clips endClip = null;
		// effectEnd chooses the full closing sequence (fades, characters, flash, and troop clips
		// outside boss battles); otherwise only the bare end clip is used.
		if( info.effectEnd == true ){
			endClip = new BattleFlowList.Clips( "Tactic_After_" + tgt + "_End",
				"Tactic_After_" + tgt + "_End_Fade_0001",
				"Tactic_After_" + tgt + "_End_Chara_0001_L",
				"Tactic_After_" + tgt + "_End_Chara_0001_R",
				"Tactic_After_" + tgt + "_End_WhiteFlash_0001"
			);
			if (!info.isBoss) addHeikaEnd(info, ref endClip);
		}
		else{
			endClip = new BattleFlowList.Clips( "Tactic_After_" + tgt + "_End" );
		}

		// (微調整)パラメータ上下クリップの中に、武将ParamのText変更Taskが予め入っています
		var param = turn.getParamDict();
		// Parameter up/down clips come from the turn's parameter dictionary, and the callback adds
		// a task showing the turn's static parameter icons for the side passed in as tgt_.
		addParamUpDownClipName(info, ref endClip, param, (tgt_, c) =>
			{
				c.addTask(new ShowStaticParamIcon(tgt_, turn.getStaticParamList()));
			}
		);

		clips.Add( endClip );
	}

	/// <summary>
	/// Adds a troop clip for each side whose character is valid this round, with the right-hand one
	/// never added for bosses. The troop number follows "00", so attackerTroop 2 gives
	/// "Skill_After_A_Start_Heishi_002_L".
	/// </summary>
	private void addHeikaStart( Info info, ref BattleFlowList.Clips clip )
	{
		string tgt = target == attacker ? "A" : "D";
		string left  = "Skill_After_" + tgt + "_Start_Heishi_00" + info.attackerTroop +  "_L";
		string right = "Skill_After_" + tgt + "_Start_Heishi_00" + info.defenderTroop +  "_R";
		if( info.logManager.isValidateCharacter( 0, info.round ) ){
			clip.add( left );
		}
		if( info.isBoss==false && info.logManager.isValidateCharacter( 1, info.round ) ){
			clip.add( right );
		}
	}

	private void addHeikaEnd( Info info, ref BattleFlowList.Clips clip )
	{
		string tgt = target == attacker ? "A" : "D";
		string left  = "Skill_After_" + tgt + "_End_Heishi_00" + info.attackerTroop +  "_L";
		string right = "Skill_After_" + tgt + "_End_Heishi_00" + info.defenderTroop +  "_R";
		if( info.logManager.isValidateCharacter( 0, info.round ) ){
			clip.add( left );
		}
		if( info.isBoss==false && info.logManager.isValidateCharacter( 1, info.round ) ){
			clip.add( right );
		}
	}

	// 作戦名テクスチャを作戦実行時に張り付けるタスクをクリップに追加
	private void addTacticsNames( Info info, BattleLogManager.Process.RoundTacticsBlock.Turn turn, ref BattleFlowList.Clips clip )
	{
		// Side 0 is the attacker and 1 the defender; the list holds only the turn's tactics name,
		// the single entry the texture task reads.
		int side = target == attacker ? 0 : 1;
		var list = new List<string>();
		list.Add(turn.getTacticsName());

		clip.addTask( new ChangeTacticsTexture( side, list ) );
	}

	// 作戦名テクスチャを作戦実行時に張り付けるタスクをクリップに追加
	private void addTacticsNames_Old( Info info, BattleLogManager.Process.ProcMessage.Param change, ref BattleFlowList.Clips clip )
	{
		int side = target == attacker ? 0 : 1;
		var list = change.hash["ids"] as List<string>;
		if (list != null)
		{
			clip.addTask(new ChangeTacticsTexture(side, list));
		}
	}

	/// <summary>
	/// For each non-null side, every nonzero delta adds an up or down clip by sign and two value
	/// tasks: the delta under the side's label and the resulting stat under BushoParam. For
	/// example, a left defAtk of -5 adds "Param_Change_L_ATK_Down_001", "L_ATK_DEF_DW" with -5, and
	/// "L_B_ATK" with p.atk.
	/// </summary>
	private void addParamUpDownClipName( ref BattleFlowList.Clips clip, BattleLogManager.Process.ChangeParam param_a, BattleLogManager.Process.ChangeParam param_d )
	{
		// 左側(自軍側)
		if( param_a != null ){
			var p = (BattleLogManager.Process.ChangeParam) param_a;
			if( p.defAtk != 0 ){
				clip.add( p.defAtk > 0 ? "Param_Change_L_ATK_UP_001" : "Param_Change_L_ATK_Down_001" );
				clip.addTask( new ChangeValue( ChangeValue.Target.Other, p.defAtk>0 ? "L_ATK_DEF_UP" : "L_ATK_DEF_DW", p.defAtk, true ) );
				clip.addTask( new ChangeValue( ChangeValue.Target.BushoParam, "L_B_ATK", p.atk, false  ) );
			}
			if( p.defDef != 0 ){
				clip.add( p.defDef > 0 ? "Param_Change_L_DEF_UP_001" : "Param_Change_L_DEF_Down_001" );
				clip.addTask( new ChangeValue( ChangeValue.Target.Other, p.defDef>0 ? "L_DEF_DEF_UP" : "L_DEF_DEF_DW", p.defDef, true ) );
				clip.addTask( new ChangeValue( ChangeValue.Target.BushoParam, "L_B_DEF", p.def, false  ) );
			}
			if( p.defIntel != 0 ){
				clip.add( p.defIntel > 0 ? "Param_Change_L_INT_UP_001" : "Param_Change_L_INT_Down_001" );
				clip.addTask( new ChangeValue( ChangeValue.Target.Other, p.defIntel>0 ? "L_INT_DEF_UP" : "L_INT_DEF_DW", p.defIntel, true ) );
				clip.addTask( new ChangeValue( ChangeValue.Target.BushoParam, "L_B_INT", p.intel, false  ) );
			}
		}

		if( param_d != null ){
			var p = (BattleLogManager.Process.ChangeParam) param_d;
			if( p.defAtk != 0 ){
				clip.add( p.defAtk > 0 ? "Param_Change_R_ATK_UP_001" : "Param_Change_R_ATK_Down_001" );
				clip.addTask( new ChangeValue( ChangeValue.Target.Other, p.defAtk>0 ? "R_ATK_DEF_UP" : "R_ATK_DEF_DW", p.defAtk, true ) );
				clip.addTask( new ChangeValue( ChangeValue.Target.BushoParam, "R_B_ATK", p.atk, false  ) );
			}
			if( p.defDef != 0 ){
				clip.add( p.defDef > 0 ? "Param_Change_R_DEF_UP_001" : "Param_Change_R_DEF_Down_001" );
				clip.addTask( new ChangeValue( ChangeValue.Target.Other, p.defDef>0 ? "R_DEF_DEF_UP" : "R_DEF_DEF_DW", p.defDef, true ) );
				clip.addTask( new ChangeValue( ChangeValue.Target.BushoParam, "R_B_DEF", p.def, false  ) );
			}
			if( p.defIntel != 0 ){
				clip.add( p.defIntel > 0 ? "Param_Change_R_INT_UP_001" : "Param_Change_R_INT_Down_001" );
				clip.addTask( new ChangeValue( ChangeValue.Target.Other, p.defIntel>0 ? "R_INT_DEF_UP" : "R_INT_DEF_DW", p.defIntel, true ) );
				clip.addTask( new ChangeValue( ChangeValue.Target.BushoParam, "R_B_INT", p.intel, false  ) );
			}
		}
	}

	/// <summary>
	/// Requests the card-name texture for the first listed tactics name and puts it on the name
	/// object under the tactics card.
	/// </summary>
	private class ChangeTacticsTexture : BattleTask
	{
		public ChangeTacticsTexture( int target, List<string> tacticsNames ) : base( "ChangeTacticsTexture")
		{
			names = tacticsNames;
		}

		protected override bool innerExecute()
		{
			BattleDebug.drawLog("Tactics Texture Loading Request", 0.4f);

			// GameObject.Find returns null when the object is absent, and bt is then left null
			// for the check below.
			var manager = GameObject.Find("BattleTextureManager");
			BattleTextureManager bt =  manager != null ? manager.GetComponent<BattleTextureManager>() : null;

			if (bt == null)	// テクスチャ読み込みが無理だったらとにかく先に進んじゃう
			{
				return true;
			}
			var card = GameObject.Find("btl_eff_Tactic_Card_0001");
			// A missing card or name object returns false, whereas a missing texture manager
			// returns true.
			if (card == null)
			{
				return false;
			}

			var nameTransform = card.transform.FindChild("btl_eff_Tactic_Name_001");
			if (nameTransform == null)
			{
				return false;
			}

			GameObject tgtObj = nameTransform.gameObject;
			// The texture arrives later through a callback, so the captured object is checked
			// again there; Unity's null comparison also reports objects destroyed meanwhile.
			bt.requestTexture(BattleFixedTables.getTacticsCardName(names[0]), (Texture tex) => // 作戦名＋登場回数のテクスチャのみ取得して張り付ける
			{
				if (tgtObj != null)
				{
					tgtObj.renderer.material.mainTexture = tex ;
				}
			}
			);
			return true;
		}

		private List<string> names = new List<string>(); // 「 攻撃<br>倍増！ 」とか
	}
}
