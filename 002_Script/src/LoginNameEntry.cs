/*
 * Runs the login profile setup as a state machine that advances once per frame. Update calls
 * whichever SceneState delegate is stored in sceneState. Each Create state instantiates a page
 * prefab under this object and then hands over to a polling state that watches that page's
 * component for a decision. The pages run in order: invitation code (only when enabled), name
 * entry, country select, busho check, pageboy select, then a confirmation page. From confirmation
 * the user can go back to one page; bReturnConfirm then sends that page straight back to
 * confirmation. Fades are timed by counting elapsed down with Time.deltaTime.
 */
using UnityEngine;

public class LoginNameEntry : MonoBehaviour
{
	private void Start()
	{
		ServiceLocator<Fader>.Instance.play(0.0f, 0.5f);
	
		// Found by scene object name. Later states use it for the invitation flag, the fades and
		// the navigator data.
		env = GameObject.Find ("LoginEnvironment").GetComponent<LoginEnvironment>();
	
		// invitation code entry
		if(env.EnableInvitationCode){
			sceneState = new SceneState( sceneStats_FriendCodeEntry_Create );
		}
		else{
			sceneState = new SceneState( sceneState_NameEntry_Create );
		}

		// This runs after sceneState is set but still inside Start, so BackButtonSp_ exists before
		// Update first runs a Create state that uses it.
		buildHierachy();
	}

	private void buildHierachy()
	{
		// bg image
		GameObject bgImage = GameObject.Find( "/root/BGImage" );

		// title
		GameObject TitleBaseObject = new GameObject( "TitleBaseLayout" );
		// The title and bar layouts are parented under the background image, so they move with it.
		TitleBaseObject.transform.parent = bgImage.transform;

		GameObject TitleBase = MakeMiscComponent.makeSimpleSprite( "TitleBase" );
		TitleBase.transform.parent = TitleBaseObject.transform;
		TitleBase.transform.localPosition = Vector3.zero;

		
		SimpleSprite ssTitleBase = TitleBase.GetComponent<SimpleSprite>();
		ssTitleBase.SetAnchor( SpriteRoot.ANCHOR_METHOD.UPPER_LEFT );
		ssTitleBase.renderer.material.mainTexture = SceneResources.load<Texture>( "ui7_010_081_1" );
		
		ssTitleBase.Setup( 320, 100, new Vector2( 0, 100 ), new Vector2( 320, 100 ) );
		
		// EZScreenPlacement pins the layout object to the top-left screen corner as seen by the
		// login camera, while the sprite keeps its own upper-left anchor.
		EZScreenPlacement TitleBaseScreenPlacement = TitleBaseObject.AddComponent<EZScreenPlacement>();
		TitleBaseScreenPlacement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT;
		TitleBaseScreenPlacement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
		TitleBaseScreenPlacement.ignoreZ = true;
		
		TitleBaseScreenPlacement.renderCamera = this.transform.Find( "/LoginSceneCamera" ).GetComponent< Camera >();


		// bar
		GameObject BarObject = new GameObject( "BarLayout" );
		
		BarObject.transform.parent = bgImage.transform;
		
		GameObject Bar = MakeMiscComponent.makeSimpleSprite( "Bar" );
		Transform boardTransform = Bar.transform;
		boardTransform.parent = BarObject.transform;
		boardTransform.localPosition = Vector3.zero;
		
		
		ssTitleBase = Bar.GetComponent<SimpleSprite>();
		ssTitleBase.SetAnchor( SpriteRoot.ANCHOR_METHOD.UPPER_CENTER );
		ssTitleBase.renderer.material.mainTexture = SceneResources.load<Texture>( "ui7_010_082_1" );
		
		// This takes the larger of the screen width and 1100: a 960 wide screen gives 1100, and a
		// 1280 wide screen gives 1280.
		int edgeWidth = ServiceLocator<Configs>.Instance.ScreenWidth > 1100 ? ServiceLocator<Configs>.Instance.ScreenWidth : 1100;
		// Only the first argument grows with the screen; the last argument stays 1100 wide.
		ssTitleBase.Setup( edgeWidth, 50, new Vector2( 0, 50 ), new Vector2( 1100, 50 ) );
		
		TitleBaseScreenPlacement = BarObject.AddComponent<EZScreenPlacement>();
		TitleBaseScreenPlacement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_CENTER;
		TitleBaseScreenPlacement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
		TitleBaseScreenPlacement.ignoreZ = true;
		
		TitleBaseScreenPlacement.renderCamera = this.transform.Find( "/LoginSceneCamera" ).GetComponent< Camera >();

		// back button
		GameObject backButton = GlobalButton.CreateBackButton(bgImage.transform.parent, this, "onBackButton");
		backButton.name = "BackButtonLayout";
		
		GlobalButton.LayoutRightBottom(backButton);
		Transform buttonTransform = backButton.transform;
		// This keeps the x/y chosen by LayoutRightBottom and only forces z to -10.
		buttonTransform.localPosition = new Vector3(buttonTransform.localPosition.x, buttonTransform.localPosition.y, -10f);
		GlobalButton.SetCamera(backButton, this.transform.Find( "/LoginSceneCamera" ).GetComponent< Camera >());

		// Cached so that the states can disable and re-enable back navigation per page.
		BackButtonSp_ = GlobalButton.GetButton(backButton);
	}

