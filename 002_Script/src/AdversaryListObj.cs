/*
 * List entry for one adversary: setUp must run after Awake to store the data and fill the status
 * sprites. A click plays a sound, hands the data to the shared EnemyDeck and moves the shared
 * selection frame over this entry.
 */
using UnityEngine;

public class AdversaryListObj : MonoBehaviour 
{
    StatusSprites sprites_;
    AdversaryData data_;
    public AdversaryData Data { get { return data_; } }
    EnemyDeck enemy_;
    CountrySettingAccessor accessor_;
    PackedSprite selectingFrame_;

	void Awake()
	{
        sprites_=GetComponent<StatusSprites>();
    }

    public void setUp(AdversaryData data, EnemyDeck deck, CountrySettingAccessor accessor, PackedSprite selecting)
    {
        data_ = data;
        sprites_.setUp(data, accessor);
        enemy_ = deck;
        accessor_ = accessor;
        selectingFrame_ = selecting;
    }

    void OnMouseDown()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        enemy_.setEnemy(data_, accessor_);
        // The frame sits one unit along negative z from this entry.
        selectingFrame_.transform.position = transform.position + Vector3.back;
    }
}
