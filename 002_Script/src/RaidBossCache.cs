using System.Collections;

/// <summary>
/// Raidcache
/// アイテム使用時にraid情報の反映を遅らせる
/// </summary>
public class RaidBossCache
{

	/// <summary>
	/// Null means no attacked boss is waiting to be brought to the front of the list.
	/// </summary>
	public RaidBossCache()
	{
		PrevAttackRaidBossData = null;
	}
	/// <summary>
	/// 攻撃した前のRaidデータ
	/// </summary>
	public Hashtable PrevAttackRaidBossData
	{
		get;
		set;
	}

}
