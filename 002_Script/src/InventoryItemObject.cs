/*
 * Data for one inventory entry: it adds building and potion ids, experience, level, grade, size
 * and the level-up table id to ItemBase. The entry views read these fields, and the sale view
 * toggles Selected.
 */
using UnityEngine;

public class InventoryItemObject : ItemBase
{
	/** 建物ID */
	public string BuildId { get; set; }
	/** 建物種別ID */
	public string BuildingTypeId { get; set; }
	/** ポーションID */
	public string PotionId { get; set; }
	/** 経験値 */
	public int Exp { get; set; }
	/** レベル */
	public int Level { get; set; }
	/** グレード */
	public int Grade { get; set; }
	/** サイズ */
	public int Size { get; set; }
	/** レベルアップテーブルID */
	public string LevelupTypeId { get; set; }
	// 建物売却画面で選択しているかどうか
	public bool Selected { get; set; }
}
