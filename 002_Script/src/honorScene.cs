/*
 * Plays the shared fader with 0 and 0.5 when this object wakes.
 */
using UnityEngine;

public class honorScene : MonoBehaviour {
	void Awake () {
		ServiceLocator<Fader>.Instance.play ( 0f, 0.5f );
	}
}
