/*
 * Reads rows of the giganticRaidBoss table, loaded from giganticRaidBoss.json by the base class
 * reset call, and returns single fields of a row by key. Every getter first fetches the row with
 * get(key). When no row comes back, text getters return an empty string and number getters return
 * -1. Otherwise the getter casts the stored field. Numbers are stored as double and narrowed on
 * read. getName differs from getNameMessageId only in passing the stored name id through the
 * shared MessageTableAccessor to get display text.
 */
using System.Collections;
using UnityEngine;

public class GiganticRaidBossTableAccessor : TableAccessorCore
{
    private const string tableName_g = "giganticRaidBoss";
    private const string tableFilename_g = "giganticRaidBoss.json";

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public GiganticRaidBossTableAccessor()
    {
        // The table is loaded here, so a new instance can be queried at once; setup can be called
        // again to repeat the reset with the same names.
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
    /// Returns the raw message id held in the name field, not the translated text that getName
    /// returns.
    /// </summary>
    public string getNameMessageId(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return string.Empty;
        }
        // A row without a name field yields null here, since the Hashtable indexer gives null and
        // a null casts to string.
        return (string)data["name"];
    }

    /// <summary>
    /// 名前の取得.
    /// </summary>
    public string getName(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return string.Empty;
        }
        return Singleton<MessageTableAccessor>.Instance.getMessage((string)data["name"]);
    }

    /// <summary>
    /// -1 marks a missing row; a real hp is never expected to be negative.
    /// </summary>
    public long getHp(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return -1;
        }
        // The value is unboxed as double first, then truncated to long, so 1500000.7 becomes
        // 1500000.
        return (long)((double)data["hp"]);
    }

    public int getPhase(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return -1;
        }
        return (int)((double)data["phase"]);
    }

    public string getVoice(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return string.Empty;
        }
        return (string)data["voice"];
    }

    /// <summary>
    /// 画像の取得.
    /// </summary>
    public string getImages(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return string.Empty;
        }
        return (string)data["images"];
    }

    /// <summary>
    /// アセット名の取得.
    /// </summary>
    public string getAssetName(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return string.Empty;
        }
        return (string)data["assetName"];
    }

    /// <summary>
    /// サフィックスの取得.
    /// </summary>
    public string getSuffix(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return string.Empty;
        }
        return (string)data["suffix"];
    }

    /// <summary>
    /// リザルトサフィックスの取得.
    /// </summary>
    public string getResultSuffix(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return string.Empty;
        }
        return (string)data["resultSuffix"];
    }

    public string getMenuEffect(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return string.Empty;
        }
        return (string)data["menuEffect"];
    }

    /// <summary>
    /// name plateの取得.
    /// </summary>
    public string getNamePlate(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return string.Empty;
        }
        return (string)data["namePlate"];
    }

    /// <summary>
    /// メニュー背景の取得.
    /// </summary>
    public string getMenuBg(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return string.Empty;
        }
        return (string)data["menuBg"];
    }
}
