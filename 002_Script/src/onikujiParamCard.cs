/*
 * Shows a prize item's name and description. With an amount above one, the name gets a space, the
 * SYSTEM_MSG_CROSS text and the count, e.g. amount 3 appends that text and "3".
 */
using UnityEngine;

public class onikujiParamCard : MonoBehaviour {

    public SpriteText name_g;
    public SpriteText desc_g;

    onikujiWork.PrizeData data_;

    public void init( onikujiWork.PrizeData prizeData ) {
        data_ = prizeData;

        var itemsAccessor = Singleton<ItemsTableAccessor>.Instance;
        string itemName = itemsAccessor.getName( data_.id );
        if( 1 < data_.amount ) {
            var messageAccessor = Singleton<MessageTableAccessor>.Instance;
            name_g.Text = itemName + " " + messageAccessor.getMessage("SYSTEM_MSG_CROSS") + data_.amount.ToString();
        }
        else {
            name_g.Text = itemName;
        }

        desc_g.Text = itemsAccessor.getDesc( data_.id );

        update();
    }

    public void update() {

    }
}
