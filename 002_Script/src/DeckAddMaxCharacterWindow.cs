/*
 * Purchase window for limit extensions. setup reads the counts and expiry times packed by
 * DeckAddMaxCharacter, shows credit and a title, then clones one DeckAddMaxCharacterObject row per
 * enabled table entry. A row's buy press calls addMaxCharacter, which asks for confirmation and on
 * OK passes the id to the callback set through setBuyCallback. buyCredit opens the credit shop and
 * re-evaluates every row afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DeckAddMaxCharacterWindow : WindowBase {

	// public変数
	public GameObject listObject_;
	public SpriteText creditText_;
	public delegate void Callback( string id );

	public SpriteText titleText_;

	// ローカル変数
	private List<DeckAddMaxCharacterObject> addObj_;
	private Callback callback_;
	private int nowCharacter_ = 0;
    private int nowStorageCharacter_ = 0;
	private int nowMaxCharacter_ = 0;
    private int nowMaxStorageCharacter_ = 0;
	/// <summary>
	/// Expiry times in seconds; positive values make rows of that kind refuse purchase.
	/// </summary>
	private long characterLimitTime_;
	private long characterStorageLimitTime_;
	public EZScreenPlacement offsetRB;
	public int NowMaxCharacter { get { return nowMaxCharacter_; } }         // 上限数
    public int NowMaxStorageCharacter { get { return nowMaxStorageCharacter_; } }       // 控え上限数
	public long CharacterLimitTime { get { return characterLimitTime_; } }  // 期間限定(時間)
	public long CharacterStorageLimitTime { get { return characterStorageLimitTime_; } }    // 期間限定(時間)

	public void setScreenPlacementCamera()
	{
		Camera camera = transform.parent.gameObject.camera; // transformがnullは有り得ない
		if(camera != null)
			offsetRB.SetCamera( camera );
	}

	/// <summary>
	/// The unboxing casts need the exact key names and value types supplied by the caller; a
	/// missing key or a different numeric type throws.
	/// </summary>
	public override bool setup( WindowController.WindowParameter parameter ) {
		var userStatus = Singleton< UserStatus >.Instance;
		int credit = userStatus.getResourceValue(UserStatus.resourcesCreditKeyName_g);
		creditText_.Text = string.Format(
			Singleton< MessageTableAccessor>.Instance.getMessage( "BOOSTER_MSG_CREDITCOUNT" ),
			(int)credit );

		var hash = parameter.hash;
		nowMaxCharacter_ = (int)hash["characterMax"];
        nowMaxStorageCharacter_ = (int)hash["characterStorageMax"];
		nowCharacter_ = (int)hash["characterCount"];
        nowStorageCharacter_ = (int)hash["characterStorageCount"];
		characterLimitTime_ = (long)hash["characterTime"];
		characterStorageLimitTime_ = (long)hash["characterStorageTime"];

		// The title receives current and maximum counts for characters, then for storage, as four
		// format arguments.
		titleText_.Text = string.Format (Singleton<MessageTableAccessor>.Instance.getMessage ("DECK_MSG_ADDCHARACTER_TITLE"),nowCharacter_,nowMaxCharacter_, nowStorageCharacter_, nowMaxStorageCharacter_);

		GameObject backBg = (GameObject)GameObject.Instantiate( SceneResources.load< GameObject >( "bgTape" ),
			transform.position + (Vector3.forward * 1f), Quaternion.identity);
		backBg.transform.parent = transform;
		float height = backBg.GetComponent<SimpleSprite>().height;
		// The background is scaled vertically to 1.2 times the screen height, e.g. a 400-unit
		// sprite on a 960-unit screen gets a y scale of 2.88.
		float currentWindowSizeScale = ServiceLocator< Configs >.Instance.ScreenHeight / height;
		currentWindowSizeScale *= 1.2f;
		backBg.transform.localScale = new Vector3(2, currentWindowSizeScale, 2);
		addObj_ = new List<DeckAddMaxCharacterObject>();
		var accessor = Singleton< EnlargeCharacterLimitTableAccessor >.Instance;
		int num = 0;
		// Keys are copied and sorted so rows appear in a stable order. Disabled entries are
		// skipped without taking a slot.
		var keys = new List<string>(accessor.Keys);
		keys.Sort();
		foreach( var key in keys) {
			if(!accessor.isEnable(key)) {
				continue;
			}
			var obj = ( GameObject )GameObject.Instantiate( listObject_ );
			obj.transform.parent = transform;
			// Each row sits 60 units below the previous one, starting at the template's position,
			// so the third row is 120 units down.
			obj.transform.localPosition = listObject_.transform.localPosition
				+ ( Vector3.down * num * 60f );
			var objLogic = obj.GetComponent< DeckAddMaxCharacterObject >();
			objLogic.setUp( key, credit, this );
			addObj_.Add( objLogic );
			++num;
		}
		// The template is destroyed after cloning, so setup can build rows only once.
		GameObject.Destroy( listObject_ );

		return base.setup( parameter );
	}
	/// <summary>
	/// Closes with a close result and resets the deck selection mode.
	/// </summary>
	private void CloseWindow() {
		result_.id = WindowController.WindowResultId.close;

		StartCoroutine("close", 0.0f);
		Deck2Back back = null;
		back = Deck2Back.Instance;
		if(back != null){
		back.deckSelect_g.ResetSelectMode();}
	}
	/// <summary>
	/// Must be set before any row is bought, because addMaxCharacter invokes it without a check.
	/// </summary>
	public void setBuyCallback( Callback callback )
	{
		callback_ = callback;
	}

	/// <summary>
	/// Builds the confirmation text: price, duration in days, increase, limit before and after, and
	/// credit before and after. For example, 604800 seconds gives 7 days, and a maximum of 100 with
	/// an increase of 10 shows 100 and 110.
	/// </summary>
	public void addMaxCharacter( string id )
	{
		var table = Singleton< EnlargeCharacterLimitTableAccessor>.Instance;
		long time = table.getExpiration(id);
		int increaseCount = table.getEnlarge(id);
		int credit = Singleton< UserStatus >.Instance.getResourceValue(UserStatus.resourcesCreditKeyName_g);
		var descriptionString = "";
		if (table.getCategory(id) == "character") {
            descriptionString = string.Format (Singleton<MessageTableAccessor>.Instance.getMessage ("DECK_MSG_ADDCHARACTER_CONFIMATION"),
                 table.getCredit (id), TimeSpan.FromSeconds(time).TotalDays, increaseCount,
                nowMaxCharacter_, nowMaxCharacter_ + increaseCount,
                credit, credit - table.getCredit (id));
        } else {
            descriptionString = string.Format (Singleton<MessageTableAccessor>.Instance.getMessage ("DECK_MSG_ADDSTORAGECHARACTER_CONFIMATION"),
                 table.getCredit (id), TimeSpan.FromSeconds(time).TotalDays, increaseCount,
                nowMaxStorageCharacter_, nowMaxStorageCharacter_ + increaseCount,
                credit, credit - table.getCredit (id));
        }
		ServiceLocator< WindowController >.Instance.createMessageWindowBS( descriptionString, true , false , false , ( WindowController.WindowResult resultMsg ) => {
			// Only an OK answer marks the result ok and triggers the purchase; any other answer
			// leaves this window open.
			if (resultMsg.id == WindowController.WindowResultId.ok ){
				result_.id = WindowController.WindowResultId.ok;
				callback_( id );
			}
		}
		);
	}

	/// <summary>
	/// When the charge dialog closes, whatever its result, credit is reread. Rows that became
	/// affordable are enabled and the credit display is updated.
	/// </summary>
	public void buyCredit()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		ServiceLocator<WindowController>.Instance.create(
			CreditChargeDialog.prefabName_g,
			CreditChargeDialog.prefabName_g,
			null,
			true,
			false,
			false,
			( WindowController.WindowResult result ) => {
				int value = Singleton< UserStatus >.Instance.getResourceValue(UserStatus.resourcesCreditKeyName_g);
				foreach (var data in addObj_) {
					data.setButton( value );
				}
				creditText_.Text = string.Format(
					Singleton< MessageTableAccessor>.Instance.getMessage( "BOOSTER_MSG_CREDITCOUNT" ),
					( int )value );
			}
		);
	}
}
