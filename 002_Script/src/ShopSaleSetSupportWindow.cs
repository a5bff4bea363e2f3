/*
 * Shows a purchase dialog for a shop entry that bundles several items, filling one frame per item
 * with its name, owned count and icon, and lets the player step a purchase count up or down while
 * the total credit cost is checked against what they hold. The count lives only as num_g's text:
 * onUp and onDown parse it back, clamp it through checkPosessionNum and write it again through
 * setPriceText, which also decides isBuy_. onBuy opens a confirmation message window, and only its
 * ok result records a buy with the count before closing. onBuyToBuild, onBilling and onClose set
 * their own result id and close at once.
 */
using System;
using System.Collections;
using UnityEngine;

public class ShopSaleSetSupportWindow : WindowBase
{
	/// <summary>
	/// One frame per bundled item. setup indexes by item position, so this array needs at least as
	/// many entries as the shop entry has item ids, and so do name_g, amount_g, useText_g and
	/// itemIcon_g.
	/// </summary>
	public GameObject[] frame_g;
	public SpriteText num_g; // 購入数
	public SpriteText cost_g; // 所持している資源
	public SpriteText total_g; // 支払う資源
	public SpriteText[] name_g; // 物の名前

	// 所持数
	public SpriteText[] amount_g; // 所持数

	public AsyncLoadSprite[] itemIcon_g; // アイコン
	public UIButton buyButton_g; // 財布ボタン

	// 使用数追加
	public SpriteText[] useText_g;

	private ShopItemObject itemObj_;
	private int itemPrice_;
	private int baseAmount_; // アイテムの初期数
	private float mousePosX_ = 0.0f;
	private bool onRightClicked_ = false;
	private int cnt_ = 0;
	/// <summary>
	/// Set only by setPriceText: true when the count is at least 1 and its total fits the held
	/// credit. onBuy and onBuyToBuild do nothing while it is false.
	/// </summary>
	private bool isBuy_;
	/// <summary>
	/// Chosen in setup from the window id and read by checkPosessionNum, so it must be set before
	/// the first cap is applied.
	/// </summary>
	private BuildingCategory buildingCategory_;
	const int min_buyItem_ = 1;
	/// <summary>
	/// Default cap on owned plus bought. The moat and road categories lower it to 1.
	/// </summary>
	const int max_buyItem_ = 99;
	// パネルの色
	private Color colWhite_ = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	private Color colBlack_ = new Color(0.0f, 0.0f, 0.0f, 1.0f);
	private Color colOver_ = new Color(1.0f, 0.1f, 0.1f, 1.0f);

	void Update()
	{
	}

	public override bool setup(WindowController.WindowParameter winParam)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se068" );
		SetupSp();

		Hashtable hash = (Hashtable)winParam.hash;
		itemObj_ = (ShopItemObject)hash["ShopItemObject"];

		// ステップで表示するアイテム数を変える処理
		int itemNum = itemObj_.ItemIds.Count;
		// Every frame is hidden first, so only the first itemNum frames end up visible when the
		// entry bundles fewer items than there are frames.
		for (int i = 0; i < frame_g.Length; i++) {
			frame_g[i].SetActiveRecursively(false);
		}
		ShopItemTableAccessor shopItemTableAccessor = Singleton<ShopItemTableAccessor>.Instance;
		ItemsTableAccessor itemsTableAccessor = Singleton<ItemsTableAccessor>.Instance;
		for (int i = 0; i < itemNum; i++) {
			frame_g[i].SetActiveRecursively(true);
			// 所持数の表示をするために所持数を取得
			int amount = shopItemTableAccessor.getItemQuantity(itemObj_.ShopItemId,itemObj_.ItemIds[i].ToString());
			// 物の名前
			MessageTableAccessor messageTableAccessor = Singleton<MessageTableAccessor>.Instance;
			// A quantity suffix is added only for two or more of the same item. For example, an
			// amount of 3 appends the SHOP_MSG_ITEM_AMOUNT text formatted with 3, while an amount
			// of 1 shows the bare name.
			string amountSuffix = (amount >= 2) ? string.Format(messageTableAccessor.getMessage("SHOP_MSG_ITEM_AMOUNT"), amount.ToString()) : string.Empty;
			ItemsTableAccessor itemsTableAccess = Singleton<ItemsTableAccessor>.Instance;
			name_g[i].Text = itemsTableAccess.getName(itemObj_.ItemIds[i].ToString()) + amountSuffix;

			// 使用可能数
			useText_g[i].Text = Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_USE_COUNT");
			
			// 使用可能数
			string paramId = Singleton<ItemsTableAccessor>.Instance.getParameterId(itemObj_.ItemIds[i].ToString());

			PoliticItemParameter param =  ServiceLocator<PoliticItemInventory>.Instance.get(paramId);
			// The owned count comes from the inventory entry for the item's parameter id when one
			// exists, otherwise from the shop entry's own Amount.
			if(param != null){
				amount_g[i].Text = param.Amount.ToString();
			} else {
				amount_g[i].Text = itemObj_.Amount.ToString();
			}
			
		}

