/*
 * Runs the march destination picker as a state machine on StrategyFSMBase. The constructor enables
 * the HUD log and back buttons, presets Result to cancel and enters idle, which builds map markers
 * through an icon selector and polls it each frame. Tapping another cell stores the icon and moves
 * to confirm, whose entry queues a route trace and then a march info request; when both answer,
 * StrategyMessageWindow opens with the time, route length, costs and powers. Choosing ok sends the
 * march and ends with Result decide or error, while cancel restores the HUD and returns to idle.
 * clear tears down the selector, the guide message and any open dialog.
 */
using System.Collections;
using UnityEngine;

public class StrategyMoveableRegionSelector : StrategyFSMBase
{
	public class ResultType
	{
		/// <summary>
		/// error, decide and cancel are the values stored in Result; cancel is also sent as a
		/// signal through call and handled in idle.
		/// </summary>
		public const int error	= -1;
		public const int none	= 0;
		public const int decide	= 1;
		public const int cancel	= 2;
	}
	
	public int Result { get; private set; }
	public StrategyIconSelector iconSelector_;
	private StrategyBuildingIcon selectIcon_;
	private Vector2 decidePosition_;
	private Vector2 basePosition_;
	private WindowBase dialog_;
	private int commandId_;

	public StrategyMoveableRegionSelector(Strategy strategy, int cmdId) : base(strategy)
	{
		strategy_.hudController_.logButton_.controlIsEnabled = true;
		strategy_.hudController_.backButton_.controlIsEnabled = true;
		// Result stays cancel unless setResult runs or idle receives the cancel signal.
		Result = ResultType.cancel;
		
		commandId_ = cmdId;
		string commandName = StrategyCommandButtonReceiver.cmdNameAry_g[commandId_];
		
		basePosition_ = strategy.map_.PlayerPosition;
		
		transition(idle);
	}
	
	public void clear()
	{
		// clear can run repeatedly, because each field is checked or nulled, so a second call only
		// resets the HUD again.
		if (iconSelector_ != null)
		{
			iconSelector_.destroyMapMarkers();
			iconSelector_.clear();
		}
		iconSelector_ = null;

		strategy_.hudController_.BackButtonOverride = null;
		strategy_.hudController_.unvisibleGuideMessage();
		
		if (null != dialog_)
		{
			// Nulled right away so that a later clear does not close the same dialog again.
			dialog_.StartCoroutine(dialog_.close(0.0f));		
			dialog_ = null;
		}
	}

	//////////////////////////////
	// 行動区間を選択中
	//////////////////////////////
	private int idle( int signal )
	{
		switch (signal)
		{
		case FSMBase.Signal.Enter:
			MessageTableAccessor commonMessageTable = Singleton<MessageTableAccessor>.Instance;
			iconSelector_ = new StrategyIconSelector(strategy_, false, false);
			StrategyDataCache dataCache = Singleton<StrategyDataCache>.Instance;
			Hashtable selfData = dataCache.SelfData;
			string teamSide = (string)selfData["team"];
			// The team comes from the cached self data, and onPickupIcon is the tap callback.
			iconSelector_.process(teamSide, onPickupIcon);
			iconSelector_.createMapMarkers();
			break;
		case FSMBase.Signal.Execute:
			iconSelector_.update();
			break;
		// Leaving idle for confirm tears the selector down; returning to idle runs Enter again and
		// rebuilds it.
		case FSMBase.Signal.Exit:
			clear();
			break;
		// Reached through call from onPickupIcon when the player's own cell is tapped; it ends the
		// whole selector with cancel.
		case ResultType.cancel:
			clear();
			Result = ResultType.cancel;
			exit();
			break;
		}
		return 0;
	}

	//////////////////////////////
	// 確認ダイアログ表示中
	//////////////////////////////
	private int confirm( int signal )
	{
		switch (signal)
		{
		case FSMBase.Signal.Enter: createConfirmDialog(); break;
		case FSMBase.Signal.Execute: break;
		case FSMBase.Signal.Exit: break;
		}
		return 0;
	}

	//////////////////////////////
	// エラーダイアログ表示中
	//////////////////////////////
	private int error( int signal )
	{
		switch (signal)
		{
		case FSMBase.Signal.Enter: createConfirmDialog(); break;
		case FSMBase.Signal.Execute: break;
		case FSMBase.Signal.Exit: break;
		}
		return 0;
	}

