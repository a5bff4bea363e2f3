/*
 * Loads the migrate table from migrate.json and reads a row's credit and interval by key; both
 * getters return -1 when the key has no row.
 */
using System.Collections;

public class MigrateTableAccessor : TableAccessorCore
{
    private const string tableFilename_g = "migrate.json";

    // コンストラクタ
    public MigrateTableAccessor()
    {
        setUp();
    }

    // セットアップ
    public void setUp()
    {
        reset(tableFilename_g, "migrate");
    }

    public int getCredit(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return -1;
        }
        return (int)((double)data["credit"]);
    }

    public long getInterval(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return -1;
        }
        return (int)((double)data["interval"]);
    }
}
