/*
 * Fills one skill row of a preview from the SkillTableAccessor. It follows the same flow as the
 * equipment-skill row but adds level text, an experience bar and a learn-grade message. Awake
 * finds its parts by child name, looking under the mouse-over object first and then under this
 * object. setSkill(Skill, grade) sorts the skill into learned, visible but unlearned, or hidden,
 * and builds the icon clip name and description. The private overload writes the texts and
 * colours. The hover object is hidden on enable and after each set, and shown only while the
 * pointer is over the collider.
 */
using UnityEngine;

public class CharacterConflatePreviewSkill : MonoBehaviour {

	//---------------------------------------------
	// カード側から使用するもの
	//---------------------------------------------
#region カード側から使用するもの
	public GameObject mouseOverObj_ = null;
#endregion
	//---------------------------------------------
	// 拡張プレビュー側から使用するもの
	//---------------------------------------------
#region 拡張プレビュー側から使用するもの
	private PackedSprite	symbol_ = null;
	private SpriteText	name_ = null;
	private SpriteText	level_ = null;
	private ExpObject		exp_ = null;
	private SpriteText	desc_ = null;
	private SpriteText	learnGrade_ = null;
	private SpriteText	timing_ = null;
	private PackedSprite	learnGradeSymbol_ = null;
    /// <summary>
    /// Optional; when absent no skill-type icons are updated.
    /// </summary>
    private CharacterConflatePreviewSkillType skillType_ = null;
	private PackedSprite	skillLevelLabel_ = null;

	public Color32 skillRareColor_ = new Color32 (170, 096, 035,255);
	public Color32 skillNormalRareColor_ = new Color32 (255, 255, 000, 255); 
#endregion

	//---------------------------------------------
	// アニメーション
	//---------------------------------------------
#region アニメーション
	const string atkMarkAnimName = "attack";
	const string defMarkAnimName = "defence";
	const string polMarkAnimName = "politic";
	const string othMarkAnimName = "other";
	const string queMarkAnimName = "question";
	const string situMarkAnimName = "situation";
#endregion

	//---------------------------------------------
	// 外部からの制御
	//---------------------------------------------
#region 外部からの制御

	private Color32 gray_;
	private Color32 normal_;
	private Color32 nameNormal_;
	/// <summary>
	/// Set to true when a learned skill is shown; nothing here sets it back, so it stays true after
	/// a later unlearned or empty skill.
	/// </summary>
	private bool open = false;

	public bool isOpen
	{
		get
		{
			return open;
		}
	}
	private Transform getChildObject(string objectName)
	{
		Transform child = null;
		if(mouseOverObj_ != null)
		{
			// FindChild looks only at direct children by name; a match under mouseOverObj_ wins
			// over one under this object.
			child = mouseOverObj_.transform.FindChild(objectName);
		}
		if(child == null)
		{
			child = this.transform.FindChild(objectName);
		}
		return child;
	}

	void Awake()
	{
		Transform child = null;
		if((child = getChildObject("skillSymbol")) != null) {
			symbol_ = child.GetComponent<PackedSprite>();
		}
		if((child = getChildObject("name")) != null) {
			name_ = child.GetComponent<SpriteText>();
		}
		if((child = getChildObject("skillLevel")) != null) {
			level_ = child.GetComponent<SpriteText>();
		}
		if((child = getChildObject("ExpBar")) != null) {
			exp_ = child.GetComponent<ExpObject>();
		}
		if((child = getChildObject("desc")) != null) {
			desc_ = child.GetComponent<SpriteText>();
		}
		if((child = getChildObject("grade")) != null){
			learnGrade_ = child.GetComponent<SpriteText>();
		}
		if((child = getChildObject("skillType")) != null){
			skillType_ = child.GetComponent<CharacterConflatePreviewSkillType>();
		}
		if((child = getChildObject("gradeSymbol")) != null){
			learnGradeSymbol_ = child.GetComponent<PackedSprite>();
		}
		if((child = getChildObject("timing")) != null){
			timing_ = child.GetComponent<SpriteText>();
		}
		if((child = getChildObject("lv")) != null){
			skillLevelLabel_ = child.GetComponent<PackedSprite>();
		}
		// name_ must be found, since its colour is read without a check; every other part may be
		// missing.
		nameNormal_ = name_.color;
		normal_ = new Color32(255,255,255,255);
		gray_ = new Color32(180,180,180,255);
		                              
	}

