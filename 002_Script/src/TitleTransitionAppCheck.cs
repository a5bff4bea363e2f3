/*
 * Runs the app version check step of the title sequence. It creates an AppVersionCheck child
 * object and polls it from the phase_ delegate. When no update is required, it tears the checker
 * down and names "end" as the next step. When an update is required, it loads the notice prefab
 * and a language-specific GUI skin, and OnGUI draws one button that opens the portal URL. The
 * portal also opens by itself once autoJumpTime_ seconds of real time have passed, and bJump_
 * stops it from opening more than once.
 */
using UnityEngine;

public class TitleTransitionAppCheck : TitleTransition
{
	/// <summary>
	/// Size of the notice area in GUI units. OnGUI centres a group of this size on the screen, and
	/// both button rects are placed inside it.
	/// </summary>
	private static readonly Vector2 notifyWindowSize_ = new Vector2( 662.0f, 441.0f );
	/// <summary>
	/// Seconds of real time the update notice stays up before the portal is opened without a click.
	/// </summary>
	private static readonly float autoJumpTime_ = 5.0f;

	/// <summary>
	/// Default button rect, kept for the Low layout. It is centred horizontally: x = 662/2 - 50 =
	/// 281 and y = 441 - 80 = 361.
	/// </summary>
	private Rect buttonNormalRect_ = new Rect( notifyWindowSize_.x / 2 - 50, notifyWindowSize_.y - 80, 100, 60 ); // スペース小
	/// <summary>
	/// Larger rect that setupMustVersionUp copies into buttonNormalRect_ for every layout other
	/// than Low.
	/// </summary>
	private Rect buttonNormalRectMid_ = new Rect( notifyWindowSize_.x / 2 - 78, notifyWindowSize_.y - 119, 157, 99 ); // 標準サイズ
	
	private AppVersionCheck appVersionCheck_ = null;
	private PublicReleaseCheck publicReleaseCheck_ = null;
	/// <summary>
	/// Set once the portal URL has been opened, so neither the timer nor the button opens it again.
	/// </summary>
	private bool bJump_ = false;
	private GUISkin skin_ = null;
	private AudioClip clickSe_ = null;
	/// <summary>
	/// OnGUI draws nothing until setupMustVersionUp turns this on.
	/// </summary>
	private bool bGUIOn_ = false;
	private float startTime_ = 0.0f;

	void Start()
	{
		// Start only arms the first phase; the checker object is created when that phase runs.
		phase_ = onCheckInit;
		bGUIOn_ = false;
	}
	
	private void onCheckInit()
	{
		// The checker lives on its own child object, so the no-update path can destroy it in one
		// step.
		appVersionCheck_ = new GameObject( "AppCheck" ).AddComponent<AppVersionCheck>();
		appVersionCheck_.transform.parent = transform;
		phase_ = onCheckWait;
	}
	
	private void onCheckWait()
	{
		if( appVersionCheck_.IsEnd ) {
			if( appVersionCheck_.IsMustUpdate ) {
				ServiceLocator<Fader>.Instance.play( 0.0f, 0.0f );
				setupMustVersionUp();
			} else {
				// The sequencer looks up the next step by GameObject name, so a step named "end"
				// must exist in its array.
				appVersionCheck_.release( true );
				GameObject.Destroy( appVersionCheck_.gameObject );
				nextTransitionName_ = "end";
				phase_ = onFadeOut;
			}
		}
	}
	
	private void onUpdateMustVersionUp()
	{
		// Uses realtimeSinceStartup, so the countdown ignores Time.timeScale. For example, with
		// startTime_ 12.0 the portal opens once real time passes 17.0. Later calls do nothing
		// because openAppPortal checks bJump_.
		if( Time.realtimeSinceStartup - startTime_ > autoJumpTime_ ) {
			openAppPortal();
		}
	}
	
