/*
 * Picks a log message for a chain count or a damage amount from the gigantic_text_log table, where
 * each row holds a [min, max] range and a message id. setUp loads the table and builds two key
 * lists sorted by the range minimum. getChainLogMessage and getDamageLogMessage walk their list in
 * that order and return the first row whose range holds the value, formatted with the value as
 * argument {0}. A row whose max reads -1 has no upper bound. If no range matches, the row with the
 * lowest minimum is used.
 */
using System;
using System.Collections.Generic;
using System.Collections;

public class GiganticTextLogTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "gigantic_text_log.json";
    private List<string> chainKeys_;
    private List<string> damageKeys_;

	public GiganticTextLogTableAccessor()
	{
		setUp();
	}

	public void setUp()
	{
		reset(tableFilename_g, "gigantic_text_log");

        // Both lists start as separate copies of Keys, so each can be sorted by its own range
        // without affecting the other.
        chainKeys_ = new List<string>(Keys);
        damageKeys_ = new List<string>(Keys);

        chainKeys_.Sort(delegate(string x, string y) {
            // Ascending by lower chain bound: rows with minimums 10, 0 and 5 end up ordered 0, 5,
            // 10, which makes the first match the lowest fitting range.
            return minChain(x) - minChain(y);
            });
        damageKeys_.Sort(delegate(string x, string y) {
            // Ascending by lower damage bound; the long difference is narrowed to int because Sort
            // expects an int comparison result.
            return (int)(minDamage(x) - minDamage(y));
            });
	}

	private int maxChain(string key)
	{
		Hashtable data = get(key);
		
		if (data == null)
		{
			return -1;
		}
		
		// chainRange is a two-element array of doubles, [min, max]; index 1 is the upper bound.
		ArrayList chainRange = (ArrayList)data["chainRange"];
		
		return (int)((double)chainRange[1]);
	}

    private int minChain(string key)
    {
        Hashtable data = get(key);

        if (data == null)
        {
            return -1;
        }

        ArrayList chainRange = (ArrayList)data["chainRange"];

        return (int)((double)chainRange[0]);
    }

	private long maxDamage(string key)
	{
		Hashtable data = get(key);
		
		if (data == null)
		{
			return -1;
		}
		
		ArrayList damageRange = (ArrayList)data["damageRange"];
		
		return (long)((double)damageRange[1]);
	}

	private long minDamage(string key)
	{
		Hashtable data = get(key);
		
		if (data == null)
		{
			return -1;
		}
		
		ArrayList damageRange = (ArrayList)data["damageRange"];
		
		return (long)((double)damageRange[0]);
	}

	private string getMessageIdChain(string key)
	{
		Hashtable data = get(key);
		
		if (data == null)
		{
			return string.Empty;
		}
		
		return (string)data["chainLogMessageId"];
	}

	private string getMessageIdDamage(string key)
	{
		Hashtable data = get(key);
		
		if (data == null)
		{
			return string.Empty;
		}
		
		return (string)data["damageLogMessageId"];
	}
	
	/// <summary>
	/// Upper bounds are exclusive. With rows [0, 10] and [10, -1] and chainCount 12, the first row
	/// fails because 12 &lt; 10 is false. The second row matches because 10 &lt;= 12 and its max is
	/// -1.
	/// </summary>
	public string getChainLogMessage (int chainCount)
	{
		MessageTableAccessor messageTableAccessor = Singleton<MessageTableAccessor>.Instance;

        foreach (string key in chainKeys_)
        {
            int min = minChain(key);
            int max = maxChain(key);

            if (min <= chainCount && max == -1)
            {
                return string.Format(messageTableAccessor.getMessage(getMessageIdChain(key)), chainCount);
            }
            else if (min <= chainCount && chainCount < max)
            {
                return string.Format(messageTableAccessor.getMessage(getMessageIdChain(key)), chainCount);
            }
        }

		
		// Reached when the count lies below every minimum, for example -1. It falls back to the
		// lowest-minimum row, so the table needs at least one row.
		return string.Format(messageTableAccessor.getMessage(getMessageIdChain(chainKeys_[0])), chainCount);
	}

	/// <summary>
	/// Same range search as getChainLogMessage, using damageRange and long values.
	/// </summary>
	public string getDamageLogMessage (long damageCount)
	{
		MessageTableAccessor messageTableAccessor = Singleton<MessageTableAccessor>.Instance;

        foreach (string key in damageKeys_)
        {
            long min = minDamage(key);
            long max = maxDamage(key);
            
            if (min <= damageCount && max == -1)
            {
                return string.Format(messageTableAccessor.getMessage(getMessageIdDamage(key)), damageCount);
            }
            else if (min <= damageCount && damageCount < max)
            {
                return string.Format(messageTableAccessor.getMessage(getMessageIdDamage(key)), damageCount);
            }
        }

		
		// Fallback for a damage below every minimum; uses the first entry of damageKeys_, so the
		// table must not be empty.
		return string.Format(messageTableAccessor.getMessage(getMessageIdDamage(damageKeys_[0])), damageCount);
	}
}
