/*
 * Looks up rows of the common effect table by key and turns them into display text. The name and
 * description columns hold message keys that are resolved through MessageTableAccessor, with fixed
 * fallback keys when the row is missing, while the condition column is returned exactly as stored.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 拠点の効果テーブルへのアクセッサ.
/// </summary>
public class CommonEffectTableAccessor : TableAccessorCore
{
    // データベースファイル名.
    const string tableFilename_g = "commonEffect.json";
    
    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public CommonEffectTableAccessor()
    {
        // The table is loaded as soon as the accessor is constructed, so the getters can be called
        // right away.
        setup();
    }
  
    /// <summary>
    /// 初期化.
    /// </summary>
    public void setup()
    {
        reset(tableFilename_g, "commonEffect");
    }
    
    /// <summary>
    /// 名前を取得します.
    /// </summary>
    /// <returns>名前.</returns>
    /// <param name="key">キー.</param>
    public string getName(string key)
    {
        Hashtable row = this.get(key);
        MessageTableAccessor message = Singleton<MessageTableAccessor>.Instance;
        
        // A missing key still yields a displayable default name instead of null.
        if (row == null)
            return message.getMessage("COMMON_EFFECT_MSG_00000_00_NAME");
        // The column holds a message key, not the text itself.
        return message.getMessage((string)row["name"]);
    }
    

    /// <summary>
    /// 説明を取得します.
    /// </summary>
    /// <returns>説明.</returns>
    /// <param name="key">キー.</param>
    public string getDesc(string key)
    {
        Hashtable row = this.get(key);
        MessageTableAccessor message = Singleton<MessageTableAccessor>.Instance;
        
        if (row == null)
            return message.getMessage("COMMON_EFFECT_MSG_00000_00_DESC");
        return message.getMessage((string)row["desc"]);
    }

    /// <summary>
    /// 次のレベル条件の説明を取得します.
    /// </summary>
    /// <returns>次のレベル条件の説明.</returns>
    /// <param name="key">キー.</param>
    public string getCondition1B(string key)
    {
        Hashtable row = this.get(key);
        if (row == null) return string.Empty;
        return (string)row["condition1B"];
    }
}
