/*
 * Writes a character's stats, name, voice actor, grade, level, experience and up to three skill
 * rows onto sprite texts. Skill rows are built on first use and reused after that.
 * setCharacterStatusSprite records the skill count, so skillVisibleControl can later restore row
 * visibility without the status. Optional lists of extra objects and buttons, passed in through
 * the setters, are shown for each skill according to whether that skill row accepted its skill.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterStatusSprites : MonoBehaviour {

	public string SkillObjName_;

	public SpriteText atkSprite_;
	public SpriteText defSprite_;
	public SpriteText intSprite_;
	public SpriteText addAtkSprite_;
	public SpriteText addDefSprite_;
	public SpriteText addIntSprite_;
	public SpriteText nameSprite_;
	public SpriteText voiceSprite_;
	public SpriteText gradeSprite_;
	public SpriteText levelSprite_;
	public SpriteText levelGradeSprite_;
	public SpriteText kanaSprite_;
	public GameObject skillPos_;
	public ExpObject expProgress_;
	public PackedSprite attributeSprite_;

	/// <summary>
	/// Vertical spacing between skill rows.
	/// </summary>
	public float addSkillPosY_;

	private List<CharacterConflatePreviewSkill> skills_;

	private const int skillMax_ = 3;

	private const string atkMarkAnimName = "attack";
	private const string defMarkAnimName = "defence";
	private const string polMarkAnimName = "politic";
	private const string othMarkAnimName = "other";
	private const string queMarkAnimName = "question";

	/// <summary>
	/// Skill count of the last status shown; skillVisibleControl reads it.
	/// </summary>
	private int skillCount_;

	private List<GameObject> extSkillObject_;
	/// <summary>
	/// Element i pairs with skill row i. Null entries and a list shorter than the rows are allowed.
	/// </summary>
	public void setExtSkillObjct(List<GameObject> list) {
		extSkillObject_ = list;
	}
	private List<UIButton> extSkillButton_;
	public void setExtSkillButton(List<UIButton> list) {
		extSkillButton_ = list;
	}

	private bool setLine_;

	public void createSkillObj(){
		skills_ = new List<CharacterConflatePreviewSkill>();
		// Row i sits addSkillPosY_ * i below skillPos_, so a spacing of 40 puts the rows at y 0,
		// -40 and -80.
		for(int i = 0 ;i < skillMax_;i++){
			GameObject skillRow = (GameObject)Instantiate(SceneResources.load<GameObject>(SkillObjName_));
			skillRow.transform.parent = skillPos_.transform;
			skillRow.transform.localScale = Vector3.one;
			skillRow.transform.localPosition = Vector3.zero + Vector3.down * addSkillPosY_ * i ;
			CharacterConflatePreviewSkill skill = skillRow.GetComponent<CharacterConflatePreviewSkill>();
			skills_.Add(skill);

			// Rows start hidden until a status with that many skills is set.
			skillRow.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// A missing text object is skipped, but value must not be null.
	/// </summary>
	public static void setSpriteText( SpriteText text ,object value){
		if( text != null ){
			text.Text = value.ToString();
		}
	}

	/// <summary>
	/// Same null handling as the overload above, and the color is set only when the text exists.
	/// </summary>
	public static void setSpriteText( SpriteText text ,object value ,Color color){
		if( text != null ){
			text.Text = value.ToString();
			text.Color = color;
		}
	}

	public void setCharacterStatusSprite(CharacterStatus status ,CharacterTableAccessor characterTableAccessor){
		
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		
		// The attribute icon is shown only when the sprite has an animation named after the
		// attribute; otherwise its active state is left as it was.
		if ( attributeSprite_ != null && attributeSprite_.GetAnim(status.AttributeType.ToString()) != null) {
			attributeSprite_.gameObject.active = true;
			attributeSprite_.PlayAnim(status.AttributeType.ToString());
		}
		setSpriteText(atkSprite_ , status.Atk);
		setSpriteText(defSprite_ , status.Def);
		setSpriteText(intSprite_ , status.Int);
		
		setSpriteText(addAtkSprite_ , "(+"+status.AddAtk+")");
		setSpriteText(addDefSprite_ , "(+"+status.AddDef+")");
		setSpriteText(addIntSprite_ , "(+"+status.AddInt+")");
		
		setSpriteText(nameSprite_ ,status.Name);
		
		// The actor name is white when the voice is the card's default voice; any other voice gets
		// a custom tint.
		setSpriteText(voiceSprite_ ,Singleton<VoiceTableAccessor>.Instance.getActorName(status.Voice) ,status.Voice == characterTableAccessor.getDefaultVoice(status.BaseCardId) ? Color.white : (Color)new Color32(227,206,121,255));
		
		if ( levelGradeSprite_ != null ) {
			// Combined form: grade 2 at level 12 of 40 gives "G 2  Lv 12/40", and at max level the
			// full message replaces the numbers.
			string statusStr = "G " + status.ReincarnationGrade + "  Lv ";
			if (status.Level == status.MaxLevel) {
				statusStr += messageTable.getMessage("SYSTEM_POINTTIMER_FULL");
			} else {
				statusStr += status.Level + "/" + status.MaxLevel;
			}
			setSpriteText(levelGradeSprite_ , statusStr);

		} else {
			setSpriteText(gradeSprite_, status.ReincarnationGrade);
			
			if (status.Level == status.MaxLevel) {
				setSpriteText(levelSprite_, messageTable.getMessage("SYSTEM_POINTTIMER_FULL"));
			} else {
				setSpriteText(levelSprite_, status.Level + "/" + status.MaxLevel);
			}
		}
		
		setSpriteText(kanaSprite_ ,characterTableAccessor.getKanaName(status.BaseCardId));
		
		if( expProgress_ != null ){
			expProgress_.Exp = status.Exp;
			expProgress_.Max = status.MaxExp;

			// With a max of zero the popup's collider is disabled.
			if( expProgress_.Max == 0 ){
				expProgress_.GetComponent<PopUpObject>().collider.enabled = false;
			}else{
				expProgress_.GetComponent<PopUpObject>().collider.enabled = true;
			}
		}
		skillCount_ = status.Skill.Length;

		// The first call builds the rows.
		if( skills_ == null ){
			createSkillObj();
		}

		for(int i = 0 ;i < skills_.Count ;i++){
			// Skills beyond the three rows are ignored. Rows past the status's skill count are
			// hidden, and their extra objects and buttons are not touched.
			if(status.Skill.Length > i){
				Skill skill = status.Skill[i];
				skills_[i].gameObject.SetActiveRecursively(true);
				// The result decides whether the matching extra object and button are shown, and a
				// shown button is reset to the normal state.
				bool result = skills_[i].setSkill(skill ,status.Grade);

				if( extSkillObject_ != null ){
					if( extSkillObject_.Count > i && extSkillObject_[i] != null ){
						extSkillObject_[i].SetActiveRecursively(result);
					}
				}
				if( extSkillButton_ != null ){
					if( extSkillButton_.Count > i && extSkillButton_[i] != null ){
						if(result){
							extSkillButton_[i].SetControlState(UIButton.CONTROL_STATE.NORMAL);
							extSkillButton_[i].gameObject.SetActiveRecursively(true);
						}else{
							extSkillButton_[i].gameObject.SetActiveRecursively(false);
						}
					}
				}

			}else{
				skills_[i].gameObject.SetActiveRecursively(false);
			}
		}

	}

	/// <summary>
	/// Needs skills_ to exist, so createSkillObj or setCharacterStatusSprite must run first.
	/// </summary>
	public void skillVisibleControl(){
		for(int i = 0 ;i < skills_.Count ;i++){
			if(skillCount_ > i){
				skills_[i].gameObject.SetActiveRecursively(true);
			}else{
				skills_[i].gameObject.SetActiveRecursively(false);
			}
		}
	}


}
