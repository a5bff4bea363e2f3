using UnityEngine;

/// <summary>
/// One option of a deck sort or refine parent button. Its methodToInvoke is "Sort" or "Refine",
/// after the parent button's type.
/// </summary>
public class DeckSortAndRefineButton : MonoBehaviour {
	public DeckSortAndRefine parent_;
	public SortRefine sortType;
	public SpriteText spriteText_;

	public void Sort() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		parent_.select(this);
	}

	public void Refine() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		parent_.select(this);
	}
}
