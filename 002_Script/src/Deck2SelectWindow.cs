/*
 * Menu window of the deck scene that chooses between deck building, sale, storage and extension.
 * Button handlers only record a pending choice in nextMode_. Update acts on that choice on a later
 * frame, and only while selectMode_ is SELECT_MODE_, then clears it. Awake registers the window
 * with the Deck2Back singleton and shows the black mask. Open and Close move all four anchor
 * groups along y by ScreenOut_ together.
 */
using UnityEngine;

public class Deck2SelectWindow : MonoBehaviour {

	private const float ScreenOut_ = 4096.0f;
	
	// 共通オブジェクトの
	public DeckScene deck_g = null;
	public Deck2Back deckBack_g = null;
	
	public GameObject offsetCC_g;
	public GameObject offsetCT_g;
	public GameObject offsetLB_g;
	public GameObject offsetRB_g;

	public PackedSprite bgSprite_g;

	public UIButton closeButton_g;
	public UIButton deckButton_g;
	public UIButton saleButton_g;
	public UIButton storageButton_g;
	public UIButton extendButton_g;
	public Transform addCharacterLimitPos_g;
	public Transform addStorageCharacterLimitPos_g;

	public UIButton maskObj_g;

	/// <summary>
	/// Pending button choice; NEXT_MODE_NOT means there is nothing to handle.
	/// </summary>
	private ON_BUTTON_NEXT_MODE nextMode_ = ON_BUTTON_NEXT_MODE.NEXT_MODE_NOT;

	public enum SELECT_MODE
	{
		SELECT_MODE_DECK,
		SELECT_MODE_SALE,
		SELECT_MODE_STORAGE,
		SELECT_MODE_EXTEND,
		/// <summary>
		/// The idle value; Update handles button choices only while selectMode_ equals it.
		/// </summary>
		SELECT_MODE_,
	}

	/// <summary>
	/// While any other mode is set, Update ignores presses; ResetSelectMode lets presses take
	/// effect again.
	/// </summary>
	public void SetSelectMode(SELECT_MODE mode)
	{
		selectMode_ = mode;
	}

	public void ResetSelectMode()
	{
		selectMode_ = SELECT_MODE.SELECT_MODE_;
	}

	private SELECT_MODE selectMode_ = SELECT_MODE.SELECT_MODE_;

	private enum ON_BUTTON_NEXT_MODE
	{
		NEXT_MODE_DECK,
		NEXT_MODE_SALE,
		NEXT_MODE_STORAGE,
		NEXT_MODE_EXTEND,
		NEXT_MODE_CLOSE,
		NEXT_MODE_NOT,
	}
	
	/// <summary>
	/// Runs before Start. The mask is shown immediately, and the window is stored as
	/// deckBack_g.deckSelect_g so Deck2Back can reach it.
	/// </summary>
	void Awake()
	{
		blackMaskOn();

		deck_g = FindObjectOfType(typeof(DeckScene)) as DeckScene;
		deckBack_g = Deck2Back.Instance;
		deckBack_g.deckSelect_g = this;

		nextMode_ = ON_BUTTON_NEXT_MODE.NEXT_MODE_NOT;

		selectMode_ = SELECT_MODE.SELECT_MODE_;
	}

	void Start () {
		// 画面の左上中央に持っていく
		gameObject.transform.localPosition = Vector3.zero;

		// The background is made 10 units wider and taller than the configured screen size.
		bgSprite_g.Setup(ServiceLocator<Configs>.Instance.ScreenWidth + 10,ServiceLocator<Configs>.Instance.ScreenHeight + 10);
		
		closeButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		deckButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		saleButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		storageButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		extendButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		// Reparents the two limit displays owned by deckBack_g.deck_g under this window's anchor
		// transforms and zeroes their local positions so they sit exactly on the anchors.
		deckBack_g.deck_g.addMaxCharacter_.addCharacterLimit_.transform.parent = addCharacterLimitPos_g;
		deckBack_g.deck_g.addMaxCharacter_.addStorageCharacterLimit_.transform.parent = addStorageCharacterLimitPos_g;			
		deckBack_g.deck_g.addMaxCharacter_.addCharacterLimit_.transform.localPosition = Vector3.zero;
		deckBack_g.deck_g.addMaxCharacter_.addStorageCharacterLimit_.transform.localPosition = Vector3.zero;
		maskObj_g.Setup(Screen.width * 2, Screen.height * 2);
	}
	
