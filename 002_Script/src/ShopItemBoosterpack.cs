using UnityEngine;

public class ShopItemBoosterpack : ShopItem
{ 
    public ShopItemName shopItemName_g;

    public override void init(int no, ShopItemObject itemObj, bool isBottomLine, bool isRecommendedFlag)
    {
        // Passes the recommended flag given to init on to the base.
        base.init(no, itemObj, isBottomLine, isRecommendedFlag);
    }

    private void onIconClicked()
    {
        Debug.Log("ShopItemBuild::onIconClicked()");
        if (this.onSelectedFunc_ != null) {
            this.onSelectedFunc_(this.itemObj_);
        }
    }
}
