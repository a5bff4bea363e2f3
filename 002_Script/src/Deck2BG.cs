/*
 * Fills a character header with name, grade, level, attribute icon and experience bar. It keeps
 * the attribute so callers can read it through AttrType.
 */
using UnityEngine;

public class Deck2BG : MonoBehaviour {
	public SpriteText name_g;
	public SpriteText grade_g;
	public SpriteText level_g;
	public PackedSprite attributeSprite_;

	public SimpleSprite characterSprite_g;
	public ExpObject expProgress_;

	CharacterTableAccessor.AttributeType attrType_;

	public CharacterTableAccessor.AttributeType AttrType {
		get {
			return attrType_;
		}
	}

	void Start(){
		// The icon starts hidden and appears only once SetStatus finds an animation for the
		// attribute.
		attributeSprite_.gameObject.active = false;
	}

	void Update(){
		
	}



	public void SetStatus(CharacterStatus status){
		
		name_g.Text = status.Name;
		// Shows the reincarnation grade, not status.Grade.
		grade_g.Text = status.ReincarnationGrade.ToString();
		level_g.Text = status.Level.ToString();
		
		// Stored for AttrType even when no icon animation exists.
		attrType_ = status.AttributeType;
		
		if ( attributeSprite_ != null && attributeSprite_.GetAnim(status.AttributeType.ToString()) != null) {
			attributeSprite_.gameObject.active = true;
			attributeSprite_.PlayAnim(status.AttributeType.ToString());
		}
		if(expProgress_ != null){
			expProgress_.Exp = status.Exp;
			expProgress_.Max = status.MaxExp;
		}
	}
	
}
