/*
 * Turns a run of tactics-preparation messages from the battle log into animation clips, one
 * attacker or defender tactics sequence per message, and hands the iterator to the
 * skill-preparation list at the first non-tactics message. create picks the side from the message
 * key and stores it in target. tacticsEffect then reads that side to build three clips: an intro,
 * a body whose tasks swap tactics card and bust-up textures per turn and play a voice, and a
 * finale with stat changes. The two nested tasks run later, find scene objects by name and load
 * textures asynchronously through BattleTextureManager.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// フロー作成 - 戦法準備.
/// </summary>
public class BattleEventList_PreTactics : BattleEventListBase
{
	/// <summary>
	/// Integer forms of the log targets, compared with target and passed to tasks that take an int
	/// side.
	/// </summary>
	private const int attacker = (int)BattleLogManager.Target.Attacker;
	private const int defender = (int)BattleLogManager.Target.Defender;
	/// <summary>
	/// Side of the tactics being built, set by create before tacticsEffect runs; it picks the A/D
	/// clip prefix and is passed to every task the body clip queues.
	/// </summary>
	private int target;
	
	public BattleEventList_PreTactics(){}
	
	/// <summary>
	/// 次の処理を行う.
	/// </summary>
	private string nextTask(MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips)
	{
		BattleEventListBase eventList = new BattleEventList_PreTactics();
		return eventList.create(it, info, ref clips);
	}

	public override string create(MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips)
	{
		// Reads without advancing; the iterator only moves after a tactics message is handled, so
		// a non-tactics message reaches PreSkill still unread.
		BattleLogManager.Process.ProcMessage msg = it.get();
		BattleEventListBase eventList = null;

		if(null == msg)
		{
			return "error: iterator is null in BattleEventList_PreTactics.";
		}
		else if(msg.msg == MsgKeys.msg_tactics_a)
		{
			this.target = attacker;
		}
		else if(msg.msg == MsgKeys.msg_tactics_d)
		{
			this.target = defender;
		}
		else
		{
			// 戦法でない場合、次の項目へ移動.
			eventList = new BattleEventList_PreSkill();
			return eventList.create(it, info, ref clips);
		}

		// 戦法の場合.
		if(msg.paramMap.ContainsKey(MsgKeys.param))
		{
			// A tactics message with no param entry still consumes its message but adds no clips.
			tacticsEffect(info, ref clips, msg.paramMap[MsgKeys.param]);
		}
		
		// Each handled message advances once and recurses through a new instance, so a run of N
		// tactics messages nests N calls before PreSkill takes over.
		it.next();

		// 次の処理へ.
		eventList = new BattleEventList_PreTactics();
		return eventList.create(it, info, ref clips);
	}
	
	/// <summary>
	/// 戦法演出.
	/// </summary>
	private void tacticsEffect(Info info, ref List<BattleFlowList.Clips> clips, BattleLogManager.Process.ProcMessage.Param param)
	{
		string dirName = (this.target == attacker)? "A": "D";
		Dictionary<int,List<BattleLogManager.Process.PreTacticsBlock.Turn>> turns
			= param.hash["turns"] as Dictionary<int,List<BattleLogManager.Process.PreTacticsBlock.Turn>>;
		// turnCnt counts the slot keys of the turns map, not the turns inside each list, and
		// selects the body clip variant.
		int turnCnt = turns.Count;
		
		// ベースイメージ.
		clips.Add(new BattleFlowList.Clips("Tactic_Pre_" + dirName + "_Intro", new string[] {
			"Tactic_Pre_" + dirName + "_Chara_01", "Tactic_Pre_" + dirName + "_Fade_01",
		}));

		// 本体.
		int charaCnt = turnCnt;
		// With 3 slot keys on side A this gives "Tactic_Pre_A_Charas_003" and a first element
		// "Tactic_Pre_A0003_001"; the loop below then appends _002 and _003.
		string charasNm = "Tactic_Pre_" + dirName + "_Charas_00" + charaCnt.ToString("d1");
		string charaNm = "Tactic_Pre_" + dirName + "000" + charaCnt.ToString("d1") + "_001";

		BattleFlowList.Clips clip = new BattleFlowList.Clips(charasNm, new string[]{
			charaNm,
		});

		// 待機時キャラクター.
		for(int loop = 1; loop < charaCnt; loop++)
		{
			clip.add(new string[]{
				"Tactic_Pre_" +dirName + "000" + charaCnt.ToString("d1") + "_00" + (loop + 1).ToString("d1"),
			});
		}

		// 立ち絵切り替え.
		int index = 0;
		// Slots are scanned in fixed key order 0 to 4, so keys outside that range count toward
		// turnCnt but get no texture tasks. index counts only present slots: keys {0, 2} give card
		// positions 0 and 1, and every turn within one slot shares that position.
		for(int i=0; i<5; i++)
		{
			if(false == turns.ContainsKey(i))
			{
				continue;
			}
			
			List<BattleLogManager.Process.PreTacticsBlock.Turn> turnList = turns[i];
			for(int idx=0; idx<turnList.Count; idx++)
			{
				clip.addTask(new ChangeTacticsTexture(target, index, turnList[idx].getTacticsName()));
				// The argument order fills the task's order with the slot key i and its skillOrder
				// with the card position index.
				clip.addTask(new ChangeTacticsBustUpTexture(target, i, index));
			}

			index++;
		}

		// 戦法台詞.
		clip.addTask(new PlayVoice(
				target
			,	4
			,	VoiceTableAccessor.VoiceScene.SkillAndCombo
			,	info.getCurVoiceId(target, 4)
		));

		clips.Add(clip);
		
		// フィナーレ.
		clip = new BattleFlowList.Clips("Tactic_Pre_" + dirName + "_End", new string[]{
			"Tactic_Pre_" + dirName + "_Chara_02",
			"Tactic_Pre_" + dirName + "_White_Flash",
			"Tactic_Pre_" + dirName + "_Fade_02",
		});

		// 強制発動戦法のステータス.
		List<BattleLogManager.Process.StaticParam> staticParamList = new List<BattleLogManager.Process.StaticParam>();
		// Static parameters of every turn are gathered in the same 0-to-4 slot order as the
		// textures, so the icon list follows the card order.
		for(int i=0; i<5; i++)
		{
			if(false == turns.ContainsKey(i))
			{
				continue;
			}
			
			List<BattleLogManager.Process.PreTacticsBlock.Turn> turnList = turns[i];
			for(int idx=0; idx<turnList.Count; idx++)
			{
				List<BattleLogManager.Process.StaticParam> staticParams = turnList[idx].getStaticParamList();
				for(int staticIndex=0; staticIndex<staticParams.Count; staticIndex++)
				{
					staticParamList.Add(staticParams[staticIndex]);
				}
			}
		}

		// ステータス増減.
		Dictionary<string, BattleLogManager.Process.HPManager.Ev> adi = param.hash["ADI"] as Dictionary<string, BattleLogManager.Process.HPManager.Ev>;
		// If the ADI entry is missing or of another type, as yields null and the finale gets no
		// stat or icon tasks, yet it is still added below.
		if(null != adi)
		{
			// The base method calls back with a side and a clip, and the callback adds the icon
			// task with the list collected above.
			this.addPreParamUpDownClipName(info, ref clip, adi, ((int target, BattleFlowList.Clips c) => {
				c.addTask(new ShowStaticParamIcon(target, staticParamList));
			}));
		}

		clips.Add(clip);
	}

	/// <summary>
	/// 戦法攻撃時の立ち絵切り替え.
	/// 撤退用に即終了する.
	/// </summary>
	private class ChangeTacticsBustUpTexture : BattleTask
	{
		/// <summary>
		/// Side as an int, compared with attacker to choose the L or R object and the texture's
		/// target.
		/// </summary>
		private int target;
		private int skillOrder;		// [0-2]、スキルスロットごとの順番.
		private int order;			// [0-4]、全体での順番. 戦法撤退の場合は必要ない.

		public ChangeTacticsBustUpTexture(int target, int order, int skillOrder) : base("ChangeTacticsBustUpTexture")
		{
			this.skillOrder = skillOrder;
			this.order = order;
			this.target = target;
		}

		protected override bool innerExecute()
		{
			BattleDebug.drawLog("Skill Texture Loading Request", 0.4f);
			
			// Without a texture manager the task reports done and changes nothing.
			GameObject texManagerObject = GameObject.Find("BattleTextureManager");
			BattleTextureManager manager = (texManagerObject != null) ? texManagerObject.GetComponent<BattleTextureManager>() : null;
			if(manager == null)
			{
				return true;
			}
			
			BattleLogManager.Target currentTarget =
				(target == attacker)? BattleLogManager.Target.Attacker: BattleLogManager.Target.Defender;
			string appendName = (target == attacker)? "L": "R";

			// スキル演出で用いている立ち絵オブジェクト名称.
			GameObject buObj = GameObject.Find("SSkill_" + appendName + "_chara_00" + (skillOrder + 1)); 
			// The object name uses skillOrder plus one, so skillOrder 0 on the attacker side
			// targets "SSkill_L_chara_001"; if it is absent no texture is requested.
			if(null != buObj)
			{
				manager.requestTexture(
					BattleFixedTables.getTexChangeGameObjectName(currentTarget, order, "_3_01")
				,	delegate(Texture tex) {
						// The texture arrives later, so the object is checked again; Unity's null
						// test also catches an object destroyed in the meantime.
						if(null != buObj)
						{
							buObj.renderer.material.mainTexture = tex;
						}
					}
				);
			}

			return true;
		}
	}

	/// <summary>
	/// 戦法カードのテクスチャを変更する.
	/// </summary>
	private class ChangeTacticsTexture : BattleTask
	{
		private int tacticsOrder;	// [0-2]
		private bool attach;		// 上側のPlaneかどうか.
		private string tacticsName = string.Empty;

		public ChangeTacticsTexture(int target, int tacticsOrder, string tacticsName) : base("ChangePre-Tactics")
		{
			this.tacticsName = tacticsName;
			this.tacticsOrder = tacticsOrder;
		}
		
		protected override bool innerExecute()
		{
			BattleDebug.drawLog("Tactics Texture Loading Request", 0.4f);
			
			GameObject texManagerObject = GameObject.Find("BattleTextureManager");
			BattleTextureManager manager = (texManagerObject != null) ? texManagerObject.GetComponent<BattleTextureManager>() : null;
			if(manager == null)
			{
				return true;
			}
			
			// tacticsOrder 0 looks up "btl_eff_Tactic_Card_0001"; a missing card or name child
			// returns false, while a missing manager returns true.
			GameObject card = GameObject.Find("btl_eff_Tactic_Card_000" + (tacticsOrder + 1).ToString("D1"));
			if(null == card)
			{
				return false;
			}
			
			Transform name = card.transform.FindChild("btl_eff_Tactic_Name_001");
			if(null == name)
			{
				return false;
			}
			
			GameObject nameObj = name.gameObject;

			// 戦法テクスチャを変更.
			manager.requestTexture(
				BattleFixedTables.getTacticsCardName(this.tacticsName)
			,	delegate(Texture tex)
				{
					if(nameObj != null)
					{
						nameObj.renderer.material.mainTexture = tex;
					}
				}
			);
			return true;
		}
	}
}
