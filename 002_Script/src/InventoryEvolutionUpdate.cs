/*
 * Builds the page of buildings that may fill the second slot of a grade-up. init gets every
 * building id, and resetItems keeps only those that qualify against the current target: the same
 * type and grade at max level, or any fabric building of the same grade at max level. The page is
 * then sized and the window jumps to page 1. update lays out the page's entries two per row,
 * appends the InventoryEvolutionList row, and returns the combined count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


// 現在所有中の建物を表示する
public class InventoryEvolutionUpdate : InventoryUpdate
{
    //----------------------------------------------------------
    // フィールド
    //----------------------------------------------------------
    private const float itemBasePosYLow_g = -29.0f;
    private const float itemBasePosYHig_g = -64.0f;
    /// <summary>
    /// Default page size, copied into itemDispUpperLimit_ and passed to pageObj.init.
    /// </summary>
    public const int itemDispUpperLimit_g = 2;	// 1ページの表示枚数

    private	const float	itemBasePosX_g    = 0.0f;			// 初期X座標
    /// <summary>
    /// Horizontal step between columns.
    /// </summary>
    private	const float	itemOffsetSizeX_g = 216.0f;			// 次の建物の画像の位置（高速の場合4くらいオーバーラップ）
    /// <summary>
    /// Zero, so every row shares the same y, itemBasePosY_g.
    /// </summary>
    private	const float	itemOffsetSizeY_g = 0.0f;			// 次の建物の画像の位置（高速の場合4くらいオーバーラップ）

    /// <summary>
    /// After this many columns the layout wraps to the next line.
    /// </summary>
    private	const int	itemColumn_g      = 2;				// 建物の最大列
    private const float itemZ_g           = -0.3f;			// 前後

    private const int   itemBottomLine_g  = 3;				// 下線用

    private List<GameObject> dispItem_;		// 表示されているアイテム

    private InventoryEvolutionList	evolutionList_;		// 特進リストへの参照

    /// <summary>
    /// Taken from the evolution list in resetItems and compared against by both filters.
    /// </summary>
    private InventoryItemObject target_ = null;
    private InventoryItemObject ikenie_ = null;

    // プロパティ
    public int	itemDispUpperLimit_ = itemDispUpperLimit_g;	// 1ページの表示枚数
    private float itemBasePosY_g = itemBasePosYLow_g;


    //----------------------------------------------------------
    // メソッド
    //----------------------------------------------------------
    public InventoryEvolutionUpdate(InventoryWindow win, InventoryEvolutionList evolutionList)
    {
        win_            = win;
        evolutionList_  = evolutionList;
        // The same prefab is passed to the evolution list row in update.
        prefabItem_     = SceneResources.load<GameObject>("InventoryEvolutionItem");
        dispItem_       = new List<GameObject>();

        // The evolution list object starts hidden.
        evolutionList_.gameObject.SetActiveRecursively(false);

        if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
            itemBasePosY_g = itemBasePosYLow_g;
        } else {
            itemBasePosY_g = itemBasePosYHig_g;
        }
    }

    // 初期化する
    public override void init(PageObject pageObj, int filterIndex)
    {
        string[] list = ServiceLocator<PoliticBuildingInventory>.Instance.getBuildingsIds();
        setInventoryList(pageObj, list, itemDispUpperLimit_);
    }


    // 建物を表示する
    //
    public override int update(PageObject pageObj)
    {
        int ret = 0;

        Debug.Log("CNT: " + list_.Count.ToString() + ", Begin: " + pageObj.BeginItemNo.ToString() + ", End: " + pageObj.EndItemNo.ToString() + ", DISP: " + pageObj.DispItemNum.ToString());

        // The page entry count plus the evolution row count, which is 0 for an empty list and list
        // count + 1 otherwise.
        ret = updateItem(pageObj.BeginItemNo, pageObj.EndItemNo);
        ret += evolutionList_.update(prefabItem_);
        return ret;
    }

    //--------------
    // アイテムの表示（開始番号、最大表示数を受け取ってそれに合う表示数を返却してくる）
    private int updateItem(int startNo, int endNo)
    {
        dispItem_.Clear();

        int no = 0;
        int column = 0;
        int line = 0;
        bool bBottom = false;
        // endNo is inclusive: Begin 0 and End 1 create two entries.
        for (int i = startNo; i <= endNo; i++) {
            Vector3 pos;
            pos.x = column * itemOffsetSizeX_g;
            pos.y = line * itemOffsetSizeY_g + itemBasePosY_g;

            GameObject item = (GameObject)UnityEngine.Object.Instantiate(prefabItem_);
            dispItem_.Add(item);

            item.transform.parent = this.win_.transform;
            item.transform.localPosition = new Vector3(pos.x, pos.y, itemZ_g);

            InventoryEvolutionItem itemScript = item.GetComponent<InventoryEvolutionItem>();
            // The index in the full list is passed, not the index on the page.
            itemScript.init(list_[i], i, bBottom);
            itemScript.initItem(InventoryEvolutionItem.InventoryEvolutionItemType.normal, evolutionList_);
            itemScript.OnSelectCallback_ = new InventoryEvolutionItem.EvolutionItemCallback(this.win_.selectedEvolution);

            column++;
            if (column == itemColumn_g) {
                column = 0;
                line ++;

                // With two columns, entries from the fifth on the page get the bottom flag.
                if (line >= 2) {
                    bBottom = true;
                }
            }

            no++;
        }
        return no;
    }

    //--------------
    // リストを設定する
    private void setInventoryList(PageObject pageObj, string[] list, int upperLimit)
    {
        // The list is built first, so pageObj.init receives the filtered count.
        resetItems(list);

        pageObj.init(list_.Count, upperLimit);

        win_.jump(1);
    }

    //--------------
    // 建物の登録
    private InventoryItemObject createItemObject(PoliticBuildingParameter param, string buildId)
    {
        BuildingsTableAccessor table = Singleton<BuildingsTableAccessor>.Instance;
        InventoryItemObject obj       = new InventoryItemObject();
        // Key is the building type id, not the build id.
        obj.Key                       = param.buildingTypeId_;
        obj.BuildId                   = buildId;
        obj.BuildingTypeId            = param.buildingTypeId_;
        obj.ItemId                    = table.getItemId(param.buildingTypeId_);
        obj.Amount                    = 1;
        obj.Exp                       = param.exp_;
        obj.Level                     = param.level_;
        obj.Grade                     = table.getGrade(param.buildingTypeId_);
        obj.LevelupTypeId             = table.getLevelUpTypeId(param.buildingTypeId_);
        // Replaced by the combined key from the level-up type, grade and level, the form
        // getNeedExp is called with.
        obj.LevelupTypeId             = LevelUpTableAccessor.createKey(obj.LevelupTypeId, obj.Grade, obj.Level);
        return obj;
    }

    //--------------
    // アイテムのリストを作る
    public override void resetItems(string[] list)
    {
        list_.Clear();

        // Read without checking, so the evolution list must already hold a target.
        target_ = evolutionList_.Target;
        // The second entry is read only when ready; both filters also check IsReady before using
        // it.
        if(evolutionList_.IsReady) {
            ikenie_ = evolutionList_.Ikenie;
        }

        for (int i = 0; i < list.Length; i++) {
            PoliticBuildingParameter param = ServiceLocator<PoliticBuildingInventory>.Instance.get(list[i]);

            string levelUpId = Singleton<BuildingsTableAccessor>.Instance.getLevelUpTypeId(param.buildingTypeId_);
            int grade = Singleton<BuildingsTableAccessor>.Instance.getGrade(param.buildingTypeId_);
            levelUpId = LevelUpTableAccessor.createKey(levelUpId, grade, param.level_);

            // A building is listed if either test passes.
            if(canGradeUp(param, grade, levelUpId) || isWildCard(param, levelUpId)) {
                list_.Add(createItemObject(param, list[i]));
            }
        }
    }

    // 格上げ可能判定
    private bool canGradeUp(PoliticBuildingParameter param, int grade, string levelupId)
    {
        bool bFlag = false;

        string targetBuildId = target_.BuildId;
        string ikenieBuildId = string.Empty;
        if(evolutionList_.IsReady) {
            ikenieBuildId = ikenie_.BuildId;
        }

        // 特進対象、イケニエそれぞれの建物IDと異なり、
        // テーブルIDと格が一致する
        if(param.id_ != targetBuildId &&
           param.id_ != ikenieBuildId &&
           param.buildingTypeId_ == target_.BuildingTypeId &&
           grade == target_.Grade &&
           Singleton<LevelUpTableAccessor>.Instance.getNeedExp(levelupId) == 0) {
            bFlag = true;
        }

        return bFlag;
    }


    // ワイルドカード判定
    private bool isWildCard(PoliticBuildingParameter param, string levelupId)
    {
        bool bFlag = false;

        string ikenieBuildId = string.Empty;
        if(evolutionList_.IsReady) {
            ikenieBuildId = ikenie_.BuildId;
        }

        BuildingsTableAccessor tableBuild = Singleton<BuildingsTableAccessor>.Instance;
        int grade = tableBuild.getGrade(param.buildingTypeId_);
        // A different grade rules the building out before the category is checked.
        if(grade != target_.Grade) {
            return bFlag;
        }

        // Unlike canGradeUp, this check does not compare the type id or the target's build id; it
        // needs only the fabric category, a need-exp of 0 and a build id different from the
        // Ikenie.
        if(tableBuild.getCategoryType(param.buildingTypeId_) == BuildingCategory.fabric &&
           Singleton<LevelUpTableAccessor>.Instance.getNeedExp(levelupId) == 0 &&
           param.id_ != ikenieBuildId) {
            bFlag = true;
        }

        return bFlag;
    }
}
