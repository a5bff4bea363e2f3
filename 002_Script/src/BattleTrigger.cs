// 全てのトリガーの基底クラス
// トリガーは全て存在時間が決まっている。
public class BattleTrigger : BattleTask
{
	public BattleTrigger(BattleEnv env) : base(env, "trigger")
	{}
	
	/// <summary>
	/// The default implementation returns true; derived triggers may override it.
	/// </summary>
	public virtual bool callback()
	{
		return true;
	}
}
