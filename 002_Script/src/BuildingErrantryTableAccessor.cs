/*
 * Reads the building_errantry table and returns, for a key, the sheet name stored for a given map.
 */
using System.Collections;

/// <summary>
/// 委任による建物指示表データ取得クラス
/// </summary>
public class BuildingErrantryTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "building_errantry.json";

	public BuildingErrantryTableAccessor()
	{
		setup();
	}
	
	public void setup()
	{
		reset(tableFilename_g, "building_errantry");
	}

	/// <summary>
	/// APIシート切り替え対応版
	/// </summary>
	public string getSheetName(string key, int mapId)
	{
		// mapId must lie in the range 0 to defaultMapCount_g minus 1. Outside that range, or for
		// an unknown key, an empty string is returned. For example, mapId 2 reads column map2.
		if (mapId < 0 || mapId >= UserStatus.defaultMapCount_g) {
			return string.Empty;
		}
		Hashtable h = get(key);
		if (h == null) {
			return string.Empty;
		}
		return (string)h["map" + mapId];
	}
}
