/*
 * Shows the player's own standing in one ranking. setup looks the window's ranking id up in a
 * table of handlers. Each handler sets the row labels, shows a one- or two-button layout, assigns
 * button actions and queues a brief request to the server. The reply becomes a small hash of
 * timestamp, score, rank, last rank and reward id; a rank of -1 swaps the rows for an alert.
 * Layout index, callbacks and mask alpha are shared fields each handler overwrites, and opening a
 * list disables the live buttons until it calls endHTML.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// result_ and setMaskCollisionCallback are not declared in this class, so they come from
/// WindowBase; setup is the override that WindowBase callers use to start the window with a
/// WindowParameter.
/// </summary>
public class mypageRankingWindow : WindowBase {
	/// <summary>
	/// Alert label: setupJoin hides it when the player has a rank and otherwise fills it with the
	/// not-ranked message.
	/// </summary>
	public SpriteText		alertText_g = null;
	/// <summary>
	/// Title label, filled by setupTitle only after the server reply; its character size becomes 24
	/// unless the layout type is Low.
	/// </summary>
	public SpriteText		titleText_g = null;

	/// <summary>
	/// Three alternative button layouts, each a root object plus its labels. Handlers use index 0
	/// for one button and index 1 for two. The UIButton that enableButton toggles sits on each
	/// label's parent.
	/// </summary>
	public GameObject		buttonType1_g = null;
	public SpriteText[]		buttonType1_Texts_g = null;
	public GameObject		buttonType2_g = null;
	public SpriteText[]		buttonType2_Texts_g = null;
	public GameObject		buttonType3_g = null;
	public SpriteText[]		buttonType3_Texts_g = null;
	/// <summary>
	/// Rebuilt on every setup, so index 0, 1 and 2 always mean buttonType1_g, buttonType2_g and
	/// buttonType3_g; activateButtons and the button helpers index into it.
	/// </summary>
	private List<Buttons>	buttonTypes_ = null;
	/// <summary>
	/// Index into buttonTypes_ of the visible layout; -1 means none is chosen, and in that state
	/// updateButtonMessage and enableButton do nothing.
	/// </summary>
	private int				activeButtonsIndex_ = -1;

	public GameObject		info_g = null;
	/// <summary>
	/// Actions run by onButton1, onButton2 and onButton3. Handlers assign them before queuing the
	/// request, so a button already has its action when the reply enables it.
	/// </summary>
	private Action			onButtonCallback1_ = null;
	private Action			onButtonCallback2_ = null;
	private Action			onButtonCallback3_ = null;
	/// <summary>
	/// Row labels and row values, filled in parallel by index; both arrays need at least as many
	/// entries as the longest row list used here, which has four rows.
	/// </summary>
	public SpriteText[]		terms_g = null;
	public SpriteText[]		termValues_g = null;
	/// <summary>
	/// Back hint label; setup fills its text and Start ties its screen placement to the window
	/// camera.
	/// </summary>
	public SpriteText		backDesc_g = null;

	/// <summary>
	/// Hands the window camera from GloabalObjectRead to the EZScreenPlacement under
	/// info/backdescLayout, so the back hint is positioned relative to that camera.
	/// </summary>
	void Start() {
		GlobalCamera camera = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject;
		transform.FindChild( "info/backdescLayout" ).GetComponent<EZScreenPlacement>().SetCamera( camera.camera );
	}

	/// <summary>
	/// Layout-dependent sizing. Labels keep their scene size only for the Low layout. The body
	/// sprite is stretched to 1.5 times the screen in each direction, so a 640 by 960 screen gives
	/// a 960 by 1440 backdrop.
	/// </summary>
	private void SetupSp() {
		if( ServiceLocator<Configs>.Instance.Layout != Configs.LayoutType.Low ) {
			alertText_g.SetCharacterSize( 24.0f );
			titleText_g.SetCharacterSize( 24.0f );
		}

		{
			GameObject body = transform.FindChild( "body" ).gameObject;
			if( body ) {
				body.GetComponent<PackedSprite>().SetSize( ServiceLocator<Configs>.Instance.ScreenWidth * 1.5f, ServiceLocator<Configs>.Instance.ScreenHeight * 1.5f );
			}
		}
	}

	/// <summary>
	/// Chooses between rows and alert. On false it clears the row labels as well as the values, so
	/// an unranked player sees only the alert text. The input is returned unchanged, so callers can
	/// gate setupTermValues in a single if.
	/// </summary>
	private bool setupJoin( bool isJoin ) {
		if( isJoin ) {
			alertText_g.gameObject.active = false;
		} else {
			clearTerms();
			alertText_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage( "MYPAGE_MSG_RANKING_ALERT" );
		}
		return isJoin;
	}

	/// <summary>
	/// Builds the title from the ranking table entry for rankingId. A brief whose field starts with
	/// battlefield_ gets the battlefield's catalog name on one line and the ranking type message on
	/// the next. Any other field, such as global, or no field at all gets the ranking's title
	/// message.
	/// </summary>
	private void setupTitle( Hashtable hash, string rankingId ) {
		MessageTableAccessor msg = Singleton<MessageTableAccessor>.Instance;
		RankingTableAccessor.RankingTableObject rankingObj = Singleton<RankingTableAccessor>.Instance.getRankingObj( rankingId );
		string field = null;
		// Only the turf-war handler adds field to the brief, so every other brief leaves field
		// null and takes the else branch.
		if( hash.ContainsKey( "field" ) ) {
			field = (string)hash[ "field" ];
		}
		if( field != null && field.StartsWith( "battlefield_" ) ) {
			TurfWarBattleFieldCatalogTableAccessor catalog = Singleton<TurfWarBattleFieldCatalogTableAccessor>.Instance;
			titleText_g.Text = catalog.getName( field ) + Environment.NewLine + msg.getMessage( rankingObj.typeId );
		} else {
			titleText_g.Text = msg.getMessage( rankingObj.titleId );
		}
	}

	/// <summary>
	/// Writes the looked-up message for each row key into terms_g at the same index. Labels past
	/// setups.Count keep their current text, which after setup's clearTerms is empty.
	/// </summary>
	private void setupTermNames( List<KeyValuePair<string, Func<Hashtable, string>>> setups ) {
		MessageTableAccessor msg = Singleton<MessageTableAccessor>.Instance;
		for( int index = 0; index < setups.Count; ++index ) {
			terms_g[ index ].Text = msg.getMessage( setups[ index ].Key );
		}
	}

	/// <summary>
	/// Runs each row's formatter on the brief hash. The formatters read keys written by
	/// makeBriefInfo or makeVsAllInfo, so a new row needs its key in the converter as well as a
	/// formatter here.
	/// </summary>
	private void setupTermValues( List<KeyValuePair<string, Func<Hashtable, string>>> setups, Hashtable hash ) {
		for( int index = 0; index < setups.Count; ++index ) {
			termValues_g[ index ].Text = setups[ index ].Value( hash );
		}
	}

	/// <summary>
	/// Blanks every label and value. setup uses it so no stale rows show while the request is
	/// pending, and setupJoin uses it when the player has no rank.
	/// </summary>
	private void clearTerms() {
		foreach( SpriteText term in terms_g ) {
			term.Text = string.Empty;
		}
		foreach( SpriteText termValue in termValues_g ) {
			termValue.Text = string.Empty;
		}
	}

	/// <summary>
	/// Resets all per-ranking state, runs the handler for parameter.id and returns true at once.
	/// Row values, title, button enabling and close-by-mask are finished later, inside the
	/// handler's reply callback.
	/// </summary>
	public override bool setup( WindowController.WindowParameter parameter ) {
		// The list order here fixes the index every handler passes to activateButtons: 0 is the
		// one-button layout and 1 the two-button one.
		buttonTypes_ = new List<Buttons>{
			new Buttons{ type = buttonType1_g, texts = buttonType1_Texts_g },
			new Buttons{ type = buttonType2_g, texts = buttonType2_Texts_g },
			new Buttons{ type = buttonType3_g, texts = buttonType3_Texts_g },
		};
		// Clearing the active index and all three callbacks keeps a handler from inheriting
		// buttons or actions left by a ranking shown earlier in this window.
		activeButtonsIndex_ = -1;
		onButtonCallback1_ = null;
		onButtonCallback2_ = null;
		onButtonCallback3_ = null;
		// Runs before dispatch so rows of a previous ranking never appear while the new brief is
		// loading.
		clearTerms();

		SetupSp();

		backDesc_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage( "SYSTEM_MSG_SIMPLEINVENTORY_BACK" );

		string rankingId = parameter.id;
		// Read once for the window's own id and captured by all three siege entries, so it decides
		// the siege layout whichever siege id was given.
		bool isReward = Singleton<RankingTableAccessor>.Instance.getRewardCheck( rankingId );
		Action<string> setupTurfWar00x = id => {};
		// Maps each ranking id to its handler. The turf-war and siege entries are produced by
		// factory calls, so those factories, and the catalog lookups inside makeTurfWarSetup, run
		// for every such entry while the table is built, not only for the chosen id.
		Dictionary<string, Action<string>> dicIdToSetupFunc = new Dictionary<string, Action<string>>{
			{ "RANKING_000001",							setupVsAll },
			{ "RANKING_000002",							setupVsWeekly },
			{ "RANKING_000003",							setupVsDaily },
			{ "RANKING_000004",							setupRasetsu },
			{ "RANKING_000005",							setupRasetsuDaily },
			{ "RANKING_000006",							setupKokudakaInternal },
			{ "RANKING_000007",							setupNationalPower },
			{ "RANKING_000008",							setupDelivery },
			{ "RANKING_000009",							setupBrawn },
			{ "RANKING_000010",							setupGenmuStep },
			{ "RANKING_000011",							setupDeliveryMonthly },
			{ "RANKING_000012",							setupTurfWar00x },
			{ "RANKING_000013",							setupTurfWar00x },
			{ "RANKING_000014",							setupTurfWar00x },
			{ "RANKING_000015",							setupTurfWar00x },
			{ "RANKING_000016",							setupTurfWar00x },
			{ "RANKING_010001",							makeTurfWarSetup( "global", "all", false, setupRANKING_010001, makeBriefInfo ) },
			{ "RANKING_010002",							makeTurfWarSetup( "global", "west", false, setupRANKING_010002, makeBriefInfo ) },
			{ "RANKING_010003",							makeTurfWarSetup( "global", "east", false, setupRANKING_010003, makeBriefInfo ) },
			{ "RANKING_010004",							makeTurfWarSetup( "battlefield01", "all", false, setupRANKING_010004, makeBriefInfo ) },
			{ "RANKING_010005",							makeTurfWarSetup( "battlefield01", "west", false, setupRANKING_010005, makeBriefInfo ) },
			{ "RANKING_010006",							makeTurfWarSetup( "battlefield01", "east", false, setupRANKING_010006, makeBriefInfo ) },
			{ "RANKING_010007",							makeTurfWarSetup( "battlefield01", "west", true, setupRANKING_010007, makeBriefInfo ) },
			{ "RANKING_010008",							makeTurfWarSetup( "battlefield01", "east", true, setupRANKING_010008, makeBriefInfo ) },
			{ "RANKING_010009",							makeTurfWarSetup( "battlefield02", "all", false, setupRANKING_010009, makeBriefInfo ) },
			{ "RANKING_010010",							makeTurfWarSetup( "battlefield02", "west", false, setupRANKING_010010, makeBriefInfo ) },
			{ "RANKING_010011",							makeTurfWarSetup( "battlefield02", "east", false, setupRANKING_010011, makeBriefInfo ) },
			{ "RANKING_010012",							makeTurfWarSetup( "battlefield02", "west", true, setupRANKING_010012, makeBriefInfo ) },
			{ "RANKING_010013",							makeTurfWarSetup( "battlefield02", "east", true, setupRANKING_010013, makeBriefInfo ) },
			{ "RANKING_010014",							makeTurfWarSetup( "battlefield03", "all", false, setupRANKING_010014, makeBriefInfo ) },
			{ "RANKING_010015",							makeTurfWarSetup( "battlefield03", "west", false, setupRANKING_010015, makeBriefInfo ) },
			{ "RANKING_010016",							makeTurfWarSetup( "battlefield03", "east", false, setupRANKING_010016, makeBriefInfo ) },
			{ "RANKING_010017",							makeTurfWarSetup( "battlefield03", "west", true, setupRANKING_010017, makeBriefInfo ) },
			{ "RANKING_010018",							makeTurfWarSetup( "battlefield03", "east", true, setupRANKING_010018, makeBriefInfo ) },
			{ "RANKING_020001",							makeSetupSiege( HTMLRanking.Siege.Both, isReward ) },
			{ "RANKING_020002",							makeSetupSiege( HTMLRanking.Siege.Attacker, isReward ) },
			{ "RANKING_020003",							makeSetupSiege( HTMLRanking.Siege.Defender, isReward ) },
			{ "RANKING_040002",							setupGiganticRaidBossPunishPoint },
			{ "RANKING_040003",							setupGiganticRaidBossContribute },
			{ "RANKING_040004",							setupGiganticRaidBossMaxDamage },
			{ "RANKING_050002",							setupRaidBossNational },
			{ "RANKING_060001",							setupDedicationNational },
			{ "RANKING_070001",							setupBrawnNational },
			{ "RANKING_080001",							setupRandomQuestNational },
			{ "RANKING_090001",							setupGiganticRaidBossBrawnNational },
			{ "RANKING_050000_WEEKLY",					setupRaidBossNationalWeekly },
			{ "RANKING_060000_WEEKLY",					setupDedicationNationalWeekly },
			{ "RANKING_070000_WEEKLY",					setupBrawnNationalWeekly },
			{ "RANKING_080000_WEEKLY",					setupRandomQuestNationalWeekly },
			{ "RANKING_090000_WEEKLY",					setupGiganticRaidBossBrawnNationalWeekly },
		};
		// Runs only the chosen handler. An id missing from the table makes the Dictionary indexer
		// throw KeyNotFoundException, so every id this window can receive needs an entry.
		dicIdToSetupFunc[ rankingId ]( rankingId );

		// Keeps the mask alpha that was in effect before this window and darkens the mask to 0.9;
		// onClose writes the kept value back.
		maskAlpha_ = setMaskAlpha( 0.9f );

		return true;
	}

	/// <summary>
	/// All-time battle ranking. The brief comes from getBriefOfCountryBattle and goes through
	/// makeVsAllInfo, whose timestamp comes from the server and whose score is a fraction shown as
	/// a percentage.
	/// </summary>
	private void setupVsAll( string rankingId ) {
		// Each pair is a message key for the label and a formatter for the value. A score of 0.125
		// with the P format prints as 12.50 plus the culture's percent sign. A rank of 1234 prints
		// as 1,234 in an English culture, and -1 prints as ---.
		List<KeyValuePair<string, Func<Hashtable, string>>> setups = new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_UPDATE_DESC",	hash => HashAccessFuncs.getStr( hash, "timestamp" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_01",	hash => HashAccessFuncs.getDouble( hash, "score" ).ToString( "P" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_OLD_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "lastRank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
		setupTermNames( setups );
		// Layout 1 has two buttons; both start disabled, so neither list can be opened before the
		// brief has arrived.
		activateButtons( 1 );
		enableButton( 0, false );
		enableButton( 1, false );
		updateButtonMessage( 0, "MYPAGE_MSG_RANKING_TOP100" );
		updateButtonMessage( 1, "MYPAGE_MSG_RANKING_REWARD_VIEW" );

		// The list call for this ranking takes no region, order or span, so the single-argument
		// openHTML overload is used.
		onButtonCallback1_ = () => {
			openHTML( HTMLRanking.callHTML_Country );
		};
		onButtonCallback2_ = () => {
			openHTML( HTMLReward.callHTML, RankingRewardTableAccessor.Category.Battle_Personal_Daily );
		};

		// Queues the request through RpcQueue.reliable; the lambda's sender is cast to
		// WebApiClient, and everything that depends on the reply happens inside the response
		// callback.
		ServiceLocator<RpcQueue>.Instance.reliable( sender => {
			WebApiClient client = (WebApiClient)sender;
			client.getBriefOfCountryBattle( res => {
					Hashtable briefInfo = makeVsAllInfo( (Hashtable)res );
					// ContainsKey is tested first, so the empty hash makeVsAllInfo returns for a
					// missing timestamp counts as not joined without reading rank. A present
					// timestamp with a rank of -1 also counts as not joined.
					bool isJoin = briefInfo.ContainsKey( "timestamp" ) && !(HashAccessFuncs.getInt( briefInfo ,"rank" ) == -1);
					if( setupJoin( isJoin ) ) {
						setupTermValues( setups, briefInfo );
					}
					// The title is set whether the player is ranked or not.
					setupTitle( briefInfo, rankingId );

					// Only from this point can the mask close the window; until then no close
					// callback is registered by this class.
					setMaskCollisionCallback( onClose );
					enableButton( 0, true );
					// For this ranking the reward button stays disabled after the reply, unlike
					// the weekly and daily battle handlers.
					enableButton( 1, false );
				} );
		} );
	}

	// ブリーフ変換
	private Hashtable makeVsAllInfo( Hashtable resultHash ) {
		// The timestamp is read from the top level of the response, not from brief. A missing key
		// gives null from the Hashtable indexer, and getDate turns null into an empty string.
		string date = (string)resultHash[ "timestamp" ];
		date = getDate( date );

		Hashtable briefHash = new Hashtable();
		// Only a non-empty date fills the hash; otherwise the caller gets an empty Hashtable and
		// shows the alert.
		if( 0 < date.Length ) {
			Hashtable briefInfo = HashAccessFuncs.getHash( resultHash, "brief" );
			briefHash.Add( "timestamp", date );
			// Score is kept as a double for the percentage formatter; rank and lastRank default to
			// -1 when absent, the value the formatters print as ---.
			briefHash.Add( "score", (double)HashAccessFuncs.getDouble( briefInfo, "score" ) );
			briefHash.Add( "rank", HashAccessFuncs.getInt( briefInfo, "rank", -1 ) );
			briefHash.Add( "lastRank", HashAccessFuncs.getInt( briefInfo, "lastRank", -1 ) );
		}
		return briefHash;
	}

	/// <summary>
	/// Weekly battle ranking. Score is read as int, the top list opens with Span.noSpan, and the
	/// reward list uses Battle_Personal. Both buttons are enabled once the brief arrives.
	/// </summary>
	private void setupVsWeekly( string rankingId ) {
		List<KeyValuePair<string, Func<Hashtable, string>>> setups = new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_UPDATE_DESC",	hash => HashAccessFuncs.getStr( hash, "timestamp" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_02",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_OLD_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "lastRank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
		setupTermNames( setups );
		activateButtons( 1 );
		enableButton( 0, false );
		enableButton( 1, false );
		updateButtonMessage( 0, "MYPAGE_MSG_RANKING_TOP100" );
		updateButtonMessage( 1, "MYPAGE_MSG_RANKING_REWARD_VIEW" );
		
		onButtonCallback1_ = () => {
			openHTML( HTMLRanking.callHTML_Battle, HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan );
		};
		onButtonCallback2_ = () => {
			openHTML( HTMLReward.callHTML, RankingRewardTableAccessor.Category.Battle_Personal );
		};

		ServiceLocator<RpcQueue>.Instance.reliable( sender => {
			WebApiClient client = (WebApiClient)sender;
			client.getBriefOfBattle( res => {
					// makeBriefInfo stamps the brief with the current time rather than a server
					// value, so the update row shows when the reply was handled.
					Hashtable briefInfo = makeBriefInfo( (Hashtable)res );
					// A rank of -1, including the default when brief has no rank, routes to the
					// alert instead of the rows.
					if( setupJoin( !(HashAccessFuncs.getInt( briefInfo, "rank" ) == -1) ) ) {
						setupTermValues( setups, briefInfo );
					}
					setupTitle( briefInfo, rankingId );

					setMaskCollisionCallback( onClose );
					enableButton( 0, true );
					// Both buttons become usable here; beginHTML later reads this enabled state to
					// decide which buttons to restore.
					enableButton( 1, true );
				} );
		} );
	}

	/// <summary>
	/// Daily battle ranking. Same flow as setupVsWeekly, but the brief comes from
	/// getBriefOfBattleDaily, the list uses Span.daily and the reward list uses
	/// Battle_Personal_Daily.
	/// </summary>
	private void setupVsDaily( string rankingId ) {
		List<KeyValuePair<string, Func<Hashtable, string>>> setups = new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_UPDATE_DESC",	hash => HashAccessFuncs.getStr( hash, "timestamp" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_03",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_OLD_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "lastRank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
		setupTermNames( setups );
		activateButtons( 1 );
		enableButton( 0, false );
		enableButton( 1, false );
		updateButtonMessage( 0, "MYPAGE_MSG_RANKING_TOP100" );
		updateButtonMessage( 1, "MYPAGE_MSG_RANKING_REWARD_VIEW" );
		
		onButtonCallback1_ = () => {
			openHTML( HTMLRanking.callHTML_Battle, HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.daily );
		};
		onButtonCallback2_ = () => {
			openHTML( HTMLReward.callHTML, RankingRewardTableAccessor.Category.Battle_Personal_Daily );
		};

		ServiceLocator<RpcQueue>.Instance.reliable( sender => {
			WebApiClient client = (WebApiClient)sender;
			client.getBriefOfBattleDaily( res => {
					Hashtable briefInfo = makeBriefInfo( (Hashtable)res );
					if( setupJoin( !(HashAccessFuncs.getInt( briefInfo, "rank" ) == -1) ) ) {
						setupTermValues( setups, briefInfo );
					}
					setupTitle( briefInfo, rankingId );

					setMaskCollisionCallback( onClose );
					enableButton( 0, true );
					enableButton( 1, true );
				} );
		} );
	}

	/// <summary>
	/// Raid boss ranking. The score is read as a long, so values above the int range still format
	/// with separators; 3000000000 prints as 3,000,000,000 in an English culture.
	/// </summary>
	private void setupRasetsu( string rankingId ) {
		List<KeyValuePair<string, Func<Hashtable, string>>> setups = new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_UPDATE_DESC",	hash => HashAccessFuncs.getStr( hash, "timestamp" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_04",	hash => HashAccessFuncs.getLong( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_OLD_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "lastRank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
		setupTermNames( setups );
		activateButtons( 1 );
		enableButton( 0, false );
		enableButton( 1, false );
		updateButtonMessage( 0, "MYPAGE_MSG_RANKING_TOP100" );
		updateButtonMessage( 1, "MYPAGE_MSG_RANKING_REWARD_VIEW" );
		
		onButtonCallback1_ = () => {
			openHTML( HTMLRanking.callHTML_RaidBoss, HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan );
		};
		onButtonCallback2_ = () => {
			openHTML( HTMLReward.callHTML, RankingRewardTableAccessor.Category.RaidBoss_Personal );
		};

		ServiceLocator<RpcQueue>.Instance.reliable( sender => {
			WebApiClient client = (WebApiClient)sender;
			client.getBriefOfRaidBoss( res => {
					Hashtable briefInfo = makeBriefInfo( (Hashtable)res );
					if( setupJoin( !(HashAccessFuncs.getInt( briefInfo, "rank" ) == -1) ) ) {
						setupTermValues( setups, briefInfo );
					}
					setupTitle( briefInfo, rankingId );

					setMaskCollisionCallback( onClose );
					enableButton( 0, true );
					enableButton( 1, true );
				} );
		} );
	}

	/// <summary>
	/// Daily raid boss ranking. It has the long score of setupRasetsu, but its list uses
	/// Span.daily, its reward list RaidBoss_Personal_Daily, and its brief comes from
	/// getBriefOfRaidBossDaily.
	/// </summary>
	private void setupRasetsuDaily( string rankingId ) {
		List<KeyValuePair<string, Func<Hashtable, string>>> setups = new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_UPDATE_DESC",	hash => HashAccessFuncs.getStr( hash, "timestamp" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_05",	hash => HashAccessFuncs.getLong( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_OLD_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "lastRank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
		setupTermNames( setups );
		activateButtons( 1 );
		enableButton( 0, false );
		enableButton( 1, false );
		updateButtonMessage( 0, "MYPAGE_MSG_RANKING_TOP100" );
		updateButtonMessage( 1, "MYPAGE_MSG_RANKING_REWARD_VIEW" );
		
		onButtonCallback1_ = () => {
			openHTML( HTMLRanking.callHTML_RaidBoss, HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.daily );
		};
		onButtonCallback2_ = () => {
			openHTML( HTMLReward.callHTML, RankingRewardTableAccessor.Category.RaidBoss_Personal_Daily );
		};

		ServiceLocator<RpcQueue>.Instance.reliable( sender => {
			WebApiClient client = (WebApiClient)sender;
			client.getBriefOfRaidBossDaily( res => {
					Hashtable briefInfo = makeBriefInfo( (Hashtable)res );
					if( setupJoin( !(HashAccessFuncs.getInt( briefInfo, "rank" ) == -1) ) ) {
						setupTermValues( setups, briefInfo );
					}
					setupTitle( briefInfo, rankingId );

					setMaskCollisionCallback( onClose );
					enableButton( 0, true );
					enableButton( 1, true );
				} );
		} );
	}

	/// <summary>
	/// Single-button layout: only label 0 is set, enabled and given a callback, and this ranking
	/// offers no reward view.
	/// </summary>
	private void setupKokudakaInternal( string rankingId ) {
		List<KeyValuePair<string, Func<Hashtable, string>>> setups = new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_UPDATE_DESC",	hash => HashAccessFuncs.getStr( hash, "timestamp" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_06",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_OLD_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "lastRank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
		setupTermNames( setups );
		// Layout 0 is the one-button layout, so every later button call in this handler uses index
		// 0 only.
		activateButtons( 0 );
		enableButton( 0, false );
		updateButtonMessage( 0, "MYPAGE_MSG_RANKING_TOP100" );

		onButtonCallback1_ = () => {
			openHTML( HTMLRanking.callHTML_Kokudaka, HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan );
		};

		ServiceLocator<RpcQueue>.Instance.reliable( sender => {
			WebApiClient client = (WebApiClient)sender;
			client.getBriefOfKokudaka( res => {
					Hashtable briefInfo = makeBriefInfo( (Hashtable)res );
					if( setupJoin( !(HashAccessFuncs.getInt( briefInfo, "rank" ) == -1) ) ) {
						setupTermValues( setups, briefInfo );
					}
					setupTitle( briefInfo, rankingId );

					setMaskCollisionCallback( onClose );
					enableButton( 0, true );
				} );
		} );
	}

	/// <summary>
	/// Single-button handler whose list call takes no region, order or span, so the parameterless
	/// openHTML overload is used.
	/// </summary>
	private void setupNationalPower( string rankingId ) {
		List<KeyValuePair<string, Func<Hashtable, string>>> setups = new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_UPDATE_DESC",	hash => HashAccessFuncs.getStr( hash, "timestamp" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_07",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_OLD_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "lastRank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
		setupTermNames( setups );
		activateButtons( 0 );
		enableButton( 0, false );
		updateButtonMessage( 0, "MYPAGE_MSG_RANKING_TOP100" );
		
		onButtonCallback1_ = () => {
			openHTML( HTMLRanking.callHTML_NationalPower );
		};

		ServiceLocator<RpcQueue>.Instance.reliable( sender => {
			WebApiClient client = (WebApiClient)sender;
			client.getBriefOfNationalPower( res => {
					Hashtable briefInfo = makeBriefInfo( (Hashtable)res );
					if( setupJoin( !(HashAccessFuncs.getInt( briefInfo, "rank" ) == -1) ) ) {
						setupTermValues( setups, briefInfo );
					}
					setupTitle( briefInfo, rankingId );

					setMaskCollisionCallback( onClose );
					enableButton( 0, true );
				} );
		} );
	}

	/// <summary>
	/// Delivery ranking. The layout shows two buttons and a Dedication reward action is assigned,
	/// but the reply handler leaves button 1 disabled, so only the top list becomes usable.
	/// </summary>
	private void setupDelivery( string rankingId ) {
		List<KeyValuePair<string, Func<Hashtable, string>>> setups = new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_UPDATE_DESC",	hash => HashAccessFuncs.getStr( hash, "timestamp" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_08",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_OLD_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "lastRank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
		setupTermNames( setups );
		activateButtons( 1 );
		enableButton( 0, false );
		enableButton( 1, false );
		updateButtonMessage( 0, "MYPAGE_MSG_RANKING_TOP100" );
		updateButtonMessage( 1, "MYPAGE_MSG_RANKING_REWARD_VIEW" );
		
		onButtonCallback1_ = () => {
			openHTML( HTMLRanking.callHTML_Delivery, HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan );
		};
		onButtonCallback2_ = () => {
			openHTML( HTMLReward.callHTML, RankingRewardTableAccessor.Category.Dedication );
		};

		ServiceLocator<RpcQueue>.Instance.reliable( sender => {
			WebApiClient client = (WebApiClient)sender;
			client.getBriefOfDedication( res => {
					Hashtable briefInfo = makeBriefInfo( (Hashtable)res );
					if( setupJoin( !(HashAccessFuncs.getInt( briefInfo, "rank" ) == -1) ) ) {
						setupTermValues( setups, briefInfo );
					}
					setupTitle( briefInfo, rankingId );

					setMaskCollisionCallback( onClose );
					enableButton( 0, true );
					enableButton( 1, false );
				} );
		} );
	}

	/// <summary>
	/// Monthly delivery ranking. It has one button, its list uses Span.monthly, and its brief comes
	/// from getBriefOfDedicationMonthly.
	/// </summary>
	private void setupDeliveryMonthly( string rankingId ) {
		List<KeyValuePair<string, Func<Hashtable, string>>> setups = new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_UPDATE_DESC",	hash => HashAccessFuncs.getStr( hash, "timestamp" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_08",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_OLD_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "lastRank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
		setupTermNames( setups );
		activateButtons( 0 );
		enableButton( 0, false );
		updateButtonMessage( 0, "MYPAGE_MSG_RANKING_TOP100" );
		
		onButtonCallback1_ = () => {
			openHTML( HTMLRanking.callHTML_Delivery, HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.monthly );
		};

		ServiceLocator<RpcQueue>.Instance.reliable( sender => {
			WebApiClient client = (WebApiClient)sender;
			client.getBriefOfDedicationMonthly( res => {
					Hashtable briefInfo = makeBriefInfo( (Hashtable)res );
					if( setupJoin( !(HashAccessFuncs.getInt( briefInfo, "rank" ) == -1) ) ) {
						setupTermValues( setups, briefInfo );
					}
					setupTitle( briefInfo, rankingId );

					setMaskCollisionCallback( onClose );
					enableButton( 0, true );
				} );
		} );
	}

	/// <summary>
	/// Brawn ranking. The list opens through callHTML_Saga and the reward list uses Brawn_personal,
	/// with the score read as a long.
	/// </summary>
	private void setupBrawn( string rankingId ) {
		List<KeyValuePair<string, Func<Hashtable, string>>> setups = new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_UPDATE_DESC",	hash => HashAccessFuncs.getStr( hash, "timestamp" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_09",	hash => HashAccessFuncs.getLong( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_OLD_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "lastRank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
		setupTermNames( setups );
		activateButtons( 1 );
		enableButton( 0, false );
		enableButton( 1, false );
		updateButtonMessage( 0, "MYPAGE_MSG_RANKING_TOP100" );
		updateButtonMessage( 1, "MYPAGE_MSG_RANKING_REWARD_VIEW" );
		
		onButtonCallback1_ = () => {
			openHTML( HTMLRanking.callHTML_Saga, HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan );
		};
		onButtonCallback2_ = () => {
			openHTML( HTMLReward.callHTML, RankingRewardTableAccessor.Category.Brawn_personal );
		};

		ServiceLocator<RpcQueue>.Instance.reliable( sender => {
			WebApiClient client = (WebApiClient)sender;
			client.getBriefOfBrawn( res => {
					Hashtable briefInfo = makeBriefInfo( (Hashtable)res );
					if( setupJoin( !(HashAccessFuncs.getInt( briefInfo, "rank" ) == -1) ) ) {
						setupTermValues( setups, briefInfo );
					}
					setupTitle( briefInfo, rankingId );

					setMaskCollisionCallback( onClose );
					enableButton( 0, true );
					enableButton( 1, true );
				} );
		} );
	}

	/// <summary>
	/// Its brief comes from getBriefOfRandomQuest and its reward list uses RandomQuest_personal,
	/// with the score read as int.
	/// </summary>
	private void setupGenmuStep( string rankingId ) {
		List<KeyValuePair<string, Func<Hashtable, string>>> setups = new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_UPDATE_DESC",	hash => HashAccessFuncs.getStr( hash, "timestamp" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_10",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_OLD_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "lastRank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
		setupTermNames( setups );
		activateButtons( 1 );
		enableButton( 0, false );
		enableButton( 1, false );
		updateButtonMessage( 0, "MYPAGE_MSG_RANKING_TOP100" );
		updateButtonMessage( 1, "MYPAGE_MSG_RANKING_REWARD_VIEW" );
		
		onButtonCallback1_ = () => {
			openHTML( HTMLRanking.callHTML_GenmuStep, HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan );
		};
		onButtonCallback2_ = () => {
			openHTML( HTMLReward.callHTML, RankingRewardTableAccessor.Category.RandomQuest_personal );
		};

		ServiceLocator<RpcQueue>.Instance.reliable( sender => {
			WebApiClient client = (WebApiClient)sender;
			client.getBriefOfRandomQuest( res => {
					Hashtable briefInfo = makeBriefInfo( (Hashtable)res );
					if( setupJoin( !(HashAccessFuncs.getInt( briefInfo, "rank" ) == -1) ) ) {
						setupTermValues( setups, briefInfo );
					}
					setupTitle( briefInfo, rankingId );

					setMaskCollisionCallback( onClose );
					enableButton( 0, true );
					enableButton( 1, true );
				} );
		} );
	}

	// 汎用ブリーフ変換
	private Hashtable makeBriefInfo( Hashtable resultHash ) {
		// Passes the current UTC time through getCurDate and then getDate, so this timestamp shows
		// in the same local year/month/day hh:mm form as the server timestamp in makeVsAllInfo.
		string date = getDate( getCurDate() );
		
		Hashtable briefHash = new Hashtable();
		// Every value comes from the brief sub-hash. Missing ranks fall back to -1 and a missing
		// rankingId to an empty string; the handlers read -1 as not joined and an empty rankingId
		// as no reward to show.
		Hashtable briefInfo = HashAccessFuncs.getHash( resultHash, "brief" );
		briefHash.Add( "timestamp", date );
		// Score is stored as a long; formatters that call getLong read it directly, and the
		// timestamp formatter reads the string added above.
		briefHash.Add( "score", (long)HashAccessFuncs.getLong( briefInfo, "score" ) );
		briefHash.Add( "rank", HashAccessFuncs.getInt( briefInfo, "rank", -1 ) );
		briefHash.Add( "lastRank", HashAccessFuncs.getInt( briefInfo, "lastRank", -1 ) );
		briefHash.Add( "rankingId", HashAccessFuncs.getStr( briefInfo, "rankingId", string.Empty ) );
		return briefHash;
	}

	/// <summary>
	/// Returns a turf-war handler for one battlefield and team; the closure captures the resolved
	/// battlefield id, the team string and isDaily. The field global is used as is; any other field
	/// is turned into a catalog id by TurfWarBattleFieldTableAccessor, once, when this factory
	/// runs.
	/// </summary>
	private Action<string> makeTurfWarSetup( string field, string team, bool isDaily, Func<List<KeyValuePair<string, Func<Hashtable, string>>>> setup, Func<Hashtable, Hashtable> makeInfo ) {
		string battlefield = (field == "global") ? field : Singleton<TurfWarBattleFieldTableAccessor>.Instance.getCatalogId( field );
		return  rankingId => {
					// The row list is made per call and captured by the reply lambda, so
					// setupTermValues fills exactly the rows whose labels were set here.
					List<KeyValuePair<string, Func<Hashtable, string>>> setups = setup();
					setupTermNames( setups );
					activateButtons( 0 );
					enableButton( 0, false );
					updateButtonMessage( 0, "MYPAGE_MSG_RANKING_TOP100" );
					
					onButtonCallback1_ = () => {
						// The team string goes through getTeam, so west and east map to their
						// teams and all, or anything else, maps to Team.all; isDaily picks
						// Span.daily over Span.noSpan.
						openHTML( HTMLRanking.callHTML_Tenka, battlefield, getTeam(team), HTMLRanking.Order.Top, isDaily ? HTMLRanking.Span.daily : HTMLRanking.Span.noSpan );
					};

					ServiceLocator<RpcQueue>.Instance.reliable( sender => {
						WebApiClient client = (WebApiClient)sender;
						// The cast on the second method group gives the conditional operator a
						// delegate type; both methods then receive the battlefield id, the team
						// string and the responder.
						Action<string, string, WebApiClient.Responder> getBrief = isDaily ? client.getBriefOfTurfWarDaily : (Action<string, string, WebApiClient.Responder>)client.getBriefOfTurfWar;
						getBrief( battlefield, team, res => {
									Hashtable briefInfo = makeInfo( (Hashtable)res );
									// Added after conversion so setupTitle can find the
									// battlefield. Hashtable.Add would throw on a duplicate key,
									// and makeBriefInfo never writes field. With global the
									// battlefield_ prefix test fails, so the plain ranking title
									// is shown.
									briefInfo.Add( "field", battlefield );
									if( setupJoin( !(HashAccessFuncs.getInt( briefInfo, "rank" ) == -1) ) ) {
										setupTermValues( setups, briefInfo );
									}
									setupTitle( briefInfo, rankingId );

									setMaskCollisionCallback( onClose );
									enableButton( 0, true );
								} );
					} );
				};
	}
	/// <summary>
	/// Turf-war rows hold score and current rank only, with no timestamp or last-rank row, so the
	/// third and fourth labels stay empty after clearTerms.
	/// </summary>
	private List<KeyValuePair<string, Func<Hashtable, string>>> setupRANKING_010001() {
		return new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_TURFWAR",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",			hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
	}
	private List<KeyValuePair<string, Func<Hashtable, string>>> setupRANKING_010002() {
		return new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_TURFWAR",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",			hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
	}
	private List<KeyValuePair<string, Func<Hashtable, string>>> setupRANKING_010003() {
		return new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_TURFWAR",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",			hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
	}
	/// <summary>
	/// Rows for the battlefield01 all-team list; the same two rows and the same --- fallback for
	/// rank -1 as the global lists.
	/// </summary>
	private List<KeyValuePair<string, Func<Hashtable, string>>> setupRANKING_010004() {
		return new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_TURFWAR",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",			hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
	}
	private List<KeyValuePair<string, Func<Hashtable, string>>> setupRANKING_010005() {
		return new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_TURFWAR",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",			hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
	}
	private List<KeyValuePair<string, Func<Hashtable, string>>> setupRANKING_010006() {
		return new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_TURFWAR",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",			hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
	}
	/// <summary>
	/// Rows for a daily battlefield01 list; daily and non-daily entries share these two rows and
	/// differ only in the brief request and the list span.
	/// </summary>
	private List<KeyValuePair<string, Func<Hashtable, string>>> setupRANKING_010007() {
		return new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_TURFWAR",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",			hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
	}
	private List<KeyValuePair<string, Func<Hashtable, string>>> setupRANKING_010008() {
		return new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_TURFWAR",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",			hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
	}
	private List<KeyValuePair<string, Func<Hashtable, string>>> setupRANKING_010009() {
		return new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_TURFWAR",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",			hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
	}
	private List<KeyValuePair<string, Func<Hashtable, string>>> setupRANKING_010010() {
		return new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_TURFWAR",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",			hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
	}
	private List<KeyValuePair<string, Func<Hashtable, string>>> setupRANKING_010011() {
		return new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_TURFWAR",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",			hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
	}
	private List<KeyValuePair<string, Func<Hashtable, string>>> setupRANKING_010012() {
		return new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_TURFWAR",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",			hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
	}
	private List<KeyValuePair<string, Func<Hashtable, string>>> setupRANKING_010013() {
		return new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_TURFWAR",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",			hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
	}
	private List<KeyValuePair<string, Func<Hashtable, string>>> setupRANKING_010014() {
		return new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_TURFWAR",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",			hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
	}
	private List<KeyValuePair<string, Func<Hashtable, string>>> setupRANKING_010015() {
		return new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_TURFWAR",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",			hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
	}
	private List<KeyValuePair<string, Func<Hashtable, string>>> setupRANKING_010016() {
		return new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_TURFWAR",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",			hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
	}
	private List<KeyValuePair<string, Func<Hashtable, string>>> setupRANKING_010017() {
		return new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_TURFWAR",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",			hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
	}
	private List<KeyValuePair<string, Func<Hashtable, string>>> setupRANKING_010018() {
		return new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_TURFWAR",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",			hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
	}
	/// <summary>
	/// Returns a siege handler for one side. isReward chooses between the two-button layout with a
	/// reward view and the one-button layout, and the same flag decides which buttons the reply
	/// enables.
	/// </summary>
	private Action<string> makeSetupSiege( HTMLRanking.Siege siegeSide, bool isReward ) {
		return  rankingId => {
					List<KeyValuePair<string, Func<Hashtable, string>>> setups = new List<KeyValuePair<string, Func<Hashtable, string>>>{
						new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_TURFWAR",	hash => HashAccessFuncs.getInt( hash, "score" ).ToString( "N0" ) ),
						new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",			hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
					};
					setupTermNames( setups );

					if( isReward ) {
						activateButtons( 1 );
						enableButton( 0, false );
						enableButton( 1, false );
						updateButtonMessage( 0, "MYPAGE_MSG_RANKING_TOP100" );
						updateButtonMessage( 1, "MYPAGE_MSG_RANKING_REWARD_VIEW" );
						
						onButtonCallback1_ = () => {
							openHTML( HTMLRanking.callHTML_Siege, siegeSide );
						};
						onButtonCallback2_ = () => {
							// Only Attacker and Defender have personal reward categories; for any
							// other side the indexer throws KeyNotFoundException when the reward
							// button is pressed.
							Dictionary<HTMLRanking.Siege, RankingRewardTableAccessor.Category> dicSideToCategory = new Dictionary<HTMLRanking.Siege, RankingRewardTableAccessor.Category>{
								{ HTMLRanking.Siege.Attacker,	RankingRewardTableAccessor.Category.SiegeAttacker_Personal },
								{ HTMLRanking.Siege.Defender,	RankingRewardTableAccessor.Category.SiegeDefender_Personal },
							};
							openHTML( HTMLReward.callHTML, dicSideToCategory[ siegeSide ] );
						};
					} else {
						activateButtons( 0 );
						enableButton( 0, false );
						updateButtonMessage( 0, "MYPAGE_MSG_RANKING_TOP100" );
						
						onButtonCallback1_ = () => {
							openHTML( HTMLRanking.callHTML_Siege, siegeSide );
						};
					}

					ServiceLocator<RpcQueue>.Instance.reliable( sender => {
						WebApiClient client = (WebApiClient)sender;
						// Turns the side into the string the brief request takes: Attacker gives
						// attacker, Defender gives defender and Both gives all.
						Dictionary<HTMLRanking.Siege, string> dicSideToSide = new Dictionary<HTMLRanking.Siege, string>{
							{ HTMLRanking.Siege.Attacker,	"attacker" },
							{ HTMLRanking.Siege.Defender,	"defender" },
							{ HTMLRanking.Siege.Both,		"all" },
						};
						client.getBriefOfSiege( dicSideToSide[ siegeSide ], res => {
									Hashtable briefInfo = makeBriefInfo( (Hashtable)res );
									if( setupJoin( !(HashAccessFuncs.getInt( briefInfo, "rank" ) == -1) ) ) {
										setupTermValues( setups, briefInfo );
									}
									setupTitle( briefInfo, rankingId );

									setMaskCollisionCallback( onClose );
									// Mirrors the layout choice above, so the reply enables
									// exactly the buttons that layout shows.
									if( isReward ) {
										enableButton( 0, true );
										enableButton( 1, true );
									} else {
										enableButton( 0, true );
									}
								} );
					} );
				};
	}

	/// <summary>
	/// Two-button layout, but only the list action is assigned; the reply leaves button 1 disabled,
	/// and onButtonCallback2_ stays null from setup.
	/// </summary>
	private void setupGiganticRaidBossPunishPoint( string rankingId ) {
		List<KeyValuePair<string, Func<Hashtable, string>>> setups = new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_UPDATE_DESC",	hash => HashAccessFuncs.getStr( hash, "timestamp" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_04",	hash => HashAccessFuncs.getLong( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_OLD_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "lastRank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
		setupTermNames( setups );
		activateButtons( 1 );
		enableButton( 0, false );
		enableButton( 1, false );
		updateButtonMessage( 0, "MYPAGE_MSG_RANKING_TOP100" );
		updateButtonMessage( 1, "MYPAGE_MSG_RANKING_REWARD_VIEW" );
		
		onButtonCallback1_ = () => {
			openHTML( HTMLRanking.callHTML_GiganticPoint );
		};

		ServiceLocator<RpcQueue>.Instance.reliable( sender => {
			WebApiClient client = (WebApiClient)sender;
			// The brief comes from getBriefOfCountriesInGiganticRaidBoss, and the list opens
			// through callHTML_GiganticPoint with no span arguments.
			client.getBriefOfCountriesInGiganticRaidBoss( res => {
					Hashtable briefInfo = makeBriefInfo( (Hashtable)res );
					if( setupJoin( !(HashAccessFuncs.getInt( briefInfo, "rank" ) == -1) ) ) {
						setupTermValues( setups, briefInfo );
					}
					setupTitle( briefInfo, rankingId );

					setMaskCollisionCallback( onClose );
					enableButton( 0, true );
					enableButton( 1, false );
				} );
		} );
	}

	/// <summary>
	/// Its reward list uses GiganticRaidBoss_personal and both buttons are enabled after the reply,
	/// with the score read as a long.
	/// </summary>
	private void setupGiganticRaidBossContribute( string rankingId ) {
		List<KeyValuePair<string, Func<Hashtable, string>>> setups = new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_UPDATE_DESC",	hash => HashAccessFuncs.getStr( hash, "timestamp" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_08",	hash => HashAccessFuncs.getLong( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_OLD_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "lastRank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
		setupTermNames( setups );
		activateButtons( 1 );
		enableButton( 0, false );
		enableButton( 1, false );
		updateButtonMessage( 0, "MYPAGE_MSG_RANKING_TOP100" );
		updateButtonMessage( 1, "MYPAGE_MSG_RANKING_REWARD_VIEW" );
		
		onButtonCallback1_ = () => {
			openHTML( HTMLRanking.callHTML_GiganticContribute );
		};
		onButtonCallback2_ = () => {
			openHTML( HTMLReward.callHTML, RankingRewardTableAccessor.Category.GiganticRaidBoss_personal );
		};

		ServiceLocator<RpcQueue>.Instance.reliable( sender => {
			WebApiClient client = (WebApiClient)sender;
			client.getBriefOfGiganticRaidBoss( res => {
					Hashtable briefInfo = makeBriefInfo( (Hashtable)res );
					if( setupJoin( !(HashAccessFuncs.getInt( briefInfo, "rank" ) == -1) ) ) {
						setupTermValues( setups, briefInfo );
					}
					setupTitle( briefInfo, rankingId );

					setMaskCollisionCallback( onClose );
					enableButton( 0, true );
					enableButton( 1, true );
				} );
		} );
	}

	/// <summary>
	/// Same flow as setupGiganticRaidBossContribute, but the brief comes from
	/// getBriefOfMaxDamageInGiganticRaidBoss and the reward list uses
	/// MaxDamageInGiganticRaidBoss_personal.
	/// </summary>
	private void setupGiganticRaidBossMaxDamage( string rankingId ) {
		List<KeyValuePair<string, Func<Hashtable, string>>> setups = new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_UPDATE_DESC",	hash => HashAccessFuncs.getStr( hash, "timestamp" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_09",	hash => HashAccessFuncs.getLong( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_OLD_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "lastRank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
		setupTermNames( setups );
		activateButtons( 1 );
		enableButton( 0, false );
		enableButton( 1, false );
		updateButtonMessage( 0, "MYPAGE_MSG_RANKING_TOP100" );
		updateButtonMessage( 1, "MYPAGE_MSG_RANKING_REWARD_VIEW" );
		
		onButtonCallback1_ = () => {
			openHTML( HTMLRanking.callHTML_GiganticMaxDamage );
		};
		onButtonCallback2_ = () => {
			openHTML( HTMLReward.callHTML, RankingRewardTableAccessor.Category.MaxDamageInGiganticRaidBoss_personal );
		};

		ServiceLocator<RpcQueue>.Instance.reliable( sender => {
			WebApiClient client = (WebApiClient)sender;
			client.getBriefOfMaxDamageInGiganticRaidBoss( res => {
					Hashtable briefInfo = makeBriefInfo( (Hashtable)res );
					if( setupJoin( !(HashAccessFuncs.getInt( briefInfo, "rank" ) == -1) ) ) {
						setupTermValues( setups, briefInfo );
					}
					setupTitle( briefInfo, rankingId );

					setMaskCollisionCallback( onClose );
					enableButton( 0, true );
					enableButton( 1, true );
				} );
		} );
	}

	/// <summary>
	/// National raid boss ranking. The list covers Region.All, and the reward button is enabled
	/// only when the brief has a rankingId.
	/// </summary>
	private void setupRaidBossNational( string rankingId ) {
		List<KeyValuePair<string, Func<Hashtable, string>>> setups = new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_UPDATE_DESC",	hash => HashAccessFuncs.getStr( hash, "timestamp" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_POINT_DESC_04",	hash => HashAccessFuncs.getLong( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_OLD_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "lastRank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
		setupTermNames( setups );
		activateButtons( 1 );
		enableButton( 0, false );
		enableButton( 1, false );
		updateButtonMessage( 0, "MYPAGE_MSG_RANKING_TOP100" );
		updateButtonMessage( 1, "MYPAGE_MSG_RANKING_REWARD_VIEW" );
		
		onButtonCallback1_ = () => {
			openHTML( HTMLRanking.callHTML_RaidBossNational, HTMLRanking.Region.All, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan );
		};
		onButtonCallback2_ = () => {
			openHTML( HTMLReward.callHTML, RankingRewardTableAccessor.Category.RaidBoss_National );
		};

		ServiceLocator<RpcQueue>.Instance.reliable( sender => {
			WebApiClient client = (WebApiClient)sender;
			client.getBriefOfRaidBossNational( res => {
					Hashtable briefInfo = makeBriefInfo( (Hashtable)res );
					if( setupJoin( !(HashAccessFuncs.getInt( briefInfo, "rank" ) == -1) ) ) {
						setupTermValues( setups, briefInfo );
					}
					setupTitle( briefInfo, rankingId );

					setMaskCollisionCallback( onClose );
					enableButton( 0, true );
					// makeBriefInfo defaults rankingId to string.Empty, so a brief without it
					// keeps the reward button disabled while the list button works.
					string rankingRewardId = HashAccessFuncs.getStr( briefInfo, "rankingId" );
					if( rankingRewardId != string.Empty ) {
						enableButton( 1, true );
					}
				} );
		} );
	}

	/// <summary>
	/// Each wrapper hands the shared national handler its list mediator type, the group and period
	/// strings for getBriefOfNationalRanking, the score label key and the reward category.
	/// </summary>
	private void setupDedicationNational( string rankingId ) {
		setupNationalRanking<HTMLRankingMediator_DedicationNational>( rankingId, "dedicationNational", "all", "RANKING_MSG_POINT_DESC_08", RankingRewardTableAccessor.Category.Dedication_National );
	}

	private void setupBrawnNational( string rankingId ) {
		setupNationalRanking<HTMLRankingMediator_BrawnNational>( rankingId, "brawnNational", "all", "RANKING_MSG_POINT_DESC_09", RankingRewardTableAccessor.Category.Brawn_National );
	}

	private void setupRandomQuestNational( string rankingId ) {
		setupNationalRanking<HTMLRankingMediator_RandomQuestNational>( rankingId, "randomQuestNational", "all", "RANKING_MSG_POINT_DESC_10", RankingRewardTableAccessor.Category.RandomQuest_National );
	}

	private void setupGiganticRaidBossBrawnNational( string rankingId ) {
		setupNationalRanking<HTMLRankingMediator_GiganticRaidBossBrawnNational>( rankingId, "giganticRaidbossBrawnNational", "all", "RANKING_MSG_POINT_DESC_09", RankingRewardTableAccessor.Category.GiganticRaidBossBrawn_National );
	}

	/// <summary>
	/// Weekly wrappers use the period string weekly and a weekly mediator type; they share reward
	/// categories with the all-period national rankings.
	/// </summary>
	private void setupDedicationNationalWeekly( string rankingId ) {
		setupNationalRankingWeekly<HTMLRankingMediator_DedicationNationalWeekly>( rankingId, "dedicationNational", "weekly", "RANKING_MSG_POINT_DESC_08", RankingRewardTableAccessor.Category.Dedication_National );
	}

	private void setupRaidBossNationalWeekly( string rankingId ) {
		setupNationalRankingWeekly<HTMLRankingMediator_RaidBossNationalWeekly>( rankingId, "raidBossNational", "weekly", "RANKING_MSG_POINT_DESC_04", RankingRewardTableAccessor.Category.RaidBoss_National );
	}

	private void setupBrawnNationalWeekly( string rankingId ) {
		setupNationalRankingWeekly<HTMLRankingMediator_BrawnNationalWeekly>( rankingId, "brawnNational", "weekly", "RANKING_MSG_POINT_DESC_09", RankingRewardTableAccessor.Category.Brawn_National );
	}

	private void setupRandomQuestNationalWeekly( string rankingId ) {
		setupNationalRankingWeekly<HTMLRankingMediator_RandomQuestNationalWeekly>( rankingId, "randomQuestNational", "weekly", "RANKING_MSG_POINT_DESC_10", RankingRewardTableAccessor.Category.RandomQuest_National );
	}

	private void setupGiganticRaidBossBrawnNationalWeekly( string rankingId ) {
		setupNationalRankingWeekly<HTMLRankingMediator_GiganticRaidBossBrawnNationalWeekly>( rankingId, "giganticRaidbossBrawnNational", "weekly", "RANKING_MSG_POINT_DESC_09", RankingRewardTableAccessor.Category.GiganticRaidBossBrawn_National );
	}

	/// <summary>
	/// Shared national handler. Type picks the callHTML_NationalRanking instantiation that opens
	/// the list, rankingGoup and rankingPeriod pick the brief, and pointDesc labels the score row.
	/// </summary>
	private void setupNationalRanking<Type>( string rankingId, string rankingGoup, string rankingPeriod, string pointDesc, RankingRewardTableAccessor.Category category )
		where Type : HTMLRankingMediator {
		List<KeyValuePair<string, Func<Hashtable, string>>> setups = new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_UPDATE_DESC",	hash => HashAccessFuncs.getStr( hash, "timestamp" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( pointDesc,					hash => HashAccessFuncs.getLong( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_OLD_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "lastRank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
		setupTermNames( setups );
		activateButtons( 1 );
		enableButton( 0, false );
		enableButton( 1, false );
		updateButtonMessage( 0, "MYPAGE_MSG_RANKING_TOP100" );
		updateButtonMessage( 1, "MYPAGE_MSG_RANKING_REWARD_VIEW" );

		onButtonCallback1_ = () => {
			// The generic method group is instantiated with Type here and matches the region,
			// order and span overload of openHTML.
			openHTML( HTMLRanking.callHTML_NationalRanking<Type>, HTMLRanking.Region.All, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan );
		};

		onButtonCallback2_ = () => {
			openHTML( HTMLReward.callHTML, category );
		};
		
		ServiceLocator<RpcQueue>.Instance.reliable( sender => {
			WebApiClient client = (WebApiClient)sender;
			client.getBriefOfNationalRanking( rankingGoup, rankingPeriod, res => {
					Hashtable briefInfo = makeBriefInfo( (Hashtable)res );
					if( setupJoin( !(HashAccessFuncs.getInt( briefInfo, "rank" ) == -1) ) ) {
						setupTermValues( setups, briefInfo );
					}
					setupTitle( briefInfo, rankingId );

					setMaskCollisionCallback( onClose );

					enableButton( 0, true );

					// The reward button depends on the brief having a non-empty rankingId, the
					// same rule as setupRaidBossNational.
					string rankingRewardId = HashAccessFuncs.getStr( briefInfo, "rankingId" );
					if( rankingRewardId != string.Empty ) {
						enableButton( 1, true );
					}
				} );
		} );
	}

	/// <summary>
	/// Same as setupNationalRanking except that Type must be a weekly mediator and the reward list
	/// opens through callHTMLWeekly.
	/// </summary>
	private void setupNationalRankingWeekly<Type>( string rankingId, string rankingGoup, string rankingPeriod, string pointDesc, RankingRewardTableAccessor.Category category )
		where Type : HTMLRankingMediator_WeeklyNationalRanking {
		List<KeyValuePair<string, Func<Hashtable, string>>> setups = new List<KeyValuePair<string, Func<Hashtable, string>>>{
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_UPDATE_DESC",	hash => HashAccessFuncs.getStr( hash, "timestamp" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( pointDesc,					hash => HashAccessFuncs.getLong( hash, "score" ).ToString( "N0" ) ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_NOW_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "rank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
			new KeyValuePair<string, Func<Hashtable, string>>( "RANKING_MSG_OLD_RANK_DESC",	hash => { int rank = HashAccessFuncs.getInt( hash, "lastRank" ); return rank != -1 ? rank.ToString( "N0" ) : "---"; } ),
		};
		setupTermNames( setups );
		activateButtons( 1 );
		enableButton( 0, false );
		enableButton( 1, false );
		updateButtonMessage( 0, "MYPAGE_MSG_RANKING_TOP100" );
		updateButtonMessage( 1, "MYPAGE_MSG_RANKING_REWARD_VIEW" );

		onButtonCallback1_ = () => {
			openHTML( HTMLRanking.callHTML_NationalRanking<Type>, HTMLRanking.Region.All, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan );
		};

		onButtonCallback2_ = () => {
			openHTML( HTMLReward.callHTMLWeekly, category );
		};
		
		ServiceLocator<RpcQueue>.Instance.reliable( sender => {
			WebApiClient client = (WebApiClient)sender;
			client.getBriefOfNationalRanking( rankingGoup, rankingPeriod, res => {
					Hashtable briefInfo = makeBriefInfo( (Hashtable)res );
					if( setupJoin( !(HashAccessFuncs.getInt( briefInfo, "rank" ) == -1) ) ) {
						setupTermValues( setups, briefInfo );
					}
					setupTitle( briefInfo, rankingId );

					setMaskCollisionCallback( onClose );

					enableButton( 0, true );

					string rankingRewardId = HashAccessFuncs.getStr( briefInfo, "rankingId" );
					if( rankingRewardId != string.Empty ) {
						enableButton( 1, true );
					}
				} );
		} );

	}

	/// <summary>
	/// Relabels a button of the visible layout by index. It does nothing until activateButtons has
	/// chosen a layout, and buttonIndex must lie within that layout's labels.
	/// </summary>
	void updateButtonMessage( int buttonIndex, string msgId ) {
		if( 0 <= activeButtonsIndex_ && activeButtonsIndex_ < buttonTypes_.Count ) {
			updateButtonMessage( buttonTypes_[ activeButtonsIndex_ ].texts[ buttonIndex ], msgId );
		}
	}
	/// <summary>
	/// The label text is the message looked up for msgId, so the key must exist in the message
	/// table.
	/// </summary>
	void updateButtonMessage( SpriteText button, string msgId ) {
		MessageTableAccessor msg = Singleton<MessageTableAccessor>.Instance;
		button.Text = msg.getMessage( msgId );
	}

	/// <summary>
	/// Same index guard as updateButtonMessage, so handlers can call this right after
	/// activateButtons.
	/// </summary>
	void enableButton( int buttonIndex, bool isEnable ) {
		if( 0 <= activeButtonsIndex_ && activeButtonsIndex_ < buttonTypes_.Count ) {
			enableButton( buttonTypes_[ activeButtonsIndex_ ].texts[ buttonIndex ], isEnable );
		}
	}

	/// <summary>
	/// Switches the UIButton on the label's parent between NORMAL and DISABLED and turns the label
	/// white or gray. beginHTML reads controlIsEnabled from the same component, so labels must stay
	/// direct children of their buttons.
	/// </summary>
	void enableButton( SpriteText buttonMessage, bool isEnable ) {
		if( isEnable ) {
			buttonMessage.transform.parent.gameObject.GetComponent<UIButton>().SetControlState( UIButton.CONTROL_STATE.NORMAL );
			buttonMessage.Color = Color.white;
		} else {
			buttonMessage.transform.parent.gameObject.GetComponent<UIButton>().SetControlState( UIButton.CONTROL_STATE.DISABLED );
			buttonMessage.Color = Color.gray;
		}
	}

	/// <summary>
	/// One button layout: the root object that activateButtons shows or hides, and the labels whose
	/// parents are the buttons.
	/// </summary>
	private struct Buttons {
		public GameObject	type;
		public	SpriteText[]	texts;
	}
	/// <summary>
	/// Shows one layout, hides the rest, records it as active and returns the previous index. An
	/// index outside 0 to 2 hides all three and leaves activeButtonsIndex_ unchanged: after a call
	/// with 1, a call with 5 hides everything yet keeps 1.
	/// </summary>
	int activateButtons( int buttonsIndex ) {
		int beforeActiveIndex = activeButtonsIndex_;
		for( int index = 0; index < buttonTypes_.Count; ++index ) {
			if( index == buttonsIndex ) {
				buttonTypes_[ index ].type.SetActiveRecursively( true );
				activeButtonsIndex_ = index;
			} else {
				buttonTypes_[ index ].type.SetActiveRecursively( false );
			}
		}
		return beforeActiveIndex;
	}

	/// <summary>
	/// Marks the result as close, starts the close coroutine, then restores the mask alpha kept in
	/// setup, so a later window sees the mask as it was.
	/// </summary>
	private void onClose() {
		result_.id = WindowController.WindowResultId.close;
		closeWindow();
		setMaskAlpha( maskAlpha_ );
	}

	/// <summary>
	/// Swaps the alpha of the WindowMaskColor under the window camera and returns the old value.
	/// Without such a component nothing changes and 0 is returned. For a mask at 0.5, setup's call
	/// sets 0.9 and keeps 0.5 for onClose.
	/// </summary>
	private float setMaskAlpha( float alpha ) {
		GlobalCamera camera = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject;
		WindowMaskColor color = camera.GetComponentInChildren<WindowMaskColor>();
		float keepAlpha = 0.0f;
		if( color != null ) {
			keepAlpha = color.maskColor_.a;
			color.maskColor_.a = alpha;
		}
		return keepAlpha;
	}

	private void closeWindow() {
		// The string form of StartCoroutine finds a coroutine named close on this component by
		// name, so renaming it gives no compile error; the 0.0f is its argument.
		StartCoroutine( "close", 0.0f );
	}

	/// <summary>
	/// Alpha the mask had before setup darkened it; written once per setup and read only by
	/// onClose.
	/// </summary>
	private float									maskAlpha_ = 0.0f;

	/// <summary>
	/// Plays se005 first, so the sound plays even when no action has been assigned; the null check
	/// covers buttons whose handler set no callback.
	/// </summary>
	private void onButton1() {
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );

		if( onButtonCallback1_ != null ) {
			onButtonCallback1_();
		}
	}

	/// <summary>
	/// Reward button of the two-button layout; onButtonCallback2_ stays null in handlers that set
	/// no reward action.
	/// </summary>
	private void onButton2() {
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );

		if( onButtonCallback2_ != null ) {
			onButtonCallback2_();
		}
	}

	private void onButton3() {
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );

		if( onButtonCallback3_ != null ) {
			onButtonCallback3_();
		}
	}

	/// <summary>
	/// Turns an ISO-like UTC string into local time as year/month/day hh:mm. A null or empty input
	/// gives an empty string, which makeVsAllInfo reads as not joined.
	/// </summary>
	private string getDate( string UTC8601 ) {
		Debug.Log( "UTC: " + UTC8601 );
		if( UTC8601 == null || UTC8601.Length == 0 ) {
			return string.Empty;
		}

		// The pattern needs the literal T and +0000, and a null provider means the current
		// culture. A string in any other shape throws FormatException, which nothing in this class
		// catches.
		DateTime dateTime = DateTime.ParseExact( UTC8601, "yyyy-MM-ddTHH:mm:ss+0000", null );
		// ParseExact with no styles yields an Unspecified kind, which ToLocalTime treats as UTC,
		// so a 03:07 UTC time in a UTC+9 zone becomes 12:07.
		dateTime = dateTime.ToLocalTime();
		string day = dateTime.Day.ToString();
		string year = dateTime.Year.ToString();
		string month = dateTime.Month.ToString();
		string hh = string.Format( "{0:D2}", dateTime.Hour );
		string mm = string.Format( "{0:00}", dateTime.Minute );
		string ss = string.Format( "{0:D2}", dateTime.Second );
		// Month and day print without padding, so 3 and 5 stay 3 and 5, while hour and minute are
		// padded to two digits, giving 07:04; seconds are not part of the result.
		return year + "/" + month + "/" + day + " " + hh + ":" + mm;
	}

	/// <summary>
	/// Formats UtcNow in the exact pattern getDate parses, zero-padding every field and appending
	/// the literal +0000 so the parse cannot fail.
	/// </summary>
	private string getCurDate() {
		DateTime dateTime = DateTime.UtcNow;
		return string.Format( "{0:0000}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}+0000", dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second );
	}

	/// <summary>
	/// Maps the team string from the turf-war table to HTMLRanking.Team; west and east map directly
	/// and every other string, including all, maps to Team.all.
	/// </summary>
	private HTMLRanking.Team getTeam( string team ) {
		switch( team ) {
		case "west":
			return HTMLRanking.Team.west;
		case "east":
			return HTMLRanking.Team.east;
		default:
			return HTMLRanking.Team.all;
		}
	}

	/// <summary>
	/// Delegate shapes for the list-opening calls: the leading parameters are the list arguments
	/// and the last is the callback that receives endHTML. Method groups such as
	/// HTMLRanking.callHTML_Battle convert to them, which selects the openHTML overload.
	/// </summary>
	private delegate void				CallHTML<TCallback>( TCallback c );
	private delegate void				CallHTML<T0, TCallback>( T0 a0, TCallback c );
	private delegate void				CallHTML<T0, T1, T2, TCallback>( T0 a0, T1 a1, T2 a2, TCallback c );
	private delegate void				CallHTML<T0, T1, T2, T3, TCallback>( T0 a0, T1 a1, T2 a2, T3 a3, TCallback c );

	/// <summary>
	/// Prepares for a list page. It hides the option UI, drops the close-by-mask callback and
	/// disables every enabled button of the active layout. onEndHTML_ then holds the undo, which
	/// re-enables only the buttons this call disabled.
	/// </summary>
	private void beginHTML() {
		ServiceLocator<GloabalObjectRead>.Instance.setOptionVisible( false );
		setMaskCollisionCallback( null );
		// Captures the buttons enabled right now, so a reward button that was disabled before the
		// list opened stays disabled afterwards. This needs activeButtonsIndex_ to be valid, which
		// holds once a handler has called activateButtons.
		SpriteText[] enableButtons = Array.FindAll<SpriteText>( buttonTypes_[ activeButtonsIndex_ ].texts, button => button.transform.parent.gameObject.GetComponent<UIButton>().controlIsEnabled );
		foreach( SpriteText button in enableButtons ) {
			enableButton( button, false );
		}
		// Replaced on each list opening, so it always undoes the most recent beginHTML.
		onEndHTML_ = () => {
			foreach( SpriteText button in enableButtons ) {
				enableButton( button, true );
			}
			setMaskCollisionCallback( onClose );
			ServiceLocator<GloabalObjectRead>.Instance.setOptionVisible( true );
		};
	}

	/// <summary>
	/// Restore step built by beginHTML; it is never cleared, so each call of endHTML runs it again.
	/// </summary>
	private Action onEndHTML_ = null;
	/// <summary>
	/// Matches the callback shape the list pages expect; the bool is not read, and the restore runs
	/// only if beginHTML has set it.
	/// </summary>
	private void endHTML( bool e ) {
		if( onEndHTML_ != null ) {
			onEndHTML_();
		}
	}
	/// <summary>
	/// Every overload runs beginHTML before the call so the buttons are disabled before the list
	/// page can report back through endHTML.
	/// </summary>
	private void openHTML( CallHTML<HTMLRanking.Callback> call ) {
		beginHTML();
		call( endHTML );
	}
	/// <summary>
	/// Used by the battle, raid boss, delivery, brawn, gigantic and national lists, which take
	/// region, order and span.
	/// </summary>
	private void openHTML( CallHTML<HTMLRanking.Region, HTMLRanking.Order, HTMLRanking.Span, HTMLRanking.Callback> call, HTMLRanking.Region r, HTMLRanking.Order o, HTMLRanking.Span s ) {
		beginHTML();
		call( r, o, s, endHTML );
	}
	/// <summary>
	/// Turf-war overload: the battlefield id comes first, then team, order and span, matching
	/// callHTML_Tenka.
	/// </summary>
	private void openHTML( CallHTML<string, HTMLRanking.Team, HTMLRanking.Order, HTMLRanking.Span, HTMLRanking.Callback> call, string f, HTMLRanking.Team t, HTMLRanking.Order r, HTMLRanking.Span s ) {
		beginHTML();
		call( f, t, r, s, endHTML );
	}
	/// <summary>
	/// Reward overload; the category picks the reward list, and HTMLReward.callHTML and
	/// callHTMLWeekly both fit this shape.
	/// </summary>
	private void openHTML( CallHTML<RankingRewardTableAccessor.Category, HTMLReward.Callback> call, RankingRewardTableAccessor.Category c ) {
		beginHTML();
		call( c, endHTML );
	}
	/// <summary>
	/// Siege overload; the side alone selects the list.
	/// </summary>
	private void openHTML( CallHTML<HTMLRanking.Siege, HTMLRanking.Callback> call, HTMLRanking.Siege s ) {
		beginHTML();
		call( s, endHTML );
	}
}
