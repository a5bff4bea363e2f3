/*
 * Shows a purchase dialog for one shop entry: its name, owned count, icon, and a purchase count
 * the player can step by one or by any amount through AddCount, with the total credit cost
 * compared against what they hold. The count is kept only as num_g's text. Each change is clamped
 * to at least 1, capped by checkPosessionNum against the owned Amount, and written back by
 * setPriceText, which also sets isBuy_. onBuy confirms in a message window before recording buy,
 * while the other handlers set their result id and close directly. While the window is open,
 * gesture rays use the window camera, and Close switches them back to the UI and mission cameras.
 */
using System;
using System.Collections;
using UnityEngine;

public class ShopSaleSupportWindow : WindowBase
{
	public SpriteText num_g; // 購入数
	public SpriteText cost_g; // 所持している資源
	public SpriteText total_g; // 支払う資源
	public SpriteText name_g; // 物の名前

	// 所持数
	public SpriteText amount_g; // 所持数

	public AsyncLoadSprite itemIcon_g; // アイコン
	public UIButton buyButton_g; // 財布ボタン

	// 使用数追加
	public SpriteText useText_g;

	private ShopItemObject itemObj_;
	private int itemPrice_;
	private int baseAmount_; // アイテムの初期数
	private float mousePosX_ = 0.0f;
	private bool onRightClicked_ = false;
	private int cnt_ = 0;
	private bool isBuy_;
	private BuildingCategory buildingCategory_;
	const int min_buyItem_ = 1;
	const int max_buyItem_ = 99;
	// パネルの色
	private Color colWhite_ = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	private Color colBlack_ = new Color(0.0f, 0.0f, 0.0f, 1.0f);
	private Color colOver_ = new Color(1.0f, 0.1f, 0.1f, 1.0f);

	void Update()
	{

	}


	public override bool setup( WindowController.WindowParameter winParam )
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se068" );

		Hashtable hash = (Hashtable)winParam.hash;
		itemObj_ = (ShopItemObject)hash["ShopItemObject"];
		ShopItemTableAccessor shopItemTableAccessor = Singleton<ShopItemTableAccessor>.Instance;
		ItemsTableAccessor itemsTableAccessor = Singleton<ItemsTableAccessor>.Instance;
		// 物の名前
		name_g.Text = shopItemTableAccessor.getName(itemObj_.ShopItemId);

		// 使用可能数
		useText_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_USE_COUNT");
		
		// 使用可能数
		string paramId = Singleton<ItemsTableAccessor>.Instance.getParameterId(itemObj_.ItemId);

		PoliticItemParameter param =  ServiceLocator<PoliticItemInventory>.Instance.get(paramId);
		// Prefers the inventory count for the item's parameter id and falls back to the entry's
		// Amount when the inventory has none.
		if(param != null){
			amount_g.Text = param.Amount.ToString();
		} else {
			amount_g.Text = itemObj_.Amount.ToString();
		}

		// ウィンドウ
		switch (winParam.id)
		{
		case "Build":
			if (checkProduceCost(itemObj_.DraftId) && checkCastle())
			{
				// 建設場所設定　※今回はなし
			}
			buildingCategory_ = Singleton<BuildingsTableAccessor>.Instance.getCategoryType(itemObj_.BuildingTypeId);
			break;
		case "Item":
			// 建設場所設定　※今回はなし
			buildingCategory_ = BuildingCategory.none;
			break;
		default:
			break;
		}

		// アイテムの値段を取得
		Hashtable costs = shopItemTableAccessor.getCosts(itemObj_.ShopItemId);
		// Unit price used by setPriceText for the total.
		itemPrice_ = itemObj_.Price;

		// アイテムごとの上限を適用
		int buyItem = checkPosessionNum(1);

