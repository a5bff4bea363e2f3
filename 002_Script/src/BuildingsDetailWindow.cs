/*
 * Fills a building detail window from a ShopItemObject passed in the window parameters, drawing
 * names, size, price, construction costs, products and icons from several singleton tables. setup
 * reads the parameters and runs disp, then places the back button and the title texts. disp
 * finishes by sending the building category's name as a message, which reaches the private method
 * of the same name. Each such method shows one large or small panel and fills its
 * category-specific icons or resource columns. It then enables either the shop or the build
 * button, depending on whether the window id is "shop". Both buttons close the window with a buy
 * result, and the back button closes it with close.
 */
using UnityEngine;
using System.Collections;

public class BuildingsDetailWindow : WindowBase {

#region inspector
    public SpriteText descTitle_;   
    public SpriteText priceTitle_;  

    
    public GameObject large_g;
    public GameObject small_g;
    public Transform price_g;
    /// <summary>
    /// Local x of the single gold price icon under price_g.
    /// </summary>
    private float priceItemx_g = 40;
    public Transform resource_g;
    /// <summary>
    /// x of the first construction-cost icon. Later icons step right by resourceItemOffsetX_g
    /// (140), so three costs sit at x 20, 160 and 300.
    /// </summary>
    private float resourceItemx_g = 20;
    /// <summary>
    /// Starting y of the vertical resource columns drawn in factory and market.
    /// </summary>
    private float resourceItemy_g;
    private float resourceItemOffsetX_g = 140;
    /// <summary>
    /// Vertical step between icons in those columns. Half of it, 18, is also how far a column
    /// holding more than one icon is shifted up.
    /// </summary>
    private float resourceItemOffsetY_g = 36;
    public SpriteText nameValue_g;
    public SpriteText levelupTypeValue_g;
    public SpriteText descValue_g;
    public SpriteText sizeValue_g;
    public SpriteText deliverValue_g;
    public SpriteText repayValue_g;
    public ExpObject expObj_g;
    public SpriteText gradeValue_g;
    public SpriteText levelValue_g;
    public AsyncLoadSprite itemIcon_g;
    
    // for large size.
    public SpriteText kokudakaValue_g;
    public Transform produceResource_g;
    public SpriteText productTypeValue_g;
    public SpriteText productDescValue_g;
    public SpriteText productTimeValue_g;

    // b3
    public GameObject b3_castle_g;
    public GameObject b3_tactics_g;
    public GameObject b3_decoration_g;
    public GameObject b3_house_g;
    public GameObject b3_product_g;
    public GameObject b3_road_g;
    public GameObject b3_shop_g;
    public GameObject b3_fablic_g;

    // b4
    public GameObject b4_large_g;
    public GameObject b4_small_g;

    // private member
    private GameObject resourcePrefab_ = null;

    /// <summary>
    /// Window id from the parameters; "shop" selects the shop button, any other value the build
    /// button.
    /// </summary>
    private string argvId_g = null;
    private Hashtable argvHash_g = null;
    
    private ShopItemObject itemObj_ = null;
    /// <summary>
    /// When false, the chosen shop or build button is still shown but set to the disabled state.
    /// </summary>
    private bool isExec_ = false;
    /// <summary>
    /// Multiplier applied to a tactic card icon's width and height once it loads in trainingHall:
    /// 0.6 in the Low layout, 0.8 otherwise.
    /// </summary>
    private float cardIconScale_;
#endregion

    /// <summary>
    /// The prefab, item object and Exec flag are set before disp, because disp clones the prefab
    /// and reads isExec_ when it enables a button. ItemObj and Exec are cast directly, so both keys
    /// have to be present with those types.
    /// </summary>
    public override bool setup(WindowController.WindowParameter winParam) {
        argvId_g = winParam.id;
        argvHash_g = winParam.hash;
        resourcePrefab_ = SceneResources.load<GameObject>("ShopItemResource");
        
        itemObj_ = (ShopItemObject)argvHash_g["ItemObj"];
        isExec_ = (bool)argvHash_g["Exec"];

        disp();
        
        // onClose is passed by name, so renaming that method breaks the back button.
        GameObject backButton = GlobalButton.CreateBackButton(transform, this, "onClose");
        UIButton btn = GlobalButton.GetButton(backButton);
        
        // Only the position differs between layouts; the 0.95 scale is the same in both branches.
        if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
        {
        	btn.transform.localPosition = new Vector3(312f, 182f, -1f);
        	btn.transform.localScale = new Vector3(0.95f, 0.95f, 1.0f);
	        cardIconScale_ = 0.6f;
        }
        else
        {
        	btn.transform.localPosition = new Vector3(390f, 225f, -1f);
        	btn.transform.localScale = new Vector3(0.95f, 0.95f, 1.0f);
	        cardIconScale_ = 0.8f;
		}
		
		MessageTableAccessor message = Singleton<MessageTableAccessor>.Instance;
		// Each title is set only when it is assigned in the inspector.
		if(descTitle_ != null)
			descTitle_.Text = message.getMessage("SP_MSG_SHOP_DESC");
		
		if(priceTitle_ != null)
			priceTitle_.Text = message.getMessage("SP_MSG_SHOP_PRICE");
		
        return true;
    }
    
