/*
 * Reads the cannon_shot table and returns an integer damage value per key.
 */
using System.Collections;

/// <summary>
/// 投石発射演出データ取得クラス
/// </summary>
public class CannonShotTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "cannon_shot.json";

	public CannonShotTableAccessor()
	{
		setup();
	}

	public void setup()
	{
		reset(tableFilename_g, "cannon_shot");
	}

	/// <summary>
	/// ダメージ値を取得する
	/// </summary>
	/// <param name="key">CannonShotType</param>
	public int getDamageValue(string key)
	{
		Hashtable h = get(key);
		if (h == null){
			return 0;
		}
		// value is a boxed double truncated to int. An unknown key yields 0 damage.
		return (int)(double)h["value"];
	}
}
