public class TurfWarBattleTrophyTableAccessor : TrophyCommonTableAccessor
{
	/// <summary>
	/// テーブルファイル名.
	/// </summary>
	private const string tableName_g = "turfWarBattle_trophy";

	/// <summary>
	/// テーブルファイル名.
	/// </summary>
	private const string tableFilename_g = tableName_g + ".json";

	/// <summary>
	/// コンストラクタです.
	/// </summary>
	public TurfWarBattleTrophyTableAccessor()
	{
		setup();
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void setup( )
	{
		reset(tableFilename_g, tableName_g);
	}

	// 称号キー取得.
	public override string getKey(int level)
	{
		// Level 12 gives "turfWarBattlePoint_012".
		return "turfWarBattlePoint_" + level.ToString("D3");
	}
}
