using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the deck screen's sort and refine panels. Each parent button under the panel owns one
/// slot of sortFunc_ or refineFunc_; picking an option fills that slot through callList_, then
/// the subclass sorts or refines its cards and the sort-end call runs.
/// </summary>
public abstract class DeckSortAndRefine : MonoBehaviour {
	public enum Type {
		Sort,
		Refine,
	}

	public delegate void SortCall(DeckSortAndRefineParentButton parentButton);
	public delegate int SortFunc(CardStatus x, CardStatus y);
	public delegate bool RefineFunc(CardStatus x);
	public delegate void SortEndCall();

	public Vector2 buttonSize_ = new Vector2(124, 24);
	public Deck2StockBack stock_;
	public Deck2Sorter sorter_;

	protected Dictionary<SortRefine, SortCall> callList_ = new Dictionary<SortRefine, SortCall>();
	protected List<DeckSortAndRefineParentButton> sortParentList_ = new List<DeckSortAndRefineParentButton>();
	protected List<DeckSortAndRefineParentButton> refineParentList_ = new List<DeckSortAndRefineParentButton>();
	protected SortFunc[] sortFunc_ = new SortFunc[0];
	protected RefineFunc[] refineFunc_ = new RefineFunc[0];

	private DeckSortAndRefineParentButton openParent_ = null;
	private SortEndCall sortEndCall_ = null;

	protected abstract void sort();
	protected abstract void refine();

	/// <summary>
	/// Called by the subclass once callList_ is set: makes the option buttons of every parent
	/// button and one empty slot for each.
	/// </summary>
	protected void startUp() {
		foreach (DeckSortAndRefineParentButton parent in GetComponentsInChildren<DeckSortAndRefineParentButton>(true)) {
			if (parent.type_ == Type.Sort) {
				sortParentList_.Add(parent);
			} else {
				refineParentList_.Add(parent);
			}
			parent.createButtons(this, buttonSize_);
			parent.setParentButtonCallback(openButton);
		}
		sortFunc_ = new SortFunc[sortParentList_.Count];
		refineFunc_ = new RefineFunc[refineParentList_.Count];
	}

	public void setSortEndCall(SortEndCall call) {
		sortEndCall_ = call;
	}

	public bool IsOpen() {
		return openParent_ != null;
	}

	public void openButton(DeckSortAndRefineParentButton parentButton) {
		closeAllButton();
		openParent_ = parentButton;
		parentButton.switchingSortAndRefine(true);
	}

	public void closeAllButton() {
		foreach (DeckSortAndRefineParentButton parent in sortParentList_) {
			parent.switchingSortAndRefine(false);
		}
		foreach (DeckSortAndRefineParentButton parent in refineParentList_) {
			parent.switchingSortAndRefine(false);
		}
		openParent_ = null;
	}

	/// <summary>
	/// Turns the refine buttons off, showing text on them, or back on.
	/// </summary>
	public void enebleRefine(bool enabled, string text) {
		closeAllButton();
		foreach (DeckSortAndRefineParentButton parent in refineParentList_) {
			parent.setControlEnabled(enabled);
			if (text.Length != 0) {
				parent.setText(text);
			}
		}
	}

	/// <summary>
	/// Clears every refine slot, puts each refine button back on its first option and refines.
	/// </summary>
	public void defaultRefine() {
		for (int i = 0; i < refineParentList_.Count; i++) {
			refineFunc_[i] = null;
			DeckSortAndRefineParentButton parent = refineParentList_[i];
			foreach (DeckSortAndRefineButton button in parent.parentButtonPos_.GetComponentsInChildren<DeckSortAndRefineButton>(true)) {
				if (parent.sortRefines.Length > 0 && button.sortType == parent.sortRefines[0]) {
					parent.setText(button.spriteText_.Text);
				}
			}
		}
		refine();
	}

	/// <summary>
	/// An option of the open parent button was picked.
	/// </summary>
	public void select(DeckSortAndRefineButton button) {
		DeckSortAndRefineParentButton parent = openParent_;
		if (parent == null || !callList_.ContainsKey(button.sortType)) {
			return;
		}
		callList_[button.sortType](parent);
		parent.setText(button.spriteText_.Text);
		closeAllButton();
		if (parent.type_ == Type.Sort) {
			sort();
		} else {
			refine();
		}
		if (sortEndCall_ != null) {
			sortEndCall_();
		}
	}
}
