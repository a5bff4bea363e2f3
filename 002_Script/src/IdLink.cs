using UnityEngine;

/// <summary>
/// State of the link between this device's guest data and a portal id. The linked account id is
/// kept in PlayerPrefs under "IdLinkAccountId".
/// </summary>
public static class IdLink
{
	public delegate void Callback(object result);

	public const string accountIdKeyName_g = "IdLinkAccountId";

	/// <summary>
	/// 1 once the guest data is linked to a portal id, 0 otherwise.
	/// </summary>
	public static int _status = 0;

	/// <summary>
	/// Whether this device holds guest data.
	/// </summary>
	public static bool _guestData = false;

	/// <summary>
	/// Reads the state again and calls back with the linked account id (null when none).
	/// </summary>
	public static void Update(Callback callback)
	{
		_guestData = !string.IsNullOrEmpty(ServiceLocator<Configs>.Instance.GuestId);
		string accountId = PlayerPrefs.GetString(accountIdKeyName_g, string.Empty);
		_status = (string.Empty == accountId) ? 0 : 1;
		if (null != callback) {
			callback(_status == 1 ? accountId : null);
		}
	}

	/// <summary>
	/// Records a finished link.
	/// </summary>
	public static void setLinked(string accountId)
	{
		PlayerPrefs.SetString(accountIdKeyName_g, accountId);
		PlayerPrefs.Save();
		_status = 1;
	}
}
