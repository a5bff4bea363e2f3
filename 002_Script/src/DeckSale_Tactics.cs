/*
 * Runs a panel that sells tactics cards for gold or delivers them for points, depending on the
 * flag passed to startCall. Cards are dropped into a post, and the post's callback fills up to
 * eight rows: one row per card kind, with a count. saleTacticsIndex_ maps each kind to its row,
 * and calcPrice totals the rows. sale and delivery send those counts to the server and then lower
 * local stock by the amounts sold or delivered. startCall must run before any card is posted,
 * because it sets deckSale_, which most other methods use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeckSale_Tactics : MonoBehaviour
{
	/// <summary>
	/// Pairs a row index with its card so that the map entries can be sorted by row when rows are
	/// compacted.
	/// </summary>
	private struct IndexBase
	{
		public int index_;

		public CharacterConflateBase baseObj_;
	}

	/// <summary>
	/// Limits both the number of rows built in Start and the number of distinct kinds the post
	/// accepts.
	/// </summary>
	private const int maxCount_ = 8;

	public DeckScene deckScene_;

	public SpriteText saleText;

	public SpriteText saleSumText;

	public Transform nameRootPos_;

	public CharacterConflatePost salePost_Tactics;

	private DeckSale deckSale_;

	private long salePrice_ = 0L;

	private float deliveryPoint_ = 0f;

	private TacticsTableAccessor tacticsTable_;

	/// <summary>
	/// Set by startCall. True means sale mode, with a long gold total; false means delivery mode,
	/// with a float point total.
	/// </summary>
	private bool isSale_;

	/// <summary>
	/// Maps each posted card base to the index of the row in nameList_ that shows it; the remove
	/// callback drops entries, postCallback adds and renumbers them.
	/// </summary>
	private Dictionary<CharacterConflateBase, int> saleTacticsIndex_;

	public List<DeckSaleTacticsObj> nameList_ = null;

	/// <summary>
	/// Set once a delivery succeeds, so that the rows being cleared skip the delivery-point check;
	/// reset when the post becomes empty.
	/// </summary>
	private bool onDeliveryDeleting_ = false;

	/// <summary>
	/// Overwritten by every row in Start, so it holds the value of the last row built.
	/// </summary>
	public int resoMode_;

	private Deck2Back deckBack_ = null;

	/// <summary>
	/// The row whose amount editor is open, and its amount before editing, so that the close
	/// callback can undo the edit.
	/// </summary>
	private DeckSaleTacticsObj saleTacticsObj_ = null;

	private int preChangeAmount_ = 0;

	private GameObject saleMark;

	private GameObject deliveryMark;

	private bool markCreated;

	/// <summary>
	/// Number of cards currently in the post, including repeats of one kind.
	/// </summary>
	public int PostCount
	{
		get
		{
			return salePost_Tactics.PostCharacterList.Count;
		}
	}

	private void Awake()
	{
		saleTacticsIndex_ = new Dictionary<CharacterConflateBase, int>();
		nameList_ = new List<DeckSaleTacticsObj>();
	}

	private void Start()
	{
		salePrice_ = 0L;
		deliveryPoint_ = 0f;
		tacticsTable_ = Singleton<TacticsTableAccessor>.Instance;
		// Every change to the post's contents goes through postCallback.
		salePost_Tactics.setCallback(delegate
		{
			postCallback();
		});
		GameObject rowPrefab = SceneResources.load<GameObject>("saleTacticsName2");
		if (deckBack_ == null)
		{
			deckBack_ = Deck2Back.Instance;
		}
		for (int i = 0; i < maxCount_; i++)
		{
			GameObject rowObject = (GameObject)UnityEngine.Object.Instantiate(rowPrefab, Vector3.zero, Quaternion.identity);
			DeckSaleTacticsObj rowLogic = rowObject.GetComponent<DeckSaleTacticsObj>();
			float buttonSign = 0f;
			// Rows 0 to 3 get -1 and rows 4 to 7 get +1, so the lower half's buttons sit on the
			// opposite side. For example, with resoMode_ 0, row 5 is placed at offset (-50, -210,
			// 20) and its buttons at y = 85.
			buttonSign = ((i >= 4) ? 1 : (-1));
			resoMode_ = rowLogic.resoMode_;
			if (rowLogic.resoMode_ == 0)
			{
				rowObject.transform.position = nameRootPos_.position + new Vector3(-50f, i * -42, 20f);
				Vector3 localPosition = rowLogic.addButton_.transform.localPosition;
				localPosition.y = 85f * buttonSign;
				rowLogic.addButton_.transform.localPosition = localPosition;
				localPosition = rowLogic.subButton_.transform.localPosition;
				localPosition.y = 85f * buttonSign;
				rowLogic.subButton_.transform.localPosition = localPosition;
				localPosition = rowLogic.maxButton_.transform.localPosition;
				localPosition.y = 85f * buttonSign;
				rowLogic.maxButton_.transform.localPosition = localPosition;
				localPosition = rowLogic.minButton_.transform.localPosition;
				localPosition.y = 85f * buttonSign;
				rowLogic.minButton_.transform.localPosition = localPosition;
			}
			else
			{
				rowObject.transform.position = nameRootPos_.position + new Vector3(-70f, i * -62, 20f);
				Vector3 localPosition = rowLogic.addButton_.transform.localPosition;
				localPosition.y = 95f * buttonSign;
				rowLogic.addButton_.transform.localPosition = localPosition;
				localPosition = rowLogic.subButton_.transform.localPosition;
				localPosition.y = 95f * buttonSign;
				rowLogic.subButton_.transform.localPosition = localPosition;
				localPosition = rowLogic.maxButton_.transform.localPosition;
				localPosition.y = 95f * buttonSign;
				rowLogic.maxButton_.transform.localPosition = localPosition;
				localPosition = rowLogic.minButton_.transform.localPosition;
				localPosition.y = 95f * buttonSign;
				rowLogic.minButton_.transform.localPosition = localPosition;
			}
			// Row numbers shown start at 1, while list indices start at 0.
			rowLogic.setIndex(i + 1);
			// Frees the card in the deck scene, forgets its row and sends the card back before
			// retotalling, so the total no longer counts it.
			rowLogic.setRemoveCallback(delegate(CharacterConflateFablic fablic, bool fast)
			{
				deckScene_.ClickCardBase(fablic.ParentBase);
				saleTacticsIndex_.Remove(fablic.ParentBase);
				fablic.returnBase(fast);
				calcPrice();
			});
			// In delivery mode, after an amount change, checkDeliveryPoint is asked about the new
			// point total; its callback gets the limit and trims this row back under it.
			rowLogic.changeAmountCallback(delegate(CharacterConflateBase baseObj, int amount)
			{
				calcPrice();
				if (!isSale_)
				{
					deckSale_.checkDeliveryPoint((int)deliveryPoint_, delegate(int kokudaka)
					{
						int totalPoint = (int)deliveryPoint_ + deckSale_.NowDeriveryPoint;
						// The shortfall is divided as a float and rounded up by CeilToInt;
						// OnePrice must be non-zero. Example: total 130, limit 100, one price 20
						// gives 30/20 = 1.5, rounded up to 2, so the row drops by two cards.
						int overCount = Mathf.CeilToInt((totalPoint - kokudaka) / nameList_[saleTacticsIndex_[baseObj]].OnePrice);
						nameList_[saleTacticsIndex_[baseObj]].addAmount(-1 * overCount);
						calcPrice();
					});
				}
			});
			rowLogic.openChangeAmountCallback(delegate(DeckSaleTacticsObj saleTacticsObj)
			{
				saleTacticsObj_ = saleTacticsObj;
				preChangeAmount_ = saleTacticsObj.Amount;
				openChangeAmount(saleTacticsObj);
			});
			deckBack_.deckSale_g.setTacticsAmountCloseCallback(delegate
			{
				// Cancelling restores the amount from before the edit. For example, with 3 before
				// and 5 now, addAmount(-2) is applied.
				saleTacticsObj_.addAmount(preChangeAmount_ - saleTacticsObj_.Amount);
				closeChangeAmount(saleTacticsObj_);
				saleTacticsObj_ = null;
				preChangeAmount_ = 0;
			});
			// Confirming keeps the edited amount and only closes the editor.
			deckBack_.deckSale_g.setTacticsAmountDecisionCallback(delegate
			{
				closeChangeAmount(saleTacticsObj_);
				saleTacticsObj_ = null;
				preChangeAmount_ = 0;
			});
			nameList_.Add(rowLogic);
			// Rows start hidden and are shown only as kinds are posted.
			rowObject.SetActiveRecursively(false);
			rowObject.transform.parent = nameRootPos_;
		}
	}

	private void postCallback()
	{
		salePrice_ = 0L;
		// Only the last card in the post list is examined, so each call handles the most recent
		// change.
		int count = salePost_Tactics.PostCharacterList.Count;
		// With an empty post, every row and both labels are hidden and the cancel button is
		// disabled.
		if (count == 0)
		{
			foreach (DeckSaleTacticsObj name in nameList_)
			{
				name.gameObject.SetActiveRecursively(false);
			}
			saleText.gameObject.active = false;
			saleSumText.gameObject.active = false;
			onDeliveryDeleting_ = false;
			deckSale_.cancelButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			return;
		}
		saleText.gameObject.active = true;
		saleSumText.gameObject.active = true;
		deckSale_.cancelButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		CharacterConflateFablic characterConflateFablic = salePost_Tactics.PostCharacterList[count - 1];
		// A ninth distinct kind is refused and sent back. More cards of a kind already listed are
		// still accepted.
		if (!saleTacticsIndex_.ContainsKey(characterConflateFablic.ParentBase) && saleTacticsIndex_.Count >= maxCount_)
		{
			characterConflateFablic.returnBase(false);
			deckSale_.maxCountDialog(maxCount_);
			return;
		}
		// A card still at full scale has not been handled yet. Shrinking it to 0.95 marks it, so
		// later calls take the compaction branch instead.
		if (characterConflateFablic.transform.localScale == Vector3.one)
		{
			characterConflateFablic.transform.localScale = Vector3.one * 0.95f;
			characterConflateFablic.onScaleDown();
			if (saleTacticsIndex_.ContainsKey(characterConflateFablic.ParentBase))
			{
				int index = saleTacticsIndex_[characterConflateFablic.ParentBase];
				TacticsStatus tacticsStatus = (TacticsStatus)characterConflateFablic.ParentBase.Status;
				// The row cannot hold more cards than the stock owns. For example, with stock 3
				// and row amount 3, the extra card is returned and the warning is shown.
				if (tacticsStatus.Amount == nameList_[index].Amount)
				{
					characterConflateFablic.returnBase(false);
					isOverAmount();
					return;
				}
				nameList_[index].setText(characterConflateFablic, nameList_[index].Amount + 1, isSale_);
			}
			else
			{
				TacticsStatus tacticsStatus = (TacticsStatus)characterConflateFablic.ParentBase.Status;
				if (tacticsStatus.Amount == 0)
				{
					characterConflateFablic.returnBase(false);
					isOverAmount();
					return;
				}
				int freeRow;
				// Finds the first hidden row; rows are kept packed from index 0, so this is the
				// next free slot.
				for (freeRow = 0; nameList_[freeRow].gameObject.active; freeRow++)
				{
				}
				if (freeRow >= nameList_.Count)
				{
					characterConflateFablic.returnBase(false);
					return;
				}
				nameList_[freeRow].gameObject.SetActiveRecursively(true);
				nameList_[freeRow].closeChangeAmountButton();
				nameList_[freeRow].setText(characterConflateFablic, 1, isSale_);
				saleTacticsIndex_.Add(characterConflateFablic.ParentBase, freeRow);
			}
			calcPrice();
			if (!isSale_)
			{
				// While delivered rows are being cleared, the point check is skipped so it does
				// not alter rows that are being removed.
				if (onDeliveryDeleting_)
				{
					UnityEngine.Debug.Log("onDelivery");
					return;
				}
				// If the new card pushes delivery points past the limit, the row that just
				// received it is lowered by one.
				deckSale_.checkDeliveryPoint((int)deliveryPoint_, delegate
				{
					nameList_[saleTacticsIndex_[characterConflateFablic.ParentBase]].addAmount(-1);
				});
			}
			return;
		}
		// Compaction: entries are sorted by row, and each row i takes the contents of the i-th
		// entry. For example, entries at rows 0 and 2 move row 2's contents into row 1, the map is
		// updated, and rows 2 to 7 are hidden.
		List<IndexBase> list = new List<IndexBase>();
		foreach (KeyValuePair<CharacterConflateBase, int> saleTacticsIndex in saleTacticsIndex_)
		{
			IndexBase item = default(IndexBase);
			item.index_ = saleTacticsIndex.Value;
			item.baseObj_ = saleTacticsIndex.Key;
			list.Add(item);
		}
		list.Sort((IndexBase x, IndexBase y) => x.index_ - y.index_);
		for (int i = 0; i < nameList_.Count; i++)
		{
			if (list.Count > i)
			{
				nameList_[i].gameObject.SetActiveRecursively(true);
				nameList_[i].closeChangeAmountButton();
				int oldIndex = list[i].index_;
				if (i != oldIndex)
				{
					// Copies another row's contents in place; only rows whose index changed are
					// rewritten.
					nameList_[i].setText(nameList_[oldIndex], isSale_);
					saleTacticsIndex_[list[i].baseObj_] = i;
				}
			}
			else
			{
				nameList_[i].gameObject.SetActiveRecursively(false);
			}
			calcPrice();
		}
	}

	private void calcPrice()
	{
		// Both totals are rebuilt from every row on each call rather than updated step by step.
		salePrice_ = 0L;
		deliveryPoint_ = 0f;
		foreach (DeckSaleTacticsObj name in nameList_)
		{
			if (isSale_)
			{
				salePrice_ += name.SumLongPrice;
			}
			else
			{
				deliveryPoint_ += name.SumPrice;
			}
		}
		if (isSale_)
		{
			deckSale_.SumPriceText.Text = salePrice_.ToString();
			if (salePrice_ > 0)
			{
				deckSale_.SaleButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			}
			else
			{
				deckSale_.SaleButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			}
		}
		else
		{
			// The point total is truncated to one decimal place. For example, 12.37 becomes 123.7,
			// then 123, then 12.3.
			deliveryPoint_ = Mathf.Floor(deliveryPoint_ * 10f) / 10f;
			deckSale_.SumPriceText.Text = deliveryPoint_.ToString();
			// The sale or delivery button is enabled only when the total is above zero.
			if (deliveryPoint_ > 0f)
			{
				deckSale_.SaleButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			}
			else
			{
				deckSale_.SaleButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			}
		}
	}

	private void isOverAmount()
	{
		Hashtable dialogParams = new Hashtable();
		dialogParams.Add("DialogCode", "DECK_MSG_WARNING_MAXCOUNT_SALETACTICSCOUNT");
		// The dialog's text is then replaced directly with the message looked up from the same
		// code.
		GameObject messageWindow = ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, dialogParams, true, false, true, null);
		messageWindow.GetComponentInChildren<SpriteText>().Text = Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_WARNING_MAXCOUNT_SALETACTICSCOUNT");
	}

	private void createPostMark()
	{
		// Both marks are built once and reused on later startCall calls. They are placed at (1000,
		// 1000, 1000) until the post uses them.
		if (!markCreated)
		{
			GameObject markPrefab = SceneResources.load<GameObject>("settingBase2");
			saleMark = (GameObject)UnityEngine.Object.Instantiate(markPrefab);
			saleMark.transform.parent = base.transform;
			saleMark.transform.position = Vector3.one * 1000f;
			saleMark.GetComponent<postSettingObject>().initSale(true, new Color32(124, 135, 80, byte.MaxValue));
			deliveryMark = (GameObject)UnityEngine.Object.Instantiate(markPrefab);
			deliveryMark.transform.parent = base.transform;
			deliveryMark.transform.position = Vector3.one * 1000f;
			deliveryMark.GetComponent<postSettingObject>().initSale(false, new Color32(214, 152, 25, byte.MaxValue));
			markCreated = true;
		}
	}

	/// <summary>
	/// Prepares the panel for a new session in sale or delivery mode: it finds the DeckSale on the
	/// parent, picks the post mark for the mode, clears the row map, hides the rows and labels, and
	/// disables the sale button.
	/// </summary>
	public void startCall(bool isSale)
	{
		salePrice_ = 0L;
		deckSale_ = base.transform.parent.GetComponent<DeckSale>();
		deckSale_.SumPriceText.Text = "0";
		isSale_ = isSale;
		createPostMark();
		if (isSale)
		{
			salePost_Tactics.settingObj_ = saleMark;
		}
		else
		{
			salePost_Tactics.settingObj_ = deliveryMark;
		}
		// This null check matters only if startCall runs before Awake has created the map.
		if (saleTacticsIndex_ != null)
		{
			saleTacticsIndex_.Clear();
		}
		nameRootPos_.gameObject.SetActiveRecursively(false);
		deckSale_.SaleButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		if (isSale)
		{
			// Each mode sets its own message keys on the two labels. The labels stay hidden until
			// postCallback sees a card.
			saleText.GetComponent<SpriteTextSetFromMsgTable>().MsgName = "DECK_MSG_SALECARDPRICE";
			saleSumText.GetComponent<SpriteTextSetFromMsgTable>().MsgName = "DECK_MSG_SALECARDNUM";
		}
		else
		{
			saleText.GetComponent<SpriteTextSetFromMsgTable>().MsgName = "DECK_MSG_DELIVERYCARDPRICE";
			saleSumText.GetComponent<SpriteTextSetFromMsgTable>().MsgName = "DECK_MSG_DELIVERYCARDNUM";
		}
		saleText.gameObject.active = false;
		saleSumText.gameObject.active = false;
	}

	public void cancel()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		ServiceLocator<SoundPlayer>.Instance.sePlay("se053");
		// Walks the rows from last to first and removes each one without the fast flag.
		for (int rowIndex = nameList_.Count - 1; rowIndex > -1; rowIndex--)
		{
			nameList_[rowIndex].removeTactics(false);
		}
	}

	public void endCall()
	{
		// Loops over a copy, so the post's own list can change while cards are being returned.
		List<CharacterConflateFablic> list = new List<CharacterConflateFablic>(salePost_Tactics.PostCharacterList);
		if (list.Count > 0)
		{
			foreach (CharacterConflateFablic item in list)
			{
				item.returnBase(true);
			}
		}
		saleTacticsIndex_.Clear();
	}

	public void sale()
	{
		// The count shown is the sum of amounts in visible rows, not the number of kinds.
		int count = 0;
		foreach (DeckSaleTacticsObj name in nameList_)
		{
			if (name.gameObject.active)
			{
				count += name.Amount;
			}
		}
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		List<CharacterConflateBase> tacticsList = new List<CharacterConflateBase>();
		// The money before the sale is stored for the result message, because haveMoney changes
		// once the reply arrives.
		int prevMoney = deckSale_.haveMoney;
		ServiceLocator<WindowController>.Instance.createMessageWindowBM(string.Format(msgTable.getMessage("DECK_MSG_SALETACTICS_CONFIMATION"), count, deckSale_.haveMoney, deckSale_.haveMoney + salePrice_), true, false, true, delegate(WindowController.WindowResult result)
		{
			if (result.id == WindowController.WindowResultId.ok)
			{
				Hashtable sendTable = new Hashtable();
				// The request maps each card's status Id to its row amount, read at the moment OK
				// is pressed.
				foreach (KeyValuePair<CharacterConflateBase, int> item in saleTacticsIndex_)
				{
					sendTable.Add(item.Key.Status.Id, nameList_[item.Value].Amount);
					tacticsList.Add(item.Key);
				}
				deckSale_.SaleButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
				{
					WebApiClient webApiClient = (WebApiClient)sender;
					webApiClient.sellTactics(sendTable, delegate(object reply)
					{
						if (reply != null)
						{
							HashAccessor hashAccessor = new HashAccessor((Hashtable)reply);
							int sellPrice = hashAccessor.getInt("sellPrice");
							Hashtable soldTactics = hashAccessor.getHash("tactics");
							// Rows are cleared first, and each kind's stock is then lowered by the
							// sold count from the reply. For example, stock 10 with 3 sold is
							// refreshed to 7.
							for (int rowIndex = nameList_.Count - 1; rowIndex > -1; rowIndex--)
							{
								nameList_[rowIndex].removeTactics(true);
							}
							HashAccessor soldTacticsAccessor = new HashAccessor(soldTactics);
							foreach (CharacterConflateBase tacticsBase in tacticsList)
							{
								// A kind missing from the reply is skipped; the other kinds and
								// the later refresh, gold and result steps still run.
								if (!soldTactics.ContainsKey(tacticsBase.Status.Id))
								{
									continue;
								}
								int soldAmount = soldTacticsAccessor.getInt(tacticsBase.Status.Id);
								// A copy of the status is changed and passed to refresh, rather
								// than editing the card's current status in place.
								TacticsStatus tacticsStatus = new TacticsStatus((TacticsStatus)tacticsBase.Status);
								tacticsStatus.Amount -= soldAmount;
								tacticsBase.refresh(tacticsStatus);
							}
							deckScene_.cards_.renewView();
							if (deckBack_ != null)
							{
								deckBack_.SetMode(Deck2Back.DECK_MODE.DECK_MODE_TACTICS_SALE_STOCK);
							}
							// Totals are recomputed after the rows are cleared, and the gold from
							// the reply is then added to the user's resources.
							calcPrice();
							Singleton<UserStatus>.Instance.addResourceValue(UserStatus.resourcesGoldKeyName_g, sellPrice);
							deckSale_.changeHaveMoney();
							ServiceLocator<WindowController>.Instance.createMessageWindowCM(string.Format(msgTable.getMessage("DECK_MSG_SALETACTICS_RESULT"), count, prevMoney, deckSale_.haveMoney), true, false, true, null);
						}
					});
				});
			}
		});
	}

	/// <summary>
	/// Delivery follows the same confirm-then-request flow as sale. It sends item ids instead of
	/// status Ids and takes the new stock from local counts rather than from the reply.
	/// </summary>
	public void delivery()
	{
		int count = 0;
		foreach (DeckSaleTacticsObj name in nameList_)
		{
			if (name.gameObject.active)
			{
				count += name.Amount;
			}
		}
		MessageTableAccessor localTable = Singleton<MessageTableAccessor>.Instance;
		List<CharacterConflateBase> tacticsList = new List<CharacterConflateBase>();
		int haveMoney = deckSale_.haveMoney;
		ServiceLocator<WindowController>.Instance.createMessageWindowBM(string.Format(localTable.getMessage("DECK_MSG_DELIVERYTACTICS_CONFIMATION"), count), true, false, true, delegate(WindowController.WindowResult result)
		{
			if (result.id == WindowController.WindowResultId.ok)
			{
				deckSale_.SaleButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				Hashtable amountByItemId = new Hashtable();
				foreach (KeyValuePair<CharacterConflateBase, int> item in saleTacticsIndex_)
				{
					// Each tactics status Id is converted to its item id for the request.
					amountByItemId.Add(Singleton<ItemsTableAccessor>.Instance.getTactics2ItemId(item.Key.Status.Id), nameList_[item.Value].Amount);
					tacticsList.Add(item.Key);
				}
				DedicateOfMaterials dedicateOfMaterials = new GameObject().AddComponent<DedicateOfMaterials>();
				dedicateOfMaterials.dedicateTactics(amountByItemId, delegate(bool isSucceed, Hashtable reply)
				{
					UnityEngine.Debug.Log("dedicate is " + isSucceed);
					if (reply != null && isSucceed)
					{
						// Each kind's delivered amount is saved before the rows are removed,
						// because the stock update below needs these numbers.
						Dictionary<CharacterConflateBase, int> deliveredAmounts = new Dictionary<CharacterConflateBase, int>();
						onDeliveryDeleting_ = true;
						UnityEngine.Debug.Log("onDeliveryDeliting true");
						foreach (CharacterConflateBase tacticsBase in tacticsList)
						{
							int amount = nameList_[saleTacticsIndex_[tacticsBase]].Amount;
							deliveredAmounts.Add(tacticsBase, amount);
						}
						for (int rowIndex = nameList_.Count - 1; rowIndex > -1; rowIndex--)
						{
							nameList_[rowIndex].removeTactics(true);
						}
						foreach (KeyValuePair<CharacterConflateBase, int> deliveredEntry in deliveredAmounts)
						{
							TacticsStatus tacticsStatus = new TacticsStatus((TacticsStatus)deliveredEntry.Key.Status);
							tacticsStatus.Amount -= deliveredEntry.Value;
							deliveredEntry.Key.refresh(tacticsStatus);
						}
						deckScene_.cards_.renewView();
						if (deckBack_ != null)
						{
							deckBack_.SetMode(Deck2Back.DECK_MODE.DECK_MODE_TACTICS_DELIVERY_STOCK);
						}
						HashAccessor hashAccessor = new HashAccessor(reply);
						Hashtable myRankHash = hashAccessor.getHash("myRank");
						Hashtable dedicationHash = hashAccessor.getHash("dedication");
						// Reply numbers are unboxed as double before being converted to int for
						// the rank display.
						deckSale_.setDeliveryRank((int)(double)myRankHash["rank"], (int)(double)dedicationHash["point"], (int)(double)dedicationHash["limit"]);
					}
				});
			}
		});
	}

	/// <summary>
	/// Puts up the amount mask and sets the row's local z to 15, while closeChangeAmount restores
	/// 20. The row's return and open buttons stay disabled until the editor closes.
	/// </summary>
	public void openChangeAmount(DeckSaleTacticsObj saleTactics)
	{
		deckBack_.deckSale_g.amountMaskOn(isSale_);
		Vector3 localPosition = saleTactics.transform.localPosition;
		localPosition.z = 15f;
		saleTactics.transform.localPosition = localPosition;
		saleTactics.returnButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		saleTactics.openChangeAmountButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		saleTactics.openChangeAmountButton();
	}

	public void closeChangeAmount(DeckSaleTacticsObj saleTactics)
	{
		deckBack_.deckSale_g.amountMaskOff();
		Vector3 localPosition = saleTactics.transform.localPosition;
		localPosition.z = 20f;
		saleTactics.transform.localPosition = localPosition;
		saleTactics.returnButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		saleTactics.openChangeAmountButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		saleTactics.closeChangeAmountButton();
	}

	/// <summary>
	/// Removes every row showing the given card, playing the sound for each one.
	/// </summary>
	public void removeTactics(CharacterConflateFablic fablic)
	{
		foreach (DeckSaleTacticsObj name in nameList_)
		{
			if (name.fablicObj_ == fablic)
			{
				ServiceLocator<SoundPlayer>.Instance.sePlay("se058");
				name.removeTactics(false);
			}
		}
	}
}
