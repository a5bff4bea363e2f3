/*
 * Handles the back button of the deck screen. It plays a sound and then acts on the pair mode_ and
 * submode_. Most cases work in two stages. If a selection panel is open (submode_ SELECT_STOCK,
 * SELECT_BASE or SELECT_LEAF), the press sets submode_ back to NONE and closes that panel. Only a
 * later press made with submode_ at NONE leaves the mode through SetMode. Effect modes return to
 * the oldMode_, oldSubMode_ and oldModeFlag_ values stored elsewhere, and they ignore the press
 * while their effect flag is set.
 */
using UnityEngine;

/// <summary>
/// 戻るボタン追加  -  Deck2Back
/// </summary>
public partial class Deck2Back : MonoBehaviour {
	/// <summary>
	/// [close] 戻る
	/// </summary>
	public void onClose() {
		// The sound plays on every call, before any branch, so it also plays for modes that reach
		// the empty default case and change nothing.
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
		// Each case reads submode_ again. A mode and submode pair that no branch matches does
		// nothing apart from the sound.
		switch (this.mode_) {
		// These top-level deck modes share one body. With SELECT_BASE, it closes the panel that
		// matches the posted object's base type. With NONE, it leaves to DECK_MODE_ and reopens
		// the deck selector.
		case DECK_MODE.DECK_MODE_ATK:
		case DECK_MODE.DECK_MODE_DEF:
		case DECK_MODE.DECK_MODE_POL:
		case DECK_MODE.DECK_MODE_QST:
		case DECK_MODE.DECK_MODE_SG1:
		case DECK_MODE.DECK_MODE_SG2:
		case DECK_MODE.DECK_MODE_BW1:
// add 2012/02/16 新デッキ陣取り・決戦対応
		case DECK_MODE.DECK_MODE_BW2:
// add end
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
				// If deckFablic_ or its PostObj is null, submode_ stays SELECT_BASE and nothing
				// closes, so every later press lands here again.
				if (this.deckFablic_ != null && this.deckFablic_.PostObj != null) {
					// submode_ is reset before the type check. If baseType is none of Character,
					// Tactics or Equip, submode_ becomes NONE while no panel is closed.
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
					if (this.deckFablic_.PostObj.baseType == BaseType.Character) {
						this.deckStockSelect_g.Close();
					} else if (this.deckFablic_.PostObj.baseType == BaseType.Tactics) {
						this.deckTacticsSelect_g.Close();
					} else if (this.deckFablic_.PostObj.baseType == BaseType.Equip) {
						this.deckEquipSelect_g.Close();
					}
				}
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				// The mode changes first, then deckSelect_g opens and has its select mode reset,
				// so the selector does not keep its previous select mode.
				this.SetMode(DECK_MODE.DECK_MODE_);
				this.deckSelect_g.Open();
				this.deckSelect_g.ResetSelectMode();
			}
			break;
		// This case is a three-step back chain on the character stock panel. Starting from
		// SELECT_STOCK, the first press closes the panel (NONE), the second reopens it as
		// SELECT_BASE, and the third closes it and calls SetMode(ATK). Without deckFablic_, any
		// submode other than SELECT_STOCK goes straight to ATK.
		case DECK_MODE.DECK_MODE_ATK_STOCK:
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckStockSelect_g.Close();
			} else if (this.deckFablic_ != null) {
				if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
					// submode_ is assigned before Open because it is passed as an argument, so the
					// panel receives SELECT_BASE, the current mode_ and a flag of 0.
					this.deckStockSelect_g.Open(this.deckFablic_, this.mode_, this.submode_, 0);
				} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
					this.deckStockSelect_g.Close();
					this.SetMode(DECK_MODE.DECK_MODE_ATK);
				}
			} else {
				this.SetMode(DECK_MODE.DECK_MODE_ATK);
			}
			break;
		// This case follows the same three-step chain as ATK_STOCK on deckStockSelect_g, but its
		// parent mode is DEF.
		case DECK_MODE.DECK_MODE_DEF_STOCK:
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckStockSelect_g.Close();
			} else if (this.deckFablic_ != null) {
				if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
					this.deckStockSelect_g.Open(this.deckFablic_, this.mode_, this.submode_, 0);
				} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
					this.deckStockSelect_g.Close();
					this.SetMode(DECK_MODE.DECK_MODE_DEF);
				}
			} else {
				this.SetMode(DECK_MODE.DECK_MODE_DEF);
			}
			break;
		// This case follows the same chain as ATK_STOCK, with POL as the parent mode.
		case DECK_MODE.DECK_MODE_POL_STOCK:
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckStockSelect_g.Close();
			} else if (this.deckFablic_ != null) {
				if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
					this.deckStockSelect_g.Open(this.deckFablic_, this.mode_, this.submode_, 0);
				} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
					this.deckStockSelect_g.Close();
					this.SetMode(DECK_MODE.DECK_MODE_POL);
				}
			} else {
				this.SetMode(DECK_MODE.DECK_MODE_POL);
			}
			break;
		// This case follows the same chain as ATK_STOCK, with QST as the parent mode.
		case DECK_MODE.DECK_MODE_QST_STOCK:
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckStockSelect_g.Close();
			} else if (this.deckFablic_ != null) {
				if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
					this.deckStockSelect_g.Open(this.deckFablic_, this.mode_, this.submode_, 0);
				} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
					this.deckStockSelect_g.Close();
					this.SetMode(DECK_MODE.DECK_MODE_QST);
				}
			} else {
				this.SetMode(DECK_MODE.DECK_MODE_QST);
			}
			break;
		case DECK_MODE.DECK_MODE_SG1_STOCK:
