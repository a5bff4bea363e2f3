// about the invitation code for login, duplicated TransNameEntry.
public class LoginTransInvitationCodeEntry : UnityEngine.MonoBehaviour {
	/// <summary>
	/// Called on every Update and moves from fadeIn to inputWait to decided.
	/// </summary>
	private LoginTransInvitationCodeEntry.State state;
	/// <summary>
	/// Set while a registration request or its result dialog is pending, so repeated decide presses
	/// send nothing. onResult and onError clear it.
	/// </summary>
	private bool bNowRequesting = false;
	/// <summary>
	/// Set by a successful onResult or by onThrough. inputWait reads it to finish, and idDecide
	/// exposes it to other code.
	/// </summary>
	private bool bDecide = false;
	private LoginTextArea nameArea;
	private UnityEngine.GameObject editBox;
	
	public UnityEngine.GameObject attentionMsg_ ;
	public SpriteText warningYMGBA_ ;
	
	/// <summary>
	/// The ymbga branch of Awake uses these offsets, and buildStartHierachy uses them again after
	/// reparenting both objects under GlobalBGBand.
	/// </summary>
	private readonly UnityEngine.Vector3 attentionMsgPosition_g = new UnityEngine.Vector3( 0, 75f, -1f ) ;
	private readonly UnityEngine.Vector3 warningYMGBAPosition_g = new UnityEngine.Vector3( 0, -30f, -1f ) ;
	
	private float elapsed;
	
	// textarea for adding
	public LoginTextArea loginTextArea_;
	
	// should link input name
	public UIButton decideButton_;
	
	// Code info url
	private string invitationInfoURL_;
	
	/// <summary>
	/// A z of -12 brings the band in front when the attention message is shown. At other times the
	/// band sits at invisibleScreenPos_.
	/// </summary>
	private static UnityEngine.Vector3 msgPosRootVisible_ = new UnityEngine.Vector3( 0, 0, -12f );
	private MakeMiscComponent.SubPanel		subpanel_;
	private UnityEngine.GameObject globalBGBand_ ;
	
	// when build application run before obecjt active.
	private void Awake() {
		Configs conf = ServiceLocator<Configs>.Instance;
		// Only the ymbga container shows the warning text. Every other container deactivates it.
		if( conf.Container == Configs.ContainerType.ymbga ) {
			attentionMsg_.transform.localPosition = attentionMsgPosition_g;
			warningYMGBA_.gameObject.transform.localPosition = warningYMGBAPosition_g;
		} else {
			warningYMGBA_.gameObject.active = false;
		}
		
		// Awake runs before the Start methods of the same load, so LoginTextArea.Start already
		// sees the replacement decide button.
		buildAwakeHierachy() ;
	}
	
	// and later setup basement.
	private void Start () {
		Configs conf = ServiceLocator<Configs>.Instance;
		invitationInfoURL_ = conf.InvitationCodeInputPreviewURL;
		
		// assign mode
		state = new LoginTransInvitationCodeEntry.State(fadeIn);
		// A one-second countdown that fadeIn uses up before the edit box appears.
		elapsed = 1f;
		// active backMaterial
		UnityEngine.GameObject backMaterial = UnityEngine.GameObject.Find("BGImage");
		// Activates BGImage and all of its children.
		backMaterial.SetActiveRecursively(true);
		
		MessageTableAccessor msgAccessor = Singleton<MessageTableAccessor>.Instance;
		if( conf.Container == Configs.ContainerType.ymbga ) {
			warningYMGBA_.Text = msgAccessor[ "SYSTEM_MSG_LOGIN_FRIENDCODE_WARNING_YMGBA" ];
		} else {
			warningYMGBA_.Text = msgAccessor[ "SYSTEM_MSG_LOGIN_FRIENDCODE_WARNING" ];
		}
		
		// got invitation code from LoginEnvironment 
		LoginEnvironment loginEnvironment 
			= UnityEngine.GameObject.Find("LoginEnvironment")
					.GetComponent<LoginEnvironment>();
		
		// admit login field
		UnityEngine.GameObject Bg = UnityEngine.GameObject.Find("BG");
		editBox = Bg.transform.Find("NameEntryEdit").gameObject;
		
		// input invitationCode
		nameArea = editBox.GetComponent<LoginTextArea>();
		// The CurName setter marks the field as touched, so the invitation code from
		// LoginEnvironment shows as entered text and not as the placeholder.
		nameArea.CurName = loginEnvironment.getInvitationCode();
		
		// due to active under fadeIn
		editBox.active = false ;
		
		buildStartHierachy() ;
			
	}
	
