/*
 * Builds raid-boss components from a hashtable and counts how many are active. createBossList
 * reads one shared time under "now" and passes it to every boss it creates. It creates one
 * PoliticRaidBoss for a non-empty "player" entry and one for each "friend" entry, and only the
 * friend ones are parented under this object. CalcRaidBossCount and IsEnable then read those
 * bosses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoliticRaidBossList : MonoBehaviour
{
	private PoliticRaidBoss ownRaidBoss_ = null;
	private List<PoliticRaidBoss> friendBossData_ = new List<PoliticRaidBoss>();
	private int nowTime_;

	void Start()
	{

	}

	void Update()
	{

	}

	public void createBossList(Hashtable table)
	{
		if (null == table) { return; }
		HashAccessor ac = new HashAccessor(table);
		this.nowTime_ = ac.getInt("now");

		Hashtable selfhash = ac.getHash("player");
		if (null != selfhash && 0 < selfhash.Count)
		{
			GameObject gameObj = new GameObject();
			this.ownRaidBoss_ = gameObj.AddComponent<PoliticRaidBoss>();
			this.ownRaidBoss_.setUp(selfhash, this.nowTime_, (RaidBoss raidboss) =>
				 {
					 return;
				 });
		}

		Hashtable fhash = ac.getHash("friend");
		// The player's boss has already been set up by this point, so a missing or empty "friend"
		// table still leaves that boss counted.
		if (null == fhash || 0 == fhash.Count) { return; }

		foreach (DictionaryEntry entry in fhash)
		{
			GameObject gameObj = new GameObject();
			PoliticRaidBoss bossdata = gameObj.AddComponent<PoliticRaidBoss>();
			// Parenting ties each friend boss's GameObject to this list's object in the scene
			// hierarchy.
			bossdata.transform.parent = this.gameObject.transform;
			bossdata.setUp((Hashtable)entry.Value, this.nowTime_, (RaidBoss raidboss) =>
				 {
					 return;
				 });
			this.friendBossData_.Add(bossdata);
		}
	}

	public bool IsEnable
	{
		get{ return (CalcRaidBossCount > 0);}
	}

	/// <summary>
	/// For example, an enabled own boss plus two enabled friends out of three gives 3, and then
	/// IsEnable is true.
	/// </summary>
	public int CalcRaidBossCount
	{
		get
		{
			int cnt = 0;

			if (null != ownRaidBoss_ && ownRaidBoss_.IsEnable)
			{
				cnt++;
			}

			if (null != this.friendBossData_ && 0 < this.friendBossData_.Count)
			{
				foreach (PoliticRaidBoss boss in friendBossData_)
				{
					if (boss.IsEnable)
					{
						cnt++;
					}
				}
			}

			return cnt;
		}
	}
}
