/*
 * Loads the notice_url table on construction. For a given key, it returns the URL template stored
 * under the name of the running container type.
 */
using UnityEngine;

/// <summary>
/// テンプレートURL:コンテナ毎テーブルアクセサクラス
/// </summary>
public class NoticeURLTableAccessor : TableAccessorCore {

    /// <summary>
    /// テーブルファイル名
    /// </summary>
    private const string tableFilename_g = "notice_url.json";

    public NoticeURLTableAccessor() {
        setup();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void setup() {
        // テーブルデータコアの初期化
        reset(tableFilename_g, "notice_url");
    }

    /// <summary>
    /// キー取得
    /// </summary>
    /// <param name="key">対象キー</param>
    /// <returns>検索結果テンプレートURL(更新通知ファイル内全コンテナ毎)</returns>
    public string getContainerURL(string key) {
        // An unknown key gives an empty string. A row without the container's column gives null,
        // as Hashtable's indexer does for missing keys.
        var hash = get(key);
        if (hash == null) {
            return string.Empty;
        }
        var containerType = ServiceLocator<Configs>.Instance.Container;
        return (string)hash[containerType.ToString()];
    }
}
