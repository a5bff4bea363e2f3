/*
 * Fills a set of optional labels and an experience gauge from an EquipStatus, then shows one skill
 * slot per skill in that status. The slot objects are built lazily from a named prefab on the
 * first call to setEquipStatusSprite, unless createSkillObj was called earlier, and later calls
 * reuse them. Slots without a matching skill are hidden. The bool returned by each slot's setSkill
 * decides whether the extra button at the same index, given earlier through setExtSkillButton, is
 * shown enabled or hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipStatusSprites : MonoBehaviour {

    /// <summary>
    /// Number of slot objects createSkillObj tries to build; skills past the built slot count are
    /// never shown, because the display loop runs over skills_.Count.
    /// </summary>
    private const int skillMax_ = 6;

    public SpriteText nameSprite_;
    public SpriteText gradeSprite_;
    public SpriteText levelSprite_;
    public ExpObject expProgress_;
    public SpriteText atkSprite_;
    public SpriteText defSprite_;
    public SpriteText intSprite_;

    public string SkillObjName_;
    public GameObject skillPos_;
    /// <summary>
    /// x is the gap between the two columns and y the gap between rows, with rows going downward;
    /// see the layout in createSkillObj.
    /// </summary>
    public Vector2 addSkillPos_; 

    /// <summary>
    /// Null until createSkillObj runs; holds only the instances that carry the component, so it can
    /// have fewer than six entries.
    /// </summary>
    private List<CharacterConflatePreviewEquipSkill> skills_;

    /// <summary>
    /// Skill count of the status passed in the most recent call.
    /// </summary>
    private int skillCount_;

    /// <summary>
    /// Index i pairs with skill slot i; a shorter list or null entries just leave those slots
    /// without a button update.
    /// </summary>
    private List<UIButton> extSkillButton_;

    /// <summary>
    /// Must be set before setEquipStatusSprite for the buttons to follow the skills.
    /// </summary>
    public void setExtSkillButton(List<UIButton> list) {
        extSkillButton_ = list;
    }

    public void setEquipStatusSprite(EquipStatus status) {

        MessageTableAccessor msg = Singleton<MessageTableAccessor>.Instance;

        CharacterStatusSprites.setSpriteText(this.nameSprite_, status.Name);

        if (null != this.gradeSprite_) {
            this.gradeSprite_.Text = status.Grade.ToString();
        }

        if (null != this.levelSprite_) {
            // At max level the full message replaces the numbers; otherwise level 5 of 10 shows as
            // "5/10".
            if (status.Level == status.MaxLevel) {
                CharacterStatusSprites.setSpriteText(
                                        this.levelSprite_, 
                                        msg.getMessage("SYSTEM_POINTTIMER_FULL"));
            } else {
                CharacterStatusSprites.setSpriteText(
                                        this.levelSprite_,
                                        status.Level.ToString() + "/" + status.MaxLevel.ToString());
            }
        }

        if (null != this.expProgress_) {
            this.expProgress_.Exp = status.Exp;
            this.expProgress_.Max = status.MaxExp;
        }

        if (null != this.atkSprite_) {
            this.atkSprite_.Text = status.Atk.ToString();
        }

        if (null != this.defSprite_) {
            this.defSprite_.Text = status.Def.ToString();
        }

        if (null != this.intSprite_) {
            this.intSprite_.Text = status.Int.ToString();

        }

        // status.Skill must not be null; it is read here and in the loop below.
        this.skillCount_ = status.Skill.Length;

        // Slot objects are built only once; later calls reuse them.
        if (null == skills_) {
            createSkillObj();
        }

        // スキル
        for (int i = 0; i < skills_.Count; i++) {
            // With 4 skills, slots 0 to 3 are shown and slots 4 and 5 are hidden.
            if (status.Skill.Length > i) {
                Skill skill = status.Skill[i];

                Compatibility.setActive(skills_[i].gameObject, true);

                // Grade is passed so the slot can render the skill for this equipment's grade; the
                // returned flag drives the extra button.
                bool isExtSkill = skills_[i].setSkill(skill, status.Grade);
                // The button is only touched when the list exists, is long enough and has an entry
                // at this index.
                if (extSkillButton_ != null && extSkillButton_.Count > i && extSkillButton_[i] != null)
                {
                    if(isExtSkill){
                        extSkillButton_[i].SetControlState(UIButton.CONTROL_STATE.NORMAL);
                        extSkillButton_[i].gameObject.SetActiveRecursively(true);
                    }
                    else{
                        extSkillButton_[i].gameObject.SetActiveRecursively(false);
                    }
                }
            } else {
                // ないので非表示
                Compatibility.setActive(skills_[i].gameObject, false);
            }
        }
    }

    // スキルオブジェクト生成
    public void createSkillObj() {
        // Starts a new list; if SkillObjName_ is null or empty it stays empty and no slot is ever
        // shown.
        this.skills_ = new List<CharacterConflatePreviewEquipSkill>();
        if (!string.IsNullOrEmpty(this.SkillObjName_)) {
            // スキルインスタンス取得
            for (int i = 0; i < skillMax_; ++i) {
                // The prefab is loaded by name and instantiated once per slot.
                GameObject skillObj = (GameObject)Instantiate(SceneResources.load<GameObject>(SkillObjName_));
                if (null != skillPos_) {
                    skillObj.transform.parent = skillPos_.transform;
                }
                skillObj.transform.localScale = Vector3.one;
                // Two slots per row: i % 2 picks the column and i / 2 the row, so i = 3 lands at
                // (x, -y) and i = 4 at (0, -2y).
                skillObj.transform.localPosition = (Vector3.right * addSkillPos_.x) * (i % 2) + (Vector3.down * addSkillPos_.y) * (i / 2);

                CharacterConflatePreviewEquipSkill skillSprite = skillObj.GetComponent<CharacterConflatePreviewEquipSkill>();
                if (null != skillSprite) {
                    this.skills_.Add(skillSprite);
                }
                // Slots start hidden; setEquipStatusSprite shows the ones that have a skill.
                Compatibility.setActive(skillObj, false);
            }
        }
    }
}
