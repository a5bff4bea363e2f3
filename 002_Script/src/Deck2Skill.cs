/*
 * Shows the skill-combination screen. It slides a shared panel 4096 units into view and
 * temporarily rearranges widgets owned by DeckConflate_Skill and DeckConflateCommon around two
 * card anchors taken from Deck2SkillBack. Open saves the card objects' rotations and the common
 * widgets' positions, moves those widgets, raises the mask and sets a flag. Update then waits
 * until the skill panel is active, applies relative offsets to its widgets once, and clears the
 * flag. Close reverses those offsets, writes back every saved position and rotation, and hides the
 * mask, so each Open needs exactly one matching Close.
 */
using UnityEngine;

public class Deck2Skill : MonoBehaviour {
	/// <summary>
	/// Horizontal distance used to park the panel off screen. Start and Close subtract it and Open
	/// adds it back, so the x offset equals its scene value only while the screen is open.
	/// </summary>
	private const float ScreenOut_ = 4096.0f;

	public GameObject		offsetCC_g;
	public DeckConflate_Skill	conflateSkill_g;
	public DeckConflateCommon	conflateCommon_g;
	public UIButton				maskObj_ = null;
	public Deck2SkillBack 		skillBack_ = null;
	public GameObject			rootCardPos_ = null;
	public GameObject			leafCardPos_ = null;

	/// <summary>
	/// Card objects whose local rotation is forced to identity while the screen is open. Their
	/// earlier rotations are kept here so Close can restore them.
	/// </summary>
	private CharacterConflateFablic	conflateRootFablic_ = null;
	private Quaternion				rootLocalRot_       = Quaternion.identity;
	private CharacterConflateFablic	conflateLeafFablic_ = null;
	private Quaternion				rootLeafRot_        = Quaternion.identity;

	private bool start_ = false;
	/// <summary>
	/// Set by Open and cleared once Update has applied the layout, so the layout offsets run at
	/// most once per Open.
	/// </summary>
	private bool openmaskon_ = false;

	/// <summary>
	/// Original positions that Close writes back. The skill panel and decision values are captured
	/// in Update, and the common-panel values in Open.
	/// </summary>
	private Vector3 conflateSkillReturnPos_;
	private Vector3 conflateDecisionReturnPos_;
	private Vector3 conflateCommonReturnPos_;
	private Vector3 conflateCommonCancelReturnPos_;
	private Vector3 conflateCommonMoneyReturnPos_;
	private Vector3 conflateCommonItemReturnPos_;
	// Use this for initialization
	void Start () {
		// Parks the panel off screen so it stays hidden until Open.
		var offset = offsetCC_g.transform.localPosition;
		offset.x -= ScreenOut_;
		offsetCC_g.transform.localPosition = offset;

		// The card anchors come from the background object, so skillBack_ must be assigned in the
		// scene.
		rootCardPos_ = skillBack_.rootCardPos_;
		leafCardPos_ = skillBack_.leafCardPos_;

		start_ = false;
		openmaskon_ = false;

		// The mask is sized to twice the screen in each dimension and starts hidden.
		maskObj_.Setup( Screen.width * 2, Screen.height * 2 );
		maskObj_.gameObject.active = false;
	}

