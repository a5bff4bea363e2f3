/*
 * Drives the deck screen's action buttons and detail popups. The conflate, evolution,
 * reincarnation, skill and item launchers share one sequence. Each takes the selected card from a
 * select panel into a shared field and calls ClickCardFablic on the card's own deck. If the
 * matching preview button is then enabled, it saves mode_, submode_ and the panel's ModeFlag,
 * clears submode_, closes the panel and calls SetMode. The three character detail handlers share
 * one guard and one sound, then pick which stored card to show from mode_ and submode_.
 */
using UnityEngine;

public partial class Deck2Back : MonoBehaviour
{
	/// <summary>
	/// Acts only while a base or stock selection is open, so a second call after a successful
	/// switch does nothing, because submode_ is then NONE. Character mode reads deckStockSelect_g
	/// and checks deckPreviewCharacter_g. Equipment mode reads deckEquipSelect_g and checks
	/// deckPreviewEquip_g. Any other conflateMode value, including reincarnation, does nothing
	/// here.
	/// </summary>
	public void onConflate(Deck2Back.DECK_CONFLATE_MODE conflateMode)
	{
		if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE || this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
		{
			if (conflateMode == Deck2Back.DECK_CONFLATE_MODE.DECK_CONFLATE_MODE_CHARACTER)
			{
				// The root is overwritten and the post and add slots cleared before the null
				// check. A call with nothing selected still wipes any earlier conflate selection,
				// leaving all three fields null.
				this.conflateRootFablic_ = this.deckStockSelect_g.GetSelectFablic();
				this.conflatePostFablic_ = null;
				this.conflateAddFablic_ = null;
				if (this.conflateRootFablic_ != null)
				{
					// The click goes through the deck that owns the card (ParentBase.Deck), not a
					// fixed deck. The button check below runs after this call, so it reads the
					// button as it stands once the click has been handled.
					this.conflateRootFablic_.ParentBase.Deck.ClickCardFablic(this.conflateRootFablic_);
					// Switching needs the conflate button to be both active and NORMAL. In any
					// other case the root stays set and the click has happened, but mode_,
					// submode_ and the panel stay as they were.
					if (this.deckPreviewCharacter_g.conflate_.active && this.deckPreviewCharacter_g.conflate_.controlState == UIButton.CONTROL_STATE.NORMAL)
					{
						// The three old* fields record where the screen was, so the state can be
						// put back later. ModeFlag is read from the panel before Close() is called
						// on it.
						this.oldMode_ = this.mode_;
						this.oldSubMode_ = this.submode_;
						this.oldModeFlag_ = this.deckStockSelect_g.ModeFlag;
						// Setting submode_ to NONE before the switch makes the
						// SELECT_BASE/SELECT_STOCK guard in this file's launchers fail until a
						// selection sub-mode is set again.
						this.submode_ = Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_NONE;
						this.deckStockSelect_g.Close();
						this.deckMode_g.changeDeckConflate();
						this.SetMode(Deck2Back.DECK_MODE.DECK_MODE_CONFLATE);
						// The mask is turned on only after SetMode has moved the screen into
						// DECK_MODE_CONFLATE.
						this.deckConflate_g.MaskOn();
					}
				}
			}
			else if (conflateMode == Deck2Back.DECK_CONFLATE_MODE.DECK_CONFLATE_MODE_EQUIPMENT)
			{
				// Mirrors the character branch with the equipment panel, the equipment preview's
				// conflate button, changeDeckEquipConflate, DECK_MODE_EQUIP_CONFLATE and the
				// equipment conflate mask.
				this.conflateRootFablic_ = this.deckEquipSelect_g.GetSelectFablic();
				this.conflatePostFablic_ = null;
				this.conflateAddFablic_ = null;
				if (this.conflateRootFablic_ != null)
				{
					this.conflateRootFablic_.ParentBase.Deck.ClickCardFablic(this.conflateRootFablic_);
					if (this.deckPreviewEquip_g.conflate_.active && this.deckPreviewEquip_g.conflate_.controlState == UIButton.CONTROL_STATE.NORMAL)
					{
						this.oldMode_ = this.mode_;
						this.oldSubMode_ = this.submode_;
						this.oldModeFlag_ = this.deckEquipSelect_g.ModeFlag;
						this.submode_ = Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_NONE;
						this.deckEquipSelect_g.Close();
						this.deckMode_g.changeDeckEquipConflate();
						this.SetMode(Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE);
						this.deckEquipConflate_g.MaskOn();
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs the same launch sequence for reincarnation with no sub-mode guard and no deckMode_g
	/// call. It reports the outcome to the caller: true only when the reincarnation button was
	/// active and NORMAL and the mode was switched. It returns false when nothing is selected or
	/// the button is not ready.
	/// </summary>
	public bool SetReincarnation()
	{
		// As in onConflate, the root is taken from the character stock panel and the post and add
		// slots are cleared, even when the selection turns out to be null.
		this.conflateRootFablic_ = this.deckStockSelect_g.GetSelectFablic();
		this.conflatePostFablic_ = null;
		this.conflateAddFablic_ = null;
		if (this.conflateRootFablic_ != null)
		{
			this.conflateRootFablic_.ParentBase.Deck.ClickCardFablic(this.conflateRootFablic_);
			if (this.deckPreviewCharacter_g.reincarnation_.active && this.deckPreviewCharacter_g.reincarnation_.controlState == UIButton.CONTROL_STATE.NORMAL)
			{
				this.oldMode_ = this.mode_;
				this.oldSubMode_ = this.submode_;
				this.oldModeFlag_ = this.deckStockSelect_g.ModeFlag;
				this.submode_ = Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_NONE;
				this.deckStockSelect_g.Close();
				// No mask is turned on here, unlike the conflate and item paths.
				this.SetMode(Deck2Back.DECK_MODE.DECK_MODE_REINCARNATION);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Character and equipment evolution follow the launch sequence. The reincarnation value only
	/// calls changeDeckReincar and touches no field, mode or panel. Nothing happens unless a base
	/// or stock selection is open.
	/// </summary>
	public void onEvolution(Deck2Back.DECK_CONFLATE_MODE conflateMode)
	{
		if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE || this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
		{
			if (conflateMode == Deck2Back.DECK_CONFLATE_MODE.DECK_CONFLATE_MODE_CHARACTER)
			{
				this.conflateRootFablic_ = this.deckStockSelect_g.GetSelectFablic();
				this.conflatePostFablic_ = null;
				this.conflateAddFablic_ = null;
				if (this.conflateRootFablic_ != null)
				{
					this.conflateRootFablic_.ParentBase.Deck.ClickCardFablic(this.conflateRootFablic_);
					// Character evolution needs the evolution button active and exactly NORMAL.
					if (this.deckPreviewCharacter_g.evolution_.active && this.deckPreviewCharacter_g.evolution_.controlState == UIButton.CONTROL_STATE.NORMAL)
					{
						this.oldMode_ = this.mode_;
						this.oldSubMode_ = this.submode_;
						this.oldModeFlag_ = this.deckStockSelect_g.ModeFlag;
						this.submode_ = Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_NONE;
						this.deckStockSelect_g.Close();
						// The deck is switched to its evolution layout before SetMode, and no mask
						// is turned on afterward.
						this.deckMode_g.changeDeckConflateEvo();
						this.SetMode(Deck2Back.DECK_MODE.DECK_MODE_EVOLUTION);
					}
				}
			}
			else if (conflateMode == Deck2Back.DECK_CONFLATE_MODE.DECK_CONFLATE_MODE_REINCARNATION)
			{
				// No card is read, no state is saved and SetMode is not called. mode_ and submode_
				// stay unchanged and the stock panel stays open.
				this.deckMode_g.changeDeckReincar();
			}
			else if (conflateMode == Deck2Back.DECK_CONFLATE_MODE.DECK_CONFLATE_MODE_EQUIPMENT)
			{
				this.conflateRootFablic_ = this.deckEquipSelect_g.GetSelectFablic();
				this.conflatePostFablic_ = null;
				this.conflateAddFablic_ = null;
				if (this.conflateRootFablic_ != null)
				{
					this.conflateRootFablic_.ParentBase.Deck.ClickCardFablic(this.conflateRootFablic_);
					// This check is looser than the character one: any control state except
					// DISABLED passes, so a button in a state other than NORMAL still launches
					// equipment evolution.
					if (this.deckPreviewEquip_g.evolution_.active && this.deckPreviewEquip_g.evolution_.controlState != UIButton.CONTROL_STATE.DISABLED)
					{
						this.oldMode_ = this.mode_;
						this.oldSubMode_ = this.submode_;
						this.oldModeFlag_ = this.deckEquipSelect_g.ModeFlag;
						this.submode_ = Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_NONE;
						this.deckEquipSelect_g.Close();
						this.deckMode_g.changeDeckEquipEvo();
						this.SetMode(Deck2Back.DECK_MODE.DECK_MODE_EQUIP_EVOLUTION);
					}
				}
			}
		}
	}

	/// <summary>
	/// Character-only launcher for skill accession. It reads from the stock panel, needs the
	/// skillAccession button active and NORMAL, and switches to DECK_MODE_SKILL with no mask.
	/// </summary>
	public void onSkillAccession()
	{
		if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE || this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
		{
			this.conflateRootFablic_ = this.deckStockSelect_g.GetSelectFablic();
			this.conflatePostFablic_ = null;
			this.conflateAddFablic_ = null;
			if (this.conflateRootFablic_ != null)
			{
				this.conflateRootFablic_.ParentBase.Deck.ClickCardFablic(this.conflateRootFablic_);
				if (this.deckPreviewCharacter_g.skillAccession_.active && this.deckPreviewCharacter_g.skillAccession_.controlState == UIButton.CONTROL_STATE.NORMAL)
				{
					this.oldMode_ = this.mode_;
					this.oldSubMode_ = this.submode_;
					this.oldModeFlag_ = this.deckStockSelect_g.ModeFlag;
					this.submode_ = Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_NONE;
					this.deckStockSelect_g.Close();
					this.deckMode_g.changeDeckConflateSkill();
					this.SetMode(Deck2Back.DECK_MODE.DECK_MODE_SKILL);
				}
			}
		}
	}

	/// <summary>
	/// Stores the selection in itemFablic_ instead of the conflate fields, so any conflate root,
	/// post or add card set earlier is left as it was. On success it switches to DECK_MODE_ITEM and
	/// turns on the item mask.
	/// </summary>
	public void onItem()
	{
		if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE || this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
		{
			this.itemFablic_ = this.deckStockSelect_g.GetSelectFablic();
			if (this.itemFablic_ != null)
			{
				this.itemFablic_.ParentBase.Deck.ClickCardFablic(this.itemFablic_);
				// The switch needs the preview's item button to be active and NORMAL. Otherwise
				// the item card stays recorded and the clicked state stays, with no mode change.
				if (this.deckPreviewCharacter_g.item_.active && this.deckPreviewCharacter_g.item_.controlState == UIButton.CONTROL_STATE.NORMAL)
				{
					this.oldMode_ = this.mode_;
					this.oldSubMode_ = this.submode_;
					this.oldModeFlag_ = this.deckStockSelect_g.ModeFlag;
					this.submode_ = Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_NONE;
					this.deckStockSelect_g.Close();
					this.deckMode_g.changeDeckConflateItem();
					this.SetMode(Deck2Back.DECK_MODE.DECK_MODE_ITEM);
					this.deckItem_g.MaskOn();
				}
			}
		}
	}

	/// <summary>
	/// Opens the skill detail for one skill of the card that fits the current screen. The early
	/// return keeps more than one of the skill, stock-detail or reincarnation popups from opening
	/// at once. If any is open, no sound plays.
	/// </summary>
	public void onDetailSkill(int skillNo)
	{
		if (this.deckSkillDetail_g.IsOpen() || this.deckStockDetail_g.IsOpen() || this.deckReincarInfo_g.IsOpen())
		{
			return;
		}
		// The sound plays before the mode is checked, so it also plays in modes where no popup
		// opens, such as DECK_MODE_EVOLUTION or any mode not listed.
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		switch (this.mode_)
		{
		// In the plain deck modes only a card picked in the deck (SELECT_BASE) can be shown, and
		// it is read from deckFablic_.
		case Deck2Back.DECK_MODE.DECK_MODE_ATK:
		case Deck2Back.DECK_MODE.DECK_MODE_DEF:
		case Deck2Back.DECK_MODE.DECK_MODE_POL:
		case Deck2Back.DECK_MODE.DECK_MODE_QST:
		case Deck2Back.DECK_MODE.DECK_MODE_SG1:
		case Deck2Back.DECK_MODE.DECK_MODE_SG2:
		case Deck2Back.DECK_MODE.DECK_MODE_BW1:
		case Deck2Back.DECK_MODE.DECK_MODE_BW2:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE)
			{
				this.deckSkillDetail_g.Open(this.deckFablic_, skillNo);
			}
			break;
		// The stock modes show either side: deckFablic_ for SELECT_BASE or stockFablic_ for
		// SELECT_STOCK. For example, DECK_MODE_ATK_STOCK with SELECT_STOCK opens stockFablic_.
		case Deck2Back.DECK_MODE.DECK_MODE_ATK_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_DEF_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_POL_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_QST_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_SG1_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_SG2_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_BW1_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_BW2_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE)
			{
				this.deckSkillDetail_g.Open(this.deckFablic_, skillNo);
			}
			else if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckSkillDetail_g.Open(this.stockFablic_, skillNo);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_DIRECT_CHARACTER_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckSkillDetail_g.Open(this.stockFablic_, skillNo);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_DIRECT_EQUIP_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
			}
			break;
		// On the conflate screen the card being added is shown only while a leaf is being picked
		// (SELECT_LEAF). It comes from conflatePostFablic_.
		case Deck2Back.DECK_MODE.DECK_MODE_CONFLATE:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_LEAF)
			{
				this.deckSkillDetail_g.Open(this.conflatePostFablic_, skillNo);
			}
			break;
		// When picking conflate material from stock, the card shown is the add candidate in
		// conflateAddFablic_.
		case Deck2Back.DECK_MODE.DECK_MODE_CONFLATE_LEAF_ONE_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckSkillDetail_g.Open(this.conflateAddFablic_, skillNo);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_EVOLUTION:
			break;
		// The evolution, reincarnation and skill stock screens below all reuse conflateAddFablic_
		// as the card to show.
		case Deck2Back.DECK_MODE.DECK_MODE_EVOLUTION_LEAF_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckSkillDetail_g.Open(this.conflateAddFablic_, skillNo);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_REINCARNATION:
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_REINCARNATION_LEAF_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckSkillDetail_g.Open(this.conflateAddFablic_, skillNo);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_SKILL:
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_SKILL_LEAF_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckSkillDetail_g.Open(this.conflateAddFablic_, skillNo);
			}
			break;
		// Viewing, sale and delivery lists share saleFablic_ as the card shown.
		case Deck2Back.DECK_MODE.DECK_MODE_CHARACTER_LOOK:
		case Deck2Back.DECK_MODE.DECK_MODE_CHARACTER_SALE_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_CHARACTER_DELIVERY_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckSkillDetail_g.Open(this.saleFablic_, skillNo);
			}
			break;
		// Storage screens follow the conflate pattern with their own fields: storagePostFablic_
		// while picking a leaf, storageAddFablic_ while picking from stock.
		case Deck2Back.DECK_MODE.DECK_MODE_STORAGE:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_LEAF)
			{
				this.deckSkillDetail_g.Open(this.storagePostFablic_, skillNo);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_STORAGE_LEAF_ONE_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_STORAGE_LEAF_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckSkillDetail_g.Open(this.storageAddFablic_, skillNo);
			}
			break;
		}
	}

	/// <summary>
	/// Uses the same guard, sound and mode/sub-mode routing as onDetailSkill. It opens the
	/// reincarnation info popup for the chosen card, which takes no skill number.
	/// </summary>
	public void onReincarSkill()
	{
		if (this.deckSkillDetail_g.IsOpen() || this.deckStockDetail_g.IsOpen() || this.deckReincarInfo_g.IsOpen())
		{
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		switch (this.mode_)
		{
		case Deck2Back.DECK_MODE.DECK_MODE_ATK:
		case Deck2Back.DECK_MODE.DECK_MODE_DEF:
		case Deck2Back.DECK_MODE.DECK_MODE_POL:
		case Deck2Back.DECK_MODE.DECK_MODE_QST:
		case Deck2Back.DECK_MODE.DECK_MODE_SG1:
		case Deck2Back.DECK_MODE.DECK_MODE_SG2:
		case Deck2Back.DECK_MODE.DECK_MODE_BW1:
		case Deck2Back.DECK_MODE.DECK_MODE_BW2:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE)
			{
				this.deckReincarInfo_g.Open(this.deckFablic_);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_ATK_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_DEF_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_POL_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_QST_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_SG1_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_SG2_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_BW1_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_BW2_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE)
			{
				// Same base-or-stock split as the skill detail: SELECT_BASE shows deckFablic_,
				// SELECT_STOCK shows stockFablic_.
				this.deckReincarInfo_g.Open(this.deckFablic_);
			}
			else if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckReincarInfo_g.Open(this.stockFablic_);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_DIRECT_CHARACTER_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckReincarInfo_g.Open(this.stockFablic_);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_DIRECT_EQUIP_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_CONFLATE:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_LEAF)
			{
				// Uses conflatePostFablic_ only in SELECT_LEAF. In other sub-modes of
				// DECK_MODE_CONFLATE only the sound plays.
				this.deckReincarInfo_g.Open(this.conflatePostFablic_);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_CONFLATE_LEAF_ONE_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckReincarInfo_g.Open(this.conflateAddFablic_);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_EVOLUTION:
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_EVOLUTION_LEAF_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckReincarInfo_g.Open(this.conflateAddFablic_);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_REINCARNATION:
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_REINCARNATION_LEAF_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckReincarInfo_g.Open(this.conflateAddFablic_);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_SKILL:
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_SKILL_LEAF_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckReincarInfo_g.Open(this.conflateAddFablic_);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_CHARACTER_LOOK:
		case Deck2Back.DECK_MODE.DECK_MODE_CHARACTER_SALE_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_CHARACTER_DELIVERY_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckReincarInfo_g.Open(this.saleFablic_);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_STORAGE:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_LEAF)
			{
				this.deckReincarInfo_g.Open(this.storagePostFablic_);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_STORAGE_LEAF_ONE_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_STORAGE_LEAF_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckReincarInfo_g.Open(this.storageAddFablic_);
			}
			break;
		}
	}

