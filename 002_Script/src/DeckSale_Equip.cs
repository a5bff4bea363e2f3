/*
 * Runs the equipment sale and delivery panel, where up to eight equipment cards dropped onto a
 * post are listed with their prices and a running total, then sold or delivered after a
 * confirmation window and a server call. Start builds eight hidden name rows and hooks
 * postCallback to the post. startCall must run next, because it fetches deckSale_ and sets
 * isSale_, both of which postCallback, sale and delivery read. postCallback rebuilds the rows, the
 * total and the button states on each post change. sale and delivery send the posted ids; on
 * success they return the cards, delete them from the deck list and switch the back panel's mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 装備売却画面
/// </summary>
public class DeckSale_Equip : MonoBehaviour
{
	/// <summary>
	/// 売却上限数
	/// </summary>
	const int maxCount = 8;

	// シーンリソース
	public DeckConflateCommon common_;	///< Common参照
	public DeckScene deckScene_; ///< 参照
	public CharacterConflatePost salePost_Equip; ///< 売却スピン

	/// <summary>
	/// One row per post slot, created in Start, so after Start it holds maxCount rows; row i shows
	/// the i-th posted card.
	/// </summary>
	List<DeckSaleEquipObj> equipNames_;	///< 装備名リスト

	/// <summary>
	/// Set by startCall from the parent transform and null until then; postCallback, sale and
	/// delivery all read it.
	/// </summary>
	DeckSale deckSale_; ///< 装備売却画面参照
	public Transform nameRootPos_;

	/// <summary>
	/// Set in startCall. It decides whether postCallback uses sale or delivery prices and whether
	/// the delivery limit check runs, and sale() does nothing while it is false.
	/// </summary>
	bool isSale_;		///< isSale_ == false .. 納品フェーズの時
	/// <summary>
	/// Rebuilt from zero on each postCallback; for example, two items priced 100 and 250 give 350.
	/// </summary>
	int salePrice_;		///< 合計値
	/// <summary>
	/// Each mark is made once by createPostMark and reused; startCall hands one of them to the
	/// post.
	/// </summary>
	GameObject saleMark;	///< 赤枠
	GameObject deliveryMark;	///< 赤枠

	EquipTableAccessor equipTable_;
	/// <summary>
	/// Copied from each row created in Start, so afterwards it holds the value from the last row.
	/// </summary>
	public int resoMode_ = 0;

	Deck2Back deckBack_;

	/// <summary>
	/// 売却アイテム数
	/// </summary>
	public int PostCount
	{
		// Returns zero when no post is assigned.
		get
		{
			if (null != salePost_Equip)
			{
				return salePost_Equip.PostCharacterList.Count;
			}
			else
			{
				return 0;
			}
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Awake()
	{
		equipNames_ = new List<DeckSaleEquipObj>();
	}

	/// <summary>
	/// 開始
	/// </summary>
	public void Start()
	{
		// マスタテーブル取得
		equipTable_ = Singleton<EquipTableAccessor>.Instance;

		if (null != salePost_Equip)
		{
			// Every change to the posted list reruns postCallback.
			salePost_Equip.setCallback(delegate(CharacterConflatePost changeingPost)
			{
				postCallback();
			});
		}

		GameObject resource = SceneResources.load<GameObject>("saleEquipmentName2");

		for (int i = 0; i < maxCount; i++) 
		{
			// This first position spaces rows 20 units apart, but the mode check below then
			// overwrites it.
			GameObject equipNameObj = (GameObject)Instantiate(resource,	(
										null != nameRootPos_ ? nameRootPos_.position : Vector3.zero) + 
										new Vector3(0.0f, i * -20.0f, 3.0f),
										Quaternion.identity);

			DeckSaleEquipObj saleEquipObj = equipNameObj.GetComponent<DeckSaleEquipObj>();
			resoMode_ = saleEquipObj.resoMode_;

			// Mode 0 spaces rows 42 units apart; any other mode shifts 60 to the right and spaces
			// them 62 apart, so row 3 in mode 1 sits at (60, -186, 3) from the root.
			if (saleEquipObj.resoMode_ == 0)
			{
				equipNameObj.transform.position = nameRootPos_.position + new Vector3(0.0f, i * -42.0f, 3.0f);
			}
			else
			{
				equipNameObj.transform.position = nameRootPos_.position + new Vector3(60.0f, i * -62.0f, 3.0f);
			}

			if (null != saleEquipObj)
			{
				// A row's return button sends its card back to its base, then lets the deck scene
				// handle it as a clicked card.
				saleEquipObj.setReturnButtonCallback(delegate(CharacterConflateFablic fablic)
				{
					fablic.returnBase(false);

					if (null != deckScene_)
					{
						deckScene_.ClickCardFablic(fablic);
					}
				});
			}

			// Added even when the component is missing, which keeps indices aligned with post
			// positions; postCallback null-checks each entry.
			equipNames_.Add(saleEquipObj);
			// Rows start hidden and are shown only when postCallback fills them.
			Compatibility.setActive(equipNameObj, false);
			if ( null != nameRootPos_)
			{
				equipNameObj.transform.parent = nameRootPos_;
			}
		}

		if (deckBack_ == null)
		{
			deckBack_ = Deck2Back.Instance;
		}
	}

	/// <summary>
	/// 売却スピンポスト時　の　コールバック処理
	/// </summary>
	void postCallback()
	{
		if (null != salePost_Equip)
		{
			int postCount = salePost_Equip.PostCharacterList.Count;
			// With nine cards posted, the ninth (index 8) is sent back and the dialog opens; the
			// rows and total stay as they were.
			if (postCount > maxCount) 
			{ 
				// 最大数制限時
				salePost_Equip.PostCharacterList[maxCount].returnBase(false);

				deckSale_.maxCountDialog(maxCount);

			}
			else
			{ 
				// 最大数制限以内
				if (null != common_)
				{
					// Tells auto-set how many slots remain; for example, 3 posted leaves 5.
					common_.AutoSetPostRestCount = maxCount - postCount;

					salePrice_ = 0;
					// Walks all maxCount rows so that rows beyond the current count are hidden
					// again after items are removed.
					for (int i = 0; i < maxCount; i++)
					{
						if (i < postCount)
						{
							// 装備位置
							EquipStatus status = salePost_Equip.PostCharacterList[i].ParentBase.Status as EquipStatus;

							int price;
							if ( isSale_ )
							{
								price = equipTable_.getSalePrice(status.BaseCardId);
							}
							else
							{
								price = equipTable_.getDeliveryPrice(status.BaseCardId);
							}
							salePrice_ += price;

							if (null != equipNames_[i])
							{
								equipNames_[i].setText(i + 1, salePost_Equip.PostCharacterList[i], price);
								Compatibility.setActive(equipNames_[i].gameObject, true);
							}
						}
						else
						{
							// 残りスポット
							if (null != equipNames_[i])
							{
								Compatibility.setActive(equipNames_[i].gameObject, false);
							}
						}
					}
				}

				if (null != deckSale_)
				{
					deckSale_.SumPriceText.Text = salePrice_.ToString();

					// When nothing is posted, both buttons are disabled and the back panel is told
					// the post is empty.
					if (postCount == 0)
					{
						// ポスト0
						deckSale_.SaleButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
						deckSale_.cancelButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);

						deckBack_.SetSalePost(false);
					}
					else
					{
						deckSale_.cancelButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);

						// Only the most recently posted card is scaled down and, in delivery mode,
						// checked against the delivery limit.
						CharacterConflateFablic lastFablic = salePost_Equip.PostCharacterList[postCount - 1];

						// A card still at full scale hasn't been handled yet, so quick repeated
						// callbacks don't shrink or check the same card twice.
						if ( lastFablic.transform.localScale == Vector3.one )
						{
							// クイック処理の可能性があるのでBool判定
							lastFablic.onScaleDown();

							// checkDeliveryPoint receives the new total, and its callback sends
							// the last card back. When it returns true, the remaining auto-set
							// count is set to zero.
							if ( !isSale_ )
							{
								// 納品の時のみ納品上限チェック
								if (deckSale_.checkDeliveryPoint(
									salePrice_,
									delegate(int kokudaka)
								{
									lastFablic.returnBase(false);
								}))
								{
									// OK
									common_.AutoSetPostRestCount = 0;
								}
							}
						}

						deckSale_.SaleButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
						deckBack_.SetSalePost(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// 売却マーク・納品マークの生成
	/// </summary>
	void createPostMark()
	{
		// リソースの取得
		GameObject settingBase = SceneResources.load<GameObject>("settingBase2");

		// 売却マーク生成
		if (null == saleMark)
		{
			saleMark = (GameObject)Instantiate(settingBase);
			saleMark.transform.parent = transform;
			// Parked at 1000 on every axis.
			saleMark.transform.position = Vector3.one * 1000.0f;
			// The first argument selects the sale variant here and the delivery variant below, and
			// each mark gets its own tint.
			saleMark.GetComponent<postSettingObject>().initSale(true, new Color32(124, 135, 80, 255));

		}

		// 納品マーク生成
		if (null == deliveryMark)
		{
			deliveryMark = (GameObject)Instantiate(settingBase);
			deliveryMark.transform.parent = transform;
			deliveryMark.transform.position = Vector3.one * 1000.0f;
			deliveryMark.GetComponent<postSettingObject>().initSale(false, new Color32(214, 152, 25, 255));

		}
	}

	/// <summary>
	/// スピン変更時の呼び出し
	/// </summary>
	public void startCall(bool isSale)
	{
		if (null != common_)
		{
			Compatibility.setActive(common_.autoSetButton.gameObject, true);
			// A mode switch resets the remaining auto-set slots to the full eight.
			common_.AutoSetPostRestCount = maxCount;
			common_.setAutoSetButtonPopup("DECK_MSG_AUTO_DROP_SALE_EQUIP_DESC");
		}
		
		// Must run before anything uses deckSale_, and expects a DeckSale on the parent.
		deckSale_ = transform.parent.GetComponent<DeckSale>();

		// 合計表示の初期化
		deckSale_.SumPriceText.Text = "0";

		isSale_ = isSale;
		salePrice_ = 0;

		// マーク生成
		createPostMark();

		// リソースの共通化
		if (isSale)
		{
			// The post shows whichever mark matches the mode.
			if ( null != salePost_Equip )
			{
				salePost_Equip.settingObj_ = saleMark;
			}
		}
		else
		{
			if (null != salePost_Equip)
			{
				salePost_Equip.settingObj_ = deliveryMark;
			}
		}

		if (null != nameRootPos_)
		{
			// Hides the row root together with every row parented under it.
			Compatibility.setActive(nameRootPos_.gameObject, false);
		}

		// Selling stays disabled until postCallback sees at least one item.
		deckSale_.SaleButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);

	}

	/// <summary>
	/// 終了
	/// </summary>
	public void endCall()
	{
		// 自動セットボタンを隠す
		if (null != common_)
		{
			Compatibility.setActive(common_.autoSetButton.gameObject, false);
		}
		
		// 装備を戻す
		if (null != salePost_Equip)
		{
			// Loops over a copy so the loop isn't tied to the post's live list while cards are
			// being returned.
			List<CharacterConflateFablic> equipList = 
				new List<CharacterConflateFablic>(salePost_Equip.PostCharacterList);

			if (equipList.Count > 0)
			{
				foreach (CharacterConflateFablic fablic in equipList)
				{
					if (null != fablic)
					{
						// Passes true here, whereas cancel passes false; each card is shown again
						// and its rarity and disabled views are refreshed.
						fablic.returnBase(true);

						// 表示
						Compatibility.setActive(fablic.gameObject, true);
						fablic.updateSkillRarityView();
						fablic.setEquipDisabledView(null);
					}
				}
			}
		}
	}

	/// <summary>
	/// キャンセルボタン押下時
	/// </summary>
	public void cancel()
	{
		// Plays two sound effects, returns every posted card, then reports the last one to the
		// deck scene as dropped.
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		ServiceLocator<SoundPlayer>.Instance.sePlay("se053");

		List<CharacterConflateFablic> equipList = 
			new List<CharacterConflateFablic>(salePost_Equip.PostCharacterList);

		if (equipList.Count > 0)
		{
			foreach (CharacterConflateFablic fablic in equipList)
			{
				fablic.returnBase(false);
			}

			// Only the last card is passed, and only once, after all cards are returned.
			deckScene_.CardDragDroped(equipList[equipList.Count - 1]);
		}
	}

	/// <summary>
	/// 売却ボタン押下時　売却確認開始
	/// </summary>
	public void sale()
	{
		// Selling runs only in sale mode; delivery mode goes through delivery().
		if (!isSale_)
		{
			return;
		}

		int equipCount = null == salePost_Equip ? 0 : salePost_Equip.PostCharacterList.Count;

		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;

		if (null != deckSale_)
		{
			// 売却確認ウィンドウ
			int prevMoey = deckSale_.haveMoney;
			// prevMoey is captured first so the result window can show money before and after.
			// This window shows the count, the current money and money plus salePrice_, for
			// example 1000 + 350 = 1350.
			ServiceLocator<WindowController>.Instance.createMessageWindowBM(
				string.Format(msgTable.getMessage("DECK_MSG_SALE_EQUIP_CONFIMATION"), equipCount, 
				deckSale_.haveMoney, deckSale_.haveMoney + salePrice_),
				true, false, true,delegate(WindowController.WindowResult result)
			{
				if (result.id == WindowController.WindowResultId.ok)
				{
					deckSale_.SaleButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
					
					List<CharacterConflateFablic> fablicList = 
						new List<CharacterConflateFablic>(salePost_Equip.PostCharacterList);

					ArrayList equipIdArray = new ArrayList();
					foreach (CharacterConflateFablic fablic in fablicList)
					{
						// Status ids are strings and are parsed to ints here; the ids in the reply
						// are compared against these.
						equipIdArray.Add(int.Parse(fablic.ParentBase.Status.Id));
					}

					// ロック解除防止
					CharacterConflatePreview_Equip preview = transform.parent.parent.parent.FindChild("preview").FindChild("Equipment").GetComponent<CharacterConflatePreview_Equip>();
					// The preview's protect and release buttons, found three parents up, are
					// disabled while the request runs.
					preview.protect.SetControlState(UIButton.CONTROL_STATE.DISABLED);
					preview.protectRelease.SetControlState(UIButton.CONTROL_STATE.DISABLED);

					// Queued through RpcQueue's reliable call; the sender it passes is cast to
					// WebApiClient.
					ServiceLocator<RpcQueue>.Instance.reliable(
						delegate(object sender)
						{
							WebApiClient api = (WebApiClient)sender;

							api.sellEquips(
								equipIdArray,
								delegate(object reply)
							{
								HashAccessor hash = new HashAccessor((Hashtable)reply);

								// お金を増加
								UserStatus us = Singleton<UserStatus>.Instance;
								// Gold increases by the server's sellPrice, not by the locally
								// summed salePrice_.
								us.addResourceValue(UserStatus.resourcesGoldKeyName_g, hash.getInt("sellPrice"));

								deckSale_.changeHaveMoney();

								// 装備破棄されたものを除く
								Hashtable deleteEquipId = hash.getHash("equipIds");

								// Each id the server lists as deleted arrives as a double and is
								// removed from the sent list. If a listed id isn't found, or any
								// sent id remains, the callback returns before the cards are
								// removed or the result is shown.
								foreach (DictionaryEntry di in deleteEquipId)
								{
									if (!equipIdArray.Contains((int)(double)di.Value))
									{
										return;
									}

									equipIdArray.Remove((int)(double)di.Value);
								}

								if (equipIdArray.Count > 0)
								{
									return;
								}

								List<CharacterConflateBase> fablicBaseList = new List<CharacterConflateBase>();
								// Each card returns to its base before its base object is
								// collected for deletion.
								foreach (CharacterConflateFablic fablic in fablicList)
								{
									fablic.returnBase(true);

									fablicBaseList.Add(fablic.ParentBase);
								}

								// The equipment count drops by the number of sold cards.
								Singleton<UserStatus>.Instance.addEquipCount(-1 * fablicBaseList.Count);
								
								if (null != deckScene_)
								{
									deckScene_.cards_.equips_.deleteCards(
										fablicBaseList, true);
									deckScene_.cards_.renewView();
								}

								if (deckBack_ != null)
								{
									// After a sale the back panel switches to the sale-stock mode.
									deckBack_.SetMode(Deck2Back.DECK_MODE.DECK_MODE_EQUIP_SALE_STOCK);
								}

								// 完了ウィンドウ
								ServiceLocator<WindowController>.Instance.createMessageWindowCM(
									string.Format(msgTable.getMessage("DECK_MSG_SALE_EQUIP_RESULT"), equipCount, 
									prevMoey, deckSale_.haveMoney),
									true, false, true, null);
							});
						});
				}
			});
		}
	}

	/// <summary>
	/// 納品ボタン押下時　納品確認開始
	/// </summary>
	public void delivery()
	{
		int equipCount = null == salePost_Equip ? 0 : salePost_Equip.PostCharacterList.Count;

		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;

		if (null != deckSale_)
		{
			// 納品確認ウィンドウ
			ServiceLocator<WindowController>.Instance.createMessageWindowBM(
				string.Format(msgTable.getMessage("DECK_MSG_DELIVERYEQUIP_CONFIMATION"), equipCount),
				true, false, true,
			delegate(WindowController.WindowResult result)
			{
				if (result.id == WindowController.WindowResultId.ok)
				{
					deckSale_.SaleButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);

					// Unlike sale, delivery sends the status ids without parsing them.
					ArrayList equipIdArray = new ArrayList();
					foreach (CharacterConflateFablic fablic in salePost_Equip.PostCharacterList)
					{
						EquipStatus status = fablic.ParentBase.Status as EquipStatus;
						equipIdArray.Add(status.Id);
					}

					// ロック解除防止
					CharacterConflatePreview_Equip preview = transform.parent.parent.parent.FindChild("preview").FindChild("Equipment").GetComponent<CharacterConflatePreview_Equip>();
					preview.protect.SetControlState(UIButton.CONTROL_STATE.DISABLED);
					preview.protectRelease.SetControlState(UIButton.CONTROL_STATE.DISABLED);

					// A new GameObject is created to host the request component.
					DedicateOfMaterials deliveryEquipment = new GameObject().AddComponent<DedicateOfMaterials>();

					deliveryEquipment.dedicateEquip(equipIdArray,
					delegate(bool isSucceed, Hashtable reply)
					{
						Debug.Log("dedicate is " + isSucceed);
						// A null reply ends the callback, and a false isSucceed also leaves
						// everything unchanged.
						if (reply == null)
						{
							return;
						}

						if (isSucceed)
						{
							List<CharacterConflateFablic> fablicList = 
								new List<CharacterConflateFablic>(salePost_Equip.PostCharacterList);

							List<CharacterConflateBase> fablicBaseList = new List<CharacterConflateBase>();
							foreach (CharacterConflateFablic fablic in fablicList)
							{
								fablic.returnBase(true);

								fablicBaseList.Add(fablic.ParentBase);
							}

							Singleton<UserStatus>.Instance.addEquipCount(-1 * fablicBaseList.Count);
								
							if (null != deckScene_)
							{
								deckScene_.cards_.equips_.deleteCards(
									fablicBaseList, true);
								deckScene_.cards_.renewView();
							}

							if (deckBack_ != null)
							{
								deckBack_.SetMode(Deck2Back.DECK_MODE.DECK_MODE_EQUIP_DELIVERY_STOCK);
							}

							// The rank, point and limit arrive as doubles and are cast to int for
							// display.
							HashAccessor hash = new HashAccessor(reply);
							Hashtable myRank = hash.getHash("myRank");
							Hashtable dedication = hash.getHash("dedication");

							deckSale_.setDeliveryRank((int)((double)myRank["rank"]),
								(int)((double)dedication["point"]),
								(int)((double)dedication["limit"]));
						}
					}
					); //納品functionの呼び出し
				}
			});
		}
	}
}
