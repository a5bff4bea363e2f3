/*
 * Runs the inventory sale panel. Up to eight buildings are queued for sale, each shown in a fixed
 * row with its name and price, along with a total and a sell button. init must run first, since it
 * creates sellList_ and binds the eight rows that update and clearTextAll index into. addItem and
 * decItem change the queue, and update redraws the rows from it. sellBuilding sends the queued
 * build ids through the reliable RPC queue; the reply removes the sold buildings, adds the gold,
 * runs the caller's callback and closes the panel.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class InventorySaleList : WindowBase
{
    public const int sellItemMax_g = 8;

    /// <summary>
    /// Holds the controls of one row. Because it is a struct, reading buttonList_[i] gives a copy,
    /// but its fields still point at the same SpriteText objects, so setting Text through the copy
    /// changes the shown row.
    /// </summary>
    public struct SaleListButton
    {
        public UIButton button;
        public SpriteText name;
        public SpriteText price;

        public void init(
            UIButton btn,
            SpriteText nameText,
            SpriteText priceText
        ) {
            button = btn;
            name = nameText;
            price = priceText;
        }
    }

    public delegate void InventorySaleListCallback();

    private InventoryWindow win_;
    public GameObject item_g;
    public SpriteText total_g;
    public UIButton sellButton_g;

    public UIButton[] retButtons_g;
    /// <summary>
    /// Stored by sellBuilding and run by soldBuildings when the reply arrives, so only the latest
    /// caller's callback fires.
    /// </summary>
    private InventorySaleListCallback sellBuildingsCallback_ = null;

    private List<SaleListButton> buttonList_ = null;
    /// <summary>
    /// Queued items in display order: row i and retButtons_g[i] belong to sellList_[i].
    /// removeButton assumes the window's own SellList keeps the same order.
    /// </summary>
    private List<InventoryItemObject> sellList_ = null;

    public List<InventoryItemObject> SellList {
        get { return sellList_; }
    }

    public bool Enabled {
        set {
            gameObject.SetActiveRecursively( value );
        }
    }

    public void init(InventoryWindow win) {
        win_ = win;
        if( sellList_ == null ) {
            sellList_ = new List<InventoryItemObject>();
        }
        sellList_.Clear();

        clearItem();

        if( buttonList_ == null ) {
            buttonList_ = new List<SaleListButton>();
        }
        buttonList_.Clear();
        for( int i=0; i<sellItemMax_g; i++ ) {
            int id = i + 1;
            // Row objects are named by two digits: i = 0 gives id 1 and path "01", and i = 7 gives
            // "08".
            string path = "0" + id.ToString();
            GameObject item = item_g.transform.FindChild( path ).gameObject;
            UIButton btn = item.GetComponent<UIButton>();

            SpriteText name = item.transform.FindChild("name").gameObject.GetComponent<SpriteText>();
            SpriteText price = item.transform.FindChild("price").gameObject.GetComponent<SpriteText>();

            SaleListButton sb = new SaleListButton();
            sb.init (
                      btn,
                      name,
                      price
            );
            buttonList_.Add( sb );
        }
        clearTextAll();
        UIScrollList list = transform.FindChild("ItemRoot").GetComponent<UIScrollList>();
        list.AddItem (item_g);
        list.LateUpdate();
    }

    public void clearItem() {
        UIScrollList list = transform.FindChild("ItemRoot").GetComponent<UIScrollList>();

        list.ClearList(false);
        sellList_.Clear();

        sellButton_g.SetControlState (UIButton.CONTROL_STATE.DISABLED);

        for(int i=0; i < sellItemMax_g; i++) {
            setRemoveButton( i, false );
        }
    }

    /// <summary>
    /// Returns false without changing anything when the queue is full or an item with the same
    /// BuildId is already queued. On success it enables the remove button of the new last row: with
    /// two queued, the third lands at index 2 and retButtons_g[2] turns on. Rows are redrawn only
    /// by update.
    /// </summary>
    public bool addItem(InventoryItemObject obj) {
        bool ret = false;

        if( sellList_.Count == sellItemMax_g ) {
            return ret;
        }

        int index = checkItem( obj );
        if( index == -1 ) {
            sellList_.Add( obj );
            setRemoveButton( sellList_.Count-1, true );

            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// Later items shift up one, so the button of the old last slot is the one disabled: with three
    /// queued and one removed, the count drops to 2 and retButtons_g[2] turns off.
    /// </summary>
    public void decItem(InventoryItemObject obj) {
        int index = checkItem( obj );
        if( index != -1 ) {
            sellList_.RemoveAt( index );
            setRemoveButton( sellList_.Count, false );
        }
    }

    private int checkItem(InventoryItemObject obj) {
        int check = -1;
        if( sellList_.Count != 0 ) {
            for(int i=0; i<sellList_.Count; i++) {
                InventoryItemObject target = sellList_[i];
                if( target.BuildId == obj.BuildId ) {
                    check = i;
                    break;
                }
            }
        }
        return check;
    }

    /// <summary>
    /// Blanks every row first so rows past the end of the queue stay empty. It then fills row i
    /// from sellList_[i] and sums the prices: prices of 100 and 250 give a total of 350.
    /// </summary>
    public void update() {
        clearTextAll();

        int total = 0;
        for(int i=0; i<sellList_.Count; i++) {
            InventoryItemObject item = sellList_[i];
            SaleListButton btn = buttonList_[i];
            btn.name.Text = Singleton<BuildingsTableAccessor>.Instance.getName(item.BuildingTypeId);

            int price = Singleton<ItemIdToShopIdTableAccessor>.Instance.getPrice
                ( item.ItemId );
            // masterdata から価格を取得する
            btn.price.Text = price.ToString();
            total += price;
        }
        total_g.Text = total.ToString();
        if( sellList_.Count == 0 ) {
            sellButton_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
        }
        else {
            sellButton_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
        }
    }

    private void clearTextAll() {
        for(int i=0; i<buttonList_.Count; i++) {
            clearText( i );
        }
        total_g.Text = string.Empty;
    }

    private void clearText(int no) {
        buttonList_[no].name.Text = string.Empty;
        buttonList_[no].price.Text = string.Empty;
    }

    /// <summary>
    /// Returns true in every case. With an empty queue nothing is sent, and the stored callback
    /// never runs. int.Parse throws on a non-numeric BuildId before any request is queued.
    /// </summary>
    public bool sellBuilding( InventorySaleListCallback callback ) {
        sellBuildingsCallback_ = callback;

        if (sellList_.Count == 0) {
            return true;
        }
		ArrayList table = new ArrayList();
        for( int i=0; i<sellList_.Count; i++ ) {

            InventoryItemObject item = sellList_[i];
			table.Add ( int.Parse(item.BuildId) );
        }

        ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
            var client = ((WebApiClient)sender);
            client.sellBuildings(
				table,
				delegate(object result) {
					Hashtable resultHash = (Hashtable)result;
					if (resultHash.ContainsKey("buildings")) {
						soldBuildings(resultHash);
					}
				}
            );
        });


        return true;
    }

    private void soldBuildings(Hashtable resultHash)
    {
        int cnt = sellList_.Count;
        UserStatus userStatus = Singleton<UserStatus>.Instance;

        clearItem();
        clearTextAll();

        Hashtable buildings = resultHash["buildings"] as Hashtable;
        foreach( string key in buildings.Keys )
        {
            ServiceLocator<PoliticBuildingInventory>.Instance.getOut( key );
        }

        UserStatus status = Singleton<UserStatus>.Instance;
        // The value arrives boxed as a double, so it must be unboxed as double before the int
        // conversion; 120.0 becomes 120, and any fraction is cut off.
        int gainGold = (int)(double)resultHash["gainGold"];
        status.addResourceValue( UserStatus.resourcesGoldKeyName_g, gainGold );
        status.setTotalBuildingCount( resultHash );

        if( sellBuildingsCallback_ != null ) {
            sellBuildingsCallback_();
        }

        onClose();
    }

    private void setRemoveButton(int no, bool state) {
        if( no >= retButtons_g.Length ) {
            return;
        }
        if( state == false ) {
            retButtons_g[no].SetControlState( UIButton.CONTROL_STATE.DISABLED );
        }
        else {
            retButtons_g[no].SetControlState( UIButton.CONTROL_STATE.NORMAL );
        }
    }

    private void onRemove01() {
        removeButton(0);
    }
    private void onRemove02() {
        removeButton(1);
    }
    private void onRemove03() {
        removeButton(2);
    }
    private void onRemove04() {
        removeButton(3);
    }
    private void onRemove05() {
        removeButton(4);
    }
    private void onRemove06() {
        removeButton(5);
    }
    private void onRemove07() {
        removeButton(6);
    }
    private void onRemove08() {
        removeButton(7);
    }

    /// <summary>
    /// Does nothing for an empty row. The same index is removed from both this queue and the
    /// window's SellList, then both views are redrawn. Emptying the queue hides the window's sale
    /// decision button and closes this panel.
    /// </summary>
    private void removeButton(int no) {
        if( sellList_.Count > no ) {
            ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
            sellList_.RemoveAt(no);
            win_.SellList.RemoveAt(no);

            setRemoveButton( sellList_.Count, false );
            update ();
            win_.update();

	        if( sellList_.Count == 0 ) {
	            win_.saleDecisionButton_g.gameObject.active = false;
	            
	            onClose();
	        }
        }
    }

    public override bool setup(WindowController.WindowParameter winParam) {
        Enabled = true;

        GameObject btn = GlobalButton.CreateBackButton( transform, this, "onClose" );
        GlobalButton.LayoutRightBottom( btn );

        return true;
    }

    public void onClose()
    {
        result_.id = WindowController.WindowResultId.close;
        StartCoroutine("close", 0.0f);
    }

    private void onSellBuilding()
    {
        win_.onSellBuilding();
    }
}
