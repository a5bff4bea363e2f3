/*
 * Runs the emergency quest check at start. Each frame it then waits until asynchronous table setup
 * and user data restoration have both finished. It then clears both helpers and sends new players
 * to the "login" scene and existing players to "politic".
 */
using UnityEngine;

public class Game : MonoBehaviour
{
    void Start()
	
	{			
		EmergencyQuestChecker.updateCheck();
	}
	
    void Update()
    {		
    	if (SceneStarter.IsEndASyncTableInit() == false) {
			return;
		}
		
		if (IsCheckInstance() == true) {
			clearInstance();
			
			if (ServiceLocator<SessionKeeper>.Instance.IsExistingPlayer == false) {
				ServiceLocator<StreamingSceneChanger>.Instance.process("login", 0f, null);
			}
			else {
				ServiceLocator<StreamingSceneChanger>.Instance.process("politic", 0f, null);
			}
		}
	}
	
	private bool IsCheckInstance()
	{
		bool isOk = false;
		
		if (ServiceLocator<TitleRestoreUserData>.Instance.IsComplete == false) {
		} else {			
			isOk = true;
		}
		
		return isOk;
	}
	
	private void clearInstance()
	{
		ServiceLocator<TitleRestoreUserData>.clear();
		
		SceneStarter.clearASyncTableThread();
	}
}
