using UnityEngine;

/// <summary>
/// 行脚から戻った部隊の受け取りアイコン. One at a time; a tap opens the expedition reward of its map.
/// </summary>
public class PoliticErrantryIcon : PoliticMissionIconBase
{
	private const string hierarchyName_ = "ErrantryIcon";
	private const string textureName_ = "mission_000040";

	private int mapId_;

	private static PoliticErrantryIcon instance_ = null;

	/// <summary>
	/// Further calls while an icon exists return it and ignore their map and callback.
	/// </summary>
	public static PoliticErrantryIcon createIcon(int mapId, Callback callback)
	{
		if(null != instance_)
		{
			return instance_;
		}

		GameObject iconObject = new GameObject(hierarchyName_);
		instance_ = iconObject.AddComponent<PoliticErrantryIcon>();
		instance_.mapId_ = mapId;
		instance_.setupFile(textureName_, callback);
		return instance_;
	}

	void Awake()
	{
		SetupResolution();
	}

	void OnDestroy()
	{
		if(this == instance_)
		{
			instance_ = null;
		}
	}

	protected override void OnMouseDown()
	{
		if(!IsEnable || PoliticOperator.IsOperated)
		{
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay(seStartScript_);

		// The reward mode reads the map from this static, so it is set before the mode change.
		PoliticFSMErrantryReward.MapId = mapId_;
		PoliticMap.Instance.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.ErrantryReward);
	}

	public void onMouseDown()
	{
		OnMouseDown();
	}
}