	private void Update()
	{
		sceneState();
	}

	/// <summary>
	/// States replace the sceneState field themselves. A new state first runs on the next Update,
	/// so each Create state runs for exactly one frame.
	/// </summary>
	private delegate void SceneState();
	public float elapsed = 5.0f;

	/// <summary>
	/// Idle terminal state, used when a page prefab or its observer is missing; the flow stops
	/// there with no page.
	/// </summary>
	private void sceneState_end(){}

	// ---------
	// friend code entry

	private void sceneStats_FriendCodeEntry_Create()
	{
		elapsed = 2.0f;
		
		// create "Trans_InvitationCodeEntry".
		GameObject prefabTrans = SceneResources.load<GameObject>( "Trans_InvitationCodeEntry" );
		// Without the prefab the flow halts in sceneState_end, and no page or observer is created.
		if( prefabTrans == null )
		{
			LoginDebug.LogWarning("not found Trans_NameEntry Prefab.");
			sceneState = new SceneState( sceneState_end );
			return;
		}
		
		GameObject trans = (GameObject)Instantiate( prefabTrans );
		curRootObject = trans;
		trans.transform.parent = this.gameObject.transform;
		
		// check observer
		invitationCodeEntryObserver = trans.GetComponent<LoginTransInvitationCodeEntry>();
		
		sceneState = new SceneState( sceneState_FriendCodeEntry );
		
		LoginDebug.Log("start Name Entry.");
		
		ServiceLocator<SoundPlayer>.Instance.bgmPlayStream( "music_utility", 0.0f );
		// On the first pass the code page is the first page, so back is disabled unless the user
		// came from confirmation.
		if(!bReturnConfirm)
		{
			BackButtonSp_.GetComponent<UIButton> ().SetControlState (UIButton.CONTROL_STATE.DISABLED);
		}
	}
	
	private void sceneState_FriendCodeEntry()
	{
		// Polled every frame. If the prefab lacks the observer component, this state never
		// advances.
		if( invitationCodeEntryObserver != null && invitationCodeEntryObserver.idDecide() )
		{
			Destroy( curRootObject );

			// After a return from confirmation, a decision skips the rest of the pages and goes
			// back to the confirmation fade.
			if( bReturnConfirm )
			{
				sceneState = new SceneState( sceneState_PreComfirmFadeOut );
			}
			else{
				sceneState = new SceneState( sceneState_NameEntry_Create );
			}

			// Back is re-enabled here because it was disabled in the Create state when this was
			// the first page.
			BackButtonSp_.GetComponent<UIButton>().SetControlState( UIButton.CONTROL_STATE.NORMAL);
		}
	}

	// ---------
	// name entry

