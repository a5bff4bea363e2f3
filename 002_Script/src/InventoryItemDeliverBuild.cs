/// <summary>
/// 派遣用の建物リストアイテム
/// </summary>
using UnityEngine;
using System.Collections;

/// <summary>
/// List entry for a building in the dispatch list. init fills it from the entry object and the
/// tables, and a tap toggles Selected unless the building cannot be sold.
/// </summary>
public class InventoryItemDeliverBuild : InventoryItem
{
    public SpriteText  grade_g;          // グレード
    public SpriteText  level_g;          // レベル（次の進化までの経路）
    public SpriteText  levelMax_g;       // レベルがMAXだったらこっちを
    public UIButton    sellButton_g;
    public UIButton    sellButton2_g;
    public ExpObject   expObj_g;         // 経験値バー(UI）
    public PackedSprite selectItem_g;    // 選択アイテム

    /// <summary>
    /// Component of the popup instantiated in createPopup; dispInfo on it is called each time the
    /// popup is shown.
    /// </summary>
    private InventoryItemPopup  itemPopup_;             // インベントリのポップアップ

    /// <summary>
    /// Read once in createPopup and passed to dispInfo.
    /// </summary>
    private BuildingCategory    category_;              // 建物種別
    /// <summary>
    /// Cleared in init when SellPrice is -1; onSelect then ignores taps.
    /// </summary>
    private bool                isSell_ = true;         // 売却可能かどうか


    public override void init(InventoryItemObject obj, int no, bool isBottomLine)
    {
        // Must run first, since the helpers below read itemObj_.
        base.init(obj, no, isBottomLine);

        // 選択状態
        selectItem_g.gameObject.active = obj.Selected;

        BuildingsTableAccessor tableAccessor = Singleton<BuildingsTableAccessor>.Instance;
        itemName_g.Text = tableAccessor.getName(obj.BuildingTypeId);    // 名前
        desc_g.Text = tableAccessor.getDesc(obj.BuildingTypeId);        // 説明文

        // ポップアップ作成
        createPopup();

        // ポップ
        popup(true);

        // 下段ライン
        if (isBottomLine) {
            // Moves the popup from its created y of -93 to 128.
            setBottomLine();
        }

        // 格を設定
        grade();

        // レベル（次の進化までの経験値）
        level();

        // 経験値バー（UI）
        exp();

        // 売却できない場合は選択できない
        if(obj.SellPrice == -1) {
            sellButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            sellButton2_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            isSell_ = false;
        }

        loadIcon(obj.BuildingTypeId);
    }

    // 格を計算する
    private void grade()
    {
        grade_g.Text = itemObj_.Grade.ToString();
    }

    // レベルを計算する
    private void level()
    {
        int needExp = Singleton<LevelUpTableAccessor>.Instance.getNeedExp(itemObj_.LevelupTypeId);
        // A need-exp of 0 shows the max label in place of the level number.
        if (needExp == 0) {
            levelMax_g.gameObject.active = true;
            level_g.Text = string.Empty;
            level_g.gameObject.active = false;
        } else {
            level_g.Text = itemObj_.Level.ToString();
            levelMax_g.gameObject.active = false;
        }
    }

    // 次の格上げまでの経験値バー
    private void exp()
    {
        int needExp = Singleton<LevelUpTableAccessor>.Instance.getNeedExp(itemObj_.LevelupTypeId);
        int exp     = itemObj_.Exp;
        // Example: needing 100 with 40 held sets the bar to 40 of 100.
        expObj_g.Max = needExp;
        expObj_g.Exp = exp;
    }


    //-----------------------------------------------------------------------
    // アイテム画像をサーバーから取得
    private void loadIcon(string buildingId)
    {
        // Entries without an icon component skip loading.
        if (null == itemIcon_g) {
            return;
        }

        string iconfile = Singleton<ItemsTableAccessor>.Instance.getIconName(itemObj_.ItemId);
        if (iconfile == null) {
            Debug.LogError("error: icon name not found " + buildingId);
            return;
        }

        // レアリティ代入
        itemIcon_g.load(AssetPathConverter.convertUnity3dUrl(iconfile), itemObj_.Grade);
    }


    // 選択した
    private void onSelect()
    {
        if(isSell_ == false) {
            return;
        }

        // Toggles the Selected flag on the shared entry object, so the list sees the change.
        if (itemObj_.Selected) {
            itemObj_.Selected = false;
        }
        else {
            itemObj_.Selected = true;
        }

        selectItem_g.gameObject.active = itemObj_.Selected;

        // コールバックして成功してなかったらキャンセルする
        if(OnSelectedFunc != null && !OnSelectedFunc(itemObj_)) {
            itemObj_.Selected = false;
            selectItem_g.gameObject.active = false;
        }
    }

    // 選択状態を更新する
    public void update()
    {
        // Always clears the selection, both the flag and the marker.
        itemObj_.Selected = false;
        selectItem_g.gameObject.active = itemObj_.Selected;
    }

    // アイテム詳細
    private void onDetailName()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

        // Exec is true only when the entry is not selected.
        bool exec = itemObj_.Selected ? false : true;
        Hashtable data = new Hashtable() { { "ItemObj", itemObj_ }, { "Exec", exec } };
        ServiceLocator<WindowController>.Instance.create("InventoryBuildDetailWindow", "deriver", data, true, false, false, detailWindowCallback);
    }

    //------------------------------------------------------
    // 説明文矢印
    private void createPopup()
    {
        popup_g = (GameObject)Instantiate(SceneResources.load<GameObject>("InventoryItemPopup"));
        popup_g.transform.parent = transform;

        // Placed below the entry at y -93, with z -1 in front of it.
        Vector3 pos = new Vector3(0, -93, -1f);
        popup_g.transform.localPosition = pos;

        category_ = Singleton<BuildingsTableAccessor>.Instance.getCategoryType(itemObj_.BuildingTypeId);
        itemPopup_ = popup_g.GetComponent<InventoryItemPopup>();
        itemPopup_.setup(itemObj_);
    }

    // 説明文矢印を表示する
    // show: ポップアップフラグ
    public override void popup(bool show)
    {
        popup_g.SetActiveRecursively(show);
        if (show) {
            // 建物をタイプにより、表示する情報を変える
            itemPopup_.dispInfo(category_);
        }
    }

    // アイテムの詳細ウィンドウのコールバック
    // winResult: ウィンドウのコールバック結果
    private void detailWindowCallback(WindowController.WindowResult winResult)
    {
        // A buy result from the detail window goes through onSelect, so it toggles the selection
        // under the same rules as a tap.
        if (winResult.id == WindowController.WindowResultId.buy) {
            onSelect();
        }
    }
}
