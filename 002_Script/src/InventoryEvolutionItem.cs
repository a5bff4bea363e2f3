/*
 * Draws one building entry in the evolution window. init registers four per-type initializers and
 * fills in name, description, popup, cancel button, grade, level, experience gauge and icon.
 * initItem then hides every variant sub-object and runs the initializer for the requested type,
 * giving a list, source, destination or cancel layout. The select, cancel and execute buttons only
 * forward itemObj_ to the callbacks the owner assigned.
 */
using UnityEngine;
using System.Collections.Generic;

//------------------------------------------
//!< 建物を進化するためのウィンドウ
public class InventoryEvolutionItem : InventoryItem {
    /// <summary>
    /// The order here must match the registration order in init, because initItem uses the value's
    /// integer as the index into initTable_: normal 0, src 1, dst 2, cancel 3.
    /// </summary>
    public enum InventoryEvolutionItemType {
        normal,     //!< 通常リスト
        src,        //!< 進化元
        dst,        //!< 進化先
        cancel,     //!< 取り消し
    }

    //!< 初期化アイテム データ構造
    private List<InitEvolutionItem> initTable_ = new List<InitEvolutionItem>();

    //!< 通常リスト　アイテム
    public GameObject commonItem;

    //!< 進化リスト　アイテム
    public GameObject listItem;

    //!< 進化元　アイテム
    public GameObject srcItem;

    //!< 進化先　アイテム
    public GameObject dstItem;

    //!< 進化取消　アイテム
    public GameObject cancelItem;
    
    //!< 一覧リスト　ボタンの親
    public GameObject listItemButtonParent_g;
    
    //!< 取消　ボタン
    public UIButton cancelItemButton_g;

    //!< 進化先一覧　ボタン
    public UIButton dstItemButton_g;

    //!< リスト　選択エリア
    public UIButton listItemButton_g;

    //!< 一覧リスト　ボタン2
    public UIButton listItemButton2_g;

    //!< 背景
    public PackedSprite base_g;

    //!< アイコン
    public AsyncLoadSprite icon_g;

    //!< 取消説明
    public PackedSprite cancelDesc_g;

    //!< グレード
    public SpriteText grade_g;

    //!< レベル
    public SpriteText level_g;

    //!< マクシマムレベル
    public SpriteText levelMax_g;

    //!< 経験値ゲージ
    public ExpObject expObj_g;

    /// 一覧リストオブジェクト
    private InventoryEvolutionList evolutionList_;

    /// ポップアップ
    private InventoryItemPopup itemPopup_;

    /// カテゴリポインタ
    private BuildingCategory category_;

    /// 戻るボタン
    private GameObject  rejectButtonLayout_;
    
    //-------------------------------------------------------
    //!< 選択状態時のコールバック
    public EvolutionItemCallback OnSelectCallback_ { get; set; }
    /// <summary>
    /// The single callback signature shared by the select, cancel and execute events.
    /// </summary>
    public delegate void EvolutionItemCallback( InventoryItemObject obj );

    //-------------------------------------------------------
    //!< 取消状態時のコールバック
    public EvolutionItemCallback OnCancelCallback_ { get; set; }

    //-------------------------------------------------------
    //!< 実行状態時のコールバック
    public EvolutionItemCallback OnExecuteCallback_ { get; set; }

    //-------------------------------------------------------
    //!< 初期化　デリゲート
    public delegate void InitEvolutionItem();