	void OnEnable()
	{
		if(mouseOverObj_ != null)
		{
			mouseOverObj_.SetActiveRecursively(false);
		}
	}
	public bool setSkill(Skill skill , int characterGrade)
	{
		// The id "empty" marks an unused row: children are hidden, the collider is disabled and
		// false is returned.
		if(skill.id_ == "empty")	//何もないときは空白にする
		{
			for(int i=0;i<this.transform.childCount;++i)
			{
				this.transform.GetChild(i).gameObject.SetActiveRecursively(false);
				if(this.collider != null)
				{
					this.collider.enabled = false;
				}
			}
			return false;
		}
		if(this.collider != null)
		{
			this.collider.enabled = true;
		}

		MessageTableAccessor messageAccessor = Singleton<MessageTableAccessor>.Instance;
		SkillTableAccessor skillAccessor = Singleton<SkillTableAccessor>.Instance;
		string animName = string.Empty;
		switch(skillAccessor.getCategory(skill.id_))
		{
			case SkillTableAccessor.CategoryType.attack:
				animName = atkMarkAnimName;
				break;
			case SkillTableAccessor.CategoryType.defence:
				animName = defMarkAnimName;
				break;
			case SkillTableAccessor.CategoryType.politic:
				animName = polMarkAnimName;
				break;
			case SkillTableAccessor.CategoryType.other:
				animName = othMarkAnimName;
				break;
			case SkillTableAccessor.CategoryType.situation:
				animName = situMarkAnimName;
				break;
			default:
				animName = queMarkAnimName;
				break;
		}
		int rarity = skillAccessor.getRarity( skill.id_ );
		string desc = messageAccessor.getMessage(skillAccessor.getDesc(skill.id_));
		if(skillType_ != null)//新戦法のスキルは個別
		{
			skillType_.setSkillType(skillAccessor.getSkillType( skill.id_ ) , 
			                       skillAccessor.getBattleType( skill.id_ ));
		}
		// Learned when the required grade is at or below the character's grade, e.g. learning_ 4
		// with grade 5.
		if(skill.learning_ <= characterGrade)
		{
			float rate = skillAccessor.getActiveRatio(skill.id_,skill.level_);
			// The rate fills {0} as a whole number plus %, e.g. 7.4 gives "7%".
			desc = desc.Replace("{0}",rate.ToString("F0") + "%");
			
			setSkill(animName , messageAccessor.getMessage(skillAccessor.getName(skill.id_)) , desc , 
			         skillAccessor.getTiming(skill.id_) , skill.learning_ , skill.level_ , 
			         skillAccessor.getChangeSkillLevel(skill.id_) , skill.exp_ , skill.maxExp_ , true,rarity);
			open = true;
		}
		else
		{
			string extra = string.Empty;
			animName += "_gray";
			if(skill.visible_)
			{
				// Unlearned skills preview the level-1 rate, with level and max level passed as -1
				// and experience 0 of 100.
				float rate = skillAccessor.getActiveRatio(skill.id_,1);
				desc = desc.Replace("{0}",rate.ToString("F0") + "%");
				setSkill(animName , messageAccessor.getMessage(skillAccessor.getName(skill.id_)) , extra + desc , 
				         skillAccessor.getTiming(skill.id_) , skill.learning_ , -1 , -1 , 0 , 100 ,false,rarity);
			}
			else
			{
				// Invisible skills show only the question icon and a masked name.
				setSkill(queMarkAnimName , "????????" , extra , 
				         string.Empty , skill.learning_ , -1 , -1 , 0 , 100,false,rarity);
			}
		}
		if(mouseOverObj_ != null)
		{
			mouseOverObj_.SetActiveRecursively(false);
		}
		return true;
	}
	private void setSkill(string markAnimname , string name , string desc , string timing , int learning , int level ,int maxLevel , int exp , int max , bool useNormalColor,int rarity)
	{
		//スキルアイコンをプレビュー用に設定する

		if(symbol_ != null)
		{
			// An empty clip name returns before any text is written, but only when a symbol sprite
			// is found.
			if(markAnimname.Length == 0)
			{
				return;
			}
			symbol_.PlayAnim(markAnimname);
		}

		if(null != skillLevelLabel_){
			skillLevelLabel_.PlayAnim(CharacterConflateFablic.getSkillRarityClip(rarity));
			// Rare labels get a taller frame: 66x40 instead of 66x22.
			if( CharacterConflateFablic.isSkillRare(rarity) ){
				skillLevelLabel_.SetSize(66,40);
			}else{
				skillLevelLabel_.SetSize(66,22);
			}
		}

		#region 名前、説明文の色を変える
		Color32 nameColor,detailColor;
		if(useNormalColor)
		{
			nameColor = nameNormal_;
			if( CharacterConflateFablic.isSkillRare(rarity) ){
				nameColor = skillNormalRareColor_;
			}
			detailColor = normal_;
		}
		else
		{
			nameColor = gray_;
			if( CharacterConflateFablic.isSkillRare(rarity) ){
				nameColor = skillRareColor_;
			}
			detailColor = gray_;
		}
		#endregion

		#region 習得した回数のラベル
		if(null != learnGradeSymbol_)
		{
			string colorLearningSuffix	= "_0";
			if(useNormalColor)
			{
				colorLearningSuffix	= "_1";
			}
			
			// Clip name is the learn grade plus _1 when learned or _0 when not, e.g. "3_1".
			string animName = learning.ToString() + colorLearningSuffix;
			learnGradeSymbol_.gameObject.SetActiveRecursively(true);
			learnGradeSymbol_.PlayAnim(animName);
		}
		#endregion
		
		#region 詳細
		// A negative level shows "-"; otherwise "level/max", e.g. 3 and 5 give "3/5".
		if(level < 0)
		{
			CharacterStatusSprites.setSpriteText(level_ , "-" , detailColor);
		}
		else
		{
			CharacterStatusSprites.setSpriteText(level_ , level.ToString() + "/" + maxLevel.ToString() , detailColor);
		}
		
		MessageTableAccessor messageAccessor = Singleton<MessageTableAccessor>.Instance;
		CharacterStatusSprites.setSpriteText(name_ , name , nameColor);
		CharacterStatusSprites.setSpriteText(desc_ , desc , detailColor);
		// The DECK_MSG_SKILL_LEARN_1 message is used as a format string whose {0} receives the
		// learn grade.
		CharacterStatusSprites.setSpriteText(learnGrade_ , string.Format( messageAccessor.getMessage("DECK_MSG_SKILL_LEARN_1") , learning) , detailColor);
		
		if( timing.Length > 0 && timing != "none" ) {
			// The message key is DECK_MSG_SKILL_TIMING_ followed by the upper-cased timing value;
			// an empty value or "none" clears the text.
			CharacterStatusSprites.setSpriteText( timing_ , messageAccessor.getMessage( "DECK_MSG_SKILL_TIMING_" + timing.ToUpper() ) , detailColor );
		} else {
			CharacterStatusSprites.setSpriteText( timing_ , string.Empty , detailColor );
		}
		
		if(exp_ != null)
		{
			exp_.Max = max;
			exp_.Exp = exp;
			// The bar's popup collider is enabled only when the level is known and max is
			// non-zero, e.g. level 2 with max 0 gets no popup; the bar must carry a PopUpObject.
			if(level < 0)
			{
				exp_.GetComponent<PopUpObject>().collider.enabled = false;
			}
			else if(max==0){
				exp_.GetComponent<PopUpObject>().collider.enabled = false;
			}else
			{
				exp_.GetComponent<PopUpObject>().collider.enabled = true;
			}
		}
		#endregion



	}
#endregion

	//---------------------------------------------
	// マウス操作
	//---------------------------------------------
#region マウス操作
	void OnMouseEnter()
	{
		// The hover detail is visible only while the pointer is over this row's collider.
		if(mouseOverObj_ != null)
		{
			mouseOverObj_.SetActiveRecursively(true);
		}
	}
	void OnMouseExit()
	{
		if(mouseOverObj_ != null)
		{
			mouseOverObj_.SetActiveRecursively(false);
		}
	}
#endregion
}
