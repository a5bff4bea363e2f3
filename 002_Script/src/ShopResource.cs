/*
 * Shows up to two resource costs in a shop entry, addressed as slot 0 and slot 1. Each amount is
 * drawn white when it can be paid and red otherwise. updateColor recomputes both colours from each
 * slot's own isResource check.
 */
using UnityEngine;

public class ShopResource : MonoBehaviour
{
    public ShopItemResource res1_g;
    public ShopItemResource res2_g;

    private Color colorWhite = new Color(1f, 1f, 1f, 1f);
    private Color colorRed = new Color(1f, 0f, 0f, 1f);
    
    /// <summary>
    /// bCost true means the cost can be paid and gives white; false gives red.
    /// </summary>
    private void setColor(ShopItemResource res, bool bCost)
    {
        if (bCost)
        {
            res.AmountColor = this.colorWhite;
        }
        else
        {
            res.AmountColor = this.colorRed;
        }
    }
    
    /// <summary>
    /// Slot numbers other than 0 and 1 are ignored.
    /// </summary>
    public void setAmount(int no, int amount, bool bCost)
    {
        switch (no)
        {
            case 0:
                this.setColor(this.res1_g, bCost);
                this.res1_g.Amount = amount;
                break;
            case 1:
                this.setColor(this.res2_g, bCost);
                this.res2_g.Amount = amount;
                break;
        }
    }
    
    /// <summary>
    /// Returns -1 for any slot other than 0 or 1.
    /// </summary>
    public int getAmount(int no)
    {
        switch (no)
        {
            case 0:
                return this.res1_g.Amount;
            case 1:
                return this.res2_g.Amount;
            default:
                return -1;
        }
    }
    
    public void setIcon(int no, string key)
    {
        switch (no)
        {
            case 0:
                this.res1_g.setIcon(key);
                break;
            case 1:
                this.res2_g.setIcon(key);
                break;
        }
    }

    public void resourceEnabled(int no, bool visible)
    {
        switch (no)
        {
            case 0:
                this.res1_g.gameObject.SetActiveRecursively(visible);
                break;
            case 1:
                this.res2_g.gameObject.SetActiveRecursively(visible);
                break;
        }
    }

    /// <summary>
    /// True only when both slots report isResource.
    /// </summary>
    public bool isResouces()
    {
        bool result = false;
        if (this.res1_g.isResource() && this.res2_g.isResource())
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Reapplies the current amounts, so each colour follows the slot's isResource result at the
    /// time of the call.
    /// </summary>
    public void updateColor()
    {
        this.setAmount(0, this.res1_g.Amount, this.res1_g.isResource());
        this.setAmount(1, this.res2_g.Amount, this.res2_g.isResource());
    }
}
