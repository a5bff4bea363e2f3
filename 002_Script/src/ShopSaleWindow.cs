/*
 * Shows a purchase dialog for one shop item priced in gold, with an optional buy-to-build button,
 * and returns the player's choice and count through result_. setup reads the item, the buy type
 * and whether a remain limit was passed, decides which buttons are shown or disabled, then applies
 * the cap and price for a count of 1. AddCount steps the count, which lives only in num_g's text,
 * re-applies cap and price, and re-decides buy-to-build from building slots, produce cost and the
 * castle check. Buying closes at once without confirmation. Gesture rays use the window camera
 * while it is open and switch back on Close.
 */
using System;
using System.Collections;
using UnityEngine;

public class ShopSaleWindow : WindowBase
{
	public SpriteText num_g; // 購入数
	public SpriteText cost_g; // 所持している資源
	public SpriteText total_g; // 支払う資源
	public SpriteText name_g; // 物の名前

	// 所持数
	public SpriteText amount_g; // 所持数

	public AsyncLoadSprite itemIcon_g; // アイコン
	public UIButton buyButton_g; // 財布ボタン
	public UIButton buyToBuildButton_g;// 建築

	public UIButton buyCount_down_g;
	public UIButton buyCount_up_g;
	public GameObject goldTotal_g;

	private ShopItemObject itemObj_;
	private int itemPrice_;
	private int baseAmount_; // アイテムの初期数
	private float mousePosX_ = 0.0f;
	private bool onRightClicked_ = false;
	private int cnt_ = 0;
	private bool isBuy_;
	private BuildingCategory buildingCategory_;

	const int min_buyItem_ = 1;
	string buyType_ = string.Empty;
	/// <summary>
	/// Cap on owned plus bought, set in setup. It is Remain plus Amount when the parameters contain
	/// a remain key, otherwise 99, and -1 only until setup runs.
	/// </summary>
	int possesion_ = -1;

	// パネルの色
	private Color colWhite_ = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	private Color colBlack_ = new Color(0.0f, 0.0f, 0.0f, 1.0f);
	private Color colOver_ = new Color(1.0f, 0.1f, 0.1f, 1.0f);

	void Update()
	{
	}

