/*
 * Runs the bulletin-board scene. Start builds the body, message, sound, event-status checker and
 * state-machine updater. Update then steps a small mode switch and ticks the body, checker, sound
 * and updater every frame. The scene waits in CheckStatus until the checker reports the extra user
 * status, then opens the menu state and starts the BGM. Leaving for the launcher goes through
 * pauseBoardControl, which closes the web view, masks the board and disables the GUI. Coming back
 * goes through resumeBoardControl, which reopens the web view and waits in ResumeWebView until it
 * is ready. Turf-war and strategy flags live in static fields on BoardBody, and the nested
 * EventStatusUpdater keeps them current.
 */
using System;
using System.Collections;
using UnityEngine;

public class BoardControl : MonoBehaviour
{
	public enum DisplayBoard
	{
		CurrentBoard,
		UpperBoard,
		HeaderBoard,
		Num
	}
	
	private enum Mode
	{
		CheckStatus,
		NormalUpdate,
		PauseWebView,
		ResumeWebView
	}
	
	// 更新系.
	BoardBody   body_;
	BoardFSMUpdater updater_;
	BoardMessage    message_;
	BoardSound      sound_;
	
	EventStatusUpdater evstatuscheck_;
	
	// webview
	BadWordsFilter  badwordsFilter_;
	
	// 表示系.
	public	BoardSpDisplay	boardDisplay_;
	
	/// <summary>
	/// This outer step is separate from the updater's own state machine; only Update,
	/// pauseBoardControl and resumeBoardControl change it.
	/// </summary>
	private Mode mode_;
	/// <summary>
	/// Filled by setupBackSceneName in Start and used by reqBackScene as the scene to return to.
	/// </summary>
	private string backSceneName_ = string.Empty;
	
	private void Awake()
	{
	}
	
	private void Start()
	{
		// 準備.
		body_ = new BoardBody(this);
		body_.start();
		body_.CurrentBoardType = BoardHeader.Category.Country;
		message_	= new BoardMessage();
		message_.start();
		
		// Created after body_ because its constructor immediately calls body_.reqWebActiveEvents.
		evstatuscheck_ = new EventStatusUpdater(body_);
		
		// サウンド作成.
		sound_		= new BoardSound();
		
		// 戻り先Scene名.
		setupBackSceneName();
		
		// Updater作成.
		updater_ = new BoardFSMUpdater(this);
		updater_.start();
		// The updater stays Idle until Update sees initExtraUserStatus and switches it to
		// SelectMenu.
		updater_.changeMode(BoardFSMUpdater.Mode.Idle);
		mode_ = Mode.CheckStatus;

		// フィルターモードをポイントにする
		BoardControl.settingRenderModePoint( this.transform, FilterMode.Point );
		// badWords
		TextAsset badWordDict = ( TextAsset )Instantiate( Resources.Load( "badWord_Chat" ) );
		// With no dictionary, badwordsFilter_ stays null and the BadWordsFilter property returns
		// null. Splitting on '\n' alone leaves any '\r' at the end of each word.
		if( badWordDict != null )
		{
			badwordsFilter_ = new BadWordsFilter( badWordDict.text.Split( '\n' ) );
		}

        // フェードインする
        ServiceLocator<Fader>.Instance.play( 0f, 0.5f );
	}
	
	private void Update()
	{
		switch (mode_) {
		case Mode.CheckStatus:
            // ターン戦争情報に疎通が取れた時
			if (evstatuscheck_.initExtraUserStatus) {
                // 初期状態はメニューに
				updater_.changeMode(BoardFSMUpdater.Mode.SelectMenu);
                // BGM開始
                sound_.startBgm();
                mode_ = Mode.NormalUpdate;
            }
			break;
		
		// While paused nothing happens here, but the updaters below still run every frame.
		case Mode.PauseWebView:
			break;
		
		case Mode.ResumeWebView:
			// Checked frame after frame. Once the web view is ready, the mask is removed, the page
			// reloaded, the GUI enabled and the state resumed, in that order.
			if( boardDisplay_.IsWebViewReady ) {
                // 行動シーンへ映った時に前進にかかっているマスクを消す
				boardDisplay_.closeMask();
                // webviewのリロード
				boardDisplay_.refreshWebview();	
				// GUI動作範囲を有効にする.
				updater_.CurrentState.enableGUI( true );
				// 動作を再開させる.
				updater_.CurrentState.resume();
				
				mode_ = Mode.NormalUpdate;
			}
			break;
		
		default:
			break;
		}
		
		// 各種更新
		body_.update();
		evstatuscheck_.update();
		sound_.update();
		updater_.update();
	}
	
	// webView関連.
	public void onHeaderBack()
	{
		CurrentState.reqHeadBack();
	}
	
