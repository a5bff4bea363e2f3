/*
 * Fills a detail window for one inventory building item and chooses which layout and action button
 * to show for it. setup reads the caller's parameters, places the back button for the current
 * layout and calls disp, which fills the shared text fields from table singletons and draws the
 * price, cost and output resource icons. disp ends by sending a Unity message named after the
 * building's category to this GameObject. That message runs the matching category method (castle,
 * farmHouse, factory and so on), which switches the large, small, B3 and B4 panels. The action
 * buttons and the back button record a result and then start the window's close coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

public class InventoryBuildDetailWindow : WindowBase
{
	public GameObject large_g; // L
	public GameObject small_g;
	public Transform price_g;
	public Transform resource_g;
	public SpriteText nameValue_g;
	public SpriteText levelupTypeValue_g;
	public SpriteText descValue_g;
	public SpriteText sizeValue_g;
	public SpriteText deliverValue_g;
	public SpriteText repayValue_g;
	public ExpObject expObj_g;
	public SpriteText gradeValue_g;
	public SpriteText levelValue_g;
	public SpriteText levelMax_g; // L
	public AsyncLoadSprite itemIcon_g;
	public SpriteText kokudakaValue_g;
	public Transform produceResource_g;
	public SpriteText productTypeValue_g;
	public SpriteText productDescValue_g;
	public SpriteText productTimeValue_g;
	/// <summary>
	/// Local x of the single gold price entry under price_g.
	/// </summary>
	private float priceItemx_g = 40.0f;
	/// <summary>
	/// Starting x and horizontal step for the resource rows built by disp, so entries land at 20,
	/// 160, 300 and so on.
	/// </summary>
	private float resourceItemx_g = 20.0f;
	private float resourceItemOffsetX_g = 140.0f;
	/// <summary>
	/// Vertical step used by factory and market when they stack cost and output entries in a
	/// column.
	/// </summary>
	private float resourceItemOffsetY_g = 36.0f;
	/// <summary>
	/// Not assigned in this class, so it keeps its default of 0 and column stacks start at y 0.
	/// </summary>
	private float resourceItemy_g;
	public GameObject b3_castle_g; // B3
	public GameObject b3_tactics_g;
	public GameObject b3_decoration_g;
	public GameObject b3_house_g;
	public GameObject b3_product_g;
	public GameObject b3_road_g;
	public GameObject b3_shop_g;
	public GameObject b3_fabric_g;
	public GameObject b4_large_g; // B4
	public GameObject b4_small_g;
	GameObject resourcePrefab_;
	/// <summary>
	/// Selects which B4 action button a category method shows: "shop", "build" or "deriver". Any
	/// other value leaves all three hidden.
	/// </summary>
	string argvId_g;
	Hashtable argvHash_g;
	/// <summary>
	/// When false, the chosen action button is still shown but set to the disabled state.
	/// </summary>
	bool isExec_;
	InventoryItemObject itemObj_;
	public SpriteText descTitle_;
	public SpriteText priceTitle_;
	/// <summary>
	/// Scale applied to tactics card icons after they load; set in setup from the layout type.
	/// </summary>
	float cardIconScale_;

	public InventoryBuildDetailWindow ()
		: base
		()
	{
	}

	/// <summary>
	/// The hash must hold an InventoryItemObject under "ItemObj" and a bool under "Exec", or the
	/// casts below throw. resourcePrefab_ has to be loaded before disp, because price and the
	/// resource builders instantiate it.
	/// </summary>
	public override bool setup (WindowController.WindowParameter winParam)
	{
		argvId_g = winParam.id;
		argvHash_g = winParam.hash;
		resourcePrefab_ = SceneResources.load<GameObject> ("ShopItemResource");
		itemObj_ = (InventoryItemObject)argvHash_g ["ItemObj"];
		isExec_ = (bool)argvHash_g ["Exec"];
		// The back button calls onClose by name on this window.
		GameObject button = GlobalButton.CreateBackButton (base.transform,
			this,
			"onClose");
		UIButton uiButton = GlobalButton.GetButton (button);
		// The Low layout moves the back button to a smaller frame and shrinks tactics card icons
		// to 0.6, against 0.8 otherwise.
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
			uiButton.transform.localPosition = new Vector3 (312.0f, 182.0f, -1.0f);
			uiButton.transform.localScale = new Vector3 (0.95f, 0.95f, 1.0f);
			cardIconScale_ = 0.6f;
		} else {
			uiButton.transform.localPosition = new Vector3 (390.0f, 225.0f, -1.0f);
			uiButton.transform.localScale = new Vector3 (0.95f, 0.95f, 1.0f);
			cardIconScale_ = 0.8f;
		}
		MessageTableAccessor msgacs = Singleton<MessageTableAccessor>.Instance;
		// The title fields are optional on the prefab. A missing reference tests false, so its
		// text is skipped.
		if (descTitle_) {
			descTitle_.Text = msgacs.getMessage ("SP_MSG_SHOP_DESC");
		}
		if (priceTitle_) {
			priceTitle_.Text = msgacs.getMessage ("SP_MSG_SHOP_PRICE");
		}

		disp ();
		return true;
	}

	/// <summary>
	/// The shared fields are filled first and checkCategory runs last, so the category method's
	/// panel toggling and extra resource columns are applied on top of the common content.
	/// </summary>
	void disp ()
	{

		ItemsTableAccessor itemsacs = Singleton<ItemsTableAccessor>.Instance;
		BuildingsTableAccessor buildingsacs = Singleton<BuildingsTableAccessor>.Instance;
		nameValue_g.Text = itemsacs.getName (itemObj_.ItemId);
		levelupTypeValue_g.Text = LevelUpTableAccessor.Instance.getName (itemObj_.LevelupTypeId);
		descValue_g.Text = itemsacs.getDesc (itemObj_.ItemId);
		Vector2 buildingSize = buildingsacs.getSize (itemObj_.BuildingTypeId);
		// A size of (2, 3) is shown as "2x3".
		sizeValue_g.Text = buildingSize.x.ToString () + "x" + buildingSize.y.ToString ();
		deliverValue_g.Text = buildingsacs.getDedication (itemObj_.BuildingTypeId).ToString ();
		kokudakaValue_g.Text = buildingsacs.getKokudakaMin (itemObj_.BuildingTypeId).ToString ();
		// The repay value comes from the shop price table for the item id, while price() shows the
		// item object's own Price.
		repayValue_g.Text = Singleton<ItemIdToShopIdTableAccessor>.Instance.getPrice (itemObj_.ItemId).ToString ();
		gradeValue_g.Text = itemObj_.Grade.ToString ();
		level ();
		exp ();
		price ();
		// Lays cost entries out in a row with no vertical step, at x 20, 160, 300.
		resource (resource_g,
			resourceItemx_g,
			resourceItemOffsetX_g,
			0.0f,
			0.0f);
		loadIcon (itemIcon_g,
			itemsacs.getIconName (itemObj_.ItemId),
			itemObj_.Grade);
		// The produce type picks which product id the description and time use, and which message
		// key gives the type label.
		BuildingsTableAccessor.ProduceType produceType = buildingsacs.getProduceType ((itemObj_.BuildingTypeId));
		productDescValue_g.Text = productDesc (buildingsacs, produceType);
		productTypeValue_g.Text = productType (buildingsacs, produceType);
		productTimeValue_g.Text = productTime (buildingsacs, produceType);
		produceResource (produceResource_g,
			resourceItemx_g,
			resourceItemOffsetX_g,
			0.0f,
			0.0f);
		checkCategory (buildingsacs.getCategoryType (itemObj_.BuildingTypeId));
	}

	/// <summary>
	/// A need-exp of 0 for the level-up type is treated as the maximum level. The max marker is
	/// shown and the numeric level is cleared and hidden.
	/// </summary>
	void level ()
	{
		int needExp = LevelUpTableAccessor.Instance.getNeedExp (itemObj_.LevelupTypeId);
		if (needExp == 0) {
			levelMax_g.gameObject.active = true;
			levelValue_g.Text = String.Empty;
			levelValue_g.gameObject.active = false;
		} else {
			levelValue_g.Text = itemObj_.Level.ToString ();
			levelMax_g.gameObject.active = false;
		}
	}

	void exp ()
	{
		// At the maximum level the bar's Max is 0, the same value level() uses to show the max
		// marker.
		expObj_g.Max = LevelUpTableAccessor.Instance.getNeedExp (itemObj_.LevelupTypeId);
		expObj_g.Exp = itemObj_.Exp;
	}

	void price ()
	{

		// Places one gold entry under price_g. The z of -0.1 keeps it in front of its parent.
		GameObject resource_object = (GameObject)UnityEngine.Object.Instantiate (resourcePrefab_);
		resource_object.transform.parent = price_g;
		resource_object.transform.localPosition = new Vector3 (priceItemx_g, 0.0f, -0.1f);
		ShopItemResource item = resource_object.GetComponent<ShopItemResource> ();
		item.Amount = itemObj_.Price;
		item.setIcon (UserStatus.resourcesGoldKeyName_g);
	}

	/// <summary>
	/// Builds one entry per building produce cost and returns the number of costs. Entry i sits at
	/// (x + offx*i, y - offy*i), so a zero offy gives a row and a zero offx gives a column.
	/// </summary>
	int resource (Transform parent, float x, float offx, float y, float offy)
	{
		BuildingsTableAccessor.ProduceCost? resource = Singleton<BuildingsTableAccessor>.Instance.getProduceCost (itemObj_.BuildingTypeId);
		int count = 0;
		if (resource != null) {
			BuildingsTableAccessor.ProduceCost element = (BuildingsTableAccessor.ProduceCost)resource;
			count = element.num;
			for (int i = 0; i < element.num; ++i) {
				// Amounts are stored boxed as double. The cast to int truncates, so 12.9 would
				// show as 12.
				int amount = (int)(double)element.costAmount [i];
				string name = (string)element.costType [i];
				GameObject resource_object = (GameObject)UnityEngine.Object.Instantiate (resourcePrefab_);
				resource_object.transform.parent = parent;
				resource_object.transform.localPosition = new Vector3 (x + (offx * i), y - (offy * i), -0.1f);
				ShopItemResource item = resource_object.GetComponent<ShopItemResource> ();
				item.Amount = amount;
				item.setIcon (name);
			}
		}
		return count;
	}

	/// <summary>
	/// Non-manual buildings look up the description with the building type id itself. Manual ones
	/// use the first product in the building's product list.
	/// </summary>
	string productDesc (BuildingsTableAccessor buildingAccessor, BuildingsTableAccessor.ProduceType produceType)
	{
		ProductsTableAccessor productAccessor = Singleton<ProductsTableAccessor>.Instance;
		string productId = itemObj_.BuildingTypeId;
		if (produceType == BuildingsTableAccessor.ProduceType.manual) {
			ArrayList productList = buildingAccessor.getProducts (itemObj_.BuildingTypeId);
			productId = (string)productList [0];
		}
		return productAccessor.getDesc (productId);
	}

	string productType (BuildingsTableAccessor accessor, BuildingsTableAccessor.ProduceType produceType)
	{
		string msgKey = String.Empty;
		// The key is built from the enum name in upper case, so ProduceType.manual gives
		// "SHOP_MSG_PRODUCT_MANUAL".
		msgKey = "SHOP_MSG_PRODUCT_" + produceType.ToString ().ToUpper ();
		return Singleton<MessageTableAccessor>.Instance.getMessage (msgKey);
	}

	/// <summary>
	/// Uses the same product id choice as productDesc, then appends a space and the localized
	/// seconds suffix to the due interval.
	/// </summary>
	string productTime (BuildingsTableAccessor buildingAccessor, BuildingsTableAccessor.ProduceType produceType)
	{
		ProductsTableAccessor productAccessor = Singleton<ProductsTableAccessor>.Instance;
		string productId = itemObj_.BuildingTypeId;
		if (produceType == BuildingsTableAccessor.ProduceType.manual) {
			ArrayList productList = buildingAccessor.getProducts (itemObj_.BuildingTypeId);
			productId = (string)productList [0];
		}
		return productAccessor.getDueInterval (productId).ToString () + " " + Singleton<MessageTableAccessor>.Instance.getMessage ("SHOP_MSG_SEC");
	}

	/// <summary>
	/// Draws what the building's first product rewards. It returns 0 when there is no product or
	/// the reward id is empty, 1 for a castle, and otherwise the number of entries drawn.
	/// </summary>
	int produceResource (Transform parent, float x, float offx, float y, float offy)
	{
		BuildingsTableAccessor buildingAccessor = Singleton<BuildingsTableAccessor>.Instance;
		ArrayList productList = buildingAccessor.getProducts (itemObj_.BuildingTypeId);
		if (productList.Count == 0) {
			return 0;
		}
		string productId = (string)productList [0];
		ProductsTableAccessor productAccessor = Singleton<ProductsTableAccessor>.Instance;
		RewardTableAccessor rewardAccessor = Singleton<RewardTableAccessor>.Instance;
		string rewardId = productAccessor.getRewardId (productId);
		if (String.Empty == rewardId) {
			return 0;
		}

		UserStatus userStatus = UserStatus.Instance;
		int itemNo = 1;
		int outputCount = 0;

		// For castles this draws the single castle entry and the slot loop below is skipped.
		bool isCastle = produceCostResourceCastle (parent,
			x,
			y,
			rewardId);
		if (!isCastle) {
			ArrayList alreadyOutputResource = new ArrayList ();
			// Only reward slots 1 and 2 are checked. The loop stops at the first reward whose item
			// id does not start with "item".
			for (int slot = 0; slot < 2; ++slot) {
				RewardTableAccessor.RewardData rewardData
					= rewardAccessor.getReward (rewardId, itemNo);
				if (!rewardData.itemId.StartsWith ("item")) {
					break;
				}
				string key = userStatus.convItemIdToResourceKey (rewardData.itemId);
				// Items whose resource key is "none" produce no entry.
				if (key != "none") {
					bool check = true;
					// A key already drawn from an earlier slot is not drawn again, so two slots
					// giving the same resource show once.
					foreach (string itemKey in alreadyOutputResource) {
						if (itemKey == key) {
							check = false;
							break;
						}
					}
					int amount = -1;
					if (check) {
						alreadyOutputResource.Add (key);

						// Rewards with the "item15_" prefix show the item's damage value instead
						// of the reward's minimum count.
						if (rewardData.itemId.StartsWith ("item15_")) {
							amount = Singleton<ItemsTableAccessor>.Instance.getDamageValue (rewardData.itemId);
						} else {
							amount = rewardData.countMin;
						}

						GameObject resource_object = (GameObject)UnityEngine.Object.Instantiate (resourcePrefab_);
						resource_object.transform.parent = parent;
						// Placement uses the slot number, not outputCount. If slot 1 is skipped,
						// slot 2 still lands one step along.
						resource_object.transform.localPosition = new Vector3 (x + (offx * (itemNo - 1)), y - (offy * (itemNo - 1)), -0.1f);
						ShopItemResource item = resource_object.GetComponent<ShopItemResource> ();
						item.Amount = amount;
						item.setIcon (key);
						++outputCount;
					}
				}
				// Advances even when the slot was skipped, so getReward asks for slot 1 and then
				// slot 2.
				++itemNo;
			}
		}
		if (isCastle) {
			outputCount = 1;
		}
		return outputCount;
	}

	/// <summary>
	/// Only castle-category buildings draw here: one "tactics" entry at (x, y) with reward slot 1's
	/// minimum count. A true result tells produceResource to draw nothing more.
	/// </summary>
	bool produceCostResourceCastle (Transform parent, float x, float y, string rewardId)
	{
		if (Singleton<BuildingsTableAccessor>.Instance.getCategory (itemObj_.BuildingTypeId) != "castle") {
			return false;
		}

		RewardTableAccessor.RewardData rewardData
			= Singleton<RewardTableAccessor>.Instance.getReward (rewardId, 1);

		GameObject resource_object = (GameObject)UnityEngine.Object.Instantiate (resourcePrefab_);
		resource_object.transform.parent = parent;
		resource_object.transform.localPosition = new Vector3 (x, y, -0.1f);
		ShopItemResource item = resource_object.GetComponent<ShopItemResource> ();
		item.Amount = rewardData.countMin;
		item.setIcon ("tactics");
		return true;
	}

	/// <summary>
	/// Like resource, but it reads the produce cost of the building's first product rather than the
	/// building itself. It returns 0 when there is no product or no cost.
	/// </summary>
	int produceCostResource (Transform parent, float x, float offx, float y, float offy)
	{
		BuildingsTableAccessor buildingAccessor = Singleton<BuildingsTableAccessor>.Instance;
		ArrayList productList = buildingAccessor.getProducts (itemObj_.BuildingTypeId);
		if (productList.Count == 0) {
			return 0;
		}
		string productId = (string)productList [0];
		ProductsTableAccessor productAccessor = Singleton<ProductsTableAccessor>.Instance;
		ProductsTableAccessor.ProduceCost? resource = productAccessor.getProduceCost (productId);
		if (resource == null) {
			return 0;
		}

		int count = 0;
		for (int i = 0; i < ((ProductsTableAccessor.ProduceCost)resource).num; ++i) {
			int amount = (int)(double)((ProductsTableAccessor.ProduceCost)resource).costAmount [i];
			string name = (string)((ProductsTableAccessor.ProduceCost)resource).costType [i];
			GameObject resource_object = (GameObject)UnityEngine.Object.Instantiate (resourcePrefab_);
			resource_object.transform.parent = parent;
			resource_object.transform.localPosition = new Vector3 (x + (offx * i), y - (offy * i), -0.1f);
			ShopItemResource item = resource_object.GetComponent<ShopItemResource> ();
			item.Amount = amount;
			item.setIcon (name);
			++count;
		}
		return count;
	}

	/// <summary>
	/// Turns the icon name into a Unity3d asset URL and loads it at the given grade.
	/// </summary>
	void loadIcon (AsyncLoadSprite sp, string iconName, int grade)
	{
		sp.load (
			AssetPathConverter.convertUnity3dUrl (iconName),
			grade);
	}

	/// <summary>
	/// Unity's SendMessage calls the method on this GameObject whose name equals the category enum
	/// name. The category methods below look unused but are reached this way, so their names must
	/// match the enum values exactly.
	/// </summary>
	void checkCategory (BuildingCategory category)
	{
		this.gameObject.SendMessage (category.ToString ());
	}

	/// <summary>
	/// Large layout: the small panel and the other large B3 panels are turned off before the castle
	/// panel is turned on. The reverse order would hide it again.
	/// </summary>
	void castle ()
	{
		enableSmall (false);
		enableLargeB3 (false);
		b3_castle_g.SetActiveRecursively (true);
		
		Transform dst = b3_castle_g.transform.FindChild ("dst");
		Transform src = b3_castle_g.transform.FindChild ("src");
		
		ItemsTableAccessor itemsacs = Singleton<ItemsTableAccessor>.Instance;
		
		// dst shows this item at its own grade. The six src parts show fixed items at grade 1 in
		// the children "01_parts" to "06_parts".
		loadIcon (dst.FindChild ("01_parts").FindChild ("icon").GetComponent<AsyncLoadSprite> (),
			itemsacs.getIconName (itemObj_.ItemId),
			itemObj_.Grade);
		loadIcon (src.FindChild ("01_parts").FindChild ("icon").GetComponent<AsyncLoadSprite> (),
			itemsacs.getIconName ("item04_0200004"),
			1);
		loadIcon (src.FindChild ("02_parts").FindChild ("icon").GetComponent<AsyncLoadSprite> (),
			itemsacs.getIconName ("item04_0200007"),
			1);
		loadIcon (src.FindChild ("03_parts").FindChild ("icon").GetComponent<AsyncLoadSprite> (),
			itemsacs.getIconName ("item04_0200010"),
			1);
		loadIcon (src.FindChild ("04_parts").FindChild ("icon").GetComponent<AsyncLoadSprite> (),
			itemsacs.getIconName ("item04_0200013"),
			1);
		loadIcon (src.FindChild ("05_parts").FindChild ("icon").GetComponent<AsyncLoadSprite> (),
			itemsacs.getIconName ("item04_0200016"),
			1);
		loadIcon (src.FindChild ("06_parts").FindChild ("icon").GetComponent<AsyncLoadSprite> (),
			itemsacs.getIconName ("item04_0200019"),
			1);
		
		// All three B4 buttons are hidden first, then only the one named by argvId_g is shown.
		enableLargeB4 (false);
		switch (argvId_g) {
		case "shop":
			enableShop (b4_large_g, true);
			break;
		case "build":
			enableBuild (b4_large_g, true);
			break;
		case "deriver":
			enableDeriver (b4_large_g, true);
			break;
		}
	}

	/// <summary>
	/// Small layout with a house panel. src shows this item, and dst shows an icon picked from the
	/// player's country attribute.
	/// </summary>
	void farmHouse ()
	{
		enableLarge (false);
		enableSmallB3 (false);
		b3_house_g.SetActiveRecursively (true);
		
		ItemsTableAccessor itemsacs = Singleton<ItemsTableAccessor>.Instance;
		loadIcon (b3_house_g.transform.FindChild ("src").FindChild ("01_parts").FindChild ("icon").GetComponent<AsyncLoadSprite> (),
			itemsacs.getIconName (itemObj_.ItemId),
			itemObj_.Grade);

		UserStatus userstatus = UserStatus.Instance;
		string iconName;
		// Attributes other than "oni" and "evil" fall to the default icon.
		switch (Singleton<CountrySettingAccessor>.Instance.getAttribute (userstatus.Entry.country_)) {
		case "oni":
			iconName = "item04_0200001";
			break;
		case "evil":
			iconName = "item04_0200000";
			break;
		case "human":
		default:
			iconName = "item04_0200002";
			break;
		}
		loadIcon (b3_house_g.transform.FindChild ("dst").FindChild ("01_parts").FindChild ("icon").GetComponent<AsyncLoadSprite> (),
			iconName,
			1);
		
		enableSmallB4 (false);
		switch (argvId_g) {
		case "shop":
			enableShop (b4_small_g, true);
			break;
		case "build":
			enableBuild (b4_small_g, true);
			break;
		case "deriver":
			enableDeriver (b4_small_g, true);
			break;
		}
	}

	/// <summary>
	/// Like the other one-line methods below, this is a SendMessage target that reuses another
	/// category's layout.
	/// </summary>
	void technicalHouse ()
	{
		farmHouse ();
	}

	void merchantHouse ()
	{
		farmHouse ();
	}

	void swordHouse ()
	{
		farmHouse ();
	}

	void bowHouse ()
	{
		farmHouse ();
	}

	void horseHouse ()
	{
		farmHouse ();
	}

	void wildCardHouse ()
	{
		farmHouse ();
	}

	/// <summary>
	/// Large layout listing up to four tactics cards from reward slots 1 to 4 of the first product.
	/// With no products the method returns before the B4 buttons are set.
	/// </summary>
	void trainingHall ()
	{
		enableSmall (false);
		enableLargeB3 (false);
		b3_tactics_g.SetActiveRecursively (true);
		string buildingTypeId = itemObj_.BuildingTypeId;
		ArrayList productList = Singleton<BuildingsTableAccessor>.Instance.getProducts (buildingTypeId);
		if (productList.Count == 0) {
			return;
		}
		string productId = (string)productList [0];
		string rewardId = Singleton<ProductsTableAccessor>.Instance.getRewardId (productId);
		RewardTableAccessor rewardAccessor = Singleton<RewardTableAccessor>.Instance;
		ItemsTableAccessor itemsAccessor = Singleton<ItemsTableAccessor>.Instance;
		TacticsTableAccessor tacticsAccessor = TacticsTableAccessor.Instance;
		for (int cardNo = 1; cardNo <= 4; ++cardNo) {
			RewardTableAccessor.RewardData rewardData
				= rewardAccessor.getReward (rewardId, cardNo);
			// "{0,0:D2}" pads cardNo to two digits, so cardNo 3 gives "03" and the child name "03_card".
			// The prefab must have children "01_card" through "04_card".
			string childname = string.Format ("{0,0:D2}", cardNo) + "_card";
			Transform child = b3_tactics_g.transform.FindChild (childname);
			bool disp = false;
			// A card is shown only when its reward is an item whose category is "tactics".
			// Otherwise its child is hidden.
			if (rewardData.itemId.StartsWith ("item")) {
				string itemId = itemsAccessor.getCategory (rewardData.itemId);
				if (itemId == "tactics") {
					string paramId = itemsAccessor.getParameterId (rewardData.itemId);
					string tacticsImage = tacticsAccessor.getImage (paramId);
					AsyncLoadSprite sp = child.FindChild ("icon").gameObject.GetComponent<AsyncLoadSprite> ();
					// The resize runs after loading finishes, so it scales the loaded size. A
					// 100x140 sprite at 0.8 becomes 80x112.
					sp.load (AssetPathConverter.convertUnity3dUrl (tacticsImage), 1, () => {
						SimpleSprite simpleSprite = sp.GetComponent<SimpleSprite> ();
						simpleSprite.Setup (simpleSprite.width * cardIconScale_, simpleSprite.height * cardIconScale_, simpleSprite.lowerLeftPixel, simpleSprite.pixelsPerUV);
					}
					);
					child.FindChild ("name").gameObject.GetComponent<SpriteText> ().Text = itemsAccessor.getName (rewardData.itemId);
					child.FindChild ("rarity").gameObject.GetComponent<SpriteText> ().Text = tacticsAccessor.getRarity (paramId);
					string[] msgIds = new string[] {
						"DECK_TACTICS_TYPE_ATK",
						"DECK_TACTICS_TYPE_DEF",
						"DECK_TACTICS_TYPE_INT",
						"DECK_TACTICS_TYPE_SIT",
						"DECK_TACTICS_TYPE_OTHER"
					};
					TacticsTableAccessor.CategoryType type = tacticsAccessor.getCategory (paramId);
					// For an enum backed by int, GetHashCode returns its numeric value.
					// Subtracting 1 maps value 1 to index 0 ("ATK"), so the category values must
					// run from 1 to 5.
					int enumIndex = type.GetHashCode () - 1;
					string msgId = msgIds [enumIndex];
					child.FindChild ("type").gameObject.GetComponent<SpriteText> ().Text = Singleton<MessageTableAccessor>.Instance.getMessage (msgId);
					disp = true;
				}
			}
			child.gameObject.SetActiveRecursively (disp);
		}
		
		enableLargeB4 (false);
		switch (argvId_g) {
		case "shop":
			enableShop (b4_large_g, true);
			break;
		case "build":
			enableBuild (b4_large_g, true);
			break;
		case "deriver":
			enableDeriver (b4_large_g, true);
			break;
		}
	}

	void landmark ()
	{
		trainingHall ();
	}

	/// <summary>
	/// Small layout with a src column of product costs and a dst column of product outputs, each
	/// stacked downward from y 0 by resourceItemOffsetY_g.
	/// </summary>
	void factory ()
	{
		enableLarge (false);
		enableSmallB3 (false);
		b3_product_g.SetActiveRecursively (true);
		
		Transform sprite = b3_product_g.transform.FindChild ("src");
		
		if (produceCostResource (sprite,
			0,
			0,
			resourceItemy_g,
			resourceItemOffsetY_g) > 1) {
			// With more than one entry the column moves up by half a step to stay centred. Two
			// rows at 0 and -36 end up at +18 and -18.
			Vector3 vec = sprite.localPosition;
			vec.y += resourceItemOffsetY_g / 2f;
			sprite.localPosition = vec;
		}
		
		sprite = b3_product_g.transform.FindChild ("dst");
		
		if (produceResource (sprite,
			0,
			0,
			resourceItemy_g,
			resourceItemOffsetY_g) > 1) {
			Vector3 vec = sprite.localPosition;
			vec.y += resourceItemOffsetY_g / 2f;
			sprite.localPosition = vec;
		}
		
		enableSmallB4 (false);
		switch (argvId_g) {
		case "shop":
			enableShop (b4_small_g, true);
			break;
		case "build":
			enableBuild (b4_small_g, true);
			break;
		case "deriver":
			enableDeriver (b4_small_g, true);
			break;
		}
	}

	/// <summary>
	/// Same layout as factory with the message child hidden.
	/// </summary>
	void goldBlock ()
	{
		factory ();
		b3_product_g.transform.FindChild ("message").gameObject.active = false;
	}

	void goldProduction ()
	{
		factory ();
		// Same layout as factory, with the message sprite set to animation 1.
		b3_product_g.transform.FindChild ("message").gameObject.GetComponent<PackedSprite> ().PlayAnim (1);
	}

	void foodProduction ()
	{
		goldProduction ();
	}

	void woodProduction ()
	{
		goldProduction ();
	}

	void ironProduction ()
	{
		goldProduction ();
	}

	/// <summary>
	/// Same layout as market with the message child hidden.
	/// </summary>
	void store ()
	{
		market ();
		b3_shop_g.transform.FindChild ("message").gameObject.active = false;
	}

	/// <summary>
	/// Same two-column layout as factory, drawn on the shop panel.
	/// </summary>
	void market ()
	{
		enableLarge (false);
		enableSmallB3 (false);
		b3_shop_g.SetActiveRecursively (true);
		
		Transform sprite = b3_shop_g.transform.FindChild ("src");
		
		if (produceCostResource (sprite,
			0,
			0,
			resourceItemy_g,
			resourceItemOffsetY_g) > 1) {
			Vector3 vec = sprite.localPosition;
			vec.y += resourceItemOffsetY_g / 2f;
			sprite.localPosition = vec;
		}
		
		sprite = b3_shop_g.transform.FindChild ("dst");
		
		if (produceResource (sprite,
			0,
			0,
			resourceItemy_g,
			resourceItemOffsetY_g) > 1) {
			Vector3 vec = sprite.localPosition;
			vec.y += resourceItemOffsetY_g / 2f;
			sprite.localPosition = vec;
		}
		
		enableSmallB4 (false);
		switch (argvId_g) {
		case "shop":
			enableShop (b4_small_g, true);
			break;
		case "build":
			enableBuild (b4_small_g, true);
			break;
		case "deriver":
			enableDeriver (b4_small_g, true);
			break;
		}
	}

	void friendTactics ()
	{
		friend ();
	}

	/// <summary>
	/// Hides both the large and the small panel and shows no B3 content or action button.
	/// </summary>
	void friend ()
	{
		enableLarge (false);
		enableSmall (false);
	}

	/// <summary>
	/// Shows the road panel and the chosen action button only, without icons or resources.
	/// </summary>
	void road ()
	{
		enableLarge (false);
		enableSmallB3 (false);
		b3_road_g.SetActiveRecursively (true);
		
		enableSmallB4 (false);
		switch (argvId_g) {
		case "shop":
			enableShop (b4_small_g, true);
			break;
		case "build":
			enableBuild (b4_small_g, true);
			break;
		case "deriver":
			enableDeriver (b4_small_g, true);
			break;
		}
	}

	void moat ()
	{
		decor ();
	}

	/// <summary>
	/// Shows the decoration panel and the chosen action button only.
	/// </summary>
	void decor ()
	{
		enableLarge (false);
		enableSmallB3 (false);
		b3_decoration_g.SetActiveRecursively (true);
		
		enableSmallB4 (false);
		switch (argvId_g) {
		case "shop":
			enableShop (b4_small_g, true);
			break;
		case "build":
			enableBuild (b4_small_g, true);
			break;
		case "deriver":
			enableDeriver (b4_small_g, true);
			break;
		}
	}

	void fabric ()
	{
		ItemsTableAccessor itemsacs = Singleton<ItemsTableAccessor>.Instance;
		BuildingsTableAccessor bldaccs = Singleton<BuildingsTableAccessor>.Instance;
		enableLarge (false);
		enableSmallB3 (false);
		b3_fabric_g.SetActiveRecursively (true);
		
		// The source icon comes from the player's current castle building type. When that is null,
		// a fixed building id is used instead.
		string buildingId = UserStatus.Instance.CurrentCastleBuildingTypeId;
		if (buildingId == null) {
			buildingId = "building200_002_01_01_1_1";
		}
		string itemId = bldaccs.getItemId (buildingId);
		int grade = bldaccs.getGrade (buildingId);
		Transform dst = b3_fabric_g.transform.FindChild ("dst");
		Transform src = b3_fabric_g.transform.FindChild ("src");
		loadIcon (dst.FindChild ("01_parts").FindChild ("icon").GetComponent<AsyncLoadSprite> (),
			itemsacs.getIconName (itemObj_.ItemId),
			itemObj_.Grade);
		loadIcon (src.FindChild ("01_parts").FindChild ("icon").GetComponent<AsyncLoadSprite> (),
			itemsacs.getIconName (itemId),
			grade);
		enableSmallB4 (false);
		switch (argvId_g) {
		case "shop":
			enableShop (b4_small_g, true);
			break;
		case "build":
			enableBuild (b4_small_g, true);
			break;
		case "deriver":
			enableDeriver (b4_small_g, true);
			break;
		}
	}

	void trader ()
	{
		decor ();
	}

	void fishingBoat ()
	{
		goldProduction ();
	}

	void warship ()
	{
		decor ();
	}

	void cannon ()
	{
		factory ();
	}

	/// <summary>
	/// Records the close result before the close coroutine starts.
	/// </summary>
	void onClose ()
	{
		result_.id = WindowController.WindowResultId.close;
		Close ();
	}

	void Close ()
	{
		// Starts the base window's "close" coroutine by name with a delay argument of 0.
		base.StartCoroutine ("close", 0f);
	}

	void enableLarge (bool flg)
	{
		large_g.SetActiveRecursively(flg);
	}

	void enableSmall (bool flg)
	{
		small_g.SetActiveRecursively(flg);
	}

	/// <summary>
	/// The two panels used by the large layout; castle and trainingHall each turn both off before
	/// turning their own back on.
	/// </summary>
	void enableLargeB3 (bool flg)
	{
		b3_castle_g.SetActiveRecursively(flg);
		b3_tactics_g.SetActiveRecursively(flg);
	}

	/// <summary>
	/// Every B3 panel used by the small layout.
	/// </summary>
	void enableSmallB3 (bool flg)
	{
		b3_decoration_g.SetActiveRecursively(flg);
		b3_house_g.SetActiveRecursively(flg);
		b3_product_g.SetActiveRecursively(flg);
		b3_road_g.SetActiveRecursively(flg);
		b3_shop_g.SetActiveRecursively(flg);
		b3_fabric_g.SetActiveRecursively(flg);
	}

	void enableLargeB4 (bool flg)
	{
		b4_large_g.transform.FindChild("shop").gameObject.SetActiveRecursively(flg);
		b4_large_g.transform.FindChild("build").gameObject.SetActiveRecursively(flg);
		b4_large_g.transform.FindChild("deriver").gameObject.SetActiveRecursively(flg);
	}

	void enableSmallB4 (bool flg)
	{
		b4_small_g.transform.FindChild("shop").gameObject.SetActiveRecursively(flg);
		b4_small_g.transform.FindChild("build").gameObject.SetActiveRecursively(flg);
		b4_small_g.transform.FindChild("deriver").gameObject.SetActiveRecursively(flg);
	}

	/// <summary>
	/// Shows or hides the panel's "shop" button. When isExec_ is false it is left visible but
	/// disabled.
	/// </summary>
	void enableShop (GameObject panel, bool flg)
	{
		UIButton button = panel.transform.FindChild("shop").gameObject.GetComponent<UIButton>();
		button.gameObject.SetActiveRecursively(flg);
		if (!isExec_) {
			button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
	}

	void enableBuild (GameObject panel, bool flg)
	{
		UIButton button = panel.transform.FindChild("build").gameObject.GetComponent<UIButton>();
		button.gameObject.SetActiveRecursively(flg);
		if (!isExec_) {
			button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
	}

	void enableDeriver (GameObject panel, bool flg)
	{
		UIButton button = panel.transform.FindChild("deriver").gameObject.GetComponent<UIButton>();
		button.gameObject.SetActiveRecursively(flg);
		if (!isExec_) {
			button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
	}

	void onShop ()
	{
		// onShop, onBuild and onDeriver all report buy, so the result does not say which of the
		// three was pressed.
		result_.id = WindowController.WindowResultId.buy;
		Close ();
	}

	void onBuild ()
	{
		result_.id = WindowController.WindowResultId.buy;
		Close ();
	}

	void onDeriver ()
	{
		result_.id = WindowController.WindowResultId.buy;
		Close ();
	}
}
