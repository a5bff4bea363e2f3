/*
 * Shows an IMGUI modal error dialog. The message is laid out with a system-font object, captured
 * into a render texture and drawn over the dialog background, with one or two image buttons below
 * it. show stores the message and callback. setButton and setButton2 choose button textures and
 * rectangles for the layout. OnGUI draws the dialog until a button is clicked. Sizes come from
 * either the Low layout or the Mid layout scaled by ScreenBias. The raw error text is also printed
 * across the top half of the screen.
 */
using UnityEngine;

public class GameRestarterDialog : MonoBehaviour
{
    /// <summary>
    /// The values index lowButton and midButton, so their order must match those arrays.
    /// </summary>
    public enum ButtonType
    {
        End = 0,
        Yes,
        Decide,
    }

    public delegate void Callback();

    public GUISkin skin_;
    private static readonly Rect backGroundLow_ = new Rect(0.0f, 0.0f, 512.0f, 256.0f);
    private static readonly Rect backGroundMid_ = new Rect(0.0f, 0.0f, 768.0f, 384.0f);
    private Rect backGraund_ = new Rect(0.0f, 0.0f, 512.0f, 256.0f);
    private bool isValid_;
    private Callback callback_;
    public AudioClip clickSe_;
    public AudioClip showSe_;

    public AudioClip clickSe2_;

	private Rect buttonNormalRect_ = new Rect(206.0f, 100.0f, 100.0f, 60.0f);
    private static readonly Rect buttonNormalRectLow_ = new Rect(206.0f, 100.0f, 100.0f, 60.0f);
    /// <summary>
    /// Centered horizontally in the 768-wide mid background: x is (768-157)/2 = 305.5 and y is
    /// 384-99-108 = 177, before bias scaling.
    /// </summary>
    private static readonly Rect buttonNormalRectMid_ = new Rect(
        (backGroundMid_.width - 157.0f) / 2.0f, backGroundMid_.height - 99.0f - 108,
        157.0f, 99.0f);
    private static readonly Rect buttonNormalRect1Low_ = new Rect(106.0f, 100.0f, 100.0f, 60.0f);
    private static readonly Rect buttonNormalRect2Low_ = new Rect(306.0f, 100.0f, 100.0f, 60.0f);
    /// <summary>
    /// Two 157-wide buttons sit side by side at x = (768-314)/2-78 = 149 and x = (768+314)/2-78 =
    /// 463, before bias scaling.
    /// </summary>
    private static readonly Rect buttonNormalRect1Mid_ = new Rect(
        (backGroundMid_.width - 314.0f) / 2.0f - 78.0f, backGroundMid_.height - 99.0f - 108,
        157.0f, 99.0f);
    private static readonly Rect buttonNormalRect2Mid_ = new Rect(
        (backGroundMid_.width + 314.0f) / 2.0f - 78.0f, backGroundMid_.height - 99.0f - 108,
        157.0f, 99.0f);
    private Callback callback2_;
    private GUISysfontReplacer sysfont_ = null;
    private RenderingSnapshot snapshot_;
    private Texture texture_;
    private bool bSnapshot_;
    private string message_ = string.Empty;
    private string expmessage_;
    private Rect buttonNormalRect2_;
    private GUIStyle btnStyle2_;

    /// <summary>
    /// Texture base names, indexed by ButtonType. The "_1" suffix selects the normal image and "_3"
    /// selects the hover and pressed image.
    /// </summary>
    public static readonly string[] lowButton = { "mid/sp_ui0_040_010", "ui0_040_008", "ui0_050_002", };
    public static readonly string[] midButton = { "mid/sp_ui0_040_010", "mid/sp_ui0_040_003", "mid/sp_ui0_040_001", };

