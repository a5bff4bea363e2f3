using System.Collections;

/// <summary>
/// Combo table. Getters return empty values when the key is missing.
/// </summary>
public class ComboTableAccessor : TableAccessorCore
{
    private const string tableFilename_g  = "combo.json";

    public ComboTableAccessor()
    {
        setup();
    }

    public void setup()
    {
        reset(tableFilename_g, "combo");
    }

    // コンボ名を取得
    public string getName( string key )
    {
        Hashtable returnValue = @get(key);
        if (returnValue == null) {
            return string.Empty;
        }
        string value = returnValue["name"].ToString();
        return value;
    }

    public string getMainCharacterCode( string key )
    {
        Hashtable returnValue = @get(key);
        if (returnValue == null) {
            return string.Empty;
        }
        // The column name "mainCcharacterCode" is spelled this way and must match the JSON key
        // exactly.
        string value = returnValue["mainCcharacterCode"].ToString();
        return value;
    }

    public ArrayList getSubCharacterCode(string key)
    {
        Hashtable returnValue = @get(key);
        if (returnValue == null) {
            // A missing row gives a new empty list, but a missing column gives null.
            return new ArrayList();
        }
        ArrayList value = (ArrayList)returnValue["subCharacterCodes"];
        return value;
    }

    // コンボ詳細
    public string getDesc( string key )
    {
        Hashtable returnValue = @get(key);
        if (returnValue == null) {
            return string.Empty;
        }
        string value = returnValue["desc"].ToString();
        return value;
    }
}
