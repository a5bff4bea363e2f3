/*
 * Builds and runs the nation-power information window. `setup` reads the window's parameter table,
 * fills 21 text fields through `updateInformation`, loads the country name plate, places child
 * layouts, adds a back button, and can add a siege-result banner. Button handlers share the `on_`
 * flag: each one that opens a window, ranking page or scene first disables the buttons through
 * `setAllButtonEnable(false)`, which sets `on_`. Most handlers return early while `on_` is set,
 * and the close callbacks re-enable the buttons. The BBS, kokugi and siege-log handlers check only
 * the feature switch and whether a scene change is already running.
 */
using System;
using System.Collections;
using UnityEngine;

public class MightOfNationDialog : WindowBase {

	public AsyncLoadSprite country_;
	public SpriteText baseTitle_;
	public SpriteText lastRanking_;
	public SpriteText lastRankingValue_;
	public SpriteText playerRank_;
	public SpriteText playerRankEffectValue_;
	public SpriteText lastBattleRanking_;
	public SpriteText lastBattleRankingValue_;
	public SpriteText playerBattleRanking_;
	public SpriteText playerBattleRankingEffectValue_;
	public SpriteText countryRanking_;
	public SpriteText countryRankingValue_;
	public SpriteText playerRanking_;
	public SpriteText playerRankingValue_;
	public SpriteText mightOfNation_;
	public SpriteText mightOfNationValue_;
	public SpriteText contribution_;
	public SpriteText contributionValue_;
	public SpriteText diff_;
	public SpriteText diffValue_;
	public SpriteText max_;
	public SpriteText maxValue_;

	/// <summary>
	/// Created in `setup` after `updateInformation` has run, so it is null until then;
	/// `setAllButtonEnable` checks for that.
	/// </summary>
	UIButton backButton_ = null;

	/// <summary>
	/// Holds the last table given to `updateInformation`. The achievement and dedication windows
	/// receive it unchanged as their parameter.
	/// </summary>
	public Hashtable table_;

	public UIButton bbsButton_;
	public UIButton ranking1Button_;
	public UIButton ranking2Button_;

	/// <summary>
	/// Set in `setup` from `siegeResultLogCount`. It decides whether the BBS button is enabled,
	/// whatever the other buttons are doing.
	/// </summary>
	bool hasSiegeResult_ = false;

	public UIButton achivementButton_;
	public UIButton dedicateButton_;
	public UIButton deckButton_;
	public UIButton kokugiButton_;

	private const int buttonHeight = 50;
	/// <summary>
	/// Local position of the siege-result banner under the `SiegeResultLayout` child.
	/// </summary>
	private static readonly Vector3 sigeResultPosiiton_g = new Vector3( 0f, -77f, -1f );
	private static readonly string mightOfNationSiegeResultPrefabName_g = "MightOfNationSiegeResult";

    DebugMenuVisibleChecker dmvChecker;

	/// <summary>
	/// True while the buttons are disabled. Handlers use it as a busy flag and return early when it
	/// is set.
	/// </summary>
	private bool on_;

	/// <summary>
	/// on_ always ends up as the inverse of enable. bbsButton_ ignores enable and follows
	/// hasSiegeResult_, so it stays enabled during a transition whenever a siege log exists.
	/// </summary>
	private void setAllButtonEnable( bool enable ) {
		bool a = true;
		on_ = ( enable ? !a : a );

		achivementButton_.controlIsEnabled = enable;
		dedicateButton_.controlIsEnabled = enable;
		if( null != backButton_ ) backButton_.controlIsEnabled = enable;
		bbsButton_.controlIsEnabled = hasSiegeResult_;

		ranking1Button_.controlIsEnabled = enable;
		ranking2Button_.controlIsEnabled = enable;
		deckButton_.controlIsEnabled = enable;
		if( null != kokugiButton_ ) kokugiButton_.controlIsEnabled = enable;
	}

