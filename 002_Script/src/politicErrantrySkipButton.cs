using UnityEngine;

/// <summary>
/// This script has no behaviour.
/// </summary>
public class politicErrantrySkipButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
