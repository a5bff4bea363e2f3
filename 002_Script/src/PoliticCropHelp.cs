/*
 * Fills an info panel for one product type: item name, up to two cost icons with amounts, the
 * reward icon and amount, the production time, and an item icon loaded asynchronously as a child
 * object. setProductType is the entry point. It draws data from the products, items, reward and
 * user-status singletons and skips all work when the same type is set twice in a row. The icon
 * object is destroyed before a new one is made and when this component is destroyed.
 */
using UnityEngine;
using System;


public class PoliticCropHelp : MonoBehaviour
{
    private PoliticMessageTableAccessor msgTable_;
    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {

    }
    void OnDestroy() {
        unloadIconFile();
    }

    private string productTypeId_;
    private string itemId_;

//  キーを設定
    public void setProductType(string productTypeId) {
        // Fetched before the repeat check, so createTime and createTimeSp have a table whenever
        // setProductInfo runs.
        msgTable_ = Singleton<PoliticMessageTableAccessor>.Instance;
    //  すでに表示している
        if(productTypeId_ == productTypeId) {
            return;
        }

        productTypeId_ = productTypeId;
        // itemId_ must be set before setProductInfo and loadIconFile, which both read it.
        itemId_ = Singleton<ProductsTableAccessor>.Instance.getItemId(productTypeId);
        setProductInfo(productTypeId);
        loadIconFile(productTypeId);
    }

    private void setProductInfo(string productTypeId) {
        Transform child;
        SpriteText text;

    //  名前
        child = this.transform.Find("infoBase/font18");
        if(null != child){
            text = child.GetComponent<SpriteText>();
            text.Text = Singleton<ItemsTableAccessor>.Instance.getName(itemId_);
        }

    //  コスト情報（最高２つまで）
        System.Nullable<ProductsTableAccessor.ProduceCost> produce = Singleton<ProductsTableAccessor>.Instance.getProduceCost(productTypeId);
        // At most two costs are shown: num 3 shows two, and num 1 shows slot 0 and hides slot 1.
        int costAmount = (produce.Value.num <= 2) ? produce.Value.num : 2;
        for(int i = 0; i < 2; ++i) {
            child = this.transform.Find("infoCosts/smallIcon" + i.ToString());
            if(null == child) {
                continue;
            }
            PackedSprite sprite = child.GetComponent<PackedSprite>();
            text = child.GetComponentInChildren<SpriteText>();
            if (i < costAmount) {
                // The cost lists hold boxed values; the amount is unboxed as a double and
                // truncated, so 12.9 shows as 12.
                string costKey = (string)produce.Value.costType[i];
                sprite.renderer.enabled = true;
                text.renderer.enabled = true;
                sprite.PlayAnim(costKey);
                int cost = (int)(Double)produce.Value.costAmount[i];
                text.Text = cost.ToString();
            } else {
                // 限界分以下はスプライトを隠す
                sprite.renderer.enabled = false;
                text.renderer.enabled = false;
            }
        }

    //  生産物情報
        string rewardId = Singleton<ProductsTableAccessor>.Instance.getRewardId(productTypeId);
        RewardTableAccessor.RewardData reward = Singleton<RewardTableAccessor>.Instance.getReward(rewardId,1);
        // The reward's item id is converted to a resource key, which is also the animation name
        // played on the product icon.
        string resourceKey = Singleton<UserStatus>.Instance.convItemIdToResourceKey(reward.itemId);
        child = this.transform.Find("infoProduct/smallIcon");
        PackedSprite spriteProduct = child.GetComponent<PackedSprite>();
        spriteProduct.PlayAnim(resourceKey);

    //  数
        text = child.GetComponentInChildren<SpriteText>();

        // Items whose id starts with item15_ show their damage value in place of the reward's
        // minimum count.
        if(reward.itemId.StartsWith("item15_")) {
            text.Text = Singleton<ItemsTableAccessor>.Instance.getDamageValue(reward.itemId).ToString();
        } else {
            text.Text = reward.countMin.ToString();
        }

    //  時間
        child = this.transform.Find("infoProduct/timeIcon/font18");
        text = child.GetComponent<SpriteText>();

        // The same interval feeds two texts: font18 gets numbers with units, and unitText gets
        // units padded by spaces.
        int dueInterval = Singleton<ProductsTableAccessor>.Instance.getDueInterval(productTypeId);
        string produceTime = createProduceTime( dueInterval );
        text.Text = produceTime;

    //  時間後ろの単位
        child = this.transform.Find("infoProduct/timeIcon/unitText");
        text = child.GetComponent<SpriteText>();
        produceTime = createProduceTimeSp( dueInterval );
        text.Text = produceTime;
    }

//  文字列生成
    private string createTime(int amount, string afterMsg) {
        // Zero parts are dropped, so 3725 seconds gives 1 hour, 2 minutes and 5 seconds with no
        // day part, and 0 seconds gives an empty string.
        if(0 >= amount) {
            return string.Empty;
        }

        return amount.ToString() + msgTable_.getMessage(afterMsg);
    }

//  時間文字列を作る
    private string createProduceTime(int second) {

        // TimeSpan.Days has no upper cap, so long intervals still split into days, hours, minutes
        // and seconds.
        TimeSpan timeSpan = TimeSpan.FromSeconds(second);

        string produceText = createTime(timeSpan.Days, "SYSTEM_MSG_DAYS");
        produceText += createTime(timeSpan.Hours, "SYSTEM_MSG_HOURS");
        produceText += createTime(timeSpan.Minutes, "SYSTEM_MSG_MINUTES");
        produceText += createTime(timeSpan.Seconds, "SYSTEM_MSG_SECONDS");

        return produceText;
    }

