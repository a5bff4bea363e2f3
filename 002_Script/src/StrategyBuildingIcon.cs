/*
 * Displays one map cell or troop as a scene object. setup either builds or receives a
 * PoliticBuildingModel, places it on the icon grid and attaches child icons and effects read from
 * the parameter Hashtable. Cells whose buildingId does not start with "troop" get a complexion
 * icon, a possible battle effect, an optional castle-progress icon and a diff effect; troops get a
 * sprite model instead. Each frame Update reapplies the tinted colour while a colour change or
 * route flash runs, then moves any march along a route whose progress comes from the HUD cool-time
 * updater. Waiting icons lock turn changes from beginWaitingIcon until the callback built in
 * endWaitingIcon runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class StrategyBuildingIcon : UnityEngine.MonoBehaviour
{
	public enum ErrorType
	{
		Success,
		FraudulentCall,
		lackOfCosts,
		lackOfActionPoints,
	};

	public enum RuteFlashAnimationType
	{
		Rute,
		Goal,
	};

	/// <summary>
	/// Starts far off the grid until setup assigns a real cell through GridPosition.
	/// </summary>
	private UnityEngine.Vector2 gridPosition_ = new UnityEngine.Vector2(-99999.0f, -99999.0f);
	public UnityEngine.Vector2 GridPosition
	{
		set
		{
			// Requires strategy_ to be set, since the world position comes from the map's icon
			// field; the GameObject name becomes the same "x{X}y{Y}" text that
			// StrategyBuildingIconList hashes for lookups.
			this.name = getGridPositionString(value);
			this.transform.localPosition = strategy_.map_.iconField_.getGridToWorldPosition(value);
			this.gridPosition_ = value;
		}
		get
		{
			return this.gridPosition_;
		}
	}

	private Hashtable parameter_;
	private int gridSize_;

	protected Strategy strategy_;

	public PoliticBuildingModel Model
	{
		get
		{
			return this.model_;
		}
	}
	public Hashtable Parameter
	{
		get
		{
			return this.parameter_;
		}
	}

	/// <summary>
	/// Builds the key text used for names and lookups; for (3, 5) it returns "x3y5", the same form
	/// getKey in StrategyBuildingIconList hashes.
	/// </summary>
	public static string getGridPositionString(UnityEngine.Vector2 gridPos)
	{
		return "x" + gridPos.x.ToString() + "y" + gridPos.y.ToString();
	}


	/// <summary>
	/// True while a route flash tween runs; it forces Update to reapply colour every frame so the
	/// changing flashRatio_ shows.
	/// </summary>
	private bool isFlashAnimation_;

	/// <summary>
	/// Multiplier applied to RGB in setModelColor; 1 leaves colour unchanged, and the flash tween
	/// drives it between 2 and 1.
	/// </summary>
	private float flashRatio_ = 1.0f;

	private PoliticWaitingIcon waitingIcon_;
	private StrategyEffectController effectIcon_;
	private StrategyDiffEffectController diffEffectIcon_;

	private PoliticBuildingModel model_;

	private UnityEngine.GameObject troopModel_;
	private PackedSprite troopModelSprite_;

	private ColorChanger colorChanger_ = new ColorChanger();

	private UnityEngine.Renderer alphaFadeObject_;

	void Awake()
	{

	}

	// Use this for initialization
	void Start()
	{
	}

	void OnDestroy()
	{
		// Releases the model, whether it was built in setup or passed in, then stops any
		// battle-effect coroutine still waiting out its delay.
		if (model_ != null)
		{
			model_.clear();
		}

		clear();
	}

	// Update is called once per frame
	void Update()
	{
		// The colour changer is advanced every frame; colour is reapplied when it reports a change
		// or while a flash runs, because the flash multiplier alters the result each frame.
		if (this.colorChanger_.update() || isFlashAnimation_)
		{
			setModelColor(colorChanger_.IsOriginal, colorChanger_.NowColor);
		}

		UpdateMarchRoute();
	}

	public bool isHit(UnityEngine.Vector2 pos)
	{
		return model_.isHit(pos);
	}

	/// <summary>
	/// Parents the model under this icon at its local origin, mirrored on x and z by the (-1, 1,
	/// -1) scale, and gives it the rotation this transform had on entry while the transform itself
	/// is left at identity; colour is reset to white with the shared material.
	/// </summary>
	void setModelCoordinate()
	{
		UnityEngine.Quaternion storeRot = transform.rotation;
		transform.rotation = UnityEngine.Quaternion.identity;

		if (model_ != null)
		{
			model_.Parent = this.gameObject;

			setModelColor(true, UnityEngine.Color.white);

			model_.Position = UnityEngine.Vector3.zero;
			model_.Scale = new UnityEngine.Vector3(-1, 1, -1);
			model_.Rotation = storeRot;
		}
	}

	public void clear()
	{
		// Stopping coroutines cancels a battle effect that is still in its random delay.
		this.StopAllCoroutines();
	}

	/// <summary>
	/// 初期設定。
	/// </summary>
	public void setup(PoliticBuildingModel in_model, Hashtable param, UnityEngine.Vector2 gridPos, UnityEngine.Vector3 pos, Strategy stragegy)
	{
		// Stopping coroutines first keeps a battle effect queued by an earlier setup from
		// appearing after this one.
		clear();

		// Stored before anything else because the GridPosition setter, setWaitingModel and the
		// child icons all read them.
		parameter_ = param;
		strategy_ = stragegy;

		// Only a freshly made model loads an asset from param; a passed model keeps its current
		// geometry.
		if (in_model == null)
		{
			model_ = new PoliticBuildingModel();
			model_.IsMultiSubModel = true;

			setWaitingModel(gridPos);
		}
		else
		{
			model_ = in_model;
		}

		UnityEngine.Vector2 curIconField = new UnityEngine.Vector2(1, 1);
		// The field size is fixed at (1, 1), so gridSize_ is always 1.
		gridSize_ = (int)curIconField.x;

		transform.rotation = UnityEngine.Quaternion.identity;
		setModelCoordinate();
		// Setting GridPosition also renames the GameObject, and that name is later passed to
		// playStrategizeEffect.
		this.GridPosition = gridPos;

		// Child objects from a previous setup are destroyed so setting up the same icon again does
		// not stack duplicates.
		if (complexionIcon_ != null)
		{
			UnityEngine.Object.Destroy(complexionIcon_.gameObject);
			complexionIcon_ = null;
		}
		if (battleEffect_ != null)
		{
			UnityEngine.Object.Destroy(battleEffect_);
			battleEffect_ = null;
		}
		if (diffEffectIcon_ != null)
		{
			UnityEngine.Object.Destroy(diffEffectIcon_.gameObject);
			diffEffectIcon_ = null;
		}

		createCellComplexionIcon();

		createBattleEffect();

		// Diff and strategize effects are made only for map cells, not for troops.
		if (isPlayerIcon() == false)
		{
			diffEffectIcon_ = new UnityEngine.GameObject(typeof(StrategyDiffEffectController).Name).AddComponent<StrategyDiffEffectController>();
			diffEffectIcon_.play(strategy_, this.transform, model_.Rotation, parameter_);

			diffEffectIcon_.playStrategizeEffect(strategy_, this.transform, base.name);
		}
	}

	/// <summary>
	/// Maps a building or terrain id to a prefab name; "none" and unknown ids both yield an empty
	/// string, which setWaitingModel treats as no match.
	/// </summary>
	private static System.Collections.Generic.Dictionary<string, string> buildingIdToModelName_
	= new System.Collections.Generic.Dictionary<string, string>()
	{
		{ "base", "strategy_tile_mastercastle" },
		{ "fort", "strategy_tile_fortress" },
		{ "forest", "strategy_tile_forest" },
		{ "mountain", "strategy_tile_mountain" },
		{ "mountain2", "strategy_tile_mountain" },
		{ "castle", "strategy_tile_subcastle" },
		{ "river", "strategy_tile_river" },
		{ "bog", "strategy_tile_marsh" },
		{ "grass", "strategy_tile_field" },
		{ "wood", "strategy_tile_woods" },
		{ "way", "strategy_tile_street" },
		{ "foundation", "strategy_tile_buildable" },
		{ "backyard", "strategy_tile_headquarters" },
		{ "troop1", "map_player_people_a" },
		{ "troop2", "map_player_people_b" },
		{ "none", string.Empty },
	};

	public static string getAssetName(string key)
	{
		if (buildingIdToModelName_.ContainsKey(key) == false)
		{
			return string.Empty;
		}
		return buildingIdToModelName_[key];
	}

	public void setWaitingModel(UnityEngine.Vector2 gridPos)
	{
		if (model_ == null)
		{
			return;
		}

		// Lookup falls back from buildingId to terrainId to the plains tile; with buildingId
		// "none" and terrainId "river" the river tile is used.
		string modelFile = getAssetName(this.parameter_["buildingId"] as string);
		if (string.Empty == modelFile)
		{
			modelFile = getAssetName(this.parameter_["terrainId"] as string);
		}
		if (string.Empty == modelFile)
		{
			modelFile = "strategy_tile_plains";
		}

		// Build-site tiles choose a stage model from buildCastlePoint. With growth point 10 and 3
		// steps, a value of 25 gives stage 2, model buildcastle3, remainder 5 and completion 0.5;
		// a value of 30 gives stage 3, clamped to 2, with completion 1.0; a value of 0 keeps the
		// buildable tile at stage 0 with completion 0.
		if ("strategy_tile_buildable" == modelFile)
		{
			StrategyCommandBuildCastleStepTableAccessor accessor = Singleton<StrategyCommandBuildCastleStepTableAccessor>.Instance;
			int stepDelta = accessor.getBuildCastleGrowthPoint();
			int stepCount = accessor.getBuildCastleGrowthStep();

			StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
			// The parameter holds a boxed double, so it is unboxed as double before truncating to
			// int.
			int curValue = (int)(double)this.Parameter["buildCastlePoint"];
			int upLimit = stepDelta * stepCount;
			curValue = UnityEngine.Mathf.Clamp(curValue, 0, upLimit);

			int stepLevel = curValue / stepDelta;
			stepLevel = UnityEngine.Mathf.Clamp(stepLevel, 0, stepCount - 1);
			if (curValue > 0)
			{
				modelFile = "strategy_tile_buildcastle" + (stepLevel + 1);
			}

			int remainder = curValue - stepLevel * stepDelta;
			float myCompletion = UnityEngine.Mathf.Clamp((float)remainder / stepDelta, 0.0f, 1.0f);

			createCastleBuildingIcon(stepLevel, myCompletion);
		}

		if (string.Empty != modelFile)
		{
			var modelPrefab = SceneResources.load<UnityEngine.GameObject>(modelFile);

			// Troop prefabs become a child sprite lifted by troopModelOffset_, and the model built
			// in setup gets no asset; every other tile is handed to the model together with a
			// BitsTexture built from the strategy_unit.bin bytes.
			if (buildingIdToModelName_["troop1"] == modelFile || buildingIdToModelName_["troop2"] == modelFile)
			{
				troopModel_ = UnityEngine.Object.Instantiate(modelPrefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
				troopModel_.transform.parent = transform;
				troopModel_.transform.localPosition = troopModelOffset_;
				troopModelSprite_ = troopModel_.GetComponent<PackedSprite>();
			}
			else
			{
				UnityEngine.TextAsset asset = SceneResources.load<UnityEngine.TextAsset>("strategy_unit.bin");
				BitsTexture bits = new BitsTexture(asset.bytes);
				model_.setupDirect(modelPrefab, bits);
			}
		}
	}

	/// <summary>
	/// A troop icon is one whose buildingId starts with "troop", as createTroop sets it; this test
	/// gates every map-cell child object.
	/// </summary>
	private bool isPlayerIcon()
	{
		string modelKey = this.parameter_["buildingId"] as string;
		return modelKey.StartsWith("troop");
	}

	static UnityEngine.Vector3 troopModelOffset_ = new UnityEngine.Vector3(0f, 33, 0);

	private static readonly string strategyCellComplexionIconPrefabName_g = @"cellComplexionIcon";
	private static readonly string castleBuildingIconPrefabName_g = @"castleBuildingIcon";

	public static float ComplexIconZOffset_ = -20.0f;
	private StrategyCellComplexionIcon complexionIcon_;
	public void createCellComplexionIcon()
	{
		if (isPlayerIcon())
		{
			return;
		}

		UnityEngine.GameObject complexionIconObject = UnityEngine.Object.Instantiate(SceneResources.load<UnityEngine.GameObject>(strategyCellComplexionIconPrefabName_g)) as UnityEngine.GameObject;
		StrategyCellComplexionIcon cellComplexionIcon = complexionIconObject.GetComponent<StrategyCellComplexionIcon>();
		cellComplexionIcon.setup(parameter_, strategy_);
		complexionIconObject.transform.parent = base.transform;
		complexionIconObject.transform.localPosition = new UnityEngine.Vector3(0, 0, ComplexIconZOffset_);

		this.complexionIcon_ = cellComplexionIcon;
	}

	public StrategyCellComplexionIcon CellComplexionIcon
	{
		get
		{
			return this.complexionIcon_;
		}
	}

	private static UnityEngine.Vector3 CastleBuildingIconOffset_ = new UnityEngine.Vector3(-14, -42, 0f - 60f);
	private StrategyCastleBuildingIcon castleBuildingIcon_;
	/// <summary>
	/// Receives the stage index and the 0 to 1 completion computed in setWaitingModel and hands
	/// them to the new icon placed at CastleBuildingIconOffset_.
	/// </summary>
	public void createCastleBuildingIcon(int targetLevel, float targetCompletion)
	{
		if (isPlayerIcon())
		{
			return;
		}

		UnityEngine.GameObject castleIconObject = UnityEngine.Object.Instantiate(SceneResources.load<UnityEngine.GameObject>(castleBuildingIconPrefabName_g)) as UnityEngine.GameObject;
		StrategyCastleBuildingIcon castleBuildingIcon = castleIconObject.GetComponent<StrategyCastleBuildingIcon>();
		castleIconObject.transform.parent = base.transform;
		castleIconObject.transform.localPosition = CastleBuildingIconOffset_;

		this.castleBuildingIcon_ = castleBuildingIcon;
		this.castleBuildingIcon_.refreshIconData(targetLevel, targetCompletion);
	}

	public StrategyCastleBuildingIcon CastleBuildingIcon
	{
		get
		{
			return this.castleBuildingIcon_;
		}
	}

	private static readonly string battleEffectPrefabName_g = @"eff_Strategy_Map_Battle_01";
	private UnityEngine.GameObject battleEffect_;

	/// <summary>
	/// バトルエフェクト再生
	/// 敵と交戦中の場合にだけ表示する
	/// </summary>
	public void createBattleEffect()
	{
		if (isPlayerIcon())
		{
			return;
		}

		// forceSizes holds one boxed double per clan; the effect starts only when every entry is
		// positive, and an empty table also starts it.
		Hashtable forceSizesParam = (Hashtable)parameter_["forceSizes"];

		foreach (DictionaryEntry entry in forceSizesParam)
		{
			int size = (int)(double)entry.Value;

			// 兵力のない氏族がいる場合は交戦していない
			if (size <= 0)
			{
				return;
			}
		}

		// Runs as a coroutine so clear's StopAllCoroutines can cancel it during the delay.
		this.StartCoroutine("onCreateBattleEffect");
	}

	/// <summary>
	/// バトルエフェクト再生。
	/// 各建物アイコンが同時にエフェクトを発光しないように
	/// 遅延処理を入れるためにコルーチンで呼ぶようにした
	/// </summary>
	private System.Collections.IEnumerator onCreateBattleEffect()
	{
		// ランダムの発光エフェクトの遅延処理
		float delay = UnityEngine.Random.Range(0f, battleEffectDelay_g) * 0.01f;
		// battleEffectDelay_g is scaled by 0.01, so the wait is between 0 and 5 seconds.
		yield return new UnityEngine.WaitForSeconds(delay);

		UnityEngine.GameObject battleEffectObject = UnityEngine.Object.Instantiate(SceneResources.load<UnityEngine.GameObject>(battleEffectPrefabName_g)) as UnityEngine.GameObject;
		battleEffectObject.transform.parent = base.transform;
		battleEffectObject.transform.localPosition = new UnityEngine.Vector3(0, 0, -2);
		battleEffect_ = battleEffectObject;
	}

	const float battleEffectDelay_g = 500f;

	public ErrorType onClick()
	{
		// Always reports Success.
		return ErrorType.Success;
	}

	/// <summary>
	/// モデルの敵領地の地面の色を設定
	/// </summary>
	private void setOccupied(string team)
	{
		// Shows only the ground child named after the team's colour: team "a" enables "blue" and
		// hides "red" and "none". The loop stops at the first missing child, leaving later entries
		// as they were, and an unknown team hides every child it finds.
		if (Model.Model == null)
		{
			return;
		}

		foreach (var e in occupiedColor_)
		{
			UnityEngine.Transform groundTransform = Model.Model.transform.FindChild(e.Value);
			if (groundTransform == null)
			{
				return;
			}
			UnityEngine.Renderer baseFace = ((UnityEngine.Component)groundTransform).gameObject.renderer;

			baseFace.enabled = (e.Key == team);
		}
	}

	private static System.Collections.Generic.Dictionary<string, string> occupiedColor_
	= new System.Collections.Generic.Dictionary<string, string>()
	{
		{ "a", "blue" },
		{ "b", "red" },
		{ "none", "none" },
	};

	public void changeColor(UnityEngine.Color nextColor, float time)
	{
		// Starts a timed change from the model's current colour; Update then applies each step.
		this.colorChanger_.changeColor(Model.Color, nextColor, time);
	}

	private void setModelColor(bool isShared, UnityEngine.Color color)
	{
		// Only RGB is scaled and alpha stays, so at the flash peak of 2 white becomes (2, 2, 2,
		// 1); occupation ground is reapplied on every colour update.
		color.r = color.r * flashRatio_;
		color.g = color.g * flashRatio_;
		color.b = color.b * flashRatio_;

		// While flashing, the shared-material flag is forced off whatever isShared says.
		Model.IsUseSharedMaterial = isFlashAnimation_ ? false : isShared;
		Model.Color = color;

		setOccupied(parameter_["occupied"] as string);
	}

	public void playRuteFlashEffect(float delay, RuteFlashAnimationType type)
	{
		// Tweens flashRatio_ from 2 to 1 over half a second and back again, endlessly, through
		// onUpdateFlashEffect.
		Hashtable args = iTween.Hash("from", 2f, "to", 1f, "time", 0.5f, "delay", delay, "loopType", iTween.LoopType.pingPong, "onupdate", "onUpdateFlashEffect");
		iTween.ValueTo(this.gameObject, args);

		isFlashAnimation_ = true;
	}

	public void stopRuteFlashAnimation()
	{
		// iTween.Stop halts every tween on this object; resetting the ratio and reapplying colour
		// returns the model to its unflashed look.
		iTween.Stop(this.gameObject);
		this.flashRatio_ = 1.0f;
		this.isFlashAnimation_ = false;
		setModelColor(colorChanger_.IsOriginal, colorChanger_.NowColor);
	}

	private void onUpdateFlashEffect(float value)
	{
		flashRatio_ = value;
	}

	public bool beginWaitingIcon(System.String command)
	{
		// Returns false and changes nothing if a waiting icon exists; otherwise it locks turn
		// changes, which endWaitingIcon releases. An empty command shows the default waiting icon,
		// any other command plays a StrategyEffectController.
		if (null != this.waitingIcon_)
		{
			UnityEngine.Debug.LogError("waitingIcon is already exist!!!");
			return false;
		}

		strategy_.hudController_.TurnChangeLock = true;

		if (command == string.Empty)
		{
			//デフォルトのアイコンでしか使用されない、指示の時はこちらは使わないので、念の為一緒に呼ぶのは止めてください
			waitingIcon_ = new UnityEngine.GameObject(typeof(PoliticWaitingIcon).Name).AddComponent<PoliticWaitingIcon>();
			waitingIcon_.play(strategy_.mapCamera_.camera, this.transform, model_.Rotation);
		}
		else
		{
			effectIcon_ = new UnityEngine.GameObject(typeof(StrategyEffectController).Name).AddComponent<StrategyEffectController>();
			effectIcon_.play(strategy_, this.transform, model_.Rotation, command);
		}

		return true;
	}

	public bool beginWaitingIcon()
	{
		if (null != this.waitingIcon_)
		{
			UnityEngine.Debug.LogError("waitingIcon is already exist!!!");
			return false;
		}

		strategy_.hudController_.TurnChangeLock = true;

		waitingIcon_ = new UnityEngine.GameObject(typeof(PoliticWaitingIcon).Name).AddComponent<PoliticWaitingIcon>();
		waitingIcon_.play(strategy_.mapCamera_.camera, this.transform, model_.Rotation);

		return true;
	}

	public void endWaitingIcon(PoliticWaitingIcon.Callback in_callback)
	{
		// The reset is first in the combined delegate, so in_callback sees both icon references
		// cleared and turn changes unlocked. Without a waiting icon the effect icon is stopped
		// instead, so one of the two must exist.
		PoliticWaitingIcon.Callback callback = () =>
		{
			waitingIcon_ = null;
			effectIcon_ = null;
			strategy_.hudController_.TurnChangeLock = false;
		};
		callback += in_callback;

		if (null != waitingIcon_)
		{
			waitingIcon_.stop(callback);
		}
		else
		{
			effectIcon_.stop(null, callback);
		}
	}

	public void SetMapDetailAlpha(float newAlpha)
	{
		// Only map cells get a complexion icon, so this is meant for non-troop icons.
		complexionIcon_.setZoomFadeAlpha(newAlpha);
	}

	float moveLerpT;

	public void ProgressAlongNodes(StrategyBuildingIcon fromNode, StrategyBuildingIcon toNode, float t)
	{
		// Places this icon between two icons in world x and y at fraction t; from x 0 to x 100
		// with t 0.4 gives x 40. z stays at TroopZOffset_, and the troop sprite is mirrored on x
		// when moving towards smaller x. Needs troopModel_, so only troop icons can use it.
		var fpos = fromNode.gameObject.transform.position;
		var tpos = toNode.gameObject.transform.position;

		var pos = UnityEngine.Vector3.zero;

		pos.x = UnityEngine.Mathf.Lerp(fpos.x, tpos.x, t);
		pos.y = UnityEngine.Mathf.Lerp(fpos.y, tpos.y, t);
		pos.z = UnityEngine.Mathf.Lerp(StrategyBuildingIconList.TroopZOffset_, StrategyBuildingIconList.TroopZOffset_, t);

		transform.position = pos;

		var trooptrans = UnityEngine.Vector3.one;

		if (fpos.x > tpos.x)
		{
			trooptrans.x = -1;
		}

		troopModel_.transform.localScale = trooptrans;
	}

	Hashtable marchRoute_;
	int nodesInRoute_;

	public void StartMarching(Hashtable marchRoute)
	{
		// marchRoute maps "0", "1" and so on to grid strings in route order; its count sets the
		// node count used by UpdateMarchRoute. Needs the troop sprite.
		marchRoute_ = marchRoute;
		nodesInRoute_ = marchRoute.Count;

		troopModelSprite_.PlayAnim("Walk");
	}

	private void UpdateMarchRoute()
	{
		// Stays zero until StartMarching, so icons that never march skip the rest.
		if (nodesInRoute_ == 0)
		{
			return;
		}

		// Progress runs from 1 down to 0, so it is inverted. With 4 nodes and 60% elapsed, routeProgress is
		// 2.4, the troop goes from node "1" to node "2", and it is 0.4 of the way there.
		var marchTimeProgress = 1 - strategy_.hudController_.coolTimeDialogUpdater_.progress_;
		var routeProgress = marchTimeProgress * (float)nodesInRoute_;
		var routeIndex = UnityEngine.Mathf.FloorToInt(routeProgress);

		string from = null;

		// The first leg starts from this icon's own cell, rounded into the same "x{X}y{Y}" form;
		// later legs start at the previous route entry.
		if (routeIndex == 0)
		{
			from = "x" + UnityEngine.Mathf.RoundToInt(gridPosition_.x) + "y" + UnityEngine.Mathf.RoundToInt(gridPosition_.y);
		}
		else
		{
			from = (string)marchRoute_[(routeIndex - 1).ToString()];
		}

		// Past the last entry the Hashtable indexer returns null, so at full progress the troop
		// switches to Idle; a missing from or to icon leaves the troop where it is.
		var to = (string)marchRoute_[routeIndex.ToString()];

		if (to != null)
		{
			var fromIcon = strategy_.map_.buildingIconList_.getBuilding(from);
			var toIcon = strategy_.map_.buildingIconList_.getBuilding(to);

			if (fromIcon != null && toIcon != null)
			{
				float lerp = routeProgress - routeIndex;

				ProgressAlongNodes(fromIcon, toIcon, lerp);
			}
		}
		else
		{
			troopModelSprite_.PlayAnim("Idle");
		}
	}
}
