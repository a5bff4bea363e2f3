/*
 * Shop entry that hides its popup right after base init, forwards icon clicks to the selection
 * callback and logs color choices 0 to 2.
 */
using UnityEngine;

public class ShopItemKoshou : ShopItem
{
    public SpriteText shopItemName;

    public override void init(int no, ShopItemObject itemObj, bool isBottomLine, bool isRecommendedFlag)
    {
        base.init(no, itemObj, isBottomLine, isRecommendedFlag);
        popup(false);
    }

    private void onIconClicked()
    {
        if (this.onSelectedFunc_ != null) {
            this.onSelectedFunc_(this.itemObj_);
        }
    }

    private void onCol1 () {
        onColor(0);
    }

    private void onCol2 () {
        onColor(1);
    }

    private void onCol3 () {
        onColor(2);
    }

    private void onColor (int col) {
        
        Debug.Log("ShopItemKoshou::onColor() : " + col);
    }

    private void onBuy () {
        Debug.Log("ShopItemKoshou::onBuy()");
        // Opens the sale window with no parameters. Its result reaches the base saleWindowResult,
        // which does nothing.
        ServiceLocator<WindowController>.Instance.create(
            "ShopSaleWindow", "Sale", null, true, false, false,
                new WindowController.WindowResultCallback(this.saleWindowResult));
    }
}
