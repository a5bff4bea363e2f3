using UnityEngine;

/// <summary>
/// JOIN!演習場アイコン
/// </summary>
public class StrategyCastleBuildingIcon : MonoBehaviour {
	private const int multiplierMin_ = 1;
	/// <summary>
	/// Up to six multiplier objects; multipliers_ must have at least this many.
	/// </summary>
	private const int multiplierMax_ = 6;

	// ゲージ用
	public UIProgressBar progressBar_;

	// 戦果倍率
	public GameObject[] multipliers_;

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake() {
	}
	
	/// <summary>
	/// データ更新
	/// </summary>
	/// <param name="targetLevel">戦果レベル</param>
	/// <param name="targetCompletion">次の戦果レベルまでのゲージ</param>
	public void refreshIconData(int targetLevel, float targetCompletion) {
		// ゲージに反映
		progressBar_.Value = targetCompletion;

		// 戦果倍率に反映
		int targetNumber = targetLevel - 1;
		// Only the object for targetLevel-1 is shown; a level outside 1 to 6 hides them all.
		for (int i = 0, e = multiplierMax_; i < e; ++i) {
			if (i == targetNumber) {
				multipliers_[i].active = true;
			} else {
				multipliers_[i].active = false;
			}
		}
	}
}
