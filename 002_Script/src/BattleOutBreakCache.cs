/// <summary>
/// 城攻めで使用されるキャッシュ
/// </summary>
public class BattleOutBreakCache
{
    /// <summary>
    /// Winner flag, true for the attacking side. It keeps its value until setWinner is called
    /// again.
    /// </summary>
    static private bool bAttackerWiner = true;//デバッグ勝利側初期値 true:攻撃側 false:防衛側
    /// <summary>
    /// Building id remembered for replay; it stays empty until setbuildingId is called.
    /// </summary>
    static private string id = string.Empty;

    private static bool isFinished_;

    public static void setWinner(bool isAttackerWin)
    {
        bAttackerWiner = isAttackerWin;
        // Recording a winner also marks the battle as finished. Only the IsFinished setter clears
        // that mark.
        IsFinished = true;
    }

    public static bool getWinner()
    {
        return bAttackerWiner;
    }

    /// <summary>
    /// 城攻め時の建築物名情報を覚えておく
    /// リプレイ時利用
    /// </summary>
    public static void setbuildingId(string buildingId)
    {
        id = buildingId;
    }

    public static string getbuildingId()
    {
        return id;
    }

    public static bool IsFinished
    {
        get
        {
            return isFinished_;
        }
        set
        {
            isFinished_ = value;
        }
    }
}
