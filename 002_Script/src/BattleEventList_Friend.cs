/*
 * Builds the clip sequence for a friend's support attack when the current message is
 * "msg_round_friend". create validates the message, passes its "change" parameter to createBattle,
 * then advances. If the next message is again a friend round, it continues through a new instance,
 * so back-to-back friend rounds chain into one clip list. createBattle queues a texture-change
 * clip followed by the intro, performance, vs, result, critical, damage and aftermath clips. It
 * attaches tasks for the name plate, voices, damage and HP, then increments info.friendOrder so
 * the next friend uses the next index. The nested task classes look up scene objects by name when
 * they execute.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleEventList_Friend : BattleEventListBase {
	private delegate void Round(MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips);
	private int turn, order, cardOrder;

	// roundでフィールドカードの枚数を変えるFactory
	private Dictionary<string, Round> roundFactory = new Dictionary<string, Round>{};

	/// <summary>
	/// Each error path logs a warning under debugId and returns the message text. Neither adds
	/// clips or moves the enumerator.
	/// </summary>
	public override string create(BattleEventListBase.MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips) {
		BattleLogManager.Process.ProcMessage process = it.get();
		if (process == null) {
			string errorMessage = "error: iterator is null in BattleEventList_Round.";
			BattleDebug.LogWarning(errorMessage, debugId);
			return errorMessage;
		}else if (process.msg != "msg_round_friend") {
			string errorMessage = "error: not msg_initialize in BattleEventList_Friend. [" + process.msg + "]";
			BattleDebug.LogWarning(errorMessage, debugId);
			return errorMessage;
		}

		//---------------------------------------
		// 序奏
		//---------------------------------------
		createBattle(info, process.paramMap["change"], ref clips);

		// 次へ
		process = it.next();
		// Reaching the end of the messages returns an error string, but this friend's clips have
		// already been appended and friendOrder already incremented.
		if (process == null) {
			string errorMessage = "error: not found next message in BattleEventList_Intro.";
			BattleDebug.LogWarning(errorMessage, debugId);
			return errorMessage;
		}
		else if (process.msg == "msg_round_friend") {
			// 再び援護が来る場合
			BattleEventList_Friend round = new BattleEventList_Friend();
			// When another friend round follows, a fresh instance continues with the same
			// enumerator, info and clip list, and its status string becomes this call's result.
			return round.create(it, info, ref clips);
		}

		// Any other message is left current for the caller to handle.
		return "ok";
	}
	
	private void createBattle(Info info
		, BattleLogManager.Process.ProcMessage.Param param
		, ref List<BattleFlowList.Clips> clips)
	{
		// Both values are read from the parameter's hash when the list is built. damage goes into
		// the ChangeValue task and remain into the ChangeHP task, so both are fixed here, not when
		// the clip plays.
		long damage = HashAccessFuncs.getLong(param.hash, "damage");
		long remain = HashAccessFuncs.getLong(param.hash, "remainHP");

		// 最初にテクスチャチェンジ
		changeTexture(info, ref clips);

		// アイコン
		BattleFlowList.Clips summon = new BattleFlowList.Clips("Boss_Round_Friend_Intro_0001");
		// The five left-hand card objects are added alongside the summon intro object.
		summon.add("Round_0001_Card_L_001"
			, "Round_0001_Card_L_002"
			, "Round_0001_Card_L_003"
			, "Round_0001_Card_L_004"
			, "Round_0001_Card_L_005");
		// The task is constructed now with the current friendOrder. The friend's data is read and
		// the name plate prefab instantiated while the list is being built, not when this clip
		// plays.
		summon.addTask(new AttachFriendName(info.friendOrder, info.logManager));
		clips.Add(summon);

		// パフォーマンス
		BattleFlowList.Clips performance = new BattleFlowList.Clips("Boss_Round_Friend_0001");
		performance.add("Round_0001_Param_Friend_L"
			, "Round_0001_Param_Busho_R"
			, "Boss_Round_Friend_0001_EffectEmit"
			, "Round_0001_Chara_L");
		// Uses the same friendOrder as the name task, read before the increment at the end of
		// createBattle.
		performance.addTask(new PlayVoice(info.friendOrder, VoiceTableAccessor.VoiceScene.FriendCharacter));
		clips.Add(performance);

		// vs
		BattleFlowList.Clips vs = new BattleFlowList.Clips("Round_VS");
		vs.add("effect_99_N_0011"
			, "Round_VS_Chara_L");
		clips.Add(vs);

		// res start
		BattleFlowList.Clips resStart = new BattleFlowList.Clips("Round_Result_Start_0001");
		resStart.add("Round_Result_Start_0001_Chara_L"
			, "Round_Result_Start_0001_Chara_R");
		clips.Add(resStart);

		// critical
		BattleFlowList.Clips critical = new BattleFlowList.Clips("Friend_Critical_A0001");
		critical.add("Friend_Critical_A0001_EffectEmit");
		clips.Add(critical);

		// 横断
		BattleFlowList.Clips crossA = new BattleFlowList.Clips("Round_Result_Win_A0001");
		crossA.add("Round_Result_Win_A_DDamge"
			, "Round_Result_Win_White"
			, "Round_Result_Win_Fade"
			, "Round_Result_Chara_Damage_R"
			, "effect_99_R_0022");
		// The damage value, the HP change and both voices are tasks on the cross clip, so they run
		// with this clip.
		crossA.addTask(new ChangeValue(ChangeValue.Target.Other, "DAMAGE", damage, true, false));
		crossA.addTask(new ChangeHP(1, remain));
		crossA.addTask(new PlayVoice(info.friendOrder, VoiceTableAccessor.VoiceScene.Attack));
		crossA.addTask(new PlayVoice(1, 4, VoiceTableAccessor.VoiceScene.Damage));	// 武将１〜４でダメージ
		clips.Add(crossA);

		// 援護武将後処理
		BattleFlowList.Clips after = new BattleFlowList.Clips("Round_After_Win_A0001");
		after.add("Round_After_Fade"
			, "Round_After_Param_Friend_L"
			, "Round_After_Param_Busho_R"
			, "Round_After_Win_A_Chara_L");
		clips.Add(after);

		// 繰り返し
		info.friendOrder++;
	}

	// テクスチャチェンジ
	void changeTexture(Info info, ref List<BattleFlowList.Clips> clips) {
		// This clip carries only a task and is queued ahead of every other friend clip, so the
		// texture request is issued before the summon clip.
		BattleFlowList.Clips changeEach = new BattleFlowList.Clips("__ChangeTexture__");
		changeEach.addTask(new BustUpTextureChange(info.friendOrder, info.logManager));
		clips.Add(changeEach);
	}

	//---------------------------------------
	// テクスチャチェンジタスク
	//---------------------------------------
	private class BustUpTextureChange : BattleTask {

		private BattleLogManager logManager;
		/// <summary>
		/// Friend index fixed at construction. It selects the friend texture name and the
		/// reincarnation check, so a later change to info.friendOrder does not affect this task.
		/// </summary>
		private int order;

		public BustUpTextureChange(int order, BattleLogManager logManager) : base("BustUpTextureChange") {
			this.order = order;
			this.logManager = logManager;
		}

		/// <summary>
		/// Finds the "RightOfUseManager" object, creating it with a BattleRightOfUseManager
		/// component if absent. Returns the id that component grants for the object's name, or -1
		/// if no component is found.
		/// </summary>
		private int moveRightOfUse(GameObject claimedObject) {
			GameObject rightOfUseObject = GameObject.Find("RightOfUseManager");
			if (rightOfUseObject == null) {
				rightOfUseObject = new GameObject("RightOfUseManager");
				rightOfUseObject.AddComponent<BattleRightOfUseManager>();
			}
			BattleRightOfUseManager rightOfUseManager = rightOfUseObject.GetComponent<BattleRightOfUseManager>();
			if (rightOfUseManager != null)
				return rightOfUseManager.getRightOfUse(claimedObject.name);
			else
				return -1;
		}	

		/// <summary>
		/// Requests the default texture first and issues the friend texture request only inside
		/// that callback, so the friend texture is applied after the default one. Every path
		/// returns true, so the task completes in one execution while the textures arrive later
		/// through the callbacks.
		/// </summary>
		protected override bool innerExecute()
		{
			BattleDebug.drawLog("BustUp Texture Change", 0.4f);

			GameObject texManagerObject = GameObject.Find("BattleTextureManager");
			// Find returns null when BattleTextureManager is absent, and texManager is then left
			// null for the check below.
			BattleTextureManager texManager = (texManagerObject != null) ? texManagerObject.GetComponent<BattleTextureManager>() : null;
			// Without a texture manager, the task reports completion without changing any texture.
			if (texManager == null) {
				// play例外的に終了させる
				return true;
			}

			// Right.
			string rTexName = BattleFixedTables.getDefaultTextureName("_3_01");
			texManager.requestTexture(rTexName, delegate(Texture defaultTex) {
				GameObject obj_L = GameObject.Find("chara_L_001");
				if (obj_L != null) {
					// The default texture goes onto the left character as soon as it arrives, so
					// the object still has a texture if the later friend texture is skipped by the
					// id check.
					obj_L.renderer.material.mainTexture = defaultTex;
				}

				// 復活
				GameObject reincarObj = GameObject.Find("Reincar_eff_L");
				if (null != reincarObj) {
	
					// Every renderer on the reincarnation effect object and its children is
					// enabled when the log marks this friend as reincarnated, and disabled
					// otherwise. State left by an earlier friend is therefore overwritten either
					// way.
					if (logManager.isReincarnationFriend(order)) {
						Renderer rendererObj = reincarObj.GetComponent<Renderer>();
						if (null != rendererObj) {
							rendererObj.enabled = true;
						}
						
						// 子オブジェクトも
						Renderer[] childs = reincarObj.GetComponentsInChildren<Renderer>();
						for (int i=0; i<childs.Length; ++i) {
							childs[i].enabled = true;
						}
					}
					else {
						// 親
						Renderer rendererObj = reincarObj.GetComponent<Renderer>();
						if (null != rendererObj) {
							rendererObj.enabled = false;
						}

						// 子オブジェクトも
						Renderer[] childs = reincarObj.GetComponentsInChildren<Renderer>();
						for (int i=0; i<childs.Length; ++i) {
							childs[i].enabled = false;
						}
					}
				}

				// A use id for the left character is claimed before the second request is made,
				// and the callback below compares against it.
				int rightOfUseId = moveRightOfUse(obj_L);
				// あとから左上書き
				string texName = BattleFixedTables.getFiendTextureName(order);
				texManager.requestTexture(texName, delegate(Texture tex) {
					GameObject rightOfUseObject = GameObject.Find("RightOfUseManager");
					if (rightOfUseObject != null) {
						BattleRightOfUseManager managerComponent = rightOfUseObject.GetComponent<BattleRightOfUseManager>();
						if (managerComponent != null) {
							if (obj_L != null) {
								// The friend texture is applied only if the id claimed above is
								// still at least the manager's current id for that name. Example:
								// claimed 3 and current 3 applies it; claimed 3 and current 4
								// leaves the texture as it was.
								if (rightOfUseId >= managerComponent.getCurrentId(obj_L.name))
									obj_L.renderer.material.mainTexture = tex;
							}
						}
					}
				});
			});
			return true;
		}

	}

	/// <summary>
	/// Task that changes the friend nameplate texture. innerExecute finds and caches the texture
	/// manager, then runs the step held in state, which the constructor sets to go.
	/// </summary>
	public class NamePlateTextureChange : BattleTask {

		private delegate bool State();
		private int order;
		private BattleTextureManager texManager;
		private State state;

		public NamePlateTextureChange(int order) : base("NamePlateTextureChange") {
			this.order = order;
			this.state = go;
		}

		/// <summary>
		/// Returns false when the nameplate object is not found. Otherwise it returns true once the
		/// request is issued, and the texture is applied later in the callback.
		/// </summary>
		private bool go() {
			BattleDebug.drawLog("NamePlate Texture Change", 0.4f);

			GameObject plateObject = GameObject.Find(BattleFixedTables.getFriendNameplateGameObjectName());
			if (plateObject == null) {
				// 妥当でない
				return false;
			}

			// 使用状態を移動しながらテクスチャをリクエスト
			int rightOfUseId = moveRightOfUse(plateObject);
			// Requests the attacker nameplate texture with index 4. The callback applies it only
			// when the use id claimed just above is at least the current id for the plate's name,
			// using the same check as the bust-up task.
			texManager.requestTexture(BattleFixedTables.getNameplateName(BattleLogManager.Target.Attacker, 4)
							, delegate(Texture tex) {
				
								GameObject rightOfUseObject = GameObject.Find("RightOfUseManager");
								if (rightOfUseObject != null) {
									BattleRightOfUseManager managerComponent = rightOfUseObject.GetComponent<BattleRightOfUseManager>();
									if (managerComponent != null) {
										if (plateObject != null) {
											// plateObjが使用状態を受け取っていない場合、テクスチャ変更をキャンセルする
											if (rightOfUseId >= managerComponent.getCurrentId(plateObject.name))
												plateObject.renderer.material.mainTexture = tex;
										}
									}
								}
							});
			return true;
		}

		/// <summary>
		/// Same lookup-or-create logic as the helper in BustUpTextureChange, returning -1 when no
		/// manager component is present.
		/// </summary>
		private int moveRightOfUse(GameObject claimedObject) {
			GameObject rightOfUseObject = GameObject.Find("RightOfUseManager");
			if (rightOfUseObject == null) {
				rightOfUseObject = new GameObject("RightOfUseManager");
				rightOfUseObject.AddComponent<BattleRightOfUseManager>();
			}
			BattleRightOfUseManager rightOfUseManager = rightOfUseObject.GetComponent<BattleRightOfUseManager>();
			if (rightOfUseManager != null)
				return rightOfUseManager.getRightOfUse(claimedObject.name);
			else
				return -1;
		}

		protected override bool innerExecute()
		{
			// The manager is looked up on each execution until found, then kept in texManager. If
			// it is still missing, the task ends with true and go never runs.
			if (texManager == null) {
				GameObject texManagerObject = GameObject.Find("BattleTextureManager");
				texManager = (texManagerObject != null) ? texManagerObject.GetComponent<BattleTextureManager>() : null;
				if (texManager == null) {
					// play例外的に終了させる
					return true;
				}
			}

			return state();
		}

	}	// ネームプレートテクスチャ変更

	/// <summary>
	/// Builds the friend name plate at construction time. It reads the friend's name, level,
	/// country and rank, instantiates the "btl_name_friend" prefab, fills its text children, links
	/// each back plate to its text, and hides the result. innerExecute later moves the plate under
	/// the attacker parameter root and shows it.
	/// </summary>
	private class AttachFriendName : BattleTask {

		private GameObject nameObj;
		private string name = string.Empty;
		private string countryName = string.Empty;
		private string level = "Lv. 1";
		private string rank = string.Empty;

		public AttachFriendName(int order, BattleLogManager logManager) : base("AttachFriendName") {
			BattleLogManager.Information.Friend friend = logManager.getFriend(order);
			this.name = friend.name;
			// The level text is always rebuilt from the friend's level, replacing the field's
			// initial value.
			this.level = "Lv. " + friend.level;

			CountrySettingAccessor countryAccessor = Singleton<CountrySettingAccessor>.Instance;
			// Country name and rank name are looked up through singleton accessors using the
			// friend's country id and country rank.
			this.countryName = countryAccessor.getDoubleCountryNameMessage(friend.countryId);

			CountryRankTableAccessor rankAccessor = Singleton<CountryRankTableAccessor>.Instance;
			this.rank = rankAccessor.getName(friend.countryRank);

			// プレハブロード＆初期化
			GameObject prefab = SceneResources.load<GameObject>("btl_name_friend");
			// If the prefab does not load, no plate is built and nameObj stays unset.
			if (prefab != null) {
				nameObj = (GameObject)Object.Instantiate(prefab);
				
				// 手動で調整する
				
				// 人物名をアタッチ
				Transform nameTransform = nameObj.transform.FindChild("name");
				if (nameTransform != null) {

					// Each text child has its TextMesh converted to a SysFontText. The second
					// argument is passed as length: 10 for name, level and rank, and 15 for
					// country.
					SysFontText meshComponent = changeTextMeshtoSysFontText(nameTransform.gameObject, 10);
					// attach
					if (meshComponent != null) {
						meshComponent.Text = this.name;
					}
				}

				// 国名をアタッチ
				Transform countryTransform = nameObj.transform.FindChild("country");
				if (countryTransform != null) {

					SysFontText meshComponent = changeTextMeshtoSysFontText(countryTransform.gameObject, 15);
					// attach
					if (meshComponent != null) {
						meshComponent.Text = this.countryName;
					}
				}

				// レベルをアタッチ
				Transform levelTransform = nameObj.transform.FindChild("level");
				if (levelTransform != null) {

					SysFontText meshComponent = changeTextMeshtoSysFontText(levelTransform.gameObject, 10);
					// attach
					if (meshComponent != null) {
						meshComponent.Text = this.level;
					}
				}

				// 階級をアタッチ
				Transform rankTransform = nameObj.transform.FindChild("rankName");
				if (rankTransform != null) {

					SysFontText meshComponent = changeTextMeshtoSysFontText(rankTransform.gameObject, 10);
					// attach
					if (meshComponent != null) {
						meshComponent.Text = this.rank;
					}
				}

				// バック：名前
				Transform backTransform = nameObj.transform.FindChild("nameBack");
				if (backTransform != null) {

					SysFontText meshComponent = changeTextMeshtoSysFontText(backTransform.gameObject, 10);
					// attach
					if (meshComponent != null) {
						// Back plates are converted the same way, then their BattleTextBack is
						// given the matching text transform as its target.
						backTransform.gameObject.GetComponent<BattleTextBack>().setTarget(nameTransform);
						
					}
				}

				// バック：国名
				backTransform = nameObj.transform.FindChild("countryBack");
				if (backTransform != null) {
					
					SysFontText meshComponent = changeTextMeshtoSysFontText(backTransform.gameObject, 15);
					// attach
					if (meshComponent != null) {
						backTransform.gameObject.GetComponent<BattleTextBack>().setTarget(countryTransform);
					}
				}

				// バック：レベル
				backTransform = nameObj.transform.FindChild("levelBack");
				if (backTransform != null) {
					
					SysFontText meshComponent = changeTextMeshtoSysFontText(backTransform.gameObject, 10);
					// attach
					if (meshComponent != null) {
						backTransform.gameObject.GetComponent<BattleTextBack>().setTarget(levelTransform);
					}
				}

				// バック：階級
				backTransform = nameObj.transform.FindChild("rankNameBack");
				if (backTransform != null) {
					
					SysFontText meshComponent = changeTextMeshtoSysFontText(backTransform.gameObject, 10);
					// attach
					if (meshComponent != null) {
						backTransform.gameObject.GetComponent<BattleTextBack>().setTarget(rankTransform);
					}
				}

				// Kept inactive until innerExecute reparents and activates it.
				nameObj.SetActiveRecursively(false);
			}
		}

		/// <summary>
		/// Only the object and length vary between calls. Size 20, centre pivot, left alignment and
		/// 1 are the same for every text.
		/// </summary>
		private SysFontText changeTextMeshtoSysFontText(GameObject gm, int length) {
			return MakeMiscComponent.changeTextMeshToSysFontText(gm,
			                                                       				20, 
			                                                       				SysFontText.PivotAlignment.Center, 
			                                                       				SysFont.Alignment.Left,
			                                                       				1, length);
		}
		
		/// <summary>
		/// Returns false when "Param_Friend_L_Root" is not in the scene. Otherwise it attaches the
		/// prepared plate under "btl_name_attacker_Root" and returns true.
		/// </summary>
		protected override bool innerExecute() {
			GameObject attacker = GameObject.Find("Param_Friend_L_Root");
			if (attacker == null) {
				return false;
			}

			// ルートを取得して、そこへアタッチ
			string rootName = "btl_name_attacker_Root";
			GameObject root = attacker.transform.FindChild(rootName).gameObject;
			if (root == null) {
				return false;
			}

			// 以前にアタッチしたものは別の場所にアタッチしたもの
			if (root.transform.GetChildCount() > 0) {
				for (int i=0; i<root.transform.GetChildCount(); ++i) {
					Object.DestroyObject(root.transform.GetChild(0).gameObject);
				}
			}

			nameObj.transform.parent = root.transform;
			// Position is set after reparenting, placing the plate exactly at the root's world
			// position.
			nameObj.transform.position = root.transform.position;
			nameObj.SetActiveRecursively(true);

			return true;
		}

	}

}
