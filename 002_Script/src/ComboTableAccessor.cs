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
        return returnValue["name"].ToString();
    }

    public string getMainCharacterCode( string key )
    {
        Hashtable returnValue = @get(key);
        if (returnValue == null) {
            return string.Empty;
        }
        // The column name "mainCcharacterCode" is spelled this way and must match the JSON key
        // exactly.
        return returnValue["mainCcharacterCode"].ToString();
    }

    public ArrayList getSubCharacterCode(string key)
    {
        Hashtable returnValue = @get(key);
        if (returnValue == null) {
            // A missing row gives a new empty list, but a missing column gives null.
            return new ArrayList();
        }
        return (ArrayList)returnValue["subCharacterCodes"];
    }

    // コンボ詳細
    public string getDesc( string key )
    {
        Hashtable returnValue = @get(key);
        if (returnValue == null) {
            return string.Empty;
        }
        return returnValue["desc"].ToString();
    }
}
