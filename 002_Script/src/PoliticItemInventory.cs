/*
 * Keeps the player's potion stock in a dictionary keyed by the CRC32 of each potion id. setup
 * clears the stock, requests the list through the reliable RPC queue and fills it through
 * putInItemList, setting IsSetup only when the reply holds "potions". useItem sends the use
 * request through the predicable queue. If the reply holds "result", it plays a sound and voice,
 * subtracts the count locally, stores the returned action points and runs the callback. Any entry
 * whose count falls to zero or below is dropped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PoliticItemInventory :MonoBehaviour
{
	private bool IsSetup_ = false;
	public bool IsSetup {
		get{ return IsSetup_; }
	}

	private Dictionary<uint, PoliticItemParameter> itemDictionary_ = new Dictionary<uint, PoliticItemParameter> ();
	
	public delegate void PoliticItemInventoryCallback(PoliticItemParameter param);
	
	public void putIn (PoliticItemParameter parameter)
	{
		uint key = CRC32.Compute (parameter.PotionId);
		// A repeated id is logged and ignored, so the first entry stays.
		if (itemDictionary_.ContainsKey (key)) {
			Debug.LogError ("same parameter registed " + parameter.PotionId);
			return;
		}
		itemDictionary_.Add (key, parameter);
	}

	public PoliticItemParameter addItem (string uniqueId, int count)
	{
		uint key = CRC32.Compute (uniqueId);
		if (!itemDictionary_.ContainsKey (key)) {
			Debug.LogError ("parameter not found " + uniqueId);
			return null;
		}
		PoliticItemParameter value = itemDictionary_ [key];
		// The parameter is returned even when its entry was removed, and its Amount may then be
		// zero or negative.
		if (value.addItem (count) <= 0) {
			itemDictionary_.Remove (key);
		} else {
			itemDictionary_ [key] = value;
		}
		return value;
	}
	
	public PoliticItemParameter getOut (string uniqueId, int count)
	{
		uint key = CRC32.Compute (uniqueId);
		if (!itemDictionary_.ContainsKey (key)) {
			Debug.LogError ("parameter not found " + uniqueId);
			return null;
		}
		PoliticItemParameter value = itemDictionary_ [key];
		// Same removal rule as addItem, applied after subtracting.
		if (value.useItem (count) <= 0) {
			itemDictionary_.Remove (key);
		} else {
			itemDictionary_ [key] = value;
		}
		return value;
	}
	
	public PoliticItemParameter get (string uniqueId)
	{
		uint key = CRC32.Compute (uniqueId);
		if (!itemDictionary_.ContainsKey (key)) {
			Debug.Log ("None Possesions Potion: " + uniqueId);
			return null;
		}
		return itemDictionary_ [key];
	}
	
	/// <summary>
	/// Order follows dictionary enumeration, not insertion guarantees.
	/// </summary>
	public string[] getItemIds ()
	{
		int i = 0;
		string[] itemIds = new string[itemDictionary_.Count];
		foreach (KeyValuePair<uint, PoliticItemParameter> pair in itemDictionary_) {
			itemIds [i++] = pair.Value.PotionId;
		}
		return itemIds;
	}
	
	public void clear ()
	{
		itemDictionary_.Clear ();
		IsSetup_ = false;
	}
	
	private void playSe (string potionId)
	{
		PotionTableAccessor accessor = Singleton<PotionTableAccessor>.Instance;
		ItemCategory category = accessor.getCategory (potionId);
		if (category == ItemCategory.potion) {
			ArrayList effects = accessor.getEffects (potionId);
			if (effects.Count != 0) {
				// Numeric values arrive as double and are cast down to int.
				int effect = (int)(double)effects [0];
				// The first effect value equal to 100 selects se094; any other value selects
				// se093.
				string seName = effect == 100 ? "se094" : "se093";
				ServiceLocator<SoundPlayer>.Instance.sePlay (seName);
			}
		}
	}

	/// <summary>
	/// Local stock changes only after a server reply containing "result"; otherwise nothing happens
	/// and the callback is not invoked. param is null if the id was not held.
	/// </summary>
	public void useItem (string uniqueId, int quantity, PoliticItemInventoryCallback callback)
	{
		ServiceLocator<RpcQueue>.Instance.predicable ((sender) => {
			WebApiClient client = (WebApiClient)sender;
			client.usePotion (uniqueId, quantity, (result) => {
				Hashtable hash = result as Hashtable;
				if(hash.ContainsKey("result"))
				{			
					playSe (uniqueId);
					PoliticScriptCommand.playNavigatorVoice ("ItemUse");
					PoliticItemParameter param = getOut(uniqueId, quantity);
					updateResources(hash["result"] as Hashtable);
					if (callback != null) {
						callback (param);
					}
				}
			});
		});
	}
	
	private void updateResources (Hashtable hash)
	{
		// Each key is stored with the "point" value of its nested table.
		foreach (string key in hash.Keys) {
			Hashtable expandHash = hash [key] as Hashtable;
			HashAccessor ha = new HashAccessor (expandHash);
			int point = ha.getInt ("point");
			Singleton<UserStatus>.Instance.setActionPoint (key, point);
		}
	}

	public void setup ()
	{
		clear ();
		ServiceLocator<RpcQueue>.Instance.reliable ((sender) => {
			WebApiClient client = (WebApiClient)sender;
			client.getPotions ((result) => {
				Hashtable hash = result as Hashtable;
				if(hash.ContainsKey("potions")) 
				{
					hash = hash["potions"] as Hashtable;
					putInItemList(hash);
					IsSetup_ = true;
				}
			});
		});
	}

	public void putInItemList (Hashtable hash)
	{
		foreach (string key in hash.Keys) {
			Hashtable expandHash = hash [key] as Hashtable;
			// The double amount is truncated to int, so 3.0 becomes 3.
			int amount = (int)(double)expandHash ["amount"];
			PoliticItemParameter param = new PoliticItemParameter (key, amount);
			putIn (param);
		}
	}

	/// <summary>
	/// Returns 0 or 1, because putIn rejects a repeated id; it counts entries, not Amount.
	/// </summary>
	public int getPossessionNum (string potionId)
	{
		int result = 0;
		foreach (KeyValuePair<uint, PoliticItemParameter> pair in itemDictionary_) {
			if (potionId == pair.Value.PotionId) {
				result++;		
			}
		}
		return result;
	}
}
