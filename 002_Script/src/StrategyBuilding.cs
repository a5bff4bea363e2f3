/*
 * Represents one object on the strategy map, such as a building, terrain or troop, and wraps a
 * PoliticBuildingModel. setup stores the parameters and the Strategy owner. It then builds a model
 * when none is given, choosing the prefab by "buildingId" and falling back to "terrainId". It
 * tints the model by the "occupied" team, records the grid position, which also renames the
 * GameObject, and turns the model to face the map camera. Each frame, Update pushes any colour
 * fade from the ColorChanger into the model. beginWaitingIcon and endWaitingIcon show one waiting
 * icon at a time and hold the HUD's turn-change lock while it is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StrategyBuilding
	: MonoBehaviour
{
	#region schema
	/// <summary>
	/// onClick below only returns Success.
	/// </summary>
	public enum ErrorType
	{
		Success = 0,
		FraudulentCall,
		lackOfCosts,
		lackOfActionPoints,
	}
	#endregion schema

	#region variable
	
	/// <summary>
	/// Lighter tints per team. An "occupied" value outside these keys makes setup throw
	/// KeyNotFoundException.
	/// </summary>
	static private Dictionary<string, Color> occupiedColor_ = new Dictionary<string, Color>
	{
		{"a", new Color(187f/255f, 197f/255f, 1f, 1f)},
		{"b", new Color(251f/255f, 186f/255f, 191f/255f, 1f)},
		{"none", Color.white}
	};

	/// <summary>
	/// Maps building or terrain ids to prefab names. "none" and unknown ids give an empty string,
	/// so no prefab is loaded for them.
	/// </summary>
	static private Dictionary<string, string> buildingIdToModelName_ = new Dictionary<string, string>
	{
		{"castle", "test_castle"},
		{"fort", "test_fort"},
		{"forest", "test_woods"},
		{"mountain", "test_mountain_1x1"},
		{"mountain2", "test_mountain_2x2"},
		{"troop1", "test_army_01"},
		{"troop2", "test_army_02"},
		{"none", string.Empty},
	};
	
	private Hashtable parameter_;
	private int gridSize_;
	/// <summary>
	/// A far-off sentinel until setup assigns the real grid position.
	/// </summary>
	private Vector2 gridPosition_ = new Vector2(-99999f, -99999f);
	private ColorChanger colorChanger_ = new ColorChanger();
	protected Strategy strategy_;
	private PoliticWaitingIcon waitingIcon_;
	private PoliticBuildingModel model_;
	#endregion variable

	#region property
	
	public Color BaseColor
	{
		get;
		set;
	}
	
	public void changeColor(Color nextColor, float time)
	{
		// The fade starts from the model's current colour, and Update applies it frame by frame.
		colorChanger_.changeColor(Model.Color, nextColor, time);
	}
	
	public Vector2 GridPosition
	{
		get{ return gridPosition_; }
		set
		{
			// The GameObject is renamed, so grid (3, 5) appears as "x:3 y:5" in the hierarchy.
			name = getGridPositionString(value);
			gridPosition_ = value;
		}
	}
	
	public PoliticBuildingModel Model	{ get { return model_; }	}
	
	#endregion property
	
	#region method
	public static string getGridPositionString(Vector2 gridPos)
	{
		return "x:" + gridPos.x.ToString() + " y:" + gridPos.y.ToString();
	}
	
	// Initialize
	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
	}
	
	void OnDestroy()
	{
		if (model_ != null)
		{
			model_.clear();
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// While the changer reports a change, its current colour and shared-material flag are
		// pushed to the model.
		if (colorChanger_.update())
		{
			setColor(colorChanger_.IsOriginal, colorChanger_.NowColor);
		}
	}	

	public bool isHit(Vector2 pos)
	{
		return model_.isHit(pos);
	}

	/// <summary>
	/// Modelのローカル座標系を計算
	/// </summary>
	private void setModelCoordinate()
	{
		float scale = 22.6274f;
		// setup always sets gridSize_ to 1, so this is 0 and the model's offset below becomes
		// zero.
		int offsetX = (gridSize_ - 1);

		
		Camera mapCamera = strategy_.mapCamera_.GetComponent<Camera>();
		
		// -Vector3.back is forward, so the transform takes the map camera's own orientation and
		// faces the same way as the camera.
		transform.LookAt(transform.position + mapCamera.transform.rotation * -Vector3.back, mapCamera.transform.rotation * Vector3.up);
		
		Vector3 offset = Vector3.zero;
		Quaternion angles = transform.rotation;
		// The camera-facing rotation moves from this transform onto the model, and this transform
		// is left unrotated.
		transform.rotation = Quaternion.identity;
		
		offset.y = 0f;
		offset.x = offset.z = -1f;

		// 最終ポジション
		if (model_ != null)
		{
			model_.Parent   = gameObject;
			model_.Color = occupiedColor_[(string)parameter_["occupied"]];
			model_.Position = offset*offsetX*scale;
			// Negative X and Z mirror the model on those axes.
			model_.Scale    = new Vector3(-1f, 1f, -1f);
			model_.Rotation = angles;
		}
	}
	
	/// <summary>
	/// Clear this instance.
	/// </summary>
	public void clear()
	{
	}
	
	/// <summary>
	/// Setup the specified in_model, param, pos and stragegy.
	/// </summary>
	/// <param name='in_model'>
	/// In_model.
	/// </param>
	/// <param name='param'>
	/// Param.
	/// </param>
	/// <param name='pos'>
	/// Pos.
	/// </param>
	/// <param name='stragegy'>
	/// Stragegy.
	/// </param>
	public void setup(PoliticBuildingModel in_model, Hashtable param, Vector2 pos, Strategy stragegy)
	{
		// The model is built only when the caller passes none, so a reused building keeps its
		// loaded model.
		clear();
		
		parameter_ = param;
		strategy_ = stragegy;
		// ビルディングモデルをモデルインスタンスから作成
		if (in_model == null)
		{
			model_ = new PoliticBuildingModel();
			setWaitingModel();
		}
		else
		{
			model_ = in_model;
		}
		
		// BaseColor keeps the team tint so later fades have a colour to return to.
		BaseColor = occupiedColor_[(string)parameter_["occupied"]];
		setColor(false, BaseColor);
		
		Vector2 gridSize = new Vector2(1f, 1f);
		gridSize_        = (int)gridSize.x;
		
		// Goes through the property, so the GameObject name follows the position.
		GridPosition = pos;
		transform.rotation = Quaternion.identity;

		// Must come last, because it needs strategy_, model_ and parameter_ already set.
		setModelCoordinate();
	}
	
	/// <summary>
	/// S the name of the asset.
	/// </summary>
	/// <returns>The asset name.</returns>
	/// <param name="key">Key.</param>
	public string getAssetName(string key)
	{
		if (buildingIdToModelName_.ContainsKey(key))
		{
			return buildingIdToModelName_[key];
		}
		return string.Empty;
	}

	public void setWaitingModel()
	{
		if (model_ == null)
		{
			return;
		}
		
		// "buildingId" takes priority. When it maps to nothing, "terrainId" is tried, and when
		// both are empty the model is left without a prefab.
		string modelName = getAssetName((string)parameter_["buildingId"]);
		
		if (string.Empty == modelName)
		{
			modelName = getAssetName((string)parameter_["terrainId"]);
		}

		if (string.Empty != modelName)
		{
			GameObject prefab = SceneResources.load<GameObject>(modelName);
			TextAsset bin = SceneResources.load<TextAsset>("test_battle_building.bin");
			BitsTexture texture = new BitsTexture(bin.bytes);
			model_.setup(prefab, texture);
		}
	}

	public ErrorType onClick()
	{
		return ErrorType.Success;
	}

	void setColor(bool isShared, Color color)
	{
		Color colorLine = new Color(color.r <= 1f ? 0 : color.r-1f, color.g <= 1f ? 0 : color.g-1f, color.b <= 1f ? 0 : color.b-1f, color.a);
		// Sets the shared-material flag and the colour, then calls update on the model.
		Model.IsUseSharedMaterial   = isShared;
		Model.Color                 = color;
		Model.update();
	}
	
	public bool beginWaitingIcon()
	{
		// Only one icon may exist, so a second call logs an error and returns false without
		// touching the lock.
		if (null != waitingIcon_)
		{
			Debug.LogError("waitingIcon is already exist!!!");
			return false;
		}
		
		// Turn changes are locked while the icon is shown, and endWaitingIcon releases the lock.
		strategy_.hudController_.TurnChangeLock = true;
		waitingIcon_ = (new GameObject(typeof(PoliticWaitingIcon).Name)).AddComponent<PoliticWaitingIcon>();
		waitingIcon_.play(strategy_.mapCamera_.camera, this.transform, model_.Rotation);
		return true;
	}
	
	public void endWaitingIcon(PoliticWaitingIcon.Callback in_callback)
	{
		if (null != waitingIcon_)
		{
			// This cleanup is combined first, so it runs before the caller's callback when the
			// icon stops.
			PoliticWaitingIcon.Callback callback = delegate()
			{
				waitingIcon_ = null;
				strategy_.hudController_.TurnChangeLock = false; //wainitgIcon_がなくなった時点でロックは外していい
			};
			callback += in_callback;
			// When no icon is active, in_callback is never invoked.
			waitingIcon_.stop(callback);
		}
	}

	#endregion method
}
