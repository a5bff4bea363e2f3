/*
 * A list row for one equip item. setText stores the fablic and fills the number, the equip status
 * name and the price, skipping any text field left unassigned. The return button plays two sounds
 * and passes the callback whatever fablic_ holds at click time, so a later setText changes what it
 * reports.
 */
using UnityEngine;

public class DeckSaleEquipObj : MonoBehaviour
{
    public SpriteText number_;
    public SpriteText name_;
    public SpriteText price_;
    
    public UIButton returnButton_;
	CharacterConflateFablic fablic_;
    
    public int resoMode_;
	
	public delegate void Callback( CharacterConflateFablic fablic );
	
	public void setReturnButtonCallback( Callback callback )
	{
		if( null != returnButton_ )
		{
			returnButton_.SetValueChangedDelegate( delegate(IUIObject obj)
			{
				ServiceLocator<SoundPlayer>.Instance.sePlay("se058");
	            ServiceLocator<SoundPlayer>.Instance.sePlay("se053");
				callback( fablic_ );
			});
		}
	}

    public void setText(int number, CharacterConflateFablic fablic , int price)
    {
        fablic_ = fablic;
        
        EquipStatus status = fablic.ParentBase.Status as EquipStatus;

        if( null != number_ )
        {
    		number_.Text = number.ToString();
        }
        if( null != name_ )
        {
			name_.Text = status.Name;
        }
        if( null != price_ )
        {
			price_.Text = price.ToString();
        }
    }
}