	public void onHeaderCategory( BoardHeader.Category ctg )
	{
		// Picking the category already shown sends no request.
		if( ctg != body_.CurrentBoardType ) {
			CurrentState.reqCategory( ctg );
		}
	}

	public void onCastleTown()
	{
		OnLauncher();
	}
	
	// ショートカット画面起動した時の戻り処理用
	public void reqBackScene() {
		// From a shortcut, this clears the board shortcut, closes the web view and fades over 0.5
		// seconds to backSceneName_. Otherwise it opens the launcher, just as the castle-town
		// button does.
		if( ServiceLocator<LauncherManager>.Instance.IsShortCut() ) {
            // ショートカットの削除
			ServiceLocator<LauncherManager>.Instance.ClearShortCut( LauncherManager.ShortCut.board );
			// webview閉じる
			boardDisplay_.closeWebView();
			// 戻り先のシーンに移行する
			ServiceLocator<StreamingSceneChanger>.Instance.process( this.backSceneName_, 0.5f, null );
		} else {
			// ランチャー呼び出し
			OnLauncher();
		}
	}
	
	private void OnLauncher()
	{
        // 一旦アクションを止める
		pauseBoardControl();
		// These arguments name this object and its TerminateScene method, which the launcher
		// window receives.
		Hashtable arg = new Hashtable();
		arg.Add( "Script", this.name );
		arg.Add( "Message", "TerminateScene" );
		ServiceLocator<WindowController>.Instance.create( "Launcher",string.Empty, arg, true, false, false,
			delegate(WindowController.WindowResult result) {
				// Only an ok result resumes the board. Any other result leaves it in PauseWebView
				// with the mask up and the GUI disabled.
				if( result.id == WindowController.WindowResultId.ok)
				{
					resumeBoardControl();
				}
			});
	}
	
	// ランチャからの戻り
    // 本来の意味での戻りはreqBackScene
	public void TerminateScene()
	{
		// Only closes the web view; mode_ and the GUI state are left as they are.
		boardDisplay_.closeWebView();
	}
	
	public void pauseBoardControl()
	{
        // 他の子シーンに行く時はWebViewを閉じる
		boardDisplay_.closeWebView();
        // 操作を有効にするためにマスクは作成する
		boardDisplay_.createMask();
		// 動作停止.
		updater_.CurrentState.enableGUI( false );
		mode_ = Mode.PauseWebView;
	}
	
	public void resumeBoardControl()
	{
        // 他の子シーンから戻ってくる時はWebViewを開く
		boardDisplay_.createWebView();
		// The resume finishes later in Update, once boardDisplay_ reports IsWebViewReady.
		mode_ = Mode.ResumeWebView;
	}
	
	public  void visibleWebView( bool visible )
	{
        // 管理用オブジェクトを表示し、疎通するための設定
		boardDisplay_.visibleWeb(	visible	);
	}
	
	public  void visibleBoard( BoardFSMUpdater.Mode mode )
	{
		boardDisplay_.visibleBoard( mode );
	}
	
	public GameObject ControlObject( DisplayBoard idx )
	{
		return boardDisplay_.ControlObject( idx );
	}
	
	public BoardBody Body
	{
		get { return body_; }
	}
	
	public BoardFSMUpdater FSMUpdater
	{
		get { return updater_; }
	}
	
	public BoardFSMBase CurrentState
	{
		get { return updater_.CurrentState; }
	}
	
	public BoardMessage Message
	{
		get { return message_; }
	}
	
	public BoardSound Sound
	{
		get { return sound_; }
	}
	
	public BadWordsFilter BadWordsFilter
	{
		get { return badwordsFilter_;	}
	}

	// 戻り先のシーン名を設定する
	private void setupBackSceneName()
	{
		StreamingSceneChanger changer = ServiceLocator<StreamingSceneChanger>.Instance;
		backSceneName_ = changer.PrevSceneName;
		// With no previous scene, or when the previous scene is "board" itself, the return target
		// falls back to "politic".
		if( backSceneName_ == string.Empty || backSceneName_ == "board" ) {
			backSceneName_ = "politic";
		}
	}

	// 子階層すべてのテクスチャのフィルターモードを設定する
	private static void settingRenderModePoint( Transform trans, FilterMode fmode )
	{
		// Depth-first over every descendant. Only renderers that have a material with a main
		// texture are changed.
		foreach( Transform child in trans ) {
			if( child.renderer != null && child.renderer.material && child.renderer.material.mainTexture ) {
				child.renderer.material.mainTexture.filterMode = fmode;
			}
			settingRenderModePoint( child.transform, fmode );
		}
	}

	private void OnGUI()
	{
	}

	/// <summary>
	/// Keeps BoardBody.IsTurfWar and IsStrategy current. It re-requests active events from the
	/// server whenever its 10-minute window runs out, and rechecks the cached end times every
	/// frame.
	/// </summary>
	private class EventStatusUpdater
	{
		private DateTime validTime_;
		BoardBody   body_;
		public bool initExtraUserStatus{ get; set; }
		
