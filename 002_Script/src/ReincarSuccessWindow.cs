/*
 * Result window that shows old and new card and equipment images. It closes through CloseWindow,
 * which is also registered as the mask collision handler in setup. Closing marks the result as ok,
 * runs the optional callback, plays a sound and starts the inherited close coroutine. The four
 * properties replace each object's material main texture.
 */
using UnityEngine;

public class ReincarSuccessWindow : WindowBase {

    public GameObject oldCardObj_;
    public GameObject newCardObj_;

    public GameObject oldEquipObj_;
    public GameObject newEquipObj_;

    public SpriteText msgText_;

    public delegate void closeCallback();
    public closeCallback callback_;

    public override bool setup(WindowController.WindowParameter winParam)
    {
        // Routes mask collisions to CloseWindow, so that path closes with the same result,
        // callback and sound as the button.
        this.setMaskCollisionCallback(CloseWindow);

        return true;

    }

    /// <summary>
    /// The result is set first, then the callback, sound and close coroutine follow in that order.
    /// </summary>
    public void CloseWindow()
    {
        result_.id = WindowController.WindowResultId.ok;

        if (null != this.callback_) {
            this.callback_();
        }
        ServiceLocator<SoundPlayer>.Instance.sePlay("se079");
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
