/*
 * Represents one building on the political map as a Unity component: it holds the building's
 * parameter record, its display model, its scaffold and its icons, and it runs a build or
 * production state object every frame. Player actions such as building, instant building,
 * levelling up, storing in or deploying from the inventory, accelerating and producing first check
 * resources and action points locally. They then deduct those costs, raise a waiting icon that
 * freezes the building, and queue a web request. Each reply handler runs only after the waiting
 * icon has stopped. It updates the parameter, calls changeState, re-places the model, and
 * registers the building in the map's list and field grid. Update runs the erase animation or
 * dead-building removal first; either one skips every other per-frame step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PoliticBuilding : MonoBehaviour
{
	
	/// <summary>
	/// Keys in the dictionary that checkMultiLevelUp returns: how many level-ups fit, and the
	/// ErrorType (cast to int) that ended the loop.
	/// </summary>
	public const string levelupStatusKey_levelUpTimes = "levelUpTimes";
	public const string levelupStatusKey_stopReason = "stopReason";
	
	public static float rotateRate_ = 0.15f;
	public static float animRate_ = 10f;
	/// <summary>
	/// Static, so it is shared by every building; when true, calcStartIcon shows the continuance
	/// level-up icon instead of the plain level-up icon.
	/// </summary>
	public static bool isContinueLevelup_ = false;
	
	/// <summary>
	/// Result of the action methods. Success means the local checks passed and a request was
	/// queued, not that the server accepted it. CanonCall is returned by onClick for cannons in
	/// place of producing.
	/// </summary>
	public enum ErrorType : int {
		Success = 0,
		FraudulentCall = 1,
		lackOfCosts = 2,
		lackOfActionPoints = 3,
		CanonCall = 4,
		FriendBuildingCall = 5,
	};
	
	/// <summary>
	/// Off-grid start value, so the first GridPosition assignment always differs by more than the
	/// setter's epsilon and is applied.
	/// </summary>
	private UnityEngine.Vector2 gridPosition_ = new UnityEngine.Vector2(-99999.0f, -99999.0f);
	
	private UserStatus userStatus_;
	
	protected PoliticMap map_;
	
	/// <summary>
	/// Replaced wholesale by the build and build-and-complete replies. Most properties dereference
	/// it with no null check, so setup must run first.
	/// </summary>
	private PoliticBuildingParameter buildingParameter_;
	
	/// <summary>
	/// Looked up once in setup from the type id at that time. Later replacements of
	/// buildingParameter_ do not refresh it.
	/// </summary>
	private BuildingCategory buildingCategoryType_;
	
	private PoliticBuildingModel model_;
	/// <summary>
	/// Only one of these two states is driven at a time, chosen by changeState. stateProduce_ can
	/// also hold the manual and friend produce subclasses.
	/// </summary>
	private PoliticBuildingState.StateBuilding stateBuilding_;
	private PoliticBuildingState.StateAutoProduce stateProduce_;
	/// <summary>
	/// Update copies its colour onto the model and the scaffold on every frame where update()
	/// reports a change.
	/// </summary>
	private ColorChanger colorChanger_ = new ColorChanger();
	
	/// <summary>
	/// Non-null while a server request for this building is pending. It makes IsFreezing true, and
	/// beginWaitingIcon refuses to start a second one.
	/// </summary>
	private PoliticWaitingIcon waitingIcon_;
	/// <summary>
	/// Status icon floating above the building. startIcon creates it lazily and endIcon destroys
	/// it.
	/// </summary>
	private PackedSprite residentIcon_;
	
	/// <summary>
	/// Erase animation state. Once changeToErase sets flagErase_, Update runs only processErase.
	/// </summary>
	private bool flagErase_;
	private float eraseValue_;
	private float eraseRate_;
	
	/// <summary>
	/// Animation names passed to PackedSprite.PlayAnim through startIcon, which skips any name the
	/// sprite has no animation for.
	/// </summary>
	public const string zzzIcon_g = "ui1_550_037_1";
	public const string levelUpIcon_g = "ui1_550_018_1";
	public const string buildingIcon_g = "ui1_550_027_1";
	public const string continuanceCrop_g = "ui1_550_048_1";
	public const string levelmaxIcon_g = "ui1_550_049_1";
	public const string continuanceLevelUp_g = "ui1_550_058_1";
	public const string strickenBuildingIcon_g = "ui1_550_059_1";
	public const string strickenEndIcon_g = "ui1_550_061_1";
	public const string strickenTorideIcon_g = "ui1_550_062_1";
	public const string levelMaxNonProduceIcon_g = "ui1_550_063_1";
	public const string waterTradeIcon_g = "ui1_550_082_1";
	public const string cannonReadyIcon_g = "ui1_550_090_1";
	
	/// <summary>
	/// Footprint width in cells, taken from the x of the table size. It is used for field chips,
	/// the scaffold asset, cursor names and icon height.
	/// </summary>
	private int gridSize_;
	
	
       /// <summary>
       /// Fetched in Start. Several paths call awayPopUp on it to hide the building popup.
       /// </summary>
       private PopUpBuildingIcon popup;
	
	/// <summary>
	/// For example (3,5) gives "x:3 y:5"; the GridPosition setter uses this as the GameObject name.
	/// </summary>
	public static string getGridPositionString(UnityEngine.Vector2 gridPos)
	{
		return "x:" + gridPos.x.ToString() + " y:" + gridPos.y.ToString();
	}
	
	/// <summary>
	/// Sets scaffold and icon defaults before setup can run, so createScaffoldModel is enabled from
	/// the first frame.
	/// </summary>
	private void Awake()
	{
		userStatus_ = Singleton<UserStatus>.Instance;
		isEnableScaffold_ = true;
		isEnableScaffoldColor_ = false;
		scaffoldColor_ = Color.white;
		scaffoldModel_ = null;
		isIconVisible_ = true;
	}
	
	private void Start()
	{
               popup = PopUpBuildingIcon.Instance;
	}
	
	/// <summary>
	/// Releases the scaffold instance, the model's resources and the produce state; the building
	/// state is simply dropped.
	/// </summary>
	private void OnDestroy()
	{
              popup = null;

		if(null != scaffoldModel_) {
			Destroy(scaffoldModel_);
			scaffoldModel_ = null;
		}
		
		if(null != model_)
		{
			model_.clear();
		}
		
		if(null != stateProduce_)
		{
			stateProduce_.clear();
			stateProduce_ = null;
		}
	}
	
	/// <summary>
	/// Order matters. An erasing or dead building returns early, so no colour, state or scaffold
	/// work runs for it. Colour changes also mark the scaffold colour as pending so
	/// updateScaffoldModel applies it.
	/// </summary>
	private void Update()
	{
		if(processErase())
		{
			return;
		}
		
		if(processDead())
		{
			return;
		}
		
		if(colorChanger_.update())
		{
			setColor(colorChanger_.IsOriginal, colorChanger_.NowColor);
			isEnableScaffoldColor_ = true;
			scaffoldColor_ = colorChanger_.NowColor;
		}
		updateState();
		updateScaffoldModel();
	}
	
	public bool isHit(UnityEngine.Vector2 pos)
	{
		return model_.isHit(pos);
	}
	
	public bool isHit2(UnityEngine.Vector2 pos)
	{
		return model_.isHit2(pos);
	}
	
	/// <summary>
	/// Offset along x and z by the same amount: force times (gridSize_ - 1) times 22.6274. With
	/// gridSize_ 3 and force -1 this gives (-45.2548, 0, -45.2548); with gridSize_ 1 it is zero.
	/// </summary>
	private void getForwaerdOffset(out Vector3 offs, float force)
	{
		float quadSize = 22.6274f;
		int size = gridSize_ - 1;
		Vector3 direction = Vector3.zero;
		direction.y = 0.0f;
		direction.x = direction.z = force;
		
		offs = direction * (float)size * quadSize;
	}
	
	/// <summary>
	/// Local position of the scaffold under the model's loaded GameObject.
	/// </summary>
	private static Vector3 scaffoldPos_ = new Vector3(0.0f, 0.0f, 100.0f);
	
	/// <summary>
	/// Points the transform along the render camera's forward axis (minus back is forward), keeps
	/// that rotation, then resets the transform to identity. The rotation goes to the model
	/// instead, with x and z scale mirrored and the offset from getForwaerdOffset. Requires map_ to
	/// be set.
	/// </summary>
	private void setModelCoordinate()
	{
		Camera renderCamera = map_.RenderCamera;
		
		transform.LookAt(transform.position + renderCamera.transform.rotation * -Vector3.back,renderCamera.transform.rotation * Vector3.up);
		
		Quaternion rot = transform.rotation;
		transform.rotation = Quaternion.identity;
		
		Vector3 offs;
		getForwaerdOffset(out offs, -1.0f);
		
		if(null != model_)
		{
			model_.Parent = gameObject;
			model_.Color = UnityEngine.Color.white;
			model_.Position = offs;
			model_.Scale = new Vector3(-1.0f, 1.0f, -1.0f);
			model_.Rotation = rot;
			
		}
		
		updateScaffoldModel();
	}
	
	/// <summary>
	/// Starts the rise-and-stretch removal animation; the model stops using the shared material
	/// before it is scaled.
	/// </summary>
	private void changeToErase()
	{
		flagErase_ = true;
		eraseRate_ = 0.0f;
		model_.IsUseSharedMaterial = false;
	}
	
	/// <summary>
	/// eraseValue_ grows by deltaTime each frame, capped at 0.3, and eraseRate_ adds it up, capped
	/// at 1. At 60 fps eraseRate_ after n frames is n(n+1)/120, so it reaches 1 on frame 11. The
	/// model rises by eraseRate_ times 30 on each frame on top of its current height, its x scale
	/// goes from -1 to 0 and its y scale from 1 to 3. When the rate hits 1, the building is taken
	/// off the building list and its scaffold destroyed.
	/// </summary>
	private bool processErase()
	{
		if(!flagErase_)
		{
			return false;
		}
              popup.awayPopUp();
		
		eraseValue_ += Time.deltaTime;
		if(0.3f <= eraseValue_)
		{
			eraseValue_ = 0.3f;
		}
		
		eraseRate_ += eraseValue_;
		
		if(1.0f <= eraseRate_)
		{
			eraseRate_ = 1.0f;
		}
		
		model_.Position = new Vector3(model_.Position.x, model_.Position.y + eraseRate_ * 30.0f, model_.Position.z);
		model_.Scale = new Vector3(-1.0f + eraseRate_, 1.0f + eraseRate_ * 2.0f, -1.0f);
		
		if(1.0f <= eraseRate_)
		{
                     popup.awayPopUp();
                     Map.BuildingList.remove(this);
                     
			destroyScaffoldModel();
		}
		
		return true;
	}
	
	/// <summary>
	/// Waits while a produce state is still paying out. Otherwise it clears pointing and selection,
	/// frees the building's field cells, and removes it from the list and its scaffold.
	/// </summary>
	private bool processDead()
	{
		if(null == buildingParameter || !buildingParameter.IsDead)
		{
			return false;
		}
		if (null != stateProduce_ && stateProduce_.isPayOut_)
		{
			return false;
		}
		Map.Operator.PointingBuilding = null;
		Map.Operator.SelectBuilding = null;
              
              popup.awayPopUp();
             
		Map.Fields.setChip(null, GridPosition, GridSize, true);
		Map.BuildingList.remove(this);
		destroyScaffoldModel();
		return true;
	}
	
	/// <summary>
	/// Exit callback of StateBuilding: when construction ends, changeState picks the produce state.
	/// </summary>
	private void changeToProduct()
	{
		changeState();
	}
	
	/// <summary>
	/// Does nothing for an invalid or unplaced parameter. Each call builds a fresh state object and
	/// replaces the previous one.
	/// </summary>
	private void changeState()
	{
		if(!buildingParameter.IsValid) {
			return;
		}
		
		if(!buildingParameter.IsPlaced) {
			return;
		}
		
		
		if(!buildingParameter_.IsProducing)
		{
			// Not producing yet means under construction; the exit callback moves the building to
			// production once the build state finishes.
			stateBuilding_ = new PoliticBuildingState.StateBuilding(map_, this);
			stateBuilding_.registerExitCallback(new FSMBase.ExitCallback(changeToProduct));
			
		}
		else
		{
			BuildingsTableAccessor.ProduceType pt = map_.BuildingTable.getProduceType(buildingParameter_.buildingTypeId_);
			switch(pt)
			{
			// A building that produces nothing gets no produce state, only its status icon.
			case BuildingsTableAccessor.ProduceType.none:
				calcStartIcon();
				break;
				
			case BuildingsTableAccessor.ProduceType.auto:
				stateProduce_ = new PoliticBuildingState.StateAutoProduce(map_, this);
				stateProduce_.reset();
				break;
				
			case BuildingsTableAccessor.ProduceType.manual:
			case BuildingsTableAccessor.ProduceType.single:
				stateProduce_ = new PoliticBuildingState.StateManualProduce(map_, this);
				stateProduce_.reset();
				break;
				
			case BuildingsTableAccessor.ProduceType.friend:
				// On a map whose user info is a friend, friend-type buildings run as automatic
				// producers; otherwise they use the friend produce state.
				if(map_.UserInfo.IsFriend)
				{
					stateProduce_ = new PoliticBuildingState.StateAutoProduce(map_, this);
					stateProduce_.reset();
				}
				else
				{
					stateProduce_ = new PoliticBuildingState.StateFriendProduce(map_, this);
					stateProduce_.reset();
				}
				break;
			}
		}
		
	}
	
	/// <summary>
	/// Requires a produce state. It cancels it, rebuilds state from the parameter and refreshes the
	/// icon.
	/// </summary>
	public void cancelProduce()
	{
		stateProduce_.cancelProduce();
		changeState();
		calcNowIcon();
	}
	
	/// <summary>
	/// Applies an event result from the server, resets the current produce state, then lets
	/// changeState replace it; stateProduce_ must be non-null.
	/// </summary>
	public void resolve(Hashtable hash)
	{
		buildingParameter.resolveEvent(hash);
		stateProduce_.reset();
		changeState();
		calcNowIcon();
	}
	
	/// <summary>
	/// Same sequence as resolve, but for a production update; the accelerate reply calls it.
	/// </summary>
	public void updateProduce(Hashtable hash)
	{
		buildingParameter.updateProduce(hash);
		stateProduce_.reset();
		changeState();
		calcNowIcon();
	}
	
	public void clear()
	{
		if(null != waitingIcon_)
		{
			GameObject.Destroy(waitingIcon_.gameObject);
			waitingIcon_ = null;
		}
	}
	
	/// <summary>
	/// Must run before anything else that uses map_ or buildingParameter_. The order matters: map_
	/// is set before GridPosition because the setter reads Map.Fields, and changeState runs before
	/// the scaffold decision and setModelCoordinate. A newly created model loads the waiting asset
	/// unless it is already loading or the building is really producing.
	/// </summary>
	public void setup(PoliticBuildingModel in_model, PoliticBuildingParameter buildingParamter, UnityEngine.Vector2 gridPos, PoliticMap map)
	{
		clear();
		
		BuildingsTableAccessor buildingTable = Singleton<BuildingsTableAccessor>.Instance;
		
		buildingParameter_ = buildingParamter;
		
		buildingCategoryType_ = buildingTable.getCategoryType(buildingParameter_.buildingTypeId_);
		
		map_ = map;
		
		if(null == in_model)
		{
			model_ = new PoliticBuildingModel();
			if(!model_.IsLoading && !buildingParameter.IsRealProducing)
			{
				setWaitingModel();
			}
		}
		else
		{
			model_ = in_model;
		}
		
		
		GridPosition = gridPos;
		
		UnityEngine.Vector2 size = map_.BuildingTable.getSize(buildingParamter.buildingTypeId_);
		
		gridSize_ = (int)size.x;
		
		// Set again without condition, because the GridPosition setter skips the update when
		// gridPos equals the current value.
		transform.position = Map.Fields.getGridToWorldPosition(gridPos);
		
		transform.rotation = UnityEngine.Quaternion.identity;
		
		changeState();
		
		if(!IsProducing)
		{
			createScaffoldModel(gridSize_);
		}
		else
		{
			destroyScaffoldModel();
		}
		
		
		setModelCoordinate();
	}
	
	/// <summary>
	/// Returns the table's waiting asset for the type id; every call in the shown code passes step
	/// 0.
	/// </summary>
	public string getAssetName(string buildingTypeId, int step)
	{
		return map_.BuildingTable.getWaitingAssetName(buildingTypeId);
	}
	
	public void setWaitingModel()
	{
		if(null == model_)
		{
			return;
		}
			
		string buildingTypeId = buildingParameter_.buildingTypeId_;
		model_.load(getAssetName(buildingTypeId, 0));
	}
	
	
	
	/// <summary>
	/// The cost is the table credit times accelCount; for example credit 5 and count 3 cost 15, and
	/// with 10 credits it returns lackOfCosts with nothing deducted. nowCredit is read before the
	/// deduction, so the notify message shows the balance before and after the deduction (10 and 4
	/// for a cost of 6).
	/// </summary>
	public ErrorType accelerateProduceTask(string accelId, int accelCount = 1, bool notify = false)
	{
		int nowCredit = Singleton<UserStatus>.Instance.getResourceValue(UserStatus.resourcesCreditKeyName_g);
		int credits = Singleton<AccelerateProduceTableAccessor>.Instance.getCredit(accelId) * accelCount;
		if(userStatus_.getResourceValue(UserStatus.resourcesCreditKeyName_g) < credits){ return ErrorType.lackOfCosts; }
		userStatus_.addResourceValue(UserStatus.resourcesCreditKeyName_g, (-credits));
		
		beginWaitingIcon();
		
		ServiceLocator<RpcQueue>.Instance.predicable(
			(object sender)=>{
				var webApiClient = (WebApiClient)sender;
				webApiClient.accelerateProduceTask(
					buildingParameter.id_, 
					accelId,
					accelCount,
					(object result)=>{
						var baseHash = (Hashtable)result;
						endWaitingIcon(()=>{
							// The reply groups production records under "producings", keyed by
							// building id as a string; only this building's entry is applied.
							var producings = (Hashtable)baseHash["producings"];
							var hash = (Hashtable)producings[buildingParameter.id_.ToString()];
						
							updateProduce(hash);
							if (notify)
							{
								Hashtable messageHash = new Hashtable();
								messageHash["DirectMessage"] = string.Format(Singleton<PoliticMessageTableAccessor>.Instance.getMessage("POLITIC_MSG_ACCEL_NOTIFY_CREDIT"), Singleton<AccelerateProduceTableAccessor>.Instance.getTime(accelId) / 60 * accelCount, credits, nowCredit, nowCredit - credits);
								ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, messageHash, true, false, false, r =>{ });
							}
						});
					}
				);
			}
		);
		
		return ErrorType.Success;
	}
	
	/// <summary>
	/// Rejected while frozen or while a waiting icon exists. The reply refreshes kokudaka and frees
	/// the building's cells. Only buildings without a connecting chip type (not road or moat
	/// pieces) go into the inventory, and then the erase animation removes it from the map.
	/// </summary>
	public ErrorType putInInventory()
	{
		if(IsFreezing)
		{
			return ErrorType.FraudulentCall;
		}
		
		if(!beginWaitingIcon())
		{
			return ErrorType.FraudulentCall;
		}
		
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		
		ServiceLocator<RpcQueue>.Instance.reliable(
			(object sender)=>{
				var webApiClient = (WebApiClient)sender;
				ArrayList buildingIds = new ArrayList{ int.Parse(buildingParameter.id_) };
				webApiClient.putMapBuildings(buildingIds,
					(object result)=>{
						endWaitingIcon(()=>{
                                              
							UserStatus.updateKokudaka((Hashtable)result);
							ServiceLocator<SoundPlayer>.Instance.sePlay("se017");
							
							waitingIcon_ = null;
							
							if(this.ConnectChipType == BuildingsTableAccessor.ConnectChipType.none) {
								Map.Inventory.putIn(buildingParameter);
							}
							Map.Fields.setChip(null, gridPosition_, GridSize, true);
							changeToErase();
						});
					}
				);
			}
		);
		
		return ErrorType.Success;
	}
	
	/// <summary>
	/// The callback is invoked on each early rejection and after a successful reply, but not when
	/// the reply's id does not match. The item is taken out of the inventory as soon as the request
	/// is queued, before any reply.
	/// </summary>
	public ErrorType deployInventory(Callback callback)
	{
		if(IsFreezing)
		{
			callback();
			return ErrorType.FraudulentCall;
		}
		
		if(!beginWaitingIcon())
		{
			callback();
			return ErrorType.FraudulentCall;
		}

		string seName = calcBuildOnFieldSE();
		ServiceLocator<SoundPlayer>.Instance.sePlay(seName);
		
		ServiceLocator<RpcQueue>.Instance.reliable(
			(object sender)=>{
			var webApiClient = (WebApiClient)sender;
				// Read when the queue runs this request, so it uses the grid position at that
				// moment.
				var gridPos = gridPosition_;
				webApiClient.deployMapBuilding(buildingParameter.id_, (int)gridPos.x, (int)gridPos.y,
					(object result)=>{
						endWaitingIcon(()=>{
							waitingIcon_ = null;
					
							var hash = (Hashtable)result;
							UserStatus.updateKokudaka(hash);
							
							// The id arrives as a JSON number (double). If it is not this
							// building's id, this object is destroyed and the callback is skipped.
							int id = (int)((double)hash["buildingId"]);

							if(id.ToString() != buildingParameter.id_) {
								GameObject.DestroyObject(gameObject);
								return;
							}
							
							
							var newParameter = (Hashtable)hash["building"];
							var autoProducings = (Hashtable)hash["autoProducings"];
							// autoProducings is optional; when present, only this building's entry
							// is passed to updateProduce, otherwise null is.
							if(null != autoProducings) {
								autoProducings = (Hashtable)autoProducings[buildingParameter.id_];
							}
							
							
							buildingParameter.set(newParameter);
							buildingParameter.updateProduce(autoProducings);
							
							Map.BuildingList.regist(this);
							
							changeState();
							
							setModelCoordinate();
							
							transform.parent = Map.BuildingList.transform;
							
							Map.Fields.setChip(this, gridPos, GridSize, true);
							callback();
						});
					}
				);
			}
		);
		
		Map.Inventory.getOut(buildingParameter.id_);
		
		return ErrorType.Success;
	}
	
	/// <summary>
	/// Checks run in this order: frozen or not eligible, action points, costs, waiting icon. One
	/// action point and the level-up costs are then deducted before the request is sent, and
	/// payOutLevelUpCosts records the costs for the floating messages. The resident icon is hidden
	/// while waiting.
	/// </summary>
	public ErrorType levelUp()
	{
		if(IsFreezing || !CanLevelUp)
		{
			return ErrorType.FraudulentCall;
		}
		
		if(!IsSufficeActionPoints)
		{
			return ErrorType.lackOfActionPoints;
		}
		
		if(!IsSufficeLevelUpCosts)
		{
			return ErrorType.lackOfCosts;
		}
		
		
		if(!beginWaitingIcon())
		{
			return ErrorType.FraudulentCall;
		}
		
		userStatus_.addActionPoint(UserStatus.politicActionPointkeyName_g, -1);
		if(!payOutLevelUpCosts())
		{
			return ErrorType.lackOfCosts;
		}
		
		this.endIcon();
		
		ServiceLocator<RpcQueue>.Instance.reliable(
			(object sender)=>{
				var webApiClient = (WebApiClient)sender;
				webApiClient.levelUpBuilding(buildingParameter.id_,
					(object result)=>{
						endWaitingIcon(()=>{
                           					var hash = (Hashtable)result;
							UserStatus.updateKokudaka(hash);
							// With no "building" in the reply, the level-up was refused and this
							// building keeps its current state.
							if(!hash.ContainsKey("building")) {
								Debug.LogWarning("error: " + (string)hash["errorReason"]);
								calcNowIcon();
								return;
							}
							
							waitingIcon_ = null;
							
							var buildingHash = (Hashtable)hash["building"];
							buildingParameter_.set(buildingHash);
						
							PoliticScriptCommand.playNavigatorVoice(NavigatorVoiceTableAccessor.VoiceScene.Celebrate);
                            
							calcNowIcon();
						
							// The floating cost messages play first, 1.2 seconds per non-zero
							// cost. Then the level-up effect spawns; troop buildings and warships
							// set its skip flag.
							StartCoroutine(
								costResourceMsg(
									new endCall(()=>{
										var goEff = (GameObject)Instantiate(SceneResources.load<GameObject>("LevelUpEffect"), Politic.getMapPosToUIPos(transform.position, 10.0f), Quaternion.identity);
										PoliticLevelUpEffect eff = goEff.GetComponent<PoliticLevelUpEffect>();
										if(null != eff)
										{
											BuildingCategory category = this.CategoryType;
											if(category == BuildingCategory.swordHouse
											   || category == BuildingCategory.bowHouse
											   || category == BuildingCategory.horseHouse
											   || category == BuildingCategory.warship
											){
												eff.IsSkip_ = true;
											}
										}
		 							}),
									0.0f
								)
							);
						});
					}
				);
			}
		);
		
		return ErrorType.Success;
	} //levelUp
	
	
	/// <summary>
	/// Picks a sound by footprint width: 5 or more gives se083, 2 to 4 gives se084, 1 gives se085.
	/// A width of 3 gives se084.
	/// </summary>
	private string calcBuildOnFieldSE()
	{
		string seName = "se085";
		
		var table = Singleton<BuildingsTableAccessor>.Instance;
		
		UnityEngine.Vector2 buildingSize = table.getSize(buildingParameter.buildingTypeId_);
		
		if(5.0f <= buildingSize.x)
		{
			seName = "se083";
		}
		else
		if(2.0f <= buildingSize.x)
		{
			seName = "se084";
		}
		
		return seName;
	}
	
	
	/// <summary>
	/// This object is a placement preview: on any failed precondition before payment it destroys
	/// itself. Otherwise it spends an action point, pays the build costs, reserves the cells with a
	/// dummy chip and queues the build task. The reply shows the cost messages and syncs the clock.
	/// It then builds a new parameter from the server's id and hashes, then registers and places
	/// the building.
	/// </summary>
	public ErrorType buildOnField(string draftTypeId)
	{
		if(buildingParameter.IsValid)
		{
			UnityEngine.Object.Destroy(this.gameObject);
			return ErrorType.FraudulentCall;
		}
		
		if(!IsSufficeActionPoints)
		{
			UnityEngine.Object.Destroy(this.gameObject);
			return ErrorType.lackOfActionPoints;
		}
		
		if(!IsSufficeBuildCosts)
		{
			UnityEngine.Object.Destroy(this.gameObject);
			return ErrorType.lackOfCosts;
		}
		

		
		if(!beginWaitingIcon())
		{
			UnityEngine.Object.Destroy(this.gameObject);
			return ErrorType.FraudulentCall;
		}
	

		userStatus_.addActionPoint(UserStatus.politicActionPointkeyName_g, -1);
		
		
		PoliticScriptCommand.playNavigatorVoice("BuildingStart");
		
		string seName = calcBuildOnFieldSE();
		ServiceLocator<SoundPlayer>.Instance.sePlay(seName);
		
		if(!payOutBuildingCosts())
		{
			UnityEngine.Debug.LogWarning("pay cost faild");
			return ErrorType.lackOfCosts;
		}
		
		
		Map.Fields.setChipDummy(buildingParameter.buildingTypeId_, gridPosition_);
		
		ServiceLocator<RpcQueue>.Instance.reliable(
			(object sender)=>{
				var webApiClient = (WebApiClient)sender;
				webApiClient.sumbitBuildTask(draftTypeId, (int)gridPosition_.x, (int)gridPosition_.y,
					(object result)=>{
						endWaitingIcon(()=>{
                            //resource 表示
                            resourceMsg_Cost(0.0f);
							var hash = (Hashtable)result;
							if(!hash.ContainsKey("buildingId"))
							{
								Debug.LogWarning("error: " + (string)hash["errorReason"]);
								Destroy(gameObject);
								return;
							}
							
							
							//ベースのclockTimeをサーバーの時刻にあわせる
							ServiceLocator<ClockTimer>.Instance.Sec = (long)((double)hash["now"]);
							
							//達成率をセットする
							userStatus_.setTotalBuildingCount(hash);
							
							string buildingId = hash["buildingId"].ToString();
							var newHash = (Hashtable)hash["building"];
							buildingParameter_ = new PoliticBuildingParameter(buildingId, newHash, hash);
							
							changeState();
							
							setModelCoordinate();
							
							transform.parent = Map.BuildingList.transform;
							
							Map.BuildingList.regist(this);
							
							if(!Map.Fields.setChip(this, gridPosition_, GridSize, true))
							{
								Debug.LogError("error: Fields.setChip faild");
							}
                                                   
						});
					}//end - result
				);//end - webApiClient.sumbitBuildTask
			}//end - webApiClient
		);//end - ServiceLocator
		
		
		return ErrorType.Success;
	}
	
	/// <summary>
	/// Returns the first failing check in this order: not producing, no produce state, not waiting
	/// to produce, no action points, short on product costs.
	/// </summary>
	public ErrorType isEnableSubmitProduce(string produceId)
	{
		if(!buildingParameter_.IsProducing)
		{
			return ErrorType.FraudulentCall;
		}
		
		if(null == stateProduce_)
		{
			return ErrorType.FraudulentCall;
		}
		
		if(!stateProduce_.IsWaitProduce)
		{
			return ErrorType.FraudulentCall;
		}
		
		if(!IsSufficeActionPoints)
		{
			return ErrorType.lackOfActionPoints;
		}
		
		if(!isSufficeProductCosts(produceId))
		{
			return ErrorType.lackOfCosts;
		}
		
		return ErrorType.Success;
	}
	
	/// <summary>
	/// Pays the product costs and then starts production. Automatic types call onClickAuto without
	/// spending an action point. Manual and single types spend one, record the product id and click
	/// the state.
	/// </summary>
	public ErrorType submitProduce(string produceId)
	{
		ErrorType err = isEnableSubmitProduce(produceId);
		if(err != ErrorType.Success) {
			return err;
		}
		
		if(!payOutProductCosts(produceId))
		{
			UnityEngine.Debug.LogWarning("pay cost faild");
			return ErrorType.lackOfCosts;
		}
		
		BuildingsTableAccessor.ProduceType pt = map_.BuildingTable.getProduceType(buildingParameter_.buildingTypeId_);
		
		switch(pt)
		{
			case BuildingsTableAccessor.ProduceType.none:
				// 何もしない
				break;
				
			case BuildingsTableAccessor.ProduceType.auto:
				stateProduce_.onClickAuto();
				break;
				
			case BuildingsTableAccessor.ProduceType.manual:
			case BuildingsTableAccessor.ProduceType.single:
				userStatus_.addActionPoint(UserStatus.politicActionPointkeyName_g, -1);
				buildingParameter.productId_ = produceId;
				stateProduce_.onClick();
				break;
		}
		
		return ErrorType.Success;
	}
	
	/// <summary>
	/// Queues the cancel with no local checks and no waiting icon; the reply cancels the produce
	/// state only if one exists.
	/// </summary>
	public ErrorType cancelTask()
	{
		ServiceLocator<RpcQueue>.Instance.reliable(
			(object sender)=>{
				var webApiClient = (WebApiClient)sender;
				webApiClient.cancelTask(buildingParameter.id_,
					(object result)=>{
						if (null != stateProduce_)
						{
							cancelProduce();
						}
					}//end - result
				);//end - webApiClient.cancelTask(buildingParameter.id_,
			}//end - webApiClient
		);//end - ServiceLocator
		
		
		return ErrorType.Success;
	}
	
	/// <summary>
	/// Returns false only when the building is complete, producing and has no produce state (the
	/// produce-nothing type). Frozen buildings report incomplete and so return true.
	/// </summary>
	public bool needPPCheck()
	{
		if(!IsBuildComplete)
		{
			return true;
		}
		
		if(buildingParameter_.IsProducing && null == stateProduce_)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Requires IsComplite. For producing buildings, cannons return CanonCall without spending
	/// points. Other producers spend one action point and pass the click to the produce state; the
	/// produce-nothing type spends the point and does nothing else. Buildings under construction
	/// spend a point and pass the click to the build state.
	/// </summary>
	public ErrorType onClick()
	{
		if(!IsComplite)
		{
			return ErrorType.FraudulentCall;
		}
			
		if(buildingParameter_.IsProducing)
		{
			if(null == stateProduce_)
			{
				return ErrorType.FraudulentCall;
			}
			
			if (CategoryType == BuildingCategory.cannon)
			{
				ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
				return ErrorType.CanonCall;
			}
			
			ServiceLocator<SoundPlayer>.Instance.sePlay("se016");
			
			if(!IsSufficeActionPoints)
			{
				return ErrorType.lackOfActionPoints;
			}
			
			userStatus_.addActionPoint(UserStatus.politicActionPointkeyName_g, -1);

			BuildingsTableAccessor.ProduceType pt = map_.BuildingTable.getProduceType(buildingParameter_.buildingTypeId_);
			
			switch(pt)
			{
				case BuildingsTableAccessor.ProduceType.none:
					// 何もしない
					break;
					
				case BuildingsTableAccessor.ProduceType.auto:
					stateProduce_.onClick();
					break;
					
				case BuildingsTableAccessor.ProduceType.manual:
				case BuildingsTableAccessor.ProduceType.single:
					stateProduce_.onClick();
					break;
			}

		}
		else if(null != stateBuilding_)
		{
			// 建設中
			if(!IsSufficeActionPoints)
			{
				return ErrorType.lackOfActionPoints;
			}

			userStatus_.addActionPoint(UserStatus.politicActionPointkeyName_g, -1);
			
			ServiceLocator<SoundPlayer>.Instance.sePlay("se016");
			
			stateBuilding_.onClick();
		}
		else
		{
			if(!IsSufficeActionPoints)
			{
				return ErrorType.lackOfActionPoints;
			}
		}
		
		return ErrorType.Success;
	}
	
	/// <summary>
	/// Like buildOnField, but the server finishes the building at once. Drafts marked for immediate
	/// build skip the action-point check, the deduction and the navigator voice. The reply needs
	/// both "building" and "autoProducings"; if either is missing it logs and returns, leaving this
	/// object unregistered. On success it also bumps the building counts and may show the
	/// friend-limit message.
	/// </summary>
	public ErrorType buildAndComplete(string draftTypeId)
	{
		if(buildingParameter.IsValid)
		{
			UnityEngine.Object.Destroy(this.gameObject);
			return ErrorType.FraudulentCall;
		}
		
		bool notpenalty = Singleton<DraftTableAccessor>.Instance.isImmediateBuild(draftTypeId);
		if(!notpenalty && !IsSufficeActionPoints)
		{
			UnityEngine.Object.Destroy(this.gameObject);
			return ErrorType.lackOfActionPoints;
		}
		
		if(!IsSufficeBuildCosts)
		{
			UnityEngine.Object.Destroy(this.gameObject);
			return ErrorType.lackOfCosts;
		}
		

		
		if(!beginWaitingIcon())
		{
			UnityEngine.Object.Destroy(this.gameObject);
			return ErrorType.FraudulentCall;
		}
		
		if(!Singleton<DraftTableAccessor>.Instance.isImmediateBuild(draftTypeId)) {
			userStatus_.addActionPoint(UserStatus.politicActionPointkeyName_g, -1);
			
			PoliticScriptCommand.playNavigatorVoice("BuildingStart");
			
			string seName = calcBuildOnFieldSE();
			ServiceLocator<SoundPlayer>.Instance.sePlay(seName);
		} else {
			string seName = calcBuildOnFieldSE();
			ServiceLocator<SoundPlayer>.Instance.sePlay(seName);
		}
		
		if(!payOutBuildingCosts())
		{
			UnityEngine.Debug.LogWarning("pay cost faild");
			return ErrorType.lackOfCosts;
		}
		
		
		ServiceLocator<RpcQueue>.Instance.reliable(
			(object sender)=>{
				var webApiClient = (WebApiClient)sender;
				webApiClient.submitBuildAndComplete(draftTypeId, (int)gridPosition_.x, (int)gridPosition_.y,
					(object result)=>{
						endWaitingIcon(()=>{
							var hash = (Hashtable)result;
							UserStatus.updateKokudaka(hash);
							if(!hash.ContainsKey("buildingId"))
							{
								Debug.LogWarning("error: " + (string)hash["errorReason"]);
								Destroy(gameObject);
								return;
							}

							string buildingId = hash["buildingId"].ToString();
							var newHash = (Hashtable)hash["building"];
							var autoProducingHash = (Hashtable)hash["autoProducings"];
							if(null == newHash || null == autoProducingHash)
							{
								UnityEngine.Debug.LogError("buildingTable or autoProduceTable == null");
								return;
							}
							
							Hashtable produceHash = (Hashtable)autoProducingHash[buildingId];
							buildingParameter_ = new PoliticBuildingParameter(buildingId, newHash, hash, produceHash);
							
							changeState();
							
							setModelCoordinate();
							
							transform.parent = Map.BuildingList.transform;
							
							Map.BuildingList.regist(this);
							
							userStatus_.addBuildingCount(buildingParameter.buildingTypeId_, 1);
							userStatus_.setTotalBuildingCount(hash);
							
							if(!Map.Fields.setChip(this, gridPosition_, GridSize, true))
							{
								Debug.LogError("error: Fields.setChip faild");
							}
							
							if(checkFriendBuildingCount())
							{
								string mes = Singleton<MessageTableAccessor>.Instance.getMessage("POLITIC_MSG_FRIEND_TREEMAX_CLICK");
								ServiceLocator<WindowController>.Instance.setMaskCamera(WindowController.WindowMaskCamera.uiCamera);
								ServiceLocator<WindowController>.Instance.Clear();
								
								ServiceLocator<WindowController>.Instance.createMessageWindowCL(mes, true, false, true, null);
							}
						});
					}//end - result
				);//end - webApiClient.submitBuildAndComplete
			}//end - webApiClient
		);//end - ServiceLocator

		
		return ErrorType.Success;
	}
	
	/// <summary>
	/// True only for friend-category buildings whose count on the map has reached the limit for the
	/// user's level. For example, a limit of 5 with 5 friend buildings gives true.
	/// </summary>
	private bool checkFriendBuildingCount()
	{
		if(CategoryType == BuildingCategory.friend)
		{
			PoliticMap map = PoliticMap.Instance;
			PoliticBuildingList buildingList = map.BuildingList;
			
			int maxBuildingCount = buildingList.getCategoryBuildingCount("friend", -1, -1);
			int nowLevel = Singleton<UserStatus>.Instance.getLevelValue();
			
			int limitMaxBuilding = Singleton<FriendCompleteLevelTableAccessor>.Instance.GetLimitCount(nowLevel);
			
			if(maxBuildingCount >= limitMaxBuilding)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Allowed only for a producing building whose state exists and is not waiting to produce,
	/// meaning a product is under way or ready.
	/// </summary>
	public ErrorType startAutoHarvest()
	{
		if(!buildingParameter_.IsProducing)
		{
			return ErrorType.FraudulentCall;
		}
		
		if(null == stateProduce_)
		{
			return ErrorType.FraudulentCall;
		}
		
		if(stateProduce_.IsWaitProduce)
		{
			return ErrorType.FraudulentCall;
		}
			
		if(buildingParameter_.IsProducing)
		{
			stateProduce_.onAutoHarvest();
		}
		
		return ErrorType.Success;
	}
	
	/// <summary>
	/// Forwards to the produce state, which must exist.
	/// </summary>
	public ErrorType endAutoHarvest(object result, float timer)
	{
		stateProduce_.endAutoHarvest(result, timer);
		
		return ErrorType.Success;
	}
	
	public ErrorType cancelAutoHarvest()
	{
		stateProduce_.cancelAutoHarvest();
		
		return ErrorType.Success;
	}
	
	/// <summary>
	/// Frozen means a request is pending, the building is being erased, or the produce state is
	/// paying out. The action methods and IsComplite refuse to act while this is true.
	/// </summary>
	public bool IsFreezing
	{
		get
		{
			bool dummy = true;
			return null != waitingIcon_ || flagErase_ || (null != stateProduce_ && dummy == stateProduce_.isPayOut_);
		}
	}
	
	/// <summary>
	/// Allows one waiting icon at a time. A second call logs and returns false, which callers
	/// report as FraudulentCall. The icon is played with the map camera, this transform and the
	/// model rotation, and any open popup is hidden.
	/// </summary>
	public bool beginWaitingIcon()
	{
		if(null != waitingIcon_)
		{
			Debug.LogError("waitingIcon is already exist!!!");
			return false;
		}
		
		waitingIcon_ = new GameObject(typeof(PoliticWaitingIcon).Name).AddComponent<PoliticWaitingIcon>();
		waitingIcon_.play(map_.mapCamera_.GetComponent<Camera>(), this.transform, model_.Rotation);

              if ( popup != null ) { popup.awayPopUp(); }
		
		return true;
	}
	
	/// <summary>
	/// Chains the destroy-and-clear step before the caller's callback, so reply code runs after
	/// waitingIcon_ is null and the icon has stopped. With no waiting icon, neither runs, so the
	/// reply handler passed in is skipped.
	/// </summary>
	public void endWaitingIcon(PoliticWaitingIcon.Callback in_callback)
	{
		if(null != waitingIcon_)
		{
			PoliticWaitingIcon.Callback callback = ()=>{
				if(waitingIcon_)
				{
					GameObject.Destroy(waitingIcon_);
					waitingIcon_ = null;
				}
			};
			callback += in_callback;
			
			waitingIcon_.stop(callback);
		}
	}
	
	/// <summary>
	/// Same as endWaitingIcon, but recomputes the resident icon before the caller's callback.
	/// </summary>
	public void refreshWaitingIcon(PoliticWaitingIcon.Callback in_callback)
	{
		if(null != waitingIcon_)
		{
			PoliticWaitingIcon.Callback callback = ()=>{
				if(waitingIcon_)
				{
					GameObject.Destroy(waitingIcon_);
					waitingIcon_ = null;
				}
			
				calcNowIcon();
			};
			callback += in_callback;
			
			waitingIcon_.stop(callback);
		}
	}
	

	/// <summary>
	/// Places the popup above the building at gridSize_/2 times 32 world units (48 for a 3-wide
	/// building), projected to screen space. While a request is pending it only hides the popup.
	/// </summary>
	public void startMouseOverIcon()
	{
		if(null != waitingIcon_)
		{
               		popup.awayPopUp();
			return;
		}
		
              popup.buildingPopUp(map_.mapCamera_.camera.WorldToScreenPoint(transform.position + new UnityEngine.Vector3(0, (gridSize_ / 2.0f) * 32.0f, 1.0f)), this, false);
              
	}

       /// <summary>
       /// Same as the parameterless overload, but passes isLevelup through to the popup.
       /// </summary>
       public void startMouseOverIcon(bool isLevelup)
        {
               if(null != waitingIcon_)
               {
                      popup.awayPopUp();
                      return;
               }
		
              popup.buildingPopUp(map_.mapCamera_.camera.WorldToScreenPoint(transform.position + new UnityEngine.Vector3(0, (gridSize_ / 2.0f) * 32.0f, 1.0f)), this, isLevelup);
        }
	
	public void endMouseOverIcon()
	{
              popup.awayPopUp();
	}
	
	
	/// <summary>
	/// Does nothing while a request is pending. The first call instantiates the "buildingIcon"
	/// prefab with the custom-shader flag on, positions it, then swaps its material for the
	/// library's shared one with a constant transparent shader. Later calls only switch the
	/// animation. The icon stays hidden when icons are turned off.
	/// </summary>
	public void startIcon(string fileName)
	{
		if(null != waitingIcon_)
		{
			return;
		}
		
		if(residentIcon_ == null)
		{
			SpriteMesh.useCustomShader = true;
			GameObject buildingIconResource = SceneResources.load<GameObject>("buildingIcon");
			
			if(null == buildingIconResource) {
				return;
			}
			
			GameObject iconObject = (GameObject)Instantiate(buildingIconResource);

			residentIcon_ = iconObject.GetComponent<PackedSprite>();
			
			if(null == residentIcon_)
			{
				GameObject.Destroy(iconObject);
				return;
			}
			
			setResidentIconPosition();
			
			SpriteMesh.useCustomShader = false;
			
			MeshRenderer mr = residentIcon_.gameObject.GetComponent<MeshRenderer>();
			mr.sharedMaterial = Singleton<MaterialLibrary>.Instance.find(mr.sharedMaterial);
			mr.sharedMaterial.shader = Shader.Find("Transparent/Constant");
		}
		
		
		residentIcon_.gameObject.active = true;
		
		
		if(residentIcon_.GetAnim(fileName) != null)
		{
			residentIcon_.PlayAnim(fileName);
		}
		
		if(!isIconVisible_)
		{
			residentIcon_.gameObject.active = isIconVisible_;
		}
	}
	
	
	/// <summary>
	/// Picks one icon by priority: water trade, event battle, ready to collect, max level, can
	/// level up, waiting to produce. It returns false only when none applies. Waiting to produce
	/// with zero durability returns true without starting an icon, so the current icon stays.
	/// </summary>
	public bool calcStartIcon()
	{
		bool ret = true;
		if(buildingParameter.IsWaterTrading)
		{
			startIcon(waterTradeIcon_g);
			
		}
		else
		if(IsEventBattle)
		{
			// During a battle, remaining events show the fort or stricken icon depending on
			// occupation category; none remaining shows the end icon.
			if(0 < buildingParameter.eventRemain_)
			{
				if(buildingParameter.IsCategoryOccupation)
				{
					startIcon(strickenTorideIcon_g);
				}
				else
				{
					startIcon(strickenBuildingIcon_g);
				}
			}
			else
			{
				startIcon(strickenEndIcon_g);
			}
		}
		else
		if(IsComplite)
		{
			if (CategoryType == BuildingCategory.cannon)
			{
				startIcon(cannonReadyIcon_g);
			}
			else
			{
				startIcon(Map.ProductTable.getCompleteUIName(buildingParameter.productId_));
			}
		}
		else
		if (IsLevelMax)
		{
			// At max level, a building waiting to produce with durability left gets its own icon
			// instead of the plain max-level one.
			if(null != stateProduce_ && stateProduce_.IsWaitProduce && 0 < buildingParameter_.durabilityCount_){
				startIcon(levelMaxNonProduceIcon_g);
			}else{
				startIcon(levelmaxIcon_g);
			}
		}
		else
		if(CanLevelUp)
		{
			if(isContinueLevelup_)
			{
				startIcon(continuanceLevelUp_g);
			}
			else
			{
				startIcon(levelUpIcon_g);
			}
		}
		else
		if(null != stateProduce_ && stateProduce_.IsWaitProduce)
		{
			if(0 < buildingParameter_.durabilityCount_){
				startIcon(zzzIcon_g);
			}
		}
		else
		{
			ret = false;
		}
		
		return ret;
	}
	
	/// <summary>
	/// Removes the resident icon when calcStartIcon finds nothing to show.
	/// </summary>
	public void calcNowIcon()
	{
		if(!calcStartIcon())
		{
			endIcon();
		}
	}
	
	/// <summary>
	/// Shows the battle or ready-to-collect icon directly, without the IsComplite and other checks
	/// of calcStartIcon.
	/// </summary>
	public void calcCompleteIcon()
	{
		//戦闘中表示
		if(IsEventBattle)
		{
			//戦闘中
			if(0 < buildingParameter.eventRemain_)
			{
				if(buildingParameter.IsCategoryOccupation)
				{
					startIcon(strickenTorideIcon_g);
				}
				else
				{
					startIcon(strickenBuildingIcon_g);
				}
			}
			//戦闘終わってるんだけど枯渇
			else
			{
				startIcon(strickenEndIcon_g);
			}
		}
		else
		{
			if (CategoryType == BuildingCategory.cannon)
			{
				startIcon(cannonReadyIcon_g);
			}
			else
			{
				startIcon(Map.ProductTable.getCompleteUIName(buildingParameter.productId_));
			}
		}
	}
	
	
	/// <summary>
	/// The flag is also kept, so icons created later by startIcon respect it.
	/// </summary>
	public void allIconVisible(bool visible)
	{
		if(null != residentIcon_)
		{
			residentIcon_.gameObject.active = visible;
		}
		
		if(null != waitingIcon_)
		{
			waitingIcon_.gameObject.active = visible;
		}
		isIconVisible_ = visible;
	}
	/// <summary>
	/// Projects a point gridSize_/2 times 32 units above the building to the screen, pins the depth
	/// at 10, and projects back. This keeps the icon at a fixed distance in front of the map
	/// camera, facing the same way as the camera.
	/// </summary>
	public void setResidentIconPosition()
	{
		if(null == residentIcon_)
		{
			return;
		}
		
		residentIcon_.transform.parent = transform;
		
		Vector3 pos = transform.position + new Vector3(0, (gridSize_ / 2.0f) * 32.0f, 0);
		
		Vector3 uiPos = map_.mapCamera_.camera.WorldToScreenPoint(pos);
		uiPos.z = 10.0f;
		
		residentIcon_.transform.position = map_.mapCamera_.camera.ScreenToWorldPoint(uiPos);
		
		residentIcon_.transform.rotation = map_.mapCamera_.transform.rotation;
	}
	
	
	/// <summary>
	/// Only for completed non-cannon buildings: uses the map's shared icon rotation and forces
	/// bilinear filtering on the icon texture.
	/// </summary>
	public void executeIcon()
	{
		if (null == residentIcon_ || !IsComplite)
		{
			return;
		}
		
		if (CategoryType != BuildingCategory.cannon)
		{
			residentIcon_.transform.rotation = PoliticMap.iconRot;
			if (residentIcon_.renderer.material.mainTexture.filterMode != FilterMode.Bilinear)
			{
				residentIcon_.renderer.material.mainTexture.filterMode = FilterMode.Bilinear;
			}
		}
	}
	
	/// <summary>
	/// Destroys the renderer's material instance at once, then the icon object.
	/// </summary>
	public void endIcon()
	{
		if(null != residentIcon_)
		{
			UnityEngine.Object.DestroyImmediate(residentIcon_.renderer.material);
			UnityEngine.Object.Destroy(residentIcon_.gameObject);
			residentIcon_ = null;
		}
	}
	
	public void changeIconScale(Vector3 scale)
	{
		if(null != residentIcon_)
		{
			residentIcon_.transform.localScale = scale;
		}
	}
	
	/// <summary>
	/// Adds an entry such as "x3y5" mapped to the numeric id. It skips invalid buildings and empty
	/// cells; Hashtable.Add throws if the key is already present.
	/// </summary>
	public void getPositionJSON(Hashtable table)
	{
		if(!buildingParameter.IsValid)
		{
			return;
		}
		
		if(Map.Fields.isEmpty(gridPosition_, GridSize))
		{
			return;
		}
		
		string key = "x" + ((int)gridPosition_.x).ToString() + "y" + ((int)gridPosition_.y).ToString();
		
		table.Add(key, int.Parse(buildingParameter.id_));
	}
	
	/// <summary>
	/// Adds the id string mapped to a hash of uid, type id and float grid x and y, with the same
	/// skips as getPositionJSON.
	/// </summary>
	public void getPositionVector2(Hashtable table)
	{
		if(!buildingParameter.IsValid)
		{
			return;
		}
		
		if(Map.Fields.isEmpty(gridPosition_, GridSize))
		{
			return;
		}
		
		Hashtable hash = new Hashtable();
		hash.Add("uid", int.Parse(buildingParameter.id_));
		hash.Add("buildingTypeId", BuildingTypeId);
		hash.Add("x", gridPosition_.x);
		hash.Add("y", gridPosition_.y);
		
		table.Add(buildingParameter.id_, hash);
	}
	
	public float ProductRemainingTime
	{
		get
		{
			if(null != stateProduce_)
			{
				return stateProduce_.RemainingTime;
			}
			return 0.0f;
		}
	}
	
	/// <summary>
	/// Tests only that points are above zero; each action then deducts exactly one point.
	/// </summary>
	public bool IsSufficeActionPoints
	{
		get
		{
			double actionPointValue = userStatus_.getActionPointValue(UserStatus.politicActionPointkeyName_g);
			
			if(0 >= actionPointValue)
			{
				return false;
			}
			
			return true;
		}
	}
	
	/// <summary>
	/// Plays the messages for the last recorded payment, with no end callback.
	/// </summary>
	public void resourceMsg_Cost(float waitTimer)
	{
        StartCoroutine(costResourceMsg(null, waitTimer));
	}

    public class ResourceList
    {
        private Dictionary<string, int> resourceList_ = new Dictionary<string, int>();
    }

    private delegate void endCall();
    /// <summary>
    /// Shows each non-zero cost from the given dictionary for 1.2 seconds, then spawns the level-up
    /// effect with the same skip rule as levelUp.
    /// </summary>
    public IEnumerator costAndLevelUpMsg(Dictionary<string, int> costs)
	{
		foreach(var cost in costs)
		{
			if(cost.Value == 0)
			{
				continue;
			}
			
            FadeMsgSprite msg = createMsgSprite(Politic.getMapPosToUIPos(transform.position + Vector3.up * 10.0f, 20.0f));
            msg.Text = Singleton<PoliticMessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_" + cost.Key.ToUpper()) + " -"+ cost.Value.ToString();
			

			yield return new WaitForSeconds(1.2f);
		}

		var goEff = (GameObject)Instantiate(SceneResources.load<GameObject>("LevelUpEffect"), Politic.getMapPosToUIPos(transform.position, 10.0f), Quaternion.identity);
		PoliticLevelUpEffect eff = goEff.GetComponent<PoliticLevelUpEffect>();
		if(null != eff)
		{
			BuildingCategory category = this.CategoryType;
			if(category == BuildingCategory.swordHouse
			|| category == BuildingCategory.bowHouse
			|| category == BuildingCategory.horseHouse
			|| category == BuildingCategory.warship
			){
				eff.IsSkip_ = true;
			}
		}
	}
	
	/// <summary>
	/// Last payment made by one of the payOut methods. costResourceMsg reads it and then clears it.
	/// </summary>
	private Dictionary<string, int> paycost_;
	
    /// <summary>
    /// After an optional initial wait, each non-zero cost shows the message for the upper-cased
    /// key, followed by " -" and the amount, then waits 1.2 seconds. Three non-zero costs take 3.6
    /// seconds. paycost_ is cleared and endcall runs even when there was no payment to show.
    /// </summary>
    private IEnumerator costResourceMsg(endCall endcall, float waitTimer)
    {
        if (null != paycost_)
        {
            
            if (0 != waitTimer) {
                yield return new WaitForSeconds(waitTimer);
            }

            //resource消費表示
            foreach (var cost in paycost_)
            {
                if (cost.Value == 0)
                {
                    continue;
                }

                FadeMsgSprite msg = createMsgSprite(Politic.getMapPosToUIPos(transform.position + Vector3.up * 10.0f, 20.0f));
                msg.Text = Singleton<PoliticMessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_" + cost.Key.ToUpper()) + " -" + cost.Value.ToString();

                yield return new WaitForSeconds(1.2f);
            }
        }

        paycost_ = null;

        if (null != endcall) { endcall(); }
    }
	
	/// <summary>
	/// Spawns a fading text sprite at the given position in a fixed text colour.
	/// </summary>
	private FadeMsgSprite createMsgSprite(Vector3 position)
	{
		GameObject go = (GameObject)Instantiate(SceneResources.load<GameObject>("ResourcesMsg"));
		
		go.transform.position = position;
		
		FadeMsgSprite fade = go.GetComponent<FadeMsgSprite>();
		
		fade.textColor_ = new Color32(236, 211, 79, 255);
		
		return fade;
	}
	
	
	/// <summary>
	/// Uses ratio 1 at level 0 and otherwise the need-cost ratio for the current level. Each table
	/// cost is multiplied and truncated, so 75 at ratio 1.3 gives 97.
	/// </summary>
	private Dictionary<string, int> getBuildingCosts()
	{
		float ratio = 1.0f;
		if(0 != buildingParameter_.level_)
		{
			string levelUpTableKey = getLevelUpTableKey();
			ratio = Map.LevelUpTable.getNeedCostRatio(levelUpTableKey);
		}

		Hashtable cost = Map.BuildingTable.getCost(buildingParameter.buildingTypeId_);

		Dictionary<string, int> costs = new Dictionary<string, int>();
		foreach(DictionaryEntry entry in cost)
		{
                     string key = (string)entry.Key;
                     int value = (int)((int)entry.Value * ratio);
                     costs.Add(key, value);
		}
		
		return costs;
	}
	
	/// <summary>
	/// True when every resource covers its cost; an empty cost table counts as affordable.
	/// </summary>
	private bool IsSufficeBuildCosts
	{
		get
		{
			Dictionary<string, int> costs = getBuildingCosts();
			
			foreach(var cost in costs)
			{
				int hasResourceValue = userStatus_.getResourceValue(cost.Key);
				
				if(cost.Value > hasResourceValue)
				{
					return false;
				}
			}
			
			return true;
		}
	}
	
	
	/// <summary>
	/// First resource key the user cannot afford, in dictionary order, or an empty string when all
	/// are affordable.
	/// </summary>
	public string emptySufficeBuildCosts
	{
		get
		{
			Dictionary<string, int> costs = getBuildingCosts();
			
			foreach(var cost in costs)
			{
				int hasResourceValue = userStatus_.getResourceValue(cost.Key);
				
				if(cost.Value > hasResourceValue)
				{
					return cost.Key;
				}
			}
			
			return string.Empty;
		}
	}

	/// <summary>
	/// Deducts each cost in turn and stops at the first one addResourceValue refuses; deductions
	/// already made stay. paycost_ is recorded only when every deduction succeeds.
	/// </summary>
	private bool payOutBuildingCosts()
	{
		Dictionary<string, int> costs = getBuildingCosts();

		foreach(var cost in costs)
		{
			if(!userStatus_.addResourceValue(cost.Key, -cost.Value))
			{
				return false;
			}
		}

           paycost_ = costs;

           return true;
	}
	
	/// <summary>
	/// Fixed-point scaling with 4 digits: fd is 10000 and the ratio is rounded to 4 decimals. A
	/// ratio of 1.25 gives 12500, and a cost of 30 gives 375000 / 10000 = 37 after truncation.
	/// Unlike building costs, the ratio applies at every level. At ratio 1.0, table costs above
	/// 214748 overflow int.
	/// </summary>
	public Dictionary<string, int> getProductCosts(string productId)
	{
		string levelUpTableKey = getLevelUpTableKey();
		float kyls = Map.LevelUpTable.getCostRatio(levelUpTableKey);
		
		float floatingDigits = 4.0f;
		int fd = Mathf.RoundToInt(Mathf.Pow(10.0f, floatingDigits));
		var kylsMulDigit = Mathf.RoundToInt(kyls * fd);

		Hashtable cost = Map.ProductTable.getCost(productId);

		Dictionary<string, int> costs = new Dictionary<string, int>();
		
		foreach(DictionaryEntry entry in cost)
		{
                      string key = (string)entry.Key;
                      int value = (int)entry.Value * kylsMulDigit;
                      value /= fd;
                      costs.Add(key, value);
		}
		
		return costs;
	}
	public string emptyProductCosts(string productId)
	{
		Dictionary<string, int> costs = getProductCosts(productId);
		
		foreach(var cost in costs)
		{
			int hasResourceValue = userStatus_.getResourceValue(cost.Key);
			
			if(cost.Value > hasResourceValue)
			{
				return cost.Key;
			}
		}
		
		return string.Empty;
	}

	/// <summary>
	/// True when emptyProductCosts finds no resource short.
	/// </summary>
	private bool isSufficeProductCosts(string productId)
	{
		if(emptyProductCosts(productId).Length == 0)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Same deduction rules as payOutBuildingCosts, using product costs.
	/// </summary>
	public bool payOutProductCosts(string productId)
	{
		Dictionary<string, int> costs = getProductCosts(productId);

		bool ret = true;
		
		foreach(var cost in costs)
		{
			if(!userStatus_.addResourceValue(cost.Key, -cost.Value))
			{
				return false;
			}
		}
		
		paycost_ = costs;

		return ret;
	}

	/// <summary>
	/// Base building costs scaled by the need-cost ratio with 3-digit fixed point. A ratio of 1.25
	/// becomes 1250, and a cost of 75 gives 93750 / 1000 = 93; level 0 uses ratio 1.
	/// </summary>
	public Dictionary<string, int> getLevelUpCosts()
	{
		float ratio = 1.0f;
		if(0 != buildingParameter_.level_)
		{
			string levelUpTableKey = getLevelUpTableKey();
			ratio = Map.LevelUpTable.getNeedCostRatio(levelUpTableKey);
		}
		
		Hashtable cost = Map.BuildingTable.getCost(buildingParameter.buildingTypeId_);

		Dictionary<string, int> costs = new Dictionary<string, int>();
		
		float floatingDigits = 3.0f;
		
		foreach(DictionaryEntry entry in cost)
		{
			string key = (string)entry.Key;
			int fd = Mathf.RoundToInt(Mathf.Pow(10.0f, floatingDigits));
			var ratioMulDigit = Mathf.RoundToInt(ratio * fd);
			var value = (int)entry.Value * ratioMulDigit;
			value /= fd;
			costs.Add(key, value);
		}
		
		return costs;
	} 
	/// <summary>
	/// First resource short for a level-up, in dictionary order, or an empty string.
	/// </summary>
	public string emptyLevelUpCosts
	{
		get
		{
			Dictionary<string, int> costs = getLevelUpCosts();
			
			foreach(var cost in costs)
			{
				int hasResourceValue = userStatus_.getResourceValue(cost.Key);
				
				if(cost.Value > hasResourceValue)
				{
					return cost.Key;
				}
			}
			
			return string.Empty;
		}
	}
	
	public bool IsSufficeLevelUpCosts
	{
		get
		{
			if(emptyLevelUpCosts.Length == 0)
			{
				return true;
			}
		
			return false;
		}
	}
	
	/// <summary>
	/// Same deduction rules as payOutBuildingCosts, using level-up costs.
	/// </summary>
	private bool payOutLevelUpCosts()
	{
		Dictionary<string, int> costs = getLevelUpCosts();

		bool ret = true;
		
		foreach(var cost in costs)
		{
			if(!userStatus_.addResourceValue(cost.Key, -cost.Value))
			{
				return false;
			}
		}
		
		paycost_ = costs;

		return ret;
	}
	
	/// <summary>
	/// A building with no valid parameter is still a placement preview, so only its scaffold is
	/// kept. Producing buildings run their produce state and drop the scaffold. Buildings under
	/// construction run the build state, which must exist, and keep it. createScaffoldModel returns
	/// early once a scaffold exists, so calling it every frame only creates one.
	/// </summary>
	private void updateState()
	{
		if(null == buildingParameter_ || !buildingParameter_.IsValid)
		{
			createScaffoldModel(gridSize_);
			return;
		}
		
		if(buildingParameter_.IsProducing)
		{
			if(null != stateProduce_)
			{
				stateProduce_.update();
			}
			
			destroyScaffoldModel();
		}
		else
		{
			stateBuilding_.update();
			
			createScaffoldModel(gridSize_);
		}
	}
	
	/// <summary>
	/// Key for the current level. Its needed exp is the exp needed to pass this level, and zero or
	/// less marks the top level.
	/// </summary>
	public string getLevelUpTableKey()
	{
		string levelUpType = map_.BuildingTable.getLevelUpTypeId(buildingParameter_.buildingTypeId_);
		int grade = map_.BuildingTable.getGrade(buildingParameter_.buildingTypeId_);
		int level = buildingParameter_.level_;
		
		return LevelUpTableAccessor.createKey(levelUpType, grade, level);
	}
	
	/// <summary>
	/// Collects the keys for levels 1, 2, 3 and so on while needed exp is positive, then adds the
	/// first key with none. If levels 1 to 3 need exp and level 4 does not, the list holds four
	/// keys and index level-1 is the key of that level.
	/// </summary>
	public List<string> getLevelUpTableKeyList()
	{
		string levelUpType = map_.BuildingTable.getLevelUpTypeId(buildingParameter.buildingTypeId_);
		int grade = map_.BuildingTable.getGrade(buildingParameter.buildingTypeId_);
		
		List<string> strList = new List<string>();
		int keySwitch = 1;
		string levelKey = LevelUpTableAccessor.createKey(levelUpType, grade, keySwitch);
		
		while(Map.LevelUpTable.getNeedExp(levelKey) > 0)
		{
			strList.Add(levelKey);
			levelKey = LevelUpTableAccessor.createKey(levelUpType, grade, ++keySwitch);
		}
		
		strList.Add(levelKey);
		
		return strList;
	}
	
	/// <summary>
	/// Outside relocate mode, and when a road checker exists, placed road or moat pieces tint their
	/// tile with the part of each channel above 1.0. For example (1.5, 1.0, 0.8, 1) becomes (0.5,
	/// 0, 0, 1). The model always receives the full colour.
	/// </summary>
	private void setColor(bool isShared, Color color)
	{
		if(map_.FSMUpdater.CurrentMode != PoliticFSMUpdater.Mode.Relocate && null != map_.Fields.RoadChecker)
		{
			if(buildingParameter_.IsPlaced)
			{
				Color vColor = new Color(
					color.r <= 1.0f ? 0.0f : color.r - 1.0f,
					color.g <= 1.0f ? 0.0f : color.g - 1.0f,
					color.b <= 1.0f ? 0.0f : color.b - 1.0f,
					color.a
				);
		
				switch(ConnectChipType)
				{
				case BuildingsTableAccessor.ConnectChipType.road:
					map_.Fields.RoadChecker.setRoadColor((int)GridPosition.x, (int)GridPosition.y, vColor);
					break;
					
				case BuildingsTableAccessor.ConnectChipType.moat:
					map_.Fields.MoatChecker.setRoadColor((int)GridPosition.x, (int)GridPosition.y, vColor);
					break;
					
				default:
					break;
				}
			}
		}
		Model.IsUseSharedMaterial = isShared;
		Model.Color = color;
	}
	
	/// <summary>
	/// Starts a fade from the model's current colour; Update applies the steps.
	/// </summary>
	public void changeColor(Color nextColor, float time)
	{
		if(null == colorChanger_)
		{
			return;
		}
		
		colorChanger_.changeColor(Model.Color, nextColor, time);
	}
	
	/// <summary>
	/// Only one scaffold exists at a time, and only once the model has loaded. Sizes 0 to 8 are
	/// allowed, and the size appears in the asset name as three digits (3 becomes "003"). It is
	/// created unparented; updateScaffoldModel attaches it.
	/// </summary>
	private void createScaffoldModel(int gridSize)
	{
		if(!isEnableScaffold_)
		{
			return;
		}
		
		if(null == model_ || null == model_.Model || null != scaffoldModel_)
		{
			return;
		}
		
		if(gridSize < 0 || 8 < gridSize) {
			UnityEngine.Debug.Log("scaffoldModel grid size error!! size:" + gridSize);
			return;
		}
		
		string scaffoldAssetName = string.Format("building000_{0}_01_01_1_1", gridSize.ToString("D3"));
		
		UnityEngine.Object assetObj = SceneResources.load<UnityEngine.Object>(scaffoldAssetName);
		scaffoldModel_ = (GameObject)(UnityEngine.Object.Instantiate(assetObj));
	}
	
	/// <summary>
	/// Follows the model's GameObject. The scaffold is detached while the model has none, and
	/// attached once with a fixed local transform when it appears. A pending colour goes to the
	/// first child renderer and is cleared only when a renderer is found.
	/// </summary>
	private void updateScaffoldModel()
	{
		if(null == scaffoldModel_)
		{
			return;
		}
		
		if(null == model_.Model)
		{
			if(null != scaffoldModel_.transform.parent)
			{
				scaffoldModel_.transform.parent = null;
			}
		}
		else
		{
			if(null == scaffoldModel_.transform.parent)
			{
				scaffoldModel_.transform.parent = model_.Model.transform;
				scaffoldModel_.transform.localPosition = scaffoldPos_;
				scaffoldModel_.transform.localRotation = Quaternion.identity;
				scaffoldModel_.transform.localScale = Vector3.one;
			}
			
			if(isEnableScaffoldColor_)
			{
				Renderer ren = scaffoldModel_.GetComponentInChildren<Renderer>();
				if(null != ren)
				{
					ren.material.color = scaffoldColor_;
					isEnableScaffoldColor_ = false;
				}
			}
		}
	}
	
	public void destroyScaffoldModel()
	{
		if(null != scaffoldModel_)
		{
			Destroy(scaffoldModel_);
			scaffoldModel_ = null;
		}
	}
	
	
	
	/// <summary>
	/// Reports incomplete while frozen, otherwise whether the parameter says producing.
	/// </summary>
	public bool IsBuildComplete
	{
		get
		{
			if(IsFreezing) {
				return false;
			}
			else {
				return buildingParameter_.IsProducing;
			}
		}
	}
	
	public bool IsProducing
	{
		get
		{
			return buildingParameter_.IsProducing;
		}
	}
	
	/// <summary>
	/// False whenever there is no produce state, even for producing buildings.
	/// </summary>
	public bool IsWaitProduce
	{
		get
		{
			if(buildingParameter_.IsProducing)
			{
				if(null == stateProduce_)
				{
					return false;
				}
				else {
					return stateProduce_.IsWaitProduce;
				}
			}
			
			return false;
		}
	}
	
	/// <summary>
	/// False while frozen or during an event; otherwise the current state decides whether something
	/// is ready.
	/// </summary>
	public bool IsComplite
	{
		get
		{
			
			if(IsFreezing || IsEvent) {
				return false;
			}
			else if(buildingParameter_.IsProducing)
			{
				if(null == stateProduce_)
				{
					return false;
				}
				else {
					return stateProduce_.IsComplite;
				}
			}
			else
			if(null != stateBuilding_)
			{
				return stateBuilding_.IsComplite;
			}
			
			return false;
		}
	}
	
	/// <summary>
	/// True for manual or single producers with no time left and nothing ready to collect.
	/// </summary>
	public bool needStartProduceButton()
	{
		if(IsManualProduce || IsSingleProduce)
		{
			if(0.0f >= ProductRemainingTime && !IsComplite)
			{
				return true;
			}
		}
		return false;
	}
	
	
	public bool IsManualProduce
	{
		get
		{
				return BuildingsTableAccessor.ProduceType.manual == Map.BuildingTable.getProduceType(buildingParameter_.buildingTypeId_);
		}
	}
	
	public bool IsSingleProduce
	{
		get
		{
				return BuildingsTableAccessor.ProduceType.single == Map.BuildingTable.getProduceType(buildingParameter_.buildingTypeId_);
		}
	}
	
	public bool IsAutoProduce
	{
		get
		{
				return BuildingsTableAccessor.ProduceType.auto == Map.BuildingTable.getProduceType(buildingParameter_.buildingTypeId_);
		}
	}
	
	/// <summary>
	/// Needs exp at or above the current level's requirement, a positive requirement, and no event.
	/// For example, a requirement of 200 with 250 exp gives true.
	/// </summary>
	public bool CanLevelUp
	{
		get
		{
			if (IsEvent)
			{
				return false;
			}
			
			string key = getLevelUpTableKey();
			
			int nextExp = map_.LevelUpTable.getNeedExp(key);
			
			if(0 >= nextExp) {
				return false;
			}
			
			return nextExp <= buildingParameter_.exp_;
		}
	}
    
	/// <summary>
	/// Simulates repeated level-ups without changing anything and returns the summed gold, food,
	/// wood and iron plus the count and stop reason. Each step needs the per-level action points,
	/// then enough remaining exp, then every cumulative cost within usableResources. Example: Level
	/// 1, exp 350, needs of 100, 150 and 300: two steps leave 100 exp, the third needs 300, and it
	/// stops with Success after 2.
	/// </summary>
	public Dictionary<string, int> checkMultiLevelUp(Dictionary<string, int> usableResources, int usablePoints)
   	{
		Dictionary<string, int> levelupResult = new Dictionary<string, int>();
		Dictionary<string, int> usedResources = new Dictionary<string, int>();
		usedResources.Add(UserStatus.resourcesGoldKeyName_g, 0);
		usedResources.Add(UserStatus.resourcesFoodKeyName_g, 0);
		usedResources.Add(UserStatus.resourcesWoodKeyName_g, 0);
		usedResources.Add(UserStatus.resourcesIronKeyName_g, 0);
		int levelupTimes = 0;
		PoliticBuilding.ErrorType stopReason = PoliticBuilding.ErrorType.Success;
		if (IsEvent)
		{
			stopReason = PoliticBuilding.ErrorType.Success;
		}
		else
		{
			int politicLevelUpUseAp = Singleton<DefinesTableAccessor>.Instance.getPoliticExpendPoint();
			List<string> levelUpTables = getLevelUpTableKeyList();
			int expRemain = this.Exp;
			Hashtable buildingHash = map_.BuildingTable.getCost(this.BuildingTypeId);
			// Index starts at Level and reads the key at index-1, the current level's key, so
			// Level must be at least 1.
			for (int index = this.Level; index < levelUpTables.Count; index++)
			{
				if (usablePoints < politicLevelUpUseAp)
				{
					stopReason = PoliticBuilding.ErrorType.lackOfActionPoints;
					break;
				}
				int needExp = map_.LevelUpTable.getNeedExp(levelUpTables[index - 1]);
				if (expRemain < needExp || needExp == 0)
				{
					stopReason = PoliticBuilding.ErrorType.Success;
					break;
				}
				float ratio = map_.LevelUpTable.getNeedCostRatio(levelUpTables[index - 1]);

				Dictionary<string, int> costs = new Dictionary<string, int>();
				
				foreach(DictionaryEntry entry in buildingHash)
				{

					#region cost計算
					float floatingDigits = 3.0f;
					int fd = Mathf.RoundToInt(Mathf.Pow(10.0f, floatingDigits));
					var ratioMulDigit = Mathf.RoundToInt(ratio * fd);
					var nextValue = (int)entry.Value * ratioMulDigit;
					var value = nextValue / fd;
					#endregion

					// usableResources must hold every key in the building's cost table, and costs
					// are only summed for the four resource keys set up above. Any other key
					// throws.
					if (usableResources[entry.Key.ToString()] < usedResources[entry.Key.ToString()] + value)
					{
						stopReason = PoliticBuilding.ErrorType.lackOfCosts;
						break;
					}

					costs.Add(entry.Key.ToString(), value);

				}
				if (stopReason == PoliticBuilding.ErrorType.lackOfCosts)
				{
					break;
				}
				// Committed only after every resource of this step fits, so a short step adds
				// nothing to the totals.
				foreach (DictionaryEntry entry in buildingHash)
				{
					usedResources[entry.Key.ToString()] += costs[entry.Key.ToString()];
				}
				expRemain -= needExp;
				usablePoints -= politicLevelUpUseAp;
				levelupTimes++;
			}
		}
		levelupResult.Add(UserStatus.resourcesGoldKeyName_g, usedResources[UserStatus.resourcesGoldKeyName_g]);
		levelupResult.Add(UserStatus.resourcesFoodKeyName_g, usedResources[UserStatus.resourcesFoodKeyName_g]);
		levelupResult.Add(UserStatus.resourcesWoodKeyName_g, usedResources[UserStatus.resourcesWoodKeyName_g]);
		levelupResult.Add(UserStatus.resourcesIronKeyName_g, usedResources[UserStatus.resourcesIronKeyName_g]);
		levelupResult.Add(levelupStatusKey_levelUpTimes, levelupTimes);
		levelupResult.Add(levelupStatusKey_stopReason, (int)stopReason);
		return levelupResult;
	}

	/// <summary>
	/// Top level once the current level needs zero or less exp.
	/// </summary>
	public bool IsLevelMax
	{
		get
		{
			string key = getLevelUpTableKey();

			int nextExp = map_.LevelUpTable.getNeedExp(key);
			
			return (0 >= nextExp);
		}
	}
	
	public bool IsWaterTrading
	{
		get
		{
			return buildingParameter.IsWaterTrading;
		}
	}
	
	/// <summary>
	/// Only castles can be errant, and only while the user's travel for this map reports IsTravel.
	/// </summary>
	public bool IsErrantry
	{
		get
		{
			if(CategoryType != BuildingCategory.castle)
			{
				return false;
			}
			
			UserStatus.TravelCommerce travel = userStatus_.getTravel(Map.MapInfo.MapId);
			if(null == travel)
			{
				return false;
			}
		
			return travel.IsTravel;
		}
	}

	public Vector2 GridPosition
	{
		get
		{
			return gridPosition_;
		}
		set
		{
			const float epsilon = 0.00001f;
			
			// Compares the x and y differences separately, so any move on either axis is applied.
			if(epsilon <= Mathf.Abs(gridPosition_.x - value.x) || epsilon <= Mathf.Abs(gridPosition_.y - value.y))
			{
				// The GameObject is renamed after the grid position, for example "x:3 y:5".
				name = getGridPositionString(value);
				transform.position = Map.Fields.getGridToWorldPosition(value);
				gridPosition_ = value;
			}
		}
	}
	
	/// <summary>
	/// Compares the first 16 characters of the given id. Ids shorter than 16 characters make
	/// Substring throw.
	/// </summary>
	public bool IsSameBuildingType(string buildingTypeId)
	{
		string mainId = buildingTypeId.Substring(0, 16);		
		return buildingParameter_.buildingTypeId_.StartsWith(mainId);	
	}
	
	public int GridSize
	{
		get
		{
			return gridSize_;
		}
	}
	
	public PoliticMap Map
	{
		get
		{
			return map_;
		}
		set
		{
			map_ = value;
		}
	}
	
	public PoliticBuildingModel Model
	{
		get
		{
			return model_;
		}
	}
	
	public PoliticBuildingParameter buildingParameter
	{
		get
		{
			return buildingParameter_;
		}
	}
	
	public string BuildingId
	{
		get
		{
			return buildingParameter_.id_;
		}
	}
	
	public string BuildingTypeId
	{
		get
		{
			return buildingParameter_.buildingTypeId_;
		}
	}
	
	public string Category
	{
		get
		{
			return Map.BuildingTable.getCategory(buildingParameter.buildingTypeId_);
		}
	}
	
	public BuildingCategory CategoryType
	{
		get
		{
			return buildingCategoryType_;
		}
	}
	
	
	public int Grade
	{
		get
		{
			return Map.BuildingTable.getGrade(buildingParameter.buildingTypeId_);
		}
	}
	
	/// <summary>
	/// The first listed product of a single-produce type, or null for other produce types.
	/// </summary>
	public string SingleProduceCode
	{
	  get
		{
			if (map_.BuildingTable.getProduceType(BuildingTypeId) != BuildingsTableAccessor.ProduceType.single)
			 return null;
			
			ArrayList lstCode = map_.BuildingTable.getProducts(BuildingTypeId);
			
			return (string)lstCode[0];
		}
	}
	/// <summary>
	/// Rebuilds a product code with this building's grade as the third part and "1_1" as the last
	/// two. For example "a_b_01_c_x_y" at grade 3 gives "a_b_03_c_1_1". The input needs at least
	/// four underscore parts.
	/// </summary>
	public string calcProductCode( string baseProduct )
	{
		string[] spitedProduct = baseProduct.Split('_');
		return spitedProduct[0] + "_"+ spitedProduct[1] + "_" + Grade.ToString("D2") + "_"+ spitedProduct[3] + "_1_1";
	}

	public int Level
	{
		get
		{
			return buildingParameter.level_;
		}
	}

	public int Exp
	{
		get
		{
			return buildingParameter.exp_;
		}
	}

	public bool IsEnableAutoHarvest
	{
		get
		{
			return Map.BuildingTable.isAutoHarvestCategory(buildingParameter.buildingTypeId_);
		}
	}
	
	public BuildingsTableAccessor.ConnectChipType ConnectChipType
	{
		get
		{
			return Map.BuildingTable.getConnectChipType(buildingParameter.buildingTypeId_);
		}
	}

	public bool IsFriendBuilding
	{
		get
		{
			return 
			(buildingCategoryType_ == BuildingCategory.friend || buildingCategoryType_ == BuildingCategory.friendTactics);
		}
	}
	
	private bool isEnableScaffold_;
	public bool IsEnableScaffold
	{
		get
		{
			return isEnableScaffold_;
		}
		set
		{
			isEnableScaffold_ = value;
		}
	}
	
	/// <summary>
	/// Pending scaffold tint set by Update on each colour change and applied once by
	/// updateScaffoldModel.
	/// </summary>
	private bool isEnableScaffoldColor_;
	private Color scaffoldColor_;
	private GameObject scaffoldModel_;
	
	private bool isIconVisible_;
	
	public bool IsEvent
	{
		get
		{
			return buildingParameter_.IsEvent;
		}
	}
	
	public bool IsEventBattle
	{
		get
		{
			return buildingParameter_.IsEventBattle;
		}
	}
	
	public bool IsCategoryOutBreak
	{
		get
		{
			return buildingParameter_.IsCategoryOutBreak;
		}
	}
	
	public bool IsCategoryOccupation
	{
		get
		{
			return buildingParameter_.IsCategoryOccupation;
		}
	}
	
	public bool isHoldingWaitingIcon()
	{
		return waitingIcon_ != null;
	}
	
	public void setWaterTrade()
	{
		buildingParameter_.setWaterTrade();
		calcNowIcon();
	}
	
	public void clearWaterTrade()
	{
		buildingParameter_.clearWaterTrade();
		calcNowIcon();
	}
	
	public void addExpWaterTrade(int exp)
	{
		buildingParameter_.addExpWaterTrade(exp);
		calcNowIcon();
	}

	/// <summary>
	/// Marks the parameter dead with no durability; processDead checks buildingParameter.IsDead
	/// every frame.
	/// </summary>
	public void setDeadStatus()
	{
		buildingParameter_.status_ = "dead";
		buildingParameter_.durabilityCount_ = 0;
	}

	/// <summary>
	/// Attaches a cursor prefab named after the footprint, for example "cursor_3x3". It does
	/// nothing if one is already a child or the prefab is missing. The cursor sits just past the
	/// model's diagonal offset, with the model's rotation and scale, and collision-mask rendering
	/// is turned on.
	/// </summary>
	public void attachCursorModel()
	{
		string cursolName = string.Format("cursor_{0}x{1}", GridSize, GridSize);
		UnityEngine.Transform cursol = transform.Find(cursolName);
		if( null != cursol )
		{
			return;
		}
		
		UnityEngine.GameObject prefab = SceneResources.load<UnityEngine.GameObject>(cursolName);
		if( prefab == null )
		{
			return;
		}
		UnityEngine.GameObject attachCursol = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(prefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
		attachCursol.name = cursolName;
		UnityEngine.Vector3 cursolOffset;
		getForwaerdOffset(out cursolOffset, -1.000005f);
		attachCursol.transform.parent = transform;
		attachCursol.transform.localPosition = cursolOffset;
		attachCursol.transform.localRotation = model_.Rotation;
		attachCursol.transform.localScale = model_.Scale;
		
		Map.Fields.IsRenderCollisionMask = true;
	}
	/// <summary>
	/// Turns off collision-mask rendering and destroys the cursor child, if there is one.
	/// </summary>
	public void detachCursorModel()
	{
		string cursolName = string.Format("cursor_{0}x{1}", GridSize, GridSize);
		UnityEngine.Transform cursol = transform.Find(cursolName);
		if( null == cursol )
		{
			return;
		}
		
		Map.Fields.IsRenderCollisionMask = false;
		UnityEngine.Object.DestroyObject(cursol.gameObject);
	}
	
	
	/// <summary>
	/// Only this building's freeze state is checked. A waiting icon starts on each listed building
	/// found, and all ids go in one request, including ids with no building found. The single reply
	/// treats each building still in the list like putInInventory does, once that building's
	/// waiting icon stops.
	/// </summary>
	public PoliticBuilding.ErrorType SerialPutInInventory(List<int> buildingidlist)
	{
		if(IsFreezing)
		{
			return ErrorType.FraudulentCall;
		}
		
		//なぜかlistにして渡せないので。
		System.Collections.ArrayList buildingIds = new System.Collections.ArrayList();
		foreach(int buildingId in buildingidlist)
		{
			var bui = Map.BuildingList.getBuilding(buildingId.ToString());
			if (null != bui)
			{
				bui.beginWaitingIcon();
			}
			buildingIds.Add(buildingId);
		}
		
		ServiceLocator<RpcQueue>.Instance.reliable(
			(object sender)=>{
				var webApiClient = (WebApiClient)sender;
				webApiClient.putMapBuildings(buildingIds,
					(object result)=>{
						UserStatus.updateKokudaka((Hashtable)result);
						ServiceLocator<SoundPlayer>.Instance.sePlay("se017");
						foreach(int buildingId in buildingIds)
						{
							var building = Map.BuildingList.getBuilding(buildingId.ToString());
							if(null == building)
							{ continue; }

							building.endWaitingIcon(
								()=>{
									building.waitingIcon_ = null;
									
									if(building.ConnectChipType == BuildingsTableAccessor.ConnectChipType.none) {
										Map.Inventory.putIn(building.buildingParameter);
									}
									Map.Fields.setChip(null, building.gridPosition_, building.GridSize, true);
									building.changeToErase();
								}
							);
						}
					});
			}
		);
		
		return ErrorType.Success;
	}
}
