/*
 * Fetches the emergency quest times from the server when the user status is not ready or holds
 * none, and stores the reply on UserStatus.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 決められた地震の前後に緊急クエストを取得する機能.
/// </summary>
public class EmergencyQuestChecker
{
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public EmergencyQuestChecker()
	{
    }
    //-------------------------------------------
    // 更新後の状態を見て取得するか判断する.
    public static void updateCheck()
    {
	    if(!Singleton<UserStatus>.Valid)
	    {
	    	sendRequest();
		    return;
    	}
	    if(Singleton<UserStatus>.Instance.EmergencyQuestTimes == null)
	    {
	    	sendRequest();
		    return;
		}
    }
	//-------------------------------------------
    private static void sendRequest()
    {
    	// The request is queued as reliable; the callback overwrites EmergencyQuestTimes with the
    	// returned Hashtable, and once that is set updateCheck sends no further request while
    	// UserStatus is valid.
    	ServiceLocator<RpcQueue>.Instance.reliable
    	(
    		sender=>
    		{
    			WebApiClient api = (WebApiClient)sender;

				api.getEmergencyQuestTimes
				(
					(result) =>
					{
						Hashtable itemHash = (Hashtable)result;
						Singleton<UserStatus>.Instance.EmergencyQuestTimes = itemHash;
					}
				);
    		}
    	);
    }
}
