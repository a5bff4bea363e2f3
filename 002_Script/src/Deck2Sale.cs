/*
 * Drives the sale screen of the deck scene. It switches the deck mode into and out of sale, and it
 * moves dropped cards onto or off the character, tactics and equipment sale posts. The back
 * panel's decision button is kept enabled only while the active post holds cards. Each OpenSale
 * method brings the offsetCC_ group on screen, shows the mask and shifts several DeckSale parts by
 * resolution-dependent offsets, saving their old positions in shared fields; the matching
 * CloseSale method restores from those fields. The amount dialog's two buttons forward to
 * callbacks that are set from outside.
 */
using UnityEngine;

public class Deck2Sale : MonoBehaviour {
	/// <summary>
	/// Distance along x used to slide offset groups off screen and back. Start subtracts it once,
	/// each sale Open adds it and each sale Close subtracts it again, so the adds and subtracts
	/// must stay balanced for the group to end up on screen.
	/// </summary>
	private const float ScreenOut_ = 4096.0f;

	// 共通オブジェクトの
	public DeckScene deckScene_;
	public DeckMode deckMode_;
	public DeckSale deckSale_;
	public Deck2BackButton deckBackButton_;
	
	/// <summary>
	/// Moved off screen in Start and not moved back anywhere in this class.
	/// </summary>
	public GameObject offsetCB_;
	/// <summary>
	/// Moved on screen by the OpenSale methods and off again by the matching CloseSale methods.
	/// </summary>
	public GameObject offsetCC_;

	public UIButton toDeliveryButton_;
	public UIButton toSaleButton_;

	/// <summary>
	/// Shown by the OpenSale methods behind the enlarged sale panel; maskObj2_ is shown by
	/// amountMaskOn instead.
	/// </summary>
	public UIButton maskObj_;
	public UIButton maskObj2_;

	public UIButton closeChangeAmountButton_;
	public UIButton decisionAmountButton_;
	public delegate void CloseChangeAmountButtonCallback();
	public delegate void DecisionAmountButtonCallback();

	/// <summary>
	/// Both stay null until the setTacticsAmount setters run; until then a press on either amount
	/// button does nothing.
	/// </summary>
	private CloseChangeAmountButtonCallback closeChangeAmountButtonCallback_ = null;
	private DecisionAmountButtonCallback decisionAmountButtonCallback_ = null;

	/// <summary>
	/// Positions saved by an OpenSale method and written back by its Close. All three sale kinds
	/// share these fields, so a second Open before the Close overwrites the saved values;
	/// saleTextPos_ and saleSumTextPos_ are used only by the tactics layout.
	/// </summary>
	private Vector3 deckSalePos_;
	private Vector3 saleObjPos_;
	private Vector3 deliveryObjPos_;
	private Vector3 nameRootPos_;
	private Vector3 saleTextPos_;
	private Vector3 saleSumTextPos_;
	private Vector3 cancelButtonPos_;

	/// <summary>
	/// Taken from the singleton in Start; amountMaskOn reads its close button, so Start must have
	/// run first.
	/// </summary>
	private Deck2Back deckBack_;

	/// <summary>
	/// Hides both offset groups by shifting them left by ScreenOut_, caches the Deck2Back
	/// singleton, and sizes both masks to twice the screen width and height before leaving them
	/// inactive.
	/// </summary>
	void Start () {
		Vector3 pos = offsetCB_.transform.localPosition;
		pos.x -= ScreenOut_;
		offsetCB_.transform.localPosition = pos;
		
		pos = offsetCC_.transform.localPosition;
		pos.x -= ScreenOut_;
		offsetCC_.transform.localPosition = pos;

		// Saved positions hold zero until an Open stores real ones.
		deckSalePos_ = new Vector3();
		saleObjPos_ = new Vector3();
		deliveryObjPos_ = new Vector3();
		nameRootPos_ = new Vector3();
		saleTextPos_ = new Vector3();
		saleSumTextPos_ = new Vector3();
		cancelButtonPos_ = new Vector3();

		deckBack_ = Deck2Back.Instance;
		
		maskObj_.Setup(Screen.width * 2, Screen.height * 2);
		maskObj_.gameObject.active = false;

		maskObj2_.Setup(Screen.width * 2, Screen.height * 2);
		maskObj2_.gameObject.active = false;
	}