    private void Awake()
    {
        clickSe_ = Resources.Load("sp/sound/ok_a") as AudioClip;
        clickSe2_ = Resources.Load("cur1_3_44") as AudioClip;

        Configs config = ServiceLocator<Configs>.Instance;
        int fontSize;
        switch (config.Layout)
        {
            case Configs.LayoutType.Low:
                backGraund_ = backGroundLow_;
                fontSize = 18;
                break;
            default:
                backGraund_ = backGroundMid_;
                // The Mid layout scales the background and the font size by ScreenBias. For
                // example, a bias of 1.5 gives a 1152 by 576 background and a font size of 39.
                float bias = ServiceLocator<Configs>.Instance.ScreenBias;
                backGraund_.Set(
                backGraund_.x * bias, backGraund_.y * bias,
                backGraund_.width * bias, backGraund_.height * bias);
                fontSize = (int)(26.0f * bias);
                break;
        }

        sysfont_ = new GUISysfontReplacer(this.gameObject, false);
        // The system-font area is centered on GUISysfontReplacer.ScreenPc and raised by 80 units.
        sysfont_.startSysfontGUI(new Rect(
                GUISysfontReplacer.ScreenPc.x / 2.0f - backGraund_.width / 2.0f,
                GUISysfontReplacer.ScreenPc.y / 2.0f - backGraund_.height / 2.0f - 80.0f,
                backGraund_.width, backGraund_.height),
                -0.2f, skin_.GetStyle("Box"),
                SysFontText.PivotAlignment.MiddleCenter, true);
        sysfont_.sysFontText().FontSize = fontSize;
        sysfont_.sysFontText().IsBold = true;

        texture_ = null;
        btnStyle2_ = null;
    }

    /// <summary>
    /// Nothing is drawn here. Setting isValid_ enables OnGUI, and clearing bSnapshot_ makes the
    /// next Update re-render the message texture.
    /// </summary>
    public void show(string msg, Callback callback, string error = "")
    {
        expmessage_ = error;
        message_ = msg;
        callback_ = callback;
        isValid_ = true;

        ServiceLocator<SoundPlayer>.Instance.sePlay(showSe_, 1.0f, false);

        sysfont_.updateSysfont(message_);

        bSnapshot_ = false;
    }

    public void setButton(ButtonType type)
    {
        Configs config = ServiceLocator<Configs>.Instance;
        string path = config.Language + "/ErrorDialog/texture/";
        Texture2D btex;
        switch (config.Layout)
        {
            case Configs.LayoutType.Low:
                // This writes into skin_ itself, so the textures apply to every later button drawn
                // with this skin.
                skin_.button.normal.background = Resources.Load(path + lowButton[(int)type] + "_1") as Texture2D;
                skin_.button.active.background = skin_.button.hover.background =
                    (btex = Resources.Load(path + lowButton[(int)type] + "_3") as Texture2D);
                buttonNormalRect_ = buttonNormalRectLow_;
                break;
            default:
                skin_.button.normal.background = Resources.Load(path + midButton[(int)type] + "_1") as Texture2D;
                skin_.button.active.background = skin_.button.hover.background =
                    (btex = Resources.Load(path + midButton[(int)type] + "_3") as Texture2D);
                buttonNormalRect_ = buttonNormalRectMid_;
                float bias = ServiceLocator<Configs>.Instance.ScreenBias;
                buttonNormalRect_.Set(
                buttonNormalRect_.x * bias, buttonNormalRect_.y * bias,
                buttonNormalRect_.width * bias, buttonNormalRect_.height * bias);
                break;
        }
    }

    public void setButton2(ButtonType type, GameRestarterDialog.Callback callback)
    {
        Configs config = ServiceLocator<Configs>.Instance;
        string path = config.Language + "/ErrorDialog/texture/";

        // The second button gets its own copy of skin_.button, so its textures do not replace the
        // first button's.
        btnStyle2_ = new GUIStyle(skin_.button);

        Texture2D btex;
        switch (config.Layout)
        {
            case Configs.LayoutType.Low:
                btnStyle2_.normal.background = Resources.Load(path + lowButton[(int)type] + "_1") as Texture2D;
                btnStyle2_.active.background = btnStyle2_.hover.background =
                    (btex = Resources.Load(path + lowButton[(int)type] + "_3") as Texture2D);
                // Two-button mode moves the first button to the left slot, overwriting the rect
                // that setButton picked. setButton2 must therefore be called after setButton.
                buttonNormalRect_ = buttonNormalRect1Low_;
                buttonNormalRect2_ = buttonNormalRect2Low_;
                break;
            default:
                btnStyle2_.normal.background = Resources.Load(path + midButton[(int)type] + "_1") as Texture2D;
                btnStyle2_.active.background = btnStyle2_.hover.background =
                    (btex = Resources.Load(path + midButton[(int)type] + "_3") as Texture2D);
                buttonNormalRect_ = buttonNormalRect1Mid_;
                buttonNormalRect2_ = buttonNormalRect2Mid_;
                float bias = ServiceLocator<Configs>.Instance.ScreenBias;
                buttonNormalRect_.Set(
                buttonNormalRect_.x * bias, buttonNormalRect_.y * bias,
                buttonNormalRect_.width * bias, buttonNormalRect_.height * bias);
                buttonNormalRect2_.Set(
                buttonNormalRect2_.x * bias, buttonNormalRect2_.y * bias,
                buttonNormalRect2_.width * bias, buttonNormalRect2_.height * bias);
                break;
        }

        callback2_ = callback;
    }