    // Parameterから施設情報を生成。
    private void disp() {
        ItemsTableAccessor itemTableAccessor = Singleton<ItemsTableAccessor>.Instance;
        BuildingsTableAccessor buildingAccessor = Singleton<BuildingsTableAccessor>.Instance;
        
        nameValue_g.Text = itemTableAccessor.getName(itemObj_.ItemId);
        levelupTypeValue_g.Text = Singleton<LevelUpTableAccessor>.Instance.getName(itemObj_.LevelupTypeId);
        descValue_g.Text = itemTableAccessor.getDesc(itemObj_.ItemId);
        string size = itemObj_.Size.ToString();
		// The single size value is used for both sides, e.g. size 3 shows as "3x3".
		sizeValue_g.Text = size + "x" + size;
        deliverValue_g.Text = buildingAccessor.getDedication(itemObj_.BuildingTypeId).ToString();
        kokudakaValue_g.Text = buildingAccessor.getKokudakaMin(itemObj_.BuildingTypeId).ToString();
        repayValue_g.Text = Singleton<ItemIdToShopIdTableAccessor>.Instance.getPrice(itemObj_.ItemId).ToString();
        gradeValue_g.Text = itemObj_.Grade.ToString();
        levelValue_g.Text = itemObj_.Level.ToString();
        exp();
        price();
        // Construction costs form one row at y 0, starting at x 20 and stepping 140 to the right.
        resource(resource_g, resourceItemx_g, resourceItemOffsetX_g, 0, 0);
        loadIcon(itemIcon_g, itemTableAccessor.getIconName(itemObj_.ItemId), itemObj_.Grade);
        
        BuildingsTableAccessor.ProduceType produceType = buildingAccessor.getProduceType(itemObj_.BuildingTypeId);
        
        productDescValue_g.Text = productDesc(buildingAccessor, produceType);
        productTypeValue_g.Text = productType(buildingAccessor, produceType);
        productTimeValue_g.Text = productTime(buildingAccessor, produceType);        
        produceResource(produceResource_g, resourceItemx_g, resourceItemOffsetX_g, 0, 0);
        
        // Runs last, so the category method hides and shows panels after all shared fields are
        // filled.
        checkCategory(buildingAccessor.getCategoryType(itemObj_.BuildingTypeId));
    }
    
    private void exp() {
        // The bar starts empty: its maximum is the exp needed for the level-up type, and the
        // current exp is 0.
        expObj_g.Max = Singleton<LevelUpTableAccessor>.Instance.getNeedExp(itemObj_.LevelupTypeId);
        expObj_g.Exp = 0;
    }
    
    private void price() {
        // One cloned icon, parented to price_g at x 40, shows the gold price.
        GameObject priceObj = UnityEngine.Object.Instantiate(resourcePrefab_) as GameObject;
        priceObj.transform.parent = price_g;
        priceObj.transform.localPosition = new Vector3(priceItemx_g, 0, -0.1f);
        ShopItemResource priceItem = priceObj.GetComponent<ShopItemResource>();
        
        priceItem.Amount = itemObj_.Price;
        priceItem.setIcon(UserStatus.resourcesGoldKeyName_g);
    }
    
