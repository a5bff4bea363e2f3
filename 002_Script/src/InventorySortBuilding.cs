/*
 * Provides a dropdown of sort buttons for the building list. InventorySort is the shared base that
 * holds the button list and layout values, and InventorySortBuilding fills it with normal, grade
 * and size buttons. Choosing a sort through setButton hides every button but the selected one and
 * moves that one to the top slot. The click handlers then ask the owning InventoryWindow to
 * resort, while refresh only updates the display to match a sort type chosen elsewhere.
 */
using UnityEngine;

using System.Collections.Generic;

public class InventorySort : MonoBehaviour
{
    /// <summary>
    /// Buttons in enum order; a subclass creates the list in Awake before addButton is called.
    /// </summary>
    protected List<UIButton> list_;
    public float sortItemy_g = 0.0f;
    public float sortItemOffsety_g = 25.0f;
    public GameObject win_g;

    public virtual void init( MonoBehaviour obj ) {
    }

    public virtual void init() {
    }

    protected void addButton( UIButton uiButton ) {
        list_.Add( uiButton );
    }

    protected void removeButton( UIButton uiButton ) {

    }
}

public class InventorySortBuilding : InventorySort
{
    private enum SortBuilding {
        normal = 0,
        grade,
        size,
    }

    public UIButton normal_g;
    public UIButton grade_g;
    public UIButton size_g;

    private bool toggle_ = false;
    private UIButton selected_ = null;
    private SortBuilding selectedId_ = SortBuilding.normal;

    private InventoryWindow win_;

    /// <summary>
    /// Buttons are added in SortBuilding order, so each value's integer equals its index in list_,
    /// which setPosition relies on. setButton runs before win_ is looked up, which works because
    /// setButton does not use win_.
    /// </summary>
    private void Awake() {
        list_ = new List<UIButton>();
        addButton( normal_g );
        addButton( grade_g );
        addButton( size_g );

        setButton( normal_g, SortBuilding.normal );
        toggle_ = false;

        win_ = win_g.GetComponent<InventoryWindow>();
    }

    /// <summary>
    /// Reapplies the stored selection, then labels the buttons from the message table.
    /// </summary>
    public override void init() {
        setButton( selected_, selectedId_ );

        SpriteText normal = normal_g.transform.FindChild("text").GetComponent<SpriteText>();
        SpriteText grade = grade_g.transform.FindChild("text").GetComponent<SpriteText>();
        SpriteText size = size_g.transform.FindChild("text").GetComponent<SpriteText>();

        normal.Text = Singleton<MessageTableAccessor>.Instance.getMessage("SP_MSG_SHOP_SORT_NORMAL");
        grade.Text = Singleton<MessageTableAccessor>.Instance.getMessage("SP_MSG_SHOP_SORT_GRADE");
        size.Text = Singleton<MessageTableAccessor>.Instance.getMessage("SP_MSG_SHOP_SORT_SIZE");
    }

    /// <summary>
    /// Places the selected button at sortItemy_g and the others below it in list order, one
    /// sortItemOffsety_g apart. With the defaults 0 and 25 and grade selected, grade goes to 0,
    /// normal to -25 and size to -50.
    /// </summary>
    private void setPosition() {
        float calcy = sortItemy_g;

        Vector3 pos = selected_.transform.localPosition;
        pos.y = calcy;
        selected_.transform.localPosition = pos;

        calcy -= sortItemOffsety_g;

        for(int i=0; i<list_.Count; i++) {
            // An enum's GetHashCode gives its integer value, here the selected button's index.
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
    /// Only syncs the shown selection and, unlike the click handlers, does not notify the window;
    /// an unknown type leaves it unchanged.
    /// </summary>
    public void refresh(InventoryUpdate.InventorySortType sortType) {
        switch( sortType ) {
            case InventoryUpdate.InventorySortType.normal:
                setButton( normal_g, SortBuilding.normal );
                break;
            case InventoryUpdate.InventorySortType.grade:
                setButton( grade_g, SortBuilding.grade );
                break;
            case InventoryUpdate.InventorySortType.size:
                setButton( size_g, SortBuilding.size );
                break;
            default:
                break;
        }
    }

    public void onNormal() {
            setButton( normal_g, SortBuilding.normal );
            win_.onSortButtonClicked(InventoryUpdate.InventorySortType.normal);
            ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
    }

    public void onGrade() {
            setButton( grade_g, SortBuilding.grade );
            win_.onSortButtonClicked(InventoryUpdate.InventorySortType.grade);
            ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
    }

    public void onSize() {
            setButton( size_g, SortBuilding.size );
            win_.onSortButtonClicked(InventoryUpdate.InventorySortType.size);
            ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
    }

    /// <summary>
    /// Hides all three buttons, shows the chosen one again, records it and moves it to the top
    /// slot.
    /// </summary>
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
        grade_g.gameObject.SetActiveRecursively(flg);
        size_g.gameObject.SetActiveRecursively(flg);
    }

    private void onSort() {
        ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
        ServiceLocator<WindowController>.Instance.create
            ( "ShopSortIcon", "inventoryBuilding", null, true, false, false, null );
    }
}
