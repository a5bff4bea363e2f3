/*
 * Shows one selected character card in a panel that slides in and out along x, and sets its
 * buttons for the current deck mode. Start parks the panel 4096 units to the left and wires the
 * protect, release and action buttons into the shared preview object taken from Deck2Back. Open
 * moves the panel back, stores the fablic, mode, submode and flag, fills the status sprites and
 * the icon, and then runs SetEnterRemoveButtonState. Close moves it out again and restores the
 * small default icon. Each button handler forwards to Deck2Back, but only while the preview is not
 * changing protection.
 */
using UnityEngine;
using System.Collections.Generic;

public class Deck2StockSelect : MonoBehaviour {

    /// <summary>
    /// Resource name of the status panel prefab, which Open instantiates once on its first call.
    /// </summary>
    private const string infoParamater_ = "infoCharacterParamater3";
	
	public int resoMode_ = 0;
	
    //オブジェクト
	public UIButton mask_g; //マスク
    public UIButton enter_g; //決定ボタン
	public UIButton swap_g; //交換ボタン
	public UIButton protect_g; //プロテクトボタン
	public UIButton protectRelease_g; //プロテクト解除ボタン
	public UIButton remove_g; //リーダーカード切り離しボタン
	public SimpleSprite icon_g; //キャラクターアイコン
	public Deck2StockSelectIcon iconButton_g; //キャラクターアイコンボタン
	public List<GameObject> extSkillObject_;
	public List<UIButton> extSkillButton_;

	public UIButton conflate_; //合成ボタン
	public UIButton evolution_; //進化ボタン
	public UIButton reincar_; //転生ボタン
	public UIButton skillAccession_; //スキル継承ボタン
	public UIButton item_;  //アイテムボタン
	public UIButton reincarInfo_; //転生スキル表示ボタン
	public CharacterConflatePreview_Character previewCharacter_g; //検索一致のグレー掛けプレビュー

	/// <summary>
	/// Captured in Start before any Open swaps the icon texture, so Close can put it back.
	/// </summary>
	Texture defaultTex_; //キャラクターのデフォルト画像
	
	CharacterStatusSprites sprites_; //キャラクターパラメータ表示

    Deck2Back deckBack_; //キャラ合成バック
	MessageTableAccessor msgTable_; //メッセージテーブル
	CharacterTableAccessor characterTable_;
	
    CharacterConflateFablic fablic_; //キャラクターファブリック
    /// <summary>
    /// Mode, submode and flag are set by Open and read by SetEnterRemoveButtonState, which also
    /// runs again from the preview's protect callback.
    /// </summary>
    Deck2Back.DECK_MODE mode_ = Deck2Back.DECK_MODE.DECK_MODE_;
    Deck2Back.DECK_SUB_MODE submode_ = Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_;
	int modeFlag_ = 0;

	/// <summary>
	/// Guards Open and Close so the 4096 shift is applied once in each direction; without it,
	/// repeated calls would push the panel further off.
	/// </summary>
	bool isOpen_;
	
	/// <summary>
	/// Horizontal offset that hides the panel off screen while closed, instead of deactivating it.
	/// </summary>
	private const float ScreenOut_ = 4096.0f;
	
	public CharacterConflateFablic GetSelectFablic() {
		return fablic_;
	}
	
	public int ModeFlag {
		get { return modeFlag_; }
	}
	
	//開状態か
	public bool IsOpen()
	{
		return isOpen_;
	}

