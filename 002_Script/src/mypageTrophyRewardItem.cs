/*
 * Reward icon cell. init shows either the large or the small background and hides the other, then
 * loads the item's icon and name from the items table. setText sets the amount label. Both reward
 * windows call init with isSmall false, then setText.
 */
using UnityEngine;

public class mypageTrophyRewardItem : MonoBehaviour
{
	public AsyncLoadSprite itemIcon_g;
	public SpriteText name_g;
	public SpriteText text_g;
	public UIButton button_g;
	public PackedSprite base_g;
	public PackedSprite baseSmall_g;
	
	private string itemId_;
	
	public void init(string itemId, bool isSmall)
	{
		if (isSmall)
		{
			// Small mode hides the large base, centres the icon in front at z -0.2 and makes the
			// name opaque white.
			base_g.gameObject.active = false;
			itemIcon_g.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.2f);
			name_g.Color = new Color(1f, 1f, 1f, 1f);
		}
		else
		{
			baseSmall_g.gameObject.active = false;
		}
		
		itemId_ = itemId;
		loadIcon();
	}

	private void loadIcon()
	{
		string assetName = Singleton<ItemsTableAccessor>.Instance.getIconName(itemId_);
		
		itemIcon_g.load(	AssetPathConverter.convertUnity3dUrl(assetName));
		name_g.Text = Singleton<ItemsTableAccessor>.Instance.getName(itemId_);
	}
	
	public void setText(string text)
	{
		text_g.Text = text;
	}
}
