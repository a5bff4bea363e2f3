/*
 * Drives one parent button of the deck sort and refine menu and the child buttons it opens. Awake
 * caches the UIButton, and the other methods depend on that having run. createButtons builds a
 * hidden child for each SortRefine entry. setParentButtonCallback routes presses to the owner with
 * a sound effect, and switchingSortAndRefine shows or hides the children.
 */
using UnityEngine;

public class DeckSortAndRefineParentButton : MonoBehaviour {
	public delegate void Callback(DeckSortAndRefineParentButton parentButton);
	
	private const int sortRow = 4;
	private UIButton parentButton_;
	
	public Transform parentButtonPos_;
	public DeckSortAndRefine.Type type_;
	public SortRefine[] sortRefines;

	void Awake()
	{
		parentButton_ = (UIButton)GetComponent (typeof(UIButton));
	}
	
	public void setParentButtonCallback(Callback callback)
	{
	
		parentButton_.SetValueChangedDelegate((obj) => {
				ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
				callback(this);
		});
	}
	
	public void createButtons(DeckSortAndRefine sortAndRefineObj,Vector2 buttonSize)
	{
		for (int i = 0; i < sortRefines.Length; i++) {
			// Children form rows of four centred on the parent: x is (-1.5 + i % 4) button widths,
			// and y drops one button height per row. Example: i = 5 gives x = -0.5 widths, one row
			// down.
			DeckSortAndRefineButton button = createButton(sortAndRefineObj, Vector3.right * (-1.5f + i % sortRow) * buttonSize.x + Vector3.down * (i / sortRow) * buttonSize.y, sortRefines[i]);
			button.gameObject.SetActiveRecursively(false);
			if(i == 0){
				setText(button.spriteText_.text);
			}
		}
	}
	
	private DeckSortAndRefineButton createButton(DeckSortAndRefine sortAndRefineObj, Vector3 localPosition, SortRefine sortType)
	{
		GameObject buttonObj = (GameObject)Instantiate(SceneResources.load<GameObject>("sortButton2"));
		buttonObj.transform.parent = parentButtonPos_;
		buttonObj.transform.localPosition = localPosition;
		
		DeckSortAndRefineButton button = buttonObj.GetComponent<DeckSortAndRefineButton>();
		button.parent_ = sortAndRefineObj;
		button.sortType = sortType;
		if (type_ == DeckSortAndRefine.Type.Sort) {
			// The message key is built from the enum name; for example, AtkDec gives
			// "DECK_MSG_SORT_ATKDEC".
			button.spriteText_.GetComponent<SpriteTextSetFromMsgTable>().MsgName = "DECK_MSG_SORT_" + sortType.ToString().ToUpperInvariant();
		}else{
			button.spriteText_.GetComponent<SpriteTextSetFromMsgTable>().MsgName = "DECK_MSG_REFINE_" + sortType.ToString().ToUpperInvariant();
		}
		button.GetComponent<UIButton>().methodToInvoke = type_.ToString();
		
		return button;
	}
	
	public void setText(string text)
	{
		parentButton_.spriteText.Text = text;
	}

	public void setControlEnabled(bool enabled)
	{
		if(enabled){
			parentButton_.spriteText.Color = Color.white;
			parentButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}else{
			parentButton_.spriteText.Color = Color.gray;
			parentButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
	}

	public void switchingSortAndRefine(bool isOpen)
	{
		// The parent button is disabled while its children are shown, and closing them restores
		// it.
		parentButtonPos_.gameObject.SetActiveRecursively(isOpen);
		if(isOpen){
			parentButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}else{
			parentButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
	}
}
