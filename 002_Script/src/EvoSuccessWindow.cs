/*
 * Result window that shows old and new card and equipment images. The four write-only properties
 * replace the main texture on each object's material. CloseWindow marks the result as ok, runs the
 * optional callback, plays a sound and then starts the inherited close coroutine with no delay.
 */
using UnityEngine;

public class EvoSuccessWindow : WindowBase {

    public GameObject oldCardObj_;
    public GameObject newCardObj_;

    public GameObject oldEquipObj_;
    public GameObject newEquipObj_;

    public SpriteText msgText_;

    public delegate void closeCallback();
    public closeCallback callback_;

    /// <summary>
    /// Needs nothing from the parameters and always reports success.
    /// </summary>
    public override bool setup(WindowController.WindowParameter winParam)
    {
        return true;

    }

    public void CloseWindow()
    {
        // The result is set before the callback runs and before the window starts closing.
        result_.id = WindowController.WindowResultId.ok;

        if (null != this.callback_) {
            this.callback_();
        }
        ServiceLocator<SoundPlayer>.Instance.sePlay("se079");
        // Starts the base class coroutine "close" by name, passing 0 as its argument.
        StartCoroutine("close", 0f);
    }

    public Texture OldTexture {
        set {
            this.oldCardObj_.renderer.material.mainTexture = value;
        }
    }

    public Texture NewTexture {
        set {
            this.newCardObj_.renderer.material.mainTexture = value;
        }
    }

    public Texture OldEquipTexture {
        set {
            this.oldEquipObj_.renderer.material.mainTexture = value;
        }
    }

    public Texture NewEquipTexture {
        set {
            this.newEquipObj_.renderer.material.mainTexture = value;
        }
    }

}
