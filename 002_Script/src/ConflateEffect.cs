/*
 * Holds a main card transform and a list of sub card transforms, and has no behavior of its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConflateEffect : MonoBehaviour {

	public Transform MainCard;
	public List<Transform> subCard;

}
