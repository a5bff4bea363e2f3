/*
 * Runs the skill-inheritance screen of deck conflation, where the root character (rootFablic_)
 * takes one skill from a leaf card dropped into leafPost. startCall marks which root skill slots
 * are learned. It then filters the card list through addData, which works out per-slot odds for
 * each candidate leaf and caches them in data_ under that leaf's status. changeAccessionSkill sets
 * Odds and the gold cost. accessionRun opens a confirmation window, and on OK
 * skillAccessionConnection sends the request through RpcQueue. The reply drives the Effect
 * coroutine (skillEffect, then resultEffect), whose end callback updates gold, inherit points,
 * cards and result windows; isSkillEffect_ and the inherited skip_ flag are shared between these
 * coroutines and the UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeckConflate_Skill : DeckConflate
{
	/// <summary>
	/// 演出エフェクトのファイル名（変更時に修正）
	/// </summary>
	private const string effectFileName_ = "eff_Skill_Inheritance_Emitter";
	/// <summary>
	/// resultEffect picks the success or failed emitter by the success flag, then plays
	/// failedResurrectionEffect as well whenever the leaf was not destroyed and the effect was not
	/// skipped.
	/// </summary>
	private const string succesEffect = "eff_Skill_Inheritance_Success_Emitter";
	private const string failedEffect = "eff_Skill_Inheritance_Failed_Emitter";
	private const string failedResurrectionEffect = "eff_Skill_Inheritance_Item_Emitter";

	/// <summary>
	/// Bit flags that Effect adds into one Int32 and that skillEffect and resultEffect test with
	/// &amp;, so they must stay distinct powers of two: success with destroy gives 3, failure
	/// without destroy gives 0.
	/// </summary>
	private const Int32 successNumber = 1;
	private const Int32 destoroyNumber = 2;

	/// <summary>
	/// 決定ボタン
	/// </summary>
	public UIButton conflateDecision_;

	/// <summary>
	/// パワー移植元のスキル項目
	/// </summary>
	public DeckConflate_Skill_SkillObj rootSkill_;

	/// <summary>
	/// パワー移植先のスキル項目
	/// </summary>
	public DeckConflate_Skill_SkillObj leafSkill_;

	/// <summary>
	/// 各スキル項目のポイント受け入れ度
	/// </summary>
	public PackedSprite skillFont_;

	/// <summary>
	/// 最大値の文字
	/// </summary>
	public SpriteText success_;

	/// <summary>
	/// コスト
	/// </summary>
	private Int32 moneyCost_;

	/// <summary>
	/// スキルテーブル
	/// </summary>
	private SkillTableAccessor skillTable_;

	/// <summary>
	/// メッセージテーブル
	/// </summary>
	private MessageTableAccessor msgTable_;

	/// <summary>
	/// キャラテーブル
	/// </summary>
	private CharacterTableAccessor charaTable_;

	/// <summary>
	/// 条件項目
	/// </summary>
	private Dictionary<string, conditionTermFunc> conditionList;

	/// <summary>
	/// 判定項目
	/// </summary>
	private Dictionary<string, judgeFunc> judgeList;

	/// <summary>
	/// 判定項目
	/// </summary>
	private Dictionary<CharacterStatus, Int32[]> data_;

	/// <summary>
	/// 項目表示UI
	/// </summary>
	public GameObject accessPointRoot_;

	/// <summary>
	/// アクセスポイントUI
	/// </summary>
	private List<PackedSprite> pointObj_;

	/// <summary>
	/// 移植元のスキルが何から作られてきたものか
	/// </summary>
	private Boolean[] learningRootSkill;

	/// <summary>
	///  移植演出中
	/// </summary>
	private Boolean isSkillEffect_;

	/// <summary>
	/// 画面左下の戻るボタン制御：演出終了後に有効化
	/// </summary>
	private UIButton closeButton_;
	/// <summary>
	/// スキル移植演出中のカメラ位置
	/// </summary>
	private GameObject effectCamera_;
	/// <summary>
	/// 退避用のカメラの座標
	/// </summary>
	private Vector3 effectCameraPos_;
	/// <summary>
	/// 補正後フラグ
	/// </summary>
	private bool afterBonus_ = false;	
	/// <summary>
	/// ポートレートのアセット管理ハンドル
	/// </summary>
	private uint bustUpHandle_;	
	/// <summary>
	/// リーフ側カードのアセット管理ハンドル
	/// </summary>
	private uint leafCardHandle_;
	/// <summary>
	/// ルート側カードのアセット管理ハンドル
	/// </summary>
	private uint rootCardHandle_;

	/// <summary>
	/// 通常演出エフェクトビュー
	/// </summary>
	private GameObject effect;
	/// <summary>
	/// リザルトエフェクトビュー
	/// </summary>
	private GameObject r_effect;

	/// <summary>
	/// 条件項目文字列を取得するdelegate
	/// </summary>
	private delegate string conditionTermFunc(string characterBaseId);

	/// <summary>
	/// 判定を行うdelegate
	/// </summary>
	private delegate bool judgeFunc(string judgeCondition, List<string> judgeList);

	/// <summary>
	/// 移植を行っているか判定を取得する
	/// </summary>
	/// <value>The is skill effect.</value>
	public Boolean IsSkillEffect { get { return isSkillEffect_; } }

	/////////////////////////////////////////////
	// コールバック関数型

	/// <summary>
	/// 初期化処理（アタッチ時）
	/// </summary>
	private void Awake()
	{
		createPostMark(DeckMode.Mode.Conflate_Skill);
		// The delegate ignores its argument and always passes leafPost, so every change to the
		// leaf post refreshes this screen.
		leafPost.setCallback(delegate(CharacterConflatePost changeingPost) {
			postCallBack(leafPost);
		});
		msgTable_ = Singleton<MessageTableAccessor>.Instance;
		skillTable_ = Singleton<SkillTableAccessor>.Instance;
		charaTable_ = Singleton<CharacterTableAccessor>.Instance;
		// Inherit condition strings are split on '_': the first token selects a lookup here on the
		// root's base card id, and the second token is either a judgeList key or a numeric bonus.
		conditionList = new Dictionary<string, conditionTermFunc>(){
			{"sex", conditionGender},
			{"dominus", conditionMasterFamily},
			{"code", conditionCharacterCode}
		};
		judgeList = new Dictionary<string, judgeFunc>(){
			{"invalid", invalid},
			{"valid", valid}
		};
		pointObj_ = new List<PackedSprite>();
		// The first child serves as a template, cloned ten times at x = 29 * (i - 4.5), which runs
		// from -130.5 to 130.5 around the root. The count of ten must match setInheritPointObj and
		// the SkillAccessionPoint >= 10 check.
		GameObject targetObj = accessPointRoot_.transform.GetChild(0).gameObject;
		for(int i=0; i<10; i++) {
			PackedSprite pointSprite = ((GameObject)Instantiate(targetObj)).GetComponent<PackedSprite>();
			pointSprite.transform.parent = accessPointRoot_.transform;
			pointSprite.transform.localPosition = Vector3.right * 29.0f * (i - 4.5f);
			pointObj_.Add(pointSprite);
		}
		// Removes the template so that only the ten clones remain as point sprites.
		Destroy(targetObj);
		// deckBack_ is the static field later read as DeckConflate.deckBack_ by the skip-button
		// and mask overrides.
		if (deckBack_ == null) {
			deckBack_ = Deck2Back.Instance;
		}
		isSkillEffect_ = false;
		if (closeButton_ == null) {
			// The close button is looked up once and kept so that the effect can disable it and
			// re-enable it afterwards.
			closeButton_ = ((Deck2BackButton)FindObjectOfType(typeof(Deck2BackButton))).closeButton_g;
		}
		// May be null if no such object exists; every later camera move checks for null first.
		effectCamera_ = GameObject.Find("EffectCamera");
	}

	/// <summary>
	/// 投入リーフキャラ側コールバック
	/// </summary>
	/// <param name="post">Post.</param>
	private void postCallBack(CharacterConflatePost post) {
		// With no leaf posted, the odds, cost and buttons are reset and both skill lists are
		// hidden.
		if (leafPost.PostCharacterList.Count == 0) {
			common.caneclButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			conflateDecision_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			Odds = 0;
			ExtraOdds = 0;
			setItemEnable(false);
			rootSkill_.gameObject.SetActiveRecursively(false);
			leafSkill_.gameObject.SetActiveRecursively(false);
			moneyCost_ = 0;
			common.moneyObj.setNeedMoney(moneyCost_);
		} else {
			common.caneclButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			// Only the first posted card is used as the leaf.
			CharacterStatus leafStatus = (CharacterStatus)leafPost.PostCharacterList[0].ParentBase.Status;
			conflateDecision_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			// If checkAvatorCard returns true, the method returns before either skill list is set
			// up.
			if (deckScene_.checkAvatorCard(leafPost.PostCharacterList[0])) {
				return;
			}
			DeckScene.checkChangeVoiceAndDoping(leafPost.PostCharacterList[0]);
			CharacterStatus rootStatus = (CharacterStatus)rootFablic_.ParentBase.Status;
			rootSkill_.setUpRoot(rootStatus);
			// data_[leafStatus] throws KeyNotFoundException unless this exact status object has
			// already passed through addData, which happens in startCall's refine or in
			// refleshLeaf.
			leafSkill_.setUpLeaf(leafStatus, data_[leafStatus]);
		}
	}

	/// <summary>
	/// インデックス指定された移植項目へ矢印を移動させる
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="odds">オッズ</param>
	public void changeAccessionSkill(Int32 index, Int32 odds) {
		// A negative index means no usable slot: only the decision button is disabled and the odds
		// and cost stay as they were.
		if (index < 0) {
			conflateDecision_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			return;
		}
		rootSkill_.selectObjMove(index);
		// The cost is taken from the leaf skill at leafSkill_.SelectSkillIndex, not from the index
		// argument.
		Skill skill = ((CharacterStatus)leafPost.PostCharacterList[0].ParentBase.Status).Skill[leafSkill_.SelectSkillIndex];
		Odds = odds;
		// Ten or more inheritance points (all ten sprites lit) set ExtraOdds to 999.
		if (deckScene_.SkillAccessionPoint >= 10) {
			ExtraOdds = 999;
			odds += 100;
		}
		setItemEnable(true);
		moneyCost_ = skillTable_.getInheritCost(skill.id_);
		common.moneyObj.setNeedMoney(moneyCost_);
		conflateDecision_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		// The decision stays disabled if the cost exceeds the gold held or if Odds is 0 or less.
		// For example, a slot whose getAccessionOdds returned 0 can never be confirmed, however
		// much gold is held.
		if (moneyCost_ > common.moneyObj.HaveMoney || Odds <= 0) {
			conflateDecision_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
	}

	/// <summary>
	/// 条件を土台に入る要素を排除する
	/// </summary>
	/// <returns><c>true</c>, if data was removed, <c>false</c> otherwise.</returns>
	/// <param name="x">The x coordinate.</param>
	private bool removeData(CardStatus x) {
		// Removing a missing key does nothing, so this always succeeds and returns true.
		data_.Remove((CharacterStatus)x);
		return true;
	}

	/// <summary>
	/// 条件を土台に入る要素を追加する
	/// </summary>
	/// <returns><c>true</c>, if data was added, <c>false</c> otherwise.</returns>
	/// <param name="x">The x coordinate.</param>
	private bool addData(CardStatus x) {
		// Fills data_ with one odds value per leaf slot. The value is -1 for an empty,
		// not-yet-learned, or root-unlearned slot; otherwise it is getAccessionOdds. The method
		// returns true only if some slot has odds above 0, and that result is the Refine predicate
		// deciding whether the card stays listed; leaf odds of [-1, 0, 30] keep the card.
		CharacterStatus rootStatus = (CharacterStatus)rootFablic_.ParentBase.Status;
		CharacterStatus leafStatus = (CharacterStatus)x;
		bool existAccessionSkill = false;
		Int32[] odds = new Int32[leafStatus.Skill.Length];
		// learningRootSkill is indexed by the leaf's slot index, so startCall must have built it
		// and the root must have at least as many slots as the leaf.
		for (int i=0; i<leafStatus.Skill.Length; ++i) {
			Skill skill = leafStatus.Skill[i];
			if (skill.id_ == "empty" || skill.learning_ > leafStatus.Grade || !(learningRootSkill[i])) {
				odds[i] = -1;
				continue;
			}
			odds[i] = getAccessionOdds(skill, rootStatus);
			if (odds[i] <= 0) {
				continue;
			}
			existAccessionSkill = true;
		}
		// An existing entry is never overwritten, which is why refleshLeaf removes the entry
		// before adding it again.
		if (!(data_.ContainsKey(leafStatus))) {
			data_.Add(leafStatus, odds);
		}
		return existAccessionSkill;
	}

	/// <summary>
	/// 表示直前
	/// </summary>
	public override void startCall() {

		base.startCall();

		// オッツ項目の表示
		Odds = 0;
		setItemEnable(false);

		// データベース初期化
		data_ = new Dictionary<CharacterStatus, Int32[]>();
		CharacterStatus rootStatus = (CharacterStatus)rootFablic_.ParentBase.Status;
		learningRootSkill = new Boolean[rootStatus.Skill.Length];
		// A root slot counts as learned only if it is non-empty and its learning_ grade is no
		// higher than the root's grade; addData lets a leaf feed only these slots.
		for (int i=0; i<rootStatus.Skill.Length; ++i) {
			Skill skill = rootStatus.Skill[i];
			if (skill.id_ == "empty" || skill.learning_ > rootStatus.Grade) {
				learningRootSkill[i] = false;
				continue;
			}
			learningRootSkill[i] = true;
		}

		// カード側の絞り込み
		deckScene_.cards_.characters_.Refine(delegate(CardStatus x) {
			return addData(x);
		});
		deckScene_.cards_.headPage();
		deckScene_.cards_.renewView();
		// Sorting/refining is locked with an explanatory message while on this screen; endCall
		// unlocks it.
		deckScene_.cards_.characterSortRefine_.enebleRefine(false,
			Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_REFINE_SKILLCONFLATE"));

		// 決定ボタンを無効化する
		conflateDecision_.SetControlState(UIButton.CONTROL_STATE.DISABLED);

		// コストを0にする
		moneyCost_ = 0;
		common.moneyObj.setNeedMoney(moneyCost_);

		// 項目の初期化
		rootSkill_.init(this);
		leafSkill_.init(this);
		rootSkill_.gameObject.SetActiveRecursively(false);
		leafSkill_.gameObject.SetActiveRecursively(false);

		FriendWindow.setButtonEnable(itemButton_, false);
		setInheritPointObj();
		deckScene_.cards_.setTropView(true);

	}

	/// <summary>
	/// Lights the first SkillAccessionPoint sprites: 3 points turns on sprites 0 to 2 and turns off
	/// 3 to 9, and any value of 10 or more lights all ten.
	/// </summary>
	private void setInheritPointObj() {
		for(int i=0; i<10; i++) {
			if (i < deckScene_.SkillAccessionPoint) {
				pointObj_[i].transform.GetChild(0).gameObject.SetActiveRecursively(true);
			} else {
				pointObj_[i].transform.GetChild(0).gameObject.SetActiveRecursively(false);
			}
		}
	}

	/// <summary>
	/// 終了時コール
	/// </summary>
	/// <param name="callback">Callback.</param>
	public override void endCall(DeckModeObject.Callback callback) {
		// Undoes startCall's list changes by turning off the trop view, unlocking refine with its
		// default, and going back to the first page.
		deckScene_.cards_.setTropView(false);
		deckScene_.cards_.characterSortRefine_.enebleRefine(true, string.Empty);
		deckScene_.cards_.characterSortRefine_.defaultRefine();
		deckScene_.cards_.headPage();
		deckScene_.cards_.renewView();
		base.endCall(callback);
	}

	/// <summary>
	/// キャラクター入れ替え
	/// </summary>
	/// <param name="fablicObj">Fablic object.</param>
	public override void doubleClick(CharacterConflateFablic fablicObj, bool se) {
		// If a leaf is already posted, it goes back to the list first. Double-clicking that same
		// card again plays se053 and leaves the post empty; any other card is posted in its place.
		if (leafPost.PostCharacterList.Count > 0) {
			CharacterConflateFablic fablicBef = leafPost.PostCharacterList[0];
			fablicBef.returnBase(false);
			deckScene_.CardDragDroped(fablicObj);
			if (fablicBef == fablicObj) {
				ServiceLocator<SoundPlayer>.Instance.sePlay("se053");
				return;
			}
		}
		fablicObj.posting(leafPost, se);
		deckScene_.CardDragDroped(fablicObj);
	}

	/// <summary>
	/// 承継ボタン：確認ウィンドウ展開
	/// </summary>
	public void accessionRun() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se062");
		string windowMessage = string.Empty;
		string baseMessage = string.Empty;
		string bmess = skillTable_.getName(((CharacterStatus)leafPost.PostCharacterList[0].ParentBase.Status)
			.Skill[leafSkill_.SelectSkillIndex].id_);
		// Uses the protect-item wording, with the item's name and description, when an item id is
		// set; otherwise uses the plain confirmation.
		if (useItemId_.Length == 0) {
			baseMessage = string.Format(msgTable_.getMessage("DECK_MSG_SKILL_CONFIIMATION"),
				msgTable_.getMessage(bmess));
		} else {
			ItemsTableAccessor iTable = Singleton<ItemsTableAccessor>.Instance;
			string useItemKindId = Singleton<PotionTableAccessor>.Instance.getItemId(useItemId_);
			baseMessage = string.Format(msgTable_.getMessage("DECK_MSG_SKILL_CONFIIMATION_USEPROTECT"),
				iTable.getName(useItemKindId), iTable.getDesc(useItemKindId),
				msgTable_.getMessage(bmess));
		}
		// The gold line shows the current gold and the gold left after paying moneyCost_.
		windowMessage = buildString(
			baseMessage, "\n",
			msgTable_.getMessage("SYSTEM_MSG_GOLD"),
			common.moneyObj.HaveMoney, msgTable_.getMessage("DECK_MSG_ARROW"),
			common.moneyObj.HaveMoney - moneyCost_, "\n",
			msgTable_.getMessage("DECK_MSG_CONFLATE_RIGHT"));
		GameObject confirmationWindow = ServiceLocator<WindowController>.Instance.create("skillAccessionConfimationWindow",
			"confimation", null, true, false, true, delegate (WindowController.WindowResult result) {
			// Only an OK result starts the request; every button that could interrupt it is
			// disabled first, and other results do nothing.
			if (result.id == WindowController.WindowResultId.ok) {
				conflateDecision_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				skillAccessionConnection();
				common.caneclButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				closeButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			}
		});
		CharacterStatus rootStatus = (CharacterStatus)rootPost.PostCharacterList[0].ParentBase.Status;
		CharacterStatus leafStatus = (CharacterStatus)leafPost.PostCharacterList[0].ParentBase.Status;
		// Clone gives a new array, so the preview swaps in the leaf skill at the same slot index
		// without changing the root's own Skill array.
		Skill[] tmp = (Skill[])rootStatus.Skill.Clone();
		tmp[leafSkill_.SelectSkillIndex] = leafStatus.Skill[leafSkill_.SelectSkillIndex];
		confirmationWindow.GetComponent<SkillConfimationWindow>().setUp(rootStatus.Grade, rootStatus.Skill, tmp, windowMessage);
	}

	/// <summary>
	/// リーフを更新する
	/// </summary>
	/// <param name="leaf">Leaf.</param>
	/// <param name="newStatusHash">New status hash.</param>
	private void refleshLeaf(CharacterConflateFablic leaf, Hashtable newStatusHash) {
		// Remove, refresh, then add is required, because addData keeps existing keys and the odds
		// must be recomputed from the refreshed status.
		removeData((CharacterStatus)leaf.ParentBase.Status);
		leaf.ParentBase.refresh(newStatusHash);
		addData((CharacterStatus)leaf.ParentBase.Status);
	}

	/// <summary>
	/// ネット結合：承継
	/// </summary>
	private void skillAccessionConnection() {
		CharacterConflateFablic leaf = leafPost.PostCharacterList[0];
		CharacterStatus status = (CharacterStatus)rootFablic_.ParentBase.Status;
		CharacterStatus leafStatus = (CharacterStatus)leaf.ParentBase.Status;

		// 演出クリーンナップ待ち
		ServiceLocator<RegularGarbageCollector>.Instance.disableTimerUnloadUnusedAssets(5f);

		// プレビューからの演出移行
		deckScene_.preview_.setPreview(rootFablic_, DeckMode.Mode.Conflate_Skill);
		// Set before the request; it is cleared either when useResources fails or at the end of
		// Effect.
		isSkillEffect_ = true;

		// RpcQueue supplies the WebApiClient as the sender of this delegate.
		ServiceLocator<RpcQueue>.Instance.predicable(delegate (System.Object sender) {

			// カードへのガードを外す
			CharacterConflatePreview_Character character = transform.parent.parent.FindChild("preview").FindChild("Character").GetComponent<CharacterConflatePreview_Character>();
			character.protect.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			character.protectRelease.SetControlState(UIButton.CONTROL_STATE.DISABLED);

			WebApiClient webApi = (WebApiClient)sender;
			// Int32.Parse throws FormatException if a status Id is not numeric.
			Int32 rootId = Int32.Parse(status.Id);
			Int32 leafId = Int32.Parse(leafStatus.Id);
			// The literal "empty" is sent when no protect item is chosen.
			String itemId = "empty";
			if (useItemId_.Length > 0) {
				itemId = useItemId_;
			}
			// The server receives each side's own index_ for the selected slot, not the UI list
			// index.
			webApi.skillAccessionCharacters(rootId, status.Skill[rootSkill_.SelectSkillIndex].index_,
				leafId, leafStatus.Skill[leafSkill_.SelectSkillIndex].index_, itemId,
				delegate(System.Object result) {
				HashAccessor accessor = new HashAccessor((Hashtable)result);
				Boolean success = accessor.getBool("isSucceed");
				// リソースの消費
				Hashtable useCosts = accessor.getHash("useCost");
				// If useResources returns false, no effect plays; only the close button comes
				// back, while the decision and cancel buttons stay disabled as accessionRun left
				// them.
				if (!useResources(useCosts)) {
					isSkillEffect_ = false;
					if (closeButton_ != null) {
						closeButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
					}
					return;
				}
				// The leaf counts as destroyed only when the removed character id equals the
				// leaf's Id; any other id means it survived.
				String destCardId = ((Hashtable)result)["removeCharacterId"].ToString();
				Boolean isDestroy = true;
				if (destCardId != leafStatus.Id) {
					isDestroy = false;				
				}
				// The callback runs only after Effect's effectEnd finishes, so list, gold and
				// window updates wait for the effect to end.
				StartCoroutine(Effect(success, isDestroy,
					delegate() {
					Hashtable responseHash = (Hashtable)result;
					if (isDestroy) {
						deleteLeafCards();
					}
					else {
						leaf.returnBase(true);
					}
					deckScene_.ClickCardFablic(rootFablic_);
					common.moneyObj.setHaveMoney(StatusView.Status.getResourceValue(UserStatus.resourcesGoldKeyName_g));
					// The reply's numbers are boxed doubles, and C# unboxing needs the exact type,
					// hence the cast through double before int.
					deckScene_.SkillAccessionPoint = (int)(double)responseHash["inheritPoint"];
					setInheritPointObj();
					String usedItemId = String.Empty;
					String itemName = String.Empty;
					// Only the first used item, key "0", is named in messages.
					if (((Hashtable)responseHash["useItems"]).Count > 0) {
						usedItemId = ((Hashtable)responseHash["useItems"])["0"].ToString();
						itemName = Singleton<ItemsTableAccessor>.Instance.getName(Singleton<PotionTableAccessor>.Instance.getItemId(usedItemId));
					}					
					// On success the new root status comes from destCharacter and the window
					// compares the old and new skills; if the leaf survived, its status and cached
					// odds are refreshed from srcCharacter.
					if (success == true) {
						// 新しいステータスを反映する
						CharacterStatus newStat = (CharacterStatus)setNewStatus(accessor.getHash("destCharacter"));
						// ウィンドウ生成
						GameObject successWindow = ServiceLocator<WindowController>.Instance.create("skillAccessionSuccessWindow", "skill", null, true, false, true, null);
						SkillSuccessWindow sWindow = successWindow.GetComponent<SkillSuccessWindow>();
						sWindow.setUp(status.Grade, status.Skill, newStat.Skill, rootSkill_.SelectSkillIndex, isDestroy, itemName);
						sWindow.CardTexture = rootCard;
						ServiceLocator<SoundPlayer>.Instance.sePlay("se063");
						if (isDestroy == false) {
							refleshLeaf(leaf, accessor.getHash("srcCharacter"));
						}
					} else {
						string logMessage = string.Empty;
						// On failure the message depends on whether the leaf was destroyed or was
						// kept by the item.
						if (isDestroy == true) {
							logMessage = msgTable_.getMessage("DECK_MSG_SKILL_RESULT_FAILD");
						} else {
							logMessage = string.Format(msgTable_.getMessage("DECK_MSG_SKILL_RESULT_ITEMFAILD"), itemName);
						}
						ServiceLocator<WindowController>.Instance.createMessageWindowCM(logMessage, true, false, true, null);
						ServiceLocator<SoundPlayer>.Instance.sePlay("se064");
					}
				}));
			});
		});
	}

	/// <summary>
	/// Effect the specified success, destroy and callback.
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	/// <param name="destroy">If set to <c>true</c> destroy.</param>
	/// <param name="callback">Callback.</param>
	private IEnumerator Effect(bool success, bool destroy, DeckConflate.effectEndCallback callback) {

		AsyncAssetLoader loder = ServiceLocator<AsyncAssetLoader>.Instance;

		prepareConflateEffect();
		// 演出中はエフェクトルートのコライダーを画面全体にする
		((BoxCollider)common.effectRoot_.collider).size =
			new Vector3(ServiceLocator<Configs>.Instance.ScreenSize.x, ServiceLocator<Configs>.Instance.ScreenSize.y, 10);

		// 画像初期化
		leafCard = null;
		bustUp = null;
		rootCard = null;

		// 演出開始
		Int32 result = 0;
		if (success == true) {
			result += successNumber;
		}
		if (destroy) {
			result += destoroyNumber;
		}

		// Started by name so that the StopCoroutine calls by name below can stop it after
		// effectEnd returns.
		StartCoroutine("skillEffect", result);

		// 演出待機
		yield return StartCoroutine(effectEnd(callback));
		StopCoroutine("skillEffect");
		StopCoroutine("resultEffect");

		// アセット削除
		loder.cancel<Texture2D>(bustUpHandle_);
		loder.cancel<Texture2D>(leafCardHandle_);
		// エフェクト削除
		if (effect != null) {
			Destroy(effect);
			effect = null;
		}
		if (r_effect != null) {
			Destroy(r_effect);
			r_effect = null;
		}
		((BoxCollider)common.effectRoot_.collider).size = Vector3.zero;

		//演出終了
		isSkillEffect_ = false;
		if (closeButton_ != null) {
			closeButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		ServiceLocator<RegularGarbageCollector>.Instance.disableTimerUnloadUnusedAssets(5f);
	}

	/// <summary>
	/// Skills the effect.演出エフェクトの生成を行う
	/// </summary>
	/// <returns>The effect.</returns>
	/// <param name="res">成功・破壊フラグ</param>
	private IEnumerator skillEffect(Int32 res) {

		// Decodes the flags packed by Effect; for example, 2 gives result false and destroy true.
		Boolean result = ((res & successNumber) == successNumber);
		Boolean destroy = ((res & destoroyNumber) == destoroyNumber);
		CharacterConflateFablic leaf = leafPost.PostCharacterList[0];
		CharacterStatus status = (CharacterStatus)rootFablic_.ParentBase.Status;
		CharacterStatus leafStatus = (CharacterStatus)leaf.ParentBase.Status;
		// 絵柄取得
		string rootImage = charaTable_.getImageName(status.BaseCardId, status.Grade, "_1_03");
		string rootAssetName = charaTable_.getAssetName(status.BaseCardId, status.Grade);
		// Both card images load asynchronously, and their callbacks fill rootCard and leafCard,
		// which the loop below waits on.
		rootCardHandle_ = ServiceLocator<AsyncAssetLoader>.Instance.load(rootAssetName, rootImage, string.Empty, delegate (Texture2D texture) {
			rootCard = texture;
		});
		string leafImage = charaTable_.getImageName(leafStatus.BaseCardId, leafStatus.Grade, "_1_03");
		string leafAssetName = charaTable_.getAssetName(leafStatus.BaseCardId, leafStatus.Grade);
		leafCardHandle_ = ServiceLocator<AsyncAssetLoader>.Instance.load(leafAssetName, leafImage, string.Empty, delegate (Texture2D texture) {
			leafCard = texture;
		});
		// ロード待ち
		while (leafCard == null || rootCard == null) {
			yield return null;
		}
		Debug.Log("leaf=" + leafCard + " root=" + rootCard);
		// 演出生成
		effect = ((GameObject)Instantiate(SceneResources.load<GameObject>(effectFileName_)));
		effect.AddComponent<ModelEffectModifier>().setup(effect);
		effect.transform.parent = common.effectRoot_;
		effect.transform.localPosition = Vector3.zero;

		// 立ち絵イメージ
		string bustImage = charaTable_.getImageName(status.BaseCardId, status.Grade, "_3_01");
		string assetName = charaTable_.getAssetName(status.BaseCardId, status.Grade);
		// The bust-up load is started here but not awaited; resultEffect waits for bustUp before
		// it runs.
		bustUpHandle_ = ServiceLocator<AsyncAssetLoader>.Instance.load(assetName , bustImage, string.Empty, delegate(Texture2D texture) {
			bustUp = texture;
		});
		if (effectCamera_ != null) {
			// 移動
			Vector3 levelUpEffectCemeraPos = new Vector3(-11277f, -720f, 10000f);
			// The camera's position is saved before moving so that resultEffect can restore it at
			// the end.
			effectCameraPos_ = effectCamera_.transform.localPosition;
			effectCamera_.transform.localPosition = levelUpEffectCemeraPos;
			effectCamera_.camera.orthographicSize = 360f;
		}

		// 演出時間
		yield return new WaitForSeconds(6f);

		// 演出削除
		Destroy(effect);
		effect = null;
		// The result effect plays only if skip_ is still false; skip_ is then set true either way.
		if (skip_ == false) {
			yield return StartCoroutine("resultEffect", res);
		}
		skip_ = true;
	}

	/// <summary>
	/// Skills the effect.
	/// </summary>
	/// <returns>The effect.</returns>
	/// <param name="successAndDestroy">成功・破壊フラグ</param>
	private IEnumerator resultEffect(Int32 successAndDestroy)
	{

		Boolean success = ((successAndDestroy & successNumber) == successNumber);
		Boolean destroy = ((successAndDestroy & destoroyNumber) == destoroyNumber);
		// Waits for the bust-up texture that skillEffect started loading.
		while (bustUp == null) {
			yield return null;
		}
		string filename;
		// 失敗・成功演出生成
		if (success == true) {
			filename = succesEffect;
		} else {
			filename = failedEffect;
		}

		// 演出生成
		r_effect = ((GameObject)Instantiate(SceneResources.load<GameObject>(filename)));
		if (effectCamera_ != null) {
			// 移動
			Vector3 levelUpEffectCemeraPos = new Vector3(-11277f, -720f, 10000f);
			effectCamera_.transform.localPosition = levelUpEffectCemeraPos;
			effectCamera_.camera.orthographicSize = 360f;
		}

		// 演出時間
		yield return new WaitForSeconds(3f);
		// 演出削除
		Destroy(r_effect);

		// The extra emitter plays after the result whenever the leaf survived, on success or
		// failure, unless skipped.
		if (destroy == false && skip_ == false) {
			//演出生成
			r_effect = ((GameObject)Instantiate(SceneResources.load<GameObject>(failedResurrectionEffect)));
			// 演出時間
			yield return new WaitForSeconds(4f);
			// 演出削除
			Destroy(r_effect);
		}

		// Puts the camera back at the position skillEffect saved.
		if (effectCamera_ != null) {
			// 待避場所への移動
			effectCamera_.transform.localPosition = effectCameraPos_;
		}
		r_effect = null;
		skip_ = true;
	}

	/// <summary>
	/// Gets the accession odds.
	/// </summary>
	/// <returns>The accession odds.</returns>
	/// <param name="skill">Skill.</param>
	/// <param name="root">Root.</param>
	private Int32 getAccessionOdds(Skill skill, CharacterStatus root) {
		// Returns 0 unless the skill is inheritable, lists a troop class, matches the root's class
		// or "all", and needs a grade no higher than the root's. Otherwise it returns the table
		// ratio plus bonuses, and any failed condition makes it 0. Example: ratio 30 with
		// condition "sex_10_X" gives 40 when the root's lowercased gender string is X, and 30
		// otherwise.
		if (skillTable_.getInheritFlag(skill.id_) == false) {
			// 継承フラグが立っていない場合
			return 0;
		}
		ArrayList classes = skillTable_.getInheritClass(skill.id_);
		if (classes.Count == 0) {
			return 0;
		}
		bool hit = false;
		foreach (object x in classes) {
			string susp = x.ToString();
			// "all" matches any troop class; the first match ends the search.
			if (susp == "all" || susp == charaTable_.getTroopClass(root.BaseCardId)) {
				hit = true;
				break;
			}
		}
		if (hit != true || skillTable_.getInheritGrade(skill.id_) > root.Grade) {
			// 継承可能クラスにルートキャラが含まれていない場合か
			// 継承可能最低限グレードにルートキャラが満たない場合
			return 0;
		}
		Int32 odds = skillTable_.getInheritRatio(skill.id_);
		ArrayList conditions = skillTable_.getInheritCondition(skill.id_);
		// With no extra conditions, the base ratio is returned unchanged.
		if (conditions.Count <= 0) {
			return odds;
		}

		// ここから追加の条件文が入る場合
		int sumbetter = 0;
		for (int i = 0; i < conditions.Count; i++) {
			string condition = conditions[i].ToString();
			string[] splits = condition.Split('_');
			// 文章条件から、親カードが条件化をチェック
			bool can = canAccessCondition(root, splits);
			if (can != true) {
				// 一つでも条件に当てはまらなければ
				return 0;
			}
			// 条件が当てはまった場合オッツ値を増加
			sumbetter += calcOddsCondition(root, splits);
		}
		return odds + sumbetter;
	}

	/// <summary>
	/// 条件項目に当てはまるか判定する
	/// </summary>
	/// <returns><c>true</c>, if for condition was accessed, <c>false</c> otherwise.</returns>
	/// <param name="root">Root キャラステータス</param>
	/// <param name="splits">条件の文面</param>
	private bool canAccessCondition(CharacterStatus root, string[] splits) {
		// If the second token is not "invalid" or "valid", the entry is a bonus, not a gate, so it
		// passes here. Otherwise the first token must be a conditionList key, or the lookup
		// throws.
		if (judgeList.ContainsKey(splits[1]) == false) {
			return true;
		}
		string judgeCondition = conditionList[splits[0]](root.BaseCardId);
		List<string> judgeCompatible = new List<string>();
		// Tokens from index 2 on are the values to compare against.
		for (int i = 2; i < splits.Length; i++) {
			judgeCompatible.Add(splits[i]);
		}
		return judgeList[splits[1]](judgeCondition, judgeCompatible);
	}

	/// <summary>
	/// 条件項目に当てはまるオッツの優遇度を計算する
	/// </summary>
	/// <returns>The odds condition.</returns>
	/// <param name="root">Root.</param>
	/// <param name="splits">Splits.</param>
	private int calcOddsCondition(CharacterStatus root, string[] splits) {
		// Only bonus entries count here: the first token must be known, and the second must not be
		// a judge key. A matching bonus adds int.Parse of the second token, which throws if it is
		// not numeric.
		if (conditionList.ContainsKey(splits[0]) == false || judgeList.ContainsKey(splits[1])) {
			return 0;
		}
		string judgeCondition = conditionList[splits[0]](root.BaseCardId);
		List<string> judgeCompatible = new List<string>();
		for (int i = 2; i < splits.Length; i++) {
			judgeCompatible.Add(splits[i]);
		}
		if (valid(judgeCondition, judgeCompatible) == true) {
			return int.Parse(splits[1]);
		}
		return 0;
	}

	/// <summary>
	/// 装備中のキャラの性別を取得する
	/// </summary>
	/// <returns>装備中のキャラの性別</returns>
	private string conditionGender(string characterBaseId) {
		// Gender is lowercased before comparison; the master family and character code strings are
		// compared exactly as ToString returns them.
		return charaTable_.getGender(characterBaseId).ToString().ToLower();
	}

	/// <summary>
	/// 装備中のキャラのマスター系統IDを取得する
	/// </summary>
	/// <returns>装備中のキャラのマスター系統ID</returns>
	private string conditionMasterFamily(string characterBaseId) {
		return charaTable_.getMastersFamilyId(characterBaseId).ToString();
	}

	/// <summary>
	/// 装備中のキャラのキャラクターコードを取得する
	/// </summary>
	/// <returns>装備中のキャラのキャラクターコード</returns>
	private string conditionCharacterCode(string characterBaseId) {
		return charaTable_.getCharacterCode(characterBaseId).ToString();
	}

	/// <summary>
	/// 装備キャラクターの条件が、マスター条件に存在しないかどうかを判定する
	/// </summary>
	/// <param name="judgeCondition">Judge condition.</param>
	/// <param name="judgeList">Judge list.</param>
	private bool invalid(string judgeCondition, List<string> judgeList) {
		// Returns true when the value is absent, including for an empty list.
		foreach (string condition in judgeList) {
			if (judgeCondition == condition) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// 装備キャラクターの条件が、マスター条件に存在するかどうかを判定する
	/// </summary>
	/// <param name="judgeCondition">Judge condition.</param>
	/// <param name="judgeList">Judge list.</param>
	private bool valid(string judgeCondition, List<string> judgeList) {
		// Returns true only when the value is present, so an empty list gives false.
		foreach (string condition in judgeList) {
			if (judgeCondition == condition) {
				return true;
			}
		}
		return false;
	}

	protected override void setEffectSkipButton()
	{
		// Pressing skip sets skip_, which skillEffect and resultEffect check;
		// resetEffectSkipButton swaps in an empty delegate so later presses do nothing.
		UIButton skipButton = DeckConflate.deckBack_.deckSkill_g.GetSkipButton();
		skipButton.SetValueChangedDelegate(delegate(IUIObject obj) {
			skip_ = true;
		});	
	}

	protected override void resetEffectSkipButton()
	{
		UIButton skipButton = DeckConflate.deckBack_.deckSkill_g.GetSkipButton();
		skipButton.SetValueChangedDelegate(delegate(IUIObject obj) {});
	}

	protected override void maskOn()
	{
		// Shows or hides the deckSkill_g mask in deckBack_ for the base class.
		DeckConflate.deckBack_.deckSkill_g.MaskOn();
	}

	protected override void maskOff()
	{
		DeckConflate.deckBack_.deckSkill_g.MaskOff();
	}

}
