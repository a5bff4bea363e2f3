/*
 * Keeps one raid boss entry table and battle point in static fields; setEntry first adds the
 * attack level to the caller's table under "attackLevel".
 */
using System.Collections;

public class BattleRaidBossCache
{
	private static Hashtable	entry_g;
	private static int			battlePoint_g = 0;
	
	public static void setEntry(Hashtable entry, int battlePoint, RaidBoss.AttackLevel attackLevel)
	{
		entry.Add("attackLevel", attackLevel.ToString());
		entry_g = entry;
		battlePoint_g = battlePoint;
	}
	
	public static Hashtable getEntry()
	{
		return entry_g;
	}
	
	public static int getBattlePoint()
	{
		return battlePoint_g;
	}
}