	private void sceneState_NameEntry_Create()
	{
		elapsed = 5.0f;

		// create "Trans_NameEntry".
		GameObject prefabTrans = SceneResources.load<GameObject>( "Trans_NameEntry" );
		if( prefabTrans == null )
		{
			LoginDebug.LogWarning("not found Trans_NameEntry Prefab.");
			sceneState = new SceneState( sceneState_end );
			return;
		}
		
		GameObject trans = (GameObject)Instantiate( prefabTrans );
		curRootObject = trans;
		trans.transform.parent = this.gameObject.transform;
		
		// check observer
		nameEntryObserver = trans.GetComponent<LoginTransNameEntry>();
		
		sceneState = new SceneState( sceneState_NameEntry );
		
		LoginDebug.Log("start Name Entry.");
	
		ServiceLocator<SoundPlayer>.Instance.bgmPlayStream( "music_utility", 0.0f );

		// Name entry is the first page only when invitation codes are off, so only then is back
		// disabled on a first pass.
		if( env.EnableInvitationCode == false && !bReturnConfirm )
		{
			BackButtonSp_.GetComponent<UIButton>().SetControlState( UIButton.CONTROL_STATE.DISABLED );
		}
	}
	
	private void sceneState_NameEntry()
	{
		if( nameEntryObserver != null && nameEntryObserver.idDecide() )
		{
			Destroy( curRootObject );

			if( bReturnConfirm )
			{
				sceneState = new SceneState( sceneState_PreComfirmFadeOut );
			}
			else{
				sceneState = new SceneState( sceneState_CountrySelect_Create );
			}

			// This mirrors the Create condition, so it re-enables exactly what was disabled.
			if( env.EnableInvitationCode == false && !bReturnConfirm )
			{
				BackButtonSp_.GetComponent<UIButton>().SetControlState( UIButton.CONTROL_STATE.NORMAL);
			}
		}
	}
	
	// ---------
	// country select
	private void sceneState_CountrySelect_Create()
	{
		// create "Trans_CountrySelect".
		LoginDebug.Log("start ContrySelect.");
		
		GameObject prefabTrans = SceneResources.load<GameObject>( "Trans_CountrySelect" );
		if( prefabTrans == null )
		{
			LoginDebug.LogWarning("not found Trans_CountrySelect Prefab.");
			
			sceneState = new SceneState( sceneState_end );
			
			return;
		}
		
		GameObject trans = (GameObject)Instantiate( prefabTrans );
		curRootObject = trans;
		trans.transform.parent = this.gameObject.transform;

		//ボタン有効化
		Destroy( trans.GetComponentInChildren<mypageColorMask>() );
		
		sceneState = new SceneState( sceneState_CountrySelect );
	}
	
	private void sceneState_CountrySelect()
	{
		// The component is looked up on curRootObject every frame, so the prefab root itself must
		// carry LoginCountrySelect.
		LoginCountrySelect cs = curRootObject.GetComponent<LoginCountrySelect>();
		if( cs.isDecided() )
		{
			// destroy
			Destroy( curRootObject );
			
			// next state
			sceneState = new SceneState( sceneState_BushoCheck_Create );
		}
	}

	/* ------------------------------------------------
	 * check busho state
	 * ------------------------------------------------
	 */
	private void sceneState_BushoCheck_Create()
	{
		// create "Trans_BushoCheck".
		LoginDebug.Log("start PageboySelect.");
		
		GameObject prefabTrans = SceneResources.load<GameObject>( "Trans_BushoCheck" );
		if( prefabTrans == null )
		{
			LoginDebug.LogWarning("not found Trans_BushoCheck Prefab.");
			
			sceneState = new SceneState( sceneState_end );
			
			return;
		}
		
		GameObject trans = (GameObject)Instantiate( prefabTrans );
		curRootObject = trans;
		trans.transform.parent = this.gameObject.transform;
		
		
		// check observer
		decideBushoCheckObserver = trans.GetComponent<LoginBushoCheck>();
		if( decideBushoCheckObserver == null )
		{
			LoginDebug.LogWarning("not fount LoginBushoCheck Observer in Trans_BushoCheck Prefab.");
			
			sceneState = new SceneState( sceneState_end );
		}

		sceneState = new SceneState( sceneState_BushoCheck );
	}
	/// <summary>
	/// A decision goes on to pageboy select and a cancel returns to country select. In both cases
	/// the busho page is destroyed after the next state is chosen.
	/// </summary>
	private void sceneState_BushoCheck()
	{
		if( decideBushoCheckObserver != null )
		{
			// has decided
			if( decideBushoCheckObserver.isDecided() )
			{
				// next state
				sceneState = new SceneState( sceneState_Pageboy_Create );
				Destroy( curRootObject );
			}
			
			// has cancel
			else if( decideBushoCheckObserver.isCanceled() )
			{
				// back country select
				sceneState = new SceneState( sceneState_CountrySelect_Create );
				Destroy( curRootObject );
			}
		}
	}
	
