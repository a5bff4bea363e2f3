/*
 * Converts between epoch seconds and DateTime with a fixed offset of nine hours added to
 * 1970-01-01 00:00.
 */
using System;

public class TimeFuncs
{
	public static string convEpochToDateStr(double epockTime, string outFormat)
	{
		return convEpochToDate(epockTime).ToString(outFormat);
	}

	public static DateTime convEpochToDate(double epockTime)
	{
		// Example: epockTime 0 yields 1970-01-01 09:00:00.
		DateTime outFormat = new DateTime(1970, 1, 1, 0, 0, 0, 0);
		outFormat = outFormat.AddHours(9); // 日本は9時間ズレでGTM+9 アメリカはGTM-5で5時間ずれとか
		
		return outFormat.AddSeconds(epockTime);
	}

	public static double convDateToEpoch(int year, int month, int day, int hour, int minute, int sec)
	{
		DateTime ipnutFormat = new DateTime(1970, 1, 1, 0, 0, 0, 0);
		ipnutFormat = ipnutFormat.AddHours(9); // 日本は9時間ズレでGTM+9 アメリカはGTM-5で5時間ずれとか
		
		DateTime askedDateTime = new DateTime(year, month, day, hour, minute, sec, 0);
		// A tick is 100 ns, so dividing the tick difference by 10,000,000 gives seconds. Example:
		// 1970-01-01 09:00:00 returns 0.
		return ((askedDateTime.Ticks - ipnutFormat.Ticks) / 10000000.0);
	}
}