	void Update () {
	}

	/******************
	* 共通メソッド
	*/
	public void SetAmountChangeCallback()
	{
		// The lambdas read the callback fields when a press happens, not when this method runs, so
		// the setters may be called before or after it.
		closeChangeAmountButton_.SetValueChangedDelegate((obj) => 
			{
				if (closeChangeAmountButtonCallback_ != null)
				{
					closeChangeAmountButtonCallback_();
				}
			});

		decisionAmountButton_.SetValueChangedDelegate((obj) => 
			{
				if (decisionAmountButtonCallback_ != null)
				{
					decisionAmountButtonCallback_();
				}
			});
	}

	/// <summary>
	/// Switches the deck mode to sale and makes sure both masks start hidden.
	/// </summary>
	public void Open()
	{
		deckMode_.changeSale();

		maskObj_.gameObject.active = false;
		maskObj2_.gameObject.active = false;

	}

	/// <summary>
	/// Returns the deck mode from sale to deck making and hides both masks.
	/// </summary>
	public void Close()
	{
		deckMode_.changeDeckMakeFromSale();

		maskObj_.gameObject.active = false;
		maskObj2_.gameObject.active = false;

	}
	
	/// <summary>
	/// Passes the flag through to enable or disable the back panel's decision button.
	/// </summary>
	public void SetSalePost(bool state)
	{
		if (state)
		{
			deckBackButton_.DecisionButton(true);
		}
		else
		{
			deckBackButton_.DecisionButton(false);
		}
	}

	public void setTacticsAmountCloseCallback(CloseChangeAmountButtonCallback closeCallback)
	{
		closeChangeAmountButtonCallback_ = closeCallback;
	}

	public void setTacticsAmountDecisionCallback(DecisionAmountButtonCallback decisionCallback)
	{
		decisionAmountButtonCallback_ = decisionCallback;
	}

	/// <summary>
	/// Shows the amount mask and lays its buttons over existing ones. The close button takes the x
	/// and y of the back panel's close button, and the decision button takes those of the sale or
	/// delivery call button, depending on isSale. Only x and y are copied, so each button keeps its
	/// own z.
	/// </summary>
	public void amountMaskOn(bool isSale)
	{
		maskObj2_.gameObject.SetActiveRecursively(true);
		
		// クローズボタンを、操作ボタンの処理
		Vector3 changeButtonPos = closeChangeAmountButton_.transform.position;
		Vector3 backButtonPos = deckBack_.deckBackButton_g.closeButton_g.transform.position;
		changeButtonPos.x = backButtonPos.x;
		changeButtonPos.y = backButtonPos.y;
		closeChangeAmountButton_.transform.position = changeButtonPos;
		
		// 決定ボタンを、売却、宅配ボタンの座標が同じなので、どちらか一方をコピー
		changeButtonPos = decisionAmountButton_.transform.position;
		if (isSale)
		{
			backButtonPos = deckSale_.saleCallButton_.transform.position;
		}
		else
		{
			backButtonPos = deckSale_.deliveryCallButton_.transform.position;
		}
		changeButtonPos.x = backButtonPos.x;
		changeButtonPos.y = backButtonPos.y;
		decisionAmountButton_.transform.position = changeButtonPos;
	}
	
	public void amountMaskOff()
	{
		maskObj2_.gameObject.SetActiveRecursively(false);
	}
	
	/******************
	 * キャラクター売却のメソッド
	 */

