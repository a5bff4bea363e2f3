using System.Collections;

/// <summary>
/// 戦域カタログのテーブルアクセサ.
/// </summary>
public class StrategyBattleFieldCatalogueTableAccessor : TableAccessorCore
{
	// テーブルファイル名.
	const string tableFilename_g = "strategy_battlefield_catalogue.json";

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public StrategyBattleFieldCatalogueTableAccessor()
	{
		// コンストラクタで初期化する.
		setup();
	}

	/// <summary>
	/// セットアップ関数.
	/// </summary>
	public void setup()
	{
		// テーブルデータは起動時と切り替え時で変わるから取得しなおし.
		reset(tableFilename_g, "strategy_battlefield_catalogue");
	}

	/// <summary>
	/// 名前を取得する.
	/// 指定したキーに対する戦域名を取得する.
	/// </summary>
	/// <param name="key">戦域IDキー.</param>
	/// <returns>戦域名.</returns>
	public string getName(string key)
	{
		Hashtable row = get(key);
		if (null == row)
		{
			return string.Empty;
		}
		// Name, age and description hold message ids and are resolved through the message table;
		// an unknown key gives an empty string.
		string msgId = (string)row["name"];
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		return msgTable.getMessage(msgId);
	}

	/// <summary>
	/// 時代を取得する.
	/// 指定したキーに対する時代名を取得する.
	/// </summary>
	/// <param name="key">戦域IDキー.</param>
	/// <returns>時代名.</returns>
	public string getAge(string key)
	{
		Hashtable row = get(key);
		if (null == row)
		{
			return string.Empty;
		}
		string msgId = (string)row["age"];
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		return msgTable.getMessage(msgId);
	}

	/// <summary>
	/// 説明文を取得する.
	/// 指定したキーに対する説明文を取得する.
	/// </summary>
	/// <param name="key">戦域IDキー.</param>
	/// <returns>説明文.</returns>
	public string getDesc(string key)
	{
		Hashtable row = get(key);
		if (null == row)
		{
			return string.Empty;
		}
		string msgId = (string)row["desc"];
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		return msgTable.getMessage(msgId);
	}

	/// <summary>
	/// アセット名を取得する.
	/// 指定したキーに対するアセット名を取得する.
	/// </summary>
	/// <param name="key">戦域IDキー.</param>
	/// <returns>アセット名.</returns>
	public string getAssetName(string key)
	{
		Hashtable row = get(key);
		if (null == row)
		{
			return string.Empty;
		}
		// Asset and layout names are returned raw, not resolved as messages.
		return (string)row["assetName"];
	}

	/// <summary>
	/// レイアウト名を取得する.
	/// 指定したキーに対するレイアウト名を取得する.
	/// </summary>
	/// <param name="key">戦域IDキー.</param>
	/// <returns>レイアウト名.</returns>
	public string getLayoutName(string key)
	{
		Hashtable row = get(key);
		if (null == row)
		{
			return string.Empty;
		}
		return (string)row["layout"];
	}

	/// <summary>
	///  ネームをレイアウトする名を取得する.
	/// 指定したキーに対するレイアウト名を取得する.
	/// </summary>
	/// <param name="key">戦域IDキー.</param>
	/// <returns>レイアウト名.</returns>
	public string getLayoutMessageName(string key)
	{
		Hashtable row = get(key);
		if (null == row)
		{
			return string.Empty;
		}
		return (string)row["layoutMsg"];
	}

	/// <summary>
	/// 侵略の占領数を取得する.
	/// </summary>
	/// <param name="key">戦域IDキー.</param>
	/// <returns>侵略の占領数.</returns>
	public int getStrategizeCastleOccupationCount(string key)
	{
		Hashtable row = get(key);
		if (null == row)
		{
			return 0;
		}
		// The stored number is a JSON double, truncated to int; an unknown key gives 0.
		return (int)((double)row["strategizeCastleOccupationCount"]);
	}

	/// <summary>
	/// 侵略の占領ポイントを取得する.
	/// </summary>
	/// <param name="key">戦域IDキー.</param>
	/// <returns>侵略の占領ポイント.</returns>
	public int getStrategizeOccupationPoint(string key)
	{
		Hashtable row = get(key);
		if (null == row)
		{
			return 0;
		}
		return (int)((double)row["strategizeOccupationPoint"]);
	}
}
