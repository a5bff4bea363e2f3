/*
 * Popup for one tactics card that shows its image and status and sets the enter, swap and remove
 * buttons from the deck mode and sub-mode. It waits 4096 units to the left. Open slides it in only
 * when given a card, and Close slides it out and restores the default 75x75 icon. The backdrop and
 * button handlers forward to Deck2Back.
 */
using UnityEngine;

public class Deck2TacticsSelect : MonoBehaviour
{
	private const float ScreenOut_ = 4096.0f;

	public UIButton back_g = null;
	public UIButton enter_g = null;
	public UIButton swap_g = null;
	public UIButton remove_g = null;
	public SimpleSprite icon_g = null;
	public TacticsStatusSprite tacticsStatus_g = null;

	Texture defaultTex_ = null;

	Deck2Back deckBack_ = null;
	TacticsTableAccessor tacticsTable_ = null;

	void Start()
	{
		// Fixes the panel at z -16 and pushes it off screen; Open with a non-null card adds the
		// shift back.
		transform.localPosition = Vector3.forward * -16.0f;
		Vector3 postion = transform.localPosition;
		postion.x -= ScreenOut_;
		transform.localPosition = postion;

		// The icon's starting texture is kept so that Close can restore it after Open swaps in a
		// card's texture.
		defaultTex_ = icon_g.gameObject.renderer.material.mainTexture;

		deckBack_ = Deck2Back.Instance;
		tacticsTable_ = Singleton< TacticsTableAccessor >.Instance;

		// A backdrop sized to twice the configured screen, active only while the popup is open.
		back_g.Setup( ServiceLocator<Configs>.Instance.ScreenWidth * 2,
		 ServiceLocator<Configs>.Instance.ScreenHeight * 2);
		back_g.gameObject.active = false;
	}
	
	void Update()
	{
	}

	public void Open( CharacterConflateFablic fablic, Deck2Back.DECK_MODE mode, Deck2Back.DECK_SUB_MODE submode, int modeFlag = 0 )
	{
		// Buttons are reset first: enter is shown and enabled, and swap and remove are hidden and
		// disabled. The backdrop is activated even when fablic is null, though the panel then does
		// not move.
		tacticsStatus_g.gameObject.SetActiveRecursively ( false );
		enter_g.gameObject.active = true;
		enter_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
		swap_g.gameObject.active = false;
		swap_g.SetControlState( UIButton.CONTROL_STATE.DISABLE );
		remove_g.gameObject.active = false;
		remove_g.SetControlState( UIButton.CONTROL_STATE.DISABLE );

		back_g.gameObject.active = true;

		if( fablic != null ) {

			Vector3 postion = transform.localPosition;
			postion.x += ScreenOut_;
			transform.localPosition = postion;

			// 戦術
			fablic.ParentBase.Deck.ClickCardFablic( fablic );

			GameObject stockObj = fablic.ParentBase.StockBaseObj;
			Deck2TacticsBG tacticsBG = stockObj.GetComponent< Deck2TacticsBG >();

			SimpleSprite baseSprite = null;
			if( tacticsBG != null ) baseSprite = tacticsBG.baseSprite_g;

			if( baseSprite != null ) {
				// Copies the card's own texture into the icon and lays it out at 120x160.
				icon_g.gameObject.renderer.material.mainTexture = baseSprite.gameObject.renderer.material.mainTexture;

				Vector2 centerPos = new Vector2( 0.0f,  160.0f  );
				Vector2 sizePos = new Vector2( 120.0f, 160.0f );

				icon_g.Setup(120, 160, centerPos, sizePos);
			}
			// Status is cast directly, so it must be a TacticsStatus.
			TacticsStatus tacticsStatus = (TacticsStatus)fablic.ParentBase.Status;

			tacticsStatus_g.setTacticsStatusSprite ( tacticsStatus, tacticsTable_ );
			tacticsStatus_g.gameObject.SetActiveRecursively ( true );

			// Example: DECK_MODE_ATK_TACTICS_STOCK with DECK_SUB_MODE_SELECT_STOCK gives an
			// enabled enter button and no remove button, while the same mode with SELECT_BASE
			// shows an enabled swap button and remove button. Modes not listed keep the reset
			// state.
			switch( mode ) {
			default:
				break;

			case Deck2Back.DECK_MODE.DECK_MODE_ATK:	// 攻め
			case Deck2Back.DECK_MODE.DECK_MODE_DEF:	// 守り
			case Deck2Back.DECK_MODE.DECK_MODE_QST:	// 究極
			case Deck2Back.DECK_MODE.DECK_MODE_SG1:	// 奥義１
			case Deck2Back.DECK_MODE.DECK_MODE_SG2:	// 奥義２

				if( submode == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE ) {
					SetEnterButtonState( true, true );
					SetRemoveButtonState( true, true );
				}

				break;

			case Deck2Back.DECK_MODE.DECK_MODE_ATK_TACTICS_STOCK:	// 攻め
			case Deck2Back.DECK_MODE.DECK_MODE_DEF_TACTICS_STOCK:	// 守り
			case Deck2Back.DECK_MODE.DECK_MODE_QST_TACTICS_STOCK:	// 究極
			case Deck2Back.DECK_MODE.DECK_MODE_SG1_TACTICS_STOCK:	// 奥義１
			case Deck2Back.DECK_MODE.DECK_MODE_SG2_TACTICS_STOCK:	// 奥義２

				if( submode == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE ) {
					SetEnterButtonState( true, true );
					SetRemoveButtonState( true, true );
				}
				else if( submode == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK ) {
					SetEnterButtonState( false, true );
					SetRemoveButtonState( false, false );
				}
				break;

			case Deck2Back.DECK_MODE.DECK_MODE_TACTICS_SALE_STOCK:	// 戦術売却
			case Deck2Back.DECK_MODE.DECK_MODE_TACTICS_DELIVERY_STOCK:	// 戦術宅配

				if( submode == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK ) {

					// A card that cannot be sold gets a disabled enter button and no remove
					// button. When it can be sold, modeFlag 0 enables enter and any other value
					// shows remove instead.
					if( fablic.canSale() ) {
						if( modeFlag == 0 ) {
							SetEnterButtonState( false, true );
							SetRemoveButtonState( false, false );
						}
						else {
							SetEnterButtonState( false, false );
							SetRemoveButtonState( true, true );
						}
					}
					else {
						SetEnterButtonState( false, false );
						SetRemoveButtonState( false, false );
					}
				}
				break;

			case Deck2Back.DECK_MODE.DECK_MODE_: {

					// Leaves enter shown but disabled and remove hidden.
					SetEnterButtonState( false, false );
					SetRemoveButtonState( false, false );

				} break;
			}
		}
	}