	public void OpenSaleCharacterSelect()
	{
		// The decision button is enabled only when the character sale post holds at least one
		// card; a null list counts as empty.
		CharacterConflatePost salePost_Char = deckSale_.characterSale_.salePost_Character;
		
		if(salePost_Char.PostCharacterList == null || salePost_Char.PostCharacterList.Count == 0)
			deckBackButton_.DecisionButton(false);
		else
			deckBackButton_.DecisionButton(true);	
	}

	public void CloseSaleCharacterSelect()
	{
		
	}

	/// <summary>
	/// Acts only while the character sale post is active, and does nothing otherwise. A card
	/// already on a character sale post is sent back to its base with a sound and handed to
	/// DeckScene.CardDragDroped; any other card is posted only if canSale allows it. In both cases
	/// the decision button is then refreshed from the post's contents.
	/// </summary>
	public void SetSaleCharacter(CharacterConflateFablic fablic)
	{
		CharacterConflatePost salePost_Char = deckSale_.characterSale_.salePost_Character;
		
		if(salePost_Char.gameObject.active == true)
		{
			if(fablic.PostObj != null && fablic.PostObj.Type == PostType.CharacterSale) 
			{
				ServiceLocator<SoundPlayer>.Instance.sePlay("se058");
				fablic.returnBase(false);
				deckScene_.CardDragDroped(fablic);
			}
			else if(fablic.canSale())
			{
				fablic.posting(salePost_Char, true);
			}
			
			if(salePost_Char.PostCharacterList == null || salePost_Char.PostCharacterList.Count == 0)
				deckBackButton_.DecisionButton(false);
			else
				deckBackButton_.DecisionButton(true);
			
		}
	}

	/// <summary>
	/// Clears the character sale through its cancel and disables the decision button without
	/// rechecking the post.
	/// </summary>
	public void CancelSaleCharacter()
	{
		deckSale_.characterSale_.cancel();
		deckBackButton_.DecisionButton(false);
	}
	
	/// <summary>
	/// Brings the sale panel forward for character sale. offsetCC_ returns on screen and the mask
	/// is shown. DeckSale is moved to this object's position offset 25 units along -z, its title is
	/// hidden, and the character post is pushed to z = 1000 while keeping its x and y.
	/// </summary>
	public void OpenSaleCharacter()
	{
		Vector3 pos = offsetCC_.transform.localPosition;
		pos.x += ScreenOut_;
		offsetCC_.transform.localPosition = pos;
		
		maskObj_.gameObject.active = true;
		
		deckSalePos_ = deckSale_.gameObject.transform.position;
		deckSale_.gameObject.transform.position = this.gameObject.transform.position + Vector3.back * 25.0f;
		deckSale_.title_.gameObject.SetActiveRecursively(false);
		
		pos = deckSale_.characterSale_.salePost_Character.gameObject.transform.position;
		pos.z = 1000.0f;
		deckSale_.characterSale_.salePost_Character.gameObject.transform.position = pos;
		
		saleObjPos_ = deckSale_.saleObj_.gameObject.transform.localPosition;
		// A resoMode_ of 0 uses the smaller shift of 30 left and 110 down; any other value shifts
		// 50 left and 180 down. For example, a saleObj_ at (100, 0) ends at (70, -110) in mode 0.
		if (deckSale_.characterSale_.resoMode_ == 0)
		{
			deckSale_.saleObj_.gameObject.transform.localPosition = saleObjPos_ + Vector3.left * 30.0f + Vector3.down * 110.0f;
		}
		else
		{
			deckSale_.saleObj_.gameObject.transform.localPosition = saleObjPos_ + Vector3.left * 50.0f + Vector3.down * 180.0f;
		}
				
		deliveryObjPos_ = deckSale_.deliveryObj_.gameObject.transform.localPosition;
		if (deckSale_.characterSale_.resoMode_ == 0)
		{
			deckSale_.deliveryObj_.gameObject.transform.localPosition = deliveryObjPos_ + Vector3.left * 30.0f + Vector3.down * 110.0f;
		}
		else
		{
			deckSale_.deliveryObj_.gameObject.transform.localPosition = deliveryObjPos_ + Vector3.left * 50.0f + Vector3.down * 180.0f;
		}
				
		// The name root moves 20 left and 80 up in mode 0, and 80 left and 160 up otherwise.
		nameRootPos_ = deckSale_.characterSale_.nameRootPos_.localPosition;
		if (deckSale_.characterSale_.resoMode_ == 0)
		{
			deckSale_.characterSale_.nameRootPos_.localPosition = nameRootPos_ + Vector3.left * 20.0f + Vector3.up * 80.0f;
		}
		else
		{
			deckSale_.characterSale_.nameRootPos_.localPosition = nameRootPos_ + Vector3.left * 80.0f + Vector3.up * 160.0f;
		}
		
		// The cancel button gets absolute x and y, (-310, -210) in mode 0 and (-340, -270)
		// otherwise, and keeps its z; its previous position is saved first so Close can restore
		// it.
		cancelButtonPos_ = deckSale_.cancelButton_.gameObject.transform.localPosition;
		if (deckSale_.characterSale_.resoMode_ == 0)
		{
			pos = deckSale_.cancelButton_.gameObject.transform.localPosition;
			pos.x = -310.0f;
			pos.y = -210.0f;
			deckSale_.cancelButton_.gameObject.transform.localPosition = pos;
		}
		else
		{
			pos = deckSale_.cancelButton_.gameObject.transform.localPosition;
			pos.x = -340.0f;
			pos.y = -270.0f;
			deckSale_.cancelButton_.gameObject.transform.localPosition = pos;
		}
	}
	
