/*
 * Fills a row's labels from a card's status and makes its return button hand that card back to a
 * callback. setText reads CharacterStatus and setTextEquip reads EquipStatus, each by direct cast,
 * so the status must be of that type or the cast throws. One of them must run before the button is
 * pressed, since the callback receives the stored card.
 */
using UnityEngine;

public class DeckPostCharacterObj : MonoBehaviour
{
    public delegate void Callback(CharacterConflateFablic fablic);

    public SpriteText number_;

    public SpriteText level_;

    public SpriteText name_;

    public PackedSprite type_;

    public UIButton returnButton_;

    private CharacterConflateFablic fablic_;

    protected void setText(int number, CharacterConflateFablic fablic)
    {
        this.number_.Text = number.ToString();
        this.fablic_ = fablic;
        CharacterStatus characterStatus = (CharacterStatus)fablic.ParentBase.Status;
        // Grade 2 and level 35 give "G 2 / Lv 35".
        this.level_.Text = "G " + characterStatus.ReincarnationGrade + " / Lv " + characterStatus.Level;
        this.name_.Text = characterStatus.Name;
        this.type_.PlayAnim(characterStatus.AttributeType.ToString());
    }

    protected void setTextEquip(int number, CharacterConflateFablic fablic)
    {
        this.number_.text = number.ToString();
        this.fablic_ = fablic;
        EquipStatus equipStatus = (EquipStatus)fablic.ParentBase.Status;
        this.level_.Text = "G " + equipStatus.Grade + " / Lv " + equipStatus.Level;
        this.name_.Text = equipStatus.Name;
    }

    public void setReturnButtonCallback(DeckPostCharacterObj.Callback callback)
    {
        this.returnButton_.SetValueChangedDelegate(delegate
            {
                ServiceLocator<SoundPlayer>.Instance.sePlay("se058");
                ServiceLocator<SoundPlayer>.Instance.sePlay("se053");
                callback(this.fablic_);
            });
    }
}
