/*
 * Reads the edict_mission_raise_rate table and returns the integer cost raise rate for a level
 * key.
 */
using System.Collections;

/// <summary>
/// 勅命コスト上昇率データ取得クラス
/// </summary>
public class EdictRaiseRateTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "edict_mission_raise_rate.json";

	public EdictRaiseRateTableAccessor()
	{
		setup();
	}

	public void setup()
	{
		reset(tableFilename_g, "edict_mission_raise_rate");
	}

	/// <summary>
	/// 指定したkeyから、コスト上昇率を取得する。
	/// </summary>
	public int getRaiseRate(string level)
	{
		Hashtable h = get(level);
		if (h == null) {
			return 0;
		}
		// Unknown levels give 0, and a stored 1.5 truncates to 1.
		return (int)(double)h["raiseRate"];
	}
}