	/// <summary>
	/// Slides offsetCC_ off again, hides the mask and writes back the positions saved by
	/// OpenSaleCharacter.
	/// </summary>
	public void CloseSaleCharacter()
	{
		Vector3 pos = offsetCC_.transform.localPosition;
		pos.x -= ScreenOut_;
		offsetCC_.transform.localPosition = pos;
		
		maskObj_.gameObject.active = false;
		
		deckSale_.gameObject.transform.position = deckSalePos_;
		deckSale_.saleObj_.gameObject.transform.localPosition = saleObjPos_;
		deckSale_.deliveryObj_.gameObject.transform.localPosition = deliveryObjPos_;
		deckSale_.characterSale_.nameRootPos_.localPosition = nameRootPos_;
		deckSale_.cancelButton_.gameObject.transform.localPosition = cancelButtonPos_;
	}
	
	/******************
	 * 戦術書売却のメソッド
	 */

	public void OpenSaleTacticsSelect()
	{
		// Applies the same emptiness rule as the character select to the tactics post.
		CharacterConflatePost salePost_Tac = deckSale_.tacticsSale_.salePost_Tactics;
		
		if(salePost_Tac.PostCharacterList == null || salePost_Tac.PostCharacterList.Count == 0)
			deckBackButton_.DecisionButton(false);
		else
			deckBackButton_.DecisionButton(true);	
	}
	
	public void CloseSaleTacticsSelect()
	{
		
	}
	
	/// <summary>
	/// Works like SetSaleCharacter on the tactics post, but also returns what posting reported. It
	/// returns false when the post is inactive, when the card was taken off a post, or when canSale
	/// fails.
	/// </summary>
	public bool SetSaleTactics(CharacterConflateFablic fablic)
	{
		CharacterConflatePost salePost_Tac = deckSale_.tacticsSale_.salePost_Tactics;
		
		bool result = false;
		
		if(salePost_Tac.gameObject.active == true)
		{
			if(fablic.PostObj != null && fablic.PostObj.Type == PostType.CharacterSale) 
			{
				ServiceLocator<SoundPlayer>.Instance.sePlay("se058");
				fablic.returnBase(false);
				deckScene_.CardDragDroped(fablic);
			}
			else if(fablic.canSale())
			{
				result = fablic.posting(salePost_Tac, true);
			}
			
			if(salePost_Tac.PostCharacterList == null || salePost_Tac.PostCharacterList.Count == 0)
				deckBackButton_.DecisionButton(false);
			else
				deckBackButton_.DecisionButton(true);
			
		}
		
		return result;
	}
	
