/*
 * Holds the resolution mode and two card anchors that Deck2Skill reads, and forwards leaf
 * selection to Deck2Back.Instance.
 */
using UnityEngine;

public class Deck2SkillBack : MonoBehaviour {
	public int resoMode_;
	public GameObject rootCardPos_ = null;
	public GameObject leafCardPos_ = null;

	private Deck2Back deckBack_ = null;

	// Use this for initialization
	void Start () {
		deckBack_ = Deck2Back.Instance;
	}

	void onSkillLeafSelect()
	{
		deckBack_.onSkillLeafSelect();
	}
}
