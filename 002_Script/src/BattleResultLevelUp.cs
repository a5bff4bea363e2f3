using UnityEngine;

/// <summary>
/// Destroys its own object once lifeTime seconds of frame time have passed, 2 seconds by default.
/// </summary>
public class BattleResultLevelUp : MonoBehaviour
{
	public	float		lifeTime = 2.0f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		lifeTime -= Time.deltaTime;
		if (lifeTime <= 0.0f) {
			Destroy(transform.gameObject);
		}
	}
}
