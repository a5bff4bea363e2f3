using UnityEngine;

public class ShopItemBoosterpack : ShopItem
{ 
    public ShopItemName shopItemName_g;

    public override void init(int no, ShopItemObject itemObj, bool isBottomLine, bool isRecommendedFlag)
    {
        // Passes the current IsRecommended, not the argument, so the flag given to init is
        // ignored.
        base.init(no, itemObj, isBottomLine, this.IsRecommended);
    }

    private void onIconClicked()
    {
        Debug.Log("ShopItemBuild::onIconClicked()");
        if (this.onSelectedFunc_ != null) {
            this.onSelectedFunc_(this.itemObj_);
        }
    }
}
