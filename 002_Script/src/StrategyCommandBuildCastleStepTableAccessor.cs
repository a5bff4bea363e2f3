/*
 * Reads the castle-building growth point and step from the "stepPattern_0001" row of
 * strategy_command_build_castle_step.json; both getters return 0 when that row is missing and
 * otherwise cast the stored doubles to int.
 */
using System.Collections;

public class StrategyCommandBuildCastleStepTableAccessor : TableAccessorCore
{
	const string tableFilename_g = "strategy_command_build_castle_step.json";

	public StrategyCommandBuildCastleStepTableAccessor()
	{
		setup();
	}
	
	public void setup()
	{
		reset(tableFilename_g, "strategy_command_build_castle_step");
	}
	
	public int getBuildCastleGrowthPoint()
	{
		Hashtable values = get("stepPattern_0001");
		if (null == values)
		{
			return 0;
		}
		return (int)(double)values["point"];
	}

	public int getBuildCastleGrowthStep()
	{
		Hashtable values = get("stepPattern_0001");
		if (null == values)
		{
			return 0;
		}
		return (int)(double)values["step"];
	}
}
