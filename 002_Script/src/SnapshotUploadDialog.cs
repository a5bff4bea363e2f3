using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class SnapshotUploadDialog : WindowBase
{
	private const int ButtonWidth_g = 200;
	private const int ButtonMergine_g = 40;
	private const int OffsetYMid_g = -70;

	/// <summary>
	/// Concept labels use the keys "MYPAGE_MSG_TENDENCY_0601" to "MYPAGE_MSG_TENDENCY_0606", built
	/// with a two-digit suffix.
	/// </summary>
	private readonly string conceptMsgHeader_ = "MYPAGE_MSG_TENDENCY_06";
	private const int conceptNum_ = 6;

	// スクリプトアタッチ用
	public SimpleSprite picture_;
	public SpriteText desc_;
	public SpriteText title_;
	public SpriteText playerStatus_;
	public SpriteText conceptText_;

	/// <summary>
	/// Template that is cloned once for the selector and once per concept, then destroyed in the
	/// first setup.
	/// </summary>
	public SnapshotConceptButton conceptBase_;//生成元
	
	public GameObject firstObj_;
	public GameObject secondObj_;

	public UIButton firstWrittingButton_;

	public UIRadioBtn bannerButton_;
	public SpriteText bannaerMsg_;

	private UIButton conceptButton_;
	
	/// <summary>
	/// Static so that the static send can still read the chosen concept after the dialog has
	/// closed; setup resets it to empty.
	/// </summary>
	static string concept_;

	bool isFirstPage_;

	/// <summary>
	/// Stays null until the first setup builds the buttons, so SetupSp and the button creation run
	/// only once per instance.
	/// </summary>
	List<UIButton> conceptButtons_ = null;

	private static readonly string prefabName_g = "SnapshotUploadDialog";

	/// <summary>
	/// Source rectangle for the snapshot picture, passed to picture_.Setup.
	/// </summary>
	private static readonly Vector2 pictureSize_g 	   = new Vector2(192f, 108f);
	private static readonly Vector2 pictureLower_g     = new Vector2(0f, 107f);
	private static readonly Vector2 pictureDimensions_g= new Vector2(192f, 108f);

	/// <summary>
	/// True from onStart until onEnd; process returns at once while it is set.
	/// </summary>
	private static bool bOpen_g = false;
	private static SnapshotUploadResultDialog resultDialog = null;

	public static bool IsOpen()
	{
		return bOpen_g;
	}

	public static void onStart()
	{
		bOpen_g = true;
		StatusView.Instance.IsMask = true;
		UIManager.instance.blockInput = false;
		// ぐるぐる終了
		Script.Layouter.isAutoSkip_ = false;
		Script.Layouter.isFullAutoSkip_ = false;			
		Script.Layouter.isClickEnable_ = false;

		// Map swiping is turned off while the dialog is up, and onEnd turns it back on.
		PoliticMapCamera tmpCamera = (PoliticMapCamera)FindObjectOfType(typeof(PoliticMapCamera));
		if ( null != tmpCamera )
		{
			tmpCamera.CanSwipe = false;
		}
	}

	public static void onEnd()
	{
		bOpen_g = false;
		StatusView.Instance.IsMask = false;
		UIManager.instance.blockInput = false;
		// ぐるぐる終了
		Script.Layouter.isAutoSkip_ = false;
		Script.Layouter.isFullAutoSkip_ = false;
		Script.Layouter.isClickEnable_ = true;

		PoliticMapCamera tmpCamera = (PoliticMapCamera)FindObjectOfType(typeof(PoliticMapCamera));
		if ( null != tmpCamera )
		{
			tmpCamera.CanSwipe = true;
		}
	}

	public static void process()
	{
		if (bOpen_g == true)
		{
			return;
		}
		onStart();

		StatusView view = ServiceLocator<GloabalObjectRead>.Instance.StatusObject.GetComponent<StatusView>();
		// Debug information is hidden for the capture and shown again in the capture callback.
		view.GlobalDebugMenu.setInfomationRender(false);

		GameObject copyright = (GameObject)Instantiate(SceneResources.load<GameObject>("SnapshotCopyRights"));
		copyright.transform.position = Vector3.zero;
		PoliticMapCamera tmpCamera = (PoliticMapCamera)FindObjectOfType(typeof(PoliticMapCamera));
		if ( null != tmpCamera )
		{
			// The near plane is set to 100 during capture; the callback sets it back to 0.3.
			tmpCamera.camera.near = 100;
		}
		
		// The uploader lives on its own new GameObject and is released through uploader.destroy in
		// both the send and the cancel paths.
		SnapshotUploader uploader = new GameObject().AddComponent<SnapshotUploader>();

		uploader.createSnapshot( 
			delegate(Texture2D texture) {
				view.GlobalDebugMenu.setInfomationRender(true);
				if ( null != tmpCamera )
				{
					tmpCamera.camera.near = 0.3f;
				}
				Object.Destroy(copyright.gameObject);
				createDialog(texture, uploader);
			}
		);
	}

	private static void createDialog(Texture2D texture, SnapshotUploader uploader)
	{
		Hashtable addInfo_ = null;
		// The texture travels to setup in the window hash under the key "texture".
		addInfo_ = new Hashtable(){{"texture", texture}};

		ServiceLocator<WindowController>.Instance.create(
			prefabName_g, prefabName_g,
			addInfo_,
			true,
			false,
			false,
			delegate(WindowController.WindowResult result)
			{
				// Any result other than ok cancels and destroys the uploader, then ends the flow.
				if ( result.id == WindowController.WindowResultId.ok ) {
					send( uploader );
				} else {
					uploader.cansel();
					uploader.destroy( 
						delegate(bool isSuccess, int id) {
							onEnd();
						}
					);
				}
			}
		);

	}

	private static void send(SnapshotUploader uploader)
	{
		UserStatus userStatus = Singleton<UserStatus>.Instance;
		UserStatus.PlayerEntry userData = userStatus.Entry;
		UserStatus.ExperienceEntry exp = userStatus.Exp;

		//送信した時にウィンドウを出します
		resultDialog = ServiceLocator<WindowController>.Instance.create("SnapshotUploadResultDialog", "resDialog", null,true,false,false,null).GetComponent<SnapshotUploadResultDialog>();
		
		// The upload carries name, level, country, the static concept_ and the current map name.
		uploader.send( userData.userName_, exp.level_,userData.country_, concept_, userStatus.CurrentMapName, delegate(bool isSuccess, int id) {
			Debug.Log( "result: " + isSuccess + " id = " + id );
			// The uploader is destroyed first; only then does the result dialog get the outcome
			// and input unlock.
			uploader.destroy( 
				delegate(bool destroySuccess, int destroyId) {
					//アップロードが終了した時にそのウィンドウに結果を通知して表示を切り替えます
					resultDialog.sendEnd(isSuccess,id);
					onEnd();
				}
			);
		});
	}
	
	void Start()
	{
		this.IsCloseSePlay = false;
		// Places the infoLayout child using the window camera.
		EZScreenPlacement placement = transform.FindChild("infoLayout").GetComponent<EZScreenPlacement>();
		Camera cam = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera;
		placement.SetCamera( cam );		
		placement.PositionOnScreen();
	}

	public override bool setup(WindowController.WindowParameter parameter)
	{
		if ( conceptButtons_ == null )
		{
			SetupSp();
		}
		concept_ = string.Empty;

		MessageTableAccessor messageAcc = Singleton<MessageTableAccessor>.Instance;

		desc_ .Text   = messageAcc.getMessage("SYSTEM_MSG_UPLOADER_DESC");
		title_.Text   = messageAcc.getMessage("SYSTEM_MSG_UPLOADER_FIRSTTITLE");
		bannaerMsg_.Text = messageAcc.getMessage("SYSTEM_MSG_UPLOADER_UNDERBANNER_TEXT");

		UserStatus userStatus = Singleton<UserStatus>.Instance;
		System.Text.StringBuilder b = new System.Text.StringBuilder();
		string format = messageAcc.getMessage("SYSTEM_MSG_UPLOADER_PLAYERSTATUS");
		string country_ = userStatus.Entry.country_;
		CountrySettingAccessor countryAcc = Singleton<CountrySettingAccessor>.Instance;

		// Each line fills the same PLAYERSTATUS format with one value; the three blank lines
		// before the last entry match the three newlines SetupSp puts into the playerInfoText
		// label.
		b.Append ( string.Format(format , userStatus.Entry.userName_) + "\n");
		b.Append ( string.Format(format , userStatus.getLevelValue()) + "\n");
		// The ethnic type enum name is upper-cased and prefixed with "SYSTEM_MSG_" to form a
		// message key.
		b.Append ( string.Format(format , messageAcc.getMessage("SYSTEM_MSG_" + countryAcc.getEthnicType(country_).ToString().ToUpper()) + "\n"));
		b.Append ( string.Format(format , countryAcc.getDoubleCountryNameMessage(country_)) + "\n" );
		b.Append ( string.Format(format , userStatus.CurrentMapName) + "\n\n\n");
		b.Append ( string.Format(format , string.Empty) + "\n" );

		playerStatus_.Text = b.ToString();

		// Background tape sized to 1.5 times the screen, placed one unit along local z under the
		// dialog.
		GameObject bgTape = (GameObject)Instantiate(SceneResources.load<GameObject>("bgTape"));
		bgTape.transform.parent = transform;
		bgTape.transform.localPosition = Vector3.forward;
		bgTape.GetComponent<SimpleSprite>().SetSize(ServiceLocator<Configs>.Instance.ScreenWidth*1.5f, ServiceLocator<Configs>.Instance.ScreenHeight*1.5f);

		Hashtable info = parameter.hash;


		picture_.renderer.material.mainTexture = (Texture2D)info["texture"];;
		picture_.Setup(pictureSize_g.x, pictureSize_g.y, pictureLower_g, pictureDimensions_g, picture_.renderer.material);
		picture_.CalcSize();
		picture_.enabled = true;

		isFirstPage_ = true;

		if ( conceptButtons_ == null )
		{
			conceptButtons_ = new List<UIButton>();
			// The selector shows the SELECT label, and pressing it runs openConcepts.
			conceptButton_ = ((GameObject)Instantiate(conceptBase_.gameObject)).GetComponent<UIButton>();
			conceptButton_.transform.position = conceptBase_.transform.position;
			conceptButton_.GetComponent<SnapshotConceptButton>().setUp(messageAcc.getMessage("SYSTEM_MSG_UPLOADER_SELECT"), delegate(string text){openConcepts();});
			conceptButton_.transform.parent = transform;

			for (int i = 0; i < conceptNum_; i++) {
				GameObject conceptObject = (GameObject)Instantiate(conceptBase_.gameObject);
				conceptButtons_.Add(conceptObject.GetComponent<UIButton>());
				// Each clone sits 32 units below the previous one until CreateConcept lays them
				// out in the popup.
				conceptObject.transform.position = conceptBase_.transform.position + Vector3.down * 32 * (i + 1);
				conceptObject.GetComponent<SnapshotConceptButton>().setUp(messageAcc.getMessage(conceptMsgHeader_ + (i + 1).ToString("D2")), selectConcept);
			}

			foreach (UIButton button in conceptButtons_){
				// The concept buttons are kept as children of the selector while the popup is
				// closed.
				button.transform.parent = conceptButton_.transform;	
			}

			Destroy(conceptBase_.gameObject);
		}
		setBanner();
		setFirstPage();

		setMaskCollisionCallback(onPushCancel);

		return true;
	}

	private void SetupSp()
	{
		GameObject playerInfo = transform.FindChild("playerInfoText").gameObject;
		if (playerInfo)
		{
			string msg = Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_UPLOADER_PLAYERINFO");
			// The message must contain a newline; without one LastIndexOf returns -1 and
			// Substring(0, -1) throws ArgumentOutOfRangeException.
			string pre = msg.Substring(0, msg.LastIndexOf("\n"));
			string suffix = msg.Substring(msg.LastIndexOf("\n") + 1);
			playerInfo.GetComponent<SpriteText>().Text = pre + "\n\n\n" + suffix;
		}
		// SPならYの値をずらす
		if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
		{
			AdjustOffset(picture_.gameObject, -160.0f, 0.0f);
		}
		else
		{
			AdjustOffset(picture_.gameObject, 0.0f, -70.0f);
			AdjustOffset(desc_.gameObject, 0.0f, -70.0f);
			AdjustOffset(title_.gameObject, 0.0f, -70.0f);
			AdjustOffset(playerStatus_.gameObject, 0.0f, -70.0f);
			AdjustOffset(conceptBase_.gameObject, 0.0f, -70.0f);
			AdjustOffset(firstObj_, 0.0f, -70.0f);
			AdjustOffset(secondObj_, 0.0f, -70.0f);
			AdjustOffset(transform.FindChild("attentionText").gameObject, 0.0f, -70.0f);
			AdjustOffset(transform.FindChild("playerInfoText").gameObject, 0.0f, -70.0f);
			bannerButton_.transform.localPosition = new Vector3 (0,250,0);
		}
	}
	/// <summary>
	/// Adds the offsets to the object's local position and leaves z unchanged.
	/// </summary>
	private void AdjustOffset(GameObject obj, float offsetx, float offsety)
	{
		Vector3 pos = obj.transform.localPosition;
		pos.x += offsetx;
		pos.y += offsety;
		obj.transform.localPosition = pos;
	}

	/// <summary>
	/// Callback of every concept button; stores the text and enables firstWrittingButton_, which
	/// stays disabled until a concept is chosen.
	/// </summary>
	private void selectConcept(string text)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		conceptButton_.Text = text;
		concept_ = text;
		selectConceptChangeVisible(false);
		conceptButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		conceptButton_.spriteText.Color = Color.white;
		firstWrittingButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
	}

	private void selectConceptChangeVisible(bool active)
	{

		// True opens a SortFilterRoot, which finds this object by name and uses SendMessage to
		// call CreateConcept and ClearConcept; false only hides the concept buttons.
		if (active) {
			Hashtable hash = new Hashtable();
			hash.Add("Script", this.name);
			hash.Add("CreateList", "CreateConcept");
			hash.Add("ClearList", "ClearConcept");
			ServiceLocator<WindowController>.Instance.create("SortFilterRoot", string.Empty, hash, true, false, false, null);
		} else {
			foreach (UIButton button in conceptButtons_){
				button.gameObject.SetActiveRecursively(active);
			}
		}
	}

	void CreateConcept()
	{
		// Looks the popup up by the default clone name that Unity gives an instantiated
		// SortFilterRoot.
		GameObject parent = GameObject.Find("SortFilterRoot(Clone)");
		int counter = 0;
		foreach (UIButton button in conceptButtons_){
			button.gameObject.SetActiveRecursively(true);
			button.transform.parent = parent.transform;
			// Three columns, 240 apart. Example: counter 4 gives x = -340 + 240 * 1 + 100 = 0 and
			// y = 80 - 160 * 1 = -80.
			float x = (-340f + (ButtonWidth_g + ButtonMergine_g) * (counter % 3) + ButtonWidth_g / 2);
			float y = (80 - 160 * (counter / 3));
			button.transform.position = new Vector3 (x, y, -1);
			counter++;
		}
	}

	/// <summary>
	/// Called through SendMessage when the popup closes; the buttons go back under the selector,
	/// hidden.
	/// </summary>
	void ClearConcept()
	{
		foreach (UIButton button in conceptButtons_){
			button.gameObject.SetActiveRecursively(false);
			button.transform.parent = conceptButton_.transform;	
		}
		conceptButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		conceptButton_.spriteText.Color = Color.white;
	}

	public void openConcepts()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		conceptButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		conceptButton_.spriteText.Color = Color.gray;
		selectConceptChangeVisible(true);
	}

	/// <summary>
	/// Resets the selector label and disables firstWrittingButton_; concept_ keeps its old value.
	/// </summary>
	void setFirstPage()
	{
		conceptButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		conceptButton_.spriteText.Color = Color.white;
		conceptButton_.Text = Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_UPLOADER_SELECT");
		conceptText_.Text = string.Empty;
		conceptButton_.gameObject.SetActiveRecursively(true);

		firstObj_.SetActiveRecursively(true);
		selectConceptChangeVisible(false);
		secondObj_.SetActiveRecursively(false);
		firstWrittingButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);					
	}

	void setSecondPage ()
	{
		// Reuses the PLAYERSTATUS format to show the chosen concept.
		conceptText_.Text = string.Format 
			(
				Singleton<MessageTableAccessor>.Instance.getMessage ("SYSTEM_MSG_UPLOADER_PLAYERSTATUS"), concept_
			);
		conceptButton_.gameObject.SetActiveRecursively(false);

		MessageTableAccessor messageAcc = Singleton<MessageTableAccessor>.Instance;
		// OK takes the second-page path of onPushOK; any other result goes through onPushCancel
		// back to the first page.
		ServiceLocator<WindowController>.Instance.createMessageWindowAS(messageAcc.getMessage("SYSTEM_MSG_UPLOADER_CONFIMATION"), true, false,false,
			delegate(WindowController.WindowResult result)
			{
				if ( result.id == WindowController.WindowResultId.ok ) {
					onPushOK();
				} else {
					onPushCancel();
				}
			}
		);
	}

	private void onClose()
	{
		StartCoroutine( "close", 0.0f );
	}

	public void onPushOK()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		// On the first page OK only advances when a concept is set; it never closes the window
		// from there.
		if(isFirstPage_) {
			if( concept_.Length != 0 ) {
				isFirstPage_ = false;
				setSecondPage();
			}
			return;
		}
		result_.id = WindowController.WindowResultId.ok;
			
		onClose();
	}
	
	public void onPushCancel()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
		// On the first page cancel closes with a cancel result; on the second page it returns to
		// the first page.
		if(isFirstPage_) 
		{
			result_.id = WindowController.WindowResultId.cancel;
			onClose();
		}
		else
		{
			isFirstPage_ = true;
			setFirstPage();
		}
	}

	public void gotoSsInfo()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se006");
		Configs.openURL(Singleton<SsBannerTableAccessor>.Instance.getUrl());
	}

	void setBanner()
	{
		// The banner image loads asynchronously under the banner button; when it finishes, the Low
		// layout scales it to 0.75, and the collider is set to 375 by 75 in every layout.
		AsyncLoadSprite bannerImage = (new GameObject("bannerImage")).AddComponent<AsyncLoadSprite>();
		bannerImage.transform.parent = bannerButton_.transform;
		bannerImage.transform.localPosition = Vector3.back;
		
		string imagePath = Singleton<SsBannerTableAccessor>.Instance.getImageFile();
		bannerImage.load(AssetPathConverter.convertUnity3dUrl(imagePath), imagePath, delegate(){
			BoxCollider collider = (BoxCollider)bannerButton_.collider;
			SimpleSprite sprite = bannerImage.GetComponent<SimpleSprite>();
			if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) 
			{
				sprite.Setup(sprite.width * 0.75f,sprite.height * 0.75f, sprite.lowerLeftPixel, sprite.pixelsPerUV);
			}
			collider.size = new Vector3(375f, 75f, 0.0f);
		});
	}
}
