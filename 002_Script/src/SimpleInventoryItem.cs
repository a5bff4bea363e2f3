/*
 * Drives one item's panel in the inventory dialog: its name, icon, owned count, price and the use,
 * buy and charge buttons. setupModule stores the Desc shared with the dialog's itemParams_, so
 * count changes here are what the dialog reports on close. updateStatus picks the button states
 * from the owned count and the user's credit, which getMyCredit reads from UserStatus. The use,
 * buy and charge handlers send actions through the owning dialog, which holds the busy flag and
 * the RPC calls, and then refresh every item through dialog_.updateItemsStatus.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ポーションを利用する画面
/// 概要：ユーザーが所持しているポーションをテーブルで表示し、利用する機能
/// 注意する点：ショップで購入するとき、ポーションで使用するとき双方　API実行中は
/// 　　　　   ボタンを操作や画面のクローズを禁止すること
/// </summary>
public class SimpleInventoryItem : MonoBehaviour
{
    private static readonly string salePrefabName_g = "SimpleInventorySale";
    private static readonly string prefabName_g = "SimpleInventoryDialog";
    public const int basePlaneWidth_g = 160;

    /// <summary>
    /// Per-item data merged from potion and shop responses; an empty shopItemId means the item has
    /// no shop offer.
    /// </summary>
    public class Desc
    {
        public string itemId;
        public int count;

        public string shopItemId;
        public Hashtable shopParam;

        public Desc()
        {
            itemId = string.Empty;
            count = 0;
            shopItemId = string.Empty;
            shopParam = new Hashtable();
        }

        /// <summary>
        /// Returns -1 when there is no offer, otherwise the credit price from the shop item table.
        /// </summary>
        public int Price
        {
            get
            {
                if ( string.Empty == this.shopItemId ) {
                    return -1;
                }

                ShopItemTableAccessor accessor = Singleton<ShopItemTableAccessor>.Instance;

                return accessor.getCredit( this.shopItemId );
            }
        }

        public string Name
        {
            get
            {
                if ( string.Empty == this.itemId ) {
                    return string.Empty;
                }

                ItemsTableAccessor accessor = Singleton<ItemsTableAccessor>.Instance;

                return accessor.getName( this.itemId );
            }
        }
    }

    public GameObject root_;
    public SpriteText price_;
    public SpriteText priceCount_;
    public SpriteText itemCount_;
    public SpriteText itemName_;
    public AsyncLoadSprite icon_;
    public UIButton useButton_;
    public UIButton buyButton_;
    public UIButton chargeButton_;

    public delegate void Callback();
    /// <summary>
    /// Ready callback from the dialog, invoked at the end of setupModule.
    /// </summary>
    private Callback callback_;

    private Desc desc_;
    private SimpleInventoryDialog dialog_;
    private bool canUse_;

    void Awake() {
    }

    /// <summary>
    /// Hides every button and the count label so setupModule starts from a known state.
    /// </summary>
    void setAllDisable()
    {
        this.useButton_.gameObject.active = false;
        this.buyButton_.gameObject.active = false;
        this.chargeButton_.gameObject.active = false;
        this.itemCount_.gameObject.active = false;
    }

    /// <summary>
    /// Re-evaluates the panel using the Desc count and the current credit.
    /// </summary>
    public bool updateStatus()
    {
        return updateStatus(desc_.count, getMyCredit());
    }

    /// <summary>
    /// Colour tags prefixed to the count and price texts: white for normal values, red for values
    /// that block an action.
    /// </summary>
    private static readonly string validColorTagName_g = "RGBA(1,1,1,1)";
    private static readonly string invalidColorTagName_g = "RGBA(1,0,0,1)";

    void OnDestroy()
    {
    }

    /// <summary>
    /// The use button is always shown; with fewer than 1 owned it is disabled and the count turns
    /// red, otherwise it is enabled only when the dialog allows use.
    /// </summary>
    private bool updateStatus(int itemCount, int zenyCount)
    {
        if ( 1 > itemCount ) {
            this.useButton_.gameObject.active = true;
            this.useButton_.controlIsEnabled = false;
            this.useButton_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
            itemCount_.Text = invalidColorTagName_g + itemCount.ToString();
        } else {
            this.useButton_.gameObject.active = true;
            this.useButton_.controlIsEnabled = canUse_;
            this.useButton_.SetControlState( ( canUse_ ) ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED );
            itemCount_.Text = validColorTagName_g + itemCount.ToString();
        }

        bool validZeny = true;

        // Without an offer the price reads "-" and the buy and charge buttons keep their current
        // state, which after setupModule is hidden.
        if ( ( 0 == this.desc_.shopParam.Count ) || ( string.Empty == this.desc_.shopItemId ) ) {
            priceCount_.Text = "-";
        } else {

            int amountNumber = desc_.Price;
            string tagName = validColorTagName_g;

            // A price of 0, or credit of 0 or below the price, shows the charge button instead of
            // buy; for example credit 50 against a price of 100 shows charge with a red price.
            if ( ( 0 == amountNumber ) || ( zenyCount < amountNumber) || (zenyCount == 0)) {
                //ポーションで代替可能(チャージボタンの上書き)
				validZeny = true;
                tagName = invalidColorTagName_g;
                this.buyButton_.gameObject.active = false;
                this.buyButton_.controlIsEnabled = false;
                this.buyButton_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
                this.chargeButton_.gameObject.active = true;
                this.chargeButton_.controlIsEnabled = true;
                this.chargeButton_.SetControlState( UIButton.CONTROL_STATE.NORMAL );
            } else {
                validZeny = true;
                this.chargeButton_.gameObject.active = false;
                this.chargeButton_.controlIsEnabled = false;
                this.chargeButton_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
                this.buyButton_.gameObject.active = true;
                this.buyButton_.controlIsEnabled = true;
                this.buyButton_.SetControlState( UIButton.CONTROL_STATE.NORMAL );
            }
            // N0 adds group separators with no decimals, so 1200 is shown as "1,200" under the
            // current culture.
            priceCount_.Text = tagName + string.Format("{0:N0}", amountNumber);
        }

        return validZeny;
    }

    /// <summary>
    /// Must run before any handler, since every handler uses desc_ and dialog_ set here; the
    /// callback is invoked synchronously at its end.
    /// </summary>
    public void setupModule( SimpleInventoryDialog dialog , Desc desc , bool canUse , Callback callback )
    {
        setAllDisable();

        this.desc_ = desc;
        this.dialog_ = dialog;
        this.canUse_ = canUse;

        ItemsTableAccessor accessor = Singleton<ItemsTableAccessor>.Instance;

        this.itemName_.Text = accessor.getName( desc.itemId );
        // 保有数
        int count = System.Math.Max(desc.count, 0);
        this.itemCount_.gameObject.active = true;
        MessageTableAccessor message  = Singleton<MessageTableAccessor>.Instance;
        price_.Text = message.getMessage("SYSTEM_MSG_COIN"); //ショップの値段の欄の所のテキストを決めたものに入れ替えます。

        //ボタンのどうするかを決める
        updateStatus(count, getMyCredit());

        // アイコン
        string iconName = accessor.getIconName( desc.itemId );
        icon_.load(AssetPathConverter.convertUnity3dUrl(iconName));
        // The icon starts loading while its object is inactive and is turned back on at the end of
        // setup.
        icon_.gameObject.active = false;

        // ボタンの制御が効いているかを一次保存
        bool prevUseValid = this.useButton_.controlIsEnabled;
        bool prevBuyValid = this.buyButton_.controlIsEnabled;
        bool prevChargeValid = this.chargeButton_.controlIsEnabled;

        // ボタンの制御を外す
        this.useButton_.controlIsEnabled = false;
        this.buyButton_.controlIsEnabled = false;
        this.chargeButton_.controlIsEnabled = false;
        if ( !canUse_ ) {
            prevUseValid = false;
        }

        // ボタンの制御を元に戻す
        this.useButton_.controlIsEnabled = prevUseValid;
        this.buyButton_.controlIsEnabled = prevBuyValid;
        this.chargeButton_.controlIsEnabled = prevChargeValid;

        this.icon_.gameObject.active = true;
        callback.Invoke();
    }

    /// <summary>
    /// clearItem
    /// </summary>
    public void clear()
    {
    }

    private static Dictionary<string , int> big = null;

    /// <summary>
    /// Reads the amount of the user's credit resource from UserStatus.
    /// </summary>
    private int getMyCredit()
    {
        UserStatus status = Singleton<UserStatus>.Instance;

        return status.getResource( UserStatus.resourcesCreditKeyName_g ).amount_;
    }

    /// <summary>
    /// Item IDs that count as potions, each mapped to the sound effect key played on use;
    /// membership chooses the potion path in onPushUse.
    /// </summary>
    private static readonly Dictionary<string , string> potionItemIds_g= new Dictionary<string, string>
    {
        { "item07_0010001" , "se093" },
        { "item07_0010002" , "se094" },
        { "item07_0010003" , "se093" },
        { "item07_0010004" , "se094" },
        { "item07_0010005" , "se093" },
        { "item07_0010006" , "se094" },
        { "item07_0010007" , "se093" },
        { "item07_0010008" , "se094" },
    };

    /// <summary>
    /// Sends the use through the dialog; after the server confirms, the shared count drops by one
    /// and this panel refreshes.
    /// </summary>
    private void onUsePotion()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay( potionItemIds_g[ desc_.itemId ] );

        dialog_.onUsePotion( desc_.itemId , delegate( Hashtable result )
        {
            desc_.count--;
            updateStatus();
        } );
    }

    /// <summary>
    /// The dialog invokes the delegate synchronously before closing, so the count is decremented
    /// right away with no server round trip.
    /// </summary>
    private void onUseItem()
    {
        updateStatus(desc_.count, getMyCredit());

        dialog_.onUseItem( desc_.itemId , delegate( Hashtable result )
        {
            desc_.count--;
            updateStatus();
        } );
    }

    /// <summary>
    /// Potions are refused with a message when the point they restore is already at 999 or more;
    /// plain items go straight to onUseItem.
    /// </summary>
    public void onPushUse()
    {
        if ( potionItemIds_g.ContainsKey( desc_.itemId ) ) {
            UserStatus userStatus = Singleton<UserStatus>.Instance;

            int missionActionPoint = 0;
            int battleActionPoint = 0;
            int politicActionPoint = 0;
            MessageTableAccessor message  = Singleton<MessageTableAccessor>.Instance;
            string errorString = message.getMessage ("SYSTEM_MSG_SIMPLEINVENTORY_POINT_MAX"); 

            switch( desc_.itemId ){
                case "item07_0010001":
                case "item07_0010002":
                    missionActionPoint = userStatus.getActionPointValue( UserStatus.missionActionPointkeyName_g );

                    if( 999 <= missionActionPoint ){
                        ServiceLocator<WindowController>.Instance.createMessageWindowCS( errorString , true , false , false , null );
                        return;
                    }
                    break;
                case "item07_0010003":
                case "item07_0010004":
                    battleActionPoint = userStatus.getActionPointValue( UserStatus.battleActionPointkeyName_g );
                    
                    if( 999 <= battleActionPoint ){
                        ServiceLocator<WindowController>.Instance.createMessageWindowCS( errorString , true , false , false , null );
                        return;
                    }
                    break;
                case "item07_0010005":
                case "item07_0010006":
                    politicActionPoint = userStatus.getActionPointValue( UserStatus.politicActionPointkeyName_g );
                    if( 999 <= politicActionPoint ){
                        ServiceLocator<WindowController>.Instance.createMessageWindowCS( errorString , true , false , false , null );
                        return;
                    }
                    break;
                // This pair is refused only when all three points are at 999 or more; mission 999
                // with battle 500 still allows use.
                case "item07_0010007":
                case "item07_0010008":
                    missionActionPoint = userStatus.getActionPointValue( UserStatus.missionActionPointkeyName_g );
                    battleActionPoint = userStatus.getActionPointValue( UserStatus.battleActionPointkeyName_g );
                    politicActionPoint = userStatus.getActionPointValue( UserStatus.politicActionPointkeyName_g );
                    if( 999 <= missionActionPoint && 
                        999 <= battleActionPoint && 
                        999 <= politicActionPoint ){
                        ServiceLocator<WindowController>.Instance.createMessageWindowCS( errorString , true , false , false , null );
                        return;
                    }
                    break;
            }
            ServiceLocator<SoundPlayer>.Instance.sePlay( potionItemIds_g[ desc_.itemId ] );
            onUsePotion();
        } else {
            ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
            onUseItem();
        }
    }

    public static readonly  Dictionary<string , string> shopSetItemIds_g = new Dictionary<string, string>
    {
          { "shop0700005" , "shop0700001" }
        , { "shop0700006" , "shop0700002" }
        , { "shop0700007" , "shop0700003" }
        , { "shop0700008" , "shop0700004" }
        , { "shop0700011" , "shop0700009" }
        , { "shop0700012" , "shop0700010" }
        , { "shop0080004" , "shop0080001" }
        , { "shop0080005" , "shop0080002" }
        , { "shop0080006" , "shop0080003" }
        , { "shop0700013" , "shop0700014" }
        , { "shop0700015" , "shop0700016" }
        , { "shop0700017" , "shop0700018" }
        , { "shop0700019" , string.Empty }
    };

    /// <summary>
    /// Claims the dialog's busy flag and opens the sale window with this panel as "module"; the
    /// flag is released and all items refresh when that window closes.
    /// </summary>
    public void onPushBuy()
    {
        if ( dialog_.IsBusy( true ) ) {
            return;
        }

        ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );

        Hashtable param = new Hashtable();
        param.Add( "module" , this );

        ServiceLocator<WindowController>.Instance.create( salePrefabName_g , salePrefabName_g , param , true , false , false , delegate( WindowController.WindowResult result)
        {
            dialog_.IsBusy(false);

            dialog_.updateItemsStatus();
        } );
    }

    /// <summary>
    /// Finds this item's entry in res["result"] and returns its amount truncated to int, or 0 when
    /// the entry is missing or negative; {itemId: 3.0} gives 3.
    /// </summary>
    private int getBuyCount( Hashtable result )
    {
        int amount = 0;
        
        Hashtable hash = ( Hashtable )result[ "result" ];
        foreach ( DictionaryEntry pair in hash ) {
            string itemId = ( string )pair.Key;
            if ( desc_.itemId != itemId ) {
                continue;
            }

            amount = ( int )( double )pair.Value;
            break;
        }

        // ふざけたデータの時は０個返す
        return System.Math.Max( amount , 0 );
    }

    /// <summary>
    /// 購入指示(内部携帯)
    /// </summary>
    /// <param name="shopItemId">購入の指示を行う商品ID</param>
    /// <param name="callback">購入指示後の反応を求めるデリゲート</param>
    public void onBuy( string shopItemId , Callback callback )
    {
        //RPC化 ユーザ情報を更新する
        //  変更前にデリゲートを呼び出す
        dialog_.onBuyItem( shopItemId , delegate( Hashtable res )
        {
            callback.Invoke();

            //  リスポンスが無い＝通信念に対する変更を行わない
            if ( null == res ) {
                return;
            }

            //後処理 個数を更新して終了
            desc_.count = getBuyCount( res );
            if ( res.ContainsKey( "resources" ) ) {
                Hashtable resources = ( Hashtable )res[ "resources" ];
                UserStatus status = Singleton<UserStatus>.Instance;
                status.updateResources( resources );
            }
            refresh();
        } );
    }

    /// <summary>
    /// Opens the credit charge dialog and refreshes all items when it closes, so new credit can
    /// switch panels from charge to buy.
    /// </summary>
    public void onPushCharge()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );

        ServiceLocator<WindowController>.Instance.create( CreditChargeDialog.prefabName_g , CreditChargeDialog.prefabName_g, null , true , false , false , delegate( WindowController.WindowResult result )
        {
            refresh();
        } );
    }
    
    public void refresh(){
        dialog_.updateItemsStatus();
    }

    /// <summary>
    /// Returns the same Desc instance the dialog holds, not a copy.
    /// </summary>
    public Desc ItemDesc
    {
        get
        {
            return this.desc_;
        }
    }
}
