/// <summary>
/// バトルの終了を行うトリガー.
/// </summary>
public class BattleFinishTrigger : BattleTrigger
{
	/// <summary>終了しているかどうか</summary>
	private bool bEnd;

	/// <summary>
	/// 終了トリガーのコンストラクタ。
	/// <param name="env">バトル環境</param>
	/// </summary>
	public BattleFinishTrigger( BattleEnv env )
		: base( env )
	{
	}

	/// <summary>
	/// 終了トリガーのコールバック.
	/// </summary>
	/// <returns>true   コールバック成功</returns>
	public override bool callback()
	{
		// Only this call sets the flag, and nothing resets it, so the trigger stays ended after
		// the first callback.
		bEnd = true;
		return true;
	}

	/// <returns>トリガー成功なら true</returns>
	protected override bool innerExecute()
	{
		// Execution succeeds only after callback has run.
		return bEnd;
	}

	/// <summary>
	/// 終了トリガーが成功しているかどうか所得する.
	/// </summary>
	/// <returns>成功していたら true</returns>
	private bool isEnd()
	{
		return bEnd;
	}
}
