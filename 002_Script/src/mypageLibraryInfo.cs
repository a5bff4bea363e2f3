/*
 * Shows one character's library entry: its stats and profile lines, a bust-up image for a chosen
 * grade, grade buttons, and a voice sample player. setup runs updateInfo first, because it sets
 * the character id and voice id that the avatar, grade-button and voice steps read. Grade buttons
 * are created once, wired by method name to onGrade1 to onGrade10, and enabled or greyed out by
 * the library's grade check. Each avatar load records its asset name so UnloadTexture can release
 * it when the grade changes or the window closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class mypageLibraryInfo : WindowBase {
	public GameObject info_g;
	public GameObject infoText_g;
	public SpriteText name_g;
	public SpriteText furigana_g;
	public SpriteText atk_g;
	public SpriteText def_g;
	public SpriteText int_g;
	public SpriteText gender_g;
	public SpriteText illustrator_g;
	public SpriteText cv_g;
	public SpriteText appear_g;
	public PackedSprite attribute_g;
	public SimpleSprite bustup_g;
	public SimpleSprite shadow_g;
	public SimpleSprite avatarName_g;
	public SpriteText avatarRuby_g;
	public PackedSprite descBg_g;
	public SpriteText dominus_g;
	public SpriteText borncountry_g;
	public SpriteText troop_g;
	public SpriteText code_g;
	/// <summary>
	/// Number of voice scenes sampled. updateVoiceList fills this many clips, and onPlayVoice wraps
	/// its index at this count.
	/// </summary>
	private int maxVoiceIndex_g = 6;
	public UIButton playVoiceButton_g;
	private string charaId_;
	private bool loadAvatar_ = false;
	private string desc_g = string.Empty;
	private string cvId_;
	private List<string> voiceList_;
	private int voiceIndex_;
	private UIButton[] gradeButtons_;
	private mypageLibrary library_;
	public SpriteText playVoiceText_;
	private string selectItemId_ = string.Empty;
	private const int BustupXMid_g = 252;
	private const int RubyYMid_g = 118;
	private const int NameYMid_g = 34;
	private string assetName_ = string.Empty;
	
	public mypageLibraryInfo()
	{
	}

	public override bool setup(WindowController.WindowParameter winParam)
	{
		createGradeButtons();
		// Finds the library screen by its instantiated object name. Its grade check, use check and
		// grey-out colour are read from there.
		library_ = GameObject.Find("mypageLibrary(Clone)").GetComponent<mypageLibrary>();
		voiceList_ = new List<string>();
		// updateVoiceList later resets this to 0, so playback starts with the first clip.
		voiceIndex_ = 1;
		
		selectItemId_ = winParam.id;
		// Order matters: updateInfo sets charaId_ and cvId_, which updateAvatar and
		// updateVoiceList then use.
		updateInfo(selectItemId_);
		updateAvatar();
		updateVoiceList();
		
		GameObject back = GlobalButton.CreateBackButton(transform, this, "onClose");
		GlobalButton.LayoutRightBottom(back);
		
		EZScreenPlacement p = transform.FindChild("avatar/bustupLayout").GetComponent<EZScreenPlacement>();
		p.PositionOnScreen();
		
		MessageTableAccessor msg = Singleton<MessageTableAccessor>.Instance;
		playVoiceText_.Text = msg.getMessage("SP_MSG_MYPAGE_PLAY_VOICE");

		Vector3 bustupPos = bustup_g.transform.localPosition;
		Vector3 shadowPos = shadow_g.transform.localPosition;
		Vector3 avatarNamePos = avatarName_g.transform.localPosition;
		Vector3 avatarNameRubyPos = avatarRuby_g.transform.localPosition;
		// Only non-Low layouts move the bust-up, shadow, name and ruby to x 252, and the ruby and
		// name to y 118 and 34. In the Low layout they keep their prefab positions.
		if(ServiceLocator<Configs>.Instance.Layout != Configs.LayoutType.Low) {
			bustupPos.x = shadowPos.x = avatarNamePos.x = avatarNameRubyPos.x = BustupXMid_g;
			avatarNameRubyPos.y = RubyYMid_g;
			avatarNamePos.y = NameYMid_g;
		}
		bustup_g.transform.localPosition = bustupPos;
		shadow_g.transform.localPosition = shadowPos;
		avatarName_g.transform.localPosition = avatarNamePos;
		avatarRuby_g.transform.localPosition = avatarNameRubyPos;
		
		return true;
	}
	
	private void onClose()
	{
		// The loaded avatar texture is released before the close result is set and the close
		// coroutine starts.
		UnloadTexture();
		result_.id = WindowController.WindowResultId.close;
		StartCoroutine("close", (object)0.0f);
	}
	
	private static readonly string gradeButtonPrefabName_g = "mypageGradeButton";
	
	private static int getGradeLimit()
	{
		return 10;
	}
	
	private void createGradeButtons()
	{
		int limit = getGradeLimit();
		// The array holds one button per grade. setGradeButtonSetting indexes it with the same
		// limit.
		gradeButtons_ = new UIButton[limit];
		for(int i = 0; i < limit; ++i) {
			GameObject prefab = UnityEngine.Object.Instantiate(SceneResources.load<GameObject>(gradeButtonPrefabName_g)) as GameObject;
			prefab.transform.parent = infoText_g.transform;
			// Buttons form rows of five. For example, i = 7 gives column 2 and row 1, so the
			// button sits at (26 + 150, -278 - 28) = (176, -306).
			int no_x = i % 5;
			int no_y = i / 5;
			prefab.transform.localPosition = new Vector3(26.0f+(no_x*75.0f), -278.0f-(no_y*28.0f), -0.1f);
			UIButton button = prefab.GetComponent<UIButton>();
			button.scriptWithMethodToInvoke = this;
			// The button calls its handler by name, so for i = 0 to 9 this must match onGrade1 to
			// onGrade10 below.
			button.methodToInvoke = string.Format("onGrade{0}", i+1);
			button.Text = string.Format( "G{0}", i+1 );
			gradeButtons_[i] = button;
		}
	}
	
	private void setGradeButtonSetting()
	{
		int limit = getGradeLimit();
		for(int i = 0; i < limit; ++i) {
			UIButton button = gradeButtons_[i];
			// Grades are 1-based, so button i checks grade i + 1 for the current character.
			if(library_.checkGrade(charaId_, i+1)) {
				button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
				button.spriteText.Color = Color.white;
			}
			else {
				// 非アクティブ
				button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				button.spriteText.Color = Color.gray;
			}
		}
	}
	
	private void updateInfo(string itemId)
	{
		ItemsTableAccessor itemsTable = Singleton<ItemsTableAccessor>.Instance;
		CharacterTableAccessor charaTable = Singleton<CharacterTableAccessor>.Instance;
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		
		// The item id maps to a character id, which every later table lookup in this window uses.
		charaId_ = itemsTable.getParameterId(itemId);
		
		// Attribute types not listed here leave the attribute sprite's animation unchanged.
		switch(charaTable.getAttribute(charaId_)) {
		case CharacterTableAccessor.AttributeType.HUM:
			attribute_g.PlayAnim(0);
			break;
		case CharacterTableAccessor.AttributeType.ONI:
			attribute_g.PlayAnim(1);				
			break;
		case CharacterTableAccessor.AttributeType.GENMA:
			attribute_g.PlayAnim(2);
			break;
		}
		
		name_g.Text = itemsTable.getName(itemId);
		furigana_g.Text = itemsTable.getYomi(itemId);
		
		atk_g.Text = charaTable.getAttack(charaId_);
		def_g.Text = charaTable.getDefence(charaId_);
		int_g.Text = charaTable.getIntel(charaId_);
		
		// 主ファミリー
		string masterFamily_str = msgTable.getMessage("DECK_MSG_MASTERSFAMILY") + msgTable.getMessage("SHOP_MSG_COLON") + msgTable.getMessage(charaTable.getMastersFamilyMsgId(charaId_));
		dominus_g.Text = masterFamily_str;
		
		// 出身国
		string bornCountry_str = msgTable.getMessage("DECK_MSG_FROM") + msgTable.getMessage("SHOP_MSG_COLON") + msgTable.getMessage(charaTable.getBornCountry(charaId_));
		borncountry_g.Text = bornCountry_str;
		
		// 性別
		string gender_msg = string.Empty;
		switch(charaTable.getGender(charaId_))
		{
		case CharacterTableAccessor.SexType.MALE:
			gender_msg = "MYPAGE_MSG_MALE";
			break;
		case CharacterTableAccessor.SexType.FEMALE:
			gender_msg = "MYPAGE_MSG_FEMALE";
			break;
		case CharacterTableAccessor.SexType.UNKNOWN:
			gender_msg = "MYPAGE_MSG_UNKNOWN";
			break;
		default:
			break;
		}
		string gender_str = msgTable.getMessage("MYPAGE_MSG_GENDER") + msgTable.getMessage("SHOP_MSG_COLON") + msgTable.getMessage(gender_msg);
		gender_g.Text = gender_str;
		
		// 隊種
		string troopClass = charaTable.getTroopClass(charaId_);
		// The troop class is upper-cased and prefixed to form a message id. For example, a class
		// "abc" is looked up as "SYSTEM_MSG_ABC".
		string troop_str = msgTable.getMessage("DECK_MSG_TROOPCLASS") + msgTable.getMessage("SHOP_MSG_COLON") + msgTable.getMessage("SYSTEM_MSG_" + charaTable.getTroopClass(charaId_).ToUpper());
		troop_g.Text = troop_str;
		
		// イラストレーター
		string illustrator_str = msgTable.getMessage("MYPAGE_MSG_ILLUSTRATOR") + msgTable.getMessage("SHOP_MSG_COLON") + charaTable.getArtistName(charaId_);
		illustrator_g.Text = illustrator_str;
		
		// CV
		cvId_ = charaTable.getDefaultVoice(charaId_);
		VoiceTableAccessor voiceTable = Singleton<VoiceTableAccessor>.Instance;
		string cv_str = msgTable.getMessage("MYPAGE_MSG_CV") + msgTable.getMessage("SHOP_MSG_COLON") + voiceTable.getActorName(cvId_);
		cv_g.Text = cv_str;
		
		// 図鑑番号
		string code_str = msgTable.getMessage("DECK_MSG_CARDNUMBER") + msgTable.getMessage("SHOP_MSG_COLON") + charaTable.getCharacterNum(charaId_).ToString();
		code_g.Text = code_str;
		
		// 登場作品
		string appear_str = msgTable.getMessage("DECK_MSG_EXPANSION") + msgTable.getMessage("SHOP_MSG_COLON") + msgTable.getMessage(charaTable.getExpansion(charaId_));
		appear_g.Text = appear_str;
		
		info_g.SetActiveRecursively(true);
		// Grade buttons are refreshed here because their state depends on the charaId_ set above.
		setGradeButtonSetting();
	}
	
	private void updateAvatar()
	{
		CharacterTableAccessor charaTable = Singleton<CharacterTableAccessor>.Instance;
		// The avatar stays hidden until the texture callback in loadAvatar shows it again.
		VisibleAvatar(false);
		ItemsTableAccessor itemsTable = Singleton<ItemsTableAccessor>.Instance;
		// The item description is kept so onDetail can pass it to the detail window.
		desc_g = itemsTable.getDesc(selectItemId_);
		// The first view always loads grade 1. Other grades are loaded through onPushGrade.
		loadAvatar(charaId_, 1);
		descBg_g.gameObject.SetActiveRecursively(true);
	}
	
	private void loadAvatar(string avatarId, int avatarGrade)
	{
		// Stays false until the texture callback finishes setting up the sprites.
		loadAvatar_ = false;
		CharacterTableAccessor charaTable = Singleton<CharacterTableAccessor>.Instance;
		string avaterName = charaTable.getImageName(avatarId, avatarGrade, "_3_01");
		string assetName = charaTable.getAssetName(avatarId, avatarGrade);
		// Stored so UnloadTexture flushes the same asset from the cache later.
		assetName_ = assetName;
		AsyncAssetLoader assetLoader = ServiceLocator<AsyncAssetLoader>.Instance;
		assetLoader.load(assetName, avaterName, string.Empty, delegate(Texture2D texture) {
				// Sizes scale with screen height against 720, and the name plate scale is capped
				// at 1. For example, height 1080 gives 1.5, so the bust-up is 1536 x 1344 and the
				// name stays 512 x 128. Height 540 gives 0.75 for both, so they are 768 x 672 and
				// 384 x 96.
				float avatarScale = ServiceLocator<Configs>.Instance.ScreenHeight / 720.0f;
				float nicknameScale = (avatarScale > 1.0f) ? ( 1.0f ) : ( avatarScale );
				// One texture supplies every part. The bust-up and shadow use a 1024 x 896 pixel
				// region with its lower-left corner at (0, 1024), and the name uses a 512 x 128
				// region at (0, 128).
				bustup_g.Setup( 1024.0f * avatarScale, 896.0f * avatarScale, new Vector2( 0.0f, 1024.0f ), new Vector2( 1024.0f, 896.0f ) );
				shadow_g.Setup( 1024.0f * avatarScale, 896.0f * avatarScale, new Vector2( 0.0f, 1024.0f ), new Vector2( 1024.0f, 896.0f ) );
				avatarName_g.Setup( 512.0f * nicknameScale, 128.0f * nicknameScale, new Vector2( 0.0f, 128.0f ), new Vector2( 512.0f, 128.0f ) );
				bustup_g.supposedTextureSize.x = shadow_g.supposedTextureSize.x = avatarName_g.supposedTextureSize.x = 1024.0f;
				bustup_g.supposedTextureSize.y = shadow_g.supposedTextureSize.y = avatarName_g.supposedTextureSize.y = 1024.0f;
				bustup_g.renderer.material.mainTexture = texture;
				shadow_g.renderer.material.mainTexture = texture;
				// A character the library reports as unused is tinted with the library's grey-out
				// colour. A used one is drawn untinted.
				if(library_.checkUseCharacter(avatarId)) {
					bustup_g.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				}
				else {
					bustup_g.renderer.material.color = library_.notUsedColor_g;
				}
				VisibleAvatar(true);
				shadow_g.renderer.material.color = new Color(0.0f, 0.0f, 0.0f, 0.5882353f);
				loadAvatar_ = true;
		
				avatarName_g.renderer.material.mainTexture = texture;
		
				ItemsTableAccessor itemsTable = Singleton<ItemsTableAccessor>.Instance;
				avatarRuby_g.Text = itemsTable.getYomi(selectItemId_);
			});
	}
	
	/// <summary>
	/// For voice scenes 1 to 6, the first file name listed for the current voice id is stored,
	/// giving one clip per scene. Playback then restarts at index 0.
	/// </summary>
	private void updateVoiceList()
	{
		voiceList_.Clear();
		for(int i = 1; i <= maxVoiceIndex_g; ++i) {
			ArrayList filenames = Singleton<VoiceTableAccessor>.Instance.getVoiceFileNames(cvId_, (VoiceTableAccessor.VoiceScene)i);
			voiceList_.Add((string)filenames[0]);
		}
		voiceIndex_ = 0;
	}
	
	/// <summary>
	/// The select sound plays first. If voice is switched off, the button stays enabled and a
	/// warning window opens instead of loading a clip.
	/// </summary>
	private void onPlayVoice()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		
		Configs config = ServiceLocator<Configs>.Instance;
		if(config.VoiceSetting == Configs.SwitchType.Off) {
			playVoiceButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			playVoiceText_.SetColor(Color.white);
			MessageTableAccessor msg = Singleton<MessageTableAccessor>.Instance;
			string msgVoiceOffWarning = string.Format(msg.getMessage("SP_MSG_VOICE_OFF_WARNING"));
			ServiceLocator<WindowController>.Instance.createMessageWindowCS(msgVoiceOffWarning,
					true, false, false, delegate(WindowController.WindowResult result) { });
			return;
		}

		// The button is disabled while a clip loads and plays, so it cannot be pressed again. A
		// failed load re-enables it at once; otherwise waitVoiceEnd does.
		playVoiceButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		playVoiceText_.SetColor(Color.gray);
		AsyncAssetLoader assetLoader = ServiceLocator<AsyncAssetLoader>.Instance;
		assetLoader.load(AssetPathConverter.convertUnity3dUrl(voiceList_[voiceIndex_]), voiceList_[voiceIndex_], string.Empty,
			delegate(AudioClip result) {
				if(result == null) {
					playVoiceButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
					playVoiceText_.SetColor(Color.white);
					return;
				}
				ServiceLocator<SoundPlayer>.Instance.voicePlay(result, 1.0f);
				this.StartCoroutine(waitVoiceEnd(result));
				// The index cycles through the clips. After index 5 it wraps to 0.
				voiceIndex_++;
				if(voiceIndex_ >= maxVoiceIndex_g) {
					voiceIndex_ = 0;
				}
			});
	}
	
	/// <summary>
	/// The button and its text are re-enabled after a wait equal to the clip's length.
	/// </summary>
	private IEnumerator waitVoiceEnd(AudioClip clip)
	{
		yield return new WaitForSeconds(clip.length);
		playVoiceButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		playVoiceText_.SetColor(Color.white);
	}
	
	/// <summary>
	/// The current avatar is hidden and its texture unloaded before the requested grade loads, so
	/// only one grade's asset is held at a time.
	/// </summary>
	private void onPushGrade(int grade)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		VisibleAvatar(false);
		UnloadTexture();
		loadAvatar(charaId_, grade);
	}
	
	/// <summary>
	/// The grade buttons reach onGrade1 to onGrade10 by name. Each passes its fixed grade number to
	/// onPushGrade.
	/// </summary>
	private void onGrade1()
	{
		onPushGrade(1);
	}
	
	private void onGrade2()
	{
		onPushGrade(2);
	}
	
	private void onGrade3()
	{
		onPushGrade(3);
	}
	
	private void onGrade4()
	{
		onPushGrade(4);
	}
	
	private void onGrade5()
	{
		onPushGrade(5);
	}
	
	private void onGrade6()
	{
		onPushGrade(6);
	}
	
	private void onGrade7()
	{
		onPushGrade(7);
	}
	
	private void onGrade8()
	{
		onPushGrade(8);
	}
	
	private void onGrade9()
	{
		onPushGrade(9);
	}
	
	private void onGrade10()
	{
		onPushGrade(10);
	}
	
	private void onDetail()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		// The description is passed as the window id, which mypageLibraryDetail.setup shows as its
		// text.
		ServiceLocator<WindowController>.Instance.create("mypageLibraryDetail", desc_g, null, true, false, false, null);
	}
	
	/// <summary>
	/// The bust-up, shadow, name image and ruby text are shown or hidden together.
	/// </summary>
	private void VisibleAvatar(bool enable)
	{
		bustup_g.gameObject.active = enable;
		shadow_g.gameObject.active = enable;
		avatarName_g.gameObject.active = enable;
		avatarRuby_g.gameObject.active = enable;
	}
	
	/// <summary>
	/// Releases the bust-up's current texture, then forces a flush of the asset recorded by the
	/// last loadAvatar call.
	/// </summary>
	private void UnloadTexture()
	{
		Resources.UnloadAsset(bustup_g.renderer.material.mainTexture);
		ServiceLocator<AssetCache>.Instance.unloadFlushForce(string.Empty, assetName_, true, true);
	}

	/// <summary>
	/// Pairs a character id with a grade, both as settable properties.
	/// </summary>
	public class CharacterCollection {
		public CharacterCollection(string id, int grade)
		{
			this.Id = id;
			this.Grade = grade;
		}
		public string Id {
			get;
			set;
		}


		public int Grade {
			get;
			set;
		}
	}

}
