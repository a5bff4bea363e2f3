/*
 * Drives the lottery menu screen. init links the parent onikuji, copies character counts from the
 * worker, and registers the menu camera with UIManager. It then sets up each open menu item with
 * callbackMenuSelect as its click handler and hides the children of closed ones. A click checks
 * that type's on/off switch, hides the menu texts, records the type in select_ and hands it to the
 * parent. getLotPriceText relies on select_ and on onikujiWork.Type_, which the menu item sets
 * just before calling back. update refreshes soul counts of open menus only.
 */
using UnityEngine;

public class onikujiMaster : MonoBehaviour {
    [System.Serializable]
    public class onikujiMenu {
        public onikujiMenuItem item_;
        public onikujiWork.OnikujiType type_;
        public bool openFlag_;
        public SpriteText soulLimitText_;
        public string mouseOverName_;
    };

    public onikujiMenu[] menus_;
    public BattleFixedString bushouNum_g;
    public BattleFixedString bushouMax_g;
    public Camera menuCamera_g;
    public SpriteText soul_limit_message_g;
    public SpriteText soul_limit_normal_g;
    public GameObject itemB_Soul_g;
    public GameObject itemB_Num_g;

    //ガチャ
    onikuji onikuji_;

    /// <summary>
    /// -1 means not registered; otherwise it holds the index the camera was given in UIManager's
    /// camera list.
    /// </summary>
    int uiCameraRegistIndex_ = -1;

    public void updateBushouNum() {
        bushouMax_g.changeStr( Singleton<UserStatus>.Instance.MaxCharacterCount.ToString() );
        bushouNum_g.changeStr( Singleton<UserStatus>.Instance.NowCharacterCount.ToString() );
    }

    public void registUICamera() {
        // 登録済み
        if( 0 <= uiCameraRegistIndex_ ) { return; }

        // The index is read as the list length before AddCamera, so it matches the camera's slot
        // only when AddCamera appends at the end.
        uiCameraRegistIndex_ = UIManager.instance.uiCameras.Length;
        UIManager.instance.AddCamera( menuCamera_g, -1, 10000f, UIManager.instance.uiCameras.Length );
    }
    public void unregistUICamera() {
        // すでに登録されていない
        if( 0 > uiCameraRegistIndex_ ) { return; }
        UIManager.instance.RemoveCamera( uiCameraRegistIndex_ );
        uiCameraRegistIndex_ = -1;
    }

    void Start() {
    }

    //初期化
    public void init( onikuji parent, onikujiWork worker ) {
        onikuji_ = parent;

        bushouMax_g.changeStr( worker.bushouMax_g.ToString() );
        bushouNum_g.changeStr( worker.bushouNum_g.ToString() );
        onikuji.AdjustEffCountNum( transform.FindChild( "Onikuji_01/boosterButton" ).gameObject );

        // The counts are written first and then hidden; they keep these values until shown again.
        bushouMax_g.gameObject.SetActiveRecursively( false );
        bushouNum_g.gameObject.SetActiveRecursively( false );

        // Static state read by every onikujiMenuItem: the camera feeds their hit test, and menu
        // mode lets their Update react to clicks.
        onikujiWork.ActiveCamera_ = menuCamera_g;
        onikujiWork.Mode_ = onikujiWork.OnikujiMode.menu;



        registUICamera();

        // 魂制限
        int limit = Singleton<DefinesTableAccessor>.Instance.getSoulLimit();

		for( int i = 0; i < menus_.Length; ++i ) {
			// Closed menus never get init, so their item stays inert in Update; here only its
			// children are hidden.
			if( !menus_[i].openFlag_ ) {
				var childTransform = menus_[i].item_.transform;
				int childCount = childTransform.childCount;
				for( int j = 0; j < childCount; j++ ) {
					childTransform.GetChild( j ).gameObject.SetActiveRecursively( false );
				}
			}
			else {
				menus_[i].item_.init( menus_[i].type_, menus_[i].mouseOverName_, menus_[i].openFlag_, worker, callbackMenuSelect );
				if( menus_[i].openFlag_ ) {
					menus_[i].soulLimitText_.Text = "/" + limit.ToString();
				}
			}
		}
        soul_limit_message_g.Text = string.Format( Singleton<MessageTableAccessor>.Instance.getMessage( "ONIKUJI_MSG_SOUL_LIMIT_MESSAGE" ), limit );
        // Moved out of view; its text is copied to the parent's soulLimitMessage_ instead.
        soul_limit_message_g.transform.localPosition = new Vector3( 0, 10000, 0 );
        onikuji_.soulLimitMessage_.Text = soul_limit_message_g.Text;

        soul_limit_normal_g.Text = " / " + limit.ToString();
        // Hidden until a menu is chosen in callbackMenuSelect.
        soul_limit_normal_g.gameObject.SetActiveRecursively( false );

    }

