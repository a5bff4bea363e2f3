/*
 * Plays the item-gain popup for a quest script command as a coroutine. It builds a localized
 * message from the item's category and count, loads the HUD and popup icons, and shows the popup
 * effect with message and sound. It grants the reward unless the item goes to the inbox, runs any
 * pending level-ups, and then reveals the icon in the HUD item binder. setup must be called before
 * play, because play and load use command_ and the effect prefabs it stores. Every wait and every
 * effect animation speed is scaled by one ratio, which is smaller while the script layouter is
 * skipping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestItemGainPopup : MonoBehaviour
{
	/// <summary>
	/// Vertical offset of the popup effect from this object's origin.
	/// </summary>
	const float offsetY_g = 40f;

	QuestScriptCommand	command_;

	GameObject showIconEffectPrefab_;
	GameObject popupIconEffectPrefab_;
	AsyncLoadSprite showIconSpriteBase_;
	AsyncLoadSprite showIconSprite_;
	AsyncLoadSprite popupIconSprite_;
	/// <summary>
	/// play stores the message, item id and count here so popup and showOpen can read them; load
	/// sets isComplete_, which chooses the reveal path.
	/// </summary>
	string				message_ = string.Empty;
	string				itemId_ = string.Empty;
	int					count_;
	bool				isComplete_;

	static readonly string				seId_g;
	static readonly float				normalRatio_g;
	static readonly float				skipRatio_g;

	static readonly string				messageLimitTextNodeName_g;

	static readonly Dictionary<string, string> msgIdTable_g;

	static QuestItemGainPopup()
	{
		{// se
			seId_g = "se028";
		}
		{// time
			// Every waitSec duration is multiplied by one of these, and playEffect sets animation
			// speed to its reciprocal, so skipping shortens both together.
			normalRatio_g = 0.75f;
			skipRatio_g = 0.5f;
		}
		{// node name
			messageLimitTextNodeName_g = "messageLimitText";
		}
		{// msgId
			// Message ids keyed by item category plus 1 for a single item or 2 for several;
			// getItemMessage builds these keys.
			Dictionary<string, string> table = new Dictionary<string, string>();
			table.Add("character1",	"QUEST_MSG_ITEM_CHARACTER_GET");
			table.Add("character2",	"QUEST_MSG_ITEMS_CHARACTER_GET");
			table.Add("equip1",		"QUEST_MSG_ITEM_EQUIP_GET");
			table.Add("equip2",		"QUEST_MSG_ITEMS_EQUIP_GET");
			table.Add("tactics1",	"QUEST_MSG_ITEM_TACTICS_GET");
			table.Add("tactics2",	"QUEST_MSG_ITEMS_TACTICS_GET");
			table.Add("draft1",		"QUEST_MSG_ITEM_DRAFT_GET");
			table.Add("draft2",		"QUEST_MSG_ITEMS_DRAFT_GET");
			table.Add("ticket1",	"QUEST_MSG_ITEM_TICKET_GET");
			table.Add("ticket2",	"QUEST_MSG_ITEMS_TICKET_GET");
			table.Add("consumable1","QUEST_MSG_ITEM_CONSUMABLE_GET");
			table.Add("consumable2","QUEST_MSG_ITEMS_CONSUMABLE_GET");
			table.Add("jewel1",		"QUEST_MSG_ITEM_JEWEL_GET");
			table.Add("jewel2",		"QUEST_MSG_ITEMS_JEWEL_GET");
			table.Add("artifact1",	"QUEST_MSG_ITEM_ARTIFACT_GET");
			table.Add("artifact2",	"QUEST_MSG_ITEMS_ARTIFACT_GET");
			table.Add("parameter1",	"QUEST_MSG_ITEM_PARAMETER_GET");
			table.Add("parameter2",	"QUEST_MSG_ITEMS_PARAMETER_GET");
			table.Add("navigator1",	"QUEST_MSG_ITEM_NAVIGATOR_GET");
			table.Add("navigator2",	"QUEST_MSG_ITEMS_NAVIGATOR_GET");

			msgIdTable_g = table;
		}
	}

	static public string getItemMessage(string itemId, int count)
	{
		ItemsTableAccessor iTableAcc = Singleton<ItemsTableAccessor>.Instance;
		string itemName  = iTableAcc.getName(itemId);
		string category  = iTableAcc.getCategory(itemId);
		// A count of 0 or 1 selects the singular entry and more selects the plural, e.g. an equip
		// item with count 3 looks up equip2. A category not in msgIdTable_g throws
		// KeyNotFoundException.
		category += (count <= 1) ? "1" : "2";
		string key = msgIdTable_g[category];

		MessageTableAccessor	mTableAcc = Singleton<MessageTableAccessor>.Instance;
		string msg = mTableAcc.getMessage(key);
		// The message text takes the item name as {0} and the count as {1}.
		msg = string.Format(msg, itemName, count);
		return msg;
	}

	public void setup(QuestScriptCommand command)
	{
		command_ = command;
		popupIconEffectPrefab_ = SceneResources.load<GameObject>("eff1_100004_01");
		showIconEffectPrefab_ = SceneResources.load<GameObject>("eff1_100004_02");
	}

	public IEnumerator play(string itemId, int count, bool isToInbox)
	{
		itemId_ = itemId;
		count_ = count;
		isComplete_ = false;
		command_.setVisibleStatus(true);
		message_ = getItemMessage(itemId, count);
		{// icon load
			IEnumerator e = load(itemId);
			// Drives the nested coroutine by hand, yielding one frame per step. Values it yields
			// are discarded, which works because the inner coroutines yield only null.
			while( e.MoveNext() ) { yield return null; }
		}

		float ratio = (Script.Layouter.IsSkip) ? skipRatio_g : normalRatio_g;
		{// 表示
			IEnumerator e = popup(ratio, isToInbox);
			while( e.MoveNext() ) { yield return null; }

			// isComplete_ comes from the item binder's open result in load; a complete result
			// plays the reveal on every item node instead of only the opened one.
			if(isComplete_)
			{
				e = showCompleteOpen(ratio);
			}
			else
			{
				e = showOpen(ratio);
			}
			while( e.MoveNext() ) { yield return null; }
		}
	}

	void OnDestroy()
	{
		showIconEffectPrefab_ = null;
		popupIconEffectPrefab_ = null;
	}

	/// <summary>
	/// Makes the sprite fully visible by setting its main color to opaque white; the target must
	/// carry an AsyncLoadSprite.
	/// </summary>
	void setRenderable(GameObject target)
	{
		AsyncLoadSprite spriteBase = target.GetComponent<AsyncLoadSprite>();
		spriteBase.MainColor = new Color(1f, 1f, 1f, 1f);
	}


	IEnumerator load(string itemId)
	{
		MeshRenderer iconRenderer = null;
		{
			// open returns the HUD slot's sprite and a completion flag. When a slot exists, a
			// fresh iconImage is parented over it at its origin as a temporary overlay, which the
			// reveal coroutines later destroy.
			KeyValuePair<AsyncLoadSprite, bool> result = command_.HUDController.itemBinder_.open(itemId);
			showIconSpriteBase_ = result.Key;
			isComplete_ = result.Value;
			if (null != showIconSpriteBase_)
			{
				GameObject go = Instantiate(SceneResources.load<GameObject>("iconImage")) as GameObject;
				showIconSprite_ = go.GetComponent<AsyncLoadSprite>();
				showIconSprite_.gameObject.transform.parent = showIconSpriteBase_.transform;
				showIconSprite_.gameObject.transform.localPosition = Vector3.zero;
			}
		}

		bool popupIconLoaded = false;
		{//ポップアップアイコン
			popupIconSprite_ = new GameObject().AddComponent<AsyncLoadSprite>();
			iconRenderer = popupIconSprite_.gameObject.GetComponent<MeshRenderer>();
			// The popup icon stays hidden until popup parents it into the effect and enables its
			// renderer.
			iconRenderer.enabled = false;
			QuestShowItemBinder.loadImm(itemId, ref popupIconSprite_,
			() =>
			{
				popupIconLoaded = true;
			});
		}
		// Waits until loadImm's callback fires; if the callback never fires, this loop never ends.
		while( ! popupIconLoaded) { yield return null; }
	}

	IEnumerator showOpen(float ratio)
	{
		// No overlay means open returned no slot, so there is nothing to reveal.
		if (null == showIconSprite_) yield break;

		GameObject effect = playEffect(showIconEffectPrefab_);
		effect.transform.parent = showIconSpriteBase_.transform;
		// A z of -1 places the effect in front of the slot sprite.
		effect.transform.localPosition = new Vector3(0, 0, -1);

		{// ちょっとしてから裏アイコンを表示する
			// With the normal ratio of 0.75 this wait is 0.0675 s; after it, the overlay is
			// swapped for the now opaque slot sprite.
			IEnumerator e = waitSec(0.09f * ratio);
			while( e.MoveNext() ) { yield return null; }
		}
		setRenderable(showIconSpriteBase_.gameObject);
		Destroy(showIconSprite_.gameObject);
		showIconSprite_ = null;

		// arpg互換対応 icon_open
		string category = Singleton<ItemsTableAccessor>.Instance.getCategory(itemId_);
		string seId = string.Empty;
		// Character items get a different open sound from all other categories.
		if (("character") == category)
		{
			seId = "se228";
		}
		else 
		{
			seId = "se229";
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay(seId);

		{
			IEnumerator e = waitSec(0.87f * ratio);
			while( e.MoveNext() ) { yield return null; }
		}
		Destroy(effect.gameObject);

		showIconSprite_ = null;
		showIconSpriteBase_ = null;
	}

	IEnumerator showCompleteOpen(float ratio)
	{
		if (null == showIconSprite_) yield break;

		// One effect per item node in the binder; all of them are kept so they can be destroyed
		// together after the wait.
		List<GameObject> nodes = command_.HUDController.itemBinder_.ItemNodes;
		List<GameObject> effects = new List<GameObject>();
		foreach (GameObject node in nodes)
		{
			GameObject effect = playEffect(showIconEffectPrefab_);
			effect.transform.parent = node.gameObject.transform;
			effect.transform.localPosition = new Vector3(0, 0, -1);
			effects.Add(effect);
		}

		{// ちょっとしてから裏アイコンを表示する
			IEnumerator e = waitSec(0.09f * ratio);
			while( e.MoveNext() ) { yield return null; }
		}
		setRenderable(showIconSpriteBase_.gameObject);
		Destroy(showIconSprite_.gameObject);
		showIconSprite_ = null;

		ServiceLocator<SoundPlayer>.Instance.sePlay("se090");

		{
			IEnumerator e = waitSec(0.87f * ratio);
			while( e.MoveNext() ) { yield return null; }
		}
		foreach (GameObject effect in effects)
		{
			Destroy(effect.gameObject);
		}

		showIconSprite_ = null;
		showIconSpriteBase_ = null;
	}

	IEnumerator popup(float ratio, bool isToInbox)
	{
		GameObject effect = playEffect(popupIconEffectPrefab_);
		effect.transform.localPosition = new Vector3(0, offsetY_g, 0);

		{// icon
			// The effect prefab must contain a base/icon_null child to hold the icon.
			Transform node = effect.transform.FindChild("base/icon_null");
			popupIconSprite_.transform.parent = node;
			popupIconSprite_.transform.localPosition = Vector3.zero;

			MeshRenderer iconRenderer = popupIconSprite_.gameObject.GetComponent<MeshRenderer>();
			iconRenderer.enabled = true;
		}
		{// メッセージ
			command_.Layouter.setVisibleMessage(true);
			command_.Layouter.setMessageSpped(3);

			// 最初の1chunkが表示されたタイミングで to_inbox された時はアイテム付与しない
			if (!isToInbox)
			{
				RewardProcessor.process(itemId_, count_);
			}

			// Only the first step of renderMessage runs here; the enumerator is not driven
			// further.
			command_.Layouter.renderMessage(message_, false).MoveNext();
		}

		{
			// The two waits total 1.0 × ratio, and the sound plays after the first one; with the
			// skip ratio of 0.5 that is 0.2375 s in.
			IEnumerator e = waitSec(0.475f * ratio);
			while( e.MoveNext() ) { yield return null; }
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay(seId_g);
		{
			IEnumerator e = waitSec(0.525f * ratio);
			while( e.MoveNext() ) { yield return null; }
		}

		{// 経験値加算
			IEnumerator e = levelup();
			while( e.MoveNext() ) { yield return null; }
		}

		
		{
			Animation anim = effect.GetComponent<Animation>();
			// Cross-fades to the effect's end clip and waits twice the fade time before the
			// message, effect and icon are torn down.
			anim.CrossFade("end", 0.1f * ratio);
			IEnumerator e = waitSec(0.2f * ratio);
			while( e.MoveNext() ) { yield return null; }
		}

		command_.Layouter.clearMessage();

		Destroy(effect.gameObject);
		Destroy(popupIconSprite_.gameObject);
		popupIconSprite_ = null;
	}

	IEnumerator levelup()
	{
		GloabalObjectRead globalObjectRead = ServiceLocator<GloabalObjectRead>.Instance;
		GlobalCamera globalCamera = globalObjectRead.StatusObject;
		StatusView view = globalCamera.GetComponent<StatusView>();
		// Repeats while the status view still has a level-up pending and waits for each one to
		// call back; if startLevelup refuses, the loop ends early.
		while(view.canLevelup)
		{
			bool isFinish = false;
			StatusView.Callback callback = () =>
			{
				isFinish = true;
			};
			if (! view.startLevelup(false, callback))
				yield break;

			while( ! isFinish) { yield return null; }
		}
	}

	IEnumerator waitSec(float sec)
	{
		// Measures real time since startup, so waits are not affected by Time.timeScale.
		float started = Time.realtimeSinceStartup;
		while( Time.realtimeSinceStartup < started + sec ) { yield return null; }
	}

	GameObject playEffect(GameObject prefab)
	{
		GameObject go = Instantiate(prefab) as GameObject;
		go.transform.parent = this.transform;
		go.transform.localPosition = Vector3.zero;

		Animation effectAnimation = go.GetComponent<Animation>();
		// Animation speed is the reciprocal of the current ratio: about 1.33 normally and 2 while
		// skipping, which matches the scaled waits.
		effectAnimation[effectAnimation.clip.name].speed = 1f / ((Script.Layouter.IsSkip) ? skipRatio_g : normalRatio_g);

		ModelEffectModifier modifier = go.AddComponent<ModelEffectModifier>();
		modifier.isSequentialAnimationPlay = true;
		modifier.setup(go);
		return go;
	}
}