    // 建設に必要な資材を表示。
    private int resource(Transform parent, float x, float offx, float y, float offy) {
        BuildingsTableAccessor accessor = Singleton<BuildingsTableAccessor>.Instance;
        // Missing cost data draws nothing and returns 0. Icon i goes at (x + offx*i, y - offy*i),
        // so offx spreads the icons into a row and offy stacks them into a column.
        BuildingsTableAccessor.ProduceCost? dataOpt = accessor.getProduceCost(itemObj_.BuildingTypeId);
        int iconCount = 0;
        if (dataOpt.HasValue) {
            iconCount = dataOpt.Value.num;
            for (int i=0; i<dataOpt.Value.num; i++) {
                // Amounts come back boxed as double, and unboxing a boxed double straight to int
                // throws. They are unboxed to double and then truncated, e.g. 12.0 → 12.
                int amount = (int)(double)dataOpt.Value.costAmount[i];
                string key = (string)dataOpt.Value.costType[i];
                GameObject resource = UnityEngine.Object.Instantiate(resourcePrefab_) as GameObject;
                resource.transform.parent = parent;
                resource.transform.localPosition = new Vector3((x+offx*i), (y-offy*i), -0.1f);
                ShopItemResource item = resource.GetComponent<ShopItemResource>();
                
                item.Amount = amount;
                item.setIcon(key);
            }
        }
        return iconCount;
    }

    // 生産する物資の説明。
    private string productDesc(BuildingsTableAccessor buildingAccessor, BuildingsTableAccessor.ProduceType produceType) {
        ProductsTableAccessor productAccessor = Singleton<ProductsTableAccessor>.Instance;
        string productId = itemObj_.BuildingTypeId;
        // For manual production, the building's first listed product is described. Otherwise the
        // building type id itself is used as the product id.
        if (produceType == BuildingsTableAccessor.ProduceType.manual) {
            ArrayList products = buildingAccessor.getProducts(itemObj_.BuildingTypeId);
            productId = (string)products[0];
        }
        return productAccessor.getDesc(productId);
    }
    
    // 生産種別。
    private string productType(BuildingsTableAccessor accessor, BuildingsTableAccessor.ProduceType produceType) {
        string ret = string.Empty;
        // The key is built from the enum name, e.g. manual → SHOP_MSG_PRODUCT_MANUAL, so each
        // ProduceType member needs a matching message.
        ret = "SHOP_MSG_PRODUCT_" + produceType.ToString().ToUpper();
        ret = Singleton<MessageTableAccessor>.Instance.getMessage(ret);
        return ret;
    }
    
    // 生産物資を提供するまでの時間。
    private string productTime(BuildingsTableAccessor buildingAccessor, BuildingsTableAccessor.ProduceType produceType) {
        ProductsTableAccessor productAccessor = Singleton<ProductsTableAccessor>.Instance;
        string productId = itemObj_.BuildingTypeId;
        if (produceType == BuildingsTableAccessor.ProduceType.manual) {
            ArrayList products = buildingAccessor.getProducts(itemObj_.BuildingTypeId);
            productId = (string)products[0];
        }
        // Shows the product's due interval followed by the localized seconds label, using the same
        // product choice as productDesc.
        return productAccessor.getDueInterval(productId).ToString() + " " + Singleton<MessageTableAccessor>.Instance.getMessage("SHOP_MSG_SEC");
    }