	void Start () {
	
		// Resets to (0, 0, -16), then subtracts 4096 so x is -4096 while closed; Open adds 4096
		// back, giving x = 0.
		transform.localPosition = Vector3.forward * -16;
		
		Vector3 pos = transform.localPosition;
		pos.x -= ScreenOut_;
		transform.localPosition = pos;
		
		isOpen_ = false;
        // Read here, before Open can replace the icon texture.
        defaultTex_ = icon_g.gameObject.renderer.material.mainTexture;

        // The icon tap goes through onDetailCharacter, so it gets the same IsChangingProtect guard
        // as the other buttons.
        iconButton_g.setUp(delegate { onDetailCharacter(); });
		
        deckBack_ = Deck2Back.Instance;
		// Replaces any inspector value with Deck2Back's preview, so all of the wiring below
		// targets that shared object.
		previewCharacter_g = deckBack_.deckPreviewCharacter_g;

        msgTable_ = Singleton<MessageTableAccessor>.Instance;
		fablic_ = null;
		
        protect_g.SetValueChangedDelegate(delegate(IUIObject obj) { previewCharacter_g.protectCard(); });
        protectRelease_g.SetValueChangedDelegate(delegate(IUIObject obj) { previewCharacter_g.protectReleaseCard(); });

        previewCharacter_g.protect = protect_g;
        previewCharacter_g.protectRelease = protectRelease_g;
        // After a protect or release, the preview calls back so the enter and remove buttons are
        // recomputed for the card's new state.
        previewCharacter_g.setCallbackProtectOrRelease(delegate { SetEnterRemoveButtonState(); });

        previewCharacter_g.conflate_ = conflate_;
		previewCharacter_g.evolution_ = evolution_;
		previewCharacter_g.reincarnation_ = reincar_;
		previewCharacter_g.skillAccession_ = skillAccession_;
		previewCharacter_g.item_ = item_;

		// The mask covers twice the screen width and height, and stays hidden until Open shows it.
		mask_g.Setup(Screen.width * 2, Screen.height * 2);
		mask_g.gameObject.active = false;
	}
	
	void Update () {
	}

	/// <summary>
	/// オープン処理
	/// </summary>
	/// <param name="fablic">キャラクターファブリック</param>
	/// <param name="mode">ポスト選択モード</param>
	/// <param name="submode">ポスト選択状態</param>
	/// <param name="modeFlag">選択制限の優先をつけるフラグ</param>
	public void Open(CharacterConflateFablic fablic, Deck2Back.DECK_MODE mode, Deck2Back.DECK_SUB_MODE submode, int modeFlag = 0)
	{
    	// The status sprite panel is built lazily on the first Open, placed at this panel's local
    	// origin, given the extra skill objects and buttons, and reused by later opens.
    	if (sprites_ == null) {
			sprites_ = ((GameObject)Instantiate(SceneResources.load<GameObject>(infoParamater_))).GetComponent<CharacterStatusSprites>();
			sprites_.transform.parent = gameObject.transform;
			sprites_.transform.localPosition = Vector3.zero;
			sprites_.createSkillObj();
			sprites_.setExtSkillObjct(extSkillObject_);
			sprites_.setExtSkillButton(extSkillButton_);
		}

        if (characterTable_ == null) {
			characterTable_ = Singleton<CharacterTableAccessor>.Instance;
        }

        // A null fablic, or an Open while already open, does nothing, so another card can be shown
        // only after Close.
        if (fablic != null && !isOpen_) {
            // Defaults are enter visible and usable, swap and remove hidden and invalid.
            // SetEnterRemoveButtonState overrides these only for the mode and submode pairs it
            // handles; any other pair keeps these defaults.
            enter_g.gameObject.active = true;
            enter_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            swap_g.gameObject.active = false;
			swap_g.SetControlState(UIButton.CONTROL_STATE.INVALID);
            remove_g.gameObject.active = false;
            remove_g.SetControlState(UIButton.CONTROL_STATE.INVALID);

			mask_g.gameObject.active = true;
            fablic_ = fablic;
            mode_ = mode;
            submode_ = submode;
			modeFlag_ = modeFlag;
			
	        Vector3 pos = transform.localPosition;
	        pos.x += ScreenOut_;
	        transform.localPosition = pos;
			
			isOpen_ = true;
			// Notifies the owning deck of the click before the button states are worked out.
			fablic.ParentBase.Deck.ClickCardFablic(fablic);

			SetEnterRemoveButtonState();
			
			// A null status skips the sprite fill, and it also hides the reincarnation skill
			// button below.
			CharacterStatus status = (CharacterStatus)fablic.ParentBase.Status;
			if (status != null) {
				sprites_.setCharacterStatusSprite(status, characterTable_);
			}
			
			SimpleSprite icon = fablic.fowardSprite_;
	        if (icon != null) {
	            // Shows the card's forward texture at 120 by 160 with a y offset of 160; Close
	            // returns the icon to 75 by 75.
	            icon_g.gameObject.renderer.material.mainTexture = icon.gameObject.renderer.material.mainTexture;
	            Vector2 halfOffset = new Vector2(0.0f, 0.0f + 160.0f);
	            Vector2 halfSize = new Vector2(120.0f, 160.0f);
	            icon_g.Setup(120.0f, 160.0f, halfOffset, halfSize);
	        }

            //転生スキル表示の切り替え。
            if (null != reincarInfo_)
            {
                // The button is visible only when a status exists and its reincarnation count is
                // above zero, so a count of 0 hides it.
                Compatibility.setActive(reincarInfo_.gameObject, null != status && 0 < status.ReincarnationCount);
            }
		}
	}
	