		// 値段設定
		setPriceText(buyItem);
		// アイテムの画像の描画
		loadIcon(itemsTableAccessor, itemObj_.ShopItemId);
		// SetupSp runs last here and replaces the gesture ray cameras with the window camera,
		// which Close later undoes.
		SetupSp();
		return true;

	}
	// UIButtonの一つをCloseボタンとして配置
	private void SetupSp()
	{
		GameObject backButton = GlobalButton.CreateBackButton(this.transform, this, "onClose");
		UIButton button = GlobalButton.GetButton(backButton);
		if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
		{	
			// 左下
			// 座標は、フレームに問い合わせるなりしてください
			button.transform.localPosition = new Vector3(280, 171, -1);
		} else {
			// 左下
			// 座標は、フレームに問い合わせるなりしてください
			button.transform.localPosition = new Vector3(329, 200, -1);
		}		
		// Existing ray cameras are cleared before the window camera is added.
		ServiceLocator<GestureEvent>.Instance.RemoveAllRayCamera();
		Camera BackButtonCam = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera;
		ServiceLocator<GestureEvent>.Instance.AddRayCamera(BackButtonCam);
	}

	// 家系建設可能チェック
	private bool checkCastle()
	{
		bool result = false;
		BuildingCategory type = Singleton<BuildingsTableAccessor>.Instance.getCategoryType(itemObj_.BuildingTypeId);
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

		// Parses the displayed count and adds one; only the upper cap applies after that.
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

		// As in AddCount, the lower clamp runs before the cap, so a cap already reached by Amount
		// can still leave 0 or less, which setPriceText marks as not buyable.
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
	/// <summary>
	/// Accepts any step, positive or negative. For example, a count of 5 with AddCount(-10) gives
	/// -5, which is raised to 1 before the cap is applied.
	/// </summary>
	public void AddCount(int count)
	{
		int buyItem = int.Parse(num_g.Text) + count;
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
		// An unaffordable or zero count ignores the press silently.
		if (!isBuy_) {
			return; 
		}

		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );

		// お金の確認
		UserStatus userStatus = Singleton<UserStatus>.Instance;
		int bval = userStatus.getResourceValue(UserStatus.resourcesCreditKeyName_g); // 財布の中身
		int pval = itemObj_.Price; // 商品の値段
		// 確認メッセージ
		MessageTableAccessor messageTableAccessor = Singleton<MessageTableAccessor>.Instance;
		// The remaining balance uses the price times the chosen count.
		string mes = string.Format(messageTableAccessor.getMessage("SHOP_MSG_USE_CREDIT"), name_g.Text, (int)bval, (int)(bval - pval * int.Parse(num_g.Text)));
		Hashtable hash = new Hashtable() { { "DirectMessage", mes} };

		GameObject go = ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.a, hash, true, false, false,
																							(WindowController.WindowResult result) => {
				// Only ok records buy with the count parsed from num_g and closes; any other
				// result keeps this window open.
				if(result.id != WindowController.WindowResultId.ok)
				{
					return;
				}
				ServiceLocator<SoundPlayer>.Instance.sePlay( "se019" );
				result_.id = WindowController.WindowResultId.buy;
				result_.num = int.Parse(num_g.Text);
				Close();
			});
			
		// Outside the Low layout, the message is repositioned by (0, -8).
		if (ServiceLocator<Configs>.Instance.Layout != Configs.LayoutType.Low)
		{
			MessageWindow messageWindow = go.GetComponent<MessageWindow>();
			messageWindow.messageLocate(new Vector2(0, -8));
		}
	}

	private void onBuyToBuild()
	{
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
		// The window's close coroutine is started first, then the ray cameras are reset to the UI
		// and mission cameras that SetupSp cleared.
		base.StartCoroutine("close", 0.0f);
		ServiceLocator<GestureEvent>.Instance.RemoveAllRayCamera();
		ServiceLocator<GestureEvent>.Instance.AddRayCamera(Politic.UICamera);
		ServiceLocator<GestureEvent>.Instance.AddRayCamera(Politic.MissionCamera);
	}

	private int getAmount(Hashtable hash)
	{
		// Returns the first enumerated value cast to int, or 0 when the table is empty; Hashtable
		// order is not fixed.
		foreach (DictionaryEntry item in hash)
		{
			return (int)item.Value;
		}
		return 0;
	}

	private void setPriceText(int no)
	{
		num_g.Text = no.ToString();

		UserStatus.Resource resource = StatusView.Status.getResource("credit");
		// Example: a price of 50 with 120 credit allows 2 (100, white), while 3 gives 150, turns
		// red and clears isBuy_.
		int total = no * itemPrice_;
		int amount = resource.amount_;
		if (total > amount || no < min_buyItem_)
		{
			total_g.Color = colOver_;
			isBuy_ = false;
		}
		else {
			total_g.Color = colWhite_;
			isBuy_ = true;
		}
		cost_g.Text = amount.ToString();
		total_g.Text = total.ToString();
	}

	// 所持数を設定(アイテムごとに上限を変更させる)
	private int checkPosessionNum(int count)
	{
		// Example: a road with Amount 0 has cap 1, so a count of 1 reaches it (1 >= 1), stays 1
		// and turns red. Any other category uses cap 99.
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
		// No produce cost entry for the build type is treated as unaffordable.
		if (!cost.HasValue) {
			return false; 
		}
		BuildingsTableAccessor.ProduceCost unwrapped = cost.Value;
		UserStatus user = Singleton<UserStatus>.Instance;
		for (int i = 0; i < unwrapped.num; i++)
		{
			String c_type = (String)unwrapped.costType[i];
			// Each cost amount is truncated to an int after the double cast. The check fails on
			// the first resource the user lacks.
			int c_amount = (int)((double)unwrapped.costAmount[i]);
			Debug.Log("checkProduceCost : " + c_type + ", " + c_amount);
			if (user.getResourceValue(c_type) < c_amount)
			{
				return false;
			}
		}
		return true;
	}

	protected void loadIcon(ItemsTableAccessor itemAccessor, string itemId)
	{
		ShopItemTableAccessor shopAccessor = Singleton<ShopItemTableAccessor>.Instance;
		// The shop table icon is tried first. If it is null or empty, the icon of the first item
		// id listed for that shop entry is used instead.
		string iconPath = shopAccessor.getIconName( itemId );
		if (null == iconPath || iconPath == string.Empty)
		{
			// shopitems側にアイコンがなければ、itemsを参照する
			ArrayList arrItemIds = shopAccessor.getItemIdsArray(itemId);
			if ( null != arrItemIds && arrItemIds.Count > 0 )
			{
				string strItemId = (string)arrItemIds[0];
				iconPath = Singleton<ItemsTableAccessor>.Instance.getIconName( strItemId );
			}
		}

		// A null path after both lookups is logged and no icon is loaded.
		if (null == iconPath)
		{
			Debug.LogError("error: icon name not found " + itemId);
			return;
		}

		// アイコン再生
		itemIcon_g.load(AssetPathConverter.convertUnity3dUrl(iconPath));
	}

}