// add 2012/02/17 陣取り・決戦：修正
		case DECK_MODE.DECK_MODE_SG2_STOCK:
			// SG1_STOCK and SG2_STOCK share this body. The parent mode is chosen by testing mode_
			// again below: SG1_STOCK returns to SG1, and the only other mode that reaches here,
			// SG2_STOCK, returns to SG2.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckStockSelect_g.Close();
			} else if (this.deckFablic_ != null) {
				if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
					this.deckStockSelect_g.Open(this.deckFablic_, this.mode_, this.submode_, 0);
				} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
					this.deckStockSelect_g.Close();
// add 2012/02/16 新デッキ陣取り・決戦対応
					if (this.mode_ == DECK_MODE.DECK_MODE_SG1_STOCK) {
						this.SetMode(DECK_MODE.DECK_MODE_SG1);
					} else {
						this.SetMode(DECK_MODE.DECK_MODE_SG2);
// add end
					}
				}
			} else {
// add 2012/02/16 新デッキ陣取り・決戦対応
				if (this.mode_ == DECK_MODE.DECK_MODE_SG1_STOCK) {
					this.SetMode(DECK_MODE.DECK_MODE_SG1);
				} else {
					this.SetMode(DECK_MODE.DECK_MODE_SG2);
// add end
				}
			}
			break;
		case DECK_MODE.DECK_MODE_BW1_STOCK:
// add 2012/02/17 陣取り・決戦：修正
		case DECK_MODE.DECK_MODE_BW2_STOCK:
			// BW1_STOCK and BW2_STOCK share one body in the same way. mode_ decides between BW1
			// and BW2 when the chain leaves the stock mode.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckStockSelect_g.Close();
			} else if (this.deckFablic_ != null) {
				if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
					this.deckStockSelect_g.Open(this.deckFablic_, this.mode_, this.submode_, 0);
				} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
					this.deckStockSelect_g.Close();