	private void buildAwakeHierachy() {
		// The original button is moved to y -80. A global decide button is then built with the
		// same target script and method, placed at that position, and the original is destroyed.
		UnityEngine.Transform trans = transform.FindChild( "DecideButton" ) ;
		trans.localPosition = new UnityEngine.Vector3( 0, -80f, 0 ) ;
		UnityEngine.GameObject decideButton = trans.gameObject ;
		UIButton baseBtn = decideButton.GetComponent<UIButton>() ;
		
		UnityEngine.GameObject replaceButton = GlobalButton.CreateNonLayoutDecideButton( transform, baseBtn.scriptWithMethodToInvoke, baseBtn.methodToInvoke ) ;
		replaceButton.name = "DecideButton" ;
		replaceButton.transform.localPosition = decideButton.transform.localPosition ;
		UnityEngine.Object.Destroy( decideButton ) ;
		
		decideButton_ = replaceButton.GetComponent<UIButton>() ;
		// This component and the text area both point to the new button. LoginTextArea enables or
		// disables it while the user types.
		transform.FindChild( "BG/NameEntryEdit" ).GetComponent<LoginTextArea>().decideButton_ = replaceButton.GetComponent<UIButton>() ;
	}
	
	private void buildStartHierachy() {
		MakeMiscComponent.changeSpriteTextTo18( transform.FindChild("nonFriendCode").GetComponent<SpriteText>(), false ) ;
	
		UnityEngine.Transform trans ;
		trans = transform.FindChild( "Header" ) ;
		PackedSprite tgtSp = trans.GetComponent<PackedSprite>() ;
		tgtSp.SetAnchor( SpriteRoot.ANCHOR_METHOD.UPPER_LEFT ) ;
		tgtSp.Setup( 225, 75 ) ;
		// Wraps the header in a screen-placement parent anchored to the top-left of the screen as
		// seen by LoginSceneCamera.
		UnityEngine.GameObject parent = MakeMiscComponent.makeEZScreenPlacement( trans, "HeaderLayout" ) ;
		EZScreenPlacement ezSP = parent.GetComponent<EZScreenPlacement>() ;
		ezSP.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT ;
		ezSP.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP ;
		ezSP.ignoreZ = true ;
		ezSP.renderCamera = transform.Find( "/LoginSceneCamera" ).GetComponent<UnityEngine.Camera>() ;
		
		UnityEngine.Transform marqueeTran = transform.FindChild( "Marquee" ) ;
		// Marquee is reparented under Header, so it follows the header's placement.
		marqueeTran.parent = trans ;
		marqueeTran.localPosition = new UnityEngine.Vector3( 480, -24f, -10f ) ;
		
		trans = transform.FindChild( "ThrowButton" ) ;
		// The default label falls through to Hi, so any layout other than Low uses the Hi
		// positions.
		switch( ServiceLocator<Configs>.Instance.Layout ) {
		default : 
		case Configs.LayoutType.Hi :
			trans.localPosition = new UnityEngine.Vector3( trans.localPosition.x, -160f, trans.localPosition.z ) ;
			break ;
		case Configs.LayoutType.Low :
			trans.localPosition = new UnityEngine.Vector3( trans.localPosition.x, -146f, trans.localPosition.z ) ;
			break ;
		}

		trans = transform.FindChild( "GlobalBGBand" ) ;
		trans.localPosition = UnityEngine.Vector3.zero ;
		globalBGBand_ = trans.gameObject ;
		
		// The attention message and the warning become children of GlobalBGBand, so moving the
		// band shows or hides all three together.
		UnityEngine.Transform atMsgTran = attentionMsg_.transform ;
		atMsgTran.parent = trans ;
		atMsgTran.localPosition = attentionMsgPosition_g;
		
		UnityEngine.Transform waTran = warningYMGBA_.transform ;
		waTran.parent = trans ;
		waTran.localPosition = warningYMGBAPosition_g;
		
		// The band starts at the off-screen position until OnVisibleAttentionMsg moves it.
		trans.localPosition = MakeMiscComponent.invisibleScreenPos_ ;
		
		
		// An attention button is loaded from resources and parented here. It calls
		// OnVisibleAttentionMsg by name and is anchored to the bottom centre of the screen.
		UnityEngine.GameObject button = (UnityEngine.GameObject)UnityEngine.Object.Instantiate( SceneResources.load<UnityEngine.GameObject>( "AttentionMsgButtonSp" ) ) ;
		trans = button.transform ;
		trans.parent = transform ;
		
		UIButton attnMBtn = button.GetComponent<UIButton>() ;
		attnMBtn.scriptWithMethodToInvoke = this ;
		attnMBtn.methodToInvoke = "OnVisibleAttentionMsg" ;
		
		parent = MakeMiscComponent.makeEZScreenPlacement( trans, button.name + "_Layout" ) ;
		ezSP = parent.GetComponent<EZScreenPlacement>() ;
		
		ezSP.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_CENTER ;
		ezSP.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_BOTTOM ;
		ezSP.ignoreZ = true ;
		ezSP.renderCamera = transform.Find( "/LoginSceneCamera" ).GetComponent<UnityEngine.Camera>() ;
		
		// Raises the button by half its height above its bottom-anchored layout parent.
		trans.localPosition = new UnityEngine.Vector3( 0, attnMBtn.height/2, 0 ) ;
		
		trans = transform.FindChild( "toInvitationWebPage" ) ;
		button = trans.gameObject ;
		attnMBtn = button.GetComponent<UIButton>() ;
		
		// Hi places the web-page button at y 238 with size 510x60, and Low places it at y 138 with
		// size 340x40.
		switch( ServiceLocator<Configs>.Instance.Layout ) {
		default : 
		case Configs.LayoutType.Hi :
			trans.localPosition = new UnityEngine.Vector3( 0, 238f, 0 ) ;
			attnMBtn.SetSize( 510, 60 ) ;
			break ;
		case Configs.LayoutType.Low :
			trans.localPosition = new UnityEngine.Vector3( 0, 138f, 0 ) ;
			attnMBtn.SetSize( 340, 40 ) ;
			break ;
		}
		
		trans = transform.FindChild( "kittiri" ) ;
		button = trans.gameObject ;
		tgtSp = button.GetComponent<PackedSprite>() ;
		
		// The kittiri sprite sits far back at z 8990, and its position and size depend on the
		// layout.
		switch( ServiceLocator<Configs>.Instance.Layout ) {
			default : 
		case Configs.LayoutType.Hi :
			trans.localPosition = new UnityEngine.Vector3( 353, -27f, 8990 ) ;
			tgtSp.Setup( 448, 498 ) ;
			break ;
		
		case Configs.LayoutType.Low :
			trans.localPosition = new UnityEngine.Vector3( 318, -15f, 8990 ) ;
			tgtSp.Setup( 298, 332 ) ;
			break ;
		}
	}
	
