/*
 * Loads the lottery table from lottery.json and reads a row's costAmount by key, returning 0 when
 * the key has no row.
 */
using System.Collections;

public class LotteryTableAccessor : TableAccessorCore
{
    private const string tableFilename_g = "lottery.json";
    private const string tableName_g = "lottery";

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public LotteryTableAccessor()
    {
        setup();
    }

    /// <summary>
    /// セットアップ
    /// </summary>
    public void setup()
    {
        reset(tableFilename_g, tableName_g);
    }

    /// <summary>
    /// コスト
    /// </summary>
    /// <param name="key">プライマリキー</param>
    /// <returns>コスト。無ければ0</returns>
    public int getCost(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return 0;
        }
        // costAmount is stored as a double and truncated, so 99.9 becomes 99.
        return (int)((double)data["costAmount"]);
    }
}
