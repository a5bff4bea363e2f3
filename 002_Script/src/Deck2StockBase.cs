/*
 * Card slot view for one base in the two-screen deck: StockFablicSrc holds the
 * CharacterConflateBase the slot stands for, and Deck2StockBase shows that base's name, grade,
 * level and optional attribute and reincarnation icons. A tap or mouse release plays a sound and
 * forwards the base's most recent fablic to the Deck2Back instance, and does nothing when there is
 * none.
 */
using UnityEngine;

/// <summary>
/// 各base用のstock用クラス 
/// </summary>
public class StockFablicSrc : MonoBehaviour
{
    public CharacterConflateBase BaseObj
    {
        set { baseObj_ = value; }
        get { return baseObj_; }
    }
    protected CharacterConflateBase baseObj_;
}

/// <summary>
/// ２画面デッキのBASE用stock用クラス
/// </summary>
public class Deck2StockBase : StockFablicSrc
{
    public PackedSprite attributeSprite_;
    public SimpleSprite baseSprite_;
    public SpriteText name_g;
    public SpriteText grade_g;
    public SpriteText level_g;
    public GameObject timeBonus_g;
    public PackedSprite tropClass_;
    public PackedSprite skillRarity_;
	public PackedSprite reincarSoul_;
    private GameObject settingObj_;

    private Deck2Back deckBack_;

    public GameObject SettingObj
    {
        set { settingObj_ = value; }
        get { return settingObj_; }
    }

    /// <summary>
    /// Optional icons start hidden; SetStatus turns on the ones that apply to the given status.
    /// </summary>
    void Start()
    {
        deckBack_ = Deck2Back.Instance;
        if (null != attributeSprite_)
        {
            attributeSprite_.gameObject.active = false;
        }
        if (null != tropClass_)
        {
            tropClass_.gameObject.active = false;
        }
        if (null != skillRarity_)
        {
            skillRarity_.gameObject.active = false;
        }
        if (null != reincarSoul_)
        {
            Compatibility.setActive(reincarSoul_.gameObject, false);
        }
    }

    void Update()
    {

    }

    public void SetStatus(CharacterStatus status)
    {
        name_g.Text = status.Name;
        grade_g.Text = status.ReincarnationGrade.ToString();
        level_g.Text = status.Level.ToString();
        // The attribute icon is shown only when the sprite has an animation named after the
        // attribute type; otherwise its visibility is left unchanged.
        if (attributeSprite_ != null && attributeSprite_.GetAnim(status.AttributeType.ToString()) != null)
        {
            attributeSprite_.gameObject.active = true;
            attributeSprite_.PlayAnim(status.AttributeType.ToString());
        }
		if(null != reincarSoul_)
		{
			// The reincarnation icon is shown only when the count is above zero, so a count of 0
			// hides it.
			Compatibility.setActive(reincarSoul_.gameObject, (0 < status.ReincarnationCount));
		}
    }

    void OnMouseUp()
    {
        OnGestureTap();
    }

    void OnGestureTap()
    {
        // baseObj_ must be set through BaseObj before any tap, or this line throws a
        // NullReferenceException.
        CharacterConflateFablic selectFablic = baseObj_.LastFablic;

        if (selectFablic != null)
        {
            ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

            deckBack_.onClickCharacterConflateBase(selectFablic);
        }
    }
}
