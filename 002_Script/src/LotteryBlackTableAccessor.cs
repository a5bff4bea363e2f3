/// <summary>
/// Lottery table read from lottery_black.json; the base constructor uses these two names to load it
/// and build its weight list.
/// </summary>
public class LotteryBlackTableAccessor : LotteryTableAccessorCore
{
	// public
	// ///////////////////////////////////////////
	public LotteryBlackTableAccessor() : base()
	{
	}

	// protected
	// ///////////////////////////////////////////
	protected override string getJSONTableFileName()
	{
		return "lottery_black.json";
	}

	protected override string getFileBaseName()
	{
		return "lottery_black";
	}
}
