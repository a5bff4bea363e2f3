/*
 * Shows and hides a merge screen and lays out its cards and shared labels. Start pushes the three
 * offset groups 4096 units left. Open moves them back and lifts the root card sprite onto
 * rootCenter_g. It also moves the cancel button, the money texts and the prospective-level text to
 * local anchors, and places the posted leaf cards on their slots. Close undoes each of these moves
 * using the saved transforms. SetConflatePost re-records which leaf cards are posted and keeps
 * five parallel lists in step. Open and Close must alternate, because every shift is relative and
 * an unpaired call leaves the groups 4096 units off.
 */
using UnityEngine;
using System.Collections.Generic;

//--------------------[ ムシャデッキ、 EQUIP、 AWAKING、 EVOLUTION、 CONFLATE ]--------------------

public class Deck2EquipConflate : MonoBehaviour {
	//--------------------[ 定数 ]--------------------
	const float ScreenOut_ = 4096.0f;

	//--------------------[ 参照 ]--------------------
	public int resoMode_;

	/// <summary>
	/// Each of these groups is moved only by adding or subtracting ScreenOut_ on its local x, so
	/// its resting position is its inspector position plus or minus 4096.
	/// </summary>
	public GameObject offsetCB_g;
	public GameObject offsetCC_g;
	public GameObject offsetLB_g;

	public GameObject rootCenter_g;
	/// <summary>
	/// The root card sprite and the parent and local transform it had before being moved, kept so
	/// it can be put back exactly.
	/// </summary>
	private SimpleSprite rootBG_;
	private Transform rootParent_;
	private Vector3 rootLocalPos_;
	private Quaternion rootLocalRot_;
	private Vector3 rootLocalScl_;

	public UIButton maskObj_;
	public UIButton selectLeaf_;

	/// <summary>
	/// Slot anchors for posted leaf cards; the card at list index n goes under entry n, so there
	/// must be at least as many entries as posted cards.
	/// </summary>
	public List<Deck2ConflateTypeBounus> fablicCenter_g;

	/// <summary>
	/// Five parallel lists: entry n of each belongs to the same posted card, namely its card,
	/// original parent, local position, rotation and scale.
	/// </summary>
	private List<CharacterConflateFablic> fablicList_;
	private List<Transform> fablicParentList_;
	private List<Vector3> fablicLocalPosList_;
	private List<Quaternion> fablicLocalRotList_;
	private List<Vector3> fablicLocalSclList_;

	public GameObject conflateSettingObjParent_;

	public CharacterConflatePost dummyConflatePost_;
	public UIButton conflateRun_;

	public SpriteText conflateLeafNum_;
	public SpriteText conflateMaxNum_;

	public GameObject cancelButtonPos_;
	public GameObject cancelButton_;

	/// <summary>
	/// World positions saved in Open and written back in Close; they are world-space, so moving a
	/// parent while the screen is open shifts where the item returns.
	/// </summary>
	private Vector3 cancelButtonReturnPos;

	public GameObject haveMoneyPos_;
	public GameObject haveMoneyFont_;
	private Vector3 haveMoneyReturnPos;

	public GameObject needMoneyPos_;
	public GameObject needMoneyFont_;
	private Vector3 needMoneyReturnPos;

	public GameObject prospectiveLevelPos_;
	public GameObject prospectiveLevel_;
	private Vector3 prospectiveLevelReturnPos;

	public GameObject conflateNum_;

	public DeckMode deckMode_;
	public DeckEquip_Conflate deckConflate_;
	private Deck2Back deckBack_;

	//--------------------[ 初期化, 更新 ]--------------------

