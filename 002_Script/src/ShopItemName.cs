/*
 * Shows a label's text and sets the object's x and y scale while keeping its z scale.
 */
using UnityEngine;

public class ShopItemName : MonoBehaviour {
    
    public SpriteText text_;
    
    public void init (string text) {
        text_.Text = text;
    }

    public void setTextScale(float x, float y)
    {
        Vector3 scale = transform.localScale;
        scale.x = x;
        scale.y = y;
        transform.localScale = scale;
    }
}
