/// <summary>
/// Lottery table read from lottery_turf_war.json; the base constructor uses these two names to load
/// it and build its weight list.
/// </summary>
public class LotteryTurfWarTableAccessor : LotteryTableAccessorCore
{
	// public
	// ///////////////////////////////////////////
	public LotteryTurfWarTableAccessor() : base()
	{
	}

	// protected
	// ///////////////////////////////////////////
	protected override string getJSONTableFileName()
	{
		return "lottery_turf_war.json";
	}

	protected override string getFileBaseName()
	{
		return "lottery_turf_war";
	}
}
