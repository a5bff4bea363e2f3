/*
 * Runs the detail popup for one character card in the two-screen deck: it sits 4096 units off
 * screen until Open slides it in with a full-screen mask behind it, and Close slides it back. The
 * isOpen_ flag makes both calls one-shot, so repeated Open or Close calls do not shift it twice.
 * Open builds the two status page objects once, copies the card's front texture into the icon and
 * fills page 0 or 1 from the base's status; page 0 also sets up the avatar button and copies the
 * voice button state of the deck preview.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///  ２画面デッキのdetail画面用のstock用クラス
/// </summary>
public class Deck2StockDetail : MonoBehaviour
{

    public UIButton mask_g;
    public GameObject page1_g;
    public GameObject page2_g;

    public SimpleSprite icon_g;

    public UIButton avatarButton_g;
    public GameObject isAvatar_g;
    public List<GameObject> extSkillObject_;

    public UIButton voiceChange_g;

    public CharacterInfoTexts infoTexts_g;

    public DeckScene deckScene_g;
    public DeckMode deckMode_g;
    public CharacterConflatePreview_Character deckPreviewCharacter_g;

    /// <summary>
    /// Scene icon texture, kept so Close can put it back after Open replaces it with the card's
    /// texture.
    /// </summary>
    private Texture defaultTex_;

    private Deck2Back deckBack_;
    private CharacterConflateFablic fablic_;
    private CharacterStatusSprites spritesPage1_;
    private CharacterStatusSprites spritesPage2_;
    private CharacterTableAccessor characterTable_ = null;
    private int nowPage_;
    /// <summary>
    /// World position of the voice object saved by onChangeVoice and restored by closeChageVoice.
    /// </summary>
    private Vector3 voiceChangePos_;

    private bool isOpen_;

    /// <summary>
    /// Resource names of the prefabs instantiated for the two status pages.
    /// </summary>
    private const string infoParamater1_ = "infoCharacterParamater2page1";
    private const string infoParamater2_ = "infoCharacterParamater2page2";

    private const float ScreenOut_ = 4096.0f;

    public bool IsOpen()
    {
        return isOpen_;
    }

    void Start()
    {
        // 奥に配置する
        transform.localPosition = Vector3.forward * -18f;

        // スクリーン外に動かす
        Vector3 tempV;

        tempV = transform.localPosition;
        tempV.x -= ScreenOut_;
        transform.localPosition = tempV;

        // 開いていない
        isOpen_ = false;

        // アイコンテクスチャ退避
        defaultTex_ = icon_g.gameObject.renderer.material.mainTexture;

        // 先にデッキビルド画面が立ち上がっている前提
        deckBack_ = Deck2Back.Instance;
        deckScene_g = deckBack_.deck_g;
        deckMode_g = deckBack_.deckMode_g;
        deckPreviewCharacter_g = deckBack_.deckPreviewCharacter_g;

        // The mask is twice the screen size in each direction so it covers the whole view behind
        // the popup; it stays hidden until Open.
        mask_g.Setup((float)(Screen.width * 2), (float)(Screen.height * 2));
        mask_g.gameObject.active = false;
    }

    void Update()
    {

    }

    public void Open(CharacterConflateFablic fablic, int initPage)
    {
        // 作る
        if (spritesPage1_ == null)
        {
            // Each page prefab is instantiated at most once and then reused; only page 2 also
            // receives the extra skill objects.
            GameObject spritesPage1Prefab = SceneResources.load<GameObject>(infoParamater1_);
            GameObject spritesObj = (GameObject)Instantiate(spritesPage1Prefab);
            spritesPage1_ = spritesObj.GetComponent<CharacterStatusSprites>();
            spritesPage1_.transform.parent = page1_g.gameObject.transform;
            spritesPage1_.transform.localPosition = Vector3.zero;
            spritesPage1_.createSkillObj();
        }

        if (spritesPage2_ == null)
        {
            GameObject spritesPage2Prefab = SceneResources.load<GameObject>(infoParamater2_);
            GameObject spritesObj = (GameObject)Instantiate(spritesPage2Prefab);
            spritesPage2_ = spritesObj.GetComponent<CharacterStatusSprites>();
            spritesPage2_.transform.parent = page2_g.gameObject.transform;
            spritesPage2_.transform.localPosition = Vector3.zero;
            spritesPage2_.createSkillObj();
            spritesPage2_.setExtSkillObjct(extSkillObject_);
        }
		if (characterTable_ == null)
		{
	        characterTable_ = Singleton<CharacterTableAccessor>.Instance;
		}

        // A null fablic or an already open popup skips everything below, so only the one-time
        // setup above runs.
        if (fablic != null && !isOpen_)
        {
            mask_g.gameObject.active = true;

            // 画面内に動かす
            Vector3 tempV = transform.localPosition;
            tempV.x += ScreenOut_;
            transform.localPosition = tempV;

            isOpen_ = true;

            // アイコンの作成
            SimpleSprite baseSprite = fablic.fowardSprite_;

            if (baseSprite != null)
            {
                icon_g.gameObject.renderer.material.mainTexture = baseSprite.gameObject.renderer.material.mainTexture;

                // The icon becomes 120 by 160 from the pixel rectangle at (0, 160); Close switches
                // back to 75 by 75 at (0, 75) with the default texture.
                Vector2 pixelPosition = new Vector2(0f, 160f);

                Vector2 pixelSize = new Vector2(120f, 160f);

                icon_g.Setup(120f, 160f, pixelPosition, pixelSize);
            }

            // fablic_ must be assigned before SetPage, which reads its ParentBase for the avatar
            // check.
            fablic_ = fablic;

            SetPage(initPage);

            CharacterConflateBase baseObj = fablic_.ParentBase;
            CharacterStatus status = (CharacterStatus)baseObj.Status;

            // ステータス
            if (initPage == 0)
            {
                // Only the page given by initPage is filled; any value other than 0 or 1 changes
                // no page visibility and sets no status.
                spritesPage1_.setCharacterStatusSprite(status, characterTable_);
                // 説明文
                infoTexts_g.setCharacterStatusSprite(status, characterTable_);

                // フレーバー文で改行を作る
                string flavor = infoTexts_g.flavorSprite_.text;
                flavor = flavor.Replace("\n", string.Empty);
                // A break is inserted every 40 characters, working from the end so earlier indices
                // stay valid: 95 characters gives (95 - 1) / 40 = 2, breaks at 80 then 40 and
                // lines of 40, 40 and 15, while 80 characters gets one break at 40 and an empty
                // string gets none.
                for (int i = (flavor.Length - 1) / 40; i > 0; i--)
                {
                    flavor = flavor.Insert(i * 40, "\n");
                }
                infoTexts_g.flavorSprite_.Text = flavor;

                // アバター等を視覚的に反映する
                fablic.ParentBase.Deck.ClickCardFablic(fablic);

                // ボイスボタンを連動させる
                if (deckPreviewCharacter_g.voiceChange_.gameObject.active
                    && deckPreviewCharacter_g.voiceChange_.controlState == UIButton.CONTROL_STATE.NORMAL)
                {
                    // The popup's voice button is usable only when the preview's voice button is
                    // both active and in the normal state; otherwise it is disabled.
                    voiceChange_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                }
                else
                {
                    voiceChange_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                }
            }
            // ステータス２
            else if (initPage == 1)
            {
                spritesPage2_.setCharacterStatusSprite(status, characterTable_);
            }
        }
    }

    public void Close()
    {
        // Does nothing unless open, which keeps this shift paired with the one in Open.
        if (isOpen_)
        {
            // 画面外に動かす
            Vector3 tempV = transform.localPosition;
            tempV.x -= ScreenOut_;
            transform.localPosition = tempV;

            isOpen_ = false;

            // アイコンテクスチャ戻す
            icon_g.gameObject.renderer.material.mainTexture = defaultTex_;
            Vector2 pixelPosition = new Vector2(0f, 75f);
            Vector2 pixelSize = new Vector2(75f, 75f);
            icon_g.Setup(75f, 75f, pixelPosition, pixelSize);

            fablic_ = null;

            mask_g.gameObject.active = false;
        }
    }

    /// <summary>
    /// Page 0 shows the avatar marker instead of the button when this card is already the deck's
    /// avatar, then hides the button anyway when canSetAvatar refuses; page 1 only swaps which page
    /// is visible.
    /// </summary>
    private void SetPage(int page)
    {
        if (page == 0)
        {
            nowPage_ = 0;
            page1_g.SetActiveRecursively(true);
            page2_g.SetActiveRecursively(false);

            CharacterConflateBase baseObj = fablic_.ParentBase;

            if (baseObj.Status.Id == deckScene_g.avatar_.AvatarId)
            {
                isAvatar_g.active = true;
                avatarButton_g.gameObject.active = false;
                avatarButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            }
            else
            {
                isAvatar_g.active = false;
                avatarButton_g.gameObject.active = true;
                avatarButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            }

            if (!DeckCharacterInfo.canSetAvatar(baseObj, deckScene_g))
            {
                avatarButton_g.gameObject.active = false;
                avatarButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            }
        }
        else if (page == 1)
        {
            nowPage_ = 1;
            page1_g.SetActiveRecursively(false);
            page2_g.SetActiveRecursively(true);
        }
    }


    /// <summary>
    /// Needs fablic_ to be set, so it only works while the popup is open; it makes this base the
    /// avatar with its latest fablic and switches to the marker the same way SetPage does for the
    /// current avatar.
    /// </summary>
    public void onAvatarButton()
    {
        CharacterConflateBase baseObj = fablic_.ParentBase;

        deckScene_g.avatar_.setAvatar(baseObj.Status.Id, baseObj.LastFablic);

        // ボタンの切替
        isAvatar_g.active = true;
        avatarButton_g.gameObject.active = false;
        avatarButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);

        // SE
        ServiceLocator<SoundPlayer>.Instance.sePlay("se056");
    }

    public void onClosePage()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
        Close();
    }

    public void onChangeVoice()
    {
        // Parenting the voice object to this popup, placing it 10 units back, then parenting it to
        // deckMode_g leaves it at the popup's position but owned by deckMode_g, because setting
        // Transform.parent keeps the world position; closeChageVoice moves it back to the saved
        // position.
        voiceChangePos_ = deckMode_g.voice_.gameObject.transform.position;
        deckMode_g.voice_.gameObject.transform.parent = gameObject.transform;
        deckMode_g.voice_.gameObject.transform.localPosition = Vector3.zero + Vector3.back * 10f;
        deckMode_g.voice_.gameObject.transform.parent = deckMode_g.gameObject.transform;

        deckMode_g.changeVoice();
    }

    public void closeChageVoice()
    {
        deckMode_g.voice_.gameObject.transform.position = voiceChangePos_;
    }
}
