/*
 * Runs the character evolution screen, where one feed card is posted next to the root card.
 * postCallBack recomputes the success odds and button states each time the posted card changes.
 * The decision path goes from evolutionFablicRun (confirmation) to evolutionFablicConnection,
 * which validates the pair and queues a grade-up request through RpcQueue. A valid response starts
 * Effect, which runs evolitionEffect and resultEffect, yields on effectEnd with a callback, then
 * tears down the effects and shows a success window or a failure dialog. isEvolutionEffect_ is
 * raised before the request and lowered on each error return and at the end of Effect, while skip_
 * is shared with the skip button to cut the result animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 進化.
/// </summary>
public class DeckConflate_Evo : DeckConflate
{
    /// <summary>値取得用キー 結果.</summary>
    const string resultKey_ = "result";

    /// <summary>値取得用キー 呼び出しID.</summary>
    const string usedIdKey_ = "usedId";

    /// <summary>値取得用キー 消費アイテム群.</summary>
    const string useResourcesKey_ = "usedResources";

    /// <summary>値取得用キーアイテムID.</summary>
    const string useItemKey_ = "usedItemId";

    /// <summary>値取得用キー 進化後グレードキー.</summary>
    const string gradeKey_ = "grade";

    /// <summary>値取得用キー キャラステータス.</summary>
    const string characterDataKey_ = "characterData";

    /// <summary>値取得用キー 新スキル.</summary>
    const string newSkillsKey_ = "learningSkills";

    /// <summary>進化エフェクト.</summary>
    const string effectFileName_ = "eff_Chara_Rev_Emitter";

    /// <summary>スキル習得.</summary>
    const string skillEffect = "eff_Chara_Rev_SuccessSkill_Emitter";

    /// <summary>成功.</summary>
    const string succesEffect = "eff_Chara_Rev_Success_Emitter";

    /// <summary>エフェクト.</summary>
    const string failedEffect = "eff_Chara_Rev_Failure_Emitter";

    /// <summary>進化承認ボタン.</summary>
    public UIButton conflateDecision_;

    /// <summary>進化成功確率フォント.</summary>
    public PackedSprite evoFont_;

    /// <summary>成功喪失フォント.</summary>
    public SpriteText success_;

    /// <summary>消費ゴールド.</summary>
    int moneyCost_;

    /// <summary>係数テーブル.</summary>
    EventCoefTableAccessor coefTable_;

    /// <summary>メッセージテーブル.</summary>
    MessageTableAccessor msgTable_;

    /// <summary>キャラクター表.</summary>
    CharacterTableAccessor characterTable_;

    /// <summary>スキルテーブル.</summary>
    SkillTableAccessor skillTable_;

    /// <summary>進化演出中フラグ.</summary>
    bool isEvolutionEffect_;

    /// <summary>閉じるボタン.</summary>
    UIButton closeButton_;

    /// <summary>演出半透明マスク用カメラ.</summary>
    GameObject effectCamera_;

    /// <summary>演出カメラの開始位置.</summary>
    Vector3 effectCameraPos_;

    /// <summary>本体画像のハンドル.</summary>
    uint bustUpHandle_;

    /// <summary>デッキカードのハンドル.</summary>
    uint leafCardHandle_;

    /// <summary>親カードのハンドル.</summary>
    uint rootCardHandle_;

    /// <summary>進化エフェクト.</summary>
    GameObject effect;

    /// <summary>結果エフェクト.</summary>
    GameObject r_effect;

    /// <summary>
    /// True from just before the grade-up request is queued until an error return in the response
    /// handler or the end of Effect.
    /// </summary>
    public bool IsEvolutionEffect
    {
        get
        {
            return isEvolutionEffect_;
        }
    }

    void Awake()
    {
        // Registers this screen's post slot under the Conflate_Evolution mode. The leafPost hook
        // below then re-evaluates the screen on every change to the posted card.
        createPostMark(DeckMode.Mode.Conflate_Evolution);
        // The callback ignores its argument and always passes leafPost, so postCallBack always
        // reads the same slot.
        leafPost.setCallback(delegate(CharacterConflatePost changeingPost)
            {
                postCallBack(leafPost);
            });
    }

    void Start()
    {
        coefTable_ = Singleton<EventCoefTableAccessor>.Instance;
        msgTable_ = Singleton<MessageTableAccessor>.Instance;
        characterTable_ = Singleton<CharacterTableAccessor>.Instance;
        skillTable_ = Singleton<SkillTableAccessor>.Instance;
        // deckBack_ is a static field shared through the base class. It is filled from
        // Deck2Back.Instance only when no earlier screen has set it.
        if (DeckConflate.deckBack_ == null)
        {
            DeckConflate.deckBack_ = Deck2Back.Instance;
        }

        isEvolutionEffect_ = false;
        if (closeButton_ == null)
        {
            // The close button is looked up once and cached; later code re-enables it after errors
            // and after the effect ends.
            closeButton_ = ((Deck2BackButton)FindObjectOfType(typeof(Deck2BackButton))).closeButton_g;
        }

        // May be null; every later use of the effect camera checks for that first.
        effectCamera_ = GameObject.Find("EffectCamera");
    }

    /// <summary>
    /// With no posted card, the cancel button, decision button and items are disabled and the odds
    /// are zeroed. Otherwise the buttons are enabled and the odds come from the root and the first
    /// posted card.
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
            CharacterStatus foodStatus = (CharacterStatus)leafPost.PostCharacterList[0].ParentBase.Status;
            conflateDecision_.SetControlState(UIButton.CONTROL_STATE.NORMAL);

            Odds = getSuccessOdds((CharacterStatus)rootFablic_.ParentBase.Status, foodStatus);
            // Items are enabled only while the odds are below 100, so a 100 result leaves them in
            // their current state, which startCall sets to disabled.
            if (Odds < 100)
            {
                setItemEnable(true);
            }

            // When checkAvatorCard is true the method returns here, so the gold check below is not
            // reached for this card.
            if (deckScene_.checkAvatorCard(leafPost.PostCharacterList[0]))
            {
                return;
            }

            DeckScene.checkChangeVoiceAndDoping(leafPost.PostCharacterList[0]);
        }

        // This check runs after both branches. For example, a cost of 5000 with 3000 gold disables
        // the decision button even when a card is posted.
        if (moneyCost_ > common.moneyObj.HaveMoney)
        {
            conflateDecision_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            return;
        }
    }

    /// <summary>
    /// 画面終了.
    /// </summary>
    /// <param name="callback">callback.</param>
    public override void endCall(DeckModeObject.Callback callback)
    {
        // Restores the list refine filter and view, and clears the selected item before the base
        // class ends the screen.
        deckScene_.cards_.characterSortRefine_.enebleRefine(true, string.Empty);
        deckScene_.cards_.characterSortRefine_.defaultRefine();
        deckScene_.cards_.headPage();
        deckScene_.cards_.renewView();
        common.setItem(string.Empty, 0, 0);
        base.endCall(callback);
    }

    /// <summary>
    /// 画面開始.
    /// </summary>
    public override void startCall()
    {
        // Odds and item use are reset before base.startCall so the screen opens with no odds
        // shown.
        Odds = 0;
        setItemEnable(false);

        base.startCall();
        // Narrows the card list to cards sharing the root's BaseCardId, plus wild cards, the same
        // pairing rule that evolutionFablicConnection checks.
        deckScene_.cards_.characters_.Refine(delegate(CardStatus x)
        {
            CharacterStatus ch = (CharacterStatus)x;
            return (ch.BaseCardId == ((CharacterStatus)rootFablic_.ParentBase.Status).BaseCardId || DeckScene.checkWildCard(ch));
        });
        deckScene_.cards_.headPage();
        deckScene_.cards_.renewView();
        // Turns off the user refine control and shows the conflate refine message in its place.
        deckScene_.cards_.characterSortRefine_.enebleRefine(false, Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_REFINE_CONFLATE"));
        // Stays disabled until postCallBack sees a posted card and enough gold.
        conflateDecision_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        // The cost depends only on the root card's grade, so it is computed once per screen start.
        moneyCost_ = getCost();
        common.moneyObj.setNeedMoney(moneyCost_);

        // A root card not at its max level cannot evolve. The error dialog returns to Make mode
        // and closes the deck back panel if it is in evolution mode.
        if (((CharacterStatus)rootFablic_.ParentBase.Status).Level != ((CharacterStatus)rootFablic_.ParentBase.Status).MaxLevel)
        {
            DeckMode.createClientError("DECK_MSG_ERROR_EVOMAXLEVEL", delegate()
            {
                deckScene_.mode_.changeMode(DeckMode.Mode.Make);
                if (DeckConflate.deckBack_.Mode == Deck2Back.DECK_MODE.DECK_MODE_EVOLUTION)
                {
                    DeckConflate.deckBack_.onClose();
                }
            });
        }
    }

    /// <summary>
    /// 決定ボタンなどから呼ばれる、進化確認ダイアログを表示する処理
    /// </summary>
    public void evolutionFablicRun()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se062");
        string confirmMessage = string.Empty;
        string treasureMes = string.Empty;

        // An empty useItemId_ means no odds item was chosen.
        if (useItemId_.Length == 0)
        {
            treasureMes = msgTable_.getMessage("DECK_MSG_EVOLUTION_CONFIIMATION");
        }
        else
        {
            ItemsTableAccessor items = Singleton<ItemsTableAccessor>.Instance;
            PotionTableAccessor potions = Singleton<PotionTableAccessor>.Instance;
            // The stored id is a potion id, mapped to an item id to fetch the item's name and
            // description for the message.
            string itemId = potions.getItemId(useItemId_);
            treasureMes = string.Format(msgTable_.getMessage("DECK_MSG_EVOLUTION_CONFIIMATIONITEM"), items.getName(itemId), items.getDesc(itemId));
        }

        // The message shows current gold, then gold after the cost. For example, 12000 gold and a
        // cost of 3000 shows 12000 then 9000.
        confirmMessage = buildString(
            treasureMes,
            "\n",
            msgTable_.getMessage("SYSTEM_MSG_GOLD"),
            common.moneyObj.HaveMoney,
            msgTable_.getMessage("DECK_MSG_ARROW"),
            common.moneyObj.HaveMoney - moneyCost_,
            "\n",
            msgTable_.getMessage("DECK_MSG_CONFLATE_RIGHT")
            );
        GameObject win = ServiceLocator<WindowController>.Instance.createMessageWindowBM(confirmMessage, true, false, true, null);
        // The request is sent only from the OK button. Decision, cancel and close are disabled
        // first, so they cannot be pressed while the request and effect run.
        win.GetComponent<MessageWindow>().OkButtonCallback = delegate()
        {
            conflateDecision_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            common.caneclButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            closeButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            evolutionFablicConnection();
        };
    }

    /// <summary>
    /// 進化処理の呼出しとレスポンスの受取り（実際の処理は、effect後=effectEnd後に行われる）
    /// </summary>
    private void evolutionFablicConnection()
    {
        // Nothing is sent without a posted feed card.
        if (leafPost.PostCharacterList.Count == 0)
        {
            return;
        }

        CharacterStatus baseStatus = (CharacterStatus)rootFablic_.ParentBase.Status;
        CharacterStatus leafStatus = (CharacterStatus)leafPost.PostCharacterList[0].ParentBase.Status;

        string errorCode = string.Empty;
        // Checks run in order and only the first failure is reported: a base id mismatch without a
        // wild card, then the same card on both sides, then a root below max level.
        if (baseStatus.BaseCardId != leafStatus.BaseCardId && !DeckScene.checkWildCard(leafStatus))
        {
            errorCode = "DECK_MSG_ERROR_EVOBASEID";
        }
        else if (baseStatus.Id == leafStatus.Id)
        {
            errorCode = "DECK_MSG_ERROR_EVOID";
        }
        else if (baseStatus.Level < baseStatus.MaxLevel)
        {
            errorCode = "DECK_MSG_ERROR_EVOMAXLEVEL";
        }

        if (errorCode.Length != 0)
        {
            // When the error dialog is dismissed, every posted card goes back to the card list.
            // The close button is re-enabled immediately, not after the dialog.
            DeckMode.createClientError(errorCode, delegate()
            {
                foreach (CharacterConflateFablic characterFablic in leafPost.PostCharacterList)
                {
                    characterFablic.returnBase(false);
                }
            });
            if (closeButton_ != null)
            {
                closeButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            }

            return;
        }

        ServiceLocator<RegularGarbageCollector>.Instance.disableTimerUnloadUnusedAssets(5f);
        deckScene_.preview_.setPreview(rootFablic_, DeckMode.Mode.Conflate_Evolution);

        // Raised before the request is queued so IsEvolutionEffect reports busy while the response
        // is pending.
        isEvolutionEffect_ = true;

        // The queued delegate receives the WebApiClient as its sender.
        ServiceLocator<RpcQueue>.Instance.predicable(delegate(object sender)
        {
            // 保護ボタンを無効化する
            var characterPreview = transform.parent.parent.FindChild("preview").FindChild("Character").GetComponent<CharacterConflatePreview_Character>();
            characterPreview.protect.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            characterPreview.protectRelease.SetControlState(UIButton.CONTROL_STATE.DISABLED);

            WebApiClient client = (WebApiClient)sender;
            // Card ids are held as strings and parsed to int for the request; a non-numeric id
            // would make int.Parse throw.
            int baseId = int.Parse(baseStatus.Id);
            int leafId = int.Parse(leafStatus.Id);
            Debug.Log(baseId.ToString() + "&" + leafId.ToString());
            // The literal "empty" is sent when no odds item was chosen.
            string itemId = "empty";
            if (useItemId_.Length != 0)
            {
                itemId = useItemId_;
            }

            client.characterGradeUp(
                baseId,
                leafId,
                itemId,
                delegate(object res)
                {
                    // エラー確認
                    if (((Hashtable)res).ContainsKey("errorReason"))
                    {
                        // An errorReason in the response aborts. The flag is lowered and close
                        // re-enabled, while decision and cancel stay disabled from the OK handler.
                        isEvolutionEffect_ = false;
                        if (closeButton_ != null)
                        {
                            closeButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                        }

                        return;
                    }
                    HashAccessor hashRes = new HashAccessor((Hashtable)res);
                    bool result = false;
                    // Only the exact string "succeeded" counts as success; any other value is
                    // treated as a failed evolution.
                    if (hashRes.getString(resultKey_) == "succeeded")
                    {
                        result = true;
                    }

                    // 進化先IDチェック
                    int evoId = hashRes.getInt(usedIdKey_);
                    Debug.Log("use character id : " + evoId);
                    // The consumed card id in the response must match the posted card. For
                    // example, usedId 1024 matches a leaf Id of "1024"; any other value aborts
                    // without playing the effect.
                    if (evoId.ToString() != leafStatus.Id)
                    {
                        isEvolutionEffect_ = false;
                        if (closeButton_ != null)
                        {
                            closeButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                        }

                        return;
                    }

                    // リソース確認
                    Hashtable usedResources = hashRes.getHash(useResourcesKey_);
                    // useResources applies the reported consumption; a false return aborts before
                    // any effect plays.
                    if (!useResources(usedResources))
                    {
                        isEvolutionEffect_ = false;
                        if (closeButton_ != null)
                        {
                            closeButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                        }

                        return;
                    }

                    int grade = hashRes.getInt(gradeKey_);
                    Hashtable skills = hashRes.getHash(newSkillsKey_);
                    // A non-empty learningSkills table selects the skill-learning variant of the
                    // success effect. The callback runs when the effect ends.
                    StartCoroutine(Effect(grade, result, skills.Count == 0 ? false : true, delegate()
                    {
                        // Feed cards are removed and gold is refreshed from the user status
                        // whether or not the evolution succeeded.
                        deleteLeafCards();
                        common.moneyObj.setHaveMoney(StatusView.Status.getResourceValue(UserStatus.resourcesGoldKeyName_g));
                        if (result)
                        {
                            // 融合成功
                            GameObject successWindow = ServiceLocator<WindowController>.Instance.create("evoSuccessWindow", "DeckEvo", null, true, false, true, null);
                            EvoSuccessWindow successWin = successWindow.GetComponent<EvoSuccessWindow>();
                            // Builds the evolved status from the response's characterData, giving
                            // the new grade and level.
                            CharacterStatus newStatus = (CharacterStatus)setNewStatus(hashRes.getHash(characterDataKey_));
                            // rootCard was cleared in Effect and reloaded by evolitionEffect, so
                            // here it holds the pre-evolution image.
                            successWin.OldTexture = rootCard;
                            GameObjectUtil.SetActiveRecursively(successWin.oldEquipObj_.gameObject, false);
                            successWin.oldEquipObj_.active = false;
                            string image = characterTable_.getImageName(newStatus.BaseCardId, newStatus.Grade, "_1_03");
                            string assetName = characterTable_.getAssetName(newStatus.BaseCardId, newStatus.Grade);
                            // The new image loads asynchronously, so the window can show before
                            // NewTexture is assigned.
                            ServiceLocator<AsyncAssetLoader>.Instance.load(assetName, image, string.Empty, delegate(Texture2D texture)
                            {
                                successWin.NewTexture = texture;
                                GameObjectUtil.SetActiveRecursively(successWin.newEquipObj_.gameObject, false);
                            });
                            string msg = msgTable_.getMessage("DECK_MSG_GRADE");
                            string lvMsg = msgTable_.getMessage("DECK_MSG_LEVEL");
                            // Forms "grade, level, arrow, grade, level". The left side uses
                            // baseStatus values captured before the request; the right side uses
                            // the response grade and the new level.
                            string es = buildString(
                                msg,
                                baseStatus.Grade,
                                " ",
                                lvMsg,
                                " ",
                                baseStatus.Level,
                                " ",
                                msgTable_.getMessage("DECK_MSG_ARROW"),
                                " ",
                                msg,
                                grade,
                                "  ",
                                lvMsg,
                                " ",
                                newStatus.Level,
                                "\n",
                                msgTable_.getMessage("DECK_MSG_CONFLATE_GROWCHARACTER"));
                            if (skills.Count != 0)
                            {
                                es += "\n\n" + msgTable_.getMessage("DECK_MSG_EVOLUTION_NEWSKILL");
                                // Each entry's value is a table whose "id" gives the skill. The
                                // skill name key is resolved through the message table and
                                // appended on its own line.
                                foreach (DictionaryEntry entry in skills)
                                {
                                    Hashtable table = (Hashtable)entry.Value;
                                    es = es + "\n" +
                                        msgTable_.getMessage(skillTable_.getName(table["id"].ToString())) +
                                        " " +
                                        msgTable_.getMessage("DECK_MSG_EVO_NEWSKILL_LEARN");
                                }
                            }

                            successWin.msgText_.Text = es;
                            successWin.callback_ = delegate()
                            {
                                // On window close, the new-skill dialog compares the old and new
                                // grades, and its result returns to Make mode. The deck back panel
                                // closes right away if it is in evolution mode, without waiting
                                // for that dialog.
                                DeckConflate_Reincar.newSkillDialog(baseStatus.Grade, newStatus.Grade, delegate(WindowController.WindowResult r)
                                {
                                    deckScene_.mode_.changeMode(DeckMode.Mode.Make);
                                });
                                if (DeckConflate.deckBack_.Mode == Deck2Back.DECK_MODE.DECK_MODE_EVOLUTION)
                                {
                                    DeckConflate.deckBack_.onClose();
                                }
                            };
                            ServiceLocator<SoundPlayer>.Instance.sePlay("se063");
                        }
                        else
                        {
                            // 融合失敗
                            Hashtable dialogHash = new Hashtable();
                            // The dialog code picks the window layout; its text is then
                            // overwritten with the failure message.
                            dialogHash.Add("DialogCode", "DECK_MSG_CONFLATE_RESULT");
                            GameObject messageWindow = ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, dialogHash, true, false, true, null);
                            SpriteText messageText = messageWindow.GetComponentInChildren<SpriteText>();
                            messageText.Text = msgTable_.getMessage("DECK_MSG_EVOLUTION_FAILD");
                            ServiceLocator<SoundPlayer>.Instance.sePlay("se064");
                        }
                    }));
                });
        });
    }

    /// <summary>
    /// エフェクト再生終了時の処理
    /// </summary>
    /// <param name="callback"> callback.</param>
    /// <returns>エフェクトの作成.</returns>
    private IEnumerator Effect(int newgrade, bool result, bool learnSkill, effectEndCallback callback)
    {
        AsyncAssetLoader loder = ServiceLocator<AsyncAssetLoader>.Instance;
        // The effect root's collider is sized to the full screen while effects play and set back
        // to zero afterwards.
        prepareConflateEffect();
        ((BoxCollider)common.effectRoot_.collider).size = new Vector3(ServiceLocator<Configs>.Instance.ScreenSize.x, ServiceLocator<Configs>.Instance.ScreenSize.y, 10f);
        // Textures are cleared so the wait loops in evolitionEffect and resultEffect wait for
        // fresh loads rather than images from an earlier run.
        leafCard = null;
        bustUp = null;
        rootCard = null;
        // A coroutine started by name takes one argument, so the grade, result and skill flag are
        // packed into a Hashtable.
        Hashtable evoHash = new Hashtable();
        evoHash.Add(gradeKey_, newgrade);
        evoHash.Add("res", result);
        evoHash.Add("learning", learnSkill);
        StartCoroutine("evolitionEffect", evoHash);
        // Once effectEnd completes, both animation coroutines are stopped by name. This works
        // because both were started with string names, resultEffect from inside evolitionEffect.
        yield return StartCoroutine(effectEnd(callback));
        StopCoroutine("evolitionEffect");
        StopCoroutine("resultEffect");
        // Pending bust-up and leaf image loads are cancelled in case the effect was cut short
        // before they arrived.
        loder.cancel<Texture2D>(bustUpHandle_);
        loder.cancel<Texture2D>(leafCardHandle_);
        // Effect objects are destroyed here as well because the coroutines that normally destroy
        // them may have been stopped midway.
        if (effect != null)
        {
            Destroy(effect);
            effect = null;
        }

        if (r_effect != null)
        {
            Destroy(r_effect);
            r_effect = null;
        }

        ((BoxCollider)common.effectRoot_.collider).size = Vector3.zero;
        isEvolutionEffect_ = false;
        if (closeButton_ != null)
        {
            closeButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }

        ServiceLocator<RegularGarbageCollector>.Instance.disableTimerUnloadUnusedAssets(5f);
    }

    /// <summary>
    /// エフェクト再生.
    /// </summary>
    /// <param name="evoTable">進化用のテーブル.</param>
    /// <returns>エフェクトの表示.</returns>
    private IEnumerator evolitionEffect(Hashtable evoTable)
    {
        int newgrade = (int)evoTable[gradeKey_];
        bool result = (bool)evoTable["res"];
        bool learnSkill = (bool)evoTable["learning"];
        // Only the first posted card is used as the feed card.
        CharacterConflateFablic leaf = leafPost.PostCharacterList[0];
        CharacterStatus status = (CharacterStatus)rootFablic_.ParentBase.Status;
        CharacterStatus leafStatus = (CharacterStatus)leaf.ParentBase.Status;
        string rootImage = characterTable_.getImageName(status.BaseCardId, status.Grade, "_1_03");
        string rootAssetName = characterTable_.getAssetName(status.BaseCardId, status.Grade);
        rootCardHandle_ = ServiceLocator<AsyncAssetLoader>.Instance.load(rootAssetName, rootImage, string.Empty, delegate(Texture2D texture)
             {
                 rootCard = texture;
             });

        string leafImage = characterTable_.getImageName(leafStatus.BaseCardId, leafStatus.Grade, "_1_03");
        string leafAssetName = characterTable_.getAssetName(leafStatus.BaseCardId, leafStatus.Grade);
        leafCardHandle_ = ServiceLocator<AsyncAssetLoader>.Instance.load(leafAssetName, leafImage, string.Empty, delegate(Texture2D texture)
             {
                 leafCard = texture;
             });
        // Waits until both load callbacks have fired. If one never arrives, this loop runs until
        // Effect stops the coroutine.
        while (leafCard == null || rootCard == null)
        {
            yield return null;
        }

        Debug.Log("leaf=" + leafCard.ToString() + " root=" + rootCard.ToString());
        effect = (GameObject)Instantiate(SceneResources.load<GameObject>(effectFileName_));
        effect.transform.parent = common.effectRoot_;
        effect.transform.localPosition = Vector3.zero;
        // The bust-up image of the new grade is loaded only on success, and resultEffect waits for
        // it before showing its effect.
        if (result)
        {
            string bustImage = characterTable_.getImageName(status.BaseCardId, newgrade, "_3_01");
            string assetName = characterTable_.getAssetName(status.BaseCardId, newgrade);
            bustUpHandle_ = ServiceLocator<AsyncAssetLoader>.Instance.load(assetName, bustImage, string.Empty, delegate(Texture2D texture)
                 {
                     bustUp = texture;
                 });
        }

        if (effectCamera_ != null)
        {
            Vector3 levelUpEffectCemeraPos = new Vector3(-11277f, -720f, 10000f);
            // Saves the camera's position before moving it; resultEffect restores it after the
            // result effect.
            effectCameraPos_ = effectCamera_.transform.localPosition;
            effectCamera_.transform.localPosition = levelUpEffectCemeraPos;
            effectCamera_.GetComponent<Camera>().orthographicSize = 360f;
        }

        // The evolution effect plays for 6 seconds before being destroyed.
        yield return new WaitForSeconds(6);
        Destroy(effect);
        effect = null;
        // If skip_ is already set, the result effect is not played.
        if (!skip_)
        {
            // Encodes the outcome as 0, 1 or 2 for resultEffect. For example, success without new
            // skills gives 1; learnSkill without success stays 0.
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

        // skip_ is set on exit, whether or not the result effect played.
        skip_ = true;
    }

    /// <summary>
    /// effect生成
    /// </summary>
    /// <param name="successAndSkill"> 0:失敗 1:成功 2:成功かつスキル習得.</param>
    /// <returns>エフェクトの生成.</returns>
    private IEnumerator resultEffect(int successAndSkill)
    {
        // For example, 2 gives success and learnSkill, 1 gives success only, and 0 gives failure.
        bool success = successAndSkill > 0;
        bool learnSkill = successAndSkill > 1;

        if (success)
        {
            // The success effect needs the bust-up texture loaded in evolitionEffect, so the
            // coroutine waits for it.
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
                filename = skillEffect;
            }
            else
            {
                filename = succesEffect;
            }
        }
        else
        {
            filename = failedEffect;
        }

        // Unlike the evolution effect, this object is not parented to effectRoot_.
        r_effect = (GameObject)Instantiate(SceneResources.load<GameObject>(filename));

        if (effectCamera_ != null)
        {
            Vector3 levelUpEffectCemeraPos = new Vector3(-11277f, -720f, 10000f);
            effectCamera_.transform.localPosition = levelUpEffectCemeraPos;
            effectCamera_.GetComponent<Camera>().orthographicSize = 360f;
        }

        // The result effect plays for 3 seconds, then the camera returns to the position saved in
        // evolitionEffect.
        yield return new WaitForSeconds(3);
        Destroy(r_effect);

        if (effectCamera_ != null)
        {
            effectCamera_.transform.localPosition = effectCameraPos_;
        }

        r_effect = null;
        skip_ = true;

    }

    /// <summary>
    /// 進化に必要なゴールドを返す.
    /// </summary>
    /// <returns>ゴールド.</returns>
    private int getCost()
    {
        CharacterStatus rootCard = (CharacterStatus)rootFablic_.ParentBase.Status;
        // The cost is a grade table lookup on the root card's current grade alone.
        return Singleton<CharacterGradeTableAccessor>.Instance.getGradeUpCost(rootCard.Grade);
    }

    /// <summary>
    /// 進化成功確率を返す.
    /// </summary>
    /// <param name="root">親カード.</param>
    /// <param name="food">子カード（食材）.</param>
    /// <returns> 確率.</returns>
    private int getSuccessOdds(CharacterStatus root, CharacterStatus food)
    {
        int grade = food.Grade;
        // A wild card's grade is derived from its character code. For example, code 65535 gives
        // 65536 - 65535 + 1 = 2.
        if (DeckScene.checkWildCard(food))
        {
            grade = 65536 - food.CharacterCode + 1;
        }

        // The odds are looked up from the root grade and the feed grade.
        return Singleton<CharacterGradeTableAccessor>.Instance.getSuccessPercentageMin(root.Grade, grade);
    }

    /// <summary>
    /// ダブルクリック時の処理
    /// </summary>
    /// <param name="fablicObj">カード.</param>
    /// <param name="se">SE.</param>
    public override void doubleClick(CharacterConflateFablic fablicObj, bool se)
    {
        // The slot holds a single card, so any posted card is returned first. Double-clicking the
        // card already posted only removes it and plays a sound.
        if (leafPost.PostCharacterList.Count > 0)
        {
            CharacterConflateFablic now = leafPost.PostCharacterList[0];
            now.returnBase(false);
            if (now == fablicObj)
            {
                ServiceLocator<SoundPlayer>.Instance.sePlay("se053");
                return;
            }
        }

        // Otherwise the clicked card is posted and handled as a drop; posting triggers
        // postCallBack through the leafPost hook.
        fablicObj.posting(leafPost, se);
        deckScene_.CardDragDroped(fablicObj);
    }

    /// <summary>
    /// エフェクトスキップボタンの操作有効化
    /// </summary>
    protected override void setEffectSkipButton()
    {
        UIButton button = DeckConflate.deckBack_.deckEvolution_g.GetSkipButton();
        // The skip button only sets skip_; the effect coroutines read it to decide whether to play
        // the result effect.
        button.SetValueChangedDelegate(delegate(IUIObject obj)
        {
            skip_ = true;
        });
    }

    /// <summary>
    /// エフェクトスキップボタンの操作無効化
    /// </summary>
    protected override void resetEffectSkipButton()
    {
        UIButton button = DeckConflate.deckBack_.deckEvolution_g.GetSkipButton();
        // Replaces the skip handler with an empty delegate so presses do nothing while skipping is
        // off.
        button.SetValueChangedDelegate(delegate(IUIObject obj)
        {
        });
    }

    /// <summary>
    /// エフェクト用半透明マスクを表示
    /// </summary>
    protected override void maskOn()
    {
        // Delegates to the evolution panel of the shared deck back.
        DeckConflate.deckBack_.deckEvolution_g.MaskOn();
    }

    /// <summary>
    /// エフェクト用半透明マスクを非表示
    /// </summary>
    protected override void maskOff()
    {
        // Delegates to the same panel's MaskOff.
        DeckConflate.deckBack_.deckEvolution_g.MaskOff();
    }
}