	/// <summary>
	/// Shows the band and wraps it in a SubPanel. The SubPanel is given OnInvisibleAttentionMsg as
	/// its closing method name.
	/// </summary>
	private void OnVisibleAttentionMsg() {
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" ) ;
		
		
		globalBGBand_.transform.localPosition = msgPosRootVisible_ ;
		subpanel_ = new MakeMiscComponent.SubPanel( globalBGBand_, this, "OnInvisibleAttentionMsg", null );
	}
	
	private void OnInvisibleAttentionMsg() {
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se078" ) ;
		
		
		// The subpanel is released and dropped before the band goes back off screen, so a later
		// show builds a fresh one.
		subpanel_.release();
		subpanel_ = null ;
		globalBGBand_.transform.localPosition = MakeMiscComponent.invisibleScreenPos_ ;
	}
	
	private void Update () {
		state();
	}
	
	private delegate void State();
	
	private void fadeIn() {
		// Counts down the one second from Start. At 60 fps the edit box turns on after about 60
		// frames.
		elapsed -= UnityEngine.Time.deltaTime;
		if (elapsed <= 0f) {
			editBox.active = true ;
			elapsed = 0f;
			state = new LoginTransInvitationCodeEntry.State(inputWait);
		}
	}
	
	private void inputWait() {
		if (bDecide) {
			state = new LoginTransInvitationCodeEntry.State(decided);
		}
	}
	
