/*
 * Tracks whether the battle runs in replay mode and holds the log table taken from a
 * BattleLogManager; clear drops both.
 */
using System.Collections;

public class BattleReplayData {
	private	Hashtable	executeBattleLogHash = null;
	private bool		bReplayMode = false;

	public BattleReplayData() {
	}

	public void clear() {
		executeBattleLogHash = null;
		bReplayMode = false;
	}
	public void setReplayMode(BattleLogManager logManager) {
		bReplayMode = true;
		executeBattleLogHash = logManager.getBattleLogHash();
	}
	public bool isInnerReplayMode() {
		return bReplayMode;
	}
	public Hashtable getData() {
		return executeBattleLogHash;
	}
}
