/*
 * Two-button variant of the sort selector for items, with normal and price. Awake registers the
 * buttons, selects normal and looks up the ShopWindow, so the handlers work before init. init
 * reapplies the stored selection and rewrites both labels on every call.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///  ショップアイテムソートボタン
/// </summary>
public class ShopItemSortItem : ShopItemSort {
	/// <summary>
	/// Values match list_ indices: normal 0, price 1.
	/// </summary>
	private enum	SortItem {
		normal	= 0,
		price,
	}
	public	UIButton	normal_g;
	public	UIButton	price_g;
	private	bool		toggle_;
	private	UIButton	selected_;
	private	SortItem		selectedId_;
	private ShopWindow	win_;

	void Awake()
	{
		// 初期化
		list_ = new List<UIButton>();

		// normal_g, price_g and win_g must already be assigned when Awake runs, since they are
		// used right away.
		addButton(normal_g);
		addButton(price_g);
		setButton(normal_g, SortItem.normal);			//初期表示位置はnormal
		toggle_ = false;
		win_ = win_g.GetComponent<ShopWindow>();
	}

	public override void init()
	{
		//　注意：　他画面に遷移した足とき　Initはよばれない　復帰時　dispがよびだされ初期化が実行される
		setButton(selected_, selectedId_);		//ユーザからの選択状態を保持

		SpriteText n_key = normal_g.transform.FindChild("text").GetComponent<SpriteText>();
		SpriteText p_key = price_g.transform.FindChild("text").GetComponent<SpriteText>();
		n_key.Text = Singleton<MessageTableAccessor>.Instance.getMessage("SP_MSG_SHOP_SORT_NORMAL");
		p_key.Text = Singleton<MessageTableAccessor>.Instance.getMessage("SP_MSG_SHOP_SORT_PRICE");
	}

	/// <summary>
	/// Example: with sortItemy_g 100, the default offset 25 and price selected, price sits at 100
	/// and normal at 75.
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
			// ソートボタン
			if (i != selectedId_.GetHashCode()) {
				UIButton button = list_[i];
	
				pos = button.transform.localPosition;
				pos.y = iy;
				button.transform.localPosition = pos;
	
				iy -= sortItemOffsety_g;
			}
		}
	}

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
		setButton(normal_g, SortItem.normal);
		win_.onSortButtonClicked(ShopUpdate.ShopSortType.normal);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}
	
	public void onPrice()
	{
		setButton(price_g, SortItem.price);
		win_.onSortButtonClicked(ShopUpdate.ShopSortType.price);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}

	private void setButton(UIButton button, SortItem id) {
		enableButtonAll(false);

		//選択したボタンを表示
		enableButton(button, true);

		selected_ = button;
		selectedId_ = id;
		setPosition();
	}
	
	private void enableButton(UIButton uiButton, bool visible)
	{
		// Expects a non-null button.
		uiButton.gameObject.SetActiveRecursively(visible); 
	}
	
	private void enableButtonAll(bool visible)
	{
		normal_g.gameObject.SetActiveRecursively(visible);
		price_g.gameObject.SetActiveRecursively(visible);
	}

	/// <summary>
	/// Opens the ShopSortIcon window under the name "support" and does not trigger a ShopWindow
	/// sort.
	/// </summary>
	private void onSort()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		ServiceLocator<WindowController>.Instance.create("ShopSortIcon", "support", null, true, false, false, null);
	}
}
