/*
 * Shows one row per item id in a horizontal line, each with the amount taken from the potions
 * table, over a screen-wide background tape added in Awake. setup builds the rows, so it must run
 * before setDelegate. Choosing an item or tapping the mask closes the window with an ok result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DeckConflate_UseItemWindow : WindowBase {

	public const string itemIdsKey_ = "itemIds";
	public const string potionsKey_ = "potions";
	public DeckConflate_OddsItem itemObj = null;

	List<DeckConflate_OddsItem> itemList_ = null;

	void Awake() {
		GameObject tapeObj = (GameObject)Instantiate(SceneResources.load<GameObject>("bgTape"));
		tapeObj.GetComponent<SimpleSprite>().width = ServiceLocator<Configs>.Instance.ScreenWidth;
		tapeObj.transform.parent = transform;
		tapeObj.transform.localPosition = Vector3.back * 0.01f;
		tapeObj.transform.localScale = new Vector3(1.0f, 1.75f, 1.0f);
	}

	public override bool setup(WindowController.WindowParameter parameter) {
		itemList_ = new List<DeckConflate_OddsItem>();

		Hashtable potions = (Hashtable)parameter.hash[potionsKey_];
		string[] itemIds = (string[])parameter.hash[itemIdsKey_];
		int i = 0;

		foreach(string id in itemIds) {

			// インスタンス化
			GameObject itemRow = (GameObject)Instantiate(itemObj.gameObject);
			itemRow.transform.parent = transform;

			// Centers the rows 128 units apart: with 3 ids, rows get sidePos 128, 0 and -128, i.e.
			// left, center, right.
			float sidePos = 128.0f * (itemIds.Length / 2.0f - i - 0.5f);
			itemRow.transform.localPosition = Vector3.left * sidePos + Vector3.back * 1.0f;
			int amount = 0;

			// Ids missing from the potions table show an amount of 0; stored amounts are doubles
			// and are truncated to int.
			if(potions.ContainsKey(id)) {
				Hashtable potion = (Hashtable)potions[id];
				amount = (int)((double)potion["amount"]);
			}

			DeckConflate_OddsItem item = itemRow.GetComponent<DeckConflate_OddsItem>();
			item.setUp(id, amount);
			itemList_.Add(item);
			++i;
		}

		setMaskCollisionCallback(CloseWindow);
		// Hides the template after copying it, so only the clones are visible.
		itemObj.gameObject.SetActiveRecursively(false);
		return true;
	}

	public void setDelegate(DeckConflate_OddsItem.selectItemCallback callback) {
		foreach(DeckConflate_OddsItem item in itemList_) {
			// Wraps the caller's callback so the window closes right after it is notified.
			item.setDelegate(delegate(string id, int amount) {
				callback(id, amount);
				CloseWindow();
			});
		}
	}

	public void CloseWindow() {
		// Both a selection and a mask tap return ok.
		result_.id = WindowController.WindowResultId.ok;
		StartCoroutine("close", 0.0f);
	}
}
