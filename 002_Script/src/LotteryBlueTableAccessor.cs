/// <summary>
/// Lottery table read from lottery_blue.json; the base constructor uses these two names to load it
/// and build its weight list.
/// </summary>
public class LotteryBlueTableAccessor : LotteryTableAccessorCore
{
	// public
	// ///////////////////////////////////////////
	public LotteryBlueTableAccessor() : base()
	{
	}

	// protected
	// ///////////////////////////////////////////
	protected override string getJSONTableFileName()
	{
		return "lottery_blue.json";
	}

	protected override string getFileBaseName()
	{
		return "lottery_blue";
	}
}
