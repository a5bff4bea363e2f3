/*
 * Runs a conflate screen by sliding three menu groups on and off screen and by temporarily
 * re-parenting a root card and its material cards onto fixed anchor slots. Open moves the menus in
 * and attaches the root card's Deck2BG to rootCenter_g after saving its parent and local
 * transform. It also moves the cancel button, money texts and prospective level text and fills the
 * count labels. Close reverses each of these from the saved values. SetConflatePost rebuilds the
 * material lists: it returns the old materials home, clears the lists, records the new materials'
 * home transforms and only then places them on slots. Start must run before Open or
 * SetConflatePost, since it creates the lists and resolves the Deck2Back references.
 */
using UnityEngine;
using System.Collections.Generic;

public class Deck2Conflate : MonoBehaviour {
	/// <summary>
	/// Start and Close subtract this x offset and Open adds it, so Open and Close must alternate or
	/// the menu groups end up 4096 units off their home position per unmatched call.
	/// </summary>
	private const float ScreenOut_ = 4096.0f;

	/// <summary>
	/// Open puts the prospective level text at the plain offset when this is 0, and 10 units lower
	/// for any other value.
	/// </summary>
	public int resoMode_ = 0;
	public GameObject offsetCB_g;
	public GameObject offsetCC_g;
	public GameObject offsetLB_g;
	public GameObject rootCenter_g;
	/// <summary>
	/// The saved parent and local transform of the root card are what Close and RemoveRootFablic
	/// write back.
	/// </summary>
	private Deck2BG rootBG_;
	private Transform rootParent_;
	private Vector3 rootLocalPos_;
	private Quaternion rootLocalRot_;
	private Vector3 rootLocalScl_;

	public UIButton maskObj_;
	public UIButton selectLeaf_;
	
	/// <summary>
	/// Slots are indexed by material position in fablicList_, so there must be at least as many
	/// slots as materials placed.
	/// </summary>
	public List<Deck2ConflateTypeBounus> fablicCenter_g;
	/// <summary>
	/// The five lists below are parallel: entry i holds a material and its original parent, local
	/// position, rotation and scale. RegistPostFablicPosition fills them together and
	/// ClearPostFablicPosition empties them together.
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
	/// This and the other ReturnPos fields hold world positions captured in Open and written back
	/// in Close.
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
	public DeckConflate_Conflate deckConflate_;
	private Deck2Back deckBack_;
	
	void Start() {
		/* menu off */
		Vector3 tmpPos = offsetCB_g.transform.localPosition;
		tmpPos.x -= ScreenOut_;
		offsetCB_g.transform.localPosition = tmpPos;

		tmpPos = offsetCC_g.transform.localPosition;
		tmpPos.x -= ScreenOut_;
		offsetCC_g.transform.localPosition = tmpPos;

		tmpPos = offsetLB_g.transform.localPosition;
		tmpPos.x -= ScreenOut_;
		offsetLB_g.transform.localPosition = tmpPos;

		fablicList_ = new List<CharacterConflateFablic>();
		fablicParentList_ = new List<Transform>();
		fablicLocalPosList_ = new List<Vector3>();
		fablicLocalRotList_ = new List<Quaternion>();
		fablicLocalSclList_ = new List<Vector3>();

		deckBack_ = Deck2Back.Instance;		

		cancelButtonReturnPos = new Vector3();
		haveMoneyReturnPos = new Vector3();
		needMoneyReturnPos = new Vector3();
		prospectiveLevelReturnPos = new Vector3();
		// The money texts are taken from the shared conflate common object, replacing whatever was
		// assigned in the inspector.
		haveMoneyFont_ = deckBack_.conflateCommon_.moneyObj.haveMoneyText.gameObject;
		needMoneyFont_ = deckBack_.conflateCommon_.moneyObj.needMoneyText.gameObject;

		deckMode_ = deckBack_.deckMode_g;
		deckConflate_ = deckBack_.deckMode_g.deckConflate_.GetComponent<DeckConflate_Conflate>();
		prospectiveLevel_ = deckConflate_.prospectiveExpText.gameObject;

		// ONI passed with a null fablic is only a placeholder; a null fablic always clears the
		// bonus flag.
		CharacterTableAccessor.AttributeType tmpType = CharacterTableAccessor.AttributeType.ONI;
		for( int count = 0 ; count < fablicCenter_g.Count ; count++ ) {
			fablicCenter_g[ count ].setTypeBounus( null , tmpType );
			fablicCenter_g[ count ].gameObject.active = false;
		}
		
		// The mask is sized at twice the screen's pixel width and height, for example 2560 by 1440
		// on a 1280 by 720 screen.
		maskObj_.Setup( Screen.width * 2.0f , Screen.height * 2.0f );
		maskObj_.gameObject.active = false;
	}
	