    // 生産する物資の表示。
    private int produceResource(Transform parent, float x, float offx, float y, float offy) {
        BuildingsTableAccessor accessor = Singleton<BuildingsTableAccessor>.Instance;
        // Only the first product is considered. An empty product list or an empty reward id draws
        // nothing and returns 0.
        ArrayList products = accessor.getProducts(itemObj_.BuildingTypeId);
        if (products.Count == 0) {
            return 0;
        }
        string productsId = (string)products[0];
        ProductsTableAccessor productAccessor = Singleton<ProductsTableAccessor>.Instance;
        RewardTableAccessor rewardAccessor = Singleton<RewardTableAccessor>.Instance;

        string rewardId = productAccessor.getRewardId(productsId);
        if (string.Empty == rewardId) {
            return 0;
        }
	 
        UserStatus userStatus = Singleton<UserStatus>.Instance;
        int cnt = 1;
        int iconCount = 0;
        // Castle buildings get one fixed tactics icon in place of the reward list, and the
        // returned count is forced to 1.
        bool isCastle = produceCostResourceCastle(parent, x, y, rewardId);
        if (!isCastle) {
            ArrayList shownKeys = new ArrayList();
            // Reads reward slots 1 and 2 only, stopping at the first slot whose item id does not
            // start with "item".
            for (int i=0; i<2; i++) {   // productsに依存した処理
                RewardTableAccessor.RewardData reward = rewardAccessor.getReward(rewardId, cnt);
                if (!reward.itemId.StartsWith("item")) break;
                
                // Items whose resource key is "none" are skipped, and a key already drawn is not
                // drawn again. found is true when the key is new.
                string key = userStatus.convItemIdToResourceKey(reward.itemId);
                if (key != "none") { 
                    bool found = true;
                    foreach (string s in shownKeys) {
                        if (s == key) {
                            found = false;
                            break;
                        }
                    }
                    int amount = -1;
                    if (found) {
                        shownKeys.Add(key);
                        // Rewards whose id starts with item15_ show the item table's damage value
                        // in place of the reward's minimum count.
                        if (reward.itemId.StartsWith("item15_")) {
                            amount = Singleton<ItemsTableAccessor>.Instance.getDamageValue(reward.itemId);
                        } else {
                            amount = reward.countMin;
                        }
        
                        GameObject resource = UnityEngine.Object.Instantiate(resourcePrefab_) as GameObject;
                        resource.transform.parent = parent;
                        // Placement uses the slot number cnt, not the number of icons drawn. If
                        // slot 1 is skipped, slot 2 still lands one step down, e.g. at y - 36 when
                        // offy is 36.
                        resource.transform.localPosition = new Vector3((x+offx*(cnt-1)), (y-offy*(cnt-1)), -0.1f);
                        ShopItemResource item = resource.GetComponent<ShopItemResource>();
                        
                        item.Amount = amount;
                        item.setIcon(key);
                        iconCount++;
                    }
                }
                cnt++;               
            }
        }
        if (isCastle) iconCount = 1;
        return iconCount;
    }
    
    /// <summary>
    /// Returns false without drawing for any category other than "castle". Otherwise it draws one
    /// icon at (x, y) with the tactics icon and reward 1's minimum count.
    /// </summary>
    private bool produceCostResourceCastle(Transform parent, float x, float y, string rewardId) {
        if (Singleton<BuildingsTableAccessor>.Instance.getCategory(itemObj_.BuildingTypeId) != "castle") {
            return false;
        }
        RewardTableAccessor.RewardData reward = Singleton<RewardTableAccessor>.Instance.getReward(rewardId, 1);
        GameObject resource = UnityEngine.Object.Instantiate(resourcePrefab_) as GameObject;
        resource.transform.parent = parent;
        resource.transform.localPosition = new Vector3(x, y, -0.1f);
        ShopItemResource item = resource.GetComponent<ShopItemResource>();
        
        item.Amount = reward.countMin;
        item.setIcon("tactics");        
        return true;
    }

    // 生産コストの資材の表示。
    private int produceCostResource(Transform parent, float x, float offx, float y, float offy) {
        BuildingsTableAccessor accessor = Singleton<BuildingsTableAccessor>.Instance;
        ArrayList products = accessor.getProducts(itemObj_.BuildingTypeId);
        if (products.Count == 0) {
            return 0;
        }
        string productsId = (string)products[0];
        
        ProductsTableAccessor productAccessor = Singleton<ProductsTableAccessor>.Instance;
        // Uses the cost data of the first product, not of the building. A missing product or
        // missing cost data gives 0 icons.
        ProductsTableAccessor.ProduceCost? dataOpt = productAccessor.getProduceCost(productsId);
        if (!dataOpt.HasValue) {
            return 0;
        }
        int iconCount = 0;
        UserStatus userStatus = Singleton<UserStatus>.Instance;
        for (int i=0; i<dataOpt.Value.num; i++) {
            int amount = (int)(double)dataOpt.Value.costAmount[i];
            string key = (string)dataOpt.Value.costType[i];
            GameObject resource = UnityEngine.Object.Instantiate(resourcePrefab_) as GameObject;
            resource.transform.parent = parent;
            resource.transform.localPosition = new Vector3((x+offx*i), (y-offy*i), -0.1f);
            ShopItemResource item = resource.GetComponent<ShopItemResource>();
            
            item.Amount = amount;
            item.setIcon(key);
            iconCount++;
        }
        return iconCount;
    }
    
