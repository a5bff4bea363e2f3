/*
 * Base behaviour for one entry in a shop list. init stores the item and localizes the possession
 * and price titles. Subclasses then call setCost, which shows the costs in resource_g slots
 * ordered gold, food, wood, iron, credit, and checkResource, which disables both buy buttons when
 * resource_g reports the player cannot pay. setAttention picks the NEW or SALE badge,
 * updateResources writes a purchase response into the status view, and Update fades the sale image
 * each frame. The static isValidate_g flag is shared by every item and makes subclass click
 * handlers return early while it is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopItem : MonoBehaviour
{
    /// <summary>
    /// The values 0 and 1 reach attention_g.PlayAnim through GetHashCode, which for an enum gives
    /// the underlying value, so they serve as the badge animation indices.
    /// </summary>
    public enum ItemAttentionType {
        new_,

        sale,
    }

    public delegate void OnSelectedFunction(ShopItemObject itemObj);

    /// <summary>
    /// Shared by all items: ShopItemBuild sets it after a buy-to-build result and returns early
    /// from its clicks while it is true; init and a failed purchase clear it.
    /// </summary>
    public static bool isValidate_g = false;

    protected ShopItem.OnSelectedFunction onSelectedFunc_ = null;

    public GameObject popup_g = null;

    public GameObject popupButton_g = null;

    // アイテム名
    public GameObject popupNameButton_g = null;

    public AsyncLoadSprite itemIcon_g = null;

    public ShopResource resource_g = null;

    public UIButton buyButton_g = null;

    public UIButton buyButton2_g = null;

    // 所持数タイトル
    public SpriteText possessionTitle_ = null;

    // 価格タイトル
    public SpriteText priceTitle_ = null;

    // NEW,SALE
    public PackedSprite attention_g = null;

    // SALE画像
    public PackedSprite shopsale_g = null;

    // SALE背景
    public PackedSprite shopsaleBg_g = null;

    protected int no_ = -1;

    protected ShopItemObject itemObj_ = null;

    protected bool isBuy_ = false;

    protected int cost_ = -1;

    protected bool isRecommended_ = false;

    protected bool isBottomLine_ = false;

    private GameObject popupPrefabItem_ = null;

    // NEW,SALE状態
    protected bool isSale_ = false;

    public bool IsRecommended
    {
        get{ return isRecommended_; }
        set{ isRecommended_ = value; }
    }

    public ShopItem.OnSelectedFunction SelectedFunction
    {
        set{ onSelectedFunc_ = value; }
    }

    public virtual void init(int no, ShopItemObject itemObj, bool isBottomLine, bool isRecommended)
    {
        no_ = no;
        itemObj_ = itemObj;
        isBottomLine_ = isBottomLine;
        isRecommended_ = isRecommended;
        // Clearing the shared flag here means that initializing any item re-enables clicks on all
        // items.
        ShopItem.isValidate_g = false;

        // SALE状態を初期化
        isSale_ = false;

        MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;

        // The bool conversion is Unity's object check, so a missing or destroyed title is skipped.
        if ((bool)possessionTitle_) {
            possessionTitle_.Text = msgTable.getMessage("SYSTEM_MSG_NUMPOSSESIONS");
        }

        if ((bool)priceTitle_) {
            priceTitle_.Text = msgTable.getMessage("SP_MSG_SHOP_PRICE");
        }
    }

    public void deleteItem(bool deleteAll)
    {
        // A partial clear (deleteAll false) keeps recommended items, while deleteAll true destroys
        // every item.
        if (!deleteAll && this.IsRecommended) return;
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// Empty hook that receives the sale window's result; ShopItemBuild overrides it to send the
    /// purchase.
    /// </summary>
    protected virtual void saleWindowResult(WindowController.WindowResult winResult)
    {
    }

    public virtual void popup(bool visible)
    {
        this.popup_g.SetActiveRecursively(visible);
    }

    public void popupText(string text)
    {

    }

    /// <summary>
    /// Fills the resource_g slots from a cost table keyed by resource name, after sortResource
    /// applies the price and the order. A slot is marked affordable when the user's stored value is
    /// at least the cost. An empty table shows a single zero gold cost.
    /// </summary>
    protected void setCost(Hashtable hash, int price)
    {
        UserStatus userStatus = Singleton<UserStatus>.Instance;

        sortResource(hash, price);

        if( resourceList_.Count != 0 ){
            bool isAmountCheck;
            int i = 0;

            foreach( ResourceData data in resourceSort_ ){
                if (userStatus.getResourceValue(data.name) >= data.amount) {
                    isAmountCheck = true;
                }
                else {
                    isAmountCheck = false;
                }
                resource_g.setAmount(i, data.amount, isAmountCheck);
                resource_g.setIcon(i, data.name);
                resource_g.resourceEnabled(i, true);
                i++;
            }

            // Example: two cost entries fill slots 0 and 1, and then this loop disables slot 2,
            // because i runs up to hash.Count inclusive.
            for(; i <= hash.Count; i++){
                resource_g.resourceEnabled(i, false);
            }
        }
        else {
            resource_g.setAmount(0, 0, true);
            resource_g.setIcon(0, "gold");
            resource_g.resourceEnabled(0, true);
            resource_g.resourceEnabled(1, false);
        }
    }

    /// <summary>
    /// One cost line: resource name, amount and the order number from getResourceNo. A no of -1
    /// marks an entry that was not found.
    /// </summary>
    private struct ResourceData {
        public string name;
        public int amount;
        public int no;
    }

    /// <summary>
    /// Unsorted costs. resourceSort_ holds the same costs reordered by no. Both lists are rebuilt
    /// on every setCost call.
    /// </summary>
    private List<ResourceData> resourceList_ = new List<ResourceData>();

    private List<ResourceData> resourceSort_ = new List<ResourceData>();

    private void sortResource(Hashtable hash, int price)
    {
        resourceList_.Clear();
        resourceSort_.Clear();

        if( hash.Count != 0 ){
            foreach(string key in hash.Keys) {
                ResourceData resData;
                resData = new ResourceData();
                resData.name = key;
                resData.amount = (int)hash[key];

                // The gold entry takes price unless price is -1, in which case the table amount
                // stays. The credit entry always takes price.
                if ( key == UserStatus.resourcesGoldKeyName_g && price != -1) {
                    resData.amount = price;
                }
                else if ( key == UserStatus.resourcesCreditKeyName_g ) {
                    resData.amount = price;
                }

                resData.no = getResourceNo(key);

                resourceList_.Add(resData);
            }
        }

        // Picking numbers 0 to 4 in turn sorts the list: {"iron":50,"food":10} becomes food (1)
        // then iron (3). When two keys give the same number, only the first one found is kept.
        for(int i = 0; i < 5; i++){
            ResourceData data = getResourceFromList(i);

            if( data.no != -1 ){
                resourceSort_.Add(data);
            }
        }
    }

    private int getResourceNo(string key)
    {
        // Upper-casing makes the lookup case-insensitive, so "gold" and "Gold" both give 0.
        key = key.ToUpper();
        Hashtable resourceKey = new Hashtable {
            {"GOLD", 0},
            {"FOOD", 1},
            {"WOOD", 2},
            {"IRON", 3},
            {"CREDIT", 4}
        };

        int ret = (int)resourceKey[key];

        return ret;
    }

    /// <summary>
    /// Returns the first entry whose no matches. If none matches, it returns a default entry with
    /// no -1, which sortResource skips.
    /// </summary>
    private ResourceData getResourceFromList(int no)
    {
        foreach(ResourceData data in resourceList_){
            if( no == data.no ){
                return data;
            }
        }
        ResourceData ret = new ResourceData();
        ret.no = -1;
        return ret;
    }

    /// <summary>
    /// Each response value is a nested table, and its "amount" becomes the status value under the
    /// matching UserStatus key.
    /// </summary>
    protected void updateResources(Hashtable hash)
    {
        HashAccessor resources = new HashAccessor(hash);
        foreach( string key in hash.Keys ) {
            string localKey = string.Empty;
            switch( key ) {
                case "gold":
                    localKey = UserStatus.resourcesGoldKeyName_g;
                    break;
                
                case "wood":
                    localKey = UserStatus.resourcesWoodKeyName_g;
                    break;
                
                case "stone":
                    localKey = UserStatus.resourcesStoneKeyName_g;
                    break;
                
                case "iron":
                    localKey = UserStatus.resourcesIronKeyName_g;
                    break;
                
                case "food":
                    localKey = UserStatus.resourcesFoodKeyName_g;
                    break;
                
                case "credit":
                    localKey = UserStatus.resourcesCreditKeyName_g;
                    break;
            }
            
            HashAccessor resource = new HashAccessor(resources.getHash(key));
            int amount = resource.getInt("amount");
            StatusView.Status.setResourceValue(localKey, amount);
        }
    }

    /// <summary>
    /// Maps a short shop key such as "gold" or ":" to its SHOP_MSG_ id and returns the localized
    /// text.
    /// </summary>
    protected string getMessage(string key)
    {
        string msgKey = string.Empty;
        switch (key) {
        case "gold":
            msgKey = "SHOP_MSG_GOLD";
            break;

        case "iron":
            msgKey = "SHOP_MSG_IRON";
            break;

        case "food":
            msgKey = "SHOP_MSG_FOOD";
            break;

        case "wood":
            msgKey = "SHOP_MSG_WOOD";
            break;

        case "size":
            msgKey = "SHOP_MSG_SIZE";
            break;

        case "early":
            msgKey = "SHOP_MSG_EARLY";
            break;

        case "normal":
            msgKey = "SHOP_MSG_NORMAL";
            break;

        case "slow":
            msgKey = "SHOP_MSG_SLOW";
            break;

        case "ok":
            msgKey = "SHOP_MSG_OK";
            break;

        case "cancel":
            msgKey = "SHOP_MSG_CANCEL";
            break;

        case "desc":
            msgKey = "SHOP_MSG_DESC";
            break;

        case "levelUpType":
            msgKey = "SHOP_MSG_LEVELUPTYPE";
            break;

        case "yield":
            msgKey = "SHOP_MSG_YIELD";
            break;

        case "billing":
            msgKey = "SHOP_MSG_BILLING";
            break;

        case ":":
            msgKey = "SHOP_MSG_COLON";
            break;

        case "infinity":
            msgKey = "SHOP_MSG_INFINITY";
            break;
        }

        MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;

        return messageTable.getMessage(msgKey);
    }

    // 作るか作らないかのボタン制御
    protected void checkResource()
    {
        // isBuy_ is reset to true first, so any later check that turns buying off must run after
        // this call. This method only ever disables the buttons.
        isBuy_ = true;
        if (!resource_g.isResouces()) {
            buyButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            buyButton2_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            isBuy_ = false;
        }
        resource_g.updateColor();
    }

    // アイコン読み込み
    protected virtual void loadIcon(ShopItemTableAccessor shopTable, string shopItemId)
    {
        // When the shop table has no icon name, the icon of the first item id in the entry is
        // used. A null name only logs an error and loads nothing.
        if (null == itemIcon_g) {
            return;
        }

        string iconName = shopTable.getIconName(shopItemId);

        if (iconName == null || iconName == string.Empty) {
            ArrayList itemIdArr = shopTable.getItemIdsArray(shopItemId);
            if (null != itemIdArr && 0 < itemIdArr.Count) {
                string itemId = (string)itemIdArr[0];
                ItemsTableAccessor itemTable = Singleton<ItemsTableAccessor>.Instance;
                iconName = itemTable.getIconName(itemId);
            }
        }

        if (iconName == null) {
            Debug.LogError("error: icon name not found " + shopItemId);
            return;
        }

        itemIcon_g.load(AssetPathConverter.convertUnity3dUrl(iconName));
    }

    protected void setBottomLine()
    {
    }

    /// <summary>
    /// NEW takes priority over SALE, and with neither the badge object is hidden. Example: isNew
    /// and isSale both true play animation 0.
    /// </summary>
    protected void setAttention(bool isNew, bool isSale, bool IsInSaleState)
    {
        // new or saleを判断
        if (isNew) {
            attention_g.PlayAnim(ItemAttentionType.new_.GetHashCode());
        }
        else if (isSale) {
            attention_g.PlayAnim(ItemAttentionType.sale.GetHashCode());
        }
        else {
            attention_g.gameObject.active = false;
        }

        // シャショウ大処理
        if (shopsale_g != null
            && shopsaleBg_g != null
            && IsInSaleState) {
            // This runs after the first choice, so an item in sale state with both sale sprites
            // assigned ends on the SALE animation even when NEW was just played.
            attention_g.PlayAnim(ItemAttentionType.sale.GetHashCode());
        }
    }

    private void Update()
    {
        // Returns when the sale image is missing; otherwise shopsale_g is used.
        if(shopsale_g == null) return;

        if (Compatibility.isActive(shopsale_g.gameObject)) {
            // While the sale image is active, its alpha follows the mission manager's BringRate
            // every frame.
            Color alpha = new Color(1, 1, 1, PoliticMissionManager.Instance.BringRate);
            shopsale_g.renderer.material.color = alpha;
        }

    }
}
