/*
 * Provides the single-button item-list version of the sort dropdown, using the same selection and
 * layout code as the building version.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventorySortItem : InventorySort
{
    private enum SortBuilding {
        normal = 0,
    }

    public UIButton normal_g;

    private bool toggle_ = false;
    private UIButton selected_ = null;
    private SortBuilding selectedId_ = SortBuilding.normal;

    private InventoryWindow win_;

    private void Awake() {
        list_ = new List<UIButton>();
        addButton( normal_g );

        setButton( normal_g, SortBuilding.normal );
        toggle_ = false;

        win_ = win_g.GetComponent<InventoryWindow>();
    }

    public override void init() {
        // Reapplies the selection made in Awake.
        setButton( selected_, selectedId_ );
    }

    /// <summary>
    /// With only one button, the loop skips it, and only the selected button moves to sortItemy_g.
    /// </summary>
    private void setPosition() {
        float calcy = sortItemy_g;

        Vector3 pos = selected_.transform.localPosition;
        pos.y = calcy;
        selected_.transform.localPosition = pos;

        calcy -= sortItemOffsety_g;

        for(int i=0; i<list_.Count; i++) {
            if( i != selectedId_.GetHashCode() ) {
                UIButton ui = list_[i];
                pos = ui.transform.localPosition;
                pos.y = calcy;
                ui.transform.localPosition = pos;

                calcy -= sortItemOffsety_g;
            }
        }
    }

    private bool checkToggle() {
        toggle_ = toggle_ ? false : true;

        if( toggle_ ) {
            setPosition();
            enableButtonAll(true);
        }

        return toggle_;
    }

    /// <summary>
    /// Clicks alternate. When toggle_ turns true, the list opens and only a sound plays. The next
    /// click closes it, reselects normal and asks the window to sort, so sorting happens on every
    /// second click.
    /// </summary>
    private void onNormal() {
        if( !checkToggle() ) {
            setButton( normal_g, SortBuilding.normal );
            win_.onSortButtonClicked(InventoryUpdate.InventorySortType.normal);
        }
        else {
            ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
        }
    }

    private void setButton( UIButton button, SortBuilding id ) {
        enableButtonAll(false);

        enableButton(button,true);
        selected_ = button;
        selectedId_ = id;
        setPosition();
    }

    private void enableButton( UIButton uiButton, bool flg ) {
        uiButton.gameObject.SetActiveRecursively( flg );
    }

    private void enableButtonAll( bool flg ) {
        normal_g.gameObject.SetActiveRecursively(flg);
    }
}
