/*
 * Drives one slot of the background shop page. mypageShopBgWindow passes it a shop item code
 * through startup, and the slot fills in name, description, credit cost and icon from the shop
 * table, or blanks itself through init when the code is null or empty. checkCredit and CanBuy
 * compare the cost with the window's Credit, and onBuyItem hands the code back to the window's
 * requestBuyItem.
 */
using UnityEngine;

public class mypageShopBgItem : MonoBehaviour {
//-----------------------------------------------------------------
// public get, set
//-----------------------------------------------------------------
	public int index_g;
	public mypageShopBgWindow parent_g;
	
	public GameObject itemIcon_g;
	public SpriteText itemName_g;
	public SpriteText itemDesc_g;
	public GameObject cost_g;
	public UIButton buyItem_g;

	private ShopItemBgTableAccessor itemBgTable_;
	private string shopItemCode_;
	
//-----------------------------------------------------------------
// public method
//-----------------------------------------------------------------
	void Start () {
		// The table is assigned only here, so startup, CanBuy and checkCredit depend on Start
		// having run first.
		itemBgTable_ = Singleton<ShopItemBgTableAccessor>.Instance;
		init ();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	//-----------------------------------------------------------------
	// private method
	//-----------------------------------------------------------------
	void init() {
		shopItemCode_ = null;
		itemIcon_g.gameObject.SetActiveRecursively(false);
		itemName_g.Text = string.Empty;
		itemDesc_g.Text = string.Empty;
		
		PackedSprite dark = cost_g.GetComponentInChildren<PackedSprite>();
		dark.PlayAnim("credit");
		SpriteText haveDark = cost_g.GetComponentInChildren<SpriteText>();
		haveDark.Text = "-";
		haveDark.Color = Color.white;
		
		// An empty slot starts with its buy button disabled.
		buyItem_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
	}
	
	public void startup(string shopItemCode) {
		if (null == shopItemCode || string.Empty == shopItemCode) {
			// データなし
			init();
			return;
		}

		shopItemCode_ = shopItemCode;

		// テキスト
		itemName_g.Text = itemBgTable_.getName(shopItemCode_);
		itemDesc_g.Text = itemBgTable_.getDesc(shopItemCode_);
		
		// コスト
		PackedSprite dark = cost_g.GetComponentInChildren<PackedSprite>();
		dark.PlayAnim("credit");
		SpriteText haveDark = cost_g.GetComponentInChildren<SpriteText>();
		// For example, a cost of 12345 is shown as 12,345.
		haveDark.Text = string.Format("{0:#,0}", itemBgTable_.getCredit(shopItemCode_));

		// Colours the cost red and disables the button when credit is short.
		checkCredit();

		// アイコン読み込み
		string filename = itemBgTable_.getIconName(shopItemCode_);
		// The icon stays hidden until the asynchronous load calls back.
		loadIconFile(filename, delegate() {
			itemIcon_g.gameObject.SetActiveRecursively(true);
		});
	}
	
	public bool CanBuy {
		get {
			
			// クレジット不足
			if (itemBgTable_.getCredit(shopItemCode_) > parent_g.Credit) {
				return false;
			}
			return true;
		}
	}
	
	public void onBuyItem() {
		if (null != parent_g) {
			parent_g.requestBuyItem(shopItemCode_);
		}
	}
	
	private void loadIconFile(string itemCode, AsyncLoadSprite.Callback callback) {
		AsyncLoadSprite sprite = itemIcon_g.GetComponent<AsyncLoadSprite>();
		string filename = AssetPathConverter.convertUnity3dUrl(itemCode);
		// Loads the sprite named after the icon name plus _02 from the URL built from that same
		// name, and shows it at 256 by 128.
		sprite.load(filename, itemCode + "_02", callback);
		sprite.setSize(256f, 128f);
	}

	public void checkCredit() {
		if (shopItemCode_ == null || string.Empty == shopItemCode_) {
			return;
		}
		int requireCredit = itemBgTable_.getCredit(shopItemCode_);
		int haveCredit = parent_g.Credit;
		
		SpriteText sptext = cost_g.GetComponentInChildren<SpriteText>();
		// For example, a cost of 500 with 499 credit disables the button and turns the cost red;
		// with 500 credit it is enabled.
		if (haveCredit < requireCredit) {
			buyItem_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			sptext.Color = Color.red;
		}
		else {
			buyItem_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			sptext.Color = Color.white;
		}
	}
	
}
