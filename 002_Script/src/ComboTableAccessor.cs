/*
 * Reads combo rows from the combo table by key: name, description, main character code and the
 * list of sub character codes. A missing row gives an empty string, or a new empty list for the
 * sub codes.
 */
using System.Collections;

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
        Hashtable row = @get(key);
        if (row == null) {
            return string.Empty;
        }
        return row["name"].ToString();
    }

    public string getMainCharacterCode( string key )
    {
        Hashtable row = @get(key);
        if (row == null) {
            return string.Empty;
        }
        return row["mainCcharacterCode"].ToString();
    }

    public ArrayList getSubCharacterCode(string key)
    {
        Hashtable row = @get(key);
        if (row == null) {
            return new ArrayList();
        }
        // The cast expects the column to hold an ArrayList; a row without that column returns null
        // rather than an empty list.
        return (ArrayList)row["subCharacterCodes"];
    }

    // コンボ詳細
    public string getDesc( string key )
    {
        Hashtable row = @get(key);
        if (row == null) {
            return string.Empty;
        }
        return row["desc"].ToString();
    }
}
