/*
 * Reads the countryRank table and returns, per rank key, display text resolved through
 * MessageTableAccessor, a siege display scale, and plate background and font color names. Unknown
 * keys give an empty string, 0.0f or null depending on the getter.
 */
using System.Collections;

public class CountryRankTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "countryRank.json";

	public CountryRankTableAccessor()
	{
		setup();
	}

	public void setup()
	{
		reset(tableFilename_g, "countryRank");
	}

	/// <summary>
	/// The name and desc columns hold message ids; this helper turns them into display text.
	/// </summary>
	private string getMessage(string key)
	{
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		return msgTable.getMessage(key);
	}

	/// <summary>
	/// 攻城難易度の名前を取得する
	/// </summary>
	public string getName(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return string.Empty;
		}

		return getMessage((string)h["name"]);
	}

	/// <summary>
	/// 攻城難易度の説明を取得する
	/// </summary>
	public string getDesc(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return string.Empty;
		}

		return getMessage((string)h["desc"]);
	}
	
	/// <summary>
	/// 指定したkeyから、攻城難易度の攻城危機具合の表示倍率を取得する。
	/// </summary>
	public float getSiegeScale(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return 0.0f;
		}

		return (float)(double)h["siegeScale"];
	}

	public string getRankBg(string key, bool isLargeSize)
	{
		Hashtable h = get(key);
		if (h == null) {
			return null;
		}
		// isLargeSize selects between plate_l and plate_s. ToString is applied to whatever value
		// the chosen column holds.
		if (isLargeSize) {
			return h["plate_l"].ToString();
		} else {
			return h["plate_s"].ToString();
		}
	}
	
	public string getRankColor(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return null;
		}

		return h["plate_fontColor"].ToString();
	}

}