    private void OnGUI()
    {
        if (!isValid_) { return; }

        GUISkin tmpSkin = GUI.skin;

        // A depth of -500 draws this GUI in front of GUI code with higher depth values.
        GUI.depth = -500;

        GUI.skin = skin_;

        // The group is centered on the screen, and the background and button rects that follow are
        // relative to it.
        Rect buttonRect = new Rect(
            Screen.width / 2 - backGraund_.width / 2.0f,
            Screen.height / 2 - backGraund_.height / 2.0f,
            backGraund_.width, backGraund_.height);
        GUI.BeginGroup(buttonRect);

        GUI.SetNextControlName(this.gameObject.name);

        GUISysfontReplacer.FontColor colSave = new GUISysfontReplacer.FontColor(GUI.skin.GetStyle("Box"));
        GUI.Box(backGraund_, string.Empty);

        if (texture_ != null)
        {
            GUI.DrawTexture(new Rect(0.0f, 0.0f, backGraund_.width, backGraund_.height), texture_);
        }

        colSave.resumeColor();

        // isValid_ is cleared before the callback runs, so the dialog stops drawing even if the
        // object survives the callback.
        if (GUI.Button(buttonNormalRect_, string.Empty))
        {
            isValid_ = false;

            ServiceLocator<SoundPlayer>.Instance.sePlay(clickSe_, 1.0f, false);

            callback_();
        }

        if (btnStyle2_ != null)
        {
            // The skin's button style is swapped only while the second button is drawn, then
            // restored.
            GUIStyle saveStyle = GUI.skin.button;
            GUI.skin.button = btnStyle2_;
            if (GUI.Button(buttonNormalRect2_, string.Empty))
            {
                isValid_ = false;

                ServiceLocator<SoundPlayer>.Instance.sePlay(clickSe2_, 1.0f, false);

                callback2_();
            }
            GUI.skin.button = saveStyle;
        }

        GUI.EndGroup();

        GUI.skin = tmpSkin;

        // These are drawn outside the group with the caller's skin, and cover the top half of the
        // screen with the raw error text.
        GUI.Box(new Rect(0.0f, 0.0f, Screen.width, Screen.height / 2), string.Empty);
        GUI.Label(new Rect(8f, 8f, Screen.width - 16f, Screen.height / 2), expmessage_);
    }

    void Update()
    {
        // This runs once after each show, and also on the first frame, since bSnapshot_ starts
        // false. It positions the font object for the layout, then renders it into a texture the
        // size of the background. The callback stores that texture for OnGUI.
        if (!bSnapshot_)
        {
            sysfont_.updateSysfont(message_);

            snapshot_ = new RenderingSnapshot();

            GameObject fontObject = sysfont_.fontObject();
            Configs config = ServiceLocator<Configs>.Instance;
            switch (config.Layout)
            {
                case Configs.LayoutType.Low:
                    fontObject.transform.localPosition =
                        new Vector3(0.0f, 76.0f, 1.0f);
                    break;
                default:
                    float bias = ServiceLocator<Configs>.Instance.ScreenBias;
                    fontObject.transform.localPosition =
                        new Vector3(0.0f, 90.0f * bias, 1.0f);
                    break;
            }
            snapshot_.process(fontObject, (int)backGraund_.width, (int)backGraund_.height,
                RenderTextureFormat.ARGB32, delegate(Texture texture) {
                    texture_ = texture;
                }
            );

            bSnapshot_ = true;
        }
    }

    void OnDestroy()
    {
        // The snapshot is a RenderTexture, and its memory is released when the dialog is
        // destroyed.
        if (texture_ != null)
        {
            ((RenderTexture)(texture_)).Release();
            texture_ = null;
        }
    }
}
