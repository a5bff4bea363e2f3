using UnityEngine;

/// <summary>
/// Name and amount of the item drawn from a booster pack.
/// </summary>
public class BoosterPackItemParam : MonoBehaviour
{
	public SpriteText name_g;
	public SpriteText amount_g;

	public void setUp(string itemId, int amount)
	{
		name_g.Text = Singleton<ItemsTableAccessor>.Instance.getName(itemId);
		amount_g.Text = "x " + amount.ToString();
	}
}
