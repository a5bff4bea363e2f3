/*
 * Builds and fills the gigantic raid boss status panel: phase, chain count, time left before the
 * chain is erased, next lucky count, contribution point and rank, punish point, points still
 * needed for the next trophy norm, and the newest lucky player's name. Whichever of Start or setUp
 * runs first regroups child objects under screen-anchored roots, and bStart_ keeps that from
 * running again. setUp reads a server hash, writes the texts into infoObjs_ in a fixed order, and
 * starts a coroutine that lowers eraseTime_ once a second and redraws the timer until the value
 * drops below zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class giganticRaidBossInfo : MonoBehaviour {
	// Hierachi
	public SpriteText timerObj_;
	public SpriteText	chainObj_;
	/// <summary>
	/// Filled by setUpInfo in this order: phase, chain, erase time, lucky count, point and rank,
	/// punish point, norm text; any extra slots are blanked.
	/// </summary>
	public SpriteText[]	infoObjs_;

	private MessageTableAccessor msgTable;

	// 階層ができたかフラグ
	private bool				bStart_;
	public SysFontText 			sysfontChainUserName_;
	private Color				userNameColor_ = (Color)new Color32( 255, 213, 65, 255 );

	private void Awake()
	{
		buildAwakeHierachy();
	}

	private void Start() {
		buildStartHierachy();
	}

	private void buildAwakeHierachy() {
		// Clearing the flag here lets the first of Start or setUp build the hierarchy.
		bStart_ = false;
	}

	private void buildStartHierachy() {
		// A second pass would find no "countryName" or "point" directly under this transform
		// because they have already been moved, so the flag guards the whole block.
		if( !bStart_ ) {
			Transform trans;
			Transform child;
			GameObject pointRoot;
			EZScreenPlacement placement = null;
			Vector3 adjustPos;

			Configs.LayoutType layout = ServiceLocator<Configs>.Instance.Layout;

			// 敵の名前
			trans = transform.FindChild( "infoRoot" );
			// countryName is moved under infoRoot so it follows infoRoot's screen placement.
			transform.FindChild( "countryName" ).parent = trans;
			placement = MakeMiscComponent.makeEZScreenPlacement( trans, trans.name + "_Placement" ).GetComponent<EZScreenPlacement>();
			placement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.CENTER;
			placement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.BOTTOM;
			placement.SetCamera( Camera.mainCamera );
			placement.PositionOnScreen();
			trans.localPosition = new Vector3( -220, 86 );


			// ポイント表示
			pointRoot = new GameObject( "pointRoot" );
			trans = pointRoot.transform;
			trans.parent = transform;

			child = transform.FindChild( "contributionPoint" );
			child.parent = trans;

			// contributionPoint becomes pointRoot's origin, and its old local position is
			// subtracted from its siblings so they keep their offset from it; e.g.
			// contributionPoint at (100,50) and point at (150,50) leave point at (50,0).
			adjustPos = child.localPosition;
			child.localPosition = Vector3.zero;

			child = transform.FindChild( "point" );
			child.parent = trans;
			child.localPosition = new Vector3( child.localPosition.x - adjustPos.x,
			                                  child.localPosition.y - adjustPos.y,
			                                  child.localPosition.z - adjustPos.z );
			
			child = transform.FindChild( "nextNormPoint" );
			child.parent = trans;
			child.localPosition = new Vector3( child.localPosition.x - adjustPos.x,
			                                  child.localPosition.y - adjustPos.y,
			                                  child.localPosition.z - adjustPos.z );

			placement = MakeMiscComponent.makeEZScreenPlacement( trans, trans.name + "_Placement" ).GetComponent<EZScreenPlacement>();
			placement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.RIGHT;
			placement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.TOP;
			placement.SetCamera( Camera.mainCamera );
			placement.PositionOnScreen();
			trans.localPosition = new Vector3( 190, -120 );

			bStart_ = true;
		}
	}

	public void setUp( Hashtable hash ) {
		buildStartHierachy();
		msgTable = Singleton<MessageTableAccessor>.Instance;

		HashAccessor accessor = new HashAccessor( hash );
		// Counted in seconds; a negative value means there is no chain timer.
		eraseTime_ = accessor.getLong( "chainTimeLeft" );

		int			phase = accessor.getInt( "phase" );
		Singleton<BattleGiganticRaidBossCache>.Instance.requestPhase = phase;
		string phaseStr = string.Format( msgTable.getMessage( "RAIDBOSS_MSG_GIGANTIC_VALUECOLOR" ), phase );
		string chainStr = string.Format( msgTable.getMessage( "RAIDBOSS_MSG_GIGANTIC_VALUECOLOR" ), accessor.getInt( "chain" ) );
		string luckyStr = string.Format( msgTable.getMessage( "RAIDBOSS_MSG_GIGANTIC_VALUECOLOR" ), accessor.getInt( "nextLuckyCount" ) );
		string	rankStr = string.Empty;
		int contributeRank = accessor.getInt( "contributeRank" );
		// A negative rank means unranked and is shown as "---".
		if( 0 > contributeRank ) {
			rankStr = "---";
		} else {
			rankStr = contributeRank.ToString();
		}
		long punishPoint = accessor.getLong( "punishPoint" );

		HashAccessor normAccessor = new HashAccessor( accessor.getHash( "giganticRaidBossPoint" ) );

		// The norm is measured against the punish point, not the contribution point.
		string normStr = createNextNormMessage( punishPoint, normAccessor.getString( "status" ) );
		string lackStr = punishPoint.ToString( "N0" );
		string pointStr = string.Format( msgTable.getMessage( "RAIDBOSS_MSG_GIGANTIC_POINTRANK" ), accessor.getLong( "contributePoint" ), rankStr );

		setUpInfo( phaseStr, chainStr, getEraseChainTime(), luckyStr, pointStr, lackStr, normStr );
		sysfontChainUserName_.FontColor = userNameColor_;
		string luckyPlayerName;
		sysfontChainUserName_.Text = luckyPlayerName = accessor.getString( "newestLuckyPlayer" );

		sysfontChainUserName_.transform.parent.FindChild( "shadow" ).active = ( 0 < luckyPlayerName.Length ) ? true : false;

		// Stopping by name first keeps repeated setUp calls from running two countdowns, which
		// would subtract two seconds per tick.
		if( 0 <= eraseTime_ ) {
			StopCoroutine( "countDownChainTime" );
			StartCoroutine( "countDownChainTime" );
		}
	}

	/// <summary>
	/// Walks trophy keys 1..Count and stops at the first threshold still above punishPoint. With
	/// thresholds 1000 and 3000 and punishPoint 1500, the first gives -500, the second 1500, and
	/// "1,500" is returned.
	/// </summary>
	private string createNextNormMessage( long punishPoint, string normStatus ) {
		GiganticRaidBossTrophyTableAccessor accessor = Singleton<GiganticRaidBossTrophyTableAccessor>.Instance;

		long needPoint = 0;
		string key = string.Empty;
		int max = accessor.Count;
		int i = 1;
		for( ; i <= max ; i++ ) {
			key = accessor.getKey( i );
			if( string.Empty == key ) {
				continue;
			}
			needPoint = accessor.getClearAmount( key ) - punishPoint;
			if( 0 < needPoint ) {
				break;
			}
		}

		// Either the norm is locked, or every threshold was passed, leaving needPoint negative and
		// i past max, so the completion message is used.
		if( ( "lock" == normStatus ) || ( ( 0 > needPoint ) && ( max <= i ) ) ) {
			return msgTable.getMessage( "RAIDBOSS_MSG_GIGANTIC_NORMCOMPLETE" );
		} else {
			return needPoint.ToString( "N0" );
		}
	}

	private void setUpInfo( params string[] values ) {
		for( int i = 0 ; i < infoObjs_.Length ; i++ ) {
			if( i < values.Length ) {
				infoObjs_[i].Text = values[i];
			} else {
				infoObjs_[i].Text = string.Empty;
			}
		}
	}

	private void setupChainStopText() {
		// Only changes the chain text once the timer has run out.
		if( 0 > eraseTime_ ) {
			chainObj_.Text = string.Format( msgTable.getMessage( "RAIDBOSS_MSG_GIGANTIC_VALUECOLOR" ), "--" );
		}
	}

	private string getEraseChainTime() {
		string eraseTimeText = msgTable.getMessage( "RAIDBOSS_MSG_GIGANTIC_CHAINERASETIME" );
		if( 0 > eraseTime_ ) {
			eraseTimeText = string.Format( eraseTimeText, "--", "  --" );
		} else {
			// Splits the seconds into minutes and seconds: 125 passes 2 and 5 to the format.
			eraseTimeText = string.Format( eraseTimeText, eraseTime_ / 60, eraseTime_ % 60 );
		}
		return eraseTimeText;
	}

	private long eraseTime_ = -1;

	/// <summary>
	/// Starting from 1, one tick shows 0 seconds, the next drops to -1 and shows "--", then the
	/// loop exits and the chain text is set to "--".
	/// </summary>
	private IEnumerator countDownChainTime() {
		while( 0 <= eraseTime_ ) {
			yield return new WaitForSeconds( 1.0f );
			eraseTime_--;
			timerObj_.Text = getEraseChainTime();
		}
		setupChainStopText();
	}
}
