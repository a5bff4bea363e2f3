/*
 * Shows a contribution value as a framed gauge. Three ranges choose which frame in frames_ is
 * shown and how full the bar is within that range. Values below 1 match no range and hide every
 * frame and the bar.
 */
using UnityEngine;

/// <summary>
/// 貢献ゲージUI
/// </summary>
public class StrategyCellContributionBar : MonoBehaviour{
	/// <summary>
	/// 値によってゲージの割合を求める
	/// </summary>
	private class Param {
		public readonly int min_;
		public readonly int max_;
		public Param(int min, int max) {
			this.min_ = min;
			this.max_ = max;
		}

		public float getRatio(int val) {
			val = Mathf.Max(val, 0);
			// The fill is (val - min_) / max_, capped at 1. For 5000, the 3001 range gives
			// 1999/10000 = 0.1999.
			return (float)Mathf.Min(val - this.min_, this.max_) / this.max_;
		}
	}

	// 評価に合わせて変更されるGameObject
	public GameObject[] frames_;
	// ゲージ用オブジェクト
	public UIProgressBar progressBar_;
	
	// ゲージ取得用パラメータ
	private static Param[] rangeCheckList_g = {
		new Param(1,		3000),	// G
		new Param(3001,		10000),	// A
		new Param(10001,	200000),	// S
	};

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake() {
		setContribution(0);
	}
	
	/// <summary>
	/// 貢献ゲージを更新する
	/// </summary>
	public int Value {
		set { setContribution(value); }
	}

	/// <summary>
	/// 貢献値を設定
	/// </summary>
	public void setContribution(int val) {
		// ゲージのレート取得
		Param param = rangeCheckList_g[0];
		int id = -1;
		// Scanning from the end takes the highest range whose min_ is reached; id stays -1 for
		// values below 1.
		for( int i = rangeCheckList_g.Length-1; 0 <= i; i-- ) {
			if( val >= rangeCheckList_g[i].min_ ) {
				param = rangeCheckList_g[i];
				id = i;
				break;
			}
		}
		// 新しい戦果を反映する
		progressBar_.Value = param.getRatio(val);

		// フレーム切り替え
		setFrameId(id);
	}

	/// <summary>
	/// 画像を切り替える
	/// </summary>
	private void setFrameId(int id) {
		// 他のフレームを非表示にする
		GameObjectUtil.SetActiveRecursively(progressBar_.gameObject, false);
		foreach (GameObject frame in frames_) {
			frame.active = false;
		}
		// The bar and all frames are hidden first, so an id with no frame leaves nothing shown.
		if (0 > id || frames_.Length <= id) {
			return;
		}

		// フレームとゲージを表示する
		frames_[id].active = true;
		GameObjectUtil.SetActiveRecursively(progressBar_.gameObject, true);
		progressBar_.gameObject.active = true;
	}
}
