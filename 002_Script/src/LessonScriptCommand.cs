/*
 * Registers lesson-specific functions under "lesson_" names in the script environment and carries
 * out what the lesson script asks for: hiding or showing the mission menu, waiting for a mission
 * to be picked and returning its script, showing the title and speaker name objects, and claiming
 * rewards. The constructor binds these functions, creates a GameScriptCommand on the same
 * environment and starts loading a navigator voice clip; clear unbinds every recorded name.
 * selectLesson stores the chosen status and lesson id, which setTitle and getReward read later.
 * PushButtonIndex is written from outside, and selectLesson polls it each frame and resets it
 * after reading. OurLayouter has to be set before any function that touches the layout runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Script;
using UnityEngine;

public class LessonScriptCommand {
	// ミッションを挑戦せずにスクリプトが終わったときの値
	private const int pushButtonIndexNone_ = -1;
	public LessonScriptPlayer lessonScriptPlayer_;
	public Lesson lesson_;
	/// <summary>
	/// Names returned by bind, kept so that clear unbinds exactly the functions this instance
	/// registered.
	/// </summary>
	private List<string> functionList_ = new List<string>();
	private Script.Layouter layouter_;
	private GameScriptCommand gameCommand_;
	
	// 選ばれたミッションのステータスを取得する
	private LessonMissionSimpleStatus selectLessonMissionSimpleStatus_;
	
	// 選ばれたミッションのid
	private string lessonId_ = string.Empty;
	/// <summary>
	/// Holds -1 while no row press is waiting for selectLesson.
	/// </summary>
	private int pushButtonIndex_ = pushButtonIndexNone_;
	
	private AudioClip naviCharaVoice_;
	
	/// <summary>
	/// Prefab names loaded through SceneResources when the title or speaker name object does not
	/// exist yet.
	/// </summary>
	private static readonly string titleObjectName_g = "title";
	private static readonly string characterNameObjectName_g = "characterName";
	
	/// <summary>
	/// Set when a mission row is pressed. selectLesson reads the value and then puts it back to -1.
	/// </summary>
	public int PushButtonIndex {
		set {
			pushButtonIndex_ = value;
		}
	}
	
	public Script.Layouter OurLayouter {
		set {
			this.layouter_ = value;
		}
	}
	
	public LessonScriptCommand( Script.Environment env, LessonScriptPlayer lessonScriptPlayer ) {
		this.lessonScriptPlayer_ = lessonScriptPlayer;
		this.lesson_ = this.lessonScriptPlayer_.lesson_;
		this.bindFunctions( env );
		this.gameCommand_ = new GameScriptCommand( env );
		this.loadNaviVoice();
	}

	/// <summary>
	/// Each bind returns the registered name, and that name is stored for clear.
	/// </summary>
	void bindFunctions( Script.Environment env ) {
		Script.Functions funcs = env.Funcstion;
		
		// 表示状態の変更
		functionList_.Add(
			funcs.bind(
				"lesson_start",
				new Functions.Proxy00.Function( startLesson )
			)
		);
		functionList_.Add(
			funcs.bind<bool>(
				"lesson_setButtonState",
				new Functions.Proxy01<bool>.Function( setButtonState )
			)
		);
		functionList_.Add(
			funcs.bind<bool>(
				"lesson_displayMenu",
				new Functions.Proxy01<bool>.Function( displayMenu )
			)
		);
		
		// スクリプト操作
		functionList_.Add(
			funcs.bind<IEnumerator>(
				"lesson_selectLesson",
				new Functions.Proxy10<IEnumerator>.Function( selectLesson )
			)
		);
		
		functionList_.Add(
			funcs.bind<bool>(
				"lesson_setTitle",
				new Functions.Proxy01<bool>.Function( setTitle )
			)
		);
		functionList_.Add(
			funcs.bind<string, bool>(
				"lesson_setCharacterName",
				new Functions.Proxy02<string, bool>.Function( setCharacterName )
			)
		);
		functionList_.Add(
			funcs.bind<IEnumerator>(
				"lesson_getReward",
				new Functions.Proxy10<IEnumerator>.Function( getReward )
			)
		);
	}

	private void startLesson()
	{
		// Layout sprites are hidden before the fade and the utility music stream start.
		this.VisibleChara( false );
		ServiceLocator<Fader>.Instance.play( 0, 0.5f );
		ServiceLocator<SoundPlayer>.Instance.bgmPlayStream( "music_utility", 0.25f );
	}
	
	/// <summary>
	/// Moves every SimpleSprite under the layout tree instead of deactivating it. Only x changes: 0
	/// when visible, 10000 when hidden, with y and z kept.
	/// </summary>
	private void VisibleChara( bool visible )
	{
		SimpleSprite[] sprites = this.layouter_.LayoutTree.GetComponentsInChildren<SimpleSprite>();
		foreach( SimpleSprite sprite in sprites ) {
			Vector3 position = sprite.transform.localPosition;
			position.x = visible ? 0 : 10000;
			sprite.transform.localPosition = position;
		}
	}

	private void setTitle( bool display )
	{
		// Passing false destroys an existing title object and returns. Passing true reuses the
		// title object or creates one under titleLayout/title, then fills its text from the lesson
		// table for lessonId_, which selectLesson sets.
		Transform titlePosCast = this.layouter_.LayoutTree.transform.FindChild( "titleLayout/title/title" );
		
		if( false == display ) {
			if ( null != titlePosCast ) {
				GameObject.Destroy( titlePosCast.gameObject );
			}
			return;
		}
		
		GameObject titleObject = null;
		if ( null == titlePosCast ) {
			GameObject prefab = SceneResources.load<GameObject>( titleObjectName_g );
			titleObject = (GameObject)GameObject.Instantiate( prefab );
			// Renaming the instance to the prefab name drops the "(Clone)" suffix Unity adds.
			// Without it, the "titleLayout/title/title" paths used here would not find the object.
			titleObject.name = prefab.name;
			titleObject.transform.parent = this.layouter_.LayoutTree.transform.FindChild( "titleLayout/title" ).transform;
			titleObject.transform.localPosition = Vector3.zero;
		} else {
			titleObject = titlePosCast.gameObject;
		}
		
		SpriteText titleText = this.layouter_.LayoutTree.transform.FindChild( "titleLayout/title/title/text" ).gameObject.GetComponent<SpriteText>();
		LessonTableAccessor accessor = Singleton<LessonTableAccessor>.Instance;
		string title = accessor.getTitle( lessonId_ );
		titleText.Text = title;
	}
	
	private void setCharacterName ( string characterName, bool display )
	{
		
		// Works like setTitle, except that the text comes from the script argument instead of the
		// lesson table.
		Transform characterPosCast = this.layouter_.LayoutTree.transform.FindChild( "messageLayout/characterName/characterName" );
		
		if( false == display ) {
			if ( null != characterPosCast ) {
				GameObject.Destroy( characterPosCast.gameObject );
			}
			return;
		}
		
		// キャラクター名の用意
		GameObject nameObject = null;
		if ( null == characterPosCast ) {
			GameObject prefab = SceneResources.load<GameObject>( characterNameObjectName_g );
			nameObject = (GameObject)GameObject.Instantiate( prefab );
			// Renamed for the same reason as the title: the FindChild paths expect the prefab
			// name.
			nameObject.name = prefab.name;
			
			nameObject.transform.parent = this.layouter_.LayoutTree.transform.FindChild( "messageLayout/characterName" ).transform;
			nameObject.transform.localPosition = Vector3.zero;
		} else {
			nameObject = characterPosCast.gameObject;
		}

		
		SpriteText nameText = this.layouter_.LayoutTree.transform.FindChild( "messageLayout/characterName/characterName/text" ).gameObject.GetComponent<SpriteText>();
		LessonTableAccessor accessor = Singleton<LessonTableAccessor>.Instance;
		nameText.Text = characterName;
	}

	/// <summary>
	/// The reward flow runs only when the mission chosen in selectLesson shows its new icon. In
	/// that case takeLesson is sent, the coroutine waits for the response, plays the navigator
	/// voice and then shows the reward menu, unless the reward is empty. In every path the new icon
	/// is cleared and the sprites are hidden at the end.
	/// </summary>
	private IEnumerator getReward()
	{
		bool displayRewardMenu = ( LessonMissionSimpleStatus.NewIconStatus.enable ==
			this.selectLessonMissionSimpleStatus_.OurNewIconStatus );
		if( displayRewardMenu ) {
			Hashtable res = null;
			ServiceLocator<RpcQueue>.Instance.reliable( delegate(object sender) {
				WebApiClient client = (WebApiClient)sender;
				client.takeLesson( lessonId_, delegate(object result) {
					res = (Hashtable)result;
				});
			} );
			
			// Yields once per frame until the takeLesson callback stores the response.
			for( ;; ) {
				if( null != res ) {
					break;
				}
				yield return null;
			}
			
			// ナビキャラの声を流す
			this.playNaviVoice();
			
			LessonTableAccessor lessTbl = Singleton<LessonTableAccessor>.Instance;
			// The response is expected to carry "reward" and "toInbox" tables, and both are passed
			// to RewardMenu.
			Hashtable reward = (Hashtable)res["reward"];
			Hashtable toInbox = (Hashtable)res["toInbox"];
			
			// ミッションが完了だったら報酬が無い時があるので、
			// そのときは、リワード画面を処理を飛ばす
			if( 0 == reward.Count ) {
				// Leaving here clears the new icon and hides the characters as the end of the
				// method does.
				this.selectLessonMissionSimpleStatus_.OurNewIconStatus = LessonMissionSimpleStatus.NewIconStatus.disable;
				this.VisibleChara( false );
				yield break;
			}

			bool isQuit = false;
			// 宛先がインボックス
			string message = ( lessTbl.getTitle( lessonId_ ) +
				Singleton<MessageTableAccessor>.Instance.getMessage( "LESSON_MSG_COMPLETE_SUFFIX" ) );
			// The close callback only sets isQuit, and the wait loop below polls that flag.
			GameObject rewardMenu = RewardMenu.create( message, reward, toInbox, delegate() {
				isQuit = true;
			});
			rewardMenu.transform.parent = this.layouter_.LayoutTree.transform.FindChild("rewardMenu").transform;
			rewardMenu.transform.localPosition = Vector3.zero;
			
			// While the menu is open, the main camera is set to depth 0. Afterwards it is set one
			// above the global status camera, so a global depth of 3 gives 4.
			Camera.main.depth = 0;
			
			while( false == isQuit ) {
				yield return null;
			}
			
			GameObject.Destroy( rewardMenu.gameObject );
			
			Camera globalCamera = ServiceLocator<GloabalObjectRead>.Instance.StatusObject.camera;
			Camera.mainCamera.depth = globalCamera.depth + 1;
		}
		
		if( null != this.selectLessonMissionSimpleStatus_ ) {
			this.selectLessonMissionSimpleStatus_.OurNewIconStatus = LessonMissionSimpleStatus.NewIconStatus.disable;
		}		
		this.VisibleChara( false );
	}
	
	// 終了処理
	public void clear() {
		// Unbinds every name from bindFunctions, then clears and drops the GameScriptCommand.
		Script.Functions funcs = Singleton<Script.Environment>.Instance.Funcstion;
		foreach( string name in functionList_ ) {
			funcs.unbind( name );
		}
		functionList_.Clear();
		this.gameCommand_.clear();
		this.gameCommand_ = null;
	}
	
	private void setButtonState( bool isValid )
	{
		// The script passes true to accept input, so blockInput takes the opposite value.
		UIManager.instance.blockInput = (!isValid);
	}
	
	// ミッションメニュー周りの操作 //////////////////////////////
	private void displayMenu( bool visible )
	{
		// The mission menu and the scene transition buttons are always shown or hidden together.
		lesson_.missionMenu_.Hidden = (!visible);
		lesson_.showHideSceneTransitionButtons( visible );
	}
	
	private IEnumerator selectLesson()
	{
		LessonMissionSimpleStatus selectedMissionStatus = null;
		
		this.displayMenu( true );
		
		// A press is consumed even when its row gives no status, for example past the end of the
		// list, so the loop keeps waiting for a usable row.
		for( ;; ) {
			if( pushButtonIndexNone_ != pushButtonIndex_ ) {
				Debug.Log( "click" );
				LessonMissionSimpleStatus missionStatus = lesson_.lessonMissionSimpleStatusManager_.getSelectedStatusFromButtonIndex( this.pushButtonIndex_ );
				pushButtonIndex_ = pushButtonIndexNone_;
				
				if( missionStatus != null ) {
					selectedMissionStatus = missionStatus;
					break;
				}
			}
			yield return null;
		}
		
		// The id and status are kept for setTitle and getReward. The lesson's script string is
		// yielded as the last value after the menu is hidden and the sprites are shown again.
		this.lessonId_ = selectedMissionStatus.LessonId;
		this.selectLessonMissionSimpleStatus_ = selectedMissionStatus;
		
		LessonTableAccessor lessTbl = Singleton<LessonTableAccessor>.Instance;
		string script = lessTbl.getScript( lessonId_ );
		
		this.displayMenu( false );
		
		this.VisibleChara( true );
		
		yield return script;
	}
	
	private void loadNaviVoice()
	{
		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
		string cueID = "vse029_1_061001";
		ArrayList voiceFileNames =
			Singleton<VoiceTableAccessor>.Instance.getVoiceFileNames(
				cueID, VoiceTableAccessor.VoiceScene.Delight );
		
		if( null == voiceFileNames ) {
			return;
		}
		
		// The integer form of Random.Range excludes its upper bound, so the index runs from 0 to
		// Count - 1.
		int index = UnityEngine.Random.Range( 0, voiceFileNames.Count );
		string fileName = (string)voiceFileNames[index];
		
		ServiceLocator<AsyncAssetLoader>.Instance.loadAsync(
			AssetPathConverter.convertUnity3dUrl( fileName ),
			fileName,
			string.Empty,
			delegate ( AudioClip result ) {
				// The clip arrives asynchronously. Until then, playNaviVoice does nothing.
				this.naviCharaVoice_ = result;
			}
		);
	}
	
	public void playNaviVoice()
	{
		Configs config = ServiceLocator<Configs>.Instance;
		// Plays nothing when voices are switched off or the clip has not loaded yet.
		if( Configs.SwitchType.Off == config.VoiceSetting ) {
			return;
		}
		
		if( null == this.naviCharaVoice_ ) {
			return;
		}

		ServiceLocator<SoundPlayer>.Instance.voicePlay( this.naviCharaVoice_, 1.0f );
	}
}
