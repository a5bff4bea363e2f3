/*
 * Runs the reincarnation step of the deck screen, where one posted card is consumed to raise the
 * grade of the selected root card. startCall filters the card list and prices the operation, and
 * postCallBack updates odds and buttons whenever the single leaf slot changes.
 * reincarnationFablicRun asks for confirmation, and reincarnationFablicConnection validates the
 * pair and sends the grade-up request. On a valid reply, the Effect coroutine plays
 * reincarnationEffect and then resultEffect, and a result window follows when it ends. The
 * coroutines share the loaded textures, the spawned effect objects, the camera position and the
 * skip_ flag.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class DeckConflate_Reincar : DeckConflate {
	private const string resultKey_ = "result";
	private const string usedIdKey_ = "usedId";
	private const string useResourcesKey_ = "usedResources";
	private const string useItemKey_ = "usedItemId";
	private const string gradeKey_ = "grade";
	private const string characterDataKey_ = "characterData";
	private const string newSkillsKey_ = "learningSkills";
	/// <summary>
	/// Main effect spawned by reincarnationEffect; the three below are the result effects that
	/// resultEffect chooses between.
	/// </summary>
	private const string effectFileName_ = "eff_Chara_Rev_Emitter";
	private const string skillEffect = "eff_Chara_Rev_SuccessSkill_Emitter";
	private const string succesEffect = "eff_Chara_Reincarnation_Emitter";
	private const string failedEffect = "eff_Chara_Rev_Failure_Emitter";
	public UIButton conflateDecision_;
	public PackedSprite evoFont_;
	public SpriteText success_;
	private int moneyCost_;
	private EventCoefTableAccessor coefTable_;
	private MessageTableAccessor msgTable_;
	private CharacterTableAccessor characterTable_;
	private SkillTableAccessor skillTable_;
	/// <summary>
	/// True from the moment a validated request is sent until the reply is rejected or the Effect
	/// coroutine finishes.
	/// </summary>
	private bool isEvolutionEffect_;
	private UIButton closeButton_;
	private GameObject effectCamera_;
	/// <summary>
	/// Effect camera position saved before reincarnationEffect moves the camera; resultEffect puts
	/// it back.
	/// </summary>
	private Vector3 effectCameraPos_;
	private GameObject characterRootResource_;
	/// <summary>
	/// Snapshot that holds the new card image for the success window; it is released before being
	/// replaced and when this object is destroyed.
	/// </summary>
	private RenderingSnapshot renderingSnapshot_;
	/// <summary>
	/// Load handles, so that Effect can cancel pending texture loads once the effect ends.
	/// </summary>
	private uint bustUpHandle_;
	private uint leafCardHandle_;
	private uint rootCardHandle_;
	private GameObject effect;
	private GameObject r_effect;
	private static EZValueChangedDelegate buh;

	public bool IsEvolutionEffect {
		get {
			return this.isEvolutionEffect_;
		}
	}

	private void deleteRenderTexture()
	{
		if(null != this.renderingSnapshot_) {
			this.renderingSnapshot_.release();
			this.renderingSnapshot_ = null;
		}
	}

	private void Awake()
	{
		this.createPostMark(DeckMode.Mode.Conflate_Reincarnation);
		// The post argument is ignored; the callback always re-evaluates leafPost, which is the
		// only slot this mode uses.
		this.leafPost.setCallback(delegate(CharacterConflatePost changeingPost) {
			this.postCallBack(this.leafPost);
		});
	}

	private void Start()
	{
		this.coefTable_ = Singleton<EventCoefTableAccessor>.Instance;
		this.msgTable_ = Singleton<MessageTableAccessor>.Instance;
		this.characterTable_ = Singleton<CharacterTableAccessor>.Instance;
		this.skillTable_ = Singleton<SkillTableAccessor>.Instance;
		// Prefab that the success window instantiates to render the new card texture into a
		// snapshot.
		this.characterRootResource_ = SceneResources.load<GameObject>("reincarnationRenderTexM");
		if(DeckConflate.deckBack_ == null) {
			DeckConflate.deckBack_ = Deck2Back.Instance;
		}
		this.isEvolutionEffect_ = false;
		if(null == this.closeButton_) {
			// Takes the close button from the first Deck2BackButton in the scene so it can be
			// disabled while a request or effect runs.
			this.closeButton_ = ((Deck2BackButton)Object.FindObjectOfType(typeof(Deck2BackButton))).closeButton_g;
		}
		this.effectCamera_ = GameObject.Find("EffectCamera");
	}

	private void OnDestroy()
	{
		this.deleteRenderTexture();
	}

	private void postCallBack(CharacterConflatePost post)
	{
		// With no leaf card, every action is disabled and the odds fall to 0.
		if(this.leafPost.PostCharacterList.Count == 0) {
			this.common.caneclButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			this.conflateDecision_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			this.setItemEnable(false);
			this.Odds = 0;
		}
		else {
			this.common.caneclButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			CharacterStatus characterStatus = (CharacterStatus)this.leafPost.PostCharacterList[0].ParentBase.Status;
			this.conflateDecision_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			this.Odds = this.getSuccessOdds((CharacterStatus)rootFablic_.ParentBase.Status, characterStatus);
			// The item control is enabled only when the odds are below 100, for example 75.
			if(this.Odds < 100) {
				this.setItemEnable(true);
			}
			// For an avatar card the method returns here, which also skips the money check below.
			if(this.deckScene_.checkAvatorCard(this.leafPost.PostCharacterList[0])) {
				return;
			}
			DeckScene.checkChangeVoiceAndDoping(this.leafPost.PostCharacterList[0]);
		}
		// Even with a card posted, the decision button stays disabled when the held gold is below
		// the cost. For example, 300 held against a cost of 500 disables it.
		if(this.moneyCost_ > this.common.moneyObj.HaveMoney) {
			this.conflateDecision_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
	}

	public override void endCall(DeckModeObject.Callback callback)
	{
		// Undoes what startCall set up: refine is re-enabled with its default filter, the list
		// goes back to the first page, and the selected item is cleared.
		this.deckScene_.cards_.characterSortRefine_.enebleRefine(true, string.Empty);
		this.deckScene_.cards_.characterSortRefine_.defaultRefine();
		this.deckScene_.cards_.headPage();
		this.deckScene_.cards_.renewView();
		this.common.setItem(string.Empty, 0, 0);
		base.endCall(callback);
	}

	public override void startCall()
	{
		this.Odds = 0;
		this.setItemEnable(false);
		base.startCall();
		// Only cards that share the root's BaseCardId, or wildcard cards, stay in the list as
		// candidates.
		this.deckScene_.cards_.characters_.Refine(delegate(CardStatus x) {
			CharacterStatus status = (CharacterStatus)x;
			return status.BaseCardId == ((CharacterStatus)this.rootFablic_.ParentBase.Status).BaseCardId || DeckScene.checkWildCard(status);
		});
		this.deckScene_.cards_.headPage();
		this.deckScene_.cards_.renewView();
		this.deckScene_.cards_.characterSortRefine_.enebleRefine(false, Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_REFINE_CONFLATE"));
		// Disabled until postCallBack sees a card in the leaf slot.
		this.conflateDecision_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		// The cost depends only on the root's current grade and is shown as the gold needed.
		this.moneyCost_ = this.getCost();
		this.common.moneyObj.setNeedMoney(this.moneyCost_);
		// A root below its max level cannot reincarnate, so an error is shown and its callback
		// returns to Make mode, closing the reincarnation back panel if it is open.
		if(((CharacterStatus)rootFablic_.ParentBase.Status).Level != ((CharacterStatus)rootFablic_.ParentBase.Status).MaxLevel) {
			DeckMode.createClientError("DECK_MSG_ERROR_REINCARMAXLEVEL", delegate {
				this.deckScene_.mode_.changeMode(DeckMode.Mode.Make);
				if(DeckConflate.deckBack_.Mode == Deck2Back.DECK_MODE.DECK_MODE_REINCARNATION) {
					DeckConflate.deckBack_.onClose();
				}
			});
		}
	}

	public void reincarnationFablicRun()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se062");
		string msg = string.Empty;
		string itemComment = string.Empty;
		// An empty item id picks the plain confirmation; otherwise the potion's item name and
		// description are put into the item confirmation format.
		if(this.useItemId_.Length == 0) {
			itemComment = this.msgTable_.getMessage("DECK_MSG_REINCARNATION_CONFIRMATION");
		}
		else {
			ItemsTableAccessor itemTable = Singleton<ItemsTableAccessor>.Instance;
			string itemKey = Singleton<PotionTableAccessor>.Instance.getItemId(this.useItemId_);
			itemComment = string.Format(this.msgTable_.getMessage("DECK_MSG_REINCARNATION_CONFIRMATIONITEM"), itemTable.getName(itemKey), itemTable.getDesc(itemKey));
		}
		// Builds the balance line as the current gold, an arrow, then gold minus cost. For
		// example, 1000 held with a cost of 300 shows 1000 then 700.
		msg = DeckConflate.buildString(new object[]
		                               {
			itemComment,
			"\n",
			this.msgTable_.getMessage("SYSTEM_MSG_GOLD"),
			this.common.moneyObj.HaveMoney,
			this.msgTable_.getMessage("DECK_MSG_ARROW"),
			this.common.moneyObj.HaveMoney - this.moneyCost_,
			"\n",
			this.msgTable_.getMessage("DECK_MSG_CONFLATE_RIGHT")
		});
		GameObject windowObject = ServiceLocator<WindowController>.Instance.createMessageWindowBM(msg, true, false, true, null);
		MessageWindow messageWindow = windowObject.GetComponent<MessageWindow>();
		// The request is sent only on OK, and the buttons are disabled so it cannot be sent twice
		// or cancelled while it runs.
		messageWindow.OkButtonCallback = new MessageWindow.MessageWindowCallback(delegate {
			this.conflateDecision_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			this.reincarnationFablicConnection();
			this.common.caneclButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			this.closeButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		});
	}

	/// <summary>
	/// Compares the reincarnation skill table at two grades and shows one dialog that lists newly
	/// gained skills and skills whose parameter changed; callback is always invoked, straight away
	/// with a default result when nothing changed.
	/// </summary>
	public static void newSkillDialog(int oldGrade, int newGrade, WindowController.WindowResultCallback callback)
	{
		ReincarSkillTableAccessor reincarSkillTable = Singleton<ReincarSkillTableAccessor>.Instance;
		Dictionary<string, int> oldList = new Dictionary<string, int>();
		// Records each skill's parameter at the old grade, keyed by id; skills with no entry at
		// that grade (index -1) are left out.
		foreach(string reincarId in reincarSkillTable.Keys) {
			int index = reincarSkillTable.indexOf(reincarId, oldGrade);
			if(index != -1) {
				oldList.Add(reincarId, reincarSkillTable.getParam(reincarId, index));
			}
		}
		List<string> grownSkills = new List<string>();
		List<string> newSkills = new List<string>();
		foreach(string skillId in reincarSkillTable.Keys) {
			int newIndex = reincarSkillTable.indexOf(skillId, newGrade);
			if(newIndex != -1) {
				// A skill present at both grades counts as grown only if its parameter differs.
				// For example, 10 becoming 15 is grown, while 10 staying 10 is listed nowhere; a
				// skill absent at the old grade is new.
				if(oldList.ContainsKey(skillId)) {
					if(oldList[skillId] != reincarSkillTable.getParam(skillId, newIndex)) {
						grownSkills.Add(skillId);
					}
				}
				else {
					newSkills.Add(skillId);
				}
			}
		}
		if(0 < grownSkills.Count || 0 < newSkills.Count) {
			MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
			string message = string.Empty;
			if(0 < newSkills.Count) {
				string newSkillPrefix = messageTable.getMessage("DECK_MSG_CONFLATE_NEWREINCARSKILL_PRE");
				string newSkillSuffix = messageTable.getMessage("DECK_MSG_CONFLATE_NEWREINCARSKILL_POST");
				List<string> newSkillNames = new List<string>();
				// Names are wrapped between the yellow and white color strings and separated by
				// spaces, so the list stands out from the prefix and suffix.
				newSkillNames.Add(Color.yellow.ToString());
				foreach(string newSkillId in newSkills) {
					newSkillNames.Add(messageTable.getMessage(reincarSkillTable.getNameId(newSkillId)));
					newSkillNames.Add(" ");
				}
				newSkillNames.Add(Color.white.ToString());
				message = DeckConflate.buildString(new object[]
				                                 {
					newSkillPrefix,
					" ",
					DeckConflate.buildString(newSkillNames.ToArray()),
					newSkillSuffix,
					"\n"
				});
			}
			if(0 < grownSkills.Count) {
				string grownSkillPrefix = messageTable.getMessage("DECK_MSG_CONFLATE_GROWREINCARSKILL_PRE");
				string grownSkillSuffix = messageTable.getMessage("DECK_MSG_CONFLATE_GROWREINCARSKILL_POST");
				List<string> grownSkillNames = new List<string>();
				grownSkillNames.Add(Color.yellow.ToString());
				foreach(string grownSkillId in grownSkills) {
					grownSkillNames.Add(messageTable.getMessage(reincarSkillTable.getNameId(grownSkillId)));
					grownSkillNames.Add(" ");
				}
				grownSkillNames.Add(Color.white.ToString());
				// The grown-skill section is appended after the new-skill section, which already
				// ends in a line break.
				message = DeckConflate.buildString(new object[]
				                                 {
					message,
					grownSkillPrefix,
					" ",
					DeckConflate.buildString(grownSkillNames.ToArray()),
					grownSkillSuffix
				});
			}
			message = DeckConflate.buildString(new object[]
			                                 {
				message,
				"\n",
				messageTable.getMessage("SP_MSG_DECK_MSG_CONFLATE_REINCARSKILL_DETAIL")
			});
			Hashtable ht = new Hashtable {
				{
					"DirectMessage",
					message
				}
			};
			ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, ht, true, false, false, callback);
		}
		else {
			callback(default(WindowController.WindowResult));
		}
	}

	private void reincarnationFablicConnection()
	{
		// Checks again at send time, since the slot may have been emptied after the confirmation
		// opened.
		if(this.leafPost.PostCharacterList.Count == 0) {
			return;
		}
		CharacterStatus baseStatus = (CharacterStatus)this.rootFablic_.ParentBase.Status;
		CharacterStatus leafStatus = (CharacterStatus)this.leafPost.PostCharacterList[0].ParentBase.Status;
		string errorMessageId = string.Empty;
		// Checks run in order, and the first failing one picks the error: a different base card
		// that is not a wildcard, then the same card instance, then a root below max level.
		if(baseStatus.BaseCardId != leafStatus.BaseCardId && !DeckScene.checkWildCard(leafStatus)) {
			errorMessageId = "DECK_MSG_ERROR_EVOBASEID";
		}
		else if(baseStatus.Id == leafStatus.Id) {
			errorMessageId = "DECK_MSG_ERROR_REINCARID";
		}
		else if(baseStatus.Level < baseStatus.MaxLevel) {
			errorMessageId = "DECK_MSG_ERROR_REINCARMAXLEVEL";
		}
		if(errorMessageId.Length != 0) {
			// After the error is shown, every posted card goes back to the list.
			DeckMode.createClientError(errorMessageId, delegate {
				foreach(CharacterConflateFablic current in this.leafPost.PostCharacterList) {
					current.returnBase(false);
				}
			});
			return;
		}
		ServiceLocator<RegularGarbageCollector>.Instance.disableTimerUnloadUnusedAssets(5f);
		// The preview and the effect flag are set before the request is queued, so the UI stays
		// locked while it is pending.
		this.deckScene_.preview_.setPreview(this.rootFablic_, DeckMode.Mode.Conflate_Reincarnation);
		this.isEvolutionEffect_ = true;
		ServiceLocator<RpcQueue>.Instance.predicable(delegate(object sender) {
			CharacterConflatePreview_Character characterPreview = ((Component)this.transform.parent.parent.FindChild("preview").FindChild("Character")).gameObject.GetComponent<CharacterConflatePreview_Character>();
			characterPreview.protect.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			characterPreview.protectRelease.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			// Ids are parsed to integers for the API call; when no item is chosen, the literal
			// "empty" is sent instead.
			int baseId = int.Parse(baseStatus.Id);
			int leafId = int.Parse(leafStatus.Id);
			Debug.Log(baseId + "&" + leafId);
			((WebApiClient)sender).characterGradeUp(baseId, leafId, (this.useItemId_.Length != 0) ? this.useItemId_ : "empty", delegate(object res) {
				// A reply with errorReason ends the flow with no effect; only the effect flag and
				// the close button are restored.
				if(((Hashtable)res).ContainsKey("errorReason")) {
					this.isEvolutionEffect_ = false;
					if(null != this.closeButton_) {
						this.closeButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
					}
					return;
				}
				HashAccessor hashAccessor = new HashAccessor((Hashtable)res);
				bool result = false;
				// Only the exact string "succeeded" counts as success; any other value plays the
				// failure path.
				if(hashAccessor.getString("result") == "succeeded") {
					result = true;
				}
				int usedId = hashAccessor.getInt("usedId");
				Debug.Log("use character id : " + usedId);
				// The reply must name the same leaf id that was sent, or the flow stops with no
				// effect.
				if(usedId.ToString() != leafStatus.Id) {
					this.isEvolutionEffect_ = false;
					if(null != this.closeButton_) {
						this.closeButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
					}
					return;
				}
				Hashtable usedResources = hashAccessor.getHash("usedResources");
				// If useResources returns false, the flow stops with no effect.
				if(!this.useResources(usedResources)) {
					this.isEvolutionEffect_ = false;
					if(null != this.closeButton_) {
						this.closeButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
					}
					return;
				}
				int grade = hashAccessor.getInt("grade");
				Hashtable learningSkills = hashAccessor.getHash("learningSkills");
				// The effect runs first, and its callback then removes the used leaf card,
				// refreshes gold from the user status and opens the result window.
				base.StartCoroutine(this.Effect(grade, result, (learningSkills.Count == 0) ? false : true, delegate {
					this.deleteLeafCards();
					this.common.moneyObj.setHaveMoney(StatusView.Status.getResourceValue(UserStatus.resourcesGoldKeyName_g));
				    if (result) {
						GameObject winObj = ServiceLocator<WindowController>.Instance.create("reincarSuccessWindow", "DeckReincar", null, true, false, false, null);
				        var successWin = winObj.GetComponent<ReincarSuccessWindow>();
						// The success window gets the old root texture at once; its new texture
						// arrives later from an async load and snapshot.
						CharacterStatus status = (CharacterStatus)this.setNewStatus(hashAccessor.getHash("characterData"));
				        successWin.OldTexture = rootCard;
						var imageKey = characterTable_.getImageName(status.BaseCardId, status.Grade, "_1_03");
						var assetName = this.characterTable_.getAssetName(status.BaseCardId, status.Grade);
				        ServiceLocator<AsyncAssetLoader>.Instance.load(assetName, imageKey, string.Empty, (texture) => {
				            // The card prefab is centered on the origin by offsetting half the
				            // texture size. For example, a 512 by 512 texture is placed at (-256,
				            // 256, 0).
				            var rendering = Instantiate(this.characterRootResource_, new Vector3(-(texture.width >> 1), (texture.height >> 1), 0), Quaternion.identity) as GameObject;
				            rendering.renderer.material.mainTexture = texture;
							PackedSprite reincarMark = rendering.GetComponentInChildren<PackedSprite>();
							if(null != reincarMark) {
								// The reincarnation mark is shown only when the new status has a
								// ReincarnationCount above 0.
								Compatibility.setActive(reincarMark.gameObject, 0 < status.ReincarnationCount);
							}
				            var rs = new RenderingSnapshot();
				            // Any earlier snapshot is released before the new one is stored, so
				            // only one is held at a time.
				            this.deleteRenderTexture();
				            this.renderingSnapshot_ = rs;
							rs.process(rendering, texture.width, texture.height, RenderTextureFormat.ARGB32, delegate(Texture snapshotTexture) {
				                successWin.NewTexture = snapshotTexture as RenderTexture;
							}, 0f);
						});
						string gradeLabel = this.msgTable_.getMessage("DECK_MSG_GRADE");
						string levelLabel = this.msgTable_.getMessage("DECK_MSG_LEVEL");
						// Old grade and level come from baseStatus, and the new ones come from the
						// reply grade and the status returned by setNewStatus.
						string resultText = DeckConflate.buildString(new object[]
						                                       {
							gradeLabel,
							baseStatus.ReincarnationGrade,
							" ",
							levelLabel,
							" ",
							baseStatus.Level,
							" ",
							this.msgTable_.getMessage("DECK_MSG_ARROW"),
							" ",
							gradeLabel,
							CharacterStatus.toReincarnationGrade(grade),
							"  ",
							levelLabel,
							" ",
							status.Level,
							"\n",
							this.msgTable_.getMessage("DECK_MSG_CONFLATE_GROWCHARACTER")
						});
						if(learningSkills.Count != 0) {
							resultText = resultText + "\n\n" + this.msgTable_.getMessage("DECK_MSG_EVOLUTION_NEWSKILL");
							// Each learned skill entry is a table whose "id" is looked up in the
							// skill table for its display name.
							foreach(DictionaryEntry dictionaryEntry in learningSkills) {
								Hashtable learnedSkill = (Hashtable)dictionaryEntry.Value;
								resultText = resultText + "\n" + this.msgTable_.getMessage(this.skillTable_.getName(learnedSkill["id"].ToString())) + " " + this.msgTable_.getMessage("DECK_MSG_EVO_NEWSKILL_LEARN");
							}
						}
						resultText = resultText + "\n" + this.msgTable_.getMessage("DECK_MSG_REINCARNATION_LOST_POTION") + "\n";
						successWin.msgText_.Text = resultText;
						// When the success window closes, the skill-change dialog opens, and Make
						// mode follows when that dialog closes.
						successWin.callback_ =  delegate {
							newSkillDialog(baseStatus.Grade, status.Grade, delegate(WindowController.WindowResult r) {
								this.deckScene_.mode_.changeMode(DeckMode.Mode.Make);
							});
							if(DeckConflate.deckBack_.Mode == Deck2Back.DECK_MODE.DECK_MODE_REINCARNATION) {
								DeckConflate.deckBack_.onClose();
							}
						};
						ServiceLocator<SoundPlayer>.Instance.sePlay("se063");
					}
					else {
						Hashtable ht = new Hashtable
						{
							{
								"DialogCode",
								"DECK_MSG_CONFLATE_RESULT"
							}
						};
						GameObject windowObject = ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, ht, true, false, true, null);
						SpriteText messageText = windowObject.GetComponentInChildren<SpriteText>();
						messageText.Text = this.msgTable_.getMessage("DECK_MSG_REINCARNATION_FAILD");
						ServiceLocator<SoundPlayer>.Instance.sePlay("se064");
					}
				}));
			});
		});
	}

	/// <summary>
	/// Wraps the full effect: it starts reincarnationEffect, waits for effectEnd to finish, and
	/// then tears everything down, whether the effect played through or not.
	/// </summary>
	private IEnumerator Effect(int newgrade, bool result, bool learnSkill, DeckConflate.effectEndCallback callback)
	{
		AsyncAssetLoader loder = ServiceLocator<AsyncAssetLoader>.Instance;
		this.prepareConflateEffect();
        var collider = (BoxCollider)this.common.effectRoot_.collider;
        // The effect root's collider is stretched to the configured screen size during the effect
        // and shrunk to zero afterwards.
        collider.size = new Vector3(ServiceLocator<Configs>.Instance.ScreenSize.x, ServiceLocator<Configs>.Instance.ScreenSize.y, 10);
		// Clears the shared textures so the wait loops below block until fresh loads arrive.
		this.leafCard = null;
		this.bustUp = null;
		this.rootCard = null;

		// StartCoroutine by name accepts a single argument, so grade, result and skill flag are
		// packed into one table.
		Hashtable reincarHash = new Hashtable();
		reincarHash.Add(gradeKey_, newgrade);
		reincarHash.Add("res", result);
		reincarHash.Add("learning", learnSkill);
		// Started by name so that StopCoroutine with the same name can end it below.
		base.StartCoroutine("reincarnationEffect", reincarHash);
		yield return base.StartCoroutine(this.effectEnd(callback));
		// Stops both named coroutines if they are still running, then cancels the bust-up and leaf
		// loads and destroys any effect objects that remain.
		base.StopCoroutine("reincarnationEffect");
		base.StopCoroutine("resultEffect");
		loder.cancel<Texture2D>(this.bustUpHandle_);
		loder.cancel<Texture2D>(this.leafCardHandle_);
		if(this.effect != null) {
			Destroy(this.effect);
			this.effect = null;
		}
		if(this.r_effect != null) {
			Destroy(this.r_effect);
			this.r_effect = null;
		}
		((BoxCollider)this.common.effectRoot_.collider).size = Vector3.zero;
		this.isEvolutionEffect_ = false;
		if(null != this.closeButton_) {
			this.closeButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		ServiceLocator<RegularGarbageCollector>.Instance.disableTimerUnloadUnusedAssets(5f);
		yield break;
	}

	private IEnumerator reincarnationEffect(Hashtable reincarTable)
	{
		int newgrade = (int)reincarTable[gradeKey_];
		bool result = (bool)reincarTable["res"];
		bool learnSkill = (bool)reincarTable["learning"];
		CharacterConflateFablic leaf = this.leafPost.PostCharacterList[0];
		CharacterStatus status = (CharacterStatus)this.rootFablic_.ParentBase.Status;
		CharacterStatus leafStatus = (CharacterStatus)leaf.ParentBase.Status;
		var rootImage = characterTable_.getImageName(status.BaseCardId, status.Grade, "_1_03");
		var rootAssetName = this.characterTable_.getAssetName(status.BaseCardId, status.Grade);
		// Loads the root and leaf card images at their current grades; the callbacks fill the
		// shared fields that the loop below waits on.
		this.rootCardHandle_ = ServiceLocator<AsyncAssetLoader>.Instance.load(rootAssetName, rootImage, string.Empty, (texture) => {
			this.rootCard = texture;
		});
		var leafImage = characterTable_.getImageName(leafStatus.BaseCardId, leafStatus.Grade, "_1_03");
		var leafAssetName = this.characterTable_.getAssetName(leafStatus.BaseCardId, leafStatus.Grade);
		this.leafCardHandle_ = ServiceLocator<AsyncAssetLoader>.Instance.load(leafAssetName, leafImage, string.Empty, (texture) => {
			this.leafCard = texture;
		});
		// The effect waits, with no time limit, until both textures have loaded.
		while (this.leafCard == null || this.rootCard == null) {
			yield return null;
		}
		//  エフェクト開始
		Debug.Log("leaf="+leafCard+" root="+rootCard);
		string filename = effectFileName_;
		this.effect = Instantiate(SceneResources.load<GameObject>(filename)) as GameObject;
		this.effect.transform.parent = this.common.effectRoot_;
		this.effect.transform.localPosition = Vector3.zero;
		// The bust-up image at the new grade is needed only on success, and resultEffect waits for
		// it.
		if(result) {
			var bustImage = characterTable_.getImageName(status.BaseCardId, newgrade, "_3_01");
			var assetName = this.characterTable_.getAssetName(status.BaseCardId, newgrade);
			this.bustUpHandle_ = ServiceLocator<AsyncAssetLoader>.Instance.load(assetName, bustImage, string.Empty, (texture) => {
				this.bustUp = texture;
			});
		}
		if(null != this.effectCamera_) {
			Vector3 levelUpEffectCemeraPos = new Vector3(-11277f, -720f, 10000f);
			// Saves the camera position before moving it to a fixed position and size for the
			// effect.
			this.effectCameraPos_ = this.effectCamera_.transform.localPosition;
			this.effectCamera_.transform.localPosition = levelUpEffectCemeraPos;
			this.effectCamera_.GetComponent<Camera>().orthographicSize = 360f;
		}
		yield return new WaitForSeconds(6.0f);
		//  free effect
		Destroy(this.effect);
		this.effect = null;
		//  result
		if(!this.skip_) {
			// Encodes the outcome in one integer for the named coroutine: 0 means failure, 1
			// success, and 2 success with learned skills. Skills count only when the result
			// succeeded.
			int tmp = 0;
			if(result) {
				tmp++;
				if(learnSkill) {
					tmp++;
				}
			}
			yield return base.StartCoroutine("resultEffect", tmp);
		}
		// skip_ is set whether the result effect played or was skipped.
		this.skip_ = true;
	}

	private IEnumerator resultEffect(int successAndSkill)
	{
		// Decodes the value from reincarnationEffect. For example, 2 gives success and learnSkill,
		// 1 gives success only, and 0 gives failure.
		bool success = successAndSkill > 0;
		bool learnSkill = successAndSkill > 1;
		if(success) {
			// Success shows the new-grade bust-up, so the effect waits until that texture has
			// loaded.
			while(this.bustUp == null) {
				yield return null;
			}
		}
		string filename;
		if(success) {
			if(learnSkill) {
				filename = skillEffect;
			}
			else {
				filename = succesEffect;
			}
		}
		else {
			filename = failedEffect;
		}
		this.r_effect = Instantiate(SceneResources.load<GameObject>(filename)) as GameObject;
		if(null != this.effectCamera_) {
			Vector3 levelUpEffectCemeraPos = new Vector3(-11277f, -720f, 10000f);
			this.effectCamera_.transform.localPosition = levelUpEffectCemeraPos;
			this.effectCamera_.GetComponent<Camera>().orthographicSize = 360f;
		}
		yield return new WaitForSeconds(3f);
		Destroy(this.r_effect);
		if(null != this.effectCamera_) {
			// Restores the camera position saved in reincarnationEffect once the result effect is
			// destroyed.
			this.effectCamera_.transform.localPosition = this.effectCameraPos_;
		}
		this.r_effect = null;
		this.skip_ = true;
		yield break;
	}

	private int getCost()
	{
		return Singleton<CharacterGradeTableAccessor>.Instance.getGradeUpCost(((CharacterStatus)this.rootFablic_.ParentBase.Status).Grade);
	}

	private int getSuccessOdds(CharacterStatus root, CharacterStatus food)
	{
		// A normal food card uses its own grade as the lookup key. A wildcard maps its
		// CharacterCode to 65536 - code + 1, so code 3 gives 65534.
		int gradeKey = food.Grade;
		if(DeckScene.checkWildCard(food)) {
			gradeKey = 65536 - food.CharacterCode + 1;
		}
		return Singleton<CharacterGradeTableAccessor>.Instance.getSuccessPercentageMin(root.Grade, gradeKey);
	}

	public override void doubleClick(CharacterConflateFablic fablicObj, bool se)
	{
		// Only one leaf is allowed: any posted card is sent back first. Double-clicking the card
		// already posted just removes it and plays a sound.
		if(this.leafPost.PostCharacterList.Count > 0) {
			CharacterConflateFablic fablic_Base = this.leafPost.PostCharacterList[0];
			fablic_Base.returnBase(false);
			if(fablic_Base == fablicObj) {
				ServiceLocator<SoundPlayer>.Instance.sePlay("se053");
				return;
			}
		}
		// Otherwise the clicked card is posted into the now empty slot and handled as a drop.
		fablicObj.posting(this.leafPost, se);
		this.deckScene_.CardDragDroped(fablicObj);
	}

	protected override void setEffectSkipButton()
	{
		UIButton skipButton = DeckConflate.deckBack_.deckReincarnation_g.GetSkipButton();
		// The skip button only sets skip_; the effect coroutines read that flag.
		skipButton.SetValueChangedDelegate((IUIObject obj) => {
			this.skip_ = true;
		});
	}

	protected override void resetEffectSkipButton()
	{
		UIButton skipButton = DeckConflate.deckBack_.deckReincarnation_g.GetSkipButton();
		// Installs an empty handler so that presses after the effect have no result.
		skipButton.SetValueChangedDelegate((IUIObject obj) => {
		});
	}

	protected override void maskOn()
	{
		DeckConflate.deckBack_.deckReincarnation_g.MaskOn();
	}

	protected override void maskOff()
	{
		DeckConflate.deckBack_.deckReincarnation_g.MaskOff();
	}
}
