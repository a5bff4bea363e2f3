/*
 * Holds one potion id and its count; useItem and addItem change Amount with no bounds and return
 * the new value.
 */
using UnityEngine;

public class PoliticItemParameter
{
	public PoliticItemParameter (string id, int amount)
	{
		PotionId = id;
		Amount = amount;
	}
	
	public string PotionId { get; set;}
	public int Amount { get; set;}

	public int useItem (int count)
	{
		Amount -= count;
		return Amount;
	}

	public int addItem (int count)
	{
		Amount += count;
		return Amount;
	}
}
