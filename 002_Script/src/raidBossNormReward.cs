/*
 * Fills one reward row with an item's name, icon and minimum count, or blanks and hides the row
 * when the reward holds no item.
 */
using UnityEngine;

public class RaidBossNormReward : MonoBehaviour
{
	public SpriteText name_;
	public SpriteText amount_;
	public AsyncLoadSprite iconSprite_;
	
	public void setNonData()
	{
		name_.Text = string.Empty;
		amount_.Text = string.Empty;
		name_.gameObject.active = false;
		amount_.gameObject.active = false;
		iconSprite_.gameObject.active = false;
	}
	
	public void setData(RewardTableAccessor.RewardData data)
	{
		string itemId = data.itemId;

		// The switch handles a null itemId without throwing, and treats it the same as the literal
		// "none".
		switch(itemId)
		{
		case "none":
		case null:
			setNonData();
			return;
		}
		
		RewardTableAccessor rewardTable = Singleton<RewardTableAccessor>.Instance;
		
		if(itemId.StartsWith("country_"))
		{
			Debug.Log(itemId);
			// Drops as many trailing characters as "_self" has, so country_x_self becomes
			// country_x. That id and the player's country are then mapped to a concrete item id.
			itemId = itemId.Remove(itemId.Length - "_self".Length);
			Debug.Log(itemId);
			itemId = rewardTable.getCountryToItemId(itemId, Singleton<UserStatus>.Instance.Entry.country_);
			Debug.Log(itemId);
		}

		name_.gameObject.active = true;
		amount_.gameObject.active = true;
		iconSprite_.gameObject.active = true;
		
	
		name_.Text = Singleton<ItemsTableAccessor>.Instance.getName(itemId);

		iconSprite_.load(AssetPathConverter.convertUnity3dUrl(Singleton<ItemsTableAccessor>.Instance.getIconName(itemId))
			, 1, delegate()
			{
				// The icon loads asynchronously. If this row was hidden before loading finished,
				// the icon is hidden again.
				if(!this.gameObject.active)
					iconSprite_.gameObject.active = false;
			}
		); 
		
		// Only countMin is shown, for example "x 3".
		amount_.Text = "x " + data.countMin.ToString();

	}
}
