/*
 * Holds the top player's siege schedule. init fills placeholder ids and "none" winners, and setup
 * overwrites them from a server hash. setup also sets the global BattleCategory.siegeCategory from
 * Day, so calling it changes shared battle state as well as this object.
 */
using System.Collections;

// 攻城戦で使用する国ID
public class siegeBriefMenuDesc {

	// 定数
	const int dayMax_ = 3;

	// メンバ
	public int				Day;						// トッププレイヤーの日程
	public int				Stage;						// トッププレイヤーの現在の段階
	public bool				IsEntry;					// トッププレイヤーのエントリー状態
	public string			Defender		;			// ディフェンダー
	public string			Role;						// role
	/// <summary>
	/// There is one entry per day, filled from keys day0 to day2.
	/// </summary>
	public string[]			Winner		= new string[dayMax_];			// 優勝
	public string[]			Attacker	= new string[2];

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public siegeBriefMenuDesc()
	{
		init();
	}

	/// <summary>
	/// お掃除
	/// </summary>
	~siegeBriefMenuDesc()
	{
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void init()
	{
		Day       = 0;
		Stage     = 0;
		IsEntry   = false;
		for (int i = 0; i < dayMax_; ++i) {
			Winner[i] = "none";
		}
		Attacker[0] = "country02";
		Attacker[1] = "country08";
		Defender = "country01";
		Role = "attacker";
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	public void setup(System.Collections.Hashtable hash)
	{
		// Numbers arrive boxed as double and are truncated to int.
		Day = (int)((double)hash["day"]);
		Stage = (int)((double)hash["stage"]);
		IsEntry = (bool)hash["isEntry"];

		// 日程に合わせて SiegeCategory を設定
		BattleCategory battle = Singleton<BattleCategory>.Instance;
		// Days outside 0..2 fall back to the first siege category.
		switch (Day)
		{
		case 0:
			battle.siegeCategory = BattleCategory.SiegeCategory.One;
			break;
		case 1:
			battle.siegeCategory = BattleCategory.SiegeCategory.Two;
			break;
		case 2:
			battle.siegeCategory = BattleCategory.SiegeCategory.Final;
			break;
		default:
			battle.siegeCategory = BattleCategory.SiegeCategory.One;
			break;
		}

		// 勝敗
		Hashtable hashWinner = (Hashtable)hash["winner"];
		// A missing dayN key gives null, because the Hashtable indexer returns null for absent
		// keys.
		for (int i = 0; i < 3; ++i)
		{
			Winner[i] = (string)hashWinner["day" + i];
		}

		// 攻め側
		Hashtable hashAttacker = (Hashtable)hash["attacker"];
		// Attackers come under string keys "0" and "1". A missing key clears that slot to an empty
		// string instead of keeping the init default.
		for (int i = 0; i < 2; ++i)
		{
			string key = i.ToString();
			if (hashAttacker.ContainsKey(key)) {
				Attacker[i] = (string)hashAttacker[key];
			}
			else {
				Attacker[i] = string.Empty;
			}
		}

		// 守る側
		Hashtable hashDefender = (Hashtable)hash["defender"];
		// Only key "0" is read, so Defender holds a single country, or an empty string when the
		// key is absent.
		for (int i = 0; i < 1; ++i)
		{
			string key = i.ToString();
			if (hashDefender.ContainsKey(key)) {
				Defender = (string)hashDefender[key];
			}
			else {
				Defender = string.Empty;
			}
		}

		Role = (string)hash["role"];
	}
}
