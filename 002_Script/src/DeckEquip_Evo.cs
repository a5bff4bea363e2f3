/// <summary>
/// Runs the equipment evolution screen. The player posts one material card onto the root equipment
/// and sees the success odds and gold cost. After confirming, a grade-up request goes to the server
/// and an effect sequence plays. startCall limits the card list to valid materials and sets the
/// cost, and postCallBack refreshes the odds and buttons each time the leaf post changes. The
/// confirmation window's OK runs evolutionFablicConnection, which checks the cards locally, queues
/// equipGradeUp, checks the reply and starts Effect; Effect's callback deletes the material and
/// shows the result window. isEvolutionEffect_ and skip_ are shared by the request, the effect
/// coroutines and the skip button.
/// </summary>
public class DeckEquip_Evo : DeckConflate
{
	private const string resultKey_ = "result";

	private const string usedIdKey_ = "usedId";

	private const string useResourcesKey_ = "usedResources";

	private const string useItemKey_ = "usedItemId";

	private const string gradeKey_ = "grade";

	private const string equipDataKey_ = "EquipData";

	private const string newSkillsKey_ = "learningSkills";

	private const string effectFileName_ = "eff_Equip_Rev_Emitter";

	private const string skillEffect = "eff_Equip_Rev_SuccessSkill_Emitter";

	private const string succesEffect = "eff_Equip_Rev_Success_Emitter";

	private const string failedEffect = "eff_Equip_Rev_Failure_Emitter";

	public UIButton conflateDecision_;

	public PackedSprite evoFont_;

	public SpriteText success_;

	/// <summary>
	/// Gold needed for the grade-up, set in startCall from the root's grade. postCallBack compares
	/// it with the gold held, and the confirmation text subtracts it.
	/// </summary>
	private int moneyCost_;

	private EventCoefTableAccessor coefTable_;

	private MessageTableAccessor msgTable_;

	private EquipTableAccessor equipTable_;

	private EquipSkillTableAccessor skillTable_;

	/// <summary>
	/// Set true when the request is queued. It goes back to false when a reply is rejected or when
	/// Effect finishes its teardown.
	/// </summary>
	private bool isEvolutionEffect_;

	private UIButton closeButton_;

	/// <summary>
	/// Found by name in Start and possibly null, so every camera move is guarded.
	/// </summary>
	private UnityEngine.GameObject effectCamera_;

	/// <summary>
	/// Camera position saved by evolitionEffect before it moves the camera and restored at the end
	/// of resultEffect.
	/// </summary>
	private UnityEngine.Vector3 effectCameraPos_;

	/// <summary>
	/// Loader handles kept so Effect can cancel the bust-up and leaf texture loads once the
	/// sequence ends.
	/// </summary>
	private uint bustUpHandle_;

	private uint leafCardHandle_;

	private uint rootCardHandle_;

	/// <summary>
	/// Emitter instances from evolitionEffect and resultEffect. Effect destroys any still alive
	/// when the sequence ends early.
	/// </summary>
	private UnityEngine.GameObject effect;

	private UnityEngine.GameObject r_effect;

	public bool IsEvolutionEffect
	{
		get
		{
			return isEvolutionEffect_;
		}
	}

	private void Awake()
	{
		createPostMark(DeckMode.Mode.Conflate_Evolution);
		// Registered in Awake so changes to the leaf post reach postCallBack before Start runs.
		leafPost.setCallback(delegate
		{
			postCallBack(leafPost);
		});
	}

	private void Start()
	{
		coefTable_ = Singleton<EventCoefTableAccessor>.Instance;
		msgTable_ = Singleton<MessageTableAccessor>.Instance;
		equipTable_ = Singleton<EquipTableAccessor>.Instance;
		skillTable_ = Singleton<EquipSkillTableAccessor>.Instance;
		// deckBack_ is a static field shared through DeckConflate, so it is filled only when no
		// instance has set it yet.
		if (DeckConflate.deckBack_ == null)
		{
			DeckConflate.deckBack_ = Deck2Back.Instance;
		}
		isEvolutionEffect_ = false;
		if (closeButton_ == null)
		{
			closeButton_ = ((Deck2BackButton)UnityEngine.Object.FindObjectOfType(typeof(Deck2BackButton))).closeButton_g;
		}
		effectCamera_ = UnityEngine.GameObject.Find("EffectCamera");
	}

