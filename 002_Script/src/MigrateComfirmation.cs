/*
 * Drives a login-scene confirmation screen for moving the player to another country. `Start` fills
 * in the portrait, frame, attribute, name and country art, and `buildHierarchy` rearranges the
 * layout. `Update` runs whichever state delegate is current: most states do their work once and
 * then set `wait`. Final decision runs through a confirm window, a server `migrate` call and a
 * last confirm window before `final` marks the screen decided. Outside code polls `isDecided` and
 * `getButtonId`.
 */
using UnityEngine;
using System.Collections.Generic;

public class MigrateComfirmation : LoginObserver {
	
	public const int ChangeNameId		= 0;
	public const int ChangeCountryId	= 1;
	public const int ChangePageboyId	= 2;

	private bool						isFinish_ = false;
	/// <summary>
	/// Stays -1 until the country or pageboy change handler records its id.
	/// </summary>
	private int							backButtonId = -1;

	private bool						bPlayFinishVoice = false;
	private delegate void State();
	/// <summary>
	/// Called once per frame by `Update`. It is set in `Start`, so it is never null when `Update`
	/// runs.
	/// </summary>
	private State state;

	private LoginEnvironment env;
	private MigrateEnv migrateEnv;
	
	private BattleVoiceManager.Voice decideVoice = new BattleVoiceManager.Voice();
	
	/// <summary>
	/// Filled in `Start` after `buildHierarchy`, so it holds the replacement buttons. Used to
	/// disable the buttons while deciding and to re-enable them on cancel.
	/// </summary>
	private List< UIButton > buttons = new List< UIButton >();

	// Use this for initialization
	void Start () {
		state = wait;

		env = GameObject.Find( "LoginEnvironment" ).GetComponent< LoginEnvironment >();
		migrateEnv = GameObject.Find( "MigrateEnv" ).GetComponent< MigrateEnv >();

		SimpleSprite busho = base.transform.Find( "Pageboy" ).GetComponent< SimpleSprite >();
		// The portrait stays hidden until `getMyBushoTexture` returns the texture, then it is
		// shown at full opacity.
		busho.renderer.enabled = false;
		migrateEnv.getMyBushoTexture( delegate( Texture2D tex ) {
			busho.renderer.material.mainTexture = tex;
			busho.renderer.material.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
			busho.renderer.enabled = true;
		});

		Configs.LayoutType layout = ServiceLocator< Configs >.Instance.Layout;
		Vector2 bushoSize = Vector2.zero;
		Vector2 bushoLeftTopUv = new Vector2( 0.0f, 1024.0f );
		Vector2 bushoPixelsPerUv = new Vector2( 1024.0f, 896.0f );
		float bushoOffsetY;
		// The Low layout uses half-size portrait geometry (512x448) and half the downward shift
		// (-32 instead of -64).
		switch ( layout ) {
		case Configs.LayoutType.Low:
			bushoSize = new Vector2( 512.0f, 448.0f );
			bushoOffsetY = -32.0f;
			break;
		default:
			bushoSize = new Vector2( 1024.0f, 896.0f );
			bushoOffsetY = -64.0f;
			break;
		}
		busho.supposedTextureSize = new Vector2( 1024.0f, 1024.0f );
		busho.Setup( bushoSize.x, bushoSize.y, bushoLeftTopUv, bushoPixelsPerUv );
		Vector3 bushoTlsPos = busho.transform.localPosition;
		busho.transform.localPosition = new Vector3( bushoTlsPos.x, bushoTlsPos.y + bushoOffsetY, bushoTlsPos.z );

		SimpleSprite frame = base.transform.Find( "PageboyFrame" ).transform.Find( "PageboySprite" ).GetComponent< SimpleSprite >();
		frame.renderer.material.mainTexture = env.getNavigatorColorTexture();
		frame.renderer.material.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		frame.renderer.enabled = true;

        {
            SimpleSprite attr = base.transform.Find("Attribute").GetComponent<SimpleSprite>();
            attr.renderer.material.mainTexture = migrateEnv.getBushoAttributeBGTexture();
            attr.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            attr.renderer.enabled = true;
        }

		GameObject nameText = GameObject.Find( "NameText" );
		nameText.GetComponent< SysFontText >().Text = env.getName();

		GameObject countryNameObj = GameObject.Find( "LargeName" ).gameObject;
		countryNameObj.renderer.material.mainTexture = env.getCurCountryLargeNameTexture();

		// Must run before the buttons are collected, because outside the Low layout it replaces
		// three of them.
		buildHierarchy();

		string[] buttonPaths = {
			"ChabgePageboyButton",
			"ChangeCountryButton",
			"ChangeNameButton",
			"FinalDecideButton",
		};

		// Children or components that are missing are skipped, so the list may hold fewer than
		// four buttons.
		foreach ( string path in buttonPaths ) {
			Transform trs = base.transform.FindChild( path );
			if ( trs == null ) {
				continue;
			}

			UIButton btn = trs.gameObject.GetComponent< UIButton >();
			if ( btn == null ) {
				continue;
			}

			buttons.Add( btn );
		}
	}

