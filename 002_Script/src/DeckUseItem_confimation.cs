/*
 * The confirmation step for using an item. setUp stores the item, amount and status and composes
 * the prompt, and callUseApi disables the buttons and sends one of three web API requests through
 * RpcQueue based on the selected category. Reply handlers merge item data into the item view's
 * PotionHash and pass the new character status to setResult or setReleaseResult. For release
 * items, the prompt lists how many of each release item would clear the added parameters, counted
 * greedily from the largest effect. For skill items, the decide button stays disabled until a
 * skill is chosen in the item view's selector.
 */
using System.Collections;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class DeckUseItem_confimation : DeckUseItem_itemViewMode
{
	/// <summary>
	/// 使用アイテムの個数を表すテキスト
	/// </summary>
	public SpriteText	useItem;

	/// <summary>
	/// 決定ボタン.
	/// </summary>
	public UIButton	decisionButton_;
	/// <summary>
	/// キャンセルボタン.
	/// </summary>
	public UIButton	cancelButton_;

	private string		potionId_;
	private int			amount_;
	private CharacterStatus		status_;
	private PotionTableAccessor	potionTable_;
	private MessageTableAccessor	msgTable_;
	private DeckUseItem_ItemView	itemView_;
	private string					skillAttentionMsg_;

	private GameObject		back_;
	private UIButton		closeButton_ = null;


	private void Awake()
	{
		potionTable_ = Singleton<PotionTableAccessor> .Instance;
		msgTable_ = Singleton<MessageTableAccessor> .Instance;
		// The parent must carry DeckUseItem_ItemView. The selector callback is registered once
		// here and ignores the index it receives.
		itemView_ = transform.parent.GetComponent<DeckUseItem_ItemView>();
		itemView_.skillSelectingObj_.setSelecCallback((int index)=> {skillSelect();});

		skillAttentionMsg_ = Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_USEITEM_SKILLSELECT");

		var prefab = SceneResources.load<GameObject>("conflateBack2");
		var gameObj = (GameObject)Instantiate(prefab);
		// A 500x190 back panel is created 27 units up, and the text and both buttons are
		// reparented to it so they move with it.
		gameObj.transform.parent = transform;

		gameObj.transform.localPosition = Vector3.up * 27.0f;

		gameObj.GetComponent<PackedSprite>().Setup(500.0f,190.0f);

		useItem.transform.parent = gameObj.transform;
		var pos = useItem.transform.localPosition;
		pos = Vector3.right * 5.0f + Vector3.up * 38.0f + Vector3.back * 0.1f;
		useItem.transform.localPosition =pos;

		decisionButton_.transform.parent = gameObj.transform;
		pos = decisionButton_.transform.localPosition;
		pos = Vector3.left * 75.0f + Vector3.down * 50.0f + Vector3.back * 0.1f;
		decisionButton_.transform.localPosition = pos;

		cancelButton_.transform.parent = gameObj.transform;
		pos = cancelButton_.transform.localPosition;
		pos = Vector3.right * 75.0f + Vector3.down * 50.0f + Vector3.back * 0.1f;
		cancelButton_.transform.localPosition = pos;

		// The close button is looked up under the root at "deck2/DeckBack"; if it is absent,
		// closeButton_ stays null and every later use is skipped.
		if(closeButton_ == null) {
			var pageParts = transform.root.FindChild("deck2/DeckBack");
			if(pageParts != null) {
				closeButton_ = pageParts.GetComponent<Deck2Back>().deckBackButton_g.closeButton_g;
			}
		}
	}

	/// <summary>
	/// 確認モードの初期化を行う
	/// </summary>
	/// <param name="potionId">Potion identifier.</param>
	/// <param name="amount">Amount.</param>
	/// <param name="status">Status.</param>
	public void setUp(string potionId, int amount, CharacterStatus status)
	{
		potionId_ = potionId;
		amount_ = amount;
		status_ = status;

		if (itemView_.SelectingType == ConflateItemType.ItemType.RELEASE)
		{
			useItem.Text = string.Format(msgTable_.getMessage("DECK_MSG_RELEASEITEM_CONFIMANTIONMSG"),setReleaseText());
		}
		else
		{
			// 消費アイテム選択時
			useItem.Text = string.Format(msgTable_.getMessage("DECK_MSG_USEITEM_CONFIMATION"),potionTable_.getName(potionId_),amount) + "\n" + msgTable_.getMessage("DECK_MSG_CONFLATE_RIGHT");
		}

		cancelButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		decisionButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);

		// When no skill is chosen yet, decide is disabled and the attention message is put in
		// front of the text; skillSelect removes it again.
		if(itemView_.SelectingType == ConflateItemType.ItemType.SKILL) {
			itemView_.skillSelectingObj_.gameObject.SetActiveRecursively(true);
			if(itemView_.skillSelectingObj_.SkillIndex< 0) {
				decisionButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				useItem.Text = useItem.text.Insert(0, skillAttentionMsg_);
			}
		} 
	}

	private string setReleaseText()
	{
		// The release plan covers only the added part of each parameter.
		long atkParame = status_.AddAtk;
		long defParame = status_.AddDef;
		long intParame = status_.AddInt;
	
		StringBuilder message = new StringBuilder();
		message.Append(setPlanString(DeckUseItem_itemSelect.atkItems_g, atkParame));
		message.Append(setPlanString(DeckUseItem_itemSelect.defItems_g, defParame));
		message.Append(setPlanString(DeckUseItem_itemSelect.intItems_g, intParame));
		return message.ToString();
	}

	private long releaseItemCount(string potionId, long paramater, Dictionary<string, long> itemList)
	{
		// The first effect value is truncated to a whole number. Above grade 10 it is divided by 1
		// + (Grade - 1) / 10 using integer division, so grade 15 halves it and grade 25 divides it
		// by 3; an effect of 50 at grade 15 becomes 25.
		long releaseParam = (long)(double)potionTable_.getEffects(potionId)[0];
		if (status_.Grade > 10)
		{
			releaseParam /= 1 + (status_.Grade - 1) / 10;
		}
		
		// An item worth more than the remaining parameter is left out, and the remainder passes on
		// unchanged.
		if (releaseParam > paramater)
			return paramater;

		// For example, a parameter of 130 with an effect of 25 plans 5 items and leaves 5.
		long possibleAmount = paramater / releaseParam;
		paramater -= (releaseParam * possibleAmount);
		itemList.Add(potionId, possibleAmount);
		return paramater;
	}

	private string setPlanString(string[] items, long paramater)
	{
		long parameterCopy = paramater;
		Dictionary<string, long> itemList = new Dictionary<string, long>();
		var sortedItems = new List<string>(items);
		// Items are sorted by effect from largest to smallest, so effects 10, 50 and 25 become 50,
		// 25, 10. A parameter of 130 then plans two of 50, one of 25 and none of 10.
		sortedItems.Sort((x, y) => {
			long diff = (long)(double)potionTable_.getEffects(y)[0] - (long)(double)potionTable_.getEffects(x)[0];
			int returnValue = 0;
			if (diff < 0)
			{
				returnValue = -1;
			}
			else if (diff > 0)
			{
				returnValue = 1;
			}
			return returnValue;
		});
		
		foreach (string key in sortedItems)
		{
			parameterCopy = releaseItemCount(key, parameterCopy, itemList);
		}
		
		// An empty string means no item fit, and that parameter adds no line.
		if (itemList.Count == 0)
			return string.Empty;
	
		StringBuilder releaseItemMessage = new StringBuilder();
		// Items are listed from the smallest effect up, and the group ends with a line break.
		for (int i = sortedItems.Count - 1; i >= 0; i--)
		{
			if (itemList.ContainsKey(sortedItems[i]))
			{
				releaseItemMessage.Append(string.Format(msgTable_.getMessage("DECK_MSG_RELEASEITEM_ITEMMSG"), potionTable_.getName(sortedItems[i]), itemList[sortedItems[i]]));
			}
		}
		releaseItemMessage.AppendLine();
		return releaseItemMessage.ToString();
	}

	private void skillSelect()
	{
		// Any pick in the selector enables decide.
		decisionButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		// Strips the prompt only if the text still begins with it.
		if(useItem.text.StartsWith(skillAttentionMsg_, System.StringComparison.Ordinal)) {
			useItem.Text = useItem.text.Remove(0, skillAttentionMsg_.Length);
		}
	}

	/// <summary>
	/// 使用のAPIを呼ぶ
	/// </summary>
	public void callUseApi()
	{
		// All buttons are disabled before sending so the request can't be sent twice; the reply
		// handlers re-enable only the close button.
		decisionButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		cancelButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		if(closeButton_ != null) {
			closeButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
	
		ServiceLocator<SoundPlayer>.Instance.sePlay("se079");

		switch (itemView_.SelectingType)
		{
		case ConflateItemType.ItemType.RELEASE:
			callReleaseItem();
			break;

		case ConflateItemType.ItemType.SKILL:
			callUseUpSkillItem();
			break;
			
		default:
			// 共通の消費アイテム
			callUseUpItem();
			break;
		}
	}

	private void callReleaseItem()
	{
		ServiceLocator<RpcQueue>.Instance.reliable((object sender) => {
			var api = (WebApiClient)sender;

			api.useDopingRemoveItemForCharacter(potionId_, status_.Id, (result) => {

				// The close button is re-enabled on every reply, including a null result.
				if(closeButton_ != null) {
					closeButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
				}

				if (result != null)
				{
					var response = new HashAccessor((Hashtable)result);
					Hashtable potions = response.getHash("addItems");
					Hashtable changePotion = response.getHash("changeItems");
					
					// Changed items overwrite existing PotionHash entries and new ones are added.
					foreach (DictionaryEntry entry in changePotion)
					{
						if (itemView_.PotionHash.ContainsKey(entry.Key))
						{
							itemView_.PotionHash[entry.Key] = entry.Value;
						}
						else
						{
							itemView_.PotionHash.Add(entry.Key, entry.Value);
						}
					}
					itemView_.setReleaseResult(response.getHash("character"), potions);
				}
			} );
		});
	}

	private void useUpItemAfterProcess(Hashtable result)
	{
		if(closeButton_ != null) {
			closeButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		var response = new HashAccessor(result);
		Hashtable potions = response.getHash("potion");
		// The before amount is read from PotionHash before the entry is replaced with the server's
		// potion entry; the difference is the used amount, so 12 before and 9 after gives 3.
		Hashtable useItem = (Hashtable)itemView_.PotionHash[potionId_];
		int beforAmount = (int)(double)useItem["amount"];
		itemView_.PotionHash.Remove(potionId_);
		itemView_.PotionHash.Add(potionId_, potions[potionId_]);
		useItem = (Hashtable)itemView_.PotionHash[potionId_];
		int afterAmount = (int)(double)useItem["amount"];
		// -1 means no skill points, used when the item's uses don't include "skill".
		int addSkillPoint = -1;
		if (potionTable_.getUses(potionId_).Contains("skill")) {
			addSkillPoint = response.getInt("addPoint");
		}
		itemView_.setResult(response.getHash("character"), potionId_, beforAmount - afterAmount, addSkillPoint);
	}

	private void callUseUpSkillItem()
	{
		// The selector index starts at 0 and the request sends it plus one as text, so index 0 is
		// sent as "1".
		string skillIndex = (itemView_.skillSelectingObj_.SkillIndex + 1).ToString();
		ServiceLocator<RpcQueue>.Instance.reliable((object sender) => {
			var api = (WebApiClient)sender;
			api.useDopingSkillItemForCharacter(potionId_, amount_, skillIndex, status_.Id, (result) => {
				if (result == null) {
					return;
				}
				// useUpItemAfterProcess reads the item's old amount from PotionHash, so a reply
				// for an item missing from it is dropped.
				if (!itemView_.PotionHash.ContainsKey(potionId_)) {
					return;
				}
				useUpItemAfterProcess((Hashtable)result);
				// The skill selector is hidden only after a processed reply.
				itemView_.skillSelectingObj_.gameObject.SetActiveRecursively(false);
			} );
		});
	}

	private void callUseUpItem()
	{
		ServiceLocator<RpcQueue>.Instance.predicable((object sender) => {
			var api = (WebApiClient)sender;
			api.useDopingItemForCharacter(potionId_, amount_, status_.Id, (result) => {
				if (result != null)
				{
					if (!itemView_.PotionHash.ContainsKey(potionId_)) {
						return;
					}
					useUpItemAfterProcess((Hashtable)result);
				}
			} );
		});
	}

	/// <summary>
	/// アイテム選択に戻る
	/// </summary>
	public void returnSelectItem()
	{
		// prevFont_ タップSE再生する
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");

		// The sound is played here and toPrevMode picks the step to return to.
		toPrevMode();
	}

	/// <summary>
	/// 前の状態に戻す
	/// </summary>
	public override void toPrevMode()
	{
		// A release goes back to type selection, where null keeps the status, and brings the
		// gauges back. Other categories hide the skill selector and return to the item list for
		// the same category by passing NONE.
		if (itemView_.SelectingType == ConflateItemType.ItemType.RELEASE)
		{
			itemView_.setTypeSelect(null);
			itemView_.skillInvisible();
		}
		else
		{
			itemView_.skillSelectingObj_.gameObject.SetActiveRecursively(false);
			itemView_.setItemSelect(ConflateItemType.ItemType.NONE);
		}
	}
}
