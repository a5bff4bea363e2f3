/*
 * Loads the strategy battlefield table and returns a row's "catalogId", or an empty string when
 * the key has no row.
 */
using System.Collections;

/// <summary>
/// Strategy battle field table accessor.
/// テーブルアクセスクラス
/// </summary>
public class StrategyBattleFieldTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "strategy_battlefield.json";
	
	public StrategyBattleFieldTableAccessor() : base()
	{
		setup();
	}

	public void setup()
	{
		reset(tableFilename_g, "strategy_battlefield");
	}

	public string getCatalogId(string key)
	{
		Hashtable row = get(key);
		
		if (null == row)
		{
			return string.Empty;
		}
		
		return (string)row["catalogId"];
	}
}