	void Update ()
	{
		if (selectMode_ == SELECT_MODE.SELECT_MODE_)
		{
			if (nextMode_ != ON_BUTTON_NEXT_MODE.NEXT_MODE_NOT)
			{
				// Deck and sale close this window and set selectMode_, so later presses are
				// ignored; storage and close leave selectMode_ idle.
				switch (nextMode_)
				{
				case ON_BUTTON_NEXT_MODE.NEXT_MODE_DECK:
					deckBack_g.SetQuestCharacter();
					deckBack_g.SetMode(Deck2Back.DECK_MODE.DECK_MODE_QST);
					Close();
					selectMode_ = SELECT_MODE.SELECT_MODE_DECK;
					break;
				case ON_BUTTON_NEXT_MODE.NEXT_MODE_SALE:
					deckBack_g.SetLookCharacter();
					deckBack_g.SetMode(Deck2Back.DECK_MODE.DECK_MODE_CHARACTER_LOOK);
					Close();
					selectMode_ = SELECT_MODE.SELECT_MODE_SALE;
					break;
				case ON_BUTTON_NEXT_MODE.NEXT_MODE_STORAGE:
					deckBack_g.onTabStorageButton();
					break;
				case ON_BUTTON_NEXT_MODE.NEXT_MODE_EXTEND:
					{
						deckBack_g.deck_g.addMaxCharacter_.createAddCharacterWindow();
						selectMode_ = SELECT_MODE.SELECT_MODE_EXTEND;
					}
					break;
				case ON_BUTTON_NEXT_MODE.NEXT_MODE_CLOSE:
					deck_g.returnPrevScene();
					break;
				default:
					break;
				}
				// Cleared after any branch, so each press is acted on once.
				nextMode_ = ON_BUTTON_NEXT_MODE.NEXT_MODE_NOT;
			}
		}
	}

	/// <summary>
	/// Open adds ScreenOut_ on y to every group and Close subtracts it, so calling either one twice
	/// in a row moves the groups twice as far.
	/// </summary>
	public void Open()
	{
		Vector3 pos = offsetCC_g.transform.localPosition;
		pos.y += ScreenOut_;
		offsetCC_g.transform.localPosition = pos;
		
		pos = offsetCT_g.transform.localPosition;
		pos.y += ScreenOut_;
		offsetCT_g.transform.localPosition = pos;
		
		pos = offsetLB_g.transform.localPosition;
		pos.y += ScreenOut_;
		offsetLB_g.transform.localPosition = pos;
		
		pos = offsetRB_g.transform.localPosition;
		pos.y += ScreenOut_;
		offsetRB_g.transform.localPosition = pos;
	}
	
	public void Close()
	{
		Vector3 pos = offsetCC_g.transform.localPosition;
		pos.y -= ScreenOut_;
		offsetCC_g.transform.localPosition = pos;
		
		pos = offsetCT_g.transform.localPosition;
		pos.y -= ScreenOut_;
		offsetCT_g.transform.localPosition = pos;
		
		pos = offsetLB_g.transform.localPosition;
		pos.y -= ScreenOut_;
		offsetLB_g.transform.localPosition = pos;
		
		pos = offsetRB_g.transform.localPosition;
		pos.y -= ScreenOut_;
		offsetRB_g.transform.localPosition = pos;
	}

	/// <summary>
	/// Each handler is ignored while deckMode_g reports IsConfirmingStorage; only the deck and sale
	/// handlers play a sound.
	/// </summary>
	private void onCloseButton()
	{
		if (deckBack_g.deckMode_g.IsConfirmingStorage == false)
		{
			nextMode_ = ON_BUTTON_NEXT_MODE.NEXT_MODE_CLOSE;			
		}
	}

	private void onDeckButton()
	{
		if (deckBack_g.deckMode_g.IsConfirmingStorage == false)
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			nextMode_ = ON_BUTTON_NEXT_MODE.NEXT_MODE_DECK;			
		}
	}
	
	private void onSaleButton()
	{
		if (deckBack_g.deckMode_g.IsConfirmingStorage == false)
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			nextMode_ = ON_BUTTON_NEXT_MODE.NEXT_MODE_SALE;			
		}
	}

	private void onStorageButton()
	{
		if (deckBack_g.deckMode_g.IsConfirmingStorage == false)
		{
			nextMode_ = ON_BUTTON_NEXT_MODE.NEXT_MODE_STORAGE;			
		}
	}
	
	private void onExtendButton()
	{
		if (deckBack_g.deckMode_g.IsConfirmingStorage == false)
		{
			nextMode_ = ON_BUTTON_NEXT_MODE.NEXT_MODE_EXTEND;			
		}
	}
	
	private void blackMaskOn()
	{
		maskObj_g.gameObject.active = true;
	}

	public void blackMaskOff()
	{
		maskObj_g.gameObject.active = false;
	}

}
