/*
 * Chooses which sheet the waterborne trade page loads for a key and map, falling back to
 * defaultSheetName_.
 */
using System.Collections;

/// <summary>
/// 「水運貿易」ページのシート選択
/// </summary>
public class BuildingWaterBorneTradeTableAccessor : TableAccessorCore
{
	private const string tableFilename_ = "building_waterborne_trade.json";
	private const string defaultSheetName_ = "waterborne_trade";

	public BuildingWaterBorneTradeTableAccessor()
	{
		setup();
	}
	
	public void setup()
	{
		reset(tableFilename_, "building_waterborne_trade");
	}

	/// <summary>
	/// APIシート切り替え対応版
	/// </summary>
	public string getSheetName(string key, int mapId)
	{
		// Unlike the errantry building lookup, an out-of-range mapId or an unknown key falls back
		// to defaultSheetName_ instead of an empty string.
		if (mapId < 0 || mapId >= UserStatus.defaultMapCount_g) {
			return defaultSheetName_;
		}
		Hashtable h = get(key);
		if (h == null) {
			return defaultSheetName_;
		}
		return (string)h["map" + mapId];
	}
}
