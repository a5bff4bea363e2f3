/// <summary>
/// Lottery table read from lottery_oni.json; the base constructor uses these two names to load it
/// and build its weight list.
/// </summary>
public class LotteryOniTableAccessor : LotteryTableAccessorCore
{
	// public
	// ///////////////////////////////////////////
	public LotteryOniTableAccessor() : base()
	{
	}

	// protected
	// ///////////////////////////////////////////
	protected override string getJSONTableFileName()
	{
		return "lottery_oni.json";
	}

	protected override string getFileBaseName()
	{
		return "lottery_oni";
	}
}
