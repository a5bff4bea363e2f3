using UnityEngine;

/// <summary>
/// PlayerPrefs kept apart per player: every key is prefixed with the current player's id.
/// </summary>
public static class AccountPrefs
{
	private static string key(string name)
	{
		return Singleton<UserStatus>.Instance.Entry.PlayerId + "_" + name;
	}

	public static string GetString(string name, string defaultValue)
	{
		return PlayerPrefs.GetString(key(name), defaultValue);
	}

	public static void SetString(string name, string value)
	{
		PlayerPrefs.SetString(key(name), value);
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}
}
