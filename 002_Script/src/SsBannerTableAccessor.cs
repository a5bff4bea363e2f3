/*
 * Loads ssBanner.json, whose rows act as named settings that each keep their content in a "value"
 * field. getImageFile and getUrl read the rows ssBannerFileName and ssBannerURL, returning an
 * empty string when a row is missing.
 */
using System.Collections;
using UnityEngine;

public class SsBannerTableAccessor : TableAccessorCore{

	private const string tableName_g = "ssBanner";
	private const string tableFilename_g = "ssBanner.json";

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public SsBannerTableAccessor() {

		setup();
		
	}

    /// <summary>
    /// セットアップ
    /// </summary>
    public void setup() {
		
		reset(tableFilename_g, tableName_g);

	}

	/// <summary>
	/// 画像ファイルの名前を取得する
	/// </summary>
	/// <returns>ファイル名..</returns>
	public string getImageFile(){
		// The row key is fixed, so no caller key is needed.
		Hashtable data = get("ssBannerFileName");
		if(data == null)
		{
			return string.Empty;
		}
		return (string)data["value"];
	}

	/// <summary>
	/// 遷移先URLを取得する
	/// </summary>
	/// <returns>遷移先URL</returns>
	public string getUrl(){
		Hashtable data = get("ssBannerURL");
		if(data == null)
		{
			return string.Empty;
		}
		return (string)data["value"];
	}
}
