/*
 * Handles the deck screen's slot, stock and tab events by switching `mode_` and `submode_` and
 * opening or closing the character, tactics and equip select panels. A click on a deck slot
 * (`onClickCharacterConflateFablic`) or on a post (`onCardSet`) records `deckFablic_`,
 * `stockFablic_` and `deckPost_`, then either opens a panel under `DECK_SUB_MODE_SELECT_BASE` or
 * moves to a matching *_STOCK mode. `onStockRemove` undoes that pairing: it resets `submode_`,
 * closes the panel, returns *_STOCK modes to their base mode and calls the remove helper for the
 * post's type. The tab handlers and `SetQuestCharacter` change mode and then refresh the auto and
 * detail buttons through `checkAutoDetailButton`. `callRemoveOldConflateFablic` clears the shared
 * conflate root and raises change flags for any held fablic that matched it.
 */
using UnityEngine;

public partial class Deck2Back : MonoBehaviour {

	/// <summary>
	/// Cancels the current selection according to `mode_`. A mode only acts when `submode_` holds
	/// the sub-mode that its selection step set: `SELECT_BASE` for the deck-set modes,
	/// `SELECT_LEAF` for the conflate and storage base modes, and `SELECT_STOCK` for the leaf, sale
	/// and delivery stock modes. In any other state the call changes nothing. Modes not listed in
	/// the switch, such as evolution or skill, are ignored.
	/// </summary>
	public void onStockRemove() {
		switch(mode_) {
		// カードセット
		case DECK_MODE.DECK_MODE_ATK:
        case DECK_MODE.DECK_MODE_DEF:
        case DECK_MODE.DECK_MODE_POL:
        case DECK_MODE.DECK_MODE_QST:
        case DECK_MODE.DECK_MODE_SG1:
        case DECK_MODE.DECK_MODE_SG2:
        case DECK_MODE.DECK_MODE_BW1:
        case DECK_MODE.DECK_MODE_BW2:
			{
				// These are the base deck modes, where `onClickCharacterConflateFablic` opened a
				// panel. The panel to close is chosen by the base type of the post that was
				// clicked, which matches the panel opened there.
				if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
					// If `deckFablic_` or its `PostObj` is null, nothing is done here and
					// `submode_` keeps `SELECT_BASE`. A post type other than Character, Tactics or
					// Equip resets `submode_` but closes no panel.
					if(deckFablic_ != null && deckFablic_.PostObj != null) {
						submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
						if(deckFablic_.PostObj.baseType == BaseType.Character) {
							deckStockSelect_g.Close();
							removeFablicInPost();
						} else if(deckFablic_.PostObj.baseType == BaseType.Tactics) {
							deckTacticsSelect_g.Close();
							removeTacticsFablicInPost();
						} else if(deckFablic_.PostObj.baseType == BaseType.Equip) {
							deckEquipSelect_g.Close();
							removeEquipFablicInPost();
						}
					}
				}
			}
			break;
		// Every *_STOCK case below follows the same order: it resets `submode_`, closes the panel,
		// calls `SetMode` back to the base mode that `onCardSet` came from, and only then removes
		// the fablic in the post. The removal therefore runs with the base mode already set.
		case DECK_MODE.DECK_MODE_ATK_STOCK:
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckStockSelect_g.Close();
				SetMode(DECK_MODE.DECK_MODE_ATK);
				removeFablicInPost();
			}
			break;
		case DECK_MODE.DECK_MODE_DEF_STOCK:
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckStockSelect_g.Close();
				SetMode(DECK_MODE.DECK_MODE_DEF);
				removeFablicInPost();
			}
			break;
		case DECK_MODE.DECK_MODE_POL_STOCK:
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckStockSelect_g.Close();
				SetMode(DECK_MODE.DECK_MODE_POL);
				removeFablicInPost();
			}
			break;
		case DECK_MODE.DECK_MODE_QST_STOCK:
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckStockSelect_g.Close();
				SetMode(DECK_MODE.DECK_MODE_QST);
				removeFablicInPost();
			}
			break;
        case DECK_MODE.DECK_MODE_SG1_STOCK:
        case DECK_MODE.DECK_MODE_SG2_STOCK:
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckStockSelect_g.Close();
                // `SG1_STOCK` and `SG2_STOCK` share this case. `mode_` still holds the stock mode
                // here because `SetMode` has not run yet, so it picks the base mode. For example,
                // `SG2_STOCK` takes the else branch and returns to `SG2`.
                if(mode_ == DECK_MODE.DECK_MODE_SG1_STOCK) {
                    SetMode(DECK_MODE.DECK_MODE_SG1);
                }
                else {
                    SetMode(DECK_MODE.DECK_MODE_SG2);
                }
				removeFablicInPost();
			}
			break;

        case DECK_MODE.DECK_MODE_BW1_STOCK:
        case DECK_MODE.DECK_MODE_BW2_STOCK:
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckStockSelect_g.Close();
                // Same split as the siege case: `BW1_STOCK` returns to `BW1`, and anything else
                // reaching here (`BW2_STOCK`) returns to `BW2`.
                if(mode_ == DECK_MODE.DECK_MODE_BW1_STOCK) {
                    SetMode(DECK_MODE.DECK_MODE_BW1);
                }
                else {
                    SetMode(DECK_MODE.DECK_MODE_BW2);
                }
				removeFablicInPost();
			}
			break;
		// The tactics stock modes close the tactics panel and use `removeTacticsFablicInPost`
		// instead of the character removal. Only the ATK, DEF, QST, SG1 and SG2 tactics stock
		// modes exist in this switch.
		case DECK_MODE.DECK_MODE_ATK_TACTICS_STOCK:
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckTacticsSelect_g.Close();
				SetMode(DECK_MODE.DECK_MODE_ATK);
				removeTacticsFablicInPost();
			}
			break;
		case DECK_MODE.DECK_MODE_DEF_TACTICS_STOCK:
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckTacticsSelect_g.Close();
				SetMode(DECK_MODE.DECK_MODE_DEF);
				removeTacticsFablicInPost();
			}
			break;
		case DECK_MODE.DECK_MODE_QST_TACTICS_STOCK:
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckTacticsSelect_g.Close();
				SetMode(DECK_MODE.DECK_MODE_QST);
				removeTacticsFablicInPost();
			}
			break;
        // The two siege tactics modes have separate cases, unlike the shared siege character case,
        // but each returns to its own base mode in the same way.
        case DECK_MODE.DECK_MODE_SG1_TACTICS_STOCK:
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckTacticsSelect_g.Close();
                SetMode(DECK_MODE.DECK_MODE_SG1);
				removeTacticsFablicInPost();
			}
			break;
		case DECK_MODE.DECK_MODE_SG2_TACTICS_STOCK:
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckTacticsSelect_g.Close();
                SetMode(DECK_MODE.DECK_MODE_SG2);
				removeTacticsFablicInPost();
			}
			break;
		// The equip stock modes close the equip panel and call `removeEquipFablicInPost`. Only
		// ATK, DEF and QST have an equip stock mode here.
		case DECK_MODE.DECK_MODE_ATK_EQUIP_STOCK:
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckEquipSelect_g.Close();
				SetMode(DECK_MODE.DECK_MODE_ATK);
				removeEquipFablicInPost();
			}
			break;
		case DECK_MODE.DECK_MODE_DEF_EQUIP_STOCK:
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckEquipSelect_g.Close();
				SetMode(DECK_MODE.DECK_MODE_DEF);
				removeEquipFablicInPost();
			}
			break;
		case DECK_MODE.DECK_MODE_QST_EQUIP_STOCK:
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckEquipSelect_g.Close();
				SetMode(DECK_MODE.DECK_MODE_QST);
				removeEquipFablicInPost();
			}
			break;

		// カード強化
		case DECK_MODE.DECK_MODE_CONFLATE:
			// Conflate base selection: the chosen fablic is sent back with `returnBase(false)`,
			// and the reference is cleared so a later null check treats the slot as empty.
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_LEAF) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckStockSelect_g.Close();
				if(conflatePostFablic_ != null) {
					conflatePostFablic_.returnBase(false);
					conflatePostFablic_ = null;
				}
			}
			break;
		// 一定の素材を選択中
		case DECK_MODE.DECK_MODE_CONFLATE_LEAF_ONE_STOCK:
			// While a single material is being chosen, removal is a no-op and `submode_` is left
			// as it is.
			break;
		case DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK:
			// Leaf stock uses `SELECT_STOCK`, not `SELECT_LEAF`, so the sub-mode set for the leaf
			// step decides whether this runs.
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckStockSelect_g.Close();
                // Unlike the base case, `conflateAddFablic_` is returned but not set to null. The
                // conflate button is then enabled only while the post still holds characters; for
                // example, a `PostCharacterList.Count` of 0 passes false and disables it.
                if(conflateAddFablic_ != null) {
                    conflateAddFablic_.returnBase(false);
                    deckBackButton_g.CharacterConflateButton(conflateFablicPost_.PostCharacterList.Count > 0);
                }
			}
			break;

		// 装備強化
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE:
			// This mirrors the character conflate base case but closes the equip panel, since
			// equip conflation selects from that panel.
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_LEAF) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckEquipSelect_g.Close();
				if(conflatePostFablic_ != null) {
					conflatePostFablic_.returnBase(false);
					conflatePostFablic_ = null;
				}
			}
			break;
		// 一定の素材を選択中
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_ONE_STOCK:
			break;
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_STOCK:
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckEquipSelect_g.Close();
                if(conflateAddFablic_ != null) {
                    conflateAddFablic_.returnBase(false);
                    // The button is refreshed from `equipConflateFablicPost_`'s list count, not
                    // from the character conflate post.
                    deckBackButton_g.EquipConflateButton(equipConflateFablicPost_.PostCharacterList.Count > 0);
                }
			}
			break;

		case DECK_MODE.DECK_MODE_CHARACTER_LOOK:
			break;
		case DECK_MODE.DECK_MODE_CHARACTER_SALE_STOCK:
		case DECK_MODE.DECK_MODE_CHARACTER_DELIVERY_STOCK:
			// Sale and delivery share one path. The selected fablic is returned but `saleFablic_`
			// is not cleared, and a null `saleFablic_` still resets `submode_` and closes the
			// panel.
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckStockSelect_g.Close();
				if(saleFablic_ != null) {
					saleFablic_.returnBase(false);
				}
			}
			break;

        case DECK_MODE.DECK_MODE_CHARACTER_SALE: break;
		case DECK_MODE.DECK_MODE_CHARACTER_DELIVERY: break;

		case DECK_MODE.DECK_MODE_TACTICS_LOOK:
			break;
		case DECK_MODE.DECK_MODE_TACTICS_SALE_STOCK:
		case DECK_MODE.DECK_MODE_TACTICS_DELIVERY_STOCK:
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckTacticsSelect_g.Close();
				if(saleFablic_ != null) {
					// Tactics are taken out through the sale object's tactics handler with
					// `removeTactics`, not through `returnBase` as with characters and equips.
					deckSale_g.deckSale_.tacticsSale_.removeTactics(saleFablic_);
				}
			}
			break;

		case DECK_MODE.DECK_MODE_TACTICS_SALE: break;
		case DECK_MODE.DECK_MODE_TACTICS_DELIVERY: break;

		case DECK_MODE.DECK_MODE_EQUIP_LOOK:
			break;
		case DECK_MODE.DECK_MODE_EQUIP_SALE_STOCK:
		case DECK_MODE.DECK_MODE_EQUIP_DELIVERY_STOCK:
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckEquipSelect_g.Close();
				if(saleFablic_ != null) {
					saleFablic_.returnBase(false);
				}
			}
			break;

		case DECK_MODE.DECK_MODE_EQUIP_SALE: break;
		case DECK_MODE.DECK_MODE_EQUIP_DELIVERY: break;

			// 素材まとめ
		case DECK_MODE.DECK_MODE_STORAGE:
			// Storage base selection follows the conflate base pattern: it returns
			// `storagePostFablic_` and nulls it.
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_LEAF) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckStockSelect_g.Close();
				if(storagePostFablic_ != null) {
					storagePostFablic_.returnBase(false);
					storagePostFablic_ = null;
				}
			}
			break;

		// 一定の素材を選択中
		case DECK_MODE.DECK_MODE_STORAGE_LEAF_ONE_STOCK:
			break;
		case DECK_MODE.DECK_MODE_STORAGE_LEAF_STOCK:
			if(submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				deckStockSelect_g.Close();
                // The storage leaf path also drives `CharacterConflateButton`, but it uses the
                // count of `storageFablicPost_`'s list to decide whether the button is enabled.
                if(storageAddFablic_ != null) {
                    storageAddFablic_.returnBase(false);
                    deckBackButton_g.CharacterConflateButton(storageFablicPost_.PostCharacterList.Count > 0);
                }
			}
			break;
		}
	}

	/// <summary>
	/// Runs the automatic pick, `conflateCommon_.autoDoubleClickFablic`, only in the character and
	/// equip conflate leaf-stock modes, the storage leaf-stock mode, and the character and equip
	/// sale and delivery stock modes. Every other mode, listed or not, does nothing. The tactics
	/// sale and delivery stock modes are not listed, so they do nothing either.
	/// </summary>
	public void onAutoSetFablic() {
		switch(mode_) {
		// カードセット
		case DECK_MODE.DECK_MODE_ATK: break;
        case DECK_MODE.DECK_MODE_DEF: break;
        case DECK_MODE.DECK_MODE_POL: break;
        case DECK_MODE.DECK_MODE_QST: break;
        case DECK_MODE.DECK_MODE_SG1: break;
        case DECK_MODE.DECK_MODE_SG2: break;
        case DECK_MODE.DECK_MODE_BW1: break;
        case DECK_MODE.DECK_MODE_BW2: break;
		case DECK_MODE.DECK_MODE_ATK_STOCK: break;
		case DECK_MODE.DECK_MODE_DEF_STOCK: break;
		case DECK_MODE.DECK_MODE_POL_STOCK: break;
		case DECK_MODE.DECK_MODE_QST_STOCK: break;
        case DECK_MODE.DECK_MODE_SG1_STOCK: break;
        case DECK_MODE.DECK_MODE_SG2_STOCK: break;
        case DECK_MODE.DECK_MODE_BW1_STOCK: break;
        case DECK_MODE.DECK_MODE_BW2_STOCK: break;
		case DECK_MODE.DECK_MODE_ATK_TACTICS_STOCK: break;
		case DECK_MODE.DECK_MODE_DEF_TACTICS_STOCK: break;
		case DECK_MODE.DECK_MODE_QST_TACTICS_STOCK: break;
        case DECK_MODE.DECK_MODE_SG1_TACTICS_STOCK: break;
        case DECK_MODE.DECK_MODE_SG2_TACTICS_STOCK: break;

		// カード強化
		case DECK_MODE.DECK_MODE_CONFLATE: break;
		// 一定の素材を選択中
		case DECK_MODE.DECK_MODE_CONFLATE_LEAF_ONE_STOCK: break;
		case DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK:
			conflateCommon_.autoDoubleClickFablic();
			break;

		// 装備強化
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE: break;
		// 一定の素材を選択中
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_ONE_STOCK: break;
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_STOCK:
			conflateCommon_.autoDoubleClickFablic();
			break;

		// 進化
		case DECK_MODE.DECK_MODE_EVOLUTION: break;
		// 転生
		case DECK_MODE.DECK_MODE_REINCARNATION: break;
		// スキルレベルUP
		case DECK_MODE.DECK_MODE_SKILL: break;

		// 装備進化
		case DECK_MODE.DECK_MODE_EQUIP_EVOLUTION: break;

		case DECK_MODE.DECK_MODE_CHARACTER_LOOK: break;
		case DECK_MODE.DECK_MODE_CHARACTER_SALE_STOCK: 
			conflateCommon_.autoDoubleClickFablic();
			break;
		case DECK_MODE.DECK_MODE_CHARACTER_SALE: break;
		case DECK_MODE.DECK_MODE_CHARACTER_DELIVERY_STOCK:
			conflateCommon_.autoDoubleClickFablic();
			break;
		case DECK_MODE.DECK_MODE_CHARACTER_DELIVERY: break;

		case DECK_MODE.DECK_MODE_EQUIP_LOOK: break;
		case DECK_MODE.DECK_MODE_EQUIP_SALE_STOCK: 
			conflateCommon_.autoDoubleClickFablic();
			break;
		case DECK_MODE.DECK_MODE_EQUIP_SALE: break;
		case DECK_MODE.DECK_MODE_EQUIP_DELIVERY_STOCK:
			conflateCommon_.autoDoubleClickFablic();
			break;
		case DECK_MODE.DECK_MODE_EQUIP_DELIVERY: break;

		// 素材まとめ
		case DECK_MODE.DECK_MODE_STORAGE: break;
		case DECK_MODE.DECK_MODE_STORAGE_LEAF_ONE_STOCK: break;
		case DECK_MODE.DECK_MODE_STORAGE_LEAF_STOCK:
			conflateCommon_.autoDoubleClickFablic();
			break;
		}
	}

	/// <summary>
	/// Switches to the quest tab and panel and selects the character list. Both button values are
	/// set before `changeCharacterFromButton` runs, and the auto and detail buttons are refreshed
	/// last.
	/// </summary>
	public void SetQuestCharacter() {
        deckBackButton_g.questTab_g.Value = true;
        deckMake_g.setQuestPanel();
		deck_g.characterButton_.Value = true;
		deck_g.tacticsButton_.Value = false;
		deck_g.changeCharacterFromButton();
        checkAutoDetailButton();
	}

	/// <summary>
	/// Each deck tab handler calls `SetMode` for its formation and then re-reads the shown post
	/// panel to update the auto and detail buttons.
	/// </summary>
	public void onTabAtkButton() {
		SetMode(DECK_MODE.DECK_MODE_ATK);
        checkAutoDetailButton();
	}

	public void onTabDefButton() {
		SetMode(DECK_MODE.DECK_MODE_DEF);
        checkAutoDetailButton();
	}

	public void onTabPolButton() {
		SetMode(DECK_MODE.DECK_MODE_POL);
        checkAutoDetailButton();
	}

	public void onTabQuestButton() {
		SetMode(DECK_MODE.DECK_MODE_QST);
        checkAutoDetailButton();
	}

    /// <summary>
    /// The siege tabs only change mode, so the auto and detail buttons keep whatever state they had
    /// before.
    /// </summary>
    public void onTabSiegeAtkButton() {
        SetMode(DECK_MODE.DECK_MODE_SG1);
    }

    public void onTabSiegeDefButton() {
        SetMode(DECK_MODE.DECK_MODE_SG2);
    }

    public void onTabBigWarFrontButton() {
        SetMode(DECK_MODE.DECK_MODE_BW1);
        checkAutoDetailButton();
    }

    public void onTabBigWarBackButton() {
        SetMode(DECK_MODE.DECK_MODE_BW2);
        checkAutoDetailButton();
    }

    /// <summary>
    /// Only refreshes button states; the mode is unchanged.
    /// </summary>
    public void onTabModeChangeButton() {
        checkAutoDetailButton();
    }

    public void onDeckMakeAutoButton() {
        deckMake_g.setAutoDeck();
    }

    /// <summary>
    /// Syncs the three auto buttons and the detail button with the current screen.
    /// `GetComponentInChildren` returns the first `DeckPostPanel` found under `deckCard_g`,
    /// searching only active objects by default. If none is found, the auto buttons keep their
    /// previous state.
    /// </summary>
    private void checkAutoDetailButton() {

        DeckPostPanel tDeckPost = deckCard_g.GetComponentInChildren<DeckPostPanel>();

        if (tDeckPost != null) {

            // When the panel has an `autoSetDeck_`, all three auto buttons copy its control state;
            // without one they are all disabled.
            if (tDeckPost.autoSetDeck_ != null) {
                deckBackButton_g.autoAtkButton_g.SetControlState(tDeckPost.autoSetDeck_.controlState);
                deckBackButton_g.autoDefButton_g.SetControlState(tDeckPost.autoSetDeck_.controlState);
                deckBackButton_g.autoPolButton_g.SetControlState(tDeckPost.autoSetDeck_.controlState);
            }
            else {
                deckBackButton_g.autoAtkButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                deckBackButton_g.autoDefButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                deckBackButton_g.autoPolButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            }
        }

        // The detail button follows the character info button's `GameObject.active` flag: it is
        // `NORMAL` when that object is active and `DISABLED` otherwise.
        if (deckCharacterInfoButton_g.gameObject.active == true) {
            deckBackButton_g.detailButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }
        else {
            deckBackButton_g.detailButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }
    }

    public void onFablicReverse() {
        deckCards_g.fablicReverse();
    }

	/// <summary>
	/// A deck slot click in a base deck mode stores the clicked fablic and its post, clears
	/// `stockFablic_`, and opens the select panel for the post's type with `SELECT_BASE`.
	/// `onStockRemove` later reads `deckFablic_.PostObj` to close the same panel. POL, BW1 and BW2
	/// open a panel only for Character posts, and SG1 and SG2 only for Character or Tactics. In
	/// those modes, or for any type not handled, the references are still stored but `submode_`
	/// does not change.
	/// </summary>
	public void onClickCharacterConflateFablic(CharacterConflateFablic fablic) {
		switch(mode_) {
		// カードセット
		case DECK_MODE.DECK_MODE_ATK: {
			deckFablic_ = fablic;
			stockFablic_ = null;
			deckPost_ = fablic.PostObj;
			if(fablic.PostObj.baseType == BaseType.Character) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
				deckStockSelect_g.Open(deckFablic_, mode_, submode_, 0);
			} else if(fablic.PostObj.baseType == BaseType.Tactics) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
				deckTacticsSelect_g.Open(deckFablic_, mode_, submode_, 0);
			} else if(fablic.PostObj.baseType == BaseType.Equip) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
				deckEquipSelect_g.Open(deckFablic_, mode_, submode_, 0);
			}
		} break;
		case DECK_MODE.DECK_MODE_DEF: {
			deckFablic_ = fablic;
			stockFablic_ = null;
			deckPost_ = fablic.PostObj;
			if(fablic.PostObj.baseType == BaseType.Character) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
				deckStockSelect_g.Open(deckFablic_, mode_, submode_, 0);
			} else if(fablic.PostObj.baseType == BaseType.Tactics) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
				deckTacticsSelect_g.Open(deckFablic_, mode_, submode_, 0);
			} else if(fablic.PostObj.baseType == BaseType.Equip) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
				deckEquipSelect_g.Open(deckFablic_, mode_, submode_, 0);
			}
		} break;
        case DECK_MODE.DECK_MODE_POL: {
            deckFablic_ = fablic;
            stockFablic_ = null;
            deckPost_ = fablic.PostObj;
            if(fablic.PostObj.baseType == BaseType.Character) {
                submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
                deckStockSelect_g.Open(deckFablic_, mode_, submode_, 0);
            }
        } break;
		case DECK_MODE.DECK_MODE_QST: {
			deckFablic_ = fablic;
			stockFablic_ = null;
			deckPost_ = fablic.PostObj;
			if(fablic.PostObj.baseType == BaseType.Character) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
				deckStockSelect_g.Open(deckFablic_, mode_, submode_, 0);
			} else if(fablic.PostObj.baseType == BaseType.Tactics) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
				deckTacticsSelect_g.Open(deckFablic_, mode_, submode_, 0);
			} else if(fablic.PostObj.baseType == BaseType.Equip) {
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
				deckEquipSelect_g.Open(deckFablic_, mode_, submode_, 0);
			}
		} break;

        // The siege modes have no equip branch, so clicking an equip post here only stores the
        // references.
        case DECK_MODE.DECK_MODE_SG1: { // 攻撃編成
            deckFablic_ = fablic;
            stockFablic_ = null;
            deckPost_ = fablic.PostObj;
            if (fablic.PostObj.baseType == BaseType.Character) {
                submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
                deckStockSelect_g.Open(deckFablic_, mode_, submode_, 0);
            }
            else if (fablic.PostObj.baseType == BaseType.Tactics) {
                submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
                deckTacticsSelect_g.Open(deckFablic_, mode_, submode_, 0);
            }
        } break;
        case DECK_MODE.DECK_MODE_SG2: { // 防衛編成
            deckFablic_ = fablic;
            stockFablic_ = null;
            deckPost_ = fablic.PostObj;
            if (fablic.PostObj.baseType == BaseType.Character) {
                submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
                deckStockSelect_g.Open(deckFablic_, mode_, submode_, 0);
            }
            else if (fablic.PostObj.baseType == BaseType.Tactics) {
                submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
                deckTacticsSelect_g.Open(deckFablic_, mode_, submode_, 0);
            }
        } break;
        case DECK_MODE.DECK_MODE_BW1: {
            deckFablic_ = fablic;
            stockFablic_ = null;
            deckPost_ = fablic.PostObj;
            if (fablic.PostObj.baseType == BaseType.Character) {
                submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
                deckStockSelect_g.Open(deckFablic_, mode_, submode_, 0);
            }
        } break;
        case DECK_MODE.DECK_MODE_BW2: {
            deckFablic_ = fablic;
            stockFablic_ = null;
            deckPost_ = fablic.PostObj;
            if (fablic.PostObj.baseType == BaseType.Character) {
                submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
                deckStockSelect_g.Open(deckFablic_, mode_, submode_, 0);
            }
        } break;
		}
	}

	/// <summary>
	/// Instead of opening a panel, this moves a base deck mode to the matching *_STOCK mode for the
	/// post's type. `deckFablic_` is set to null, so the *_STOCK cases in `onStockRemove` do not
	/// depend on it. Modes not listed leave all state unchanged.
	/// </summary>
	public void onCardSet(CharacterConflatePost post) {
		switch(mode_) {
		// カードセット
		case DECK_MODE.DECK_MODE_ATK:
			deckFablic_ = null;
			stockFablic_ = null;
			deckPost_ = post;
			if(post.baseType == BaseType.Character) {
				SetMode(DECK_MODE.DECK_MODE_ATK_STOCK);
			} else if(post.baseType == BaseType.Tactics) {
				SetMode(DECK_MODE.DECK_MODE_ATK_TACTICS_STOCK);
			} else if(post.baseType == BaseType.Equip) {
				SetMode(DECK_MODE.DECK_MODE_ATK_EQUIP_STOCK);
			}
			break;
		case DECK_MODE.DECK_MODE_DEF:
			deckFablic_ = null;
			stockFablic_ = null;
			deckPost_ = post;
			if(post.baseType == BaseType.Character) {
				SetMode(DECK_MODE.DECK_MODE_DEF_STOCK);
			} else if(post.baseType == BaseType.Tactics) {
				SetMode(DECK_MODE.DECK_MODE_DEF_TACTICS_STOCK);
			} else if(post.baseType == BaseType.Equip) {
				SetMode(DECK_MODE.DECK_MODE_DEF_EQUIP_STOCK);
			}
			break;
        // POL only has a character stock mode, so Tactics or Equip posts store the post but do not
        // change mode.
        case DECK_MODE.DECK_MODE_POL: {
            deckFablic_ = null;
            stockFablic_ = null;
            deckPost_ = post;
            if (post.baseType == BaseType.Character) {
                SetMode(DECK_MODE.DECK_MODE_POL_STOCK);
            }
        } break;
		case DECK_MODE.DECK_MODE_QST:
			deckFablic_ = null;
			stockFablic_ = null;
			deckPost_ = post;
			if(post.baseType == BaseType.Character) {
				SetMode(DECK_MODE.DECK_MODE_QST_STOCK);
			} else if(post.baseType == BaseType.Tactics) {
				SetMode(DECK_MODE.DECK_MODE_QST_TACTICS_STOCK);
			} else if(post.baseType == BaseType.Equip) {
				SetMode(DECK_MODE.DECK_MODE_QST_EQUIP_STOCK);
			}
			break;

        case DECK_MODE.DECK_MODE_SG1:
        case DECK_MODE.DECK_MODE_SG2:
            deckFablic_ = null;
            stockFablic_ = null;
            deckPost_ = post;
            if (post.baseType == BaseType.Character) {
                // `mode_` is still the base mode at this point, so it picks the siege side. For
                // example, `SG1` with a Tactics post goes to `SG1_TACTICS_STOCK`.
                if(mode_ == DECK_MODE.DECK_MODE_SG1) {
                    SetMode(DECK_MODE.DECK_MODE_SG1_STOCK);
                }
                else {
                    SetMode(DECK_MODE.DECK_MODE_SG2_STOCK);
                }
            } else if (post.baseType == BaseType.Tactics) {
                if(mode_ == DECK_MODE.DECK_MODE_SG1) {
                    SetMode(DECK_MODE.DECK_MODE_SG1_TACTICS_STOCK);
                }
                else {
                    SetMode(DECK_MODE.DECK_MODE_SG2_TACTICS_STOCK);
                }
            }
            break;
        case DECK_MODE.DECK_MODE_BW1:
        case DECK_MODE.DECK_MODE_BW2:
            deckFablic_ = null;
            stockFablic_ = null;
            deckPost_ = post;
            // The big war modes switch only for Character posts. `BW1` goes to `BW1_STOCK`, and
            // `BW2` goes to `BW2_STOCK`.
            if (post.baseType == BaseType.Character) {
                if(mode_ == DECK_MODE.DECK_MODE_BW1) {
                    SetMode(DECK_MODE.DECK_MODE_BW1_STOCK);
                }
                else {
                    SetMode(DECK_MODE.DECK_MODE_BW2_STOCK);
                }
            }
            break;
		}
	}

	/// <summary>
	/// Raises a change flag for each held fablic that is the same as `conflateRootFablic_`, clears
	/// the root, and has the panel for the current mode drop its root. More than one flag can be
	/// set in one call. Because null equals null, a null root also sets the flag for any of the
	/// three fields that is null. The flags are only set to true here, never reset.
	/// </summary>
	public void callRemoveOldConflateFablic() {
		if(conflateRootFablic_ == deckFablic_) {
			changeDeckFablic_ = true;
		}
		if(conflateRootFablic_ == stockFablic_) {
			changeStockFablic_ = true;
		}
		if(conflateRootFablic_ == saleFablic_) {
			changeSaleFablic_ = true;
		}
		conflateRootFablic_ = null;

		// Only the six conflate, evolution, reincarnation and skill modes have a panel to notify.
		// In other modes only the flags and the root reference change.
		if(mode_ == DECK_MODE.DECK_MODE_CONFLATE) {
			deckConflate_g.RemoveRootFablic();
        } else if(mode_ == DECK_MODE.DECK_MODE_EVOLUTION) {
			deckEvolution_g.RemoveRootFablic();
        } else if(mode_ == DECK_MODE.DECK_MODE_REINCARNATION) {
			deckReincarnation_g.RemoveRootFablic();
		} else if(mode_ == DECK_MODE.DECK_MODE_SKILL) {
			deckSkill_g.RemoveRootFablic();
		} else if(mode_ == DECK_MODE.DECK_MODE_EQUIP_CONFLATE) {
			deckEquipConflate_g.RemoveRootFablic();
		} else if(mode_ == DECK_MODE.DECK_MODE_EQUIP_EVOLUTION) {
			deckEquipEvolution_g.RemoveRootFablic();
		}
	}
}
