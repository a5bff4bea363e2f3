/// <summary>
/// The card slots of one side in the battle log: five, the boss taking the last one.
/// </summary>
public enum BIT_USER
{
	USER_1,
	USER_2,
	USER_3,
	USER_4,
	BOSS,
	MAX,
}
