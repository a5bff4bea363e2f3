/*
 * Shows one resource as an icon animation with an optional amount beside it, and maps item ids to
 * the animation names.
 */
using System;
using System.Collections;
using UnityEngine;

public class PopUpBuildingIcon_Resources : MonoBehaviour
{
	public PackedSprite Icon;

	public SpriteText Amount;

	/// <summary>
	/// The prefix checks run in order, so the more specific item07 ranges match before the general
	/// item07 prefix, and one excluded item07 id falls through to the table. Unknown ids make the
	/// lookup return null, so ToString throws, which is logged, and "gold" is returned.
	/// </summary>
	public string getAminName(string itemId)
	{
		if (itemId.StartsWith("item01_"))
		{
			return "character";
		}
		if (itemId.StartsWith("item15_"))
		{
			return "bomb";
		}
		if (itemId.StartsWith("item03_"))
		{
			return "tactics";
		}
		if (itemId.StartsWith("item07_010") || itemId.StartsWith("item07_011"))
		{
			return "consumable";
		}
		if (itemId.StartsWith("item07_009"))
		{
			return "buildingFablic";
		}
		if (itemId.StartsWith("item07_") && itemId != "item07_0070001")
		{
			return "doping";
		}
		if (itemId.StartsWith("item10_006"))
		{
			return "bomb";
		}
		if (itemId.StartsWith("item08_"))
		{
			return "jewel";
		}
		if (itemId.StartsWith("item16_"))
		{
			return "equip";
		}
		var animNames = new Hashtable();
		animNames.Add("item11_0000101", "gold");
		animNames.Add("item11_0000301", "food");
		animNames.Add("item11_0000401", "iron");
		animNames.Add("item11_0000201", "wood");
		animNames.Add("item11_0001101", "soul");
		animNames.Add("item11_0001701", "soul");
		animNames.Add("item11_0001501", "soul");
		animNames.Add("item07_0070001", "skillExpUpItem");
		string result = string.Empty;
		try
		{
			result = animNames[itemId].ToString();
		}
		catch
		{
			Debug.LogError("error: not found itemId -> " + itemId);
			return "gold";
		}
		return result;
	}

	/// <summary>
	/// An empty icon name hides the icon. An empty amount hides the amount and centres the icon's
	/// anchor; otherwise the icon is anchored bottom-right beside the amount.
	/// </summary>
	public void setting(string iconName, string amount)
	{
		if (iconName.Length == 0)
		{
			this.Icon.gameObject.active = false;
		}
		else
		{
			this.Icon.gameObject.active = true;
			this.Icon.PlayAnim(iconName);
		}
		if (amount.Length == 0)
		{
			this.Icon.Anchor = SpriteRoot.ANCHOR_METHOD.BOTTOM_CENTER;
			this.Amount.gameObject.active = false;
		}
		else
		{
			this.Icon.Anchor = SpriteRoot.ANCHOR_METHOD.BOTTOM_RIGHT;
			this.Amount.gameObject.active = true;
			this.Amount.Text = amount;
		}
	}
}
