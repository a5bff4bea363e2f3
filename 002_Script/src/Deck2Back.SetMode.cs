/*
 * Switches the deck screen between its display modes by first closing every panel the current mode
 * opened and then opening the panels the requested mode needs. Deck2Back keeps the active mode in
 * mode_ and submode_, and SetMode changes them in two passes over the mode value. The first switch
 * reads the old mode_ and calls Close methods on the shared components (header, button bar, card
 * back, deck card list, stock list) and on mode-specific panels. The second switch calls the
 * matching Open methods for the new mode and records it. Fields read while opening, such as
 * conflateFablicPost_, storageFablicPost_ and deckStorage_g.moveMode_, must already hold the
 * intended data when SetMode is called.
 */
using UnityEngine;

public partial class Deck2Back : MonoBehaviour
{
	/// <summary>
	/// Changes the screen to mode. Calling it with the current mode still closes the panels and
	/// reopens the same ones, so their Open methods run again. Every handled mode resets submode_
	/// to DECK_SUB_MODE_NONE. RemoveSelecting runs at the end of every call, whatever mode is
	/// passed.
	/// </summary>
	public void SetMode( DECK_MODE mode )
	{
		//前モードリセット
		switch( mode_ ) {
		// Only the eight deck-editing modes open the deck card list deckCard_g, so only their
		// cases close it. Each also closes the header, buttons and card back in its own variant.
		case DECK_MODE.DECK_MODE_ATK:
			deckBackHead_g.CloseAtk();
			deckBackButton_g.CloseAtk();
			deckCardBack_g.CloseAtk();
			deckCard_g.Close();
			break;
		case DECK_MODE.DECK_MODE_DEF:
			deckBackHead_g.CloseDef();
			deckBackButton_g.CloseDef();
			deckCardBack_g.CloseDef();
			deckCard_g.Close();
			break;
		case DECK_MODE.DECK_MODE_POL:
			deckBackHead_g.ClosePol();
			deckBackButton_g.ClosePol();
			deckCardBack_g.ClosePol();
			deckCard_g.Close();
			break;
		case DECK_MODE.DECK_MODE_QST:
			deckBackHead_g.CloseQuest();
			deckBackButton_g.CloseQuest();
			deckCardBack_g.CloseQuest();
			deckCard_g.Close();
			break;
		// SG1 and SG2 open the same siege panels, so both values share one set of close calls. BW1
		// and BW2 below work the same way with the big-war panels.
		case DECK_MODE.DECK_MODE_SG1:
		case DECK_MODE.DECK_MODE_SG2:
			deckBackHead_g.CloseSiege();
			deckBackButton_g.CloseSiege();
			deckCardBack_g.CloseSiege();
			deckCard_g.Close();
			break;
		case DECK_MODE.DECK_MODE_BW1:
		case DECK_MODE.DECK_MODE_BW2:
			deckBackHead_g.CloseBigwar();
			deckBackButton_g.CloseBigwar();
			deckCardBack_g.CloseBigwar();
			deckCard_g.Close();
			break;
			
		// A deck's stock-list mode keeps that deck's header variant, Atk here. It replaces the
		// deck card list with the shared stock list deckStockBack_g and closes the card back in
		// its stock form.
		case DECK_MODE.DECK_MODE_ATK_STOCK:
			deckBackHead_g.CloseAtk();
			// The button bar is closed in its character-stock form. The tactics and equip stock
			// cases further down differ from these only in this call.
			deckBackButton_g.CloseCharacterStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
		case DECK_MODE.DECK_MODE_DEF_STOCK:
			deckBackHead_g.CloseDef();
			deckBackButton_g.CloseCharacterStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
		case DECK_MODE.DECK_MODE_POL_STOCK:
			deckBackHead_g.ClosePol();
			deckBackButton_g.CloseCharacterStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
		case DECK_MODE.DECK_MODE_QST_STOCK:
			deckBackHead_g.CloseQuest();
			deckBackButton_g.CloseCharacterStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
		case DECK_MODE.DECK_MODE_SG1_STOCK:
		case DECK_MODE.DECK_MODE_SG2_STOCK:
			deckBackHead_g.CloseSiege();
			deckBackButton_g.CloseCharacterStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
		case DECK_MODE.DECK_MODE_BW1_STOCK:
		case DECK_MODE.DECK_MODE_BW2_STOCK:
			deckBackHead_g.CloseBigwar();
			deckBackButton_g.CloseCharacterStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
		
		// Tactics stock cases close the card back and stock list exactly as the character stock
		// cases do. Only the button bar variant differs.
		case DECK_MODE.DECK_MODE_ATK_TACTICS_STOCK:
			deckBackHead_g.CloseAtk();
			deckBackButton_g.CloseTacticsStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
		case DECK_MODE.DECK_MODE_DEF_TACTICS_STOCK:
			deckBackHead_g.CloseDef();
			deckBackButton_g.CloseTacticsStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
		case DECK_MODE.DECK_MODE_QST_TACTICS_STOCK:
			deckBackHead_g.CloseQuest();
			deckBackButton_g.CloseTacticsStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
		case DECK_MODE.DECK_MODE_SG1_TACTICS_STOCK:
		case DECK_MODE.DECK_MODE_SG2_TACTICS_STOCK:
			deckBackHead_g.CloseSiege();
			deckBackButton_g.CloseTacticsStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
			
		// Equip stock cases follow the same pattern, closing the button bar with CloseEquipStock.
		case DECK_MODE.DECK_MODE_ATK_EQUIP_STOCK:
			deckBackHead_g.CloseAtk();
			deckBackButton_g.CloseEquipStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
		case DECK_MODE.DECK_MODE_DEF_EQUIP_STOCK:
			deckBackHead_g.CloseDef();
			deckBackButton_g.CloseEquipStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
		case DECK_MODE.DECK_MODE_QST_EQUIP_STOCK:
			deckBackHead_g.CloseQuest();
			deckBackButton_g.CloseEquipStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
			
		// Direct stock modes never open a header, so these cases leave the header alone.
		case DECK_MODE.DECK_MODE_DIRECT_CHARACTER_STOCK:
			deckBackButton_g.CloseCharacterStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
		case DECK_MODE.DECK_MODE_DIRECT_TACTICS_STOCK:
			deckBackButton_g.CloseTacticsStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
		case DECK_MODE.DECK_MODE_DIRECT_EQUIP_STOCK:
			deckBackButton_g.CloseEquipStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
			
		//合成
		case DECK_MODE.DECK_MODE_CONFLATE:
			// The root conflate screen opens no card back or stock list. Only the header, the
			// buttons and deckConflate_g need closing.
			deckBackHead_g.CloseConflate();
			deckBackButton_g.CloseConflate();
			deckConflate_g.Close();
			break;
		
		// The one-card and multi-card conflate pick lists differ only in the button bar variant
		// they close.
		case DECK_MODE.DECK_MODE_CONFLATE_LEAF_ONE_STOCK:
			deckBackHead_g.CloseConflate();
			deckBackButton_g.CloseConflateStockAddOne();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;	
		case DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK:
			deckBackHead_g.CloseConflate();
			deckBackButton_g.CloseConflateStockAdd();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
			
		//進化/再生
		case DECK_MODE.DECK_MODE_EVOLUTION:
			// Root evolution opens both the stock list and deckEvolution_g, so it closes both. Its
			// LEAF_STOCK variant never opens deckEvolution_g and so does not close it.
			deckBackHead_g.CloseEvolution();
			deckBackButton_g.CloseEvolutionStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			deckEvolution_g.Close();
			break;
		
		case DECK_MODE.DECK_MODE_EVOLUTION_LEAF_STOCK:
			deckBackHead_g.CloseEvolution();
			deckBackButton_g.CloseEvolutionStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
			
		// Reincarnation follows the same pairing as evolution: only the root mode owns
		// deckReincarnation_g.
		case DECK_MODE.DECK_MODE_REINCARNATION:
			deckBackHead_g.CloseReincarnation();
			deckBackButton_g.CloseReincarnationStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			deckReincarnation_g.Close();
			break;
		
		case DECK_MODE.DECK_MODE_REINCARNATION_LEAF_STOCK:
			deckBackHead_g.CloseReincarnation();
			deckBackButton_g.CloseReincarnationStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
			
			
		//スキル
		case DECK_MODE.DECK_MODE_SKILL:
			// deckSkill_g is closed only when leaving the root skill mode, because
			// SKILL_LEAF_STOCK never opens it.
			deckBackHead_g.CloseSkill();
			deckBackButton_g.CloseSkillStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			deckSkill_g.Close();
			break;
		
		case DECK_MODE.DECK_MODE_SKILL_LEAF_STOCK:
			deckBackHead_g.CloseSkill();
			deckBackButton_g.CloseSkillStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
			
			
		//覚醒
		case DECK_MODE.DECK_MODE_ITEM:
			// Item mode opens no header, so leaving it does not close one. deckItem_g is closed
			// with the stock panels.
			deckBackButton_g.CloseItemStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			deckItem_g.Close();
			break;
			
		//装備合成
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE:
			// The root equip-conflate screen, like the character one, has no stock list to close.
			deckBackHead_g.CloseEquipConflate();
			deckBackButton_g.CloseEquipConflate();
			deckEquipConflate_g.Close();
			break;
		
		// These two equip-conflate pick lists differ only in the button bar variant, as the
		// character conflate lists do.
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_ONE_STOCK:
			deckBackHead_g.CloseEquipConflate();
			deckBackButton_g.CloseEquipConflateStockAddOne();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
			
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_STOCK:
			deckBackHead_g.CloseEquipConflate();
			deckBackButton_g.CloseEquipConflateStockAdd();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
			
		//武器進化
		case DECK_MODE.DECK_MODE_EQUIP_EVOLUTION:
			// Only root equip evolution owns deckEquipEvolution_g. Its LEAF_STOCK variant closes
			// just the stock panels.
			deckBackHead_g.CloseEquipEvolution();
			deckBackButton_g.CloseEquipEvolutionStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			deckEquipEvolution_g.Close();
			break;
		
		case DECK_MODE.DECK_MODE_EQUIP_EVOLUTION_LEAF_STOCK:
			deckBackHead_g.CloseEquipEvolution();
			deckBackButton_g.CloseEquipEvolutionStock();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
			
			
		//ルックス
		case DECK_MODE.DECK_MODE_CHARACTER_LOOK:
			// Look modes open no deckSale_g panel, so only header, buttons and stock panels are
			// closed.
			deckBackHead_g.CloseCharacterLook();
			deckBackButton_g.CloseCharacterLook();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
			
		//売却
		case DECK_MODE.DECK_MODE_CHARACTER_SALE_STOCK:
			// Each sale or delivery pair closes the deckSale_g panel it opened. The _STOCK form
			// closes the selection panel, and the plain form closes the sale panel itself.
			deckBackHead_g.CloseCharacterSale();
			deckBackButton_g.CloseCharacterSale();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			deckSale_g.CloseSaleCharacterSelect();
			break;
		case DECK_MODE.DECK_MODE_CHARACTER_SALE:
			deckBackHead_g.CloseCharacterSale();
			deckBackButton_g.CloseCharacterSale();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			deckSale_g.CloseSaleCharacter();
			break;
			
		//送還
		case DECK_MODE.DECK_MODE_CHARACTER_DELIVERY_STOCK:
			// Delivery closes the same deckSale_g panels as sale. Only the header and button bar
			// variants differ.
			deckBackHead_g.CloseCharacterDelivery();
			deckBackButton_g.CloseCharacterDelivery();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			deckSale_g.CloseSaleCharacterSelect();
			break;
		case DECK_MODE.DECK_MODE_CHARACTER_DELIVERY:
			deckBackHead_g.CloseCharacterDelivery();
			deckBackButton_g.CloseCharacterDelivery();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			deckSale_g.CloseSaleCharacter();
			break;
			
			
			
		//戦術ルックス
		case DECK_MODE.DECK_MODE_TACTICS_LOOK:
			// Tactics look closes its own header and button variants plus the shared stock panels.
			deckBackHead_g.CloseTacticsLook();
			deckBackButton_g.CloseTacticsLook();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
			
		//戦術売却
		case DECK_MODE.DECK_MODE_TACTICS_SALE_STOCK:
			// Tactics sale and tactics delivery below mirror the character pairs, using the
			// tactics forms of the deckSale_g close calls.
			deckBackHead_g.CloseTacticsSale();
			deckBackButton_g.CloseTacticsSale();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			deckSale_g.CloseSaleTacticsSelect();
			break;
		case DECK_MODE.DECK_MODE_TACTICS_SALE:
			deckBackHead_g.CloseTacticsSale();
			deckBackButton_g.CloseTacticsSale();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			deckSale_g.CloseSaleTactics();
			break;
			
		//戦術外す
		case DECK_MODE.DECK_MODE_TACTICS_DELIVERY_STOCK:
			deckBackHead_g.CloseTacticsDelivery();
			deckBackButton_g.CloseTacticsDelivery();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			deckSale_g.CloseSaleTacticsSelect();
			break;
		case DECK_MODE.DECK_MODE_TACTICS_DELIVERY:
			deckBackHead_g.CloseTacticsDelivery();
			deckBackButton_g.CloseTacticsDelivery();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			deckSale_g.CloseSaleTactics();
			break;
			
			
		//装備ルックス
		case DECK_MODE.DECK_MODE_EQUIP_LOOK:
			// Equip look, sale and delivery repeat the character pattern with the equip variants.
			deckBackHead_g.CloseEquipLook();
			deckBackButton_g.CloseEquipLook();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
			
		//装備売却
		case DECK_MODE.DECK_MODE_EQUIP_SALE_STOCK:
			// The equip _STOCK form closes the equip selection panel, and the plain form closes
			// the equip sale panel.
			deckBackHead_g.CloseEquipSale();
			deckBackButton_g.CloseEquipSale();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			deckSale_g.CloseSaleEquipSelect();
			break;
		case DECK_MODE.DECK_MODE_EQUIP_SALE:
			deckBackHead_g.CloseEquipSale();
			deckBackButton_g.CloseEquipSale();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			deckSale_g.CloseSaleEquip();
			break;
			
		//装備外す
		case DECK_MODE.DECK_MODE_EQUIP_DELIVERY_STOCK:
			deckBackHead_g.CloseEquipDelivery();
			deckBackButton_g.CloseEquipDelivery();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			deckSale_g.CloseSaleEquipSelect();
			break;
		case DECK_MODE.DECK_MODE_EQUIP_DELIVERY:
			deckBackHead_g.CloseEquipDelivery();
			deckBackButton_g.CloseEquipDelivery();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			deckSale_g.CloseSaleEquip();
			break;

		//武器国倉庫
		case DECK_MODE.DECK_MODE_STORAGE:
			// The storage root has no stock list open. It closes header, buttons and
			// deckStorage_g.
			deckBackHead_g.CloseStorage();
			deckBackButton_g.CloseStorage();
			deckStorage_g.Close();
			break;
		
		case DECK_MODE.DECK_MODE_STORAGE_LEAF_ONE_STOCK:
			// Storage pick lists close the header through CloseStorageStock rather than
			// CloseStorage, matching the OpenStorageStock call that opened them.
			deckBackHead_g.CloseStorageStock();
			deckBackButton_g.CloseStorageStockAddOne();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;	
		case DECK_MODE.DECK_MODE_STORAGE_LEAF_STOCK:
			deckBackHead_g.CloseStorageStock();
			deckBackButton_g.CloseStorageStockAdd();
			deckCardBack_g.CloseStock();
			deckStockBack_g.Close();
			break;
		}
		// Clears the recorded mode before anything is opened. If the requested mode matches no
		// case below, mode_ stays at DECK_MODE_ rather than naming a mode whose panels were just
		// closed, and submode_ keeps its old value.
		mode_ = DECK_MODE.DECK_MODE_;

		//モード切替
		switch( mode ) {
		case DECK_MODE.DECK_MODE_ATK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;

			// Deck views pass false to both position setters. Stock-list cases below pass true,
			// except the root evolution, reincarnation, skill and equip-evolution cases, which
			// pass false for the page and true for the back.
			SetPageMoviePos( false );
			SetBackPotision( false );
			
			// false opens the header in its deck form. The matching _STOCK case passes true to the
			// same header method.
			deckBackHead_g.OpenAtk( false );
			deckBackButton_g.OpenAtk();
			deckCardBack_g.OpenAtk();
			deckCard_g.Open();
			break;
		case DECK_MODE.DECK_MODE_DEF:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( false );
			SetBackPotision( false );
			
			deckBackHead_g.OpenDef( false );
			deckBackButton_g.OpenDef();
			deckCardBack_g.OpenDef();
			deckCard_g.Open();
			break;
		case DECK_MODE.DECK_MODE_POL:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( false );
			SetBackPotision( false );
			
			deckBackHead_g.OpenPol( false );
			deckBackButton_g.OpenPol();
			deckCardBack_g.OpenPol();
			deckCard_g.Open();
			break;
		case DECK_MODE.DECK_MODE_QST:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( false );
			SetBackPotision( false );
			
			deckBackHead_g.OpenQuest( false );
			deckBackButton_g.OpenQuest();
			deckCardBack_g.OpenQuest();
			deckCard_g.Open();
			break;
		// SG1 and SG2 open identical siege panels; mode_ records which one was requested.
		case DECK_MODE.DECK_MODE_SG1:
		case DECK_MODE.DECK_MODE_SG2:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( false );
			SetBackPotision( false );
			
			deckBackHead_g.OpenSiege( false );
			deckBackButton_g.OpenSiege();
			deckCardBack_g.OpenSiege();
			deckCard_g.Open();
			break;
		// BW1 and BW2 likewise share the big-war panels and differ only in the recorded mode_.
		case DECK_MODE.DECK_MODE_BW1:
		case DECK_MODE.DECK_MODE_BW2:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( false );
			SetBackPotision( false );
			
			deckBackHead_g.OpenBigwar( false );
			deckBackButton_g.OpenBigwar();
			deckCardBack_g.OpenBigwar();
			deckCard_g.Open();
			break;
			
		// The character stock list for the attack deck opens at PAGE_NORMAL_POS. The look, sale
		// and delivery cases further down use PAGE_UP_POS instead.
		case DECK_MODE.DECK_MODE_ATK_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenAtk( true );
			deckBackButton_g.OpenCharacterStock();
			deckCardBack_g.OpenStock();
			// The first argument selects which stock the list shows. The character stock cases
			// pass CHARACTER, and the tactics and equip cases below pass TACTICS and EQUIP.
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
		case DECK_MODE.DECK_MODE_DEF_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenDef( true );
			deckBackButton_g.OpenCharacterStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
		case DECK_MODE.DECK_MODE_POL_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenPol( true );
			deckBackButton_g.OpenCharacterStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER, Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
		case DECK_MODE.DECK_MODE_QST_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenQuest( true );
			deckBackButton_g.OpenCharacterStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
		case DECK_MODE.DECK_MODE_SG1_STOCK:
		case DECK_MODE.DECK_MODE_SG2_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenSiege( true );
			deckBackButton_g.OpenCharacterStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
		case DECK_MODE.DECK_MODE_BW1_STOCK:
		case DECK_MODE.DECK_MODE_BW2_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenBigwar( true );
			deckBackButton_g.OpenCharacterStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
			
		// Tactics stock cases match the character stock cases except for the button bar call and
		// DECK_STOCK_MODE_TACTICS.
		case DECK_MODE.DECK_MODE_ATK_TACTICS_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenAtk( true );
			deckBackButton_g.OpenTacticsStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_TACTICS , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
		case DECK_MODE.DECK_MODE_DEF_TACTICS_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenDef( true );
			deckBackButton_g.OpenTacticsStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_TACTICS, Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
		case DECK_MODE.DECK_MODE_QST_TACTICS_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenQuest( true );
			deckBackButton_g.OpenTacticsStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_TACTICS , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
		case DECK_MODE.DECK_MODE_SG1_TACTICS_STOCK:
		case DECK_MODE.DECK_MODE_SG2_TACTICS_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenSiege( true );
			deckBackButton_g.OpenTacticsStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_TACTICS , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
			
		// Equip stock cases use OpenEquipStock and DECK_STOCK_MODE_EQUIP, and otherwise match the
		// character stock cases.
		case DECK_MODE.DECK_MODE_ATK_EQUIP_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenAtk( true );
			deckBackButton_g.OpenEquipStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_EQUIP, Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
		case DECK_MODE.DECK_MODE_DEF_EQUIP_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenDef( true );
			deckBackButton_g.OpenEquipStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_EQUIP, Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
		case DECK_MODE.DECK_MODE_QST_EQUIP_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenQuest( true );
			deckBackButton_g.OpenEquipStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_EQUIP , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
			
		// Direct stock modes open buttons, card back and stock list with no header, matching their
		// close cases above.
		case DECK_MODE.DECK_MODE_DIRECT_CHARACTER_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackButton_g.OpenCharacterStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
		case DECK_MODE.DECK_MODE_DIRECT_TACTICS_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackButton_g.OpenTacticsStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_TACTICS , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
		case DECK_MODE.DECK_MODE_DIRECT_EQUIP_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackButton_g.OpenEquipStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_EQUIP , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
			
		//合成
		case DECK_MODE.DECK_MODE_CONFLATE:
			// The root conflate screen hands conflateRootFablic_ and conflateFablicPost_ to
			// deckConflate_g, so both must be prepared before switching here. No stock list is
			// opened, so page and back stay in their false position.
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( false );
			SetBackPotision( false );
			
			// All three conflate cases call OpenConflate with mode itself. The flag is false here
			// and true for the two pick lists.
			deckBackHead_g.OpenConflate( false , mode );
			deckBackButton_g.OpenConflate();
			deckConflate_g.Open( conflateRootFablic_ , conflateFablicPost_ );
			break;
		
		case DECK_MODE.DECK_MODE_CONFLATE_LEAF_ONE_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenConflate( true , mode );
			// The one-card pick list opens the character stock without setting the conflate
			// button. Only the multi-card list below sets it.
			deckBackButton_g.OpenConflateStockAddOne();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
			
		case DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenConflate( true , mode );
			deckBackButton_g.OpenConflateStockAdd();
			// The conflate button is enabled only when conflateFablicPost_ already holds
			// characters. A PostCharacterList.Count of 0 passes false, and 1 or more passes true.
			// The count is read once at switch time.
			deckBackButton_g.CharacterConflateButton( conflateFablicPost_.PostCharacterList.Count > 0 );
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
			
		//進化/再生
		case DECK_MODE.DECK_MODE_EVOLUTION:
			// Root evolution keeps the page at false but moves the back to true. It opens the
			// character stock list together with deckEvolution_g, which receives
			// conflateRootFablic_ and conflateAddFablic_.
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( false );
			SetBackPotision( true );
			
			deckBackHead_g.OpenEvolution( true );
			deckBackButton_g.OpenEvolutionStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			deckEvolution_g.Open( conflateRootFablic_ , conflateAddFablic_ );
			break;
		
		case DECK_MODE.DECK_MODE_EVOLUTION_LEAF_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			// The evolution pick list moves both page and back to true and does not open
			// deckEvolution_g.
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenEvolution( true );
			deckBackButton_g.OpenEvolutionStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;

			
		// Root reincarnation has the same shape as evolution, feeding the same two fields to
		// deckReincarnation_g.
		case DECK_MODE.DECK_MODE_REINCARNATION:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( false );
			SetBackPotision( true );
			
			deckBackHead_g.OpenReincarnation( true );
			deckBackButton_g.OpenReincarnationStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			deckReincarnation_g.Open( conflateRootFablic_ , conflateAddFablic_ );
			break;
		
		// The reincarnation pick list opens only the stock panels, as the evolution pick list
		// does.
		case DECK_MODE.DECK_MODE_REINCARNATION_LEAF_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenReincarnation( true );
			deckBackButton_g.OpenReincarnationStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
			
			
		//スキル
		case DECK_MODE.DECK_MODE_SKILL:
			// Root skill mode again passes conflateRootFablic_ and conflateAddFablic_, this time
			// to deckSkill_g, with page false and back true.
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( false );
			SetBackPotision( true );
			
			deckBackHead_g.OpenSkill( true );
			deckBackButton_g.OpenSkillStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			deckSkill_g.Open( conflateRootFablic_ , conflateAddFablic_ );
			break;
		
		case DECK_MODE.DECK_MODE_SKILL_LEAF_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenSkill( true );
			deckBackButton_g.OpenSkillStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
			
		
		//覚醒
		case DECK_MODE.DECK_MODE_ITEM:
			// Item mode opens no header. It shows the character stock list, and deckItem_g opens
			// with no arguments.
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackButton_g.OpenItemStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			deckItem_g.Open();
			break;
			
		//合成
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE:
			// The root equip-conflate screen uses equipConflateFablicPost_ rather than
			// conflateFablicPost_, together with the shared conflateRootFablic_.
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( false );
			SetBackPotision( false );
			
			deckBackHead_g.OpenEquipConflate( false , mode );
			deckBackButton_g.OpenEquipConflate();
			deckEquipConflate_g.Open( conflateRootFablic_ , equipConflateFablicPost_ );
			break;
		
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_ONE_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenEquipConflate( true , mode );
			deckBackButton_g.OpenEquipConflateStockAddOne();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_EQUIP , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
			
		case DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenEquipConflate( true , mode );
			deckBackButton_g.OpenEquipConflateStockAdd();
			// The equip conflate button follows the same rule as the character one: it is enabled
			// when equipConflateFablicPost_.PostCharacterList has at least one entry.
			deckBackButton_g.EquipConflateButton( equipConflateFablicPost_.PostCharacterList.Count > 0 );
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_EQUIP , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
			
		//武器進化
		case DECK_MODE.DECK_MODE_EQUIP_EVOLUTION:
			// Equip evolution reuses conflateRootFablic_ and conflateAddFablic_ from character
			// evolution. It shows the equip stock instead.
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( false );
			SetBackPotision( true );
			
			deckBackHead_g.OpenEquipEvolution( true );
			deckBackButton_g.OpenEquipEvolutionStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_EQUIP , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			deckEquipEvolution_g.Open( conflateRootFablic_ , conflateAddFablic_ );
			break;
		
		case DECK_MODE.DECK_MODE_EQUIP_EVOLUTION_LEAF_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenEquipEvolution( true );
			deckBackButton_g.OpenEquipEvolutionStock();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_EQUIP , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
			
			
		//ルックス
		case DECK_MODE.DECK_MODE_CHARACTER_LOOK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenCharacterLook( true );
			deckBackButton_g.OpenCharacterLook();
			// The sale button is always enabled for characters. The tactics and equip look cases
			// enable it only when their lists in deckCards_g are non-empty.
			deckBackButton_g.ToSaleButton( true );
			deckCardBack_g.OpenStock();
			// Look, sale and delivery modes open the stock list at PAGE_UP_POS rather than
			// PAGE_NORMAL_POS.
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_UP_POS );
			break;
			
		//売却
		case DECK_MODE.DECK_MODE_CHARACTER_SALE_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenCharacterSale( true );
			deckBackButton_g.OpenCharacterSale();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_UP_POS );
			// The _STOCK form opens the selection panel of deckSale_g, and the plain
			// CHARACTER_SALE case below opens the sale panel. The close switch pairs these
			// exactly.
			deckSale_g.OpenSaleCharacterSelect();
			break;
		case DECK_MODE.DECK_MODE_CHARACTER_SALE:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenCharacterSale( true );
			deckBackButton_g.OpenCharacterSale();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_UP_POS );
			deckSale_g.OpenSaleCharacter();
			break;
			
		//送還
		case DECK_MODE.DECK_MODE_CHARACTER_DELIVERY_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			// Delivery opens the same deckSale_g panels as sale. Only the header and button bar
			// calls differ.
			deckBackHead_g.OpenCharacterDelivery( true );
			deckBackButton_g.OpenCharacterDelivery();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_UP_POS );
			deckSale_g.OpenSaleCharacterSelect();
			break;
		case DECK_MODE.DECK_MODE_CHARACTER_DELIVERY:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenCharacterDelivery( true );
			deckBackButton_g.OpenCharacterDelivery();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_UP_POS );
			deckSale_g.OpenSaleCharacter();
			break;

			
		//戦術ルックス
		case DECK_MODE.DECK_MODE_TACTICS_LOOK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenTacticsLook( true );
			deckBackButton_g.OpenTacticsLook();
			// The sale button is enabled only when deckCards_g.tacticses_.StatusList has entries;
			// an empty list passes false.
			deckBackButton_g.ToSaleButton( deckCards_g.tacticses_.StatusList.Count > 0 );
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_TACTICS , Deck2StockBack.PagePos.PAGE_UP_POS );
			break;
			
		//戦術売却
		case DECK_MODE.DECK_MODE_TACTICS_SALE_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			// Tactics sale and delivery use the tactics stock list at PAGE_UP_POS and the tactics
			// forms of deckSale_g.
			deckBackHead_g.OpenTacticsSale( true );
			deckBackButton_g.OpenTacticsSale();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_TACTICS , Deck2StockBack.PagePos.PAGE_UP_POS );
			deckSale_g.OpenSaleTacticsSelect();
			break;
		case DECK_MODE.DECK_MODE_TACTICS_SALE:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenTacticsSale( true );
			deckBackButton_g.OpenTacticsSale();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_TACTICS , Deck2StockBack.PagePos.PAGE_UP_POS );
			deckSale_g.OpenSaleTactics();
			break;
		
		//戦術外す
		case DECK_MODE.DECK_MODE_TACTICS_DELIVERY_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenTacticsDelivery( true );
			deckBackButton_g.OpenTacticsDelivery();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_TACTICS , Deck2StockBack.PagePos.PAGE_UP_POS );
			deckSale_g.OpenSaleTacticsSelect();
			break;
		case DECK_MODE.DECK_MODE_TACTICS_DELIVERY:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenTacticsDelivery( true );
			deckBackButton_g.OpenTacticsDelivery();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_TACTICS , Deck2StockBack.PagePos.PAGE_UP_POS );
			deckSale_g.OpenSaleTactics();
			break;
			
			
		//装備ルックス
		case DECK_MODE.DECK_MODE_EQUIP_LOOK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenEquipLook( true );
			deckBackButton_g.OpenEquipLook();
			// As with tactics, the sale button depends on deckCards_g.equips_.StatusList being
			// non-empty.
			deckBackButton_g.ToSaleButton( deckCards_g.equips_.StatusList.Count > 0 );
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_EQUIP , Deck2StockBack.PagePos.PAGE_UP_POS );
			break;
			
		//装備売却
		case DECK_MODE.DECK_MODE_EQUIP_SALE_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			// Equip sale and delivery use the equip stock list at PAGE_UP_POS and the equip forms
			// of deckSale_g.
			deckBackHead_g.OpenEquipSale( true );
			deckBackButton_g.OpenEquipSale();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_EQUIP , Deck2StockBack.PagePos.PAGE_UP_POS );
			deckSale_g.OpenSaleEquipSelect();
			break;
		case DECK_MODE.DECK_MODE_EQUIP_SALE:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenEquipSale( true );
			deckBackButton_g.OpenEquipSale();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_EQUIP , Deck2StockBack.PagePos.PAGE_UP_POS );
			deckSale_g.OpenSaleEquip();
			break;
		
		//装備外す
		case DECK_MODE.DECK_MODE_EQUIP_DELIVERY_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenEquipDelivery( true );
			deckBackButton_g.OpenEquipDelivery();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_EQUIP , Deck2StockBack.PagePos.PAGE_UP_POS );
			deckSale_g.OpenSaleEquipSelect();
			break;
		case DECK_MODE.DECK_MODE_EQUIP_DELIVERY:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenEquipDelivery( true );
			deckBackButton_g.OpenEquipDelivery();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_EQUIP , Deck2StockBack.PagePos.PAGE_UP_POS );
			deckSale_g.OpenSaleEquip();
			break;

		//武器国倉庫
		case DECK_MODE.DECK_MODE_STORAGE:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( false );
			SetBackPotision( false );
			
			// The storage header opens with no flag. deckStorage_g receives storageFablicPost_,
			// which must be filled before this switch.
			deckBackHead_g.OpenStorage();
			deckBackButton_g.OpenStorage();
			deckStorage_g.Open( storageFablicPost_ );
			break;
		
		case DECK_MODE.DECK_MODE_STORAGE_LEAF_ONE_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			// The header takes deckStorage_g.moveMode_ as read at this moment, so the storage
			// panel's move mode must be set before switching to either storage pick list.
			deckBackHead_g.OpenStorageStock( true , deckStorage_g.moveMode_ );
			deckBackButton_g.OpenStorageStockAddOne();
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
			
		case DECK_MODE.DECK_MODE_STORAGE_LEAF_STOCK:
			mode_ = mode;
			submode_ = DECK_SUB_MODE.DECK_SUB_MODE_NONE;
			
			SetPageMoviePos( true );
			SetBackPotision( true );
			
			deckBackHead_g.OpenStorageStock( true , deckStorage_g.moveMode_ );
			deckBackButton_g.OpenStorageStockAdd();
			// The character conflate button is reused here, enabled from
			// storageFablicPost_.PostCharacterList rather than the conflate list. An empty list
			// passes false.
			deckBackButton_g.CharacterConflateButton( storageFablicPost_.PostCharacterList.Count > 0 );
			deckCardBack_g.OpenStock();
			deckStockBack_g.Open( DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER , Deck2StockBack.PagePos.PAGE_NORMAL_POS );
			break;
		}

		// Called after both switches on every call, including one whose mode matched no case.
		RemoveSelecting();
	}
}
