/*
 * Manages the side list window of up to eight buildings chosen for dedication. init reads the
 * user's current dedication points and builds the eight display rows from item_g's children. init
 * creates sellList_ before anything else touches it. addItem and decItem keep sellList_ unique by
 * BuildId and switch the matching remove buttons. update fills the rows, sums their dedication
 * values and enables the submit button only while the total stays within the user's limit.
 * DeriverBuilding sends the building and item ids to the server. onDedicateRefresh then clears the
 * list, removes delivered buildings from the inventory, refreshes points and rank, runs the stored
 * callback and closes. removeButton removes the same index from both this list and the window's
 * DeliverList so the two stay aligned.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//------------------------------------------
//!< 建物を献上するためのリストウィンドウ
public class InventoryDeliverList : WindowBase {
    /// <summary>
    /// This value caps sellList_. It also sets how many rows init builds from the children "01" to
    /// "08", and it matches the eight onRemove handlers.
    /// </summary>
    public const int sellItemMax_g = 8;
    
    public delegate void InventoryDeliverListCallback();

    /** 売却リストのボタンを管理するための構造体 */
    public struct SaleListButton {
        public UIButton button;         /**< 登録ボタン */
        public SpriteText name;         /**< テキスト */
        public SpriteText price;        /**< 価格 */
        
        /** 初期化 */
        public void init( UIButton btn, SpriteText nameText, SpriteText priceText ) {
            button = btn;
            name = nameText;
            price = priceText;
        }
    }

    //! ウィンドウクラス
    private InventoryWindow win_;
    
    //! 販売アイテム用オブジェクト
    public GameObject item_g;
    
    //! 合計
    public SpriteText total_g;

    //! 売却ボタン
    public UIButton sellButton_g;

    //! 献上貢献値
    public SpriteText     countribute_num_g;

    //! 現在の貢献ランキング
    public SpriteText     runking_num_g;

    //! 貢献値上限
    public int     dedicationlimit;

    // 取消ボタン
    public UIButton[] retButtons_g;

    // 売却の処理後に叩くUI更新のコールバック
    private InventoryDeliverListCallback sellBuildingsCallback_;

    // 売却ボタン群
    private List<SaleListButton> buttonList_;

    // 売却候補のリスト (要素はInventoryItemObject)
    private List<InventoryItemObject> sellList_;

    /// 売却候補のリスト
    public List<InventoryItemObject>    SellList {
        get {
            return sellList_;
        }
    }

    /// 表示・非表示
    public bool Enabled {
        set {
            // Shows or hides this object together with all of its children.
            gameObject.SetActiveRecursively( value );
        }
    }

    //-------------------------------------------------------
    //!< 初期化
    public void init(InventoryWindow win) {
        win_ = win;

        UserStatus userStatus = Singleton<UserStatus>.Instance;
        UserStatus.Dedication dedication = userStatus.DedicationInfo;
        // The N0 format adds group separators, so for example 12345 becomes "12,345" under a
        // culture that uses commas.
        countribute_num_g.Text = string.Format("{0:N0}", dedication.point_);

        sellList_ = new List<InventoryItemObject>();
        // clearItem clears sellList_, so the list must be created on the line above first.
        clearItem();
        
        // 売却リストの初期化
        buttonList_ = new List<SaleListButton>();
        buttonList_.Clear();
        for( int i = 0; i < sellItemMax_g; ++i ) {
            int n = i + 1;
            // This gives the child names "01" to "08". It only produces two-digit names while
            // sellItemMax_g is 9 or less.
            string s = "0" + n.ToString();
            GameObject item_g_Ins = item_g.transform.FindChild(s).gameObject;
            UIButton button = item_g_Ins.GetComponent<UIButton>();
            SpriteText name = item_g_Ins.transform.FindChild("name").gameObject.GetComponent<SpriteText>();
            SpriteText price = item_g_Ins.transform.FindChild("price").gameObject.GetComponent<SpriteText>();
            SaleListButton sb;
            sb = new SaleListButton();
            sb.init(button, name, price);
            buttonList_.Add(sb);
        }

        // テキストの初期化
        clearTextAll();

        // リストに追加
        UIScrollList scrollList = transform.FindChild("ItemRoot").GetComponent<UIScrollList>();
        scrollList.AddItem(item_g);
        scrollList.LateUpdate();    // ←一回更新しないと位置が変になる
    }

    //-------------------------------------------------------
    //!< 売却リストをクリアする
    public void clearItem()
    {
        UIScrollList scrollList = transform.FindChild("ItemRoot").GetComponent<UIScrollList>();
        scrollList.ClearList(false);    // デストロイはコネクションが解除されるので無しで
        
        sellList_.Clear();
        // An empty list always leaves the submit button and every remove button disabled.
        sellButton_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
        for( int i = 0; i < sellItemMax_g; ++i ) {
            setRemoveButton( i, false );
        }
    }
        
    //-------------------------------------------------------
    //!< 売却リストにアイテムを登録する
    //!< @param  obj    登録するアイテムオブジェクト
    //!< @return 登録した場合はtrue
    public bool addItem(InventoryItemObject obj)
    {
        bool addTrigger = false;
        
        // 売却最大を越える場合は登録しない
        if( sellList_.Count == sellItemMax_g ) {
            return addTrigger;
        }

        // 既に登録してある場合は登録しない
        int index = checkItem( obj );
        // An item already in the list, matched by BuildId, is not added twice and the method
        // returns false.
        if( index == -1 ) {
            sellList_.Add(obj);
            // The new item's row index is Count - 1. For example, adding a third item enables
            // retButtons_g[2].
            setRemoveButton( sellList_.Count - 1, true );
            addTrigger = true;
        }
        
        return addTrigger;
    }

    //-------------------------------------------------------
    //!< 売却リストからアイテムを削除する
    //!< @param  obj    削除するアイテムオブジェクト
    public void decItem( InventoryItemObject obj )
    {
        int index = checkItem( obj );
        if( index != -1 ) {
            sellList_.RemoveAt( index );
            // Later rows shift up by one, so the button to disable is the old last row. Its index
            // now equals Count: with 3 items, removing one disables button 2.
            setRemoveButton( sellList_.Count, false );
        }
    }
    
    //-------------------------------------------------------
    //!< 売却リストに指定したアイテムオブジェクトはすでに登録してあるかどうか判定する
    //!< @param  obj    判定するアイテムオブジェクト
    //!< @return 登録済みの場合はそのインデックス。登録されていない場合は-1
    private int checkItem( InventoryItemObject obj )
    {
        int index = -1;
        if( sellList_.Count != 0 ) {
            for( int i = 0; i < sellList_.Count; ++i ) {
                InventoryItemObject t = sellList_[i];
                // Matching compares BuildId values, not object references, so two distinct objects
                // for the same building count as one.
                if( t.BuildId == obj.BuildId ) {
                    index = i;
                    break;
                }
            }
        }
        return index;
    }

    //-------------------------------------------------------
    //!< 全ての売却リストからアイテムを削除する
    private void decAllItems()
    {
        foreach( InventoryItemObject obj in sellList_ )
        {
            decItem( obj );
        }
        
        sellList_.Clear();
    }
    
    //-------------------------------------------------------
    //!< 左の売却リストのテキストを登録
    public void update()
    {
        clearTextAll();
        
        int total = 0;
        BuildingsTableAccessor buildAccessor = Singleton<BuildingsTableAccessor>.Instance;
        
        for( int i = 0; i < sellList_.Count; ++i ) {
            InventoryItemObject item = sellList_[ i ];
            SaleListButton t = buttonList_[i];
            // Row i always shows sellList_[i]. Rows beyond Count stay blank from clearTextAll.
            t.name.Text = buildAccessor.getName( item.BuildingTypeId );
            int dedication = buildAccessor.getDedication( item.BuildingTypeId );
            t.price.Text = string.Format("{0:N0}", dedication );
            total += dedication;
        }

        // The total is written without group separators, unlike the row prices.
        total_g.Text = total.ToString();

        UserStatus userStatus = Singleton<UserStatus>.Instance;

        UserStatus.Dedication dedicationInfo = userStatus.DedicationInfo;
        // Submitting needs at least one item and total + point_ no greater than limit_. With limit
        // 1000 and point 900, a total of 150 gives 1050 and disables the button, while a total of
        // 100 is exactly 1000 and enables it.
        if (sellList_.Count == 0 ||
            dedicationInfo.limit_ < total + dedicationInfo.point_) {
            sellButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        } else {
            sellButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }
    }

    //-------------------------------------------------------
    //!< テキスト消去
    private void clearTextAll()
    {
        for( int i = 0; i < buttonList_.Count; ++i ) {
            clearText( i );
        }
        total_g.Text = string.Empty;
    }

    //-------------------------------------------------------
    //!< テキスト消去
    //!< @param  no    テキストナンバー
    private void clearText( int no ) {
        buttonList_[no].name.Text = string.Empty;
        buttonList_[no].price.Text = string.Empty;
    }

    //-------------------------------------------------------
    //!< 建物を献上した時の通信結果後の処理
    //!< @param  isSucceed    成功だったか
    //!< @param  result       成功時の結果デジョナリ
    //!< @param  buildingList 確定献上する建物たち
    private void onDedicateRefresh(bool isSucceed,
                                   Hashtable result,
                                   ArrayList buildingList)
    {
        clearTextAll();
        // The list and texts are emptied and the window's list refreshed, whether or not the
        // request succeeded.
        clearItem();
        
        // 左のリストを更新
        win_.update();

        if (isSucceed == false) {
            // On failure the callback still runs, but no buildings are removed and the window
            // stays open.
            decAllItems();

            // UIの更新
            if( sellBuildingsCallback_ != null ) {
                sellBuildingsCallback_();
            }

            return;
        }
        
        // 建物の削除
        foreach (string buildingId in buildingList) {
            // Only the ids that were sent are removed, from the list captured when the request was
            // made.
            ServiceLocator<PoliticBuildingInventory>.Instance.getOut(buildingId);
        }
        
        // 貢献値の更新
        UserStatus userStatus = Singleton<UserStatus>.Instance;
        UserStatus.Dedication dedication = userStatus.DedicationInfo;
        // The point is read again so the label matches whatever UserStatus now holds.
        countribute_num_g.Text = string.Format("{0:N0}", dedication.point_);

	    Hashtable dedicationRank = ( Hashtable )result[ "myRank" ];
		// The rank arrives as a double inside result["myRank"] and is cast to int. A rank of 0 or
		// less is shown as "-".
		int rank = (int)((double) dedicationRank[ "rank" ]);
        runking_num_g.Text = rank <= 0 ? "-" : string.Format("{0:N0}", rank);

        // UIの更新
        if( sellBuildingsCallback_ != null ) {
            sellBuildingsCallback_();
        }
        
        // The window closes only after a successful dedication.
        onClose();
    }
    
    //-------------------------------------------------------
    //!< 献上
    //!< @param  callback    献上が終わったあとに呼ぶCallback
    //!< @return 献上できた場合はtrue
    public bool DeriverBuilding( InventoryDeliverListCallback callback )
    {
        // The callback is stored before the empty check, so it is replaced even when nothing is
        // sent.
        sellBuildingsCallback_ = callback;
        if( sellList_.Count == 0 ) {
            return false;
        }
        
        // サーバに渡す用のリストを作成
        BuildingsTableAccessor buildAccessor = Singleton<BuildingsTableAccessor>.Instance;
        // The two lists are filled in the same order, so entry i of each describes the same
        // building.
        ArrayList buildingIds = new ArrayList();
        ArrayList itemIds = new ArrayList();
        foreach (InventoryItemObject item in sellList_) {
            buildingIds.Add(item.BuildId);
            itemIds.Add(buildAccessor.getItemId(item.BuildingTypeId));
        }

        // サーバに送信
        DedicateOfMaterials dedicateOfMaterials = new GameObject().AddComponent<DedicateOfMaterials>();
        dedicateOfMaterials.dedicateBuilding(
            buildingIds,
            itemIds, 
            (isSucceed, result) =>
        {
            // The lambda captures buildingIds, so the refresh acts on exactly the ids sent, even
            // if sellList_ changes meanwhile.
            onDedicateRefresh(isSucceed, result, buildingIds);
        });

        return true;
    }

    // 売却アイテムの売却結果通知
    private void soldBuildings(Hashtable resultHash)
    {
        clearItem();
        clearTextAll();

	    // The keys of the "buildings" table are the ids of the sold buildings, and each one is
	    // taken out of the inventory.
	    Hashtable buildingsTable = resultHash[ "buildings" ] as Hashtable;
        foreach (string buildId in buildingsTable.Keys)
        {
            ServiceLocator<PoliticBuildingInventory>.Instance.getOut(buildId);
        }

		// gainGold arrives as a double, is cast to int and is added to the user's gold.
		int gainGold = (int)((double) resultHash[ "gainGold" ]);

        Singleton<UserStatus>.Instance.addResourceValue( UserStatus.resourcesGoldKeyName_g, gainGold );
        
        // 持ち物リストのUIの更新
        if( sellBuildingsCallback_ != null ) {
            sellBuildingsCallback_();
        }
    }
    
    //-------------------------------------------------------
    //!< 取消ボタンの表示・非表示
    //!< @param  no      アイテム順
    //!< @param  state   表示状態
    private void setRemoveButton( int no, bool state ) {
        // Indexes past the last remove button are ignored rather than raising an error.
        if( no >= retButtons_g.Length ) {
            return;
        }
        retButtons_g[ no ].SetControlState( state ? 
	                                           UIButton.CONTROL_STATE.NORMAL:
	                                           UIButton.CONTROL_STATE.DISABLED );
    }

    //-------------------------------------------------------
    //!< 取消用ボタンが押された時に呼ばれる 
    private void onRemove01() { removeButton( 0 ); }
    /// <summary>
    /// Each handler maps its one-based name to a zero-based row, for example onRemove02 maps to row
    /// 1.
    /// </summary>
    private void onRemove02() { removeButton( 1 ); }
    private void onRemove03() { removeButton( 2 ); }
    private void onRemove04() { removeButton( 3 ); }
    private void onRemove05() { removeButton( 4 ); }
    private void onRemove06() { removeButton( 5 ); }
    private void onRemove07() { removeButton( 6 ); }
    private void onRemove08() { removeButton( 7 ); }
    
    //-------------------------------------------------------
    //!< 献上リストから取消す
    //!< @param  dispNo  取消される表示装飾部品番号
    private void removeButton( int dispNo )
    {
        // Pressing a row that holds no item does nothing. For example, with 3 items, row index 4
        // is ignored.
        if( sellList_.Count > dispNo ) {
            ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
            
            // 取消要素は献上リストから消す
            sellList_.RemoveAt( dispNo );
            // The window keeps a parallel list, so the same index is removed there too.
            win_.DeliverList.RemoveAt( dispNo );
            
            // 末尾の取消ボタンを無効にする
            setRemoveButton( sellList_.Count, false );
            
            // リストを更新
            update();
            win_.update();

            // When the last item is removed, the window's decision button is hidden and this list
            // closes.
            if( sellList_.Count == 0 ) {
                win_.deliverDecisionButton_g.gameObject.active = false;

                onClose();
            }
        }
    }
    
    //-------------------------------------------------------
    //!< 親から初回に一回だけ呼ばれます。
    //!< @param  winParam 連鎖ウィンドウからの引数
    public override bool setup( WindowController.WindowParameter winParam )
    {
        Enabled = true;
        
        // 戻るボタンの作成
        GameObject backbtn = GlobalButton.CreateBackButton( base.transform, this, "onClose" );
        GlobalButton.LayoutRightBottom( backbtn );

        return true;
    }
    
    //-------------------------------------------------------
    //!< 画面閉じるボタンが押された時に呼ばれる 
    public void onClose()
    {
	    // The close result is set before the "close" coroutine starts, so it is in place when the
	    // window finishes closing.
	    result_.id = WindowController.WindowResultId.close;
        StartCoroutine( "close", 0.0f );
    }
    
    //-------------------------------------------------------
    //!< 献上ボタンが押された時に呼ばれる
    private void onDeriverBuilding()
    {
        win_.onDeriverBuilding();
    }

}
