/*
 * Handles the confirm action on a deck-editing screen, driven by the two fields mode_ and
 * submode_. It always plays a sound first, then branches on mode_. In the base deck modes (ATK,
 * DEF, POL, QST, SG1/SG2, BW1/BW2), a confirmed base slot closes the open selection panel and
 * switches to the stock mode that matches the posted card's baseType. In the matching stock modes,
 * it places the chosen stock card into the deck, returns to the base mode and notifies the card's
 * deck; tactics stock places a copy instead of the card itself. The conflate, evolution,
 * reincarnation, skill, storage and sale leaf modes post or hand over their pending card instead.
 */
using UnityEngine;

/// <summary>
/// デッキ選択(ラップ)
/// </summary>
public partial class Deck2Back : MonoBehaviour {
    /// <summary>
    /// Entry point for the confirm press. The outcome depends on both mode_ and submode_. Any mode
    /// without a case, and any case whose submode or null check fails, does nothing beyond the
    /// sound. Most branches that do act clear submode_ to NONE before closing a panel or calling
    /// SetMode, so the next confirm starts from a neutral submode.
    /// </summary>
    public void onSelectEnter() {
        // The sound plays before the switch, so it is heard even when the current mode and submode
        // lead to no action.
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        switch(this.mode_) {
        case Deck2Back.DECK_MODE.DECK_MODE_ATK:
            // This runs only in SELECT_BASE with a chosen deck card that has a non-null PostObj.
            // The PostObj's baseType picks both the panel to close and the stock mode to enter.
            // For example, a Character post closes deckStockSelect_g and moves to ATK_STOCK, and
            // an Equip post closes deckEquipSelect_g and moves to ATK_EQUIP_STOCK.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE && this.deckFablic_ != null && this.deckFablic_.PostObj != null) {
                // Submode is cleared as soon as the guard passes. It is cleared even when baseType
                // matches none of the three branches below, in which case no panel closes and
                // mode_ stays ATK.
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                if(this.deckFablic_.PostObj.baseType == BaseType.Character) {
                    this.deckStockSelect_g.Close();
                    this.SetMode(DECK_MODE.DECK_MODE_ATK_STOCK);
                } else if(this.deckFablic_.PostObj.baseType == BaseType.Tactics) {
                    this.deckTacticsSelect_g.Close();
                    this.SetMode(DECK_MODE.DECK_MODE_ATK_TACTICS_STOCK);
                } else if(this.deckFablic_.PostObj.baseType == BaseType.Equip) {
                    this.deckEquipSelect_g.Close();
                    this.SetMode(DECK_MODE.DECK_MODE_ATK_EQUIP_STOCK);
                }
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_DEF:
            // DEF follows the same three-way baseType split as ATK, but its targets are the DEF_*
            // stock modes.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE && this.deckFablic_ != null && this.deckFablic_.PostObj != null) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                if(this.deckFablic_.PostObj.baseType == BaseType.Character) {
                    this.deckStockSelect_g.Close();
                    this.SetMode(DECK_MODE.DECK_MODE_DEF_STOCK);
                } else if(this.deckFablic_.PostObj.baseType == BaseType.Tactics) {
                    this.deckTacticsSelect_g.Close();
                    this.SetMode(DECK_MODE.DECK_MODE_DEF_TACTICS_STOCK);
                } else if(this.deckFablic_.PostObj.baseType == BaseType.Equip) {
                    this.deckEquipSelect_g.Close();
                    this.SetMode(DECK_MODE.DECK_MODE_DEF_EQUIP_STOCK);
                }
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_POL:
            // POL reacts only to a Character post. For a Tactics or Equip post, submode_ is still
            // reset to NONE, but no panel closes and the mode does not change.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE && this.deckFablic_ != null && this.deckFablic_.PostObj != null) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                if(this.deckFablic_.PostObj.baseType == BaseType.Character) {
                    this.deckStockSelect_g.Close();
                    this.SetMode(DECK_MODE.DECK_MODE_POL_STOCK);
                }
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_QST:
            // QST handles all three base types, the same way ATK and DEF do, and targets the QST_*
            // stock modes.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE && this.deckFablic_ != null && this.deckFablic_.PostObj != null) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                if(this.deckFablic_.PostObj.baseType == BaseType.Character) {
                    this.deckStockSelect_g.Close();
                    this.SetMode(DECK_MODE.DECK_MODE_QST_STOCK);
                } else if(this.deckFablic_.PostObj.baseType == BaseType.Tactics) {
                    this.deckTacticsSelect_g.Close();
                    this.SetMode(DECK_MODE.DECK_MODE_QST_TACTICS_STOCK);
                } else if(this.deckFablic_.PostObj.baseType == BaseType.Equip) {
                    this.deckEquipSelect_g.Close();
                    this.SetMode(DECK_MODE.DECK_MODE_QST_EQUIP_STOCK);
                }
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_SG1:
        case Deck2Back.DECK_MODE.DECK_MODE_SG2:
            // SG1 and SG2 share this case. mode_ is checked again inside each branch to pick the
            // numbered stock mode. There is no Equip branch, so an Equip post only resets the
            // submode.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE && this.deckFablic_ != null && this.deckFablic_.PostObj != null) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                if(this.deckFablic_.PostObj.baseType == BaseType.Character) {
                    this.deckStockSelect_g.Close();
                    // An SG1 base leads to SG1_STOCK. Any other mode reaching this case is SG2, so
                    // it leads to SG2_STOCK.
                    if(this.mode_ == DECK_MODE.DECK_MODE_SG1) {
                        this.SetMode(DECK_MODE.DECK_MODE_SG1_STOCK);
                    } else {
                        this.SetMode(DECK_MODE.DECK_MODE_SG2_STOCK);
                    }
                } else if(this.deckFablic_.PostObj.baseType == BaseType.Tactics) {
                    this.deckTacticsSelect_g.Close();
                    // The Tactics path uses the same SG1/SG2 split and targets the TACTICS_STOCK
                    // variants.
                    if(this.mode_ == DECK_MODE.DECK_MODE_SG1) {
                        this.SetMode(DECK_MODE.DECK_MODE_SG1_TACTICS_STOCK);
                    } else {
                        this.SetMode(DECK_MODE.DECK_MODE_SG2_TACTICS_STOCK);
                    }
                }
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_BW1:
        case Deck2Back.DECK_MODE.DECK_MODE_BW2:
            // BW1 and BW2 share this case and react only to a Character post. mode_ then selects
            // BW1_STOCK or BW2_STOCK.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE && this.deckFablic_ != null && this.deckFablic_.PostObj != null) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                if(this.deckFablic_.PostObj.baseType == BaseType.Character) {
                    this.deckStockSelect_g.Close();
                    if(this.mode_ == DECK_MODE.DECK_MODE_BW1) {
                        this.SetMode(DECK_MODE.DECK_MODE_BW1_STOCK);
                    } else {
                        this.SetMode(DECK_MODE.DECK_MODE_BW2_STOCK);
                    }
                }
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_ATK_STOCK:
            // In a character stock mode, a confirm in SELECT_BASE only clears the submode and
            // closes the stock panel. The mode stays ATK_STOCK, and no card moves.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckStockSelect_g.Close();
            } else if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK && this.stockFablic_ != null) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckStockSelect_g.Close();
                this.SetMode(DECK_MODE.DECK_MODE_ATK);
                // The card is placed in one of two ways. When a deck card is selected, the stock
                // card is shaffled against it with the flag true; nothing is called if the two are
                // the same object. When no deck card is selected, the stock card is posted into
                // deckPost_ instead.
                if(this.deckFablic_ != null) {
                    if(this.deckFablic_ != this.stockFablic_) {
                        this.stockFablic_.shaffle(this.deckFablic_, true);
                    }
                } else {
                    this.stockFablic_.posting(this.deckPost_, true);
                }

                // CardDragDroped runs on the stock card's own parent deck after either placement
                // path. It also runs when the stock card equals deckFablic_ and no shaffle
                // happened.
                this.stockFablic_.ParentBase.Deck.CardDragDroped( this.stockFablic_ );
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_DEF_STOCK:
            // DEF_STOCK repeats the ATK_STOCK steps but returns to DEF.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckStockSelect_g.Close();
            } else if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK && this.stockFablic_ != null) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckStockSelect_g.Close();
                this.SetMode(DECK_MODE.DECK_MODE_DEF);
                if(this.deckFablic_ != null) {
                    if(this.deckFablic_ != this.stockFablic_) {
                        this.stockFablic_.shaffle(this.deckFablic_, true);
                    }
                } else {
                    this.stockFablic_.posting(this.deckPost_, true);
                }

                this.stockFablic_.ParentBase.Deck.CardDragDroped( this.stockFablic_ );
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_POL_STOCK:
            // POL_STOCK repeats the ATK_STOCK steps but returns to POL.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckStockSelect_g.Close();
            } else if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK && this.stockFablic_ != null) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckStockSelect_g.Close();
                this.SetMode(DECK_MODE.DECK_MODE_POL);
                if(this.deckFablic_ != null) {
                    if(this.deckFablic_ != this.stockFablic_) {
                        this.stockFablic_.shaffle(this.deckFablic_, true);
                    }
                } else {
                    this.stockFablic_.posting(this.deckPost_, true);
                }

                this.stockFablic_.ParentBase.Deck.CardDragDroped( this.stockFablic_ );
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_QST_STOCK:
            // QST_STOCK repeats the ATK_STOCK steps but returns to QST.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckStockSelect_g.Close();
            } else if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK && this.stockFablic_ != null) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckStockSelect_g.Close();
                this.SetMode(DECK_MODE.DECK_MODE_QST);
                if(this.deckFablic_ != null) {
                    if(this.deckFablic_ != this.stockFablic_) {
                        this.stockFablic_.shaffle(this.deckFablic_, true);
                    }
                } else {
                    this.stockFablic_.posting(this.deckPost_, true);
                }

                this.stockFablic_.ParentBase.Deck.CardDragDroped( this.stockFablic_ );
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_SG1_STOCK:
        case Deck2Back.DECK_MODE.DECK_MODE_SG2_STOCK:
            // SG1_STOCK and SG2_STOCK share the same steps as ATK_STOCK. The only difference is
            // that the return mode is chosen from mode_.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckStockSelect_g.Close();
            } else if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK && this.stockFablic_ != null) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckStockSelect_g.Close();
                // SG1_STOCK returns to SG1. The other mode reaching this case, SG2_STOCK, returns
                // to SG2.
                if(this.mode_ == DECK_MODE.DECK_MODE_SG1_STOCK) {
                    this.SetMode(DECK_MODE.DECK_MODE_SG1);
                } else {
                    this.SetMode(DECK_MODE.DECK_MODE_SG2);
                }
                if(this.deckFablic_ != null) {
                    if(this.deckFablic_ != this.stockFablic_) {
                        this.stockFablic_.shaffle(this.deckFablic_, true);
                    }
                } else {
                    this.stockFablic_.posting(this.deckPost_, true);
                }

                this.stockFablic_.ParentBase.Deck.CardDragDroped( this.stockFablic_ );
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_BW1_STOCK:
        case Deck2Back.DECK_MODE.DECK_MODE_BW2_STOCK:
            // BW1_STOCK and BW2_STOCK share the same placement steps as the other character stock
            // modes and return to BW1 or BW2.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckStockSelect_g.Close();
            } else if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK && this.stockFablic_ != null) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckStockSelect_g.Close();
                // BW1_STOCK returns to BW1. Otherwise the mode is BW2_STOCK, and it returns to
                // BW2.
                if(this.mode_ == DECK_MODE.DECK_MODE_BW1_STOCK) {
                    this.SetMode(DECK_MODE.DECK_MODE_BW1);
                } else {
                    this.SetMode(DECK_MODE.DECK_MODE_BW2);
                }
                if(this.deckFablic_ != null) {
                    if(this.deckFablic_ != this.stockFablic_) {
                        this.stockFablic_.shaffle(this.deckFablic_, true);
                    }
                } else {
                    this.stockFablic_.posting(this.deckPost_, true);
                }

                this.stockFablic_.ParentBase.Deck.CardDragDroped( this.stockFablic_ );
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_ATK_TACTICS_STOCK:
            // In tactics stock, a confirm in SELECT_BASE only clears the submode and closes
            // deckTacticsSelect_g. The mode is not changed.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckTacticsSelect_g.Close();
            } else if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                // Tactics stock places a new object from createCopy rather than moving
                // stockFablic_ itself. The null check comes before the submode reset, so with no
                // stock card the submode stays SELECT_STOCK and the tactics panel stays open.
                CharacterConflateFablic fablic = null;
                CharacterConflateFablic stockFablic = this.stockFablic_;
                if(stockFablic != null) {
                    this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                    this.deckTacticsSelect_g.Close();
                    this.SetMode(DECK_MODE.DECK_MODE_ATK);

                    // The mode has already switched to ATK at this point. If createCopy returns
                    // null, the method ends with the mode changed but no card placed and no deck
                    // notified.
                    fablic = stockFablic.createCopy();
                    if(fablic != null) {
                        // The copy is detached from its parent and then given a local position of
                        // 1000 units along Vector3.back. With no parent, local space is world
                        // space, so the copy starts at z = -1000 before placement.
                        fablic.transform.parent = null;
                        fablic.transform.localPosition = Vector3.back * 1000f;
                        // With a selected deck card, the copy is shaffled against it with the flag
                        // false, then snapped to its PostObj's world position. Unlike the
                        // character path, there is no check for deckFablic_ being the same object,
                        // because the copy is always a new object.
                        if(this.deckFablic_ != null) {
                            fablic.shaffle(this.deckFablic_, false);
                            fablic.transform.position = fablic.PostObj.transform.position;
                        } else {
                            // With no deck card selected, the copy is posted into deckPost_ with
                            // the flag false, and no position snap follows.
                            fablic.posting(this.deckPost_, false);
                        }

                        // The deck is notified through the copy's ParentBase, not through
                        // stockFablic_.
                        fablic.ParentBase.Deck.CardDragDroped( fablic );
                    }
                }
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_DEF_TACTICS_STOCK:
            // DEF_TACTICS_STOCK follows the ATK tactics flow, returning to DEF before the copy is
            // made.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckTacticsSelect_g.Close();
            } else if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                CharacterConflateFablic fablic = null;
                CharacterConflateFablic stockFablic = this.stockFablic_;
                if(stockFablic != null) {
                    this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                    this.deckTacticsSelect_g.Close();
                    this.SetMode(DECK_MODE.DECK_MODE_DEF);

                    fablic = stockFablic.createCopy();
                    if(fablic != null) {
                        fablic.transform.parent = null;
                        fablic.transform.localPosition = Vector3.back * 1000f;
                        if(this.deckFablic_ != null) {
                            fablic.shaffle(this.deckFablic_, false);
                            fablic.transform.position = fablic.PostObj.transform.position;
                        } else {
                            fablic.posting(this.deckPost_, false);
                        }

                        fablic.ParentBase.Deck.CardDragDroped( fablic );
                    }
                }
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_QST_TACTICS_STOCK:
            // QST_TACTICS_STOCK follows the ATK tactics flow, returning to QST before the copy is
            // made.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckTacticsSelect_g.Close();
            } else if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                CharacterConflateFablic fablic = null;
                CharacterConflateFablic stockFablic = this.stockFablic_;
                if(stockFablic != null) {
                    this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                    this.deckTacticsSelect_g.Close();
                    this.SetMode(DECK_MODE.DECK_MODE_QST);

                    fablic = stockFablic.createCopy();
                    if(fablic != null) {
                        fablic.transform.parent = null;
                        fablic.transform.localPosition = Vector3.back * 1000f;
                        if(this.deckFablic_ != null) {
                            fablic.shaffle(this.deckFablic_, false);
                            fablic.transform.position = fablic.PostObj.transform.position;
                        } else {
                            fablic.posting(this.deckPost_, false);
                        }

                        fablic.ParentBase.Deck.CardDragDroped( fablic );
                    }
                }
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_SG1_TACTICS_STOCK:
        case Deck2Back.DECK_MODE.DECK_MODE_SG2_TACTICS_STOCK:
            // SG1_TACTICS_STOCK and SG2_TACTICS_STOCK share the tactics copy flow. They differ
            // only in which base mode they return to.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckTacticsSelect_g.Close();
            } else if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                CharacterConflateFablic fablic = null;
                CharacterConflateFablic stockFablic = this.stockFablic_;
                if(stockFablic != null) {
                    this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                    this.deckTacticsSelect_g.Close();
                    // SG1_TACTICS_STOCK returns to SG1. Any other mode here is SG2_TACTICS_STOCK,
                    // which returns to SG2.
                    if(this.mode_ == DECK_MODE.DECK_MODE_SG1_TACTICS_STOCK) {
                        this.SetMode(DECK_MODE.DECK_MODE_SG1);
                    } else {
                        this.SetMode(DECK_MODE.DECK_MODE_SG2);
                    }

                    fablic = stockFablic.createCopy();
                    if(fablic != null) {
                        fablic.transform.parent = null;
                        fablic.transform.localPosition = Vector3.back * 1000f;
                        if(this.deckFablic_ != null) {
                            fablic.shaffle(this.deckFablic_, false);
                            fablic.transform.position = fablic.PostObj.transform.position;
                        } else {
                            fablic.posting(this.deckPost_, false);
                        }

                        fablic.ParentBase.Deck.CardDragDroped( fablic );
                    }
                }
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_ATK_EQUIP_STOCK:
            // Equip stock moves the original stockFablic_ like character stock does, not a copy
            // like tactics. It closes deckEquipSelect_g and returns to ATK.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckEquipSelect_g.Close();
            } else if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK && this.stockFablic_ != null) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckEquipSelect_g.Close();
                this.SetMode(DECK_MODE.DECK_MODE_ATK);
                if(this.deckFablic_ != null) {
                    if(this.deckFablic_ != this.stockFablic_) {
                        this.stockFablic_.shaffle(this.deckFablic_, true);
                    }
                } else {
                    this.stockFablic_.posting(this.deckPost_, true);
                }

                this.stockFablic_.ParentBase.Deck.CardDragDroped( this.stockFablic_ );
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_DEF_EQUIP_STOCK:
            // DEF_EQUIP_STOCK follows the ATK equip flow and returns to DEF.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckEquipSelect_g.Close();
            } else if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK && this.stockFablic_ != null) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckEquipSelect_g.Close();
                this.SetMode(DECK_MODE.DECK_MODE_DEF);
                if(this.deckFablic_ != null) {
                    if(this.deckFablic_ != this.stockFablic_) {
                        this.stockFablic_.shaffle(this.deckFablic_, true);
                    }
                } else {
                    this.stockFablic_.posting(this.deckPost_, true);
                }

                this.stockFablic_.ParentBase.Deck.CardDragDroped( this.stockFablic_ );
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_QST_EQUIP_STOCK:
            // QST_EQUIP_STOCK follows the ATK equip flow and returns to QST.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckEquipSelect_g.Close();
            } else if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK && this.stockFablic_ != null) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckEquipSelect_g.Close();
                this.SetMode(DECK_MODE.DECK_MODE_QST);
                if(this.deckFablic_ != null) {
                    if(this.deckFablic_ != this.stockFablic_) {
                        this.stockFablic_.shaffle(this.deckFablic_, true);
                    }
                } else {
                    this.stockFablic_.posting(this.deckPost_, true);
                }

                this.stockFablic_.ParentBase.Deck.CardDragDroped( this.stockFablic_ );
            }
            break;
        // Confirm does nothing in the CONFLATE mode itself. Only its LEAF stock modes react.
        case Deck2Back.DECK_MODE.DECK_MODE_CONFLATE:
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_CONFLATE_LEAF_ONE_STOCK:
            // This mode acts only in SELECT_STOCK. The stock panel closes even when
            // conflateAddFablic_ is null. The bool from posting into conflateFablicPost_ gates the
            // rest of the step.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckStockSelect_g.Close();
                if(this.conflateAddFablic_ != null) {
                    bool isSet = this.conflateAddFablic_.posting(this.conflateFablicPost_, true);
                    // Only a successful post notifies the deck and returns to CONFLATE. When
                    // posting returns false, the mode stays LEAF_ONE_STOCK and the submode is
                    // already NONE.
                    if(isSet == true) {
                        this.conflateAddFablic_.ParentBase.Deck.CardDragDroped( this.conflateAddFablic_ );

                        this.SetMode(DECK_MODE.DECK_MODE_CONFLATE);
                    }
                }
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK:
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckStockSelect_g.Close();
                if(this.conflateAddFablic_ != null) {
                    // The result of posting is ignored here, so the mode stays
                    // CONFLATE_LEAF_STOCK.
                    this.conflateAddFablic_.posting(this.conflateFablicPost_, true);
                    // The conflate button's argument is whether conflateFablicPost_ holds any
                    // characters. A count of 0 passes false, and a count of 1 or more passes true.
                    // This branch makes no CardDragDroped call.
                    this.deckBackButton_g.CharacterConflateButton((this.conflateFablicPost_.PostCharacterList.Count > 0));
                }
            }
            break;
        // Confirm does nothing in the EVOLUTION mode itself.
        case Deck2Back.DECK_MODE.DECK_MODE_EVOLUTION:
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_EVOLUTION_LEAF_STOCK:
            // This uses the same one-card post pattern as CONFLATE_LEAF_ONE_STOCK, but targets
            // evolutionFablicPost_. On a successful post it returns to EVOLUTION.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckStockSelect_g.Close();
                if(this.conflateAddFablic_ != null) {
                    bool isSet = this.conflateAddFablic_.posting(this.evolutionFablicPost_, true);
                    if(isSet == true) {
                        this.conflateAddFablic_.ParentBase.Deck.CardDragDroped( this.conflateAddFablic_ );

                        this.SetMode(DECK_MODE.DECK_MODE_EVOLUTION);
                    }
                }
            }
            break;
        // Confirm does nothing in the REINCARNATION mode itself.
        case Deck2Back.DECK_MODE.DECK_MODE_REINCARNATION:
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_REINCARNATION_LEAF_STOCK:
            // This uses the same one-card post pattern, targeting reincarnationFablicPost_. It
            // returns to REINCARNATION only if posting succeeds.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckStockSelect_g.Close();
                if(this.conflateAddFablic_ != null) {
                    bool isSet = this.conflateAddFablic_.posting(this.reincarnationFablicPost_, true);
                    if(isSet == true) {
                        this.conflateAddFablic_.ParentBase.Deck.CardDragDroped( this.conflateAddFablic_ );

                        this.SetMode(DECK_MODE.DECK_MODE_REINCARNATION);
                    }
                }
            }
            break;
        // Confirm does nothing in the SKILL mode itself.
        case Deck2Back.DECK_MODE.DECK_MODE_SKILL:
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_SKILL_LEAF_STOCK:
            // This uses the same one-card post pattern, targeting skillFablicPost_. It returns to
            // SKILL only if posting succeeds.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckStockSelect_g.Close();
                if(this.conflateAddFablic_ != null) {
                    bool isSet = this.conflateAddFablic_.posting(this.skillFablicPost_, true);
                    if(isSet == true) {
                        this.conflateAddFablic_.ParentBase.Deck.CardDragDroped( this.conflateAddFablic_ );

                        this.SetMode(DECK_MODE.DECK_MODE_SKILL);
                    }
                }
            }
            break;
        // Confirm does nothing in the EQUIP_CONFLATE mode itself.
        case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE:
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_ONE_STOCK:
            // This uses the same one-card post pattern as the character conflate case, but closes
            // deckEquipSelect_g and posts into equipConflateFablicPost_.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckEquipSelect_g.Close();
                if(this.conflateAddFablic_ != null) {
                    bool isSet = this.conflateAddFablic_.posting(this.equipConflateFablicPost_, true);
                    if(isSet == true) {
                        this.conflateAddFablic_.ParentBase.Deck.CardDragDroped( this.conflateAddFablic_ );

                        this.SetMode(DECK_MODE.DECK_MODE_EQUIP_CONFLATE);
                    }
                }
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_STOCK:
            // This is the equip counterpart of CONFLATE_LEAF_STOCK. The posting result is ignored
            // and the mode is kept.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckEquipSelect_g.Close();
                if(this.conflateAddFablic_ != null) {
                    this.conflateAddFablic_.posting(this.equipConflateFablicPost_, true);
                    // EquipConflateButton receives true only when equipConflateFablicPost_ holds
                    // at least one character.
                    this.deckBackButton_g.EquipConflateButton((this.equipConflateFablicPost_.PostCharacterList.Count > 0));
                }
            }
            break;
        // Confirm does nothing in the EQUIP_EVOLUTION mode itself.
        case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_EVOLUTION:
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_EVOLUTION_LEAF_STOCK:
            // This uses the one-card equip post pattern, targeting equipEvolutionFablicPost_. It
            // returns to EQUIP_EVOLUTION only if posting succeeds.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckEquipSelect_g.Close();
                if(this.conflateAddFablic_ != null) {
                    bool isSet = this.conflateAddFablic_.posting(this.equipEvolutionFablicPost_, true);
                    if(isSet == true) {
                        this.conflateAddFablic_.ParentBase.Deck.CardDragDroped( this.conflateAddFablic_ );

                        this.SetMode(DECK_MODE.DECK_MODE_EQUIP_EVOLUTION);
                    }
                }
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_CHARACTER_SALE_STOCK:
        case Deck2Back.DECK_MODE.DECK_MODE_CHARACTER_DELIVERY_STOCK:
            // The sale and delivery stock modes share this branch. It closes the stock panel and
            // passes saleFablic_ to deckSale_g.SetSaleCharacter. The mode does not change, and no
            // deck is notified.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckStockSelect_g.Close();
                if(this.saleFablic_ != null) {
                    this.deckSale_g.SetSaleCharacter(this.saleFablic_);
                }
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_TACTICS_SALE_STOCK:
        case Deck2Back.DECK_MODE.DECK_MODE_TACTICS_DELIVERY_STOCK:
            // The tactics sale and delivery modes close deckTacticsSelect_g and pass saleFablic_
            // to SetSaleTactics. They do not change the mode.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckTacticsSelect_g.Close();
                if(this.saleFablic_ != null) {
                    this.deckSale_g.SetSaleTactics(this.saleFablic_);
                }
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_SALE_STOCK:
        case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_DELIVERY_STOCK:
            // The equip sale and delivery modes close deckEquipSelect_g and pass saleFablic_ to
            // SetSaleEquip. They do not change the mode.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckEquipSelect_g.Close();
                if(this.saleFablic_ != null) {
                    this.deckSale_g.SetSaleEquip(this.saleFablic_);
                }
            }
            break;
        // Confirm does nothing in the STORAGE mode itself.
        case Deck2Back.DECK_MODE.DECK_MODE_STORAGE:
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_STORAGE_LEAF_ONE_STOCK:
            // This uses the one-card post pattern with storageAddFablic_ and storageFablicPost_ in
            // place of the conflate fields. It returns to STORAGE only if posting succeeds.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckStockSelect_g.Close();
                if(this.storageAddFablic_ != null) {
                    bool isSet = this.storageAddFablic_.posting(this.storageFablicPost_, true);
                    if(isSet == true) {
                        this.storageAddFablic_.ParentBase.Deck.CardDragDroped( this.storageAddFablic_ );

                        this.SetMode(DECK_MODE.DECK_MODE_STORAGE);
                    }
                }
            }
            break;
        case Deck2Back.DECK_MODE.DECK_MODE_STORAGE_LEAF_STOCK:
            // The posting result is ignored and the mode stays STORAGE_LEAF_STOCK. The enabled
            // state goes to deckBackButton_g.CharacterConflateButton, the same method the conflate
            // leaf uses, and is true when storageFablicPost_ holds at least one character.
            if(this.submode_ == DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK) {
                this.submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
                this.deckStockSelect_g.Close();
                if(this.storageAddFablic_ != null) {
                    this.storageAddFablic_.posting(this.storageFablicPost_, true);
                    this.deckBackButton_g.CharacterConflateButton((this.storageFablicPost_.PostCharacterList.Count > 0));
                }
            }
            break;
        }
    }
}
