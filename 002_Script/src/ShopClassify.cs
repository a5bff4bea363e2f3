/*
 * Drives a row of sub-category tabs inside one category. Each on01 to on07 and on99 handler sends
 * "changeClassify" with its ShopClassifyId to win_g, while onAll sends c01 to the transform parent
 * instead. Each handler then calls setSelectPos, which shows every assigned button, hides the
 * pressed one and moves the highlight sprite onto it. Buttons left unassigned are skipped, so a
 * row may have fewer than eight.
 */
using UnityEngine;

/// <summary>
/// ショップ画面　分類
/// </summary>
public class ShopClassify : MonoBehaviour {

    public ShopWindow win_g;
    public UIButton class01_g;
    public UIButton class02_g;
    public UIButton class03_g;
    public UIButton class04_g;
    public UIButton class05_g;
    public UIButton class06_g;
    public UIButton class07_g;
    public PackedSprite select_g;

    /// <summary>
    /// Receivers use these values as indices. c01 to c07 are 0 to 6, and c99, the recommended tab,
    /// is 7.
    /// </summary>
    public enum ShopClassifyId {
        c01 = 0,
        c02,
        c03,
        c04,
        c05,
        c06,
        c07,
        c99//おすすめ
    };

    public string id_;
    
    public UIButton class99_g;//おすすめ
    
    void Start() {
        // Preselects the first tab only when one is assigned, since setSelectPos reads
        // button.transform.
        if (class01_g != null) {
            setSelectPos(class01_g, ShopClassifyId.c01);
        }
    }
    
    /// <summary>
    /// Unlike the numbered handlers, this one messages the parent object rather than win_g.
    /// </summary>
    void onAll() {
        this.transform.parent.gameObject.SendMessage("changeClassify", ShopClassifyId.c01);
        setSelectPos(class01_g, ShopClassifyId.c01);
    }

    void on01() {
        win_g.SendMessage("changeClassify", ShopClassifyId.c01);
        setSelectPos(class01_g, ShopClassifyId.c01);
    }
    
    void on02() {
        win_g.SendMessage("changeClassify", ShopClassifyId.c02);
        setSelectPos(class02_g, ShopClassifyId.c02);
    }
    
    void on03() {
        win_g.SendMessage("changeClassify", ShopClassifyId.c03);
        setSelectPos(class03_g, ShopClassifyId.c03);
    }

    void on04() {
        win_g.SendMessage("changeClassify", ShopClassifyId.c04);
        setSelectPos(class04_g, ShopClassifyId.c04);
    }

    void on05() {
        win_g.SendMessage("changeClassify", ShopClassifyId.c05);
        setSelectPos(class05_g, ShopClassifyId.c05);
    }

    void on06() {
        win_g.SendMessage("changeClassify", ShopClassifyId.c06);
        setSelectPos(class06_g, ShopClassifyId.c06);
    }

    void on07() {
        win_g.SendMessage("changeClassify", ShopClassifyId.c07);
        setSelectPos(class07_g, ShopClassifyId.c07);
    }

    /// <summary>
    /// 目印の位置変更
    /// </summary>
    /// <param name="button"></param>
    /// <param name="id"></param>
    private void setSelectPos(UIButton button, ShopClassifyId id) {
        enableClassifyButtonAll(true);
        enableClassifyButton(button, false);

        Vector3 pos = button.transform.localPosition;
        // Pulling z 0.175 toward the camera keeps the highlight in front of the buttons.
        pos.z -= 0.175f;

        select_g.transform.localPosition = pos;
        
        // The enum value chooses the animation, so the recommended tab plays index 7.
        select_g.PlayAnim(id.GetHashCode());

    }


    private void enableClassifyButtonAll(bool visible) {
        if (class01_g != null) {
            // Uses the non-recursive active flag, unlike ShopCategory, which sets children
            // recursively.
            class01_g.gameObject.active = visible;
        }
        if (class02_g != null) {
            class02_g.gameObject.active = visible;
        }
        if (class03_g != null) {
            class03_g.gameObject.active = visible;
        }
        if (class04_g != null) {
            class04_g.gameObject.active = visible;
        }
        if (class05_g != null) {
            class05_g.gameObject.active = visible;
        }
        if (class06_g != null) {
            class06_g.gameObject.active = visible;
        }
        if (class07_g != null) {
            class07_g.gameObject.active = visible;
        }
        if (class99_g != null) {
            class99_g.gameObject.active = visible;
        }
    }

    private void enableClassifyButton(UIButton button, bool visible) {
        button.gameObject.active = visible;
    }

    //おすすめ商品による処理
    void on99() {
        win_g.SendMessage("changeClassify", ShopClassifyId.c99);
        setSelectPos(class99_g, ShopClassifyId.c99);
    }

}
