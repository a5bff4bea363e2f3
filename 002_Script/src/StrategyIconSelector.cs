/*
 * Lets the player pick a building icon on the strategy map by touch, using a small state machine
 * with idle, onSelection and onSelected states. process stores a callback and enters onSelection,
 * whose Execute runs onPickupAndSelection every tick: a raycast picks the icon under the touch,
 * highlights it, moves the map cursor and refreshes the cell information HUD. Tapping a selectable
 * highlighted icon plays a sound, resets colors and enters onSelected, which hands the icon to the
 * callback. Strategize mode checks icons against the team's strategize position, march mode checks
 * occupancy. A click on bare ground runs EmptyClickCallback instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StrategyIconSelector : StrategyFSMBase
{
	public delegate bool Callback(StrategyBuildingIcon icon);
	public delegate void CancelCallback();

	/// <summary>
	/// Starts in idle so nothing is picked until process is called, and hides the cell information
	/// HUD.
	/// </summary>
	public StrategyIconSelector(Strategy stragegy, bool strategizeMode = false ,bool revengeMode = false) : base(stragegy)
	{
		strategizeMode_ = strategizeMode;
		revengeMode_ = revengeMode;
		picker_ = new StrategyBuildingIconPicker();
		picker_.setup(stragegy.mapCamera_.GetComponent<Camera>());
		
		transition(new State(idle));
		gestureEvent_ = ServiceLocator<GestureEvent>.Instance;

		strategy_.hudController_.cellInformation_.gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// Passed as the fade time to every changeColor call in this class.
	/// </summary>
	private const float fadeTime_g = 0f;
	private static readonly Color originColor_ = Color.white;
	/// <summary>
	/// Highlight for the icon under the touch; originColor_ is what restores an icon when it stops
	/// being pointed at.
	/// </summary>
	private static readonly Color pointingColor_ = new Color(2f, 2f, 2f, 1f);
	
	private static float mapMarkerYOffset_ = 42.519f;
	private static float mapMarkerZ_ = -115f;

	StrategyBuildingIconPicker picker_;

	StrategyBuildingIcon selectBuilding_;
	StrategyBuildingIcon lastSelectBuilding_;
	Callback callback_;
	CancelCallback emptyClickCallback_;

	bool strategizeMode_;
	bool revengeMode_;

	GameObject mapMarkerObject_;
	List<GameObject> mapMarkerList_ = new List<GameObject>();

	private GestureEvent	gestureEvent_;
	/// <summary>
	/// Flipped by each hold gesture; while true the HUD follows the picked icon every tick.
	/// </summary>
	bool isHold_	= false;
	bool isGridInHold_ = false;
	/// <summary>
	/// Empty means no team filter; set by both process overloads and reused when selection
	/// restarts.
	/// </summary>
	string selfTeam_	= string.Empty;

	/// <summary>
	/// Touch position at touch start, compared on release to tell a click from a swipe.
	/// </summary>
	Vector2 startSwipeCursorPos_= Vector2.zero;

	/// <summary>
	/// The four orthogonal neighbours checked by isCanOccupy, e.g. center (3,5) checks (3,4),
	/// (2,5), (4,5) and (3,6).
	/// </summary>
	static readonly Vector2[]	cellOffsetMatrix_g = new Vector2[]{
		new Vector2( 0,-1),
		new Vector2(-1, 0),
		new Vector2( 1, 0),
		new Vector2( 0, 1)
	};

	public bool IsHold
	{
		get{ return isHold_;}
		set{ isHold_ = value;}
	}

	public CancelCallback EmptyClickCallback
	{
		set{ emptyClickCallback_ = value;}
	}

	void OnDestroy()
	{
		// Markers are only torn down outside strategize mode.
		if(strategizeMode_ == false){
			destroyMapMarkers();
		}
	}

	public void process(Callback callback)
	{
		callback_ = callback;
		selfTeam_ = string.Empty;
		transition(new State(onSelection));
	}

	/// <summary>
	/// 自分のチームは選択しない
	/// </summary>
	public void process(string team, Callback callback)
	{
		callback_ = callback;
		selfTeam_ = team;
		transition(new State(onSelection));
	}

	/// <summary>
	/// Restores the original color of both the current and previous picks, forgets them and
	/// force-hides the HUD.
	/// </summary>
	public void clear()
	{
		if(null != lastSelectBuilding_){
			lastSelectBuilding_.changeColor(originColor_, fadeTime_g);
			lastSelectBuilding_ = null;
		}
		if(null != selectBuilding_){
			selectBuilding_.changeColor(originColor_, fadeTime_g);
			selectBuilding_ = null;
		}

		strategy_.hudController_.cellInformation_.forceHide();
	}

	/// <summary>
	/// Null is never selectable; otherwise the rule depends on the mode given to the constructor.
	/// </summary>
	bool isSelectableIcon(StrategyBuildingIcon icon)
	{
		if(null == icon){return false;}

		bool selectable = false;
		if(strategizeMode_){
			selectable = isStrategizeSelectableIcon(icon);
		}
		else{
			selectable = isMarchSelectableIcon(icon);
		}
		return selectable;
	}

	bool isMarchSelectableIcon(StrategyBuildingIcon icon)
	{
		// Passes an empty team, so this returns true for any icon, including null.
		return isMarchSelectableIconTeamGeneral(icon, string.Empty);
	}

	/// <summary>
	/// Empty team gives true before the null check; otherwise the player's own cell is rejected,
	/// and any other cell passes if it or one of its four neighbours is occupied by the team. Cells
	/// are compared as "x{0}y{1}" strings, e.g. (3,5) becomes "x3y5".
	/// </summary>
	bool isMarchSelectableIconTeamGeneral(StrategyBuildingIcon icon, string selfTeam)
	{
		if(string.Empty == selfTeam){
			return true;
		}
		if(null == icon){return false;}

		Vector2 playerCell = strategy_.map_.PlayerPosition;
		string  playerPos = string.Format("x{0}y{1}", playerCell.x, playerCell.y);

		Vector2 iconCell = icon.GridPosition;
		string iconPos = string.Format("x{0}y{1}", iconCell.x, iconCell.y);
		
		bool isSelfCell = playerPos == iconPos;
		if(false == isSelfCell)
		{
			Hashtable parameter = icon.Parameter;
			if(selfTeam == (string)parameter["occupied"]){return true;}

			return isCanOccupy(icon.GridPosition, selfTeam);
		}
		return false;
	}

	/// <summary>
	/// Uses the team from the cached self data rather than selfTeam_.
	/// </summary>
	bool isMarchSelectableIconTeamAccurate(StrategyBuildingIcon icon)
	{
		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
		Hashtable selfData = cache.SelfData;
		string selfTeam = (string)selfData["team"];
		return isMarchSelectableIconTeamGeneral(icon, selfTeam);
	}

	/// <summary>
	/// Rejects the cell that is the team's current strategize position; revenge mode accepts every
	/// icon. If the team has no entry, the Hashtable lookup yields null and every cell passes.
	/// </summary>
	bool isStrategizeSelectableIcon(StrategyBuildingIcon icon)
	{
		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
		Hashtable battlefieldData = cache.BattlefieldData;
		Hashtable strategizePositions = (Hashtable)battlefieldData["strategizePositions"];

		string selfTeam = strategy_.map_.PlayerTeam;

		string currentStrategizePos =(string)strategizePositions[selfTeam];
		
		Vector2 gridPos = icon.GridPosition;
		string targetPos = string.Format("x{0}y{1}", gridPos.x, gridPos.y);
		//自分の拠点を避ける
		bool selectable = targetPos != currentStrategizePos;
		if(revengeMode_){
			selectable = true;
		}
		return selectable;
	}

	/// <summary>
	/// Neighbour cells with no building are skipped; true as soon as one neighbour is occupied by
	/// the team.
	/// </summary>
	bool isCanOccupy(Vector2 center, string team)
	{
		for(int i = 0; i < cellOffsetMatrix_g.Length; ++i)
		{
			Vector2 cell = center + cellOffsetMatrix_g[i];
			StrategyBuildingIcon icon = strategy_.map_.buildingIconList_.getBuilding(cell);
			if(null == icon){
				continue;
			}

			Hashtable parameter = icon.Parameter;
			if(team == (string)parameter["occupied"]){return true;}
		}
		return false;
	}

	void onPickupAndSelection()
	{
		// A tap confirms the current pick; this branch returns either way, so a tap never re-picks
		// in the same tick.
		if(gestureEvent_.IsTap() && null != selectBuilding_)
		{
			bool selectable = false;
			if(strategizeMode_){
				selectable = isStrategizeSelectableIcon(selectBuilding_);
			}
			else{
				// In march mode a pick passes the team check or passes when no team filter was
				// given.
				selectable = isMarchSelectableIconTeamAccurate(selectBuilding_) || selfTeam_ == string.Empty;
			}

			if(selectable)
			{
				ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
				if(null != lastSelectBuilding_){
					lastSelectBuilding_.changeColor(originColor_, fadeTime_g);
				}
				// Both colors are reset because the selection ends here.
				if(null != selectBuilding_){
					selectBuilding_.changeColor(originColor_, fadeTime_g);
				}
				transition(new State(onSelected));
			}
			return;
		}

		Vector2 touchPosition = new Vector2(gestureEvent_.GetTouchPos().x, gestureEvent_.GetTouchPos().y);
		RaycastHit[] hitInfos = picker_.calcRayCast(touchPosition);
		// Keeping the previous pick lets the code below detect that the pointed icon changed.
		lastSelectBuilding_ = selectBuilding_;
		selectBuilding_ = picker_.pickFar(touchPosition, hitInfos);

		if(gestureEvent_.IsTouchTrigger())
		{
			startSwipeCursorPos_ = touchPosition;	
		}
		if(gestureEvent_.IsHold())
		{
			IsHold = IsHold ?false:true;
		}

		// While held, the cursor and HUD track the pick every tick, not only when it changes.
		if(IsHold && isSelectableIcon(selectBuilding_) && null != selectBuilding_)
		{
			strategy_.map_.CursorPosition = selectBuilding_.GridPosition;
			strategy_.hudController_.cellInformation_.gameObject.SetActiveRecursively(true);
			strategy_.hudController_.cellInformation_.update(string.Empty, isMarchSelectableIconTeamAccurate(selectBuilding_));
			strategy_.hudController_.cellInformation_.updatePosition();
		}

		// On a change the old icon is unhighlighted; a selectable new one is highlighted and shown
		// in the HUD, otherwise the pick is dropped, the HUD hidden and the hold released.
		if(lastSelectBuilding_ != selectBuilding_)
		{
			if(null != lastSelectBuilding_){
				lastSelectBuilding_.changeColor(originColor_, fadeTime_g);
			}

			bool isShow = true;
			if(isSelectableIcon(selectBuilding_))
			{
				if(null != selectBuilding_){
					selectBuilding_.changeColor(pointingColor_, fadeTime_g);
					
					strategy_.map_.CursorPosition = selectBuilding_.GridPosition;
					strategy_.hudController_.cellInformation_.update(string.Empty, isMarchSelectableIconTeamAccurate(selectBuilding_));
					strategy_.map_.CursorPosition = selectBuilding_.GridPosition;
					strategy_.hudController_.cellInformation_.updatePosition();
				}
				else{
					isShow = false;
				}
			}
			else{
				selectBuilding_ = null;
				isShow = false;
			}
			if(!isShow){
				strategy_.hudController_.cellInformation_.gameObject.SetActiveRecursively(false);
				IsHold = false;
			}
		}
		else if(null != emptyClickCallback_ && Input.GetMouseButtonUp(0) && null == selectBuilding_&& picker_.FarHitUILastPoll == false){
			// Same position as touch start means no swipe, and the ray must hit exactly one
			// collider, named Plane001.
			if(touchPosition.x == startSwipeCursorPos_.x && touchPosition.y == startSwipeCursorPos_.y && hitInfos.Length == 1){
				string objectName = hitInfos[0].collider.gameObject.name;
				if("Plane001"==objectName){
					emptyClickCallback_();
					
					// se078
					ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
				}
			}

		}
	}

	/// <summary>
	/// Parking state with no work; entered at construction and after an accepted callback.
	/// </summary>
	int idle(int signal)
	{
		switch(signal){
			case FSMBase.Signal.Enter    :break;
			case FSMBase.Signal.Execute    :break;
			case FSMBase.Signal.Exit     :break;
		}
		return 0;
	}

	/// <summary>
	/// Picking runs only while this state is active.
	/// </summary>
	int onSelection(int signal)
	{
		switch(signal){
			case FSMBase.Signal.Enter    :break;
			case FSMBase.Signal.Execute    :
			{
				onPickupAndSelection();
			}break;
			case FSMBase.Signal.Exit     :break;
		}
		return 0;
	}

	int onSelected(int signal)
	{
		switch(signal){
			case FSMBase.Signal.Enter    :			
			{
				// A true result ends selection; false restarts it with the same team filter and
				// callback.
				if(callback_(selectBuilding_)){
					transition(new State(idle));						
				}
				else{
					process(selfTeam_, callback_);
				}
			}break;
			case FSMBase.Signal.Execute    :break;
			case FSMBase.Signal.Exit     :break;
		}
		return 0;
	}

	public void createMapMarkers()
	{
	}
	public void destroyMapMarkers()
	{
	}
}
