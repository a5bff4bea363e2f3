/// <summary>
/// Shows a character's detail panel. Unity's Start must run before start(baseObj), because it
/// creates the status sprites under spriteBase_, finds the deck scene and an optional reincarnation
/// button, and hides the panel. start shows the panel, shows the avatar button or the avatar
/// marker, and hides the button unless canSetAvatar passes: a deck-eligible character code and Make
/// mode. It fills the status displays and loads the bust texture asynchronously into the bust,
/// shadow and name sprites. end cancels a pending load and hides the panel, and Space toggles the
/// flavor elements. goReincarInfo opens the reincarnation dialog and disables its button while the
/// dialog is open.
/// </summary>
public class DeckCharacterInfo : UnityEngine.MonoBehaviour
{
    private const string infoParamater_ = "infoCharacterParamater";

	public SimpleSprite				characterBustSprite_;
	public SimpleSprite				characterShadowSprite_;
	public SimpleSprite				characterNameSprite_;
	public UIButton					avatarButton_;
	public PackedSprite				isAvatar_;
	public UnityEngine.GameObject	flavorBg_;
	public UnityEngine.GameObject	spriteBase_;	// パワーアップ、スキル表示用
	public DeckReincarInfo			reincarInfo_ = null;	// 強化合宿情報ダイアログ
	public UIButton					reincarInfoButton_;		// 強化合宿情報ダイアログボタン

	private CharacterStatusSprites	sprites_;		// パワーアップ、スキル表示用
	public CharacterInfoTexts infos_ = null;
	private CharacterConflateBase baseObj_;
    private CharacterTableAccessor characterTable_ = null;
    private DeckScene deckScene_ = null;
    private uint handle1_;
    private uint handle2_;
    private bool isLoading1_ = false;
    private bool isLoading2_ = false;
    private bool onFlavor_ = true;
    
    void Start()
    {
		this.sprites_ = ((UnityEngine.GameObject)Instantiate(SceneResources.load<UnityEngine.GameObject>(infoParamater_))).GetComponent<CharacterStatusSprites>();
		this.sprites_.transform.parent = spriteBase_.transform;
		this.sprites_.transform.localPosition = UnityEngine.Vector3.zero;	// これでうまくいく
		this.sprites_.createSkillObj();
		
		base.gameObject.SetActiveRecursively(false);
        this.characterTable_ = Singleton<CharacterTableAccessor>.Instance;
        this.deckScene_ = base.transform.parent.GetComponent<DeckScene>();
        
		UnityEngine.Transform reincarInfoButtonTransform = base.transform.FindChild("reincarInfoButton");
		if (null != reincarInfoButtonTransform)
		{
			this.reincarInfoButton_ = reincarInfoButtonTransform.GetComponent<UIButton>();
		}
    }
    
    public void start(CharacterConflateBase baseObj)
    {
        this.onFlavor_ = true;
        this.baseObj_ = baseObj;
        this.flavorBg_.active = true;
        
        base.gameObject.SetActiveRecursively(true);

        this.characterBustSprite_.gameObject.active = false;
        this.characterShadowSprite_.gameObject.active = false;
        this.characterNameSprite_.gameObject.active = false;
        
        this.setAvatarButton(baseObj.Status.Id == deckScene_.avatar_.AvatarId ? true : false);
		if (!canSetAvatar(baseObj, this.deckScene_))
		{
		    this.avatarButton_.gameObject.active = false;
		}
        CharacterStatus status = (CharacterStatus)baseObj.Status;
        this.sprites_.setCharacterStatusSprite(status, this.characterTable_);
        this.infos_ .setCharacterStatusSprite(status, this.characterTable_);
        string imageName = this.characterTable_.getImageName(status.BaseCardId, status.Grade, "_3_01");
        string assetname = this.characterTable_.getAssetName(status.BaseCardId, status.Grade);
        this.isLoading1_ = true;
        this.handle1_ = ServiceLocator<AsyncAssetLoader>.Instance.load(assetname, imageName, string.Empty, delegate(UnityEngine.Texture2D texture)
		{
            this.isLoading1_ = false;
            this.characterBustSprite_.renderer.material.mainTexture = texture;
            this.characterShadowSprite_.renderer.material.mainTexture = texture;
            this.characterBustSprite_.gameObject.active = true;
            this.characterShadowSprite_.gameObject.active = true;
            this.isLoading2_ = false;
            this.characterNameSprite_.renderer.material.mainTexture = texture;
            this.characterNameSprite_.gameObject.active = true;
        }
		);
		
		if (null != this.reincarInfo_)
		{
			this.reincarInfo_.close();
		}

		if (null != this.reincarInfoButton_)
		{
			Compatibility.setActive(this.reincarInfoButton_.gameObject, 0 < status.ReincarnationCount);
		}
    }
    
    public static bool canSetAvatar(CharacterConflateBase baseObj, DeckScene deckScene)
    {
		int characterCode = ((CharacterStatus)baseObj.Status).CharacterCode;
		if(!DeckScene.canInDeckCharacter(characterCode) || deckScene.mode_.mode != DeckMode.Mode.Make)
		{
		    return false;
		}
		return true;
    }

    private void setAvatarButton(bool isAvatar)
    {
        this.avatarButton_.gameObject.active = !isAvatar;
        this.isAvatar_.gameObject.active = isAvatar;
    }

    private void cancelLoad()
    {
        if (this.isLoading1_)
        {
            ServiceLocator<AsyncAssetLoader>.Instance.cancel<UnityEngine.Texture2D>(this.handle1_);
            this.isLoading1_ = false;
        }
        if (this.isLoading2_)
        {
            ServiceLocator<AsyncAssetLoader>.Instance.cancel<UnityEngine.Texture2D>(this.handle2_);
            this.isLoading2_ = false;
        }
    }
    
    public void changeAvator()
    {
        this.deckScene_.avatar_.setAvatar(this.baseObj_.Status.Id, this.baseObj_.LastFablic);
        this.setAvatarButton(true);
        
        ServiceLocator<SoundPlayer>.Instance.sePlay("se056");
    }

    public void end()
    {
        this.cancelLoad();
        this.gameObject.SetActiveRecursively(false);
		
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
    }
    
    void Update()
    {
        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Space))
        {
            this.onFlavor_ = !this.onFlavor_;
            this.flavorBg_.active = this.onFlavor_;
            this.characterNameSprite_.gameObject.active = this.onFlavor_;
            this.infos_.flavorSprite_.gameObject.active = this.onFlavor_;
            this.infos_.overFlavorKana_.gameObject.active = this.onFlavor_;
        }
    }
    
    void OnDestroy()
    {
        this.cancelLoad();
    }

	public void updateReincarRadioButton()
	{
		if (null != this.reincarInfoButton_ && null != this.reincarInfo_)
		{
			this.reincarInfoButton_.SetControlState(Compatibility.isActive(this.reincarInfo_.gameObject) ? UIButton.CONTROL_STATE.DISABLED : UIButton.CONTROL_STATE.NORMAL);
		}
	}

	public void goReincarInfo()
	{
		if (null != this.reincarInfo_)
		{
			CharacterStatus characterStatus = this.baseObj_.Status as CharacterStatus;
			if (null != characterStatus)
			{
				if (!Compatibility.isActive(this.reincarInfo_.gameObject))
				{
					this.reincarInfo_.open(characterStatus.Grade, delegate()
					{
						this.updateReincarRadioButton();
					}, true);
					this.updateReincarRadioButton();
				}
			}
		}
	}
}
