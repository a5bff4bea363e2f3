/*
 * Keeps a persistent object that starts an InMobiAndroid session on Start and ends it when the
 * application quits.
 */
using UnityEngine;

public class InMobiGUI : MonoBehaviour
{
	void Awake() {
		DontDestroyOnLoad(gameObject);
	}
	//=========================================================================
	void Start ()
	{
		UnityEngine.Debug.Log("inmobi login  YOUR_INMOBI_APP_ID");
		InMobiAndroid.initialize("YOUR_INMOBI_APP_ID");
		InMobiAndroid.startSessionManually(null);
	}

	//=========================================================================
	void OnApplicationQuit ()
	{
		InMobiAndroid.endSessionManually(null);
	}

}
