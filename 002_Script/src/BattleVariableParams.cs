/*
 * A component whose Start and Update do nothing.
 */
using UnityEngine;

public class BattleVariableParams : MonoBehaviour {
	void Start () {
	
	}
	
	void Update () {
	
	}
}
