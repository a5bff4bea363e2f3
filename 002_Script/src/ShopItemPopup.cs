/*
 * Fills a shop item's info popup with cost and product details. dispInfo hides every cost and
 * product panel and then uses SendMessage to call the private method whose name matches the
 * building category. That method turns back on only the panels it fills. Category methods read the
 * item stored by init and look up its products, costs and rewards through the table singletons.
 * They write either text labels (SpriteText children named "key" or "value") or the icon and
 * amount of ShopItemResource children. Many categories forward to another category's method to
 * share its layout, and init must run before dispInfo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopItemPopup : MonoBehaviour
{
	/// <summary>
	/// Cost-side panels. enableCostAll hides all five, and each costX method turns on only its own
	/// panel before writing into its children.
	/// </summary>
	public GameObject costS_g;
	public GameObject costSAS_g;
	public GameObject costSAP_g;
	public GameObject costSAII_g;
	public GameObject costSAIS_g;

	/// <summary>
	/// Product-side panels, handled the same way as the cost panels through enableProductAll and
	/// the productX methods.
	/// </summary>
	public GameObject productAS_g;
	public GameObject productSAI_g;
	public GameObject productSAP_g;
	public GameObject productSAS_g;
	
	public GameObject itemProduct_g;

	/// <summary>
	/// Set by init and read by the category methods for BuildingTypeId, Grade and Level. It is null
	/// until init is called.
	/// </summary>
	ShopItemObject	itemObj_;

	public void init(ShopItemObject itemObj)
	{
		itemObj_ = itemObj;
	}
	
	/// <summary>
	/// Hiding everything first matters because category methods only ever turn panels on. Without
	/// it, panels filled for a previous item would stay visible.
	/// </summary>
	public void dispInfo(BuildingCategory classType)
	{
		//ディスプレイのON、OFF
		enableCostAll(false);
		enableProductAll(false);

		// カテゴリ名と同名のメソッドを呼び出す
		string buildingType = classType.ToString();
		// SendMessage finds the method by name on every MonoBehaviour of this GameObject, private
		// ones included. Each category method below must therefore keep exactly the name that
		// BuildingCategory.ToString returns, or that category's lookup breaks.
		gameObject.SendMessage(buildingType);
		commonBuildingSize(itemObj_.BuildingTypeId);
	}

	//	costの表示をすべて切り替え
	void enableCostAll(bool visible)
	{
		costS_g.gameObject.SetActiveRecursively(visible);
		costSAS_g.gameObject.SetActiveRecursively(visible);
		costSAP_g.gameObject.SetActiveRecursively(visible);
		costSAII_g.gameObject.SetActiveRecursively(visible);
		costSAIS_g.gameObject.SetActiveRecursively(visible);
	}

	//	productの表示をすべて切り替え
	void enableProductAll(bool visible)
	{
		productAS_g.gameObject.SetActiveRecursively(visible);
		productSAI_g.gameObject.SetActiveRecursively(visible);
		productSAP_g.gameObject.SetActiveRecursively(visible);
		productSAS_g.gameObject.SetActiveRecursively(visible);
	}
	
	/// <summary>
	/// Activates or deactivates the panel together with all its children. Every cost and product
	/// writer calls it first so the panel it fills becomes visible.
	/// </summary>
	void enableParam(GameObject panel, bool visible)
	{
		panel.SetActiveRecursively(visible);
	}
	
	// productIdを渡す
	private void setProductCost(string productId)
	{
		// Copies the cost table into parallel key and value lists. Hashtable enumeration order is
		// not defined, so which resource lands at index 0 or 1 does not follow how the table was
		// filled. At least one entry is expected, since the single-resource branch reads keys[0].
		Hashtable costs = Singleton<ProductsTableAccessor>.Instance.getCost(productId);
		List<string> keys = new List<string>();
		List<int> values = new List<int>();
		foreach (DictionaryEntry data in costs){
			keys.Add (data.Key.ToString());
			values.Add((int)data.Value);
		}
		
		// リソースが複数あるとき(Hashtable)
		if (keys.Count > 1) {
			// With two or more resources, only the first two keys are shown, as icons in the
			// two-slot panel. A single resource shows its icon and amount instead. For example,
			// costs {A:100, B:50} take this branch, while {A:100} takes the else branch and shows
			// 100.
			costSAII(keys[0], keys[1]);
		} else {
			costSAP(keys[0], values[0]);
		}
	}
	
	#region	コスト部分↑：tagCostを渡す
	#region	cost部分表示
	// costS用表示
	private void costS(string text)
	{
		enableParam(costS_g, true);
		// Uses a child named "key", while the other text panels use "value". Prefab child names
		// must match these strings.
		SpriteText label = this.costS_g.transform.Find("key").gameObject.GetComponent<SpriteText>();
		label.Text = text;
	}

	// costSAS用表示
	private void costSAS(string text)
	{
		enableParam(costSAS_g, true);
		SpriteText label = this.costSAS_g.transform.Find("value").gameObject.GetComponent<SpriteText>();
		label.Text = text;
	}

	private void costSAP(int amount)
	{
		enableParam(costSAP_g, true);
		ShopItemResource n = this.costSAP_g.transform.Find("resource").GetComponent <ShopItemResource>();
		n.Amount = amount;
	}
	
	private void costSAP(string type,int amount)
	{
		enableParam(costSAP_g, true);
		// The amount is written even when type is empty, because setIcon then returns early and
		// keeps the previous icon.
		ShopItemResource n = this.costSAP_g.transform.Find("resource").GetComponent <ShopItemResource>();
		n.Amount = amount;
		n.setIcon(type);
	}

	// 条件が複数あるとき(Hashtable)
	private void costSAII(string res1, string res2)
	{
		enableParam(costSAII_g, true);

		// Only icons are set for the two resources, and the children must be named resource1 and
		// resource2.
		ShopItemResource firstResource = this.costSAII_g.transform.Find("resource1").GetComponent<ShopItemResource>();
		firstResource.setIcon(res1);
		
		ShopItemResource secondResource = this.costSAII_g.transform.Find("resource2").GetComponent<ShopItemResource>();
		secondResource.setIcon(res2);
	}

	// costSAIS用表示
	private void costSAIS(string text)
	{
		enableParam(costSAIS_g, true);
		SpriteText label = this.costSAIS_g.transform.Find("value").gameObject.GetComponent<SpriteText>();
		label.Text = text;
	}
	#endregion
	#endregion

	#region	product部分↓:tagProductを渡す
	#region	product部分表示
	private void productAS(string text)
	{
		enableParam(productAS_g, true);
		SpriteText label = this.productAS_g.transform.Find("value").gameObject.GetComponent<SpriteText>();
		label.Text = text;
	}

	private void productSAI(string key)
	{
		enableParam(productSAI_g, true);
		
		// The key comes from getRewardResourceKey and may be empty. In that case setIcon returns
		// early and the icon keeps what it showed before.
		ShopItemResource n = this.productSAI_g.transform.Find("resource").GetComponent<ShopItemResource>();
		n.setIcon(key);
	}

	private void productSAP(string key, int amount)
	{
		enableParam(productSAP_g, true);
		
		ShopItemResource n = this.productSAP_g.transform.Find("resource").GetComponent<ShopItemResource>();
		n.setIcon(key);

		ShopItemResource m = this.productSAP_g.transform.Find("resource").GetComponent<ShopItemResource>();
		m.setIcon(key);
		m.Amount = amount;
	}
	
	private void productSAS(string text)
	{
		enableParam(productSAS_g, true);
		SpriteText label = this.productSAS_g.transform.Find("value").gameObject.GetComponent<SpriteText>();
		label.Text = text;
	}
	#endregion
	#endregion

	#region	共通部分↓
	private void commonBuildingSize(string buildingTypeId)
	{
	}
	#endregion
	
	#region	固有部分↓:functionをそのまま渡す
	#region	テナントに属さないもの
	#region	common
	// 1つ目のレシピID属性:リソースキーを返す
	private string getRewardResourceKey(string productId)
	{
		// productIdからreward属性のrewardIdを取り出す
		string rewardId = Singleton<ProductsTableAccessor>.Instance.getRewardId(productId);
		// An empty reward id short-circuits to an empty key, which ShopItemResource.setIcon treats
		// as leaving the icon unchanged.
		if (string.Empty == rewardId) {
			return string.Empty;
		}
		
		// reawardTable内のデータ格納
		RewardTableAccessor.RewardData rewardData = Singleton<RewardTableAccessor>.Instance.getReward(rewardId, 1);
		// The reward fetched with second argument 1 supplies the itemId, which is mapped to the
		// key that setIcon plays as an animation.
		return Singleton<UserStatus>.Instance.convItemIdToResourceKey(rewardData.itemId);
	}
	#endregion
	
	#region	castle	無所属
	/// <summary>
	/// From here on, category methods have no callers except each other and dispInfo's SendMessage.
	/// </summary>
	private void  castle()
	{
		//素材→ゲーム内資源
		costSAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_NONE"));
		
		//効果
		productSAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_TACTICS_CARD"));
	}
	#endregion
	
	#region	farmHouse - 農家 - 無所属
	private void  farmHouse()
	{
		// Farm house layout: a text cost in costS and a text effect in productAS. technicalHouse
		// and merchantHouse reuse it unchanged.
		costS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_CASTLE_TACTICS_CARD"));
		productAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_EFFECT_VOLUME"));
	}
	#endregion
	
	#region	工房 - technicalHouse - 無所属
	private void  technicalHouse()
	{
		farmHouse();
	}
	#endregion

	#region	商人の家 - merchantHouse - 無所属
	private void  merchantHouse()
	{
		farmHouse();
	}
	#endregion

	#region	剣士の家 - swordHouse
	private void  swordHouse()
	{
		// Same layout as farmHouse with a different effect message; bowHouse and horseHouse
		// forward here.
		costS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_CASTLE_TACTICS_CARD"));
		productAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_EFFECT_QUALITY"));
	}
	#endregion
	
	#region	弓兵の家 - bowHouse
	private void  bowHouse()
	{
		swordHouse();
	}
	#endregion

	#region	騎士の家 - horseHouse
	private void  horseHouse()
	{
		swordHouse();
	}
	#endregion
	
	#region	ワイルドカードの家 - wildCardHouse - 無所属
	private void  wildCardHouse()
	{
		// Only a cost label is filled, so both product panels stay hidden as dispInfo left them.
		costS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_GOUK"));
	}
	#endregion
	
	#region	訓練場 - trainingHall
	private void  trainingHall()
	{
		//発動制限(自動生成 : 手動生成)
		BuildingsTableAccessor.ProduceType produceType = Singleton<BuildingsTableAccessor>.Instance.getProduceType(itemObj_.BuildingTypeId);
		// Auto-producing buildings show a fixed label instead of a cost. Otherwise the cost of the
		// first product in the building's product list is shown, so that list must not be empty.
		if (BuildingsTableAccessor.ProduceType.auto == produceType) {
			costSAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_PRODUCT_AUTO"));
		} else {
			ArrayList productIds = Singleton<BuildingsTableAccessor>.Instance.getProducts(itemObj_.BuildingTypeId);
			string item = (string)productIds[0];
			setProductCost(item);
		}
		
		productSAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_TACTICS_CARD"));
	}
	#endregion
	
	#region	ランドマーク
	private void  landmark()
	{
		//発動制限
		ArrayList productIds = Singleton<BuildingsTableAccessor>.Instance.getProducts(itemObj_.BuildingTypeId);
		string item = (string)productIds[0];
		setProductCost(item);
		
		this.productSAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_TACTICS_CARD"));
	}
	#endregion

	#region	工房 - factory
	private void  factory()
	{
		// 発動制限
		this.costSAIS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_PRODUCT_MANUAL"));
	
		//効果
		ArrayList produceItemIdList = Singleton<BuildingsTableAccessor>.Instance.getProducts(itemObj_.BuildingTypeId);
		// The effect shows the first product's reward icon with no amount.
		string productId = (string)produceItemIdList[0];
		this.productSAI(getRewardResourceKey(productId));
	}
	#endregion

	#region	金庫 - goldBlock
	private void  goldBlock()
	{
		ArrayList productIds = Singleton<BuildingsTableAccessor>.Instance.getProducts(itemObj_.BuildingTypeId);
		string item = (string)productIds[0];
		// Unlike goldProduction, the cost here comes from the product's cost table rather than a
		// fixed label.
		setProductCost(item);
		
		string key = getRewardResourceKey(item);
		string reward = Singleton<ProductsTableAccessor>.Instance.getRewardId(item);
		RewardTableAccessor.RewardData rd = Singleton<RewardTableAccessor>.Instance.getReward(reward, 1);
		// The amount comes from UserStatus.calcAmount, using the item's Grade and Level with the
		// reward's countMin and countMax. The reward is looked up once inside getRewardResourceKey
		// and again here to read those bounds.
		int amount = Singleton<UserStatus>.Instance.calcAmount(itemObj_.Grade, itemObj_.Level, rd.countMin, rd.countMax);
		this.productSAP(key, amount);
	}
	#endregion

	#region	金鉱山 - goldProduction
	/// <summary>
	/// Shared by foodProduction, woodProduction, ironProduction and fishingBoat. The cost is a
	/// fixed auto-production label, and the product is the first product's reward icon with the
	/// calculated amount.
	/// </summary>
	private void  goldProduction()
	{
		//発動制限
		this.costSAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_PRODUCT_AUTO"));

		//効果
		ArrayList productIds = Singleton<BuildingsTableAccessor>.Instance.getProducts(itemObj_.BuildingTypeId);
		string item = (string)productIds[0];
		
		string key = getRewardResourceKey(item);
		string reward = Singleton<ProductsTableAccessor>.Instance.getRewardId(item);
		RewardTableAccessor.RewardData rd = Singleton<RewardTableAccessor>.Instance.getReward(reward, 1);
		int amount = Singleton<UserStatus>.Instance.calcAmount(itemObj_.Grade, itemObj_.Level, rd.countMin, rd.countMax);
		this.productSAP(key, amount);
	}
	#endregion

	#region	畑 - foodProduction
	private void  foodProduction()
	{
		goldProduction();
	}
	#endregion

	#region	木こりファーム - woodProduction
	private void  woodProduction()
	{
		goldProduction();
	}
	#endregion

	#region	鉱山 - ironProduction
	private void  ironProduction()
	{
		goldProduction();
	}
	#endregion

	#region	店 - store
	private void  store()
	{
		//発動制限
		ArrayList productIds = Singleton<BuildingsTableAccessor>.Instance.getProducts(itemObj_.BuildingTypeId);
		string item = (string)productIds[0];
		
		// Same cost logic as setProductCost, written inline.
		Hashtable costs = Singleton<ProductsTableAccessor>.Instance.getCost(item);
		List<string> keys = new List<string>();
		List<int> values = new List<int>();
		foreach (DictionaryEntry data in costs){
			keys.Add (data.Key.ToString());
			values.Add((int)data.Value);
		}
		
		// リソースが複数あるとき
		if (keys.Count > 1) {
			this.costSAII(keys[0], keys[1]);
		} else {
			this.costSAP(keys[0], values[0]);
		}
		
		string key = getRewardResourceKey(item);
		string reward = Singleton<ProductsTableAccessor>.Instance.getRewardId(item);
		RewardTableAccessor.RewardData rd = Singleton<RewardTableAccessor>.Instance.getReward(reward, 1);
		int amount = Singleton<UserStatus>.Instance.calcAmount(itemObj_.Grade, itemObj_.Level, rd.countMin, rd.countMax);
		this.productSAP(key, amount);
	}
	#endregion

	#region	市場 - market
	/// <summary>
	/// Same as goldProduction, except the cost label uses the manual-production message.
	/// </summary>
	private void  market()
	{
		//発動制限
		this.costSAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_PRODUCT_MANUAL"));

		//効果
		ArrayList productIds = Singleton<BuildingsTableAccessor>.Instance.getProducts(itemObj_.BuildingTypeId);
		string item = (string)productIds[0];
		
		string key = getRewardResourceKey(item);
		string reward = Singleton<ProductsTableAccessor>.Instance.getRewardId(item);
		RewardTableAccessor.RewardData rd = Singleton<RewardTableAccessor>.Instance.getReward(reward, 1);
		int amount = Singleton<UserStatus>.Instance.calcAmount(itemObj_.Grade, itemObj_.Level, rd.countMin, rd.countMax);
		this.productSAP(key, amount);
	}
	#endregion

	#region	友軍戦術カード - friendTactics
	/// <summary>
	/// No panel is enabled here or in friend, so both sections stay empty for these categories.
	/// </summary>
	private void  friendTactics()
	{
	}
	#endregion
	
	#region	フレンド - friend
	private void  friend()
	{
	}
	#endregion

	#region	道 - road
	private void  road()
	{
		// Both sections show the same fixed message. moat, decor, disposable and topography end up
		// here, as do trader, warship and fabric through decor.
		this.costSAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_NONE"));
		this.productSAS(Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_NONE"));
	}
	#endregion
		
	#region	堀 - moat
	private void  moat()
	{
		road();
	}
	#endregion

	#region	装飾 - decor
	private void  decor()
	{
		road();
	}
	#endregion

	#region	消耗品 - disposable
	private void  disposable()
	{
		road();
	}
	#endregion

	#region	地形 - topography
	private void  topography()
	{
		road();
	}
	#endregion

	// >>>>>>>>アイテムのコメント詳細
	#region テナント:商会 trader
	private void  trader()
	{
		decor();
	}
	#endregion
	#region	テナント:漁船 - fishingBoat
	private void  fishingBoat()
	{
		goldProduction();
	}
	#endregion

	#region	テナント:戦艦 - warship
	private void  warship()
	{
		decor();
	}
	#endregion
	#region	テナント:大砲 - cannon
	private void  cannon()
	{
		// Reuses factory's manual-production label and reward-icon layout.
		factory();
	}
	#endregion
	#region	テナント:錬金機 - fabric
	private void  fabric()
	{
		decor();
	}
	#endregion
	//>>>>>>>>アイテムのコメント詳細ここまで

	#endregion
	#endregion
}