	/// <summary>
	/// With an empty post, cancel, decision and item are disabled and the odds drop to 0. Otherwise
	/// the odds come from the first posted card. The item is enabled only below 100, so at exactly
	/// 100 its earlier state is kept.
	/// </summary>
	private void postCallBack(CharacterConflatePost post)
	{
		if (leafPost.PostCharacterList.Count == 0)
		{
			common.caneclButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			conflateDecision_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			setItemEnable(false);
			Odds = 0;
		}
		else
		{
			common.caneclButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			EquipStatus food = (EquipStatus)leafPost.PostCharacterList[0].ParentBase.Status;
			conflateDecision_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			Odds = getSuccessOdds((EquipStatus)rootFablic_.ParentBase.Status, food);
			if (Odds < 100)
			{
				setItemEnable(true);
			}
		}
		// Runs after both branches, so lacking gold always overrides the decision button's NORMAL
		// state.
		if (moneyCost_ > common.moneyObj.HaveMoney)
		{
			conflateDecision_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
	}

	/// <summary>
	/// Undoes what startCall locked: the refine and sort controls, the filtered list and the item
	/// choice. It then returns to the first page before the base teardown.
	/// </summary>
	public override void endCall(DeckModeObject.Callback callback)
	{
		deckScene_.cards_.equipSortRefine_.enebleRefine(enabled: true, string.Empty);
		deckScene_.cards_.equipSortRefine_.defaultRefine();
		deckScene_.cards_.headPage();
		deckScene_.cards_.renewView();
		common.setItem(string.Empty, 0, 0);
		base.endCall(callback);
	}

	public override void startCall()
	{
		// Odds and item are reset before base.startCall so no earlier selection carries over.
		Odds = 0;
		setItemEnable(false);
		base.startCall();
		deckScene_.cards_.equips_.Refine(delegate(CardStatus x)
		{
			EquipStatus equipStatus = (EquipStatus)x;
			// Keeps cards that share the root's BaseCardId, plus wildcards. The root itself passes
			// this filter, and evolutionFablicConnection later rejects it by Id.
			return equipStatus.BaseCardId == ((EquipStatus)rootFablic_.ParentBase.Status).BaseCardId || DeckScene.checkWildCard(equipStatus);
		});
		deckScene_.cards_.headPage();
		deckScene_.cards_.renewView();
		deckScene_.cards_.equipSortRefine_.enebleRefine(enabled: false, Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_REFINE_CONFLATE"));
		conflateDecision_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		moneyCost_ = getCost();
		common.moneyObj.setNeedMoney(moneyCost_);
		// A root not at exactly its max level gets a client error. Its callback leaves for Make
		// mode and closes the back panel if that panel is in equip evolution mode.
		if (((EquipStatus)rootFablic_.ParentBase.Status).Level != ((EquipStatus)rootFablic_.ParentBase.Status).MaxLevel)
		{
			DeckMode.createClientError("DECK_MSG_ERROR_EVOMAXLEVEL", delegate
			{
				deckScene_.mode_.changeMode(DeckMode.Mode.Make);
				if (DeckConflate.deckBack_.Mode == Deck2Back.DECK_MODE.DECK_MODE_EQUIP_EVOLUTION)
				{
					DeckConflate.deckBack_.onClose();
				}
			});
		}
	}

	/// <summary>
	/// Builds the confirmation text. With an item chosen, its potion id is mapped to an item id for
	/// the name and description. Gold is shown as held, then after cost: 5000 held and a 1200 cost
	/// shows 5000 and 3800.
	/// </summary>
	public void evolutionFablicRun()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se062");
		string confirmText = string.Empty;
		if (useItemId_.Length == 0)
		{
			confirmText = msgTable_.getMessage("DECK_MSG_EQUIP_EVOLUTION_CONFIRMATION");
		}
		else
		{
			ItemsTableAccessor items = Singleton<ItemsTableAccessor>.Instance;
			string itemId = Singleton<PotionTableAccessor>.Instance.getItemId(useItemId_);
			confirmText = string.Format(msgTable_.getMessage("DECK_MSG_EQUIP_EVOLUTION_CONFIRMATIONITEM"), items.getName(itemId), items.getDesc(itemId));
		}
		string message = DeckConflate.buildString(confirmText, "\n", msgTable_.getMessage("SYSTEM_MSG_GOLD"), common.moneyObj.HaveMoney, msgTable_.getMessage("DECK_MSG_ARROW"), common.moneyObj.HaveMoney - moneyCost_, "\n", msgTable_.getMessage("DECK_MSG_CONFLATE_RIGHT"));
		UnityEngine.GameObject window = ServiceLocator<WindowController>.Instance.createMessageWindowBM(message, true, false, true, null);
		// Decision, cancel and close stay disabled while the request runs. Only close is
		// re-enabled later, on a rejected reply or at the end of Effect.
		window.GetComponent<MessageWindow>().OkButtonCallback = delegate
		{
			conflateDecision_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			evolutionFablicConnection();
			common.caneclButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			closeButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		};
	}

	private void evolutionFablicConnection()
	{
		// Guard against an empty post; the material is always the first posted card.
		if (leafPost.PostCharacterList.Count == 0)
		{
			return;
		}
		EquipStatus baseStatus = (EquipStatus)rootFablic_.ParentBase.Status;
		EquipStatus equipStatus = (EquipStatus)leafPost.PostCharacterList[0].ParentBase.Status;
		string errorMessageId = string.Empty;
		// Checks run in order and the first match wins: a different base id without a wildcard,
		// then the same card as the root, then a root below max level.
		if (baseStatus.BaseCardId != equipStatus.BaseCardId && !DeckScene.checkWildCard(equipStatus))
		{
			errorMessageId = "DECK_MSG_ERROR_EVOBASEID";
		}
		else if (baseStatus.Id == equipStatus.Id)
		{
			errorMessageId = "DECK_MSG_ERROR_EVOID";
		}
		else if (baseStatus.Level < baseStatus.MaxLevel)
		{
			errorMessageId = "DECK_MSG_ERROR_EVOMAXLEVEL";
		}
		if (errorMessageId.Length > 0)
		{
			// On any error, every posted card is returned to the list.
			DeckMode.createClientError(errorMessageId, delegate
			{
				foreach (CharacterConflateFablic postCharacter in leafPost.PostCharacterList)
				{
					postCharacter.returnBase(true);
				}
			});
		}
		else
		{
			ServiceLocator<RegularGarbageCollector>.Instance.disableTimerUnloadUnusedAssets(5f);
			deckScene_.preview_.setPreview(rootFablic_, DeckMode.Mode.EquipConflate_Evolution);
			isEvolutionEffect_ = true;
			// predicable queues the delegate; the sender it passes is the WebApiClient used for
			// the call.
			ServiceLocator<RpcQueue>.Instance.predicable(delegate(object sender)
			{
				// Reaches the equipment preview by its hierarchy path, the grandparent's
				// preview/Equipment, and locks its protect buttons during the request.
				CharacterConflatePreview_Equip equipPreview = base.transform.parent.parent.FindChild("preview").FindChild("Equipment").GetComponent<CharacterConflatePreview_Equip>();
				equipPreview.protect.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				equipPreview.protectRelease.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				int baseCharacterId = int.Parse(baseStatus.Id);
				int materialCharacterId = int.Parse(equipStatus.Id);
				UnityEngine.Debug.Log(baseCharacterId.ToString() + "&" + materialCharacterId.ToString());
				// Sent as the item id when no item is chosen.
				string itemId = "empty";
				if (useItemId_.Length != 0)
				{
					itemId = useItemId_;
				}
				((WebApiClient)sender).equipGradeUp(baseCharacterId, materialCharacterId, itemId, delegate(object res)
				{
					System.Collections.Hashtable reply = (System.Collections.Hashtable)res;
					// Three checks each stop the sequence with no effect, clear the flag and
					// re-enable close. The reply must have no errorReason, its usedId must match
					// the material's Id, and useResources must accept usedResources.
					if (reply.ContainsKey("errorReason"))
					{
						isEvolutionEffect_ = false;
						if (closeButton_ != null)
						{
							closeButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
						}
					}
					else
					{
						HashAccessor hashAccessor = new HashAccessor(reply);
						bool result = false;
						// Only the exact string "succeeded" counts as success; any other value
						// plays the failure path.
						if (hashAccessor.getString("result") == "succeeded")
						{
							result = true;
						}
						int usedId = hashAccessor.getInt("usedId");
						UnityEngine.Debug.Log("use equip id : " + usedId);
						if (usedId.ToString() != equipStatus.Id)
						{
							isEvolutionEffect_ = false;
							if (closeButton_ != null)
							{
								closeButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
							}
						}
						else
						{
							System.Collections.Hashtable usedResources = hashAccessor.getHash("usedResources");
							if (!useResources(usedResources))
							{
								isEvolutionEffect_ = false;
								if (closeButton_ != null)
								{
									closeButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
								}
							}
							else
							{
								int newgrade = hashAccessor.getInt("grade");
								System.Collections.Hashtable learningSkills = hashAccessor.getHash("learningSkills");
								// The new grade, success and whether any skill was learned drive
								// the effect. The delegate runs once Effect's wait ends.
								StartCoroutine(Effect(newgrade, result, learningSkills.Count > 0, delegate
								{
									deleteLeafCards();
									// Gold is refreshed from the user status's gold resource
									// rather than from moneyCost_.
									common.moneyObj.setHaveMoney(StatusView.Status.getResourceValue(UserStatus.resourcesGoldKeyName_g));
									if (result)
									{
										UnityEngine.GameObject windowObject = ServiceLocator<WindowController>.Instance.create("evoSuccessWindow", "DeckEvo", null, true, false, true, null);
										EvoSuccessWindow successWindow = windowObject.GetComponent<EvoSuccessWindow>();
										// The new status is built from the reply's equip data. The
										// old texture is rootCard, which evolitionEffect loaded.
										EquipStatus newStatus = (EquipStatus)setNewStatus(hashAccessor.getHash("equipData"));
										successWindow.OldEquipTexture = rootCard;
										GameObjectUtil.SetActiveRecursively(successWindow.oldCardObj_.gameObject, false);
										successWindow.oldCardObj_.active = false;
										string imageName = equipTable_.getImageName(newStatus.BaseCardId, newStatus.Grade);
										string assetName = equipTable_.getAssetName(newStatus.BaseCardId, newStatus.Grade);
										// Loads asynchronously, so the window can appear before
										// the new texture is set.
										ServiceLocator<AsyncAssetLoader>.Instance.load(assetName, imageName, string.Empty, delegate(UnityEngine.Texture2D texture)
										{
											successWindow.NewEquipTexture = texture;
											GameObjectUtil.SetActiveRecursively(successWindow.newCardObj_.gameObject, false);
										});
										string gradeLabel = msgTable_.getMessage("DECK_MSG_GRADE");
										string levelLabel = msgTable_.getMessage("DECK_MSG_LEVEL");
										// Reads as old grade and level, an arrow, then the new
										// grade and new level, followed by the growth message.
										string message = DeckConflate.buildString(gradeLabel, baseStatus.Grade, " ", levelLabel, " ", baseStatus.Level, " ", msgTable_.getMessage("DECK_MSG_ARROW"), " ", gradeLabel, newgrade, "  ", levelLabel, " ", newStatus.Level, "\n", msgTable_.getMessage("DECK_MSG_CONFLATE_GROWEQUIPMENT"));
										if (learningSkills.Count > 0)
										{
											message = message + "\n\n" + msgTable_.getMessage("DECK_MSG_EVOLUTION_NEWSKILL");
											// Each learned skill's value is a hashtable whose "id"
											// is resolved through the skill table and then the
											// message table.
											foreach (System.Collections.DictionaryEntry item in learningSkills)
											{
												System.Collections.Hashtable learnedSkill = (System.Collections.Hashtable)item.Value;
												message = message + "\n" + msgTable_.getMessage(skillTable_.getName(learnedSkill["id"].ToString())) + " " + msgTable_.getMessage("DECK_MSG_EVO_NEWSKILL_LEARN");
											}
										}
										successWindow.msgText_.Text = message;
										// Closing the success window returns to Make mode, as the
										// startCall error does.
										successWindow.callback_ = delegate
										{
											deckScene_.mode_.changeMode(DeckMode.Mode.Make);
											if (DeckConflate.deckBack_.Mode == Deck2Back.DECK_MODE.DECK_MODE_EQUIP_EVOLUTION)
											{
												DeckConflate.deckBack_.onClose();
											}
										};
										ServiceLocator<SoundPlayer>.Instance.sePlay("se063");
									}
									else
									{
										// Failure uses a small message window whose text is
										// replaced by the failure message.
										System.Collections.Hashtable param = new System.Collections.Hashtable();
										param.Add("DialogCode", "DECK_MSG_CONFLATE_RESULT");
										UnityEngine.GameObject windowObject = ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, param, true, false, true, null);
										windowObject.GetComponentInChildren<SpriteText>().Text = msgTable_.getMessage("DECK_MSG_EVOLUTION_FAILD");
										ServiceLocator<SoundPlayer>.Instance.sePlay("se064");
									}
								}));
							}
						}
					}
				});
			});
		}
	}

