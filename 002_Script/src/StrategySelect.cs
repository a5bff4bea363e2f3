/*
 * Drives the strategy-entry screen: it builds the button row and the two team panels, loads the
 * strategy cache when it is missing, fills the screen from server replies, and then hands the
 * player off to another scene. Start builds the layout. It then calls setup at once, or, with no
 * valid StrategyDataCache, first fetches event statuses and fills the cache from their "strategy"
 * entry. setup queues two requests. The deck reply sets emptyDeck_. The brief reply fills both
 * teams and the turn info, then starts a once-a-second poll that leaves for the politic scene when
 * 10 or less rest time remains. Awake runs earlier and creates the army panel that entryStrategy
 * reads for the soldier count, the cost and affordability.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StrategySelect : MonoBehaviour
{
	private const string deckAllEmpty_ = "allEmptyError";

	private const string fieldKey_ = "battlefield";
	private const string teamKey_ = "teams";
	private const string forceKey_ = "maxForceSize";
	private const string belongKey_ = "belongCountries";
	private const string pointKey_ = "point";
	private const string rateKey_ = "rate";
	
	/// <summary>
	/// East (a) and west (b) base objects; teamBaseLayout mirrors them left and right, and setup
	/// parents one team panel under each.
	/// </summary>
	public GameObject aTeamBaseObj_;
	public GameObject bTeamBaseObj_;
	public StrategySelect_situation fieldInfo_;
	public StrategySelect_army armyInfo_;
	public Color titleTextColor;

	/// <summary>
	/// Created in setup from the strategySelectTeam prefab and filled by setTeamStatus when the
	/// brief reply arrives.
	/// </summary>
	private StrategySelect_team aTeamEast_;
	private StrategySelect_team bTeamWest_;

	/// <summary>
	/// Set by the deck reply in setup; entryStrategy checks it first and refuses entry while it is
	/// true.
	/// </summary>
	private bool emptyDeck_ = false;

	/// <summary>
	/// Assigned in setup; every button handler below plays its sound through it.
	/// </summary>
	private SoundPlayer		soundPlayer_	= null;
	
	private void Start()
	{
		buildStartHierachy();

		if(Singleton<StrategyDataCache>.Valid)
		{
			setup();
		}
		else
		{
			Debug.LogWarning("Debug StrategySelect Entry Mode!!");
			// Without a cached strategy, the "strategy" hashtable from the event-status reply
			// seeds the cache, and setup runs only from the cache's completion callback.
			ServiceLocator<RpcQueue>.Instance.reliable((sender)=>{
				var webApiClient = sender as WebApiClient;
				webApiClient.getEventStatuses((result)=>{
					Hashtable resultHash = (Hashtable)result;
					Singleton<StrategyDataCache>.Instance.setup((Hashtable)resultHash["strategy"], ()=>{
						setup();
					});
				});
			});
		}
	}

	private void buildStartHierachy()
	{
		Configs.LayoutType	layout = ServiceLocator<Configs>.Instance.Layout;

		Transform	grpButton;
		GameObject	buttonN;

		grpButton = new GameObject( "grpButton" ).transform;
		grpButton.parent = transform;
		grpButton.localPosition = Vector3.zero;

		buttonN = ( GameObject )GameObject.Instantiate( SceneResources.load<GameObject>("buyButton") );
		var buyButtonTransform = buttonN.transform;
		buyButtonTransform.parent = grpButton;
		buyButtonTransform.localPosition = Vector3.zero;
		
		buttonN = ( GameObject )GameObject.Instantiate( SceneResources.load<GameObject>("deckMakeButton") );
		var deckMakeButtonTransform = buttonN.transform;
		deckMakeButtonTransform.parent = grpButton;
		deckMakeButtonTransform.localPosition = Vector3.zero;
		
		buttonN = ( GameObject )GameObject.Instantiate( SceneResources.load<GameObject>("entryButton") );
		var entryButtonTransform = buttonN.transform;
		entryButtonTransform.parent = grpButton;
		entryButtonTransform.localPosition = Vector3.zero;
		
		buttonN = ( GameObject )GameObject.Instantiate( SceneResources.load<GameObject>("viewMatching") );
		var viewMatchingTransform = buttonN.transform;
		viewMatchingTransform.parent = grpButton;
		viewMatchingTransform.localPosition = Vector3.zero;
		
		// Runs after all four prefabs are parented, so the recursive walk reaches each of them;
		// the back button is added afterwards with its own target method name, returnPolitic.
		MakeMiscComponent.SetUIButtonMethodToInvokeRecursive( grpButton, this, false );
		buttonN	= GlobalButton.CreateBackButton( grpButton, this, "returnPolitic" );
		buttonN.transform.localPosition = Vector3.zero;
		GlobalButton.LayoutRightBottom( buttonN );

		teamBaseLayout( aTeamBaseObj_, true );
		teamBaseLayout( bTeamBaseObj_, false );
	}

	private void teamBaseLayout( GameObject teamBase, bool bEast )
	{
		Configs.LayoutType	layout = ServiceLocator<Configs>.Instance.Layout;

		// The sign mirrors the layout: east keeps positive x and west negates it. By default the
		// east base sits at (500, 176) and the west base at (-500, 176); the Low layout also
		// shrinks the sprite to two thirds, so 300 × 150 becomes 200 × 100.
		int		sign = ( bEast ) ? ( 1 ) : ( -1 );
		var teamBaseTransform = teamBase.transform;
		PackedSprite ps;
		ps = teamBase.GetComponent<PackedSprite>();

		switch ( layout ) {
			case Configs.LayoutType.Low:
				ps.Setup (
					ps.width  * 2.0f / 3.0f,
					ps.height * 2.0f / 3.0f
				);
				teamBaseTransform.localPosition	= new Vector3( 440 * sign, 140, 10.0f );
				break;

			default:
				teamBaseTransform.localPosition	= new Vector3( 500 * sign, 176, 10.0f );
				break;
		}

		// The headCount child is moved toward the screen centre by the same sign rule: by default
		// -170 for east and +170 for west.
		Transform	trest = teamBaseTransform.FindChild( "headCount" );
		switch ( layout ) {
			case Configs.LayoutType.Low:
				trest.localPosition	= new Vector3( -110 * sign, -148, 0.0f );
				break;

			default:
				trest.localPosition	= new Vector3( -170 * sign, -178, 0.0f );
				break;
		}
	}

	private void Awake()
	{
		buildAwakeHierachy();
	}

	private void buildAwakeHierachy()
	{
		// The panel waits at MakeMiscComponent.invisibleScreenPos_ until openArmyInfo brings it
		// forward to z -5.
		GameObject	armyN	= StrategySelect_army.create( this );
		armyInfo_			= armyN.GetComponent<StrategySelect_army>();
		armyN.transform.localPosition = MakeMiscComponent.invisibleScreenPos_;

		// Decide and reject sit symmetrically at x ±120, half of 352 below the panel centre;
		// decide keeps the edited count and reject restores the backup.
		GameObject butN = GlobalButton.CreateNonLayoutDecideButton( armyN.transform, this, "decideArmyInfo" );
		butN.transform.localPosition = new Vector3( -120, ( -352 * 0.5f ), -1 );

		butN = GlobalButton.CreateNonLayoutRejectButton( armyN.transform, this, "rejectArmyInfo" );
		butN.transform.localPosition = new Vector3(  120, ( -352 * 0.5f ), -1 );

		// Full-screen plane in 90% opaque black, placed behind the panel at z 1.
		butN = MakeMiscComponent.makePlaneButton( armyN.name + "_panel", Screen.width, Screen.height, new Color( 0.0f, 0.0f, 0.0f, 0.9f ) );
		var butTransform = butN.transform;
		butTransform.parent = armyN.transform;
		butTransform.localPosition = new Vector3( 0, 0, 1.0f );
	}

	private void teamLayout( Transform team, bool bEast )
	{
		Configs.LayoutType	layout = ServiceLocator<Configs>.Instance.Layout;

		Vector3	vec;
		// Offsets the team panel inward from its base: by default x -256 for east and +256 for
		// west, so each panel moves toward the centre.
		int		sign = ( bEast ) ? ( 1 ) : ( -1 );
		switch ( layout ) {
			case Configs.LayoutType.Low:
				vec = new Vector3( -238 * sign, 0.0f, 0.0f );
				break;

			default:
				vec = new Vector3( -256 * sign, 0.0f, 0.0f );
				break;
		}
		team.localPosition = vec;
	}


	private void setup()
	{
		soundPlayer_ = ServiceLocator<SoundPlayer>.Instance; 

		GameObject	teamPrefab =
			SceneResources.load<GameObject>( "strategySelectTeam" );
		// Both teams come from the same prefab; east and west differ only in which base they are
		// parented to and in the sign given to teamLayout.
		aTeamEast_	= ((GameObject)GameObject.Instantiate( teamPrefab ))
			.GetComponent<StrategySelect_team>();
		aTeamEast_.transform.parent	= aTeamBaseObj_.transform;
		teamLayout( aTeamEast_.transform, true );
		bTeamWest_	= ((GameObject)GameObject.Instantiate( teamPrefab ))
			.GetComponent<StrategySelect_team>();
		bTeamWest_.transform.parent	= bTeamBaseObj_.transform;
		teamLayout( bTeamWest_.transform, false );

		aTeamEast_.playerTeam_.active = false;
		aTeamEast_.subText_.gameObject.SetActiveRecursively( false );
		bTeamWest_.playerTeam_.active = false;
		bTeamWest_.subText_.gameObject.SetActiveRecursively( false );

		ServiceLocator<Fader>.Instance.play( 0.0f, 0.5f );
		
		// The deck reply only records whether any big-war deck is marked empty; the test itself is
		// in isEmptyDeck.
		ServiceLocator<RpcQueue>.Instance.reliable((sender)=>{
			var webApiClient = sender as WebApiClient;
			webApiClient.getDecks((result)=>{
				var resultHash = result as Hashtable;
				var hashDeck = resultHash[DeckMake.bigWarDeckKey_] as Hashtable;

				emptyDeck_ = isEmptyDeck( hashDeck );

			});
		});

		ServiceLocator<RpcQueue>.Instance.reliable((sender)=>{
			var webApiClient = sender as WebApiClient;
			webApiClient.getStrategyBrief((result)=>{
				// A null brief leaves the teams unfilled and never starts the end-time poll.
				if ( result == null ) return;

				HashAccessor	top = new HashAccessor((Hashtable)result);

				Hashtable	allTeams = top.getHash( teamKey_ );
				string		countryId = Singleton<UserStatus>.Instance.Entry.country_;
				// When the user has no country recorded, "country01" is used, so the team setting
				// still receives an id.
				if ( string.IsNullOrEmpty( countryId ) ) countryId = "country01";

				setOverView(( Hashtable )allTeams["a"], ( Hashtable )allTeams["b"], countryId );

				Hashtable	hash = top.getHash( "turn" );

				// The reply holds these numbers as boxed doubles, so they are unboxed as double
				// before the int conversion; unboxing straight to int would throw
				// InvalidCastException.
				fieldInfo_.setTurnInfo(
					( int )( double )hash["current"],
					( int )( double )hash["max"],
					top.getLong("openTime"),
					top.getInt("interval")
				);
				onSetupEnd();
			});
		});
		
		// When the shared status camera exists, its my-page shortcut and timer display are turned
		// off.
		GlobalCamera statusCamera = ServiceLocator<GloabalObjectRead>.Instance.StatusObject;
		if ( statusCamera != null )
		{
			var statusView = statusCamera.GetComponent<StatusView>();
			statusView.enableGotoMypage( false );
			statusView.setTimerView( false );
		}
		
		soundPlayer_.bgmPlayStream( "music_operation", 0.5f );
	}

	private void setOverView( Hashtable aHash, Hashtable bHash, string myCountryId )
	{
		// Each team's point comes back from setTeamStatus; the third argument passed to setPoint
		// is always 0 here.
		int aPoint = setTeamStatus( aHash, myCountryId, aTeamEast_ );
		int bPoint = setTeamStatus( bHash, myCountryId, bTeamWest_ );

		fieldInfo_.setPoint( aPoint, bPoint, 0 );
	}

	private int setTeamStatus( Hashtable teamData, string myCountryId, StrategySelect_team team )
	{
		HashAccessor	accessor = new HashAccessor(teamData);
		// belongCountries is keyed by index strings "0", "1" and so on, so the loop reads Count
		// entries in that order; {"0": A, "1": B} gives the list [A, B].
		List<string>	countrys = new List<string>();
		Hashtable		companys = accessor.getHash( belongKey_ );
		for ( int i = 0; i < companys.Count; ++i ) {
			countrys.Add( companys[ i.ToString() ].ToString() );
		}

		team.setting(
			accessor.getInt		( forceKey_ ),
			countrys,
			myCountryId,
			accessor.getInt		( rateKey_  )
		);

		return accessor.getInt( pointKey_ );
	}


	private void onSetupEnd()
	{
		// The poll starts only after the brief has been applied.
		StartCoroutine("checkEndStrategy");
	}
	
	private IEnumerator checkEndStrategy()
	{
		var cache = Singleton<StrategyDataCache>.Instance;
		
		// Checks once per second. As soon as the cache reports 10 or less rest time, even on the
		// first check, the screen returns to politic.
		while( 10L < cache.getEndRestTime() )
		{
			yield return new WaitForSeconds( 1.0f );
		}
		
		returnPolitic();
	}

	public void returnPolitic()
	{
		// The tap sound plays even while a scene change is running; the guard only keeps a second
		// scene change from starting.
		soundPlayer_.sePlay( "se005" );

		if ( ServiceLocator<StreamingSceneChanger>.Instance.IsRunning ) return;

		// The cache is cleared before leaving, so the next visit to this scene goes through
		// Start's cache check again.
		Singleton<StrategyDataCache>.clear();
		ServiceLocator<StreamingSceneChanger>.Instance.process("politic", 0.5f, null);
		soundPlayer_.bgmStopWWW( 0.25f );
		
		HTMLStrategyMatch.close();
	}

	public void gotoDeck()
	{
		soundPlayer_.sePlay( "se005" );

		if ( ServiceLocator<StreamingSceneChanger>.Instance.IsRunning ) return;

		ServiceLocator<LauncherManager>.Instance.SetShortCut( LauncherManager.ShortCut.deck );
		ServiceLocator<StreamingSceneChanger>.Instance.process( "deck", 0.5f, null );
		soundPlayer_.bgmStopWWW( 0.25f );
		
		HTMLStrategyMatch.close();
	}

	private bool isEmptyDeck( Hashtable stratagyDeck )
	{
		// A deck counts as empty when its character table holds "empty" under key "4". The first
		// such deck ends the scan with true, and a deck table with no entries returns false.
		foreach ( DictionaryEntry de in stratagyDeck ) {
			var hash = de.Value as Hashtable;
			var chara = hash[ DeckMake.characterKey_ ] as Hashtable;
			if ( chara[ "4" ].ToString() == "empty" ) return true;
		}
		return false;
	}

	public void entryStrategy()
	{
		soundPlayer_.sePlay( "se005" );
		
		if ( ServiceLocator<StreamingSceneChanger>.Instance.IsRunning ) return;

		int					employArm	= armyInfo_.employArm;
		string				errorMsg	= string.Empty;
		MessageTableAccessor msg		= Singleton<MessageTableAccessor>.Instance;
		// The checks run in order and only the first failure is shown: empty deck, then
		// unaffordable cost, then no soldiers at all (no regulars and none employed). An empty
		// errorMsg means every check passed.
		if ( emptyDeck_                  ) errorMsg = msg.getMessage( "STRATEGY_MSG_ENTRY_ERROR_DECK"      );
		else if ( ! armyInfo_.canEmploy  ) errorMsg = msg.getMessage( "STRATEGY_MSG_ENTRY_ERROR_COSTEMPTY" );
		else if ( armyInfo_.alwaysArm == 0 && armyInfo_.employArm == 0 ) errorMsg = msg.getMessage( "STRATEGY_MSG_ENTRY_ERROR_ARMSEMPTY" );
		if ( errorMsg.Length > 0 ) {
			ServiceLocator<WindowController>.Instance.createInstantWindowDirect( errorMsg, null );
			return;
		}

		ServiceLocator<WindowController>.Instance.createMessageWindowBM(
			msg.getMessage( "STRATEGY_MSG_ENTRY_CONFORM" ),
			true,
			false,
			true,
			( result ) => {
				// Only the OK result goes on; any other window result leaves the screen unchanged.
				if ( result.id == WindowController.WindowResultId.ok ) {
					soundPlayer_.seStopAll();
					ServiceLocator<SoundPlayer>.Instance.sePlay( "se067" );
					ServiceLocator<RpcQueue>.Instance.reliable(( sender ) => {
						var webApiClient = sender as WebApiClient;
						webApiClient.entryStrategy(
							armyInfo_.employArm,
							( result1 ) => {
								// Once the server accepts the entry, local gold drops by Cost, the
								// employed count times the unit price; 20 soldiers at 50 each
								// deducts 1000.
								Singleton<UserStatus>.Instance.addResourceValue(
									UserStatus.resourcesGoldKeyName_g,
									( armyInfo_.Cost * -1 )
								);
								soundPlayer_.bgmStopWWW( 0.25f );
								ServiceLocator<StreamingSceneChanger>.Instance.process( "strategy", 0.5f, null );
								
								HTMLStrategyMatch.close();
							}
						);
					});
				}
			}
		);
	}

	public void openArmyInfo()
	{
		soundPlayer_.sePlay( "se005" );
		// Opening only moves the panel to the front; closeArmyInfo moves it back out.
		armyInfo_.transform.localPosition = new Vector3( 0, 0, -5 );
	}

	public void decideArmyInfo()
	{
		soundPlayer_.sePlay( "se314" );
		// Deciding writes the count into the summary label and makes it the new backup; rejecting
		// restores the last backup.
		armyInfo_.updateSoldierNum();
		closeArmyInfo();
	}

	public void rejectArmyInfo()
	{
		soundPlayer_.sePlay( "se078" );
		armyInfo_.resumeSoldierNum();
		closeArmyInfo();
	}

	public void closeArmyInfo()
	{
		armyInfo_.transform.position = MakeMiscComponent.invisibleScreenPos_;
	}

	public void openMatchingView()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );

		// The error passed to the match-view callback is ignored.
		HTMLStrategyMatch.callHTML( ( error ) => {
		});
	}
}
