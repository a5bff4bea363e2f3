/// <summary>
/// Lottery table read from lottery_yellow.json; the base constructor uses these two names to load
/// it and build its weight list.
/// </summary>
public class LotteryYellowTableAccessor : LotteryTableAccessorCore
{
	// public
	// ///////////////////////////////////////////
	public LotteryYellowTableAccessor() : base()
	{
	}

	// protected
	// ///////////////////////////////////////////
	protected override string getJSONTableFileName()
	{
		return "lottery_yellow.json";
	}

	protected override string getFileBaseName()
	{
		return "lottery_yellow";
	}
}
