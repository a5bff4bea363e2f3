/*
 * Shows and hides an evolve screen that borrows the shared common panel and the evolve panel and
 * lays them out. Start pushes offsetCC_g 4096 units left. Open brings it back, straightens the
 * root and leaf cards, moves the common panel and its parts, and raises the mask, leaving a
 * pending flag. Once the evolve panel is active, Update applies a one-time relative layout to it
 * and clears the flag. Close undoes that layout only if Update ran, and always restores the common
 * panel and card rotations, so Open must precede Close.
 */
using UnityEngine;

//--------------------[ ムシャデッキ、 EQUIP、 AWAKING、 EVOLUTION、 CONFLATE ]--------------------

public class Deck2EquipEvolution : MonoBehaviour {
	//--------------------[ 定数 ]--------------------
	const float ScreenOut_ = 4096.0f;

	//--------------------[ 参照 ]--------------------
	public GameObject offsetCC_g;

	public DeckEquip_Evo conflateEvo_g;

	public DeckConflateCommon conflateCommon_g;

	public UIButton maskObj_;

	public Deck2EquipEvolutionBack evolutionBack_;

	public GameObject rootCardPos_;
	public GameObject leafCardPos_;

	/// <summary>
	/// Rotations of the root and leaf cards from before Open set them to identity, restored in
	/// Close.
	/// </summary>
	private CharacterConflateFablic conflateRootFablic_;
	private Quaternion rootLocalRot_;
	private CharacterConflateFablic conflateLeafFablic_;
	private Quaternion rootLeafRot_;

	private bool start_;
	/// <summary>
	/// True from Open until Update applies the evolve panel layout; Close reads it to know whether
	/// that layout needs undoing.
	/// </summary>
	private bool openmaskon_;

	/// <summary>
	/// Positions saved before moving so Close can restore them; positions that are only shifted by
	/// fixed amounts are not saved.
	/// </summary>
	private Vector3 conflateEvoReturnPos_;
	private Vector3 conflateDecisionReturnPos_;

	private Vector3 conflateCommonReturnPos_;
	private Vector3 conflateCommonCancelReturnPos_;
	private Vector3 conflateCommonMoneyReturnPos_;
	private Vector3 conflateCommonItemReturnPos_;

	//--------------------[ 初期化, 更新 ]--------------------

	void Start() {
		// Starts hidden; Open adds the same amount back.
		Vector3 buf = offsetCC_g.transform.localPosition;
		buf.x -= ScreenOut_;
		offsetCC_g.transform.localPosition = buf;

		// The card anchors are taken from evolutionBack_, replacing any inspector values.
		rootCardPos_ = evolutionBack_.rootCardPos_;
		leafCardPos_ = evolutionBack_.leafCardPos_;

		start_ = false;
		openmaskon_ = false;

		// Sized to twice the screen and hidden until Open.
		maskObj_.Setup( Screen.width*2.0f, Screen.height*2.0f );
		maskObj_.gameObject.active = false;
	}
	
