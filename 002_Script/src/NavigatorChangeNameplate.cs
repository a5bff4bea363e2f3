/*
 * Shows a name plate texture taken from its NavigatorChangeNaviBtn. The renderer stays hidden
 * while the state polls each frame for the button's texture load; once loaded, it copies the
 * texture, shows itself and idles. Without a button it stays hidden.
 */
using UnityEngine;

//--- 立ち絵名前の表示 ---
public class NavigatorChangeNameplate : MonoBehaviour {
	//=========================================================================
	// Field.
	//=========================================================================
	private State state;
	public NavigatorChangeNaviBtn btn = null;

	//=========================================================================
	// Delegate.
	//=========================================================================
	private delegate void State();

	//=========================================================================
	// Function.
	//=========================================================================
	void Start() {
		renderer.enabled = false;

		if (btn == null) {
			state = wait;
		} else {
			state = checkTexLoading;
		}
	}

	void checkTexLoading() {
		if (btn.isFinishLoadingTex()) {
			renderer.material.mainTexture = btn.getTexture();
			renderer.enabled = true;
			state = wait;
		}
	}

	void wait() {
		
	}

	void Update() {
		// Start assigns state before the first Update.
		state();
	}
}
