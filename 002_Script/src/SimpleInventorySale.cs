/*
 * Shows a purchase window for one inventory item, offering a single purchase and a set purchase.
 * setup takes the item from the window parameters, works out both shop ids, and calls refresh,
 * which fills in the balance, names, prices and button states. onPushBuy asks for confirmation in
 * a message window. If the answer is ok, it blocks UI input while the item's onBuy runs, then
 * closes the window. The charge button opens a credit charge dialog and refreshes when it closes.
 * One busy flag is shared by these handlers, so a press is ignored while another action is
 * pending.
 */
using System.Collections;


public class SimpleInventorySale : WindowBase
{
	public SpriteText itemName_;
	public SpriteText itemDesc_;
	public SpriteText creditCount_;
	public SpriteText priceSingle_;
	public SpriteText priceSet_;
	public SpriteText information_;
	public UIButton buySingleButton_;
	public UIButton buySetButton_;
	private static readonly UnityEngine.Color fontColor_g = new UnityEngine.Color(1.0f, 0.905f, 0.678f, 1.0f);
	private string itemId_ = string.Empty;
	private SimpleInventoryItem inventoryItem_;
	private string shopSingleItemId_ = string.Empty;
	private string shopSetItemId_ = string.Empty;
	private bool bBusy_ = false;


	/// <summary>
	/// Sets the busy flag to bBlock and returns its previous value, so IsBusy(true) works as a
	/// test-and-set: the first caller gets false and proceeds, and later callers get true until the
	/// flag is cleared.
	/// </summary>
	public bool IsBusy(bool bBlock)
	{
		bool bCurrent = bBusy_;
		bBusy_ = bBlock;
		return bCurrent;
	}
	public override bool setup(WindowController.WindowParameter parameter)
	{
		Hashtable info = parameter.hash;
		inventoryItem_ = (SimpleInventoryItem)info["module"];
		itemId_ = inventoryItem_.ItemDesc.itemId;
		shopSingleItemId_ = inventoryItem_.ItemDesc.shopItemId;
		shopSetItemId_ = SimpleInventoryItem.shopSetItemIds_g[shopSingleItemId_];
		this.result_.hash = null;
		// Clears the busy flag so the first press in this window is accepted.
		IsBusy(false);
		refresh();
		// Tapping outside the window goes through the same path as the close button.
		this.setMaskCollisionCallback(onPushCloseButton);
		MessageTableAccessor ma = Singleton<MessageTableAccessor>.Instance;
		information_.Text = ma.getMessage("SYSTEM_MSG_SIMPLEINVENTORY_BACK");
		return true;
	}

	// Use this for initialization
	void Start()
	{
		// Anchors the infoLayout child to the window camera so it lands in its screen position.
		EZScreenPlacement ezscreen = transform.FindChild("infoLayout").GetComponent<EZScreenPlacement>();
		UnityEngine.Camera cam = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera;
		ezscreen.SetCamera(cam);
		ezscreen.PositionOnScreen();
	}



