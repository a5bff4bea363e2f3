/*
 * Drives the top-level shop category tabs. Start gathers, for each of six category children, its
 * Classify, Sort and bodyRoot objects into three lists ordered like ShopCategoryID. It then hides
 * three tab buttons and selects draft. Each on* handler tells the parent object "changeCategory"
 * and calls setSelectPos. setSelectPos shows only the chosen category's classify row, sort control
 * and body, reinitialises that category's ShopItemSort, and moves the highlight sprite over the
 * pressed tab. The "All" helpers never touch paid_draft, etc or bushou, so those stay as initCBT
 * left them unless selected directly.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ショップ画面　大カテゴリ
/// </summary>
public class ShopCategory : MonoBehaviour {

    public UIButton draft_g        ;
    public UIButton paidDraft_g    ;
    public UIButton support_g      ;
    public UIButton etc_g          ;
    public UIButton bushou_g       ;
    public UIButton nationalPower_g;
    public PackedSprite select_g;
    
    /// <summary>
    /// These three lists are indexed by the ShopCategoryID value, so the Add order in Start must
    /// match the enum order.
    /// </summary>
    private List<ShopClassify> classTable_;
    private List<GameObject> sortTable_;
    private List<GameObject> bodyTable_;

    /// <summary>
    /// Values 0 to 5 double as list indices and as the animation index played on select_g.
    /// </summary>
    public enum ShopCategoryID {
        draft = 0,
        paid_draft,
        support,
        etc,
        bushou,
        national_power,
    };

    /// <summary>
    /// setSelectPos writes this before enableSort reads it, and getActiveSortId exposes it.
    /// </summary>
    private ShopCategoryID activeCategory_;

    /// <summary>
    /// Hides the three tab buttons that enableCategoryButtonAll never re-shows.
    /// </summary>
    private void initCBT() {
        paidDraft_g.gameObject.SetActiveRecursively(false);
        etc_g.gameObject.SetActiveRecursively(false);
        bushou_g.gameObject.SetActiveRecursively(false);
    }

    void Start() {

        classTable_ = new List<ShopClassify>();
        classTable_.Add(transform.FindChild("01_Draft/Classify").GetComponent<ShopClassify>());
        classTable_.Add(transform.FindChild("02_PaidDraft/Classify").GetComponent<ShopClassify>());
        classTable_.Add(transform.FindChild("03_Support/Classify").GetComponent<ShopClassify>());
        classTable_.Add(transform.FindChild("04_Etc/Classify").GetComponent<ShopClassify>());
        classTable_.Add(transform.FindChild("05_Bushou/Classify").GetComponent<ShopClassify>());
        classTable_.Add(transform.FindChild("06_NationalPower/Classify").GetComponent<ShopClassify>());

        sortTable_ = new List<GameObject>();
        sortTable_.Add(transform.FindChild("01_Draft/Sort").gameObject);
        sortTable_.Add(transform.FindChild("02_PaidDraft/Sort").gameObject);
        sortTable_.Add(transform.FindChild("03_Support/Sort").gameObject);
        sortTable_.Add(transform.FindChild("04_Etc/Sort").gameObject);
        sortTable_.Add(transform.FindChild("05_Bushou/Sort").gameObject);
        sortTable_.Add(transform.FindChild("06_NationalPower/Sort").gameObject);

        bodyTable_ = new List<GameObject>();
        bodyTable_.Add(transform.FindChild("01_Draft/bodyRoot").gameObject);
        bodyTable_.Add(transform.FindChild("02_PaidDraft/bodyRoot").gameObject);
        bodyTable_.Add(transform.FindChild("03_Support/bodyRoot").gameObject);
        bodyTable_.Add(transform.FindChild("04_Etc/bodyRoot").gameObject);
        bodyTable_.Add(transform.FindChild("05_Bushou/bodyRoot").gameObject);
        bodyTable_.Add(transform.FindChild("06_NationalPower/bodyRoot").gameObject);

        // Runs before the initial selection, so the hidden tabs stay hidden.
        initCBT();

        setSelectPos(draft_g, ShopCategoryID.draft);
        
        SetupSp();
    }

    private void SetupSp() {
        // Binds the tab layout's screen placement to the window camera from GloabalObjectRead.
        Camera cam = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera; // winCamera
        transform.FindChild("buttonLayout").GetComponent<EZScreenPlacement>().SetCamera(cam);
    }
    
    void onDraft() {
        // SendMessage needs a changeCategory receiver on the parent that accepts a ShopCategoryID.
        // By default, Unity logs an error when no receiver exists.
        this.transform.parent.gameObject.SendMessage("changeCategory", ShopCategoryID.draft);
        setSelectPos(draft_g, ShopCategoryID.draft);
    }

    void onPaidDraft() {
        this.transform.parent.gameObject.SendMessage("changeCategory", ShopCategoryID.paid_draft);
        setSelectPos(paidDraft_g, ShopCategoryID.paid_draft);
    }

    void onSupport() {
        this.transform.parent.gameObject.SendMessage("changeCategory", ShopCategoryID.support);
        setSelectPos(support_g, ShopCategoryID.support);
    }

    void onEtc() {
        this.transform.parent.gameObject.SendMessage("changeCategory", ShopCategoryID.etc);
        setSelectPos(etc_g, ShopCategoryID.etc);
    }

    void onBushou() {
        this.transform.parent.gameObject.SendMessage("changeCategory", ShopCategoryID.bushou);
        setSelectPos(bushou_g, ShopCategoryID.bushou);
    }
    
    void onNationalPower() {
        this.transform.parent.gameObject.SendMessage("changeCategory", ShopCategoryID.national_power);
        setSelectPos(nationalPower_g, ShopCategoryID.national_power);
    }

    private void setSelectPos(UIButton button, ShopCategoryID id) {
        // Showing every tab and then hiding the pressed one makes the current tab's button
        // disappear under the highlight.
        enableCategoryButtonAll(true);
        enableCategoryButton(button, false);

        enableClassifyAll(false);
        enableClassify(id, true);

        enableSortAll(false);
        // This must be set before enableSort, which picks its Sort object from activeCategory_.
        activeCategory_ = id;
        enableSort();

        Vector3 pos = button.transform.localPosition;
        // Pulling z 0.05 toward the camera keeps the highlight in front of the button.
        pos.z -= 0.05f;
        select_g.transform.localPosition = pos;
        select_g.width = button.width;
        select_g.height = button.height;

        // An int-backed enum's GetHashCode is its value, so selecting support plays animation 2.
        select_g.PlayAnim(id.GetHashCode());

        // bodyRoot
        enableBodyAll(false);
        // Hides every body except the three skipped indices, then shows only the selected one.
        enableBody(id, true);
    }

    private void enableCategoryButtonAll(bool visible) {
        draft_g.gameObject.SetActiveRecursively(visible);
        support_g.gameObject.SetActiveRecursively(visible);
        nationalPower_g.gameObject.SetActiveRecursively(visible);
    }

    private void enableCategoryButton(UIButton button, bool visible) {
        button.gameObject.SetActiveRecursively(visible);
    }

    private void enableClassifyAll(bool visible) {
        for (int i = 0; i < classTable_.Count; i++) {
            // Indices 1, 3 and 4 are skipped, so these objects keep whatever state they were given
            // directly.
            if (i == ShopCategoryID.paid_draft.GetHashCode() ||
                i == ShopCategoryID.etc.GetHashCode()        ||
                i == ShopCategoryID.bushou.GetHashCode()) {
                continue;
            }
            ShopClassify classify = classTable_[i];
            classify.gameObject.SetActiveRecursively(visible);
        }
    }

    private void enableClassify(ShopCategoryID id, bool visible) {
        classTable_[id.GetHashCode()].gameObject.SetActiveRecursively(visible);
    }

    private void enableSortAll(bool visible) {
        for (int i = 0; i < sortTable_.Count; i++) {
            if (i == ShopCategoryID.paid_draft.GetHashCode() ||
                i == ShopCategoryID.etc.GetHashCode()        ||
                i == ShopCategoryID.bushou.GetHashCode()) {
                continue;
            }
            GameObject sortObject = sortTable_[i];
            sortObject.SetActiveRecursively(visible);
        }
    }

    /// <summary>
    /// Activates the current category's Sort object and calls init on its ShopItemSort, so each tab
    /// switch resets the sort. The return value is true on every path.
    /// </summary>
    public bool enableSort() {
        GameObject sortObject = sortTable_[activeCategory_.GetHashCode()].gameObject;
        sortObject.SetActiveRecursively(true);
        ShopItemSort sort =  sortObject.GetComponent<ShopItemSort>();
        sort.init();
        return true;
    }

    /// <summary>
    /// Returns the active category as its integer value, for example 5 for national_power.
    /// </summary>
    public int getActiveSortId() {
        return activeCategory_.GetHashCode();
    }

    private void enableBodyAll(bool visible) {
        for (int i = 0; i < bodyTable_.Count; i++) {
            if (i == ShopCategoryID.paid_draft.GetHashCode() ||
                i == ShopCategoryID.etc.GetHashCode()        ||
                i == ShopCategoryID.bushou.GetHashCode()) {
                continue;
            }
            
            GameObject body = bodyTable_[i];
            body.SetActiveRecursively(visible);
        }
    }

    private void enableBody(ShopCategoryID id, bool visible) {
        bodyTable_[id.GetHashCode()].SetActiveRecursively(visible);
    }

}
