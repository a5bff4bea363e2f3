using UnityEngine;

/// <summary>
/// Item drawn from a booster pack: loads the item's icon onto the effect.
/// </summary>
public class BoosterPackItem : MonoBehaviour
{
	public GameObject icon_g;

	private string itemId_;

	public string ItemId { get { return itemId_; } }

	public void setUp(string itemId)
	{
		itemId_ = itemId;
		GameObject target = (null != icon_g) ? icon_g : gameObject;
		AsyncLoadSprite sprite = target.GetComponent<AsyncLoadSprite>();
		if (null == sprite) {
			sprite = target.AddComponent<AsyncLoadSprite>();
		}
		string iconName = Singleton<ItemsTableAccessor>.Instance.getIconName(itemId);
		sprite.load(AssetPathConverter.convertUnity3dUrl(iconName));
		sprite.setSize(64.0f, 64.0f);
	}
}