	// ---------
	// pageboy select
	
	private void sceneState_Pageboy_Create()
	{
		// create "Trans_PageboySelect"
		LoginDebug.Log("start PageboySelect.");
		
		GameObject prefabTrans = SceneResources.load<GameObject>( "Trans_PageboySelect" );
		if( prefabTrans == null )
		{
			LoginDebug.LogWarning("not found Trans_PageboySelect Prefab.");
			
			sceneState = new SceneState( sceneState_end );
			
			return;
		}
		
		GameObject trans = (GameObject)Instantiate( prefabTrans );
		curRootObject = trans;
		trans.transform.parent = this.gameObject.transform;

		// check observer
		decidePageboyObserver = trans.GetComponent<LoginPageboySelect>();
		// When returning from confirmation, the current navigator id, color and texture are saved
		// so that onBackButton can restore them if the change is abandoned.
		if( bReturnConfirm )
		{
			bkNavigator_ = env.getCurNavigatorId();
			bkNavigatorColorId_ = env.getCurNavigatorColorId();
			bkNavigatorTexture_ = env.getNavigatorColorTexture();
		}
		if( decidePageboyObserver == null )
		{
			LoginDebug.LogWarning("not fount LoginPageboySelect Observer in Trans_PageboySelect Prefab.");
			
			sceneState = new SceneState( sceneState_end );
		}
		
		sceneState = new SceneState( sceneState_Pageboy );
	}
	
	private void sceneState_Pageboy()
	{
		if( decidePageboyObserver != null )
		{
			// has decided
			if( decidePageboyObserver.isDecided() )
			{
				// The page is not destroyed here; sceneState_waitFadeOut destroys curRootObject
				// once the fade-out finishes, so the page stays visible while it fades.
				sceneState = new SceneState( sceneState_PreComfirmFadeOut );
			}
			
			// has cancel
			else if( decidePageboyObserver.isCancel() )
			{
				// Unity names an instantiated copy after its prefab plus "(Clone)", so this finds
				// the pageboy page by name instead of through curRootObject.
				GameObject pageboySelect = GameObject.Find("Trans_PageboySelect(Clone)");
				if( pageboySelect != null )
				{
					Destroy( pageboySelect );
				}
				
				sceneState = new SceneState( sceneState_CountrySelect_Create );
			}
		}
	}
	
	/// <summary>
	/// The fade length is s_confirmFadeTime: elapsed becomes 0.25 and setFade gets 1 / 0.25 = 4.
	/// Only the first argument differs between fade-out (1.0) and fade-in (0.0).
	/// </summary>
	private void sceneState_PreComfirmFadeOut()
	{
		elapsed = s_confirmFadeTime;
		env.setFade( 1.0f, 1.0f / elapsed );
		sceneState = new SceneState( sceneState_waitFadeOut );
	}

	/// <summary>
	/// elapsed drops by Time.deltaTime each frame. At 60 fps the 0.25 s run reaches zero after
	/// about 15 frames, and the next state then starts on the frame after that.
	/// </summary>
	private void sceneState_waitFadeOut()
	{
		if( elapsed <= 0.0f ){
			Destroy( curRootObject );
			sceneState = new SceneState( sceneState_Comfirmation_Create );
		}
		else
		{
			elapsed-=Time.deltaTime;
		}
	}

