/*
 * Shows the strategy report for one map cell: the place and turn, the common effect, each side's
 * strength, labels for the ranking and reward buttons, which side holds the cell, and a west and
 * an east console listing the top rankers. setup runs SetupSp first; SetupSp adds the back button,
 * picks line counts and margins for the layout, and disables the buttons. setup then queues a
 * reliable RPC, and its callback passes the report to setupParams and sets isSetup_. Start reads
 * maxConsoleLines, which stays 0 until SetupSp sets it, to build the console lines that
 * setupParams later fills. After setup, Update closes the window once the war's remaining time
 * runs out, unless an HTML view is open. The button handlers each open an HTML view or change
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class StrategyResultWindow2 : WindowBase
{
	/// <summary>
	/// Button grid sizes: each button is 220 wide, and SetupSp copies the Low or Mid margins into
	/// buttonMergineW_ and buttonMergineH_.
	/// </summary>
	private const int	ButtonWidth_g		= 220;
	private const int	ButtonMergineWLow_g	= 50;
	private const int	ButtonMergineWMid_g	= 70;
	private const int	ButtonMergineHLow_g	= 110;
	private const int	ButtonMergineHMid_g	= 130;
	/// <summary>
	/// CreateButtons places the buttons three to a row.
	/// </summary>
	private const int	Column_g			= 3;

	/// <summary>
	/// Console lines per pane for each layout; the chosen value sets how many "t{n}" children Start
	/// looks for and how many ranker rows fit.
	/// </summary>
	private const int MaxConsoleLinesLow_g	= 4;
	private const int MaxConsoleLinesMid_g	= 6;
	/// <summary>
	/// Size of the system-font rectangle for each console line; fieldHeight_g also caps
	/// createReportList's read of mainlyCells at 20 entries.
	/// </summary>
	private const int fieldWidth_g			= 425;
	private const int fieldHeight_g			= 20;

	/// <summary>
	/// Set in SetupSp from the layout type and used for spacing in CreateButtons.
	/// </summary>
	private int buttonMergineW_;
	private int buttonMergineH_;


	public GameObject buttonsRoot_;
	public GameObject rankButtonRoot_;
	public GameObject rewardButtonRoot_;

	/** 現在の状況 */
	private string personalPosition = "x1y1";
	/// <summary>
	/// These defaults stay until setupParams replaces them; position and battleFieldCatalogId are
	/// passed to the field log view.
	/// </summary>
	private string position = "x1y1";
	private string fieldName = "Default Field Name";
	private string battleFieldCatalogId = "battlefield_0000101";
	/// <summary>
	/// matchId and team are passed to the ranking and reward HTML views.
	/// </summary>
	private string matchId = "match_01";
	private string occupied = "none";
	private string team = "a";
	private int turnNum = 0;
	private int maxTurnNum = 0;
	public SpriteText 	curField = null;
	public SpriteText 	curCommonEffect = null;
	public SpriteText 	curStatus = null;

	/** ランキング */
	public SpriteText	rnkAtkW;
	public SpriteText	rnkAtkE;
	public SpriteText	rnkAtkA;
	public SpriteText	rnkSupW;
	public SpriteText	rnkSupE;
	public SpriteText	rnkSupA;
	
	/** 報酬 */
	public SpriteText	rewardAttack;
	public SpriteText	rewardSupply;
	
	/** 占有地の地名 */
	public GameObject	occupyE = null;
	public GameObject	occupyW = null;

	/** コンソール */

	public GameObject textConsoleL	= null;
	public GameObject textConsoleR	= null;
	private UIButton backBtn;
	/// <summary>
	/// Start fills each list with the "t{n}" SpriteTexts it finds; entry 0 of each pane shows the
	/// pane title.
	/// </summary>
	private List<SpriteText>[] consoleTexts = new List<SpriteText>[] {
		new List<SpriteText> ()	// west
	  , new List<SpriteText> () // east
	};
	/// <summary>
	/// Set only in the report callback; Update checks for the end of the war only while this is
	/// true.
	/// </summary>
	private bool isSetup_ = false;

	/// <summary>
	/// True while an HTML view opened here is showing, so Update does not close the window behind
	/// it.
	/// </summary>
	private bool isHtmlOpen_ = false;

	private int maxConsoleLines = 0; // 実際は上記定数のいずれかがセットされる
	private GUISysfontReplacer[] nameTexts_;

	/// <summary>
	/// Parsed summary of one cell from the report's mainlyCells table; index 0 of each list holds
	/// side "a" and index 1 side "b".
	/// </summary>
	protected class Report {
		public string pos = string.Empty;
		public List<int> playerCounts = new List<int> ();
		public List<int> forceSizes = new List<int> ();
		public string ranker = string.Empty;
		/// <summary>
		/// Starts very high so the first smaller force size replaces it.
		/// </summary>
		public int minForceSize = 1999999999;
		public string occupied = "none";
		public string occupiedMsg = string.Empty;

		public Report ()
		{
		}

		/// <summary>
		/// Reads position, player counts and force sizes for "a" then "b", keeps the smaller force
		/// (a=120, b=80 gives minForceSize 80), and picks the occupation message.
		/// </summary>
		public void setup (Hashtable hash)
		{
			pos = HashAccessFuncs.getStr (hash, "position");

			Hashtable hash_playerCounts = HashAccessFuncs.getHash (hash, "playerCounts");
			playerCounts.Add (HashAccessFuncs.getInt (hash_playerCounts, "a"));
			playerCounts.Add (HashAccessFuncs.getInt (hash_playerCounts, "b"));

			Hashtable hash_forceSizes = HashAccessFuncs.getHash (hash, "forceSizes");
			forceSizes.Add (HashAccessFuncs.getInt (hash_forceSizes, "a"));
			forceSizes.Add (HashAccessFuncs.getInt (hash_forceSizes, "b"));

			for (int i = 0; i < forceSizes.Count; ++i) {
				if (forceSizes [i] < minForceSize)
					minForceSize = forceSizes [i];
			}

			// "a" maps to the east region message and "b" to the west; any other value, "none"
			// included, gives the natural region message.
			Dictionary<string, string> onPos = new Dictionary<string, string> () { 
				{ "a", "STRATEGYLOG_MSG_EASTREGION" }, 
				{ "b", "STRATEGYLOG_MSG_WESTREGION" } };
			occupied = HashAccessFuncs.getStr (hash, "occupied");
			if (!onPos.ContainsKey (occupied)) {
				occupiedMsg = Singleton<MessageTableAccessor>.Instance.getMessage ("STRATEGYLOG_MSG_NATURALREGION");
			} else {
				occupiedMsg = Singleton<MessageTableAccessor>.Instance.getMessage (onPos [occupied]);
			}
		}
	}


	/// <summary>
	/// Turns off the user status collision and disables the back button so a second press cannot
	/// start another close, then runs the coroutine named close.
	/// </summary>
	private void onPushBackButton()
	{
		Strategy.EnableUserStatusColl(false);
		if (backBtn != null) backBtn.controlIsEnabled = false;
		StartCoroutine("close", 0);
	}


	// 1フレーム直後に起動
	void Start()
	{
		// Ties the matching-list and battle-rank layouts to the window camera.
		Camera winCamera = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera;
		EZScreenPlacement matchingListPlacement = transform.FindChild("matchingListBtnLayout").GetComponent<EZScreenPlacement> ();
		matchingListPlacement.SetCamera(winCamera);
		EZScreenPlacement battleRankPlacement = transform.FindChild("battleRankLayout").GetComponent<EZScreenPlacement> ();
		battleRankPlacement.SetCamera(winCamera);

		// コンソールのセットアップ
		{
			GameObject[] consoles = new GameObject[] {
				textConsoleL
			  , textConsoleR
			};

			// Sized for both panes, so maxConsoleLines must already be set by SetupSp; if it is
			// still 0, no lines are built.
			nameTexts_ = new GUISysfontReplacer[maxConsoleLines * 2];
			Color[] sysColor = {
				new Color( 1.0f, 0.5f, 0.5f, 1.0f )
			  , new Color( 0.5f, 0.5f, 1.0f, 1.0f )
			};

			for (int i = 0; i < 2; ++i) {
				for( int j = 0; j < maxConsoleLines; ++j ) {
					// Gameobject ("t" + j)を探して SpriteText を取得
					string tname = string.Format("t{0}", j);
					Transform tf = consoles[i].transform.FindChild(tname);
					// A missing child is skipped, but later lines still use index j, so the flat
					// index of a line stays the same whether or not earlier lines exist.
					if (tf == null) continue;
					GameObject lineObject = tf.gameObject;
					SpriteText txt = lineObject.GetComponent<SpriteText>();
					txt.Text = string.Empty;
					consoleTexts[i].Add(txt);

					// 名前用のテキスト(システムフォント)
					nameTexts_[i*maxConsoleLines + j] = new GUISysfontReplacer(lineObject, false);
					// Each line gets a 425x20, size 18, left-aligned system-font text in its
					// pane's colour (index 0 red, index 1 blue); it starts empty and is moved to z
					// -1.
					nameTexts_[i*maxConsoleLines + j].startSysfont( new Rect(0, 0, fieldWidth_g, fieldHeight_g)
																	, -1
																	, 18
																	, sysColor[i]
																	, SysFontText.PivotAlignment.Left
																	, true);
					nameTexts_[i*maxConsoleLines + j].updateSysfont(string.Empty);
					nameTexts_[i*maxConsoleLines + j].fontObject().transform.localPosition = new Vector3(0, 0, -1.0f);

				}
			}
		}
	}

	/// <summary>
	/// Fills every label and both consoles from the window hash and the fetched report; turn and
	/// player data come from the report's currentCellLog.
	/// </summary>
	private void setupParams (Hashtable hash, Hashtable reportHash)
	{
		#region Report Info
		Hashtable currentCellLog = HashAccessFuncs.getHash (reportHash, "currentCellLog");

		position = HashAccessFuncs.getStr (hash, "position", position);
		battleFieldCatalogId = HashAccessFuncs.getStr (hash, "fieldCatalogId", battleFieldCatalogId);
		matchId = HashAccessFuncs.getStr (hash, "matchId");
		team = HashAccessFuncs.getStr (hash, "team", "a");
		fieldName = convToTerrainName (position);
		// These lookups read a nested key; when it is missing they keep the current field value or
		// 0.
		turnNum = HashAccessFuncs.getInt (currentCellLog, "turn", "current", turnNum);
		maxTurnNum = HashAccessFuncs.getInt (currentCellLog, "turn", "max", maxTurnNum);
		occupied = HashAccessFuncs.getStr (currentCellLog, "occupied", "none");
		int playerCountA = HashAccessFuncs.getInt (currentCellLog, "playerCounts", "a", 0);
		int playerCountB = HashAccessFuncs.getInt (currentCellLog, "playerCounts", "b", 0);
		int forceSizeA = HashAccessFuncs.getInt (currentCellLog, "forceSizes", "a", 0);
		int forceSizeB = HashAccessFuncs.getInt (currentCellLog, "forceSizes", "b", 0);
		int injuredA = HashAccessFuncs.getInt (currentCellLog, "injureds", "a", 0);
		int injuredB = HashAccessFuncs.getInt (currentCellLog, "injureds", "b", 0);
		int contributionA = HashAccessFuncs.getInt (currentCellLog, "contributions", "a", 0);
		int contributionB = HashAccessFuncs.getInt (currentCellLog, "contributions", "b", 0);
		string commonEffectId = HashAccessFuncs.getStr (hash, "commonEffectId");

		// An empty catalog id falls back to the same default the field starts with.
		if (battleFieldCatalogId == string.Empty)
			battleFieldCatalogId = "battlefield_0000101";
		#endregion

		#region UIラベル
		MessageTableAccessor msoMessage = Singleton<MessageTableAccessor>.Instance;

		// 場所
		string posMsg = msoMessage.getMessage("STRATEGYLOG_MSG_CURPOSITION");
		// If the message is empty the label is cleared, so format is never called on an empty
		// template.
		if (posMsg == string.Empty)
			curField.Text = string.Empty;
		else 
			curField.Text = string.Format (posMsg, fieldName, turnNum, maxTurnNum);

		// 戦域効果
		curCommonEffect.Text = "RGBA(1.0, 0.5, 0.0, 1.0)" + Singleton<CommonEffectTableAccessor>.Instance.getName (commonEffectId);

		// ステータス
		string sttMsg = msoMessage.getMessage("STRATEGYLOG_MSG_CURSTATE");
		if (sttMsg == string.Empty)
			curStatus.Text = string.Empty;
		else 
			curStatus.Text = string.Format (sttMsg
			                  , playerCountB, forceSizeB, contributionB
			                  , playerCountA, forceSizeA, contributionA);

		// ランキング
		rnkAtkW.Text = msoMessage.getMessage("STRATEGY_MSG_LOG_RNK_ATK_W");
		rnkAtkE.Text = msoMessage.getMessage("STRATEGY_MSG_LOG_RNK_ATK_E");
		rnkAtkA.Text = msoMessage.getMessage("STRATEGY_MSG_LOG_RNK_ATK_ALL");
		rnkSupW.Text = msoMessage.getMessage("STRATEGY_MSG_LOG_RNK_SUP_W");
		rnkSupE.Text = msoMessage.getMessage("STRATEGY_MSG_LOG_RNK_SUP_E");
		rnkSupA.Text = msoMessage.getMessage("STRATEGY_MSG_LOG_RNK_SUP_ALL");

		// 報酬
		rewardAttack.Text = msoMessage.getMessage("STRATEGYLOG_MSG_RANKERS_ATTACK");
		rewardSupply.Text = msoMessage.getMessage("STRATEGYLOG_MSG_RANKERS_SUPPLY");

		// 占有地
		occupyE.SetActiveRecursively(false);
		occupyW.SetActiveRecursively(false);
		if (occupied == "a") occupyE.SetActiveRecursively(true);
		else if (occupied == "b") occupyW.SetActiveRecursively(true);
		#endregion

		#region Console
		// The pane size bounds the list, so the title goes to the pane's first SpriteText and the
		// rankers go to name texts 1 and up; this expects Start to have filled consoleTexts.
		for (int id = 0; id < 2; ++id) {
			List<string> report = createReportList (reportHash, id, consoleTexts [id].Count);
			for (int i = 0; i < report.Count; i++) {
				if (i == 0) {
					SpriteText console = consoleTexts [id] [i];
					console.Text = report [i];
				} else {
					nameTexts_[id*maxConsoleLines + i].updateSysfont( report[i] );
				}
			}
		}
		#endregion

		// The openHTML key opens the behaviour log or the battle log right away; any other
		// non-empty value just enables the buttons, and without the key the buttons keep the
		// disabled state SetupSp gave them.
		if( HashAccessFuncs.getStr( hash, "openHTML" ) != string.Empty ) {
			string htmlOpenID = HashAccessFuncs.getStr( hash, "openHTML" );
			if( htmlOpenID == "playerBehaviour" ) onShowBattleLog();
			else if( htmlOpenID == "playerBattle" ) onShowPlayerBattleLog();
			else {
				EnableButtonAll( true );
			}
		}

	}

	/// <summary>
	/// Looks up the display name for a position id in the layout message table.
	/// </summary>
	private string convToTerrainName (string id)
	{
		StrategyLayoutMessageTableAccessor msoTerrain = Singleton<StrategyLayoutMessageTableAccessor>.Instance;
		return msoTerrain [id];
	}

	/// <summary>
	/// Always returns an empty string, whatever id is given.
	/// </summary>
	private string getBattleRuleStr (string id)
	{
		return string.Empty;
	}

	/// <summary>
	/// Builds one pane's lines: a coloured side title, then up to maxLineNum - 1 ranker lines made
	/// from the ranker format message with name and score.
	/// </summary>
	private List<string> createReportList (Hashtable reportHash, int id, int maxLineNum)
	{
		Hashtable mainlyCells = HashAccessFuncs.getHash (reportHash, "mainlyCells");
		List<Report> reports = new List<Report>();
		// Reads the keys "0", "1" and so on, in order, and stops at the first gap or at 20
		// entries.
		for (int i = 0; i < fieldHeight_g; ++i) {	// マップの大きさより多いリストは不要
			if (!mainlyCells.ContainsKey (i.ToString ())) break;
			Report r = new Report();
			r.setup( HashAccessFuncs.getHash( mainlyCells, i.ToString () ) );
			reports.Add(r);
		}

		List<string> consoleLines = new List<string> ();

		string consoleColor = string.Empty;

		if (id == 0) {
			consoleColor = "RGBA(1.0, 0.5, 0.5, 1.0)";
		} else {
			consoleColor = "RGBA(0.5, 0.5, 1.0, 1.0)";
		}
		MessageTableAccessor msoMessage = Singleton<MessageTableAccessor>.Instance;
		string playerSidesTitle = msoMessage.getMessage ("STRATEGYLOG_MSG_RANKERS_" + ((id == 0) ? "WEST" : "EAST"));
		consoleLines.Add (consoleColor + playerSidesTitle);

		Hashtable rankers = HashAccessFuncs.getHash (reportHash, "topRankers");

		// Pane 0 (west) uses rankers from side "b" and pane 1 (east) uses side "a".
		Hashtable targetRankers = HashAccessFuncs.getHash (rankers, (id == 0) ? "b" : "a");
		string format = msoMessage.getMessage ("STRATEGYLOG_MSG_RANKERS_FMT");
		if (targetRankers.Count != 0) {
			// With 6 console lines this reads rankers "0" to "4", giving 6 lines in all; it stops
			// early at the first missing index.
			for (int i = 0; i < maxLineNum - 1; ++i) {
				if (!targetRankers.ContainsKey (i.ToString ()))
					break;

				string rankingLine = string.Format (format, HashAccessFuncs.getStr (targetRankers, i.ToString (), "name", string.Empty), HashAccessFuncs.getInt (targetRankers, i.ToString (), "score", 0));
				consoleLines.Add (rankingLine);
			}
		}

		return consoleLines;
	}


	/// <summary>
	/// Returns true right away; the labels are filled later, when the RPC callback runs
	/// setupParams.
	/// </summary>
	override public bool setup (WindowController.WindowParameter parameter)
	{
		SetupSp();
		
		Hashtable hash = parameter.hash;
		#region WebAPI

		// The report for the window's position is fetched through the reliable RPC queue; only
		// after setupParams returns does Update start watching for the end of the war.
		ServiceLocator<RpcQueue>.Instance.reliable( (object sender) => {
			WebApiClient webApiClient = (WebApiClient)sender;
			webApiClient.getStrategyPromptReport( HashAccessFuncs.getStr (hash, "position"), (object result) => {
				Hashtable reportHash = result as Hashtable;
				setupParams( hash, reportHash );
				isSetup_ = true;
			});
		});
		#endregion
		
		return true;
	}
	
	/// <summary>
	/// Runs before the report arrives: it adds the back button at the bottom right, sets the layout
	/// values, and hides the button roots and occupation markers.
	/// </summary>
	private void SetupSp()
	{
		// バックボタン
		GameObject backObj = GlobalButton.CreateBackButton(transform, this, "onPushBackButton");
		GlobalButton.LayoutRightBottom(backObj);
		backBtn = GlobalButton.GetButton(backObj);

		// Low layout gives 4 console lines and margins 50/110; any other layout gives 6 lines and
		// 70/130.
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
			maxConsoleLines = MaxConsoleLinesLow_g;
			buttonMergineW_ = ButtonMergineWLow_g;
			buttonMergineH_ = ButtonMergineHLow_g;
		} else {
			maxConsoleLines = MaxConsoleLinesMid_g;
			buttonMergineW_ = ButtonMergineWMid_g;
			buttonMergineH_ = ButtonMergineHMid_g;
		}

		Strategy.EnableUserStatusColl(true);

		buttonsRoot_.SetActiveRecursively(false);
		occupyE.SetActiveRecursively(false);
		occupyW.SetActiveRecursively(false);

		// The buttons stay disabled until an openHTML value or a closed view enables them again.
		EnableButtonAll(false);
	}


	/// <summary>
	/// Opens the SortFilterRoot window, which calls back into this window by name to place and
	/// remove the rank and reward buttons.
	/// </summary>
	private void OnBattleRank()
	{
		EnableButtonAll(false);

		// SEを再生
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		Hashtable hash = new Hashtable();
		// The sort window gets this object's name and the names of the methods to call for
		// building and clearing the list.
		hash.Add("Script", name);
		hash.Add("CreateList", "CreateButtons");	// 生成用のスクリプトの関数名
		hash.Add("ClearList", "ClearButtons");		// 全削除用のスクリプトの関数名

		// The buttons are enabled again only when the sort window closes with ok.
		ServiceLocator<WindowController>.Instance.create("SortFilterRoot", string.Empty, hash, true, false, false, (WindowController.WindowResult result) => {
			// windowを閉じる場合の処理を記入していく
			if (result.id == WindowController.WindowResultId.ok)
			{
				// ボタンの有効化
				EnableButtonAll(true);
			}
		});
	}

	/// <summary>
	/// Moves the rank and reward button roots under the live SortFilterRoot clone and arranges
	/// every UIButton found there into a centred grid.
	/// </summary>
	private void CreateButtons()
	{
		buttonsRoot_.SetActiveRecursively(true);

		GameObject root = GameObject.Find ("SortFilterRoot(Clone)");
		rankButtonRoot_.transform.parent = root.transform;
		rewardButtonRoot_.transform.parent = root.transform;

		rankButtonRoot_.transform.localPosition = Vector3.zero;
		rewardButtonRoot_.transform.localPosition = Vector3.zero;

		UIButton[] btns = root.GetComponentsInChildren<UIButton>();

		int i = 0;
		foreach (UIButton btn in btns) {
			Vector3 Position = btn.transform.localPosition;
			// The row is centred: with margin 70, -(660 + 140) / 2 = -400, and adding 290 per
			// column plus 110 gives x = -290, 0 and 290.
			Position.x = -(ButtonWidth_g * Column_g + buttonMergineW_ * 2) * 0.5f + (ButtonWidth_g + buttonMergineW_) * (i % Column_g) + 110;
			// The top row is lifted by half the row count: 8 buttons give 3 rows, 3 >> 1 = 1, so
			// with margin 130 the rows sit at y = 130, 0 and -130.
			Position.y = ((((btns.Length - 1) / Column_g) + 1) >> 1) * buttonMergineH_ - (buttonMergineH_) * (i / Column_g);
			Position.z = -1f;
			btn.transform.localPosition = Position;
			++i;
		}
	}

	/// <summary>
	/// Undoes CreateButtons by moving both roots back under buttonsRoot_ and hiding it.
	/// </summary>
	private void ClearButtons()
	{
		GameObject root = GameObject.Find ("SortFilterRoot(Clone)");
		rankButtonRoot_.transform.parent = buttonsRoot_.transform;
		rewardButtonRoot_.transform.parent = buttonsRoot_.transform;
		buttonsRoot_.SetActiveRecursively(false);
	}

	/// <summary>
	/// Only active UIButtons under this window are reached, so buttons that are hidden or moved
	/// under the sort window are left as they are.
	/// </summary>
	private void EnableButtonAll( bool enable )
	{
		UIButton[] uiButtons = transform.GetComponentsInChildren< UIButton >();
		foreach (UIButton uiButton in uiButtons) {
			uiButton.controlIsEnabled = enable;
		}
	}


	void Update()
	{
		// Nothing happens before the report has loaded or while an HTML view is open.
		if( !isSetup_ || isHtmlOpen_ ) return;
		
		if( isEndOfWar() ) {
			onPushBackButton();
			// Clearing the flag makes the automatic back press fire only once.
			isSetup_ = false;
		}
	}
	
	/// <summary>
	/// Reports the war as over when the cache is not valid, and otherwise compares the remaining
	/// time against the clock.
	/// </summary>
	private bool isEndOfWar()
	{
		// 時間チェック的に戦争終了だったら
		if( !Singleton<StrategyDataCache>.Valid ) return true;
		StrategyDataCache strategyDataCache = Singleton<StrategyDataCache>.Instance;
		// endTime is now plus the remaining time, so the test is true exactly when the remaining
		// time is 0 or less (30 left gives false).
		long endTime = strategyDataCache.getEndRestTime() + ServiceLocator<ClockTimer>.Instance.Sec;
		long nowTime = ServiceLocator<ClockTimer>.Instance.Sec;
		return nowTime >= endTime;
	}

	private void onOpenHtml()
	{
		isHtmlOpen_ = true;
	}
	
	/// <summary>
	/// The result "Map" also closes this window; the buttons are enabled again in every case.
	/// </summary>
	private void onCloseHtml( string res )
	{
		isHtmlOpen_ = false;
		if( res == "Map" ) {
			onPushBackButton();
		}
		
		EnableButtonAll( true );
	}
	
	/// <summary>
	/// Only clears the flag; the buttons are not enabled again here.
	/// </summary>
	private void onCloseRankingHtml( bool res )
	{
		isHtmlOpen_ = false;
	}
	
	private void onShowBattleLog()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		// Each handler plays the sound first and then does nothing if the war has already ended.
		if( isEndOfWar() ) return;
		
		onOpenHtml();
		HTMLStrategy.callHTML_Player2( true, onCloseHtml );
	}
	
	private void onShowPlayerBattleLog()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		if( isEndOfWar() ) return;
		
		// Leaves the strategy screen for the battle log on the my-page scene after setting the
		// launcher shortcut; isHtmlOpen_ is not set here.
		LauncherManager.ShortCut shortCut = LauncherManager.ShortCut.mypage;
		ServiceLocator<LauncherManager>.Instance.SetShortCut( shortCut );
		ServiceLocator<StreamingSceneChanger>.Instance.process( "mypage", "battleLog", 0.25f, null );
	}
	
	private void onShowFieldLog()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		if( isEndOfWar() ) return;
		
		onOpenHtml();
		// Opens the field log for the current position and catalog id.
		HTMLStrategy.callHTML_Field( true, position, battleFieldCatalogId, onCloseHtml );
	}
	
	private void onRankingAttackAll()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		if( isEndOfWar() ) return;
		
		onOpenHtml();
		// The six ranking handlers differ only in the category (attack or supply) and the team
		// (all, west or east) passed with matchId.
		HTMLRanking.callHTML_Strategy( matchId, HTMLRanking.Strategy.Attack, HTMLRanking.Team.all, onCloseRankingHtml );
	}
	
	private void onRankingAttackWest()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		if( isEndOfWar() ) return;
		
		onOpenHtml();
		HTMLRanking.callHTML_Strategy( matchId, HTMLRanking.Strategy.Attack, HTMLRanking.Team.west, onCloseRankingHtml );
	}
	
	private void onRankingAttackEast()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		if( isEndOfWar() ) return;
		
		onOpenHtml();
		HTMLRanking.callHTML_Strategy( matchId, HTMLRanking.Strategy.Attack, HTMLRanking.Team.east, onCloseRankingHtml );
	}
	
	private void onRankingSupplyAll()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		if( isEndOfWar() ) return;
		
		onOpenHtml();
		HTMLRanking.callHTML_Strategy( matchId, HTMLRanking.Strategy.Supply, HTMLRanking.Team.all, onCloseRankingHtml );
	}
	
	private void onRankingSupplyWest()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		if( isEndOfWar() ) return;
		
		onOpenHtml();
		HTMLRanking.callHTML_Strategy( matchId, HTMLRanking.Strategy.Supply, HTMLRanking.Team.west, onCloseRankingHtml );
	}
	
	private void onRankingSupplyEast()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		if( isEndOfWar() ) return;
		
		onOpenHtml();
		HTMLRanking.callHTML_Strategy( matchId, HTMLRanking.Strategy.Supply, HTMLRanking.Team.east, onCloseRankingHtml );
	}
	
	private void onMatchingList()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		if( isEndOfWar() ) return;
		
		onOpenHtml();
		// The matching list shares the ranking close callback, so closing it only clears
		// isHtmlOpen_.
		HTMLStrategyMatch.callHTML( onCloseRankingHtml );
	}
	
	private void onRewardAttack()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		if( isEndOfWar() ) return;
		
		onOpenHtml();
		// Reward views use matchId and the team letter from the window hash, which defaults to
		// "a".
		HTMLReward.callHTML_StrategyAttack( matchId, team, onCloseRankingHtml );
	}
	
	private void onRewardSupply()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		if( isEndOfWar() ) return;
		
		onOpenHtml();
		HTMLReward.callHTML_StrategySupply( matchId, team, onCloseRankingHtml );
	}
};
