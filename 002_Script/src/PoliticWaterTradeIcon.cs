/*
 * Single-instance mission icon for water trade progress. createIcon returns the live instance if
 * there is one; otherwise it builds a GameObject, stores the progress and building id, and loads
 * the texture through setupFile. A click while enabled and no operation is running plays a sound,
 * passes the progress through a static field, and switches the map FSM to WaterTradeReward mode.
 */
using UnityEngine;

public class PoliticWaterTradeIcon : PoliticMissionIconBase
{
	private const string hierarchyName_ = "WaterTradeIcon";
	private const string textureName_ = "mission_000041";
	
	private string buildingId_;

	private PoliticWaterTradeProgressStatus progress_;

	private static PoliticWaterTradeIcon instance_ = null;
	public static PoliticWaterTradeIcon createIcon(PoliticWaterTradeProgressStatus progress, Callback callback)
	{
		if(null != instance_)
		{
			// The existing icon keeps its old progress; the new progress and callback are ignored.
			return instance_;
		}
		
		GameObject iconObject = new GameObject(hierarchyName_);
		instance_ = iconObject.AddComponent<PoliticWaterTradeIcon>();
		instance_.progress_ = progress;

		instance_.buildingId_ = progress.BuildingId;
		
		instance_.setupFile(textureName_, callback);
		
		return instance_;
	}

	void Awake()
	{
		SetupResolution();
	}
	
	void OnDestroy()
	{
		// Clearing the static lets createIcon build a fresh icon later.
		if(this == instance_)
		{
			instance_ = null;
		}
	}
	
	void Update()
	{
	}
	
	protected override void OnMouseDown()
	{
		if(!IsEnable || PoliticOperator.IsOperated)
		{
			return;
		}
		SoundPlayer soundPlayer = ServiceLocator<SoundPlayer>.Instance;
		soundPlayer.sePlay(seStartScript_);

		PoliticMap map = PoliticMap.Instance;
		// Set before changeMode so the reward mode can read the progress.
		PoliticFSMWaterTradeReward.ProgressStatus_g = progress_;
		PoliticMap.Instance.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.WaterTradeReward);
	}

	public void onMouseDown()
	{
		// Public entry so other code can trigger the same click handling.
		OnMouseDown();
	}
}