	// Update is called once per frame
	void Update ()
	{
	if (openmaskon_){
		// Layout waits until the skill panel is active. Until then the flag stays set and this
		// check repeats every frame.
		if( conflateSkill_g.gameObject.active){
			{
				// Moves the mask from the z of -25 set by Open back to 0.
				Vector3 p = maskObj_.transform.localPosition;
				p.z = 0;
				maskObj_.transform.localPosition = p;
			}

			openmaskon_ = false;

			// Saves the world position, then places the panel 30 units right of this object and 20
			// units toward negative z.
			conflateSkillReturnPos_ = conflateSkill_g.transform.position;
			conflateSkill_g.transform.position = this.gameObject.transform.position + Vector3.right * 30.0f + Vector3.back * 20.0f;

			// Each post sits 2.5 units toward positive z from its card anchor.
			conflateSkill_g.rootPost.transform.position = rootCardPos_.gameObject.transform.position + Vector3.forward * 2.5f;
			conflateSkill_g.leafPost.transform.position = leafCardPos_.gameObject.transform.position + Vector3.forward * 2.5f;

			conflateSkill_g.skillFont_.gameObject.active = false;
		{
			// These shifts are relative to the current positions. Close applies the exact opposite
			// amounts using the same resoMode_ branch, so resoMode_ must not change between Open
			// and Close.
			var pos = conflateSkill_g.success_.gameObject.transform.localPosition;
			if( skillBack_.resoMode_ == 0 )
			{
				pos.x -= 35.0f;
				pos.y -= 20.0f;
			}
			else
			{
				pos.x -= 55.0f;
				pos.y -= 20.0f;
			}
			conflateSkill_g.success_.gameObject.transform.localPosition = pos;
		}
		{
			// The odds sprite gets the same shift in every resolution mode.
			var pos = conflateSkill_g.oddsSprite_.gameObject.transform.localPosition;
			pos.x -= 35.0f;
			pos.y -= 20.0f;
			conflateSkill_g.oddsSprite_.gameObject.transform.localPosition = pos;
		}
		{
			var pos = conflateSkill_g.itemButton_.gameObject.transform.localPosition;
			if( skillBack_.resoMode_ == 0 )
			{
				pos.x += 20.0f;
				pos.y -= 25.0f;
			}
			else
			{
				pos.x += 20.0f;
				pos.y -= 33.0f;
			}
			conflateSkill_g.itemButton_.gameObject.transform.localPosition = pos;
		}

			// Unlike the three widgets above, the decision button is saved here and restored to an
			// absolute value in Close.
			conflateDecisionReturnPos_ = conflateSkill_g.conflateDecision_.transform.localPosition;
		{
			var pos = conflateSkill_g.conflateDecision_.transform.localPosition;
			if( skillBack_.resoMode_ == 0 )
			{
				pos.x -= 225.0f;
				pos.y -= 105.0f;
			}
			else
			{
				pos.x -= 225.0f;
				pos.y -= 170.0f;
			}
			conflateSkill_g.conflateDecision_.transform.localPosition = pos;
		}
		{
			// Skill labels are placed 90 units left of their card anchor at the same height,
			// keeping their own z.
			var p = conflateSkill_g.rootSkill_.transform.position;
			p.x = rootCardPos_.transform.position.x - 90.0f;
			p.y = rootCardPos_.transform.position.y;

			conflateSkill_g.rootSkill_.transform.position = p;
		}

		{
			var p = conflateSkill_g.leafSkill_.transform.position;
			p.x = leafCardPos_.transform.position.x - 90.0f;
			p.y = leafCardPos_.transform.position.y;

			conflateSkill_g.leafSkill_.transform.position = p;
		}
		}
	}
	}

	public void Open( CharacterConflateFablic rootFablic, CharacterConflateFablic leafFablic )
	{
		// Brings the panel back on screen by undoing the shift made in Start or Close.
		var localPos = offsetCC_g.transform.localPosition;
		localPos.x += ScreenOut_;
		offsetCC_g.transform.localPosition = localPos;

	    conflateRootFablic_ = rootFablic;
	    // rootFablic must be non-null. Its rotation is saved, then reset to identity for display.
	    rootLocalRot_ = conflateRootFablic_.transform.localRotation;
	    conflateRootFablic_.transform.localRotation = Quaternion.identity;
		// A null leaf clears any earlier leaf, so Close has no leaf rotation to restore.
		if( leafFablic != null )
		{
		    conflateLeafFablic_ = leafFablic;
		    rootLeafRot_ = conflateLeafFablic_.transform.localRotation;
		    conflateLeafFablic_.transform.localRotation = Quaternion.identity;
		}
		else
		{
			conflateLeafFablic_ = null;
			rootLeafRot_ = Quaternion.identity;
		}
		conflateCommonReturnPos_ = conflateCommon_g.gameObject.transform.position;
		// Places the common panel 30 units below the panel offset and 12 units toward negative z.
		conflateCommon_g.gameObject.transform.position = offsetCC_g.transform.position + Vector3.down * 30.0f + Vector3.back * 12.0f;

		// The item selector is saved, then set to local (0, 45) with its own z kept.
		conflateCommonItemReturnPos_ = conflateCommon_g.itemSelect_.gameObject.transform.localPosition;
		{
			var p = conflateCommon_g.itemSelect_.gameObject.transform.localPosition;
			p.x = 0.0f;
			p.y = 45.0f;
			conflateCommon_g.itemSelect_.gameObject.transform.localPosition = p;
		}

		conflateCommonCancelReturnPos_ = conflateCommon_g.caneclButton.gameObject.transform.localPosition;
		conflateCommonMoneyReturnPos_  = conflateCommon_g.moneyObj.gameObject.transform.localPosition;
		if( skillBack_.resoMode_ == 0 )
		{
			// Cancel and money widgets get absolute local positions with z 0. For example, mode 0
			// puts cancel at (350, -50, 0) and money at (0, -45, 0).
			conflateCommon_g.caneclButton.gameObject.transform.localPosition = Vector3.right * 350.0f + Vector3.down * 50.0f;
			conflateCommon_g.moneyObj.gameObject.transform.localPosition     = Vector3.down * 45.0f;
		}
		else
		{
			conflateCommon_g.caneclButton.gameObject.transform.localPosition = Vector3.right * 370.0f + Vector3.down * 60.0f;
			conflateCommon_g.moneyObj.gameObject.transform.localPosition     = Vector3.down * 75.0f;
		}

		// The mask is pulled to z -25 until Update has applied the layout.
		maskObj_.gameObject.active = true;
		{
			Vector3 p = maskObj_.transform.localPosition;
			p.z = -25.0f;
			maskObj_.transform.localPosition = p;
		}

		openmaskon_ = true;
		start_ = true;
	}

