using UnityEngine;
using System.Collections;

/// <summary>
/// 地形定義テーブルアクセサ.
/// </summary>
public class StrategyTerrainTableAccessor : TableAccessorCore
{
	// テーブルファイル名.
	const string tableFilename_g = "strategy_terrain.json";

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public StrategyTerrainTableAccessor()
	{
		// コンストラクタで初期化する.
		setup();
	}

	/// <summary>
	/// セットアップ関数.
	/// </summary>
	public void setup()
	{
		// テーブルデータは起動時と切り替え時で変わるから取得しなおし.
		reset(tableFilename_g, "strategy_terrain");
	}

	/// <summary>
	/// 効果リストを取得する.
	/// 指定したキーに対する効果リストを取得する.
	/// </summary>
	/// <param name="key">地形IDキー.</param>
	/// <returns>効果の配列.</returns>
	public ArrayList getEffect(string key)
	{
		// Every getter treats a missing terrain id as a soft miss: null, 0 or an empty string,
		// with no exception.
		Hashtable row = get(key);
		if (null == row)
		{
			return null;
		}
		return (ArrayList)row["effect"];
	}

	/// <summary>
	/// 周囲の効果値を取得する.
	/// 指定したキーに対する周囲の効果値を取得する.
	/// </summary>
	/// <param name="key">地形IDキー.</param>
	/// <returns>周囲効果値.</returns>
	public int getAroundEffect(string key)
	{
		Hashtable row = get(key);
		if (null == row)
		{
			return 0;
		}
		// JSON numbers arrive as double, so they are unboxed as double before narrowing; a cast
		// straight to int would throw.
		return (int)((double)row["aroundEffect"]);
	}

	/// <summary>
	/// 名前を取得する.
	/// 指定したキーに対する地形名を取得する.
	/// </summary>
	/// <param name="key">地形IDキー.</param>
	/// <returns>地名.</returns>
	public string getName(string key)
	{
		Hashtable row = get(key);
		if (null == row)
		{
			return string.Empty;
		}
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		// The row holds a message id, not display text, so it is resolved through the message
		// table.
		return msgTable.getMessage((string)row["name"]);
	}

	/// <summary>
	/// 戦闘ルールを取得する.
	/// 指定したキーに対する戦闘ルールを取得する.
	/// </summary>
	/// <param name="key">地形IDキー.</param>
	/// <returns>戦闘ルール.</returns>
	public string getBattleRule(string key)
	{
		Hashtable row = get(key);
		if (null == row)
		{
			return string.Empty;
		}
		return (string)row["battleRule"];
	}

	/// <summary>
	/// ポイントを取得する.
	/// 指定したキーに対する地形ポイントを取得する.
	/// </summary>
	/// <param name="key">地形IDキー.</param>
	/// <returns>地形ポイント.</returns>
	public int getPoint(string key)
	{
		Hashtable row = get(key);
		if (null == row)
		{
			return 0;
		}
		// Fractional points are truncated toward zero, e.g. 2.9 gives 2.
		return (int)((double)row["point"]);
	}
}
