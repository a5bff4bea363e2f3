/*
 * On Start, gets the current activity from Unity's Android UnityPlayer class, creates a Java
 * object of the named class with that activity, and calls its setupAds method.
 */
using UnityEngine;

public class VponManaer : MonoBehaviour {

	// Use this for initialization
	void Start () {		
		init();
	}
	
	void init()
	{
	AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");

	AndroidJavaObject jo = new AndroidJavaObject("com.vpon.unity.VponUnityActivity", new object[1]{currentActivity});
        jo.Call("setupAds");
	}
}
