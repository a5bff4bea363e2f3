/*
 * A finite state machine runs the map-location pick for the strategize and revenge commands. The
 * constructor disables the log button, sets Result to cancel and enters idle. Idle shows a guide
 * message and builds an icon selector whose pick callback is onPickupIcon. A valid pick stores
 * selectIcon_ and moves to confirm, whose Enter asks the server for command info through the
 * reliable RPC queue and then opens a cost dialog. OK sends the matching server command, and
 * setResult turns the processed reply into decide or error and exits. Cancel on the dialog returns
 * to idle, and an empty map click cancels the whole selection.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 侵略のリージョン選択のFSM.
/// </summary>
public class StrategyStrategizeRegionSelector : StrategyFSMBase
{
	/// <summary>
	/// 結果定義.
	/// </summary>
	public class ResultType
	{
		/// <summary>
		/// エラー発生.
		/// </summary>
		public const int error = -1;

		/// <summary>
		/// 初期状態.
		/// </summary>
		public const int none = 0;

		/// <summary>
		/// 決定された.
		/// </summary>
		public const int decide = 1;

		/// <summary>
		/// キャンセルされた.
		/// </summary>
		public const int cancel = 2;
	}

	/// <summary>
	/// These ids are compared with commandId_ to pick the message keys, the confirmation text and
	/// the server call to send; an id matching neither gets none of these branches.
	/// </summary>
	private const int strategizeCommandId_ = 17;						/// 侵略コマンドID.
	private const int revengeCommandId_ = 18;							/// 報復コマンドID.

	private Vector2 decidePosition_;									/// 場所を決めた座標
	private Vector2 basePosition_;										/// 最初の座標.
	private int commandId_;												/// 実行したコマンドID.
	private StrategyCommandSelector commandSelector_;					/// コマンド選択inst.
	private StrategyIconSelector iconSelector_;							/// アイコンの選択
	/// <summary>
	/// Set by onPickupIcon before the move to confirm; createConfirmDialog and both execute methods
	/// read it, so it must be set before confirm is entered.
	/// </summary>
	private StrategyBuildingIcon selectIcon_;							/// 選択したアイコン
	/// <summary>
	/// Holds the open confirmation window so clear can close it; the window's own callback nulls it
	/// first, so a window that closed itself is not closed again.
	/// </summary>
	private WindowBase dialog_;											/// ダイアログ windowのインスタンス
	/// <summary>
	/// Set on idle's Enter from commandId_; onPickupIcon reads it so revenge may target the team's
	/// own strategized zone.
	/// </summary>
	private bool	revengeMode_;										/// 報復モード

	/// <summary>
	/// プロパティ結果.
	/// どうやって終了したのかを返す.
	/// </summary>
	public int Result
	{
		// Only setResult moves this away from the constructor's cancel, to decide or error after
		// the server reply.
		get;
		private set;
	}

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="strategy">ストラテジーベースへの参照</param>
	public StrategyStrategizeRegionSelector(Strategy strategy, int cmdId, StrategyCommandSelector commandSelector) : base(strategy)
	{
		commandSelector_ = commandSelector;
		// Kept disabled during selection; the empty-click cancel path turns it back on.
		strategy.hudController_.logButton_.controlIsEnabled = false;
		// Any exit that does not go through setResult, such as the cancel signal, reports cancel.
		Result = ResultType.cancel;

		commandId_ = cmdId;
		string cmdName = StrategyCommandButtonReceiver.cmdNameAry_g[commandId_];

		basePosition_ = strategy.map_.PlayerPosition;
		// Idle's Enter, not the constructor, creates the icon selector and the guide message.
		transition(idle);
	}

	/// <summary>
	/// アイコンの選択を解除する.
	/// </summary>
	public void clear()
	{
		// Runs on idle's Exit and on cancel, so leaving idle for confirm also drops the selector,
		// the back-button override and the guide text.
		iconSelector_ = null;
		strategy_.hudController_.BackButtonOverride = null;
		strategy_.hudController_.unvisibleGuideMessage();

		// 確認ダイアログを閉じる.
		if (null != dialog_)
		{
			// The close runs as a coroutine on the dialog's own component with zero delay;
			// clearing the field makes a second clear do nothing.
			dialog_.StartCoroutine(dialog_.close(0.0f));
			dialog_ = null;
		}
	}

	/// <summary>
	/// 待機.
	/// </summary>
	/// <param name="signal">シグナルコード</param>
	/// <returns>遷移先ステートID</returns>
	private int idle(int signal)
	{
		switch (signal)
		{
		case Signal.Enter: // 入るときに1回.
			{
				MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
				bool revenge = false;
				string msgId = string.Empty;
				// Strategize uses the strategize guide key; revenge uses the revenge key and also
				// turns revenge mode on for the selector and for onPickupIcon.
				if (commandId_ == strategizeCommandId_)
				{
					msgId = "STRATEGY_MSG_COMMAND_STRATEGIZE_INFO0";
				}
				else if (commandId_ == revengeCommandId_)
				{
					msgId = "STRATEGY_MSG_COMMAND_REVENGE_INFO0";
					revenge = true;
				}

				revengeMode_ = revenge;
				strategy_.hudController_.visibleGuideMessage(msgTable.getMessage(msgId));

				// アイコン選択はスフィアと敵国民の位置を認識できるようにする.
				iconSelector_ = new StrategyIconSelector(strategy_, true, revenge);
				StrategyDataCache table					= Singleton<StrategyDataCache>.Instance;
				Hashtable sourceData					= table.SelfData;
				string myTeam							= (string)sourceData["team"];
				// The player's team comes from the cached self data; each icon tap is routed to
				// onPickupIcon, whose bool return says whether the pick was taken.
				iconSelector_.process(myTeam, onPickupIcon);

				// キャンセル
				iconSelector_.EmptyClickCallback	= delegate()
				{
					// Clicking empty map sends the cancel signal handled by the cancel case below,
					// then restores HUD input mode, hides the guide, leaves the information view
					// and re-enables the log button.
					call(Signal.cancel);
					strategy_.hudController_.CommandMode = StrategyHUDController.CommandModeType.input;
					strategy_.hudController_.unvisibleGuideMessage();
					commandSelector_.transitionOutOfInformation();
					call(Signal.cancel);
					strategy_.hudController_.logButton_.controlIsEnabled = true;
				};
				}
			break;

		case Signal.Execute:	// ステートマシン動作中の毎フレームコール.
			// The selector processes input each frame while idle is active; a tap on an icon
			// reaches onPickupIcon from here.
			iconSelector_.update();
			break;

		case Signal.Exit: // 出るときに1回.
			clear();
			break;

		case Signal.cancel:
			clear();
			// Cancel clears the selection, records the cancel result and ends the machine.
			Result = ResultType.cancel;
			exit();
			break;
		}
		return 0;
	}

	/// <summary>
	/// 確認中.
	/// </summary>
	/// <param name="signal">シグナルコード.</param>
	/// <returns>遷移先ステートID.</returns>
	private int confirm(int signal)
	{
		switch (signal)
		{
		case Signal.Enter: // 入るときに1回.
			// The dialog does not open here; it appears later, once the command-info request
			// returns.
			createConfirmDialog();
			break;

		case Signal.Execute:	// ステートマシン動作中の毎フレームコール.
			break;

		case Signal.Exit: // 出るときに1回.
			break;
		}
		return 0;
	}

	/// <summary>
	/// エラー種別選択中.
	/// </summary>
	/// <param name="signal">シグナルコード.</param>
	/// <returns>遷移先ステートID.</returns>
	private int error(int signal)
	{
		switch (signal)
		{
		case Signal.Enter: // 入るときに1回.
			createConfirmDialog();
			break;

		case Signal.Execute:	// ステートマシン動作中の毎フレームコール.
			break;

		case Signal.Exit: // 出るときに1回.
			break;
		}
		return 0;
	}


	/// <summary>
	/// アイコンをクリックされた時に処理する.
	/// </summary>
	/// <param name="icon">アイコン情報.</param>
	/// <returns>true選択成功、false選択できない場所.</returns>
	public bool onPickupIcon(StrategyBuildingIcon icon)
	{
		// 地形データ
		StrategyDataCache table				= Singleton<StrategyDataCache>.Instance;
		Hashtable battlefieldData			= table.BattlefieldData;
		Hashtable selfData					= table.SelfData;
		string myTeam						= (string)selfData["team"];
		// strategizePositions maps a team to one zone key of the form "x{X}y{Y}".
		Hashtable strategizePositions		= (Hashtable)battlefieldData["strategizePositions"];

		// 攻城済みの領地は選択できない.
		if (strategizePositions.ContainsKey(myTeam))
		{
			string zone = (string)strategizePositions[myTeam];
			Vector2 v = icon.GridPosition;
			// Example: an icon at grid (3.0, 7.0) gives "x3y7"; if the team's entry is also "x3y7"
			// and revenge mode is off, the pick is refused.
			string pos = string.Format("x{0}y{1}", (int)v.x, (int)v.y);
			if (false == revengeMode_)	// 報復モードは選択できるように.
			{
				if (pos == zone)
				{
					// A false return tells the selector the place cannot be chosen, so the machine
					// stays in idle.
					return false;
				}
			}
		}

		selectIcon_ = icon;
		// selectIcon_ must be assigned first, because the move exits idle through clear and
		// confirm's Enter reads the icon at once.
		transition(confirm);
		return true;
	}

	/// <summary>
	/// 確認ダイアログを作成する.
	/// </summary>
	private void createConfirmDialog()
	{
		// The waiting indicator stays on the chosen icon until the reply arrives; endWaitingIcon's
		// callback then builds the dialog.
		selectIcon_.beginWaitingIcon();

		Vector2 pos = selectIcon_.GridPosition;
		// The reliable queue passes the WebApiClient in as the sender, and the request is made
		// inside that callback.
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
			WebApiClient webAPI = (WebApiClient)sender;

			string cmdName = StrategyCommandButtonReceiver.cmdNameAry_g[commandId_];
			webAPI.getStrategyCommandInfo(cmdName ,delegate(object comInfoResult) {

				Hashtable comInfoResultHash = (Hashtable)comInfoResult;
				selectIcon_.endWaitingIcon(delegate
				{
					StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
					Hashtable selfData				= cache.SelfData;
					Hashtable chip					= strategy_.map_.iconField_.getChip(pos);
					string terrainId				= (string)chip["terrainId"];

					// The reply's consumption and cellBattleContribution sub-tables become the
					// dialog's costs and power values.
					createConfirmDialog(
						cmdName,
						(Hashtable)comInfoResultHash["consumption"],
						(Hashtable)comInfoResultHash["cellBattleContribution"],
						terrainId,
						pos);
				});
			});
		});
	}

	/// <summary>
	/// 確認ダイアログを作成する.
	/// </summary>
	private void createConfirmDialog(
		string		cmdName,
		Hashtable	consumption,
		Hashtable	cellBattleContribution,
		string		terrainId,
		Vector2		endPos)
	{
		// Map swiping is turned off while the dialog is open; the cancel branch turns it back on.
		strategy_.mapCamera_.CanSwipe = false;

		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		strategy_.hudController_.setNaviCharacter(true);

		string buildingId = (string)selectIcon_.Parameter["buildingId"];
		string terId = (string)selectIcon_.Parameter["terrainId"];
		string texId = terId;	// デフォルトは地域ID.

		Hashtable forceSizes = (Hashtable)selectIcon_.Parameter["forceSizes"];

		// When the icon carries a building (any id other than "none"), the building id replaces
		// the terrain id in the dialog's TerrainId argument.
		if ("none" != buildingId)
		{
			// もし、建築物があるなら建築物のIDを参照するよ.
			texId = buildingId;
		}

		StrategyCommandTableAccessor sCmTbl = Singleton<StrategyCommandTableAccessor>.Instance;
		int proficiency = sCmTbl.getProficiency(cmdName);

		int proficiencyProc = proficiency;
		// The proficiency is shown as an absolute value; for example, -15 becomes 15 in the info
		// text.
		if (proficiencyProc < 0) { proficiencyProc = -proficiencyProc; }

		string positionKey = string.Format("x{0}y{1}", endPos.x, endPos.y);
		StrategyLayoutMessageTableAccessor slmTable = Singleton<StrategyLayoutMessageTableAccessor>.Instance;
		string layoutString = slmTable[positionKey];
		string infomation = string.Empty;
		if (commandId_ == strategizeCommandId_)
		{
			infomation = string.Format(msgTable["STRATEGY_MSG_COMMAND_STRATEGIZE_INFO1"], proficiencyProc);
		}
		else if (commandId_ == revengeCommandId_)
		{
			infomation = string.Format(msgTable["STRATEGY_MSG_COMMAND_REVENGE_INFO1"], proficiencyProc);
		}

		// These keys are what StrategyMessageWindow reads; the cost and power values are passed on
		// unconverted from the server reply.
		Hashtable args = new Hashtable();
		args.Add("DirectMessage",	infomation);
		args.Add("Command",			cmdName);
		args.Add("BuildingId",		buildingId);
		args.Add("TerrainId",		texId);
		args.Add("PowerA",			cellBattleContribution["a"]);
		args.Add("PowerB",			cellBattleContribution["b"]);
		args.Add("GoldCost",		consumption["gold"]);
		args.Add("FoodCost",		consumption["food"]);
		args.Add("WoodCost",		consumption["wood"]);
		args.Add("IronCost",		consumption["iron"]);

		GameObject windowObject = ServiceLocator<WindowController>.Instance.create("StrategyMessageWindow", string.Empty, args, false, false, false, delegate(WindowController.WindowResult res) {
			{
				strategy_.hudController_.setNaviCharacter(false);
				// The window is closing itself, so the reference is dropped before any further
				// step.
				dialog_ = null;
				if (res.id == WindowController.WindowResultId.ok)
				{
					// OK.
					strategy_.hudController_.playNaviVoice(commandId_);
					if (commandId_ == strategizeCommandId_)
					{
						// The grid position is truncated to ints for the server call; the result
						// later arrives through setResult.
						executeCommandStrategize((int)endPos.x, (int)endPos.y);
					}
					else if (commandId_ == revengeCommandId_)
					{
						executeCommandRevenge((int)endPos.x, (int)endPos.y);
					}

					strategy_.cmdButtonReceiver_.displayStrategizeArea(false);
				}
				else if (res.id == WindowController.WindowResultId.cancel)
				{
					// ストラテジービューに戻ったら動ける.
					strategy_.mapCamera_.CanSwipe = true;
					// Going back to idle runs its Enter again, which builds a new icon selector
					// and guide message.
					transition(idle);
				}
			}
		});
		// Stored so clear can close the window if the state is left before the player answers.
		dialog_ = windowObject.GetComponent<WindowBase>();
	}

	/// <summary>
	/// 侵略コマンドを実行する.
	/// </summary>
	private void executeCommandStrategize(
		int xx,
		int yy)
	{
		selectIcon_.beginWaitingIcon("strategize");
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			WebApiClient webAPI = (WebApiClient)sender;
			webAPI.sendStrategyCommandStrategize(
				xx,
				yy,
				delegate(object result)
				{
					selectIcon_.endWaitingIcon(delegate
					{
						// The result processor returns true on success; negating it gives
						// setResult's error flag, so success means decide.
						setResult(!StrategyCommandResultProcessor.process(strategy_, commandId_, result));
						StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
						Hashtable selfData						= cache.SelfData;
					});
				});
		});
	}

	/// <summary>
	/// 報復コマンドを実行する.
	/// </summary>
	private void executeCommandRevenge(
		int xx,
		int yy)
	{
		// Same flow as strategize, but the waiting icon is tagged "revenge" and the revenge
		// endpoint is called.
		selectIcon_.beginWaitingIcon("revenge");
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			WebApiClient webAPI = (WebApiClient)sender;
			webAPI.sendStrategyCommandRevenge(
				xx,
				yy,
				delegate(object result)
				{
					selectIcon_.endWaitingIcon(delegate
					{
						setResult(!StrategyCommandResultProcessor.process(strategy_, commandId_, result));
						StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
						Hashtable selfData						= cache.SelfData;
					});
				});
		});
	}

	/// <summary>
	/// コマンド実行中WaitingIconを立ち上げる.
	/// 他のマップアイコンはタッチできなくする.
	/// </summary>
	/// <returns>開始したWaitingIconのインスタンスを返す.</returns>
	private StrategyBuildingIcon enterCommand()
	{
		strategy_.hudController_.logButton_.controlIsEnabled = false;
		Vector2 v = strategy_.map_.PlayerPosition;
		StrategyBuildingIcon icon = strategy_.map_.buildingIconList_.getTroop(v);
		icon.beginWaitingIcon();
		return icon;
	}

	/// <summary>
	/// 結果を設定して終了.
	/// </summary>
	/// <param name="isError">エラーの有無.</param>
	private void setResult(bool isError)
	{
		// Either branch ends the machine through exit, so the owner reads Result after this call.
		if (false == isError)
		{
			Result = ResultType.decide;
		}
		else
		{
			Result = ResultType.error;
		}
		exit();
	}

}