	/// <summary>
	/// Requires the keys `dedicationRanking`, `battleRanking`, `nationalPowerRanking`, `change`,
	/// `rank`, `nationalPower`, `dedication` and `kokudaka`. Numeric entries are unboxed as double
	/// and then truncated to int, so the table must hold doubles, not ints.
	/// </summary>
	public void updateInformation( Hashtable table ) {
		table_ = table;
		Hashtable dedicationRank = ( Hashtable )table[ "dedicationRanking" ];
		Hashtable battleRank = ( Hashtable )table[ "battleRanking" ];
		Hashtable nationalRank = ( Hashtable )table[ "nationalPowerRanking" ];
		// `strs[i]` is written to `texts[i]`, so both arrays must stay the same length (21 each)
		// and in the same order. The loop runs over `texts.Length`.
		SpriteText[] texts = {
			baseTitle_,
			lastRanking_,
			lastRankingValue_,
			playerRank_,
			playerRankEffectValue_,
			lastBattleRanking_,
			lastBattleRankingValue_,
			playerBattleRanking_,
			playerBattleRankingEffectValue_,
			countryRanking_,
			countryRankingValue_,
			playerRanking_,
			playerRankingValue_,
			mightOfNation_,
			mightOfNationValue_,
			contribution_,
			contributionValue_,
			diff_,
			diffValue_,
			max_,
			maxValue_,
		};

		CountryRankTableAccessor countryRankAccessor = Singleton<CountryRankTableAccessor>.Instance;
		VsBattleRankBonusTableAccessor battleBonusAccessor = Singleton<VsBattleRankBonusTableAccessor>.Instance;

		// A positive change gets a leading plus sign; for example, 12.7 becomes "+12" after
		// truncation. Zero gets no prefix.
		string diffStr = string.Empty;
		double diff = (double)table[ "change" ];
		if( 0 < diff ) {
			diffStr = "+";
		}
		else if( diff < 0 ) {
			diffStr = "-";
		}
		MessageTableAccessor msgTblAccessor = Singleton<MessageTableAccessor>.Instance;
		// Any ranking below zero shows "-" instead of a number; for example, a `prev` of 3.0 is
		// formatted as "3". The battle bonus text is looked up by the current rank as a string,
		// e.g. "2". Max contribution is `kokudaka` truncated and then multiplied by 10, so 150.0
		// shows "1500".
		string[] strs = {
			msgTblAccessor.getMessage( "MIGHTOFNATION_MSG_INFORMATION_TITLE" ),
			msgTblAccessor.getMessage( "MIGHTOFNATION_MSG_LAST_WEEK_RANKING" ),
			string.Format( msgTblAccessor.getMessage( "MIGHTOFNATION_MSG_RANKING_NUMBER" ), ( double )dedicationRank[ "prev" ] < 0 ? "-" : ( ( int )( double )dedicationRank[ "prev" ] ).ToString() ),
			string.Format( msgTblAccessor.getMessage( "MIGHTOFNATION_MSG_PLAYER_RANK" ), countryRankAccessor.getName( ( string )table[ "rank" ] ) ),
			countryRankAccessor.getDesc( ( string )table[ "rank" ] ),
			msgTblAccessor.getMessage( "MIGHTOFNATION_MSG_LAST_DAY_RANKING" ),
			string.Format( msgTblAccessor.getMessage( "MIGHTOFNATION_MSG_RANKING_NUMBER" ), ( double )battleRank[ "prev" ] < 0 ? "-" : ( ( int )( double )battleRank[ "prev" ] ).ToString() ),
			string.Format( msgTblAccessor.getMessage( "MIGHTOFNATION_MSG_NOW_RANKING_NUMBER" ), ( double )battleRank[ "current" ] < 0 ? "-" : ( ( int )( double )battleRank[ "current" ] ).ToString() ),
			( double )battleRank[ "current" ] < 0 ? "-" : battleBonusAccessor.getDesc( ( ( int )( double )battleRank[ "current" ] ).ToString() ),
			msgTblAccessor.getMessage( "MIGHTOFNATION_MSG_INFORMATION_COUNTRY_RANK_NAME" ),
			string.Format( msgTblAccessor.getMessage( "MIGHTOFNATION_MSG_INFORMATION_COUNTRY_RANK_VALUE" ), ( double )nationalRank[ "current" ] < 0 ? "-" : ( ( int )( double )nationalRank[ "current" ] ).ToString() ),
			msgTblAccessor.getMessage( "MIGHTOFNATION_MSG_INFORMATION_PLAYER_RANK_NAME" ),
			string.Format( msgTblAccessor.getMessage( "MIGHTOFNATION_MSG_INFORMATION_PLAYER_RANK_VALUE" ), ( double )dedicationRank[ "current" ] < 0 ? "-" : ( ( int )( double )dedicationRank[ "current" ] ).ToString() ),
			msgTblAccessor.getMessage( "MIGHTOFNATION_MSG_INFORMATION_VALUE_NAME" ),
			( ( int )( double )table[ "nationalPower" ] ).ToString(),
			msgTblAccessor.getMessage( "MIGHTOFNATION_MSG_INFORMATION_CONTRIBUTION_NAME" ),
			( ( int )( double )table[ "dedication" ] ).ToString(),
			msgTblAccessor.getMessage( "MIGHTOFNATION_MSG_INFORMATION_DIFF_NAME" ),
			diffStr + ( ( int )diff ).ToString(),
			msgTblAccessor.getMessage( "MIGHTOFNATION_MSG_INFORMATION_MAX_CONTRIBUTION_NAME" ),
			( ( int )( double )table[ "kokudaka" ] * 10 ).ToString(),
		};

		for( int i = 0; i < texts.Length; i++ ) {
			texts[ i ].Text = strs[ i ];
		}
	}