// add 2012/02/16 新デッキ陣取り・決戦対応
					if (this.mode_ == DECK_MODE.DECK_MODE_BW1_STOCK) {
						this.SetMode(DECK_MODE.DECK_MODE_BW1);
					} else {
						this.SetMode(DECK_MODE.DECK_MODE_BW2);
// add end
					}
				}
			} else {
// add 2012/02/16 新デッキ陣取り・決戦対応
				if (this.mode_ == DECK_MODE.DECK_MODE_BW1_STOCK) {
					this.SetMode(DECK_MODE.DECK_MODE_BW1);
				} else {
					this.SetMode(DECK_MODE.DECK_MODE_BW2);
// add end
				}
			}
			break;
		// Tactics stock modes run the same three-step chain on deckTacticsSelect_g instead of the
		// character stock panel. This one returns to ATK.
		case DECK_MODE.DECK_MODE_ATK_TACTICS_STOCK:
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckTacticsSelect_g.Close();
			} else if (this.deckFablic_ != null) {
				if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
					this.deckTacticsSelect_g.Open(this.deckFablic_, this.mode_, this.submode_, 0);
				} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
					this.deckTacticsSelect_g.Close();
					this.SetMode(DECK_MODE.DECK_MODE_ATK);
				}
			} else {
				this.SetMode(DECK_MODE.DECK_MODE_ATK);
			}
			break;
		// This case is the tactics chain with DEF as the parent mode.
		case DECK_MODE.DECK_MODE_DEF_TACTICS_STOCK:
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckTacticsSelect_g.Close();
			} else if (this.deckFablic_ != null) {
				if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
					this.deckTacticsSelect_g.Open(this.deckFablic_, this.mode_, this.submode_, 0);
				} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
					this.deckTacticsSelect_g.Close();
					this.SetMode(DECK_MODE.DECK_MODE_DEF);
				}
			} else {
				this.SetMode(DECK_MODE.DECK_MODE_DEF);
			}
			break;
		// This case is the tactics chain with QST as the parent mode.
		case DECK_MODE.DECK_MODE_QST_TACTICS_STOCK:
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckTacticsSelect_g.Close();
			} else if (this.deckFablic_ != null) {
				if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
					this.deckTacticsSelect_g.Open(this.deckFablic_, this.mode_, this.submode_, 0);
				} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
					this.deckTacticsSelect_g.Close();
					this.SetMode(DECK_MODE.DECK_MODE_QST);
				}
			} else {
				this.SetMode(DECK_MODE.DECK_MODE_QST);
			}
			break;
		case DECK_MODE.DECK_MODE_SG1_TACTICS_STOCK:
// add 2012/02/17 陣取り・決戦：修正
		case DECK_MODE.DECK_MODE_SG2_TACTICS_STOCK:
			// SG1 and SG2 tactics stock share this body. The exit tests mode_ against
			// SG1_TACTICS_STOCK, so every other mode that reaches here exits to SG2.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckTacticsSelect_g.Close();
			} else if (this.deckFablic_ != null) {
				if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
					this.deckTacticsSelect_g.Open(this.deckFablic_, this.mode_, this.submode_, 0);
				} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
					this.deckTacticsSelect_g.Close();