	void Update() {
	}
	
	public void Open( CharacterConflateFablic fablic , CharacterConflatePost post ) {
		/* menu on */
		Vector3 tmpPos = offsetCB_g.transform.localPosition;
		tmpPos.x += ScreenOut_;
		offsetCB_g.transform.localPosition = tmpPos;

		tmpPos = offsetCC_g.transform.localPosition;
		tmpPos.x += ScreenOut_;
		offsetCC_g.transform.localPosition = tmpPos;

		tmpPos = offsetLB_g.transform.localPosition;
		tmpPos.x += ScreenOut_;
		offsetLB_g.transform.localPosition = tmpPos;
		
		// The fablic must have a Deck2BG child. Its current parent and local transform are saved
		// before it is moved under rootCenter_g at zero offset and unit scale.
		rootBG_ = fablic.GetComponentInChildren<Deck2BG>();
		rootParent_ = rootBG_.transform.parent;
		rootLocalPos_ = rootBG_.transform.localPosition;
		rootLocalRot_ = rootBG_.transform.localRotation;
		rootLocalScl_ = rootBG_.transform.localScale;
		
		rootBG_.transform.parent = rootCenter_g.transform;
		rootBG_.transform.localPosition = Vector3.zero;
		rootBG_.transform.localRotation = Quaternion.identity;
		rootBG_.transform.localScale = Vector3.one;

		if( post.PostCharacterList != null ) {
			conflateLeafNum_.Text = post.PostCharacterList.Count.ToString();
		}
		else {
			conflateLeafNum_.Text = "0";
		}
		conflateMaxNum_.Text = deckBack_.conflateDeck_.MaxCount.ToString();

		// Each of these objects is moved in world space to its anchor, and its old world position
		// is kept for Close.
		cancelButton_ = deckBack_.conflateCommon_.caneclButton.gameObject;
		cancelButtonReturnPos = cancelButton_.transform.position;
		cancelButton_.transform.position = cancelButtonPos_.gameObject.transform.position;

		haveMoneyReturnPos = haveMoneyFont_.transform.position;
		haveMoneyFont_.transform.position = haveMoneyPos_.transform.position;

		needMoneyReturnPos = needMoneyFont_.transform.position;
		needMoneyFont_.transform.position = needMoneyPos_.transform.position;

		prospectiveLevelReturnPos = prospectiveLevel_.transform.position;
		// The offset is the conflate deck's local position minus the active mode position. For
		// example, deck at (100,0,0), mode position (40,0,0) and anchor at (0,50,0) give
		// (60,50,0), or (60,40,0) when resoMode_ is not 0.
		if( resoMode_ == 0 ) {
			prospectiveLevel_.transform.position = prospectiveLevelPos_.transform.position + 
				( deckConflate_.transform.localPosition - deckMode_.activeDeckModeObjPos );
		}
		else {
			prospectiveLevel_.transform.position = prospectiveLevelPos_.transform.position + 
				( deckConflate_.transform.localPosition - deckMode_.activeDeckModeObjPos ) +
				Vector3.down * 10.0f;
		}

		// With no materials, the run button is disabled and the select prompt is shown. With
		// materials, Open leaves the run button in whatever state it already has.
		if( post.PostCharacterList == null ||
		    post.PostCharacterList.Count == 0 ) {
			conflateRun_.SetControlState( UIButton.CONTROL_STATE.DISABLED );

			selectLeaf_.gameObject.active = true;
		}
		else {
			selectLeaf_.gameObject.active = false;
		}

		// Places the materials last registered by SetConflatePost; if none were registered, no
		// material moves, though the loop still runs.
		SetPostFablicPosition();
	}
	
