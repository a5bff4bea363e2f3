/*
 * Reads the accelerate_produce_task table through TableAccessorCore and returns integer fields per
 * key: time, credit and display start. Each getter yields 0 when the key has no row.
 */
using System.Collections;

/// <summary>
/// 開発スピードアップのデータを取得する。
/// </summary>
public class AccelerateProduceTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "accelerate_produce_task.json";

	public AccelerateProduceTableAccessor()
	{
		setup();
	}

	public void setup()
	{
		reset(tableFilename_g, "accelerate_produce_task");
	}

	/// <summary>
	/// 指定したkeyから、所要時間を取得する。
	/// </summary>
	public int getTime(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return 0;
		}
		// Numbers in the row are stored as boxed doubles, so they are unboxed as double first and
		// then truncated to int. For example, 90.0 gives 90 and 12.9 gives 12.
		return (int)(double)h["time"];
	}

	/// <summary>
	/// 指定したkeyから、購入金額を取得する。
	/// </summary>
	public int getCredit(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return 0;
		}
		return (int)(double)h["credit"];
	}

	/// <summary>
	/// 指定したkeyから、表示開始時間を取得する。
	/// </summary>
	public int getDisplayStartTime(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return 0;
		}
		return (int)(double)h["displayStart"];
	}
}
