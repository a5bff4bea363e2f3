/*
 * Fills the info panel under a building entry with its cost and product rows. dispInfo hides every
 * row, then uses SendMessage with the category's enum name, so the private method whose name
 * equals that name (castle, goldBlock and so on) runs and switches on only the rows it fills.
 * These handlers read the buildings, products, reward and message tables. The row helpers below
 * them find child objects by name and set text, icons or amounts. setup must be called first,
 * because the handlers read itemObj_.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InventoryItemPopup : MonoBehaviour
{
	public GameObject costS_g;
	public GameObject costSAS_g;
	public GameObject costSAP_g;	// コスト:テキスト＋数
	public GameObject costSAII_g;	// コスト:アイコン２つ
	public GameObject costSAIS_g;
	public GameObject productAS_g;
	public GameObject productSAI_g;
	public GameObject productSAP_g;
	public GameObject productSAS_g;
    public GameObject itemProduct_g;

    private InventoryItemObject itemObj_;
    /// <summary>
    /// Set by setup. dispInfo works from the category passed to it instead.
    /// </summary>
    private BuildingCategory classType_;
    
    public void setup(InventoryItemObject obj) {
        itemObj_ = obj;
        classType_ = Singleton<BuildingsTableAccessor>.Instance.getCategoryType(itemObj_.BuildingTypeId);
    }
	
	/// <summary>
	/// The enum value names and the handler method names must match exactly. With default options,
	/// SendMessage logs an error at run time when no method matches.
	/// </summary>
	public void dispInfo(BuildingCategory classType){
		enableCostAll(false);
		enableProductAll(false);
		string type = classType.ToString();
		gameObject.SendMessage(type);
		
        commonBuildingSize(itemObj_.BuildingTypeId);
	}
	
	//========================================================================

	private void enableCostAll(bool flg){
		costS_g.gameObject.SetActiveRecursively(flg);
		costSAS_g.gameObject.SetActiveRecursively(flg);
		costSAP_g.gameObject.SetActiveRecursively(flg);
		costSAII_g.gameObject.SetActiveRecursively(flg);
		costSAIS_g.gameObject.SetActiveRecursively(flg);
	}
	
	private void enableProductAll(bool flg){
		productAS_g.gameObject.SetActiveRecursively(flg);
		productSAI_g.gameObject.SetActiveRecursively(flg);
		productSAP_g.gameObject.SetActiveRecursively(flg);
		productSAS_g.gameObject.SetActiveRecursively(flg);
	}
	
	/// <summary>
	/// Toggles the row with its whole subtree, so the children follow the row's state.
	/// </summary>
	private void enableParam(GameObject paramObject, bool flg){
		paramObject.SetActiveRecursively(flg);
	}

	//-----------------------------------------

	private void castle(){
        // Castle shows a cost text row and a product text row, both taken from message ids.
        costSAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_NONE"));
        productSAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_TACTICS_CARD"));
	}

	/// <summary>
	/// technicalHouse and merchantHouse delegate here.
	/// </summary>
	private void farmHouse(){
        costS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_CASTLE_TACTICS_CARD"));
		productAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_EFFECT_VOLUME"));
	}
	private void technicalHouse(){
		farmHouse();
	}
	private void merchantHouse(){
		farmHouse();
	}
	
	/// <summary>
	/// bowHouse and horseHouse delegate here.
	/// </summary>
	private void swordHouse(){
        costS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_CASTLE_TACTICS_CARD"));
		productAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_EFFECT_QUALITY"));
	}
	private void bowHouse(){
		swordHouse();
	}
	private void horseHouse(){
		swordHouse();
	}

	/// <summary>
	/// Only a cost text row is shown; the product rows stay hidden.
	/// </summary>
	private void wildCardHouse(){
        costS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_GOUK"));
	}
    
    
    // プロダクトテーブルからコストを取得し、情報欄にセットする
    private void setProductCost(string productId) {
        // コスト
        Hashtable hashCost = Singleton<ProductsTableAccessor>.Instance.getCost(productId);
        // The cost hashtable is split into parallel key and value lists in enumeration order. Each
        // value must be a boxed int, or the cast throws.
        var keys = new List<string>();
        var values = new List<int>();
        foreach (DictionaryEntry e in hashCost) {
            keys.Add(e.Key.ToString());
            values.Add((int)e.Value);
        }
        
        // Two or more cost entries show only the first two icons, without amounts. A single entry
        // with value 300 shows its key's icon with 300.
        if (keys.Count > 1) {
            costSAII(keys[0], keys[1]);
        } else {
            costSAP(keys[0], values[0]);
        }
    }
    
	//-----------------------------------------
	// 訓練所
	private void trainingHall(){
        // コスト
        BuildingsTableAccessor.ProduceType produceType = Singleton<BuildingsTableAccessor>.Instance.getProduceType(itemObj_.BuildingTypeId);
        // Auto producers show the auto message as cost. Any other produce type shows the cost of
        // the first listed product.
        if (produceType == BuildingsTableAccessor.ProduceType.auto) {
            costSAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_PRODUCT_AUTO"));
        } else {
            ArrayList products = Singleton<BuildingsTableAccessor>.Instance.getProducts(itemObj_.BuildingTypeId);
            string productId = (string)products[0];
            setProductCost(productId);
        }
		productSAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_TACTICS_CARD"));
	}
	
	// シンボル
	private void landmark(){
        // A missing produce cost leaves the cost row hidden. Otherwise the first cost amount,
        // stored as a double, is truncated, so 150.7 shows as 150.
        BuildingsTableAccessor.ProduceCost? cost = Singleton<BuildingsTableAccessor>.Instance.getProduceCost(itemObj_.BuildingTypeId);
        if (cost.HasValue) {
            int costAmount = (int)(double)cost.Value.costAmount[0];
		    costSAP(costAmount);
        }
		productSAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_TACTICS_CARD"));
	}

	// 工房
	private void factory(){
        // cannon delegates here. It shows manual-production text as cost and, as product, the
        // resource icon of the first product's reward.
        costSAIS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_PRODUCT_MANUAL"));
        
        ArrayList products = Singleton<BuildingsTableAccessor>.Instance.getProducts(itemObj_.BuildingTypeId);
        string productId = (string)products[0];
		productSAI(getRewardResourceKey(productId));
	}
	
	// 金生成所
	private void goldBlock(){
        // コスト
        BuildingsTableAccessor.ProduceCost? cost = Singleton<BuildingsTableAccessor>.Instance.getProduceCost(itemObj_.BuildingTypeId);
        if (cost.HasValue) {
            int costAmount = (int)(double)cost.Value.costAmount[0];
		    costSAP(costAmount);
        }

        // 獲得
        ArrayList products = Singleton<BuildingsTableAccessor>.Instance.getProducts(itemObj_.BuildingTypeId);
        string productId = (string)products[0];
        string resourceKey = getRewardResourceKey(productId);
        string rewardId = Singleton<ProductsTableAccessor>.Instance.getRewardId(productId);
        RewardTableAccessor.RewardData rewardData = Singleton<RewardTableAccessor>.Instance.getReward(rewardId, 1);
        // getAmount is called with level 1 and the min and max of the reward fetched with argument
        // 1.
        int amount = getAmount(itemObj_.BuildingTypeId, 1, rewardData.countMin, rewardData.countMax);
		productSAP(resourceKey, amount);
	}
	
	// 金山
	private void goldProduction(){
        // food, wood and iron production and fishingBoat delegate here. It shows auto text as
        // cost, and the first product's reward icon with an amount from getAmount at level 1.
        costSAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_PRODUCT_AUTO"));

        // 獲得
        ArrayList products = Singleton<BuildingsTableAccessor>.Instance.getProducts(itemObj_.BuildingTypeId);
        string productId = (string)products[0];
        string resourceKey = getRewardResourceKey(productId);
        string rewardId = Singleton<ProductsTableAccessor>.Instance.getRewardId(productId);
        RewardTableAccessor.RewardData rewardData = Singleton<RewardTableAccessor>.Instance.getReward(rewardId, 1);
        int amount = getAmount(itemObj_.BuildingTypeId, 1, rewardData.countMin, rewardData.countMax);
		productSAP(resourceKey, amount);
	}
	// 食料プラント
	private void foodProduction(){
		goldProduction();
	}
	// 木材プラント
	private void woodProduction(){
		goldProduction();
	}
	// 鉄鉱山
	private void ironProduction(){
		goldProduction();
	}
	
	// 倉庫
	private void store(){
        // コスト
        ArrayList products = Singleton<BuildingsTableAccessor>.Instance.getProducts(itemObj_.BuildingTypeId);
        string productId = (string)products[0];
        // コスト
        Hashtable hashCost = Singleton<ProductsTableAccessor>.Instance.getCost(productId);
        // Uses the same cost split as setProductCost, applied to the first product.
        var keys = new List<string>();
        var values = new List<int>();
        foreach (DictionaryEntry e in hashCost) {
            keys.Add(e.Key.ToString());
            values.Add((int)e.Value);
        }
        
        if (keys.Count > 1) {
            costSAII(keys[0], keys[1]);
        } else {
            costSAP(keys[0], values[0]);
        }
        
        // 獲得
        string resourceKey = getRewardResourceKey(productId);
        string rewardId = Singleton<ProductsTableAccessor>.Instance.getRewardId(productId);
        RewardTableAccessor.RewardData rewardData = Singleton<RewardTableAccessor>.Instance.getReward(rewardId, 1);
        // Unlike the other producers, the amount here comes from UserStatus.calcAmount with the
        // entry's actual grade and level.
        int amount = Singleton<UserStatus>.Instance.calcAmount(itemObj_.Grade, itemObj_.Level, rewardData.countMin, rewardData.countMax);
		productSAP(resourceKey, amount);
	}
	
	// 市場
	private void market(){
        
		// Manual text is shown as cost; the product row is filled the same way as in
		// goldProduction.
		costSAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_PRODUCT_MANUAL"));

        ArrayList products = Singleton<BuildingsTableAccessor>.Instance.getProducts(itemObj_.BuildingTypeId);
        string productId = (string)products[0];
        
        // 獲得
        string resourceKey = getRewardResourceKey(productId);
        string rewardId = Singleton<ProductsTableAccessor>.Instance.getRewardId(productId);
        RewardTableAccessor.RewardData rewardData = Singleton<RewardTableAccessor>.Instance.getReward(rewardId, 1);
        int amount = getAmount(itemObj_.BuildingTypeId, 1, rewardData.countMin, rewardData.countMax);
		productSAP(resourceKey, amount);
	}

	
	/// <summary>
	/// This handler and friend are empty, so these categories leave every row hidden after
	/// dispInfo's reset.
	/// </summary>
	private void friendTactics(){
		
	}
	
	private void friend(){
		
	}
	/// <summary>
	/// moat, decor, trader, warship and fabric reach this directly or through decor. Both rows show
	/// the none message.
	/// </summary>
	private void road(){
        costSAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_NONE"));
        productSAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_NONE"));
	}
	private void moat(){
		road();
	}
	private void decor(){
		road();
	}
	
	private void trader(){
		decor();
	}
	
	private void fishingBoat(){
		goldProduction();
	}
	
	private void warship(){
		decor();
	}
	
	private void cannon(){
		factory();
	}
	
	private void fabric(){
		decor();
	}


	//========================================================================
	private void costS(string text){

		// Each row helper switches its row on and fills children found by fixed names ("key",
		// "value", "resource", "resource1", "resource2"). If the prefab has no child by that name,
		// Find returns null and the next access throws.
		enableParam(costS_g, true);
        
        SpriteText keyText = costS_g.transform.Find("key").gameObject.GetComponent<SpriteText>();
		keyText.Text = text;
	}

	private void costSAS(string text){
		enableParam(costSAS_g, true);

        SpriteText valueText = costSAS_g.transform.Find("value").gameObject.GetComponent<SpriteText>();
		valueText.Text = text;
	}
	
	/// <summary>
	/// Sets only the amount and leaves the icon as it is.
	/// </summary>
	private void costSAP(int amount){
		enableParam(costSAP_g, true);
		
		ShopItemResource resourceObj = costSAP_g.transform.Find("resource").GetComponent<ShopItemResource>();
		resourceObj.Amount = amount;
	}
	
	private void costSAP(string type, int amount){
		enableParam(costSAP_g, true);
		
		ShopItemResource resourceObj = costSAP_g.transform.Find("resource").GetComponent<ShopItemResource>();
		resourceObj.Amount = amount;
		resourceObj.setIcon(type);
	}
	
	/// <summary>
	/// Sets icons only; no amounts are shown in this row.
	/// </summary>
	private void costSAII(string firstResourceKey, string secondResourceKey){
		enableParam(costSAII_g, true);
		
		ShopItemResource firstResourceObj = costSAII_g.transform.Find("resource1").GetComponent<ShopItemResource>();
		firstResourceObj.setIcon(firstResourceKey);
		
		ShopItemResource secondResourceObj = costSAII_g.transform.Find("resource2").GetComponent<ShopItemResource>();
		secondResourceObj.setIcon(secondResourceKey);
	}
	
	private void costSAIS(string text){
		enableParam(costSAIS_g, true);
        
        SpriteText valueText = costSAIS_g.transform.Find("value").gameObject.GetComponent<SpriteText>();
		valueText.Text = text;
	}
	
	private void productAS(string text){
		enableParam(productAS_g, true);
        
        SpriteText valueText = productAS_g.transform.Find("value").gameObject.GetComponent<SpriteText>();
		valueText.Text = text;
	}
	
	private void productSAI(string key){
		enableParam(productSAI_g, true);
        
        ShopItemResource iconObj = productSAI_g.transform.Find("resource").GetComponent<ShopItemResource>();
        iconObj.setIcon(key);
	}
	
	/// <summary>
	/// The icon and the amount both go to the same "resource" child.
	/// </summary>
	private void productSAP(string key, int amount){
		enableParam(productSAP_g, true);
        
        ShopItemResource iconObj = productSAP_g.transform.Find("resource").GetComponent<ShopItemResource>();
		iconObj.setIcon(key);
		ShopItemResource amountObj = productSAP_g.transform.Find("resource").GetComponent<ShopItemResource>();
        amountObj.setIcon(key);
		amountObj.Amount = amount;
	}
	
	private void productSAS(string text){
		enableParam(productSAS_g, true);
        
        SpriteText valueText = productSAS_g.transform.Find("value").gameObject.GetComponent<SpriteText>();
		valueText.Text = text;
	}
    
    /// <summary>
    /// Has no body, so dispInfo's call to it changes nothing.
    /// </summary>
    private void commonBuildingSize(string buildingTypeId) {
    }
    
    /// <summary>
    /// An empty reward id returns an empty key without touching the reward table. Any other id has
    /// its reward's item id converted to a resource key by UserStatus.
    /// </summary>
    private string getRewardResourceKey(string productId) {
        string rewardId = Singleton<ProductsTableAccessor>.Instance.getRewardId(productId);
        if (string.Empty == rewardId) {
            return string.Empty;
        }
        RewardTableAccessor.RewardData rewardData = Singleton<RewardTableAccessor>.Instance.getReward(rewardId, 1);
        return Singleton<UserStatus>.Instance.convItemIdToResourceKey(rewardData.itemId);
    }

    /// <summary>
    /// step = grade × 10, and the amount is floor(min + (level − 1) × (max − min) / (step − 1)).
    /// Example: grade 2, min 10, max 48 gives step 20 and 2 per level, so level 1 yields 10 and
    /// level 3 yields 14.
    /// </summary>
    private int getAmount(string buildingTypeId, int level, int min, int max) {
        // グレードごとの生産ステップ計算
        int step = itemObj_.Grade * 10;
        float stepAmount = (float)(max - min) / (float)(step - 1);
        stepAmount = min + (level - 1) * stepAmount;
        int amount = Mathf.FloorToInt(stepAmount);
        
        return amount;
    }
    
	/// <summary>
	/// Does nothing and returns false.
	/// </summary>
	public bool setup(WindowController.WindowParameter winParam)
	{
		
		return false;
	}
}