// add 2012/02/16 新デッキ陣取り・決戦対応
// mod start 2012/02/17
					if (this.mode_ == DECK_MODE.DECK_MODE_SG1_TACTICS_STOCK) {
// mod end
						this.SetMode(DECK_MODE.DECK_MODE_SG1);
					} else {
						this.SetMode(DECK_MODE.DECK_MODE_SG2);
// add end
					}
				}
			} else {
// add 2012/02/16 新デッキ陣取り・決戦対応
// mod start 2012/02/17
				if (this.mode_ == DECK_MODE.DECK_MODE_SG1_TACTICS_STOCK) {
// mod end
					this.SetMode(DECK_MODE.DECK_MODE_SG1);
				} else {
					this.SetMode(DECK_MODE.DECK_MODE_SG2);
// add end
				}
			}
			break;
		// Equip stock modes run the same three-step chain on deckEquipSelect_g. This one returns
		// to ATK.
		case DECK_MODE.DECK_MODE_ATK_EQUIP_STOCK:
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckEquipSelect_g.Close();
			} else if (this.deckFablic_ != null) {
				if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
					this.deckEquipSelect_g.Open(this.deckFablic_, this.mode_, this.submode_, 0);
				} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
					this.deckEquipSelect_g.Close();
					this.SetMode(DECK_MODE.DECK_MODE_ATK);
				}
			} else {
				this.SetMode(DECK_MODE.DECK_MODE_ATK);
			}
			break;
		// This case is the equip chain with DEF as the parent mode.
		case DECK_MODE.DECK_MODE_DEF_EQUIP_STOCK:
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckEquipSelect_g.Close();
			} else if (this.deckFablic_ != null) {
				if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
					this.deckEquipSelect_g.Open(this.deckFablic_, this.mode_, this.submode_, 0);
				} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
					this.deckEquipSelect_g.Close();
					this.SetMode(DECK_MODE.DECK_MODE_DEF);
				}
			} else {
				this.SetMode(DECK_MODE.DECK_MODE_DEF);
			}
			break;
		// This case is the equip chain with QST as the parent mode.
		case DECK_MODE.DECK_MODE_QST_EQUIP_STOCK:
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckEquipSelect_g.Close();
			} else if (this.deckFablic_ != null) {
				if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE;
					this.deckEquipSelect_g.Open(this.deckFablic_, this.mode_, this.submode_, 0);
				} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
					this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
					this.deckEquipSelect_g.Close();
					this.SetMode(DECK_MODE.DECK_MODE_QST);
				}
			} else {
				this.SetMode(DECK_MODE.DECK_MODE_QST);
			}
			break;
		// Direct stock modes have no SELECT_BASE step and do not look at deckFablic_. An open
		// SELECT_STOCK panel closes, and any other submode returns to directPreMode_, which is
		// stored elsewhere.
		case DECK_MODE.DECK_MODE_DIRECT_CHARACTER_STOCK:
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckStockSelect_g.Close();
			} else {
				this.SetMode(this.directPreMode_);
			}
			break;
		// This case is the direct pattern on the tactics panel.
		case DECK_MODE.DECK_MODE_DIRECT_TACTICS_STOCK:
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckTacticsSelect_g.Close();
			} else {
				this.SetMode(this.directPreMode_);
			}
			break;
		// This case is the direct pattern on the equip panel.
		case DECK_MODE.DECK_MODE_DIRECT_EQUIP_STOCK:
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckEquipSelect_g.Close();
			} else {
				this.SetMode(this.directPreMode_);
			}
			break;
		case DECK_MODE.DECK_MODE_CONFLATE:
			// With no sub-panel open, the press leaves CONFLATE only when conflateDeck_ reports no
			// running effect. While the effect is running, the press does nothing beyond the
			// sound.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
                if (!this.conflateDeck_.IsConflateEffect) { 
				    this.SetMode(this.oldMode_);
				    // After oldMode_ is restored, changeDeckMake is called on deckMode_g, and only
				    // then is the old panel reopened.
				    this.deckMode_g.changeDeckMake();
				    // The stock panel reopens only if a submode was saved. It receives
				    // conflateRootFablic_ and the saved mode, submode and flag, so the selection
				    // left before entering CONFLATE comes back.
				    if (this.oldSubMode_ != DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
					    this.submode_ = this.oldSubMode_;
					    this.deckStockSelect_g.Open(this.conflateRootFablic_, this.oldMode_, this.oldSubMode_, this.oldModeFlag_);
				    }
                }
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_LEAF) {
				// With SELECT_LEAF, the press only closes the stock panel and stays in CONFLATE.
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckStockSelect_g.Close();
			}
			break;
		// Leaf stock modes close an open SELECT_STOCK panel, or with NONE return to CONFLATE. Any
		// other submode is ignored.
		case DECK_MODE.DECK_MODE_CONFLATE_LEAF_ONE_STOCK:
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckStockSelect_g.Close();
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				this.SetMode(DECK_MODE.DECK_MODE_CONFLATE);
			}
			break;
		// This case behaves the same as LEAF_ONE_STOCK and also returns to CONFLATE.
		case DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK:
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckStockSelect_g.Close();
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				this.SetMode(DECK_MODE.DECK_MODE_CONFLATE);
			}
			break;
		case DECK_MODE.DECK_MODE_EVOLUTION:
            // Unlike CONFLATE, EVOLUTION does not check submode_. Only the effect flag of
            // deckEvolution_ blocks the return to the saved mode and panel.
            if (!this.deckEvolution_.IsEvolutionEffect) { 
			    this.SetMode(this.oldMode_);
			    this.deckMode_g.changeDeckMake();
			    if (this.oldSubMode_ != DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				    this.submode_ = this.oldSubMode_;
				    this.deckStockSelect_g.Open(this.conflateRootFablic_, this.oldMode_, this.oldSubMode_, this.oldModeFlag_);
			    }
            }
			break;
		case DECK_MODE.DECK_MODE_EVOLUTION_LEAF_STOCK:
			// This case closes an open stock panel, or with NONE goes back to EVOLUTION.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckStockSelect_g.Close();
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				this.SetMode(DECK_MODE.DECK_MODE_EVOLUTION);
			}
			break;
		case DECK_MODE.DECK_MODE_REINCARNATION:
