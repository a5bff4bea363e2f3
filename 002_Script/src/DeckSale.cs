/*
 * Drives the deck screen's sale and delivery mode. It picks one of three sub-panels (character,
 * tactics, equip) from the deck scene's buttons and card counts. Sale, delivery, cancel,
 * double-click and count queries then go to whichever panel the isEquip and isTactics flags
 * select, with isEquip checked first. isSale_ chooses between sale and delivery for the title, the
 * visible objects, the call button and the argument passed to the sub-panel's startCall. startCall
 * must run before endCall, because startCall creates the mask lists that endCall empties.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeckSale : DeckModeObject
{
	public DeckSale_Character characterSale_;
	public DeckSale_Tactics tacticsSale_;
	public DeckSale_Equip equipSale_;
	
	/// <summary>
	/// Together with isTactics this selects the active panel: equip when true, else tactics when
	/// isTactics is true, else character. Each change method leaves at most one of the two true.
	/// </summary>
	private bool isEquip;
	
	private bool isTactics;
	/// <summary>
	/// True for sale, false for delivery. startCall always resets it to true.
	/// </summary>
	bool isSale_;
	
	public SpriteText haveMoneyText_;
	public SpriteText sumSaleText_;
	public SpriteText sumDeliveryText_;
	public SpriteText deliveryRankText_;
	
	public GameObject deliveryObj_;
	public GameObject saleObj_;
	
	public UIButton deliveryCallButton_;
	public UIButton saleCallButton_;
	
	public UIRadioBtn toDeliveryButton_;
	public UIRadioBtn toSaleButton_;
	
	public PackedSprite title_;
	public UIButton cancelButton_;
	
    public new bool IsSale
    {
        get { return isSale_; }
    }
    public UIButton SaleButton
    {
        get {
			if (isSale_) return saleCallButton_;
			return deliveryCallButton_;
		}
    } 

	/// <summary>
	/// Enables the current call button only when the active panel has at least one posted item. In
	/// equip mode with no equipSale_, the button is left as it is.
	/// </summary>
	public void updateSaleButton()
	{
		if(isEquip)
		{
			if( null != equipSale_ )
			{
				SaleButton.SetControlState( 0 < equipSale_.PostCount ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLE );
			}
		}
		else if(isTactics)
		{
			SaleButton.SetControlState(0 < tacticsSale_.PostCount ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLE );
		}
		else
		{
			SaleButton.SetControlState( 0 < characterSale_.PostCount ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLE );
		}
	}
	
	/// <summary>
	/// In equip mode with no equipSale_, this falls through to false.
	/// </summary>
	public bool contains( CharacterConflateFablic fablic )
	{
		if( isEquip )
		{
			if( null != equipSale_ )
			{
				return equipSale_.salePost_Equip.PostCharacterList.Contains(fablic);
			}
		}
		else if(isTactics)
		{
			return tacticsSale_.salePost_Tactics.PostCharacterList.Contains(fablic);
		}
		else
		{
			return characterSale_.salePost_Character.PostCharacterList.Contains(fablic);
		}
		return false;
	}
	
	
    public SpriteText SumPriceText
    {
        get {
            if( isSale_ )
            {
                return sumSaleText_;
            }
            return sumDeliveryText_;
        }
    }
	
	
	public Color tacticsColor;
	GameObject maskResource;
	
	/// <summary>
	/// Masks created by setTacticsMask, index-aligned with tacticsList_: entry i of each list is
	/// added in the same step, and endCall relies on that pairing.
	/// </summary>
	List<postSettingObject> tacticsInDeckList_;
	List<CharacterConflateFablic> tacticsList_;
	
	int nowDeriveryPoint_;
    public int NowDeriveryPoint
    {
        get { return nowDeriveryPoint_; }
    }
	
	
	public Deck2Back deckBack_;
	
	bool isChangingSale_ = false;
	public bool IsChangingSale
    {
        get { return isChangingSale_; }
    }
	
	public delegate void CallbackOverDerivery( int maxAmount );
	public delegate void CallbackStartMode();
	
	CallbackStartMode callbackStartMode_ = null;
	/// <summary>
	/// The stored callback is invoked by startCall after base.startCall. startCall also clears
	/// isChangingSale_.
	/// </summary>
	public void ChangeSaleMode( CallbackStartMode callback )
	{
		isChangingSale_ = true;		 
		callbackStartMode_ = callback;
	}
	/// <summary>
	/// Skips any parent base that already carries a postSettingObject, so a base posted more than
	/// once gets only one mask. Otherwise it moves the base's LastFablic 10000 units along +z and
	/// attaches a tinted mask 15 units toward -z under the base. Both are recorded so that endCall
	/// can undo them.
	/// </summary>
	private void setTacticsMask( CharacterConflatePost post )
	{
		foreach( CharacterConflateFablic tacticsFablic in post.PostCharacterList )
		{
			CharacterConflateBase tactics = tacticsFablic.ParentBase;
			
			if( null != tactics.transform.GetComponentInChildren<postSettingObject>() )
			{
				continue;
			}
			tacticsList_.Add(tactics.LastFablic);
			tacticsList_[tacticsList_.Count-1].transform.position += Vector3.forward * 10000;
			
			
			GameObject child = (GameObject)GameObject.Instantiate(maskResource);
			postSettingObject mask = child.GetComponent<postSettingObject>();
			
			mask.transform.parent = tactics.transform;
			mask.transform.localPosition = Vector3.back * 15;
			
			mask.setTacticsSettingDeck( tacticsColor );
			tacticsInDeckList_.Add(mask);
		}
	}
	
	public override void startCall()
	{
      	// Queued first, but the reply arrives later. Only then does it fill in the delivery rank,
      	// and it may disable the delivery button. A null result leaves the rank untouched.
      	ServiceLocator<RpcQueue>.Instance.reliable(delegate( object sender )
		{
			WebApiClient client = (WebApiClient)sender;
			client.getBriefOfNationalPowerSetting( delegate( object result )
			{
				if( result == null )
				{
					return;
				}
				
				UserStatus.Dedication dedition = UserStatus.Instance.DedicationInfo;
				HashAccessor res = new HashAccessor((System.Collections.Hashtable)((System.Collections.Hashtable)result)["dedicationRanking"]);
				setDeliveryRank( res.getInt("current"), dedition.point_, dedition.limit_ );
			});
		});

	  isSale_ = true;
	  
	  changeHaveMoney();
	  
	  Compatibility.setActive( saleObj_, isSale_ );
	  Compatibility.setActive( deliveryObj_, !isSale_ );
	  
      if (isEquip) title_.PlayAnim("equipmentSale");
      else if (isTactics) title_.PlayAnim("tacticsSale");
      else title_.PlayAnim("characterSale");
	  
      // Both lists and maskResource must exist before the loop below, because setTacticsMask fills
      // the lists and instantiates maskResource.
      tacticsInDeckList_ = new List<postSettingObject>();
      tacticsList_ = new List<CharacterConflateFablic>();
	  
	  maskResource = SceneResources.load<GameObject>( "settingBase2" );
	  
	  DeckMake make = transform.parent.GetComponent<DeckMode>().deckMake_.GetComponent<DeckMake>();
	  foreach( DeckPostPanel panel in make.Panels )
	  {
		  foreach( CharacterConflatePost post in panel.TacticsPosts_ )
		  {
			  setTacticsMask( post );
		  }
	  }
	  
	  
	  toDeliveryButton_.Value = ! isSale_;
	  toSaleButton_.Value = isSale_;
	  deliveryCallButton_.gameObject.active = false;
	  
	  DeckScene deckScene = transform.parent.GetComponent<DeckMode>().deckScene_;
	  
	  // A category with no cards forces its flag to true. Each branch below calls a change method
	  // whose early-return guard these flags pass. Traced: both true gives changeCharacter, only
	  // isTactics gives changeEquip, only isEquip gives changeTactics, and neither gives
	  // changeEquip.
	  isTactics = !deckScene.tacticsButton_.Value;
	  if (deckScene.cards_.tacticses_.StatusList.Count > 0)
	  {
		  ViewTactics = true;
	  }
	  else
	  {
      	ViewTactics = false;
      	isTactics = true;
	  }
		  
	  isEquip = ! deckScene.equipButton_.Value;
	  if ( deckScene.cards_.equips_.StatusList.Count > 0)
	  {
		  ViewEquip = true;
	  }
	  else
	  {
		  ViewEquip = false;
      	isEquip = true;
	  }
	  
	  if( isTactics   )
	  {
		  if(  isEquip )
		  {
		  	changeCharacter();
		  }
		  else
		{
			  changeEquip();
		}
	  }
	  else if( isEquip )
	  {
			changeTactics();
	  }
	  else
	  {
			changeEquip();
			
	  }
	  
      cancelButton_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
	  

	  
      // Runs only after a panel is chosen; the ChangeSaleMode callback follows it.
      base.startCall();
	  
	  
	  if (callbackStartMode_ != null){
		callbackStartMode_();
	  }
	  
	  isChangingSale_ = false;
	  
	}


	/// <summary>
	/// Ends every sub-panel regardless of mode. For each recorded pair, it moves the fablic back
	/// 10000 units and destroys its mask, then reports true.
	/// </summary>
	public override void endCall( Callback callback )
	{
		characterSale_.endCall();
		tacticsSale_.endCall();
		
		if(null != equipSale_) equipSale_.endCall();
		
		for( int i =0 ; i < tacticsInDeckList_.Count ; i ++ )
		{
			tacticsList_[i].transform.position += Vector3.back * 10000;
			Destroy(tacticsInDeckList_[i].gameObject);
		}
		tacticsInDeckList_.Clear();
		tacticsList_.Clear();
		
	  	if( callback != null ) callback(true);
	}
	
	
	/// <summary>
	/// No-op when already in tactics mode. Ends and hides the other panels, then shows and starts
	/// the tactics panel for the current side. The flags are set last.
	/// </summary>
	public override void changeTactics()
	{
		if (isTactics)			return;
		base.changeTactics();
		
      	if (isSale_) title_.PlayAnim("tacticsSale");
	  	else title_.PlayAnim("tacticsDelivery");
	  
		characterSale_.endCall();
		Compatibility.setActive( characterSale_.gameObject, false );
		
		Compatibility.setActive( tacticsSale_.gameObject, true );

		if(null != equipSale_)
		{
			equipSale_.endCall();
			Compatibility.setActive( equipSale_.gameObject, false );
		}

		tacticsSale_.startCall(isSale_);
		
		isTactics = true;
		isEquip = false;

	}

	/// <summary>
	/// With no equipSale_, no panel is started, yet the flags still switch to equip.
	/// </summary>
	public override void changeEquip()
	{
		if (isEquip)			return;
		
		base.changeEquip();

      	if (isSale_) title_.PlayAnim("equipmentSale");
	  	else title_.PlayAnim("equipmentDelivery");
	  
		characterSale_.endCall();
		Compatibility.setActive( characterSale_.gameObject, false );
		
		tacticsSale_.endCall();
		Compatibility.setActive( tacticsSale_.gameObject, false );
		
		if(null != equipSale_) Compatibility.setActive( equipSale_.gameObject, true );
		
		if(null != equipSale_) equipSale_.startCall(isSale_);
		
		
		isTactics = false;
		isEquip = true;
	}


	
	/// <summary>
	/// Returns only when already in character mode, that is, when both flags are false.
	/// </summary>
	public override void changeCharacter()
	{

		if( (!isTactics && !isEquip) )	return;
		
		base.changeCharacter();

      	if (isSale_) title_.PlayAnim("characterSale");
	  	else title_.PlayAnim("characterDelivery");

		Compatibility.setActive( characterSale_.gameObject, true );
		
		tacticsSale_.endCall();
		Compatibility.setActive( tacticsSale_.gameObject, false );
		
		if(equipSale_)
		{
			equipSale_.endCall();
			Compatibility.setActive( equipSale_.gameObject, false );
		}
		
		
		characterSale_.startCall(isSale_);
		
		isTactics = false;
		isEquip = false;
		
		
	}

    
	/// <summary>
	/// No-op if the side is unchanged. Otherwise it swaps the visible objects and restarts only the
	/// active panel with the new side.
	/// </summary>
	void changeSaleOrDelivery(bool isSale)
	{
		if(isSale_ == isSale) return;
		
		isSale_ = isSale;
	  	Compatibility.setActive( saleObj_, isSale_ );
	  	Compatibility.setActive( deliveryObj_, ! isSale_ );
		
		if(isEquip)
		{
			if(null != equipSale_)
			{
				equipSale_.endCall();
				equipSale_.startCall(isSale_);
			}
		}
		else if(isTactics)
		{
			tacticsSale_.endCall();
			tacticsSale_.startCall(isSale_);
		}
		else
		{
			characterSale_.endCall();
			characterSale_.startCall(isSale_);
			
		}
	}
	
    /// <summary>
    /// The back-button mode changes even when already on the sale side. Only the three LOOK modes
    /// are remapped; any other mode is left alone.
    /// </summary>
    public void toSale()
    {
    	ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// 戻ボタン切り替え
		if( deckBack_ != null )
		{
			switch (deckBack_.Mode)
			{
			case Deck2Back.DECK_MODE.DECK_MODE_CHARACTER_LOOK:
				deckBack_.SetMode( Deck2Back.DECK_MODE.DECK_MODE_CHARACTER_SALE_STOCK );
				break;
			case Deck2Back.DECK_MODE.DECK_MODE_TACTICS_LOOK:
				deckBack_.SetMode( Deck2Back.DECK_MODE.DECK_MODE_TACTICS_SALE_STOCK );
				break;
			case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_LOOK:
				deckBack_.SetMode( Deck2Back.DECK_MODE.DECK_MODE_EQUIP_SALE_STOCK );
				break;
			}
		}

		// デッキ画面に戻るなどの場合、ボタンを押さなくてもisSale_がfalseのままの場合があるので、値を見るようにする 
        if(isSale_) return;


		changeSaleOrDelivery(true);
		
      	if (isEquip) title_.PlayAnim("equipmentSale");
      	else if (isTactics) title_.PlayAnim("tacticsSale");
      	else title_.PlayAnim("characterSale");

    }


    /// <summary>
    /// Mirror of toSale: each LOOK mode maps to the matching DELIVERY_STOCK mode.
    /// </summary>
    public void toDelivery()
    {
    	ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// 戻ボタン切り替え
		if( deckBack_ != null )
		{
			switch (deckBack_.Mode)
			{
			case Deck2Back.DECK_MODE.DECK_MODE_CHARACTER_LOOK:
				deckBack_.SetMode( Deck2Back.DECK_MODE.DECK_MODE_CHARACTER_DELIVERY_STOCK );
				break;
			case Deck2Back.DECK_MODE.DECK_MODE_TACTICS_LOOK:
				deckBack_.SetMode( Deck2Back.DECK_MODE.DECK_MODE_TACTICS_DELIVERY_STOCK );
				break;
			case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_LOOK:
				deckBack_.SetMode( Deck2Back.DECK_MODE.DECK_MODE_EQUIP_DELIVERY_STOCK );
				break;
			}
		}

		// デッキ画面に戻るなどの場合、ボタンを押さなくてもisSale_がtrueのままの場合があるので、値を見るようにする 
        if(!isSale_) return;

		changeSaleOrDelivery(false);
		
      	if (isEquip) title_.PlayAnim("equipmentDelivery");
        else if (isTactics) title_.PlayAnim("tacticsDelivery");
      	else title_.PlayAnim("characterDelivery");
		
    }

	/// <summary>
	/// Posts the fablic into the active panel's post and reports it as a drop to that panel's deck
	/// scene. Equip and tactics call createCopy first; the character branch does not. In equip mode
	/// with no equipSale_, nothing happens.
	/// </summary>
	public override void doubleClick( CharacterConflateFablic fablicObj, bool se )
	{

		if(  isEquip )
		{
			if(null != equipSale_)
			{
				fablicObj.createCopy();
				fablicObj.posting( equipSale_.salePost_Equip, se );
				equipSale_.deckScene_.CardDragDroped(fablicObj);
			}
		}
		else if(isTactics)
		{
			fablicObj.createCopy();
			fablicObj.posting( tacticsSale_.salePost_Tactics, se );
			tacticsSale_.deckScene_.CardDragDroped(fablicObj);
		}
		else
		{			
			fablicObj.posting( characterSale_.salePost_Character, se );
			characterSale_.deckScene_.CardDragDroped(fablicObj);

		}
		
	}

	public void cancel()
	{
		if(  isEquip )
		{
			if(null != equipSale_) equipSale_.cancel();
		}
		else if(isTactics)
		{
			tacticsSale_.cancel();
		}
		else
		{			
			characterSale_.cancel();
		}
	}

	/// <summary>
	/// Sale, Delivery and cancel all forward to the active panel and do nothing in equip mode
	/// without equipSale_.
	/// </summary>
	public void Sale()
	{
		if(  isEquip )
		{
			if(null != equipSale_) {
				equipSale_.sale();
			}
		}
		else if(isTactics)
		{
			tacticsSale_.sale();
		}
		else
		{			
			characterSale_.sale();
		}
	}
	public void Delivery()
	{
		if(  isEquip )
		{
			if(null != equipSale_) equipSale_.delivery();
		}
		else if(isTactics)
		{
			tacticsSale_.delivery();
		}
		else
		{			
			characterSale_.delivery();
		}
	}

	public void changeHaveMoney()
	{
		haveMoney = UserStatus.Instance.getResourceValue( UserStatus.resourcesGoldKeyName_g );
		haveMoneyText_.Text = haveMoney.ToString();
	}

	public int haveMoney;

	
	/// <summary>
	/// Stores amount as the delivery points already used. A negative rank shows "----" in its
	/// place. The delivery button is disabled once amount reaches maxAmount, for example 500 of
	/// 500, and is not re-enabled here.
	/// </summary>
	public void setDeliveryRank( int rank, int amount, int maxAmount )
	{
		nowDeriveryPoint_ = amount;

		if( rank < 0 )
		{
			deliveryRankText_.Text = string.Format( Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_DELIVERY_RANK"), "----",amount );
		}
		else
		{
			deliveryRankText_.Text = string.Format( Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_DELIVERY_RANK"), rank,amount );
		}

		if( nowDeriveryPoint_ >= maxAmount )
		{
			deliveryCallButton_.SetControlState( UIButton.CONTROL_STATE.DISABLE );
		}
	}

	/// <summary>
	/// Returns false when the sale fits within the dedication limit. Otherwise it returns true
	/// after opening an overflow window, whose close calls callback with the limit. Example: limit
	/// 1000 with 900 used; saleAmount 100 gives 1000 &gt;= 1000 and returns false, while 150
	/// returns true.
	/// </summary>
	public bool checkDeliveryPoint( int saleAmount ,  CallbackOverDerivery callback)
	{
		int maxAmount = UserStatus.Instance.DedicationInfo.limit_;

		if( maxAmount >= nowDeriveryPoint_ + saleAmount )
		{
			return false;
		}
		
		
		ServiceLocator<WindowController>.Instance.createMessageWindowCS( 
		Singleton<MessageTableAccessor>.Instance.getMessage( "SYSTEM_MSG_OVERFLOW_DELIVERY") 
		,true,false,true,delegate(WindowController.WindowResult result)
		{
			callback.Invoke(maxAmount);
		});
		
		return true;
	}
	
	/// <summary>
	/// Builds the warning from the sale or delivery price label, maxCount and a unit label. The
	/// unit label is shared by equip and tactics and differs for characters.
	/// </summary>
	public void maxCountDialog( int maxCount )
	{
		string priceLabel = string.Empty;
		string unitLabel = string.Empty;
		
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		
		if(isSale_)
		{
			priceLabel = messageTable.getMessage( "DECK_MSG_SALEPRICE" );
		}
		else
		{
			priceLabel = messageTable.getMessage( "DECK_MSG_PRICE" );
		}
		
		if( isEquip )
		{
			unitLabel = messageTable.getMessage( "DECK_MSG_TYPE" );
		}
		else if(isTactics)
		{
			unitLabel = messageTable.getMessage( "DECK_MSG_TYPE" );
		}
		else
		{			
			unitLabel = messageTable.getMessage( "SYSTEM_MSG_HUMAN" );

		}
		ServiceLocator<WindowController>.Instance.createMessageWindowCS( 
		string.Format( messageTable.getMessage("DECK_MSG_WARNING_MAXCOUNT"),priceLabel,maxCount, unitLabel) 
		,true,false,true,null
		);
	}
	
	/// <summary>
	/// Acts only in character mode; in tactics or equip mode it returns without calling callback. A
	/// disabled call button reports false. Otherwise it runs the character panel's debug sale or
	/// delivery for the current side.
	/// </summary>
	public override void debugRun( Callback callback )
	{
		if(isTactics)	return;
		if(isEquip)	return;
		
		if(SaleButton.controlState == UIButton.CONTROL_STATE.DISABLE)
		{
			callback(false);
			return;
		}

		
		if( isSale_ )
		{
			characterSale_.debugSale( callback );
		}
		else
		{
			characterSale_.debugDelivery( callback );
		}
	}
}