	public override bool setup(WindowController.WindowParameter winParam)
	{
		Hashtable hash = (Hashtable)winParam.hash;
		itemObj_ = (ShopItemObject)hash["ShopItemObject"];
		buyType_ = (string)hash["buyType"];
		if(hash.ContainsKey("remain") == true)
		{
			// Example: Remain 3 and Amount 2 give a cap of 5, so the count can rise to 3, where
			// checkPosessionNum turns it red.
			possesion_ = itemObj_.Remain + itemObj_.Amount;
		}
		else
		{
			possesion_ = 99;
		}
		
		ItemsTableAccessor itemsTableAccessor = Singleton<ItemsTableAccessor>.Instance;
		name_g.Text = itemsTableAccessor.getName(itemObj_.ItemId);

		switch (winParam.id)
		{
		case "Build":
			// Buy-to-build is disabled when the produce cost can't be met, or when the building is
			// a castle and a castle already stands. The plain buy button stays usable.
			if (!checkProduceCost(itemObj_.DraftId) || checkCastle())
			{
				buyToBuildButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			}
			buildingCategory_ = Singleton<BuildingsTableAccessor>.Instance.getCategoryType( itemObj_.BuildingTypeId );
			break;
		case "Item":
		{
			// 建設場所設定　※今回はなし
			buyToBuildButton_g.gameObject.SetActiveRecursively(false);
			Vector3 buyButtonPos = buyButton_g.transform.localPosition;
			buyButtonPos.x = 0;
			buyButton_g.transform.localPosition = buyButtonPos;
			buildingCategory_ = BuildingCategory.none;
			break;
		}
		default:
			break;
		}

		// シングル購入
		if(buyType_ == "single")
		{
			buyCount_down_g.gameObject.SetActiveRecursively(false);
			buyCount_up_g.gameObject.SetActiveRecursively(false);
			goldTotal_g.gameObject.SetActiveRecursively(false);
		}

		// 値段
		itemPrice_ = itemObj_.Price;

		// アイテムごとの上限を適用
		int buyItem = checkPosessionNum(1);

		// 値段設定
		setPriceText(buyItem);
		// アイテムの画像の描画
		loadIcon(itemsTableAccessor, itemObj_.ItemId);
		// 所持数の描画
		amount_g.Text = itemObj_.Amount.ToString();

		// 建設地の空きから警告表示
		UserStatus userStatus = Singleton<UserStatus>.Instance;
		// setup disables buy-to-build once the building count has reached the maximum, without
		// counting the pending purchase. AddCount instead adds the chosen count and disables only
		// when the sum exceeds the maximum. Example: with 9 of 10 built, setup leaves the button
		// on, and AddCount allows a count of 1 (total 10) but not 2 (total 11).
		int total = userStatus.TotalBuildingCount;
		int max = userStatus.MaxBuildingCount;
		if (total >= max)
		{
			buyToBuildButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		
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
	/// <summary>
	/// Unlike setup, this can set buy-to-build back to NORMAL when the slot, cost and castle checks
	/// all pass, so every count change re-decides that button's state.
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

		
		// 建設地の空きから警告表示
		UserStatus userStatus = Singleton<UserStatus>.Instance;
		int total = userStatus.TotalBuildingCount + buyItem;
		int max = userStatus.MaxBuildingCount;
		if (total > max)
		{
			buyToBuildButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		else if (!checkProduceCost(itemObj_.DraftId) || checkCastle())
		{
			buyToBuildButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		else
		{
			buyToBuildButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
	}
	// [購入]ボタン押下
	private void onBuy()
	{
		if (isBuy_)
		{
			// Records the result straight away with no confirmation window. The close sound is
			// suppressed because the purchase sound has just played.
			ServiceLocator<SoundPlayer>.Instance.sePlay("se019");
			result_.id = WindowController.WindowResultId.buy;
			result_.num = int.Parse(num_g.Text);
			// 閉じるときのSEを再生しない
			IsCloseSePlay = false;
			Close();
		}
	}

	private void onBuyToBuild()
	{
		if (isBuy_)
		{
			// Same as onBuy but returns buyToBuild; only isBuy_ is checked here, not the button
			// state set by setup and AddCount.
			ServiceLocator<SoundPlayer>.Instance.sePlay("se019");
			result_.id = WindowController.WindowResultId.buyToBuild;
			result_.num = int.Parse(num_g.Text);
			// 閉じるときのSEを再生しない
			IsCloseSePlay = false;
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
		// Starts the close coroutine, then resets the ray cameras to the UI and mission cameras
		// that SetupSp cleared.
		base.StartCoroutine("close", 0.0f);
		ServiceLocator<GestureEvent>.Instance.RemoveAllRayCamera();
		ServiceLocator<GestureEvent>.Instance.AddRayCamera(Politic.UICamera);
		ServiceLocator<GestureEvent>.Instance.AddRayCamera(Politic.MissionCamera);
	}

	private int getAmount(Hashtable hash)
	{
		// First enumerated value cast to int, or 0 for an empty table.
		foreach (DictionaryEntry item in hash)
		{
			return (int)item.Value;
		}
		return 0;
	}

	private void setPriceText(int no)
	{
		num_g.Text = no.ToString();

		// The check uses gold. Example: a price of 30 with 100 gold allows 3 (90) but marks 4
		// (120) red and clears isBuy_.
		UserStatus.Resource resource = StatusView.Status.getResource("gold");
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
		// possesion_ replaces the fixed 99 used by the other shop windows. Moat and road are still
		// capped at 1.
		int possesion = possesion_;
		// アイテムごとに設定する値を変更。moat, routeは1、それ以外はpossesion_まで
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
		// A build type without a produce cost entry counts as unaffordable.
		if (!cost.HasValue) {
			return false; 
		}
		BuildingsTableAccessor.ProduceCost unwrapped = cost.Value;
		UserStatus user = Singleton<UserStatus>.Instance;
		for (int i = 0; i < unwrapped.num; i++)
		{
			String c_type = (String)unwrapped.costType[i];
			// Cost amounts are truncated to int after the double cast. Any single short resource
			// fails the check.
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
		// A window without an icon sprite skips icon loading.
		if (null == itemIcon_g)
		{
			return;
		}

		string iconPath = itemAccessor.getIconName( itemId );
		if (null == iconPath)
		{
			Debug.LogError("error: icon name not found " + itemId);
			return;
		}

		// アイコン再生
		itemIcon_g.load(AssetPathConverter.convertUnity3dUrl(iconPath));
	}
}
