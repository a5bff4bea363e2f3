/*
 * Loads pbsm1_setting.json, where each row is a preset keyed by setting id and each of its fields
 * holds a model file name keyed by category id.
 */
using System.Collections;

/// <summary>
/// 3Dオブジェクトのプリセットを管理するテーブルアクセサ
/// </summary>
public class Pbsm1SettingTableAccessor : TableAccessorCore
{
    private const string tableFilename_g = "pbsm1_setting.json";

    // コンストラクタ
    public Pbsm1SettingTableAccessor()
    {
        setup();
    }

    // セットアップ
    public void setup()
    {
		reset(tableFilename_g, "pbsm1_setting");
	}

    /// <summary>
    /// プリセットに対する、指定したカテゴリからファイル名を取ってくる。
    /// </summary>
    public string getModelFileName(string settingId, string categoryId)
    {
        Hashtable data = get(settingId);

        if (data == null)
        {
            return string.Empty;
        }

        // An unknown categoryId yields null, while an unknown settingId yields an empty string.
        return (string)data[categoryId];
    }
}
