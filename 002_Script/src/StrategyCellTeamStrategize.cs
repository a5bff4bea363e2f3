/*
 * Ratios from 1.5 show frame 0 and ratios from 2.0 show frame 1; lower ratios hide the icon.
 */
using UnityEngine;

/// <summary>
/// チームバトルモードアイコン。
/// </summary>
public class StrategyCellTeamStrategize : StrategyCellStrategize
{
	protected override float[] RatioTable {
		get {
			return ratioTable_g;
		}
	}

	private static float[] ratioTable_g = {1.5f, 2.0f};
}
