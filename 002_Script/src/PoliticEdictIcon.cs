using UnityEngine;

/// <summary>
/// 勅諚アイコン. A tap asks the mission manager to play the edict's script.
/// </summary>
public class PoliticEdictIcon : PoliticMissionIconBase
{
	void Awake()
	{
		manager_ = GameObject.Find("MissionCamera").GetComponent<PoliticMissionManager>();
		SetupResolution();
	}

	public void setupFile(PoliticEdictProgressStatus status)
	{
		if(status == null)
		{
			return;
		}
		bch = status;
		setupFile(status.IconFileName, delegate() {});
	}

	protected override void OnMouseDown()
	{
		if(!IsEnable || PoliticOperator.IsOperated)
		{
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay(seStartScript_);
		manager_.requestStartEdict(bch);
	}
}
