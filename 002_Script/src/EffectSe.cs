/*
 * Plays the sound effect seId_ each time something enters this trigger.
 */
using UnityEngine;

public class EffectSe : MonoBehaviour {
	public string seId_;
	
	void OnTriggerEnter ( Collider other ) {
		ServiceLocator<SoundPlayer>.Instance.sePlay(seId_);
	}
	
}
