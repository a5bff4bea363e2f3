/*
 * Holds a mask TextAsset reference; its Start and Update do nothing.
 */
using UnityEngine;

public class LoginSandBox : MonoBehaviour {

    public TextAsset maskData;
	
	void Start () {
	}
	
	void Update () {
	}
}
