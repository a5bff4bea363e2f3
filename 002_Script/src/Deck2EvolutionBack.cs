/*
 * Holds the resolution mode and the root and leaf plate anchors that Deck2Evolution reads, and
 * forwards an evolution leaf selection to the Deck2Back singleton found in Start.
 */
using UnityEngine;

//===========================================================================
//::Deck2EvolutionBack
//超必死進化用背面テキスト制御
//===========================================================================
public class Deck2EvolutionBack : MonoBehaviour {
	
	public int resoMode_;

	// 固定プレート
	public GameObject rootCardPos_;

	// 素材プレート
	public GameObject leafCardPos_;

	private Deck2Back deckBack_	= null;
	
	// Use this for initialization
	void Start () {
		deckBack_ = Deck2Back.Instance;
	}

	///===========================================================================
	///【F】進化合成、子を選択
	///===========================================================================
	private void onEvolutionLeafSelect(){
		deckBack_.onEvolutionLeafSelect();
	}
}