    //更新
    public void update() {
        //全部更新
        for( int i = 0; i < menus_.Length; ++i ) {
            if( menus_[i].openFlag_ ) {
                menus_[i].item_.update();
            }
        }
    }

    //種類選択した時のコールバック
    void callbackMenuSelect( onikujiWork.OnikujiType type ) {
        // Each colour type needs its on/off entry enabled; when it is off, the click is ignored
        // with no state change. Types not listed skip the check.
        switch( type ) {
        case onikujiWork.OnikujiType.purple:
            if( Singleton<OnOffTableAccessor>.Instance.checkEnable( "Onikuji_V", true ) == false ) { return; }
            break;
        case onikujiWork.OnikujiType.red:
            if( Singleton<OnOffTableAccessor>.Instance.checkEnable( "Onikuji_R", true ) == false ) { return; }
            break;
        case onikujiWork.OnikujiType.green:
            if( Singleton<OnOffTableAccessor>.Instance.checkEnable( "Onikuji_G", true ) == false ) { return; }
            break;
        case onikujiWork.OnikujiType.blue:
            if( Singleton<OnOffTableAccessor>.Instance.checkEnable( "Onikuji_B", true ) == false ) { return; }
            break;
        case onikujiWork.OnikujiType.yellow:
            if( Singleton<OnOffTableAccessor>.Instance.checkEnable( "Onikuji_Y", true ) == false ) { return; }
            break;
        case onikujiWork.OnikujiType.black:
            if( Singleton<OnOffTableAccessor>.Instance.checkEnable( "Onikuji_D", true ) == false ) { return; }
            break;
        case onikujiWork.OnikujiType.white:
            if( Singleton<OnOffTableAccessor>.Instance.checkEnable( "Onikuji_W", true ) == false ) { return; }
            break;
        default: break;
        }

        setMenuText( false );
        soul_limit_normal_g.gameObject.SetActiveRecursively( true );
        Vector3 trans = soul_limit_normal_g.transform.localPosition;
        // Uses the shared onikujiSlave.MenuOffsetX, so each selection adds its current value (230
        // unless changed) to x.
        trans.x += onikujiSlave.MenuOffsetX;
        soul_limit_normal_g.transform.localPosition = trans;

        // Kept for getLotPriceText, where red becomes key "ONIKUJI_MSG_SOUL_RED" after
        // upper-casing.
        select_ = type.ToString();
        onikuji_.onMenuSelect( type );
    }
    //ガチャ詳細に入ったので、一時的にテキストを非表示にする
    public void setMenuText( bool visible ) {
        // false hides every per-menu limit text and both limit messages and shows the parent's
        // notesBase_; true reverses all of this.
        for( int i = 0; i < menus_.Length; ++i ) {
            menus_[i].soulLimitText_.gameObject.SetActiveRecursively( visible );
        }
        soul_limit_message_g.gameObject.SetActiveRecursively( visible );
        onikuji_.soulLimitMessage_.gameObject.SetActiveRecursively( visible );
        onikuji_.notesBase_.SetActiveRecursively( !visible );
    }

    /// <summary>
    /// Empty until the first selection, so a price text asked for before one looks up key
    /// "ONIKUJI_MSG_SOUL_".
    /// </summary>
    string select_ = "";
    public string getLotPriceText( int num ) {
        string message_data = "ONIKUJI_MSG_SOUL_" + select_.ToUpper();
        // The current type is cast by numeric value, so the lot name is the OnikujiLot member
        // sharing that value.
        string lotName = ( ( onikujiWork.OnikujiLot )onikujiWork.Type_ ).ToString();
        // Unit cost times num, e.g. cost 30 and num 10 give "300" followed by the type's message
        // text.
        int cost = Singleton<LotteryTableAccessor>.Instance.getCost( lotName ) * num;
        return cost.ToString() + Singleton<MessageTableAccessor>.Instance.getMessage( message_data );
    }

    //boosterガチャを始める
    public void gotoBooster() {
        // If the booster switch is off, the call does nothing; otherwise it plays a sound, stops
        // the BGM, marks the booster shortcut and streams in the "boosterPack" scene.
        if( false == Singleton<OnOffTableAccessor>.Instance.checkEnable( "bponikuji", true ) ) { return; }
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        ServiceLocator<SoundPlayer>.Instance.bgmStopWWW( 1 );
        ServiceLocator<LauncherManager>.Instance.SetShortCut( LauncherManager.ShortCut.booster );

        string sceneName = "boosterPack";
        ServiceLocator<StreamingSceneChanger>.Instance.process(sceneName, 0.25f, null);
    }
}
