using UnityEngine;

public class SceneStarterSetup : MonoBehaviour {

	public bool IsDisableGlobalCamera_ = false;

	void Awake()
	{
		// Runs in Awake so SceneStarter sees the flag before its Start checks it.
		if( true == IsDisableGlobalCamera_ ) {
			GetComponent<SceneStarter>().IsDisableGlobalCamera = true;
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
