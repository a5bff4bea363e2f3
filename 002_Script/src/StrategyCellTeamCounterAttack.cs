/*
 * Ratios from 3.0 show frame 0 and ratios from 6.0 show frame 1; lower ratios hide the icon.
 */
using UnityEngine;

/// <summary>
/// チームバトルモードアイコン。
/// </summary>
public class StrategyCellTeamCounterAttack : StrategyCellStrategize
{
	protected override float[] RatioTable {
		get {
			return ratioTable_g;
		}
	}

	private static float[] ratioTable_g = {3.0f, 6.0f};
}