    private void loadIcon(AsyncLoadSprite sp, string iconName, int grade) {
        sp.load(AssetPathConverter.convertUnity3dUrl(iconName), grade);
    }

#region invoke from native UI
    /// <summary>
    /// SendMessage calls the method with this name on this GameObject's components. Each category
    /// value that reaches here therefore needs a method whose name exactly matches its ToString
    /// text, and renaming either side breaks the dispatch.
    /// </summary>
    private void checkCategory(BuildingCategory category) {
        string categoty = category.ToString();
        gameObject.SendMessage(categoty);
    }
#endregion    

#region callback
    /// <summary>
    /// Large layout: hides the small panel and the other large panel, then shows the castle panel.
    /// dst gets the building's own icon and src six fixed item icons at grade 1.
    /// </summary>
    private void castle() {
        enableSmall(false);
        enableLargeB3(false);
        b3_castle_g.SetActiveRecursively(true);
        
        Transform dst = b3_castle_g.transform.FindChild("dst");
        Transform src = b3_castle_g.transform.FindChild("src");
        
        ItemsTableAccessor accessor = Singleton<ItemsTableAccessor>.Instance;
        loadIcon(dst.FindChild("01_parts").FindChild("icon").GetComponent<AsyncLoadSprite>(), accessor.getIconName(itemObj_.ItemId), itemObj_.Grade);
        
        loadIcon(src.FindChild("01_parts").FindChild("icon").GetComponent<AsyncLoadSprite>(), accessor.getIconName("item04_0200004"), 1);
        loadIcon(src.FindChild("02_parts").FindChild("icon").GetComponent<AsyncLoadSprite>(), accessor.getIconName("item04_0200007"), 1);
        loadIcon(src.FindChild("03_parts").FindChild("icon").GetComponent<AsyncLoadSprite>(), accessor.getIconName("item04_0200010"), 1);
        loadIcon(src.FindChild("04_parts").FindChild("icon").GetComponent<AsyncLoadSprite>(), accessor.getIconName("item04_0200013"), 1);
        loadIcon(src.FindChild("05_parts").FindChild("icon").GetComponent<AsyncLoadSprite>(), accessor.getIconName("item04_0200016"), 1);
        loadIcon(src.FindChild("06_parts").FindChild("icon").GetComponent<AsyncLoadSprite>(), accessor.getIconName("item04_0200019"), 1);
        
        // Both large buttons are hidden first, then only the shop or the build one is shown.
        enableLargeB4(false);
        if (argvId_g == "shop") {
            enableShop(b4_large_g, true);
        } else {
            enableBuild(b4_large_g, true);
        }
    }

    /// <summary>
    /// Small layout with the house panel. src shows the building icon, and dst shows an item chosen
    /// by the player's country attribute; any attribute other than oni or evil uses the human item.
    /// </summary>
    private void farmHouse() {
        enableLarge(false);
        enableSmallB3(false);
        b3_house_g.SetActiveRecursively(true);
        
        ItemsTableAccessor accessor = Singleton<ItemsTableAccessor>.Instance;
        loadIcon(b3_house_g.transform.FindChild("src").FindChild("01_parts").FindChild("icon").GetComponent<AsyncLoadSprite>(), accessor.getIconName(itemObj_.ItemId), itemObj_.Grade); 
        
        UserStatus userStatus = Singleton<UserStatus>.Instance;
        string iconKey;
        string countryName = Singleton<CountrySettingAccessor>.Instance.getAttribute(userStatus.Entry.country_);
        switch (countryName) {
        case "oni":
            iconKey = "item04_0200001";
            break;
        case "evil":
            iconKey = "item04_0200000";
            break;
        case "human":
        default:
            iconKey = "item04_0200002";
            break;
        }
        iconKey = accessor.getIconName(iconKey);
        loadIcon(b3_house_g.transform.FindChild("dst").FindChild("01_parts").FindChild("icon").GetComponent<AsyncLoadSprite>(), iconKey, 1); 
        
        enableSmallB4(false);
        if (argvId_g == "shop") {
            enableShop(b4_small_g, true);
        } else {
            enableBuild(b4_small_g, true);
        }
    }
    
    /// <summary>
    /// Each house variant reuses the farmHouse layout unchanged.
    /// </summary>
    private void technicalHouse() {
        farmHouse();
    }
    
    private void merchantHouse() {
        farmHouse();
    }
    
    private void swordHouse() {
        farmHouse();
    }
    
    private void bowHouse() {
        farmHouse();
    }
    
    private void horseHouse() {
        farmHouse();
    }
    
