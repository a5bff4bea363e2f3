/*
 * Shows the quantity step for one chosen item. Awake builds five ConflateItem entries for the stat
 * potions and one for the skill potion. setUp clears usePotionList, picks the id list for the
 * category, and reads the owned amount from the item view's PotionHash. It then shows only one
 * entry: the skill entry for SKILL, or the stat entry at index item - 1 for other categories.
 * gotoUseConfimation passes the potion and amount to confirmation, and back returns to item
 * selection.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;



public class DeckUseItem_numSelect : DeckUseItem_itemViewMode
{
	const float width = 128.0f;
	const int maxItemKind_g = 5;
	
	/// <summary>
	/// Same ids and order as the lists in the item selection screen, so the item type chosen there
	/// (index + 1) selects the same potion here.
	/// </summary>
	readonly string[] atkItems_g = new string[]{
		"potion0000401",
		"potion0000402",
		"potion0000403",
		"potion0000404",
		"potion0000405",
	};
	
	readonly string[] defItems_g = new string[]{
		"potion0000406",
		"potion0000407",
		"potion0000408",
		"potion0000409",
		"potion0000410",
	};
	
	readonly string[] intItems_g = new string[]{
		"potion0000411",
		"potion0000412",
		"potion0000413",
		"potion0000414",
		"potion0000415",
	};
	
	readonly string[] allItems_g = new string[]{
		"potion0000416",
		"potion0000417",
		"potion0000418",
		"potion0000419",
		"potion0000420",
	};
	
	readonly string[] skillItems_g = new string[]{
		"potion0000701",
	};
	
	DeckUseItem_ItemView itemView_;
	PotionTableAccessor potionTable_;
	
	/// <summary>
	/// Owned amount per potion id for the current selection; it is cleared at the start of setUp,
	/// so each Add starts from an empty map.
	/// </summary>
	Dictionary<string, int> usePotionList;
	
	List<ConflateItem> itemListObj_;
	ConflateItem skillListObj_;
	
	/// <summary>
	/// Creates the pooled entries once; setUp only moves, enables and configures them.
	/// </summary>
	void Awake(){
		itemView_ = transform.parent.GetComponent<DeckUseItem_ItemView>();
		potionTable_ = Singleton<PotionTableAccessor>.Instance;
		itemListObj_ = new List<ConflateItem>();
		usePotionList = new Dictionary<string, int>();
		
		GameObject resource = SceneResources.load<GameObject>("conflateItem2");
		for(int i = 0; i < maxItemKind_g; i++){
			GameObject item = (GameObject)Instantiate(resource);
			item.transform.parent = transform;
			item.transform.localPosition = Vector3.zero;
			itemListObj_.Add(item.GetComponent<ConflateItem>());
		}
		
		resource = SceneResources.load<GameObject>("conflateItem3");
		GameObject skillItem = (GameObject)Instantiate(resource);
		skillItem.transform.parent = transform;
		skillItem.transform.localPosition = Vector3.zero;
		skillListObj_ = skillItem.GetComponent<ConflateItem>();
	}
	
	// num種類を設定
	public void setUp(ConflateItemType.ItemType itemType, ConflateItemItem.ItemType item){
		usePotionList.Clear();
		
		// アイテムのIDリストを取得
		string[] potionId;
		// スキル統合可能かチェック
		bool bCanSkillEvolved = true;
		switch (itemType) {
		case ConflateItemType.ItemType.ATK:
			potionId = atkItems_g;
			break;
		case ConflateItemType.ItemType.DEF:
			potionId = defItems_g;
			break;
		case ConflateItemType.ItemType.INT:
			potionId = intItems_g;
			break;
		case ConflateItemType.ItemType.ALL:
			potionId = allItems_g;
			break;
		case ConflateItemType.ItemType.SKILL:
			potionId = skillItems_g;
			
			SkillTableAccessor skillTable = Singleton<SkillTableAccessor>.Instance;
			Skill[] skillData = itemView_.Status.Skill;
			// Skips skills that are unknown or not yet learned. The first learned skill that has a
			// change skill, or that is below its change level, sets bCanSkillEvolved to false and
			// ends the loop.
			for(int i = 0; i < skillData.Length; i++){
				if(!skillTable.ContainsKey(skillData[i].id_)){
					continue;
				}
				
				// 学習しているスキルのみ
				if(skillData[i].learning_ > itemView_.Status.Grade){
					continue;
				}
				
				// 進化するか？
				if(skillTable.getChangeSkill(skillData[i].id_) != "none"){
					// スキル進化条件充足前はスキル進化では使用しない
					bCanSkillEvolved = false;
					break;
				}
				
				// 進化レベルへ到達しているか？
				if(skillData[i].level_ < skillTable.getChangeSkillLevel(skillData[i].id_)){
					// スキル進化レベル未到達はスキル進化では使用しない
					bCanSkillEvolved = false;
					break;
				}
			}
			
			itemView_.skillVisible();
			break;
		// Unknown types return here, so the entries shown by the previous call stay as they were.
		default:
			return;
		}
		
		if(itemType == ConflateItemType.ItemType.SKILL){
			// The skill list has one id, so index 0 is the only skill potion.
			string potion = string.Empty;
			
			potion = potionId[0];
			if(itemView_.PotionHash != null && itemView_.PotionHash.ContainsKey(potion)){
				HashAccessor accessor = new HashAccessor((Hashtable)itemView_.PotionHash[potion]);
				usePotionList.Add(potion, accessor.getInt("amount"));
			}else{
				usePotionList.Add(potion, 0);
			}
			
			skillListObj_.gameObject.SetActiveRecursively(true);
			skillListObj_.transform.localPosition = Vector3.up * 5.0f;
			// The skill entry is given the potion id with "_0" appended, the owned amount, and
			// whether skill evolution can use it.
			skillListObj_.setUp(potion + "_0", usePotionList[potion], bCanSkillEvolved, potionTable_);
			
			for(int i = 0; i < maxItemKind_g; i++){
				itemListObj_[i].gameObject.SetActiveRecursively(false);
			}
			
		}else{
			for(int i = 0; i < maxItemKind_g; i++){
				// Only the entry whose index + 1 equals the chosen item type is shown; for
				// example, item type 3 shows index 2, the third id of the list.
				if(i + 1 != (int)item){
					itemListObj_[i].gameObject.SetActiveRecursively(false);
				}else{
					if(itemView_.PotionHash != null && itemView_.PotionHash.ContainsKey(potionId[i])){
						HashAccessor accessor = new HashAccessor((Hashtable)itemView_.PotionHash[potionId[i]]);
						usePotionList.Add(potionId[i], accessor.getInt("amount"));
					}else{
						usePotionList.Add(potionId[i], 0);
					}
					
					itemListObj_[i].gameObject.SetActiveRecursively(true);
					itemListObj_[i].transform.localPosition = Vector3.up * 15.0f;
					itemListObj_[i].setUp(potionId[i], usePotionList[potionId[i]], itemView_.Status, potionTable_);
				}
			}
			
			skillListObj_.gameObject.SetActiveRecursively(false);
		}
	}
	
	// 使用確認へ移行
	public void gotoUseConfimation(string potionId, int amount){
		itemView_.setConfimation(potionId, amount);
	}
	
	// ItemSelectに戻る
	public void returnItemType(){
		// Asks the item view for item selection with NONE rather than a specific category, and
		// hides the skill selector.
		itemView_.setItemSelect(ConflateItemType.ItemType.NONE);
		itemView_.skillInvisible();
	}
	
	public override void toPrevMode(){
		returnItemType();
	}
	
	void OnDestroy(){
	}
}
