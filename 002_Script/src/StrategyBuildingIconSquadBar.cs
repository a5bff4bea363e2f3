/*
 * Scales one bar per team from that team's force size. The sizes are read as doubles under keys
 * "a" and "b" and applied to bar_[0] and bar_[1] in that order. The scale comes from the last
 * ScaleParam whose min_ the count reaches.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 拠点チームバー
/// </summary>
public class StrategyBuildingIconSquadBar : MonoBehaviour {
	/// <summary>
	/// 人数に応じたバーのスケール
	/// </summary>
	private class ScaleParam {
		// 比較値
		public readonly int min_ = 0;	// この値以上
		public readonly int max_ = 0;	// この値以下
		public readonly float ratio_ = 0;
		// スケール値
		public readonly float scaleX_ = 0;
		public readonly float scaleY_ = 0;

		/// <summary>
		/// コンストラクタ	
		/// </summary>
		public ScaleParam(int min, int max, int ratio, float scaleX, float scaleY) {
			this.min_ = min;
			this.max_ = max;
			this.ratio_ = ratio;
			this.scaleX_ = scaleX;
			this.scaleY_ = scaleY;
		}

		/// <summary>
		/// 値によって計算して返す
		/// </summary>
		public Vector3 get(int count) {
			count = Mathf.Min(count, max_);
			float add = 0;
			if (0 != ratio_) {
				// Example with count 400000 and the last entry: count clamps to 352000, and add is
				// (352000-160000)/6000 = 32, giving 96+32 = 128 on X.
				add = Mathf.Min(count - min_, max_) / ratio_;
			}
			return new Vector3(scaleY_ + add, scaleX_, 1);
		}
	}
	private static readonly string[] teamNames_g = {"a", "b"};	// チーム名
	private static ScaleParam[] rangeScaleList_g = {
		new ScaleParam(0, 8000, 0, 1.0f, 8.0f),
		new ScaleParam(320, 64000, 1000, 1, 10.0f),
		new ScaleParam(64000, 160000, 3000, 1.5f, 64.0f),
		new ScaleParam(160000, 352000, 6000, 2.0f, 96.0f),
	};

	// ゲームオブジェクト
	public GameObject[] bar_;

	/// <summary>
	/// 内容の更新
	/// </summary>
	public void update(Hashtable param) {
		Hashtable forceSizes = (Hashtable)param["forceSizes"];
		for (int i = 0; i < teamNames_g.Length; ++i) {
			int force = (int)(double)forceSizes[teamNames_g[i]];
			bar_[i].transform.localScale = getRengeScale(force);
		}
	}

	/// <summary>
	/// 人数よりスケールを取得
	/// </summary>
	private Vector3 getRengeScale(int count) {
		// 初期状態
		if (0 == count) { return Vector3.zero; }
		
		// 該当するScaleParamを探す
		ScaleParam param = rangeScaleList_g[0];
		// Scanning from the end picks the highest range whose min_ is reached, so overlapping
		// ranges resolve upward: 1000 uses the 320 entry, not the 0 entry.
		for (int i = rangeScaleList_g.Length - 1; 0 <= i; i--) {
			if (count >= rangeScaleList_g[i].min_) {
				param = rangeScaleList_g[i];
				break;
			}
		}
		
		// バー画像の大きさ取得
		return param.get(count);
	}
}