    private void wildCardHouse() {
        farmHouse();
    }

    /// <summary>
    /// Large layout listing up to four tactic cards taken from the reward table of the building's
    /// first product.
    /// </summary>
    void trainingHall() {
        enableSmall(false);
        enableLargeB3(false);
        b3_tactics_g.SetActiveRecursively(true);
        
        string buildingId = itemObj_.BuildingTypeId;
        // buildingの生産物を取得
        ArrayList products = Singleton<BuildingsTableAccessor>.Instance.getProducts(buildingId);
        // With no products, the method returns before the cards and the shop or build button are
        // set up.
        if (products.Count == 0) {
            return;
        }
        string productsId = (string)products[0];
        // 報酬適用テーブルIDに変換
        ProductsTableAccessor productAccessor = Singleton<ProductsTableAccessor>.Instance;
        string rewardId = productAccessor.getRewardId(productsId);
        
        RewardTableAccessor rewardTable = Singleton<RewardTableAccessor>.Instance;
        ItemsTableAccessor itemAccessor = Singleton<ItemsTableAccessor>.Instance;
        TacticsTableAccessor tacAccessor = Singleton<TacticsTableAccessor>.Instance;
        
        for (int i=1; i<=4; i++) {   
            // 報酬データを取得
            RewardTableAccessor.RewardData reward = rewardTable.getReward(rewardId, i);
        
            // 父のトランスフォームを参照
            string parentName = string.Format("{0,0:D2}", i) + "_card";
            Transform parent = b3_tactics_g.transform.FindChild(parentName);
            bool activeState = false;
            
            // もし戦法の場合は名前、レアリティ、種別をセット。
            if (reward.itemId.StartsWith("item") && itemAccessor.getCategory(reward.itemId) == "tactics") {
                // 画像をロード
                string tacticsId = itemAccessor.getParameterId(reward.itemId);
                string imagePath = tacAccessor.getImage(tacticsId);
                AsyncLoadSprite sp = parent.FindChild("icon").gameObject.GetComponent<AsyncLoadSprite>();
                sp.load(AssetPathConverter.convertUnity3dUrl(imagePath), 1, delegate() {
                    SimpleSprite s = sp.GetComponent<SimpleSprite>();
                    // Runs after the sprite loads and scales it by cardIconScale_ in both
                    // dimensions, e.g. 200x300 at 0.8 becomes 160x240.
                    s.Setup(s.width * cardIconScale_, s.height * cardIconScale_, s.lowerLeftPixel, s.pixelsPerUV);
                }
                );
            
                // レアリティ表示
                parent.FindChild("name").gameObject.GetComponent<SpriteText>().Text = itemAccessor.getName(reward.itemId);
                parent.FindChild("rarity").gameObject.GetComponent<SpriteText>().Text = tacAccessor.getRarity(tacticsId);
                string[] tacticsMessageKey = { "DECK_TACTICS_TYPE_ATK", "DECK_TACTICS_TYPE_DEF", "DECK_TACTICS_TYPE_INT", "DECK_TACTICS_TYPE_SIT", "DECK_TACTICS_TYPE_OTHER" }; 
                TacticsTableAccessor.CategoryType category = tacAccessor.getCategory(tacticsId);
                // An enum's GetHashCode is its underlying value, so a category with value 1 maps
                // to index 0, DECK_TACTICS_TYPE_ATK. Category values therefore need to lie in 1..5
                // to index the five keys.
                int index = category.GetHashCode() - 1;
                string key = tacticsMessageKey[index];
                parent.FindChild("type").gameObject.GetComponent<SpriteText>().Text = Singleton<MessageTableAccessor>.Instance.getMessage(key);
                activeState = true;
            }
            // A slot whose reward is not a tactics item is deactivated, so only tactic cards stay
            // visible.
            parent.gameObject.SetActiveRecursively(activeState);
        }
        
        enableLargeB4(false);
        if (argvId_g == "shop") {
            enableShop(b4_large_g, true);
        } else {
            enableBuild(b4_large_g, true);
        }
    }
    
    void landmark() {
        trainingHall();
    }
    