	public void Close()
	{
		var localPos = offsetCC_g.transform.localPosition;
		localPos.x -= ScreenOut_;
		offsetCC_g.transform.localPosition = localPos;

		start_ = false;

		// Rotations are restored only for cards still held. A card dropped through
		// RemoveRootFablic therefore keeps its identity rotation.
		if( conflateRootFablic_ != null )
		{
		    conflateRootFablic_.transform.localRotation = rootLocalRot_;
		    conflateRootFablic_ = null;
		}
		if( conflateLeafFablic_ != null )
		{
		    conflateLeafFablic_.transform.localRotation = rootLeafRot_;
		    conflateLeafFablic_ = null;
		}

		conflateSkill_g.transform.position = conflateSkillReturnPos_;

		conflateSkill_g.skillFont_.gameObject.active = false;
		{
			// Opposite of the Update offsets. For example, in mode 0 the success label moves back
			// by +35, +20.
			var pos = conflateSkill_g.success_.gameObject.transform.localPosition;
			if( skillBack_.resoMode_ == 0 )
			{
				pos.x += 35.0f;
				pos.y += 20.0f;
			}
			else
			{
				pos.x += 55.0f;
				pos.y += 20.0f;
			}
			conflateSkill_g.success_.gameObject.transform.localPosition = pos;
		}
		{
			var pos = conflateSkill_g.oddsSprite_.gameObject.transform.localPosition;
			pos.x += 35.0f;
			pos.y += 20.0f;
			conflateSkill_g.oddsSprite_.gameObject.transform.localPosition = pos;
		}
		{
			var pos = conflateSkill_g.itemButton_.gameObject.transform.localPosition;
			if( skillBack_.resoMode_ == 0 )
			{
				pos.x -= 20.0f;
				pos.y += 25.0f;
			}
			else
			{
				pos.x -= 20.0f;
				pos.y += 33.0f;
			}
			conflateSkill_g.itemButton_.gameObject.transform.localPosition = pos;
		}

		// Decision and common widgets return to the absolute values captured earlier.
		conflateSkill_g.conflateDecision_.transform.localPosition = conflateDecisionReturnPos_;

		conflateCommon_g.gameObject.transform.position            = conflateCommonReturnPos_;
		conflateCommon_g.caneclButton.gameObject.transform.localPosition = conflateCommonCancelReturnPos_;
		conflateCommon_g.moneyObj.gameObject.transform.localPosition     = conflateCommonMoneyReturnPos_;
		conflateCommon_g.itemSelect_.gameObject.transform.localPosition = conflateCommonItemReturnPos_;

		maskObj_.gameObject.active = false;
	}

	public UIButton GetSkipButton()
	{
		// The mask button is the object handed out as the skip button.
		return maskObj_;
	}
	/// <summary>
	/// MaskOn and MaskOff use the same z values as Open (-25) and Update (0).
	/// </summary>
	public void MaskOn()
	{
		Vector3 p = maskObj_.transform.localPosition;
		p.z = -25.0f;
		maskObj_.transform.localPosition = p;
	}
	public void MaskOff()
	{
		Vector3 p = maskObj_.transform.localPosition;
		p.z = 0;
		maskObj_.transform.localPosition = p;
	}
	/// <summary>
	/// Adopts a card only when none is held. Its current rotation is not saved, so Close restores
	/// whatever rotation the last Open recorded.
	/// </summary>
	public void SetRootFablic( CharacterConflateFablic fablic )
	{
		if( conflateRootFablic_ == null ){
		    conflateRootFablic_ = fablic;
		    conflateRootFablic_.transform.localRotation = Quaternion.identity;
		}
	}
	public void RemoveRootFablic()
	{
		// Drops the reference without restoring the card's rotation.
		if( conflateRootFablic_ != null )
		{
		    conflateRootFablic_ = null;
		}
	}
}
