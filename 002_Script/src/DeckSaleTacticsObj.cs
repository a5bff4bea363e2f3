/*
 * A tactics row in the sale or delivery list. It holds one fablic and a chosen quantity, capped by
 * the tactics status amount. setText fills the name, rarity, unit price and total, taking sale
 * prices from the sale table and delivery prices from the dedication table. The add, sub, min and
 * max controls all go through amountChange. That method either refreshes the row and reports the
 * new amount, or, at zero or below, hands the fablic to the remove callback.
 */
using UnityEngine;

public class DeckSaleTacticsObj : MonoBehaviour
{
	public SpriteText rank_;
	public SpriteText amountText_;
	
// 	兵法一覧
	public SpriteText name_;
	public SpriteText priceText_;
	public SpriteText indexText_;
	
	public DeckTacticsSaleCountButton addButton_;
	public DeckTacticsSaleCountButton subButton_;
	
	public UIButton maxButton_;
	public UIButton minButton_;
	
	public CharacterConflateFablic fablicObj_;
	public CharacterConflateBase baseObj_;
	int sumAmount_;
	
	int amount_;
	
	float onePrice_;
	
	/// <summary>
	/// Delivery total floored to one decimal: amount 3 at 1.25 gives 3.75, floored to 3.7.
	/// </summary>
	public float SumPrice
	{
		get { if( null == fablicObj_ ) return 0; return floorPrice( amount_ * onePrice_ );}
	}
	/// <summary>
	/// Sale total with the unit price truncated before multiplying: 3 at 12.9 gives 3 * 12 = 36.
	/// </summary>
	public long SumLongPrice
	{
		get { if( null == fablicObj_ ) return 0; return  amount_ * (long)onePrice_;}
	}
	
	TacticsTableAccessor tacticsTable_;
	bool isSale_;
	
	public delegate void Callback( CharacterConflateFablic fablic, bool fast );
	Callback removeCallback_;

	public delegate void ChangeAmountCallback( CharacterConflateBase baseObj , int amount  );
	ChangeAmountCallback changeCallback_;

	public int resoMode_;
	
    public UIButton returnButton_;

	/// 兵法数変更
	public UIButton openChangeAmountButton_;
	public delegate void OpenChangeAmountCallback( DeckSaleTacticsObj saleTacticsObj );
	OpenChangeAmountCallback openChangeAmountCallback_;

	public int Amount
	{
		get { return amount_;}
	}

	public float OnePrice
	{
		get { return onePrice_;}
	}

	public void setIndex( int index )
	{
		indexText_.Text = index.ToString();
	}
	/// <summary>
	/// Takes over another row's fablic and amount, then clears that row's fablic so it no longer
	/// removes it or reports a price.
	/// </summary>
	public void setText( DeckSaleTacticsObj tacticsObj, bool isSale )
	{
		setText(tacticsObj.fablicObj_ , tacticsObj.Amount, isSale );
		tacticsObj.fablicObj_ = null;
	}
	public void setText( CharacterConflateFablic fablicObj , int amount, bool isSale )
	{
		isSale_ = isSale;
		
		if(null == tacticsTable_) tacticsTable_ = Singleton<TacticsTableAccessor>.Instance;
		// A fablic already held is returned to its base before being replaced.
		if( null != fablicObj_ )
		{
			fablicObj_.returnBase(true);
		}
		fablicObj_ = fablicObj;
		baseObj_ = fablicObj.ParentBase;
		TacticsStatus tacticsStatus = (TacticsStatus)baseObj_.Status;
		sumAmount_ = tacticsStatus.Amount;
		
		
		name_.Text = tacticsTable_.getName(tacticsStatus.Id);
		rank_.Text = Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_REFINE_TACTICSRARITYREF" + tacticsTable_.getRarity(tacticsStatus.Id));
		
		amount_ = amount;
		amountText_.Text = amount_.ToString();
		
		
		if( isSale )
		{
			onePrice_ = tacticsTable_.getSalePrice(tacticsStatus.Id);
			priceText_.Text = SumLongPrice.ToString();
		}
		else
		{
			onePrice_ = tacticsTable_.getDedication(tacticsStatus.Id);
			priceText_.Text = SumPrice.ToString();
		}
		
		
		setButton();
	}
	
	
	public void setRemoveCallback( Callback callback )
	{
		removeCallback_ = callback;
	}
	public void changeAmountCallback( ChangeAmountCallback callback )
	{
		changeCallback_ = callback;
	}


