using UnityEngine;

/// <summary>
/// Back panel holding the card slot positions and resolution mode that the rebirth screen reads.
/// </summary>
public class Deck2ReincarnationBack : MonoBehaviour
{
	/// <summary>
	/// 0 selects the first layout; any other value selects the alternate offsets.
	/// </summary>
	public int resoMode_;	// 解像度モード

	public GameObject rootCardPos_;	// ベースカード位置
	public GameObject leafCardPos_;	// 素材カード位置

	Deck2Back deckBack_;

	// Use this for initialization
	void Start ()
	{
		deckBack_ = Deck2Back.Instance;
	}

	// Deck2Backへ中継する
	void onEvolutionLeafSelect()
	{
		deckBack_.onEvolutionLeafSelect();
	}

}