	private void setupMustVersionUp()
	{
		// The prefab is loaded through the checker, which is why the update path keeps
		// appVersionCheck_ alive instead of destroying it.
		GameObject prefab = appVersionCheck_.loadFileFormPrefab( "notifyVersionUp" );
		GameObject node = (GameObject)Instantiate( prefab );
		node.transform.parent = transform;
		node.transform.localPosition = new Vector3( 0, 0, 10 );

		// Init Window
		Configs config = ServiceLocator<Configs>.Instance;
		string path = config.Language+"/ErrorDialog/texture/";
		skin_ = Resources.Load( config.Language+"/ErrorDialog/ErrorRestartGUISkin" ) as GUISkin;
		// Index into the GameRestarterDialog button name tables. The "_1" texture is used for the
		// normal state and the "_3" texture for hover and active.
		int restartButtonTypeIndex = 2;
		// Hi, Mid and any unlisted layout share the Mid textures and the larger rect; only Low
		// keeps the small rect.
		switch( config.Layout ) {
			case Configs.LayoutType.Hi:		// 標準
			case Configs.LayoutType.Mid:
			default:
				skin_.button.normal.background = Resources.Load( path+GameRestarterDialog.midButton[restartButtonTypeIndex]+"_1" ) as Texture2D;
				skin_.button.active.background = skin_.button.hover.background = Resources.Load( path+GameRestarterDialog.midButton[restartButtonTypeIndex]+"_3" ) as Texture2D;
				buttonNormalRect_ = buttonNormalRectMid_;
				break;
			case Configs.LayoutType.Low:		// スペース小
				skin_.button.normal.background = Resources.Load( path+GameRestarterDialog.lowButton[restartButtonTypeIndex]+"_1" ) as Texture2D;
				skin_.button.active.background = skin_.button.hover.background = Resources.Load( path+GameRestarterDialog.lowButton[restartButtonTypeIndex]+"_3" ) as Texture2D;
				break;
		}
		
		clickSe_ = Resources.Load( "sp/sound/ok_a" ) as AudioClip;
		bJump_ = false;
		bGUIOn_ = true;
		// The countdown starts here, after the skin and sound are ready, because from this point
		// OnGUI draws with skin_.
		startTime_ = Time.realtimeSinceStartup;
		phase_ = onUpdateMustVersionUp;
	}
	
	private void updateMustVersionUp()
	{
	}
	
	private void onURLJump()
	{
		// The click sound plays only for the first click; later clicks do nothing.
		if( bJump_ == false ) {
			ServiceLocator<SoundPlayer>.Instance.sePlay( clickSe_, 1.0f , false );
			openAppPortal();
		}
	}
	
	private void openAppPortal()
	{
		if( bJump_ == false ) {
			Application.OpenURL( appVersionCheck_.getPortalUrl() );
			bJump_ = true;
		}
	}
	
	private void OnGUI()
	{
		if( bGUIOn_ == false )
			return;

		GUI.skin = skin_;

		// Calc position
		float bias = ServiceLocator<Configs>.Instance.ScreenBias;
		Matrix4x4 holdMatrix = GUI.matrix;
		// Moves the GUI origin to the screen centre and scales it by ScreenBias. This is why the
		// group rect below starts at minus half the window size. The previous matrix is restored
		// at the end so other GUI drawing is not shifted.
		GUI.matrix = Matrix4x4.TRS( new Vector3( Screen.width / 2, Screen.height / 2, 0 ), Quaternion.identity, new Vector3( bias, bias, 1 ) );
		
		// ダイアログボタン
		{
			Rect rect = new Rect( -notifyWindowSize_.x / 2, -notifyWindowSize_.y / 2, notifyWindowSize_.x, notifyWindowSize_.y );
			GUI.BeginGroup( rect );
			// The button has no label; its look comes only from the skin backgrounds set in
			// setupMustVersionUp.
			if( GUI.Button( buttonNormalRect_, string.Empty ) ) {
				onURLJump();
			}
			GUI.EndGroup();
		}

		GUI.matrix = holdMatrix;
	}
}
