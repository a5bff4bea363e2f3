/*
 * On Android only, quits the application while the Escape (back) key is held.
 */
using UnityEngine;

public class BackKeyChecker : MonoBehaviour {
	void Update () {
        if (Application.platform != RuntimePlatform.Android)
            return;

        if (Input.GetKey(KeyCode.Escape)) {
			Application.Quit();
		}
	}
}