	private void sceneState_Comfirmation_Create()
	{
		// create "Trans_Comfirmation".
		LoginDebug.Log("start Comfirmation.");
		
		GameObject prefabTrans = SceneResources.load<GameObject>( "Trans_Comfirmation" );
		if( prefabTrans == null )
		{
			LoginDebug.LogWarning("not found Trans_Confirmation Prefab.");
			
			sceneState = new SceneState( sceneState_end );
			
			return;
		}
		
		GameObject trans = (GameObject)Instantiate( prefabTrans );
		curRootObject = trans;
		trans.transform.parent = this.gameObject.transform;
		
		
		// check observer
		decideComfirmationObserver = trans.GetComponent<LoginComfirmation>();
		if( decideComfirmationObserver == null )
		{
			LoginDebug.LogWarning("not fount LoginComfirmation Observer in Trans_Comfirmation Prefab.");
			
			sceneState = new SceneState( sceneState_end );
		}
		
		// The confirmation page is created while the screen is faded out, and fades in over the
		// same 0.25 s.
		elapsed = s_confirmFadeTime;
		env.setFade( 0.0f, 1.0f / elapsed );
		
		sceneState = new SceneState( sceneState_Comfirmation_FadeInWait );

		// Back stays disabled on the confirmation page; onBackButton does nothing there either.
		BackButtonSp_.GetComponent<UIButton>().SetControlState( UIButton.CONTROL_STATE.DISABLED);
	}

	private void sceneState_Comfirmation_FadeInWait()
	{
		if( elapsed <= 0.0f ){
			sceneState = new SceneState( sceneState_Comfirmation );
		}
		else
		{
			elapsed-=Time.deltaTime;
		}
	}
	
	private void sceneState_Comfirmation()
	{
		if( decideComfirmationObserver != null )
		{
			// has decided
			if( decideComfirmationObserver.isDecided() )
			{
				elapsed = s_confirmFadeTime;
				env.setFade( 1.0f, 1.0f / elapsed );
				// wait fade out
				sceneState = new SceneState( sceneState_AfterFinalDecide_FadeOut );
			}
			
			// has cancel
			else if( decideComfirmationObserver.getButtonId() != -1 )
			{
				switch( decideComfirmationObserver.getButtonId() )
				{
					case LoginComfirmation.ChangeNameId:sceneStateChangeBack = new SceneState( sceneState_NameEntry_Create );		break;
					case LoginComfirmation.ChangeCountryId:sceneStateChangeBack = new SceneState( sceneState_CountrySelect_Create );	break;
					case LoginComfirmation.ChangePageboyId:sceneStateChangeBack = new SceneState( sceneState_Pageboy_Create );			break;
				}
				elapsed = s_confirmFadeTime;
				env.setFade( 1.0f, 1.0f / elapsed );
				sceneState = new SceneState( sceneState_ChangeBack_FadeOut );
			}
		}
	}
	
	/// <summary>
	/// Once faded out, this destroys the confirmation page and sets bReturnConfirm, then fades in
	/// and jumps to the stored Create state. The chosen page's decision or back press then leads
	/// straight to confirmation.
	/// </summary>
	private void sceneState_ChangeBack_FadeOut()
	{
		if( elapsed <= 0.0f )
		{
			Destroy( curRootObject );

			bReturnConfirm = true;
			
			elapsed = s_confirmFadeTime;
			env.setFade( 0.0f, 1.0f / elapsed );

			// back to state
			sceneState = sceneStateChangeBack;

			BackButtonSp_.GetComponent<UIButton>().SetControlState( UIButton.CONTROL_STATE.NORMAL);
		}
		else
		{
			elapsed-=Time.deltaTime;
		}
	}

	private void sceneState_AfterFinalDecide_FadeOut()
	{
		if( elapsed <= 0.0f )
		{
			// Final exit: the music stops, the page is destroyed, and StreamingSceneChanger moves
			// on to "politic".
			ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(1.0f);

			Destroy( curRootObject );
			
			// go main menu
			ServiceLocator<StreamingSceneChanger>.Instance.process( "politic", 0.5f, null );

			// The empty end state keeps the scene change from being requested again on later
			// frames.
			sceneState = new SceneState( sceneState_Final_End );
		}
		else
		{
			elapsed-=Time.deltaTime;
		}
	}
	
