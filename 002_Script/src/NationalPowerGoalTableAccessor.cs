/*
 * Loads national_power_goal.json and reads one goal row by key. getName and getDesc treat the
 * stored fields as message ids and resolve them through MessageTableAccessor via the private
 * getMessage helper. getPower returns the nationalPower number as an int. A missing row gives an
 * empty string or -1.
 */
using System.Collections;

public class NationalPowerGoalTableAccessor : TableAccessorCore
{
    private const string tableFilename_g = "national_power_goal.json";

    public NationalPowerGoalTableAccessor()
    {
        setup();
    }

    public void setup()
    {
        reset(tableFilename_g, "national_power_goal");
    }

    /// <summary>
    /// Fetches the singleton on every call instead of holding it in a field.
    /// </summary>
    private string getMessage(string key)
    {
        MessageTableAccessor message = Singleton<MessageTableAccessor>.Instance;
        return message.getMessage(key);
    }

    public string getName(string key)
    {
        // hash取得
        Hashtable data = get(key);
        if (data == null)
        {
            return string.Empty;
        }
        return getMessage((string)data["name"]);
    }

    public string getDesc(string key)
    {
        // hash取得
        Hashtable data = get(key);
        if (data == null)
        {
            return string.Empty;
        }
        return getMessage((string)data["desc"]);
    }

    public int getPower(string key)
    {
        // hash取得
        Hashtable data = get(key);
        if (data == null)
        {
            return -1;
        }
        return (int)((double)data["nationalPower"]);
    }
}
