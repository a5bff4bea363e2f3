using UnityEngine;

public class mypageTestButton : MonoBehaviour {
	public UIButton button_g;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Logs a fixed message when pressed; it has no other effect.
	/// </summary>
	void onButton() {
		Debug.Log("hoge");
	}
}
