using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The slot of one card in a deck card list. It holds the card's status and its fablics: the
/// first one made, and the copies left in the slot while others sit in posts. The newest one is
/// LastFablic.
/// </summary>
public class CharacterConflateBase : MonoBehaviour {
	public BaseType type = BaseType.None;

	private List<CharacterConflateFablic> fablics_ = new List<CharacterConflateFablic>();
	private DeckConflateCards cards_ = null;
	private float fablicAngle_ = 0f;

	public CardStatus Status {
		get; set;
	}

	public DeckScene Deck {
		get; set;
	}

	public StockFablicSrc StockBase {
		get; set;
	}

	public GameObject StockBaseObj {
		get { return StockBase != null ? StockBase.gameObject : null; }
	}

	public CharacterConflateFablic LastFablic {
		get { return fablics_.Count > 0 ? fablics_[fablics_.Count - 1] : null; }
	}

	/// <summary>
	/// True while any of this card's fablics sits in a post.
	/// </summary>
	public bool IsPost {
		get { return fablics_.Exists(fablic => fablic.IsPost); }
	}

	/// <summary>
	/// Turns every fablic of the card about the y axis; 180 shows the back.
	/// </summary>
	public float FablicAngle {
		get { return fablicAngle_; }
		set {
			fablicAngle_ = value;
			foreach (CharacterConflateFablic fablic in fablics_) {
				fablic.transform.localRotation = Quaternion.Euler(0f, value, 0f);
			}
		}
	}

	public int GetFablicNum() {
		return fablics_.Count;
	}

	public void setFablic(CharacterConflateFablic fablic, DeckConflateCards cards) {
		cards_ = cards;
		fablic.ParentBase = this;
		fablic.transform.parent = transform;
		fablic.transform.localPosition = Vector3.zero;
		fablic.transform.localRotation = Quaternion.Euler(0f, fablicAngle_, 0f);
		fablics_.Add(fablic);
	}

	/// <summary>
	/// Leaves a copy of the card in the slot, for when the card itself is taken out.
	/// </summary>
	public CharacterConflateFablic copyFablic() {
		CharacterConflateFablic source = LastFablic;
		if (source == null) {
			return null;
		}
		CharacterConflateFablic copy = ((GameObject)Instantiate(source.gameObject)).GetComponent<CharacterConflateFablic>();
		copy.name = source.name;
		// The render snapshots stay the source's, so destroying the copy does not release them.
		copy.IsRendererTex_Foward = null;
		copy.IsRendererTex_Back = null;
		copy.IsPost = false;
		setFablic(copy, cards_);
		return copy;
	}

	/// <summary>
	/// A card came back to the slot: the newest copy still in the slot goes. The last card in the
	/// slot is never removed.
	/// </summary>
	public void removeFablic() {
		List<CharacterConflateFablic> inBase = fablics_.FindAll(fablic => !fablic.IsPost);
		if (inBase.Count < 2) {
			return;
		}
		CharacterConflateFablic copy = inBase[inBase.Count - 1];
		fablics_.Remove(copy);
		Destroy(copy.gameObject);
	}

	public void enableChildCollider(bool enable) {
		foreach (CharacterConflateFablic fablic in fablics_) {
			if (!fablic.IsPost && fablic.collider != null) {
				fablic.collider.enabled = enable;
			}
		}
	}

	public void movePosition(Vector3 position) {
		transform.position = position;
	}

	public void updateSkillRarityView() {
		foreach (CharacterConflateFablic fablic in fablics_) {
			fablic.updateSkillRarityView();
		}
	}

	public void disableEquipDisabledView() {
		foreach (CharacterConflateFablic fablic in fablics_) {
			fablic.setEquipDisabledView(null);
		}
	}

	/// <summary>
	/// Shows the after-bonus mark of the status on every fablic of the card.
	/// </summary>
	public void setAfterBonusStatus(CharacterStatus status) {
		foreach (CharacterConflateFablic fablic in fablics_) {
			if (fablic.afterBonus_ == null) {
				continue;
			}
			fablic.afterBonus_.gameObject.active = status.AfterBonus > 0;
			if (status.AfterBonus > 0) {
				fablic.afterBonus_.PlayAnim("afterBonus" + status.AfterBonus.ToString());
			}
		}
	}

	public void eraseAfterBonus(CharacterStatus status) {
		foreach (CharacterConflateFablic fablic in fablics_) {
			if (fablic.afterBonus_ != null) {
				fablic.afterBonus_.gameObject.active = false;
			}
		}
	}

	/// <summary>
	/// Takes the server's new status for the card and makes its fablics anew. Returns the new
	/// first fablic.
	/// </summary>
	public CharacterConflateFablic refresh(Hashtable statusTable) {
		cards_.replaceStatus(this, statusTable);
		return remakeFablics();
	}

	public CharacterConflateFablic refresh(CardStatus status) {
		cards_.replaceStatus(this, status);
		return remakeFablics();
	}

	/// <summary>
	/// Each new fablic takes the old one's place, in its post or in the slot.
	/// </summary>
	private CharacterConflateFablic remakeFablics() {
		List<CharacterConflateFablic> olds = new List<CharacterConflateFablic>(fablics_);
		fablics_.Clear();
		CharacterConflateFablic first = null;
		foreach (CharacterConflateFablic old in olds) {
			CharacterConflateFablic fablic = cards_.createFablic(Status, false, null);
			setFablic(fablic, cards_);
			if (old.IsPost) {
				CharacterConflatePost post = old.PostObj;
				post.returnFablic(old);
				post.AddFablic(fablic);
				fablic.transform.position = post.transform.position;
			}
			Destroy(old.gameObject);
			if (first == null) {
				first = fablic;
			}
		}
		return first;
	}
}