    private string createTimeSp(int amount, string afterMsg) {
        if(0 >= amount) {
            return string.Empty;
        }

        //  マジックナンバーを使って数字の隙間に空白を入れる
        string result = " ";
        // One leading space plus one per decimal digit: 12 gives three spaces before the unit, and
        // 5 gives two.
        while(amount > 0) {
            result += " ";
            amount /= 10;
        }
        return result + msgTable_.getMessage(afterMsg);
    }

//  時間文字列を作る
    private string createProduceTimeSp(int second) {

        TimeSpan timeSpan = TimeSpan.FromSeconds(second);

        string produceText = createTimeSp(timeSpan.Days, "SYSTEM_MSG_DAYS");
        produceText += createTimeSp(timeSpan.Hours, "SYSTEM_MSG_HOURS");
        produceText += createTimeSp(timeSpan.Minutes, "SYSTEM_MSG_MINUTES");
        produceText += createTimeSp(timeSpan.Seconds, "SYSTEM_MSG_SECONDS");

        return produceText;
    }

//  アイコン
    private GameObject icon_;

//  アイコンロード
    private void loadIconFile(string productTypeId) {
    //  リソースがすでにロードされていたら切る
        if(null != icon_) {
            unloadIconFile();
        }

        // A null or empty id leaves no icon, because the old one was already removed above.
        if(null == productTypeId || string.Empty == productTypeId) {
            return;
        }

        string url = Singleton<ItemsTableAccessor>.Instance.getIconName(itemId_);

        // The icon is a child at a fixed local offset, so it moves with this panel and is
        // destroyed with it.
        icon_ = new GameObject("icon");

    //  親
        icon_.transform.parent = this.transform;
    //  ポジション設定
        icon_.transform.localPosition = new Vector3(-152, -2, -0.1f);
        icon_.transform.localRotation = Quaternion.identity;

      AsyncLoadSprite asyncLoadSprite = icon_.AddComponent<AsyncLoadSprite>();
        // Loading runs asynchronously through AsyncLoadSprite, and the sprite is sized 64 by 64.
        asyncLoadSprite.load(AssetPathConverter.convertUnity3dUrl(url));
        asyncLoadSprite.setSize(64, 64);
    }

//  アイコンアンロード
    private void unloadIconFile() {
        if(null == icon_) {
            return;
        }


        // Destroy takes effect at the end of the frame, while icon_ is cleared now so the next
        // load creates a fresh object.
        GameObject.Destroy(icon_);
        icon_ = null;
    }
}
