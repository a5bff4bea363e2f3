/*
 * Shows a GUI window whose three-tab toolbar switches between test panels, keeping only the panel
 * at the selected index active. Start hides panels 1 and 2, so panel 0 shows first.
 */
using UnityEngine;

public class SoundTestMenu : MonoBehaviour {
	int toolbarInt;
	public GameObject[] contents;
    /// <summary>
    /// The width is taken from Screen.width once, when the component is created.
    /// </summary>
    Rect windowRect_ = new Rect(16f, 0, Screen.width - 32, 64);
    string[] toolbarStrings = new string[] { "SE Test!", "BGM Test", "Navi Voice Test!" };
    
    // Use this for initialization
	void Start () {
		contents[1].active= false;
        contents[2].active = false;
	}

	// Update is called once per frame
	void Update () {
	}
	
	void OnGUI () {
        windowRect_ = GUILayout.Window(4, windowRect_, onDraw, "Sound Menu");
	}

    void onDraw(int id) {
        int old = toolbarInt;
        toolbarInt = GUILayout.Toolbar(toolbarInt, toolbarStrings, GUILayout.ExpandHeight(true));
        // Panels are swapped only when the selection actually changes, activating the new index
        // and hiding the old one.
        if (toolbarInt != old) {
			contents[toolbarInt].active = true;
			contents[old].active = false;
        }
    }
}
