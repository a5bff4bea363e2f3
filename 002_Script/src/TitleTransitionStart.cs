/*
 * Title "push start" step. Start fills in the prompt and revision text, picks the sound settings
 * panel that fits the layout and shows the banner. onRunning leaves in one of two ways: when the
 * BGM time reaches loopIntervalTime_, or on a click or timeout, which names "app_check" as the
 * next step. Both ways fade out, hide the child objects and then reach the base onFadeOut.
 */
using UnityEngine;

public class TitleTransitionStart : TitleTransition
{
	/// <summary>
	/// The float.MaxValue default means the BGM time exit never fires unless a smaller value is set
	/// on the component.
	/// </summary>
	public float loopIntervalTime_ = float.MaxValue;
	public AudioClip clip_ = null;
	public SysFontText text_ = null;
	public SysFontText revision_ = null;
	private GameObject soundSetting_ = null;
	private AudioClip clipCancel_ = null;
	private AudioClip clickSe_ = null;

	void Start()
	{
		text_.Text = Singleton<MessageTableAccessor>.Instance.getMessage( "SYSTEM_MSG_TITLE_PUSH_START" );
		
		clickSe_ = Resources.Load( "cur1_3_44" ) as AudioClip;
		clipCancel_ = Resources.Load( "sp/sound/cancel" ) as AudioClip;
		
		// リビジョンの書き込み
		Configs config = ServiceLocator<Configs>.Instance;
		// For example, RevisionSpNo 5 gives "Rev.5". Builds that are not public release also
		// append "/" and the server name.
		revision_.Text = string.Format( "Rev.{0}", config.RevisionSpNo );
		if( config.IsPublicReleaseVersion == false ) {
			revision_.Text = revision_.Text + "/" + AppWrapper.ServerName;
		}
		// Anchors the revision text to the top-left corner of the screen.
		EZScreenPlacement ezsp = MakeMiscComponent.makeEZScreenPlacement(revision_.transform, "revisionLayout").GetComponent<EZScreenPlacement>();
		ezsp.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT;
		ezsp.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
		ezsp.PositionOnScreenRecursively();
		
		
		if( ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low ) {	// 小
			soundSetting_ = transform.FindChild("SoundSettingLow").gameObject;
		} else {																// 中
			soundSetting_ = transform.FindChild("SoundSettingMid").gameObject;
		}
		// The panel's collider is sized to the full screen in pixels.
		soundSetting_.GetComponent<BoxCollider>().size = new Vector2( Screen.width, Screen.height );
		
		// init hides both panels and the sound button of the other layout, so only one set stays
		// visible.
		init();
		
		ServiceLocator<NoahService>.Instance.visibleBanner(true);
	}
	
	void OnDestroy()
	{
		// Unloads the two clips loaded in Start and hides the banner that Start showed.
		Resources.UnloadAsset( clipCancel_ );
		Resources.UnloadAsset( clickSe_ );
		
		NoahService noah = ServiceLocator<NoahService>.Instance;
		noah.visibleBanner(false);
	}
	
	protected override void onRunning()
	{
		// Input and timers are ignored while a fade is running.
		if( ServiceLocator<Fader>.Instance.IsRunning ) {
			return;
		}
		
		// The BGM time exit only works while isSkippable_ is set, and the sound settings panel
		// clears it. This exit leaves nextTransitionName_ unchanged.
		if( loopIntervalTime_ <= ServiceLocator<SoundPlayer>.Instance.BgmCurrentTime ) {
			if( isSkippable_ ) {
				phase_ = onPreloadWait1;
				ServiceLocator<Fader>.Instance.play( 1.0f, 0.5f );
				ServiceLocator<SoundPlayer>.Instance.bgmStopWWW( 0.5f );
			}
		} else {
			// Also leaves when intervalTime_ is non-negative and the elapsed counter passes it; a
			// negative intervalTime_ turns the timeout off. The counter only grows while no fade
			// runs and the BGM is below loopIntervalTime_.
			if( isClick() || ( 0 <= intervalTime_ && intervalTime_ < epelapsedTime_ ) ) {
				phase_ = onPreloadWait1;
				nextTransitionName_	= "app_check";
				ServiceLocator<SoundPlayer>.Instance.sePlay( clip_, 1.0f, false );
				ServiceLocator<Fader>.Instance.play( 1.0f, 1.5f );
				ServiceLocator<SoundPlayer>.Instance.bgmStopWWW( 1.5f );
				text_.gameObject.active = false;
			}
			epelapsedTime_ += Time.deltaTime;
		}
	}
	
	private void onPreloadWait1()
	{
		if( ServiceLocator<Fader>.Instance.IsRunning == false ) {
			// Hides every active descendant. The object itself is skipped, and objects that are
			// already inactive are left alone.
			MakeMiscComponent.SetTransformRecursiveDelegate( transform, (Transform child)=>
			{
				if( this.transform == child ) {
					return;
				}
				if( child.gameObject.active == false ) {
					return;
				}
				child.gameObject.active = false;
			}, false );
			
			ServiceLocator<Fader>.Instance.play( 0.0f, 0.0f );
			ServiceLocator<Fader>.Instance.visibleLoadingIcon( true );
			phase_ = onPreloadWait2;
		}
	}

	/// <summary>
	/// Passes on to onFadeOut at its next call, leaving one call between showing the loading icon
	/// and fading out.
	/// </summary>
	private void onPreloadWait2()
	{
		phase_ = onFadeOut;
	}
	
	public override void init()
	{
		transform.FindChild("SoundSettingLow").gameObject.SetActiveRecursively( false );
		transform.FindChild("SoundSettingMid").gameObject.SetActiveRecursively( false );
		
		// The Low layout hides the "sound" button and the other layouts hide "soundLow", so each
		// layout keeps only its own button.
		if( ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low ) {
			// 中
			transform.FindChild("buttonLayout/sound").gameObject.SetActiveRecursively( false );
		} else {
			// 小
			transform.FindChild("buttonLayout/soundLow").gameObject.SetActiveRecursively( false );
		}
	}
	
	/********************************************
	 * ボタン入力
	 ********************************************/
	// サウンド設定
	private void onSoundSetting()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		soundSetting_.SetActiveRecursively( true );
		// Opening the panel blocks the BGM time exit and loops the BGM; closeSoundSetting undoes
		// both.
		isSkippable_ = false;
		ServiceLocator<SoundPlayer>.Instance.BgmLoop = true;
	}
	private void closeSoundSetting()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( clipCancel_, 1.0f, false );
		soundSetting_.SetActiveRecursively( false );
		isSkippable_ = true;
		ServiceLocator<SoundPlayer>.Instance.BgmLoop = false;
	}
}
