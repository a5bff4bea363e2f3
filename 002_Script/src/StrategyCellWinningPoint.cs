using UnityEngine;

/// <summary>
/// 拠点勝敗
/// </summary>
public class StrategyCellWinningPoint : MonoBehaviour {
	// 回数
	public GameObject[] rounds_;

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake() {
		foreach (GameObject round in rounds_) {
			GameObjectUtil.SetActiveRecursively(round, false);
		}
	}

	/// <summary>
	/// 勝敗の更新
	/// </summary>
	public void setWinner(int round, string team) {
		// 指定された回数がない
		if (rounds_.Length <= round) {
			return;
		}

		// スイッチのオンオフ
		GameObject waku = rounds_[round];
		// The whole round is hidden first so only the winner's child ends up shown.
		GameObjectUtil.SetActiveRecursively(waku, false);

		// 選択更新
		setWinner(waku, team);
	}

	/// <summary>
	/// 選択更新
	/// </summary>
	private void setWinner(GameObject root, string team) {
		// パーティー名の子供を取得
		Transform select = root.transform.FindChild(team);
		// An unknown team name leaves the round empty.
		if (null == select) {
			return;
		}

		// パーティー名を表示
		select.gameObject.active = true;
	}
}
