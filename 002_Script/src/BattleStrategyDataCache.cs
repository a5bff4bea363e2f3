/// <summary>
/// Holds two strings that are set and read through properties with no checks; both start as null.
/// </summary>
public class BattleStrategyDataCache {

	// 再マッチング用のID
	private string _matchingId = null;

	// 所持カードのコマンド
	private	string	command_	=	null;

	public BattleStrategyDataCache()
	{
	}

	public string matchingId {
		get {
			return _matchingId;
		}
		set {
			_matchingId = value;
		}
	}

	public	string	Command {
		get {
			return	command_;
		}
		set {
			command_	=	value;
		}
	}
}