	/// <summary>
	/// Resizes the effect root's collider to the screen and starts evolitionEffect. It then waits
	/// on effectEnd with the result callback. Afterward it stops both named coroutines, cancels
	/// pending loads, destroys leftover emitters, shrinks the collider back to zero and re-enables
	/// close.
	/// </summary>
	private System.Collections.IEnumerator Effect(int newgrade, bool result, bool learnSkill, DeckConflate.effectEndCallback callback)
	{
		AsyncAssetLoader loder = ServiceLocator<AsyncAssetLoader>.Instance;
		prepareConflateEffect();
		((UnityEngine.BoxCollider)common.effectRoot_.collider).size = new UnityEngine.Vector3(ServiceLocator<Configs>.Instance.ScreenSize.x, ServiceLocator<Configs>.Instance.ScreenSize.y, 10f);
		// Nulled so the polling loops in evolitionEffect and resultEffect wait for fresh loads,
		// not textures from an earlier run.
		leafCard = null;
		bustUp = null;
		rootCard = null;
		System.Collections.Hashtable evoTable = new System.Collections.Hashtable();
		evoTable.Add("grade", newgrade);
		evoTable.Add("res", result);
		evoTable.Add("learning", learnSkill);
		// Started by name so StopCoroutine can end it; the name form passes one argument, hence
		// the hashtable.
		StartCoroutine("evolitionEffect", evoTable);
		yield return StartCoroutine(effectEnd(callback));
		StopCoroutine("evolitionEffect");
		StopCoroutine("resultEffect");
		loder.cancel<UnityEngine.Texture2D>(bustUpHandle_);
		loder.cancel<UnityEngine.Texture2D>(leafCardHandle_);
		if (effect != null)
		{
			UnityEngine.Object.Destroy(effect);
			effect = null;
		}
		if (r_effect != null)
		{
			UnityEngine.Object.Destroy(r_effect);
			r_effect = null;
		}
		((UnityEngine.BoxCollider)common.effectRoot_.collider).size = UnityEngine.Vector3.zero;
		isEvolutionEffect_ = false;
		if (closeButton_ != null)
		{
			closeButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		ServiceLocator<RegularGarbageCollector>.Instance.disableTimerUnloadUnusedAssets(5f);
	}

	/// <summary>
	/// Loads the root and leaf textures, waits for both, then plays the main emitter for 6 seconds.
	/// On success the new-grade bust-up starts loading during that wait.
	/// </summary>
	private System.Collections.IEnumerator evolitionEffect(System.Collections.Hashtable evoTable)
	{
		int newgrade = (int)evoTable["grade"];
		bool result = (bool)evoTable["res"];
		bool learnSkill = (bool)evoTable["learning"];
		CharacterConflateFablic leaf = leafPost.PostCharacterList[0];
		EquipStatus status = (EquipStatus)rootFablic_.ParentBase.Status;
		EquipStatus leafStatus = (EquipStatus)leaf.ParentBase.Status;
		string rootImage = equipTable_.getImageName(status.BaseCardId, status.Grade);
		string rootAssetName = equipTable_.getAssetName(status.BaseCardId, status.Grade);
		rootCardHandle_ = ServiceLocator<AsyncAssetLoader>.Instance.load(rootAssetName, rootImage, string.Empty, delegate(UnityEngine.Texture2D texture)
		{
			rootCard = texture;
		});
		string leafImage = equipTable_.getImageName(leafStatus.BaseCardId, leafStatus.Grade);
		string leafAssetName = equipTable_.getAssetName(leafStatus.BaseCardId, leafStatus.Grade);
		leafCardHandle_ = ServiceLocator<AsyncAssetLoader>.Instance.load(leafAssetName, leafImage, string.Empty, delegate(UnityEngine.Texture2D texture)
		{
			leafCard = texture;
		});
		while (leafCard == null || rootCard == null)
		{
			yield return null;
		}
		UnityEngine.Debug.Log("leaf=" + leafCard.ToString() + " root=" + rootCard.ToString());
		effect = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(SceneResources.load<UnityEngine.GameObject>("eff_Equip_Rev_Emitter"));
		effect.transform.parent = common.effectRoot_;
		effect.transform.localPosition = UnityEngine.Vector3.zero;
		if (result)
		{
			string bustImage = equipTable_.getImageName(status.BaseCardId, newgrade);
			string assetName = equipTable_.getAssetName(status.BaseCardId, newgrade);
			bustUpHandle_ = ServiceLocator<AsyncAssetLoader>.Instance.load(assetName, bustImage, string.Empty, delegate(UnityEngine.Texture2D texture)
			{
				bustUp = texture;
			});
		}
		if (effectCamera_ != null)
		{
			UnityEngine.Vector3 levelUpEffectCemeraPos = new UnityEngine.Vector3(-11277f, -720f, 10000f);
			effectCameraPos_ = effectCamera_.transform.localPosition;
			effectCamera_.transform.localPosition = levelUpEffectCemeraPos;
			effectCamera_.GetComponent<UnityEngine.Camera>().orthographicSize = 360f;
		}
		yield return new UnityEngine.WaitForSeconds(6f);
		UnityEngine.Object.Destroy(effect);
		effect = null;
		// Result code passed to resultEffect: 0 for failure, 1 for success, 2 for success with a
		// new skill. A learned skill is ignored on failure, so result false with learnSkill true
		// still gives 0.
		if (!skip_)
		{
			int tmp = 0;
			if (result)
			{
				tmp++;
				if (learnSkill)
				{
					tmp++;
				}
			}
			yield return StartCoroutine("resultEffect", tmp);
		}
		// Marks the sequence finished even when resultEffect was skipped.
		skip_ = true;
	}

	/// <summary>
	/// Decodes the code from evolitionEffect. On success it waits for the bust-up texture, then
	/// shows the matching emitter for 3 seconds.
	/// </summary>
	private System.Collections.IEnumerator resultEffect(int successAndSkill)
	{
		bool success = successAndSkill > 0;
		bool learnSkill = successAndSkill > 1;
		if (success)
		{
			while (bustUp == null)
			{
				yield return null;
			}
		}
		string filename;
		if (success)
		{
			if (learnSkill)
			{
				filename = "eff_Equip_Rev_SuccessSkill_Emitter";
			}
			else
			{
				filename = "eff_Equip_Rev_Success_Emitter";
			}
		}
		else
		{
			filename = "eff_Equip_Rev_Failure_Emitter";
		}
		r_effect = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(SceneResources.load<UnityEngine.GameObject>(filename));
		if (effectCamera_ != null)
		{
			UnityEngine.Vector3 levelUpEffectCemeraPos = new UnityEngine.Vector3(-11277f, -720f, 10000f);
			effectCamera_.transform.localPosition = levelUpEffectCemeraPos;
			effectCamera_.GetComponent<UnityEngine.Camera>().orthographicSize = 360f;
		}
		yield return new UnityEngine.WaitForSeconds(3f);
		UnityEngine.Object.Destroy(r_effect);
		if (effectCamera_ != null)
		{
			effectCamera_.transform.localPosition = effectCameraPos_;
		}
		r_effect = null;
		// Marks the result effect finished.
		skip_ = true;
	}

	protected override void deleteLeafCards()
	{
		System.Collections.Generic.List<CharacterConflateBase> deletedBases = new System.Collections.Generic.List<CharacterConflateBase>();
		// Works over a copy of the post's list, so changes returnBase makes to that list do not
		// touch the loop.
		System.Collections.Generic.List<CharacterConflateFablic> leafFablics = new System.Collections.Generic.List<CharacterConflateFablic>(leafPost.PostCharacterList);
		foreach (CharacterConflateFablic item in leafFablics)
		{
			item.returnBase(false);
			deletedBases.Add(item.ParentBase);
		}
		deckScene_.cards_.equips_.deleteCards(deletedBases, true);
		deckScene_.cards_.renewView();
		// The user's equip count drops by the number of bases deleted, so one material gives -1.
		Singleton<UserStatus>.Instance.addEquipCount(-1 * deletedBases.Count);
	}

	private int getCost()
	{
		// Cost is keyed only on the root's grade.
		return Singleton<EquipGradeTableAccessor>.Instance.getGradeUpCost(((EquipStatus)rootFablic_.ParentBase.Status).Grade);
	}

	private int getSuccessOdds(EquipStatus root, EquipStatus food)
	{
		int grade = food.Grade;
		// A wildcard's grade is replaced by 65536 - equipCode + 1 before the lookup; for example,
		// equipCode 65535 gives 2.
		if (DeckScene.checkWildCard(food))
		{
			grade = 65536 - food.equipCode + 1;
		}
		return Singleton<EquipGradeTableAccessor>.Instance.getSuccessPercentageMin(root.Grade, grade);
	}

	/// <summary>
	/// Toggles the one leaf slot. Any posted card is returned first. If it was the clicked card,
	/// only a sound plays; otherwise the clicked card is posted and the scene is notified.
	/// </summary>
	public override void doubleClick(CharacterConflateFablic fablicObj, bool se)
	{
		if (leafPost.PostCharacterList.Count > 0)
		{
			CharacterConflateFablic characterConflateFablic = leafPost.PostCharacterList[0];
			characterConflateFablic.returnBase(true);
			if (characterConflateFablic == fablicObj)
			{
				ServiceLocator<SoundPlayer>.Instance.sePlay("se053");
				return;
			}
		}
		fablicObj.posting(leafPost, se);
		deckScene_.CardDragDroped(fablicObj);
	}

	protected override void setEffectSkipButton()
	{
		UIButton skipButton = DeckConflate.deckBack_.deckEquipEvolution_g.GetSkipButton();
		// The skip button sets skip_, which the effect coroutines also set when they finish.
		skipButton.SetValueChangedDelegate(delegate
		{
			skip_ = true;
		});
	}

	protected override void resetEffectSkipButton()
	{
		UIButton skipButton = DeckConflate.deckBack_.deckEquipEvolution_g.GetSkipButton();
		// Swaps in an empty handler so skip presses outside the effect have no effect.
		skipButton.SetValueChangedDelegate(delegate
		{
		});
	}

	protected override void maskOn()
	{
		// The mask calls go to the evolution panel on the shared back object.
		DeckConflate.deckBack_.deckEquipEvolution_g.MaskOn();
	}

	protected override void maskOff()
	{
		DeckConflate.deckBack_.deckEquipEvolution_g.MaskOff();
	}
}