// add start 20120422 伸長芸・転生芸についてカードのマテリアルがミップマップが有効な状態になっているがカードのテクスチャーが無い状態になっている場合がある のをハック
			if (!this.deckReincarnation_.IsEvolutionEffect) {
// add end
			    this.SetMode(this.oldMode_);
			    // REINCARNATION is gated by the IsEvolutionEffect flag of deckReincarnation_, and
			    // then restores exactly as EVOLUTION does, using conflateRootFablic_.
			    this.deckMode_g.changeDeckMake();
			    if (this.oldSubMode_ != DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				    this.submode_ = this.oldSubMode_;
				    this.deckStockSelect_g.Open(this.conflateRootFablic_, this.oldMode_, this.oldSubMode_, this.oldModeFlag_);
			    }
            }
			break;
		case DECK_MODE.DECK_MODE_REINCARNATION_LEAF_STOCK:
			// This case closes an open stock panel, or with NONE goes back to REINCARNATION.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckStockSelect_g.Close();
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				this.SetMode(DECK_MODE.DECK_MODE_REINCARNATION);
			}
			break;
// add start 20120421 スキル付け替え
		case DECK_MODE.DECK_MODE_SKILL:
// add start 20120422 スキル付け替え芸をしてもカードのマテリアルがミップマップが有効な状態になっているがカードのテクスチャーが無い状態になっている場合がある のをハック
			if (!this.deckSkill_.IsSkillEffect) {
// add end
			    this.SetMode(this.oldMode_);
			    // SKILL waits for deckSkill_.IsSkillEffect to clear, then restores the saved mode,
			    // calls changeDeckMake and reopens the saved stock panel from conflateRootFablic_.
			    this.deckMode_g.changeDeckMake();
			    if (this.oldSubMode_ != DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				    this.submode_ = this.oldSubMode_;
				    this.deckStockSelect_g.Open(this.conflateRootFablic_, this.oldMode_, this.oldSubMode_, this.oldModeFlag_);
			    }
            }
			break;
		case DECK_MODE.DECK_MODE_SKILL_LEAF_STOCK:
			// This case closes an open stock panel, or with NONE goes back to SKILL.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckStockSelect_g.Close();
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				this.SetMode(DECK_MODE.DECK_MODE_SKILL);
			}
			break;