    //-------------------------------------------------------
    //!< 初期化
    //!< @param  obj              データベース上の各アイテムのパラメータ
    //!< @param  no               何番目に表示されるか
    //!< @param  isBottomLine     一番下の行はtrue
    public override void init( InventoryItemObject obj, int no, bool isBottomLine )
    {
        // 初期化アイテムの登録
        initTable_.Add( new InitEvolutionItem(initListItem));
        // Calling init again appends four more entries, but initItem only ever reaches indexes 0
        // to 3.
        initTable_.Add( new InitEvolutionItem(initSrcItem));
        initTable_.Add( new InitEvolutionItem(initDstItem));
        initTable_.Add( new InitEvolutionItem(initCancelItem));

        // This runs before the popup, grade, level, exp and icon steps, which all read itemObj_.
        base.init( obj, no, isBottomLine );
        
        BuildingsTableAccessor accessor = Singleton<BuildingsTableAccessor>.Instance;
        itemName_g.Text = accessor.getName(obj.BuildingTypeId);
        desc_g.Text = accessor.getDesc(obj.BuildingTypeId);

        // ポップアップ作成
        createPopup();
        popup( true );

        // 取消ボタンを無レイアウト化して座標をセットする
        rejectButtonLayout_ = GlobalButton.CreateNonLayoutRejectButton(cancelItem.transform, this, "onCancel");
        // The generated reject button replaces whatever was assigned to cancelItemButton_g in the
        // inspector.
        cancelItemButton_g = rejectButtonLayout_.GetComponent<UIButton>();
        cancelItemButton_g.Anchor = SpriteRoot.ANCHOR_METHOD.UPPER_RIGHT;
        Vector3 camera1Pos = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera.transform.localPosition;
        Vector3 camera2Pos = Camera.main.transform.localPosition;
        // The button is placed at the window camera's offset from the main camera, at z -1. For
        // example, a window camera at (100, 50) and a main camera at (0, 0) give (100, 50, -1).
        cancelItemButton_g.transform.localPosition = 
            new Vector3( camera1Pos.x - camera2Pos.x , camera1Pos.y - camera2Pos.y , -1.0f );
            
        // レイアウトによって位置を調整
        if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
            // A further nudge depends on the layout: (4, -3) for the Low layout and (7, -4)
            // otherwise.
            cancelItemButton_g.transform.localPosition += new Vector3(4f, -3f, 0f);
        } else {
            cancelItemButton_g.transform.localPosition += new Vector3(7f, -4f, 0f);
        }
        
        // 一番下の行の場合は壁紙の下段を明るく表示する
        if( isBottomLine ) {
            setBottomLine();
        }

        // グレード描画
        grade();
        
        // レベル描画
        level();
        
        // 経験値ゲージ描画
        exp();

