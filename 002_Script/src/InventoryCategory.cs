/*
 * Drives the inventory window's category tab bar of four buttons: inventory, sale, deliver and
 * evolution. Pressing a tab sends "changeCategory" with the tab's id to the parent object, then
 * calls setSelectPos. setSelectPos hides only the pressed button, moves the selection frame over
 * it and plays the frame animation for that tab. Start marks the inventory tab as selected without
 * notifying the parent, and binds the screen placement to the window camera.
 */
using UnityEngine;

public class InventoryCategory : MonoBehaviour {
    /// <summary>
    /// The declared order sets each value's integer: inventory 0, sale 1, deliver 2, evolution 3.
    /// setSelectPos uses that integer as the frame's animation index.
    /// </summary>
    public enum InventoryCategoryId {
    	inventory,	//!< 持ち物
    	sale,		//!< 売却
    	deliver,	//!< 献上
    	evolution,	//!< 進化
    }

    //! 持ち物ボタン
    public UIButton inventory_g;

    //! 売却ボタン
    public UIButton sale_g;

    //! 献上ボタン
    public UIButton deliver_g;

    //! 進化ボタン
    public UIButton evolution_g;

    //! 選択枠
    public PackedSprite select_g;

    //-------------------------------------------------------
    //!< 初期化
    private void Start()
    {
        // This only sets up the visuals. The parent receives no changeCategory message at startup.
        setSelectPos(inventory_g, InventoryCategoryId.inventory);

        // Window camera
        Camera winCamera = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera;
        // The EZScreenPlacement must sit on the same GameObject, or the next line fails on a null
        // reference.
        EZScreenPlacement screenPlace = GetComponent<EZScreenPlacement>();
        screenPlace.SetCamera(winCamera);
    }

    //-------------------------------------------------------
    //!< 持ち物ボタンを押下した時の処理(ターゲット)
    private void onInventory()
    {
        // The parent is told first, then the frame moves. The same pattern is repeated for every
        // tab.
        transform.parent.gameObject.SendMessage("changeCategory", InventoryCategoryId.inventory);

        // 選択枠を移動する
        setSelectPos(inventory_g, InventoryCategoryId.inventory);
    }

    //-------------------------------------------------------
    //!< 売却ボタンを押下した時の処理(ターゲット)
    private void onSale()
    {
        transform.parent.gameObject.SendMessage("changeCategory", InventoryCategoryId.sale);

        // 選択枠を移動する
        setSelectPos(sale_g, InventoryCategoryId.sale);
    }

    //-------------------------------------------------------
    //!< 献上ボタンを押下した時の処理(ターゲット)
    private void onDeliver()
    {
        transform.parent.gameObject.SendMessage("changeCategory", InventoryCategoryId.deliver);

        // 選択枠を移動する
        setSelectPos(deliver_g, InventoryCategoryId.deliver);
    }

    //-------------------------------------------------------
    //!< 選択枠を移動する
    //!< @param	button		操作ボタン
    //!< @param	id			カテゴリ
    void setSelectPos(UIButton button, InventoryCategoryId id)
    {
        // 残りボタンを無効にする
        enableButtonAll(true);
        // All four buttons are shown first, then only the pressed one is hidden. Exactly one tab
        // is hidden at a time, so the current tab can't be pressed again.
        enableButton(button, false);

        // 選択枠を移動する
        Vector3 pos = button.transform.localPosition;
        // The frame takes the button's local position, shifted by -0.2 on z so it sits at a
        // separate depth from the button it covers.
        pos.z -= 0.2f;
        select_g.transform.localPosition = pos;

        // アニメを設定する
        select_g.PlayAnim(id.GetHashCode());
    }

    //-------------------------------------------------------
    //!< ボタン有効フラグを設定する
    void enableButtonAll(bool flg)
    {
        // Deactivating the GameObject hides the button entirely instead of only greying it out.
        inventory_g.gameObject.active = flg;
        sale_g.gameObject.active = flg;
        deliver_g.gameObject.active = flg;
        evolution_g.gameObject.active = flg;
    }

    //-------------------------------------------------------
    //!< ボタン有効フラグを設定する
    void enableButton(UIButton button, bool flg)
    {
        button.gameObject.active = flg;
    }

    //-------------------------------------------------------
    //!< 進化表示ボタンを押す
    void onEvolution()
    {
        transform.parent.gameObject.SendMessage("changeCategory", InventoryCategoryId.evolution);

        // 選択枠を移動する
        setSelectPos(evolution_g, InventoryCategoryId.evolution);
    }
}
