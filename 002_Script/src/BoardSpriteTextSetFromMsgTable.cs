/*
 * Creates a text sprite from a font prefab under this control and fills it from the message table.
 * Awake builds the text and links it into the control on the same object, Start loads the message
 * named by msgName_, and MsgName switches messages later. The text object is destroyed together
 * with this component.
 */
using UnityEngine;

/** ボードのテキスト用（テーブル参照→プレハブ内のリソースを参照させる）
 */
public class BoardSpriteTextSetFromMsgTable : MonoBehaviour {
    public string msgName_;
    public SpriteText.Anchor_Pos anchor_ = SpriteText.Anchor_Pos.Middle_Center;
    public SpriteText.Alignment_Type alignment_;
    public bool multiline_ = true;
    public string fontPrefab_ = "font12";

    private SpriteText spriteText_;

    void Awake() {
        GameObject fontObj = SceneResources.load<GameObject>(fontPrefab_);
        GameObject textObj = Instantiate(fontObj) as GameObject;
        textObj.transform.parent = transform;
        textObj.transform.localPosition = new Vector3(0, 0, -1);
        textObj.transform.localRotation = Quaternion.identity;
        spriteText_ = textObj.GetComponent<SpriteText>();
        spriteText_.SetAnchor(anchor_);
        spriteText_.SetAlignment(alignment_);
        spriteText_.multiline = multiline_;

        // 逆参照
        AutoSpriteControlBase autoSprite = GetComponent<AutoSpriteControlBase>();
        // Requires an AutoSpriteControlBase on the same object, which receives the new text as its
        // spriteText.
        autoSprite.spriteText = spriteText_;
    }

    // Use this for initialization
    void Start() {
        // An empty msgName_ leaves the prefab's text unchanged.
        if (msgName_.Length > 0) {
            spriteText_.Text = Singleton<MessageTableAccessor>.Instance.getMessage(msgName_);
        }
    }

    void OnDestroy() {
        if (spriteText_ != null) {
            Destroy(spriteText_.gameObject);
        }
    }

    /// <summary>
    /// Looks up and applies the message at once, so it can be used only after Awake has created
    /// spriteText_.
    /// </summary>
    public string MsgName {
        set {
            msgName_ = value;
            spriteText_.Text = Singleton<MessageTableAccessor>.Instance.getMessage(msgName_);
        }
    }
}
