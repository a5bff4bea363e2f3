/*
 * Adds a material-point value to a deck post name entry. The character overload multiplies the
 * point by 1.5 when the material's attribute matches the base's attribute, and it turns on a
 * blinking bonus marker that Update drives. The equip overload and the plain overload clear the
 * bonus flag.
 */
using UnityEngine;

public class ConflateCharacterName : DeckPostCharacterObj {

	public PackedSprite typeBounusSprite_;

	private bool typeBounus_;
	private float materialPoint_;
	public float MaterialPoint{
		get{ return materialPoint_; }
	}

	public void setText( int number, CharacterConflateFablic fablic ) {
		base.setText(number ,fablic);
		typeBounus_ = false;
		typeBounusSprite_.gameObject.active = false;
	}
	public void setText( int number,CharacterConflateFablic fablic ,CharacterTableAccessor.AttributeType baseType ) {
		base.setText(number ,fablic);

		// Example: level points 100, card points 20, a matching attribute and an event coefficient
		// of 1 give (100 + 20) * 1.5 * 1 = 180.
		float typeBouns = 1.0f;
		CharacterStatus status = (CharacterStatus)fablic.ParentBase.Status;
		if(baseType == status.AttributeType ){
			typeBounus_ = true;
			typeBouns = 1.5f;
		}else{
			typeBounus_ = false;
		}

		// Hidden here; while the bonus flag is set, Update shows it from the next frame on.
		typeBounusSprite_.gameObject.active = false;
		float materialPointBase = Singleton<CharacterLavelTableAccessor>.Instance.getMaterialPoint(status.Grade, status.Level);
		float materialPointGrade = Singleton<CharacterTableAccessor>.Instance.getMaterialPoint(status.BaseCardId);
		materialPoint_ = (materialPointBase + materialPointGrade) * typeBouns * Singleton<EventCoefTableAccessor>.Instance.getValue("power_up_exp_coef");
	}

	public void setTextEquip( int number,CharacterConflateFablic fablic ) {
		base.setTextEquip(number ,fablic);
		typeBounus_ = false;

		EquipStatus status = (EquipStatus)fablic.ParentBase.Status;
		int materialPointBase = Singleton<EquipLevelTableAccessor>.Instance.getMaterialPoint(status.Grade, status.Level);
		int materialPointGrade = Singleton<EquipTableAccessor>.Instance.getMaterialPoint(status.BaseCardId);
		// Equipment points get no attribute bonus and no event coefficient.
		materialPoint_ = materialPointBase + materialPointGrade;
	}

	void Update(){
		if(!typeBounus_)return;
		// Shows the marker for 56 of every 80 frames and hides it for the other 24.
		if(Time.frameCount % 80 < 56 ){
			typeBounusSprite_.gameObject.active = true;
		}else{
			typeBounusSprite_.gameObject.active = false;
		}
	}
}
