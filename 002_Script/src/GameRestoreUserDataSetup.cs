/*
 * Starts restoring user data once, when the component starts.
 */
using UnityEngine;

public class GameRestoreUserDataSetup : MonoBehaviour
{
    void Start()
    {
		ServiceLocator<TitleRestoreUserData>.Instance.setup();
	}
	
    void Update()
    {
    }
}