	void Start() {
		//////////
		Vector3 buf = offsetCB_g.transform.localPosition;
		// Starts hidden; Open adds the same amount back.
		buf.x -= ScreenOut_;
		offsetCB_g.transform.localPosition = buf;

		buf = offsetCC_g.transform.localPosition;
		buf.x -= ScreenOut_;
		offsetCC_g.transform.localPosition = buf;
				
		buf = offsetLB_g.transform.localPosition;
		buf.x -= ScreenOut_;
		offsetLB_g.transform.localPosition = buf;

		// The lists exist only after Start, and Open, Close and SetConflatePost all read them.
		fablicList_ = new List<CharacterConflateFablic>();
		fablicParentList_ = new List<Transform>();
		fablicLocalPosList_ = new List<Vector3>();
		fablicLocalRotList_ = new List<Quaternion>();
		fablicLocalSclList_ = new List<Vector3>();

		//////////
		deckBack_ = Deck2Back.Instance;

		cancelButtonReturnPos = new Vector3();
		haveMoneyReturnPos = new Vector3();
		needMoneyReturnPos = new Vector3();
		prospectiveLevelReturnPos = new Vector3();

		// These replace whatever was set in the inspector with the shared objects held by
		// Deck2Back.
		haveMoneyFont_ = deckBack_.conflateCommon_.moneyObj.haveMoneyText.gameObject;
		needMoneyFont_ = deckBack_.conflateCommon_.moneyObj.needMoneyText.gameObject;

		deckMode_ = deckBack_.deckMode_g;
		deckConflate_ = deckBack_.deckMode_g.equipConflate_.GetComponent<DeckEquip_Conflate>();
		prospectiveLevel_ = deckConflate_.prospectiveExpText.gameObject;
		//////////

		CharacterTableAccessor.AttributeType cunflatetype = CharacterTableAccessor.AttributeType.ONI;
		// Every slot is initialised with no card and the ONI type, then hidden.
		for ( int ctc = 0; ctc < fablicCenter_g.Count; ctc ++ ) {
			fablicCenter_g[ctc].setTypeBounus( null, cunflatetype );
			fablicCenter_g[ctc].gameObject.active = false;
		}

		//////////
		maskObj_.Setup( Screen.width*2.0f, Screen.height*2.0f );
		// The mask is sized to twice the screen and starts hidden; MaskOn and MaskOff toggle it.
		maskObj_.gameObject.active = false;
	}
	
	void Update() {
	}

	//--------------------[ 公開 ]--------------------

	public void Open( CharacterConflateFablic fablic, CharacterConflatePost post ) {
		// Undoes Start or Close; a second Open without a Close would leave the groups 4096 units
		// right of their resting place.
		Vector3 buf = offsetCB_g.transform.localPosition;
		buf.x += ScreenOut_;
		offsetCB_g.transform.localPosition = buf;

		buf = offsetCC_g.transform.localPosition;
		buf.x += ScreenOut_;
		offsetCC_g.transform.localPosition = buf;
				
		buf = offsetLB_g.transform.localPosition;
		buf.x += ScreenOut_;
		offsetLB_g.transform.localPosition = buf;
		//////////
		rootBG_ = fablic.fowardSprite_;
		rootParent_ = rootBG_.transform.parent;
		rootLocalPos_ = rootBG_.transform.localPosition;
		rootLocalRot_ = rootBG_.transform.localRotation;
		rootLocalScl_ = rootBG_.transform.localScale;

		rootBG_.transform.parent = rootCenter_g.transform;
		rootBG_.transform.localPosition = Vector3.zero;
		rootBG_.transform.localRotation = Quaternion.identity;
		rootBG_.transform.localScale = Vector3.one;

		//////////
		if ( post.PostCharacterList != null ) {
			// A null list counts as zero posted cards.
			conflateLeafNum_.Text = post.PostCharacterList.Count.ToString();
		}
		else {
			conflateLeafNum_.Text = "0";
		}
		conflateMaxNum_.Text = deckBack_.conflateDeck_.MaxCount.ToString();

		cancelButton_ = deckBack_.conflateCommon_.caneclButton.gameObject;
		// Each shared item's current world position is saved before it is moved onto its local
		// anchor.
		cancelButtonReturnPos = cancelButton_.transform.position;
		cancelButton_.transform.position = cancelButtonPos_.gameObject.transform.position;
		haveMoneyReturnPos = haveMoneyFont_.transform.position;
		haveMoneyFont_.transform.position = haveMoneyPos_.transform.position;
		needMoneyReturnPos = needMoneyFont_.transform.position;
		needMoneyFont_.transform.position = needMoneyPos_.transform.position;
		prospectiveLevelReturnPos = prospectiveLevel_.transform.position;
		// The text is placed at the anchor plus the conflate panel's local offset from
		// activeDeckModeObjPos. For example, a panel at local x 100 with activeDeckModeObjPos at x
		// 0 lands it 100 units right of the anchor. Any resoMode_ other than 0 lowers it 10 more
		// units.
		if ( resoMode_ == 0 ) {
			prospectiveLevel_.transform.position = prospectiveLevelPos_.transform.position +
				( deckConflate_.transform.localPosition - deckMode_.activeDeckModeObjPos );
		}
		else {
			prospectiveLevel_.transform.position = prospectiveLevelPos_.transform.position +
				( deckConflate_.transform.localPosition - deckMode_.activeDeckModeObjPos ) +
				Vector3.down*10.0f;
		}

		// With no cards posted, the run button is disabled and the select prompt shown; otherwise
		// the button's state is left unchanged.
		if ( post.PostCharacterList == null || post.PostCharacterList.Count == 0 ) {
			conflateRun_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
			selectLeaf_.gameObject.active = true;
		}
		else {
			selectLeaf_.gameObject.active = false;
		}

		// Open registers nothing itself; it places whatever cards the last SetConflatePost
		// recorded, and does nothing if none were.
		SetPostFablicPosition();
	}

