/*
 * Shows a multiplier ratio as one paused frame of ratio_, chosen by the highest RatioTable entry
 * the ratio reaches; subclasses supply their own table. Ratios of zero or less, or below the first
 * entry, hide the whole object.
 */
using UnityEngine;

/// <summary>
/// ベース作戦バトルモードアイコン。
/// 作戦、夜戦共通。
/// </summary>
public class StrategyCellStrategize : MonoBehaviour
{
	public PackedSprite ratio_;
	
	private static float[] ratioTable_g = { 1.1f, 1.2f, 1.5f };

	protected virtual float[] RatioTable
	{
		get { return ratioTable_g; }
	}
	
	private void Awake()
	{
		setRatio(0.0f);
	}
	
	public float Value
	{
		set { setRatio(value); }
	}
	
	private int getFrameIndex(float ratio)
	{
		int frameIndex = -1;
		float[] ratioTable = RatioTable;
		// With the base table, 1.3 reaches 1.2 but not 1.5 and gives frame 1; 1.05 reaches no
		// entry and gives -1.
		for( int i = ratioTable.Length-1; 0 <= i; i-- ) {
			if( ratio >= ratioTable[i] ) {
				frameIndex = i;
				break;
			}
		}
		return frameIndex;
	}
	
	public void setRatio(float ratio)
	{
		if( 0.0f >= ratio ) {
			GameObjectUtil.SetActiveRecursively(this.gameObject, false);
			return;
		}
		
		int frame = getFrameIndex(ratio);
		if (0 > frame) {
			GameObjectUtil.SetActiveRecursively(this.gameObject, false);
			return;
		}
		GameObjectUtil.SetActiveRecursively(this.gameObject, true);
		
		ratio_.DoAnim(0);
		ratio_.SetFramerate(1);
		ratio_.SetCurFrame(frame);
		ratio_.PauseAnim();
	}
}