	/// <summary>
	/// This is the final state. Other code reads completion through idDecide.
	/// </summary>
	private void decided () {
	}
	
	private System.Collections.IEnumerator onError(string errMsgId) {
		// create error message window
		System.Collections.Hashtable messageHash = new System.Collections.Hashtable ();
		messageHash.Add ("DialogCode", errMsgId);
		// The text area is disabled while the dialog is open, and the close callback turns it back
		// on.
		loginTextArea_.enabled = false;
		bool isWindowClosed = false;
		ServiceLocator<WindowController>.Instance.createMessageWindow( MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, messageHash, true ,false, false,(WindowController.WindowResult result)=>{
			isWindowClosed = true;
			loginTextArea_.enabled = true;
		});
		
		// Polls once per frame until the window's result callback sets the flag, and only then
		// clears bNowRequesting.
		while( !isWindowClosed ) {
			yield return null;
		}
		bNowRequesting = false;
	}
	
	private System.Collections.IEnumerator onResult(bool isOk){
		// On failure, shows the friend-code error dialog and waits for it to close. The result is
		// then stored in bDecide, so a success moves inputWait on to decided.
		if(!isOk){
			System.Collections.Hashtable messageHash = new System.Collections.Hashtable ();
			messageHash.Add ("DialogCode", "SYSTEM_MSG_LOGIN_FRIENDCODE_ERROR");
			bool isWindowClosed = false;
			loginTextArea_.enabled = false;
			ServiceLocator<WindowController>.Instance.createMessageWindow( MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, messageHash, true ,false, false,(WindowController.WindowResult result)=>{
				isWindowClosed = true;
				loginTextArea_.enabled = true;
			});
			
			while( !isWindowClosed ) {
				yield return null;
			}
		}
		bNowRequesting = false;
		bDecide = isOk;
	}
	
	private void onDecide() {
		ServiceLocator<SoundPlayer>.Instance.sePlay( LoginDefine.se_decide ) ;
		// Disables the button at once. The registration callback sets it back to NORMAL before
		// starting onResult.
		decideButton_.SetControlState( UIButton.CONTROL_STATE.DISABLED ) ;
		
		// While a request is pending, a press only plays the sound and disables the button.
		if( !bNowRequesting ){
			// NOTE: as completed name data
			// validate name
			string typeName = nameArea.CurName;
			bNowRequesting = true;
			
			LoginEnvironment loginEnvironment = UnityEngine.GameObject.Find( "LoginEnvironment" ).GetComponent<LoginEnvironment>();
			// request code for login
			loginEnvironment.registerInvitationCode( nameArea.CurName, (bool isOK )=>{
				decideButton_.SetControlState( UIButton.CONTROL_STATE.NORMAL ) ;
				this.StartCoroutine( "onResult", isOK );
			} ) ;
			LoginDebug.Log ( "Decide Code !" ) ;
		}
	}
	
	private void onThrough() {
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se079" ) ;
		// Marks the step as decided without sending any request.
		bDecide = true;
	}
	
	// for external evalutation.
	public bool idDecide() {
		return bDecide;
	}
	
	public void gotoLoginInvitationPage() {
		UnityEngine.Debug.Log( "to login invitation webpage " );
		
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" ) ;
		
		// Leaves full screen first, then opens the URL that Start read from Configs.
		if( ServiceLocator<FullScreenChanger>.Instance.isFullScreen == true ){
			ServiceLocator<FullScreenChanger>.Instance.fullScreen( () => { } ) ;
		}
		
		Configs.openURL( invitationInfoURL_ ) ;
	}
}
