/*
 * Shows one odds-raising item's icon, name and count, and reports its id and count through a
 * callback when its use button is pressed. setUp fills the fields the callback reads.
 */
using UnityEngine;

// 成功率を上げるアイテム
public class DeckConflate_OddsItem : MonoBehaviour
{
    /// <summary>素材アイテムのアイコン.</summary>
    public AsyncLoadSprite itemSprite_;

    /// <summary>素材アイテムの所持数.</summary>
    public SpriteText countText_;

    /// <summary>使用ボタン.</summary>
    public UIButton useButton_;

    /// <summary>素材アイテムの名前.</summary>
    public SpriteText itemName_;

    /// <summary>素材アイテムのID.</summary>
    string itemId_;

    /// <summary>素材アイテムの個数.</summary>
    int count_;

    public void setUp(string itemId, int count)
    {
        itemId_ = itemId;
        // A count of zero or less disables the use button; a positive count leaves the button's
        // current state unchanged.
        if (count > 0)
        {
        }
        else
        {
            // 個数が0なら、ボタン非活性化
            FriendWindow.setButtonEnable(useButton_, false);
        }
        count_ = count;
        countText_.Text = count.ToString();
        // The given id is a potion id, mapped to an item id for the name and icon.
        string realItemId = Singleton<PotionTableAccessor>.Instance.getItemId(itemId);
        itemName_.Text = Singleton<ItemsTableAccessor>.Instance.getName(realItemId);
        itemSprite_.load(AssetPathConverter.convertUnity3dUrl(realItemId), 1);
    }

    public delegate void selectItemCallback(string id, int amount);

    public void setDelegate(selectItemCallback callback)
    {
        // itemId_ and count_ are read at press time, so a later setUp changes what the callback
        // receives.
        useButton_.SetValueChangedDelegate(delegate(IUIObject obj)
        {
            callback(itemId_, count_);
        });
    }
}
