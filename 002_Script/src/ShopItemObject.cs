/*
 * Data for one shop entry on top of ItemBase. ShopItemBuild fills DraftId and BuildingTypeId,
 * treats State "lock" as not buyable, and uses IsNewBuyable and IsInSaleState to choose the badge.
 */
using System.Collections.Generic;

public class ShopItemObject : ItemBase {
    public string DraftId { get; set; }

    public string PotionId { get; set; }

    public string BuildId { get; set; }

    public string BuildingTypeId { get; set; }

    public string ProductId { get; set; }

    public string ShopItemId { get; set; }

    public string LevelupTypeId { get; set; }

    public string State { get; set; }

    public bool IsNewBuyable { get; set; }

    public List<string> ItemIds { get; set; }

    public int Grade { get; set; } 

    public int Level { get; set; }

    public int Exp { get; set; }

    public int Size { get; set; }

    public int Remain { get; set; }

    public bool IsInSaleState { get; set; }
}
