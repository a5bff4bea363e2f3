/*
 * Drives the three inventory tabs, build, item and etc. Clicking a tab notifies the parent object
 * through SendMessage, then shows only that tab's classify bar, sort bar and body, hides its own
 * button and places the select sprite over it. Start gathers the per-tab objects into lists
 * indexed by InventorySubCategoryId, so each enum value's integer is its list index. Other callers
 * forward classify validity changes to the selected tab or show and hide tab buttons.
 */
using UnityEngine;

using System.Collections.Generic;

public class InventorySubCategory : MonoBehaviour
{

    public enum InventorySubCategoryId {
        build = 0,
        item,
        etc,
    }

    public UIButton build_g;
    public UIButton item_g;
    public UIButton etc_g;

    public InventorySortBuilding sort_g;

    private List<InventoryClassify> classifyList_;
    private List<InventorySort> sortList_;

    /// <summary>
    /// Selected tab, read by enableSort and the classify forwarders; setSelectPos sets it before
    /// calling enableSort.
    /// </summary>
    private InventorySubCategoryId selectId_;

    public PackedSprite select_g;

    private List<GameObject> bodyList_;

    void Start() {
        classifyList_ = new List<InventoryClassify>();
        classifyList_.Add( transform.FindChild("01_build/Classify").gameObject.GetComponent<InventoryClassify>() );
        classifyList_.Add( transform.FindChild("02_item/Classify").gameObject.GetComponent<InventoryClassify>() );
        classifyList_.Add( transform.FindChild("03_etc/Classify").gameObject.GetComponent<InventoryClassify>() );

        sortList_ = new List<InventorySort>();
        sortList_.Add( transform.FindChild("01_build/Sort").gameObject.GetComponent<InventorySort>() );
        // Only build and item have a sort bar, so enableSort does nothing while etc is
        // selected.
        sortList_.Add( transform.FindChild("02_item/Sort").gameObject.GetComponent<InventorySort>() );

        bodyList_ = new List<GameObject>();
        bodyList_.Add( transform.FindChild("01_build/bodyRoot").gameObject );
        bodyList_.Add( transform.FindChild("02_item/bodyRoot").gameObject );
        bodyList_.Add( transform.FindChild("03_etc/bodyRoot").gameObject );

        // Opens on the build tab, with its sort bar and body shown.
        setSelectPos( build_g, InventorySubCategoryId.build );

        SetupSp();
    }

    void SetupSp()
    {
        // Ties the button layout's screen placement to the window camera.
        Camera winCamera =
            ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera;
        transform.FindChild( "buttonLayout" ).GetComponent<EZScreenPlacement>().SetCamera( winCamera );
    }

    public void setBuildFilterIndex( int filterIndex ) {
        // Looks up the build classify by path rather than through classifyList_, so it reaches the
        // build bar whichever tab is selected.
        InventoryClassify clas =
            transform.FindChild("01_build/Classify").gameObject.GetComponent<InventoryClassify>();

        clas.setSelectAnim( filterIndex );
    }

    public void onBuild() {
        transform.parent.gameObject.SendMessage("changeSubCategory", InventorySubCategoryId.build );

        setSelectPos( build_g, InventorySubCategoryId.build );
    }

    public void onItem() {
        transform.parent.gameObject.SendMessage("changeSubCategory", InventorySubCategoryId.item );
        setSelectPos( item_g, InventorySubCategoryId.item );

        // Runs after setSelectPos, so it hides the item sort bar that setSelectPos has just shown.
        enableSortAll(false);
    }

    public void onEtc() {
        transform.parent.gameObject.SendMessage("changeSubCategory", InventorySubCategoryId.etc );
        setSelectPos( etc_g, InventorySubCategoryId.etc );
    }

    /// <summary>
    /// The selected tab's button is hidden while the other two stay visible. The select sprite
    /// takes that button's position with z lowered by 0.1 and plays the animation whose index is
    /// the tab's value, 0 to 2.
    /// </summary>
    private void setSelectPos( UIButton button, InventorySubCategoryId id ) {
        enableButtonAll(true);
        enableButton(button,false);

        enableClassifyAll(false);
        enableClassify( id, true );

        enableSortAll(false);
        selectId_ = id;

        enableSort();

        Vector3 pos = button.transform.localPosition;
        pos.z -= 0.1f;
        select_g.transform.localPosition = pos;

        select_g.PlayAnim( id.GetHashCode() );

        enableBodyAll(false);
        enableBody( id,true );
    }

    private void enableButtonAll( bool flg ) {
        build_g.gameObject.SetActiveRecursively(flg);
        item_g.gameObject.SetActiveRecursively(flg);
        etc_g.gameObject.SetActiveRecursively(flg);
    }

    private void enableButton(UIButton button, bool flg) {
        button.gameObject.SetActiveRecursively(flg);
    }

    private void enableClassifyAll( bool flg ) {
        for(int i=0; i<classifyList_.Count; i++) {
            InventoryClassify ic = classifyList_[i];
            ic.gameObject.SetActiveRecursively( flg );
        }
    }

    private void enableClassify( InventorySubCategoryId id, bool flg ) {
        classifyList_[ id.GetHashCode() ].gameObject.SetActiveRecursively( flg );
    }

    /// <summary>
    /// Forwards only to the classify bar of the selected tab.
    /// </summary>
    public void invalidClassify() {
        InventoryClassify ic =
            classifyList_[ selectId_.GetHashCode() ];
        ic.invalidClassify();
    }

    public void validClassify() {
        InventoryClassify ic =
            classifyList_[ selectId_.GetHashCode() ];
        ic.validClassify();
    }

    /// <summary>
    /// Shows or hides one tab button without changing the selection.
    /// </summary>
    public void dispButton( InventorySubCategoryId id, bool flg )
    {
        switch( id )
        {
            case InventorySubCategoryId.build:
                build_g.gameObject.SetActiveRecursively(flg);
                break;

            case InventorySubCategoryId.item:
                item_g.gameObject.SetActiveRecursively(flg);
                break;

            case InventorySubCategoryId.etc:
                etc_g.gameObject.SetActiveRecursively(flg);
                break;
        }
    }

    private void enableSortAll( bool flg ) {
        for(int i=0; i<sortList_.Count; i++) {
            InventorySort sort = sortList_[i];
            sort.gameObject.SetActiveRecursively(flg);
        }
    }

    /// <summary>
    /// Returns false without showing anything when the selected tab has no sort bar: etc has value
    /// 2, and sortList_ holds two entries. Otherwise it shows the bar, and init reapplies that
    /// bar's selection.
    /// </summary>
    public bool enableSort() {
        int index = selectId_.GetHashCode();
        if( index >= sortList_.Count ) {
            return false;
        }
        InventorySort sort = sortList_[ index ];
        sort.gameObject.SetActiveRecursively(true);
        sort.init();

        return true;
    }

    private void enableBodyAll( bool flg ) {
        for(int i=0; i<bodyList_.Count; i++) {
            GameObject go = bodyList_[i];
            go.SetActiveRecursively(flg);
        }
    }

    private void enableBody( InventorySubCategoryId id, bool flg ) {
        // Indexes bodyList_ by the tab's value, so the body order in Start must match the enum.
        bodyList_[ id.GetHashCode() ].SetActiveRecursively( flg );
    }

}
