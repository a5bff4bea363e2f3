/*
 * A window that accepts any setup parameter and closes itself with the base close coroutine.
 */
using UnityEngine;

/// <summary>
/// 戦闘ログ対戦相手詳細ウィンドウ
/// </summary>
public class mypageBattleLogRivalDetail : WindowBase
{
    public override bool setup( WindowController.WindowParameter parameter )
    {
        return (true);
    }

    private void onClose()
    {
        StartCoroutine("close", 0.0f);
    }
}