	/// <summary>
	/// Opens the full character detail with the same guard, sound and card routing as
	/// onDetailSkill, always passing 0 as the second argument. Unlike the two handlers above,
	/// DECK_MODE_DIRECT_EQUIP_STOCK has no case here, so it falls through with only the sound.
	/// </summary>
	public void onDetailCharacter()
	{
		if (this.deckSkillDetail_g.IsOpen() || this.deckStockDetail_g.IsOpen() || this.deckReincarInfo_g.IsOpen())
		{
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		switch (this.mode_)
		{
		case Deck2Back.DECK_MODE.DECK_MODE_ATK:
		case Deck2Back.DECK_MODE.DECK_MODE_DEF:
		case Deck2Back.DECK_MODE.DECK_MODE_POL:
		case Deck2Back.DECK_MODE.DECK_MODE_QST:
		case Deck2Back.DECK_MODE.DECK_MODE_SG1:
		case Deck2Back.DECK_MODE.DECK_MODE_SG2:
		case Deck2Back.DECK_MODE.DECK_MODE_BW1:
		case Deck2Back.DECK_MODE.DECK_MODE_BW2:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE)
			{
				this.deckStockDetail_g.Open(this.deckFablic_, 0);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_ATK_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_DEF_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_POL_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_QST_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_SG1_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_SG2_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_BW1_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_BW2_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE)
			{
				this.deckStockDetail_g.Open(this.deckFablic_, 0);
			}
			else if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckStockDetail_g.Open(this.stockFablic_, 0);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_DIRECT_CHARACTER_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckStockDetail_g.Open(this.stockFablic_, 0);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_CONFLATE:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_LEAF)
			{
				// As in the other detail handlers, the conflate screen shows the card being added
				// only while a leaf is being picked.
				this.deckStockDetail_g.Open(this.conflatePostFablic_, 0);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_CONFLATE_LEAF_ONE_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckStockDetail_g.Open(this.conflateAddFablic_, 0);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_EVOLUTION:
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_EVOLUTION_LEAF_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckStockDetail_g.Open(this.conflateAddFablic_, 0);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_REINCARNATION:
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_REINCARNATION_LEAF_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckStockDetail_g.Open(this.conflateAddFablic_, 0);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_SKILL:
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_SKILL_LEAF_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckStockDetail_g.Open(this.conflateAddFablic_, 0);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_CHARACTER_LOOK:
		case Deck2Back.DECK_MODE.DECK_MODE_CHARACTER_SALE_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_CHARACTER_DELIVERY_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				// saleFablic_ is shown only in SELECT_STOCK. In any other sub-mode only the sound
				// plays.
				this.deckStockDetail_g.Open(this.saleFablic_, 0);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_STORAGE:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_LEAF)
			{
				this.deckStockDetail_g.Open(this.storagePostFablic_, 0);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_STORAGE_LEAF_ONE_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_STORAGE_LEAF_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckStockDetail_g.Open(this.storageAddFablic_, 0);
			}
			break;
		}
	}

	/// <summary>
	/// Equipment version of the skill detail. Its guard checks only the equipment skill popup, so
	/// it can open while a character popup is open. Only the ATK, DEF and QST deck modes and their
	/// equipment stock modes are routed. POL, SG and BW modes play the sound and show nothing.
	/// </summary>
	public void onEquipDetailSkill(int skillNo)
	{
		if (this.deckEquipSkillDetail_g.IsOpen())
		{
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		switch (this.mode_)
		{
		case Deck2Back.DECK_MODE.DECK_MODE_ATK:
		case Deck2Back.DECK_MODE.DECK_MODE_DEF:
		case Deck2Back.DECK_MODE.DECK_MODE_QST:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE)
			{
				this.deckEquipSkillDetail_g.Open(this.deckFablic_, skillNo);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_ATK_EQUIP_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_DEF_EQUIP_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_QST_EQUIP_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE)
			{
				this.deckEquipSkillDetail_g.Open(this.deckFablic_, skillNo);
			}
			else if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				// An equipment card picked from stock (SELECT_STOCK) is read from stockFablic_,
				// the same field the character stock modes use.
				this.deckEquipSkillDetail_g.Open(this.stockFablic_, skillNo);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_DIRECT_EQUIP_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckEquipSkillDetail_g.Open(this.stockFablic_, skillNo);
			}
			break;
		// Equipment conflate uses the shared conflatePostFablic_ and conflateAddFablic_ fields,
		// the same ones character conflate uses.
		case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_LEAF)
			{
				this.deckEquipSkillDetail_g.Open(this.conflatePostFablic_, skillNo);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_ONE_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckEquipSkillDetail_g.Open(this.conflateAddFablic_, skillNo);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_EVOLUTION:
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_EVOLUTION_LEAF_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckEquipSkillDetail_g.Open(this.conflateAddFablic_, skillNo);
			}
			break;
		// Equipment viewing, sale and delivery lists also share saleFablic_.
		case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_LOOK:
		case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_SALE_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_DELIVERY_STOCK:
			if (this.submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK)
			{
				this.deckEquipSkillDetail_g.Open(this.saleFablic_, skillNo);
			}
			break;
		}
	}

	/// <summary>
	/// Clears the character preview only when a deck card exists and IsPost is true. A null
	/// deckFablic_ or one that is not a post card leaves the preview as it is.
	/// </summary>
	private void removeFablicInPost()
	{
		if (this.deckFablic_ != null && this.deckFablic_.IsPost)
		{
			this.deckPreviewCharacter_g.removeFablic();
		}
	}

	/// <summary>
	/// Same condition as removeFablicInPost, but it clears the tactics preview.
	/// </summary>
	private void removeTacticsFablicInPost()
	{
		if (this.deckFablic_ != null && this.deckFablic_.IsPost)
		{
			this.deckPreviewTactics_g.removeFablic();
		}
	}

	/// <summary>
	/// Same condition again, but it clears the equipment preview.
	/// </summary>
	private void removeEquipFablicInPost()
	{
		if (this.deckFablic_ != null && this.deckFablic_.IsPost)
		{
			this.deckPreviewEquip_g.removeFablic();
		}
	}
}