	private void refresh()
	{
		UserStatus us = Singleton<UserStatus>.Instance;
		int credit = us.getResourceValue(UserStatus.resourcesCreditKeyName_g);
		MessageTableAccessor ma = Singleton<MessageTableAccessor>.Instance;
		creditCount_.Text = string.Format(ma.getMessage("SHOP_MSG_CREDIT_COUNT"), credit);
		ItemsTableAccessor ita = Singleton<ItemsTableAccessor>.Instance;
		itemName_.Text = ita.getName(itemId_);
		itemDesc_.Text = ita.getDesc(itemId_);
		// Starts from defaults of "-" prices, white text and enabled buttons; the branches below
		// override these for each shop id that exists.
		priceSingle_.Text = "-";
		priceSet_.Text = "-";
		priceSingle_.Color = UnityEngine.Color.white;
		priceSet_.Color = UnityEngine.Color.white;
		buySingleButton_.spriteText.color = fontColor_g;
		buySetButton_.spriteText.color = fontColor_g;
		buySingleButton_.Text = string.Format(ma.getMessage("SHOP_MSG_BUY_SINGLE"), 1);
		buySetButton_.Text = string.Format(ma.getMessage("SHOP_MSG_BUY_SET"), 10);
		buySingleButton_.controlIsEnabled = true;
		buySetButton_.controlIsEnabled = true;
		ShopItemTableAccessor sita = Singleton<ShopItemTableAccessor>.Instance;
		if (string.Empty != shopSingleItemId_)
		{
			int price_s = sita.getCredit(shopSingleItemId_);
			// Too little credit, e.g. 50 owned against a price of 100, greys out and disables the
			// button and shows the price in red.
			if (credit < price_s)
			{
				buySingleButton_.spriteText.Color = UnityEngine.Color.gray;
				buySingleButton_.controlIsEnabled = false;
				priceSingle_.color = UnityEngine.Color.red;
			}
			// "{0:N0}" adds group separators and drops decimals, e.g. 1500 shows as "1,500" in a
			// culture using commas.
			priceSingle_.Text = string.Format("{0:N0}", price_s);
			ArrayList al_s = sita.getQuantities(shopSingleItemId_);
			// Table numbers come back boxed as double, so they are unboxed to double before the
			// int cast; only the first quantity entry is shown.
			buySingleButton_.Text = string.Format(ma.getMessage("SHOP_MSG_BUY_SINGLE"), (int)(double)al_s[0]);
		}
		else
		{
			// With no shop id this option cannot be bought, so it stays disabled and grey.
			buySingleButton_.controlIsEnabled = false;
			buySingleButton_.spriteText.Color = UnityEngine.Color.gray;
		}
		if (string.Empty != shopSetItemId_)
		{
			int price_set = sita.getCredit(shopSetItemId_);
			if (credit < price_set)
			{
				buySetButton_.spriteText.Color = UnityEngine.Color.gray;
				buySetButton_.controlIsEnabled = false;
				priceSet_.Color = UnityEngine.Color.red;
			}
			priceSet_.Text = string.Format("{0:N0}", price_set);
			ArrayList al_set = sita.getQuantities(shopSetItemId_);
			// The set label shows the first quantity minus one, e.g. a stored 11 displays as 10.
			buySetButton_.Text = string.Format(ma.getMessage("SHOP_MSG_BUY_SET"), (int)(double)al_set[0] - 1);
		}
		else
		{
			buySetButton_.controlIsEnabled = false;
			buySetButton_.spriteText.Color = UnityEngine.Color.gray;
		}
	}
	private void onPushCloseButton()
	{
		// The flag stays set on the success path, because closing must not be interrupted by other
		// presses.
		if (IsBusy(true))
		{
			return;
		}

		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		onClose();
	}

	private void onClose()
	{
		// Keeps the busy flag set while the close coroutine runs.
		IsBusy(true);
		StartCoroutine("close", 0.0f);
	}

	public void onPushBuySingle()
	{
		onPushBuy(shopSingleItemId_);
	}
	
	public void onPushBuySet()
	{
		onPushBuy(shopSetItemId_);
	}

	private void onPushBuy(string shopItemId)
	{
		if (IsBusy(true))
		{
			return;
		}

		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		UserStatus us = Singleton<UserStatus>.Instance;
		int owned = us.getResourceValue(UserStatus.resourcesCreditKeyName_g);
		ShopItemTableAccessor sita = Singleton<ShopItemTableAccessor>.Instance;
		int credit = sita.getCredit(shopItemId);
		// Balance after purchase, shown in the confirmation text; e.g. 300 owned and a price of
		// 100 gives 200.
		int remain = owned - credit;
		MessageTableAccessor ma = Singleton<MessageTableAccessor>.Instance;
		string message = string.Format(ma.getMessage("SHOP_MSG_USE_CREDIT"), sita.getName(shopItemId), owned, remain);
		Hashtable info = new Hashtable();
		info.Add("DirectMessage", message);
		ServiceLocator<WindowController>.Instance.createMessageWindow(
			MessageWindow.MessageWindowSize.s,
			MessageWindow.MessageWindowType.a,
			info,
			true,
			false,
			false,
			(result) =>
				{
					// Released as soon as the confirmation closes, whatever the answer, so a
					// cancel re-enables every button.
					IsBusy(false);
					if (result.id != WindowController.WindowResultId.ok)
					{
						return;
					}

					//購入処理
					UIManager.instance.blockInput = true; //他のボタンを押せないようにする
					// onBuy calls the given callback when it finishes; that callback restores
					// input and then closes this window.
					inventoryItem_.onBuy(
						shopItemId,
						() =>
							{
								UIManager.instance.blockInput = false; //元に戻す
								onClose();
							}
					);
				}
		);
	}

	public void onPushCharge()
	{
		if (IsBusy(true))
		{
			return;
		}
		
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		ServiceLocator<WindowController>.Instance.create(
			CreditChargeDialog.prefabName_g,
			CreditChargeDialog.prefabName_g,
			null,
			true,
			false,
			false,
			(result) =>
				{
					// The charge dialog may have changed the balance, so both this window and the
					// inventory item are redrawn.
					IsBusy(false);
					refresh();
					inventoryItem_.refresh();
				}
		);
	}
}
