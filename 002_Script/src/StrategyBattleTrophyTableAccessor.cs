public class StrategyBattleTrophyTableAccessor : TrophyCommonTableAccessor
{
	/// <summary>
	/// テーブルファイル名.
	/// </summary>
	private const string tableName_g = "strategyBattle_trophy";

	/// <summary>
	/// テーブルファイル名.
	/// </summary>
	private const string tableFilename_g = tableName_g + ".json";

	/// <summary>
	/// コンストラクタです.
	/// </summary>
	public StrategyBattleTrophyTableAccessor()
	{
		setup();
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void setup( )
	{
		// The table name and file name share one base, so renaming the base changes both.
		reset(tableFilename_g, tableName_g);
	}

	// 称号キー取得.
	public override string getKey(int level)
	{
		// Level is zero-padded to three digits, so level 7 gives "strategyBattlePoint_007"; a
		// level of 1000 or more gives four digits.
		return "strategyBattlePoint_" + level.ToString("D3");
	}
}
