/*
 * Base for effects applied to all SpriteRoot and SpriteText components under this object. Start
 * collects them once. Each Update asks cbCompare whether to apply, then calls cbUpdateRoot per
 * sprite and cbUpdateText per text. The default hooks do nothing but return true.
 */
using UnityEngine;

public class SpriteRootAnimControl : MonoBehaviour
{
    public SpriteRoot[] spriteRoot_ = new SpriteRoot[0];
    public SpriteText[] spriteText_ = new SpriteText[0];


	void Start ()
	{
        // These arrays replace any assigned in the inspector, and children added after Start are
        // not included.
        spriteRoot_ = gameObject.GetComponentsInChildren<SpriteRoot>();
        spriteText_ = gameObject.GetComponentsInChildren<SpriteText>();
	}

	void Update ()
	{
        if (cbCompare())
        {
            foreach (SpriteRoot root in spriteRoot_)
            {
                cbUpdateRoot(root);
            }

            foreach (SpriteText text in spriteText_)
            {
                cbUpdateText(text);
            }
        }
	}

    protected virtual void cbUpdateRoot(SpriteRoot sroot_)
    { }

    protected virtual void cbUpdateText(SpriteText stext_)
    { }

    protected virtual bool cbCompare()
    {return true;}
}