	/// <summary>
	/// Wraps `Header` and `Marquee` each in a new parent with an `EZScreenPlacement` pinned to the
	/// top of the screen through `/LoginSceneCamera`. Outside the Low layout it swaps in the
	/// mid-resolution buttons and moves the name and pageboy frame.
	/// </summary>
	private void buildHierarchy() {
		Configs.LayoutType layoutType = ServiceLocator< Configs >.Instance.Layout;

		GameObject parent = new GameObject( "HeaderLayout" );
		parent.transform.parent = transform;
		Transform tf = transform.FindChild( "Header" );
		tf.parent = parent.transform;
		tf.localPosition = Vector3.zero;
		PackedSprite sprite = tf.GetComponent< PackedSprite >();
		sprite.SetAnchor( SpriteRoot.ANCHOR_METHOD.UPPER_LEFT );
		sprite.Setup( 225.0f, 75.0f );
		EZScreenPlacement placement = parent.AddComponent< EZScreenPlacement >();
		placement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_CENTER;
		placement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
		placement.ignoreZ = true;
		placement.renderCamera = transform.Find( "/LoginSceneCamera" ).GetComponent< Camera >();


		parent = new GameObject( "MarqueeLayout" );
		parent.transform.parent = transform;
		tf = transform.FindChild( "Marquee" );
		tf.parent = parent.transform;
		tf.localPosition = Vector3.zero;
		sprite = tf.GetComponent< PackedSprite >();
		sprite.SetAnchor( SpriteRoot.ANCHOR_METHOD.UPPER_CENTER );
		sprite.Setup( 400.0f, 40.0f );
		placement = parent.AddComponent< EZScreenPlacement >();
		placement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.NONE;
		placement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
		placement.ignoreZ = true;
		placement.renderCamera = transform.Find( "/LoginSceneCamera" ).GetComponent< Camera >();

		switch ( layoutType ) {
		case Configs.LayoutType.Low:
			break;
		default:
			GameObject newButton;
			tf = transform.FindChild( "ChabgePageboyButton" );
			newButton = changeButton( tf, "ChangePageboyButton_mid" );
			newButton.transform.localPosition = new Vector3( 386.0f, -140.0f, -10.0f );

			tf = transform.FindChild( "ChangeCountryButton" );
			newButton = changeButton( tf, "ChangeCountryButton_mid" );
			newButton.transform.localPosition = new Vector3( 386.0f, -35.0f, -10.0f );

			tf = transform.FindChild( "FinalDecideButton" );
			newButton = changeButton( tf, "FinalDecideButton_mid" );
			newButton.transform.localPosition = new Vector3( 164.0f, -140.0f, -10.0f );
			break;
		}

		tf = transform.FindChild( "LargeName" );
		tf.localPosition = new Vector3( 0.0f, -190.0f, -30.0f );
		// Low keeps `LargeName` at y -190; every other layout moves it to -252.
		switch ( layoutType ) {
		case Configs.LayoutType.Low:
			tf.localPosition = new Vector3( 0.0f, -190.0f, -30.0f );
			break;
		default:
			tf.localPosition = new Vector3( 0.0f, -252.0f, -30.0f );
			break;
		}

		tf = transform.FindChild( "PageboyFrame" );
		switch ( layoutType ) {
		case Configs.LayoutType.Low:
			tf.localPosition = new Vector3( 164.0f, 7.0f, -10.0f );
			SimpleSprite simpleSprite = tf.GetComponent< SimpleSprite >();
			// The Low layout shrinks both the frame and the portrait inside it.
			simpleSprite.Setup( 86.0f, 108.0f, new Vector2( 0.0f, 138.0f ), new Vector2( 112.0f, 138.0f ) );
			tf = transform.FindChild( "PageboyFrame/PageboySprite" );
			simpleSprite = tf.GetComponent< SimpleSprite >();
			simpleSprite.Setup( 68.4f, 93.6f, new Vector2( 0.0f, 120.0f ), new Vector2( 90.0f, 120.0f ) );
			break;
		default:
			tf.localPosition = new Vector3( 164.0f, -14.0f, -10.0f );
			break;
		}
	}


	/// <summary>
	/// Copies the parent, name, position and click target onto the new instance. The click target
	/// is the script and the method name.
	/// </summary>
	private GameObject changeButton( Transform trs,  string instanceName ) {

		UIButton uiButton = trs.GetComponent< UIButton >();

		GameObject original = SceneResources.load< GameObject >( instanceName );

		GameObject newButton = ( GameObject )GameObject.Instantiate( original );

		newButton.transform.parent = trs.parent;
		newButton.name = trs.gameObject.name;
		// The old object is renamed because `Destroy` only takes effect later. Without the rename,
		// a later `FindChild` by this name in the same frame could still return the old button.
		trs.gameObject.name += "_dust";

		// まずはここにある通常ボタンを中解像度ボタンに差し替え
		UIButton newUiButton = newButton.GetComponent< UIButton >();
		newUiButton.scriptWithMethodToInvoke = uiButton.scriptWithMethodToInvoke;
		newUiButton.methodToInvoke = uiButton.methodToInvoke;
		newButton.transform.localPosition = trs.localPosition;

		// 頑張って管理していた元ボタンは消してあげる
		Object.Destroy( trs.gameObject );

		return newButton;
	}


