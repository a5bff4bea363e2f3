/*
 * Shows an editable or read-only text box for the board. An IMGUI field drawn in OnGUI takes the
 * typing but renders its text transparent, while a SysFontText child, positioned once in Awake,
 * draws the characters. Both share BoardInput: OnGUI writes it, and Update copies it into the
 * SysFontText every frame. OnGUI converts world positions to GUI coordinates through the render
 * camera so the field lines up with this object or baseObject, and it clips input to boardInputMax
 * characters. Fonts and colours come from boardSkin_, which must be assigned.
 */
using UnityEngine;
using System.Collections;
/** 掲示板用テキストフィールド
  * usage:
  *  1. BaseObjectセットで固定サイズ表示したい
  *    - Awake時にInputFieldのサイズをNGUI等を基準に初期化
  *    - OnGUI時にはBaseObjectのWorld座標を基準に固定位置に移動
  *    - Manual:
  *      o NGUI上のオブジェクト（必ずスプライト付きで）を作成（以下、NGUIObjと表示）
  *      o レイアウトしたいBoardTextFieldスクリプトを作成（以下、BtfObjと表示）
  *      o NGUIObjにBtfObjを追加
  *      o NGUIObjを基準に固定映えフィールドを配置する
  *
  *  2. MovingObjectを基準に動的にレイヤ移動させる
  *    - OnGUI時にレイヤ移動してInputFieldを配置
  *    - 最初のLayout指定を基準にしているのでフレーム毎に位置が変更されることはない
  *    - ※仕様：isBaseObjectを設定する
  *    - Manual:
  *      o レイアウトしたいBoardTextFieldスクリプトを作成（以下、BtfObjと表示）
  *      o FieldXYW（基準位置X、Y、W）とFieldH（H）をBtfObjにて調整
  *
  *  3. 想定外
  *    - InputField上にレンダーカメラはないので入力はあまりうまくいかない
  */
public class BoardTextField : MonoBehaviour {
    public string boardTextFieldName = "BoardTextField";
    public int inputFieldX_ = 0;
    public int inputFieldY_ = 0;
    public int inputFieldW_ = 32;
    public int inputFieldH_ = 32;
    private Rect inputRect_;
    /// <summary>
    /// Maximum number of characters kept in BoardInput.
    /// </summary>
    public int boardInputMax = 1000;
    public string boardInput_ = string.Empty;
    /// <summary>
    /// Set the first time the field gains focus; until then, gaining focus clears the input.
    /// </summary>
    private bool firstFocus = false;
    public bool isEdit_ = false;
    public bool isMultiLine_ = false;
    public TextAnchor textAlignment_ = TextAnchor.UpperLeft;
    public GUISkin boardSkin_;
    public GameObject baseObject = null;
    /// <summary>
    /// With no baseObject, setting this makes this object's own position the anchor in OnGUI. In
    /// startSysfont, leaving it false offsets the text by this object's position instead.
    /// </summary>
    public bool isBaseObject;
    public Camera renderCamera_;

    private bool isConnecting = true;

    /// <summary>
    /// Delay in seconds that sendBoardMessage waits after a non-empty message.
    /// </summary>
    private const float statementIntarval = 1.0f;

    // フォント関連
    private GameObject fontObject_;

    /// <summary>
    /// Pivot, position, size, multiline and colours are read once here from the inspector values
    /// and are not re-read when Edit or Multiline change later.
    /// </summary>
    void Awake() {
        fontObject_ = new GameObject("SysFont");
        fontObject_.transform.parent = transform;
        fontObject_.transform.localPosition = Vector3.zero;
        fontObject_.AddComponent<SysFontText>();
        startSysfont();
    }

    void Start() {
        // OnGUI draws nothing until this is set.
        GUIOn = true;
        updateSysfont();
    }