    /// <summary>
    /// Small layout with the product panel: the cost column goes in src and the product column in
    /// dst, both stacked downward at x 0.
    /// </summary>
    void factory() {
        enableLarge(false);
        enableSmallB3(false);
        b3_product_g.SetActiveRecursively(true);
        
        Transform dst = b3_product_g.transform.FindChild("src");
        Vector3 pos;      // ハードコーディング　コストとリソースの間を開けるための苦肉の策。
        // A column with more than one icon is moved up by half a step, 18. For example, icons at y
        // 0 and -36 end up at 18 and -18 around the container's original position.
        if (produceCostResource(dst, 0, 0, resourceItemy_g, resourceItemOffsetY_g) > 1) {
            pos = dst.localPosition;
            pos.y += resourceItemOffsetY_g / 2;
            dst.localPosition = pos;
        }
        
        dst = b3_product_g.transform.FindChild("dst");
        if (produceResource(dst, 0, 0, resourceItemy_g, resourceItemOffsetY_g) > 1) {
            pos = dst.localPosition;
            pos.y += resourceItemOffsetY_g / 2;
            dst.localPosition = pos;
        }
        
        enableSmallB4(false);
        if (argvId_g == "shop") {
            enableShop(b4_small_g, true);
        } else {
            enableBuild(b4_small_g, true);
        }
    }
    
    /// <summary>
    /// Same as factory, with the panel's message hidden.
    /// </summary>
    void goldBlock() {
         factory();
         b3_product_g.transform.FindChild("message").gameObject.active = false;
    }
    
    /// <summary>
    /// Same as factory, with the message sprite switched to animation 1.
    /// </summary>
    void goldProduction() {
        factory();
        b3_product_g.transform.FindChild("message").gameObject.GetComponent<PackedSprite>().PlayAnim(1);
    }
    
    void foodProduction() {
        goldProduction();
    }
    
    void woodProduction() {
        goldProduction();
    }
    
    void ironProduction() {
        goldProduction();
    }
    
    /// <summary>
    /// Reuses market, then hides the shop panel's message.
    /// </summary>
    void store() {
        market();
        b3_shop_g.transform.FindChild("message").gameObject.active = false;
    }
    
    /// <summary>
    /// Same column layout and half-step shift as factory, drawn in the shop panel.
    /// </summary>
    void market() {
        enableLarge(false);
        enableSmallB3(false);
        b3_shop_g.SetActiveRecursively(true);
        
        Transform dst = b3_shop_g.transform.FindChild("src");
        Vector3 pos;
        if (produceCostResource(dst, 0, 0, resourceItemy_g, resourceItemOffsetY_g) > 1) {
            pos = dst.localPosition;
            pos.y += resourceItemOffsetY_g / 2;
            dst.localPosition = pos;
        }
        
        dst = b3_shop_g.transform.FindChild("dst");
        if (produceResource(dst, 0, 0, resourceItemy_g, resourceItemOffsetY_g) > 1) {
            pos = dst.localPosition;
            pos.y += resourceItemOffsetY_g / 2;
            dst.localPosition = pos;
        }
        
        enableSmallB4(false);
        if (argvId_g == "shop") {
            enableShop(b4_small_g, true);
        } else {
            enableBuild(b4_small_g, true);
        }
    }
    
    void friendTactics() {
        friend();
    }
    
    void friend() {
        goldProduction();
    }
    
    /// <summary>
    /// Road and decoration panels show no resources, only the small shop or build button.
    /// </summary>
    void road() {
        enableLarge(false);
        enableSmallB3(false);
        b3_road_g.SetActiveRecursively(true);
        
        enableSmallB4(false);
        if (argvId_g == "shop") {
            enableShop(b4_small_g, true);
        } else {
            enableBuild(b4_small_g, true);
        }
    }

    void moat() {
        decor();
    }
    
    void decor() {
        enableLarge(false);
        enableSmallB3(false);
        b3_decoration_g.SetActiveRecursively(true);
        
        enableSmallB4(false);
        if (argvId_g == "shop") {
            enableShop(b4_small_g, true);
        } else {
            enableBuild(b4_small_g, true);
        }
    }
    