	public void Close()
	{
		// Undoes the shift that Open adds, so it only restores the layout after an Open that was
		// given a card.
		Vector3 postion = transform.localPosition;
		postion.x -= ScreenOut_;
		transform.localPosition = postion;

		icon_g.gameObject.renderer.material.mainTexture = defaultTex_;

		Vector2 centerPos = new Vector2( 0.0f,  75.0f  );
		Vector2 sizePos = new Vector2( 75.0f, 75.0f );

		icon_g.Setup(75, 75, centerPos, sizePos);

		back_g.gameObject.active = false;
	}

	/// <summary>
	/// swap true hides enter and shows swap in its place; valid sets whether the visible one is
	/// enabled, and the hidden one is always disabled.
	/// </summary>
	void SetEnterButtonState( bool swap, bool valid )
	{
		// 決定ボタン

		if( swap ) {

			enter_g.gameObject.active = false;
			enter_g.SetControlState( UIButton.CONTROL_STATE.DISABLE );
			swap_g.gameObject.active = true;

			if( valid ) swap_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
			else swap_g.SetControlState( UIButton.CONTROL_STATE.DISABLE );
		}
		else {

			enter_g.gameObject.active = true;

			if( valid ) enter_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
			else enter_g.SetControlState( UIButton.CONTROL_STATE.DISABLE );

			swap_g.gameObject.active = false;
			swap_g.SetControlState( UIButton.CONTROL_STATE.DISABLE );
		}
	}

	/// <summary>
	/// When visible is false, remove is hidden and disabled whatever valid says.
	/// </summary>
	void SetRemoveButtonState( bool visible, bool valid )
	{
		// 解放ボタン

		if( visible ) {

			remove_g.gameObject.active = true;

			if( valid ) remove_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
			else remove_g.SetControlState( UIButton.CONTROL_STATE.DISABLE );
		}
		else {
			remove_g.gameObject.active = false;
			remove_g.SetControlState( UIButton.CONTROL_STATE.DISABLE );
		}
	}

	public void onClose()
	{
		deckBack_.onClose();
	}

	public void onSelectEnter()
	{
		deckBack_.onSelectEnter();
	}

	public void onStockRemove()
	{
		deckBack_.onStockRemove();
	}
}