    void Update() {
        updateSysfont();
    }
    void OnGUI() {
        if (GUIOn == false) {
            return;
        }

        GUISkin saveSkin = GUI.skin;
        GUI.depth = 3;

        Camera renderCamera;
        if (renderCamera_ == null) {
            renderCamera = Camera.mainCamera;
        } else {
            renderCamera = renderCamera_;
        }
        Plane cameraPlane = new Plane(renderCamera.transform.forward,
                                       renderCamera.transform.position);
        float cameraPlaneDistance = cameraPlane.GetDistanceToPoint(transform.position);
        // World distance covered by one screen pixel at this object's depth. If a pixel spans 2
        // world units, the GUI matrix scales by 0.5, so GUI rectangles can be given in world
        // units.
        float oneScreenPixelInWorldPixel = Vector3.Distance(renderCamera.ScreenToWorldPoint(new Vector3(0, 1, cameraPlaneDistance)),
                                                       renderCamera.ScreenToWorldPoint(new Vector3(0, 0, cameraPlaneDistance)));
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1 / oneScreenPixelInWorldPixel, 1 / oneScreenPixelInWorldPixel, 1));

        Vector2 screenViewHalfSize;
        // Half the view size in those units is the screen centre in GUI space.
        screenViewHalfSize.x = renderCamera.pixelWidth * oneScreenPixelInWorldPixel / 2;
        screenViewHalfSize.y = renderCamera.pixelHeight * oneScreenPixelInWorldPixel / 2;

        // カメラの現在地を加味する
        if (baseObject != null) {
          // World y grows upward while GUI y grows downward, so x is added and y subtracted. A
          // centre of (480, 320) with baseObject at (100, 50) gives (580, 270).
          screenViewHalfSize.x += baseObject.transform.position.x;
          screenViewHalfSize.y -= baseObject.transform.position.y;
        } else if (isBaseObject) {
          screenViewHalfSize.x += this.gameObject.transform.position.x;
          screenViewHalfSize.y -= this.gameObject.transform.position.y;
        }

        // The field offset is relative to that anchor: inputFieldX_ -100 and inputFieldY_ 20
        // applied to the point above give a rectangle at (480, 290).
        inputRect_ = new Rect(inputFieldX_ + screenViewHalfSize.x, inputFieldY_ + screenViewHalfSize.y, inputFieldW_, inputFieldH_);
        // Copies the board cursor colour into the active skin; the skin reference itself is
        // restored at the end.
        GUI.skin.settings.cursorColor = boardSkin_.settings.cursorColor;

        // The field is drawn only while both isConnecting and isEdit_ are set; otherwise it cannot
        // take focus or input.
        if (isConnecting && isEdit_) {
            GUI.SetNextControlName(boardTextFieldName);
            // TextFieldStyle is the skin's own style, so its text colour is saved and restored
            // around the draw to leave the skin unchanged.
            TextFieldStyle.alignment = textAlignment_;
            Color tmpColor = TextFieldStyle.normal.textColor;
            TextFieldStyle.normal.textColor = new Color(0, 0, 0, 0); // フィールドは非表示
            if (isMultiLine_) {
                // The control may hold one character more than boardInputMax, and the check below
                // trims it back; with 1000, a 1001-character value is cut to 1000.
                BoardInput = GUI.TextArea (inputRect_, BoardInput, (boardInputMax + 1), TextFieldStyle);
            } else {
                BoardInput = GUI.TextField(inputRect_, BoardInput, (boardInputMax + 1), TextFieldStyle);
            }
            TextFieldStyle.normal.textColor = tmpColor;

            // The first time focus lands on this named control, whatever text was already there is
            // discarded.
            if (firstFocus == false) {
                if (GUI.GetNameOfFocusedControl() == boardTextFieldName) {
                    BoardInput = string.Empty;
                    firstFocus = true;
                }
            }

            if (BoardInput.Length > boardInputMax) {
                BoardInput = BoardInput.Substring(0, boardInputMax);
            }
        }
        else if (firstFocus && isConnecting == false) {
            firstFocus = false;
        }

        GUI.skin = saveSkin;
    }

    public int TextFieldWidth {
        get {
            return inputFieldW_;
        }
    }

    /// <summary>
    /// Returns the skin's textField style itself, so any change to it changes boardSkin_.
    /// </summary>
    public GUIStyle TextFieldStyle {
        get {
            return boardSkin_.textField;
        }
    }

    public string BoardInput {
        get {
            return boardInput_;
        }
        set {
            boardInput_ = value;
        }
    }

    /// <summary>
    /// テキストフィールドをクリアにします
    /// </summary>
    public void clear() {
        BoardInput = string.Empty;
    }

    public bool GUIOn {
        get;
        set;
    }

    public bool Edit {
        get {
            return isEdit_;
        }
        set {
            isEdit_ = value;
        }
    }

    public bool Multiline {
        get {
            return isMultiLine_;
        }
        set {
            isMultiLine_ = value;
        }
    }

    /// <summary>
    /// Logs the input and then waits statementIntarval seconds, but only when isConnecting is set
    /// and the input is not empty.
    /// </summary>
    private IEnumerator sendBoardMessage() {
        Debug.Log(System.Reflection.MethodInfo.GetCurrentMethod().Name + " " + BoardInput);

        if (!isConnecting) {
            yield break;
        }

        if (BoardInput.Length == 0) {
            yield break;
        }

        yield return new WaitForSeconds(statementIntarval); // 直近の単語保護
    }

    /// <summary>
    /// フォント設定時の初期化
    /// </summary>
    private void startSysfont() {
        SysFontText _sysFont = fontObject_.GetComponent<SysFontText>();

        // Each of the nine TextAnchor values maps to the matching SysFontText pivot.
        switch (textAlignment_) {
        case TextAnchor.UpperLeft:
            _sysFont.Pivot = SysFontText.PivotAlignment.TopLeft;
            break;
        case TextAnchor.LowerLeft:
            _sysFont.Pivot = SysFontText.PivotAlignment.BottomLeft;
            break;
        case TextAnchor.UpperRight:
            _sysFont.Pivot = SysFontText.PivotAlignment.TopRight;
            break;
        case TextAnchor.LowerRight:
            _sysFont.Pivot = SysFontText.PivotAlignment.BottomRight;
            break;
        case TextAnchor.UpperCenter:
            _sysFont.Pivot = SysFontText.PivotAlignment.Top;
            break;
        case TextAnchor.LowerCenter:
            _sysFont.Pivot = SysFontText.PivotAlignment.Bottom;
            break;
        case TextAnchor.MiddleLeft:
            _sysFont.Pivot = SysFontText.PivotAlignment.Left;
            break;
        case TextAnchor.MiddleRight:
            _sysFont.Pivot = SysFontText.PivotAlignment.Right;
            break;
        case TextAnchor.MiddleCenter:
            _sysFont.Pivot = SysFontText.PivotAlignment.Center;
            break;
        default:
            _sysFont.Pivot = SysFontText.PivotAlignment.Left;
            break;
        }

        // カメラの現在地を加味する
        Vector2 screenPos = new Vector2(inputFieldX_, -inputFieldY_);
        // With a baseObject, the text is shifted by the base object's position relative to this
        // one.
        if (baseObject != null) {
            screenPos.x += baseObject.transform.position.x - this.gameObject.transform.position.x;
            screenPos.y -= baseObject.transform.position.y - this.gameObject.transform.position.y;
        } else if (isBaseObject == false) {
            screenPos.x -= this.gameObject.transform.position.x;
            screenPos.y -= this.gameObject.transform.position.y;
        }
        fontObject_.transform.localPosition = new Vector3(screenPos.x, screenPos.y, -0.01f);

        // The wrapping bounds match the field size.
        _sysFont.MaxWidthPixels = inputFieldW_;
        _sysFont.MaxHeightPixels = inputFieldH_;
        _sysFont.IsMultiLine = isMultiLine_;
        GUIStyle _style;
        // Editable fields take font colour and size from the text field style; read-only ones take
        // them from the label style.
        if (isEdit_) {
            _style = TextFieldStyle;
        }
        else {
            _style = boardSkin_.label;
        }
        _sysFont.FontColor = _style.normal.textColor;
        _sysFont.FontSize = _style.fontSize;
    }

    /// <summary>
    /// Called from Start and every Update, so the rendered text follows BoardInput.
    /// </summary>
    private void updateSysfont() {
        SysFontText _sysFont = fontObject_.GetComponent<SysFontText>();
        _sysFont.Text = BoardInput;
    }
}
