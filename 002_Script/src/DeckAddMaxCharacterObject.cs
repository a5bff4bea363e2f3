/*
 * One purchasable row in the extension window. It shows the item's name and price from the limit
 * table. Its buy button is enabled only when the player can afford the item and no time-limited
 * extension of the same kind is running. Pressing buy hands the id back to the owning window.
 */
using UnityEngine;

public class DeckAddMaxCharacterObject: MonoBehaviour {
	// インスペクタで設定するオブジェクト参照
	public Cost cost_;
	public SpriteText nameText_;
	public UIButton buyButton_;
	public Color normalColor_;

	// ローカル変数
	private string id_;
	private DeckAddMaxCharacterWindow window_;
	private int cost;
	private int nowCredit_;
	private bool isEnable_;

	public void setUp( string id, int nowCredit, DeckAddMaxCharacterWindow windowObject )
	{
		id_ = id;
		var table = Singleton< EnlargeCharacterLimitTableAccessor>.Instance;
		cost = table.getCredit(id_);
		cost_.setUp(UserStatus.resourcesCreditKeyName_g, cost);
		nameText_.Text = table.getName(id_);
		window_ = windowObject;
		// Rebuying is blocked while a character extension is active, or while a store extension is
		// active and capacity exceeds the base count.
		if (table.getCategory(id) == "character" && windowObject.CharacterLimitTime > 0) {
			isEnable_ = false;
		}
		else if (table.getCategory(id) == "store" && windowObject.CharacterStorageLimitTime > 0 && windowObject.NowMaxStorageCharacter > Singleton<DefinesTableAccessor>.Instance.getStorageInitCount()) {
			isEnable_ = false;
		}
		else {
			isEnable_ = true;
		}
		setButton( nowCredit );
	}

	public void setButton( int nowCredit )
	{
		nowCredit_ = nowCredit;
		// The button is disabled and greyed when the price exceeds credit (e.g. a price of 100
		// with 99 credit) or when setUp blocked the item.
		if( cost > nowCredit || !isEnable_) {
			buyButton_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
			buyButton_.spriteText.Color = Color.gray;
		} else {
			buyButton_.SetControlState( UIButton.CONTROL_STATE.NORMAL );
			buyButton_.spriteText.Color = normalColor_;
		}
	}

	public void pressBuyButton()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		window_.addMaxCharacter(id_);
	}
}
