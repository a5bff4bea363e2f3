/// <summary>
/// The environment shared by one battle's task tree: the manager makes one and hands it down to
/// every task and trigger it creates.
/// </summary>
public class BattleEnv
{
}
