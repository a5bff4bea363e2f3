/*
 * Stores attack, defense and intel for two sides of five slots each, behind range-checked getters
 * and setters; every setter also refreshes the public flat persons array.
 */
using UnityEngine;

public class BattleParameters : MonoBehaviour{
	const int	attacker = 0;
	const int	defender = 1;

	[System.Serializable]
	public class Work {
		public long		atk = 0;
		public long		def = 0;
		public long		intel = 0;
	}
	/// <summary>
	/// Indexed [side, slot], where side is 0 or 1 (the attacker and defender constants) and slot is
	/// 0 to 4.
	/// </summary>
	private Work[,]	targets = new Work[,]{
		{new Work(),new Work(),new Work(),new Work(),new Work()},
		{new Work(),new Work(),new Work(),new Work(),new Work()}};

	public Work[] persons = new Work[]{
		new Work(),new Work(),new Work(),new Work(),new Work(),new Work(),new Work(),new Work(),new Work(),new Work()};

	/// <summary>
	/// Copies references in row-major order, so persons[0..4] become the side-0 objects and
	/// persons[5..9] the side-1 objects; persons then shares the same objects as targets rather
	/// than holding copies.
	/// </summary>
	void dump() {
		int	cnt = 0;
		foreach (var i in targets)
			persons[cnt++] = i;
	}
	/// <summary>
	/// Out-of-range indices make the setters do nothing and the getters return 0.
	/// </summary>
	private bool range(int target, int order) {
		if (target < 0 || target >= 2)
			return false;
		if (order < 0 || order >= 5)
			return false;
		return true;
	}
	public void setAtk(int target, int order, long val) {
		if (!range(target, order))
			return;
		targets[target, order].atk = val;
		dump();
	}
	public long getAtk(int target, int order) {
		if (!range(target, order))
			return 0;
		return targets[target, order].atk;
	}
	public void setDef(int target, int order, long val) {
		if (!range(target, order))
			return;
		targets[target, order].def = val;
		dump();
	}
	public long getDef(int target, int order) {
		if (!range(target, order))
			return 0;
		return targets[target, order].def;
	}
	public void setIntel(int target, int order, long val) {
		if (!range(target, order))
			return;
		targets[target, order].intel = val;
		dump();
	}
	public long getIntel(int target, int order) {
		if (!range(target, order))
			return 0;
		return targets[target, order].intel;
	}
}
