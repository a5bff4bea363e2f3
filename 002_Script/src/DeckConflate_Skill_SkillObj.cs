/*
 * Builds three skill slots stacked under this object, fills them from a character's status, and
 * moves a selection marker over whichever slot is tapped. init must run once before setUpRoot or
 * setUpLeaf: it creates the slots and wires the buttons, then hides everything until a setup call
 * shows it. setUpLeaf stores per-slot odds that selectObjMove later reads, and unless
 * isRootCharacter_ is set each selection is reported to the mode object through
 * changeAccessionSkill.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeckConflate_Skill_SkillObj : MonoBehaviour {
	const int skillMax_ = 3;
	const float distance = 34.0f;
	public UIButton[] buttons_ = null;
	public PackedSprite selecting = null;
	public bool isRootCharacter_ = false;

	List<CharacterConflatePreviewSkill> skills_ = null;
	DeckConflate_Skill skillModeObj_ = null;
	int selectSkillIndex_ = 0;
	bool isInit_ = false;

	public int SelectSkillIndex { get; set; }

	void Awake() {
		skills_ = new List<CharacterConflatePreviewSkill>();
	}

	public void init(DeckConflate_Skill modeObj) {
		if(isInit_)	return;

		isInit_ = true;

		GameObject skillObj = SceneResources.load<GameObject>("skillConflate_SkillObj");

		for(int i=0; i<skillMax_; ++i) {
			// Slot i sits i * 34 units below this object and slightly toward the camera, so slot 2
			// is 68 units down.
			GameObject slotObj = Instantiate(skillObj, transform.position + Vector3.down * i * distance + Vector3.back * 0.1f, Quaternion.identity) as GameObject;
			slotObj.transform.parent = transform;

			skills_.Add(slotObj.GetComponent<CharacterConflatePreviewSkill>());
			// Copies the loop counter so that each button's delegate keeps its own slot number
			// instead of sharing i.
			int index = i;
			buttons_[i].SetValueChangedDelegate(delegate(IUIObject sender) {
				ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
				selectObjMove(index);
			});
		}

		skillModeObj_ = modeObj;

		selecting.gameObject.SetActiveRecursively(false);
		// Stays hidden until setUpRoot or setUpLeaf activates it.
		gameObject.SetActiveRecursively(false);
	}

	public void setUpRoot(CharacterStatus status) {
		gameObject.SetActiveRecursively(true);

		for(int i=0; i<skillMax_; ++i) {
			UIButton button = buttons_[i];
			PackedSprite lockSprite = button.GetComponentInChildren<PackedSprite>();

			// A slot is shown only when the status has a skill at that position whose id is not
			// "empty"; otherwise the slot is hidden and its lock sprite shown.
			if(status.Skill.Length > i && status.Skill[i].id_ != "empty") {
				skills_[i].gameObject.SetActiveRecursively(true);
				skills_[i].setSkill(status.Skill[i], status.Grade);

				// 所持スキルが、習得済み、または習得可能なら選択可にしとく
				if(status.Skill[i].learning_ > status.Grade) {
					lockSprite.gameObject.active = true;
				} else {
					lockSprite.active = false;
				}
			} else {
				skills_[i].gameObject.SetActiveRecursively(false);
				lockSprite.gameObject.active = true;
			}
			selectObjMove(-1);
		}
	}

	public void setUpLeaf(CharacterStatus status, int[] skillAccessOdds) {
		gameObject.SetActiveRecursively(true);

		odds = skillAccessOdds;

		for(int i=0; i<skillMax_; ++i) {
			UIButton button = buttons_[i];
			PackedSprite lockSprite = buttons_[i].GetComponentInChildren<PackedSprite>();

			if(status.Skill.Length > i && status.Skill[i].id_ != "empty") {
				skills_[i].gameObject.SetActiveRecursively(true);
				skills_[i].setSkill(status.Skill[i], status.Grade);

				// 所持スキルが、習得済み、または習得可能なら選択可にしとく
				if(skillAccessOdds[i] > 0) {
					// Only slots with positive odds keep a collider, so only they can be tapped
					// and reach selectObjMove.
					button.collider.enabled = true;
					lockSprite.gameObject.active =false;
				} else {
					button.collider.enabled = false;
					lockSprite.gameObject.active = true;
				}
			} else {
				skills_[i].gameObject.SetActiveRecursively(false);
				button.collider.enabled = false;
				lockSprite.gameObject.active = true;
			}
		}
		selectObjMove(-1);
	}

	/// <summary>
	/// Per-slot values from setUpLeaf; selectObjMove reads them only when isRootCharacter_ is
	/// false.
	/// </summary>
	int[] odds;
	/// <summary>
	/// A negative index clears the marker and reports odds of -1; any other index places the marker
	/// 0.15 units in front of that slot and reports that slot's odds.
	/// </summary>
	public void selectObjMove(int index) {
		if(index < 0) {
			selecting.gameObject.SetActiveRecursively(false);
			SelectSkillIndex = index;
			if(!isRootCharacter_) {
				skillModeObj_.changeAccessionSkill(index, -1);
			}
		} else {
			selecting.gameObject.SetActiveRecursively(true);
			selecting.transform.position = skills_[index].transform.position + Vector3.back * 0.15f;
			SelectSkillIndex = index;
			if(!isRootCharacter_) {
				skillModeObj_.changeAccessionSkill(index, odds[index]);
			}
		}
	}
}
