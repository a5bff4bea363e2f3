/// <summary>
/// 到達ポイントトロフィーのテーブルアクセサ
/// </summary>
public class SiegeBattleTrophyTableAccessor : TrophyCommonTableAccessor
{
    private const string tableName_g = "siegeBattle_trophy";
    private const string tableFilename_g = "siegeBattle_trophy.json";

    // コンストラクタ
    public SiegeBattleTrophyTableAccessor()
    {
        setup();
    }

    // セットアップ
    public void setup()
    {
        // Loads siegeBattle_trophy.json under the table name siegeBattle_trophy.
        reset(tableFilename_g, tableName_g);
    }

    // 3桁ゼロ埋めで検索キーを組み立てる
    public override string getKey(int level)
    {
        // D3 pads to at least three digits: level 7 gives "siegeBattlePoint_007", while 1234 stays
        // "siegeBattlePoint_1234".
        return "siegeBattlePoint_" + level.ToString("D3");
    }
}
