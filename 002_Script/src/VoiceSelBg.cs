/*
 * Forwards next page, previous page and close actions from UI buttons to the DeckChangeVoice found
 * in the scene at Start. None of the handlers may be called before Start.
 */
using UnityEngine;

public class VoiceSelBg : MonoBehaviour {

    private DeckChangeVoice changeVoice_;
    public UIButton NextButton_;
    public UIButton PrevButton_;

	// Use this for initialization
	void Start () {
        changeVoice_ = FindObjectOfType(typeof(DeckChangeVoice)) as DeckChangeVoice;
	}
	
    public void onNextPage()
    {
        changeVoice_.nextPage();
    }

    public void onPrevPage()
    {
        changeVoice_.prevPage();
    }

    public void onClose()
    {
        changeVoice_.onClose();
    }
}