	private void setSocialSetting() {
	}

	/// <summary>
	/// Adds the banner only when three things hold: the siege switch is on (it defaults to off
	/// here), the table has a `siegeResult` entry, and that entry's `enable` flag is true.
	/// Otherwise it adds nothing.
	/// </summary>
	void createSigeResult( Hashtable param ) {

		if( !Singleton<OnOffTableAccessor>.Instance.checkEnable( "siege", false ) ) {
			return;
		}
		if( !( param.ContainsKey( "siegeResult" ) ) ) {
			return;
		}

		Hashtable table = ( Hashtable )param[ "siegeResult" ];

		if( !( ( bool )table[ "enable" ] ) ) {
			return;
		}
		// The banner is parented under `SiegeResultLayout`, moved to the fixed offset, and filled
		// from the `siegeResult` sub-table.
		var sigeResultObject = ( ( GameObject )GameObject.Instantiate(
		SceneResources.load<GameObject>( mightOfNationSiegeResultPrefabName_g ) ) );
		var sigeResultComponent = sigeResultObject.GetComponent<MightOfNationSiegeResult>();
		sigeResultComponent.gameObject.transform.parent = this.transform.FindChild( "SiegeResultLayout" );
		sigeResultComponent.gameObject.transform.localPosition = sigeResultPosiiton_g;
		sigeResultComponent.setupModule( table );

	}

