/*
 * Fills a character's info panel with two columns of label and value rows, built from the message
 * and character tables, plus flavor text and the kana name. The gender lookup is built in Awake,
 * so setCharacterStatusSprite works only after Awake has run.
 */
using UnityEngine;
using System.Collections;

public class CharacterInfoTexts : MonoBehaviour {
	public SpriteText flavorSprite_;
	public SpriteText infoLeftSprite_;
	public SpriteText infoRightSprite_;
	

	public SpriteText overFlavorKana_;

	private Hashtable genderHash ;
	public void Awake(){

		// Maps each sex type to the message id of its display word.
		genderHash = new Hashtable();

		genderHash.Add(CharacterTableAccessor.SexType.FEMALE ,"SYSTEM_MSG_GENDER_FEMALE");
		genderHash.Add(CharacterTableAccessor.SexType.MALE ,"SYSTEM_MSG_GENDER_MALE");
		genderHash.Add(CharacterTableAccessor.SexType.UNKNOWN ,"SYSTEM_MSG_GENDER_UNKNOWN");
	}

	public void setCharacterStatusSprite(CharacterStatus status ,CharacterTableAccessor characterTable_){
		MessageTableAccessor table_ = Singleton<MessageTableAccessor>.Instance;
		// Each row is a label, two spaces, a value and a newline, and the last row of each column
		// has no trailing newline. A gender missing from genderHash gives null, and ToString then
		// throws.
		infoLeftSprite_.Text = DeckConflate.buildString(new object[]{ table_.getMessage("DECK_MSG_MASTERSFAMILY") ,"  " ,table_.getMessage(characterTable_.getMastersFamilyMsgId(status.BaseCardId)) ,"\n"
			,table_.getMessage("DECK_MSG_GENDER") ,"  " ,table_.getMessage( genderHash[characterTable_.getGender(status.BaseCardId)].ToString() ) ,"\n"
			,table_.getMessage("DECK_MSG_EXPANSION") ,"  " ,table_.getMessage(characterTable_.getExpansion(status.BaseCardId)) ,"\n"
			,table_.getMessage("DECK_MSG_CARDNUMBER") ,"  " ,characterTable_.getCharacterNum(status.BaseCardId) ,"\n"
			,table_.getMessage("DECK_MSG_SALEPRICE") ,"  " ,characterTable_.getSalePrice(status.BaseCardId) });
		// The troop class message id is the upper-cased class name after "SYSTEM_MSG_", so a class
		// "foo" reads SYSTEM_MSG_FOO. The actor name comes from the voice table by the status's
		// voice, not by the base card.
		infoRightSprite_.Text = DeckConflate.buildString(new object[]{ table_.getMessage("DECK_MSG_TROOPCLASS") ,"  " ,table_.getMessage("SYSTEM_MSG_" + characterTable_.getTroopClass(status.BaseCardId).ToUpper()) ,"\n"
			,table_.getMessage("DECK_MSG_FROM") ,"  " ,table_.getMessage(characterTable_.getBornCountry(status.BaseCardId)) ,"\n"
			,table_.getMessage("DECK_MSG_ACTOR") ,"  " ,Singleton<VoiceTableAccessor>.Instance.getActorName(status.Voice) ,"\n"
			,table_.getMessage("DECK_MSG_ARTIST") ,"  " ,characterTable_.getArtistName(status.BaseCardId) ,"\n"
			,table_.getMessage("DECK_MSG_PRICE") ,"  " ,characterTable_.getDeliveryPrice(status.BaseCardId) });
		
		CharacterStatusSprites.setSpriteText(flavorSprite_ ,characterTable_.getFlavorText(status.BaseCardId));
		CharacterStatusSprites.setSpriteText(overFlavorKana_ ,characterTable_.getKanaName(status.BaseCardId));
	}
}