	private void sceneState_Final_End()
	{}
		
	
	
	/// <summary>
	/// C# delegates compare equal when they have the same method and target, so a fresh SceneState
	/// identifies the polling state that is running. Create states last only one frame, so presses
	/// normally land on polling or wait states. When a transition is chosen, the current page is
	/// destroyed below before the next Create state builds its replacement.
	/// </summary>
	private void onBackButton()
	{
		bool se = true;

		if( sceneState == new SceneState( sceneState_FriendCodeEntry ) )
		{
			if( env.EnableInvitationCode )
			{
				if( bReturnConfirm )
				{
					sceneState = new SceneState( sceneState_PreComfirmFadeOut );
				}
				else{
					sceneState = new SceneState( sceneState_NameEntry_Create );
				}
			}
			else
			{
				// SEなし
				se = false;
			}
		}
		else if( sceneState == new SceneState( sceneState_NameEntry ) )
		{
			if( bReturnConfirm )
			{
				sceneState = new SceneState( sceneState_PreComfirmFadeOut );
			}
			else if( env.EnableInvitationCode )
			{
				sceneState = new SceneState( sceneStats_FriendCodeEntry_Create );
			}
			else
			{
				// SEなし
				se = false;
			}
		}
		else if( sceneState == new SceneState( sceneState_CountrySelect ) )
		{
			if( bReturnConfirm )
			{
				sceneState = new SceneState( sceneState_PreComfirmFadeOut );
			}
			else{
				sceneState = new SceneState( sceneState_NameEntry_Create );
			}
		}
		else if( sceneState == new SceneState( sceneState_BushoCheck ) )
		{
			sceneState = new SceneState( sceneState_CountrySelect_Create );
		}
		else if( sceneState == new SceneState( sceneState_Pageboy ) )
		{
			if( bReturnConfirm )
			{
				// This restores the navigator id, color and texture saved in
				// sceneState_Pageboy_Create, which cancels any color change made on this visit.
				env.registerNavigator( bkNavigator_ );
				env.registerNavigatorColor( bkNavigator_, bkNavigatorColorId_ );
				env.registerNavigatorColorTexture( bkNavigatorTexture_ );
				sceneState = new SceneState( sceneState_PreComfirmFadeOut );
			}
			else{
				sceneState = new SceneState( sceneState_CountrySelect_Create );
			}
		}
		else if( sceneState == new SceneState( sceneState_Comfirmation ) )
		{
			// SEなし
			se = false;
		}
		else{
			// SEなし
			se = false;
		}
		
		// se is left true only when a transition was chosen; then the click sound plays and the
		// live page is torn down.
		if(se)
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay( "se078" );


			Destroy( curRootObject );
		}
	}
	
	
	public LoginTransitionScene transition;
	
	private SceneState sceneState;
	/// <summary>
	/// This holds the Create state chosen on the confirmation page; sceneState_ChangeBack_FadeOut
	/// installs it after the fade.
	/// </summary>
	private SceneState sceneStateChangeBack;

	/// <summary>
	/// Set after the first change-back from confirmation and never cleared. From then on, page
	/// decisions and back presses return to confirmation.
	/// </summary>
	private bool bReturnConfirm = false;

	/// <summary>
	/// This is the page instance most recently instantiated by a Create state; transitions and the
	/// back button destroy it.
	/// </summary>
	private GameObject curRootObject;
	
	private LoginTransInvitationCodeEntry invitationCodeEntryObserver;
	private LoginTransNameEntry nameEntryObserver;

	private UIButton BackButtonSp_;

	private int bkNavigator_;
	private int bkNavigatorColorId_;
	private Texture bkNavigatorTexture_;

	private LoginBushoCheck decideBushoCheckObserver;
	private LoginPageboySelect decidePageboyObserver;
	private LoginComfirmation decideComfirmationObserver;
	
	private LoginEnvironment env;
	/// <summary>
	/// Shared length in seconds of every confirmation-related fade; it is also used as the
	/// countdown start.
	/// </summary>
	static float s_confirmFadeTime = 0.25f;
}