        // アイコン表示
        loadIcon( obj.BuildingTypeId );
    }

    //-------------------------------------------------------
    //!< 初期化
    //!< @param  itemType  該当アイテムの表示種類
    //!< @param  list      進化一覧リスト
    public void initItem(InventoryEvolutionItemType itemType, InventoryEvolutionList list)
    {
        evolutionList_ = list;
        
        enableItemAll( false );
        // For example, the cancel type has value 3 and runs initCancelItem. Every variant is
        // hidden first, so only the chosen one shows.
        initTable_[ itemType.GetHashCode() ](); // 種類に応じた初期化メソッドを叩く
    }
    
    //-------------------------------------------------------
    //!< (初期化 一覧リスト)
    private void initListItem()
    {
        enableItem( listItem, true );
        enableItem( listItemButton2_g.gameObject, true );
        // Once the list reports IsReady, the selection buttons under the list item are hidden
        // again.
        if( true == evolutionList_.IsReady ) {
            listItemButtonParent_g.SetActiveRecursively( false );
            listItemButton2_g.gameObject.SetActiveRecursively( false );
        }
    }

    //-------------------------------------------------------
    //!< (初期化 進化元)
    private void initSrcItem()
    {
        enableItem( srcItem, true );
    }
    
    //-------------------------------------------------------
    //!< (初期化 進化先)
    private void initDstItem()
    {
        // 説明文非表示
        desc_g.gameObject.active = false;
        
        enableItem( dstItem, true );
    }
    
    //-------------------------------------------------------
    //!< (初期化 取消)
    private void initCancelItem()
    {
        // commonItem以下をまとめて消す
        commonItem.SetActiveRecursively( false );

        // commonItemにアタッチされたスクリプトも動作を完全停止させるために
        // SetActiveRecursivlyの下に置く
        base_g.gameObject.SetActiveRecursively( false );
        // The popup created in init is hidden along with the rest of the row's visuals.
        popup( false );
        
        // アイコンを消す
        icon_g.gameObject.active = false;
        
        enableItem( cancelItem, true );

        // The cancel description animation is chosen by list size: 3 entries play animation 2.
        cancelDesc_g.PlayAnim( evolutionList_.Count - 1 );                        // 取消説明
    }

    //-------------------------------------------------------
    //!< 能動的に有効・無効させたいアイテムの設定
    private void enableItemAll( bool flg )
    {
        listItem.SetActiveRecursively( flg );
        srcItem.SetActiveRecursively( flg );
        dstItem.SetActiveRecursively( flg );
        cancelItem.SetActiveRecursively( flg );
        listItemButton2_g.gameObject.SetActiveRecursively( flg );
    }

    //-------------------------------------------------------
    //!< ゲームオブジェクトと有効状態を渡して有効状態に変更する
    //!< @param  itemObject  ゲームオブジェクト
    //!< @param  flg         有効状態
    private void enableItem( GameObject itemObject, bool flg )
    {
        itemObject.SetActiveRecursively( flg );
    }

    //-------------------------------------------------------
    //!< 選択ボタンが押され時のメソッド
    private void onSelect()
    {
        if( null != OnSelectCallback_ ) {
            OnSelectCallback_( itemObj_ );
        }
    }
    
    //-------------------------------------------------------
    //!< 取消ボタンが押され時のメソッド
    private void onCancel()
    {
        if( null != OnCancelCallback_ ) {
            OnCancelCallback_( itemObj_ );
        }
    }
    
    //-------------------------------------------------------
    //!< 進化ボタンが押され時のメソッド
    private void onExecute()
    {
        if( null != OnExecuteCallback_ ) {
            OnExecuteCallback_( itemObj_ );
        }
    }

    //-------------------------------------------------------
    //!< グレード描画
    private void grade()
    {
        grade_g.Text = itemObj_.Grade.ToString();
    }

    //-------------------------------------------------------
    //!< レベル描画
    private void level()
    {
        // カンスト描画
        int needExp = Singleton<LevelUpTableAccessor>.Instance.getNeedExp( itemObj_.LevelupTypeId );
        // A required experience of 0 is treated as maximum level. The localized max text replaces
        // the level number.
        if( needExp == 0 ) {
            levelMax_g.gameObject.active = true;
            levelMax_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage("INVENTORY_MSG_MAX");

            level_g.Text = string.Empty;
            level_g.gameObject.active = false;
        }
        else {
            level_g.Text = itemObj_.Level.ToString();
            levelMax_g.gameObject.active = false;
        }
    }

    //-------------------------------------------------------
    //!< 経験値ゲージ描画
    private void exp()
    {
        int needExp = Singleton<LevelUpTableAccessor>.Instance.getNeedExp(itemObj_.LevelupTypeId);
        int exp = itemObj_.Exp;

        // At maximum level the gauge receives a max of 0.
        expObj_g.Max = needExp;
        expObj_g.Exp = exp;
    }
    
    //-------------------------------------------------------
    //!< 建物アイコン描画
    //!< @param  buildingId    建物グローバルID
    private void loadIcon(string buildingId)
    {
        // Rows without an icon component skip loading entirely.
        if (null == icon_g) return;

        // The icon is looked up by the item's ItemId. The buildingId parameter only appears in the
        // error message.
        string iconName = Singleton<ItemsTableAccessor>.Instance.getIconName(itemObj_.ItemId);
        if (iconName == null) {
            Debug.LogError("error: icon name not found " + buildingId);
            return;
        }

        icon_g.load(AssetPathConverter.convertUnity3dUrl(iconName), itemObj_.Grade);
    }
    
    //-------------------------------------------------------
    //!< 建物情報ポップアップ
    private void createPopup()
    {
        // Each row instantiates its own popup from the resource, parented to the row and placed at
        // (0, -93, -1) below it.
        popup_g = (GameObject)Instantiate(SceneResources.load<GameObject>("InventoryItemPopup"));
        popup_g.transform.parent = transform;
        Vector3 pos = new Vector3(0, -93, -1);
        popup_g.transform.localPosition = pos;
        
        // The category is cached so popup(true) can pass it to dispInfo each time it is shown.
        category_ = Singleton<BuildingsTableAccessor>.Instance.getCategoryType( itemObj_.BuildingTypeId );
        
        itemPopup_ = popup_g.GetComponent<InventoryItemPopup>();
        itemPopup_.setup( itemObj_ );
    }

    //-------------------------------------------------------
    //!< 表示・非表示
    public override void popup(bool show)
    {
        // popup_g must already exist, so createPopup has to run before any call here.
        popup_g.SetActiveRecursively(show);

        if (show)
        {
            itemPopup_.dispInfo( category_ );
        }
    }
}
