/// <summary>
/// Lottery table read from lottery_green.json; the base constructor uses these two names to load it
/// and build its weight list.
/// </summary>
public class LotteryGreenTableAccessor : LotteryTableAccessorCore
{
	// public
	// ///////////////////////////////////////////
	public LotteryGreenTableAccessor() : base()
	{
	}

	// protected
	// ///////////////////////////////////////////
	protected override string getJSONTableFileName()
	{
		return "lottery_green.json";
	}

	protected override string getFileBaseName()
	{
		return "lottery_green";
	}
}
