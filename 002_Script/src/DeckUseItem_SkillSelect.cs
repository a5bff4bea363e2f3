/*
 * A set of skill buttons where a tap stores the button's index, moves the highlight sprite to that
 * button's height and calls the registered callback. The enabled flags decide which buttons are
 * shown each time the object is enabled.
 */
using UnityEngine;

public class DeckUseItem_SkillSelect : MonoBehaviour
{
	public PackedSprite selectingSprite_;
	public UIButton[]	selectButton_;

	public delegate void selectSkillCallback(int index);
	/// <summary>
	/// 選択したスキルのインデックスを返す
	/// 選択していない場合は負の値を返す
	/// </summary>
	public int SkillIndex {
		get { return skillIndex_; }
	}

	public bool[] EnableButton {
		set { enableButton_= value; }
	}

	private int		skillIndex_ = -1;
	private bool[]	enableButton_ = null;
	private selectSkillCallback	callback_ = null;

	private void Awake()
	{
		// The flags default to false, so every button is hidden on enable until EnableButton
		// assigns new flags.
		enableButton_ = new bool[selectButton_.Length];
	}

	void Start()
	{
		for(int cnt = 0; cnt < selectButton_.Length; ++cnt) {
			// Each lambda captures its own copy of the index rather than the shared loop counter.
			int index = cnt;
			selectButton_[cnt].SetValueChangedDelegate((target) => {setIndex(index);});
		}
	}

	private void setIndex(int index)
	{
		skillIndex_ = index;
		selectingSprite_.gameObject.active = true;
		// The highlight keeps only the button's y; x and z become 0.
		selectingSprite_.transform.localPosition
			= Vector3.up * selectButton_[index].transform.localPosition.y;
		if(callback_ != null) {
			callback_(index);
		}
	}

	public void setSelecCallback(selectSkillCallback callback)
	{
		callback_ = callback;
	}

	public void selectReset()
	{
		skillIndex_ = -1;
	}

	private void OnEnable()
	{
		// With no selection the highlight is hidden. A selection whose button is now disabled is
		// cleared, so SkillIndex never points at a hidden button.
		if(skillIndex_  < 0) {
			selectingSprite_.gameObject.SetActiveRecursively(false);
		}
		else if(!enableButton_[skillIndex_]) {
			skillIndex_ = -1;
			selectingSprite_.gameObject.SetActiveRecursively(false);	
		}

		// Only the first three buttons are toggled from their flags.
		for(int cnt = 0; cnt < 3; ++cnt) {
			selectButton_[cnt].gameObject.SetActiveRecursively(enableButton_[cnt]);
		}
	}
}
