/*
 * Parses building type ids by underscore segments. The grade is the third segment read as an int;
 * the unique id is the first two segments joined. Ids without the "building" prefix, or with the
 * wrong segment count, log a warning and return 0 or an empty string.
 */
using System;

public class PoliticUtil
{
	/* 建物の段階を取得 */
	public static int gradeFromTypeId(string buildingTypeId)
	{
		if(!buildingTypeId.StartsWith("building")){
			/* 建物じゃないよ。 */
			UnityEngine.Debug.LogWarning(buildingTypeId + " is not buildingTypeId.");
			return 0;
		}
		
		string[] tmp = buildingTypeId.Split('_');
		if(tmp.Length < 3 || tmp.Length > 6){
			/* 不正な建物ID。 */
			UnityEngine.Debug.LogWarning(buildingTypeId + " is not buildingTypeId.");
			return 0;
		}
		
		// Example: "building_house_3_a" splits into four parts and gives grade 3; int.Parse throws
		// if that segment is not numeric.
		return int.Parse(tmp[2]);
	}

	/* 建物のユニークIDを取得 */
	public static string buildingUniqueIdFromTypeId(string buildingTypeId)
	{
		if(!buildingTypeId.StartsWith("building")){
			/* 建物じゃないよ。 */
			UnityEngine.Debug.LogWarning(buildingTypeId + " is not buildingTypeId.");
			return string.Empty;
		}
		
		string[] tmp = buildingTypeId.Split('_');
		if(tmp.Length < 2){
			/* 不正な建物ID。 */
			UnityEngine.Debug.LogWarning(buildingTypeId + " is not buildingTypeId.");
			return string.Empty;
		}
		
		// The same example gives "building_house".
		return tmp[0] + "_" + tmp[1];
	}
}
