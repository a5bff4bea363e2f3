using UnityEngine;

public class MoneyView : MonoBehaviour {

    public SpriteText haveMoneyText;
    public SpriteText needMoneyText;

    private int haveMoney_ = 0;  // 所持金
    private int needMoney_ = 0;  // 消費している/しそうなお金

    /// <summary>
    /// 所有金額取得
    /// </summary>
    /// <value>The have money.</value>
    public int HaveMoney {
        get{ return this.haveMoney_; }
    }

    /// <summary>
    /// 所有金額セット
    /// ※初期化も兼ねる
    /// ※セットと同時に表示も更新
    /// ※カラー状態をバランスと同時に更新
    /// </summary>
    /// <param name="amount">Amount.</param>
    public void setHaveMoney(int amount) {
        // The colour is compared against both stored values, so either setter alone updates the
        // warning.
        this.haveMoney_ = amount;
        this.haveMoneyText.Text = amount.ToString();
        this.updateColor();
    }

    /// <summary>
    /// 消費金額セット
    /// ※セットと同時に表示も更新
    /// ※カラー状態をバランスと同時に更新
    /// </summary>
    /// <param name="amount">Amount.</param>
    public void setNeedMoney(int amount) {
        this.needMoney_ = amount;
        this.needMoneyText.Text = amount.ToString();
        this.updateColor();
    }

    /// <summary>
    /// 色を更新
    /// ※残金が不足の場合に警告としての色
    /// </summary>
    public void updateColor() {
        // Equal amounts count as enough; only a need strictly above what is held turns the text
        // red.
        if (this.needMoney_ > this.haveMoney_) {
            // 不足
            this.needMoneyText.Color = Color.red;
        } else {
            // ほか
            this.needMoneyText.Color = Color.white;

        }
    }
}
