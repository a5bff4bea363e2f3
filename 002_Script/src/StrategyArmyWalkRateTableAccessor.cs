using System.Collections;

/// <summary>
/// Strategy armywalk rate table accessor.
/// テーブルアクセスクラス
/// </summary>
public class StrategyArmyWalkRateTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "strategy_armywalk_rate.json";
	

	public StrategyArmyWalkRateTableAccessor() : base()
	{
		setup();
	}

	public void setup()
	{
		reset(tableFilename_g, "strategy_armywalk_rate");
	}
	
	/// <summary>
	/// Reads entry "level" + index from the "threshold" table, e.g. index 2 reads "level2"; returns
	/// 0 when the table is missing.
	/// </summary>
	public float getRate(int index)
	{
		Hashtable hashtable = get("threshold");

		if (null == hashtable)
		{
			return 0f;
		}

		string str = "level" + index.ToString();
		// Throws if the level key is absent, since unboxing null to double fails.
		return (float)(double)hashtable[str];
	}

	public float getSpeed(int index)
	{
		Hashtable hashtable = get("speed");
		
		if (null == hashtable)
		{
			return 0f;
		}
		
		string str = "level" + index.ToString();
		return (float)(double)hashtable[str];		
	}

	public float getTime(int index)
	{
		Hashtable hashtable = get("time");
		
		if (null == hashtable)
		{
			return 0f;
		}
		
		string str = "level" + index.ToString();
		return (float)(double)hashtable[str];		
	}
}
