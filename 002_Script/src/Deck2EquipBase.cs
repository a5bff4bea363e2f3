/*
 * Shows an equipment card's name, grade and level. A tap or mouse release passes the card's last
 * conflate fablic to Deck2Back as the conflate base.
 */
using UnityEngine;

public class Deck2EquipBase : StockFablicSrc {
	public SimpleSprite baseSprite_;
	
	public SpriteText name_g;
	public SpriteText grade_g;
	public SpriteText level_g;
	public PackedSprite skillRarity_;
	
	private GameObject settingObj_;
	public GameObject SettingObj {
		set { settingObj_ = value; }
		get { return settingObj_; }
	}
	
	private Deck2Back deckBack_;
	
	void Start () {
		deckBack_ = Deck2Back.Instance;
	}
	
	void Update () {
	}
	
	public void SetStatus( EquipStatus status ) {
		name_g.Text = status.Name;
		grade_g.Text = status.Grade.ToString();
		level_g.Text = status.Level.ToString();
	}
	
	void OnMouseUp () {
		OnGestureTap();
	}
	
	void OnGestureTap() {
		// baseObj_ is inherited from StockFablicSrc; with no LastFablic the tap plays no sound and
		// does nothing.
		CharacterConflateFablic fablic = baseObj_.LastFablic;
		if( fablic != null ) {
			ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
			deckBack_.onClickCharacterConflateBase( fablic );
		}
	}
}