	/// <summary>
	/// アイコンがタップされたときのコールバック
	/// </summary>
	public bool onPickupIcon(StrategyBuildingIcon icon)
	{
		// Vector2 equality in Unity is approximate, so grid positions match within a tiny
		// tolerance.
		if(icon.GridPosition == strategy_.map_.PlayerPosition)
		{
			call(ResultType.cancel);
			return true;
		}

		// Stored before the transition because confirm's Enter reads selectIcon_ in
		// createConfirmDialog.
		selectIcon_ = icon;
		transition(confirm);
		return true;
	}

	/// <summary>
	/// 行軍中にアイコンをクリックした時のデリゲート
	/// </summary>
	public bool pickupDuringMarch(StrategyBuildingIcon icon)
	{
		return false;
	}
	
	/// <summary>
	/// マーチ確認ダイアログ作成
	/// </summary>
	private void createConfirmDialog()
	{
		// The HUD stays locked while the requests run; the dialog's cancel branch or
		// executeCommand turns the buttons back on.
		strategy_.hudController_.CommandMode = StrategyHUDController.CommandModeType.none;
		strategy_.hudController_.logButton_.controlIsEnabled = false;
		strategy_.hudController_.backButton_.controlIsEnabled = false;
		selectIcon_.beginWaitingIcon();
		Vector2 pos = selectIcon_.GridPosition;
		// The requests are nested: the route trace runs first, then the march command info. The
		// dialog is built only after both answer and the waiting icon ends, and pos is copied from
		// the icon before any request.
		ServiceLocator<RpcQueue>.Instance.reliable((sender)=>{
			WebApiClient client = (WebApiClient)sender;
			client.getStrategyCommandTraceRoute((int)pos.x, (int)pos.y, (result)=>{
				client.getStrategyCommandInfo("march", (comInfoResult)=>{
					Hashtable comInfoResultHash = (Hashtable)comInfoResult;
					
					selectIcon_.endWaitingIcon(()=> {

						// 取得したデータから各パラメータを取得
						Hashtable hash = (Hashtable)result;
						bool reachable = (bool)hash["reachable"];
						StrategyDataCache dataCache = Singleton<StrategyDataCache>.Instance;
						Hashtable selfData = dataCache.SelfData;
						// The route is cached in self data so executeCommand can play the route
						// guide from it after the march is sent.
						selfData["route"] = hash["route"];
						
						Hashtable route = (Hashtable)hash["route"];
						for (uint i = 0; i < (uint)route.Count; i++)
						{
							string point = (string)route[i.ToString()];
							point += string.Empty;
						}
						
						Hashtable selectChipData = strategy_.map_.iconField_.getChip(pos);
						string terrainId = (string)selectChipData["terrainId"];

						// ダイアログ作成
						int routeLength = ((Hashtable)hash["route"]).Count;
						// Numbers in the response are boxed doubles, so they are unboxed as double
						// before being truncated to int: 125.0 becomes 125.
						createConfirmDialog(
							(int)(double)hash["coolTime"],
							(int)(double)hash["seqId"],
							(Hashtable)comInfoResultHash["consumption"],
							(Hashtable)comInfoResultHash["cellBattleContribution"],
							terrainId,
							routeLength,
							pos,
							reachable
						);
					});
				});
			});
		});
	}
	
	private string getMarchMessageId()
	{
		return "STRATEGY_MSG_COMMAND_MARCH_INFO1";
	}
	
