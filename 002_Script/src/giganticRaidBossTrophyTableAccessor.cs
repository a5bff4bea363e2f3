/// <summary>
/// ギガンティック討伐戦トロフィー
/// </summary>
public class GiganticRaidBossTrophyTableAccessor : TrophyCommonTableAccessor
{
	/// <summary>
	/// テーブル名
	/// </summary>
	private const string tableName_g = "giganticRaidBoss_trophy";
	/// <summary>
	/// ファイル名
	/// </summary>
	private const string tableFilename_g = "giganticRaidBoss_trophy.json";

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public GiganticRaidBossTrophyTableAccessor() 
	{
		setup();
	}

	/// <summary>
	/// テーブル読込み
	/// </summary>
	public void setup () 
	{
		reset(tableFilename_g ,tableName_g);
	}
	
	/// <summary>
	/// キーの取得.
	/// </summary>
	/// <returns>キー.</returns>
	public override string getKey(int level)
	{
		// The level is padded to three digits, so 7 gives "giganticRaidBossPoint_007". Levels of
		// 1000 or more produce four or more digits.
		return "giganticRaidBossPoint_" + level.ToString("D3");
	}
}
