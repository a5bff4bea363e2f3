/*
 * Gathers the strategy screen's command buttons under one receiver. Start destroys buttons
 * switched off in cmdValidAry_g and wires each kept button to call onPushButtonN by name. Every
 * press then flows through aggregateCallback_ to the callbacks registered in notifier_. buttons_,
 * cmdNameAry_g and the Command constants share one index order. setButtonLock enables only the
 * commands that the cached self data lists as executable, and brings the allowed one of strategize
 * or revenge to the front. refreshActiveCastleButton swaps the siege and refuge buttons by
 * building occupancy, and OpenMenu slides the menu bases in or out with iTween.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * Docomo版の仕様を考慮して
 * ボタンの挙動を中央のクラスにまとめて
 * 管理する
 */
public class StrategyCommandButtonReceiver
	: MonoBehaviour
{
	// 各ボタンのコマンド値
	// cmdNameAry_g(各ボタンで実行するコマンド名リスト)
	// の要素番号と一致すること
	public class Command
	{
		/// <summary>
		/// These values are also the cmdId index into StrategyCommandResultProcessor's handler list
		/// and the int passed to regist and aggregateCallback_. For example, recruit = 5 maps to
		/// the name "conscript" and to buttons_[5].
		/// </summary>
		public const int cancel = 0;
		public const int march = 1;
		public const int rush = 2;
		public const int battle = 3;
		public const int training = 4;
		public const int recruit = 5;
		public const int castellation = 6;
		public const int resupply = 7;
		public const int forcedMarch = 8;
		public const int ambush = 9;
		public const int siege = 10;
		public const int refuge = 11;
		public const int disconcertion = 12;
		public const int employ = 13;
		public const int idle = 14;
		public const int changeBase = 15;
		public const int assault = 16;
		public const int strategize = 17;
		public const int revenge = 18;
		public const int information = 19;

	}

	// 戦略モードで使うボタン
	// 有効なボタンのみ表示するようにする
	public static List<string> cmdNameAry_g =
	new List<string>(){ "cancel", "march", "charge", "attack", "training", "conscript", "buildCastle", "supply", "forcedthrough", "ambush", "siege", "refuge", "derangement", "recover", "wait", "changeBase", "assault", "strategize", "revenge","information" };

	// 各ボタンを使うかどうか
	// 使わないボタンは起動時に破棄する
	public static Dictionary<string, bool> cmdValidAry_g = new Dictionary<string, bool>()
	{
		{ "cancel", false },
		{ "march", false },
		{ "charge", false },
		{ "attack", true },
		{ "training", true },
		{ "conscript", true },
		{ "buildCastle", true },
		{ "supply", true },
		{ "forcedthrough", false },
		{ "ambush", false },
		{ "siege", true },
		{ "refuge", true },
		{ "derangement", false },
		{ "recover", false },
		{ "wait", false },
		{ "changeBase", true },
		{ "assault", true },
		{ "strategize", true },
		{ "revenge", true },
		{ "information", true},
	};
	/// <summary>
	/// Slot number per command name. Start derives an x of the receiver's local x minus slot ×
	/// buttonWidth_g, so attack at slot 7 gives x − 462. Names absent here, such as strategize and
	/// revenge, are skipped. Siege and refuge share slot 5 because refreshActiveCastleButton shows
	/// only one of them at a time.
	/// </summary>
	public static Dictionary<string, int> cmdPosAry_g = new Dictionary<string, int>()
	{
		{ "cancel", -1 },
		{ "march", 8 },
		{ "charge", -1 },
		{ "attack", 7 },
		{ "training", 4 },
		{ "conscript", 3 },
		{ "buildCastle", 2 },
		{ "supply", 1 },
		{ "forcedthrough", -1 },
		{ "ambush", -1 },
		{ "siege", 5 },
		{ "refuge", 5 },
		{ "derangement", -1 },
		{ "recover", -1 },
		{ "wait", -1 },
		{ "changeBase", 0 },
		{ "assault", 6 },
		{ "information", 9 },

	};
	// メニュー終了が必要ないコマンドリスト
	public static HashSet<string> cmdCancelIdAry_g = new HashSet<string>()
	{
		{ "march" },
	};

	// 戦略画面候補時に表示されているコマンド名
	// 起動時はイベントで「待つ」になるので
	// デフォルトは待つにしておく
	public static readonly string defaultCommand_g = "wait";
	
	// 戦略画面メニューを開いた時に
	// メニューを退避するボタン
	// メニューを開いたらこのボタンは不活化する
	public UIButton menuButton_;
	// メニュー用ボタンの親
	public GameObject menuHorBase_;
	/// <summary>
	/// The y of this base, like the x of menuHorBase_, is captured in SetupSp and restored by
	/// InitMenuPos.
	/// </summary>
	public GameObject menuVerBase_;

	// 戦略画面メニューを開いたかどうか
	private bool isMenuOpen_;

	// メニュー展開前の座標
	private float menuHorLocalPos_;
	private float menuVerLocalPos_;

	// メニュー展開後の移動距離
	private int menuHorPosDelta_;
	private int menuVerPosDelta_;

	/// <summary>
	/// Y given to the HUD's player information panel while the menu is open: 147 for the Low
	/// layout, 157 otherwise. Closing sets it back to 48.
	/// </summary>
	private int playerInfoOffset_;

	/// <summary>
	/// Y for whichever of the siege or refuge buttons is shown; the other one gets
	/// strategizeAreaHiddenY_.
	/// </summary>
	private const float siegeButtonDisplayY_ = -0.0f;

	// 指令エリアの座標
	private const float strategizeAreaDisplayY_ = 0.0f;
	/// <summary>
	/// Also used for the unshown siege or refuge button, so one constant moves both the area and
	/// that button.
	/// </summary>
	private const float strategizeAreaHiddenY_ = -9999f;

	// 作戦指令エリア表示時の座標
	private const float strategizeUsableButtonZ_ = -2f;
	private const float strategizeUnusableButtonZ_ = -1f;

	// Sp用設定
	private const int ButtonSizeLow_g = 83;
	private const int ButtonSizeMid_g = 100;
	private const int MenuHorNum_g = 5;
	private const int MenuVerNum_g = 3;
	/// <summary>
	/// SetupSp copies either these Low values or the Mid ones into the instance fields. For
	/// example, Low opens the menu by −607 on x and +380 on y.
	/// </summary>
	private const int MenuHorPosDeltaLow_g = -607;
	private const int MenuVerPosDeltaLow_g = 380;
	private const int MenuHorPosDeltaMid_g = -687;
	private const int MenuVerPosDeltaMid_g = 455;
	private const int playerInfoOffsetLow_g = 147;
	private const int playerInfoOffsetMid_g = 157;

	private const float buttonWidth_g = 66.0f;		// ボタンの幅. 単位はピクセル

	private Strategy strategy_;
	
	public delegate void Callback();
	public delegate void AggregateCallback(int cmd);

	/// <summary>
	/// Maps a command value to its callback. regist fills it and onPushButton reads it; presses for
	/// commands with no entry are ignored.
	/// </summary>
	private Dictionary<int, Callback> notifier_ = new Dictionary<int, Callback>();

	/// <summary>
	/// Indexed by the Command values. A non-null entry past index 19 makes Start throw, because
	/// cmdNameAry_g has 20 names. Entries for disabled commands become null in Start, and other
	/// methods index 5, 10, 11, 17, 18 and 19 directly.
	/// </summary>
	public StrategyCommandButton[] buttons_;			// 各ボタン
	public StrategyCommandButton infoButton_;			// 情報パネルを見るボタン
	private UIButton strategizeConditionButton_;		// 作戦行動可能状態を確認するためのボタン

	/// <summary>
	/// True when refreshActiveCastleButton found a building not occupied by the player's team. True
	/// shows siege, false shows refuge.
	/// </summary>
	private bool castleButtonSiege_;

	// 「作戦」「包囲」エリア
	public GameObject strategizeArea_;
	private bool strategizeAreaDisplayed_;

	private bool isStrategizeConditionClear_;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		// SetupSp reads the layout config and stores the menu bases' starting positions for
		// InitMenuPos.
		SetupSp();
		int idx = 0;
		float pdx;	// 位置微調整用変数
		int cmdValidNum = 0;
		foreach (StrategyCommandButton func in this.buttons_)
		{
			if(null != func)
			{
				// cmdNameAry_g[idx] must be a key of cmdValidAry_g, otherwise the lookup throws
				// KeyNotFoundException.
				if (cmdValidAry_g[cmdNameAry_g[idx]] == false)
				{
					// 使わないボタンは非表示にする
					DestroyObject(func.gameObject);
					// Every later loop and setButtonLock skip null slots. Unity only carries out
					// the destroy after the current frame, so the slot must be cleared here.
					this.buttons_[idx] = null;
				}
				else
				{
					func.scriptWithMethodToInvoke = this;
					// The button calls this method by name on the receiver (idx 5 becomes
					// onPushButton5), so those private methods must keep their names.
					func.methodToInvoke = string.Format("onPushButton{0}", idx);
					if(cmdPosAry_g.ContainsKey(cmdNameAry_g[idx]))
					{
						Vector3 v = func.transform.localPosition;
						v.x = this.transform.localPosition.x - (cmdPosAry_g[cmdNameAry_g[idx]] * buttonWidth_g);
						cmdValidNum++;
					}

				}
			}
			// idx advances for null slots too, which keeps it equal to the Command value of the
			// button.
			++idx;
		}

		// Assigned after the loop, so an aggregate callback set through regist before Start runs
		// is replaced by the default onPushButton.
		aggregateCallback_ = new AggregateCallback(this.onPushButton);

		refreshActiveCastleButton();
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		// Awake runs before OnEnable and Start, so strategy_ and strategizeConditionButton_ are
		// ready when refreshActiveCastleButton first runs from either.
		strategy_ = Strategy.Instance;

		// FindChild returns null if the HUD's worldInformation clone lacks this path, and
		// GetComponent then throws. The button invokes its handler methods on the HUD controller
		// rather than on this receiver.
		strategizeConditionButton_ = strategy_.hudController_.transform.FindChild("worldInformation(Clone)/centerLayout/worldInformationCentre/strategizeConditionButton").GetComponent<UIButton>();
		strategizeConditionButton_.scriptWithMethodToInvoke = strategy_.hudController_;
	}


	// Sp用チューニング
	private void SetupSp()
	{
		// Only the Low layout selects the Low values; every other layout type uses the Mid ones.
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
		{
			 menuHorPosDelta_ = MenuHorPosDeltaLow_g;
			 menuVerPosDelta_ = MenuVerPosDeltaLow_g;
			 playerInfoOffset_ = playerInfoOffsetLow_g;
		}
		else
		{
			 menuHorPosDelta_ = MenuHorPosDeltaMid_g;
			 menuVerPosDelta_ = MenuVerPosDeltaMid_g;
			 playerInfoOffset_ = playerInfoOffsetMid_g;
		}
		// メニュー展開前の座標保存
		menuHorLocalPos_ = menuHorBase_.transform.localPosition.x;
		menuVerLocalPos_ = menuVerBase_.transform.localPosition.y;
	}

	// ボタンメニュー展開前の位置を設定
	private void InitMenuPos()
	{
		// Restores the closed state by moving both bases straight back to the positions SetupSp
		// stored, without a tween.
		this.isMenuOpen_ = false;
		this.menuButton_.controlIsEnabled = true;
		Vector3 localPos;
		localPos = menuHorBase_.transform.localPosition;
		localPos.x = menuHorLocalPos_;
		menuHorBase_.transform.localPosition = localPos;
		localPos = menuVerBase_.transform.localPosition;
		localPos.y = menuVerLocalPos_;
		menuVerBase_.transform.localPosition = localPos;

	}
	
	/// <summary>
	/// Vector3 is a struct, so the y change only takes effect once the copy is written back to
	/// localPosition.
	/// </summary>
	private void SetPosY(Transform tr, float py)
	{
		Vector3 tmpPos;
		tmpPos = tr.localPosition;
		tmpPos.y = py;
		tr.localPosition = tmpPos;
	}
	// コマンドメニューを開く
	private void OpenMenu()
	{
		// Acts as a toggle: a press while the menu is open takes the else branch and snaps it
		// shut.
		if(this.isMenuOpen_ == false)
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se002");
			this.isMenuOpen_ = true;
			// The tween target is the current world x plus the layout delta, reached over 0.3 s.
			// For example, Low moves the horizontal base by −607.
			this.MoveObject(this.menuHorBase_, "x", this.menuHorBase_.transform.position.x, this.menuHorPosDelta_, 0.3f);
			this.MoveObject(this.menuVerBase_, "y", this.menuVerBase_.transform.position.y, this.menuVerPosDelta_, 0.3f);
			SetPosY(strategy_.hudController_.playerInformation_.transform, playerInfoOffset_);
			// CompleteHandler re-enables this button when the tween finishes, which is what allows
			// the second press that closes the menu.
			this.menuButton_.controlIsEnabled = false;		// メニューが開いている間は、メニュー開くボタンは非アクティヴ化
		}
		else
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se003");
			InitMenuPos();
			// 48 is the closed-menu y of the player information panel, paired with
			// playerInfoOffset_ used when opening.
			SetPosY(strategy_.hudController_.playerInformation_.transform, 48);
		}
	}

	private void MoveObject(GameObject movedObject, string axis, float basePos, float delta, float sec)
	{
		// Stopping a running MoveTo first means a new press replaces a move that is still in
		// progress.
		iTween.Stop(movedObject, "MoveTo");
		// The axis key ("x" or "y") limits the move to that axis. iTween calls CompleteHandler by
		// name on this receiver's GameObject when done.
		iTween.MoveTo(movedObject, iTween.Hash(axis, basePos + delta,
			                                            "time", sec,
		                                            "oncomplete", "CompleteHandler",
		                                            "oncompletetarget", this.gameObject));
	}

	/// <summary>
	/// Reached only through the iTween oncomplete name, so renaming it silently drops the
	/// re-enable.
	/// </summary>
	private void CompleteHandler()
	{
		menuButton_.controlIsEnabled = true;
	}
	
	/// <summary>
	/// Gets the PlayerInfo Y offset.
	/// </summary>
	/// <value>The player info offset.</value>
	public int PlayerInfoOffset
	{
		get
		{
			return playerInfoOffset_;
		}
	}
	
	/// <summary>
	/// Clear this instance.
	/// </summary>
	public void clear()
	{
		// Removes every per-command callback. While the default aggregate callback is installed,
		// later presses are then ignored until regist is called again.
		this.notifier_.Clear();
	}

	/// <summary>
	/// Regist the specified cmd and callback.
	/// <param name="cmd">Cmd.</param>
	/// <param name="callback">Callback.</param>
	/// </summary>
	public void regist(int cmd, Callback callback)
	{
		// Registering a command twice replaces the earlier callback; only one callback per command
		// is kept.
		if (this.notifier_.ContainsKey(cmd))
		{
			this.notifier_[cmd] = callback;
		}
		else
		{
			this.notifier_.Add(cmd, callback);
		}
	}

	public void regist(AggregateCallback callback)
	{
		// Replacing the aggregate callback bypasses onPushButton. The notifier_ callbacks and the
		// swipe check then run only if the new callback does them.
		this.aggregateCallback_ = callback;
	}

	/// <summary>
	/// Sets the button lock.
	/// </summary>
	public void setButtonLock()
	{
		// Starts from all disabled, so any command not listed in executableCommands stays locked.
		this.setAllButtonDisable();
		StrategyDataCache dataCache = Singleton<StrategyDataCache>.Instance;
		Hashtable selfData = dataCache.SelfData;
		
		// selfData must hold executableCommands as a Hashtable; a missing entry makes the foreach
		// throw.
		Hashtable exeCmd = (Hashtable)selfData["executableCommands"];

		bool displayStrategizeTrue = false;
		bool displayStrategizeFalse = false;

		foreach (DictionaryEntry entry in exeCmd)
		{
			string commandName = (string)entry.Value;
			// Only the values are read, as command names, and the keys are ignored. A name not in
			// cmdNameAry_g (IndexOf gives −1) or whose button was destroyed is skipped.
			int idx = cmdNameAry_g.IndexOf(commandName);
			if ( (0 <= idx) && (buttons_[idx] != null) )
			{
				buttons_[idx].controlIsEnabled = true;
				if ("strategize" == commandName)
				{
					displayStrategizeTrue = true;
				}
				else if ("revenge" == commandName)
				{
					displayStrategizeFalse = true;
				}
			}
		}
		// 情報ボタンは常に有効
		buttons_[19].controlIsEnabled = true;
		buttons_[19].updateState();

		
		// If neither strategize nor revenge is executable, the whole strategize area is hidden.
		if(false == displayStrategizeTrue && false == displayStrategizeFalse)
		{
			this.displayStrategizeArea(false);
		}
		else
		{
			this.displayStrategizeArea(true);

			Vector3 v;
			// When both strategize and revenge are listed, strategize goes in front because its
			// branch is tested first.
			if (displayStrategizeTrue)
			{
				// 制覇ボタンのz座標を-2に設定し、手前に表示する。
				v = buttons_[17].gameObject.transform.localPosition;
				v.z = StrategyCommandButtonReceiver.strategizeUsableButtonZ_;
				buttons_[17].gameObject.transform.localPosition = v;

				v = buttons_[18].gameObject.transform.localPosition;
				v.z = StrategyCommandButtonReceiver.strategizeUnusableButtonZ_;
				buttons_[18].gameObject.transform.localPosition = v;
			}
			else if (displayStrategizeFalse)
			{
				// revengeボタンのz座標を-2に設定し、手前に表示する。
				v = buttons_[18].gameObject.transform.localPosition;
				v.z = StrategyCommandButtonReceiver.strategizeUsableButtonZ_;
				buttons_[18].gameObject.transform.localPosition = v;

				v = buttons_[17].gameObject.transform.localPosition;
				v.z = StrategyCommandButtonReceiver.strategizeUnusableButtonZ_;
				buttons_[17].gameObject.transform.localPosition = v;
			}
		}
	}
	
	private void setAllResetSelectorCount()
	{
	}
	
	/// <summary>
	/// Ons the push button.
	/// </summary>
	/// <param name="cmd">Cmd.</param>
	private void onPushButton(int cmd)
	{
		// Presses are dropped while the map camera reports a swipe. Commands with no registered
		// callback are ignored rather than throwing.
		if (this.strategy_.mapCamera_.IsSwipe)
		{
			return;
		}

		if (this.notifier_.ContainsKey(cmd) == false)
		{
			return;
		}

		this.notifier_[cmd]();
	}
	
	/// <summary>
	/// Sets all button disable.
	/// </summary>
	private void setAllButtonDisable()
	{
		foreach (StrategyCommandButton func in this.buttons_)
		{
			if(null != func)
			{
				func.controlIsEnabled = false;
			}
		}

		// Also re-runs refreshActiveCastleButton, which re-enables strategizeConditionButton_ and
		// re-picks siege or refuge.
		refreshActiveCastleButton();
	}
	
	/// <summary>
	/// Updates the state of the button.
	/// </summary>
	public void updateButtonState()
	{
		// Only asks each remaining button to refresh its visuals; the enabled flags are left as
		// they are.
		foreach (StrategyCommandButton func in this.buttons_)
		{
			if(null != func)
			{
				func.updateState();
			}
		}
	}

	void OnEnable()
	{
		// Refreshes siege and refuge each time the object is enabled, in addition to the call from
		// Start.
		refreshActiveCastleButton();
	}

	public void deactivateConscriptButton()
	{
		// Index 5 is Command.recruit, the button named "conscript". This throws
		// NullReferenceException if that slot is null.
		buttons_[5].controlIsEnabled = false;
	}

	private void refreshActiveCastleButton()
	{
		// Each building is looked up again by its grid position, and castleButtonSiege_ is
		// overwritten on every pass. The value left is that of the last building enumerated; an
		// empty list leaves the previous value.
		Dictionary<uint, StrategyBuildingIcon> buildingList = strategy_.map_.buildingIconList_.troopLists_;

		foreach(KeyValuePair<uint, StrategyBuildingIcon> pair in buildingList)
		{
			StrategyBuildingIcon building = pair.Value;
			Vector2 p = building.GridPosition;
			StrategyBuildingIcon strategyBuilding = strategy_.map_.buildingIconList_.getBuilding(p);
			Hashtable param = strategyBuilding.Parameter;
			string buildingId = (string)param["buildingId"];
			string occupied = (string)param["occupied"];
			string myTeam = strategy_.map_.PlayerTeam;
			// Example: occupied "red" with PlayerTeam "blue" sets castleButtonSiege_, which shows
			// siege and hides refuge.
			if(occupied != myTeam)
			{
				this.castleButtonSiege_ = true;
			}
			else
			{
				this.castleButtonSiege_ = false;
			}
		}

		// Cleared first, then set by whichever of the two buttons is placed at the visible y.
		isStrategizeConditionClear_ = false;
		if(null != buttons_[10])
		{
			Vector3 localpos = buttons_[10].gameObject.transform.localPosition;
			if(this.castleButtonSiege_)
			{
				localpos.y = StrategyCommandButtonReceiver.siegeButtonDisplayY_;
				isStrategizeConditionClear_ = true;
			}
			else
			{
				localpos.y = StrategyCommandButtonReceiver.strategizeAreaHiddenY_;
			}
			buttons_[10].gameObject.transform.localPosition = localpos;
		}
		if(null != buttons_[11])
		{
			Vector3 localpos = buttons_[11].gameObject.transform.localPosition;
			if(false == castleButtonSiege_)
			{
				localpos.y = StrategyCommandButtonReceiver.siegeButtonDisplayY_;
				isStrategizeConditionClear_ = true;
			}
			else
			{
				localpos.y = StrategyCommandButtonReceiver.strategizeAreaHiddenY_;
			}
			buttons_[11].gameObject.transform.localPosition = localpos;
		}

		// The condition button is re-enabled on every refresh, even after
		// tempHideStrategizeConditionButton.
		setEnableStrategizeConditionButton(true);
	}

	// 作戦指令エリアを表示する
	public void displayStrategizeArea(bool display)
	{
		// Read by tempRedisplayStrategizeConditionButton.
		strategizeAreaDisplayed_ = display;
		Vector3 areaLocalpos = strategizeArea_.transform.localPosition;
		if(display)
		{
			areaLocalpos.y = StrategyCommandButtonReceiver.strategizeAreaDisplayY_;
		}
		else
		{
			areaLocalpos.y = StrategyCommandButtonReceiver.strategizeAreaHiddenY_;
		}
		strategizeArea_.transform.localPosition = areaLocalpos;
	}

	public void setEnableStrategizeConditionButton(bool enable)
	{
		strategizeConditionButton_.controlIsEnabled = enable;
	}

	public void tempHideStrategizeConditionButton()
	{
		strategizeConditionButton_.controlIsEnabled = false;
	}

	public void tempRedisplayStrategizeConditionButton()
	{
		// While the strategize area is shown, the condition button stays disabled after a
		// temporary hide.
		if(false == strategizeAreaDisplayed_)
		{
			strategizeConditionButton_.controlIsEnabled = true;
		}
	}
	
	/// <summary>
	/// onPushButton0 to onPushButton19 are reached only through the methodToInvoke name set in
	/// Start. Each forwards its fixed Command value to aggregateCallback_, which is null until
	/// Start runs.
	/// </summary>
	private void onPushButton0()
	{
		this.aggregateCallback_(0);
	}

	private void onPushButton1()
	{
		this.aggregateCallback_(1);
	}
	private void onPushButton2()
	{
		this.aggregateCallback_(2);
	}

	private void onPushButton3()
	{
		this.aggregateCallback_(3);
	}

	private void onPushButton4()
	{
		this.aggregateCallback_(4);
	}

	private void onPushButton5()
	{
		this.aggregateCallback_(5);
	}

	private void onPushButton6()
	{
		this.aggregateCallback_(6);
	}

	private void onPushButton7()
	{
		this.aggregateCallback_(7);
	}

	private void onPushButton8()
	{
		this.aggregateCallback_(8);
	}

	private void onPushButton9()
	{
		this.aggregateCallback_(9);
	}

	private void onPushButton10()
	{
		this.aggregateCallback_(10);
	}
	
	private void onPushButton11()
	{
		this.aggregateCallback_(11);
	}
	
	private void onPushButton12()
	{
		this.aggregateCallback_(12);
	}
	
	private void onPushButton13()
	{
		this.aggregateCallback_(13);
	}
	
	private void onPushButton14()
	{
		this.aggregateCallback_(14);
	}
	
	private void onPushButton15()
	{
		this.aggregateCallback_(15);
	}
	
	private void onPushButton16()
	{
		this.aggregateCallback_(16);
	}
	
	private void onPushButton17()
	{
		this.aggregateCallback_(17);
	}
	
	private void onPushButton18()
	{
		this.aggregateCallback_(18);
	}
	
	private void onPushButton19()
	{
		// Index 19 is the information button, which setButtonLock always enables.
		this.aggregateCallback_(19);
	}

	/// <summary>
	/// Set to onPushButton in Start and replaceable through regist(AggregateCallback).
	/// </summary>
	private AggregateCallback aggregateCallback_;

}