// add end
		case DECK_MODE.DECK_MODE_ITEM:
			// The item view handles its own back steps. Until its mode is SelectType, each press
			// calls toPrevMode and the deck mode stays ITEM.
			if (this.deckItem_g.itemView_.ItemMode != DeckUseItem_ItemView.Mode.SelectType) {
				this.deckItem_g.itemView_.toPrevMode();
			} else {
				// Leaving ITEM does not call changeDeckMake. When a saved submode exists, the
				// stock panel reopens from itemFablic_ rather than conflateRootFablic_.
				this.SetMode(this.oldMode_);
				if (this.oldSubMode_ != DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
					this.submode_ = this.oldSubMode_;
					this.deckStockSelect_g.Open(this.itemFablic_, this.oldMode_, this.oldSubMode_, this.oldModeFlag_);
				}
			}
			break;
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE:
			// This case mirrors CONFLATE, but with equipConflateDeck_'s effect flag and the equip
			// panel for both the reopen and the SELECT_LEAF close.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
                if (!this.equipConflateDeck_.IsConflateEffect) { 
				    this.SetMode(this.oldMode_);
				    this.deckMode_g.changeDeckMake();
				    if (this.oldSubMode_ != DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
					    this.submode_ = this.oldSubMode_;
					    this.deckEquipSelect_g.Open(this.conflateRootFablic_, this.oldMode_, this.oldSubMode_, this.oldModeFlag_);
				    }
                }
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_LEAF) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckEquipSelect_g.Close();
			}
			break;
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_ONE_STOCK:
			// This case closes an open equip panel, or with NONE returns to EQUIP_CONFLATE.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckEquipSelect_g.Close();
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				this.SetMode(DECK_MODE.DECK_MODE_EQUIP_CONFLATE);
			}
			break;
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_STOCK:
			// This case behaves the same as LEAF_ONE_STOCK and returns to EQUIP_CONFLATE.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckEquipSelect_g.Close();
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				this.SetMode(DECK_MODE.DECK_MODE_EQUIP_CONFLATE);
			}
			break;
		case DECK_MODE.DECK_MODE_EQUIP_EVOLUTION:
            // The return from EQUIP_EVOLUTION waits for equipEvolutionDeck_'s effect flag to
            // clear, then reopens the saved equip panel from conflateRootFablic_.
            if (!this.equipEvolutionDeck_.IsEvolutionEffect) { 
			    this.SetMode(this.oldMode_);
			    this.deckMode_g.changeDeckMake();
			    if (this.oldSubMode_ != DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				    this.submode_ = this.oldSubMode_;
				    this.deckEquipSelect_g.Open(this.conflateRootFablic_, this.oldMode_, this.oldSubMode_, this.oldModeFlag_);
			    }
            }
			break;
		case DECK_MODE.DECK_MODE_EQUIP_EVOLUTION_LEAF_STOCK:
			// This case closes an open equip panel, or with NONE returns to EQUIP_EVOLUTION.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckEquipSelect_g.Close();
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				this.SetMode(DECK_MODE.DECK_MODE_EQUIP_EVOLUTION);
			}
			break;
		case DECK_MODE.DECK_MODE_CHARACTER_LOOK:
			// The look mode behaves like the top-level deck modes: it closes an open stock panel,
			// or with NONE returns to DECK_MODE_ and reopens the deck selector.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckStockSelect_g.Close();
            } else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
                this.SetMode(DECK_MODE.DECK_MODE_);
                this.deckSelect_g.Open();
                this.deckSelect_g.ResetSelectMode();
			}
			break;
		case DECK_MODE.DECK_MODE_CHARACTER_SALE_STOCK:
			// Before it returns to CHARACTER_LOOK, the character sale is cancelled and deckSale_g
			// is closed, so the sale panel is dismissed when the mode goes back.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckStockSelect_g.Close();
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				this.deckSale_g.CancelSaleCharacter();
				this.deckSale_g.Close();
				this.SetMode(DECK_MODE.DECK_MODE_CHARACTER_LOOK);
			}
			break;
		// CHARACTER_SALE steps back only to its stock mode. It changes neither submode_ nor any
		// panel.
		case DECK_MODE.DECK_MODE_CHARACTER_SALE:
			this.SetMode(DECK_MODE.DECK_MODE_CHARACTER_SALE_STOCK);
			break;
		case DECK_MODE.DECK_MODE_CHARACTER_DELIVERY_STOCK:
			// Delivery stock uses the same CancelSaleCharacter and Close calls as sale stock, and
			// also returns to CHARACTER_LOOK.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckStockSelect_g.Close();
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				this.deckSale_g.CancelSaleCharacter();
				this.deckSale_g.Close();
				this.SetMode(DECK_MODE.DECK_MODE_CHARACTER_LOOK);
			}
			break;
		// This case steps back from delivery to delivery stock and nothing more.
		case DECK_MODE.DECK_MODE_CHARACTER_DELIVERY:
			this.SetMode(DECK_MODE.DECK_MODE_CHARACTER_DELIVERY_STOCK);
			break;
		case DECK_MODE.DECK_MODE_TACTICS_LOOK:
			// This case is the look pattern on the tactics panel. It returns to DECK_MODE_ and
			// reopens the deck selector.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckTacticsSelect_g.Close();
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				this.SetMode(DECK_MODE.DECK_MODE_);
				this.deckSelect_g.Open();
				this.deckSelect_g.ResetSelectMode();
			}
			break;
		case DECK_MODE.DECK_MODE_TACTICS_SALE_STOCK:
			// This case cancels the tactics sale and closes deckSale_g before it returns to
			// TACTICS_LOOK.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckTacticsSelect_g.Close();
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				this.deckSale_g.CancelSaleTactics();
				this.deckSale_g.Close();
				this.SetMode(DECK_MODE.DECK_MODE_TACTICS_LOOK);
			}
			break;
		// This case steps back from tactics sale to its stock mode.
		case DECK_MODE.DECK_MODE_TACTICS_SALE:
			this.SetMode(DECK_MODE.DECK_MODE_TACTICS_SALE_STOCK);
			break;
		case DECK_MODE.DECK_MODE_TACTICS_DELIVERY_STOCK:
			// Tactics delivery stock cancels through CancelSaleTactics as well, and then returns
			// to TACTICS_LOOK.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckTacticsSelect_g.Close();
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				this.deckSale_g.CancelSaleTactics();
				this.deckSale_g.Close();
				this.SetMode(DECK_MODE.DECK_MODE_TACTICS_LOOK);
			}
			break;
		// This case steps back from tactics delivery to its stock mode.
		case DECK_MODE.DECK_MODE_TACTICS_DELIVERY:
			this.SetMode(DECK_MODE.DECK_MODE_TACTICS_DELIVERY_STOCK);
			break;
		case DECK_MODE.DECK_MODE_EQUIP_LOOK:
			// This case is the look pattern on the equip panel. It returns to DECK_MODE_ and
			// reopens the deck selector.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckEquipSelect_g.Close();
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				this.SetMode(DECK_MODE.DECK_MODE_);
				this.deckSelect_g.Open();
				this.deckSelect_g.ResetSelectMode();
			}
			break;
		case DECK_MODE.DECK_MODE_EQUIP_SALE_STOCK:
			// This case cancels the equip sale and closes deckSale_g before it returns to
			// EQUIP_LOOK.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckEquipSelect_g.Close();
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				this.deckSale_g.CancelSaleEquip();
				this.deckSale_g.Close();
				this.SetMode(DECK_MODE.DECK_MODE_EQUIP_LOOK);
			}
			break;
		// This case steps back from equip sale to its stock mode.
		case DECK_MODE.DECK_MODE_EQUIP_SALE:
			this.SetMode(DECK_MODE.DECK_MODE_EQUIP_SALE_STOCK);
			break;
		case DECK_MODE.DECK_MODE_EQUIP_DELIVERY_STOCK:
			// Equip delivery stock cancels through CancelSaleEquip, and then returns to
			// EQUIP_LOOK.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckEquipSelect_g.Close();
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				this.deckSale_g.CancelSaleEquip();
				this.deckSale_g.Close();
				this.SetMode(DECK_MODE.DECK_MODE_EQUIP_LOOK);
			}
			break;
		// This case steps back from equip delivery to its stock mode.
		case DECK_MODE.DECK_MODE_EQUIP_DELIVERY:
			this.SetMode(DECK_MODE.DECK_MODE_EQUIP_DELIVERY_STOCK);
			break;
		case DECK_MODE.DECK_MODE_STORAGE:
			// With NONE, leaving STORAGE is handed to deckStorage_g.onEndCall, and no SetMode
			// happens here. With SELECT_LEAF, the press only closes the stock panel.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				this.deckStorage_g.onEndCall();
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_LEAF) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckStockSelect_g.Close();
			}
			break;
		case DECK_MODE.DECK_MODE_STORAGE_LEAF_ONE_STOCK:
			// This case closes an open stock panel, or with NONE returns to STORAGE.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckStockSelect_g.Close();
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				this.SetMode(DECK_MODE.DECK_MODE_STORAGE);
			}
			break;
		case DECK_MODE.DECK_MODE_STORAGE_LEAF_STOCK:
			// This case behaves the same as LEAF_ONE_STOCK and returns to STORAGE.
			if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
				this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckStockSelect_g.Close();
			} else if (this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_NONE) {
				this.SetMode(DECK_MODE.DECK_MODE_STORAGE);
			}
			break;
		// Any mode without a case, including DECK_MODE_ itself, gets only the sound.
		default:
			break;
		}
	}
}
