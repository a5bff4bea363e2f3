/*
 * Drives a storage panel that waits 4096 units to the left of its authored spot. Open slides it
 * into view and Close slides it back by moving the same five anchor objects. While it is open, it
 * follows the characters of one CharacterConflatePost. It records each character's stock object
 * parent and local transform, moves those objects under the fablicCenter_g slots, and later puts
 * them back from the record. Button handlers switch between moving deck-to-storage and
 * storage-to-deck and pass the work on to the Deck2Back, DeckScene and DeckStorage references
 * fetched in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class Deck2Storage : MonoBehaviour
{
	/// <summary>
	/// MOVE_MODE_ is the value set in Start before any direction is chosen; the other two values
	/// say which way characters are being moved.
	/// </summary>
	public enum MOVE_MODE
	{
		DECK_TO_STORAGE,
		STORAGE_TO_DECK,
		MOVE_MODE_
	}

	/// <summary>
	/// Horizontal shift used by Start, Open and Close; each Open adds it and each Close takes it
	/// away, so the panel only returns to its authored place when calls come in that order.
	/// </summary>
	private const float ScreenOut_ = 4096.0f;

	public GameObject offsetCB_g = null;
	public GameObject offsetCC_g = null;
	public GameObject offsetLB_g = null;
	public GameObject offsetLT_g = null;
	public GameObject offsetRT_g = null;

	/// <summary>
	/// True when DeckStorage.CanMove is false; the panel is then browse-only, with the radio
	/// buttons hidden and the add and run buttons disabled.
	/// </summary>
	private bool viewMode_ = false;

	public UIButton characterButton_g = null;
	public UIButton storageButton_g = null;
	public UIRadioBtn characterRadioBtn_g = null;
	public UIRadioBtn storageRadioBtn_g = null;
	public UIButton addButton_g = null;
	public PackedSprite toDeckSprite_g = null;
	public PackedSprite toStorageSprite_g = null;

	public Transform vacancySpaceTextPos_g = null;
	public Transform viewModeTextPos_g = null;
	public UIButton maskObj_ = null;
	public UIButton selectLeaf_ = null;

	/// <summary>
	/// Display slots matched by index to fablicList_: the i-th tracked character goes under slot i,
	/// so there must be at least as many slots as characters in a post.
	/// </summary>
	public List<Transform> fablicCenter_g = null;
	/// <summary>
	/// These five lists run in parallel: index i in each refers to the same character, holding its
	/// component and then its recorded parent, local position, rotation and scale.
	/// </summary>
	List<CharacterConflateFablic> fablicList_ = null;
	List<Transform> fablicParentList_ = null;
	List<Vector3> fablicLocalPosList_ = null;
	List<Quaternion> fablicLocalRotList_ = null;
	List<Vector3> fablicLocalSclList_ = null;

	public GameObject storageSettingObjParent_ = null;
	public CharacterConflatePost dummyStoragePost_ = null;
	public UIButton storageRun_ = null;

	public SpriteText storageLeafNum_ = null;
	public SpriteText storageMaxNum_ = null;

	//キャンセル
    [SerializeField]
    public UIButton cancelButton_g = null;

	Deck2Back deckBack_ = null;
	DeckScene deck_ = null;
	DeckMode deckMode_ = null;
	DeckStorage deckStorage_ = null;

	public MOVE_MODE moveMode_ = MOVE_MODE.MOVE_MODE_;

	void Start()
	{
		//Screen初期位置調整
		Vector3 postion = offsetCB_g.transform.localPosition;
		// The panel starts hidden; Open adds the same amount back, so the authored position is
		// where the panel shows.
		postion.x -= Deck2Storage.ScreenOut_;
		offsetCB_g.transform.localPosition = postion;
		postion = offsetCC_g.transform.localPosition;
		postion.x -= Deck2Storage.ScreenOut_;
		offsetCC_g.transform.localPosition = postion;
		postion = offsetLB_g.transform.localPosition;
		postion.x -= Deck2Storage.ScreenOut_;
		offsetLB_g.transform.localPosition = postion;
		postion = offsetLT_g.transform.localPosition;
		postion.x -= Deck2Storage.ScreenOut_;
		offsetLT_g.transform.localPosition = postion;
		postion = offsetRT_g.transform.localPosition;
		postion.x -= Deck2Storage.ScreenOut_;
		offsetRT_g.transform.localPosition = postion;
		
		fablicList_ = new List<CharacterConflateFablic>();
		fablicParentList_ = new List<Transform>();
		fablicLocalPosList_ = new List<Vector3>();
		fablicLocalRotList_ = new List<Quaternion>();
		fablicLocalSclList_ = new List<Vector3>();
		
		// Deck2Back.Instance must already exist here, because the other three references are all
		// read from it.
		deckBack_ = Deck2Back.Instance;
		deck_ = deckBack_.deck_g;
		deckMode_ = deckBack_.deckMode_g;
		deckStorage_ = deckBack_.storageDeck_;

		// DeckStorage's shared vacancy and view-mode texts are moved under this panel's anchor
		// points so they draw here; both vacancy texts start hidden.
		deckStorage_.vacancySpaceText_.transform.parent = vacancySpaceTextPos_g.transform;
		deckStorage_.vacancySpaceText_.transform.localPosition = Vector3.zero;
		deckStorage_.vacancySpaceText_.gameObject.SetActiveRecursively( false );
		deckStorage_.vacancySpace0Text_.transform.parent = vacancySpaceTextPos_g.transform;
		deckStorage_.vacancySpace0Text_.transform.localPosition = Vector3.zero;
		deckStorage_.vacancySpace0Text_.gameObject.SetActiveRecursively( false );
		deckStorage_.viewModeText_.transform.parent = viewModeTextPos_g.transform;
		deckStorage_.viewModeText_.transform.localPosition = Vector3.zero;

		// DeckStorage is handed this panel's cancel button.
		deckStorage_.cancelButton_ = cancelButton_g;

		moveMode_ = MOVE_MODE.MOVE_MODE_;
		viewMode_ = false;

    	toDeckSprite_g.gameObject.SetActiveRecursively( false );
    	toStorageSprite_g.gameObject.SetActiveRecursively( false );

		characterButton_g.gameObject.SetActiveRecursively( false );
		storageButton_g.gameObject.SetActiveRecursively( false );

		characterRadioBtn_g.gameObject.SetActiveRecursively( false );
		storageRadioBtn_g.gameObject.SetActiveRecursively( false );

		// The mask button is sized to twice the screen width and height and starts inactive.
		maskObj_.Setup( Screen.width * 2, Screen.height * 2 );
		maskObj_.gameObject.active = false;
	}
	
	void Update()
	{
	}

	public void Open( CharacterConflatePost post ){
		
		//Screen初期位置調整
		Vector3 postion = offsetCB_g.transform.localPosition;
		postion.x += Deck2Storage.ScreenOut_;
		offsetCB_g.transform.localPosition = postion;
		postion = offsetCC_g.transform.localPosition;
		postion.x += Deck2Storage.ScreenOut_;
		offsetCC_g.transform.localPosition = postion;
		postion = offsetLB_g.transform.localPosition;
		postion.x += Deck2Storage.ScreenOut_;
		offsetLB_g.transform.localPosition = postion;
		postion = offsetLT_g.transform.localPosition;
		postion.x += Deck2Storage.ScreenOut_;
		offsetLT_g.transform.localPosition = postion;
		postion = offsetRT_g.transform.localPosition;
		postion.x += Deck2Storage.ScreenOut_;
		offsetRT_g.transform.localPosition = postion;
	
		// The leaf count shows how many characters the post holds, and "0" when its list is null.
		if (post.PostCharacterList != null) {
			storageLeafNum_.Text = post.PostCharacterList.Count.ToString ();
		} else {
			storageLeafNum_.Text = "0";
		}
		storageMaxNum_.Text = deckBack_.storageDeck_.MaxCount.ToString ();
		
		// viewMode_ is the inverse of CanMove. For example, CanMove false gives viewMode_ true,
		// which shows the plain character and storage buttons, hides the radio buttons and
		// disables add.
		viewMode_ = deckStorage_.CanMove ? false : true;

		if( viewMode_ == false ){

			characterRadioBtn_g.gameObject.SetActiveRecursively (true);
			storageRadioBtn_g.gameObject.SetActiveRecursively (true);

			characterButton_g.gameObject.SetActiveRecursively (false);
			storageButton_g.gameObject.SetActiveRecursively (false);

			addButton_g.SetControlState (UIButton.CONTROL_STATE.NORMAL);

		} else {
			characterRadioBtn_g.gameObject.SetActiveRecursively (false);
			storageRadioBtn_g.gameObject.SetActiveRecursively (false);

			characterButton_g.gameObject.SetActiveRecursively (true);
			storageButton_g.gameObject.SetActiveRecursively (true);

			addButton_g.SetControlState (UIButton.CONTROL_STATE.DISABLE);
		}

		// The run button is disabled in view mode, and also when the post has no characters, in
		// which case the selectLeaf_ hint is shown; otherwise the run button keeps its current
		// state and only the hint is hidden.
		if( viewMode_ == true ){

		// 閲覧モードなら実行不可
			storageRun_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
			selectLeaf_.gameObject.active = false;

		} else if (post.PostCharacterList == null || post.PostCharacterList.Count == 0) {

		// ストレージなしの状態で実行不可
			storageRun_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
			selectLeaf_.gameObject.active = true;

		} else {

			selectLeaf_.gameObject.active = false;
		}
		
		//fablic位置を変更
		SetPostFablicPosition ();
	}

	/// <summary>
	/// Reverses Open's shift, blanks both counters and puts any tracked characters back where they
	/// were recorded.
	/// </summary>
	public void Close(){

		//Screen初期位置調整
		Vector3 postion = offsetCB_g.transform.localPosition;
		postion.x -= Deck2Storage.ScreenOut_;
		offsetCB_g.transform.localPosition = postion;
		postion = offsetCC_g.transform.localPosition;
		postion.x -= Deck2Storage.ScreenOut_;
		offsetCC_g.transform.localPosition = postion;
		postion = offsetLB_g.transform.localPosition;
		postion.x -= Deck2Storage.ScreenOut_;
		offsetLB_g.transform.localPosition = postion;
		postion = offsetLT_g.transform.localPosition;
		postion.x -= Deck2Storage.ScreenOut_;
		offsetLT_g.transform.localPosition = postion;
		postion = offsetRT_g.transform.localPosition;
		postion.x -= Deck2Storage.ScreenOut_;
		offsetRT_g.transform.localPosition = postion;

		// 表示クリア
		storageLeafNum_.Text = "-";
		storageMaxNum_.Text = "-";
		
		//fablic位置を変更
		ResetPostFablicPosition ();
	}
	
	/// <summary>
	/// Sets the run button from state, then refreshes the counters and the selectLeaf_ hint from
	/// post. The hint shows when the list is null or empty. It then swaps the tracked characters
	/// for post's characters. In DECK_MODE_STORAGE they are moved into the display slots. In
	/// DECK_MODE_STORAGE_LEAF_STOCK the Deck2Back button is enabled only if post holds at least one
	/// character. With a null post, only the run button and the hidden hint change.
	/// </summary>
	public void SetStoragePost( CharacterConflatePost post, bool state ){

		if (state) {
			storageRun_.SetControlState (UIButton.CONTROL_STATE.NORMAL);
		} else {
			storageRun_.SetControlState (UIButton.CONTROL_STATE.DISABLE);
		}

		selectLeaf_.gameObject.active = false;

		if ( post != null ) {
			if (post.PostCharacterList != null) {
				storageLeafNum_.Text = post.PostCharacterList.Count.ToString ();
				if (post.PostCharacterList.Count == 0) {
					selectLeaf_.gameObject.active = true;
				}
			}else{
				storageLeafNum_.Text = "0";
			selectLeaf_.gameObject.active = true;
			}
			storageMaxNum_.Text = deckBack_.storageDeck_.MaxCount.ToString ();
			
			// The previous post's objects are put back before the lists are cleared; clearing
			// first would lose their recorded parents and leave them under the slots.
			ResetPostFablicPosition();
			ClearPostFablicPosition();
			RegistPostFablicPosition( post );

			if (deckBack_.Mode == Deck2Back.DECK_MODE.DECK_MODE_STORAGE) {
				SetPostFablicPosition ();
			} else if (deckBack_.Mode == Deck2Back.DECK_MODE.DECK_MODE_STORAGE_LEAF_STOCK) {
				deckBack_.deckBackButton_g.CharacterConflateButton( (post.PostCharacterList != null && post.PostCharacterList.Count > 0) );
			}
		}
	}

	/// <summary>
	/// Only forgets the records; no object is moved.
	/// </summary>
	void ClearPostFablicPosition()
	{
		fablicList_.Clear ();
		fablicParentList_.Clear ();
		fablicLocalPosList_.Clear ();
		fablicLocalRotList_.Clear ();
		fablicLocalSclList_.Clear ();
	}
	
	/// <summary>
	/// Reads each stock object's transform as it is now without moving it, so it must run before
	/// SetPostFablicPosition. A null list records nothing.
	/// </summary>
	void RegistPostFablicPosition( CharacterConflatePost post )
	{
		List<CharacterConflateFablic> fablicList = post.PostCharacterList;
		if( fablicList == null ) return;

		for( int i=0; i<fablicList.Count; i++ ) {
			GameObject stockObj = fablicList[i].ParentBase.StockBaseObj;
			
			fablicList_.Add( fablicList[i] );
			fablicParentList_.Add( stockObj.transform.parent );
			fablicLocalPosList_.Add( stockObj.transform.localPosition );
			fablicLocalRotList_.Add( stockObj.transform.localRotation );
			fablicLocalSclList_.Add( stockObj.transform.localScale );
		}
	}
	
	/// <summary>
	/// Moves each tracked stock object under its matching slot with zero offset, identity rotation
	/// and unit scale.
	/// </summary>
	void SetPostFablicPosition()
	{
		for( int i=0; i<fablicList_.Count; i++ ) {
			GameObject stockObj = fablicList_[i].ParentBase.StockBaseObj;
			
			stockObj.transform.parent = fablicCenter_g[i].transform;
			stockObj.transform.localPosition = Vector3.zero;
			stockObj.transform.localRotation = Quaternion.identity;
			stockObj.transform.localScale = Vector3.one;
		}
	}
	
	/// <summary>
	/// Puts each tracked object back under its recorded parent with its recorded local position,
	/// rotation and scale; with empty lists it does nothing.
	/// </summary>
	void ResetPostFablicPosition()
	{
		for( int i=0; i<fablicList_.Count; i++ ) {
			GameObject stockObj = fablicList_[i].ParentBase.StockBaseObj;
			
			stockObj.transform.parent = fablicParentList_[i];
			stockObj.transform.localPosition = fablicLocalPosList_[i];
			stockObj.transform.localRotation = fablicLocalRotList_[i];
			stockObj.transform.localScale = fablicLocalSclList_[i];
		}
	}

	//デフォルトキャラから
	public void initCharacterMode(){
		// Enters deck-to-storage without the guard or sound that changeCharacterFromButton uses:
		// run is disabled, the to-storage sprite is shown and both vacancy texts are hidden.
		moveMode_ = MOVE_MODE.DECK_TO_STORAGE;

		storageRun_.SetControlState(UIButton.CONTROL_STATE.DISABLE);

		deck_.changeCharacter();

		toDeckSprite_g.gameObject.SetActiveRecursively( false );
		toStorageSprite_g.gameObject.SetActiveRecursively( true );

		deckStorage_.vacancySpaceText_.gameObject.SetActiveRecursively( false );
		deckStorage_.vacancySpace0Text_.gameObject.SetActiveRecursively( false );
	}

	public void changeCharacterFromButton(){
		// Acts only when the direction actually changes, or always in view mode. It plays se005,
		// puts tracked characters back and forgets them, disables run and asks DeckScene to
		// switch. In view mode it also calls Deck2Back.onStorageAddOne.
		if (viewMode_ || moveMode_ != MOVE_MODE.DECK_TO_STORAGE) {
			
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			
			moveMode_= MOVE_MODE.DECK_TO_STORAGE;
			
			ResetPostFablicPosition();
			ClearPostFablicPosition();
			storageRun_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
			
			deck_.changeCharacterFromButton();
			
			toDeckSprite_g.gameObject.SetActiveRecursively( false );
			toStorageSprite_g.gameObject.SetActiveRecursively( true );
		
			if( viewMode_ == true ) deckBack_.onStorageAddOne();
		}

	}
	
	public void changeStorageFromButton(){
		// Mirror of changeCharacterFromButton for storage-to-deck, with the to-deck sprite shown
		// and no sound played.
		if (viewMode_ || moveMode_ != MOVE_MODE.STORAGE_TO_DECK) {
			moveMode_= MOVE_MODE.STORAGE_TO_DECK;
			
			ResetPostFablicPosition();
			ClearPostFablicPosition();
			storageRun_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
			
			deck_.changeStorageFromButton();
			
			toDeckSprite_g.gameObject.SetActiveRecursively( true );
			toStorageSprite_g.gameObject.SetActiveRecursively( false );
			
			if( viewMode_ == true ) deckBack_.onStorageAddOne();
		}
	}

//変更解除
	public void closeStorage(){
		// Puts the tracked characters back and forgets them without moving the panel.
		ResetPostFablicPosition();
		ClearPostFablicPosition();
	}

	//どっちか分からないけど入るとき
	public void onStorageEnter(){
		// Same restore-and-forget as closeStorage, then disables run before handing over to
		// Deck2Back.onStorageEnter.
		ResetPostFablicPosition();
		ClearPostFablicPosition();

		storageRun_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
		
		deckBack_.onStorageEnter();
	}

	//追加ボタン用
	public void onStorageAddOne(){
		// Both add handlers forward to Deck2Back.onStorageAdd and are ignored in view mode.
		if( viewMode_ == false ) deckBack_.onStorageAdd();
	}

	public void onStorageAdd(){
		if( viewMode_ == false ) deckBack_.onStorageAdd();
		
	}

	public void cancel()
	{
		deckStorage_.cancel();
	}

	public void onEndCall()
	{
		deckMode_.changeDeckMakeFromSale();
	}
}
