/*
 * Shows a cost as a resource icon plus an amount label. The constructor maps the server's resource
 * type names to UserStatus key names, and ResourceName looks the current type up in that map.
 * setUp swaps the icon animation to the type name and writes the amount into the child text.
 */
using UnityEngine;
using System.Collections;

public class Cost : MonoBehaviour {

    private string type_;
    public string Type { get { return type_; } }

    private int amount_;
    public int Amount { get { return amount_; } }

    public string ResourceName { get { return resourceNameTable[type_].ToString(); } }

    private Hashtable resourceNameTable;

    public Cost()
    {
        Hashtable bufTable = new Hashtable();
        bufTable.Add("gold", UserStatus.resourcesGoldKeyName_g);
        bufTable.Add("food", UserStatus.resourcesFoodKeyName_g);
        bufTable.Add("iron", UserStatus.resourcesIronKeyName_g);
        bufTable.Add("wood", UserStatus.resourcesWoodKeyName_g);
        bufTable.Add("credit", UserStatus.resourcesCreditKeyName_g);
        // Both "credit" and "zeny" map to the same credit key.
        bufTable.Add("zeny", UserStatus.resourcesCreditKeyName_g);
        
        resourceNameTable = bufTable;
    }

    public void setUp(string type, int amount)
    {
        type_ = type;
        amount_ = amount;

        // 画像の差し替え
        transform.GetComponentInChildren<PackedSprite>().PlayAnim(type_);

        // 表記の変更
        transform.GetComponentInChildren<SpriteText>().Text = amount.ToString();
    }

    /// <summary>
    /// Amount keeps only the real value. The label shows both values, e.g. 100 and 20 gives
    /// "100(20)", and the text is tinted with a fixed colour.
    /// </summary>
    public void setUp(string type, int realAmount, int subAmount)
    {
        type_ = type;
        amount_ = realAmount;

        // 画像の差し替え
        transform.GetComponentInChildren<PackedSprite>().PlayAnim(type_);

        // 表記の変更
        transform.GetComponentInChildren<SpriteText>().Text = realAmount.ToString() + "(" + subAmount.ToString() + ")";
        transform.GetComponentInChildren<SpriteText>().Color = new Color32(0xff, 0xe7, 0xad, 0xff);
    }
}
