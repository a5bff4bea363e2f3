/// <summary>
/// Handles the user-name entry step. Start prefills the text area from LoginEnvironment, loads a
/// bad-word list, lowers the length limit for ymbga and lays out sprites, while Awake has already
/// swapped in a global decide button. Update runs fadeIn, then inputWait, then decided. onDecide
/// checks the name against a length range, the bad-word list and a character pattern, in that
/// order. The first failure opens an error dialog through onError. A name that passes goes to
/// LoginEnvironment.registerName, and its callback runs onResult, which sets bDecide for other code
/// to read through idDecide. bNowRequesting blocks repeated presses until a dialog closes or a
/// result arrives.
/// </summary>
public class LoginTransNameEntry : UnityEngine.MonoBehaviour {
	private LoginTransNameEntry.State state;
	private bool bNowRequesting = false;
	private bool bDecide = false;
	private LoginTextArea nameArea;
	private UnityEngine.GameObject editBox;
	private float elapsed;
	private BadWordsFilter badWordsFilter;
	
	// textarea for adding
	public LoginTextArea loginTextArea_;
	
	// Use this for initialization
	private void Start () {
		state = new LoginTransNameEntry.State(fadeIn);
		elapsed = 1f;
		UnityEngine.GameObject backMaterial = UnityEngine.GameObject.Find("BGImage");
		backMaterial.SetActiveRecursively(true);
		
		LoginEnvironment loginEnvironment = UnityEngine.GameObject.Find("LoginEnvironment").GetComponent<LoginEnvironment>();
		
		UnityEngine.GameObject Bg = UnityEngine.GameObject.Find("BG");
		editBox = Bg.transform.Find("NameEntryEdit").gameObject;
		
		nameArea = editBox.GetComponent<LoginTextArea>();
		// The name is prefilled only when the environment holds a non-empty one; otherwise the
		// field stays in its placeholder state.
		if(loginEnvironment.getName() != string.Empty) {
			nameArea.CurName = loginEnvironment.getName();
		}
		editBox.active = false ;
		
		
		// badwords filter
		UnityEngine.TextAsset txt = (UnityEngine.TextAsset)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("badWord_UserName"));
		if (txt != null) {
			// Each newline-separated line of the text asset becomes one filter entry.
			badWordsFilter = new BadWordsFilter(txt.text.Split("\n"[0]));
		}
		
