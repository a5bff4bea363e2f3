/*
 * Adds a price field to the inherited row, set after the base setText fills number and fablic.
 */
using UnityEngine;
 
public class DeckSaleFablicObj : DeckPostCharacterObj
{
    public SpriteText price_;
    
    public int resoMode_;

    public void setText(int number, CharacterConflateFablic fablic , int price)
    {
        setText(number,fablic);
        price_.Text = price.ToString();
    }
}
