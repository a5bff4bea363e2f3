/*
 * List entry for a building in the grade-up inventory. init fills the labels, popup, level and
 * experience bar. The grade-up button is shown only when the need-exp is 0, the grade is below the
 * cap from the defines table, and the building is not fabric. Pressing that button passes the
 * entry to CallbackOnEvolution, and the detail action opens the detail window with isAllocate_ as
 * its Exec value.
 */
using System.Collections;
/// <summary>
/// 特進用のアイテムリスト
/// </summary>
using UnityEngine;

public class InventoryItemEvolutionBuild : InventoryItem
{
    //--------------------------------------------------
    // 定数
    //--------------------------------------------------
    private const int cbt1_evolution_grade_max = 2;

    //--------------------------------------------------
    // 部品オブジェクト
    //--------------------------------------------------
    public SpriteText grade_g;          // グレード
    public SpriteText level_g;          // レベル（次の進化までの経路）
    public SpriteText levelMax_g;       // レベルがMAXだったらこっちを
    public UIButton   evolution_g;	    // 格上げボタン
    public ExpObject  expObj_g;	        // 成長ゲージ

    //--------------------------------------------------
    // 経験値ポップアップ
    private InventoryItemPopup itemPopup_;
    /// <summary>
    /// Read in createPopup and passed to dispInfo each time the popup is shown.
    /// </summary>
    private BuildingCategory category_;		    // 建物種別

    // 配置済みで使用中の建物か
    private bool isAllocate_;

    public delegate void OnEvolutionCallback(InventoryItemObject obj);

    /// <summary>
    /// Null until set through CallbackOnEvolution; onEvolution checks for null.
    /// </summary>
    private OnEvolutionCallback onEvolutionCallback_;

    /// <summary>
    /// Grade cap from the defines table; evolutionButton shows the button only below it.
    /// </summary>
    private int evolutionGradeMax_;

    //--------------------------------------------------
    // プロパティ
    //--------------------------------------------------
    public OnEvolutionCallback CallbackOnEvolution {
        get {
            return onEvolutionCallback_;
        }
        set {
            onEvolutionCallback_ = value;
        }
    }

    //--------------------------------------------------
    // 初期化
    //--------------------------------------------------
    public override void init(InventoryItemObject obj, int no, bool isBottomLine)
    {
        base.init(obj, no, isBottomLine);

        // Read before evolutionButton runs, since the button test compares against it.
        evolutionGradeMax_ = Singleton<DefinesTableAccessor>.Instance.getBuildingGradeCap();

        BuildingsTableAccessor tableAccessor = Singleton<BuildingsTableAccessor>.Instance;
        itemName_g.Text = tableAccessor.getName(obj.BuildingTypeId);  // 名前
        desc_g.Text = tableAccessor.getDesc(obj.BuildingTypeId);      // 説明文

        // Creates popup_g and itemPopup_ before popup(true) and setBottomLine use them.
        createPopup();               // ポップアップ作成

        popup(true);		        // 矢印

        if (isBottomLine) {
            setBottomLine();
        }

        // 格を設定
        grade();

        // レベル（次の進化までの経験値）
        level();

        // 経験値バー（UI
        exp();

        // 格上げボタンを出すかどうかの判定
        evolutionButton();

        loadIcon(obj.BuildingTypeId);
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

        // The grade chooses the icon variant.
        itemIcon_g.load(AssetPathConverter.convertUnity3dUrl(iconfile), itemObj_.Grade);
    }



    // アイテム詳細
    private void onDetailName()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

        Hashtable data = new Hashtable() { { "ItemObj", itemObj_ }, { "Exec", isAllocate_ } };
        ServiceLocator<WindowController>.Instance.create("InventoryBuildDetailWindow", "build", data, true, false, false, detailWindowCallback);
    }

    // 格上げ
    private void onEvolution()
    {
        // With no callback set, pressing the button does nothing.
        if(onEvolutionCallback_ != null) {
            onEvolutionCallback_(itemObj_);
        }
    }

    //--------------------------------------------------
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
        int exp = itemObj_.Exp;
        // The bar maximum is the need-exp for the current key, and the fill is the held
        // experience.
        expObj_g.Max = needExp;
        expObj_g.Exp = exp;
    }

    // ファブリック判定
    private bool isFabric(string buildingTypeId)
    {
        bool bFlag = false;

        // Only the fabric category counts.
        if(Singleton<BuildingsTableAccessor>.Instance.getCategoryType(buildingTypeId) == BuildingCategory.fabric) {
            bFlag = true;
        }

        return bFlag;
    }

    // 特進ボタンの表示・非表示
    private void evolutionButton()
    {
        int needExp = Singleton<LevelUpTableAccessor>.Instance.getNeedExp(itemObj_.LevelupTypeId);

        // 必要経験値が0　&& 格が上限未満　&& ファブリック以外　でアクティブにする
        if(needExp == 0 && itemObj_.Grade < evolutionGradeMax_ && !isFabric(itemObj_.BuildingTypeId)) {
            evolution_g.gameObject.active = true;
        } else {
            evolution_g.gameObject.active = false;
        }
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
        // Shows or hides the popup object; when shown, the info for the stored category is
        // refreshed.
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
        if (winResult.id == WindowController.WindowResultId.buy) {
        }
    }
}
