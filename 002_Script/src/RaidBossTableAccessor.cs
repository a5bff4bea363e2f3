using System.Collections;

/// <summary>
/// Reads the raid boss table. String getters return an empty string and numeric getters return -1
/// when the key has no row.
/// </summary>
public class RaidBossTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "raidBoss.json";

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public RaidBossTableAccessor()
	{
		setup();
	}
	
	/// <summary>
	/// ロード済みの情報を破棄して、テーブルファイル名を上書きして再ロードする
	/// </summary>
	public void setup()
	{
		reset(tableFilename_g, "raidBoss");
	}

	/// <summary>
	/// レイドボスの名前を引く
	/// </summary>
	/// <param name="key">bossID</param>
	/// <returns>名前</returns>
	public string getName(string key)
	{
		Hashtable row = get(key);
		
		if(null == row)
		{
			return string.Empty;
		}
		
		// The row holds a message ID, not display text, so the name is resolved through the
		// message table.
		string messageID = (string)row["name"];
		MessageTableAccessor msgtbl = Singleton<MessageTableAccessor>.Instance;
		return msgtbl.getMessage(messageID);
	}

	/// <summary>
	/// 画像アセット名の接尾辞を取得
	/// </summary>
	/// <param name="key">bossID</param>
	/// <param name="grade">強さ(1～3)</param>
	/// <param name="imageType">_3_01、_11_01など。</param>
	/// <returns>コライダーなど対応してるのはXX_3_01の形のみ</returns>
	public string getImageName(string key, int grade, string imageType)
	{
		Hashtable row = get(key);
		
		if(null == row)
		{
			return string.Empty;
		}
		
		string image = row["images"].ToString();
		// The grade is padded to two digits, so grade 2 on image base "boss" with type "_3_01"
		// gives "boss_02_3_01".
		image = image + "_" + grade.ToString("D2");
		image += imageType;
		return image;
	}
	
	/// <summary>
	/// レイドボスアセット名を取得
	/// </summary>
	/// <param name="key">ID</param>
	/// <param name="grade">強さ</param>
	/// <returns>アセット名</returns>
	public string getAssetName(string key, int grade)
	{
		// アセット名にID情報につければ、アセットバンドル単位でロードする際に
		// 複数のレイドボスモデルを管理できる
		string imageName = getImageName(key, grade, "_3_01");
		// Only the "_3_01" form is used for the asset name; other image types are not converted
		// here.
		return AssetPathConverter.convertUnity3dUrl(imageName);
	}
	
	/// <summary>
	/// レイドボスのアイコン画像の名前を引く
	/// </summary>
	/// <param name="key">bossID</param>
	/// <returns>名前</returns>
	public string getIcomImageName(string key)
	{
		Hashtable row = get(key);
		
		if(null == row)
		{
			return string.Empty;
		}
		
		return row["iconImages"].ToString();
	}

	/// <summary>
	/// レイドボスの最大HPを引く
	/// </summary>
	/// <param name="key">bossID</param>
	/// <returns>最大HP</returns>
	public int getMaxHp(string key)
	{
		Hashtable row = get(key);
		
		if(null == row)
		{
			return -1;
		}
		
		// Numbers come out of the JSON as double, so they are unboxed as double before narrowing
		// to int; a direct int cast would throw.
		return (int)(double)row["maxHp"];
	}

	/// <summary>
	/// レイドボスのボイス名を取得する
	/// </summary>
	/// <param name="key">bossID</param>
	/// <returns>名前</returns>
	public string getVoiceName(string key)
	{
		Hashtable row = get(key);
		
		if(null == row)
		{
			return string.Empty;
		}
		
		return row["voice"].ToString();
	}

	/// <summary>
	/// レイドボスの挑戦権消費を取得する
	/// </summary>
	/// <param name="key">bossID</param>
	/// <returns>挑戦権消費</returns>
	public int getPlayerPointCost(string key)
	{
		Hashtable row = get(key);
		
		if(null == row)
		{
			return -1;
		}
		
		return (int)(double)row["costBp"];
	}

	/// <summary>
	/// レイドボスの挑戦権消費を取得する
	/// </summary>
	/// <param name="key">bossID</param>
	/// <returns>挑戦権消費</returns>
	public int getPlayerPointCostHard(string key)
	{
		Hashtable row = get(key);
		
		if(null == row)
		{
			return -1;
		}
		
		return (int)(double)row["costBpHard"];
	}

	/// <summary>
	/// レイドボスの挑戦権消費を取得する
	/// </summary>
	/// <param name="key">bossID</param>
	/// <returns>挑戦権消費</returns>
	public int getFriendPointCost(string key)
	{
		Hashtable row = get(key);
		
		if(null == row)
		{
			return -1;
		}
		
		return (int)(double)row["costBpFriend"];
	}

}
