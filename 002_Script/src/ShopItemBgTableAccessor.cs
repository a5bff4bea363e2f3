/*
 * Reads shop background rows from shop_item_bg.json: the enable and new flags, sort index,
 * category, item ids, credit and icon name, each returned as stored. Name and description are
 * message ids resolved through the MessageTableAccessor held in messTable_. A missing row gives
 * false, 0, null or an empty string depending on the getter.
 */
using System.Collections;

public class ShopItemBgTableAccessor : TableAccessorCore
{
    private const string tableFilename_ = "shop_item_bg.json";
    private const string tableName_ = "shop_item_bg";

    private MessageTableAccessor messTable_;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ShopItemBgTableAccessor()
    {
        // The message table is cached here, and checkMessage fetches it again only if this yields
        // null.
        messTable_ = Singleton<MessageTableAccessor>.Instance;
        setup();
    }

    public void setup()
    {
        reset(tableFilename_, tableName_);
    }

    /// <summary>
    /// 有効かどうか
    /// </summary>
    public bool IsEnable(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return false;
        }
        return (bool)data["isEnable"];
    }

    /// <summary>
    /// ソートインデックスを取得する
    /// </summary>
    /// <returns>ソートインデックス。</returns>
    public int getSortIndex(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            // A missing row gives 0, which is the same as a row stored with sort index 0.
            return 0;
        }
        return (int)((double)data["sortIndex"]);
    }

    /// <summary>
    /// IsNewを取得
    /// </summary>
    /// <returns>New表示状態.</returns>
    public bool IsNew(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return false;
        }
        return (bool)data["isNew"];
    }

    /// <summary>
    /// カテゴリを取得する
    /// </summary>
    /// <returns>カテゴリ文字列.</returns>
    public string getCategory(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return string.Empty;
        }
        return (string)data["category"];
    }

    /// <summary>
    /// itemIdsを取得する
    /// </summary>
    /// <returns>itemIds.</returns>
    public ArrayList getItemIds(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return null;
        }
        // Returns the stored list directly; no quantities are paired with it.
        return (ArrayList)data["itemIds"];
    }

    /// <summary>
    /// creditを取得する
    /// </summary>
    /// <returns>credit.</returns>
    public int getCredit(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return 0;
        }
        return (int)((double)data["credit"]);
    }

    /// <summary>
    /// Returns true only when no message table is available. A cached instance returns false at
    /// once; otherwise the singleton is fetched again and the method reports whether it is still
    /// null.
    /// </summary>
    private bool checkMessage()
    {
        if (messTable_ != null)
        {
            return false;
        }
        messTable_ = Singleton<MessageTableAccessor>.Instance;
        return (messTable_ == null ? true : false);
    }

    /// <summary>
    /// 名前の取得
    /// </summary>
    public string getName(string key)
    {
        // When checkMessage reports no message table, the method returns empty text before
        // touching the row.
        if (checkMessage())
        {
            return string.Empty;
        }

        // hash取得

        Hashtable data = get(key);
        if (data == null)
        {
            return string.Empty;
        }

        return messTable_.getMessage((string)data["name"]);
    }

    /// <summary>
    /// 説明の取得
    /// </summary>
    public string getDesc(string key)
    {
        if (checkMessage())
        {
            return string.Empty;
        }

        // hash取得

        Hashtable data = get(key);
        if (data == null)
        {
            return string.Empty;
        }

        // The name and desc fields hold message ids, so the shown text comes from the message
        // table.
        return messTable_.getMessage((string)data["desc"]);

    }

    /// <summary>
    /// 画像名取得
    /// </summary>
    public string getIconName(string key)
    {
        // hash取得

        Hashtable data = get(key);
        if (data == null)
        {
            return string.Empty;
        }

        // iconName is returned as stored, without a message lookup.
        return (string)data["iconName"];
    }
}
