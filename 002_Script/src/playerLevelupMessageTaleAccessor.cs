using System.Collections;

/// <summary>
/// プレイヤーレベルアップナビメッセージテーブルアクセス.
/// </summary>
public class playerLevelupMessageTaleAccessor : TableAccessorCore
{
	/// <summary>
	/// テーブルファイル名.
	/// </summary>
	private const string tableFilename_g = "playerLevelupMessage.json";

	/// <summary>
	/// コンストラクタです.
	/// </summary>
	public playerLevelupMessageTaleAccessor()
	{
		setup();
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void setup()
	{
		// The file and sheet names differ, so the sheet is "levelupMessage" and not the file's
		// base name.
		reset(tableFilename_g, "levelupMessage");
	}

	/// <summary>
	/// ナビメッセージキー取得.
	/// </summary>
	public ArrayList getNaviMessage(string key)
	{
		Hashtable table = get(key);
		if (table == null) {
			return new ArrayList();
		}
		// A missing column gives null, while a missing key gives an empty list.
		return (ArrayList)table["naviMessages"];
	}
}
