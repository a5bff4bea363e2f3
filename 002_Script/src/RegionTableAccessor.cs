using System.Collections;

/// <summary>
/// Reads regions and the country IDs each one lists.
/// </summary>
public class RegionTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "region.json";
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public RegionTableAccessor()
	{
		setup();
	}
	
	/// <summary>
	/// ロード済みの情報を破棄して、テーブルファイル名を上書きして再ロードする
	/// </summary>
	public void setup()
	{
		reset(tableFilename_g, "region");
	}

	/// <summary>
	/// 地域名を取得する
	/// </summary>
	/// <param name="key">キー</param>
	/// <returns>文字列</returns>
	public string getName(string key)
	{
		Hashtable row = get(key);

		if(null == row)
		{
			return string.Empty;
		}
		
		return (string)row["name"];
	}

	/// <summary>
	/// 指定地域のカントリーIDリストを取得する
	/// </summary>
	/// <param name="key">キー</param>
	/// <returns>ArrayList</returns>
	public ArrayList getCountryIds(string key)
	{
		Hashtable row = get(key);

		if (row == null)
		{
			return null;
		}
		// Returns the stored list itself, so a caller that modifies it changes the table data.
		return (ArrayList)row["countrys"];
	}
}
