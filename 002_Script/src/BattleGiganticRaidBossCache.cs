/// <summary>
/// Holds the state of one gigantic guild raid boss battle: the phase number, whether the request
/// succeeded, a damage-type point total with a three-slot per-difficulty array, and the building
/// ID. Every property reads or writes its field directly, with no checks.
/// </summary>
public class BattleGiganticRaidBossCache{

	/** 第○戦闘目 */
	private int requestPhase_ = 0;

	/** リクエスト成功したか */
	private bool isSuccessBattle_ = true;

	/** ギガンティックギルド討伐戦の数値(主にダメージ系) */
	private int battlePoint_ = 0;

	/** 難易度別ダメージ保存 */
	private int[] battlePointDifficulty_ = new int[3];

	/** 建物ID */
	private string buildingId_ = "none";

	/** 建物種別ID */
	private string buildingTypeId_ = "none";

	public int requestPhase{
		get { return this.requestPhase_; }
		set { this.requestPhase_ = value; }
	}

	public bool isSuccessBattle{
		get { return this.isSuccessBattle_; }
		set { this.isSuccessBattle_ = value; }
	}

	public int battlePoint{
		get { return this.battlePoint_; }
		set { this.battlePoint_ = value; }
	}

	/// <summary>
	/// The getter returns the live array, and the setter swaps the whole reference.
	/// </summary>
	public int[] battlePointDifficulty{
		get { return this.battlePointDifficulty_; }
		set { this.battlePointDifficulty_ = value; }
	}

	public string buildingId{
		get{ return this.buildingId_; }
		set{ this.buildingId_ = value; }
	}
}
