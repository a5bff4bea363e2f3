/*
 * Runs the gigantic raid boss menu scene. Awake and Start instantiate and wire the UI groups;
 * Start then waits for a boss data cache and, on a first visit, for the entry request, before
 * setup asks the server for boss info and shares one hashtable among the info, status and log
 * panels. createBg loads the background, effect and name plate, then restarts a once-per-second
 * countdown that leaves for the politic scene at ten or fewer seconds left. Button handlers open
 * logs, rankings, reward pages and the difficulty window, and gotoBattle checks stamina and phase
 * before changing scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class giganticRaidBossScene : MonoBehaviour {

	/// <summary>
	/// Prefab instantiated under nameBG on every background load in createBg.
	/// </summary>
	private const string namePlatePrefabName_ = "giganticNamePlate";

	/// <summary>
	/// Countdown threshold in seconds: the loop in checkEndGiganticRaidBoss exits once the
	/// remaining time is at or below this, so with 10 left it changes scene.
	/// </summary>
	public const long endRestTime_g = 10;

	/// <summary>
	/// Reassigned in buildAwakeHierachy from the grpGigaCondition instance, so any inspector value
	/// is replaced.
	/// </summary>
	public SpriteText countryText_;
	public giganticRaidBossInfo infos_;
	public giganticRaidBossStatus bossStatus_;
	public giganticRaidBossLogs bossLogs_;
	/// <summary>
	/// Enabled and sized to the screen by openHtml, and disabled and zeroed by closeHtml when a
	/// page's callback fires.
	/// </summary>
	public BoxCollider maskObj_; 
	public AsyncLoadSprite bgObject_;
	public GameObject normButtons_;

	private SoundPlayer soundPlayer_ = null;
	private MessageTableAccessor msgTable_ = null;
	private MakeMiscComponent.SubPanel subpanel_ = null;

	/// <summary>
	/// True while the log panel is on screen; openLog flips it after each move.
	/// </summary>
	private bool bOpenLog_ = false;
	private readonly Vector3 visibleLogPos_ = new Vector3(0f, 0f, -5f);
	private readonly Vector3 visibleRankingPos_ = new Vector3(0f, 0f, -5f);
	private Transform trsLogButton_ = null;
	private Transform trsRankingRoot_ = null;

	/// <summary>
	/// Starts at -1 until setup reads punishPoint; htmlNormReward sends 0 for any value not above
	/// zero.
	/// </summary>
	private int nowPoint_ = -1;
	private int nowChainCount_ = 0;
	private int nowPhaseCount_ = 0;

	/// <summary>
	/// Absolute end time in the same seconds as ClockTimer.Sec, which getEndRestTime subtracts from
	/// it.
	/// </summary>
	private long endTime_ = 0;

	private Vector3 namePlatePosition_ = new Vector3 (0f, 269f, 18f);
	private GameObject namePlateObj_ = null;

	/// <summary>
	/// Name of the effect currently shown; createBg rebuilds the effect only when the table gives a
	/// different name.
	/// </summary>
	private string effectName_ = string.Empty;
	private GameObject backFireEffect_ = null;
	private giganticRaidBossDifficulty difficultyMenu = null;
	private GameObject menuObject = null;

	/// <summary>
	/// Waits for the data cache, registers entry on a first visit, then calls setup once.
	/// </summary>
	IEnumerator Start () {
		buildStartHierachy ();
		GiganticRaidBossDataCache cache = null;

		// An existing cache is reused only when it is no longer first-time; otherwise event
		// statuses are fetched and the cache is set up from them.
		if( Singleton<GiganticRaidBossDataCache>.Valid &&
		   !Singleton<GiganticRaidBossDataCache>.Instance.IsFirstTime ) {
			cache = Singleton<GiganticRaidBossDataCache>.Instance;
		}
		else {
			ServiceLocator<RpcQueue>.Instance.reliable (
				delegate( System.Object sender ) {
					WebApiClient webApiClient = (WebApiClient)sender;
					webApiClient.getEventStatuses(
						delegate( System.Object result ) {
							Hashtable res = (Hashtable)result;
							// When the response has no giganticRaidBoss entry, cache stays null
							// and the loop below keeps yielding.
							if( res.ContainsKey( "giganticRaidBoss" ) ) {
								Singleton<GiganticRaidBossDataCache>.Instance.setup(
									(Hashtable)res["giganticRaidBoss"],
									delegate() {
										cache = Singleton<GiganticRaidBossDataCache>.Instance;
									} );
							}
						} );
				} );
		}

		// Polls every frame until the setup callback assigns cache.
		while( cache == null ) {
			yield return null;
		}

		if( !cache.IsFirstTime ) {
			setup();
			yield break;
		}

		// On a first visit setup waits for the entry response, whatever it contains.
		bool isFinish = false;
		ServiceLocator<RpcQueue>.Instance.reliable (
			delegate( System.Object sender ) {
				WebApiClient webApiClient = (WebApiClient)sender;
				webApiClient.entryGiganticRaidBoss (
					delegate( System.Object res ) {
						isFinish = true;
					} );
			} );

		while( !isFinish ) {
			yield return null;
		}

		setup ();
	}

	/// <summary>
	/// Awake runs before Start, so the groups built here, and the infos_ and countryText_
	/// references, exist before setup uses them.
	/// </summary>
	void Awake() {
		buildAwakeHierachy();
	}

	void buildAwakeHierachy() {


		// NormRewardButtons is handed the norm button and the next-norm text built below.
		NormRewardButtons normRewardButtons = normButtons_.GetComponent<NormRewardButtons> ();
		Configs.LayoutType layoutType = ServiceLocator<Configs>.Instance.Layout;
		GameObject p;
		Transform t;
		UIButton uiButton;

		/* 右下部のボタン */
		p = GameObject.Instantiate (SceneResources.load<GameObject>("toGigaBattle")) as GameObject;
		// Battle button placed under bossStatus and routed to this component.
		p.transform.parent = transform.FindChild ("bossStatus");
		p.transform.localPosition = new Vector3 (0, 11, 0);
		p.GetComponent<UIButton> ().scriptWithMethodToInvoke = this;

		/* 右上 */
		p = GameObject.Instantiate (SceneResources.load<GameObject>("grpGigaTopRight")) as GameObject;
		t = p.transform;
		t.parent = transform;
		MakeMiscComponent.SetUIButtonMethodToInvokeRecursive ( t, this );
		
		
		/* 左下 */
		p = GameObject.Instantiate (SceneResources.load<GameObject>("grpGigaBottomLeft")) as GameObject;
		t = p.transform;
		t.parent = transform;

		// The norm reward button calls into NormRewardButtons rather than this scene, which also
		// keeps a reference to it.
		uiButton = t.FindChild("getNormReward").GetComponent<UIButton>();
		uiButton.scriptWithMethodToInvoke = normRewardButtons.GetComponent<MonoBehaviour> ();
		normRewardButtons.openNormWindowButton_ = uiButton.gameObject;

		uiButton = t.FindChild("rankingButton").GetComponent<UIButton>();
		uiButton.scriptWithMethodToInvoke = this;

		// The loaded prefab itself has its SpriteTexts switched to the 18 font before it is
		// instantiated, so the clone carries the change.
		p = SceneResources.load<GameObject> ("grpGigaRanking");

		MakeMiscComponent.SetRecursiveDelegate<SpriteText> (p.transform, (SpriteText child) => {
			MakeMiscComponent.changeSpriteTextTo18(child, true);
		}, true);

		// The ranking root stays off screen until openRanking moves it in.
		t = trsRankingRoot_ = ((GameObject)GameObject.Instantiate (p)).transform;
		t.parent = transform;
		t.localPosition = MakeMiscComponent.invisibleScreenPos_;
		MakeMiscComponent.SetUIButtonMethodToInvokeRecursive (t, this);

				/* 左上 */
		p = GameObject.Instantiate (SceneResources.load<GameObject>("grpGigaTopLeft")) as GameObject;
		t = p.transform;
		t.parent = transform;
		MakeMiscComponent.SetUIButtonMethodToInvokeRecursive( t, this );

		// Kept so openLog can place the log panel relative to this button.
		trsLogButton_ = t.FindChild ("logButton");
		t.localPosition = new Vector3 (0, 34, 0);

		p = GameObject.Instantiate (SceneResources.load<GameObject>("grpGigaCondition")) as GameObject;
		t = p.transform;
		t.parent = transform;
		infos_ = p.GetComponent<giganticRaidBossInfo>();
		countryText_ = t.FindChild ("countryName").GetComponent<SpriteText> ();
		normRewardButtons.nextNormPoint_ = t.FindChild("nextNormPoint/normValue").GetComponent<SpriteText>();
		t.localPosition = Vector3.zero;


	}


	/// <summary>
	/// Creates the back and launcher buttons at the bottom right, moves the launcher left by the
	/// back button's width so they sit side by side (a width of 100 moves it 100 units), anchors
	/// bossStatus to bottom centre and hides the logs.
	/// </summary>
	void buildStartHierachy() {

		GameObject p;
		Transform t;

		Configs.LayoutType layoutType = ServiceLocator<Configs>.Instance.Layout;

		p = GlobalButton.CreateBackButton (transform, this, "toPolitic");
		GlobalButton.LayoutRightBottom (p, Camera.mainCamera);
		UIButton uiButtonCache = GlobalButton.GetButton( p );
		uiButtonCache.scriptWithMethodToInvoke = this;

		p = GlobalButton.CreatePoliticButton(transform, this, "OnLauncher" );
		GlobalButton.LayoutRightBottom( p, Camera.mainCamera );
		t = GlobalButton.GetButton( p ).transform;
		t.GetComponent<UIButton>().scriptWithMethodToInvoke = this;
		Vector3 oldPos = t.localPosition;
		t.localPosition = new Vector3 (oldPos.x - uiButtonCache.width, oldPos.y, oldPos.z);


		/* 中央の敵ステータス */
		t = transform.FindChild( "bossStatus" );
		// Placement computes the anchored position first; only y is then overwritten with 32.
		EZScreenPlacement ezScreenPlacement = 
			MakeMiscComponent.makeEZScreenPlacement( t, t.name + "_Placement" ).GetComponent<EZScreenPlacement>();
		ezScreenPlacement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.CENTER;
		ezScreenPlacement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.BOTTOM;
		ezScreenPlacement.SetCamera( Camera.mainCamera );
		ezScreenPlacement.PositionOnScreen();
		float y;
		switch (layoutType) {
		case Configs.LayoutType.Low:
			y = 32f;
			break;
		default:
			y = 32f;
			break;
		}
		t.localPosition = new Vector3 (t.localPosition.x, y, t.localPosition.z);



		/* bossのログの予定地 */
		bossLogs_.transform.localPosition = MakeMiscComponent.invisibleScreenPos_;

		if (StatusView.Instance != null) {
			StatusView.Instance.setTimerView (false);
		}

	}


	/// <summary>
	/// Hides the mypage and timer views, then fetches boss info and feeds every panel and cached
	/// value from the one response.
	/// </summary>
	void setup() {

		GlobalCamera globalCamera = ServiceLocator<GloabalObjectRead>.Instance.StatusObject;
		if (globalCamera != null) {
			StatusView statusView = globalCamera.GetComponent<StatusView>();
			statusView.enableGotoMypage (false);
			statusView.setTimerView (false);
		}

		soundPlayer_ = ServiceLocator<SoundPlayer>.Instance;
		msgTable_ = Singleton<MessageTableAccessor>.Instance;


		ServiceLocator<RpcQueue>.Instance.reliable (
			delegate( System.Object sender ) {
				WebApiClient webApiClient = (WebApiClient)sender;
				webApiClient.getGiganticRaidBossInfo(
					delegate( System.Object result ) {
						if( result == null ) return;
						Hashtable res = (Hashtable)result;
						// attackList is taken out before the rest goes to the info and status
						// panels; only the logs receive it.
						Hashtable attackList = (Hashtable)res["attackList"];
						res.Remove( "attackList" );
							
						infos_.setUp( res );
						bossStatus_.setBossStatus( res );
						bossLogs_.setup( attackList );
						countryText_.Text = Singleton<CountrySettingAccessor>.Instance.getDoubleCountryNameMessage(
							Singleton<UserStatus>.Instance.Entry.country_ );
						// Numeric fields arrive as double and are cast to int or long.
						nowPoint_ = (int)((double) res["punishPoint"]);
						nowChainCount_ = (int)((double) res["chain"]);
						nowPhaseCount_ = (int)((double) res["phase"]);
						endTime_ = (long)((double) res["endTime"]);
						createBg( res["monsterId"].ToString() );

						// The norm reward status is nested inside the giganticRaidBossPoint hash.
						HashAccessor hashAccessor = new HashAccessor( res );
						HashAccessor needPointAccessor = new HashAccessor( hashAccessor.getHash("giganticRaidBossPoint") );
						string normRewardStatus = needPointAccessor.getString("status");

						normButtons_.GetComponent<NormRewardButtons>().setup( "giganticRaidBoss", nowPoint_, normRewardStatus );

						soundPlayer_.bgmPlayStream ("music_operation", 0.5f);
					} );
			} );

	}

	/// <summary>
	/// Loads the boss's menu background and effect and rebuilds the name plate; everything after
	/// the load also restarts the countdown.
	/// </summary>
	void createBg( string monsterId ) {

		string bg = Singleton<GiganticRaidBossTableAccessor>.Instance.getMenuBg ( monsterId );
		// The bundle path uses the name up to its last underscore, so a name like bg_boss_01 loads
		// from bg_boss.
		string bgAssetpath = AssetPathConverter.convertUnity3dUrl ( bg.Substring( 0, bg.LastIndexOf('_') ) );
		string effName = Singleton<GiganticRaidBossTableAccessor>.Instance.getMenuEffect (monsterId);

		bgObject_.load (
			bgAssetpath,
			bg,
			delegate() {
				
				// The old effect is destroyed when the name changes even if the new prefab is not
				// found.
				if( effName != effectName_ ) {
					effectName_ = effName;
					GameObject effectPrefab = SceneResources.load<GameObject>( effName );
					Destroy( backFireEffect_ );
					
					if( null != effectPrefab ) {
						// Placed 390 units above the screen bottom; with a ScreenHeight of 720
						// that is y = -360 + 390 = 30.
						backFireEffect_ = GameObject.Instantiate( 
							effectPrefab,
							new Vector3( 0, ( -ServiceLocator<Configs>.Instance.ScreenHeight / 2 ) + 240 + 150, 10 ),
							Quaternion.identity) as GameObject;
					}
				}
				
				if( null != namePlateObj_ ) {
					Destroy( namePlateObj_ );
				}
				
				SimpleSprite simpleSprite = bgObject_.GetComponent<SimpleSprite>();
				Vector2 bgSize = new Vector2( 1280.0f, 720.0f );
				float targetSx = ServiceLocator<Configs>.Instance.ScreenWidth / bgSize.x;
				float targetSy = ServiceLocator<Configs>.Instance.ScreenHeight / bgSize.y;
				
				// Uses the larger ratio so the 1280x720 image covers the screen, never below 1.
				// For 2048x1536 the ratios are 1.6 and 2.133, giving 2.133; for 1136x640 both are
				// under 1, so the size stays 1280x720.
				targetSx = targetSx < targetSy ? targetSy : targetSx;

				if( targetSx < 1.0f ) {
					targetSx = 1.0f;
				}

				simpleSprite.Setup( bgSize.x * targetSx, bgSize.y * targetSx, new Vector2( 0, bgSize.y ), bgSize );
				
				bgObject_.transform.localPosition = new Vector3( 0, 0, 20 );
				
				Transform trsMaskName = transform.FindChild( "nameBG" );
				int y;
				switch( ServiceLocator<Configs>.Instance.Layout ) {
				case Configs.LayoutType.Low:
					y = 200;
					break;
				default:
					y = 256;
					break;
				}
				// nameBG sits 62 right and the plate is put 62 left inside it, so the two offsets
				// cancel on x.
				trsMaskName.localPosition = new Vector3( 62, -( ServiceLocator<Configs>.Instance.ScreenHeight / 2 ) + y, 19 );
				
				namePlateObj_ =  GameObject.Instantiate( SceneResources.load<GameObject>( namePlatePrefabName_ ) ) as GameObject;
				namePlateObj_.transform.parent = trsMaskName;
				namePlateObj_.transform.localPosition = new Vector3( -62, 0, -1 );
				// The plate shares the background's material.
				namePlateObj_.renderer.material = bgObject_.renderer.material;

				ServiceLocator<Fader>.Instance.play(0f, 0.5f);

				// Stopping first keeps one countdown running when createBg is called again by
				// resetInformation; timeScale is reset to 1 so WaitForSeconds advances at normal
				// speed.
				StopCoroutine( "checkEndGiganticRaidBoss");
				Time.timeScale = 1.0f;
				StartCoroutine( "checkEndGiganticRaidBoss" );
			} );
	}


	/// <summary>
	/// Seconds until endTime_, clamped at 0 once the time has passed.
	/// </summary>
	private long getEndRestTime( ) {
		long restTime = endTime_ - ServiceLocator<ClockTimer>.Instance.Sec;
		return restTime < 0 ? 0 : restTime;
	}


	/// <summary>
	/// Shows the remaining time once a second, then leaves for the politic scene.
	/// </summary>
	IEnumerator checkEndGiganticRaidBoss ( )  {

		long endRestTime = getEndRestTime();

		while( endRestTime_g < endRestTime ) {
			bossStatus_.setRestTime( endRestTime);
			yield return new WaitForSeconds( 1.0f );
			endRestTime = getEndRestTime ();
		}
		
		changeScene("politic");
	}

	/// <summary>
	/// Same handling as setup's response, but nowPoint_, the norm buttons and the BGM are left
	/// unchanged.
	/// </summary>
	private void resetInformation( Hashtable res ) {
		Hashtable attackList = (Hashtable)res["attackList"];
		res.Remove( "attackList" );
		
		infos_.setUp( res );
		bossStatus_.setBossStatus( res );
		bossLogs_.setup( attackList );
		endTime_ = (long)((double) res["endTime"]);
		nowChainCount_ = (int)((double) res["chain"]);
		nowPhaseCount_ = (int)((double) res["phase"]);
		createBg( res["monsterId"].ToString() );
	}


	/// <summary>
	/// When create returns null no window opens and no coroutine starts.
	/// </summary>
	public void gotoDifficultyWindow() {
		difficultyMenu = null;
		menuObject = null;
		menuObject = giganticRaidBossDifficulty.create( );
		if( null == menuObject ) {
			return;
		}
		menuObject.transform.parent = this.gameObject.transform;
		difficultyMenu = menuObject.GetComponent<giganticRaidBossDifficulty>();
		StartCoroutine( "checkEndDifficultyWindows" );
	}

	/// <summary>
	/// Polls each frame; a Difficulty equal to MenuMode.Close means the window was closed without a
	/// choice, and the menu is destroyed either way.
	/// </summary>
	public IEnumerator checkEndDifficultyWindows ( ) {
		while( !difficultyMenu.isFinish() ) {
			yield return 0;
		}
		int difficulty = ServiceLocator<WebApiClient>.Instance.Difficulty;
		int close = (int)giganticRaidBossDifficulty.MenuMode.Close;
		if( difficulty != close ) {
			gotoBattle ();
		}
		Destroy(menuObject);
	}


	/// <summary>
	/// The stamina cost is looked up by the chosen difficulty in battlePointDifficulty, which
	/// giganticRaidBossStatus.setBossStatus fills; too few action points opens the potion prompt
	/// instead.
	/// </summary>
	public void gotoBattle() {

		UserStatus userStatus = Singleton<UserStatus>.Instance;
		int difficulty = ServiceLocator<WebApiClient>.Instance.Difficulty;
		int battleStaminas = Singleton<BattleGiganticRaidBossCache>.Instance.battlePointDifficulty[difficulty];
		Singleton<BattleGiganticRaidBossCache>.Instance.battlePoint = battleStaminas;

		int loginUserPointValue =  userStatus.getActionPointValue( UserStatus.battleActionPointkeyName_g );

		if( loginUserPointValue < battleStaminas ) {
			appearPotionWindow();
			return;
		}

		// If the server's phase differs from the cached requestPhase, the screen is refreshed and
		// a message shown instead of entering battle.
		int prevPhase = Singleton<BattleGiganticRaidBossCache>.Instance.requestPhase;
		ServiceLocator<RpcQueue>.Instance.reliable( delegate( System.Object sender ) {
			WebApiClient webApiClient = (WebApiClient) sender;
			webApiClient.getGiganticRaidBossInfo (
				delegate( System.Object result ) {
					if( result == null ) return;
					Hashtable res = (Hashtable) result;

					if( (int)((double) res["phase"]) != prevPhase ) {
						resetInformation( res );
						ServiceLocator<WindowController>.Instance.createInstantWindowDirect( msgTable_.getMessage("RAIDBOSS_MSG_GIGANTIC_VANISH"), null);
						return;
					}

					soundPlayer_.bgmStopWWW (1.0f);
					soundPlayer_.sePlay ("se005");
					Singleton<BattleCategory>.Instance.category = BattleCategory.Category.Gigantic;
					ServiceLocator<StreamingSceneChanger>.Instance.process ("vsBattle", 0.5f);
				} );
		} );
	}

	private delegate void CloseCallback();

	/// <summary>
	/// Opens an inventory limited to four items; the delegate given to setup forwards to callback.
	/// </summary>
	private void openInventry( CloseCallback callback ) {
		
		SimpleInventory script = (new GameObject()).AddComponent<SimpleInventory>();
		
		List<string> itemSet = new List<string>() { "item07_0010003", "item07_0010004", "item07_0010007", "item07_0010008" };
		
		script.setup( msgTable_.getMessage("SYSTEM_MSG_SIMPLEINVENTORY_BATTLE_TITLE"), itemSet,
		             delegate() {
			callback(); 
		});
		
	}
	
	/// <summary>
	/// Choosing OK in the lack-of-points message opens the inventory.
	/// </summary>
	private void appearPotionWindow() {
		/* メッセージにボタン追加 ポーション一覧に飛ぶ*/
		ServiceLocator<WindowController>.Instance.createMessageWindowAS( 
		                             msgTable_.getMessage("SYSTEM_MSG_ERROR_LACK_OF_BP"),
		                             true, false, false, 
		                             delegate( WindowController.WindowResult result ) {
			if( result.id == WindowController.WindowResultId.ok ) {
				openInventry( 
				             delegate() {
					Debug.Log("close");
				});
			}
		});
	}

	/// <summary>
	/// Stops the BGM and closes both HTML pages before changing scene.
	/// </summary>
	private void changeScene (string nextScene ) {
		soundPlayer_.bgmStopWWW (0.5f);
		HTMLRanking.close ();
		HTMLReward.close ();

		ServiceLocator<StreamingSceneChanger>.Instance.process (nextScene, 0.5f);
	}

	public void toDeckMake () {
		soundPlayer_.sePlay ("se005");
		ServiceLocator<LauncherManager>.Instance.SetShortCut ( LauncherManager.ShortCut.deck );
		changeScene ("deck");
	}

	public void toPolitic (){
		soundPlayer_.sePlay ("se005");
		changeScene("politic");
	}
	
	public void toOnikuji (){
		soundPlayer_.sePlay ("se005");
		ServiceLocator<LauncherManager>.Instance.SetShortCut ( LauncherManager.ShortCut.onikuji );
		changeScene("onikuji");
	}
	
	// ランチャ呼出
	private void OnLauncherSimple()
	{
		ServiceLocator<WindowController>.Instance.create("Launcher", string.Empty, null, true, false, false, null);
	}

	// ランチャ呼出
	private void OnLauncher()
	{
		soundPlayer_.sePlay ("se005");

		System.Collections.Hashtable parameter = new System.Collections.Hashtable();
		
		parameter.Add( "Script", this.name );
		parameter.Add( "Message", "TerminateScene" );
		
		ServiceLocator<WindowController>.Instance.create("Launcher", string.Empty, parameter, true, false, false, null);
	}
	// ランチャから呼ばれるコールバック
	public void TerminateScene () {
	}

	private void openHtml () {
		soundPlayer_.sePlay ("se005");
		maskObj_.enabled = true;
		maskObj_.size = new Vector3( Screen.width, Screen.height, 1 );
	}

	private void closeHtml () {
		maskObj_.enabled = false;
		maskObj_.size = Vector3.zero;
	}

	public void htmlContributionReward () {
		openHtml ();
		HTMLReward.callHTML ( RankingRewardTableAccessor.Category.GiganticRaidBoss_personal,
		                     delegate ( bool isError ) {
			closeHtml ();
		});
	}

	public void htmlContributionRank () {
		openHtml ();
		HTMLRanking.callHTML_GiganticContribute (
			delegate( bool isError ) {
				closeHtml ();
			});
	}

	public void htmlPowerReward ()
	{
		openHtml ();
		HTMLReward.callHTML (RankingRewardTableAccessor.Category.MaxDamageInGiganticRaidBoss_personal,
		                     delegate ( bool isError ) {
			closeHtml ();
		});
	}
	
	public void htmlPowerRank ()
	{
		openHtml ();
		HTMLRanking.callHTML_GiganticMaxDamage (
			delegate( bool isError ) {
				closeHtml ();
			});
	}
	/// <summary>
	/// Negative chain counts are sent as 0.
	/// </summary>
	public void htmlChainReward () {
		openHtml ();
		int chain = 0 < nowChainCount_ ? nowChainCount_ : 0;
		
		HTMLReward.callHTML_GiganticRaidBoss_Kiriban ( chain, delegate( bool error ) {
			closeHtml ();
		});

	}
	public void htmlNormReward () {
		openHtml ();

		HTMLReward.callHTML_GiganticRaidBoss_Point (nowPoint_ > 0 ? nowPoint_ : 0,
		                                            delegate( bool isError ) {
			closeHtml ();
		});
	}
	public void htmlKillCountReward() {
		openHtml ();
		// The phase count is what is sent as the kill count, with negatives as 0.
		int killCount = 0 < nowPhaseCount_ ? nowPhaseCount_ : 0;

		HTMLReward.callHTML_GiganticRaidBoss_Participation ( killCount, delegate( bool isError ) {
			closeHtml ();
		} );
	}

	/// <summary>
	/// Toggles the log panel: closing moves it off screen; opening places it 20 units right of and
	/// 12 below the log button's lower-left corner, 3 units nearer in z.
	/// </summary>
	public void openLog () {

		if (bOpenLog_) {
			soundPlayer_.sePlay ("se078");
			bossLogs_.transform.localPosition = MakeMiscComponent.invisibleScreenPos_;
		} else {
			soundPlayer_.sePlay ("se005");
			Configs.LayoutType layoutType = ServiceLocator<Configs>.Instance.Layout;
			UIButton uiButton = trsLogButton_.GetComponent<UIButton>();
			Vector3 pos;
			switch (layoutType) {
			default:
				pos = new Vector3 (
					trsLogButton_.position.x - uiButton.width / 2f + 20,
					trsLogButton_.position.y - uiButton.height / 2f - 12,
					trsLogButton_.position.z - 3);
				break;
			}
			bossLogs_.transform.position = pos;
		}

		bOpenLog_ = !bOpenLog_;
	}

	/// <summary>
	/// Ignored while a subpanel exists, so repeated taps open only one ranking panel; the SubPanel
	/// is told to call closeRanking.
	/// </summary>
	public void openRanking () {
		if (subpanel_ == null) {
			soundPlayer_.sePlay ("se005");
			trsRankingRoot_.localPosition = visibleRankingPos_;
			subpanel_ = new MakeMiscComponent.SubPanel (this.trsRankingRoot_.gameObject, this, "closeRanking", null);
		}
	}

	/// <summary>
	/// Releases the subpanel and clears it so openRanking can open again.
	/// </summary>
	public void closeRanking () {
		soundPlayer_.sePlay ("se078");
		subpanel_.release ();
		subpanel_ = null;

		trsRankingRoot_.transform.localPosition = MakeMiscComponent.invisibleScreenPos_;
	}

	/// <summary>
	/// Debug buttons drawn only when both the config debug mode and the global debug menu are on;
	/// each forces progress, then refreshes the screen.
	/// </summary>
	void OnGUI() {

		if (!ServiceLocator<Configs>.Instance.IsDebugMode) {
			return;
		}
		
		if (!GlobalDebugMenu.IsEnableDebug) {
			return;
		}

		GUILayout.BeginArea (new Rect (180, 300, 150, 200));
		if (GUILayout.Button ("Phase progress")) {
			ServiceLocator<RpcQueue>.Instance.reliable (
				delegate( System.Object sender ) {
					WebApiClient webApiClient = (WebApiClient)sender;
					webApiClient.debug_ForceProgressGiganticPhase (
						delegate( System.Object result ) {
							if( result == null ) return;
							requestInformationAPI ();
						} );
				} );
		}
		if (GUILayout.Button ("Chain progress")) {
			print ("click Button 02");
			ServiceLocator<RpcQueue>.Instance.reliable (
				delegate( System.Object sender ) {
					WebApiClient webApiClient = (WebApiClient)sender;
					webApiClient.debug_ForceProgressGiganticChain (
						delegate( System.Object result ) {
							if( result == null ) return;
							requestInformationAPI();
					} );
				} );
		}
		GUILayout.EndArea ();
	}

	/// <summary>
	/// Fetches boss info again and applies it through resetInformation.
	/// </summary>
	private void requestInformationAPI ( ) {
		ServiceLocator<RpcQueue>.Instance.reliable (
			delegate( System.Object sender ) {
				WebApiClient webApiClient = (WebApiClient)sender;
				webApiClient.getGiganticRaidBossInfo(
					delegate( System.Object result ) {
						if( result == null ) return;
						Hashtable res = (Hashtable)result;
						resetInformation( res );
					} );
			} );
	}
}
