/*
 * Runs the equipment power-up (conflate) mode of the deck screen: material cards posted onto
 * leafPost are combined into the root equipment through a server call. Each change to the post
 * runs postCallBack, which redraws the numbered name rows and the predicted level, prices the
 * operation and enables or disables the confirm button. Pressing confirm opens a dialog, and its
 * OK runs conflateFablicConnection: local checks, then a reliable RPC whose response must list
 * every material as used before the Effect coroutine plays the animation and shows a result
 * dialog. isConflateEffect_ stays true from the request until the effect ends or the response is
 * rejected. skip_ is set by the skip button and at the end of each effect coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Deck mode for equipment power-up; leafPost, rootFablic_, common, deckBack_, deckScene_, skip_,
/// rootCard, bustUp and the stat keys are inherited from DeckConflate or its ancestors.
/// </summary>
public class DeckEquip_Conflate : DeckConflate
{
    #region 内部定数定義
    /// <summary>
    /// Keys read from the server's power-up response by conflateFablicConnection through
    /// HashAccessor.
    /// </summary>
    private const string addExpKey_ = "addExp";
    private const string addLevelKey_ = "addLevel";
    /// <summary>
    /// Entries under this key are the material ids the server consumed; each id that was sent must
    /// appear here or the result is discarded.
    /// </summary>
    private const string useEquipIdsKey_ = "usedIds";
    /// <summary>
    /// Resource changes under this key go to the inherited useResources, and a false return aborts
    /// the result.
    /// </summary>
    private const string useResourcesKey_ = "usedResources";
    private const string useItemKey_ = "usedItemId";
    /// <summary>
    /// Per-stat gains under this key are shown as the "up" column of the level-up dialog.
    /// </summary>
    private const string addParamKey_ = "addParams";
    private const string conflatedStatusKey_ = "";

    private const float expFactor_1 = 1.0f;
    private const float expFactor_2 = 1.0f;
    private const float costFactor_ = 1.0f;
    private const float combinedFactor_ = 1.0f;

    /// <summary>
    /// Upper bound on posted materials; also the number of name rows built in Start and the
    /// starting rest count for auto-set.
    /// </summary>
    private const int maxCount = 8;
    /// <summary>
    /// conflateEffect appends the material count as two digits to this prefix, so 3 materials load
    /// prefix + "03".
    /// </summary>
    private const string effectFileName_ = "eff3_100001_";
    #endregion


    #region GameObject

    #endregion
    #region member field

    /// <summary>
    /// Table accessors are cached in Start, so postCallBack and the result dialogs depend on Start
    /// having run.
    /// </summary>
    private EventCoefTableAccessor coefTable_;
    private EquipLevelTableAccessor levelTable_;
    private MessageTableAccessor msgTable_;
    private EquipTableAccessor equipTable_;
    #endregion

    #region  SerializeField

    /// <summary>
    /// Anchor for the name rows; row i is placed 20 units lower for each step of i.
    /// </summary>
    [SerializeField]
    public Transform nameRootPos_;

    /// <summary>
    /// Enabled only at the end of postCallBack, when materials are posted and affordable; disabled
    /// again while a request is in flight.
    /// </summary>
    [SerializeField]
    public UIButton conflateDecision_;

    //変換予定の経験値
    [SerializeField]
    public SpriteText prospectiveExpText;
    #endregion

    /// <summary>
    /// Cost from the latest postCallBack; the confirmation dialog subtracts it from the current
    /// gold to show the balance afterwards.
    /// </summary>
    private int moneyCost_;
    Dictionary<GameObject, CharacterConflateFablic> list_;

    /// <summary>
    /// One row per slot, in post order; row i shows the i-th posted material.
    /// </summary>
    private List<ConflateCharacterName> equipName_;

    public int MaxCount
    {
        get { return maxCount; }
    }
    /// <summary>
    /// Prefab loaded once in Start and instantiated per result; its animation index is successRank
    /// - 1.
    /// </summary>
    GameObject conflateRankObj_;

    /// <summary>
    /// True while a power-up request or its effect is running; read from outside through
    /// IsConflateEffect.
    /// </summary>
    private bool isConflateEffect_;
    public bool IsConflateEffect { get { return isConflateEffect_; } }
    /// <summary>
    /// Found by name in Start and may be null, so each camera change checks it first.
    /// </summary>
    GameObject effectCamera_;
    /// <summary>
    /// Holds the camera position that levelUpEffect saves before moving the camera and restores
    /// afterwards.
    /// </summary>
    Vector3 effectCameraPos_;

    private string beforeExp_;

    /// <summary>
    /// Effect objects are kept in fields so Effect can destroy any left after effectEnd returns.
    /// </summary>
    private GameObject effect;
    private GameObject levelEffect;
    
    #region mono methods

    // Awake
    private void Awake()
    {
        // Runs before the callback below is registered on leafPost.
        createPostMark(DeckMode.Mode.EquipConflate);

        //ポストに何か乗ったらコールバックされる感じ
        leafPost.setCallback(
            delegate(CharacterConflatePost changeingPost)
            {
                // The argument is ignored; the whole leafPost list is re-read each time.
                postCallBack(leafPost);
            }
        );

        // Created here and filled in Start, so the rows exist before any post callback can index
        // them.
        equipName_ = new List<ConflateCharacterName>();
    }

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < maxCount; i++)
        {
            // Row i is placed at nameRootPos_ + (0, -20*i, 3), so row 3 sits 60 units below the
            // anchor.
            GameObject characterName = (GameObject)GameObject.Instantiate(SceneResources.load<GameObject>("equipmentName"),
                                                                          nameRootPos_.position + new Vector3(0.0f, i * -20.0f, 3.0f),
                                                                          Quaternion.identity);

            ConflateCharacterName script = characterName.GetComponent<ConflateCharacterName>();
            // A row's return button sends its material back to the card list and passes the card
            // to ClickCardFablic.
            script.setReturnButtonCallback(delegate(CharacterConflateFablic fablic) 
            {
                fablic.returnBase(false);
                deckScene_.ClickCardFablic(fablic);
            });
            equipName_.Add(script);

            // Rows stay hidden until postCallBack shows the ones that match posted materials.
            characterName.SetActiveRecursively(false);
        }

        levelTable_ = Singleton<EquipLevelTableAccessor>.Instance;
        coefTable_ = Singleton<EventCoefTableAccessor>.Instance;
        msgTable_ = Singleton<MessageTableAccessor>.Instance;
        equipTable_ = Singleton<EquipTableAccessor>.Instance;

        conflateRankObj_ = SceneResources.load<GameObject>("conflateSuccess");

        // Falls back to the Deck2Back singleton when no back panel was assigned.
        if (null == deckBack_)
        {
            deckBack_ = Deck2Back.Instance;
        }

        isConflateEffect_ = false;

        // GameObject.Find returns null when no such object exists.
        effectCamera_ = GameObject.Find("EffectCamera");
    }

	#endregion

    // コールバック
    private void postCallBack(CharacterConflatePost post)
    {
        // Rebuilds all conflate UI state from the current post list, so the result depends only on
        // the list at call time and not on which card triggered the call.
        List<CharacterConflateFablic> list = post.PostCharacterList;

        // The root card must carry an EquipStatus, or this cast throws.
        EquipStatus baseStatus = (EquipStatus)rootFablic_.ParentBase.Status;

        //規定数分ポストしたらそれ以上つめない
        if (list.Count > maxCount)
        {
            // A ninth card (Count 9 > 8) at index 8 is sent back and a warning is shown; nothing
            // else is updated in this call.
            list[maxCount].returnBase(false);

            Hashtable data = new Hashtable();
            data.Add("DialogCode", "DECK_MSG_WARNING_MAXCOUNT_CONFLATE");

            GameObject panel = ServiceLocator<WindowController>.Instance.createMessageWindow(
                MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, data, true, false, true, null);

            // The warning text is formatted with MaxCount, so it reports 8.
            panel.GetComponentInChildren<SpriteText>().Text = string.Format(msgTable_.getMessage("DECK_MSG_WARNING_MAXCOUNT_EQUIP_CONFLATE"), MaxCount);
            return;
        }

        // Slots still open for auto-set; with 3 posted it is 5, with 0 posted it is 8.
        common.AutoSetPostRestCount = maxCount - list.Count;

        //現在のポスティングの数に応じて対応するTextを表示する
        for (int i = 0; i < maxCount; i++)
        {
            //現在ポスティングにある素材名Textのみ表示する
            if (i < list.Count)
            {
                // Slot numbers shown are 1-based, so the first material is labelled 1.
                equipName_[i].gameObject.SetActiveRecursively(true);
                equipName_[i].setTextEquip(i + 1, list[i]);
            }
            else
            {
                equipName_[i].gameObject.SetActiveRecursively(false);
            }
        }

        // After the loop above, the active rows are exactly the first list.Count rows, so this
        // sums the points of the posted materials only.
        float addExp = 0.0f;
        foreach (ConflateCharacterName script in equipName_)
        {
            if (script.gameObject.active)
            {
                addExp += script.MaterialPoint;
            }
        }
        // Predicted experience is current Exp plus the point sum times the table coefficient,
        // truncated; for example Exp 50, points 120, coefficient 1.5 gives 50 + 180 = 230.
        int exp = baseStatus.Exp + (int)(addExp * coefTable_.getValue("power_up_exp_coef"));

        // Simulates level-ups by subtracting each next level's requirement. With level 3, 100
        // needed for 4 and 150 for 5, exp 230 becomes 130 at level 4 and stops, since 130 < 150.
        // Reaching MaxLevel also stops the loop.
        int needLevelUpExp = levelTable_.getNeedLevelUpExp(baseStatus.Grade, baseStatus.Level + 1);
        int checkLevel = baseStatus.Level;
        while (needLevelUpExp <= exp)
        {
            ++checkLevel;
            exp -= needLevelUpExp;
            if(checkLevel == baseStatus.MaxLevel)
            {
                break;
            }
            needLevelUpExp = levelTable_.getNeedLevelUpExp(baseStatus.Grade, checkLevel + 1);
        }

        // Shows "current level, arrow, predicted level", for example 3 → 4.
        prospectiveExpText.Text = baseStatus.Level.ToString() + msgTable_.getMessage("DECK_MSG_ARROW") + (checkLevel).ToString();

        //ポスティングされていない時はさようなら
        if (0 == list.Count)
        {
            // With nothing posted, the cost is zero, both buttons are disabled and the back panel
            // gets false.
            common.moneyObj.setNeedMoney(0);
            conflateDecision_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            common.caneclButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            deckBack_.SetEquipConflatePost(post, false);
            return;
        }

        common.caneclButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);

        // Only the most recently posted card is checked, since earlier cards were handled by
        // earlier calls.
        CharacterConflateFablic fablicObj = list[list.Count - 1];
        EquipStatus fablicStatus = (EquipStatus)fablicObj.ParentBase.Status;

        //素材リストのみ縮小拡大
        if (fablicObj.transform.localScale == Vector3.one)
        {
            EquipStatus status = fablicObj.ParentBase.Status as EquipStatus;
            if (status != null && DeckScene.checkWildCard(status))
            {
                deckBack_.SetEquipConflatePost(post, false);
                return;
            }

            fablicObj.onScaleDown();
        }

        // Cost is the table cost for the root's grade and level, times the material count, times a
        // coefficient, truncated; for example 200 × 3 × 1.0 = 600.
        moneyCost_ = (int)(levelTable_.getCost(baseStatus.Grade, baseStatus.Level) * list.Count * coefTable_.getValue("power_up_cost_coef"));
        common.moneyObj.setNeedMoney(moneyCost_);
        // Equal cost and gold is allowed; only a strictly larger cost disables confirm.
        if (moneyCost_ > common.moneyObj.HaveMoney)
        {
            conflateDecision_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            deckBack_.SetEquipConflatePost(post, false);
            return;
        }

        conflateDecision_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        // Only this path enables confirm and passes true to the back panel.
        deckBack_.SetEquipConflatePost(post, true);
    }

    // モード終了
    //
    public override void endCall(DeckModeObject.Callback callback)
    {
        // Hides the auto-set button before the base class ends the mode.
        common.autoSetButton.gameObject.SetActiveRecursively(false);

        base.endCall(callback);
    }

    // モード開始
    //
    public override void startCall()
    {
        // Auto-set and the confirm button are prepared before base.startCall; confirm stays
        // disabled until postCallBack enables it.
        common.autoSetButton.gameObject.SetActiveRecursively(true);
        common.AutoSetPostRestCount = maxCount;
        common.setAutoSetButtonPopup("DECK_MSG_AUTO_DROP_CONFLATE_EQUIP_DESC");
        enableItemSelect(false);
        conflateDecision_.SetControlState(UIButton.CONTROL_STATE.DISABLED);

        base.startCall();

        // rootFablic_ is read only after base.startCall.
        EquipStatus status = (EquipStatus)rootFablic_.ParentBase.Status;

        if (status.Level == status.MaxLevel)
        {
            // A root already at max level gets an error whose close switches to Make mode and
            // closes the back panel if it is still in equip-conflate mode; the code below still
            // runs meanwhile.
            DeckMode.createClientError("DECK_MSG_ERROR_CONFMAXLEVEL",
                delegate()
                {
                    deckScene_.mode_.changeMode(DeckMode.Mode.Make);

                    if (deckBack_.Mode == Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE)
                    {
                        deckBack_.onClose();
                    }
                }
            );
        }
        // Resets the prediction to "level → same level" because nothing is posted yet.
        prospectiveExpText.Text = status.Level.ToString() + Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_ARROW") + status.Level.ToString();

        deckBack_.deckEquipConflate_g.MaskOff();
    }

    // 合成モード実行
    //
    public void conflateFablicRun()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se059");

        Hashtable data = new Hashtable();
        data.Add("DialogCode", "DECK_MSG_EQUIP_CONFLATE_CONFIRMATION");

        GameObject panel = ServiceLocator<WindowController>.Instance.createMessageWindow(
            MessageWindow.MessageWindowSize.m, MessageWindow.MessageWindowType.b, data, true, false, true, null);
        //通貨コストメッセージ作成
        SpriteText spriteText = panel.GetComponentInChildren<SpriteText>();
        string message = spriteText.Text;
        // Appends the gold change as current → current - moneyCost_; for example 1000 and a cost
        // of 600 show 1000 → 400.
        spriteText.Text = message + "\n" + msgTable_.getMessage("SYSTEM_MSG_GOLD") + common.moneyObj.HaveMoney.ToString()
                                + msgTable_.getMessage("DECK_MSG_ARROW") + (common.moneyObj.HaveMoney - moneyCost_).ToString();

        // Gets the same first SpriteText again and appends a further line to it.
        SpriteText messageText = panel.GetComponentInChildren<SpriteText>();
        messageText.Text = messageText.Text + "\n" + msgTable_.getMessage("DECK_MSG_CONFLATE_RIGHT");

        // Only OK acts: it disables confirm, sends the request, disables cancel and clears the
        // back panel's post.
        panel.GetComponent<MessageWindow>().OkButtonCallback = delegate()
        {
            conflateDecision_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            conflateFablicConnection();
            common.caneclButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);

            //同じものが並ばないが, medal missionにひっかかるため, ポストを一度clearする
            deckBack_.SetEquipConflatePost(null, false);
        };
    }

    // 合成モードのRPC通信
    //
    private void conflateFablicConnection()
    {
        // Checks the posted state locally, then queues the power-up RPC and applies its result.
        EquipStatus baseStatus = (EquipStatus)rootFablic_.ParentBase.Status;
        // Ids are sent as ints; int.Parse throws on a non-numeric id.
        int id = int.Parse(baseStatus.Id);
        ArrayList materials = new ArrayList();
        foreach (CharacterConflateFablic leafFablic in leafPost.PostCharacterList)
        {
            materials.Add(int.Parse(leafFablic.ParentBase.Status.Id));
        }

        string messageCode = string.Empty;
        // Using the root itself as a material, or a root at max level, produces an error whose
        // close sends every posted material back.
        if (materials.Contains(id) == true)
        {
            messageCode = "DECK_MSG_ERROR_EVOID";
        }
        else if (baseStatus.Level >= baseStatus.MaxLevel)
        {
            messageCode = "DECK_MSG_ERROR_CONFMAXLEVEL";
        }
        if (messageCode.Length != 0)
        {
            DeckMode.createClientError(messageCode,
                delegate()
                {
                    foreach (CharacterConflateFablic leafFablic in leafPost.PostCharacterList)
                    {
                        leafFablic.returnBase(false);
                    }
                }
            );

            return;
        }

        // Called again with the same value at the end of Effect.
        ServiceLocator<RegularGarbageCollector>.Instance.disableTimerUnloadUnusedAssets(5.0f);
        deckScene_.preview_.setPreview(rootFablic_, DeckMode.Mode.EquipConflate);
        // Set before queueing; every rejection path in the response handler below resets it to
        // false.
        isConflateEffect_ = true;
        // RPC
        //
        ServiceLocator<RpcQueue>.Instance.reliable(
            delegate(object sender)
            {
                // The preview is reached by a fixed path two parents up, and its protect buttons
                // are disabled once the queued call runs.
                CharacterConflatePreview_Equip eConflatePreview = transform.parent.parent.FindChild("preview").FindChild("Equipment").
                                                                            GetComponent<CharacterConflatePreview_Equip>();
                eConflatePreview.protect.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                eConflatePreview.protectRelease.SetControlState(UIButton.CONTROL_STATE.DISABLED);

                WebApiClient client = (WebApiClient)sender;
                client.equipPowerUp(id, materials, "empty", delegate(object result)
                {
                    // A response with errorReason is dropped and the cards are left as they are.
                    if (((Hashtable)result).ContainsKey("errorReason") == true)
                    {
                        isConflateEffect_ = false;
                        return;
                    }
                    HashAccessor hash = new HashAccessor((Hashtable)result);

                    DeckConflateCards cards = deckScene_.cards_.equips_;

                    List<int> deletes = new List<int>();

                    foreach (DictionaryEntry usedEquip in hash.getHash(useEquipIdsKey_))
                    {
                        // Ids in the response are doubles and are cast down to int.
                        deletes.Add((int)(double)usedEquip.Value);
                    }

                    // If any material that was sent is missing from the used list, the result is
                    // not applied at all.
                    foreach (int materialId in materials)
                    {
                        if (deletes.Contains(materialId) == false)
                        {
                            isConflateEffect_ = false;
                            return;
                        }
                    }

                    Hashtable resources = hash.getHash(useResourcesKey_);
                    if (useResources(resources) == false)
                    {
                        isConflateEffect_ = false;
                        return;
                    }

                    // A positive addLevel selects the level-up effect and the level-up dialog
                    // below.
                    int addExp = hash.getInt(addExpKey_);
                    int addLevel = hash.getInt(addLevelKey_);
                    Hashtable param = hash.getHash(addParamKey_);

                    // successRank selects the extra flash when above 1 and the rank animation
                    // successRank - 1, so rank 1 plays animation 0.
                    int successRank = hash.getInt("powerUpRank");
                    // The result dialog is built in this callback, which Effect passes to
                    // effectEnd.
                    StartCoroutine(Effect(successRank, addLevel > 0 ? true : false,
                        delegate()
                        {
                            // Gold is refreshed from the status view, where useResources has
                            // already applied the change.
                            common.moneyObj.setHaveMoney(StatusView.Status.getResourceValue(UserStatus.resourcesGoldKeyName_g));
                            // Materials are removed before the root is re-selected and its new
                            // status is set.
                            deleteLeafCards();
                            deckScene_.ClickCardFablic(rootFablic_);

                            EquipStatus newStatus = (EquipStatus)setNewStatus(hash.getHash("equipData"));
                            
                            prospectiveExpText.Text = newStatus.Level.ToString() + msgTable_.getMessage("DECK_MSG_ARROW")
                                + newStatus.Level.ToString();

                            Hashtable data = new Hashtable();
                            data.Add("DialogCode", "DECK_MSG_CONFLATE_RESULT");

                            GameObject panel;

                            // The rank object is parented to the dialog, and its height depends on
                            // the layout.
                            GameObject rankObj = (GameObject)GameObject.Instantiate(conflateRankObj_);
                            rankObj.GetComponent<PackedSprite>().PlayAnim(successRank - 1);

                            //レベルアップしている時はレベルが上がるエフェクト
                            if (addLevel > 0)
                            {
                                ServiceLocator<SoundPlayer>.Instance.sePlay("se065");

                                panel = null;
                                SpriteText spriteText = null;
                                // Low layout uses a medium window with the rank at 72; other
                                // layouts use a large window with the rank at 92 and the text
                                // moved to y 20.
                                switch (ServiceLocator<Configs>.Instance.Layout)
                                {
                                    case Configs.LayoutType.Low:
                                        {
                                            panel = ServiceLocator<WindowController>.Instance.createMessageWindow(
                                                MessageWindow.MessageWindowSize.m, MessageWindow.MessageWindowType.c, data, true, false, true, null);
                                            rankObj.transform.parent = panel.transform;
                                            rankObj.transform.localPosition = Vector3.up * 72.0f + Vector3.back;

                                            spriteText = panel.GetComponentInChildren<SpriteText>();
                                        }
                                        break;
                                    default:
                                        {
                                            panel = ServiceLocator<WindowController>.Instance.createMessageWindow(
                                                MessageWindow.MessageWindowSize.l, MessageWindow.MessageWindowType.c, data, true, false, true, null);
                                            rankObj.transform.parent = panel.transform;
                                            rankObj.transform.localPosition = Vector3.up * 92.0f + Vector3.back;

                                            spriteText = panel.GetComponentInChildren<SpriteText>();
                                            Vector3 pos = spriteText.transform.localPosition;
                                            pos.y = 20.0f;
                                            spriteText.transform.localPosition = pos;
                                        }
                                        break;
                                }

                                

                                //現時点のステータスと変化後のステータスを↓で表現
                                string atkChange = buildString(baseStatus.Atk ,
                                                msgTable_.getMessage("DECK_MSG_ARROW"),
                                                newStatus.Atk);
                                // Each stat gets an "old → new" string and a "gain + up" string;
                                // the gains come from addParams as doubles cast to int.
                                string atkUp = buildString(
                                                    (int)(double)param[atkKey_],
                                                    msgTable_.getMessage("DECK_MSG_UP"));
                                string defChange = buildString(
                                                    baseStatus.Def,
                                                    msgTable_.getMessage("DECK_MSG_ARROW"),
                                                    newStatus.Def);
                                string defUp = buildString(
                                                    (int)(double)param[defKey_],
                                                    msgTable_.getMessage("DECK_MSG_UP"));
                                string intChange = buildString(
                                                    baseStatus.Int,
                                                    msgTable_.getMessage("DECK_MSG_ARROW"),
                                                    newStatus.Int);
                                string intUp = buildString(
                                                    (int)(double)param[intKey_],
                                                    msgTable_.getMessage("DECK_MSG_UP"));

                                // Builds a level-up line, then one row per stat padded into
                                // columns of 4, 12 and 10 characters.
                                spriteText.Text =
                                    buildString("\n",
                                        addLevel,
                                        msgTable_.getMessage("DECK_MSG_CONFLATE_LEVELUP_RESULT"), "\n",
                                        msgTable_.getMessage("DECK_TACTICS_TYPE_ATK").PadRight(4), atkChange.PadRight(12), atkUp.PadRight(10), "\n",
                                        msgTable_.getMessage("DECK_TACTICS_TYPE_DEF").PadRight(4), defChange.PadRight(12), defUp.PadRight(10), "\n",
                                        msgTable_.getMessage("DECK_TACTICS_TYPE_INT").PadRight(4), intChange.PadRight(12), intUp.PadRight(10));

                                // Reaching max level turns OK into a return to Make mode, since no
                                // further power-up is possible; otherwise OK only closes the
                                // dialog.
                                if (newStatus.Level == newStatus.MaxLevel)
                                {
                                    panel.GetComponent<MessageWindow>().OkButtonCallback = delegate()
                                    {
                                        deckScene_.preview_.setPreview(rootFablic_, DeckMode.Mode.Make);
                                        deckScene_.mode_.changeMode(DeckMode.Mode.Make);

                                        if (deckBack_.Mode == Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE)
                                        {
                                            deckBack_.onClose();
                                        }
                                    };
                                }
                                else
                                {
                                    panel.GetComponent<MessageWindow>().OkButtonCallback = delegate() { };
                                }
                            }
                            else
                            {
                                SpriteText spriteText = null;
                                // Without a level-up, the windows are one size smaller: small at
                                // 50 for Low layout, and medium at 65 with the text at y 12
                                // otherwise.
                                switch (ServiceLocator<Configs>.Instance.Layout)
                                {
                                    case Configs.LayoutType.Low:
                                        {
                                            panel = ServiceLocator<WindowController>.Instance.createMessageWindow(
                                                MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, data, true, false, true, null);
                                            rankObj.transform.parent = panel.transform;
                                            rankObj.transform.localPosition = Vector3.up * 50.0f + Vector3.back;

                                            spriteText = panel.GetComponentInChildren<SpriteText>();
                                        }
                                        break;
                                    default:
                                        {
                                            panel = ServiceLocator<WindowController>.Instance.createMessageWindow(
                                                MessageWindow.MessageWindowSize.m, MessageWindow.MessageWindowType.c, data, true, false, true, null);
                                            rankObj.transform.parent = panel.transform;
                                            rankObj.transform.localPosition = Vector3.up * 65.0f + Vector3.back;

                                            spriteText = panel.GetComponentInChildren<SpriteText>();
                                            Vector3 pos = spriteText.transform.localPosition;
                                            pos.y = 12.0f;
                                            spriteText.transform.localPosition = pos;
                                        }
                                        break;
                                }

                                // Experience is shown as a percentage floored to one decimal; Exp
                                // 123 of MaxExp 400 gives 307.5, floored to 307, then 30.7.
                                float oldExpPercent = Mathf.Floor(((float)baseStatus.Exp / (float)baseStatus.MaxExp) * 1000) / 10.0f;
                                float newExpPercent = Mathf.Floor(((float)newStatus.Exp / (float)newStatus.MaxExp) * 1000) / 10.0f;

                                //現時点のパーセンテージと変化後のパーセンテージを
                                spriteText.Text = 
                                    buildString("\n", msgTable_.getMessage("DECK_MSG_CONFLATE_GROWCHARACTER"), "\n",
                                        oldExpPercent.ToString(), "%", msgTable_.getMessage("DECK_MSG_ARROW"), newExpPercent.ToString(), "%");
                                 // Moves the text 5 units down in world space after the layout
                                 // step.
                                 spriteText.transform.position = spriteText.transform.position - Vector3.up * 5;

                                panel.GetComponent<MessageWindow>().OkButtonCallback = delegate() { };

                                ServiceLocator<SoundPlayer>.Instance.sePlay("se060");
                            }
                        }
                    ));
                });
            }
        );
    }

    //エフェクト関連
    private IEnumerator Effect(int success, bool levelUp, effectEndCallback callback)
    {
        // Sizes the effect root's collider to the screen for the duration; it is set back to zero
        // before isConflateEffect_ is cleared.
        prepareConflateEffect();

        ((BoxCollider)common.effectRoot_.collider).size = new Vector3(ServiceLocator<Configs>.Instance.ScreenSize.x, ServiceLocator<Configs>.Instance.ScreenSize.y, 10.0f);

        // conflateEffect runs on its own while this coroutine waits on effectEnd with the result
        // callback.
        StartCoroutine(conflateEffect(success, levelUp));
        yield return StartCoroutine(effectEnd(callback));
        // After effectEnd returns, any effect objects still alive are destroyed and their fields
        // cleared.
        StopCoroutine("conflateEffect");
        if (null != effect)
        {
            GameObject.Destroy(effect);
            effect = null;
        }

        if (true == levelUp)
        {
            StopCoroutine("levelUpEffect");
            if (null != levelEffect)
            {
                GameObject.Destroy(levelEffect);
                levelEffect = null;
            }
        }

        ((BoxCollider)common.effectRoot_.collider).size = Vector3.zero;

        // The flag is cleared only after teardown, so IsConflateEffect stays true until the effect
        // objects are gone.
        isConflateEffect_ = false;
        ServiceLocator<RegularGarbageCollector>.Instance.disableTimerUnloadUnusedAssets(5.0f);
    }

    // 素材を削除
    //
    protected override void deleteLeafCards()
    {
        // Sends each posted material back and deletes those cards from the equipment list.
        List<CharacterConflateBase> deleteList = new List<CharacterConflateBase>();
        // Iterates over a copy so that returnBase can change leafPost's list without disturbing
        // the loop.
        var list = new List<CharacterConflateFablic>(leafPost.PostCharacterList);
        foreach (CharacterConflateFablic leafFablic in list)
        {
            leafFablic.returnBase(true);
            deleteList.Add(leafFablic.ParentBase);
        }
        deckScene_.cards_.equips_.deleteCards(deleteList, true);
        deckScene_.cards_.renewView();

        // The user's equipment count drops by the number deleted; 3 materials give -3.
        Singleton<UserStatus>.Instance.addEquipCount(-1 * deleteList.Count);
    }

    public override void doubleClick(CharacterConflateFablic fablicObj, bool se)
    {
        // Toggles a card: one already on leafPost goes back, any other card is posted and reported
        // as dropped.
        if (fablicObj.IsPost && fablicObj.PostObj == leafPost)
        {
            fablicObj.returnBase(false);
        }
        else
        {
            fablicObj.posting(leafPost, se);
            deckScene_.CardDragDroped(fablicObj);
        }
    }

    //デバッグ用 v2.5.3
    public override void debugRun(DeckModeObject.Callback callback)
    {
        // Returns false at once when confirm is disabled, which is the same rule postCallBack uses
        // for a valid selection.
        if (conflateDecision_.controlState == UIButton.CONTROL_STATE.DISABLED)
        {
            callback(false);
            return;
        }

        CharacterStatus baseStatus = (CharacterStatus)rootFablic_.ParentBase.Status;
        int id = int.Parse(baseStatus.Id);
        ArrayList materials = new ArrayList();
        foreach (CharacterConflateFablic leafFablic in leafPost.PostCharacterList)
        {
            materials.Add(int.Parse(leafFablic.ParentBase.Status.Id));
        }

        // Repeats the local checks of conflateFablicConnection before sending.
        string messageCode = string.Empty;
        if (materials.Contains(id) == true)
        {
            messageCode = "DECK_MSG_ERROR_EVOID";
        }
        else if (baseStatus.Level >= baseStatus.MaxLevel)
        {
            messageCode = "DECK_MSG_ERROR_CONFMAXLEVEL";
        }
        if (messageCode.Length != 0)
        {
            DeckMode.createClientError(messageCode,
                delegate()
                {
                    foreach (CharacterConflateFablic leafFablic in leafPost.PostCharacterList)
                    {
                        leafFablic.returnBase(false);
                    }
                }
            );

            return;
        }

        deckScene_.preview_.setPreview(rootFablic_, DeckMode.Mode.Conflate);

        // RPC
        //
        ServiceLocator<RpcQueue>.Instance.reliable(
            delegate(object sender)
            {
                WebApiClient client = (WebApiClient)sender;
                // Applies the result without effects or dialogs; the callback receives false when
                // max level is reached and true otherwise.
                client.characterPowerUp(id, materials, "empty", delegate(object result)
                {
                    if (((Hashtable)result).ContainsKey("errorReason") == true)
                    {
                        return;
                    }
                    HashAccessor hash = new HashAccessor((Hashtable)result);

                    DeckConflateCards cards = deckScene_.cards_.characters_;

                    List<int> deletes = new List<int>();

                    foreach (DictionaryEntry usedEquip in hash.getHash(useEquipIdsKey_))
                    {
                        deletes.Add((int)(double)usedEquip.Value);
                    }

                    foreach (int materialId in materials)
                    {
                        if (deletes.Contains(materialId) == false)
                        {
                            return;
                        }
                    }

                    Hashtable resources = hash.getHash(useResourcesKey_);
                    if (useResources(resources) == false)
                    {
                        return;
                    }

                    common.moneyObj.setHaveMoney(StatusView.Status.getResourceValue(UserStatus.resourcesGoldKeyName_g));
                    deleteLeafCards();
                    deckScene_.ClickCardFablic(rootFablic_);

                    // Reaching max level also leaves the mode, as the result dialog's OK does.
                    CharacterStatus newStatus = (CharacterStatus)setNewStatus(hash.getHash("equipData"));
                    if (newStatus.Level == newStatus.MaxLevel)
                    {
                        callback(false);

                        deckScene_.preview_.setPreview(rootFablic_, DeckMode.Mode.Make);
                        deckScene_.mode_.changeMode(DeckMode.Mode.Make);

                        if (deckBack_.Mode == Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE)
                        {
                            deckBack_.onClose();
                        }
                    }
                    else
                    {
                        callback(true);
                    }
                });
            }
        );
    }

    protected override void setEffectSkipButton()
    {
        // The skip button only sets skip_, which the effect coroutines check.
        UIButton button = deckBack_.deckEquipConflate_g.GetSkipButton();
        button.SetValueChangedDelegate(
            delegate(IUIObject obj)
            {
                skip_ = true;
            }
            );
    }

    protected override void resetEffectSkipButton()
    {
        // Replaces the skip handler with one that does nothing, so presses outside an effect have
        // no effect.
        UIButton button = deckBack_.deckEquipConflate_g.GetSkipButton();
        button.SetValueChangedDelegate(
            delegate(IUIObject obj)
            {
            }
            );
    }

    protected override void maskOn()
    {
        deckBack_.deckEquipConflate_g.MaskOn();
    }

    protected override void maskOff()
    {
        deckBack_.deckEquipConflate_g.MaskOff();
    }

    private IEnumerator conflateEffect(int success, bool levelup)
    {
        // Cleared so that the wait below holds until this run's texture has loaded.
        rootCard = null;
        List<CharacterConflateFablic> leafList = leafPost.PostCharacterList;

        // The effect prefab is chosen by material count in two digits; 5 materials give "05".
        string fileName = effectFileName_ + leafList.Count.ToString("D2");
        effect = (GameObject)GameObject.Instantiate(SceneResources.load<GameObject>(fileName));
        effect.transform.parent = common.effectRoot_;
        // Kept 10000 units back until the end of the frame, then moved to the origin.
        effect.transform.localPosition = Vector3.back * 10000;
        effect.AddComponent<ModelEffectModifier>().setup(effect);

        // Only ranks above 1 add a flash, named by success - 1; rank 3 uses suffix 02.
        if (success > 1)
        {
            GameObject flash = (GameObject)GameObject.Instantiate(SceneResources.load<GameObject>("eff_EquipMix_Result_0" + (success - 1).ToString()));
            flash.transform.parent = effect.transform;
            flash.transform.localPosition = Vector3.zero;
        }

        // Held still until the card textures are attached.
        effect.animation.Stop();
        ConflateEffect effectScript_ = effect.GetComponent<ConflateEffect>();

        EquipStatus status = (EquipStatus)rootFablic_.ParentBase.Status;
        string assetName = equipTable_.getAssetName(status.BaseCardId, status.Grade);
        string cardLargeImage = equipTable_.getImageName(status.BaseCardId, status.Grade, "_1_03");
        ServiceLocator<AsyncAssetLoader>.Instance.load(assetName, cardLargeImage, string.Empty,
            delegate(Texture2D texture)
            {
                rootCard = texture;
            }
        );

        // The bust image is loaded only for a level-up, and levelUpEffect waits on it.
        if (true == levelup)
        {
            string bustImage = equipTable_.getImageName(status.BaseCardId, status.Grade, "_3_01");
            ServiceLocator<AsyncAssetLoader>.Instance.load(assetName, bustImage, string.Empty, 
                delegate(Texture2D texture)
                {
                    bustUp = texture;
                }
            );
        }


        // Waits one frame at a time until the async load sets rootCard.
        while (null == rootCard)
        {
            yield return null;
        }

        GameObject cardObj = (GameObject)GameObject.Instantiate(SceneResources.load<GameObject>("characterSprite"));
        cardObj.renderer.material.mainTexture = rootCard;
        cardObj.transform.parent = effectScript_.MainCard;
        cardObj.transform.localPosition = Vector3.zero;

        // If the prefab's sub-card anchor count differs from the material count, the effect is
        // skipped and the object is left for Effect to destroy.
        if (effectScript_.subCard.Count != leafList.Count)
        {
            skip_ = true;
            yield break;
        }
        for (int i = 0; i < effectScript_.subCard.Count; i++)
        {
            cardObj = (GameObject)GameObject.Instantiate(SceneResources.load<GameObject>("characterSprite"));
            // Each anchor gets the front texture of the material at the same index.
            cardObj.renderer.material.mainTexture = leafList[i].fowardSprite_.renderer.material.mainTexture;
            cardObj.transform.parent = effectScript_.subCard[i];
            cardObj.transform.localPosition = Vector3.zero;
        }
        effect.animation.Play();

        if (null != effectCamera_)
        {
            effectCamera_.GetComponent<Camera>().orthographicSize = 360;
        }

        yield return new WaitForEndOfFrame();
        effect.transform.localPosition = Vector3.zero;
        // Waits until the animation stops, the effect is destroyed or a skip is requested.
        while (null != effect && effect.animation.isPlaying && false == skip_)
        {
            yield return null;
        }

        if (null != effect)
        {
            GameObject.Destroy(effect);
            effect = null;
        }

        // The level-up part runs only for a level-up that was not skipped.
        if (levelup && false == skip_)
        {
            yield return StartCoroutine(levelUpEffect());
        }

        // skip_ is set whether the effect ran to completion or was skipped.
        skip_ = true;
        
    
    }

    private IEnumerator levelUpEffect()
    {
        // Waits until the bust texture requested in conflateEffect has loaded.
        while (null == bustUp)
        {
            yield return null;
        }

        levelEffect = (GameObject)GameObject.Instantiate(SceneResources.load<GameObject>("eff_Equip_LvUp_Success_Emitter"));
        if (null != effectCamera_)
        {
            // Moves the camera to a fixed position for this effect and saves the old one so it can
            // be restored.
            Vector3 levelUpEffectCemeraPos = new Vector3(-11277, -720, 10000);
            effectCameraPos_ = effectCamera_.transform.localPosition;
            effectCamera_.transform.localPosition = levelUpEffectCemeraPos;
            effectCamera_.GetComponent<Camera>().orthographicSize = 360;
        }

        // The level-up effect has a fixed 3-second duration, and skip_ is not checked during it.
        yield return new WaitForSeconds(3.0f);

        GameObject.Destroy(levelEffect);
        if (null != effectCamera_)
        {
            effectCamera_.transform.localPosition = effectCameraPos_;
        }
        levelEffect = null;

        // Set at the end so the effect sequence is marked as finished.
        skip_ = true;
    }




    static EZValueChangedDelegate buu;
}
