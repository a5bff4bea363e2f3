/// <summary>
/// Who drives a battle: User has the event list built from the battle log.
/// </summary>
public class BattleDebuggerPerson
{
	public enum Person
	{
		User,
	}
}