	/// <summary>
	/// Clears the tactics sale and disables the decision button without rechecking the post.
	/// </summary>
	public void CancelSaleTactics()
	{
		deckSale_.tacticsSale_.cancel();
		deckBackButton_.DecisionButton(false);
	}
	
	/// <summary>
	/// Applies the same layout changes as OpenSaleCharacter, using the tactics post and its
	/// resoMode_, and also repositions saleText and saleSumText.
	/// </summary>
	public void OpenSaleTactics()
	{
		Vector3 pos = offsetCC_.transform.localPosition;
		pos.x += ScreenOut_;
		offsetCC_.transform.localPosition = pos;
		
		maskObj_.gameObject.active = true;
		
		deckSalePos_ = deckSale_.gameObject.transform.position;
		deckSale_.gameObject.transform.position = this.gameObject.transform.position + Vector3.back * 25.0f;
		deckSale_.title_.gameObject.SetActiveRecursively(false);
		
		pos = deckSale_.tacticsSale_.salePost_Tactics.gameObject.transform.position;
		pos.z = 1000.0f;
		deckSale_.tacticsSale_.salePost_Tactics.gameObject.transform.position = pos;
		
		saleObjPos_ = deckSale_.saleObj_.gameObject.transform.localPosition;
		if (deckSale_.tacticsSale_.resoMode_ == 0)
		{
			deckSale_.saleObj_.gameObject.transform.localPosition = saleObjPos_ + Vector3.left * 30.0f + Vector3.down * 110.0f;
		}
		else
		{
			deckSale_.saleObj_.gameObject.transform.localPosition = saleObjPos_ + Vector3.left * 50.0f + Vector3.down * 180.0f;
		}
				
		deliveryObjPos_ = deckSale_.deliveryObj_.gameObject.transform.localPosition;
		if (deckSale_.tacticsSale_.resoMode_ == 0)
		{
			deckSale_.deliveryObj_.gameObject.transform.localPosition = deliveryObjPos_ + Vector3.left * 30.0f + Vector3.down * 110.0f;
		}
		else
		{
			deckSale_.deliveryObj_.gameObject.transform.localPosition = deliveryObjPos_ + Vector3.left * 50.0f + Vector3.down * 180.0f;
		}
				
		// The tactics name root moves right instead of left: 80 right and 80 up in mode 0, and 60
		// right and 160 up otherwise.
		nameRootPos_ = deckSale_.tacticsSale_.nameRootPos_.localPosition;
		if (deckSale_.tacticsSale_.resoMode_ == 0)
		{
			deckSale_.tacticsSale_.nameRootPos_.localPosition = nameRootPos_ + Vector3.right * 80.0f + Vector3.up * 80.0f;
		}
		else
		{
			deckSale_.tacticsSale_.nameRootPos_.localPosition = nameRootPos_ + Vector3.right * 60.0f + Vector3.up * 160.0f;
		}
		
		// Both texts get absolute x and y built from direction vectors and keep their own z. In
		// mode 0, saleText goes to (205, 195, z) and saleSumText to (-70, 195, z).
		saleTextPos_ = deckSale_.tacticsSale_.saleText.transform.localPosition;
		if (deckSale_.tacticsSale_.resoMode_ == 0)
		{
			deckSale_.tacticsSale_.saleText.transform.localPosition = Vector3.right * 205.0f + Vector3.up * 195.0f + Vector3.forward * saleTextPos_.z;
		}
		else
		{
			deckSale_.tacticsSale_.saleText.transform.localPosition = Vector3.right * 220.0f + Vector3.up * 285.0f + Vector3.forward * saleTextPos_.z;
		}
		
		saleSumTextPos_ = deckSale_.tacticsSale_.saleSumText.transform.localPosition;
		if (deckSale_.tacticsSale_.resoMode_ == 0)
		{
			deckSale_.tacticsSale_.saleSumText.transform.localPosition = Vector3.left * 70.0f + Vector3.up * 195.0f + Vector3.forward * saleSumTextPos_.z;
		}
		else
		{
			deckSale_.tacticsSale_.saleSumText.transform.localPosition = Vector3.left * 110.0f + Vector3.up * 285.0f + Vector3.forward * saleSumTextPos_.z;
		}
		
		cancelButtonPos_ = deckSale_.cancelButton_.gameObject.transform.localPosition;
		if (deckSale_.tacticsSale_.resoMode_ == 0)
		{
			pos = deckSale_.cancelButton_.gameObject.transform.localPosition;
			pos.x = -310.0f;
			pos.y = -210.0f;
			deckSale_.cancelButton_.gameObject.transform.localPosition = pos;			
		}
		else
		{
			pos = deckSale_.cancelButton_.gameObject.transform.localPosition;
			pos.x = -340.0f;
			pos.y = -270.0f;
			deckSale_.cancelButton_.gameObject.transform.localPosition = pos;
		}
	}
	
