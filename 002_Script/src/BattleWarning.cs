/*
 * Shows the battle warning message in its text field at start; onClick finishes the battle through
 * the BattleSkipBtn on the object named SkipButtonObserver.
 */
using UnityEngine;

public class BattleWarning : MonoBehaviour
{
	public SpriteText message;
	
	void Start()
	{
		if (message) {
			message.Text = Singleton<MessageTableAccessor>.Instance.getMessage("BATTLE_VIEWER_MSG_WARNING");
		}
	}
	
	void onClick()
	{
		GameObject skipObserver = GameObject.Find( "SkipButtonObserver" );
		BattleSkipBtn skipBtn = skipObserver.GetComponent<BattleSkipBtn>();
		skipBtn.onFinishBattle();
	}
}