	/// <summary>
	/// Expects a root card to be attached, because rootBG_ is used without a check.
	/// </summary>
	public void Close() {
		Vector3 buf = offsetCB_g.transform.localPosition;
		buf.x -= ScreenOut_;
		offsetCB_g.transform.localPosition = buf;
		
		buf = offsetCC_g.transform.localPosition;
		buf.x -= ScreenOut_;
		offsetCC_g.transform.localPosition = buf;
		
		buf = offsetLB_g.transform.localPosition;
		buf.x -= ScreenOut_;
		offsetLB_g.transform.localPosition = buf;
		//////////
		rootBG_.transform.parent = rootParent_;
		rootBG_.transform.localPosition = rootLocalPos_;
		rootBG_.transform.localRotation = rootLocalRot_;
		rootBG_.transform.localScale = rootLocalScl_;
		// Clearing these makes a later RemoveRootFablic a no-op.
		rootBG_ = null;
		rootParent_ = null;

		cancelButton_.transform.position = cancelButtonReturnPos;
		haveMoneyFont_.transform.position = haveMoneyReturnPos;
		needMoneyFont_.transform.position = needMoneyReturnPos;
		prospectiveLevel_.transform.position = prospectiveLevelReturnPos;
		
		// The leaf cards go back, but their records stay, so the next Open places the same cards
		// again.
		ResetPostFablicPosition();
	}

	/// <summary>
	/// The full-screen mask button doubles as the skip control.
	/// </summary>
	public UIButton GetSkipButton() {
		return maskObj_;
	}

	public void MaskOn() {
		maskObj_.gameObject.active = true;
	}

	public void MaskOff() {
		maskObj_.gameObject.active = false;
	}

	/// <summary>
	/// Any previous root is restored first, so only one sprite sits under rootCenter_g at a time.
	/// </summary>
	public void SetRootFablic( CharacterConflateFablic fablic ) {
		RemoveRootFablic();

		rootBG_ = fablic.fowardSprite_;
		rootParent_ = rootBG_.transform.parent;
		rootLocalPos_ = rootBG_.transform.localPosition;
		rootLocalRot_ = rootBG_.transform.localRotation;
		rootLocalScl_ = rootBG_.transform.localScale;

		rootBG_.transform.parent = rootCenter_g.transform;
		rootBG_.transform.localPosition = Vector3.zero;
		rootBG_.transform.localRotation = Quaternion.identity;
		rootBG_.transform.localScale = Vector3.one;
	}

	public void RemoveRootFablic() {
		// Does nothing when no root is attached, so it is harmless to call repeatedly.
		if ( rootBG_ != null && rootParent_ != null ) {
			rootBG_.transform.parent = rootParent_;
			rootBG_.transform.localPosition = rootLocalPos_;
			rootBG_.transform.localRotation = rootLocalRot_;
			rootBG_.transform.localScale = rootLocalScl_;
			rootBG_ = null;
			rootParent_ = null;
		}
	}

