/*
 * Row of building category buttons that tells the parent object which category was chosen and
 * moves a highlight frame onto that button. Start picks the first filter enumerated from
 * filterTable_ that has at least one building draft, falling back to product, and selects it
 * through changeClassifyNoSound, whereas each button handler sends changeClassify. Selecting a
 * category deactivates its own button so it cannot be pressed again and reactivates all the
 * others.
 */
using UnityEngine;
using System.Collections.Generic;

public class buildingsClassify : MonoBehaviour 
{
	// 建物分類ボタン
	public UIButton product_g;			// 設備
	public UIButton castleTown_g;		// 城下町
	public UIButton tactics_g;			// 作戦
	public UIButton friend_g;			// 友好
	public UIButton decoration_g;		// 装飾
	public UIButton topography_g;		// 地形
	public PackedSprite select_g;		// 選択項目
	
	public enum BuildingsClassifyId 
	{
		product = 0,
		castle_town,
		tactics,
		friend,
		decoration,
		topography,
	}
	
	/// <summary>
	/// Maps each building filter to its category; the order in which its keys are enumerated
	/// decides which category Start picks when several filters have drafts.
	/// </summary>
	private static Dictionary<BuildingFilter, BuildingsClassifyId> filterTable_ = new Dictionary<BuildingFilter, BuildingsClassifyId> 
	{
		{BuildingFilter.product, 	BuildingsClassifyId.product},
		{BuildingFilter.castleTown, BuildingsClassifyId.castle_town},
		{BuildingFilter.tactics, 	BuildingsClassifyId.tactics},
		{BuildingFilter.friend,		BuildingsClassifyId.friend},
		{BuildingFilter.decoration,	BuildingsClassifyId.decoration},
		{BuildingFilter.topography,	BuildingsClassifyId.topography},
	};
	
	// Use this for initialization
	void Start () {
		BuildingsClassifyId classifyId = BuildingsClassifyId.product;
		foreach (BuildingFilter filterId in filterTable_.Keys) {
			int buildingCount = ServiceLocator<BuildingDrafts>.Instance.getFilterCount(filterId);
			if (buildingCount > 0) {
				classifyId = filterTable_[filterId];
				break;
			}
		}
		// 先頭表示位置の設定
		setSelectPos(classifyId);
	}
	
	/// <summary>
	/// Each handler messages the parent before moving the frame, so the parent already holds the
	/// new category when the pressed button is deactivated.
	/// </summary>
	void onProduct() {
		// 受け渡し
		transform.parent.gameObject.SendMessage("changeClassify", BuildingsClassifyId.product);
		// 新規位置変更
		setSelectPos(product_g, BuildingsClassifyId.product);
	}
	void onCastleTown() {
		// 受け渡し
		transform.parent.gameObject.SendMessage("changeClassify",BuildingsClassifyId.castle_town);
		// 新規位置変更
		setSelectPos(castleTown_g, BuildingsClassifyId.castle_town);
	}
	void onTactics() {
		// 受け渡し
		transform.parent.gameObject.SendMessage("changeClassify",BuildingsClassifyId.tactics);
		// 新規位置変更
		setSelectPos(tactics_g, BuildingsClassifyId.tactics);
	}
	void onFriend() {
		// 受け渡し
		transform.parent.gameObject.SendMessage("changeClassify",BuildingsClassifyId.friend);
		// 新規位置変更
		setSelectPos(friend_g, BuildingsClassifyId.friend);
	}
	void onDecoration() {
		// 受け渡し
		transform.parent.gameObject.SendMessage("changeClassify",BuildingsClassifyId.decoration);
		// 新規位置変更
		setSelectPos(decoration_g, BuildingsClassifyId.decoration);
	}
	void onTopography() {
		// 受け渡し
		transform.parent.gameObject.SendMessage("changeClassify",BuildingsClassifyId.topography);
		// 新規位置変更
		setSelectPos(topography_g, BuildingsClassifyId.topography);
	}
	
	// 選択枠表示位置を移動
	/// @param ButtonId: 該当ボタン名
	/// @param CategoryId: 該当カテゴリ
	private void setSelectPos(UIButton button, BuildingsClassifyId id) {
		//カテゴリボタンをすべて有効に
		enableClassifyAll(true);
		// この処理を実行してるボタンを無効化して入力しないように
		enableClassify(button, false);
		
		// The frame takes the button's local position moved 0.175 toward negative z, and plays the
		// animation indexed by the category's hash code, which for an enum is its underlying
		// value, so topography plays animation 5.
		Vector3 pos = button.transform.localPosition;
		pos.z = pos.z - .175f;
		select_g.transform.localPosition = pos;
		select_g.PlayAnim(id.GetHashCode());
	}
	
	/// カテゴリ表示位置だけを移動(ClassifyCategory参照)
	/// @param id	カテゴリーID
	private void setSelectPos(BuildingsClassifyId id) 
	{
		// Rebuilt on each call because it refers to instance button fields; it lists every enum
		// member, so idTable[id] finds a button for any defined category.
		var idTable = new Dictionary<BuildingsClassifyId, UIButton> {
			{ BuildingsClassifyId.product, 	product_g },
			{ BuildingsClassifyId.castle_town, 	castleTown_g },
			{ BuildingsClassifyId.tactics, 		tactics_g },
			{ BuildingsClassifyId.friend,		friend_g },
			{ BuildingsClassifyId.decoration,	decoration_g },
			{ BuildingsClassifyId.topography,		topography_g },
		};
		
		// 受け渡し
		transform.parent.gameObject.SendMessage("changeClassifyNoSound", id);
		// 座標調整
		setSelectPos(idTable[id], id);
	}
	
	//カテゴリボタンを有効にする
	private void enableClassifyAll(bool flg)
	{
		// Deactivating the GameObjects hides the buttons as well as blocking their input.
		product_g.gameObject.active = flg;
		castleTown_g.gameObject.active = flg;
		tactics_g.gameObject.active = flg;
		friend_g.gameObject.active = flg;
		decoration_g.gameObject.active = flg;
		topography_g.gameObject.active = flg;
	}
	
	// ボタン有効無効設定
	private void enableClassify(UIButton button, bool flg) {
		button.gameObject.active = flg;
	}
}
