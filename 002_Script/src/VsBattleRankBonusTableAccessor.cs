/*
 * Reads the rank bonus table, which reset loads from vsBattleRankBonus.json under the name
 * vsBattleRankBonus. getDesc resolves a row's desc message id to text, and a missing row gives an
 * empty string.
 */
using System.Collections;

/// <summary>
/// 対戦ランキング報酬テーブルアクセス
/// </summary>
public class VsBattleRankBonusTableAccessor : TableAccessorCore
{
	/// <summary>
	/// テーブルファイル名.
	/// </summary>
	private const string tableFilename_g = "vsBattleRankBonus.json";

	/// <summary>
	/// コンストラクタです.
	/// </summary>
	public VsBattleRankBonusTableAccessor()
	{
		setup();
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void setup()
	{
		reset(tableFilename_g, "vsBattleRankBonus");
	}

	private string getMessage(string key)
	{
		MessageTableAccessor table = Singleton<MessageTableAccessor>.Instance;
		return table.getMessage(key);
	}

	/// <summary>
	/// 説明文項目取得.
	/// </summary>
	public string getDesc(string key)
	{
		Hashtable table = get(key);
		if (table == null) {
			return string.Empty;
		}
		return getMessage((string)table["desc"]);
	}
}
