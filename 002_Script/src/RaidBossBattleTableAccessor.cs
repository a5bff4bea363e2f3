/*
 * Loads the raid boss battle table through the base class's reset and returns a row's suffix
 * column as text, or an empty string when no row exists for the key.
 */
using System.Collections;

public class RaidBossBattleTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "raidBossBattle.json";

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public RaidBossBattleTableAccessor()
	{
		setup();
	}
	
	/// <summary>
	/// ロード済みの情報を破棄して、テーブルファイル名を上書きして再ロードする
	/// </summary>
	public void setup()
	{
		reset(tableFilename_g, "raidBossBattle");
	}

	/// <summary>
	/// サフィックスを取得する
	/// </summary>
	/// <returns>サフィックス</returns>
	public string getSuffix(string key)
	{
		Hashtable row = get(key);
		
		if(null == row)
		{
			return string.Empty;
		}
		
		return row["suffix"].ToString();
	}
}
