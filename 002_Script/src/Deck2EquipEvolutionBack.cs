/*
 * Caches the shared Deck2Back in Start and forwards leaf selection to it, while holding the card
 * anchors and resoMode_ read by the evolve screen.
 */
using UnityEngine;

//--------------------[ ムシャデッキ、 EQUIP、 AWAKING、 EVOLUTION、 CONFLATE ]--------------------

public class Deck2EquipEvolutionBack : MonoBehaviour {
	//--------------------[ 参照 ]--------------------

	public int resoMode_;

	public GameObject rootCardPos_;
	public GameObject leafCardPos_;

	private Deck2Back deckBack_;

	//--------------------[ 初期化, 更新 ]--------------------

	void Start() {
		deckBack_ = Deck2Back.Instance;
	}

	//--------------------[ コールバック ]--------------------

	private void onEvolutionLeafSelect() {
		// Needs Start to have run first; until then deckBack_ is null.
		deckBack_.onEvolutionLeafSelect();
	}
}
