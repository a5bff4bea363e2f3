/*
 * Skip button handler: onStart finds the FlowManager object, asks its BattleFlowManager to skip to
 * skipClipName, then removes the button and plays a sound effect.
 */
using UnityEngine;

public class BattlePlayerInput : MonoBehaviour{
	public	GameObject	button;
	public	string		skipClipName = string.Empty;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void onStart() {
		GameObject	flowManagerObject = GameObject.Find("FlowManager");
		// Without the manager nothing happens and the button stays.
		if (null == flowManagerObject)
			return;
		BattleFlowManager	bfm = flowManagerObject.GetComponent<BattleFlowManager>();
		if (null != bfm) {
			bfm.skipTo(skipClipName);
			BattleDebug.Log("Skip to " + skipClipName);
			Destroy(button);
		
			SoundPlayer	sm = ServiceLocator<SoundPlayer>.Instance;
			sm.sePlay("se067");
		}
	}
}
