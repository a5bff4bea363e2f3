/*
 * Drives a three-button building sort selector. Normally only the selected button is visible, at
 * the top position. Picking a button records it, restacks the buttons and asks the ShopWindow on
 * win_g to sort by the matching ShopUpdate.ShopSortType. The first init registers the buttons in
 * list_ in the order normal, price, size, matching SortBuilding values 0, 1 and 2. init must run
 * before any on* handler, because it looks up win_.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///  ショップアイテムソートボタン
/// </summary>
public class ShopItemSortBuilding : ShopItemSort {
	/// <summary>
	/// Values double as list_ indices and are read back through GetHashCode, which for an int-based
	/// enum returns the value itself.
	/// </summary>
	private enum	SortBuilding {
		normal	= 0,
		price,
		size,
	}
	public	UIButton	normal_g;
	public	UIButton	price_g;
	public	UIButton	size_g;
	private	bool		toggle_;
	private	UIButton	selected_;
	private	SortBuilding		selectedId_;
	private ShopWindow	win_;
	private bool first_;

	void Awake()
	{
		// 初期化
		list_ = new List<UIButton>();
		first_ = false;
		toggle_ = false;
	}

	public override void init()
	{
		// first_ guards the one-time setup, so later calls only reapply the stored selection.
		if (first_ == false) {
			addButton(normal_g);
			addButton(price_g);
			addButton(size_g);
			setButton(normal_g, SortBuilding.normal);			//初期表示位置はnormal
			win_ = win_g.GetComponent<ShopWindow>();

			SpriteText n_key = normal_g.transform.FindChild("text").GetComponent<SpriteText>();
			SpriteText p_key = price_g.transform.FindChild("text").GetComponent<SpriteText>();
			SpriteText s_key = size_g.transform.FindChild("text").GetComponent<SpriteText>();
			n_key.Text = Singleton<MessageTableAccessor>.Instance.getMessage("SP_MSG_SHOP_SORT_NORMAL");
			p_key.Text = Singleton<MessageTableAccessor>.Instance.getMessage("SP_MSG_SHOP_SORT_PRICE");
			s_key.Text = Singleton<MessageTableAccessor>.Instance.getMessage("SP_MSG_SHOP_SORT_SIZE");
			first_ = true;
		}  

		//　注意：　他画面に遷移した足とき　Initはよばれない　復帰時　dispがよびだされ初期化が実行される
		setButton(selected_, selectedId_);		//ユーザからの選択状態を保持
	}

	/// <summary>
	/// Places the selected button at sortItemy_g and the others below it in list order, each
	/// sortItemOffsety_g lower. Example: with sortItemy_g 100, the default offset 25 and price
	/// selected, price sits at 100, normal at 75 and size at 50.
	/// </summary>
	private void setPosition()
	{
		float iy = sortItemy_g;

		Vector3 pos = selected_.transform.localPosition;
		pos.y = iy;
		selected_.transform.localPosition = pos;

		iy -= sortItemOffsety_g;
		for (int i=0;i<list_.Count;i++) {
			// 保持しているindex(SortItem)の順に描画される
			//
			//　ソートボタン以外の部分
			if (i != selectedId_.GetHashCode()) {
				UIButton button = list_[i];
	
				pos = button.transform.localPosition;
				pos.y = iy;
				button.transform.localPosition = pos;
	
				iy -= sortItemOffsety_g;
			}
		}
	}

	/// <summary>
	/// Each call flips toggle_. When it becomes true, all buttons are laid out and shown; when
	/// false, nothing else changes.
	/// </summary>
	private	bool checkToggle()
	{
		toggle_ = toggle_ ? false : true;

		if (toggle_) {
			setPosition();
			enableButtonAll(true);
		}
		return toggle_;
	}
	
	public void onNormal()
	{
		setButton(normal_g, SortBuilding.normal);
		win_.onSortButtonClicked(ShopUpdate.ShopSortType.normal);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}
	
	public void onPrice()
	{
		setButton(price_g, SortBuilding.price);
		win_.onSortButtonClicked(ShopUpdate.ShopSortType.price);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}
	
	public void onSize()
	{
		setButton(size_g, SortBuilding.size);
		win_.onSortButtonClicked(ShopUpdate.ShopSortType.size);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}

	private void setButton(UIButton button, SortBuilding id) {
		// All buttons are hidden and only the chosen one shown, so the collapsed selector displays
		// just the current choice.
		enableButtonAll(false);

		//選択したボタンを表示
		enableButton(button, true);

		selected_ = button;
		selectedId_ = id;
		setPosition();
	}
	
	private void enableButton(UIButton uiButton, bool visible)
	{
		// A null button is ignored.
		if (uiButton != null) {
			uiButton.gameObject.SetActiveRecursively(visible); 
		}
	}
	
	private void enableButtonAll(bool visible)
	{
		normal_g.gameObject.SetActiveRecursively(visible);
		price_g.gameObject.SetActiveRecursively(visible);
		size_g.gameObject.SetActiveRecursively(visible);
	}

	private void onSortDraft()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		//アイコン
		ServiceLocator<WindowController>.Instance.create("ShopSortIcon", "draft", null, true, false, false, null);
	}

	private void onSortNationalPower()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// 戦元素力ソートアイコン表示
		ServiceLocator<WindowController>.Instance.create("ShopSortIcon", "nationalPower", null, true, false, false, null);
	}
}
