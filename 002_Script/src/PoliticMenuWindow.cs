/*
 * Runs the pop-up menu shown over a building on the political map. setup registers a tap on the
 * mask to close the menu and caches the building icon pop-up and the sound player. Init must
 * follow, because it stores the map camera and the building that every handler uses. Init places
 * the window near the building's screen position, clamped to the screen. It shows, hides and
 * shifts buttons by building category and enables them from the building's production and level-up
 * state. Button handlers check costs and record the choice in select_, or close the menu and
 * switch the map state machine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoliticMenuWindow : WindowBase
{
    /// <summary>
    /// Pixel offsets for the Low layout and for any other layout; Init copies one set into the
    /// fields below. The right and top limits are negative because calibration adds them to the
    /// screen width and height.
    /// </summary>
    const int IconOffsetLow_g = 54;
    const int IconOffsetMid_g = 62;
    const int LimitLeftLow_g = 218;
    const int LimitLeftMid_g = 250;
    const int LimitRightLow_g = -218;
    const int LimitRightMid_g = -250;
    const int LimitTopLow_g = -132;
    const int LimitTopMid_g = -154;
    const int LimitBottomLow_g = 36;
    const int LimitBottomMid_g = 36;

    public enum MenuSelect : int
    {
        None = 0,
        LevelUp,
        CoinAction,
        Inventory,
        StartProduce,
        close,
    }
    /// <summary>
    /// Last choice made in the menu; handlers set it, and both close methods set it to close.
    /// </summary>
    public MenuSelect select_ = MenuSelect.None;

    public UIButton coinAction_;
    public UIButton inventory_;
    public UIButton levelUp_;
    public UIButton travel_;
    public UIButton waterTrade_;
    public UIButton stop_;
    public Transform startProduce_;

    int iconOffset_;            // アイコンオフセット.
    int limitLeft_;             // 指定位置の左.
    int limitRight_;            // 指定位置の右.
    int limitTop_;              // 指定位置の上.
    int limitBottom_;           // 指定位置の下.
    public SpriteText font_;

    PoliticButton buttonParent;
    PoliticMapCamera mapCamera_ = null;
    UIButton produceing_;

    PopUpBuildingIcon popup;        // 建物アイコンのポップアップ

    PoliticBuilding building_ = null;

    System.Collections.ArrayList productList_;

    SoundPlayer soundPlayer_ = null;

    public Vector2 windowOffset_ = ( Vector2 ) new Vector3( 0.0f, 0.0f, 0.0f );
    private string buildingId_ = null;

    public override bool setup(WindowController.WindowParameter winParam)
    {
        // マスク時コールバックを登録する.
        setMaskCollisionCallback(CloseWindow);
        // The pop-up found here is hidden by Init when the menu opens.
        popup = UnityEngine.Object.FindObjectOfType(typeof(PopUpBuildingIcon)) as PopUpBuildingIcon;
        soundPlayer_ = ServiceLocator<SoundPlayer>.Instance;

        return true;
    }

    // -----------------------------------------------------------------
    // メニュー内ボタン
    // -----------------------------------------------------------------

    public void CloseWindow()
    {
        result_.id = WindowController.WindowResultId.close;
        select_ = MenuSelect.close;
        // Re-enables the map swipe that Init turned off; mapCamera_ is set only by Init, so this
        // relies on Init having run.
        mapCamera_.CanSwipe = true;
        StartCoroutine( "close", 0f );
    }

      public void CloseWindowOk()
    {
        // Unregisters the mask callback first, so a later tap on the mask cannot call CloseWindow
        // and replace the ok result with close.
        setMaskCollisionCallback(null);
        result_.id = WindowController.WindowResultId.ok;
        select_ = MenuSelect.close;
        mapCamera_.CanSwipe = true;
        StartCoroutine( "close", 0f );
    }

    public void travelButtonDisable()
    {
        // Only an active travel button is disabled; Init shows it for castles only.
        if ( travel_.gameObject.active )
        {
            travel_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
        }
    }

    public void Init( PoliticMap map, PoliticBuilding building )
    {
        float menuZ = transform.position.z;
        mapCamera_ = map.mapCamera_;
        Camera baseCamera = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera;
        UnityEngine.Camera mapViewCamera = ( ( MonoBehaviour ) mapCamera_ ).camera;
        //  消去.
        popup.awayPopUp();

        // Swiping stays off while the menu is open; both close methods turn it back on.
        mapCamera_.CanSwipe = false;

        // The building is projected with the map camera, and the result is turned back into world
        // space with the window camera, so the menu lands over the building on screen.
        Vector3 screenPos = mapViewCamera.WorldToScreenPoint( ( ( MonoBehaviour ) building ).transform.position );
        screenPos.x += windowOffset_.x;
        screenPos.y += windowOffset_.y;
        if ( ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low ) {
            iconOffset_ = IconOffsetLow_g;
            limitLeft_ = LimitLeftLow_g;
            limitRight_ = LimitRightLow_g;
            limitTop_ = LimitTopLow_g;
            limitBottom_ = LimitBottomLow_g;
        }
        else {
            iconOffset_ = IconOffsetMid_g;
            limitLeft_ = LimitLeftMid_g;
            limitRight_ = LimitRightMid_g;
            limitTop_ = LimitTopMid_g;
            limitBottom_ = LimitBottomMid_g;
        }
        Vector3 deltaY = Vector3.zero;
        deltaY.y = iconOffset_;
        // Moves the anchor down by iconOffset_ pixels, for example 54 in the Low layout, before
        // clamping.
        screenPos -= deltaY;
        screenPos = calibration( screenPos );
        Vector3 windowPos = baseCamera.ScreenToWorldPoint( screenPos );
        // Keeps the menu's own depth instead of the depth that comes from the screen conversion.
        windowPos.z = menuZ;
        transform.position = windowPos;
        building_ = building;

        // Traders and castles shift the three shared buttons left by iconOffset_ to make room for
        // the trade or travel button; the shift is applied to the buttons' current local
        // positions.
        if ( building.CategoryType == BuildingCategory.trader )
        {
            // 交易型.
            coinAction_.transform.localPosition += Vector3.left * iconOffset_;
            levelUp_.transform.localPosition += Vector3.left * iconOffset_;
            startProduce_.localPosition += Vector3.left * iconOffset_;

            travel_.gameObject.active = false;
            waterTrade_.gameObject.active = true;
            stop_.gameObject.active = false;
        }
        else if ( building.CategoryType == BuildingCategory.castle )
        {
            coinAction_.transform.localPosition += Vector3.left * iconOffset_;
            levelUp_.transform.localPosition += Vector3.left * iconOffset_;
            startProduce_.localPosition += Vector3.left * iconOffset_;
            travel_.gameObject.active = true;
            waterTrade_.gameObject.active = false;
            stop_.gameObject.active = false;
        }
        else
        {
            // 非交易.
            travel_.gameObject.active = false;
            waterTrade_.gameObject.active = false;
            // The stop button appears only for factories that do not produce automatically, and
            // the other buttons then shift right to make room.
            if ( building.IsAutoProduce || building.CategoryType != BuildingCategory.factory ) {
                stop_.gameObject.active = false;
            } else {
                stop_.gameObject.active = true;
                coinAction_.transform.localPosition += Vector3.right * iconOffset_;
                levelUp_.transform.localPosition += Vector3.right * iconOffset_;
                startProduce_.localPosition += Vector3.right * iconOffset_;
            }
        }

        // Coin action can be used only while a production is running with time left.
        if ( building.IsProducing && building.ProductRemainingTime > 0.0f )
        {
            // 進行中.
            coinAction_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }
        else
        {
            // 進行中じゃない.
            coinAction_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }

        PoliticMessageTableAccessor message = Singleton<PoliticMessageTableAccessor>.Instance;
        // Level-up is enabled or disabled from CanLevelUp alone; the cost check happens when the
        // button is pressed.
        if ( building.CanLevelUp ) {
            levelUp_.SetControlState( UIButton.CONTROL_STATE.NORMAL );

            string costs = message.getMessage( "POLITIC_MSG_LEVELUP_COST" );
            System.Collections.Generic.Dictionary<string, int> costlist = building.getLevelUpCosts();
            foreach ( System.Collections.Generic.KeyValuePair<string, int> pair in costlist ) {
                costs += message.getMessage( PoliticCostEmptyMsg.costResource[ pair.Key ] );
                costs += pair.Value.ToString();
            }
        } else {
            levelUp_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
        }

        // 開始ボタンの画像を正しいものにする.
        string startProduceImageName = map.BuildingTable.getStartProduceImageName( building.BuildingTypeId );
        // Shows each child button whose name matches the image name from the building table and
        // hides the rest; if produceing_ is still null after the loop, it falls back to the first
        // child.
        foreach ( UIButton child in startProduce_.GetComponentsInChildren<UIButton>() ) {
            if ( ( child.name ) == startProduceImageName ) {
                produceing_ = child;
                child.gameObject.active = true;
            } else {
                child.gameObject.active = false;
            }
        }
        if ( null == produceing_ ) {
            produceing_ = startProduce_.GetChild( 0 ).GetComponent<UIButton>();
        }
        produceing_.gameObject.active = true;

        // Cleared first, so startProduce does nothing unless this branch finds at least one
        // product.
        productList_ = null;
        // 他所領で生産ボタンを表示させる必要が無い場合は無効にしておく.
        if ( true == building.needStartProduceButton() ) {
            productList_ = Singleton<BuildingsTableAccessor>.Instance.getProducts( building.buildingParameter.buildingTypeId_ );
            // With no products the start button is disabled; in this branch the stop button is
            // disabled either way.
            if ( ( null == productList_ ) || ( productList_.Count < 1 ) ) {
                produceing_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
                stop_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
            }
            else {
                //1個以上あるので開始可能.
                produceing_.SetControlState( UIButton.CONTROL_STATE.NORMAL );
                stop_.SetControlState( UIButton.CONTROL_STATE.DISABLED );

                // 商品一覧がある場合、1個目のコストを見て材料が何か確認する
                string costs = message.getMessage( "POLITIC_MSG_PRODUCE_COST" );
                // Costs are listed when there is a single product; with several, a select prompt
                // is appended instead.
                if ( productList_.Count == 1 ) {
                    System.Collections.Generic.Dictionary<string, int> costlist = building.getProductCosts( productList_[ 0 ].ToString() );
                    foreach ( System.Collections.Generic.KeyValuePair<string, int> pair in costlist ) {
                        costs += message.getMessage( PoliticCostEmptyMsg.costResource[ pair.Key ] );
                        costs += pair.Value.ToString();
                    }
                } else {
                    costs += message.getMessage( "POLITIC_MSG_PRODUCE_SELECT" );
                }
            }
        } else {
            // 自領の場合、生産中のみストップボタンを表示する
            produceing_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
            // When no start button is needed, stop can be used only while production time remains.
            if ( building.ProductRemainingTime <= 0.0f ) {   // 残り生産時間が無い場合は非表示.
                stop_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
            } else {
                stop_.SetControlState( UIButton.CONTROL_STATE.NORMAL );
            }
        }
    }

    // -----------------------------------------------------------------
    // インベントリ表示
    // -----------------------------------------------------------------

    /// <summary>
    ///  所領用のインベントリ.
    /// </summary>
    /// <param name="callback"></param>
    public static void openInventryPP( SimpleInventory.CallbackVoid callback ) {
        // Creates a new GameObject to host the inventory; setup receives a fixed list of item ids
        // and a title from the message table.
        SimpleInventory si = new GameObject().AddComponent<SimpleInventory>();
        List<string> itemids = new List<string>(){
            "item07_0010005",
            "item07_0010006",
            "item07_0010007",
            "item07_0010008",
        };
        PoliticMessageTableAccessor table = Singleton<PoliticMessageTableAccessor>.Instance;
        si.setup( table.getMessage( "SYSTEM_MSG_SIMPLEINVENTORY_POLITIC_TITLE" ), itemids, callback );
    }

    /// <summary>
    ///  戦陣用のインベントリ.
    /// </summary>
    /// <param name="callback"></param>
    public static void openInventryBP( SimpleInventory.CallbackVoid callback ) {
        SimpleInventory si = new GameObject().AddComponent<SimpleInventory>();
        // Works like openInventryPP but uses the battle title; the two lists share their last two
        // item ids.
        List<string> itemids = new List<string>(){
            "item07_0010003",
            "item07_0010004",
            "item07_0010007",
            "item07_0010008",
        };
        PoliticMessageTableAccessor table = Singleton<PoliticMessageTableAccessor>.Instance;
        si.setup( table.getMessage( "SYSTEM_MSG_SIMPLEINVENTORY_BATTLE_TITLE" ), itemids, callback );
    }

    public void levelUp()
    {
        soundPlayer_.sePlay("se011");
        // Action points are checked before materials. A shortage opens the cost-empty window for
        // the resource "pp", and this menu closes when that window returns.
        if (!building_.IsSufficeActionPoints)
        {
            PoliticCostEmptyMsg.costEmptyWindowFromResourceName("pp", PoliticCostEmptyMsg.ErrorType.LevelUp, delegate(WindowController.WindowResult result) { CloseWindow(); });
            return;
        }
        string errorResoruce = string.Empty;
        //  不足品のチェック.
        errorResoruce = building_.emptyLevelUpCosts;
        // A non-empty string names the missing resource and is shown the same way; an empty string
        // means all costs are met.
        if ( errorResoruce.Length != 0 )
        {
            PoliticCostEmptyMsg.costEmptyWindowFromResourceName(errorResoruce, PoliticCostEmptyMsg.ErrorType.LevelUp, delegate(WindowController.WindowResult result) { CloseWindow(); });
            return;
        }
        // The menu stays open after a successful check; only select_ records the choice.
        select_ = MenuSelect.LevelUp;
    }

    public void toInventory()
    {
        select_ = MenuSelect.Inventory;
    }

    public void startProduce()
    {
        // Does nothing, not even play the sound, when Init found no products.
        if ( ( null == productList_ ) ||
             ( productList_.Count < 1 ) ) {
            return;
        }

        soundPlayer_.sePlay( "se011" );
        if ( !building_.IsSufficeActionPoints ) {
            PoliticCostEmptyMsg.costEmptyWindowFromResourceName("pp", PoliticCostEmptyMsg.ErrorType.Product, delegate(WindowController.WindowResult result) { CloseWindow(); });
            return;
        }
        string errorResoruce = string.Empty;
        //  不足品のチェック.
        errorResoruce = building_.emptyProductCosts( productList_[ 0 ].ToString() );
        if ( errorResoruce.Length != 0 ) {
            PoliticCostEmptyMsg.costEmptyWindowFromResourceName(errorResoruce, PoliticCostEmptyMsg.ErrorType.Product, delegate(WindowController.WindowResult result) { CloseWindow(); });
            return;
        }
        select_ = MenuSelect.StartProduce;

        PoliticMap map = PoliticMap.Instance;
        // Reads the produce type from the map's selected building rather than from building_; when
        // the type is not single, the WindowController flag InstantNotFadeOff is set.
        if ( map.BuildingTable.getProduceType( map.Operator.SelectBuilding.buildingParameter.buildingTypeId_ ) != BuildingsTableAccessor.ProduceType.single ) {
            ServiceLocator<WindowController>.Instance.InstantNotFadeOff = true;
        }
    }

    public void toTravelMenu()
    {
        soundPlayer_.sePlay("se011");
        // The menu closes before the state machine switches to the errantry entry mode.
        CloseWindow();
        PoliticMap map = PoliticMap.Instance;
        map.FSMUpdater.changeMode( PoliticFSMUpdater.Mode.ErrantryEntry );
    }

    public void toWaterTradeMenu()
    {
        // Returns silently, with no sound and without closing, when the on/off table disables
        // "map2".
        if (!Singleton<OnOffTableAccessor>.Instance.checkEnable("map2", true))
        {
            return;
        }

        soundPlayer_.sePlay("se011");
        CloseWindow();
        PoliticMap map = PoliticMap.Instance;
        map.FSMUpdater.changeMode( PoliticFSMUpdater.Mode.WaterTradeEntry );   
    }

    public void toCancelTask()
    {
        soundPlayer_.sePlay("se011");
        Debug.Log( "call cancel task." );
        building_.cancelTask();
        CloseWindow();
    }

    UnityEngine.Vector3 calibration( UnityEngine.Vector3 screenPos )
    {
        //  左端判定.
        float leftp = ( float )limitLeft_ * ServiceLocator<Configs>.Instance.ScreenBias;
        if ( screenPos.x < leftp ) {
            screenPos.x = leftp;
        }
        //  右端判定.
        float rightp = ( ( float )ServiceLocator<Configs>.Instance.ScreenWidth + limitRight_ ) * ServiceLocator<Configs>.Instance.ScreenBias;
        if ( screenPos.x > rightp ) {
            screenPos.x = rightp;
        }

        //  下端チェック.
        float bottomp = ( float )limitBottom_ * ServiceLocator<Configs>.Instance.ScreenBias;
        if ( screenPos.y < bottomp ) {
            screenPos.y = bottomp;
        }
        //  上端判定.
        float topp = ( ( float )ServiceLocator<Configs>.Instance.ScreenHeight + limitTop_ ) * ServiceLocator<Configs>.Instance.ScreenBias;
        if ( screenPos.y > topp ) {
            screenPos.y = topp;
        }
        return screenPos;
    }

    /// <summary>
    /// 時短瞬間ウィンドウを開く.
    /// </summary>
    public void openTimeCrunchInstantWindow() {
        soundPlayer_.sePlay( "se005" );

        // Passes the menu's building under the time-crunch window's key.
        System.Collections.Hashtable winParam =
            new System.Collections.Hashtable {
                { PoliticTimeCrunchWindow.buildingKey_g,
                  building_
                }
            };
        ServiceLocator<WindowController>.Instance.create( "TimeClipInstantWindow",
                                                          "crunch",
                                                          winParam,
                                                          true,
                                                          false,
                                                          false,
                                                          delegate( WindowController.WindowResult result )
                                                          {
                                                              // Whatever the time-crunch window returns, this menu
                                                              // closes with an ok result.
                                                              CloseWindowOk();
                                                          } );
    }
}