    /// <summary>
    /// dst shows the building icon and src the icon of the player's current castle. When no current
    /// castle id is set, a fixed castle building id is used.
    /// </summary>
    void fabric() {
        ItemsTableAccessor itemAccessor = Singleton<ItemsTableAccessor>.Instance;
        BuildingsTableAccessor buildingAccessor = Singleton<BuildingsTableAccessor>.Instance;
    
        enableLarge(false);
        enableSmallB3(false);
        b3_fablic_g.SetActiveRecursively(true);

        string castleId = Singleton<UserStatus>.Instance.CurrentCastleBuildingTypeId;
        if (castleId == null) {
            castleId = "building200_002_01_01_1_1";
        }                
        string castleItemId = buildingAccessor.getItemId(castleId);
        int castleGrade = buildingAccessor.getGrade(castleId);
        
        Transform dst = b3_fablic_g.transform.FindChild("dst");
        Transform src = b3_fablic_g.transform.FindChild("src");
        
        // お城アイコンと施設アイコンをセットする。
        loadIcon(dst.FindChild("01_parts").FindChild("icon").GetComponent<AsyncLoadSprite>(), itemAccessor.getIconName(itemObj_.ItemId), itemObj_.Grade);
        loadIcon(src.FindChild("01_parts").FindChild("icon").GetComponent<AsyncLoadSprite>(), itemAccessor.getIconName(castleItemId), castleGrade);
        
        enableSmallB4(false);
        if (argvId_g == "shop") {
            enableShop(b4_small_g, true);
        } else {
            enableBuild(b4_small_g, true);
        }
    }

    void disposable() {
        decor();
    }
    
    void topography() {
        decor();
    }
    
    void trader() {
        decor();
    }
    
    void fishingBoat() {
        goldProduction();
    }
    
    void warship() {
        decor();
    }
    
    void cannon() {
        factory();
    }
    
    /// <summary>
    /// Back-button handler: records close as the result before closing.
    /// </summary>
    void onClose() {
        result_.id = WindowController.WindowResultId.close;
        Close();
    }
    
    /// <summary>
    /// Starts the coroutine named close by string, passing 0 as its argument.
    /// </summary>
    void Close() {
        StartCoroutine("close", 0.0f);
    }
#endregion

#region enable
    private void enableLarge(bool flg) {
        large_g.SetActiveRecursively(flg);
    }
    
    private void enableSmall(bool flg) {
        small_g.SetActiveRecursively(flg);
    }
    
    /// <summary>
    /// Large panels are castle and tactics, small panels the six in enableSmallB3. Each handler
    /// hides the other size's container and its own size's panels before activating one.
    /// </summary>
    private void enableLargeB3(bool flg) {
        b3_castle_g.SetActiveRecursively(flg);
        b3_tactics_g.SetActiveRecursively(flg);
    }
    
    private void enableSmallB3(bool flg) {
        b3_decoration_g.SetActiveRecursively(flg);
        b3_house_g.SetActiveRecursively(flg);
        b3_product_g.SetActiveRecursively(flg);
        b3_road_g.SetActiveRecursively(flg);
        b3_shop_g.SetActiveRecursively(flg);
        b3_fablic_g.SetActiveRecursively(flg);
    }
    
    private void enableLargeB4(bool flg) {
        b4_large_g.transform.FindChild("shop").gameObject.SetActiveRecursively(flg);
        b4_large_g.transform.FindChild("build").gameObject.SetActiveRecursively(flg);
    }
    
    private void enableSmallB4(bool flg) {
        b4_small_g.transform.FindChild("shop").gameObject.SetActiveRecursively(flg);
        b4_small_g.transform.FindChild("build").gameObject.SetActiveRecursively(flg);
    }
    
    /// <summary>
    /// Uses the child named shop, as enableBuild uses build. The button is activated, then disabled
    /// when isExec_ is false.
    /// </summary>
    private void enableShop(GameObject obj, bool flg) {
        UIButton btn = obj.transform.FindChild("shop").gameObject.GetComponent<UIButton>();
        btn.gameObject.SetActiveRecursively(flg);
        if (!isExec_) {
            btn.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }
    }
    
    private void enableBuild(GameObject obj, bool flg) {
        UIButton btn = obj.transform.FindChild("build").gameObject.GetComponent<UIButton>();
        btn.gameObject.SetActiveRecursively(flg);
        if (!isExec_) {
            btn.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }
    }
#endregion
    
#region button
    /// <summary>
    /// Both buttons report buy; the shop button also sets IsCloseSePlay to false before closing.
    /// </summary>
    private void onShop() {
        result_.id = WindowController.WindowResultId.buy;
        IsCloseSePlay = false;
        Close();
    }

    private void onBuild() {
        result_.id = WindowController.WindowResultId.buy;
        Close();
    }
#endregion
}