	/// <summary>
	/// Clears fablicObj_ before invoking the callback, so a repeated call does nothing.
	/// removeCallback_ must be set by then.
	/// </summary>
	public void removeTactics( bool fast )
	{
		if(null != fablicObj_)
		{
			CharacterConflateFablic fablic = fablicObj_;
			fablicObj_ = null;
			removeCallback_(fablic,fast);
		}
	}
	
	
	public void removeFromButton()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se058");
        ServiceLocator<SoundPlayer>.Instance.sePlay("se053");
		removeTactics( false );
	}
	
	/// <summary>
	/// Amount 1 disables sub and min. An amount at or above the status amount is clamped to it and
	/// disables add and max; for example, 7 of 5 becomes 5.
	/// </summary>
	void setButton()
	{
		if( amount_ == 1 )
		{
			subButton_.setEnable( false );
			minButton_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
		}
		else
		{
			subButton_.setEnable( true );
			minButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		
		if( amount_ >= sumAmount_ )
		{
			amount_ = sumAmount_;
			addButton_.setEnable( false );
			maxButton_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
		}
		else
		{
			addButton_.setEnable( true );
			maxButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		
	}
    
    /// <summary>
    /// Zero or less removes the row with a sound and skips the change callback. Otherwise setButton
    /// may clamp amount_ before the text, price and change callback use it.
    /// </summary>
    void amountChange()
    {
        if(amount_ <= 0)
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se053");
			
			removeTactics( false );
		}
		else
		{
		
			setButton();
		
			amountText_.Text = amount_.ToString();
			if(isSale_)
			{
				priceText_.Text = SumLongPrice.ToString();
			}
			else
			{
				priceText_.Text = SumPrice.ToString();
			}
		
			changeCallback_( baseObj_ , amount_ );
		}
    }
    
    /// <summary>
    /// delta may be negative, so 1 plus -1 reaches amountChange as 0 and removes the row.
    /// </summary>
    public void addAmount(int delta)
    {
    	amount_ += delta;
		amountChange();
    }

	float floorPrice( float price)
	{
		return Mathf.Floor(price *10) / 10;
    }
	
	
	public void minAmount()
    {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		
		amount_ = 1;
		addButton_.setEnable( true );
		
		amountChange();
    }

	public void maxAmount()
    {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		
		amount_ = sumAmount_;
		addButton_.setEnable( false );
		
		amountChange();
    }
    
	

	public void openChangeAmountCallback( OpenChangeAmountCallback callback )
	{
		openChangeAmountCallback_ = callback;
	}

	/// <summary>
	/// Fires only once a callback is set and the row holds a base.
	/// </summary>
	public void openChangeAmountFromButton()
	{
		if( null != openChangeAmountCallback_ && null != baseObj_ )
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se058");
			openChangeAmountCallback_( this );
		}
	}



	/// <summary>
	/// Shows the four quantity controls and refreshes their enabled states.
	/// </summary>
	public void openChangeAmountButton()
	{
        addButton_.gameObject.SetActiveRecursively(true);
        subButton_.gameObject.SetActiveRecursively(true);
        maxButton_.gameObject.SetActiveRecursively(true);
        minButton_.gameObject.SetActiveRecursively(true);
        setButton();
	}
	
	public void closeChangeAmountButton()
	{
        addButton_.gameObject.SetActiveRecursively(false);
        subButton_.gameObject.SetActiveRecursively(false);
        maxButton_.gameObject.SetActiveRecursively(false);
        minButton_.gameObject.SetActiveRecursively(false);
	}

}