	void Update() {
		// Waits until the evolve panel is active, applies the layout once, then clears the flag so
		// later frames don't shift the panel again.
		if ( openmaskon_ && conflateEvo_g.gameObject.active ) {
			Vector3 buf = maskObj_.transform.localPosition;
			buf.z = 0.0f;
			maskObj_.transform.localPosition = buf;
			openmaskon_ = false;

			// World position saved, then the panel is placed 50 units right of and 20 units behind
			// this object.
			conflateEvoReturnPos_ = conflateEvo_g.transform.position;
			conflateEvo_g.transform.position = gameObject.transform.position + Vector3.right*50.0f + Vector3.back*20.0f;

			conflateEvo_g.rootPost.transform.position = rootCardPos_.gameObject.transform.position + Vector3.forward*0.0f;
			conflateEvo_g.leafPost.transform.position = leafCardPos_.gameObject.transform.position + Vector3.forward*0.0f;

			conflateEvo_g.evoFont_.gameObject.active = false;
			// Relative shifts that Close reverses by the same amounts. For example, success_ at
			// local (100, 50) goes to (65, 30) and back to (100, 50). An unpaired run would leave
			// it drifting.
			buf = conflateEvo_g.success_.gameObject.transform.localPosition;
			buf.x -= 35.0f;
			buf.y -= 20.0f;
			conflateEvo_g.success_.gameObject.transform.localPosition = buf;
			buf = conflateEvo_g.oddsSprite_.gameObject.transform.localPosition;
			buf.x -= 35.0f;
			buf.y -= 20.0f;
			conflateEvo_g.oddsSprite_.gameObject.transform.localPosition = buf;

			buf = conflateEvo_g.itemButton_.gameObject.transform.localPosition;
			// The item button drops 18 units at resoMode_ 0 and 28 units otherwise, matching the
			// amounts Close adds back.
			if ( evolutionBack_.resoMode_ == 0 ) {
				buf.y -= 18.0f;
			}
			else {
				buf.y -= 28.0f;
			}
			conflateEvo_g.itemButton_.gameObject.transform.localPosition = buf;

			// Saved outright, so Close restores this one exactly rather than shifting it back.
			conflateDecisionReturnPos_ = conflateEvo_g.conflateDecision_.transform.localPosition;

			buf = conflateEvo_g.conflateDecision_.transform.localPosition;
			if ( evolutionBack_.resoMode_ == 0 ) {
				buf.x -= 225.0f;
				buf.y -= 105.0f;
			}
			else {
				buf.x -= 225.0f;
				buf.y -= 170.0f;
			}
			conflateEvo_g.conflateDecision_.transform.localPosition = buf;
		}
	}

	//--------------------[ 公開 ]--------------------

	public void Open( CharacterConflateFablic rootFablic, CharacterConflateFablic leafFablic ) {
		Vector3 buf = offsetCC_g.transform.localPosition;
		buf.x += ScreenOut_;
		offsetCC_g.transform.localPosition = buf;

		conflateRootFablic_ = rootFablic;
		// The root card's rotation is saved and zeroed. A missing leaf stores identity and is
		// skipped by Close.
		rootLocalRot_ = conflateRootFablic_.transform.localRotation;
		conflateRootFablic_.transform.localRotation = Quaternion.identity;
		if ( leafFablic != null ) {
			conflateLeafFablic_ = leafFablic;
			rootLeafRot_ = conflateLeafFablic_.transform.localRotation;
			conflateLeafFablic_.transform.localRotation = Quaternion.identity;
		}
		else {
			conflateLeafFablic_ = null;
			rootLeafRot_ = Quaternion.identity;
		}

		conflateCommonReturnPos_ = conflateCommon_g.gameObject.transform.position;
		// The common panel goes 30 units below and 12 units behind offsetCC_g.
		conflateCommon_g.gameObject.transform.position = offsetCC_g.transform.position + Vector3.down*30.0f + Vector3.back*12.0f;
		conflateCommonItemReturnPos_ = conflateCommon_g.itemSelect_.gameObject.transform.localPosition;
		buf = conflateCommon_g.itemSelect_.gameObject.transform.localPosition;
		// Only x and y are set, to (0, 50), keeping the item selector's z.
		buf.x = 0.0f;
		buf.y = 50.0f;
		conflateCommon_g.itemSelect_.gameObject.transform.localPosition = buf;
		conflateCommonCancelReturnPos_ = conflateCommon_g.caneclButton.gameObject.transform.localPosition;
		conflateCommonMoneyReturnPos_ = conflateCommon_g.moneyObj.gameObject.transform.localPosition;
		// Set outright, with z zero, and offset further down at nonzero resoMode_; the originals
		// were saved just above.
		if ( evolutionBack_.resoMode_ == 0 ) {
			conflateCommon_g.caneclButton.gameObject.transform.localPosition = Vector3.right*350.0f + Vector3.down*50.0f;
			conflateCommon_g.moneyObj.gameObject.transform.localPosition = Vector3.down*40.0f;
		}
		else {
			conflateCommon_g.caneclButton.gameObject.transform.localPosition = Vector3.right*350.0f + Vector3.down*60.0f;
			conflateCommon_g.moneyObj.gameObject.transform.localPosition = Vector3.down*80.0f;
		}

		maskObj_.gameObject.active = true;
		buf = maskObj_.transform.localPosition;
		// The mask sits at z -25 until Update lowers it to 0.
		buf.z = -25.0f;
		maskObj_.transform.localPosition = buf;
		openmaskon_ = true;

		start_ = true;
	}

