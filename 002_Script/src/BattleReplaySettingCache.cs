/*
 * Records the battle type and id chosen for a replay, plus the name of the scene to go back to;
 * the defaults are vsAttack, id 0 and an empty name.
 */
using UnityEngine;

public class BattleReplaySettingCache {
	public	enum	Type{
		vsAttack=0,
		vsDefense,
		turfwarAttack,
		turfwarDefense,
		strategyAttack,
		strategyDefense,
	}
	private	Type	type_ = Type.vsAttack;
	private	int		id_ = 0;

	private string	backSceneName_ = string.Empty;

	public BattleReplaySettingCache() {
	}

	public void set(Type type, int id) {
		id_ = id;
		type_ = type;
	}

	public Type type { get { return type_; } }
	public int id { get { return id_; } }

	public string backSceneName {
		get { return backSceneName_; }
		set { backSceneName_ = value; }
	}
}