	/// <summary>
	/// Also restores the two text positions that only the tactics layout moves.
	/// </summary>
	public void CloseSaleTactics()
	{
		Vector3 pos = offsetCC_.transform.localPosition;
		pos.x -= ScreenOut_;
		offsetCC_.transform.localPosition = pos;
		
		maskObj_.gameObject.active = false;
		
		deckSale_.gameObject.transform.position = deckSalePos_;
		deckSale_.saleObj_.gameObject.transform.localPosition = saleObjPos_;
		deckSale_.deliveryObj_.gameObject.transform.localPosition = deliveryObjPos_;
		deckSale_.tacticsSale_.nameRootPos_.localPosition = nameRootPos_;
		deckSale_.tacticsSale_.saleText.transform.localPosition = saleTextPos_;
		deckSale_.tacticsSale_.saleSumText.transform.localPosition = saleSumTextPos_;
		deckSale_.cancelButton_.gameObject.transform.localPosition = cancelButtonPos_;
	}
	
	/******************
	 * 装備品売却のメソッド
	 */

	public void OpenSaleEquipSelect()
	{
		// Applies the same emptiness rule to the equipment post.
		CharacterConflatePost salePost_Equip = deckSale_.equipSale_.salePost_Equip;
		
		if(salePost_Equip.PostCharacterList == null || salePost_Equip.PostCharacterList.Count == 0)
			deckBackButton_.DecisionButton(false);
		else
			deckBackButton_.DecisionButton(true);	
	}

	public void CloseSaleEquipSelect()
	{
		
	}

	/// <summary>
	/// Works like SetSaleCharacter, but it checks for PostType.EquipSale and canEquipSale and posts
	/// to the equipment post.
	/// </summary>
	public void SetSaleEquip(CharacterConflateFablic fablic)
	{
		CharacterConflatePost salePost_Equip = deckSale_.equipSale_.salePost_Equip;
		
		if(salePost_Equip.gameObject.active == true)
		{
			if(fablic.PostObj != null && fablic.PostObj.Type == PostType.EquipSale) 
			{
				ServiceLocator<SoundPlayer>.Instance.sePlay("se058");
				fablic.returnBase(false);
				deckScene_.CardDragDroped(fablic);
			}
			else if(fablic.canEquipSale())
			{
				fablic.posting(salePost_Equip,true);
			}
			if(salePost_Equip.PostCharacterList == null || salePost_Equip.PostCharacterList.Count == 0)
				deckBackButton_.DecisionButton(false);
			else
				deckBackButton_.DecisionButton(true);

		}
	}

	/// <summary>
	/// Clears the equipment sale and disables the decision button.
	/// </summary>
	public void CancelSaleEquip()
	{
		deckSale_.equipSale_.cancel();
		deckBackButton_.DecisionButton(false);
	}
	
