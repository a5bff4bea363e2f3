/// <summary>
/// Looks up per-slot image names, grades, positions and rotations in the "infoParam" row of the
/// booster_infocharas table. The constructor loads the table through setup, and setup can be called
/// again to reload it. Each getter appends the slot number to a key prefix, so slot 3 reads
/// "slot_img3", "slot_grade3", "slot_pos3" or "slot_rot3". A missing row or key returns an empty
/// string, -1 or null.
/// </summary>
public class BoosterPack_InfoTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "booster_infocharas.json";
	private const string key_g = "infoParam";
	
	// ---public
	public BoosterPack_InfoTableAccessor()
	{
		setup();	
	}
	// アップデート
	public void setup()
	{
		reset(tableFilename_g,"booster_infocharas");
	}
	
	// ---新
	// 画像ファイル取得
	public string getImageChara(int slot)
	{
		// 情報を取得
		var row = get(key_g);
		if(row == null)
			return string.Empty;
		
		// スロットの情報にが含まれているか
		if(row.ContainsKey( "slot_img"+slot.ToString() ))
		{
			return (string)row["slot_img"+slot.ToString()];
		}
		return string.Empty;
	}

	// 画像テクスチャのグレードを取得する
	public int getImageGrade(int slot)
	{
		// 情報を取得
		var row = get(key_g);
		if(row == null)
			return -1;
		
		// スロットの情報にが含まれているか
		if(row.ContainsKey( "slot_grade"+slot.ToString() ))
		{
			int grade = -1;
			// TryParse sets grade to 0 when it fails, so a present but unparsable value returns 0,
			// not -1.
			int.TryParse(row["slot_grade"+slot.ToString()].ToString(),out grade);
			return grade;
		}
		return -1;
	}
	
	// トランスフォームの座標を取得
	public System.Collections.ArrayList getPosition(int slot)
	{
		// 情報を取得
		var row = get(key_g);
		if(row == null)
			return null;
		
		// スロットの情報にが含まれているか
		if(row.ContainsKey("slot_pos"+slot.ToString()))
		{
			// The stored value is cast to ArrayList, so the caller reads the coordinates as list
			// elements.
			return (System.Collections.ArrayList)row["slot_pos"+slot.ToString()];
		}
		return null;
	}
	// トランスフォームの回転座標を取得
	public System.Collections.ArrayList getRotation(int slot)
	{
		// 情報を取得
		var row = get(key_g);
		if(row == null)
			return null;
		
		// スロットの情報にが含まれているか
		if(row.ContainsKey("slot_rot"+slot.ToString()))
		{
			return (System.Collections.ArrayList)row["slot_rot"+slot.ToString()];
		}
		return null;
	}
}