		// ウィンドウ
		switch (winParam.id)
		{
		case "Build":
			if (checkProduceCost(itemObj_.DraftId) && checkCastle())
			{
				// 建設場所設定 ※今回はなし
			}
			buildingCategory_ = Singleton<BuildingsTableAccessor>.Instance.getCategoryType(itemObj_.BuildingTypeId);
			break;
		case "Item":
			// 建設場所設定 ※今回はなし
			buildingCategory_ = BuildingCategory.none;
			break;
		// A window id other than Build or Item leaves buildingCategory_ as it was, so the cap
		// depends on whatever value it already holds.
		default:
			break;
		}

		// アイテムの値段を取得
		Hashtable costs = shopItemTableAccessor.getCosts(itemObj_.ShopItemId);
		// Unit price taken from the shop entry; setPriceText multiplies it by the count.
		itemPrice_ = itemObj_.Price;

		// アイテムごとの上限を適用
		int buyItem = checkPosessionNum(1);

		// 値段設定
		setPriceText(buyItem);
		// アイテムの画像の描画
		loadIcon(itemsTableAccessor, itemObj_);
		return true;
	}
	// UIButtonの一つをCloseボタンとして配置
	private void SetupSp()
	{
		// The back button is handed onClose by name. The two layouts differ only in the button's
		// height.
		GameObject backButton = GlobalButton.CreateBackButton(this.transform, this, "onClose");
		UIButton button = GlobalButton.GetButton(backButton);

		if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
		{	
			// 左下
			// 座標は、フレームに問い合わせるなりしてください
			button.transform.localPosition = new Vector3(396, 172, -1);
		} else {
			// 左下
			// 座標は、フレームに問い合わせるなりしてください
			button.transform.localPosition = new Vector3(396, 184, -1);
		}
	}

	// 家系建設可能チェック
	private bool checkCastle()
	{
		bool result = false;
		BuildingCategory type = Singleton<BuildingsTableAccessor>.Instance.getCategoryType(itemObj_.BuildingTypeId);
		// Returns true only for a castle-category building when the map already holds a castle;
		// any other category returns false.
		if (type == BuildingCategory.castle)
		{
			PoliticMap pMap = PoliticMap.Instance;
			PoliticBuildingList pBuilding = pMap.BuildingList;
			result = pBuilding.IsExistBuildingCategory(BuildingCategory.castle);
		}
		return result;
	}


	// 使用数(金額を上げる)
	private void onUp()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// The current count is read back from num_g.Text as setPriceText last wrote it. No lower
		// clamp is needed here, because adding one cannot go below 1.
		int buyItem = int.Parse(num_g.Text) + 1;
		// アイテムごとの上限を適用
		buyItem = checkPosessionNum(buyItem);

		// 使用数設定
		setPriceText(buyItem);
	}


	// 使用数(金額を下げる)
	private void onDown()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// Clamping to 1 happens before the cap, so checkPosessionNum can still return 0 or less
		// when Amount already reaches the cap, and setPriceText then marks the total red. Example:
		// a moat with Amount 1 has cap 1; 1 + 1 >= 1, so the count becomes 0.
		int buyItem = int.Parse(num_g.Text) - 1;
		// 購入個数が1未満にならないようにする
		if (buyItem < min_buyItem_)
		{
			buyItem = min_buyItem_;
		}
		// アイテムごとの上限を適用
		buyItem = checkPosessionNum(buyItem);

		// 使用数設定
		setPriceText(buyItem);


	}

	// [購入]ボタン押下
	private void onBuy()
	{
		// Without an affordable count of at least 1, the press is ignored with no sound.
		if (!isBuy_) {
			return; 
		}
		
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );

		// お金の確認
		UserStatus userStatus = Singleton<UserStatus>.Instance;
		// The message takes the balance from UserStatus by its credit key, which is a different
		// source from the StatusView.Status entry that setPriceText checks.
		int bval = userStatus.getResourceValue(UserStatus.resourcesCreditKeyName_g); // 財布の中身
		int pval = itemObj_.Price; // 商品の値段
		// 確認メッセージ
		MessageTableAccessor messageTableAccessor = Singleton<MessageTableAccessor>.Instance;
		ShopItemTableAccessor shopItemTableAccessor = Singleton<ShopItemTableAccessor>.Instance;
		string itemName = shopItemTableAccessor.getName(itemObj_.ShopItemId);
		// The remaining balance is figured from the price times the chosen count. With 500
		// credit, a price of 120 and 3 chosen it shows 140.
		string mes = string.Format(messageTableAccessor.getMessage("SHOP_MSG_USE_CREDIT"), itemName, (int)bval, (int)(bval - pval * int.Parse(num_g.Text)));

		Hashtable hash = new Hashtable() { { "DirectMessage", mes} };

		GameObject go = ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.a, hash, true, false, false,
																							(WindowController.WindowResult result) => {
				// Any result other than ok leaves this window open with its count unchanged.
				if(result.id != WindowController.WindowResultId.ok)
				{
					return;
				}
				ServiceLocator<SoundPlayer>.Instance.sePlay( "se019" );
				result_.id = WindowController.WindowResultId.buy;
				result_.num = int.Parse(num_g.Text);
				Close();
			});
			
		// In layouts other than Low, the message is repositioned by (0, -8).
		if (ServiceLocator<Configs>.Instance.Layout != Configs.LayoutType.Low)
		{
			MessageWindow messageWindow = go.GetComponent<MessageWindow>();
			messageWindow.messageLocate(new Vector2(0, -8));
		}

	}

	private void onBuyToBuild()
	{
		// Skips the confirmation that onBuy shows and closes at once with buyToBuild when the
		// count is affordable.
		if (isBuy_)
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se019");
			result_.id = WindowController.WindowResultId.buyToBuild;
			result_.num = int.Parse(num_g.Text);
			Close();
		}
	}

	// キャッシュ購入ボタン
	private void onBilling()
	{
		result_.id = WindowController.WindowResultId.billing;
		Close();
	}

	private void onClose()
	{
		result_.id = WindowController.WindowResultId.close;
		Close();
	}

	private void Close()
	{
		// The base coroutine is started by name with argument 0. Each caller sets result_.id
		// before calling this.
		base.StartCoroutine("close", 0.0f);
	}

	private int getAmount(Hashtable hash)
	{
		// Returns the value of whichever entry the Hashtable yields first, cast to int, or 0 for
		// an empty table. Hashtable has no fixed order, so the result is only predictable for a
		// one-entry table.
		foreach (DictionaryEntry item in hash)
		{
			return (int)item.Value;
		}
		return 0;
	}

	private void setPriceText(int no)
	{
		// Writing the count here makes num_g.Text the stored quantity that onUp, onDown and the
		// buy handlers parse back.
		num_g.Text = no.ToString();

		UserStatus.Resource resource = StatusView.Status.getResource("credit");
		// Example: a price of 120 with 500 credit allows 4 (total 480, white) but not 5 (total
		// 600, red, isBuy_ false).
		int total = no * itemPrice_;
		int amount = resource.amount_;
		if (total > amount || no < min_buyItem_)
		{
			total_g.Color = colOver_;
			isBuy_ = false;
		}
		else
		{
			total_g.Color = colWhite_;
			isBuy_ = true;
		}
		cost_g.Text = amount.ToString();
		total_g.Text = total.ToString();
	}

	// 所持数を設定(アイテムごとに上限を変更させる)
	private int checkPosessionNum(int count)
	{
		// The cap bounds owned plus bought. At or past it, the count is cut to cap minus Amount
		// and coloured red. Example: cap 99 with Amount 95 turns a count of 5 into 4. With Amount
		// 98, a count of 1 stays 1 but turns red, because 99 reaches the cap.
		int possesion = max_buyItem_;
		// アイテムごとに設定する値を変更。moat, route１に対して、それ以外は最大99個
		if (buildingCategory_ == BuildingCategory.moat || buildingCategory_ == BuildingCategory.road)
		{
			possesion = 1;
		}
		int itemValue = count + itemObj_.Amount;
		if (itemValue >= possesion)
		{
			count = possesion - itemObj_.Amount;
			num_g.Color = colOver_;
		}
		else
		{
			num_g.Color = colBlack_;
		}
		return count;
	}

	// 建造物の作成費用に十分な金額があるか
	private bool checkProduceCost(string draftId)
	{
		DraftTableAccessor draftTable = Singleton<DraftTableAccessor>.Instance;
		String type = draftTable.getBuildType(draftId);
		BuildingsTableAccessor building = Singleton<BuildingsTableAccessor>.Instance;
		BuildingsTableAccessor.ProduceCost? cost = building.getProduceCost(type);
		// A building type with no produce cost entry counts as not affordable.
		if (!cost.HasValue) {
			return false; 
		}
		BuildingsTableAccessor.ProduceCost unwrapped = cost.Value;
		UserStatus user = Singleton<UserStatus>.Instance;
		for (int i = 0; i < unwrapped.num; i++)
		{
			String c_type = (String)unwrapped.costType[i];
			// Amounts pass through double and are truncated toward zero by the cast, so 12.7 is
			// compared as 12. The first resource the user holds too little of returns false.
			int c_amount = (int)((double)unwrapped.costAmount[i]);
			Debug.Log("checkProduceCost : " + c_type + ", " + c_amount);
			if (user.getResourceValue(c_type) < c_amount)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The parameter hides the field of the same name; setup passes the field itself.
	/// </summary>
	protected void loadIcon(ItemsTableAccessor itemAccessor, ShopItemObject itemObj_)
	{
		int itemNum = itemObj_.ItemIds.Count;
		for (int i = 0; i < itemNum; i++) {
			// Loading stops at the first missing icon slot or missing icon name, so later items in
			// the set get no icon.
			if (null == itemIcon_g[i])
			{
				return;
			}
			string iconPath = itemAccessor.getIconName( itemObj_.ItemIds[i].ToString() );
			if (null == iconPath)
			{
				Debug.LogError("error: icon name not found " + itemObj_.ItemIds[i].ToString());
				return;
			}

			itemIcon_g[i].load(AssetPathConverter.convertUnity3dUrl(iconPath));
		}
	}
}