	/// <summary>
	/// Close requires a prior Open, because rootBG_ and cancelButton_ are used without null checks.
	/// </summary>
	public void Close() {
		/* menu off */
		Vector3 tmpPos = offsetCB_g.transform.localPosition;
		tmpPos.x -= ScreenOut_;
		offsetCB_g.transform.localPosition = tmpPos;

		tmpPos = offsetCC_g.transform.localPosition;
		tmpPos.x -= ScreenOut_;
		offsetCC_g.transform.localPosition = tmpPos;

		tmpPos = offsetLB_g.transform.localPosition;
		tmpPos.x -= ScreenOut_;
		offsetLB_g.transform.localPosition = tmpPos;

		rootBG_.transform.parent = rootParent_;
		rootBG_.transform.localPosition = rootLocalPos_;
		rootBG_.transform.localRotation = rootLocalRot_;
		rootBG_.transform.localScale = rootLocalScl_;
		rootBG_ = null;
		rootParent_ = null;

		cancelButton_.transform.position = cancelButtonReturnPos;

		haveMoneyFont_.transform.position = haveMoneyReturnPos;

		needMoneyFont_.transform.position = needMoneyReturnPos;

		prospectiveLevel_.transform.position = prospectiveLevelReturnPos;
		
		// Materials go home, but the lists are kept, so a later Open places the same materials
		// again.
		ResetPostFablicPosition();
	}
	/// <summary>
	/// The full-screen mask is the object that callers use as the skip button.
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
	/// Any currently attached root is returned home first, then the new card is captured, given
	/// newStatus and centred on rootCenter_g.
	/// </summary>
	public void SetRootFablic( CharacterConflateFablic fablic , CharacterStatus newStatus ) {
		RemoveRootFablic();

		rootBG_ = fablic.GetComponentInChildren<Deck2BG>();
		rootBG_.SetStatus( newStatus );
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
		// Both fields are nulled after the restore, so a second call does nothing.
		if( rootBG_ != null && rootParent_ != null ) {
			rootBG_.transform.parent = rootParent_;
			rootBG_.transform.localPosition = rootLocalPos_;
			rootBG_.transform.localRotation = rootLocalRot_;
			rootBG_.transform.localScale = rootLocalScl_;
			rootBG_ = null;
			rootParent_ = null;
		}
	}
	
