/*
 * Turns a click on a card fablic into a selection dialog, with the current mode_ deciding which
 * dialog opens and how. onClickCharacterConflateBase first returns if the sorter is open, then
 * tells the card's parent deck about the click. For most modes it then stores the fablic in a
 * mode-specific field, sets submode_, and opens the stock, tactics or equip selector with a mode,
 * a submode and an int flag. Where a post is involved, a check of the fablic against that post
 * picks between passing mode_/submode_ and passing DECK_MODE_/DECK_SUB_MODE_. onDirectStock saves
 * the current mode and switches into one of three direct stock modes.
 */
using UnityEngine;

public partial class Deck2Back : MonoBehaviour {

	/// <summary>
	/// The fields written here (stockFablic_, conflatePostFablic_, conflateAddFablic_, saleFablic_,
	/// storagePostFablic_, storageAddFablic_) stay on the component after the call. A mode with no
	/// matching case does nothing beyond the deck click.
	/// </summary>
	public void onClickCharacterConflateBase( CharacterConflateFablic fablic )
	{
		// Returning here also skips ClickCardFablic, so while the sorter is open a click reaches
		// neither the deck nor any selector.
		if( deckSorter_g.IsOpen() ){ return; }
		// Runs before the switch, so every mode gets this call, including the cases that only
		// break.
		fablic.ParentBase.Deck.ClickCardFablic( fablic );
		switch( mode_ )
		{
			// The plain deck modes stop after ClickCardFablic and open no dialog.
			case DECK_MODE.DECK_MODE_ATK:
			case DECK_MODE.DECK_MODE_DEF:
			case DECK_MODE.DECK_MODE_POL:
			case DECK_MODE.DECK_MODE_QST:
			case DECK_MODE.DECK_MODE_SG1:
			case DECK_MODE.DECK_MODE_SG2:
			case DECK_MODE.DECK_MODE_BW1:
			case DECK_MODE.DECK_MODE_BW2:
				break;
			
			// Every stock mode records the card and opens the stock selector with the current
			// mode_, SELECT_STOCK and flag 0.
			case DECK_MODE.DECK_MODE_ATK_STOCK:
			case DECK_MODE.DECK_MODE_DEF_STOCK:
			case DECK_MODE.DECK_MODE_POL_STOCK:
			case DECK_MODE.DECK_MODE_QST_STOCK:
			case DECK_MODE.DECK_MODE_SG1_STOCK:
			case DECK_MODE.DECK_MODE_SG2_STOCK:
			case DECK_MODE.DECK_MODE_BW1_STOCK:
			case DECK_MODE.DECK_MODE_BW2_STOCK:
				stockFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
				deckStockSelect_g.Open( stockFablic_, mode_, submode_, 0 );
				break;
			
			// Same steps as the stock modes, but these open the tactics selector.
			case DECK_MODE.DECK_MODE_ATK_TACTICS_STOCK:
			case DECK_MODE.DECK_MODE_DEF_TACTICS_STOCK:
			case DECK_MODE.DECK_MODE_QST_TACTICS_STOCK:
			case DECK_MODE.DECK_MODE_SG1_TACTICS_STOCK:
			case DECK_MODE.DECK_MODE_SG2_TACTICS_STOCK:
				stockFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
				deckTacticsSelect_g.Open( stockFablic_, mode_, submode_, 0 );
				break;
			
			case DECK_MODE.DECK_MODE_ATK_EQUIP_STOCK:
			case DECK_MODE.DECK_MODE_DEF_EQUIP_STOCK:
			case DECK_MODE.DECK_MODE_QST_EQUIP_STOCK:
				stockFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
				deckEquipSelect_g.Open( stockFablic_, mode_, submode_, 0 );
				break;

			// The direct character case passes mode_ and submode_. The direct tactics and equip
			// cases below set submode_ the same way but pass DECK_MODE_ and DECK_SUB_MODE_ to
			// Open.
			case DECK_MODE.DECK_MODE_DIRECT_CHARACTER_STOCK:
				stockFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
				deckStockSelect_g.Open( stockFablic_, mode_, submode_, 0 );
				break;
			case DECK_MODE.DECK_MODE_DIRECT_TACTICS_STOCK:
				stockFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
				deckTacticsSelect_g.Open( stockFablic_, DECK_MODE.DECK_MODE_, DECK_SUB_MODE.DECK_SUB_MODE_, 0 );
				break;
			case DECK_MODE.DECK_MODE_DIRECT_EQUIP_STOCK:
				stockFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
				deckEquipSelect_g.Open( stockFablic_, DECK_MODE.DECK_MODE_, DECK_SUB_MODE.DECK_SUB_MODE_, 0 );
				break;
			
			case DECK_MODE.DECK_MODE_CONFLATE:
				// A click counts only when the conflate deck reports no effect in progress and a
				// root fablic is already set. Otherwise submode_ and conflatePostFablic_ keep
				// their old values.
				if( !conflateDeck_.IsConflateEffect ){
					if( conflateRootFablic_ != null ){
						conflatePostFablic_ = fablic;
						// Uses SELECT_LEAF here, not the SELECT_STOCK used by the leaf stock
						// cases.
						submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_LEAF;
						deckStockSelect_g.Open( conflatePostFablic_, mode_, submode_, 0 );
					}
				}
				break;
			case DECK_MODE.DECK_MODE_CONFLATE_LEAF_ONE_STOCK:
				conflateAddFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
				// Current mode_ and submode_ go to Open only if the card is not the root and
				// canSetPost accepts conflateFablicPost_. Clicking the root itself always takes
				// the else branch, even though submode_ was already set to SELECT_STOCK.
				if( conflateRootFablic_ != fablic && fablic.canSetPost( conflateFablicPost_ ) ){

					deckStockSelect_g.Open( conflateAddFablic_, mode_, submode_, 0 );
				}else{
					deckStockSelect_g.Open( conflateAddFablic_, DECK_MODE.DECK_MODE_, DECK_SUB_MODE.DECK_SUB_MODE_, 0 );
				}
				break;
			case DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK:
				conflateAddFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
				// Uses canSetPostSame instead of canSetPost, and also sends a flag.
				if( conflateRootFablic_ != fablic && fablic.canSetPostSame( conflateFablicPost_ ) )
				{
					// The flag is 1 when IsPostFablic reports this fablic on conflateFablicPost_,
					// and 0 otherwise. For example, clicking a card already on the post opens with
					// 1.
					int mode = conflateFablicPost_.IsPostFablic( fablic ) ? 1 : 0;

					deckStockSelect_g.Open( conflateAddFablic_, mode_, submode_, mode );
				}
				else
				{
					deckStockSelect_g.Open( conflateAddFablic_, DECK_MODE.DECK_MODE_, DECK_SUB_MODE.DECK_SUB_MODE_, 0 );
				}
				break;

			// The evolution, reincarnation and skill base modes open nothing. Each leaf stock
			// variant follows the conflate one-stock pattern against its own post field.
			case DECK_MODE.DECK_MODE_EVOLUTION:
				break;
			case DECK_MODE.DECK_MODE_EVOLUTION_LEAF_STOCK:
				conflateAddFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
				if( conflateRootFablic_ != fablic && fablic.canSetPost( evolutionFablicPost_ ) ){
					deckStockSelect_g.Open( conflateAddFablic_, mode_, submode_, 0 );
				}else{
					deckStockSelect_g.Open( conflateAddFablic_, DECK_MODE.DECK_MODE_, DECK_SUB_MODE.DECK_SUB_MODE_, 0 );
				}
				break;

			case DECK_MODE.DECK_MODE_REINCARNATION:
				break;
			case DECK_MODE.DECK_MODE_REINCARNATION_LEAF_STOCK:
				conflateAddFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
				if( conflateRootFablic_ != fablic && fablic.canSetPost( reincarnationFablicPost_ ) ){
					deckStockSelect_g.Open( conflateAddFablic_, mode_, submode_, 0 );
				}else{
					deckStockSelect_g.Open( conflateAddFablic_, DECK_MODE.DECK_MODE_, DECK_SUB_MODE.DECK_SUB_MODE_, 0 );
				}
				break;

			case DECK_MODE.DECK_MODE_SKILL:
				break;
			case DECK_MODE.DECK_MODE_SKILL_LEAF_STOCK:
				conflateAddFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
				if( conflateRootFablic_ != fablic && fablic.canSetPost( skillFablicPost_ ) ){
					deckStockSelect_g.Open( conflateAddFablic_, mode_, submode_, 0 );
				}else{
					deckStockSelect_g.Open( conflateAddFablic_, DECK_MODE.DECK_MODE_, DECK_SUB_MODE.DECK_SUB_MODE_, 0 );
				}
				break;
			
			case DECK_MODE.DECK_MODE_ITEM:
				break;
			
			case DECK_MODE.DECK_MODE_EQUIP_CONFLATE:
				// Mirrors character conflate, using equipConflateDeck_ and the equip selector. It
				// writes the same conflateRootFablic_ comparison and conflatePostFablic_ field.
				if( !equipConflateDeck_.IsConflateEffect ){
					if( conflateRootFablic_ != null ){
						conflatePostFablic_ = fablic;
						submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_LEAF;
						deckEquipSelect_g.Open( conflatePostFablic_, mode_, submode_, 0 );
					}
				}
				break;
			case DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_ONE_STOCK:
				conflateAddFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
				if( conflateRootFablic_ != fablic && fablic.canSetPost( equipConflateFablicPost_ ) ){

					deckEquipSelect_g.Open( conflateAddFablic_, mode_, submode_, 0 );
				}else{
					deckEquipSelect_g.Open( conflateAddFablic_, DECK_MODE.DECK_MODE_, DECK_SUB_MODE.DECK_SUB_MODE_, 0 );
				}
				break;
			case DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_STOCK:
				conflateAddFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
				// Same canSetPostSame-plus-flag scheme as character conflate leaf stock, checked
				// against equipConflateFablicPost_.
				if( conflateRootFablic_ != fablic && fablic.canSetPostSame( equipConflateFablicPost_ ) )
				{
					int mode = equipConflateFablicPost_.IsPostFablic( fablic ) ? 1 : 0;

					deckEquipSelect_g.Open( conflateAddFablic_, mode_, submode_, mode );
				}
				else
				{
					deckEquipSelect_g.Open( conflateAddFablic_, DECK_MODE.DECK_MODE_, DECK_SUB_MODE.DECK_SUB_MODE_, 0 );
				}
				break;

			case DECK_MODE.DECK_MODE_EQUIP_EVOLUTION:
				break;
			case DECK_MODE.DECK_MODE_EQUIP_EVOLUTION_LEAF_STOCK:
				conflateAddFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
				if( conflateRootFablic_ != fablic && fablic.canSetPost( equipEvolutionFablicPost_ ) ){
					deckEquipSelect_g.Open( conflateAddFablic_, mode_, submode_, 0 );
				}else{
					deckEquipSelect_g.Open( conflateAddFablic_, DECK_MODE.DECK_MODE_, DECK_SUB_MODE.DECK_SUB_MODE_, 0 );
				}
				break;

			case DECK_MODE.DECK_MODE_CHARACTER_LOOK:
				// Opens only while the sale is not changing, and always passes DECK_MODE_ and
				// DECK_SUB_MODE_, never mode_.
				if( !deckSale_g.deckSale_.IsChangingSale ){
					saleFablic_ = fablic;
					submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
					deckStockSelect_g.Open( saleFablic_, DECK_MODE.DECK_MODE_, DECK_SUB_MODE.DECK_SUB_MODE_, 0);
				}
				break;
			case DECK_MODE.DECK_MODE_CHARACTER_SALE_STOCK:
				saleFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
				
				// Sale stock has no root check; only canSetPostSame against the character sale
				// post decides which branch runs.
				CharacterConflatePost characterSalePost = deckSale_g.deckSale_.characterSale_.salePost_Character; 
				if( fablic.canSetPostSame( characterSalePost ) ){
					int mode = characterSalePost.IsPostFablic( fablic ) ? 1 : 0;
					deckStockSelect_g.Open( saleFablic_, mode_, submode_, mode);
				}else{
					deckStockSelect_g.Open( saleFablic_, DECK_MODE.DECK_MODE_, DECK_SUB_MODE.DECK_SUB_MODE_, 0);
				}
				break;
			case DECK_MODE.DECK_MODE_CHARACTER_SALE:
				break;

			case DECK_MODE.DECK_MODE_CHARACTER_DELIVERY_STOCK:
				saleFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;

				// Reads the same salePost_Character as sale stock, so the sale and delivery modes
				// both check against one post.
				CharacterConflatePost characterDeliveryPost = deckSale_g.deckSale_.characterSale_.salePost_Character; 
				if( fablic.canSetPostSame( characterDeliveryPost ) )
				{
					int mode = characterDeliveryPost.IsPostFablic( fablic ) ? 1 : 0;
					deckStockSelect_g.Open( saleFablic_, mode_, submode_, mode);
				}
				else
				{
					deckStockSelect_g.Open( saleFablic_, DECK_MODE.DECK_MODE_, DECK_SUB_MODE.DECK_SUB_MODE_, 0);
				}
				break;
			case DECK_MODE.DECK_MODE_CHARACTER_DELIVERY:
				break;
				
			case DECK_MODE.DECK_MODE_TACTICS_LOOK:
				// Unlike character look, this case has no IsChangingSale test and opens on every
				// click.
				saleFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
				deckTacticsSelect_g.Open( saleFablic_, DECK_MODE.DECK_MODE_, DECK_SUB_MODE.DECK_SUB_MODE_, 0);
				break;
			case DECK_MODE.DECK_MODE_TACTICS_SALE_STOCK:
				saleFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
				
				CharacterConflatePost tacticsSalePost = deckSale_g.deckSale_.tacticsSale_.salePost_Tactics; 
				if( fablic.canSetPostSame( tacticsSalePost ) ){
					int mode = tacticsSalePost.IsPostFablic( fablic ) ? 1 : 0;
					deckTacticsSelect_g.Open( saleFablic_, mode_, submode_, mode);
				}else{
					deckTacticsSelect_g.Open( saleFablic_, DECK_MODE.DECK_MODE_, DECK_SUB_MODE.DECK_SUB_MODE_, 0);
				}
				break;
			case DECK_MODE.DECK_MODE_TACTICS_SALE:
				break;
			
			case DECK_MODE.DECK_MODE_TACTICS_DELIVERY_STOCK:
				saleFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;

				// Delivery reuses salePost_Tactics, the same post checked by tactics sale stock.
				CharacterConflatePost tacticsDeliveryPost = deckSale_g.deckSale_.tacticsSale_.salePost_Tactics; 
				if( fablic.canSetPostSame( tacticsDeliveryPost ) )
				{
					int mode = tacticsDeliveryPost.IsPostFablic( fablic ) ? 1 : 0;
					deckTacticsSelect_g.Open( saleFablic_, mode_, submode_, mode);
				}
				else
				{
					deckTacticsSelect_g.Open( saleFablic_, DECK_MODE.DECK_MODE_, DECK_SUB_MODE.DECK_SUB_MODE_, 0);
				}
				break;
			case DECK_MODE.DECK_MODE_TACTICS_DELIVERY:
				break;

					
			case DECK_MODE.DECK_MODE_EQUIP_LOOK:
				// Like tactics look, this opens on every click with DECK_MODE_ and DECK_SUB_MODE_.
				saleFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
				deckEquipSelect_g.Open( saleFablic_, DECK_MODE.DECK_MODE_, DECK_SUB_MODE.DECK_SUB_MODE_, 0);
				break;
			case DECK_MODE.DECK_MODE_EQUIP_SALE_STOCK:
				saleFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
				
				CharacterConflatePost equipSalePost = deckSale_g.deckSale_.equipSale_.salePost_Equip; 
				if( fablic.canSetPostSame( equipSalePost ) ){
					int mode = equipSalePost.IsPostFablic( fablic ) ? 1 : 0;
					deckEquipSelect_g.Open( saleFablic_, mode_, submode_, mode);
				}else{
					deckEquipSelect_g.Open( saleFablic_, DECK_MODE.DECK_MODE_, DECK_SUB_MODE.DECK_SUB_MODE_, 0);
				}
				break;
			case DECK_MODE.DECK_MODE_EQUIP_SALE:
				break;

			case DECK_MODE.DECK_MODE_EQUIP_DELIVERY_STOCK:
				saleFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;

				// Delivery reuses salePost_Equip, the same post checked by equip sale stock.
				CharacterConflatePost equipDeliveryPost = deckSale_g.deckSale_.equipSale_.salePost_Equip; 
 				if( fablic.canSetPostSame( equipDeliveryPost ) )
				{
					int mode = equipDeliveryPost.IsPostFablic( fablic ) ? 1 : 0;
					deckEquipSelect_g.Open( saleFablic_, mode_, submode_, mode);
				}
				else
				{
					deckEquipSelect_g.Open( saleFablic_, DECK_MODE.DECK_MODE_, DECK_SUB_MODE.DECK_SUB_MODE_, 0);
				}
				break;
			case DECK_MODE.DECK_MODE_EQUIP_DELIVERY:
				break;
			
			// Storage has no effect or root check; any click records the post fablic and opens the
			// stock selector in SELECT_LEAF.
			case DECK_MODE.DECK_MODE_STORAGE:
				storagePostFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_LEAF;
				deckStockSelect_g.Open( storagePostFablic_, mode_, submode_, 0 );
				break;
			
			case DECK_MODE.DECK_MODE_STORAGE_LEAF_ONE_STOCK:
				storageAddFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
				// Only canSetPost against storageFablicPost_ is tested; there is no comparison
				// with a root fablic as in the conflate cases.
				if( fablic.canSetPost( storageFablicPost_ ) ){

					deckStockSelect_g.Open( storageAddFablic_, mode_, submode_, 0 );
				}else{
					deckStockSelect_g.Open( storageAddFablic_, DECK_MODE.DECK_MODE_, DECK_SUB_MODE.DECK_SUB_MODE_, 0 );
				}
				break;
				
			case DECK_MODE.DECK_MODE_STORAGE_LEAF_STOCK:
				storageAddFablic_ = fablic;
				submode_ = DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK;
				// Flag 1 marks a fablic that IsPostFablic finds on storageFablicPost_; any other
				// accepted fablic gets 0.
				if( fablic.canSetPostSame( storageFablicPost_ ) ){
					int mode = storageFablicPost_.IsPostFablic( fablic ) ? 1 : 0;

					deckStockSelect_g.Open( storageAddFablic_, mode_, submode_, mode );
				}else{
					deckStockSelect_g.Open( storageAddFablic_, DECK_MODE.DECK_MODE_, DECK_SUB_MODE.DECK_SUB_MODE_, 0 );
				}
				break;
		}
	}
	
	/// <summary>
	/// Plays the sound first, so it plays even when no preview flag is set and the mode stays the
	/// same.
	/// </summary>
	public void onDirectStock(){
		ServiceLocator<SoundPlayer>.Instance.sePlay ("se005");

		// The flags are tested in order character, tactics, equip, so if several are true the
		// first one wins.
		if( deck_g.preview_.isCharacterMode ){
			// Saved before SetMode runs, so directPreMode_ holds the mode that was active when the
			// button was pressed.
			directPreMode_ = mode_;
			SetMode( DECK_MODE.DECK_MODE_DIRECT_CHARACTER_STOCK );
		}else if( deck_g.preview_.isTacticsMode ){
			directPreMode_ = mode_;
			SetMode( DECK_MODE.DECK_MODE_DIRECT_TACTICS_STOCK );
		}else if( deck_g.preview_.isEquipMode ){
			directPreMode_ = mode_;
			SetMode( DECK_MODE.DECK_MODE_DIRECT_EQUIP_STOCK );
		}
	}
}
