/*
 * Runs the strategy map's command input as a signal-driven state machine. Each state is a method
 * that receives Enter, Execute, Exit or a command signal and moves to another state through
 * transition. Button presses arrive in onPushButton and are forwarded as signals to the current
 * state, and commandWait maps them to one state per command. Most command states open a
 * confirmation window built from command info fetched from the server. On approval they mark the
 * troop icon as waiting, send the command through the reliable RPC queue and hand the reply to
 * executeCommand. The moveable-region, strategize-region and icon selectors and the open dialog
 * are kept in fields that clear() and the Exit handlers tear down.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 戦略コマンド選択
/// </summary>
public class StrategyCommandSelector : StrategyFSMBase
{
	/// <summary>
	/// 戦略汎用コマンドコールバック
	/// </summary>
	private delegate void Callback();
	
	/// <summary>
	/// 戦略アイコンセレクター
	/// </summary>
	private StrategyIconSelector iconSelector_;

	/// <summary>
	/// 選択アイコン
	/// </summary>
	private StrategyBuildingIcon selectIcon_;
	
	/// <summary>
	/// 移動可能領域選択
	/// </summary>
	private StrategyMoveableRegionSelector moveableRegionSelector_;
	
	/// <summary>
	/// 作戦行動可能領域選択
	/// </summary>
	private StrategyStrategizeRegionSelector strategizeRegionSelector_;
	
	/// <summary>
	/// ダイアログ
	/// </summary>
	private WindowBase dialog_;
	
	/// <summary>
	/// commandモードの戻り値
	/// </summary>
	public class ResultType
	{
		/// <summary>
		/// エラー
		/// </summary>
		public const int error = -1;
		
		/// <summary>
		/// 無
		/// </summary>
		public const int none = 0;
		
		/// <summary>
		/// 決定
		/// </summary>
		public const int decide = 1;
		
		/// <summary>
		/// キャンセル
		/// </summary>
		public const int cancel = 2;
	}
	
	/// <summary>
	/// モード
	/// </summary>
	public class Mode
	{
		/// <summary>
		/// 入力待ち
		/// </summary>
		public const int commandWait  = 0;
		
		/// <summary>
		/// エラー
		/// </summary>
		public const int commandError = 1;
	}
	
	/// <summary>
	/// 進軍所属情報
	/// </summary>
	public enum OccupiedType
	{
		/// <summary>
		/// Cast to int to build the CellOccupiedType value that createConfirmDialog passes to the
		/// confirmation window.
		/// </summary>
		none = 0,
		self,
		other,
	}
		
	
	/// <summary>
	/// 所属チーム
	/// </summary>
	private string team_;
	

	/// <summary>
	/// 指揮選択ハンドラの初期化
	/// </summary>
	/// <param name="stragegy">戦略クラス</param>
	/// <param name="team">選択チーム名(デフォルトは基地)</param>
	public StrategyCommandSelector(Strategy stragegy, string team = "")
		: base(stragegy)
	{
		team_ = team;
		
		// Clearing the shared receiver first drops the handlers registered on it earlier, before
		// onPushButton is added.
		StrategyCommandButtonReceiver receiver = stragegy.hudController_.commandDialog_.receiver_;
		receiver.clear();
		receiver.regist(onPushButton);
		
		// The machine starts in idle, whose Enter reads the HUD command mode to decide whether a
		// moveable region selector is built.
		transition(new State(idle));
	}
	
	/// <summary>
	/// コマンドボタン押下
	/// </summary>
	/// <param name="cmd">指揮ボタンコマンド</param>
	private void onPushButton(int cmd)
	{
		// While the map is being swiped the press is dropped silently, before the click sound
		// plays.
		if (strategy_.mapCamera_.IsSwipe)
		{
			return;
		}
		
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// The sound has already played, but no signal is sent while a streaming scene change is
		// running.
		if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
		{
			return;
		}

		// Command mode is reset to none before the signal is dispatched; the cancel paths of the
		// confirm dialog and the selectors set it back to input.
		strategy_.hudController_.CommandMode = StrategyHUDController.CommandModeType.none;
		// The command number is passed as the state machine signal, so the current state's switch
		// decides what it means; in commandWait it matches the MenuResult cases.
		call(cmd);
	}

	/// <summary>
	/// 待機ストラテジーハンドラ　待機メイン処理
	/// </summary>
	private void onIdleUpdate()
	{
		// There is nothing to refresh when idle was entered outside input mode, or after clear()
		// has already dropped the selector.
		if (moveableRegionSelector_ == null)
		{
			return;
		}

		if (!Singleton<StrategyDataCache>.Valid)
		{
			return;
		}
		
		Hashtable self = Singleton<StrategyDataCache>.Instance.SelfData;
		if (self == null)
		{
			return;
		}
		
		HashAccessor accessor = new HashAccessor(self);
		// restTime is the whole seconds left until the player can act again. For example,
		// nextOperableTime 1000 and clock 997 give 3, so the selector keeps updating; at 999 they
		// give 1, and clear() removes the region display and any open dialog.
		long nextOperableTime = accessor.getLong("nextOperableTime");
		int restTime = (int)(nextOperableTime - ServiceLocator<ClockTimer>.Instance.Sec);
		if (restTime > 1)
		{
			if (moveableRegionSelector_ != null)
			{
				moveableRegionSelector_.update();
			}
		}
		else
		{
			clear();
		}
	}
	
	/// <summary>
	/// 指揮選択表示削除
	/// </summary>
	private void clear()
	{
		// Drops the moveable region selector and closes any dialog this class opened; both fields
		// become null, so a second call does nothing.
		if (moveableRegionSelector_ != null)
		{			
			moveableRegionSelector_.clear();
			moveableRegionSelector_ = null;
		}
		
		if (null != dialog_)
		{
			// The close coroutine runs on the dialog's own component with a zero delay, and the
			// field is nulled right away so later calls do not close it twice.
			dialog_.StartCoroutine(dialog_.close(0.0f));
			dialog_ = null;
		}
	}
	
	/// <summary>
	/// 待機ストラテジーハンドラ
	/// </summary>
	/// <returns>遷移先</returns>
	/// <param name="signal">ハンドリングシグナル</param>
	private int idle(int signal)
	{
		switch(signal)
		{
		case Signal.Enter:
			// The cell information panel and all its children are hidden each time idle is
			// entered.
			strategy_.hudController_.cellInformation_.gameObject.SetActiveRecursively(false);
			
			// A selector is built only in input mode; otherwise moveableRegionSelector_ stays null
			// and onIdleUpdate returns at once.
			if (strategy_.hudController_.CommandMode == StrategyHUDController.CommandModeType.input)
			{
				moveableRegionSelector_ = new StrategyMoveableRegionSelector(strategy_, ResultType.decide);
			}
			
			strategy_.mapCamera_.CanSwipe = true;
			break;
			
		case Signal.Execute:
			// Execute drives the per-frame region refresh and the timeout check in onIdleUpdate.
			onIdleUpdate();
			break;
			
		case Signal.Exit:
			// Leaving idle drops its selector and any open log dialog.
			clear();
			break;
			
		// toInput and toError are the only outside signals idle reacts to; any other signal falls
		// through the switch with no effect.
		case StrategyFSMBase.Signal.toInput:
			transition(new State(commandWait));
			break;
			
		case StrategyFSMBase.Signal.toError:
			transition(new State(error));
			break;
		}
		
		return 0;
	}
	
	/// <summary>
	/// アイコン選択時のコールバック
	/// </summary>
	/// <param name="icon">選択アイコン</param>
	/// <returns>true:選択一致 false:存在しないアイコンを選択した</returns>
	private bool onPickupIcon(StrategyBuildingIcon icon)
	{
		// The picked icon is kept so that onCloseLogDialog, when no moveable region selector
		// exists, knows it should resume picking through iconSelector_.
		this.selectIcon_ = icon;
		
		createLogDialog();
		
		return true;
	}
	
	/// <summary>
	/// インフォメーションを抜けた時のトランジション
	/// </summary>
	public void transitionOutOfInformation()
	{
		// Buttons, swipe and icon picking are restored first, then the machine returns to command
		// input.
		this.onCloseLogDialog();
		transition(new State(commandWait));
	}
	
	/// <summary>
	/// 指揮ログダイアログの閉じたときのコールバック
	/// </summary>
	private void onCloseLogDialog()
	{
		// Re-enables the buttons that createConfirmDialog disabled and the swipe that
		// createLogDialog turned off.
		strategy_.hudController_.logButton_.controlIsEnabled = true;
		strategy_.hudController_.backButton_.controlIsEnabled = true;
		this.strategy_.mapCamera_.CanSwipe = true;
		
		// Icon picking resumes on whichever selector is live. That is the moveable region
		// selector's own icon selector, filtered by the player's team from the cached self data,
		// or else the information-mode iconSelector_ once an icon has been picked.
		if (this.moveableRegionSelector_ != null)
		{
			StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
			
			Hashtable selfData = cache.SelfData;
			string team = (string)selfData["team"];
			
			this.moveableRegionSelector_.iconSelector_.process(team, onPickupIcon);
		}
		else if (null != this.selectIcon_)
		{
			this.iconSelector_.process(onPickupIcon);
		}
	}
	
	/// <summary>
	/// ログダイアログ生成
	/// </summary>
	private void createLogDialog()
	{
		// The dialog text is looked up by a message code, not given as literal text.
		Hashtable arg = new Hashtable()
		{
			{ "DialogCode", "STRATEGY_MSG_CONFIRM_LOG" }
		};
		
		// Swipe stays off while the dialog is up; onCloseLogDialog turns it back on for both
		// outcomes.
		strategy_.mapCamera_.CanSwipe = false;

		GameObject modalObject = ServiceLocator<WindowController>.Instance.
			createMessageWindow(MessageWindow.MessageWindowSize.s,
			                    MessageWindow.MessageWindowType.a,
			                    arg, 
			                    false,
			                    false,
			                    false,
			                    delegate (WindowController.WindowResult res) {
				// The window is already closing, so the field is cleared to keep clear() from
				// closing it a second time.
				this.dialog_ = null;
				if (res.id == WindowController.WindowResultId.ok)
				{
					// OK shows the cell log first and runs onCloseLogDialog when that view
					// finishes; any other result runs onCloseLogDialog straight away.
					this.strategy_.hudController_.processViewCellLog(onCloseLogDialog);
				}
				else
				{
					this.onCloseLogDialog();
				}
			});
		
		// Stored so that clear() can close the dialog if the state is left while it is still open.
		this.dialog_ = modalObject.GetComponent<WindowBase>();
	}
	
	/// <summary>
	/// 確認ダイアログ生成
	/// </summary>
	/// <param name="commandId">指揮コマンドID</param>
	/// <param name="command">指揮コマンド名</param>
	/// <param name="callback">コールバック関数</param>
	private void createConfirmDialog(int commandId, string command, Callback callback)
	{
		// The log and back buttons stay disabled until onCloseLogDialog runs, which happens on
		// cancel; on OK this method does not re-enable them.
		this.strategy_.hudController_.logButton_.controlIsEnabled = false;
		this.strategy_.hudController_.backButton_.controlIsEnabled = false;
		
		// Command info is fetched through the reliable RPC queue, and everything below runs in the
		// reply callback, so the window appears only after the server answers.
		ServiceLocator<RpcQueue>.
			Instance.reliable(delegate(object sender) {
				WebApiClient client = (WebApiClient)sender;
				client.getStrategyCommandInfo(command,
				                                  delegate(object comInfoResult) {
					StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
					Hashtable comInfo       = (Hashtable)comInfoResult;
					Hashtable consume       = (Hashtable)comInfo["consumption"];
					Hashtable acquire       = (Hashtable)comInfo["acquire"];
					Hashtable powerData     = (Hashtable)comInfo["cellBattleContribution"];
					// The percentage arrives boxed as a double and is truncated to int, e.g. 42.9
					// becomes 42.
					int contributionPercent = (int)(double)comInfo["contributionPercent"];
					                                  
					Vector2 currentPosition = this.strategy_.map_.PlayerPosition;
					
					StrategyBuildingIcon currentBuildingIcon =
					                       this.strategy_.map_.buildingIconList_.getBuilding(currentPosition);
					
					StrategyBuildingIcon currentTroopIcon =
					                       this.strategy_.map_.buildingIconList_.getTroop(currentPosition);
					                       
					Hashtable forceSizes      = (Hashtable)currentBuildingIcon.Parameter["forceSizes"];
					string buildingId         = (string)currentBuildingIcon.Parameter["buildingId"];
					string terrainId          = (string)currentBuildingIcon.Parameter["terrainId"];
					// The building is shown if the cell has one, and the terrain otherwise: a
					// buildingId of "none" leaves terrainId in place.
					string terrainOrBuildingId= terrainId;
					if ("none" != buildingId)
					{
						terrainOrBuildingId   = buildingId;
					}
				
					string getOccupied        = (string)currentBuildingIcon.Parameter["occupied"];
					string currentTeamName    = this.strategy_.map_.PlayerTeam;
					
					double forceSizeA = 0;
					double forceSizeB = 0;
					if (null != forceSizes)
					{
						forceSizeA = (double)forceSizes["a"];
						forceSizeB = (double)forceSizes["b"];
					}
					
					StrategyCommandTableAccessor stca = Singleton<StrategyCommandTableAccessor>.Instance;
					// pLevel is the absolute proficiency, e.g. -3 becomes 3; it appears in the
					// assault, siege and refuge messages.
					int proficiency = stca.getProficiency(command);
					int pLevel = proficiency;
					if (pLevel < 0)
					{
						pLevel = -pLevel;
					}
					
					// foeA is the opposing team key: "b" when the player is on team "a", and "a"
					// otherwise.
					string foeA = "a";
					if ("a" == currentTeamName)
					{
						foeA = "b";
					}
					
					bool at_base = false;
					// Builds the cell key from the player's coordinates, e.g. (3, 5) gives "x3y5",
					// and reads that cell's per-team player counts from the cached map data.
					// at_base becomes true when the opposing team has at least one player on the
					// cell.
					string atBasePosition = string.Format("x{0}y{1}", currentPosition.x, currentPosition.y);
					Hashtable cellData    = cache.MapData;
					Hashtable cdMap       = (Hashtable)cellData[atBasePosition];
					Hashtable playerCounts= (Hashtable)cdMap["playerCounts"];
					int foeA_count        = (int)(double)playerCounts[foeA];
					if (foeA_count > 0)
					{
						at_base = true;
					}
					
					Hashtable selfData        = cache.SelfData;
					// The player's base is found by the position stored in self data; if no
					// building icon exists there, the callback returns and no confirmation window
					// is shown.
					string basePosition       = (string)selfData["position"];
					StrategyBuildingIcon currentBaseIcon =
												this.strategy_.map_.buildingIconList_.getBuilding(basePosition);
					
					if (null == currentBaseIcon)
					{
						return;
					}
					
					Hashtable baseParam = currentBaseIcon.Parameter;
					OccupiedType type = getOccupiedType(currentTeamName, getOccupied);
					// cellOccupiedType starts from the occupation type and is then overridden. Any
					// opposing players on the cell make it other. With none present, a self-held
					// cell stays self, while unoccupied and enemy-held cells both become none; for
					// example, an enemy-held cell with a foe count of 0 yields none.
					int cellOccupiedType = (int)getOccupiedType(currentTeamName, getOccupied);
					switch(type)
					{
					case OccupiedType.none:
						
						if (false == at_base)
						{
							cellOccupiedType = (int)OccupiedType.none;
						}
						else
						{
							cellOccupiedType = (int)OccupiedType.other;
						}
						break;
						
					case OccupiedType.self:
						
						if (false == at_base)
						{
							cellOccupiedType = (int)OccupiedType.self;
						}
						else
						{
							cellOccupiedType = (int)OccupiedType.other;
						}
						break;
						
					case OccupiedType.other:
						
						if (false == at_base)
						{
							cellOccupiedType = (int)OccupiedType.none;
						}
						else
						{
							cellOccupiedType = (int)OccupiedType.other;
						}
						break;
					}
					
					// Stays true for every command except changeBase, and for changeBase only when
					// the current cell key differs from the stored base.
					bool notAlreadyAtBase = true;
					
					MessageTableAccessor mta = Singleton<MessageTableAccessor>.Instance;
					// The default key is built from the command id and resolved in the final else;
					// the branches below replace it for each named command.
					string message = string.Format("STRATEGY_MSG_COMMAND{0}_CONFIRM", commandId);
					if ("attack" == command)
					{
						// attack picks one of three keys by who holds the cell: the player's team,
						// nobody ("none"), or anyone else. An empty occupied string reaches the
						// last key here, unlike getOccupiedType, which treats it as unoccupied.
						if (currentTeamName == getOccupied)
						{
							message = "STRATEGY_MSG_COMMAND_ATTACK_INFO1";
						}
						else if ("none" == getOccupied)
						{
							message = "STRATEGY_MSG_COMMAND_ATTACK_INFO0";
						}
						else
						{
							message = "STRATEGY_MSG_COMMAND_ATTACK_INFO2";
						}
						
						message = Singleton<MessageTableAccessor>.Instance.getMessage(message);
					}
					else if ("training" == command)
					{
						// training formats its message with the proficiency the command would add,
						// read from the acquire table and truncated to int.
						int power = (int)(double)acquire["proficiency"];
						message = string.Format(mta["STRATEGY_MSG_COMMAND_TRAINING_INFO0"],
						                            power);
					}
					else if ("supply" == command)
					{
						message = "STRATEGY_MSG_COMMAND_SUPPLY_INFO0";
						message = Singleton<MessageTableAccessor>.Instance.getMessage(message);
					}
					else if ("changeBase" == command)
					{
						string base0 = (string)selfData["base"];
						
						message = "STRATEGY_MSG_COMMAND_CHANGEBASE_INFO0";
						
						// changeBase switches to the INFO1 key and clears notAlreadyAtBase when
						// the player already stands on their base cell.
						string selfBase = (string)selfData["base"];
						if (atBasePosition == selfBase)
						{
							notAlreadyAtBase = false;
							message = "STRATEGY_MSG_COMMAND_CHANGEBASE_INFO1";
						}
						
						message = Singleton<MessageTableAccessor>.Instance.getMessage(message);
					}
					else if ("conscript" == command)
					{
						
						HashAccessor selfParam = new HashAccessor(selfData);
						
						int current   = selfParam.getInt("currentForceSize");
						int forceSize = selfParam.getInt("maxForceSize");
						// rest is the room left in the force, e.g. max 100 and current 70 give 30;
						// the message is formatted with a fixed 10 and this rest.
						int rest      = forceSize - current;
						message = string.Format( mta["STRATEGY_MSG_COMMAND_CONSCRIPT_INFO0"],
						                            10,
						                            rest);
					}
					else if ("assault" == command)
					{
						if (currentTeamName == getOccupied)
						{
							message = "STRATEGY_MSG_COMMAND_ASSAULT_INFO1";
						}
						else if ("none" == getOccupied)
						{
							message = "STRATEGY_MSG_COMMAND_ASSAULT_INFO0";
						}
						else
						{
							message = "STRATEGY_MSG_COMMAND_ASSAULT_INFO2";
						}
						
						// assault chooses its key the same way attack does, but formats it with
						// pLevel and contributionPercent instead of a plain lookup.
						message = string.Format( mta[message],
						                            pLevel, contributionPercent);
					}
					else if ("siege" == command)
					{
							// siege and refuge each use a single key, formatted with the same two
							// numbers as assault.
							message = "STRATEGY_MSG_COMMAND_SIEGE_INFO0";
							message = string.Format( mta[message],
							                            pLevel, contributionPercent);
					}
					else if ("refuge" == command)
					{
							message = "STRATEGY_MSG_COMMAND_REFUGE_INFO0";
							message = string.Format( mta[message],
							                            pLevel, contributionPercent);
					}
					else if ("buildCastle" == command)
					{
						message = "STRATEGY_MSG_COMMAND_BUILDING_INFO0";
						message = Singleton<MessageTableAccessor>.Instance.getMessage(message);
					}
					else
					{
						message = Singleton<MessageTableAccessor>.Instance.getMessage(message);
					}
					
					// Everything the StrategyMessageWindow shows travels in this table. The four
					// costs and both power values are passed on as the server sent them, and
					// CellOccupiedType is boxed as a double.
					Hashtable arg = new Hashtable()
					{
						{ "DirectMessage", message },
						{ "Command", command },
						{ "BuildingId", buildingId },
						{ "TerrainId", terrainOrBuildingId },
						{ "PowerA", powerData["a"] },
						{ "PowerB", powerData["b"] },
						{ "GoldCost", consume["gold"] },
						{ "FoodCost", consume["food"] },
						{ "WoodCost", consume["wood"] },
						{ "IronCost", consume["iron"] },
						{ "CellOccupiedType", (double)cellOccupiedType },
						{ "NotAlreadyAtBase", notAlreadyAtBase }
					};
					
					// The navigator character is shown and swiping is blocked while the window is
					// open; the result callback hides the navigator again.
					this.strategy_.hudController_.setNaviCharacter(true);
					this.strategy_.mapCamera_.CanSwipe = false;
					
					GameObject modalObject = ServiceLocator<WindowController>.Instance.
						create("StrategyMessageWindow",
						       string.Empty, 
						       arg, 
						       false,
						       false,
						       false,
						       delegate (WindowController.WindowResult res) {
							this.strategy_.hudController_.setNaviCharacter(false);
							this.dialog_ = null;
							// OK plays the command's voice line, hides the strategize condition
							// button and runs the caller's callback, which sends the command.
							// Cancel restores input mode, buttons and picking through
							// onCloseLogDialog and re-enters commandWait. For any other result id
							// neither branch runs.
							if (res.id == WindowController.WindowResultId.ok)
							{
								this.strategy_.hudController_.playNaviVoice(commandId);
								this.strategy_.cmdButtonReceiver_.tempHideStrategizeConditionButton();
								callback();
							}
							else if (res.id == WindowController.WindowResultId.cancel)
							{
								this.strategy_.hudController_.CommandMode = StrategyHUDController.CommandModeType.input;
								this.onCloseLogDialog();
								transition(new State(commandWait));
							}
						});
					
					// Kept so that clear() can close this window if the machine leaves the state
					// early.
					this.dialog_ = modalObject.GetComponent<WindowBase>();
				});
			});
	}
	
	/// <summary>
	/// 何もしない
	/// </summary>
	/// <returns>遷移先</returns>
	/// <param name="signal">ハンドリングシグナル</param>
	public int none(int signal)
	{
		// Resting state used when the data cache is not ready; it ignores every signal.
		return 0;
	}
	
	/// <summary>
	/// どのコマンドを実行するのか、ユーザ入力待ち
	/// </summary>
	public int commandWait(int signal)
	{
		switch(signal)
		{
		case Signal.Enter:
			// Without a valid data cache there is nothing to read, so the machine parks in none.
			if (false == Singleton<StrategyDataCache>.Valid)
			{
				transition(new State(none));
				return 0;
			}
			
			StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
			Hashtable selfData = cache.SelfData;
			// A dead squad goes straight to error, whose Enter shows the wipeout dialog; a live
			// one gets a fresh moveable region selector.
			if (false == (bool)selfData["isAlive"])
			{
				transition(new State(error));
			}
			else
			{
				moveableRegionSelector_ = new StrategyMoveableRegionSelector(strategy_, ResultType.decide);
			}
			break;
			
		case Signal.Execute:
			if (null != moveableRegionSelector_)
			{
				moveableRegionSelector_.update();
			}
			break;
			
		case Signal.Exit:
			clear();
			break;
			
		// Menu results with empty cases are accepted without a transition. Each other result
		// enters the state that runs that command, and unitRegruit leads to the information state.
		case (int)StrategyHUDController.MenuResult.none:
			break;
			
		case (int)StrategyHUDController.MenuResult.march:
			transition(new State(march));
			break;
			
		case (int)StrategyHUDController.MenuResult.attack:
			transition(new State(battle));
			break;
			
		case (int)StrategyHUDController.MenuResult.training:
			transition(new State(training));
			break;
			
		case (int)StrategyHUDController.MenuResult.conscript:
			transition(new State(recruit));
			break;
			
		case (int)StrategyHUDController.MenuResult.exit:
			break;
			
		case (int)StrategyHUDController.MenuResult.construction:
			transition(new State(building));
			break;
			
		case (int)StrategyHUDController.MenuResult.supply:
			transition(new State(resupply));
			break;
			
		case (int)StrategyHUDController.MenuResult.view:
			break;
			
		case (int)StrategyHUDController.MenuResult.search:
			break;
			
		case (int)StrategyHUDController.MenuResult.siege:
			transition(new State(siege));
			break;
			
		case (int)StrategyHUDController.MenuResult.refuge:
			transition(new State(refuge));
			break;
			
		case (int)StrategyHUDController.MenuResult.entry:
			break;
		
		case (int)StrategyHUDController.MenuResult.information:
			break;
			
		case (int)StrategyHUDController.MenuResult.create:
			break;
			
		case (int)StrategyHUDController.MenuResult.changeBase:
			transition(new State(changeBase));
			break;
			
		case (int)StrategyHUDController.MenuResult.assault:
			transition(new State(assault));
			break;
			
		case (int)StrategyHUDController.MenuResult.strategize:
			transition(new State(strategize));
			break;
		
		case (int)StrategyHUDController.MenuResult.revenge:
			transition(new State(revenge));
			break;
		
		case (int)StrategyHUDController.MenuResult.unitRegruit:
			transition(new State(information));
			break;
		}
		
		return 0;
	}
	
	/// <summary>
	/// 指揮失敗ダイアログ表示
	/// </summary>
	private void onCommandFailed()
	{
		
		// The failure dialog locks turn changes and shows the navigator; on close the navigator is
		// hidden and the log window transition starts with false.
		Hashtable arg = new Hashtable()
		{
			{ "DialogCode", "STRATEGY_MSG_COMMAND_FAILED" }
		};
		
		strategy_.hudController_.setNaviCharacter(true);
		strategy_.hudController_.TurnChangeLock = true;
		
		ServiceLocator<WindowController>.
			Instance.createMessageWindow(MessageWindow.MessageWindowSize.s,
			                             MessageWindow.MessageWindowType.c,
			                             arg, 
			                             true, 
			                             false, 
			                             false, 
			                             delegate(WindowController.WindowResult result) {
				
				strategy_.hudController_.setNaviCharacter(false);
				this.strategy_.hudController_.transitionLogWindow(false);
			});
	}
	
	/// <summary>
	/// 部隊全滅ダイアログ表示
	/// </summary>
	private void onDeadDialog()
	{
		
		Hashtable arg = new Hashtable()
		{
			{ "DialogCode", "STRATEGY_MSG_WORLD_SQUAD_WIPEOUT" }
		};
		
		// The wipeout sound plays before the dialog opens.
		ServiceLocator<SoundPlayer>.Instance.sePlay("se305");
		
		strategy_.hudController_.setNaviCharacter(true);
		strategy_.hudController_.TurnChangeLock = true;
		
		ServiceLocator<WindowController>.
			Instance.createMessageWindow(MessageWindow.MessageWindowSize.s,
			                             MessageWindow.MessageWindowType.c,
			                             arg, 
			                             true, 
			                             false, 
			                             false, 
			                             delegate(WindowController.WindowResult res) {
				                             	
				                             	strategy_.hudController_.setNaviCharacter(false);
				                             	
				// After the dialog closes, a return-to-base command is sent through the reliable
				// queue, and only its reply moves on to the log window.
				ServiceLocator<RpcQueue>.
					Instance.reliable(delegate(object sender) {
						WebApiClient client = (WebApiClient)sender;
						client.sendStrategyCommandReturnBase(delegate(object result) {
							strategy_.hudController_.transitionLogWindow(false);
						});
					});
			});
	}
	
	/// <summary>
	/// errorが実行されたときのハンドリング
	/// </summary>
	private int error(int signal)
	{
		switch(signal)
		{
		case Signal.Enter:
			{
				// isAlive defaults to true when the key is missing, so such a cache shows the
				// generic failure dialog rather than the wipeout one.
				Hashtable selfData = Singleton<StrategyDataCache>.Instance.SelfData;
				bool isAlive = true;
				if (selfData.ContainsKey("isAlive"))
				{
					isAlive = (bool)selfData["isAlive"];
				}
				
				if (false == isAlive)
				{
					onDeadDialog();
				}
				else
				{
					onCommandFailed();
				}
			}
			break;
		// Execute and Exit do nothing; the error state makes no transition of its own.
		case Signal.Execute:
			break;
		case Signal.Exit:
			break;
		}
		
		return 0;
	}
	
	/// <summary>
	/// 進軍の処理
	/// </summary>
	private int march(int signal)
	{
		switch(signal)
		{
		case Signal.Enter:
			// Each march builds a new selector. Its exit callback routes by Result: decide returns
			// to idle with swipe on, cancel returns to command input, and any other value goes to
			// error.
			moveableRegionSelector_ = new StrategyMoveableRegionSelector(strategy_, ResultType.decide);
			moveableRegionSelector_.registerExitCallback(delegate() {
				int result = moveableRegionSelector_.Result;
				
				if (result == ResultType.decide)
				{
					this.strategy_.mapCamera_.CanSwipe = true;
					transition(new State(idle));
				}
				else if (result == ResultType.cancel)
				{
					this.strategy_.hudController_.CommandMode = StrategyHUDController.CommandModeType.input;
					transition(new State(commandWait));
				}
				else
				{
					transition(new State(error));
				}
			});
			break;
		
		case Signal.Execute:
			moveableRegionSelector_.update();
			break;
		
		case Signal.Exit:
			// Dropped once cleared, before the next state's Enter builds its own selector.
			moveableRegionSelector_.clear();
			moveableRegionSelector_ = null;
			break;
		}
		
		return 0;
	}
	
	/// <summary>
	/// 指揮入力開始時の処理
	/// </summary>
	/// <returns>自身の部隊情報アイコン</returns>
	/// <param name="command">発行するコマンド</param>
	private StrategyBuildingIcon enterCommand(string command = "")
	{
		// Finds the player's troop icon at the current map position and starts its waiting
		// display, labelled with the command; the attack-type states pass no name and use the
		// empty default.
		Vector2 currentPosition = strategy_.map_.PlayerPosition;
		StrategyBuildingIcon troopIcon = strategy_.map_.buildingIconList_.getTroop(currentPosition);
		troopIcon.beginWaitingIcon(command);
		
		return troopIcon;
	}
	
	#region プレゼン
	
	/// <summary>
	/// コマンドが終了すると伴にコマンドを実行する
	/// </summary>
	/// <param name="troop">指揮実行部隊</param>
	/// <param name="cmdId">指揮コマンドID</param>
	/// <param name="result">指揮コマンド実行結果</param>
	private void executeCommand(StrategyBuildingIcon troop, int cmdId, object result)
	{
		// The reply is processed only after the troop's waiting icon has finished ending, so the
		// icon is gone before any log or battle scene starts.
		troop.endWaitingIcon(delegate() {
			
			// A false result from the processor sends the machine to error, which picks the
			// failure or the wipeout dialog.
			bool isProcessSuccess = StrategyCommandResultProcessor.process(strategy_, cmdId, result);
			if (true == isProcessSuccess)
			{
				strategy_.mapCamera_.CanSwipe = true;
				// Only the four battle-type commands go on to the direct action log, each passing
				// its name from the shared command name table; other successful commands end here.
				if (cmdId == StrategyCommandButtonReceiver.Command.battle)
				{
					string battleCommand = StrategyCommandButtonReceiver.cmdNameAry_g[cmdId];
					this.processDirectActionLogView(battleCommand);
				}
				else if (cmdId == StrategyCommandButtonReceiver.Command.assault)
				{
					string battleCommand = StrategyCommandButtonReceiver.cmdNameAry_g[cmdId];
					this.processDirectActionLogView(battleCommand);
				}
				else if (cmdId == StrategyCommandButtonReceiver.Command.siege)
				{
					string battleCommand = StrategyCommandButtonReceiver.cmdNameAry_g[cmdId];
					this.processDirectActionLogView(battleCommand);
				}
				else if (cmdId == StrategyCommandButtonReceiver.Command.refuge)
				{
					string battleCommand = StrategyCommandButtonReceiver.cmdNameAry_g[cmdId];
					this.processDirectActionLogView(battleCommand);
				}
			}
			else
			{
				transition(new State(error));
			}
		});
	}
	
	/// <summary>
	/// 指揮終了
	/// </summary>
	private void exitCommand()
	{
	}
	
	/// <summary>
	/// 直接アクションログ表示処理
	/// </summary>
	/// <param name="battleCommand">戦闘コマンド情報</param>
	private void processDirectActionLogView(string battleCommand)
	{
		// 直接アクションを行うので、対戦は即時開始となる。
		Hashtable cellData          = Singleton<StrategyDataCache>.Instance.CellData;
		Hashtable sideCount         = (Hashtable)cellData["playerCounts"];
		Hashtable selfData          = Singleton<StrategyDataCache>.Instance.SelfData;
		string opponentId           = "none";
		// rivalId is optional; without it the opponent stays "none".
		if (selfData.ContainsKey("rivalId"))
		{
			opponentId              = (string)selfData["rivalId"];
		}
		
		// In the "none" branch below this is therefore always false, so the post effect there ends
		// in the action log.
		bool isBattleLog            = opponentId != "none";
		
		this.strategy_.hudController_.CommandMode = StrategyHUDController.CommandModeType.none;
		
		if ("none" == opponentId)
		{
			// Turn changes stay locked until playCommandPostEffect finishes and unlocks them; the
			// coroutine runs on the HUD controller.
			this.strategy_.hudController_.TurnChangeLock = true;
			this.strategy_.hudController_.
				StartCoroutine(this.playCommandPostEffect(
					(string)selfData["command"],
					isBattleLog));
		}
		else
		{
			// With a rival, the battle category, match id and command are stored in shared
			// singletons before the scene changes to the versus battle; the scene change and the
			// BGM stop are both given 0.5.
			BattleCategory.Category stragetyCategory = BattleCategory.Category.Strategy;
			Singleton<BattleCategory>.Instance.category      = stragetyCategory;
	
			BattleStrategyDataCache cache = Singleton<BattleStrategyDataCache>.Instance;
			cache.matchingId = opponentId;
			cache.Command    = battleCommand;
	
			ServiceLocator<StreamingSceneChanger>.Instance.process("vsBattle", 0.5f, null);
			ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.5f);
		}
	}

	/// <summary>
	/// 指揮ポストエフェクト再生
	/// </summary>
	/// <returns>コルーチン</returns>
	/// <param name="command">指揮名</param>
	/// <param name="isBattleLog">戦査結果画面を見るか否か</param>
	private IEnumerator playCommandPostEffect(string command, bool isBattleLog)
	{
		// The effect gets a fresh GameObject named after the component type and is played against
		// the HUD controller's transform.
		StrategyEffectController effectIcon =
			new GameObject(typeof(StrategyEffectController).Name).AddComponent<StrategyEffectController>();
		
		effectIcon.play(this.strategy_,
		                this.strategy_.hudController_.transform,
		                Quaternion.identity,
		                command);
		
		bool isFinish = false;
		// stop's callback only sets a flag, and the loop below yields one frame at a time until
		// the flag is set.
		effectIcon.stop(null,
		                delegate() {
			isFinish = true;
		});
		
		while (false == isFinish)
		{
			yield return null;
		}
		
		// Once the effect is done, the turn lock and the effect flag are released and input mode
		// is restored before the log view opens.
		this.strategy_.hudController_.TurnChangeLock = false;
		this.strategy_.hudController_.IsEffectPlaying = false;
		this.strategy_.hudController_.CommandMode = StrategyHUDController.CommandModeType.input;
		
		// Both log views get an empty callback, so nothing here waits for them to close.
		if (isBattleLog)
		{
			this.strategy_.hudController_.
				processBattleLog(delegate() {/* ダミーコールバック */});
		}
		else
		{
			this.strategy_.hudController_.
				processActionLog(delegate() {/* ダミーコールバック */});
		}
	}
	
	#endregion // プレゼン
	
	#region 攻撃

	/// <summary>
	/// 確認ダイアログ
	/// </summary>
	/// <returns>ハンドリング状態</returns>
	/// <param name="signal">状態遷移シグナル</param>
	private int battle(int signal)
	{
		switch(signal)
		{
		case Signal.Enter:
			// Enter only opens the confirmation; the lambda runs on OK and sends the attack as an
			// intercept command. Exit calls exitCommand, which has an empty body.
			this.createConfirmDialog(
			StrategyCommandButtonReceiver.Command.battle,
			"attack",
			delegate() {
				StrategyBuildingIcon troop = this.enterCommand();
				
				ServiceLocator<RpcQueue>.
					Instance.reliable(delegate(object sender) {
						WebApiClient client = (WebApiClient)sender;
						
						// The server reply goes to executeCommand together with the troop icon
						// captured before sending.
						client.sendStrategyCommandIntercept("attack",
						                                    delegate(object result) {
							this.executeCommand(troop, StrategyCommandButtonReceiver.Command.battle, result);
						});
					});
			});
			break;

		case Signal.Execute:
			break;

		case Signal.Exit:
			this.exitCommand();
			break;
		}
		
		return 0;
	}
	
	#endregion // 攻撃
	
	#region 急襲

	/// <summary>
	/// 確認ダイアログ
	/// </summary>
	/// <returns>ハンドリング状態</returns>
	/// <param name="signal">状態遷移シグナル</param>
	private int assault(int signal)
	{
		switch(signal)
		{
		case Signal.Enter:
			// Same flow as battle, but with the "assault" intercept command and its own command
			// id.
			this.createConfirmDialog(
			StrategyCommandButtonReceiver.Command.assault,
			"assault",
			delegate() {
				StrategyBuildingIcon troop = this.enterCommand();
				
				ServiceLocator<RpcQueue>.
				Instance.reliable(delegate(object sender) {
					WebApiClient client = (WebApiClient)sender;
					
					client.sendStrategyCommandIntercept("assault",
					                                    delegate(object result) {
						this.executeCommand(troop, StrategyCommandButtonReceiver.Command.assault, result);
					});
				});
			});
			break;
			
		case Signal.Execute:
			break;
			
		case Signal.Exit:
			this.exitCommand();
			break;
		}
		
		return 0;
	}
	
	#endregion // 急襲

	#region 包囲

	/// <summary>
	/// 確認ダイアログ
	/// </summary>
	/// <returns>ハンドリング状態</returns>
	/// <param name="signal">状態遷移シグナル</param>
	private int siege( int signal)
	{
		switch(signal)
		{
		case Signal.Enter:
			// Same flow as battle, with the "siege" intercept command.
			this.createConfirmDialog(
			StrategyCommandButtonReceiver.Command.siege,
			"siege",
			delegate() {
				StrategyBuildingIcon troop = this.enterCommand();
				
				ServiceLocator<RpcQueue>.
				Instance.reliable(delegate(object sender) {
					WebApiClient client = (WebApiClient)sender;
					
					client.sendStrategyCommandIntercept("siege",
					                                    delegate(object result) {
						this.executeCommand(troop, StrategyCommandButtonReceiver.Command.siege, result);
					});
				});
			});
			break;
		case Signal.Execute:
			break;
		case Signal.Exit:
			this.exitCommand();
			break;
		}
		
		return 0;
	}
	
	/// <summary>
	/// 確認ダイアログ
	/// </summary>
	/// <returns>ハンドリング状態</returns>
	/// <param name="signal">状態遷移シグナル</param>
	private int refuge(int signal)
	{
		switch(signal)
		{
		case Signal.Enter:
			// Same flow as battle, with the "refuge" intercept command.
			this.createConfirmDialog(
			StrategyCommandButtonReceiver.Command.refuge,
			"refuge",
			delegate() {
				StrategyBuildingIcon troop = this.enterCommand();
				
				ServiceLocator<RpcQueue>.
				Instance.reliable(delegate(object sender) {
					WebApiClient client = (WebApiClient)sender;
					
					client.sendStrategyCommandIntercept("refuge",
					                                    delegate(object result) {
						this.executeCommand(troop, StrategyCommandButtonReceiver.Command.refuge, result);
					});
				});
			});
			break;
		case Signal.Execute:
			break;
		case Signal.Exit:
			this.exitCommand();
			break;
		}
		
		return 0;
	}
	#endregion // 包囲
	
	#region 訓練
	/// <summary>
	/// 確認ダイアログ
	/// </summary>
	/// <returns>ハンドリング状態</returns>
	/// <param name="signal">状態遷移シグナル</param>
	private int training(int signal)
	{
		switch(signal)
		{
		case Signal.Enter:
			// Training names its waiting icon and uses its own send call instead of the intercept
			// one.
			this.createConfirmDialog(
			StrategyCommandButtonReceiver.Command.training,
			"training",
			delegate() {
				StrategyBuildingIcon troop = this.enterCommand("training");
				
				ServiceLocator<RpcQueue>.
					Instance.reliable(delegate(object sender) {
						WebApiClient client = (WebApiClient)sender;
						
						client.sendStrategyCommandTraining(delegate(object result) {
							this.executeCommand(troop, StrategyCommandButtonReceiver.Command.training, result);
						});
					});
			});
			break;
			
		case Signal.Execute:
			break;
			
		case Signal.Exit:
			this.exitCommand();
			break;
		}
		
		return 0;
	}
	#endregion // 訓練

	#region 徴兵
	/// <summary>
	/// 確認ダイアログ
	/// </summary>
	/// <returns>ハンドリング状態</returns>
	/// <param name="signal">状態遷移シグナル</param>
	private int recruit(int signal)
	{
		switch(signal)
		{
		case Signal.Enter:
			// The recruit state sends "conscript"; its confirmation text shows the room left in
			// the force.
			this.createConfirmDialog(
			StrategyCommandButtonReceiver.Command.recruit,
			"conscript",
			delegate() {
				StrategyBuildingIcon troop = this.enterCommand("conscript");
				
				ServiceLocator<RpcQueue>.
					Instance.reliable(delegate(object sender) {
						WebApiClient client = (WebApiClient)sender;
						
						client.sendStrategyCommandConscript(delegate(object result) {
							this.executeCommand(troop, StrategyCommandButtonReceiver.Command.recruit, result);
						});
					});
			});
			break;
			
		case Signal.Execute:
			break;
			
		case Signal.Exit:
			this.exitCommand();
			break;
		}
		
		return 0;
	}
	#endregion

	#region 補給
	/// <summary>
	/// 確認ダイアログ
	/// </summary>
	/// <returns>ハンドリング状態</returns>
	/// <param name="signal">状態遷移シグナル</param>
	private int resupply(int signal)
	{
		switch(signal)
		{
		case Signal.Enter:
			// Resupply sends "supply" with its own send call; its confirmation uses the SUPPLY
			// message key.
			this.createConfirmDialog(
				StrategyCommandButtonReceiver.Command.resupply,
				"supply",
				delegate() {
				StrategyBuildingIcon troop = this.enterCommand("supply");
				
				ServiceLocator<RpcQueue>.
					Instance.reliable(delegate(object sender) {
						WebApiClient client = (WebApiClient)sender;
						
						client.sendStrategyCommandSupply(delegate(object result) {
							this.executeCommand(troop, StrategyCommandButtonReceiver.Command.resupply, result);
						});
					});
			});
			break;
			
		case Signal.Execute:
			break;
			
		case Signal.Exit:
			this.exitCommand();
			break;
		}
		
		return 0;
	}
	#endregion

	#region 帰投
	/// <summary>
	/// 確認ダイアログ
	/// </summary>
	/// <returns>ハンドリング状態</returns>
	/// <param name="signal">状態遷移シグナル</param>
	private int changeBase(int signal)
	{
		switch(signal)
		{
		case Signal.Enter:
			// changeBase confirms with a text that depends on whether the player already stands on
			// their base cell.
			this.createConfirmDialog(
				StrategyCommandButtonReceiver.Command.changeBase,
				"changeBase",
				delegate() {
				StrategyBuildingIcon troop = this.enterCommand("changeBase");
				
				ServiceLocator<RpcQueue>.
				Instance.reliable(delegate(object sender) {
					WebApiClient client = (WebApiClient)sender;
					
					client.sendStrategyCommandChangeBase(delegate(object result) {
						this.executeCommand(troop,
						                    StrategyCommandButtonReceiver.Command.changeBase,
						                    result);
					});
				});
			});
			break;
		case Signal.Execute:
			break;
		case Signal.Exit:
			this.exitCommand();
			break;
		}
		
		return 0;
	}
	#endregion
	
	#region 作戦
	/// <summary>
	/// 作戦
	/// </summary>
	/// <returns>ハンドリング状態</returns>
	/// <param name="signal">状態遷移シグナル</param>
	private int strategize(int signal)
	{
		switch(signal)
		{
		case Signal.Enter:
			// Strategize hands region choice to a strategize selector that receives this instance.
			// Its exit callback re-enables the log and strategize condition buttons, then routes
			// by Result the same way march does.
			this.strategizeRegionSelector_ = 
				new StrategyStrategizeRegionSelector(this.strategy_,
				                                     StrategyCommandButtonReceiver.Command.strategize,
				                                     this);
			this.strategizeRegionSelector_.registerExitCallback(delegate() {
				this.strategy_.hudController_.logButton_.controlIsEnabled = true;
				this.strategy_.hudController_.commandDialog_.receiver_.setEnableStrategizeConditionButton(true);
				
				int result = this.strategizeRegionSelector_.Result;
				
				if (result == ResultType.decide)
				{
					this.strategy_.mapCamera_.CanSwipe = true;
					transition(new State(idle));
				}
				else if (result == ResultType.cancel)
				{
					this.strategy_.hudController_.CommandMode = StrategyHUDController.CommandModeType.input;
					transition(new State(commandWait));
				}
				else
				{
					transition(new State(error));
				}
				
				// The field is nulled only after the transition call, so it is still set while
				// that call runs.
				this.strategizeRegionSelector_ = null;
			});
			break;
		
		case Signal.Execute:
			this.strategizeRegionSelector_.update();
			break;
		
		case Signal.Exit:
			// Exit clears the selector without nulling it; the exit callback does the nulling.
			this.strategizeRegionSelector_.clear();
			break;
		}
		
		return 0;
	}
	#endregion // 作戦
	
	#region 建築

	/// <summary>
	/// 確認ダイアログ
	/// </summary>
	/// <returns>ハンドリング状態</returns>
	/// <param name="signal">状態遷移シグナル</param>
	private int building(int signal)
	{
		switch(signal)
		{
		case Signal.Enter:
			this.createConfirmDialog(
				StrategyCommandButtonReceiver.Command.castellation,
				"buildCastle",
				delegate() {
				StrategyBuildingIcon troop = this.enterCommand("buildCastle");
				
				ServiceLocator<RpcQueue>.
				Instance.reliable(delegate(object sender) {
					WebApiClient client = (WebApiClient)sender;
					
					client.sendStrategyCommandBuildCastle(delegate(object result) {
						this.executeCommand(troop, StrategyCommandButtonReceiver.Command.castellation, result);
					});
				});
			});
			break;
		case Signal.Execute:
			break;
		case Signal.Exit:
			this.exitCommand();
			break;
		}
		
		return 0;
	}
	#endregion // 建築
	
	/// <summary>
	/// 雪辱
	/// </summary>
	/// <returns>ハンドリング状態</returns>
	/// <param name="signal">状態遷移シグナル</param>
	private int revenge(int signal)
	{
		switch(signal)
		{
		case Signal.Enter:
			// Same flow as strategize, but with the revenge command id.
			this.strategizeRegionSelector_ = 
				new StrategyStrategizeRegionSelector(this.strategy_,
				                                     StrategyCommandButtonReceiver.Command.revenge,
				                                     this);
			this.strategizeRegionSelector_.registerExitCallback(delegate() {
				this.strategy_.hudController_.logButton_.controlIsEnabled = true;
				this.strategy_.hudController_.commandDialog_.receiver_.setEnableStrategizeConditionButton(true);
				
				int result = this.strategizeRegionSelector_.Result;
				
				if (result == ResultType.decide)
				{
					this.strategy_.mapCamera_.CanSwipe = true;
					transition(new State(idle));
				}
				else if (result == ResultType.cancel)
				{
					this.strategy_.hudController_.CommandMode = StrategyHUDController.CommandModeType.input;
					transition(new State(commandWait));
				}
				else
				{
					transition(new State(error));
				}
				
				this.strategizeRegionSelector_ = null;
			});
			break;
		
		case Signal.Execute:
			this.strategizeRegionSelector_.update();
			break;
		
		case Signal.Exit:
			this.strategizeRegionSelector_.clear();
			break;
		}
		
		return 0;
	}
	
	#region 情報
	/// <summary>
	/// 確認ダイアログ
	/// </summary>
	/// <returns>ハンドリング状態</returns>
	/// <param name="signal">状態遷移シグナル</param>
	private int information(int signal)
	{
		switch(signal)
		{
		case Signal.Enter:
			// Information mode lets the player pick map icons; each pick stores the icon and opens
			// the log confirmation through onPickupIcon.
			this.iconSelector_ = new StrategyIconSelector(strategy_, false, false);
			this.iconSelector_.process(onPickupIcon);
			
			MessageTableAccessor mta = Singleton<MessageTableAccessor>.Instance;
			this.strategy_.hudController_.visibleGuideMessage(
				mta.getMessage("STRATEGY_MSG_COMMAND_INFO_INFO0"));
			
			// Clicking empty space ends information mode. The exit signal clears the icon
			// selector, then input mode, the guide message, the buttons and picking are restored
			// before the machine returns to commandWait.
			this.iconSelector_.EmptyClickCallback = delegate() {
				this.call((int)StrategyHUDController.MenuResult.exit);
				this.strategy_.hudController_.CommandMode = StrategyHUDController.CommandModeType.input;
				this.strategy_.hudController_.unvisibleGuideMessage();
				this.onCloseLogDialog();
				transition(new State(commandWait));
				this.strategy_.hudController_.logButton_.controlIsEnabled = true;
			};
			break;
			
		case Signal.Execute:
			this.iconSelector_.update();
			break;
			
		case Signal.Exit:
			this.iconSelector_.clear();
			this.exitCommand();
			break;

		// The exit signal tears down picking the same way Exit does.
		case (int)StrategyHUDController.MenuResult.exit:
			this.iconSelector_.clear();
			this.exitCommand();
			break;
		}
		
		return 0;
	}
	#endregion // 情報
	
	#region 内部関数
	
	/// <summary>
	/// 所属状態
	/// </summary>
	/// <returns>所属状態</returns>
	/// <param name="team">チーム名</param>
	/// <param name="occupied">所属名</param>
	private OccupiedType getOccupiedType(string team, string occupied)
	{
		// Empty and "none" both count as unoccupied; otherwise ownership is a plain string compare
		// with the team, e.g. team "a" and occupied "b" give other.
		if ((string.Empty == occupied) || ("none" == occupied))
		{
			return OccupiedType.none;
		}

		return (team == occupied ? OccupiedType.self : OccupiedType.other);
	}
	#endregion // 内部関数
}
