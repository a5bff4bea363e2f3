/*
 * Shows a row of sort buttons for one of several item lists and passes the chosen sort to that
 * list's sort component. setup reads the window parameter id and picks a button width from the
 * layout setting. It then fills the labels and hides every button. For each known id it finds the
 * scene's sort object, collects the buttons that list supports and calls setPosition to center and
 * show them. Each button handler checks the same id to reach the matching sort component type,
 * then calls onClose, which plays a sound, clears the button list and starts the close coroutine.
 * sortObject_ and buttons_ are set only in setup.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 商品ソートアイコンウインドウ.
/// </summary>
public class ShopSortIcon : WindowBase
{
	/// <summary>
	/// ボタン横幅(low).
	/// </summary>
	private const int ButtonWidthLow_g = 170;
	
	/// <summary>
	/// ボタン横幅(mid以上).
	/// </summary>
	private const int ButtonWidthMid_g = 181;
	
	/// <summary>
	/// ボタン間隔.
	/// </summary>
	private const int ButtonOffset_g = 80;
	
	/// <summary>
	/// ノーマルボタン.
	/// </summary>
	public UIButton normal_;
	
	/// <summary>
	/// 価格ボタン.
	/// </summary>
	public UIButton price_;
	
	/// <summary>
	/// 大きさボタン.
	/// </summary>
	public UIButton size_;
	
	/// <summary>
	/// 所有ボタン.
	/// </summary>
	public UIButton possession_;
	
	/// <summary>
	/// グレードボタン.
	/// </summary>
	public UIButton grade_;
	
	/// <summary>
	/// ノーマルテキスト.
	/// </summary>
	public SpriteText normalText_;
	
	/// <summary>
	/// 価格テキスト.
	/// </summary>
	public SpriteText priceText_;

	/// <summary>
	/// 大きさテキスト.
	/// </summary>
	public SpriteText sizeText_;
	
	/// <summary>
	/// 所有テキスト.
	/// </summary>
	public SpriteText possessionText_;
	
	/// <summary>
	/// グレードテキスト.
	/// </summary>
	public SpriteText gradeText_;
	
	/// <summary>
	/// ボタン横幅.
	/// </summary>
	private int buttonWidth_ = 0;
	
	/// <summary>
	/// パラメータ指定.
	/// </summary>
	private string paramId_;

	/// <summary>
	/// ソート用ウインドウ.
	/// </summary>
	private GameObject sortObject_;
	
	/// <summary>
	/// ボタンリスト.
	/// </summary>
	private List<UIButton> buttons_;
	
	/// <summary>
	/// セットアップ.
	/// </summary>
	/// <param name="winParam">Window parameter.</param>
	public override bool setup(WindowController.WindowParameter winParam)
	{
		// The id decides both which scene sort object is driven and which buttons appear, and
		// every press handler compares it against the same strings later.
		paramId_ = winParam.id;
		
		// The low layout uses 170-wide buttons and every other layout uses 181; setPosition spaces
		// the buttons by this width plus the fixed 80 gap.
		if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low){
			buttonWidth_ = ButtonWidthLow_g;
		}else{
			buttonWidth_ = ButtonWidthMid_g;
		}
		
		// メッセージ取得.
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		
		// テキスト割り当て.
		normalText_.Text 		= messageTable.getMessage("SP_MSG_SHOP_SORT_NORMAL");
		priceText_.Text 		= messageTable.getMessage("SP_MSG_SHOP_SORT_PRICE");
		sizeText_.Text 			= messageTable.getMessage("SP_MSG_SHOP_SORT_SIZE");
		possessionText_.Text	= messageTable.getMessage("SYSTEM_MSG_NUMPOSSESIONS");
		gradeText_.Text			= messageTable.getMessage("SP_MSG_SHOP_SORT_GRADE");
		
		// オブジェクト非アクティブ.
		normal_.gameObject.SetActiveRecursively(false);
		price_.gameObject.SetActiveRecursively(false);
		size_.gameObject.SetActiveRecursively(false);
		possession_.gameObject.SetActiveRecursively(false);
		grade_.gameObject.SetActiveRecursively(false);
		
		// リスト作成.
		buttons_ = new List<UIButton>();
		
		// ウインドウ取得・ボタンリスト作成・ボタン座標取得.
		if (paramId_ == "draft") {
			// Each branch finds its screen's Sort object by scene path and lists its buttons in
			// left-to-right order. An id that matches no branch leaves sortObject_ null and every
			// button hidden, because the hide step above has already run.
			sortObject_ = GameObject.Find("01_Draft/Sort").gameObject;
			buttons_.Add(normal_);
			buttons_.Add(price_);
			buttons_.Add(size_);
			setPosition();
		}
		else if (paramId_ == "support") {
			sortObject_ = GameObject.Find("03_Support/Sort").gameObject;
			buttons_.Add(normal_);
			buttons_.Add(price_);
			setPosition();
		}
		else if (paramId_ == "nationalPower") {
			sortObject_ = GameObject.Find("06_NationalPower/Sort").gameObject;
			buttons_.Add(normal_);
			buttons_.Add(price_);
			buttons_.Add(size_);
			setPosition();
		}
		else if (paramId_ == "building") {
			// The building screen's window is an instantiated prefab, so its path uses the (Clone)
			// suffix Unity adds to instance names.
			sortObject_ = GameObject.Find("BuildingWindow(Clone)/Sort").gameObject;
			buttons_.Add(normal_);
			buttons_.Add(possession_);
			buttons_.Add(size_);
			setPosition();
		}
		else if (paramId_ == "inventoryBuilding") {
			sortObject_ = GameObject.Find("01_build/Sort").gameObject;
			buttons_.Add(normal_);
			buttons_.Add(grade_);
			buttons_.Add(size_);
			setPosition();			
		}
		else if (paramId_ == "inventoryItem") {
			sortObject_ = GameObject.Find("02_item/Sort").gameObject;
			buttons_.Add(normal_);
			setPosition();
		}
		
		// ウインドウコールバック設定.
		this.setMaskCollisionCallback(this.onClose);
		
		// Reports success for any id, including one that matched no branch.
		return true;
	}
	
	/// <summary>
	/// ウインドウを閉じる.
	/// </summary>
	private void onClose()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
		buttons_.Clear();
		// Both the mask callback and each sort choice end here, so the window's result is ok
		// either way.
		result_.id = WindowController.WindowResultId.ok;
		// The close coroutine is started by name with a 0.0 argument, so it must exist as a
		// coroutine on this component.
		StartCoroutine("close", 0.0f);
	}
	
	/// <summary>
	/// ノーマルボタン押下.
	/// </summary>
	private void onNormal()
	{
		// Each id maps to a different sort component on sortObject_. draft and nationalPower use
		// ShopItemSortBuilding, support uses ShopItemSortItem, building uses BuildingsItemSort,
		// and inventoryBuilding uses InventorySortBuilding. An id without a branch does nothing
		// here and leaves the window open.
		if (paramId_ == "draft") {
			ShopItemSortBuilding normalSort = sortObject_.GetComponent<ShopItemSortBuilding>();
			normalSort.onNormal ();
			onClose();
		}
		else if (paramId_ == "support") {
			ShopItemSortItem normalSort = sortObject_.GetComponent<ShopItemSortItem>();
			normalSort.onNormal ();
			onClose();
		}
		else if (paramId_ == "nationalPower") {
			ShopItemSortBuilding normalSort = sortObject_.GetComponent<ShopItemSortBuilding>();
			normalSort.onNormal ();
			onClose();
		}
		else if (paramId_ == "building") {
			BuildingsItemSort normalSort = sortObject_.GetComponent<BuildingsItemSort>();
			normalSort.onNormal ();
			onClose();
		}
		else if (paramId_ == "inventoryBuilding") {
			InventorySortBuilding normalSort = sortObject_.GetComponent<InventorySortBuilding>();
			normalSort.onNormal ();
			onClose();			
		}
	}
	
	/// <summary>
	/// 価格ボタン押下.
	/// </summary>
	private void onPrice()
	{
		// Only draft, support and nationalPower have a price branch, which matches the screens
		// that add price_ in setup.
		if (paramId_ == "draft") {
			ShopItemSortBuilding priceSort = sortObject_.GetComponent<ShopItemSortBuilding>();
			priceSort.onPrice();
			onClose();
		}
		else if (paramId_ == "support") {
			ShopItemSortItem priceSort = sortObject_.GetComponent<ShopItemSortItem>();
			priceSort.onPrice();
			onClose();
		}
		else if (paramId_ == "nationalPower") {
			ShopItemSortBuilding priceSort = sortObject_.GetComponent<ShopItemSortBuilding>();
			priceSort.onPrice();
			onClose();
		}
	}
	
	/// <summary>
	/// 大きさボタン押下.
	/// </summary>
	private void onSize()
	{
		// support has no branch here, matching setup, which gives that screen no size button.
		if (paramId_ == "draft") {
			ShopItemSortBuilding sizeSort = sortObject_.GetComponent<ShopItemSortBuilding>();
			sizeSort.onSize();
			onClose();
		}
		else if (paramId_ == "nationalPower") {
			ShopItemSortBuilding sizeSort = sortObject_.GetComponent<ShopItemSortBuilding>();
			sizeSort.onSize();
			onClose();
		}
		else if (paramId_ == "building") {
			BuildingsItemSort sizeSort = sortObject_.GetComponent<BuildingsItemSort>();
			sizeSort.onSize();
			onClose();
		}
		else if (paramId_ == "inventoryBuilding") {
			InventorySortBuilding sizeSort = sortObject_.GetComponent<InventorySortBuilding>();
			sizeSort.onSize();
			onClose();			
		}

	}
	
	/// <summary>
	/// 所有ボタン押下.
	/// </summary>
	private void onPosession()
	{
		// Possession sorting exists only on the building screen, the one id that adds possession_.
		if (paramId_ == "building") {
			BuildingsItemSort possessionSort = sortObject_.GetComponent<BuildingsItemSort>();
			possessionSort.onPossession();
			onClose();
		}
	}
	
	/// <summary>
	/// グレードボタン押下.
	/// </summary>
	private void onGrade()
	{
		// Grade sorting exists only on the inventoryBuilding screen, the one id that adds grade_.
		if (paramId_ == "inventoryBuilding") {
			InventorySortBuilding gradeSort = sortObject_.GetComponent<InventorySortBuilding>();
			gradeSort.onGrade();
			onClose();			
		}
	}
	
	/// <summary>
	/// ボタン座標設定.
	/// </summary>
	private void setPosition()
	{
		// sum is the total width of the row: n buttons plus n-1 gaps. With the low width of 170
		// and three buttons, sum = 2*(170+80)+170 = 670.
		int sum = 0;
		for(int i=0; i<buttons_.Count - 1; ++i){
			sum += buttonWidth_ + ButtonOffset_g;
		}
		sum += buttonWidth_;
		
		foreach(UIButton btn in buttons_){
		    Vector3 pos = btn.transform.localPosition;
		    // Starts at the left edge -sum/2, moves half a button right to reach the first center,
		    // then adds one width plus gap per index. For sum 670 this gives -335+85 = -250, then
		    // 0 and 250, so the row is centered on x=0. The >>1 halves with integer truncation,
		    // and IndexOf returns each button's slot because each button is added once.
		    pos.x = -(sum >> 1) + (this.buttonWidth_ >> 1) + (buttonWidth_ + ButtonOffset_g) * buttons_.IndexOf(btn);
		    btn.transform.localPosition = pos;
			// Buttons become visible only here, after they have been placed.
			btn.gameObject.SetActiveRecursively(true);
		}
	}
}
