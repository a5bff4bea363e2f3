/*
 * Base for the HTML mediators: destroying one restores the UI state HTMLOpener saved, playSound
 * plays the sound effect named in "callbackName,soundName" when that name is non-empty, and
 * emergencyClose tells the page to close and restores the UI without a mediator.
 */
using UnityEngine;

public class HTMLCore : MonoBehaviour {
	void OnDestroy() {
		HTMLOpener.openBackUI();
	}
	
	public void playSound(string strFromHTML){
		// Needs at least two comma-separated parts; the callback name is read but not used here.
		string[] param = strFromHTML.Split(',');
		string callbackFuncName	= param[0];
		string soundName = param[1];
		
		if(soundName != string.Empty) {
			ServiceLocator<SoundPlayer>.Instance.sePlay(soundName);
		}
	}
	
	public static void emergencyClose() {
		AppWrapper.ExternalCall("closeFrame", string.Empty);
		HTMLOpener.openBackUI();
	}
}
