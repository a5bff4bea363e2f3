/*
 * Shows a squad size as one paused frame of a packed sprite, chosen from ten ascending thresholds.
 * Counts of zero or less hide the sprite.
 */
using UnityEngine;

/// <summary>
/// 拠点人数UIアニメ
/// </summary>
public class StrategyCellSquadCount : MonoBehaviour {
	private const int patternMax_g = 10;	// 人数パターンの数。
	
	// カウント用サースフレーム
	public PackedSprite icon_;
	
	// 1からおきにつなげていく
	private static int[] rangeCheckList_g = {
		1, 1000, 2500, 4500, 7000, 10000, 13500, 17500, 22000, 27000
	};
	
	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake() {
		setSquadCount(0);
	}
	
	/// <summary>
	/// 人数が変わった時呼ばれる
	/// </summary>
	public  int Value {
		set { setSquadCount (value); }
	}
	
	public void setSquadCount(int count) {
		// 0以下だったらスキップ
		if (0 >= count) {
			icon_.gameObject.active = false;
			return;
		}
		
		// 数に合わせたフレームを探す
		int frame = -1;
		// Takes the last threshold the count reaches, so 3000 selects frame 2 (2500 up to 4499).
		// Every count from 1 up finds a frame because the first threshold is 1.
		for (int i = rangeCheckList_g.Length - 1; 0 <= i; i--) {
			if (count >= rangeCheckList_g[i]) {
				frame = i;
				break;
			}
		}
		// 見つからなかったフレームはスキップ
		if (0 > frame) {
			icon_.gameObject.active = false;
			return;
		}

		// 指定したフレームに合わせる
		icon_.gameObject.active = true;
		icon_.DoAnim(0);
		icon_.SetFramerate(1);
		icon_.SetCurFrame(frame);
		icon_.PauseAnim();
	}
}
