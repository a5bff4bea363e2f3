/*
 * Holds the deck screen's mode enumerations and the button handlers for its synthesis, evolution,
 * reincarnation, skill, sale, delivery, look and storage sub-screens. Most handlers switch on the
 * current mode_ and either call SetMode to move between a base mode and its stock or leaf
 * selection modes, or forward the action to the component that draws that sub-screen. Root fablic
 * replacement is split in two: callRemoveOldItemFablic sets the change flags, and whichever of
 * callSetNewConflateFablic or callSetNewItemFablic runs next re-points the marked deck, stock and
 * sale references and clears those flags.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// デッキ画面
/// </summary>
public partial class Deck2Back : MonoBehaviour {

	/// <summary>
	/// Base modes are paired with LEAF_STOCK and LEAF_ONE_STOCK selection modes, and sale or
	/// delivery modes with a _STOCK selection step; the final member DECK_MODE_ is what
	/// CloseStorage passes to SetMode when leaving storage.
	/// </summary>
	public enum DECK_MODE {
		DECK_MODE_ATK,
		DECK_MODE_DEF,
		DECK_MODE_POL,
		DECK_MODE_QST,
		DECK_MODE_SG1,
		DECK_MODE_SG2,
		DECK_MODE_BW1,
		DECK_MODE_BW2,

		DECK_MODE_ATK_STOCK,
		DECK_MODE_DEF_STOCK,
		DECK_MODE_POL_STOCK,
		DECK_MODE_QST_STOCK,
		DECK_MODE_SG1_STOCK,
		DECK_MODE_SG2_STOCK,
		DECK_MODE_BW1_STOCK,
		DECK_MODE_BW2_STOCK,

		DECK_MODE_ATK_TACTICS_STOCK,
		DECK_MODE_DEF_TACTICS_STOCK,
		DECK_MODE_QST_TACTICS_STOCK,
		DECK_MODE_SG1_TACTICS_STOCK,
		DECK_MODE_SG2_TACTICS_STOCK,

		DECK_MODE_ATK_EQUIP_STOCK,
		DECK_MODE_DEF_EQUIP_STOCK,
		DECK_MODE_QST_EQUIP_STOCK,

		DECK_MODE_DIRECT_CHARACTER_STOCK,
		DECK_MODE_DIRECT_TACTICS_STOCK,
		DECK_MODE_DIRECT_EQUIP_STOCK,

		DECK_MODE_CONFLATE,
		DECK_MODE_CONFLATE_LEAF_ONE_STOCK,
		DECK_MODE_CONFLATE_LEAF_STOCK,

		DECK_MODE_EVOLUTION,
		DECK_MODE_EVOLUTION_LEAF_STOCK,

		DECK_MODE_REINCARNATION,
		DECK_MODE_REINCARNATION_LEAF_STOCK,

		DECK_MODE_SKILL,
		DECK_MODE_SKILL_LEAF_STOCK,

		DECK_MODE_ITEM,

		DECK_MODE_EQUIP_CONFLATE,
		DECK_MODE_EQUIP_CONFLATE_LEAF_ONE_STOCK,
		DECK_MODE_EQUIP_CONFLATE_LEAF_STOCK,

		DECK_MODE_EQUIP_EVOLUTION,
		DECK_MODE_EQUIP_EVOLUTION_LEAF_STOCK,

		DECK_MODE_CHARACTER_LOOK,
		DECK_MODE_CHARACTER_SALE_STOCK,
		DECK_MODE_CHARACTER_SALE,
		DECK_MODE_CHARACTER_DELIVERY_STOCK,
		DECK_MODE_CHARACTER_DELIVERY,

		DECK_MODE_TACTICS_LOOK,
		DECK_MODE_TACTICS_SALE_STOCK,
		DECK_MODE_TACTICS_SALE,
		DECK_MODE_TACTICS_DELIVERY_STOCK,
		DECK_MODE_TACTICS_DELIVERY,

		DECK_MODE_EQUIP_LOOK,
		DECK_MODE_EQUIP_SALE_STOCK,
		DECK_MODE_EQUIP_SALE,
		DECK_MODE_EQUIP_DELIVERY_STOCK,
		DECK_MODE_EQUIP_DELIVERY,

		DECK_MODE_STORAGE,
		DECK_MODE_STORAGE_LEAF_ONE_STOCK,
		DECK_MODE_STORAGE_LEAF_STOCK,

		DECK_MODE_
	};

	public enum DECK_SUB_MODE {
		DECK_SUB_MODE_NONE,
		DECK_SUB_MODE_SELECT_BASE,
		DECK_SUB_MODE_SELECT_STOCK,
		DECK_SUB_MODE_SELECT_LEAF,
		DECK_SUB_MODE_
	};

	public enum DECK_CONFLATE_MODE {
		DECK_CONFLATE_MODE_CHARACTER,
		DECK_CONFLATE_MODE_REINCARNATION,
		DECK_CONFLATE_MODE_EQUIPMENT,
		DECK_CONFLATE_MODE_,
	};

	public enum DECK_STOCK_MODE {
		DECK_STOCK_MODE_CHARACTER,
		DECK_STOCK_MODE_TACTICS,
		DECK_STOCK_MODE_EQUIP,
	};

	/// <summary>
	/// 品質UPコンフレート・ルートファブリック設定
	/// </summary>
	public void callSetNewConflateFablic(CharacterConflateFablic newRootFablic) {
		// Stored before dispatching so the flag-driven reassignments at the end of this method
		// pick up the new root.
		conflateRootFablic_ = newRootFablic;
		// Only the six listed modes forward the root to a sub-screen; in any other mode the root
		// is just stored.
		if (mode_ == DECK_MODE.DECK_MODE_CONFLATE) {
			// The cast requires ParentBase.Status to be a CharacterStatus, and the synthesis view
			// is the only receiver that is also given the status.
			CharacterStatus status = (CharacterStatus)newRootFablic.ParentBase.Status;
			deckConflate_g.SetRootFablic(newRootFablic,status);
		} else if (mode_ == DECK_MODE.DECK_MODE_EVOLUTION) {
			deckEvolution_g.SetRootFablic(newRootFablic);
		} else if (mode_ == DECK_MODE.DECK_MODE_REINCARNATION) {
			deckReincarnation_g.SetRootFablic(newRootFablic);
		} else if (mode_ == DECK_MODE.DECK_MODE_SKILL) {
			deckSkill_g.SetRootFablic(newRootFablic);
		} else if (mode_ == DECK_MODE.DECK_MODE_EQUIP_CONFLATE) {
			deckEquipConflate_g.SetRootFablic(newRootFablic);
		} else if (mode_ == DECK_MODE.DECK_MODE_EQUIP_EVOLUTION) {
			deckEquipEvolution_g.SetRootFablic(newRootFablic);
		}

		// These flags are set by callRemoveOldItemFablic and shared with callSetNewItemFablic, so
		// each marked reference is re-pointed once and then unmarked.
		if (changeDeckFablic_) {
			deckFablic_ = conflateRootFablic_;
			changeDeckFablic_ = false;
		}
		if (changeStockFablic_) {
			stockFablic_ = conflateRootFablic_;
			changeStockFablic_ = false;
		}
		if (changeSaleFablic_) {
			saleFablic_ = conflateRootFablic_;
			changeSaleFablic_ = false;
		}
	}

	public void SetConflatePost( CharacterConflatePost post, bool state ) {
		// Forwarded only for the tracked synthesis post or for null; calls for any other post are
		// ignored.
		if ( (post == conflateFablicPost_) || (post == null) ) {
			deckConflate_g.SetConflatePost( post, state );
		}
	}

	public void SetEquipConflatePost( CharacterConflatePost post, bool state ) {
		// Same filter as SetConflatePost, applied to the equipment synthesis post.
		if ( (post == equipConflateFablicPost_) || (post == null) ) {
			deckEquipConflate_g.SetConflatePost( post, state );
		}
	}

	/// <summary>
	/// 決定ボタン押下
	/// </summary>
	public void onConflateEnter() {
		// Only the two base synthesis modes run the synthesis; the leaf selection modes ignore the
		// Enter press.
		switch( mode_ ) {
		case DECK_MODE.DECK_MODE_CONFLATE:
			conflateDeck_.conflateFablicRun();
			break;
		case DECK_MODE.DECK_MODE_CONFLATE_LEAF_ONE_STOCK:
		case DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK:
			break;
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE:
			equipConflateDeck_.conflateFablicRun();
			break;
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_ONE_STOCK:
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_STOCK:
			break;
		}
	}

	/// <summary>
	/// Static, so it reads the static msgTable_. The dialog is created with a code, then its child
	/// SpriteText is overwritten with the table message formatted with maxCount; for example,
	/// maxCount 10 puts "10" into the message's format placeholder.
	/// </summary>
	public static void MessageWarningMaxCount( int maxCount ) {
		Hashtable data = new Hashtable();
		data.Add("DialogCode", "DECK_MSG_WARNING_MAXCOUNT_CONFLATE");

		GameObject messageWindow = ServiceLocator<WindowController>.Instance.createMessageWindow( MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c,
			                                                            data, true, false, true, null);
		messageWindow.GetComponentInChildren<SpriteText> ().Text = string.Format(msgTable_.getMessage ("DECK_MSG_WARNING_MAXCOUNT_CONFLATE"), maxCount);
	}

	/// <summary>
	/// 合成1回ボタン押下
	/// </summary>
	public void onConflateAddOne() {
		switch( mode_ ) {
		case DECK_MODE.DECK_MODE_CONFLATE:
			// Nothing happens until a root has been set through callSetNewConflateFablic.
			if (conflateRootFablic_ != null) {
				// Pending post and add selections are cleared before opening a single-pick leaf
				// selection.
				conflatePostFablic_ = null;
				conflateAddFablic_ = null;
				// A null list counts as having room. With MaxCount 10 and 10 characters already
				// posted, the warning is shown and the mode stays DECK_MODE_CONFLATE.
				if( ( conflateFablicPost_.PostCharacterList != null ) &&
					( conflateFablicPost_.PostCharacterList.Count >= conflateDeck_.MaxCount ) ) {
					MessageWarningMaxCount( conflateDeck_.MaxCount );
					return;
				}
				SetMode (DECK_MODE.DECK_MODE_CONFLATE_LEAF_ONE_STOCK);
			}
			break;
		case DECK_MODE.DECK_MODE_CONFLATE_LEAF_ONE_STOCK:
			break;
		case DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK:
			break;
		}
	}
		
	/// <summary>
	/// Unlike onConflateAddOne, this checks neither the root nor the count; it is blocked only
	/// while the synthesis effect is playing.
	/// </summary>
	public void onConflateAdd() {
		switch( mode_ ) {
		case DECK_MODE.DECK_MODE_CONFLATE:
			if( ! conflateDeck_.IsConflateEffect ) {
				SetMode (DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK);
			}
			break;
		case DECK_MODE.DECK_MODE_CONFLATE_LEAF_ONE_STOCK:
			break;
		case DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK:
			break;
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE:
			if (! equipConflateDeck_.IsConflateEffect) {
				SetMode (DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_STOCK);
			}
			break;
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_ONE_STOCK:
			break;
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_STOCK:
			break;
		}
	}
		
	public void onClearButton() {
		// The sound plays in every mode, including those whose case does nothing.
		ServiceLocator<SoundPlayer>.Instance.sePlay("se053");

		switch( mode_ ) {
		case DECK_MODE.DECK_MODE_CONFLATE:
			break;
		case DECK_MODE.DECK_MODE_CONFLATE_LEAF_ONE_STOCK:
			break;
		case DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK:
			// Only the leaf stock modes clear their post, and the synthesis button's enabled state
			// is recomputed from the list count after clearing.
			conflateFablicPost_.ClearPostFablic();
			deckBackButton_g.CharacterConflateButton( (conflateFablicPost_.PostCharacterList.Count > 0) );
			break;
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE:
			break;
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_ONE_STOCK:
			break;
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_STOCK:
			equipConflateFablicPost_.ClearPostFablic();
			deckBackButton_g.EquipConflateButton((equipConflateFablicPost_.PostCharacterList.Count > 0) );
			break;

		case DECK_MODE.DECK_MODE_CHARACTER_LOOK:
			break;
		case DECK_MODE.DECK_MODE_CHARACTER_SALE_STOCK:
			// Sale and delivery stock modes cancel through the same deckSale_g method for each
			// item kind.
			deckSale_g.CancelSaleCharacter();
			break;
		case DECK_MODE.DECK_MODE_CHARACTER_SALE:
			break;
		case DECK_MODE.DECK_MODE_CHARACTER_DELIVERY_STOCK:
			deckSale_g.CancelSaleCharacter();
			break;
		case DECK_MODE.DECK_MODE_CHARACTER_DELIVERY:
			break;

		case DECK_MODE.DECK_MODE_TACTICS_LOOK:
			break;
		case DECK_MODE.DECK_MODE_TACTICS_SALE_STOCK:
			deckSale_g.CancelSaleTactics();
			break;
		case DECK_MODE.DECK_MODE_TACTICS_SALE:
			break;
		case DECK_MODE.DECK_MODE_TACTICS_DELIVERY_STOCK:
			deckSale_g.CancelSaleTactics();
			break;
		case DECK_MODE.DECK_MODE_TACTICS_DELIVERY:
			break;
		case DECK_MODE.DECK_MODE_EQUIP_LOOK:
			break;
		case DECK_MODE.DECK_MODE_EQUIP_SALE_STOCK:
			deckSale_g.CancelSaleEquip();
			break;
		case DECK_MODE.DECK_MODE_EQUIP_SALE:
			break;
		case DECK_MODE.DECK_MODE_EQUIP_DELIVERY_STOCK:
			deckSale_g.CancelSaleEquip();
			break;
		case DECK_MODE.DECK_MODE_EQUIP_DELIVERY:
			break;
		case DECK_MODE.DECK_MODE_STORAGE:
			break;
		case DECK_MODE.DECK_MODE_STORAGE_LEAF_ONE_STOCK:
			break;
		case DECK_MODE.DECK_MODE_STORAGE_LEAF_STOCK:
			storageFablicPost_.ClearPostFablic();
			// Storage reuses the character synthesis button to reflect whether any characters
			// remain posted.
			deckBackButton_g.CharacterConflateButton((storageFablicPost_.PostCharacterList.Count > 0));
			break;
		}
	}

	public void onDecisionButton() {
		// Selection steps advance to their confirm mode: CHARACTER_SALE_STOCK goes to
		// CHARACTER_SALE, and CONFLATE_LEAF_STOCK returns to CONFLATE.
		ServiceLocator<SoundPlayer>.Instance.sePlay("se079"); // 決定

		switch( mode_ ) {
		case DECK_MODE.DECK_MODE_CONFLATE:
			break;
		case DECK_MODE.DECK_MODE_CONFLATE_LEAF_ONE_STOCK:
			break;
		case DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK:
			SetMode (DECK_MODE.DECK_MODE_CONFLATE);
			break;
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE:
			break;
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_ONE_STOCK:
			break;
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_STOCK:
			SetMode (DECK_MODE.DECK_MODE_EQUIP_CONFLATE);
			break;

		case DECK_MODE.DECK_MODE_CHARACTER_LOOK:
			break;
		case DECK_MODE.DECK_MODE_CHARACTER_SALE_STOCK:
			SetMode (DECK_MODE.DECK_MODE_CHARACTER_SALE);
			break;
		case DECK_MODE.DECK_MODE_CHARACTER_SALE:
			break;
		case DECK_MODE.DECK_MODE_CHARACTER_DELIVERY_STOCK:
			SetMode (DECK_MODE.DECK_MODE_CHARACTER_DELIVERY);
			break;
		case DECK_MODE.DECK_MODE_CHARACTER_DELIVERY:
			break;

		case DECK_MODE.DECK_MODE_TACTICS_LOOK:
			break;
		case DECK_MODE.DECK_MODE_TACTICS_SALE_STOCK:
			SetMode (DECK_MODE.DECK_MODE_TACTICS_SALE);
			break;
		case DECK_MODE.DECK_MODE_TACTICS_SALE:
			break;
		case DECK_MODE.DECK_MODE_TACTICS_DELIVERY_STOCK:
			SetMode (DECK_MODE.DECK_MODE_TACTICS_DELIVERY);
			break;
		case DECK_MODE.DECK_MODE_TACTICS_DELIVERY:
			break;

		case DECK_MODE.DECK_MODE_EQUIP_LOOK:
			break;
		case DECK_MODE.DECK_MODE_EQUIP_SALE_STOCK:
			SetMode (DECK_MODE.DECK_MODE_EQUIP_SALE);
			break;
		case DECK_MODE.DECK_MODE_EQUIP_SALE:
			break;
		case DECK_MODE.DECK_MODE_EQUIP_DELIVERY_STOCK:
			SetMode (DECK_MODE.DECK_MODE_EQUIP_DELIVERY);
			break;
		case DECK_MODE.DECK_MODE_EQUIP_DELIVERY:
			break;
		case DECK_MODE.DECK_MODE_STORAGE:
			break;
		case DECK_MODE.DECK_MODE_STORAGE_LEAF_ONE_STOCK:
			break;
		case DECK_MODE.DECK_MODE_STORAGE_LEAF_STOCK:
			SetMode(DECK_MODE.DECK_MODE_STORAGE);
			break;
		}
	}

	/// <summary>
	/// Each leaf selection opens only while its post list is empty; once one entry is posted,
	/// further presses are ignored.
	/// </summary>
	public void onEvolutionLeafSelect() {
		switch( mode_ ) {
		case DECK_MODE.DECK_MODE_EVOLUTION:
			if( evolutionFablicPost_.PostCharacterList.Count == 0 )     SetMode (DECK_MODE.DECK_MODE_EVOLUTION_LEAF_STOCK);
			break;
		case DECK_MODE.DECK_MODE_EVOLUTION_LEAF_STOCK:
			break;
		case DECK_MODE.DECK_MODE_REINCARNATION:
			if( reincarnationFablicPost_.PostCharacterList.Count == 0 )     SetMode (DECK_MODE.DECK_MODE_REINCARNATION_LEAF_STOCK);
			break;
		case DECK_MODE.DECK_MODE_REINCARNATION_LEAF_STOCK:
			break;
		case DECK_MODE.DECK_MODE_EQUIP_EVOLUTION:
			if( equipEvolutionFablicPost_.PostCharacterList.Count == 0 )     SetMode (DECK_MODE.DECK_MODE_EQUIP_EVOLUTION_LEAF_STOCK);
			break;
		case DECK_MODE.DECK_MODE_EQUIP_EVOLUTION_LEAF_STOCK:
			break;
		}
	}

	/// <summary>
	/// Same empty-list rule as onEvolutionLeafSelect, for the skill post.
	/// </summary>
	public void onSkillLeafSelect() {
		switch( mode_ ) {
		case DECK_MODE.DECK_MODE_SKILL:
			if( skillFablicPost_.PostCharacterList.Count == 0 )     SetMode (DECK_MODE.DECK_MODE_SKILL_LEAF_STOCK);
			break;
		case DECK_MODE.DECK_MODE_SKILL_LEAF_STOCK:
			break;
		}
	}

	/// <summary>
	/// Reference equality marks every one of the three references that shares the current
	/// itemFablic_; if deckFablic_ and stockFablic_ both point to it, both flags are set. When
	/// itemFablic_ is already null, any reference that is also null gets marked.
	/// </summary>
	public void callRemoveOldItemFablic () {
		if (itemFablic_ == deckFablic_) {
			changeDeckFablic_ = true;
		}
		if (itemFablic_ == stockFablic_) {
			changeStockFablic_ = true;
		}
		if (itemFablic_ == saleFablic_) {
			changeSaleFablic_ = true;
		}
		itemFablic_ = null;
	}

	/// <summary>
	/// Completes the swap begun by callRemoveOldItemFablic, moving each marked reference to the new
	/// item fablic.
	/// </summary>
	public void callSetNewItemFablic(CharacterConflateFablic newRootFablic) {
		itemFablic_ = newRootFablic;
		if (changeDeckFablic_) {
			deckFablic_ = itemFablic_;
			changeDeckFablic_ = false;
		}
		if (changeStockFablic_) {
			stockFablic_ = itemFablic_;
			changeStockFablic_ = false;
		}
		if (changeSaleFablic_) {
			saleFablic_ = itemFablic_;
			changeSaleFablic_ = false;
		}
	}

	public void SetLookCharacter() {
		// Unlike onSaleCharacterLook, this leaves equipButton_ unchanged.
		deck_g.characterButton_.Value = true;
		deck_g.tacticsButton_.Value = false;
		deck_g.changeCharacterFromButton ();
	}

	public void SetSale() {
		deckSale_g.Open ();
	}

	public void SetSalePost( bool state ) {
		deckSale_g.SetSalePost (state);
	}

	public void onSaleCharacterLook() {
		// Switching is taken only from the other two look modes; pressing the tab of the current
		// look mode does nothing. The three toggles are set exclusively and the list view
		// refreshed before the mode changes.
		switch( mode_ ) {
		case DECK_MODE.DECK_MODE_TACTICS_LOOK:
		case DECK_MODE.DECK_MODE_EQUIP_LOOK:
			deck_g.characterButton_.Value = true;
			deck_g.tacticsButton_.Value = false;
			deck_g.equipButton_.Value = false;
			deck_g.changeCharacterFromButton ();
			SetMode (DECK_MODE.DECK_MODE_CHARACTER_LOOK);
			break;
		}
	}

	public void onSaleTacticsLook() {
		// Same exclusive-toggle pattern, switching the look view to tactics.
		switch( mode_ ) {
		case DECK_MODE.DECK_MODE_CHARACTER_LOOK:
		case DECK_MODE.DECK_MODE_EQUIP_LOOK:
			deck_g.characterButton_.Value = false;
			deck_g.tacticsButton_.Value = true;
			deck_g.equipButton_.Value = false;
			deck_g.changeTacticsFromButton ();
			SetMode (DECK_MODE.DECK_MODE_TACTICS_LOOK);
			break;
		}
	}

	public void onSaleEquipLook() {
		// Same exclusive-toggle pattern, switching the look view to equipment.
		switch( mode_ ) {
		case DECK_MODE.DECK_MODE_CHARACTER_LOOK:
		case DECK_MODE.DECK_MODE_TACTICS_LOOK:
			deck_g.characterButton_.Value = false;
			deck_g.tacticsButton_.Value = false;
			deck_g.equipButton_.Value = true;
			deck_g.changeEquipmentFromButton ();
			SetMode (DECK_MODE.DECK_MODE_EQUIP_LOOK);
			break;
		}
	}

	public void SetStoragePost(CharacterConflatePost post, bool state) {
		// Unlike SetConflatePost, a null post is not forwarded here.
		if (post == storageFablicPost_) {
			deckStorage_g.SetStoragePost(post, state);
		}
	}

    public void onTabStorageButton() {
		deckMode_g.changeDeckStorage ();
    }

    public void SetStorage() {
		// Sets the storage mode first, then initialises the storage view and closes the select
		// window before switching it to storage selection; CloseStorage undoes these in the same
		// order.
		SetMode(DECK_MODE.DECK_MODE_STORAGE);
        deckStorage_g.initCharacterMode();
        deckSelect_g.Close();
		deckSelect_g.SetSelectMode (Deck2SelectWindow.SELECT_MODE.SELECT_MODE_STORAGE);
    }
    
    public void CloseStorage() {
		SetMode(DECK_MODE.DECK_MODE_);
        deckStorage_g.closeStorage();
        deckSelect_g.Open();
		deckSelect_g.ResetSelectMode();
    }

	/// <summary>
	/// 決定ボタン押下
	/// </summary>
	public void onStorageEnter() {
		// Only the base storage mode moves characters; the leaf selection modes ignore Enter.
		switch (mode_) {
		case DECK_MODE.DECK_MODE_STORAGE:
			storageDeck_.moveCharacters();
			break;
		case DECK_MODE.DECK_MODE_STORAGE_LEAF_ONE_STOCK:
		case DECK_MODE.DECK_MODE_STORAGE_LEAF_STOCK:
			break;
		}
	}

	public void onStorageAddOne() {
		switch (mode_) {
		case DECK_MODE.DECK_MODE_STORAGE:
			storageAddFablic_ = null;
			// The storage limit is conflateDeck_.MaxCount, and reaching it returns with no
			// warning, unlike the synthesis path.
			if ((storageFablicPost_.PostCharacterList != null) &&
				(storageFablicPost_.PostCharacterList.Count >= conflateDeck_.MaxCount)) {
				return;
			}
			SetMode(DECK_MODE.DECK_MODE_STORAGE_LEAF_ONE_STOCK);
			break;
		case DECK_MODE.DECK_MODE_STORAGE_LEAF_ONE_STOCK:
		    break;
		case DECK_MODE.DECK_MODE_STORAGE_LEAF_STOCK:
		    break;
		}
	}

	public void onStorageAdd() {
        // The sound plays before the mode check, so it is heard even when the press changes
        // nothing.
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		switch (mode_) {
		case DECK_MODE.DECK_MODE_STORAGE:
			SetMode(DECK_MODE.DECK_MODE_STORAGE_LEAF_STOCK);
			break;
		case DECK_MODE.DECK_MODE_STORAGE_LEAF_ONE_STOCK:
			break;
		case DECK_MODE.DECK_MODE_STORAGE_LEAF_STOCK:
			break;
		}
	}
}
