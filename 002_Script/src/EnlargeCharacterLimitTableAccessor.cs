/*
 * Reads rows of enlarge_character_limit.json by key through TableAccessorCore.get. Each getter
 * returns a sentinel when the key has no row: an empty string, -1 or false. Numbers are stored as
 * double and truncated to int or long. getName turns the row's message id into text through
 * MessageTableAccessor.
 */
using System.Collections;
using UnityEngine;

public class EnlargeCharacterLimitTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "enlarge_character_limit.json";

	/*--------------------------------------------------------------------------------*/

	public EnlargeCharacterLimitTableAccessor()
	{
		// Loads the table at construction, so getters work straight away.
		setup();
	}

	/*--------------------------------------------------------------------------------*/

	public void setup()
	{
		reset(tableFilename_g, "enlarge_character_limit");
	}

	/*--------------------------------------------------------------------------------*/

	public string getName(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (string.Empty);
		}

		string messageId = data["enlarge_message"].ToString();
		// An empty message id returns empty text without a message lookup.
		if (messageId == string.Empty)
		{
			return (string.Empty);
		}

		MessageTableAccessor mta = Singleton<MessageTableAccessor>.Instance;
		return (mta.getMessage(messageId));
	}

	/*--------------------------------------------------------------------------------*/

	public int getEnlarge(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1);
		}

		// The value is boxed as double and truncated toward zero, so 2.9 becomes 2.
		int enlarge = (int)((double)data["enlarge"]);

		return (enlarge);
	}

	/*--------------------------------------------------------------------------------*/

	public long getExpiration(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1);
		}

		// Read as long, so values beyond int range survive.
		long expiration = (long)((double)data["expiration"]);

		return (expiration);
	}

	/*--------------------------------------------------------------------------------*/

	public int getCredit(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (-1);
		}

		int credit = (int)((double)data["credit"]);
		
		return (credit);
	}

	/*--------------------------------------------------------------------------------*/

	public bool isEnable(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (false);
		}

		// The field must hold a boolean, since unboxing null or another type throws.
		bool enable = (bool)data["enable"];
		
		return (enable);
	}

	/*--------------------------------------------------------------------------------*/

	public string getCategory(string key)
	{
		Hashtable data = get(key);
		if (data == null)
		{
			return (string.Empty);
		}

		string category = data["category"].ToString();
		
		return (category);
	}

}
