/*
 * Sets the strategy screen's navigation message once at Start. It finds the mission text label
 * under the parent StrategyHUDController and loads STRATEGY_MSG_NAVI_MSG from the message table.
 */
using UnityEngine;

public class StrategyCommandDialog
	: MonoBehaviour
{
	public StrategyCommandButtonReceiver receiver_;
	private SpriteText naviMessage_;
	
	void Start()
	{

		StrategyHUDController ctrl = this.transform.parent.GetComponent<StrategyHUDController>();

		naviMessage_ = ctrl.transform.FindChild("worldInformation(Clone)/centerLayout/worldInformationCentre/mission/font24").GetComponent<SpriteText>();
		MessageTableAccessor acc = Singleton<MessageTableAccessor>.Instance;
		naviMessage_.Text = acc["STRATEGY_MSG_NAVI_MSG"];
	}

}