	/// <summary>
	/// Applies the same layout as OpenSaleCharacter, using the equipment post and its resoMode_.
	/// </summary>
	public void OpenSaleEquip()
	{
		Vector3 pos = offsetCC_.transform.localPosition;
		pos.x += ScreenOut_;
		offsetCC_.transform.localPosition = pos;
		
		maskObj_.gameObject.active = true;
		
		deckSalePos_ = deckSale_.gameObject.transform.position;
		deckSale_.gameObject.transform.position = this.gameObject.transform.position + Vector3.back * 25.0f;
		deckSale_.title_.gameObject.SetActiveRecursively(false);
		
		pos = deckSale_.equipSale_.salePost_Equip.gameObject.transform.position;
		pos.z = 1000.0f;
		deckSale_.equipSale_.salePost_Equip.gameObject.transform.position = pos;
		
		saleObjPos_ = deckSale_.saleObj_.gameObject.transform.localPosition;
		if (deckSale_.equipSale_.resoMode_ == 0)
		{
			deckSale_.saleObj_.gameObject.transform.localPosition = saleObjPos_ + Vector3.left * 30.0f + Vector3.down * 110.0f;
		}
		else
		{
			deckSale_.saleObj_.gameObject.transform.localPosition = saleObjPos_ + Vector3.left * 50.0f + Vector3.down * 180.0f;
		}
				
		deliveryObjPos_ = deckSale_.deliveryObj_.gameObject.transform.localPosition;
		if (deckSale_.equipSale_.resoMode_ == 0)
		{
			deckSale_.deliveryObj_.gameObject.transform.localPosition = deliveryObjPos_ + Vector3.left * 30.0f + Vector3.down * 110.0f;
		}
		else
		{
			deckSale_.deliveryObj_.gameObject.transform.localPosition = deliveryObjPos_ + Vector3.left * 50.0f + Vector3.down * 180.0f;
		}
				
		nameRootPos_ = deckSale_.equipSale_.nameRootPos_.localPosition;
		if (deckSale_.equipSale_.resoMode_ == 0)
		{
			deckSale_.equipSale_.nameRootPos_.localPosition = nameRootPos_ + Vector3.left * 20.0f + Vector3.up * 80.0f;
		}
		else
		{
			deckSale_.equipSale_.nameRootPos_.localPosition = nameRootPos_ + Vector3.left * 80.0f + Vector3.up * 160.0f;
		}
		
		cancelButtonPos_ = deckSale_.cancelButton_.gameObject.transform.localPosition;
		if (deckSale_.equipSale_.resoMode_ == 0)
		{
			pos = deckSale_.cancelButton_.gameObject.transform.localPosition;
			pos.x = -310.0f;
			pos.y = -210.0f;
			deckSale_.cancelButton_.gameObject.transform.localPosition = pos;
		}
		else
		{
			pos = deckSale_.cancelButton_.gameObject.transform.localPosition;
			pos.x = -340.0f;
			pos.y = -270.0f;
			deckSale_.cancelButton_.gameObject.transform.localPosition = pos;
		}
	}
	
	/// <summary>
	/// Slides offsetCC_ off, hides the mask and restores the positions saved by OpenSaleEquip.
	/// </summary>
	public void CloseSaleEquip()
	{
		Vector3 pos = offsetCC_.transform.localPosition;
		pos.x -= ScreenOut_;
		offsetCC_.transform.localPosition = pos;
		
		maskObj_.gameObject.active = false;
		
		deckSale_.gameObject.transform.position = deckSalePos_;
		deckSale_.saleObj_.gameObject.transform.localPosition = saleObjPos_;
		deckSale_.deliveryObj_.gameObject.transform.localPosition = deliveryObjPos_;
		deckSale_.equipSale_.nameRootPos_.localPosition = nameRootPos_;
		deckSale_.cancelButton_.gameObject.transform.localPosition = cancelButtonPos_;
	}

}
