/*
 * Builds the clip sequence for one battle round, starting at a round-begin message and ending
 * after the round's result, then continues into the next round or the final result through a new
 * list. create records round data in the shared Info object and queues texture and name-plate
 * swaps, an optional round-start clip and a slide-in clip. It then dispatches each in-round
 * message through roundFactory to sub-lists or small handlers that advance the shared iterator.
 * The nested tasks run later against scene objects: BustUpTextureChange loads portraits
 * asynchronously and uses numbers from a right-of-use manager to decide whether a loaded texture
 * is still applied, and DestroyHiddenBG removes the hidden-power background.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// フロー作成 - 1stラウンド目 ( 武勇戦。そして武勇戦まで).
/// </summary>
public class BattleEventList_Round : BattleEventListBase
{
	/// <summary>
	/// ラウンド内フロー-デリゲート.
	/// </summary>
	private delegate void Round(MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips);
	private int turn;
	/// <summary>
	/// Round slot read from the round-begin message; it indexes the A-E letters, the effect names
	/// and the per-side character checks, so it is expected to lie in 0 to 4.
	/// </summary>
	private int order;
	/// <summary>
	/// Slot used for the attacker's bust-up; in boss battles it comes from the message's order
	/// field, otherwise it equals order.
	/// </summary>
	private int cardOrder; // ボスなら5時のカードを出す
	
	// イベント連想配列.
	private Dictionary<string, Round> roundFactory = new Dictionary<string, Round>();

	public BattleEventList_Round()
	{
		// The map is filled per instance, so each new Round list built for a following round has
		// its own complete dispatch table.
		createRoundMap();
	}
	
	public override string create(MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips)
	{
		// Reads without advancing; the round-begin message is consumed only by the it.next() after
		// the opening clips are built.
		BattleLogManager.Process.ProcMessage msg = it.get();
		if(null == msg)
		{
			string str = "error: iterator is null in BattleEventList_Round.";
			BattleDebug.LogWarning(str, debugId);
			return str;
		}

		if(msg.msg != MsgKeys.msg_round_begin)
		{
			string str = "error: not msg_initialize in BattleEventList_Round. [" + msg.msg + "]";
			BattleDebug.LogWarning(str, debugId);
			return str;
		}
		
		// ラウンド.
		info.isRound = true;
		// roundId comes straight from the round param; the isSeparateRound checks below use
		// roundId - 1.
		info.roundId = (int)msg.paramMap[MsgKeys.round].hash[MsgKeys.roundId];
		info.genmaSkill = false;

		order = getInt(msg, MsgKeys.round, 0);
		
		info.round = order;
		
		if(info.isBoss)
		{
			cardOrder = (int)msg.paramMap[MsgKeys.round].hash[MsgKeys.order];
		}else{
			cardOrder = order;
		}

		// NoBattleの判定.
		info.noBattle = false;
		// A non-boss round with no valid character on either side at this slot is marked noBattle
		// and gets the card-only slide-in.
		if(false == info.isBoss
		&& false == info.logManager.isValidateCharacter((int)BattleLogManager.Target.Attacker, order)
		&& false == info.logManager.isValidateCharacter((int)BattleLogManager.Target.Defender, order))
		{
			info.noBattle = true;
		}

		// textureの切り替え.
		changeTexture(info, ref clips);
		
		// The round-start clip, which also applies round stats, is skipped after an overkill;
		// slideInPersons applies the stats in that case instead.
		if(false == info.overkill
		&& false == info.hadSetupOverKill
		&& true == info.logManager.isSeparateRound(info.roundId - 1))
		{
			// ラウンド開始.
			roundStart(msg, info, ref clips);
		}
		
		if(false == info.noBattle)
		{
			// 人物スライドイン.
			slideInPersons(msg, info, ref clips);
		}
		else // noBattle?
		{
			// bossの人物スライドイン無し.
			noBattleSlideInPersons(msg, info, ref clips);
		}

		// ラウンド内の項目処理.
		msg = it.next();
		if(null == msg)
		{
			string str = "error: not found next message in BattleEventList_Intro.";
			BattleDebug.LogWarning(str, debugId);
			return str;
		}

		// The loop re-reads it.get() after each handler, so every handler must move the iterator
		// past its message or it would be dispatched again; a key missing from roundFactory leaves
		// the loop early.
		for( ; null != msg && MsgKeys.msg_round_end != msg.msg; msg = it.get())
		{
			if(false == roundFactory.ContainsKey(msg.msg))
			{
				// 勝ち負けの判定メッセージへ.
				break;
			}

			// Looks ahead to the next non-step message; when it is the effect-end message,
			// effectEnd is set before the current handler runs.
			BattleLogManager.Process.ProcMessage stepMsg = it.getNextNotStep();
			if(MsgKeys.msg_round_eff_end == stepMsg.msg)
			{
				info.effectEnd = true;
			}

			// 次のイベントを実行.
			roundFactory[msg.msg](it, info, ref clips);
		}
		
		// Reached by either round_end or a message no handler knows; only round_end continues to
		// the result display.
		if(msg.msg != MsgKeys.msg_round_end)
		{
			string str = "error: unknown next message [" + msg.msg + "] after round events in BattleEventList_Round.";
			BattleDebug.LogWarning(str, debugId);
			return str;
		}

		// 勝ち負け表示.
		BattleEventListBase eventList = null;
		if(info.isBoss)
		{
			eventList = new BattleEventList_RoundBattleRes(order);
		}
		else
		{
			eventList = new BattleEventList_OXBattleRes(order);
		}
		
		// The result list consumes messages from the same iterator; its return string is not
		// checked here.
		eventList.create(it, info, ref clips);
		
		// 亀裂を解除
		BattleFlowList.Clips clip = new BattleFlowList.Clips("__DestroyHiddenBG__", new string[]{});
		// Queued after the result clips so the hidden-power background is removed after the round
		// result.
		clip.addTask(new DestroyHiddenBG());
		clips.Add(clip);


		// Peeks without consuming, so the chosen list starts on this message; an exhausted
		// iterator ends the whole flow with "OK".
		msg = it.get(); // 1個先読み見て次々変更.
		if(null == msg)
		{
			return "OK";
		}

		if(msg.msg == MsgKeys.msg_round_begin)
		{
			// 次のラウンドへ.
			eventList = new BattleEventList_Round();
		}
		else if(msg.msg == MsgKeys.msg_final_result)
		{
			// 終了.
			eventList = new BattleEventList_FinalResult();
		}
		else
		{
			string str = "error: unknown next message [" + msg.msg + "] after round events.";
			BattleDebug.LogWarning(str, debugId);
			return str;
		}

		// Each following round recurses through a new instance, so call depth grows by one per
		// round.
		return eventList.create(it, info, ref clips);
	}

	/// <summary>
	/// 武将の能力を変更する.
	/// </summary>
	private void changeRoundParams(BattleLogManager.Process.ProcMessage msg, Info info, ref BattleFlowList.Clips clip)
	{
		// アルファベットとIndex対応.
		string[] rndNames = new string[]{"A", "B", "C", "D", "E"};
		
		// 左側のステータス変更.
		if(msg.paramMap.ContainsKey(MsgKeys.round))
		{
			// Left side: the attacker Ev from the round param queues attack, defense and
			// intellect, the initial attribute, the round letter and the grade for slot order;
			// order 2 yields letter "C".
			BattleLogManager.Process.HPManager.Ev ev = msg.paramMap[MsgKeys.round].hash[MsgKeys.attacker] as BattleLogManager.Process.HPManager.Ev;
			if(null != ev)
			{
				clip.addTask(new ChangeValue(ChangeValue.Target.BushoParam, "L_B_ATK", ev.atk, false));
				clip.addTask(new ChangeValue(ChangeValue.Target.BushoParam, "L_B_DEF", ev.def, false));
				clip.addTask(new ChangeValue(ChangeValue.Target.BushoParam, "L_B_INT", ev.intel, false));
				clip.addTask(new SetAttribute("L_B_SP", info.logManager.getAttributeInitial(
					(int)BattleLogManager.Target.Attacker, order)));
				clip.addTask(new ChangeValue("L_B_RND", rndNames[order], false));
				clip.addTask(new SetGrade("L_B_GRD", info.logManager.getGrade((int)BattleLogManager.Target.Attacker, order)));
			}
		}

		// 右側.
		if(info.isBoss == true)
		{
			// BossのRound以外は総計ステータス.
			if(false == msg.paramMap.ContainsKey(MsgKeys.total))
			{
				// Boss fights show the right side from the total param and set only its three
				// stats, with no attribute, letter or grade; any missing piece leaves the right
				// side unchanged while the left is already queued.
				return;
			}

			BattleLogManager.Process.ProcMessage.Param param = msg.paramMap[MsgKeys.total];
			if(false == param.hash.ContainsKey(MsgKeys.defender))
			{
				return;
			}
			
			BattleLogManager.Process.HPManager.Ev ev = param.hash[MsgKeys.defender] as BattleLogManager.Process.HPManager.Ev;
			if(null == ev)
			{
				return;
			}
			clip.addTask(new ChangeValue(ChangeValue.Target.BushoParam, "R_B_ATK", ev.atk, false));
			clip.addTask(new ChangeValue(ChangeValue.Target.BushoParam, "R_B_DEF", ev.def, false));
			clip.addTask(new ChangeValue(ChangeValue.Target.BushoParam, "R_B_INT", ev.intel, false));
		}
		else
		{
			// Boss以外のバトルは武将.
			if(false == msg.paramMap.ContainsKey(MsgKeys.round))
			{
				return;
			}
			
			// Non-boss fights use the round param's defender Ev and mirror the left side's six
			// updates.
			BattleLogManager.Process.HPManager.Ev ev = msg.paramMap[MsgKeys.round].hash[MsgKeys.defender] as BattleLogManager.Process.HPManager.Ev;
			if(null != ev)
			{
				clip.addTask(new ChangeValue(ChangeValue.Target.BushoParam, "R_B_ATK", ev.atk, false));
				clip.addTask(new ChangeValue(ChangeValue.Target.BushoParam, "R_B_DEF", ev.def, false));
				clip.addTask(new ChangeValue(ChangeValue.Target.BushoParam, "R_B_INT", ev.intel, false));
				clip.addTask(new SetAttribute("R_B_SP" , info.logManager.getAttributeInitial(
					(int)BattleLogManager.Target.Defender, order)));
				clip.addTask(new ChangeValue("R_B_RND" , rndNames[order], false));
				clip.addTask(new SetGrade("R_B_GRD" , info.logManager.getGrade((int)BattleLogManager.Target.Defender, order)));
			}
		}
	}

	/// <summary>
	/// テクスチャを変更する.
	/// </summary>
	private class BustUpTextureChange : BattleTask
	{
		private BattleLogManager logManager;
		private BattleLogManager.Target target;	// 攻防.
		private int order;							// キャラクタの番手.
		/// <summary>
		/// When true, the defender always loads slot 4's texture instead of order's.
		/// </summary>
		private bool isBoss;
		
		public BustUpTextureChange(bool isBoss, BattleLogManager.Target target, int order, BattleLogManager logManager) : base("BustUpTextureChange")
		{
			this.isBoss = isBoss;
			this.order = order;
			this.target = target;
			this.logManager = logManager;
		}

		/// <summary>
		/// 右行使ナンバリング.
		/// </summary>
		private int moveRightOfUse(GameObject claimedObject)
		{
			// Creates the manager object on first use, so later tasks find the same instance by
			// name.
			GameObject manager = GameObject.Find("RightOfUseManager");
			if(null == manager)		// 初回生成.
			{
				manager = new GameObject("RightOfUseManager");
				manager.AddComponent<BattleRightOfUseManager>();
			}

			BattleRightOfUseManager com = manager.GetComponent<BattleRightOfUseManager>();
			if(com != null)
			{
				// Claims a number for the object's name; innerExecute keeps it and compares it
				// with the current id when the texture arrives.
				return com.getRightOfUse(claimedObject.name);
			}

			// -1 is returned when the component cannot be found.
			return -1;
		}

		protected override bool innerExecute()
		{
			BattleDebug.drawLog("BustUp Texture Change", 0.4f);

			GameObject texManagerObject = GameObject.Find("BattleTextureManager");
			BattleTextureManager manager = (texManagerObject != null) ? texManagerObject.GetComponent<BattleTextureManager>() : null;
			if(manager == null)
			{
				// Without a texture manager the task finishes without changes.
				return true;
			}

			string effectDefaultName = BattleFixedTables.getDefaultTextureName("_3_01");
			// The default texture is loaded first and the real portrait is requested only inside
			// its callback, so the portrait is reset to the default before the new one is fetched.
			manager.requestTexture(
				effectDefaultName 
			,	delegate(Texture defaultTex) {
					if(this.target == BattleLogManager.Target.Attacker)
					{
						//----------------------
						// 左の立ち絵.
						//----------------------
						GameObject obj_L = GameObject.Find("chara_L_001");
						if(null != obj_L)
						{
							// 入れ替え直後は必ずデフォルトプレイン.
							obj_L.renderer.material.mainTexture = defaultTex;
						}

						// 輪廻.
						GameObject effect = GameObject.Find("Reincar_eff_L");
						if(null != effect)
						{
							// The reincarnation effect's own renderer and all child renderers are
							// switched on or off together, depending on whether the character at
							// this slot is a reincarnation.
							if(this.logManager.isReincarnationCharacter((int)this.target, order))
							{
								Renderer renderer = effect.GetComponent<Renderer>();
								if(null != renderer)
								{
									renderer.enabled = true;
								}

								Renderer[] rendererList = effect.GetComponentsInChildren<Renderer>();
								for(int i=0; i<rendererList.Length; i++)
								{
									rendererList[i].enabled = true;
								}
							}
							else
							{
								Renderer renderer = effect.GetComponent<Renderer>();
								if(null != renderer)
								{
									renderer.enabled = false;
								}

								Renderer[] rendererList = effect.GetComponentsInChildren<Renderer>();
								for(int i=0; i<rendererList.Length; i++)
								{
									rendererList[i].enabled = false;
								}
							}
						}

						// 行使ナンバリング.
						int numbering = this.moveRightOfUse(obj_L);

						// テクスチャ変更.
						string tgtTexName = BattleFixedTables.getTexChangeGameObjectName(BattleLogManager.Target.Attacker, order, "_3_01");
						// An invalid attacker at this slot falls back to the default texture, so
						// an empty slot keeps the default portrait.
						if(false == this.logManager.isValidateCharacter((int)BattleLogManager.Target.Attacker, order))
						{
							tgtTexName = BattleFixedTables.getDefaultTextureName("_3_01");
						}

						manager.requestTexture(
							tgtTexName
						,	delegate(Texture tex)
							{
								// 行使ナンバリング.
								GameObject rightOfUseManager = GameObject.Find("RightOfUseManager");
								if(null != rightOfUseManager)
								{
									BattleRightOfUseManager com = rightOfUseManager.GetComponent<BattleRightOfUseManager>();
									if(com != null && obj_L != null)
									{
										// The loaded texture is applied only when this request's
										// number is at least the object's current id, so a
										// response whose number has fallen below it is dropped.
										if(numbering >= com.getCurrentId(obj_L.name))
										{
											// テクスチャ変更.
											obj_L.renderer.material.mainTexture = tex;
										}
									}
								}
							}
						);
					}
					else
					{
						//----------------------
						// 右の立ち絵.
						//----------------------
						GameObject obj_R = GameObject.Find("chara_R_001");
						if(null != obj_R)
						{
							// 入れ替え直後は必ずデフォルトプレイン.
							obj_R.renderer.material.mainTexture = defaultTex;
						}

						// 輪廻.
						GameObject effect = GameObject.Find("Reincar_eff_R");
						if(null != effect)
						{
							if(this.logManager.isReincarnationCharacter((int)this.target, order))
							{
								Renderer renderer = effect.GetComponent<Renderer>();
								if(null != renderer)
								{
									renderer.enabled = true;
								}

								Renderer[] rendererList = effect.GetComponentsInChildren<Renderer>();
								for(int i=0; i<rendererList.Length; i++)
								{
									rendererList[i].enabled = true;
								}
							}
							else
							{
								Renderer renderer = effect.GetComponent<Renderer>();
								if(null != renderer)
								{
									renderer.enabled = false;
								}

								Renderer[] rendererList = effect.GetComponentsInChildren<Renderer>();
								for(int i=0; i<rendererList.Length; i++)
								{
									rendererList[i].enabled = false;
								}
							}
						}

						// 行使ナンバリング.
						int numbering = this.moveRightOfUse(obj_R);

						// テクスチャ変更.
						string tgtTexName = BattleFixedTables.getTexChangeGameObjectName(BattleLogManager.Target.Defender, this.order, "_3_01");
						// On boss rounds the right portrait always comes from slot 4, bypassing
						// order and the validity check.
						if(true == this.isBoss)
						{
							tgtTexName = BattleFixedTables.getTexChangeGameObjectName(BattleLogManager.Target.Defender, 4, "_3_01");
						}
						else if(false == this.logManager.isValidateCharacter((int)BattleLogManager.Target.Defender, order))
						{
							tgtTexName = BattleFixedTables.getDefaultTextureName("_3_01");
						}

						manager.requestTexture(
							tgtTexName
						,	delegate(Texture tex)
							{
								// 行使ナンバリング.
								GameObject rightOfUseManager = GameObject.Find("RightOfUseManager");
								BattleRightOfUseManager com = rightOfUseManager.GetComponent<BattleRightOfUseManager>();
								if(com != null && obj_R != null)
								{
									if(numbering >= com.getCurrentId(obj_R.name))
									{
										// テクスチャ変更.
										obj_R.renderer.material.mainTexture = tex;
									}
								}
							}
						);
					}
				}
			);

			// Returns true once the loads are requested; the textures are applied later in
			// callbacks.
			return true;
		}
	}
	
	/// <summary>
	/// HiddenPower出現用隕石削除.
	/// </summary>
	private class DestroyHiddenBG : BattleTask
	{
		public DestroyHiddenBG()
			: base ("DestroyHiddenBG")
		{}
		
		protected override bool innerExecute()
		{
			// 亀裂を解除
			GameObject BG_destroy = GameObject.Find("btl_Back_HiddenPower(Clone)");
			// Nothing happens if the clone is absent; GameObject.Find returns only the first
			// active match, and Object.Destroy removes it at the end of the frame.
			if(null != BG_destroy)
			{
				Object.Destroy(BG_destroy);
			}
			return true;
		}
	}

	/// <summary>
	/// 次のテクスチャに切り替え.
	/// </summary>
	private void changeTexture(Info info, ref List<BattleFlowList.Clips> clips)
	{
		// This clip has no animation names and only carries tasks.
		BattleFlowList.Clips clip = new BattleFlowList.Clips("__ChangeTexture__", new string[]{});

		//----------------------
		// 立ち絵切り替え.
		//----------------------
		// ShortCut更新.
		clip.addTask(new BustUpTextureChange(
			info.isBoss, BattleLogManager.Target.Attacker, cardOrder, info.logManager));
		// The attacker portrait uses cardOrder while the defender uses order; outside boss rounds
		// both are equal.
		clip.addTask(new BustUpTextureChange(
			info.isBoss, BattleLogManager.Target.Defender, order, info.logManager));
		
		//----------------------
		// 名前板切り替え.
		//----------------------
		if(info.isBoss)
		{
			// Boss name plates show the defender's slot 4, matching the boss portrait chosen in
			// BustUpTextureChange.
			clip.addTask(new NamePlateTextureChange(BattleLogManager.Target.Attacker, order));
			clip.addTask(new NamePlateTextureChange(BattleLogManager.Target.Defender, 4));
		}
		else
		{
			clip.addTask(new NamePlateTextureChange(BattleLogManager.Target.Attacker, order));
			clip.addTask(new NamePlateTextureChange(BattleLogManager.Target.Defender, order));
		}
		
		clips.Add(clip);
	}

	/// <summary>
	/// ラウンド開始.
	/// </summary>
	private void roundStart(BattleLogManager.Process.ProcMessage msg, Info info, ref List<BattleFlowList.Clips> clips)
	{
		string[] roundCardL = new string[]{
			"Round_0001_Card_L_001",
			"Round_0001_Card_L_002",
			"Round_0001_Card_L_003",
			"Round_0001_Card_L_004",
			"Round_0001_Card_L_005",
		};
		string[] roundCardR = new string[]{
			"Round_0001_Card_R_001",
			"Round_0001_Card_R_002",
			"Round_0001_Card_R_003",
			"Round_0001_Card_R_004",
			"Round_0001_Card_R_005",
		};
		
		// 配置武将のIDを初期化.
		info.resetTroopId(order);
		
		// パターン切り替え.
		BattleFlowList.Clips clip = null;

		// Boss rounds start from an empty intro and add the left cards only for slot 0 with turn
		// 0; non-boss rounds add the slot's effect plus both card rows.
		if(info.isBoss)
		{
			clip = new BattleFlowList.Clips("Boss_Round_Intro_0001", new string[]{});
			
			// ズーム時にだけ出す.
			if(order == 0 && turn == 0)
			{
				clip.add(roundCardL);
			}
		}
		else
		{
			clip = new BattleFlowList.Clips("Round_Intro_0001", new string[]{});
			
			// Indexed by order, so order 0 picks "effect_99_N_0003" and order 4 picks
			// "effect_99_N_0007"; an order outside 0 to 4 throws.
			string[] effectNames = new string[]{
				"effect_99_N_0003",
				"effect_99_N_0004",
				"effect_99_N_0005",
				"effect_99_N_0006",
				"effect_99_N_0007",
			};
			clip.add(new string[]{effectNames[order]});
			clip.add(roundCardL);
			clip.add(roundCardR);
		}

		// ステータス変更.
		changeRoundParams(msg, info, ref clip);

		// The stat tasks ride on the intro clip, so they are queued with the round-start
		// animation.
		clips.Add(clip);
	}

	/// <summary>
	/// Noバトルの人物スライドイン.
	/// </summary>
	private void noBattleSlideInPersons(BattleLogManager.Process.ProcMessage msg, Info info, ref List<BattleFlowList.Clips> clips)
	{
		// Both names derive from order: order 1 gives "Round_VS2_0001_Card_L_004" and its R
		// counterpart; the clip holds only these two card rows, with no characters or stats.
		string cards_L = "Round_VS" + (order + 1).ToString() + "_0001_Card_L_00" + (5 - order).ToString();
		string cards_R = "Round_VS" + (order + 1).ToString() + "_0001_Card_R_00" + (5 - order).ToString();
		
		BattleFlowList.Clips clip = new BattleFlowList.Clips("Round_0001", new string[]{
			cards_L,
			cards_R,
		});
		
		clips.Add(clip);
	}

	/// <summary>
	/// 人物スライドイン.
	/// </summary>
	private void slideInPersons(BattleLogManager.Process.ProcMessage msg, Info info, ref List<BattleFlowList.Clips> clips)
	{
		// Same card naming as the no-battle slide-in, e.g. order 0 gives
		// "Round_VS1_0001_Card_L_005".
		string cards_L = "Round_VS" + (order + 1).ToString() + "_0001_Card_L_00" + (5 - order).ToString();
		string cards_R = "Round_VS" + (order + 1).ToString() + "_0001_Card_R_00" + (5 - order).ToString();
		
		BattleFlowList.Clips clip = new BattleFlowList.Clips("Round_0001", new string[]{});
		// The left stat panel appears when the attacker at this slot is valid, and in boss fights
		// only on a separate round.
		if(true == info.logManager.isValidateCharacter((int)BattleLogManager.Target.Attacker, order))
		{
			if(false == info.isBoss || info.logManager.isSeparateRound(info.roundId - 1))
			{
				clip.add(new string[]{
					"Round_0001_Param_Busho_L",
				});
			}
		}
		
		if(info.isBoss)
		{
			// Boss fights add the left cards, left character and right stat panel only on a
			// separate round; otherwise only the optional left panel remains.
			if(info.logManager.isSeparateRound(info.roundId - 1))
			{
				clip.add(new string[]{
					cards_L,
				});
				
				clip.add(new string[]{
					"Round_0001_Chara_L",
				});
				
				clip.add(new string[]{
					"Round_0001_Param_Busho_R",
				});
			}
		}
		else
		{
			clip.add(new string[]{
				cards_L,
			});
			
			clip.add(new string[]{
				"Round_0001_Chara_L",
			});
			
			// Troop names append the troop value from Info, e.g. troop 2 gives
			// "Round_0001_Heishi_002_L"; a side without a valid character gets no troop and, on
			// the right, no stat panel.
			if(true == info.logManager.isValidateCharacter((int)BattleLogManager.Target.Attacker, order))
			{
				clip.add(new string[]{
						"Round_0001_Heishi_00" + info.attackerTroop + "_L",
				});
			}
			
			if(true == info.logManager.isValidateCharacter((int)BattleLogManager.Target.Defender, order))
			{
				clip.add(new string[]{
						"Round_0001_Param_Busho_R",
				});
				
				clip.add(new string[]{
						"Round_0001_Heishi_00" + info.defenderTroop + "_R",
				});
			}

			// Outside boss fights the right character and right cards are always added together in
			// one call.
			clip.add(new string[]{
				"Round_0001_Chara_R",
				cards_R,
			});
		}
		
		// オーバーキル時はステータス変更.
		if(info.overkill || info.hadSetupOverKill)
		{
			// Overkill counterpart of the stat update in roundStart, which create skips under the
			// same flags.
			changeRoundParams(msg, info, ref clip);
		}
		
		clips.Add(clip);
	}
	
	/// <summary>
	/// メッセージの「武将の戦法準備」へ進む.
	/// </summary>
	private void goRoundAttribute(MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips)
	{
		// 戦法準備.
		BattleEventListBase eventList = new BattleEventList_RoundAttrib();
		// Each handler builds a fresh sub-list that advances the shared iterator itself; the
		// returned string is ignored.
		eventList.create(it, info, ref clips);
	}

	/// <summary>
	/// メッセージの「武将の戦法攻撃」へ進む.
	/// </summary>
	private void goRoundTactics(MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips)
	{
		// 「武将の戦法攻撃」へ進む.
		BattleEventListBase eventList = new BattleEventList_RoundTactics();
		eventList.create(it, info, ref clips);
	}
	
	/// <summary>
	/// メッセージの「武将の無双表現」へ進む.
	/// </summary>
	private void goRoundHiddenPower(MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips)
	{
		// 「武将の無双表現」へ進む.
		BattleEventListBase eventList = new BattleEventList_HiddenPower();
		eventList.create(it, info, ref clips);
	}

	/// <summary>
	/// メッセージの「武将の計略攻撃」へ進む.
	/// </summary>
	private void goRoundSkill(MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips)
	{
		// スキル.
		BattleEventListBase eventList = new BattleEventList_RoundSkill();
		eventList.create(it, info, ref clips);
	}

	/// <summary>
	/// メッセージの「武将の連撃演出」へ進む.
	/// </summary>
	private void goRoundCombo(MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips)
	{
		// コンボ.
		BattleEventListBase eventList = new BattleEventList_RoundCombo();
		eventList.create(it, info, ref clips);
	}

	/// <summary>
	/// ラウンド用エフェクト開始.
	/// </summary>
	private void goRoundEffBegin(MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips)
	{
		// Clears both effect flags and consumes the message; because create's look-ahead runs
		// before dispatch, an effectEnd set for this message is cleared here.
		info.alreadyStartEffect = false;
		info.effectEnd = false;
		it.next();
	}
	
	/// <summary>
	/// ラウンド用エフェクト終了.
	/// </summary>
	private void goRoundEffEnd(MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips)
	{
		// Only consumes the end message; effectEnd was already set by the look-ahead in create.
		it.next();
	}
	
	/// <summary>
	/// マップを生成する.
	/// </summary>
	private void createRoundMap()
	{
		// 準備.
		roundFactory[MsgKeys.msg_round_attrib_a   ] = goRoundAttribute;
		// Attacker and defender keys share one handler; any message key not registered here stops
		// create's round loop.
		roundFactory[MsgKeys.msg_round_attrib_d   ] = goRoundAttribute;

		// 戦法.
		roundFactory[MsgKeys.msg_round_tactics_a  ] = goRoundTactics;
		roundFactory[MsgKeys.msg_round_tactics_d  ] = goRoundTactics;

		// 無双.
		roundFactory[MsgKeys.msg_round_hidden_power_a ] = goRoundHiddenPower;
		roundFactory[MsgKeys.msg_round_hidden_power_d ] = goRoundHiddenPower;

		// 計略.
		roundFactory[MsgKeys.msg_round_skill_a ] = goRoundSkill;
		roundFactory[MsgKeys.msg_round_skill_d ] = goRoundSkill;

		// コンボ.
		roundFactory[MsgKeys.msg_round_combo_a ] = goRoundCombo;
		roundFactory[MsgKeys.msg_round_combo_d ] = goRoundCombo;
		
		// 効果.
		roundFactory[MsgKeys.msg_round_eff_begin] = goRoundEffBegin;
		roundFactory[MsgKeys.msg_round_eff_end  ] = goRoundEffEnd;
	}
}
