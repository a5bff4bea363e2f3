/// <summary>
/// A battle command whose run does nothing; creating it has no side effects.
/// </summary>
public class BattleTacticsCommand : BattleCommand
{
	public BattleTacticsCommand() 
	{
	}

	public override void run()
	{
	}
	
}
