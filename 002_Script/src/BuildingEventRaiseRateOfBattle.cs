/*
 * Looks up a raise rate in the building_event_raise_rate_of_battle table, keyed by player level.
 */
using System.Collections;

/// <summary>
/// 建物イベント(戦闘)の上昇率データ取得クラス
/// </summary>
public class BuildingEventRaiseRateOfBattle : TableAccessorCore
{
	private const string tableFilename_g = "building_event_raise_rate_of_battle.json";

	public BuildingEventRaiseRateOfBattle()
	{
		setup();
	}
	
	public void setup()
	{
		reset(tableFilename_g, "building_event_raise_rate_of_battle");
	}

	/// <summary>
	/// プレイヤーレベルから、上昇率を取得する。
	/// </summary>
	public int getRaiseRate(int playerLevel)
	{
		// Rows are keyed by the level's decimal text, so level 15 looks up "15". A level with no
		// row yields 0.
		Hashtable h = get(playerLevel.ToString());
		if (h == null) {
			return 0;
		}
		return (int)(double)h["raiseRate"];
	}
}