	/// <summary>
	/// Runs in a fixed order: set the BBS state, fill the texts, start the plate load, position the
	/// layouts, create the back button, then add the banner. It always returns true.
	/// </summary>
	public override bool setup ( WindowController.WindowParameter parameter ) {

		Hashtable table = parameter.hash;

		// A missing count counts as 0, which leaves the BBS button disabled.
		int resultLogCount = table.ContainsKey( "siegeResultLogCount" ) ? ( int )( double )table[ "siegeResultLogCount" ] : 0;

		this.hasSiegeResult_ = 0 < resultLogCount;
		this.bbsButton_.controlIsEnabled = this.hasSiegeResult_;

		setSocialSetting();
		updateInformation( table );

		UserStatus userStatus = Singleton<UserStatus>.Instance;
		UserStatus.PlayerEntry myself = userStatus.Entry;
		CountrySettingAccessor countrySettingAccessor = Singleton<CountrySettingAccessor>.Instance;
		string countryDir = countrySettingAccessor.getNamePlate( myself.country_ );
		// The plate loads asynchronously from the asset named after the country plus "_01". The
		// callback re-applies the sprite's own size and UV values once the texture has arrived.
		country_.load( AssetPathConverter.convertUnity3dUrl( countryDir ), countryDir + "_01", delegate() {
			SimpleSprite sprite = country_.GetComponent<SimpleSprite>();
			sprite.Setup( sprite.width, sprite.height, sprite.lowerLeftPixel, sprite.pixelsPerUV );
		} );

		// Each `EZScreenPlacement` under this window is positioned on screen once, at setup.
		EZScreenPlacement[] comps = GetComponentsInChildren<EZScreenPlacement>();

		foreach( EZScreenPlacement comp in comps ) {
			comp.PositionOnScreen();
		}

		// ボタンの生成
		GameObject backButtonObj = GlobalButton.CreateBackButton( transform , this , "onPushBack" );
		// Kept so that `setAllButtonEnable` can toggle the back button with the rest.
		this.backButton_ = GlobalButton.GetButton( backButtonObj );
		GlobalButton.LayoutRightBottom( backButtonObj );

		createSigeResult( table );

		return true;
	}

	private delegate void debug_Callback( int point, object res );

	/// <summary>
	/// In shortcut mode it returns straight to the previous scene. Otherwise it opens the Launcher
	/// window and leaves the buttons disabled until that window reports ok.
	/// </summary>
	public void onPushBack() {

		if( ServiceLocator<LauncherManager>.Instance.IsShortCut() ) {
			ServiceLocator<LauncherManager>.Instance.ClearShortCut( LauncherManager.ShortCut.mightOfNation );
			// The shortcut has already been cleared by this point, even when a running scene
			// change makes this press do nothing else.
			if( ServiceLocator<StreamingSceneChanger>.Instance.IsRunning ) {
				return;
			}
			ServiceLocator<SoundPlayer>.Instance.sePlay( "se078" );
			this.setAllButtonEnable( false );
			ServiceLocator<SoundPlayer>.Instance.bgmStopWWW( 0.5f );
			// Fades the music over 0.5 seconds, then changes to the scene recorded as previous.
			ServiceLocator<StreamingSceneChanger>.Instance.process( ServiceLocator<StreamingSceneChanger>.Instance.PrevSceneName, 0.5f, null );
		}
		else {
			// Ignored while another action holds the buttons disabled.
			if( on_ ) return;
			this.setAllButtonEnable( false );
			ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
			this.OnLauncher();
		}

	}

	private void OnLauncher() {
		Hashtable hash = new Hashtable();
		// Passes this object's name and the name of the `TerminateScene` method to the Launcher
		// window.
		hash.Add( "Script", name );
		hash.Add( "Message", "TerminateScene" );

		ServiceLocator<WindowController>.Instance.create(
			"Launcher",			// string prefabName,
			string.Empty,		// string title,
			hash,				// Hashtable param,
			true,				// bool forceSetup,
			false,				// bool immediately,
			false,				// bool resumeDestroy,
			delegate ( WindowController.WindowResult result ) {	//WindowController.WindowResultCallback callback
				// Any result other than ok leaves the buttons disabled.
				if( result.id == WindowController.WindowResultId.ok ) {
					this.setAllButtonEnable( true );
				}
			}
		);
	}

	/// <summary>
	/// Its name matches the `Message` value sent in `OnLauncher`. It keeps the buttons disabled.
	/// </summary>
	public void TerminateScene() {

		Debug.Log( "mightOfNation is TerminateScene" );
		this.setAllButtonEnable( false );
	}

