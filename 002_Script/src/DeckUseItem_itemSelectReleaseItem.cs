/*
 * Lets the player use an item that removes stat boosts. setUp first checks that the character has
 * a positive added ATK, DEF or INT; if none does, it shows a disabled message and stops. Otherwise
 * it opens a new SimpleInventory listing the item ids of the release potions. The inventory's
 * callback either returns to category selection or sends the chosen item's parameter id to
 * confirmation with amount 1.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class DeckUseItem_itemSelectReleaseItem : DeckUseItem_itemViewMode
{
	readonly string[] releaseItems = new string[]{
		"potion0000201",
	};
	
	DeckUseItem_ItemView itemView_;
	PotionTableAccessor potionTable_;
	public SpriteText text_;
	
	void Awake(){
		itemView_ = transform.parent.GetComponent<DeckUseItem_ItemView>();
		potionTable_ = Singleton<PotionTableAccessor>.Instance;
	}
	
	// アイテムの後処理  を選択時に呼ぶ
	public void setUp(ConflateItemType.ItemType itemType){
		// アイテム後処理があるか
		bool isExistAfter = false;
		
		// Only positive added values count as something to remove.
		if( itemView_.Status.AddAtk > 0L
			|| itemView_.Status.AddDef > 0L
			|| itemView_.Status.AddInt > 0L){
			
			isExistAfter = true;
		}
		
		if(!isExistAfter){
			Debug.Log("don't use doping item.");
			text_.Text = Singleton<MessageTableAccessor>.Instance.getMessage(
				"DECK_MSG_RELEASE_DISABLE");
			return;
		}else{
			text_.Text = string.Empty;
		}
		
		SimpleInventory simpleInventory = new GameObject().AddComponent<SimpleInventory>();
		List<string> itemIdList = new List<string>();
		foreach(string i in releaseItems){
			itemIdList.Add(Singleton<PotionTableAccessor>.Instance.getItemId(i));
		}
		simpleInventory.setup(Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_RELEASEITEMTITLE"),
			itemIdList, delegate(string itemId, bool isUse, Hashtable itemList){
				
				// Cancelling, an empty id, or an id missing from the returned list all lead back
				// to category selection.
				if(!isUse){
					returnSelectType();
					return;
				}
				
				if(itemId == null || itemId.Length == 0){
					returnSelectType();
					return;
				}
				
				if(itemList == null || !itemList.ContainsKey(itemId)){
					returnSelectType();
					return;
				}
				
				// Converts the inventory item id into the parameter id that the confirmation step
				// expects.
				string parameterId = Singleton<ItemsTableAccessor>.Instance.getParameterId(itemId);
				gotoUseConfimation(parameterId);
		});
	}
	
	public void gotoUseConfimation(string potionId){
		itemView_.setConfimation(potionId, 1);
	}
	
	public void returnSelectType(){
		itemView_.setTypeSelect(null);
		itemView_.skillInvisible();
	}
	
	public override void toPrevMode(){
		returnSelectType();
	}
}
