/*
 * Shows a text message on a sprite background that fades and then removes itself. Awake caches the
 * text, the sprite and the sprite's material. Start sizes the sprite to fit the text. After time_
 * seconds, both the material and the object are destroyed, while Update fades the colours every
 * frame.
 */
using UnityEngine;
using System.Collections;

public class FadeMsgSprite : MonoBehaviour {	
	public Color	textColor_ = new Color();
	public float	time_ = 0;
		
	SpriteText		text_ = null;
	SpriteRoot		sprite_ = null;
	float			passTime_ = 0;
	Color			spriteStartColor_ = new Color();
	Material		spriteMaterial_ = null;
	
	public string Text {
		get {
			return text_.Text;
		}

		set {
			text_.Text = value;
		}
    }

	void Awake ()
    {
        text_ 	= GetComponentInChildren<SpriteText>();
		sprite_ = GetComponent<SpriteRoot>();

		text_.Color = textColor_;
		spriteStartColor_ = sprite_.renderer.material.color;
		spriteMaterial_ = sprite_.renderer.material;
    }	
	
	IEnumerator Start()
	{
		sprite_.SetSize(text_.GetScreenWidth(text_.Text) * text_.transform.localScale.x + 20, 26);
		
		yield return new WaitForSeconds(time_);
	
					
		Destroy(spriteMaterial_);
		Destroy(gameObject);
	}

    void Update()
	{
	    passTime_ += Time.deltaTime;

        // The lerp factor only reaches about 0.5 by time_, so both colours are half faded at
        // destruction. For example, time_ 2 and passTime_ 1 give 0.25.
        text_.Color = Color.Lerp(textColor_, Color.clear, passTime_ / time_ / 2f);
		spriteMaterial_.color = Color.Lerp(spriteStartColor_, Color.clear, passTime_ / time_ / 2f);
	}
}