	public void Close() {
		Vector3 buf = offsetCC_g.transform.localPosition;
		buf.x -= ScreenOut_;
		offsetCC_g.transform.localPosition = buf;

		start_ = false;

		// The null checks make Close skip cards already released, for example by RemoveRootFablic.
		if ( conflateRootFablic_ != null ) {
			conflateRootFablic_.transform.localRotation = rootLocalRot_;
			conflateRootFablic_ = null;
		}
		if ( conflateLeafFablic_ != null ) {
			conflateLeafFablic_.transform.localRotation = rootLeafRot_;
			conflateLeafFablic_ = null;
		}

		if ( openmaskon_ ) {
			// The evolve panel layout was never applied by Update, so there is nothing to put back.
			openmaskon_ = false;
		}
		else {
			// Reverses each shift made in Update by the same amount.
			conflateEvo_g.transform.position = conflateEvoReturnPos_;

			conflateEvo_g.evoFont_.gameObject.active = true;
			buf = conflateEvo_g.success_.gameObject.transform.localPosition;
			buf.x += 35.0f;
			buf.y += 20.0f;
			conflateEvo_g.success_.gameObject.transform.localPosition = buf;
			buf = conflateEvo_g.oddsSprite_.gameObject.transform.localPosition;
			buf.x += 35.0f;
			buf.y += 20.0f;
			conflateEvo_g.oddsSprite_.gameObject.transform.localPosition = buf;

			buf = conflateEvo_g.itemButton_.gameObject.transform.localPosition;
			if ( evolutionBack_.resoMode_ == 0 ) {
				buf.y += 18.0f;
			}
			else {
				buf.y += 28.0f;
			}
			conflateEvo_g.itemButton_.gameObject.transform.localPosition = buf;

			conflateEvo_g.conflateDecision_.transform.localPosition = conflateDecisionReturnPos_;
		}
		
		// Restored unconditionally, so it depends on Open having saved these values.
		conflateCommon_g.gameObject.transform.position = conflateCommonReturnPos_;
		conflateCommon_g.caneclButton.gameObject.transform.localPosition = conflateCommonCancelReturnPos_;
		conflateCommon_g.moneyObj.gameObject.transform.localPosition = conflateCommonMoneyReturnPos_;
		conflateCommon_g.itemSelect_.gameObject.transform.localPosition = conflateCommonItemReturnPos_;

		maskObj_.gameObject.active = false;
	}

	public UIButton GetSkipButton() {
		return maskObj_;
	}

	/// <summary>
	/// Unlike Open and Close, these only change the mask's z between -25 and 0 and leave it active.
	/// </summary>
	public void MaskOn() {
		Vector3 buf = maskObj_.transform.localPosition;
		buf.z = -25.0f;
		maskObj_.transform.localPosition = buf;
	}

	public void MaskOff() {
		Vector3 buf = maskObj_.transform.localPosition;
		buf.z = 0.0f;
		maskObj_.transform.localPosition = buf;
	}

	public void SetRootFablic( CharacterConflateFablic fablic ) {
		// Takes a card only when none is held. Its rotation is not saved, so Close later applies
		// the rotation saved by Open to this card.
		if ( conflateRootFablic_ == null ) {
			conflateRootFablic_ = fablic;
			conflateRootFablic_.transform.localRotation = Quaternion.identity;
		}
	}

	public void RemoveRootFablic() {
		// Drops the reference without restoring rotation, so Close will not touch this card.
		if ( conflateRootFablic_ != null ) {
			conflateRootFablic_ = null;
		}
	}
}
