/*
 * Runs the background shop window for one of two modes, far or near. It fetches that mode's items
 * from the server, sorts them by the table's sort index and pages them through the slot objects in
 * items_g. Update drives a phase machine: init requests the list, startup fills the slots, main
 * waits for a purchase request from a slot, buyMenu asks for confirmation in a message window, and
 * buyItem sends the purchase and returns to startup. Each server or dialog step parks the phase at
 * wait until its callback picks the next phase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class mypageShopBgWindow : WindowBase {
	
	/// <summary>
	/// A slot's x is start + width × index for each layout; PageX places the prev and next buttons
	/// at minus and plus the value.
	/// </summary>
	private const int ItemXLow_g = -170;
	private const int ItemXMid_g = -275;
	private const int ItemWidthLow_g = 340;
	private const int ItemWidthMid_g = 275;

	private const int PageXLow_g = 360;
	private const int PageXMid_g = 445;

//-----------------------------------------------------------------
// componenets
//-----------------------------------------------------------------
	public PackedSprite title_g = null;
	public UIButton prev_g = null;
	public UIButton next_g = null;
	public GameObject haveZeny_g = null;
	public UIButton buyZeny_g = null;

	public List<mypageShopBgItem> items_g;
	public SpriteText desc_g = null;
	
//-----------------------------------------------------------------
// local
//-----------------------------------------------------------------
	private enum Phase {
		wait,
		init,
		startup,
		main,
		buyMenu,
		buyItem,
	};
	
	/// <summary>
	/// mode_ indexes this table, so it must be 0 or 1; ModeName chooses both the title animation
	/// and the list requested from the server.
	/// </summary>
	private static string[] modeTable_ = { "far", "near" };
	private int mode_ = 0;
	private Phase phase_ = Phase.wait;
	
	private Hashtable bgListHash_;
	
	UserStatus userStatus_;
	
	private ShopItemBgTableAccessor itemBgTable_;
	private MessageTableAccessor msgTable_;
	
	private List<string> shopItemList_ = new List<string>();
	/// <summary>
	/// Index into shopItemList_ of the item shown in the first slot; checkButtonStatus keeps it
	/// between 0 and the item count minus the slot count.
	/// </summary>
	private int startIndex_;
	
	/// <summary>
	/// Set by requestBuyItem from a slot and consumed by phaseMain on a later Update.
	/// </summary>
	private bool isRequest_;
	private string requestItemCode_;
	
	//-----------------------------------------------------------------
	// public funcs
	//-----------------------------------------------------------------
	public override bool setup( WindowController.WindowParameter winParam )
	{
		if ( winParam.id != "mypageShopBgWindow" ) {
			return false;
		}
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
			// The Low layout removes the last slot, so pages hold one item fewer; the remaining
			// slots sit at -170 + 340 × i, for example -170 and 170 for two slots.
			items_g[items_g.Count - 1].gameObject.SetActiveRecursively(false);
			items_g.RemoveAt(items_g.Count - 1);
			Vector3 pos;
			for(int i = 0; i < items_g.Count; i++) {
				pos = items_g[i].transform.localPosition;
				pos.x = ItemXLow_g + ItemWidthLow_g * i;
				items_g[i].transform.localPosition = pos;
			}
			pos = prev_g.transform.localPosition;
			pos.x = -PageXLow_g;
			prev_g.transform.localPosition = pos;
			pos = next_g.transform.localPosition;
			pos.x = PageXLow_g;
			next_g.transform.localPosition = pos;
		}
		else {
			Vector3 pos;
			for(int i = 0; i < items_g.Count; i++) {
				pos = items_g[i].transform.localPosition;
				// For example, -275, 0 and 275 for three slots.
				pos.x = ItemXMid_g + ItemWidthMid_g * i;
				items_g[i].transform.localPosition = pos;
			}
			pos = prev_g.transform.localPosition;
			pos.x = -PageXMid_g;
			prev_g.transform.localPosition = pos;
			pos = next_g.transform.localPosition;
			pos.x = PageXMid_g;
			next_g.transform.localPosition = pos;
		}
		// A tap on the mask outside the window closes it with a cancel result.
		setMaskCollisionCallback( new WindowMaskPanel.MaskCollisionCallback( onCancel ) );

		userStatus_ = Singleton<UserStatus>.Instance;
		msgTable_ = Singleton<MessageTableAccessor>.Instance;
		itemBgTable_ = Singleton<ShopItemBgTableAccessor>.Instance;
		
		desc_g.Text = msgTable_.getMessage( "POLITIC_MSG_MENU_HELP_INFO" );
		
		Transform tBg  = base.transform.FindChild("bg");
		if( tBg ) {
			tBg.GetComponent<PackedSprite>().SetSize( 
				ServiceLocator<Configs>.Instance.ScreenWidth*1.5f,
				ServiceLocator<Configs>.Instance.ScreenHeight*1.5f);
		}
		
		mode_ = 0;
		if (winParam.hash.ContainsKey("mode")) {
			// The hash value must be a boxed int for this cast.
			mode_ = (int)winParam.hash["mode"];
		}
		title_g.PlayAnim( ModeName );
		
		refreshHaveCredit();
		
		// Update starts fetching the list on the next frame.
		phase_ = Phase.init;
		bgListHash_ = null;
		startIndex_ = 0;
		isRequest_ = false;
		requestItemCode_ = null;
		return true;
	}
//-----------------------------------------------------------------
// MonoBehaviour funcs
//-----------------------------------------------------------------
	// Use this for initialization
	void Start () {
		Camera cam = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera;
		base.transform.FindChild("descLayout").GetComponent<EZScreenPlacement>().SetCamera(cam);
	}
	
	// Update is called once per frame
	void Update () {
		switch (phase_) {
		case Phase.wait:
			break;
		case Phase.init:
			phaseInit();
			break;
		case Phase.startup:
			phaseStartup();
			break;
		case Phase.main:
			phaseMain();
			break;
		case Phase.buyMenu:
			phaseBuyMenu();
			break;
		case Phase.buyItem:
			phaseBuyItem();
			break;
		default:
			break;
		}
	}
	
	void OnGUI() {
	}
//-----------------------------------------------------------------
// functions
//-----------------------------------------------------------------
	public void requestBuyItem(string shopItemCode) {
		isRequest_ = true;
		requestItemCode_ = shopItemCode;
	}

	private void CloseWindow(){
		StartCoroutine("close", 0.0f);
	}
	
	private void onOk() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se079");
		result_.id = WindowController.WindowResultId.ok;
		CloseWindow();
	}
	
	private void onCancel() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
		result_.id = WindowController.WindowResultId.cancel;
		CloseWindow();
	}
	
	private int sortByIndex(string itemCodeA, string itemCodeB) {
		if (null == itemBgTable_) {
			return 0;
		}
		return itemBgTable_.getSortIndex(itemCodeA) - itemBgTable_.getSortIndex(itemCodeB);
	}
	
	private void phaseInit() {
		ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
			WebApiClient webApi = (WebApiClient) sender;
			
			webApi.getBackgroundItems( ModeName, delegate( object result ) {
				Hashtable hash = (Hashtable)result;
				// The keys of the reply's shopItems become the list, which is then ordered by
				// table sort index.
				bgListHash_ = (Hashtable)hash[ "shopItems" ];
				
				shopItemList_.Clear();
				foreach( string key in bgListHash_.Keys ) {
					shopItemList_.Add(key);
				}
				shopItemList_.Sort(sortByIndex);
				
				checkButtonStatus();
				phase_ = Phase.startup;
			});
		});

		// Parks the machine so Update does not queue the request again every frame; the callback
		// moves on to startup.
		phase_ = Phase.wait;
	}
	
	private void startupItems(int listIndex) {
		// Slot i shows shopItemList_[startIndex_ + i], and past the end it receives null and
		// clears. For example, 5 items, 3 slots and startIndex_ 3 give items 3 and 4 and one empty
		// slot.
		for (int i = 0; i < items_g.Count; ++i) {
			string code = null;
			if (startIndex_+ i < shopItemList_.Count) {
				code = shopItemList_[startIndex_ + i];
			}
			items_g[i].startup(code);
		}
	}
	
	private void phaseStartup() {
		// Returns to the first page every time, including after a purchase.
		startIndex_ = 0;
		checkButtonStatus();
		startupItems(startIndex_);
		phase_ = Phase.main;
	}
	
	private void phaseMain() {
		if (isRequest_) {
			// The flag is cleared so one request opens only one confirmation dialog.
			isRequest_ = false;
			phase_ = Phase.buyMenu;
		}
	}
	
	private void phaseBuyMenu() {

		string itemName = itemBgTable_.getName(requestItemCode_);
		int requireCredit = itemBgTable_.getCredit(requestItemCode_);
		int haveCredit = Credit;
		// The arguments are the item name, the current credit and the credit left afterwards; for
		// example, 1000 credit and a cost of 300 give 1000 and 700.
		string message = string.Format(msgTable_.getMessage("SHOP_MSG_USE_CREDIT"), 
		                               itemName, haveCredit, haveCredit - requireCredit);
		
		Hashtable data =
			new Hashtable() {
				{"DirectMessage", message},
			};
		
		ServiceLocator<WindowController>.Instance.createMessageWindow( 
			MessageWindow.MessageWindowSize.l, 
			MessageWindow.MessageWindowType.a,
			data,
	    	true, false, false,
			delegate( WindowController.WindowResult result ) {
				// OK continues to buyItem; any other result goes back to main without buying.
				if ( result.id == WindowController.WindowResultId.ok ) {
 					phase_ = Phase.buyItem;
				}
				else {
					phase_ = Phase.main;
				}
			});
		
		phase_ = Phase.wait;
	}
	
	private void phaseBuyItem() {
		ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
			WebApiClient webApi = (WebApiClient) sender;
			
			webApi.buyBackgroundItem( requestItemCode_, delegate( object result ) {
				bgListHash_ = (Hashtable)result;
				
				// The bought code is removed from the local list rather than the list being
				// fetched again.
				shopItemList_.Remove(requestItemCode_);
				shopItemList_.Sort(sortByIndex);
				
				checkButtonStatus();
				
				// The credit label is refreshed only when the reply carries resources.
				if (bgListHash_.ContainsKey("resources")) {
					Hashtable resources = (Hashtable)bgListHash_["resources"];
					userStatus_.updateResources( resources );
					refreshHaveCredit();
				}
				
				phase_ = Phase.startup;
			});
			
		});
		
		phase_ = Phase.wait;
	}
	
	// 右端左端チェック
	private void checkButtonStatus() {

		// The upper clamp runs first and the lower clamp second. With fewer items than slots (2
		// items and 3 slots give an upper bound of -1), startIndex_ ends at 0 and both buttons are
		// disabled.
		if (startIndex_ >= shopItemList_.Count - items_g.Count) {
			startIndex_ = shopItemList_.Count - items_g.Count;
			next_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		else {
			next_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		
		if (startIndex_ <= 0) {
			startIndex_ = 0;
			prev_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		else {
			prev_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		
	}
	
	private void gotoPrevItem() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		int oldIndex = startIndex_;
		startIndex_--;
		if (startIndex_ < 0) {
			startIndex_ = 0;
		}
		// The slots are reloaded only if the index actually moved.
		if (oldIndex != startIndex_) {
			checkButtonStatus();
			startupItems(startIndex_);
		}
	}
	
	private void gotoNextItem() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		
		int oldIndex = startIndex_;
		startIndex_++;
		// Clamps to the last full page, and to 0 when every item fits on one page.
		if (startIndex_ > (shopItemList_.Count - items_g.Count))
		{
			startIndex_ = (shopItemList_.Count - items_g.Count);
			if (startIndex_ < 0) {
				startIndex_ = 0;
			}
		}
		if (oldIndex != startIndex_) {
			checkButtonStatus();
			startupItems(startIndex_);
		}
	}
	
	private void refreshHaveCredit() {
		SpriteText st = haveZeny_g.GetComponentInChildren<SpriteText>();
		if (null != st) {
			st.Text = string.Format("{0}{1:#,0}", msgTable_.getMessage("SHOP_MSG_HAVE_CREDIT"), Credit);
		}
	}
	
	private void refresh() {
		refreshHaveCredit();
		foreach (mypageShopBgItem bgItem in items_g) {
			bgItem.checkCredit();
		}
	}
	
	private void onPushCharge() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		ServiceLocator<WindowController>.Instance.create(
			CreditChargeDialog.prefabName_g, CreditChargeDialog.prefabName_g, null, true, false, false,
			delegate( WindowController.WindowResult result ) {
				// Runs when the charge dialog closes, whatever its result, so the credit label and
				// slot buttons reflect the new credit.
				refresh();
			});
	}
	
	private string ModeName {
		get {
			return  modeTable_[mode_];
		}
	}
	
	public int Credit {
		get {
			// Read from the user status on every access, not cached.
			return userStatus_.getResourceValue("credit");
		}
	}
};
