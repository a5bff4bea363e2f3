using UnityEngine;
using System.Collections;

/// <summary>
/// Reads the logged-in player's entity back from the server into UserStatus before the game picks
/// its first scene; IsComplete turns true once that is done (at once for a new player).
/// </summary>
public class TitleRestoreUserData : MonoBehaviour
{
	private bool isComplete_ = false;

	public bool IsComplete { get { return isComplete_; } }

	public void setup()
	{
		isComplete_ = false;
		if (!ServiceLocator<SessionKeeper>.Instance.IsExistingPlayer) {
			isComplete_ = true;
			return;
		}
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
			WebApiClient client = (WebApiClient)sender;
			client.getPlayerEntry(delegate(object result) {
				Hashtable hash = result as Hashtable;
				// The entity comes under "entity", as in getPlayerParams.
				if (null != hash && hash["entity"] is Hashtable) {
					hash = (Hashtable)hash["entity"];
				}
				Singleton<UserStatus>.Instance.updatePlayerEntry(hash);
				isComplete_ = true;
			});
		});
	}
}
