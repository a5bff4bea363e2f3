/*
 * Drives the character card preview in the deck screen: it renders the card art into a texture,
 * fills in the status sprites and decides which action buttons are visible and enabled. setPreview
 * and changeMode both write mode_, which later decides the protect and voice button states. In
 * Make mode the growth buttons are shown and tuned per card by setConflateContlol; in other modes
 * they are hidden. Locking and unlocking a card run as a coroutine that calls the server through
 * RpcQueue, polls a local flag each frame until the reply arrives, and only then updates the
 * buttons.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;

//<summary>
//キャラクター作成のプレビューを行う
//キャラクターのプレビュー
//ボタンによる機能の提供
//</sumamry>
public class CharacterConflatePreview_Character : CharacterConflatePreviewRoot
{
    public UIButton accession_;

    public UIButton conflate_;

    public UIButton evolution_;

    public UIButton reincarnation_;

    public UIButton skillAccession_;

    public UIButton item_;

    public CharacterStatusSprites parameterControll_;

    DebugMenuVisibleChecker dmvChecker;

    public UIButton voiceChange_;

    public UIButton protect;

    public UIButton protectRelease;

    public DeckMake deckMake_;

    public PlaySampleVoice playSampleVoice_;

    public GameObject conflateButtons_;

    private ItemsTableAccessor itemTable_;

    private DeckMode.Mode mode_;

    private GameObject characterRootResource_;

    private int reincarnationCount_;

    /// <summary>
    /// True from the first to the last step of protectOrRelease, including the 0.3 second pause
    /// after a success.
    /// </summary>
    public bool IsChangingProtect
    {
        get
        {
            return isChangingProtect_;
        }
    }
    private bool isChangingProtect_;
    
    public delegate void callbackProtectOrRelease();
    /// <summary>
    /// Invoked only after a successful lock or unlock. A single callback is held, and each call to
    /// the setter replaces the previous one.
    /// </summary>
    private callbackProtectOrRelease callbackProtectOrRelease_;

    public void setCallbackProtectOrRelease(callbackProtectOrRelease callback)
    {
        callbackProtectOrRelease_ = callback;
    }
     
    private void Start()
    {
        itemTable_ = Singleton<ItemsTableAccessor>.Instance;

        accession_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
        isChangingProtect_ = false;

        // setPreviewTexture's load callback instantiates this prefab, so Start must have run
        // before any art finishes loading.
        characterRootResource_ = SceneResources.load<GameObject>("reincarnationRenderTexM");
    }
    
    RenderingSnapshot renderingSnapshot_ = null;

    /// <summary>
    /// Releases the snapshot currently held before a new one takes its place, so at most one is
    /// kept.
    /// </summary>
    private void deleteRenderTexture()
    {
        if (renderingSnapshot_ != null)
        {
            renderingSnapshot_.release();
            renderingSnapshot_ = null;
        }
    }

    /// <summary>
    /// A load still in flight is cancelled through handle_ before a new one starts. In the callback
    /// the art goes onto a new instance of the prefab loaded in Start, placed at minus half its
    /// width and plus half its height; for example, a 512x1024 texture gives the position (-256,
    /// 512, 0). isLoading_ is cleared only when the snapshot has produced its render texture, not
    /// when the art itself arrives.
    /// </summary>
    public override void setPreviewTexture(string assetName, string imageName)
    {
        var loader = ServiceLocator<AsyncAssetLoader>.Instance;
        if (isLoading_)
        {
            loader.cancel<Texture2D>(handle_);
            isLoading_ = false;
        }
        isLoading_ = true;
        handle_ =
            ServiceLocator<AsyncAssetLoader>.Instance.load(assetName, imageName, string.Empty, (texture) =>
            {

                GameObject renderingTarget = Instantiate(characterRootResource_, new Vector3(-(texture.width >> 1), (texture.height >> 1), 0f), Quaternion.identity) as GameObject;
                renderingTarget.renderer.material.mainTexture = texture;
                PackedSprite sprite = renderingTarget.GetComponentInChildren<PackedSprite>();
                if (null != sprite)
                {
                    // The child sprite is shown only for a card with at least one reincarnation.
                    // It reads reincarnationCount_, which setPreview writes before it starts this
                    // load.
                    Compatibility.setActive(sprite.gameObject, 0 < reincarnationCount_);
                }

                // The old snapshot is released only once the new art has arrived, so the previous
                // image stays on screen while loading.
                RenderingSnapshot snapshot = new RenderingSnapshot();
                deleteRenderTexture();
                this.renderingSnapshot_ = snapshot;
                snapshot.process(renderingTarget, texture.width, texture.height, RenderTextureFormat.ARGB32, (renderTexture) =>
                {
                        this.isLoading_ = false;
                        this.previewSprite_.renderer.material.mainTexture = renderTexture;
                }, 0f);
            });
    }

    //<summary>
    //キャラクターのステータスに応じて、ボタンの表示非表示、プレビュー画像の変更を行う
    //</sumamry>
    public override void setPreview(CharacterConflateBase baseObj, DeckMode.Mode mode)
    {
        // Tactics and Equip bases are left to their own previews; only character bases get past
        // these checks.
        if (baseObj.type == BaseType.Tactics) return;
        if (baseObj.type == BaseType.Equip) return;

        mode_ = mode;
        bool isConflate = (mode != DeckMode.Mode.Make);

        //キャラのステータスを習得
        CharacterTableAccessor characterTable = Singleton<CharacterTableAccessor>.Instance;
        CharacterStatus characterStatus = (CharacterStatus)baseObj.Status;
        reincarnationCount_ = characterStatus.ReincarnationCount;

        setConflateActive(isConflate);

        //ドロップ時に消滅するキャンセルボタンを禁止する
        cancel_.gameObject.active = isConflate &&
                                    mode != DeckMode.Mode.Sale &&
                                    mode != DeckMode.Mode.Storage;

        //保護活性
        if (characterStatus.Protect)
        {
            // Exactly one of the two protect buttons is shown, matching the card's current Protect
            // flag. changeProtectButton then decides whether that button is enabled.
            protectRelease.gameObject.SetActiveRecursively(true);
            protect.gameObject.active = false;
        }
        else
        {
            protect.gameObject.active = true;
            protectRelease.gameObject.SetActiveRecursively(false);
        }
        changeProtectButton(baseObj.LastFablic);

        //基礎部分の変更処理（キャラクターのプレビュー、設定画像、ステータスバーの表示）
        parameterControll_.setCharacterStatusSprite(characterStatus, characterTable);
        // The image name is built from the base card id and grade with a fixed suffix.
        // reincarnationCount_ must already hold this card's count here, since the load callback
        // reads it.
        setPreviewTexture(characterTable.getAssetName(characterStatus.BaseCardId, characterStatus.Grade),
                          characterTable.getImageName(characterStatus.BaseCardId, characterStatus.Grade, "_1_03"));

        setVoiceButton(isConflate, characterStatus);

        //モードにしたがって、特定のボタンを操作する
        if (isConflate)
        {
            remove_.gameObject.active = false;
        }
        else
        {
            // Only Make mode tunes the growth buttons per card. Other modes just hide remove,
            // since setConflateActive has already hidden the growth buttons.
            setConflateContlol(baseObj.LastFablic);
        }
    }


    /// <summary>
    /// The remove button is decided first and applied even when this preview is inactive.
    /// Everything after the activity check is skipped while the object is inactive.
    /// </summary>
    public override void changeMode(DeckMode.Mode mode)
    {
        bool isConflate = (mode != DeckMode.Mode.Make);
        mode_ = mode;
        bool visibleRemove = false;
        // Remove can only be shown in Make mode with a card sitting in a post. A non-leader always
        // gets it. A leader gets it outside quest, attack and defence decks, or in an attack deck
        // whose panel index is above 0: the leader of attack panel 1 gets the button, the leader
        // of panel 0 does not. A big war or siege deck that is currently entered hides it again.
        if (mode == DeckMode.Mode.Make &&
            null != fablic_ &&
            null != fablic_.PostObj)
        {
            if (fablic_.PostObj.IsLeader)
            {
                DeckPostPanel parent = fablic_.PostObj.transform.parent.GetComponent<DeckPostPanel>();
                if (null != parent)
                {
                    DeckType type = parent.deckType;
                    if (type != DeckType.QuestDeck &&
                        type != DeckType.AttackDeck &&
                        type != DeckType.DefenceDeck)
                    {
                        visibleRemove = true;
                    }
                    if (null != deckMake_)
                    {
                        if (type == DeckType.AttackDeck &&
                            0 < deckMake_.indexOfAtkPanel(parent as DeckPostPanelAttack))
                        {
                            visibleRemove = true;
                        }
                        if (deckMake_.IsBigWarEntry && type == DeckType.BigWarDeck)
                        {
                            visibleRemove = false;
                        }
                        if (deckMake_.IsSiegeEntry && type == DeckType.SiegeDeck)
                        {
                            visibleRemove = false;
                        }
                    }
                }
            }
            else
            {
                visibleRemove = true;
            }
        }
        Compatibility.setActive(remove_.gameObject, visibleRemove);

        //有効でなければ戻る
        if (!gameObject.active)
        {
            return;
        }

        //強化ボタン関連の表示・非表示
        setConflateActive(isConflate);

        //モードにしたがって、特定のボタンを操作する
        cancel_.gameObject.active = isConflate &&
                                    mode != DeckMode.Mode.Sale &&
                                    mode != DeckMode.Mode.Storage;

        //ボイスのスイッチ
        if (fablic_ != null)
        {
            setVoiceButton(isConflate, (CharacterStatus)fablic_.ParentBase.Status);
        }
        // Also runs when fablic_ is null, in which case both protect buttons end up disabled.
        changeProtectButton(fablic_);

        if (fablic_ != null)
        {
            if (!isConflate)
            {
                setConflateContlol(fablic_);
            }
        }
    }

    /// <summary>
    /// 削除ボタン変更
    /// </summary>
    /// <param name="fablic"></param>
    public override void changeRemove(CharacterConflateFablic fablic)
    {
        base.changeRemove(fablic);
        changeProtectButton(fablic);
    }

    /// <summary>
    /// The sample voice id is always set first. For the single voice id tested below, both buttons
    /// are disabled, and the end callback disables the sample button again after playback. For any
    /// other id, voice change is enabled only in Make mode when the voice table allows it. The end
    /// callback is replaced with an empty one, and the sample button is enabled unless a sample is
    /// playing at that moment.
    /// </summary>
    private void setVoiceButton(bool isConflate, CharacterStatus status)
    {
        playSampleVoice_.VoiceId = status.Voice;
        {
            if (status.Voice == "vse000_0_000000") //無口
            {
                voiceChange_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
                playSampleVoice_.GetComponent<UIButton>().SetControlState(UIButton.CONTROL_STATE.DISABLE);
                playSampleVoice_.setVoiceEndCallback(() =>
                {
                    playSampleVoice_.GetComponent<UIButton>().SetControlState(UIButton.CONTROL_STATE.DISABLE);
                });
            }
            else
            {
                if (Singleton<VoiceTableAccessor>.Instance.getVoiceChangeEnable(status.Voice) &&
                    !isConflate)
                {
                    voiceChange_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                }
                else
                {
                    voiceChange_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
                }
                playSampleVoice_.setVoiceEndCallback(() =>
                {

                });
                if (!playSampleVoice_.IsPlaying)
                {
                    playSampleVoice_.GetComponent<UIButton>().
                        SetControlState(UIButton.CONTROL_STATE.NORMAL);
                }
            }
        }
    }

    /// <summary>
    /// Sets only the enabled state; which of the two buttons is visible is set by setPreview and
    /// protectOrRelease. Both are disabled in Storage mode, when there is no card, or when the card
    /// sits in a CharacterConflateLeaf or CharacterSale post. Otherwise both are enabled, and
    /// either button may be unassigned.
    /// </summary>
    private void changeProtectButton(CharacterConflateFablic fablic)
    {
        if (mode_ == DeckMode.Mode.Storage ||
            null == fablic)
        {
            if (null != protect)
            {
                protect.SetControlState(UIButton.CONTROL_STATE.DISABLE);
            }
            if (null != protectRelease)
            {
                protectRelease.SetControlState(UIButton.CONTROL_STATE.DISABLE);
            }
        }
        else
        {
            if (fablic.IsPost &&
                (fablic.PostObj.Type == PostType.CharacterConflateLeaf ||
                fablic.PostObj.Type == PostType.CharacterSale))
            {
                if (null != protect)
                {
                    protect.SetControlState(UIButton.CONTROL_STATE.DISABLE);
                }
                if (null != protectRelease)
                {
                    protectRelease.SetControlState(UIButton.CONTROL_STATE.DISABLE);
                }
            }
            else
            {
                if (null != protect)
                {
                    protect.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                }
                if (null != protectRelease)
                {
                    protectRelease.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                }
            }
        }
    }

    /// <summary>
    /// The growth buttons are visible only in Make mode, that is when isConflate is false. The
    /// reincarnation button may be unassigned and is then skipped.
    /// </summary>
    private void setConflateActive(bool isConflate)
    {
        accession_.gameObject.active = !isConflate;
        skillAccession_.gameObject.active = !isConflate;
        item_.gameObject.active = !isConflate;

        conflate_.gameObject.active = !isConflate;
        evolution_.gameObject.active = !isConflate;
        if (null != reincarnation_)
        {
            Compatibility.setActive(reincarnation_.gameObject, 
                                    !isConflate);
        }
    }

    /// <summary>
    /// True only when the card is none of the three material kinds checked: power-up, wild card or
    /// skill inheritance.
    /// </summary>
    public static bool isGrowthCharacter(CharacterStatus status)
    {
        return !DeckScene.checkPowerUpCard(status) && //パワーアップ素材じゃない
               !DeckScene.checkWildCard(status) && //ワイルドカードじゃない
               !DeckScene.checkSkilInheritancelCard(status); //スキル継承素材じゃない
    }

    /// <summary>
    /// True when the card is in a post whose parent panel is a politic deck and deckMake_.IsErranty
    /// accepts that panel. A card that is not in a post is never traveling.
    /// </summary>
    public bool isTraveling(
        CharacterConflateFablic fablic)
    {
        if (fablic.IsPost)
        {
            DeckPostPanel parent = fablic.PostObj.transform.parent.GetComponent<DeckPostPanel>();
            if (null != parent &&
                parent.deckType == DeckType.PoliticDeck &&
                deckMake_.IsErranty(parent))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The checks run in order, and each early exit ends the method. A non-growth card shows
    /// conflate but disabled, and hides evolution and reincarnation. A traveling card disables
    /// every action and hides remove. Only a growth card that is not traveling reaches the skill
    /// and level checks.
    /// </summary>
    private void setConflateContlol(CharacterConflateFablic fablic)
    {
        //キャラクターのステータスを習得
        CharacterStatus characterStatus = (CharacterStatus)fablic.ParentBase.Status;

        //成長可能なキャラクターか判定
        if (!isGrowthCharacter(characterStatus))
        {
            Compatibility.setActive(conflate_.gameObject, true);
            Compatibility.setActive(evolution_.gameObject, false);
            if (null != reincarnation_)
            {
                Compatibility.setActive(reincarnation_.gameObject, false);
            }

            conflate_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
            accession_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
            skillAccession_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
            item_.SetControlState(UIButton.CONTROL_STATE.DISABLE);

            return;
        }

        if (isTraveling(fablic))
        {
            conflate_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
            accession_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
            skillAccession_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
            item_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
            voiceChange_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
            evolution_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
            if (null != reincarnation_)
            {
                reincarnation_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
            }
            remove_.gameObject.active = false;

            return;
        }

        item_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        conflate_.SetControlState(UIButton.CONTROL_STATE.NORMAL);


        //スキルの習得を行うか算出する処理
        bool hasAvailable = false;
        // Skill learning is offered when any filled slot has a learning grade at or below the
        // card's grade. For example, with grade 3 a skill learned at 2 enables it, while one
        // learned at 5 does not. Slots whose id is empty are skipped.
        foreach (Skill skill in characterStatus.Skill)
        {
            if (skill.id_ == "empty")
            {
                continue;
            }

            if (skill.learning_ <= characterStatus.Grade)
            {
                hasAvailable = true;
                break;
            }
        }
        if (hasAvailable)
        {
            skillAccession_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }
        else
        {
            skillAccession_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
        }


        //レベル判定(maxの場合)
        if (characterStatus.Level >= characterStatus.MaxLevel)
        {
            // At max level, conflate gives way to evolution, or to reincarnation when the grade is
            // a multiple of 10: grade 20 shows reincarnation and grade 13 shows evolution. Both
            // are disabled once the grade reaches the limit from the defines table.
            Compatibility.setActive(conflate_.gameObject, false);
            if (characterStatus.Grade%10 == 0)
            {
                Compatibility.setActive(evolution_.gameObject, false);
                if (null != reincarnation_)
                {
                    Compatibility.setActive(reincarnation_.gameObject, true);
                }
            }
            else
            {
                Compatibility.setActive(evolution_.gameObject, true);
                if (null != reincarnation_)
                {
                    Compatibility.setActive(reincarnation_.gameObject, false);
                }
            }
            if (characterStatus.Grade >= Singleton<DefinesTableAccessor>.Instance.getCharacterGradeLimit())
            {
                evolution_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
                if (null != reincarnation_)
                {
                    reincarnation_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
                }
            }
            else
            {
                evolution_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                if (null != reincarnation_)
                {
                    reincarnation_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                }
            }
        }
        else
        {
            // Below max level only conflate is shown.
            Compatibility.setActive(evolution_.gameObject, false);
            Compatibility.setActive(conflate_.gameObject, true);
            if (null != reincarnation_)
            {
                Compatibility.setActive(reincarnation_.gameObject, false);
            }
        }

    }

    /// <summary>
    /// Locks or unlocks the selected card on the server and updates the buttons once the server
    /// confirms. The status flag is set to true while waiting and gets its final value only on
    /// success; after a failure it gets back the value it had.
    /// </summary>
    private IEnumerator protectOrRelease(bool isProtect)
    {
        // In Sale mode the sale button is blocked for the whole request. updateSaleButton at the
        // end runs on success and on failure alike.
        isChangingProtect_ = true;
        DeckSale deckSale = null;
        if (mode_ == DeckMode.Mode.Sale)
        {
            deckSale = FindObjectOfType(typeof(DeckSale)) as DeckSale;
            if (null != deckSale)
            {
                deckSale.SaleButton.SetControlState(UIButton.CONTROL_STATE.DISABLE);
            }
        }
        CharacterStatus changeStatus = (CharacterStatus)fablic_.ParentBase.Status;
        bool wasProtect = changeStatus.Protect;
        changeStatus.Protect = true;

        //API通信処理
        bool end = false;
        bool success = false;
        ServiceLocator<RpcQueue>.Instance.reliable(
            (sender) =>
            {
                WebApiClient api = (WebApiClient)sender;
                api.setProtectCharacters(
                    (result) =>
                    {
                        // The request counts as a success when any value in the returned table
                        // equals this card's id, so an empty table counts as a failure.
                        foreach (DictionaryEntry entry in (Hashtable)result)
                        {
                            if (entry.Value.ToString() == changeStatus.Id)
                            {
                                success = true;
                                break;
                            }
                        }
                        end = true;
                    }, isProtect, new[] { changeStatus.Id });
            }
        );

        //通信終了まで待つ
        while (!end)
        {
            // Polls once a frame until the reply callback sets end.
            yield return null;
        }

        if (success)
        {
            //強制的に少し待機(短すぎるとアニメが見えないので
            yield return new WaitForSeconds(0.3f);

            changeStatus.Protect = isProtect;

            // Read back from the status just written, so it equals isProtect.
            bool selectingProtect = ((CharacterStatus)fablic_.ParentBase.Status).Protect;
            protectRelease.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            protect.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            protectRelease.gameObject.SetActiveRecursively(selectingProtect);
            protect.gameObject.active = !selectingProtect;
            // A card that is locked while it sits in the sale list is taken back out of it.
            if (mode_ == DeckMode.Mode.Sale &&
                selectingProtect &&
                null != deckSale &&
                deckSale.contains(fablic_))
            {
                fablic_.returnBase(false);
            }

            if (callbackProtectOrRelease_ != null)
            {
                callbackProtectOrRelease_();
            }
        }
        else
        {
            changeStatus.Protect = wasProtect;
        }

        if (mode_ == DeckMode.Mode.Sale && null != deckSale)
        {
            deckSale.updateSaleButton();
        }

        isChangingProtect_ = false;
    }
    
    /// <summary>
    /// The pressed button is disabled before the coroutine starts. On success protectOrRelease sets
    /// both buttons back to NORMAL.
    /// </summary>
    public void protectCard()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se055");
        protect.SetControlState(UIButton.CONTROL_STATE.DISABLE);
        StartCoroutine(protectOrRelease(true));
    }
    
    public void protectReleaseCard()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se056");
        protectRelease.SetControlState(UIButton.CONTROL_STATE.DISABLE);
        StartCoroutine(protectOrRelease(false));
    }
}
