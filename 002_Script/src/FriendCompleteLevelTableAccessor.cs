/*
 * Loads level and count pairs from a table into parallel lists, and returns the count for the
 * highest listed level that is not above a given level.
 */
using System.Collections;
using System.Collections.Generic;

public class FriendCompleteLevelTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "friend_complete_level.json";
	
	public struct ProduceCost
	{
		public int num;
		public ArrayList costType;
		public ArrayList costAmount;			
	}

	
	private List<int>	Levels = new List<int>();
	private List<int>	Counts = new List<int>();
	
	public FriendCompleteLevelTableAccessor()
	{
		setup();
	}

	public void setup()
	{	
		reset(tableFilename_g, "friend_complete_level");

		foreach (string value in Keys) {
			Hashtable table = get(value);
						
			int level = (int)((double)table["level"]);
			int count = (int)((double)table["count"]);

			Levels.Add(level);
			Counts.Add(count);
		}
	}

	public int GetLimitCount(int Level)
	{
		int Min = int.MinValue;
		int Num = 0;

		for (int i = 0; i < Levels.Count; i++)
		{
			int diff = Levels[i] - Level;

			if (diff <= 0 && diff > Min)
			{
				Min = diff;
				Num = i;
			}
		}

		// For levels 1, 10 and 20 and a Level of 15, the diffs are -14, -5 and 5, so index 1 wins.
		// If no level is at or below Level, index 0 is used.
		return Counts[Num];
	}

}
