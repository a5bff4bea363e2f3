/*
 * Reports whether any of its four sort-and-refine panels is open. Evaluation stops at the first
 * open panel, and all four references must be assigned.
 */
using UnityEngine;

public class Deck2Sorter : MonoBehaviour {

	public int resoMode_;
	public DeckSortAndRefineCharacter characterSortRefine_;
	public DeckSortAndRefineTactics tacticsSortRefine_;
	public DeckSortAndRefineCharacter storageSortRefine_;
	public DeckSortAndRefineEquip equipSortRefine_;

	// 開いているか？
	public bool IsOpen()
	{
		if( characterSortRefine_.IsOpen() 
			|| tacticsSortRefine_.IsOpen()
			|| storageSortRefine_.IsOpen()
			|| equipSortRefine_.IsOpen() )
		{
			return true;
		}
		return false;
	}
}