	public void onPushDeck() {
		if( on_ ) return;
		if( ServiceLocator<StreamingSceneChanger>.Instance.IsRunning ) {
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		this.setAllButtonEnable( false );
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW( 0.5f );
        // Registers the deck shortcut before the scene change starts.
        ServiceLocator<LauncherManager>.Instance.SetShortCut(LauncherManager.ShortCut.deck);
		ServiceLocator<StreamingSceneChanger>.Instance.process( "deck", 0.5f, null );
	}

	/// <summary>
	/// Re-enables the buttons whether or not the ranking page reported an error.
	/// </summary>
	private void onRankingClose( bool error ) {
		this.setAllButtonEnable( true );
	}

	public void onPushRanking1() {
		if( on_ ) return;
		this.setAllButtonEnable( false );
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		HTMLRanking.callHTML_NationalPower( this.onRankingClose );
	}

	public void onPushRanking2() {
		if( on_ ) return;
		this.setAllButtonEnable( false );
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		HTMLRanking.callHTML_Delivery( HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan, this.onRankingClose );
	}

	/// <summary>
	/// Has no `on_` check, because this button follows `hasSiegeResult_` and can stay enabled while
	/// the others are disabled.
	/// </summary>
	public void onPushBBS() {
		if( ServiceLocator<StreamingSceneChanger>.Instance.IsRunning ) {
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		this.setAllButtonEnable( false );
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW( 0.5f );
		ServiceLocator<StreamingSceneChanger>.Instance.process( "board", 0.5f, null );
	}

    public void onPushSiegeLog()
    {
		// The siege switch defaults to on here, while `createSigeResult` defaults it to off.
		if( !Singleton<OnOffTableAccessor>.Instance.checkEnable( "siege", true ) ) {
			return;
		}
        if( on_ ) return;
		if( ServiceLocator<StreamingSceneChanger>.Instance.IsRunning ) {
			return;
		}
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

        // Each press creates a new renderer object. The buttons are not disabled, and the close
        // callback only writes a log line.
        GameObject siegeResultObject = new GameObject("SiegeResultRenderer");
        SiegeResultRenderer siegeResult = siegeResultObject.AddComponent<SiegeResultRenderer>();
        siegeResult.openLog(delegate()
        {
            Debug.Log("SiegeResult close");
        });
    }

	private void onAchivementDialog() {
		if( on_ ) return;
		this.setAllButtonEnable( false );
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se002" );

		// Only a close result re-enables the buttons; any other result leaves them disabled.
		ServiceLocator<WindowController>.Instance.create(
			"achivementDialog",			// string prefabName,
			string.Empty,				// string title,
			table_,						// Hashtable param,
			true,						// bool forceSetup,
			false,						// bool immediately,
			false,						// bool resumeDestroy,
			delegate ( WindowController.WindowResult result ) {			//WindowController.WindowResultCallback callback
				if( result.id == WindowController.WindowResultId.close ) {
					setAllButtonEnable( true );
				}
			}
		);
	}

	private void onDedicate() {
		if( on_ ) return;
		this.setAllButtonEnable( false );
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se002" );

		ServiceLocator<WindowController>.Instance.create(
			"dedicate",					// string prefabName,
			string.Empty,				// string title,
			table_,						// Hashtable param,
			true,						// bool forceSetup,
			false,						// bool immediately,
			false,						// bool resumeDestroy,
			delegate ( WindowController.WindowResult result ) {			//WindowController.WindowResultCallback callback
				if( result.id == WindowController.WindowResultId.close ) {
					setAllButtonEnable( true );
				}
			}
		);
	}

	private void onPushKokugi() {
		// The kokugi switch defaults to on. Like the BBS handler, this one skips the `on_` check
		// and sets a shortcut before changing scene.
		if( !Singleton<OnOffTableAccessor>.Instance.checkEnable( "kokugi", true ) ) {
			return;
		}
		if( ServiceLocator<StreamingSceneChanger>.Instance.IsRunning ) {
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		this.setAllButtonEnable( false );
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW( 0.5f );
		ServiceLocator<LauncherManager>.Instance.SetShortCut( LauncherManager.ShortCut.kokugi );
		ServiceLocator<StreamingSceneChanger>.Instance.process( "kokugi", 0.5f, null );
	}

}
