/*
 * Fills one equipment-skill row of a preview. setSkill(Skill, grade) looks the skill up in the
 * EquipSkillTableAccessor and MessageTableAccessor singletons, picks a category icon clip and puts
 * the activation rate into the description. It then hands everything to the private setSkill
 * overload, which colours and writes the texts. A skill learned at or below the given grade shows
 * in normal colours with its current level's rate. An unlearned one uses the gray clip variant and
 * the level-1 rate, or a masked placeholder when it is not visible. The hover object is shown only
 * while the pointer is over the collider.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterConflatePreviewEquipSkill : MonoBehaviour {
	/// <summary>
	/// Every non-null entry plays the same learn-grade clip.
	/// </summary>
	public List<PackedSprite> learnGradeSymbols_ = null;
	public SpriteText name_ = null;
	public PackedSprite symbol_ = null;
	public GameObject mouseOverObj_ = null;
	public SpriteText desc_ = null;
	public SpriteText timing_ = null;
	public CharacterConflatePreviewEquipSkillType skillType_ = null;
	private PackedSprite skillLevelLabel_ = null;

	/// <summary>
	/// Name colour for rare skills not yet learned; skillNormalRareColor_ below is used for rare
	/// learned ones.
	/// </summary>
	public Color32 skillRareColor_ = new Color32 (170, 096, 035,255);
	public Color32 skillNormalRareColor_ = new Color32 (255, 255, 000, 255); 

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

	public void Awake()
	{
		normal_ = new Color32(0xff,0xff,0xff,0xff);
		gray_ = new Color32(180,180,180,0xff);
		// Keeps the name text's inspector colour as the learned name colour; green is used only
		// when no name text is linked.
		nameNormal_ = name_!=null ? name_.color : Color.green;
	}
	
	public bool setSkill(Skill skill , int grade)
	{
		// The id "empty" marks an unused row: every child is hidden, the collider is disabled so
		// no hover appears, and false tells the caller nothing was shown.
		if(skill.id_ == "empty")	//何もないときは空白にする
		{
			for(int i = 0 ; i < this.transform.childCount ; ++ i)
			{
				Compatibility.setActive( this.transform.GetChild(i).gameObject , false );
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
		EquipSkillTableAccessor skillAccessor = Singleton<EquipSkillTableAccessor>.Instance;
		string animName = string.Empty;
		// Categories without a case fall back to the question-mark clip.
		switch(skillAccessor.getCategory(skill.id_))
		{
		case EquipSkillTableAccessor.CategoryType.attack:
			animName = atkMarkAnimName;
			break;
		case EquipSkillTableAccessor.CategoryType.defence:
			animName = defMarkAnimName;
			break;
		case EquipSkillTableAccessor.CategoryType.politic:
			animName = polMarkAnimName;
			break;
		case EquipSkillTableAccessor.CategoryType.other:
			animName = othMarkAnimName;
			break;
		case EquipSkillTableAccessor.CategoryType.situation:
			animName = situMarkAnimName;
			break;
		default:
			animName = queMarkAnimName;
			break;
		}
		int rarity = skillAccessor.getRarity(skill.id_);
		string desc = messageAccessor.getMessage(skillAccessor.getDesc(skill.id_));
		if(null != skillType_)
		{
			skillType_.setSkillType(skillAccessor.getSkillType( skill.id_ ), 
			                        skillAccessor.getBattleType( skill.id_ ));
		}
		// learning_ is the grade the skill needs; e.g. learning_ 3 counts as learned at grade 3
		// but not at grade 2.
		if(skill.learning_ <= grade)
		{
			float rate = skillAccessor.getActiveRatio(skill.id_,skill.level_);
			// The {0} placeholder gets the rate as a whole number plus %, e.g. a rate of 12.6 with
			// "F0" becomes "13%".
			desc = desc.Replace("{0}",rate.ToString("F0") + "%");
			setSkill(animName , messageAccessor.getMessage(skillAccessor.getName(skill.id_)) , desc , 
			         skillAccessor.getTiming(skill.id_) , skill.learning_ , skill.level_ , 
			         skillAccessor.getChangeSkillLevel(skill.id_) , skill.exp_ , skill.maxExp_ , true,rarity);
		}
		else
		{
			string extra = string.Empty;
			// Unlearned skills play the category clip with a _gray suffix, e.g. attack_gray, so
			// such clips must exist on the symbol sprite.
			animName += "_gray";
			if(skill.visible_)
			{
				// The skill has no level yet, so the level-1 rate is previewed, and level and max
				// level are passed as -1.
				float rate = skillAccessor.getActiveRatio(skill.id_,1);
				desc = desc.Replace("{0}",rate.ToString("F0") + "%");
				setSkill(animName , messageAccessor.getMessage(skillAccessor.getName(skill.id_)) , extra + desc , 
				         skillAccessor.getTiming(skill.id_) , skill.learning_ , -1 , -1 , 0 , 100 ,false,rarity);
			}
			else
			{
				// Invisible skills reveal nothing: question icon, masked name, and empty
				// description and timing.
				setSkill(queMarkAnimName , "????????" , extra , 
				         string.Empty , skill.learning_ , -1 , -1 , 0 , 100,false,rarity);
			}
		}
		if(null != mouseOverObj_)
		{
			Compatibility.setActive(mouseOverObj_ , false);
		}
		return true;
	}
	private void setSkill(string markAnimname , string name , string desc , string timing , int learning , int level ,int maxLevel , int exp , int maxExp , bool useNormalColor,int rarity)
	{
		if(null != symbol_)
		{
			// An empty clip name returns before any text is written, but only when a symbol sprite
			// is linked.
			if(markAnimname.Length == 0)
			{
				return;
			}
			symbol_.PlayAnim(markAnimname);
		}

		if(null != skillLevelLabel_){
			skillLevelLabel_.PlayAnim(CharacterConflateFablic.getSkillRarityClip(rarity));
		}

		#region 名前、説明文の色を変える
		Color32 nameColor,detailColor;
		if(useNormalColor)
		{
			nameColor = nameNormal_;
			// Rarity changes only the name colour; detail text stays white when learned and gray
			// when not.
			if( CharacterConflateFablic.isSkillRare(rarity) )
			{
				nameColor = skillNormalRareColor_;
			}
			detailColor = normal_;
		}
		else
		{
			nameColor = gray_;
			if( CharacterConflateFablic.isSkillRare(rarity) )
			{
				nameColor = skillRareColor_;
			}
			detailColor = gray_;
		}


		foreach(PackedSprite sprite in learnGradeSymbols_)
		{
			if(sprite != null)
			{
				
				string colorLearningSuffix	= "_0";
				if(useNormalColor)
				{
					colorLearningSuffix	= "_1";
				}
				
				// Clip name is the learn grade plus _1 when learned or _0 when not, e.g. grade 2
				// unlearned plays "2_0".
				string animName = learning.ToString() + colorLearningSuffix;
				Compatibility.setActive(sprite.gameObject,true);
				sprite.PlayAnim(animName);
			}
		}
		
		MessageTableAccessor messageAccessor = Singleton<MessageTableAccessor>.Instance;
		CharacterStatusSprites.setSpriteText(name_ , name , nameColor);
		CharacterStatusSprites.setSpriteText(desc_ , desc , detailColor);
	
		// The message key is DECK_MSG_SKILL_TIMING_ followed by the upper-cased timing value; an
		// empty value or "none" clears the timing text.
		if( timing.Length > 0 && timing != "none" ) {
			CharacterStatusSprites.setSpriteText( timing_ , messageAccessor.getMessage( "DECK_MSG_SKILL_TIMING_" + timing.ToUpper() ) , detailColor );
		} else {
			CharacterStatusSprites.setSpriteText( timing_ , string.Empty , detailColor );
		}
		
		#endregion
	}
#endregion
	
	//---------------------------------------------
	// マウス操作
	//---------------------------------------------
#region マウス操作
	void OnEnable()
	{
		// Each time the row is enabled, the hover detail starts hidden.
		if(null != mouseOverObj_)
		{
			Compatibility.setActive(mouseOverObj_ , false);
		}
	}
	void OnMouseEnter()
	{
		if(null != mouseOverObj_)
		{
			Compatibility.setActive(mouseOverObj_ , true);
		}
	}
	void OnMouseExit()
	{
		if(null != mouseOverObj_)
		{
			Compatibility.setActive(mouseOverObj_ , false);
		}
	}
#endregion
}
