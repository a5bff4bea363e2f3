/*
 * Detail popup for a support item in the shop, opened by the item row with ItemObj and Exec in its
 * argument table. setup places the back button for the current layout, fills the optional title
 * labels and calls disp. disp shows the item's name, brief and icon and picks which button is
 * visible. The window ends through buy, back or the credit dialog, and each path sets result_.id
 * before closing so the opener's callback can act on it.
 */
using System.Collections;
using UnityEngine;

public class ShopItemSupportDetailWindow : WindowBase
{
    public new const int itemMax_g = 999;
    public SpriteText desc_g;
    public SpriteText name_g;
    public Transform price_g;
    public AsyncLoadSprite itemIcon_g;
    public UIButton buyButton_g;
    public UIButton creditButton_g;
    public GameObject resourcePrefab_;
    
    private Hashtable argvHash_;
    private ShopItemObject itemObj_;
    /// <summary>
    /// Exec flag from the opener: true keeps the buy button, false keeps the credit button.
    /// </summary>
    private bool isExec_;
    public SpriteText descTitle_;
    public SpriteText priceTitle_;

    public override bool setup(WindowController.WindowParameter winParam)
    {
        this.argvHash_ = (winParam.hash as Hashtable);
        this.resourcePrefab_ = SceneResources.load<GameObject>("ShopItemResource");
        this.itemObj_ = (ShopItemObject)this.argvHash_["ItemObj"];
        this.isExec_ = (bool)this.argvHash_["Exec"];
        GameObject backButtonObject = GlobalButton.CreateBackButton(base.transform, this, "onClose");
        UIButton button = GlobalButton.GetButton(backButtonObject);
        // The Low layout uses a smaller offset for the back button; the scale is the same in both
        // cases.
        if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
        {
            button.transform.localPosition = new Vector3(312f, 100f, -1f);
            button.transform.localScale = new Vector3(0.95f, 0.95f, 1f);
        }
        else
        {
            button.transform.localPosition = new Vector3(390f, 136f, -1f);
            button.transform.localScale = new Vector3(0.95f, 0.95f, 1f);
        }
        MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
        // The title labels are optional. An unassigned field makes Unity's bool test false, and
        // that label is skipped.
        if (this.descTitle_)
        {
            this.descTitle_.Text = messageTable.getMessage("SP_MSG_SHOP_DESC");
        }
        if (this.priceTitle_)
        {
            this.priceTitle_.Text = messageTable.getMessage("SP_MSG_SHOP_PRICE");
        }
        this.disp();
        return true;
    }

    private void disp()
    {
        ShopItemTableAccessor shopItemTable = Singleton<ShopItemTableAccessor>.Instance;
        this.name_g.Text = shopItemTable.getName(this.itemObj_.ShopItemId);
        this.desc_g.Text = shopItemTable.getBrief(this.itemObj_.ShopItemId);
        string iconName = shopItemTable.getIconName(this.itemObj_.ShopItemId);
        // An empty or missing shop icon falls back to the icon of the first bundled item.
        if (iconName == null || iconName == string.Empty)
        {
            ArrayList itemIdsArray = shopItemTable.getItemIdsArray(this.itemObj_.ShopItemId);
            if (itemIdsArray != null && itemIdsArray.Count > 0)
            {
                string itemId = (string)itemIdsArray[0];
                iconName = Singleton<ItemsTableAccessor>.Instance.getIconName(itemId);
            }
        }
        // Without an icon, disp returns before the price and button toggles, so neither button is
        // hidden.
        if (iconName == null)
        {
            Debug.LogError("error: icon name not found " + this.itemObj_.ShopItemId);
            return;
        }
        this.loadIcon(iconName);
        // Whenever an icon is found, the price block is hidden.
        this.price_g.gameObject.SetActiveRecursively(false);
        if (!this.isExec_)
        {
            this.buyButton_g.gameObject.SetActiveRecursively(false);
            return;
        }
        this.creditButton_g.gameObject.SetActiveRecursively(false);
    }
    
    private void onClose()
    {
        this.result_.id = WindowController.WindowResultId.close;
        this.Close();
    }

    /// <summary>
    /// Starts the coroutine named close with a zero argument; callers set result_.id first.
    /// </summary>
    private void Close()
    {
        base.StartCoroutine("close", 0f);
    }

    /// <summary>
    /// The argument is the icon name already resolved in disp and is loaded as given.
    /// </summary>
    private void loadIcon(string itemId)
    {
        string iconName = itemId;
        if (iconName == null)
        {
            Debug.LogError("error: icon name not found " + itemId);
            return;
        }
        this.itemIcon_g.load(AssetPathConverter.convertUnity3dUrl(iconName));
    }

    private void onBuyButtonClicked()
    {
        // The item row maps this buy result back to its own buy handler.
        this.result_.id = WindowController.WindowResultId.buy;
        this.Close();
    }

    private void onCreditButtonClicked()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        WindowController windowController = ServiceLocator<WindowController>.Instance;
        string prefabName = CreditChargeDialog.prefabName_g;
        string reopenType = CreditChargeDialog.prefabName_g;
        Hashtable argv = null;
        bool registReopen = true;
        bool playOpenSE = false;
        bool userLock = false;
        // Whatever the charge dialog returns, this window closes with a close result.
        WindowController.WindowResultCallback pResultCB = delegate(WindowController.WindowResult result)
        {
            this.onClose();
        };
        windowController.create(prefabName, reopenType, argv, registReopen, playOpenSE, userLock, pResultCB);
    }
}