	/// <summary>
	/// state controls only the run button; the select prompt is hidden and then shown again if the
	/// post has no materials.
	/// </summary>
	public void SetConflatePost( CharacterConflatePost post , bool state ) {
		if( state == true ) {
			conflateRun_.SetControlState( UIButton.CONTROL_STATE.NORMAL );
		}
		else {
			conflateRun_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		}
		
		selectLeaf_.gameObject.active = false;
		
		// With a null post, only the run button and the hidden prompt change; the materials stay
		// as they are.
		if( post != null ) {
			if( post.PostCharacterList != null ) {
				conflateLeafNum_.Text = post.PostCharacterList.Count.ToString();

				if( post.PostCharacterList.Count == 0 ) {
					selectLeaf_.gameObject.active = true;
				}
			}
			else {
				conflateLeafNum_.Text = "0";

				selectLeaf_.gameObject.active = true;
			}

			conflateMaxNum_.Text = deckBack_.conflateDeck_.MaxCount.ToString();	

			// Order matters: Reset needs the saved parents before Clear wipes them. Register then
			// records the new materials' current transforms as their home positions.
			ResetPostFablicPosition();
			ClearPostFablicPosition();
			RegistPostFablicPosition( post );

			// Only conflate mode puts materials on slots. Leaf-stock mode instead enables the
			// back-button conflate action when at least one material exists.
			if( deckBack_.Mode == Deck2Back.DECK_MODE.DECK_MODE_CONFLATE ) {
				SetPostFablicPosition();
			}
			else if( deckBack_.Mode == Deck2Back.DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK ) {
				// A null PostCharacterList counts as no materials.
				deckBack_.deckBackButton_g.CharacterConflateButton( ( post.PostCharacterList != null && post.PostCharacterList.Count > 0 ) );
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
	
	private void RegistPostFablicPosition( CharacterConflatePost post ) {
		List<CharacterConflateFablic> postFablicList = post.PostCharacterList; 

		if( postFablicList == null ) {
			return;
		}

		for( int count = 0 ; count < postFablicList.Count ; count++ ) {
			// The recorded transform belongs to the material's StockBaseObj, the same object that
			// SetPostFablicPosition moves.
			GameObject fablicObj = postFablicList[ count ].ParentBase.StockBaseObj;

			fablicList_.Add( postFablicList[ count ] );
			fablicParentList_.Add( fablicObj.transform.parent );
			fablicLocalPosList_.Add( fablicObj.transform.localPosition );
			fablicLocalRotList_.Add( fablicObj.transform.localRotation );
			fablicLocalSclList_.Add( fablicObj.transform.localScale );
		}
	}

	/// <summary>
	/// Without a root card, materials still move onto slots, but every used slot is hidden with its
	/// bonus cleared.
	/// </summary>
	private void SetPostFablicPosition() {
		GameObject fablicObj;
		CharacterTableAccessor.AttributeType rootAttr = CharacterTableAccessor.AttributeType.ONI;
		if( rootBG_ != null ) {
			rootAttr = rootBG_.AttrType;
		}

		for( int count = 0 ; count < fablicList_.Count ; count++ ) {
			fablicObj = fablicList_[ count ].ParentBase.StockBaseObj;

			fablicObj.transform.parent = fablicCenter_g[ count ].transform;
			fablicObj.transform.localPosition = Vector3.zero;
			fablicObj.transform.localRotation = Quaternion.identity;
			fablicObj.transform.localScale = Vector3.one;

			if( rootBG_ != null ) {
				// The slot flashes a bonus only when the material's attribute equals the root
				// card's AttrType.
				fablicCenter_g[ count ].setTypeBounus( fablicList_[ count ] , rootAttr );

				fablicCenter_g[ count ].gameObject.active = true;
			}
			else {
				fablicCenter_g[ count ].setTypeBounus( null , rootAttr );
				fablicCenter_g[ count ].gameObject.active = false;
			}			
		}
	}
	
	/// <summary>
	/// Each material returns to its recorded parent and transform. Every slot is then cleared and
	/// hidden, including unused ones. The lists are left intact.
	/// </summary>
	private void ResetPostFablicPosition() {
		for( int count = 0 ; count < fablicList_.Count ; count++ ) {
			GameObject fablicObj = fablicList_[ count ].ParentBase.StockBaseObj;

			fablicObj.transform.parent = fablicParentList_[ count ];
			fablicObj.transform.localPosition = fablicLocalPosList_[ count ];
			fablicObj.transform.localRotation = fablicLocalRotList_[ count ];
			fablicObj.transform.localScale = fablicLocalSclList_[ count ];
		}

		CharacterTableAccessor.AttributeType tmpType = CharacterTableAccessor.AttributeType.ONI;
		for( int count = 0 ; count < fablicCenter_g.Count ; count++ ) {
			fablicCenter_g[ count ].setTypeBounus( null , tmpType );
			fablicCenter_g[ count ].gameObject.active = false;
		}
	}
	
	public void onConflateEnter() {
		deckBack_.onConflateEnter();
	}
	
	public void onConflateAddOne() {
		// Plays a sound before forwarding, whereas onConflateAdd forwards silently.
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );

		deckBack_.onConflateAdd();
	}
	
	public void onConflateAdd() {
		deckBack_.onConflateAdd();
	}
}