	/// <summary>
	/// state alone decides whether the run button is enabled, whatever the post contains.
	/// </summary>
	public void SetConflatePost( CharacterConflatePost post, bool state ) {
		if ( state ) {
			conflateRun_.SetControlState( UIButton.CONTROL_STATE.NORMAL );
		}
		else {
			conflateRun_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		}

		// The prompt is hidden and shown again only when the post has a null or empty list; a null
		// post only updates the button.
		selectLeaf_.gameObject.active = false;

		if ( post != null ) {
			if ( post.PostCharacterList != null ) {
				conflateLeafNum_.Text = post.PostCharacterList.Count.ToString();
				if ( post.PostCharacterList.Count == 0 ) {
					selectLeaf_.gameObject.active = true;
				}
			}
			else {
				conflateLeafNum_.Text = "0";
				selectLeaf_.gameObject.active = true;
			}
			conflateMaxNum_.Text = deckBack_.conflateDeck_.MaxCount.ToString();

			// Order matters. Cards from the previous post are returned to their saved parents
			// before their records are dropped, and the new cards are recorded before any are
			// moved. Clearing first would lose the old parents.
			ResetPostFablicPosition();
			ClearPostFablicPosition();
			RegistPostFablicPosition( post );
			// Cards are moved to slots only in EQUIP_CONFLATE mode; in LEAF_STOCK mode they stay
			// put and the back-button control is told whether any leaf is posted.
			if ( deckBack_.Mode == Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE ) {
				SetPostFablicPosition();
			}
			else if ( deckBack_.Mode == Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_STOCK ) {
				deckBack_.deckBackButton_g.CharacterConflateButton( (post.PostCharacterList != null && post.PostCharacterList.Count > 0) );
			}
		}
	}

	private void ClearPostFablicPosition() {
		fablicList_.Clear();
		fablicParentList_.Clear();
		fablicLocalPosList_.Clear();
		fablicLocalRotList_.Clear();
		fablicLocalSclList_.Clear();
	}

	/// <summary>
	/// Records the current parent and local transform of each posted card's StockBaseObj, adding to
	/// all five lists together to keep the indices aligned.
	/// </summary>
	private void RegistPostFablicPosition( CharacterConflatePost post ) {
		List<CharacterConflateFablic> postlist = post.PostCharacterList;
		if ( postlist != null ) {
			for ( int ctl = 0; ctl < postlist.Count; ctl ++ ) {
				GameObject baseobj = postlist[ctl].ParentBase.StockBaseObj;
				fablicList_.Add( postlist[ctl] );
				fablicParentList_.Add( baseobj.transform.parent );
				fablicLocalPosList_.Add( baseobj.transform.localPosition );
				fablicLocalRotList_.Add( baseobj.transform.localRotation );
				fablicLocalSclList_.Add( baseobj.transform.localScale );
			}		
		}
	}

	/// <summary>
	/// Puts every recorded card under the slot with its list index, at zero position, no rotation
	/// and unit scale.
	/// </summary>
	private void SetPostFablicPosition() {
		{
			for ( int ctl = 0; ctl < fablicList_.Count; ctl ++ ) {
				GameObject baseobj = fablicList_[ctl].ParentBase.StockBaseObj;
				baseobj.transform.parent = fablicCenter_g[ctl].transform;
				baseobj.transform.localPosition = Vector3.zero;
				baseobj.transform.localRotation = Quaternion.identity;
				baseobj.transform.localScale = Vector3.one;
			}		
		}
	}

	/// <summary>
	/// Returns each recorded card to its saved parent and local transform; the records themselves
	/// are kept.
	/// </summary>
	private void ResetPostFablicPosition() {
		{
			for ( int ctl = 0; ctl < fablicList_.Count; ctl ++ ) {
				GameObject baseobj = fablicList_[ctl].ParentBase.StockBaseObj;
				baseobj.transform.parent = fablicParentList_[ctl];
				baseobj.transform.localPosition = fablicLocalPosList_[ctl];
				baseobj.transform.localRotation = fablicLocalRotList_[ctl];
				baseobj.transform.localScale = fablicLocalSclList_[ctl];
			}		
		}
	}

	//--------------------[ コールバック ]--------------------

	public void onConflateEnter() {
		// Forwards to the shared Deck2Back instance cached in Start.
		deckBack_.onConflateEnter();
	}

	public void onConflateAddOne() {
		// Same as onConflateAdd but plays the se005 sound effect first.
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		deckBack_.onConflateAdd();
	}

	public void onConflateAdd() {
		deckBack_.onConflateAdd();
	}
}
