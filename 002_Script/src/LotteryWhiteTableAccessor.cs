/// <summary>
/// Lottery table read from lottery_white.json; the base constructor uses these two names to load it
/// and build its weight list.
/// </summary>
public class LotteryWhiteTableAccessor : LotteryTableAccessorCore
{
	// public
	// ///////////////////////////////////////////
	public LotteryWhiteTableAccessor() : base()
	{
	}

	// protected
	// ///////////////////////////////////////////
	protected override string getJSONTableFileName()
	{
		return "lottery_white.json";
	}

	protected override string getFileBaseName()
	{
		return "lottery_white";
	}
}
