/*
 * Shows a row of items for a caller-supplied list of item IDs, lets the user use potions or plain
 * items or buy shop offers, and reports the outcome back in result_.hash when it closes. setup
 * fetches the user's potion counts, then the shop items for each category of the requested IDs,
 * and merges both into itemParams_ as one Desc per item ID. When every category has answered,
 * setupModule spawns one SimpleInventoryItem per known ID and hands each the same Desc instance,
 * so counts the items change are what getItemList later reports. The bBusy_ flag, set through
 * IsBusy, keeps item actions and closing from overlapping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SimpleInventoryDialog : WindowBase
{
    public SpriteText title_;
    public SpriteText information_;
    public BoxCollider boxCollider_;

    /// <summary>
    /// 複数呼び出し防止BUSYアラート
    /// </summary>
    private bool bBusy_ = false;

    /// <summary>
    /// Keyed by item ID; potion responses fill count and shop responses fill shopItemId and
    /// shopParam on the same entry.
    /// </summary>
    private Dictionary<string, SimpleInventoryItem.Desc> itemParams_ = new Dictionary<string, SimpleInventoryItem.Desc>();
    /// <summary>
    /// Spawned item views in display order, used for status refreshes and cleared on destroy.
    /// </summary>
    private List<SimpleInventoryItem> inventoryItemList_ = new List<SimpleInventoryItem>();

    /// <summary>
    /// ビジー中かどうかを設定する
    /// </summary>
    /// <param name="bBlock">設定したいビジー状態</param>
    /// <returns>直前のビジー状態</returns>
    public bool IsBusy(bool bBlock)
    {
        bool bTmp = bBusy_;

        // ビジー状態をアップデート
        bBusy_ = bBlock;

        return bTmp;
    }

    public override bool setup(WindowController.WindowParameter parameter)
    {
        Hashtable hash = parameter.hash;
        string title = (string)hash[ "title" ];

        // Stays null until setupModule runs, so a close before loading finishes adds no "list"
        // entry in onClose.
        result_.hash = null;

        title_.Text = title;
        // The collider stays enabled while loading and is turned off by the trigger in setupModule
        // once every item has reported ready.
        boxCollider_.enabled = true;

        Transform bgTape = transform.FindChild("bgTape");
        if (bgTape != null) {
            SimpleSprite sprite = bgTape.GetComponent<SimpleSprite>();

            // Sizes the background to 1.5 times the configured screen size in both directions.
            sprite.SetSize( ServiceLocator<Configs>.Instance.ScreenWidth * 1.5f , ServiceLocator<Configs>.Instance.ScreenHeight * 1.5f );
        }

        IsBusy(false);

        MessageTableAccessor message = Singleton<MessageTableAccessor>.Instance;
        information_.Text = message.getMessage("SYSTEM_MSG_SIMPLEINVENTORY_BACK");

        // A non-empty list limits what is shown; an empty list lets every potion through the
        // filter, but processShopItems then finds no categories and closes.
        List<string> itemIds = ( List<string> )hash[ "itemIds" ];
        bool canUse = ( bool )hash[ "canUse" ];

        processPotions( itemIds , canUse , delegate( List<string> items , bool canuse )
        {
            setupModule( items, canuse );
        } );

        return true;
    }

    private void Start()
    {
        // Pins the info layout to the window camera so its screen placement is computed against
        // that camera.
        EZScreenPlacement placement = transform.FindChild("infoLayout").GetComponent<EZScreenPlacement>();
        Camera camera = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera;
        placement.SetCamera( camera );
        placement.PositionOnScreen();
    }

    /// <summary>
    /// Builds the "list" result as item ID to owned count, with counts boxed as double.
    /// </summary>
    private Hashtable getItemList()
    {
        Hashtable itemList = new Hashtable();

        foreach ( KeyValuePair<string , SimpleInventoryItem.Desc > pair in itemParams_ ) {
            itemList.Add( pair.Key , ( double )pair.Value.count );
        }

        return itemList;
    }

    private void setAllDisable()
    {
    }

    private void Update()
    {
        // Resized every frame so the collider matches the current screen resolution.
        boxCollider_.size = new Vector3(Screen.currentResolution.width, Screen.currentResolution.height, 1);
    }

    private void OnDestroy()
    {
        foreach ( SimpleInventoryItem item in inventoryItemList_ ) {
            item.clear();
        }

        inventoryItemList_.Clear();

        // Forces a collection right after the item views are cleared.
        System.GC.Collect();
    }

    private delegate void Callback( List<string> items , bool canUse );

    /// <summary>
    /// Queues getPotions on the reliable RPC queue; its response is merged into itemParams_ and
    /// then the shop items for the same IDs are requested.
    /// </summary>
    private void processPotions( List<string> itemIds , bool canUse , Callback callback )
    {
        ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender )
        {
            WebApiClient client = ( WebApiClient )sender;

            client.getPotions( delegate( object result )
            {
                potionsFiltering( ( Hashtable ) result , itemIds );

                processShopItems( itemIds , canUse , callback );
            } );
        } );
    }

    /// <summary>
    /// Takes each potion ID in the response, maps it to its item ID and records its "amount" as the
    /// owned count, skipping IDs outside a non-empty itemIds list.
    /// </summary>
    private void potionsFiltering( Hashtable table , List<string> itemIds )
    {
        Hashtable potions = ( Hashtable )table[ "potions" ];
        PotionTableAccessor accessor = Singleton<PotionTableAccessor>.Instance;
        foreach ( DictionaryEntry pair in potions ) {
            string potionId = ( string )pair.Key;
            string itemId = accessor.getItemId( potionId );

            if ( ( 0 < itemIds.Count ) && ( itemIds.IndexOf( itemId ) < 0 ) ) {
                continue;
            }

            Hashtable potion = ( Hashtable )pair.Value;

            // The amount arrives as a double and is truncated to int.
            addPositonItem( itemId , ( int ) ( double ) potion[ "amount" ] );
        }
    }

    /// <summary>
    /// A later potion entry for the same item ID only replaces the count and keeps any shop data
    /// already attached.
    /// </summary>
    private void addPositonItem( string itemId , int count )
    {
        if ( itemParams_.ContainsKey( itemId ) ) {
            itemParams_[ itemId ].count = count;

            return;
        }

        SimpleInventoryItem.Desc desc = new SimpleInventoryItem.Desc();
        desc.itemId = itemId;
        desc.count = count;

        itemParams_.Add( itemId , desc );
    }

    /// <summary>
    /// Requests the shop items once per distinct category among itemIds, so three IDs in two
    /// categories cause two requests.
    /// </summary>
    private void processShopItems( List<string> itemIds , bool canUse , Callback callback )
    {
        ItemsTableAccessor accessor = Singleton<ItemsTableAccessor>.Instance;
        HashSet<string> categories = new HashSet<string>();

        foreach ( string itemId in itemIds ) {
            categories.Add( accessor.getCategory( itemId ) );
        }

        if ( 0 == categories.Count ) {
            StartCoroutine( "close" , 0.0f );
            return;
        }

        // The trigger is built with the category count and the setupModule action; each
        // getShopItems response increments its Reference.
        CounterTrigger trigger = new CounterTrigger(categories.Count , () =>
        {
            setupModule( itemIds , canUse );
        });
        foreach ( string category in categories ) {
            // Copied into a local so each queued delegate keeps its own category.
            string temp = category;
            ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender )
            {
                WebApiClient client = ( WebApiClient ) sender;
                client.getShopItems( temp , delegate( object result )
                {
                    shopItemFiltering( ( Hashtable ) result , itemIds );

                    trigger.Reference++;
                } );
            } );
        }
    }

    /// <summary>
    /// Keeps only shop items whose first target item ID is requested and whose first quantity is
    /// exactly 1; an offer of 10 units is skipped.
    /// </summary>
    private void shopItemFiltering( Hashtable table , List<string> itemIds )
    {
        Hashtable shopItems = ( Hashtable )table[ "shopItems" ];
        ShopItemTableAccessor accessor = Singleton<ShopItemTableAccessor>.Instance;
        foreach ( DictionaryEntry shopPair in shopItems ) {
            string shopItemId = ( string ) shopPair.Key;
            ArrayList targetItemIds = accessor.getItemIdsArray( shopItemId );
            string itemId = ( string ) targetItemIds[ 0 ];
            ArrayList quantities = accessor.getQuantities( shopItemId );
            int quantity = ( int ) ( double ) quantities[ 0 ];

            if ( ( 0 < itemIds.Count ) && ( itemIds.IndexOf( itemId ) < 0 ) ) {
                continue;
            }

            if( 1 != quantity ){
                continue;
            }

            addShopItem(itemId , shopItemId , ( Hashtable ) shopItems[ shopItemId ] );
        }
    }

    /// <summary>
    /// Attaches the offer to an existing entry without touching its count, or adds an entry whose
    /// count stays at the Desc default of 0.
    /// </summary>
    private void addShopItem( string itemId , string shopItemId , Hashtable param )
    {
        if ( itemParams_.ContainsKey( itemId ) ) {
            itemParams_[ itemId ].shopItemId = shopItemId;
            itemParams_[ itemId ].shopParam = param;

            return;
        }

        SimpleInventoryItem.Desc desc = new SimpleInventoryItem.Desc();
        desc.itemId = itemId;
        desc.shopItemId = shopItemId;
        desc.shopParam = param;

        itemParams_.Add( itemId , desc );
    }

    private static readonly string itemPrefabName_g = "SimpleInventoryItem";

    /// <summary>
    /// Lays items out in a centred row: with 3 known items, add = 2 × 160 × -0.5 = -160, giving x
    /// offsets -160, 0 and 160.
    /// </summary>
    private void setupModule( List<string> items , bool canUse )
    {
        title_.gameObject.active = true;

        // Counts only the IDs present in itemParams_, because IDs with neither a potion nor an
        // offer get no view.
        int needItemPlaneNum = 0;
        foreach ( string itemId in items ) {
            if ( !itemParams_.ContainsKey( itemId ) )
            {
                continue;
            }

            ++needItemPlaneNum;
        }

        float add = ( needItemPlaneNum - 1 ) * SimpleInventoryItem.basePlaneWidth_g * -0.5f;
        Vector3 offset = Vector3.zero;
        offset.y = 30;
        offset.z = -1.0f;
        offset.x = add;

        // Each item invokes its ready callback once from its setupModule; the action then drops
        // the collider and routes mask taps to onPushCloseButton.
        CounterTrigger trigger = new CounterTrigger(needItemPlaneNum , () =>
        {
            boxCollider_.enabled = false;
            setMaskCollisionCallback( onPushCloseButton );
        });

        foreach ( string itemId in items ) {
            if ( !itemParams_.ContainsKey( itemId ) )
            {
                continue;
            }

            GameObject obj = Instantiate(SceneResources.load<GameObject>(itemPrefabName_g) ) as GameObject;
            SimpleInventoryItem item = obj.GetComponent<SimpleInventoryItem>();

            item.gameObject.transform.parent = this.gameObject.transform;
            item.gameObject.transform.localPosition = offset;

            Vector3 pos = item.chargeButton_.transform.localPosition;
            // Sets the charge button's local x to the negative of the item's offset, undoing the
            // per-item shift for that button.
            pos.x = -offset.x;
            item.chargeButton_.transform.localPosition = pos;
            
            item.setupModule(this , itemParams_[itemId] , canUse , delegate
            {
                trigger.Reference++;
            } );

            offset.x += SimpleInventoryItem.basePlaneWidth_g;

            inventoryItemList_.Add( item );
        }

        // Default result for a plain close: no item used. Using an item replaces this hash.
        Hashtable hash = new Hashtable();
        hash.Add( "itemId" , "none");
        hash.Add( "isUse" , false );
        result_.hash = hash;
    }

    /// <summary>
    /// Appends the current counts when a result exists and marks the dialog busy before starting
    /// the close coroutine.
    /// </summary>
    private void onClose()
    {
        if ( result_.hash != null ) {
            result_.hash.Add( "list" , getItemList() );
        }

        IsBusy( true );

        StartCoroutine( "close" , 0.0f );
    }

    void onPushCloseButton()
    {
        // A second close tap, or a close while an action holds the busy flag, is ignored.
        if ( IsBusy( true ) ) {
            return;
        }

        onClose();
    }

    /// <summary>
    /// Turns each key under res["result"] into its reward item ID with that entry's "point" value;
    /// a key missing from the map makes the Dictionary indexer throw KeyNotFoundException.
    /// </summary>
    public static Hashtable convertRewardByUsePotionsAPIResult( Hashtable res )
    {
        Hashtable reward = new Hashtable();

        Hashtable result = ( Hashtable )res[ "result" ];
        Dictionary<string , string > resourceKeyNameMap = new Dictionary<string, string>{
              { "politicPoint" , "item11_0000704" }
            , { "missionPoint" , "item11_0000705" }
            , { "battlePoint"  , "item11_0000706" }
        };
        foreach ( DictionaryEntry pair in result ) {
            string particularResourceKey = ( string )pair.Key;
            Hashtable amount = ( Hashtable )pair.Value;

            reward.Add( resourceKeyNameMap[ particularResourceKey ] , ( double )amount[ "point" ] );
        }

        return reward;
    }

    public delegate void OperationResult( Hashtable result );

    /// <summary>
    /// Claims the busy flag, resolves the item's potion ID, and asks the server to use one; the
    /// success handler applies the rewards, notifies the item view, records the use and closes the
    /// dialog.
    /// </summary>
    public void onUsePotion( string itemId , OperationResult onOpResult )
    {
        if ( IsBusy( true ) ) {
            return;
        }
        boxCollider_.enabled = true;
        ItemsTableAccessor items = Singleton<ItemsTableAccessor>.Instance;
        string potionId = items.getParameterId( itemId );

        ServiceLocator<RpcQueue>.Instance.predicable( delegate( object sender )
        {
            WebApiClient client = ( WebApiClient )sender;
            client.usePotion( potionId , 1 , delegate( object result )
            {
                RewardProcessor.processAll( convertRewardByUsePotionsAPIResult( ( Hashtable ) result ) , null );

                onOpResult.Invoke( ( Hashtable ) result );

                result_.hash = new Hashtable();
                result_.hash.Add( "itemId" , itemId );
                result_.hash.Add( "isUse" , true );

                boxCollider_.enabled = false;
                // The busy flag is released here, and onClose sets it again just before the close
                // coroutine starts.
                IsBusy(false);
                onClose();

            } );
        } );
    }

    /// <summary>
    /// Uses a non-potion item without a server call: the item's callback runs synchronously with
    /// null, then the use is recorded and the dialog closes.
    /// </summary>
    public void onUseItem( string itemId , OperationResult onOpResult )
    {
        if ( IsBusy( true ) ) {
            return;
        }
        boxCollider_.enabled = true;

        onOpResult.Invoke( null );

        result_.hash = new Hashtable();
        result_.hash.Add( "itemId" , itemId );
        result_.hash.Add( "isUse" , true );

        onClose();
    }

    /// <summary>
    /// Buy指示(整形)
    /// </summary>
    /// <param name="shopItemId">購入を指示する商品ID</param>
    /// <param name="onOpResult">購入結果等を受け取るデリゲート</param>
    public void onBuyItem( string shopItemId , OperationResult onOpResult )
    {
        // The store table is read when the purchase is queued, not when the RPC runs.
        string storeTable = ServiceLocator<PoliticShopSaleManager>.Instance.UsingStoreTable;
        ServiceLocator<RpcQueue>.Instance.predicable( delegate( object sender )
        {
            WebApiClient client = ( WebApiClient )sender;
            client.buyShopItem( shopItemId , 0 , 1 , storeTable , delegate( object result )
            {
                onOpResult.Invoke( ( Hashtable ) result );
            } );
        } );
    }

    /// <summary>
    /// Re-evaluates every item view, e.g. after credit changes from a purchase or a charge.
    /// </summary>
    public void updateItemsStatus()
    {
        foreach ( SimpleInventoryItem item in inventoryItemList_ ) {
            item.updateStatus();
        }
    }
}