		public EventStatusUpdater(BoardBody body)
		{
			body_ = body;
			initExtraUserStatus = true;
			// Without a StatusView instance, initExtraUserStatus starts false and the board waits
			// for the request callback to set it.
			if( (bool)StatusView.Instance )
			{
				if( StatusView.Instance.TurfWarStatus == "open")
				{
					BoardBody.IsTurfWar = checkTurfWarEndTime();
				}
                else {
					BoardBody.IsTurfWar = false;
                }
				BoardBody.IsStrategy = false;
			}
			else
			{
				initExtraUserStatus = false;
			}
			
			request();
			// The request goes out first, then a new 10-minute window starts from now.
			reset();
		}
		
		public void update()
		{
			if( isValid() == false )
			{
				request();
				reset();
			}
			
			// Flags that are already true are rechecked against the caches, so they drop to false
			// once a war ends. This method never turns a flag on.
			if( initExtraUserStatus ) {
                if ( BoardBody.IsTurfWar )
				{
					BoardBody.IsTurfWar = checkTurfWarEndTime();
				}
				if ( BoardBody.IsStrategy )
				{
					BoardBody.IsStrategy = checkStrategyEndTime();
				}
			}
		}
		
		private bool isValid()
		{
			return this.validTime_ > DateTime.Now;
		}
		
		private void reset()
		{
			this.validTime_ = DateTime.Now.AddMinutes( 10d );
		}
		
		private void request()
		{
			body_.reqWebActiveEvents(
				delegate(object result)
	        	{
	            	// A null result leaves both flags and initExtraUserStatus unchanged.
	            	if( result != null )
	            	{
	                	Hashtable status = ( Hashtable )result;
					        bool route_turf_war = false;
							bool route_strategy = false;
	                	// Only the keys matter. A "turfWar" key triggers a second request, and its
	                	// callback decides IsTurfWar and sets initExtraUserStatus.
	                	foreach(DictionaryEntry pair in status)
			                {
								if( ( string )pair.Key == "turfWar" )
			                    {
			                        // turfWar -- ※status内では値は無意味。statusにturfWarが存在する場合は開催中の合図
					                body_.reqWebTurfWarSituation( delegate(object response)
					                {
										// A null response, a missing "selfBelong" or a team of
										// "none" all give false. Otherwise the cached end time
										// decides.
										bool routePossible = false;
										if( response != null ) {
											Hashtable ht = ( Hashtable)response;
											if( ht.ContainsKey( "selfBelong" ) ) {
												Hashtable selfBelong =   (Hashtable)ht[ "selfBelong" ];
												if( "none" != (string)selfBelong["team"] ) {
													routePossible = checkTurfWarEndTime();
						                        }
											}
										}
										BoardBody.IsTurfWar = routePossible;
				                        this.initExtraUserStatus = true;
				                    } );
									route_turf_war = true;
			                    }
			                    else if( ( string )pair.Key == "strategy" )
			                    {
			                        // strategy -- ※status内では値は無意味。statusにstrategyが存在する場合は開催中の合図
									// 大戦略のみは予告情報迄は扱わない(info は開催中しか返さない)
			                    }
			                }
					// Without a "turfWar" key, IsTurfWar is cleared and initExtraUserStatus is set
					// at once. IsStrategy is cleared on every non-null result, because
					// route_strategy stays false.
					if( route_turf_war == false ) {
                        BoardBody.IsTurfWar = route_turf_war;
					}
					if( route_strategy == false ) {
                        BoardBody.IsStrategy = route_strategy;
					}
					if( route_strategy == false && route_turf_war == false) {
						this.initExtraUserStatus = true;
					}
	            	}
	         	}
			);
		}

        // 陣取り合戦が開催中かを返す
		private bool checkTurfWarEndTime()
		{
			// Returns false unless the TurfWarBriefCache singleton exists, its cache is valid and
			// the war has not ended.
			bool during = false;
			if( true == Singleton<TurfWarBriefCache>.Valid ) {
				TurfWarBriefCache twbc = Singleton<TurfWarBriefCache>.Instance;
				if( twbc.IsValid ) {
					during = !twbc.IsEndOfWar;
				}
			}
			return during;
		}

        // 大戦略が開催中かを返す
		private bool checkStrategyEndTime()
		{
			// Same rule as checkTurfWarEndTime, using StrategyDataCache.
			bool during = false;
			if( true == Singleton<StrategyDataCache>.Valid ) {
				StrategyDataCache sdc =  Singleton<StrategyDataCache>.Instance;
				if( sdc.IsValid )  {
					during = !sdc.IsEndOfWar;
				}
			}
			return during;
		}
	};
}