	private void createConfirmDialog(int sec, int seqId, Hashtable consumption, Hashtable cellBattleContribution, string terrainId, int routeLength, Vector2 endPos, bool reachable)
	{
		strategy_.mapCamera_.CanSwipe = false;

		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;

		// メッセージ作成
		int hour = sec / 3600;
		int minutes = (sec % 3600) / 60;
		int seconds = sec - (60 * minutes + 3600 * hour);
		string timeStr = (hour > 0) ? string.Format(messageTable["STRATEGY_MSG_CONFIRM_COMMAND1_HOUR_MINUTES"], hour, minutes)
									: string.Format(messageTable["STRATEGY_MSG_CONFIRM_COMMAND1_MINUTES"], minutes);
		strategy_.hudController_.setNaviCharacter(true);
		string buildingId = (string)selectIcon_.Parameter["buildingId"];
		string iconTerrainId = (string)selectIcon_.Parameter["terrainId"];
		string terrainHash = iconTerrainId;
		// A building id other than none replaces the terrain id, and the window uses this value to
		// look up the battle rule.
		if("none" != buildingId)
		{
			terrainHash = buildingId;
		}
		Hashtable forceSizesKey = (Hashtable)selectIcon_.Parameter["forceSizes"];

		// 目的地座標からメッセージIDを求める
		string key = string.Format("x{0}y{1}", endPos.x, endPos.y);
		StrategyLayoutMessageTableAccessor strategyDestinationMessageTable = Singleton<StrategyLayoutMessageTableAccessor>.Instance;
		string destinationMessageId = strategyDestinationMessageTable[key];

		string message = string.Format(messageTable[getMarchMessageId()], routeLength, destinationMessageId, 60 * hour + minutes, seconds);
		if(!reachable)
		{
			// Unreachable targets get a fixed message, and the window also disables yes from the
			// Reachable flag.
			message = messageTable["STRATEGY_MSG_COMMAND_MARCH_UNREACHABLE"];
		}
		
		// These keys match what StrategyMessageWindow.setup reads, and Command march turns on its
		// resource and reach checks.
		Hashtable param = new Hashtable {
			{ "DirectMessage", message },
			{ "Command", "march" },
			{ "BuildingId", buildingId },
			{ "TerrainId", terrainHash },
			{ "PowerA", cellBattleContribution["a"]},
			{ "PowerB", cellBattleContribution["b"]},
			{ "GoldCost", consumption["gold"]},
			{ "FoodCost", consumption["food"]},
			{ "WoodCost", consumption["wood"]},
			{ "IronCost", consumption["iron"]},
			{ "Reachable", reachable},
		};

		// ダイアログ表示
		GameObject dialog = ServiceLocator<WindowController>.Instance.create(
			"StrategyMessageWindow",
			string.Empty,
			param,
			false,
			false,
			false,
			(WindowController.WindowResult res) => {
				strategy_.hudController_.setNaviCharacter(false);
				dialog_ = null;
				// ok sends the march, while cancel reopens the HUD and returns to idle so another
				// cell can be picked.
				if (res.id == WindowController.WindowResultId.ok)
				{
					strategy_.hudController_.CommandMode = StrategyHUDController.CommandModeType.none;
					strategy_.hudController_.playNaviVoice(commandId_);
					strategy_.cmdButtonReceiver_.tempHideStrategizeConditionButton();
					executeCommand(seqId);
				}
				else if (res.id == WindowController.WindowResultId.cancel)
				{
					strategy_.hudController_.CommandMode = StrategyHUDController.CommandModeType.input;
					strategy_.hudController_.logButton_.controlIsEnabled = true;
					strategy_.hudController_.backButton_.controlIsEnabled = true;
					strategy_.mapCamera_.CanSwipe = true;
					transition(idle);
				}
			}
		);
		// Kept so clear can close the dialog if the selector is torn down while it is open; the
		// result callback nulls it again.
		dialog_ = dialog.GetComponent<WindowBase>();
	}
	
	/// <summary>
	/// マーチ実行API呼び出し
	/// </summary>
	private void executeCommand(int seqId)
	{
		//対象のアイコンに実行中であることを示すアニメを付与
		selectIcon_.beginWaitingIcon("march");
		ServiceLocator<RpcQueue>.Instance.reliable((sender)=>{
			WebApiClient client = (WebApiClient)sender;
			client.sendStrategyCommandRouteMarch(seqId, (result)=>{
				selectIcon_.endWaitingIcon(()=>{
					strategy_.mapCamera_.CanSwipe = true;
					strategy_.hudController_.logButton_.controlIsEnabled = true;
					strategy_.hudController_.backButton_.controlIsEnabled = true;
					// process reports success, so its negation is the error flag. setResult sets
					// Result and exits before the route guide below plays.
					setResult(!StrategyCommandResultProcessor.process(strategy_, commandId_, result));

					StrategyDataCache dataCache = Singleton<StrategyDataCache>.Instance;
					Hashtable selfData = dataCache.SelfData;
					strategy_.map_.buildingIconList_.playMarchRuteGuide((Hashtable)selfData["route"]);
				});
			});
		});
	}

	private void setResult(bool isError)
	{
		if(!isError)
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
