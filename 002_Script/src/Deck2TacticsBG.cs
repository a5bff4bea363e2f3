/*
 * Background for a stocked tactics card that holds its sprite and texts. A tap or mouse release
 * finds the card under its base object, plays se005 and reports the card to Deck2Back.
 */
using UnityEngine;

public class Deck2TacticsBG : StockFablicSrc
{
	public SimpleSprite baseSprite_g = null;
	public SpriteText type_g = null;
	public SpriteText timing_g = null;
	public SpriteText target_g = null;
	public SpriteText desc_g = null;

	Deck2Back deckBack_ = null;

	void Start()
	{
		deckBack_ = Deck2Back.Instance;
	}
	
	void Update()
	{
	}

	
	void OnMouseUp()
	{
		OnGestureTap ();
	}
	
	void OnGestureTap()
	{
		CharacterConflateFablic fablic = null;
		fablic = BaseObj.GetComponentInChildren< CharacterConflateFablic >();
		// When no child card component is found, it falls back to the base's last card, but only
		// if the base holds exactly one.
		if( fablic == null && BaseObj.GetFablicNum() == 1 ) fablic = BaseObj.LastFablic;

		if( fablic != null ) {
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			deckBack_.onClickCharacterConflateBase( fablic );
		}
	}
}
