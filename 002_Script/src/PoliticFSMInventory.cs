/*
 * Lets the player take a building out of the storage inventory and place it on the map. The
 * menuWait state opens the inventory window and waits for its close callback. A chosen item id
 * sends control to putBuilding, which spawns a tinted preview building and moves it with taps,
 * drags or the camera centre. When decide is pressed, the building is placed. Placement finishes
 * through a callback that returns to menuWait, so the window reopens after every placement until
 * the player closes it empty or cancels. selectBuilding_ is the preview shared by all these steps,
 * and backupZ_ holds the depth to restore on it.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 施設(ビルディング)倉庫管理クラス
/// </summary>
public class PoliticFSMInventory : PoliticFSMBase
{
	private const float defaultWaitTime = 0.5f; // イベント発生待機時間

    private PoliticMap map_;
    private PoliticOperator operator_;
    private PoliticBuildingInventory inventory_;    // 倉庫に格納されている施設一覧
	private PoliticFields fields_;
	private PoliticBuildingList buildingList_;
	private PoliticMapCamera camera_;
    private PoliticButton button_;

    /// <summary>
    /// Swipe setting saved when menuWait is entered and written back when it exits, because this
    /// class turns swiping off and on while the window and a drag are active.
    /// </summary>
    private bool canSwipe;
    private string selectId_;   // 倉庫から選択されたアイテムID
    private bool isWindowClosed_;   // 倉庫のウィンドウ閉じたフラグ
    private bool dragBuilding_;  // 建物ドラッグ中
	/// <summary>
	/// Zero means the preview has not been raised yet. Otherwise it holds the value returned by
	/// SetPosZ(200), which is handed back to SetPosZ when the preview is placed or destroyed.
	/// </summary>
	private float backupZ_;


    /// <summary>
    /// Kept between reopenings of the window, so after a placement the inventory opens again with
    /// the filter the player last chose.
    /// </summary>
    private int filterIndex_;   // 絞込み画面のインデックス番号
    private bool isRunning_;    // 建物配置中

    private float waitTimer_;	// 待機用タイマー
	public PoliticBuilding selectBuilding_;  // 倉庫から出した建物

	/// <summary>
	/// Normal preview tint. SelectingColor_g below has a red channel of 1.5 and is used only while
	/// the preview is being dragged.
	/// </summary>
	private Color SelecColor_g = new Color(1, 0, 0, 0.5f);
	private Color SelectingColor_g = new Color(1.5f, 0, 0, 0.5f);

	public PoliticFSMInventory(PoliticMap map) : base(map)
	{
		// 引数を保持
		map_ = map;
		operator_ = map_.Operator;
		inventory_ = map_.Inventory;
		fields_ = map.Fields;
		buildingList_ = map.BuildingList;
		camera_ = map_.RenderCamera.GetComponent<PoliticMapCamera>();
        button_ = Politic.PoliticButton.GetComponent<PoliticButton>();

		dragBuilding_ = false;

		transition(menuWait);
	}

    public static PoliticFSMInventory create(PoliticMap map)
	{
		return new PoliticFSMInventory(map);
	}

    /// <summary>
    /// Menu state. Signal Enter runs on entry, Execute on each update and Exit on exit, as every state in
    /// these files handles them; entry saves the swipe setting that exit restores.
    /// </summary>
    private int menuWait(int signal)
    {
        switch (signal) {
        case FSMBase.Signal.Enter:
            canSwipe = camera_.CanSwipe;
            camera_.CanSwipe = false;
			operator_.IsUpdateBuildingInfo = false;
            operator_.lockOperate();

            // Reset on every entry so that a close from an earlier opening is not taken as a new
            // choice.
            isWindowClosed_ =false;
            ServiceLocator<PoliticItemInventory>.Instance.setup();
            Hashtable hash = new Hashtable();
            hash.Add("mapId", Map.MapInfo.MapId);
            hash.Add("filterIndex", filterIndex_);
            ServiceLocator<WindowController>.Instance.setMaskCamera(WindowController.WindowMaskCamera.uiCamera);
            // The close callback is the only place that sets isWindowClosed_, selectId_ and
            // filterIndex_, so the Execute branch waits for it before acting.
            ServiceLocator<WindowController>.Instance.create("InventoryWindow", "Inventory", hash, true, false, false, windowClosedCallback);

            operator_.SelectBuilding = null;
            break;
        case FSMBase.Signal.Execute:
            if (checkChangeMode()) {
                break;
            }

            if (isWindowClosed_) {
                // An empty name in the close result means nothing was picked, so the mode is
                // cancelled instead of placing a building.
                if (selectId_ != string.Empty) {
                    transition(putBuilding);     // 配置モードへ
                } else {
                    cancelNowMode();
                }
            } else if(operator_.IsCancelClick){
                cancelNowMode();
            }
            break;
        case FSMBase.Signal.Exit:
            operator_.unlockOperate();
            operator_.IsUpdateBuildingInfo = true;
            camera_.CanSwipe = canSwipe;
            break;
        }

        return 0;
    }

	/// <summary>
	/// 設置中
	/// </summary>
	private int putBuilding(int signal)
	{
        switch (signal) {
        case FSMBase.Signal.Enter:
            lockOnlyReturnSp();
            button_.enebleActionMsg(PoliticFSMUpdater.Mode.Construction);

            // Builds the preview from selectId_, as set by the window callback, and registers it
            // with the operator so the cursor model attaches to it.
            createSelectBuilding(selectId_);
            operator_.SelectBuilding = selectBuilding_;
            operator_.SelectBuilding.attachCursorModel();

            isRunning_ = false;
            break;
        case FSMBase.Signal.Execute:
            // Set while deployInventory is running, so decide presses and drag input are ignored
            // until the placement callback clears it.
            if (isRunning_) {
                break;
            }

            if (!checkChangeMode()) {
                Vector2 posP = fields_.getWorldToGridPosition(camera_.CursolPosition);

                if (operator_.IsDecide) {
                    // 決定ボタンが押されたらマップへ設置
                    isRunning_ = true;
                    changeReturnButtonControlState(false);
                    // The callback runs when placement is done. It re-enables the return button
                    // and goes back to menuWait, which reopens the inventory.
                    setSelectBuilding(posP, () => {
                        isRunning_ = false;
                        changeReturnButtonControlState(true);
                        transition(menuWait);
                    });
                } else {
                    // 移動中はZ座標を変更して表示
                    if (backupZ_ == 0) {
                        // Only the first idle update raises the preview, because backupZ_ stays
                        // non-zero until setSelectBuilding resets it.
                        backupZ_ = selectBuilding_.Model.SetPosZ(200);
                    }
                }

                if (operator_.IsGridInTap2) {
                    selectBuilding_.GridPosition = posP;
                    selectBuilding_.changeColor(SelecColor_g, 0f);
                } else if (operator_.IsGridInClickSp) {
                    // A press starts a drag only if the picked building is the preview itself.
                    // Swiping is turned off so the camera stays still while the preview moves.
                    if (selectBuilding_ == operator_.checkPick()) {
						camera_.CanSwipe = false;
                        dragBuilding_ = true;
                        selectBuilding_.changeColor(SelectingColor_g, 0f);
                    }
                } else if (operator_.IsGridInDrag || operator_.IsGridOverDrag) {
                    // Without a building drag the input is a camera swipe, so the preview follows
                    // the screen centre and stays in view.
                    if (!dragBuilding_) {
                        posP = fields_.getWorldToGridPosition(camera_.CenterPosition);
                    }
                    selectBuilding_.GridPosition = posP;
                } else if (operator_.IsGridInClickUpSp) {
					camera_.CanSwipe = true;
                    dragBuilding_ = false;
                    selectBuilding_.changeColor(SelecColor_g, 0f);
                }
            }
            break;
        case FSMBase.Signal.Exit:
			// setSelectBuilding clears selectBuilding_ but not operator_.SelectBuilding. The
			// cursor is therefore detached from the placed building, and destroySelectBuilding
			// only removes a preview that was never placed.
			operator_.SelectBuilding.detachCursorModel();
            destroySelectBuilding();
            operator_.SelectBuilding = null;
            unlockOnlyReturnSp();
			break;
		}

		return 0;
	}

	private int putWait(int signal)
	{
		switch (signal) {
		case FSMBase.Signal.Enter:
			lockOnlyReturnSp();
			waitTimer_ = 0;
			break;
		case FSMBase.Signal.Execute:
			waitTimer_ += Time.deltaTime;
			if (waitTimer_ >= defaultWaitTime) {
				transition(menuWait);
			}
			break;
		case FSMBase.Signal.Exit:
			unlockOnlyReturnSp();
			break;
		}

		return 0;
	}

	/// <summary>
	/// 施設を選択した施設に切り替える
	/// </summary>
	private bool createSelectBuilding(string buildingTypeId)
	{
		// Any earlier preview is destroyed first so that only one exists at a time.
		if (selectBuilding_) {
			GameObject.Destroy(selectBuilding_.gameObject);
		}

		PoliticBuildingParameter param = inventory_.get(selectId_);
		Vector2 posW = Vector2.zero;
		selectBuilding_ = buildingList_.createMenuBuilding(param, posW);
		selectBuilding_.Model.IsValidCollision = true;
		selectBuilding_.changeColor(SelecColor_g, 0f);

		// Starts at the grid cell under the camera centre, the same cell the drag branch uses when
		// no building is held.
		selectBuilding_.GridPosition = fields_.getWorldToGridPosition(camera_.CenterPosition);

		// Viewport反映用に強制的に当たり判定を無効化する
		selectBuilding_.Model.IsForceHit = true;

		return true;
	}

    /// <summary>
    /// 倉庫から出した建物を倉庫に戻す。
    /// </summary>
    private bool destroySelectBuilding()
    {
        if (selectBuilding_) {
            // GameObject.Destroy takes effect at the end of the frame, so the model can still be
            // reached afterwards to reset its hit flag and depth.
            GameObject.Destroy(selectBuilding_.gameObject);
            selectBuilding_.Model.IsForceHit = false;
            selectBuilding_.Model.SetPosZ(backupZ_);
            selectBuilding_ = null;
        }

        return true;
    }

	/// <summary>
	/// 倉庫から出した建物を配置
	/// </summary>
	private void setSelectBuilding(Vector2 gridPos, Callback callback)
	{
		// Nothing to place if the preview was already handed off or destroyed.
		if (!selectBuilding_) {
			return;
		}

		// 倉庫から出して選択された施設
		PoliticBuilding building = selectBuilding_;

		// Viewport反映用
		selectBuilding_.Model.IsForceHit = false;
		selectBuilding_.Model.SetPosZ(backupZ_);
		backupZ_ = 0;

		// 出した建物だと分からなくするため、nullに設定
		selectBuilding_ = null;

		// With selectBuilding_ already null, destroySelectBuilding in the Exit of putBuilding
		// leaves this placed building alone. The white tint replaces the preview colour.
		building.changeColor(Color.white, 0f);

		// 倉庫から取り出したものを設置
		building.deployInventory(callback);
		// Buildings whose ConnectChipType is not none have their model hidden once deployed.
		if (building.ConnectChipType != BuildingsTableAccessor.ConnectChipType.none) {
			building.Model.IsVisible = false;
		}

		// Drag and swipe state are reset here because the decide press may arrive in the middle of
		// a drag.
		camera_.CanSwipe = true;
		dragBuilding_ = false;
	}

    /// <summary>
    /// 倉庫画面閉じた時呼ばれる
    /// </summary>
	private void windowClosedCallback(WindowController.WindowResult result)
	{
		// Runs from the window controller. menuWait reads these three fields on its next Execute.
		isWindowClosed_ = true;             // 倉庫から選択された
		filterIndex_ = result.num;
		selectId_ = result.name;
	}
}
