using UnityEngine;

public class mypageTestWindow : MonoBehaviour {
	public UIButton button_g;
	public GameObject obj_g;


	// Use this for initialization
	void Awake () {
		// Deactivates itself as soon as it wakes, so the window starts hidden.
		gameObject.SetActiveRecursively(false);
	}
	
	void Start () {
		button_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Destroys the window's whole GameObject.
	/// </summary>
	void term() {
		Destroy(gameObject);
	}
}