	// Update is called once per frame
	void Update () {
		state();
	}


	/// <summary>
	/// Reports true only after `final` has run, and false again after a cancel.
	/// </summary>
	public bool isDecided() {
		return this.isFinish_;
	}

	private void wait() {}

	private void confirmWaiting() {}


	/// <summary>
	/// Runs as a state, so it executes on the `Update` after the last confirm's yes, then falls
	/// back to `wait`.
	/// </summary>
	public void final() {
		ServiceLocator< SoundPlayer >.Instance.sePlay( LoginDefine.se_finalDecide );
		LoginDebug.Log( "Final Decide." );
		this.isFinish_ = true;
		state = wait;
	}


	private void onChangeCountry() {
		ServiceLocator< SoundPlayer >.Instance.sePlay( LoginDefine.se_click );
		LoginDebug.Log( "Change Country." );
		this.backButtonId = MigrateComfirmation.ChangeCountryId;
	}


	private void onChangePageboy() {
		ServiceLocator< SoundPlayer >.Instance.sePlay( LoginDefine.se_click );
		LoginDebug.Log( "Change Pageboy." );
		this.backButtonId = MigrateComfirmation.ChangePageboyId;
	}

	/// <summary>
	/// Disables all buttons and opens the confirm window. Cancel moves to `onReturn`; yes queues
	/// the `migrate` request, whose response moves to `onLastConfirm`. Each callback only sets the
	/// state, so the follow-up runs on the next `Update`.
	/// </summary>
	private void onFinalDecide() {
		ServiceLocator< SoundPlayer >.Instance.sePlay( LoginDefine.se_click );
		LoginDebug.Log( "Decide." );
		// 決定前操作不能に
		foreach( UIButton button in buttons ) {
			button.controlIsEnabled = false;
		}
		MigrateEnv migrateEnv = GameObject.Find( "MigrateEnv" ).GetComponent< MigrateEnv >();
		LoginEnvironment env = GameObject.Find( "LoginEnvironment" ).GetComponent< LoginEnvironment >();
		
		GameObject original = SceneResources.load< GameObject >( "MigrateConfirmWindow" );
		
		GameObject windowObject = ( GameObject )GameObject.Instantiate( original );
		MigrateConfirmWindow confirmWindow = windowObject.GetComponent< MigrateConfirmWindow >();
		confirmWindow.onCancelCallback = delegate() {
			state = onReturn;
		};
		confirmWindow.onYesCallback = delegate() {

			ServiceLocator< RpcQueue >.Instance.reliable( delegate( object sender ) {
				WebApiClient webApiClient = ( WebApiClient )sender;

				int navigatorId = env.getCurNavigatorId();
				int navigatorColorId = env.getCurNavigatorColorId();

				string planId = migrateEnv.getPlanId();

				// The colour is sent one-based, so colour id 0 becomes "color1".
				webApiClient.migrate( migrateEnv.getSelectCountryId(), env.getNavigatorId( navigatorId ), string.Format( "color{0}", navigatorColorId + 1 ), planId, delegate( object res ) {
					state = onLastConfirm;
				});
			});
		};

		// Called right after `Instantiate`, before the window's `Start` runs, so the message is
		// built with these values.
		confirmWindow.setKobans( migrateEnv.getUserPreKoban(), migrateEnv.getUserAfterKoban() );
		state = wait;
	}


	/// <summary>
	/// Opens the last confirm window with the current and selected country names. Its yes moves to
	/// `final`.
	/// </summary>
	private void onLastConfirm() {
		GameObject original = SceneResources.load< GameObject >( "MigrateLastConfirmWindow" );

		GameObject windowObject = ( GameObject )GameObject.Instantiate( original );
		MigrateLastConfirmWindow lastConfirmWindow = windowObject.GetComponent< MigrateLastConfirmWindow >();

		lastConfirmWindow.setPositions( migrateEnv.getMyCountryName(), migrateEnv.getSelectCountryName () );

		lastConfirmWindow.onYesCallback = delegate() {
			state = final;
		};

		state = wait;
	}

	/// <summary>
	/// Clears the decided flag and re-enables the buttons after a cancel.
	/// </summary>
	private void onReturn() {
		this.isFinish_ = false;

		// 操作可能に
		foreach( UIButton button in buttons ) {
			button.controlIsEnabled = true;
		}

		state = wait;
	}


	/*
	 * 戻るボタンを押されたかどうか
	 */
	public int getButtonId() {
		// Returns -1 if no change button was pressed, otherwise the id that was recorded last.
		return this.backButtonId;
	}
}
