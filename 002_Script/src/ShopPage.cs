/*
 * Shop page label that initialises its text with its assigned font prefab.
 */
using UnityEngine;

public class ShopPage : CommonText
{
    public PackedSprite pageBase;
    public GameObject prefabFont;

    public void init(string name)
    {
        this.init(name, this.prefabFont);
    }
}
