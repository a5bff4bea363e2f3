/*
 * Reads per-level army walk values from the "threshold", "speed" and "time" sections of its JSON
 * table. The key is "level" plus the index, so getRate(2) reads threshold["level2"]. A missing
 * section gives 0, while the level key must exist and hold a number, since its value is unboxed as
 * double.
 */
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
	
	public float getRate(int index)
	{
		Hashtable thresholds = get("threshold");

		if (null == thresholds)
		{
			return 0f;
		}

		string levelKey = "level" + index.ToString();
		return (float)(double)thresholds[levelKey];
	}

	public float getSpeed(int index)
	{
		Hashtable speeds = get("speed");
		
		if (null == speeds)
		{
			return 0f;
		}
		
		string levelKey = "level" + index.ToString();
		return (float)(double)speeds[levelKey];		
	}

	public float getTime(int index)
	{
		Hashtable times = get("time");
		
		if (null == times)
		{
			return 0f;
		}
		
		string levelKey = "level" + index.ToString();
		return (float)(double)times[levelKey];		
	}
}
