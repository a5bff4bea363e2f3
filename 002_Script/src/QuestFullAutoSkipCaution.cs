/*
 * Shows a caution window before a full auto skip of a quest and lets the player check and top up
 * what the skip uses or fills up. setup hides the item and treasure box sub-panels and the back
 * button, fills every label from the message table, and starts an asynchronous fetch of potion
 * counts whose callback writes the mission point and key amounts. onItem and onBox open a
 * sub-panel and point the shared back button at the matching close method. Purchases and box
 * openings cover the screen with a collider mask until their callback runs, and purchases then
 * fetch the counts again. Decide asks for confirmation and sets the result to ok only when the sub
 * window answers ok; cancel closes with cancel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestFullAutoSkipCaution : WindowBase
{
	/// <summary>
	/// Collider that visibleMask sizes to the screen in pixels while a purchase or box opening is
	/// pending; when hidden it is disabled and has zero size.
	/// </summary>
	public BoxCollider maskObj_;
	public SpriteText textCaution_;
	public SpriteText textItemRoot_;
	public SpriteText textMissionPoint_;
	public SpriteText textGoldKey_;
	public SpriteText textSilverKey_;
	public SpriteText textBronzeKey_;
	public SpriteText textTreasureBoxRoot_;
	public SpriteText textGoldTreasureBoxA_;
	public SpriteText textGoldTreasureBoxB_;
	public SpriteText textGoldTreasureBoxC_;
	public SpriteText textSilverTreasureBoxA_;
	public SpriteText textSilverTreasureBoxB_;
	public SpriteText textSilverTreasureBoxC_;
	public SpriteText textBronzeTreasureBoxA_;
	public SpriteText textBronzeTreasureBoxB_;
	public SpriteText textBronzeTreasureBoxC_;
	public SpriteText textCharacterExplain_;
	public SpriteText textCharacterAmount_;
	public SpriteText textInBoxExplain_;
	public SpriteText textInBoxAmount_;

	/// <summary>
	/// Sub-panels, made inactive in setup and switched by onItem/onCloseItem and onBox/onCloseBox.
	/// </summary>
	public GameObject itemRoot_;
	public GameObject boxRoot_;
	/// <summary>
	/// Sized in setup to 1.5 times the configured screen, then shown and hidden together with the
	/// back button in visibleMaskBg.
	/// </summary>
	public UIButton maskBg_;
	public SpriteText itemButtonText_;
	public SpriteText boxButtonText_;

	/// <summary>
	/// Built at runtime in setup rather than assigned in the inspector; onItem and onBox change
	/// which method it invokes.
	/// </summary>
	GameObject backButtonLayout_;
	public SpriteText textDecideButton_;
	public SpriteText textCancelButton_;

	/// <summary>
	/// Enqueues a reliable RPC, so the labels change only when the response arrives, not when this
	/// method returns. The one captured potionAmount is reused for all four reads, so it is reset
	/// to 0 before each one; an id missing from the response therefore shows 0 instead of the
	/// previous item's count.
	/// </summary>
	void updatePotionText()
	{
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		int potionAmount = 0;
		ServiceLocator<RpcQueue>.Instance.reliable(
			delegate(object sender)
			{
				WebApiClient webapi = sender as WebApiClient;
				webapi.getPotions(
					delegate(object result)
					{
						// Expects the response to be a Hashtable whose "potions" entry is a
						// Hashtable keyed by potion id.
						Hashtable resp = (Hashtable)(result);
						Hashtable potions = (Hashtable)resp["potions"];

						//クエストポイント
						if(potions.ContainsKey("potion0000102"))
						{
							Hashtable potion_data = (Hashtable)potions["potion0000102"];
							// The amount comes as a boxed double, so it is unboxed to double
							// before the cast to int, e.g. 3.0 becomes 3; a direct int cast on the
							// boxed value would throw InvalidCastException.
							potionAmount = (int)(double)potion_data["amount"];
						}
						// The message is a format string with the count as its only argument.
						textMissionPoint_.Text = string.Format(
							msgTable.getMessage("QUEST_MSG_FULLSKIP_MISSION_POINT")
							,potionAmount
							);
						
						//宝箱の鍵
						potionAmount = 0;
						// The three key counts go to the gold, silver and bronze labels, read from
						// ids ending 803, 802 and 801 in that order.
						if(potions.ContainsKey("potion0000803"))
						{
							Hashtable potion_data = (Hashtable)potions["potion0000803"];
							potionAmount = (int)(double)potion_data["amount"];
						}
						textGoldKey_.Text = string.Format(
							msgTable.getMessage("QUEST_MSG_FULLSKIP_GOLD_KEY")
							,potionAmount
							);
						
						potionAmount = 0;
						if(potions.ContainsKey("potion0000802"))
						{
							Hashtable potion_data = (Hashtable)potions["potion0000802"];
							potionAmount = (int)(double)potion_data["amount"];
						}
						textSilverKey_.Text = string.Format(
							msgTable.getMessage("QUEST_MSG_FULLSKIP_SILVER_KEY")
							,potionAmount
							);

						potionAmount = 0;
						if(potions.ContainsKey("potion0000801"))
						{
							Hashtable potion_data = (Hashtable)potions["potion0000801"];
							potionAmount = (int)(double)potion_data["amount"];
						}
						textBronzeKey_.Text = string.Format(
							msgTable.getMessage("QUEST_MSG_FULLSKIP_BRONZE_KEY")
							,potionAmount
							);

						//クリア
						potionAmount = 0;
					});
			});
	}

	//---------------------------------------------
	// インターフェース
	//---------------------------------------------
	public override bool setup(WindowController.WindowParameter parameter)
	{
		// 戻るボタン生成
		backButtonLayout_ = GlobalButton.CreateBackButton(transform,this,string.Empty);
		GlobalButton.LayoutRightBottom(backButtonLayout_);
		// The back button is anchored to the bottom right, then offset by (4,-3,-10) on the Low
		// layout and by (7,-7,-10) on all others.
		if(Configs.LayoutType.Low == ServiceLocator<Configs>.Instance.Layout)
		{
			GlobalButton.SetPos(backButtonLayout_,new Vector3(4.0f,-3.0f,-10.0f));
		}
		else
		{
			GlobalButton.SetPos(backButtonLayout_,new Vector3(7.0f,-7.0f,-10.0f));
		}

		//	黒帯のマスクサイズだけ上から設定しておく
		maskBg_.SetSize(ServiceLocator<Configs>.Instance.ScreenWidth * 1.5f, ServiceLocator<Configs>.Instance.ScreenHeight * 1.5f);

		//最初はキャプションを表示しない
		textCaution_.renderer.enabled = false;

		//bgFrame
		Transform bgFrameTransform = transform.FindChild("bgFrame");
		// bgFrame is optional; when that child is missing, it is left unsized and setup carries
		// on.
		if(bgFrameTransform)
		{
			PackedSprite bgFrame = bgFrameTransform.GetComponent<PackedSprite>();
			bgFrame.SetSize(ServiceLocator<Configs>.Instance.ScreenWidth * 1.1f, ServiceLocator<Configs>.Instance.ScreenHeight * 1.1f);
		}

		//itemRoot_
		itemRoot_.SetActiveRecursively(false);

		//boxRoot_
		boxRoot_.SetActiveRecursively(false);

		//マスク
		visibleMaskBg(false);

		//---------------------------------------------
		//文章設定
		//---------------------------------------------
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		// The caution is filled here but stays hidden until onItem shows it.
		textCaution_.Text = msgTable.getMessage("SP_MSG_QUEST_FULLSKIP_CAUTION");
		textItemRoot_.Text = msgTable.getMessage("QUEST_MSG_FULLSKIP_ITEM_AMOUNT_ROOT");
		// Returns before the counts arrive, so the four amount labels keep their earlier text
		// until the callback runs.
		updatePotionText();

		//宝箱開封系
		textTreasureBoxRoot_.Text = msgTable.getMessage("QUEST_MSG_FULLSKIP_TREASUREBOX_ROOT");
		textGoldTreasureBoxA_.Text = msgTable.getMessage("QUEST_MSG_FULLSKIP_TREASUREBOX_GOLD_A");
		textGoldTreasureBoxB_.Text = msgTable.getMessage("QUEST_MSG_FULLSKIP_TREASUREBOX_GOLD_B");
		textGoldTreasureBoxC_.Text = msgTable.getMessage("QUEST_MSG_FULLSKIP_TREASUREBOX_GOLD_C");
		textSilverTreasureBoxA_.Text = msgTable.getMessage("QUEST_MSG_FULLSKIP_TREASUREBOX_SILVER_A");
		textSilverTreasureBoxB_.Text = msgTable.getMessage("QUEST_MSG_FULLSKIP_TREASUREBOX_SILVER_B");
		textSilverTreasureBoxC_.Text = msgTable.getMessage("QUEST_MSG_FULLSKIP_TREASUREBOX_SILVER_C");
		textBronzeTreasureBoxA_.Text = msgTable.getMessage("QUEST_MSG_FULLSKIP_TREASUREBOX_BRONZE_A");
		textBronzeTreasureBoxB_.Text = msgTable.getMessage("QUEST_MSG_FULLSKIP_TREASUREBOX_BRONZE_B");
		textBronzeTreasureBoxC_.Text = msgTable.getMessage("QUEST_MSG_FULLSKIP_TREASUREBOX_BRONZE_C");

		//空き
		UserStatus userStatus = Singleton<UserStatus>.Instance;
		textInBoxExplain_.Text = msgTable.getMessage("QUEST_MSG_FULLSKIP_INBOX");
		// Two-argument format: current inbox parcel count, then inbox limit, e.g. 40 and 100. The
		// same format key serves the character count below.
		textInBoxAmount_.Text = string.Format(
			msgTable.getMessage("QUEST_MSG_FULLSKIP_AMOUNT_FORMAT")
			,userStatus.SocialInfo.InboxParcelCount
			,Singleton<DefinesTableAccessor>.Instance.getInboxLimit());
		textCharacterExplain_.Text = msgTable.getMessage("QUEST_MSG_FULLSKIP_CHARACTER_AMOUNT");
		textCharacterAmount_.Text = string.Format(
			msgTable.getMessage("QUEST_MSG_FULLSKIP_AMOUNT_FORMAT")
			,userStatus.NowCharacterCount
			,userStatus.MaxCharacterCount);

		textDecideButton_.Text = msgTable.getMessage("SP_MSG_QUEST_FULLSKIP_BUTTON");
		// The sub-panel buttons reuse the captions of the panels they open.
		itemButtonText_.Text = msgTable.getMessage("QUEST_MSG_FULLSKIP_ITEM_AMOUNT_ROOT");
		boxButtonText_.Text = msgTable.getMessage("QUEST_MSG_FULLSKIP_TREASUREBOX_ROOT");
		textCancelButton_.Text = msgTable.getMessage("QUEST_MSG_FULLSKIP_CANCEL_BUTTON");

		// Always reports success; none of the steps above is checked.
		return true;
	}

	/// <summary>
	/// Used as a modal guard around purchases and box openings: shown before the call, hidden in
	/// its callback.
	/// </summary>
	void visibleMask(bool visible)
	{
		if(visible)
		{
			maskObj_.enabled = true;
			maskObj_.size = new Vector3(Screen.width, Screen.height, 1.0f);
		}
		else
		{
			maskObj_.enabled = false;
			maskObj_.size = Vector3.zero;
		}
	}

	void onClose()
	{
		// Starts the coroutine named close by string, with 0.0f as its argument.
		StartCoroutine("close", 0.0f);
	}

	public void onPushCancel()
	{
		// The result is set before closing so it is already in place when close runs.
		result_.id = WindowController.WindowResultId.cancel;
		onClose();
	}

	/// <summary>
	/// Any sub window answer other than ok leaves this window open with result_ unchanged.
	/// </summary>
	public void onPushDecide()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;

		// The Low layout uses the AM message window; other layouts use the AL one and also set the
		// message text to size 24.
		if(Configs.LayoutType.Low == ServiceLocator<Configs>.Instance.Layout)
		{
			GameObject message_window = ServiceLocator<WindowController>.Instance.createMessageWindowAM(
			//サブウィンドウをだす
			string.Format(msgTable.getMessage("QUEST_MSG_FULLSKIP_DECIDE_BUTTON"))
			,true
			,false
			,false
			,delegate(WindowController.WindowResult result)
			{
				if(result.id == WindowController.WindowResultId.ok)
				{
					result_.id = WindowController.WindowResultId.ok;
					onClose();
				}
			}
			);
			// Both branches find the sub window's child named "message" and align its text to the
			// left.
			SpriteText subwindowMessage = message_window.transform.FindChild("message").GetComponent<SpriteText>();
			subwindowMessage.SetAlignment(SpriteText.Alignment_Type.Left);
		}
		else
		{
			GameObject message_window = ServiceLocator<WindowController>.Instance.createMessageWindowAL(
			//サブウィンドウをだす
			string.Format(msgTable.getMessage("QUEST_MSG_FULLSKIP_DECIDE_BUTTON"))
			,true
			,false
			,false
			,delegate(WindowController.WindowResult result)
			{
				if(result.id == WindowController.WindowResultId.ok)
				{
					result_.id = WindowController.WindowResultId.ok;
					onClose();
				}
			}
			);
			SpriteText subwindowMessage = message_window.transform.FindChild("message").GetComponent<SpriteText>();
			subwindowMessage.SetAlignment(SpriteText.Alignment_Type.Left);
			subwindowMessage.SetCharacterSize(24.0f);
		}
	}

	//---------------------------------------------
	// 宝箱開封
	//---------------------------------------------
	void treasureBoxCommon(string rewardId)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		visibleMask(true);

		HTMLTreasure.callHTML(
			rewardId,
			delegate(bool isError)
			{
				visibleMask(false);
			}
		);
	}

	//---------------------------------------------
	// 宝箱
	//---------------------------------------------
	public void onPushGoldTreasureBoxA()
	{
		// Each of the nine box handlers passes a fixed reward id whose tier and number match its
		// name: gold, silver or bronze, with A to C as 001 to 003.
		treasureBoxCommon("reward11_gold_001");
	}
	
	public void onPushGoldTreasureBoxB()
	{
		treasureBoxCommon("reward11_gold_002");
	}

	public void onPushGoldTreasureBoxC()
	{
		treasureBoxCommon("reward11_gold_003");
	}
	
	public void onPushSilverTreasureBoxA()
	{
		treasureBoxCommon("reward11_silver_001");
	}
	
	public void onPushSilverTreasureBoxB()
	{
		treasureBoxCommon("reward11_silver_002");
	}

	public void onPushSilverTreasureBoxC()
	{
		treasureBoxCommon("reward11_silver_003");
	}

	public void onPushBronzeTreasureBoxA()
	{
		treasureBoxCommon("reward11_bronze_001");
	}
	
	public void onPushBronzeTreasureBoxB()
	{
		treasureBoxCommon("reward11_bronze_002");
	}

	public void onPushBronzeTreasureBoxC()
	{
		treasureBoxCommon("reward11_bronze_003");
	}

	//---------------------------------------------
	// ミッションポイント購入
	//---------------------------------------------
	public void onPushBuyMissionPoint()
	{
		// The mask goes up before the inventory is created so the window cannot be used while the
		// purchase is open.
		visibleMask(true);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// A new GameObject is created only to host the SimpleInventory, which gets a one-item
		// list.
		GameObject simple_inventory_ = new GameObject();
		SimpleInventory simpleInventory_ = simple_inventory_.AddComponent<SimpleInventory>();
		List<string> list_ = new List<string>();
		list_.Add("item07_0010002");
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		simpleInventory_.setup(
			msgTable.getMessage("SYSTEM_MSG_SIMPLEINVENTORY_QUEST_TITLE"),
			list_,
			delegate()
			{
				// After the purchase the counts are fetched again, so the mission point label
				// shows the new amount once that RPC returns.
				updatePotionText();
				visibleMask(false);
			}
		);
	}

	//---------------------------------------------
	// 宝箱の鍵購入
	//---------------------------------------------
	void buyTreasureBoxKeyCommon(string keyItemId)
	{
		visibleMask(true);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		GameObject simple_inventory_ = new GameObject();
		SimpleInventory simpleInventory_ = simple_inventory_.AddComponent<SimpleInventory>();
		List<string> list_ = new List<string>();
		list_.Add(keyItemId);
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		simpleInventory_.setup(
			msgTable.getMessage("SYSTEM_MSG_SIMPLEINVENTORY_KEY_TITLE"),
			list_,
			false,
			delegate()
			{
				updatePotionText();
				visibleMask(false);
			}
		);
	}

	//---------------------------------------------
	// ポテン
	//---------------------------------------------
	void onItem()
	{
		itemRoot_.SetActiveRecursively(true);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		visibleMaskBg(true);
		
		// The back button now invokes onCloseItem by name, so it closes this panel.
		GlobalButton.SetInvoke(backButtonLayout_, this, "onCloseItem");
		
		// The caution text appears only while the item panel is open.
		textCaution_.renderer.enabled = true;
	}

	void onCloseItem()
	{
		// Hides the panel, plays se078 and, through visibleMaskBg, hides the back button and mask
		// again.
		itemRoot_.SetActiveRecursively(false);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
		visibleMaskBg(false);
		
		textCaution_.renderer.enabled = false;
	}
	
	//---------------------------------------------
	// 宝箱
	//---------------------------------------------
	void onBox()
	{
		boxRoot_.SetActiveRecursively(true);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		visibleMaskBg(true);
		
		// The back button now invokes onCloseBox by name.
		GlobalButton.SetInvoke(backButtonLayout_, this, "onCloseBox");
	}

	void onCloseBox()
	{
		boxRoot_.SetActiveRecursively(false);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
		visibleMaskBg(false);
	}

	/// <summary>
	/// The back button is visible only while a sub-panel is open, because it is switched together
	/// with the mask.
	/// </summary>
	void visibleMaskBg(bool visible)
	{
		maskBg_.active = visible;
		backButtonLayout_.SetActiveRecursively(visible);
	}
	//---------------------------------------------
	// 宝箱の鍵
	//---------------------------------------------
	public void onPushBuyGoldKey()
	{
		// The key item ids end 0080003, 0080002 and 0080001 for gold, silver and bronze, the same
		// order as the key potion ids read in updatePotionText.
		buyTreasureBoxKeyCommon("item07_0080003");
	}

	public void onPushBuySilverKey()
	{
		buyTreasureBoxKeyCommon("item07_0080002");
	}

	public void onPushBuyBronzeKey()
	{
		buyTreasureBoxKeyCommon("item07_0080001");
	}
}
