/*
 * Runs a three-button sort dropdown for the buildings window. When closed, only the selected
 * button is active and it sits at the top. Opening it shows all three, with the others stacked
 * below. Choosing a button records it as the selection and tells BuildingsWindow to sort by the
 * matching BuildingsUpdater type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingsItemSort : ShopItemSort
{
	/// <summary>
	/// The values double as indexes into list_, so their order must match the addButton order in
	/// Awake.
	/// </summary>
	private enum SortBuilding {
		normal,
		possession,
		size,
	}

	public UIButton				normal_g;
	public UIButton				possession_g;
	public UIButton				size_g;
	private Boolean		    	toggle_;
	private UIButton			selected_;
	private SortBuilding		selectedId_;
    private BuildingsWindow     win_;

	private void Awake() {
		// Buttons are added in enum order (normal, possession, size) so setPosition can match an
		// index to selectedId_.
		list_=new List<UIButton>();
		addButton(normal_g);
		addButton(possession_g);
		addButton(size_g);	
		setButton(normal_g,SortBuilding.normal);
		toggle_=false;
		win_ = win_g.GetComponent<BuildingsWindow>();
	}

	public override void init() {
		// Re-applies the saved selection so that only that button is active and it is placed at
		// the top.
		setButton(selected_,selectedId_);
		//テキストの取得
		var normalText = normal_g.transform.FindChild("text").GetComponent<SpriteText>();
		var possessionText = possession_g.transform.FindChild("text").GetComponent<SpriteText>();
		var sizeText = size_g.transform.FindChild("text").GetComponent<SpriteText>();

		normalText.Text = Singleton<MessageTableAccessor>.Instance.getMessage("SP_MSG_SHOP_SORT_NORMAL");
		possessionText.Text = Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_NUMPOSSESIONS");
		sizeText.Text = Singleton<MessageTableAccessor>.Instance.getMessage("SP_MSG_SHOP_SORT_SIZE");
	}

	// ソートボタンの配置
	private void setPosition() {
		float y=sortItemy_g;
		// 選択されているボタン
		Vector3 pos=selected_.transform.localPosition;
		pos.y=y;
		selected_.transform.localPosition=pos;
		y-=sortItemOffsety_g;
		// その他のボタン
		for (int i=0;i<list_.Count;i++) {
			// An enum's GetHashCode yields its underlying value, so this skips the selected
			// button's index; with sortItemy_g 0, offset 40 and size selected, size goes to 0,
			// normal to -40 and possession to -80.
			if (i!=selectedId_.GetHashCode()) {
				UIButton button=list_[i];
				pos=button.transform.localPosition;
				pos.y=y;
				button.transform.localPosition=pos;
				y-=sortItemOffsety_g;
			}
		}
	}

	private Boolean checkToggle() {
		// Flips the open state; opening lays out and activates all buttons, while closing changes
		// nothing in this method.
		toggle_=(toggle_==true)?false:true;
		if (toggle_==true) {
			// 開始
			setPosition();
			// ボタンを有効にする
			enableButtonAll(true);
		}
		return toggle_;
	}

	public void onNormal() {
    	setButton(normal_g,SortBuilding.normal);
		win_.onSortButtonClicked(BuildingsUpdater.BuildingsSortType.normal);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}

	public void onPossession() {
    	setButton(possession_g,SortBuilding.possession);
		win_.onSortButtonClicked(BuildingsUpdater.BuildingsSortType.possession);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}

	public void onSize() {
    	setButton(size_g,SortBuilding.size);
		win_.onSortButtonClicked(BuildingsUpdater.BuildingsSortType.size);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}

	private void setButton(UIButton button,SortBuilding id) {
		// Hides all three buttons, then shows only the chosen one, which is the closed-dropdown
		// look.
		enableButtonAll(false);
		enableButton(button,true);
    	selected_=button;
    	selectedId_=id;
    	setPosition();
    }

	private void enableButton(UIButton uiButton,Boolean flg) {
		uiButton.gameObject.SetActiveRecursively(flg);
	}

	private void enableButtonAll(Boolean flg) {
		normal_g.gameObject.SetActiveRecursively(flg);
		possession_g.gameObject.SetActiveRecursively(flg);
		size_g.gameObject.SetActiveRecursively(flg);
	}

	private void onSort () {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        ServiceLocator<WindowController>.Instance.create("ShopSortIcon", "building", null, true, false, false,null);
	}


}
