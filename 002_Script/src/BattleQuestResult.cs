/// <summary>
/// Holds whether the attacker won; false until setResult is called.
/// </summary>
public class BattleQuestResult {
	private bool	bWinAttacker = false;

	public BattleQuestResult() {
	}

	public void setResult(bool isWinAttacker) {
		bWinAttacker = isWinAttacker;
	}

	public bool isAttackerWin() {
		return bWinAttacker;
	}
}