		// change username limitter for YMBGA( 10 -> 6 )
		if( ServiceLocator<Configs>.Instance.Container == Configs.ContainerType.ymbga ) {
			// For ymbga, the public text area's limit drops to 6 characters and the Attention
			// object is deactivated.
			loginTextArea_.maxStrLen = 6 ;
			UnityEngine.GameObject.Find( "Attention" ).SetActiveRecursively( false ) ;
		}
		
		
		
		
		buildStartHierarchy() ;
	}
	
	// when build application run before obecjt active.
	private void Awake() {
		// Runs before the Start methods of the same load, so LoginTextArea.Start sees the
		// replacement decide button.
		buildAwakeHierarchy() ;
	}
	
	private void buildAwakeHierarchy() {
		UnityEngine.GameObject decideButton = transform.FindChild( "DecideButton" ).gameObject ;
		UIButton baseBtn = decideButton.GetComponent<UIButton>() ;
		
		UnityEngine.GameObject replaceButton = GlobalButton.CreateNonLayoutDecideButton( transform, baseBtn.scriptWithMethodToInvoke, baseBtn.methodToInvoke ) ;
		replaceButton.name = "DecideButton" ;
		replaceButton.transform.localPosition = decideButton.transform.localPosition ;
		UnityEngine.Object.Destroy( decideButton ) ;
		
		transform.FindChild( "BG/NameEntryEdit" ).GetComponent<LoginTextArea>().decideButton_ = replaceButton.GetComponent<UIButton>() ;
	}
	
	private void buildStartHierarchy() {
		// Creates two screen-placement parents tied to LoginSceneCamera: Marquee is anchored to
		// the top centre and Header to the top-left.
		UnityEngine.GameObject parent = new UnityEngine.GameObject( "MarqueeLayout" ) ;
		parent.transform.parent = transform ;
		
		UnityEngine.Transform trans ;
		
		trans = transform.FindChild( "Marquee" ) ;
		trans.parent = parent.transform ;
		trans.localPosition = UnityEngine.Vector3.zero ;
		PackedSprite tgtSp = trans.GetComponent<PackedSprite>() ;
		tgtSp.SetAnchor( SpriteRoot.ANCHOR_METHOD.UPPER_CENTER ) ;
		tgtSp.Setup( 400, 40 ) ;
		
		EZScreenPlacement ezSP = parent.AddComponent<EZScreenPlacement>() ;
		ezSP.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_CENTER ;
		ezSP.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP ;
		ezSP.ignoreZ = true ;
		ezSP.renderCamera = transform.Find( "/LoginSceneCamera" ).GetComponent<UnityEngine.Camera>() ;
		
		parent = new UnityEngine.GameObject( "HeaderLayout" ) ;
		parent.transform.parent = transform ;
		trans = transform.FindChild( "Header" ) ;
		trans.parent = parent.transform ;
		trans.localPosition = UnityEngine.Vector3.zero ;
		tgtSp = trans.GetComponent<PackedSprite>() ;
		tgtSp.SetAnchor( SpriteRoot.ANCHOR_METHOD.UPPER_LEFT ) ;
		tgtSp.Setup( 225, 75 ) ;
		
		ezSP = parent.AddComponent<EZScreenPlacement>() ;
		ezSP.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT ;
		ezSP.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP ;
		ezSP.ignoreZ = true ;
		ezSP.renderCamera = transform.Find( "/LoginSceneCamera" ).GetComponent<UnityEngine.Camera>() ;
		
		
		trans = transform.FindChild( "Attention" ) ;
		tgtSp = trans.GetComponent<PackedSprite>() ;
		// The Attention sprite is resized here even when the ymbga branch of Start has deactivated
		// it.
		tgtSp.Setup( 449, 94 ) ;		
	}
	
	// Update is called once per frame
	private void Update () {
		state();
	}
	
	private delegate void State();
	
	private void fadeIn() {
		// A one-second countdown from Start. The edit box becomes visible when it reaches zero.
		elapsed -= UnityEngine.Time.deltaTime;
		if (elapsed <= 0f) {
			editBox.active = true ;
			elapsed = 0f;
			state = new LoginTransNameEntry.State(inputWait);
		}
	}
	
	private void inputWait() {
		if (bDecide) {
			state = new LoginTransNameEntry.State(decided);
		}
	}
	
	private void decided () {
		
	}
	
	// validation for userName
	private bool checkNamingRule(string str) {
		// Returns true when no part of the name matches Configs.invalidCharaCode_g. The pattern is
		// compiled again on each call.
		System.Text.RegularExpressions.Regex reg = 
			new System.Text.RegularExpressions.Regex(Configs.invalidCharaCode_g);
		return !reg.IsMatch(str);
	}
	
	
	private System.Collections.IEnumerator onError(string errMsgId) {
		// create error message window
		System.Collections.Hashtable messageHash = new System.Collections.Hashtable ();
		messageHash.Add ("DialogCode", errMsgId);
		loginTextArea_.enabled = false;
		bool isWindowClosed = false;
		ServiceLocator<WindowController>.Instance.createMessageWindow( MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, messageHash, true ,false, false,(WindowController.WindowResult result)=>{
			isWindowClosed = true;
			loginTextArea_.enabled = true;
		});
		
		while( !isWindowClosed ) {
			yield return null;
		}
		bNowRequesting = false;
	}
	
	private System.Collections.IEnumerator onResult(bool isOk){
		if(!isOk){
			System.Collections.Hashtable messageHash = new System.Collections.Hashtable ();
			messageHash.Add ("DialogCode", "SYSTEM_MSG_LOGIN_ERR_NAME");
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
		
		if( !bNowRequesting ){
			// validate name
			string typeName = nameArea.CurName;
			
				
			int userMinLength = Singleton<DefinesTableAccessor>.Instance.getUserMinLength();
			int userMaxLength = Singleton<DefinesTableAccessor>.Instance.getUserMaxLength();
			
			// Set before validation. Each failing check starts onError, which clears the flag only
			// after its dialog closes.
			bNowRequesting = true;
			
			// With a minimum of 2 and a maximum of 10, a 1-character or an 11-character name fails
			// here. ymbga gets its own message key.
			if( typeName.Length < userMinLength ||
				typeName.Length > userMaxLength ) {
				if( ServiceLocator<Configs>.Instance.Container == Configs.ContainerType.ymbga ) {
					StartCoroutine( "onError", "SYSTEM_MSG_LOGIN_ERR2_NAME_YMBGA" );
				} else {
					StartCoroutine( "onError", "SYSTEM_MSG_LOGIN_ERR2_NAME" );
				}
				return;
			}
			
			// Only the first failing check runs its dialog, because each branch returns.
			if(badWordsFilter.hasBadWord(typeName)) {
				UnityEngine.Debug.Log ("has BadWord Name !");
				LoginDebug.Log ( "has BadWord Name !" ) ;
				StartCoroutine( "onError", "SYSTEM_MSG_LOGIN_ERR_NAME" );
				return;
			}
			
			// check naming rule 
			if(!checkNamingRule(typeName)) {
				StartCoroutine( "onError", "SYSTEM_MSG_LOGIN_ERR3_NAME" );
				return;
			}
			
			LoginEnvironment loginEnvironment = UnityEngine.GameObject.Find( "LoginEnvironment" ).GetComponent<LoginEnvironment>();
			// A valid name is registered, and onResult shows SYSTEM_MSG_LOGIN_ERR_NAME if the
			// server rejects it.
			loginEnvironment.registerName( nameArea.CurName, (bool isOK )=>{
				StartCoroutine( "onResult", isOK );
			} ) ;
			LoginDebug.Log ( "Decide Name !" ) ;
		}
	}
	
	public bool idDecide() {
		return bDecide;
	}
}
