/*
 * A single 1.5 threshold: ratios from 1.5 show frame 0, and lower ratios hide the icon.
 */
using UnityEngine;

/// <summary>
/// バトルモードアイコン。
/// </summary>
public class StrategyCellSelfCounterAttack : StrategyCellStrategize
{
	protected override float[] RatioTable {
		get {
			return ratioTable_g;
		}
	}

	private static float[] ratioTable_g = {1.5f};
}
