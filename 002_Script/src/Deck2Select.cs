/*
 * Instantiates the deck select window prefab under this object at local origin, activates it and
 * hides mask_.
 */
using UnityEngine;

public class Deck2Select : MonoBehaviour {
	
	public GameObject mask_ = null;
	
	void Start ()
	{
		GameObject deckMakePrefab = SceneResources.load<GameObject>("DeckSelectWindow");
		GameObject deckMakeObj = null;
		deckMakeObj = (GameObject)Instantiate(deckMakePrefab);
		deckMakeObj.transform.parent = this.gameObject.transform;

		Vector3 pos = deckMakeObj.transform.localPosition;
		pos = Vector3.zero;
		deckMakeObj.transform.localPosition = pos;

		deckMakeObj.SetActiveRecursively(true);

		mask_.SetActiveRecursively(false);
	}

}
