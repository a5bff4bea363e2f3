/*
 * Shows the name, description and icon of one item from a collection series in a popup window, and
 * lets the user step through the series' items in a loop. setup reads the item type, item param
 * and series id from the window parameters, chooses which titles and arrow buttons are visible,
 * then calls update to fill the texts and start the icon load. onPrev and onNext rewrite itemId_
 * and call update again. Closing goes through onClose, which sets the close result before starting
 * the close coroutine.
 */
using UnityEngine;

public class mypageCollectionSeriesItemDetail : WindowBase {

	public PackedSprite		title_Jewel_g;
	public PackedSprite		title_Artifact_g;
	public PackedSprite		iconBase_g;
	public AsyncLoadSprite	itemIcon_g;
	public SpriteText		name_g;
	public SpriteText		desc_g;
	public SpriteText		infoText_g;

	public UIButton			preb_g;
	public UIButton			next_g;

	private CollectionType	itemType_;
	private mypageCollectionItemParam param_;
	private string			seriesId_;
	private string			itemId_;
	/// <summary>
	/// Number of items the prev/next cycle wraps over: 1 for jewels, the artifact series size for
	/// artifact and list types, and 0 for any other type.
	/// </summary>
	private int				max_;

//--
	public override bool setup(WindowController.WindowParameter parameter) {
		// Registers onClose as the mask-collision callback, so that event ends the window with a
		// close result.
		setMaskCollisionCallback(onClose);

		itemType_	= (CollectionType)(int)parameter.hash["ItemType"];
		param_		= (mypageCollectionItemParam)parameter.hash["Param"];
		itemId_		= param_.ItemId;
		seriesId_	= (string)parameter.hash["SeriesId"];

		int anim;
		// The enum's hash code is used as an animation index and clamped to 1, so every type above
		// 1 shares animation 1.
		anim = itemType_.GetHashCode();
		if( anim > 1 ) anim = 1;
		iconBase_g.PlayAnim(anim);

		if( CollectionType.jewel == itemType_ ) {
			// A jewel detail shows a single item, so the prev/next buttons are hidden.
			max_ = 1;
			title_Jewel_g.PlayAnim(anim);
			title_Artifact_g.gameObject.active = false;
			preb_g.gameObject.active = false;
			next_g.gameObject.active = false;
		}
		else if( CollectionType.artifact == itemType_ || CollectionType.list == itemType_ ) {
			max_ = Singleton<ArtifactSeriesTableAccessor>.Instance.getItems(seriesId_).Count;
			title_Jewel_g.gameObject.active = false;
			title_Artifact_g.PlayAnim(anim);
		}
		else {
			title_Jewel_g.gameObject.active = false;
			title_Artifact_g.gameObject.active = false;
		}

		infoText_g.Text	= Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_SIMPLEINVENTORY_BACK");
Debug.Log("@ seriedId: " +seriesId_ + " : itemId: " +itemId_ + " : " +param_.Num.ToString());
		update();

		EZScreenPlacement placement;
		placement = transform.FindChild("infoLayout").GetComponent<EZScreenPlacement>();
		placement.PositionOnScreen();
		Transform tape = transform.FindChild("bgTape");
		if( tape ) {
			// The background tape is optional; when it is present it is sized to 1.5 times the
			// screen in each direction.
			tape.GetComponent<SimpleSprite>().SetSize(ServiceLocator<Configs>.Instance.ScreenWidth * 1.5f, ServiceLocator<Configs>.Instance.ScreenHeight * 1.5f);
		}

		return	true;
	}

	private void update() {
		mypageCollectionWork work;
		ItemsTableAccessor itemsTableA;

		work = ServiceLocator<mypageCollectionWork>.Instance;
		itemsTableA = Singleton<ItemsTableAccessor>.Instance;

		name_g.Text = work.getSeriesItemName(itemType_, seriesId_, itemId_);
		desc_g.Text = work.getSeriesItemDesc(itemType_, seriesId_, itemId_);

		string iconName;
		iconName = itemsTableA.getIconName(itemId_);
		
		itemIcon_g.load(AssetPathConverter.convertUnity3dUrl(iconName), 2,
						() =>  {
							// Runs only after the asynchronous load completes, reapplying the
							// sprite's current size and UV settings once the icon texture is
							// present.
							SimpleSprite s = itemIcon_g.GetComponent<SimpleSprite>();
							s.Setup(s.width, s.height, s.lowerLeftPixel, s.pixelsPerUV);
						}
						);
	}

	private void onClose() {
		result_.id = WindowController.WindowResultId.close;
		closeWindow();
	}

	private void closeWindow() {
		StartCoroutine("close", 0.0f);
	}

	private void onPrev() {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// Item ids are a 12-character prefix followed by a two-digit number, and only that number
		// changes. Example with max_ 5: number 01 becomes 0, which wraps to 5.
		int	item = int.Parse(itemId_.Substring(12));
		
		item--;
		if( item <= 0 ) {
			item = max_;
		}

		// D2 pads the number back to two digits, so 5 becomes 05 and the id keeps its length.
		itemId_ = itemId_.Substring(0,12) + string.Format("{0,0:D2}", item);
Debug.Log("onPrev() " + itemId_ +", " +item.ToString());
		update();
	}

	private void onNext() {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		int	item = int.Parse(itemId_.Substring(12));
		
		item++;
		// Example with max_ 5: 05 becomes 6, which is past max_, so it wraps to 1.
		if( item > max_ ) {
			item = 1;
		}

		itemId_ = itemId_.Substring(0,12) + string.Format("{0,0:D2}", item);
Debug.Log("onNext() " + itemId_ +", " +item.ToString());
		update();
	}
}