	//終了
	public void Close()
	{
		// Close when not open does nothing; otherwise it reverses Open's shift and icon change,
		// then drops the fablic reference and the mask.
		if (isOpen_) {
	        Vector3 pos = transform.localPosition;
	        pos.x -= ScreenOut_;
	        transform.localPosition = pos;
			
			isOpen_ = false;

            icon_g.gameObject.renderer.material.mainTexture = defaultTex_;
            Vector2 halfOffset = new Vector2(0.0f, 0.0f + 75.0f);
            Vector2 halfSize = new Vector2(75.0f, 75.0f);
            icon_g.Setup(75.0f, 75.0f, halfOffset, halfSize);

			//参照解放
            fablic_ = null;
			mask_g.gameObject.active = false;
		}
	}

    /// <summary>
    /// 決定ボタンと切り離しボタンの状態設定
    /// </summary>
    private void SetEnterRemoveButtonState()
    {
        // For SetEnterButtonState, the first argument picks swap over enter and the second makes
        // it usable; for SetRemoveButtonState, they mean visible and usable. Leader modes act only
        // in SELECT_BASE: swap is usable when the card can be dragged and is not traveling, and
        // remove is usable only for a posted card that is not a leader.
        switch (mode_) {
            // リーダーカード複数状態時のスワップ操作
        case Deck2Back.DECK_MODE.DECK_MODE_ATK:
        case Deck2Back.DECK_MODE.DECK_MODE_DEF:
        case Deck2Back.DECK_MODE.DECK_MODE_POL:
        case Deck2Back.DECK_MODE.DECK_MODE_QST:
        case Deck2Back.DECK_MODE.DECK_MODE_SG1:
        case Deck2Back.DECK_MODE.DECK_MODE_SG2:
        case Deck2Back.DECK_MODE.DECK_MODE_BW1:
        case Deck2Back.DECK_MODE.DECK_MODE_BW2:

            if (submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
                // Example: a draggable, non-traveling card posted as a non-leader gets both swap
                // and remove enabled.
                SetEnterButtonState(true, fablic_.canDragCard() && !previewCharacter_g.isTraveling(fablic_));
                // A card that is not posted, or is posted as the leader, shows a disabled remove
                // button.
                SetRemoveButtonState(true, (fablic_.IsPost && (!fablic_.PostObj.IsLeader)));
            }
            break;

            // ストック中リーダーカード複数状態時のスワップ操作
        case Deck2Back.DECK_MODE.DECK_MODE_ATK_STOCK:
        // Stock variants act like the leader modes in SELECT_BASE. In SELECT_STOCK they show enter
        // instead of swap, with the same usability test, and hide remove.
        case Deck2Back.DECK_MODE.DECK_MODE_DEF_STOCK:
        case Deck2Back.DECK_MODE.DECK_MODE_POL_STOCK:
        case Deck2Back.DECK_MODE.DECK_MODE_QST_STOCK:
        case Deck2Back.DECK_MODE.DECK_MODE_SG1_STOCK:
        case Deck2Back.DECK_MODE.DECK_MODE_SG2_STOCK:
        case Deck2Back.DECK_MODE.DECK_MODE_BW1_STOCK:
        case Deck2Back.DECK_MODE.DECK_MODE_BW2_STOCK:
            // リーダー選択の場合はスワップ可
            if (submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
                SetEnterButtonState(true, fablic_.canDragCard() && !previewCharacter_g.isTraveling(fablic_));
                SetRemoveButtonState(true, (fablic_.IsPost && (!fablic_.PostObj.IsLeader)));
            }
            // ストック時の場合はスワップ不可
            else if (submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                SetEnterButtonState(false, fablic_.canDragCard() && !previewCharacter_g.isTraveling(fablic_));
                SetRemoveButtonState(false, false);
            }
            break;

        // Direct character stock disables enter and hides remove, whatever the submode.
        case Deck2Back.DECK_MODE.DECK_MODE_DIRECT_CHARACTER_STOCK:
            SetEnterButtonState(false, false);
            SetRemoveButtonState(false, false);
            break;

            //カード合成
        case Deck2Back.DECK_MODE.DECK_MODE_CONFLATE:
            // Conflate acts only in SELECT_LEAF, where it disables enter and shows an enabled
            // remove; other submodes keep the defaults set in Open.
            if (submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_LEAF) {
                SetEnterButtonState(false, false);
                SetRemoveButtonState(true, true);
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_CONFLATE_LEAF_ONE_STOCK:
            if (submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				// 合成素材として消えていない状態の表示
                if (this.fablic_.canConflateLeaf()) {
                    SetEnterButtonState(false, true);
                }
				// 合成素材として消えている状態の表示
                else {
                    SetEnterButtonState(false, false);
                }
                SetRemoveButtonState(false, false);
            }
            break;
        // When the card can still be a conflate material, modeFlag_ 0 enables enter, and a
        // non-zero flag instead shows an enabled remove with enter disabled.
        case Deck2Back.DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK:
            if (submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				// 合成素材として消えていない状態の表示
				if (this.fablic_.canConflateLeaf()) {
					// 合成対象のキャラクター表示
					if (modeFlag_ == 0) {
						SetEnterButtonState(false, true);
						SetRemoveButtonState(false, false);
					}
					// 合成素材のキャラクター表示
					else {
						SetEnterButtonState(false, false);
						SetRemoveButtonState(true, true);
					}
				}
				// 合成素材として消えている状態の表示
				else {
					SetEnterButtonState(false, false);
					SetRemoveButtonState(false, false);
				}
            }
            break;

            // 進化
        case Deck2Back.DECK_MODE.DECK_MODE_EVOLUTION_LEAF_STOCK:
            if (submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {

                // In SELECT_STOCK, enter is usable only if canEvolutionLeaf allows the card;
                // remove stays hidden.
                if (this.fablic_.canEvolutionLeaf()) {
                    SetEnterButtonState(false, true);
                }
                else {
                    SetEnterButtonState(false, false);
                }
                SetRemoveButtonState(false, false);
            }
            break;
            // スキル付け替え
        case Deck2Back.DECK_MODE.DECK_MODE_SKILL_LEAF_STOCK:
            if (submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                // 除去者素材を選択可であれば合成可能表示
                if (this.fablic_.canSkillLeaf()) {
                    SetEnterButtonState(false, true);
                }
                else {
                    SetEnterButtonState(false, false);
                }
                SetRemoveButtonState(false, false);
            }
            break;
        // Look mode is view only: in SELECT_STOCK both buttons are unusable.
        case Deck2Back.DECK_MODE.DECK_MODE_CHARACTER_LOOK:
            if (submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                SetEnterButtonState(false, false);
                SetRemoveButtonState(false, false);
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_CHARACTER_SALE_STOCK:
        case Deck2Back.DECK_MODE.DECK_MODE_CHARACTER_DELIVERY_STOCK:
            // Sale and delivery share one rule based on canSale, with modeFlag_ choosing between
            // enter and remove as in the conflate leaf stock case.
            if (submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                // 売却可能な状態
                if ((this.fablic_.canSale())) {
                    // 売却対象のキャラクター表示
                    if (modeFlag_ == 0) {
                        SetEnterButtonState(false, true);
                        SetRemoveButtonState(false, false);
                    }
                    // 売却素材のキャラクター表示
                    else {
                        SetEnterButtonState(false, false);
                        SetRemoveButtonState(true, true);
                    }
                }
                else {
                    SetEnterButtonState(false, false);
                    SetRemoveButtonState(false, false);
                }
            }
            break;

            // 倉庫送り
        case Deck2Back.DECK_MODE.DECK_MODE_STORAGE:
            if (submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_LEAF) {
                SetEnterButtonState(false, false);
                SetRemoveButtonState(true, true);
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_STORAGE_LEAF_ONE_STOCK:
            if (submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {

                // Single-pick storage only enables enter when canStorage allows the card.
                if (this.fablic_.canStorage()) {
                    SetEnterButtonState(false, true);
                }
                else {
                    SetEnterButtonState(false, false);
                }
                SetRemoveButtonState(false, false);
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_REINCARNATION_LEAF_STOCK:
        // Reincarnation leaf stock reuses the storage rule, including the canStorage check, so
        // both modes gate on the same test.
        case Deck2Back.DECK_MODE.DECK_MODE_STORAGE_LEAF_STOCK:
            if (submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                if (this.fablic_.canStorage()) {
                    // 対象のキャラクター表示
                    if (modeFlag_ == 0) {
                        SetEnterButtonState(false, true);
                        SetRemoveButtonState(false, false);
                    }
                    // 素材のキャラクター表示
                    else {
                        SetEnterButtonState(false, false);
                        SetRemoveButtonState(true, true);
                    }
                }
                else {
                    SetEnterButtonState(false, false);
                    SetRemoveButtonState(false, false);
                }
            }
            break;

		// The unset default mode disables enter and hides remove.
		case Deck2Back.DECK_MODE.DECK_MODE_:
            SetEnterButtonState(false, false);
            SetRemoveButtonState(false, false);
            break;
        }
    }

    /// <summary>
    /// 決定/交換ボタンの制御
    /// </summary>
    /// <param name="swap">交換するかどうか trueで交換状態</param>
    /// <param name="valid">ボタン有効状態にするかどうか trueで有効状態</param>
    private void SetEnterButtonState(bool swap, bool valid)
    {
        // Exactly one of enter and swap is visible after each call, and the hidden one is always
        // forced INVALID.
        if (swap) {
            enter_g.gameObject.active = false;
            enter_g.SetControlState(UIButton.CONTROL_STATE.INVALID);
            swap_g.gameObject.active = true;
            if (valid) {
                swap_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            }
            else {
                swap_g.SetControlState(UIButton.CONTROL_STATE.INVALID);
            }
        }
        else {
            enter_g.gameObject.active = true;
            if (valid) {
                enter_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            }
            else {
                enter_g.SetControlState(UIButton.CONTROL_STATE.INVALID);
            }
            swap_g.gameObject.active = false;
            swap_g.SetControlState(UIButton.CONTROL_STATE.INVALID);
        }
    }

    /// <summary>
    /// 切断ボタンの制御
    /// </summary>
    /// <param name="visible">trueで有効ボタン表示</param>
    /// <param name="valid">trueで有効ボタンを有効状態ににする</param>
    private void SetRemoveButtonState(bool visible, bool valid)
    {
        // A hidden remove button is also set INVALID, so it never keeps a NORMAL state from an
        // earlier card.
        if (visible) {
            remove_g.gameObject.active = true;
            if (valid) {
                remove_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            }
            else {
                remove_g.SetControlState(UIButton.CONTROL_STATE.INVALID);
            }
        }
        else {
            remove_g.gameObject.active = false;
            remove_g.SetControlState(UIButton.CONTROL_STATE.INVALID);
        }
    }
    

    /*
     *   ボタンコントロール
     */

    /// <summary>
    /// 閉じるボタン
    /// </summary>
    public void onClose() {
		// Like every handler below, this ignores the press while the preview is mid protect
		// change.
		if (!previewCharacter_g.IsChangingProtect) {
	        deckBack_.onClose();
		}
    }

    /// <summary>
    /// 決定ボタン
    /// </summary>
    public void onSelectEnter() {
		if (!previewCharacter_g.IsChangingProtect) {
	        deckBack_.onSelectEnter();
		}
    }

    /// <summary>
    /// 除去ボタン
    /// </summary>
    public void onStockRemove() {
		if (!previewCharacter_g.IsChangingProtect) {
	        deckBack_.onStockRemove();
		}
    }

    /// <summary>
    /// 詳細表示ボタン
    /// </summary>
    public void onDetailCharacter() {
		if (!previewCharacter_g.IsChangingProtect) {
	        deckBack_.onDetailCharacter();
		}
    }

    /// <summary>
    /// スキル表示ボタン
    /// </summary>
    public void onSkill1() {
		if (!previewCharacter_g.IsChangingProtect) {
	        // The three skill buttons map to skill indices 0, 1 and 2.
	        deckBack_.onDetailSkill(0);
		}
    }

    /// <summary>
    /// スキル表示ボタン
    /// </summary>
    public void onSkill2() {
		if (!previewCharacter_g.IsChangingProtect) {
	        deckBack_.onDetailSkill(1);
		}
    }

    /// <summary>
    /// スキル表示ボタン
    /// </summary>
    public void onSkill3() {
		if (!previewCharacter_g.IsChangingProtect) {
	        deckBack_.onDetailSkill(2);
		}
    }

    /// <summary>
    /// 合成ボタン
    /// </summary>
    public void onConflate()
    {
		if (!previewCharacter_g.IsChangingProtect) {
        	deckBack_.onConflate(Deck2Back.DECK_CONFLATE_MODE.DECK_CONFLATE_MODE_CHARACTER);
		}
    }

    /// <summary>
    /// 進化ボタン
    /// </summary>
    public void onEvolution()
    {
		if (!previewCharacter_g.IsChangingProtect) {
        	deckBack_.onEvolution(Deck2Back.DECK_CONFLATE_MODE.DECK_CONFLATE_MODE_CHARACTER);
		}
    }

    /// <summary>
    /// 転生ボタン
    /// </summary>
    public void onReincarnation()
    {
		if (!previewCharacter_g.IsChangingProtect) {
        	// Reincarnation goes through onEvolution as well, told apart only by the REINCARNATION
        	// conflate mode.
        	deckBack_.onEvolution(Deck2Back.DECK_CONFLATE_MODE.DECK_CONFLATE_MODE_REINCARNATION);
		}
    }

    /// <summary>
    /// スキル継承ボタン
    /// </summary>
    public void onSkillAccession()
    {
		if (!previewCharacter_g.IsChangingProtect) {
        	deckBack_.onSkillAccession();
		}
    }

    /// <summary>
    /// アイテムボタン
    /// </summary>
    public void onItem()
    {
		if (!previewCharacter_g.IsChangingProtect) {
        	deckBack_.onItem();
		}
    }

    /// <summary>
    /// 転生スキル表示ボタン
    /// </summary>
    public void onReincarInfo() {
		if (!previewCharacter_g.IsChangingProtect) {
        	deckBack_.onReincarSkill();
		}
    }
}
