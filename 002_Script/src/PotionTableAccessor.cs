/*
 * Reads potion entries from the potion.json table through TableAccessorCore and converts each
 * field to a typed value. Every getter falls back to a default when the key is missing: empty
 * string, none, null, zero or -1. getPotionObject gathers all the fields into one struct.
 */
using System.Collections;

public class PotionTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "potion.json";

	/// <summary>
	/// A typed copy of one potion row, filled in by getPotionObject.
	/// </summary>
	public struct PotionTableObject
	{
		public int no;

		public string name;

		public ItemCategory category;

		public ArrayList uses;

		public ArrayList effects;

		public int initialAmount;

		public string itemId;
	}

	public PotionTableAccessor()
	{
		this.setup();
	}

	public void setup()
	{
		this.reset("potion.json", "potion");
	}

	public string getName(string key)
	{
		Hashtable data = this.get(key);
		if (data == null)
		{
			return string.Empty;
		}
		// The name field holds a message id, which is translated through the message table.
		string messageId = (string)data["name"];
		return Singleton<MessageTableAccessor>.Instance.getMessage(messageId);
	}

	public ItemCategory getCategory(string key)
	{
		Hashtable data = this.get(key);
		if (data == null)
		{
			return ItemCategory.none;
		}
		// Maps the category string to ItemCategory and returns none for any unmapped string; the
		// map is rebuilt on each call.
		var categoryMap = new Hashtable();
		categoryMap.Add("potion", ItemCategory.potion);
		categoryMap.Add("doping", ItemCategory.doping);
		categoryMap.Add("skill", ItemCategory.skill);
		categoryMap.Add("gradeup", ItemCategory.gradeup);
		categoryMap.Add("inheritskill", ItemCategory.inheritskill);
		categoryMap.Add("ticket", ItemCategory.ticket);
		categoryMap.Add("key", ItemCategory.key);
		categoryMap.Add("dopingRemove", ItemCategory.dopingRemove);
		categoryMap.Add("buildingFabric", ItemCategory.buildingFabric);
		if (!categoryMap.ContainsKey(data["category"].ToString()))
		{
			return ItemCategory.none;
		}
		return (ItemCategory)categoryMap[data["category"].ToString()];
	}

	public ArrayList getUses(string key)
	{
		Hashtable data = this.get(key);
		if (data == null)
		{
			return null;
		}
		return (ArrayList)data["uses"];
	}

	public ArrayList getEffects(string key)
	{
		Hashtable data = this.get(key);
		if (data == null)
		{
			return null;
		}
		return (ArrayList)data["effects"];
	}

	public int getInitialAmount(string key)
	{
		Hashtable data = this.get(key);
		if (data == null)
		{
			return 0;
		}
		// The value must be boxed as a double; the cast truncates it, so 3.0 becomes 3.
		return (int)((double)data["initialAmount"]);
	}

	public string getItemId(string key)
	{
		Hashtable data = this.get(key);
		if (data == null)
		{
			return string.Empty;
		}
		// The stored field key is "itemID", spelled differently from the struct member.
		return (string)data["itemID"];
	}

	/// <summary>
	/// Each field is read through its own getter, so the key is looked up once per field.
	/// </summary>
	public PotionTableAccessor.PotionTableObject getPotionObject(string key)
	{
		return new PotionTableAccessor.PotionTableObject
		{
			no = this.getSortNo(key),
			name = this.getName(key),
			category = this.getCategory(key),
			uses = this.getUses(key),
			effects = this.getEffects(key),
			initialAmount = this.getInitialAmount(key),
			itemId = this.getItemId(key)
		};
	}

	public int getSortNo(string key)
	{
		Hashtable data = this.get(key);
		if (data == null)
		{
			return -1;
		}
		return (int)((double)data["sortno"]);
	}

	public ArrayList getRange(string key)
	{
		Hashtable data = this.get(key);
		if (data == null)
		{
			return null;
		}
		return (ArrayList)data["range"];
	}
}
