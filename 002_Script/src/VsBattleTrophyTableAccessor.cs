public class VsBattleTrophyTableAccessor : TrophyCommonTableAccessor
{
	/// <summary>
	/// テーブルファイル名.
	/// </summary>
	private const string tableName_g = "vsBattle_trophy";

	/// <summary>
	/// テーブルファイル名.
	/// </summary>
	private const string tableFilename_g = tableName_g + ".json";

	/// <summary>
	/// コンストラクタです.
	/// </summary>
	public VsBattleTrophyTableAccessor()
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
		// Level 5 gives "vsBattlePoint_005".
		return "vsBattlePoint_" + level.ToString("D3");
	}
}
